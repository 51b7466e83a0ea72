/*
 * Runs the frmConnector wizard inside the test process. Each form test makes a PlugTestEnv to hold
 * data sources and dialog answers, and starts the form with Start. It then reads and sets the
 * form's private fields by reflection and presses its buttons as a user would. The audit-file
 * tests write XAF files into Temp and take plug 7 to the check page with ToCheckPage. They then
 * unzip the exported .czq and decrypt its .aac entries with Decode to check the CSV text. Global
 * is static and shared between tests, so each test sets the Global values it depends on before it
 * uses them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using IxroFen;
using Zenrevex.InaCryptCompress;
using Xunit;

public class WizardTests
{
    /// <summary>
    /// These flags reach non-public instance members: the form's private fields, and the protected
    /// mouse handlers that the click tests invoke directly.
    /// </summary>
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
    /// <summary>
    /// Each run gets its own folder, named by a GUID. Audit files, export folders and the files
    /// Decode writes all go into it.
    /// </summary>
    static readonly string Temp = Path.Combine(Path.GetTempPath(), "wizard-" + Guid.NewGuid().ToString("N"));

    static WizardTests()
    {
        Directory.CreateDirectory(Temp);
    }

    /// <summary>
    /// If the name matches no field, GetField returns null and GetValue throws a
    /// NullReferenceException. A field of another type fails the cast.
    /// </summary>
    static T Field<T>(frmConnector f, string name)
    {
        return (T)typeof(frmConnector).GetField(name, Private).GetValue(f);
    }

    // The wizard starts with no saved plug: a plug saved by another test would open its dialog.
    static frmConnector Start(params string[] args)
    {
        Global.PlugId = 0;
        frmConnector f = new frmConnector(args);
        f.Show();
        // Lets the messages posted while the form was shown run before the test reads its
        // controls.
        Application.DoEvents();
        return f;
    }

    [Fact]
    public void TheWizardStartsOnWelcomeWithTheShippedFiles()
    {
        using (PlugTestEnv boxes = new PlugTestEnv())
        using (frmConnector f = Start("language=NL"))
        {
            TabControl pages = Field<TabControl>(f, "tabControl1");
            // At the start only the welcome page exists. Its Tag "1" is the number Walk gives
            // StepWelcome.
            Assert.Single(pages.TabPages);
            Assert.Equal("1", pages.SelectedTab.Tag);
            // The shipped Connector.xml must hold exactly one plug with Key 7, which ToCheckPage
            // selects.
            Assert.Single(Field<Plug>(f, "Plug").dtPlugs.Select("Key = '7'"));
            ComboBox languages = Field<ComboBox>(f, "cmbLanguage");
            List<string> codes = languages.Items.Cast<DataRowView>().Select(r => r["LanguageCode"].ToString()).ToList();
            // The language list starts with an empty code. With the language=NL argument the list
            // stays disabled.
            Assert.Equal("", codes[0]);
            Assert.Contains("NL", codes);
            Assert.Contains("EN", codes);
            Assert.False(languages.Enabled);
            Assert.Empty(boxes.Messages);
            f.Close();
        }
    }

    /// <summary>
    /// The ledger holds accounts 1000 and 8000, and there is one customer and one supplier.
    /// Transaction 0 is in period 1 with a "Januari" line. Transaction 1 is in period 3 and books
    /// 121.50 debit on 1000 and credit on 8000. A period range starting at 2 therefore keeps only
    /// the Kas and Omzet lines.
    /// </summary>
    const string Xaf2 = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<auditfile>
  <header><auditfileVersion>CLAIR2.00.00</auditfileVersion><companyID>1</companyID><companyName>Test BV</companyName>
    <fiscalYear>2006</fiscalYear><startDate>2006-01-01</startDate><endDate>2006-12-31</endDate>
    <dateCreated>2007-01-31</dateCreated><productID>Multivers</productID><productVersion>7.0</productVersion></header>
  <generalLedger>
    <ledgerAccount><accountID>1000</accountID><accountDesc>Kas</accountDesc><accountType>B</accountType></ledgerAccount>
    <ledgerAccount><accountID>8000</accountID><accountDesc>Omzet</accountDesc><accountType>W</accountType></ledgerAccount>
  </generalLedger>
  <customersSuppliers>
    <customerSupplier><custSupID>D100</custSupID><type>D</type><companyName>Klant BV</companyName></customerSupplier>
    <customerSupplier><custSupID>C200</custSupID><type>C</type><companyName>Leverancier BV</companyName></customerSupplier>
  </customersSuppliers>
  <transactions><journal><journalID>V</journalID><description>Verkoop</description><type>V</type>
    <transaction><transactionID>0</transactionID><description>Januari</description><period>1</period><transactionDate>2006-01-15</transactionDate>
      <line><recordID>1</recordID><accountID>1000</accountID><description>Januari</description>
        <debitAmount>10.00</debitAmount><creditAmount>0</creditAmount></line>
    </transaction>
    <transaction><transactionID>1</transactionID><description>Factuur 1</description><period>3</period><transactionDate>2006-03-15</transactionDate>
      <line><recordID>1</recordID><accountID>1000</accountID><custSupID>D100</custSupID><description>Kas</description>
        <debitAmount>121.50</debitAmount><creditAmount>0</creditAmount></line>
      <line><recordID>2</recordID><accountID>8000</accountID><description>Omzet</description>
        <debitAmount>0</debitAmount><creditAmount>121.50</creditAmount></line>
    </transaction></journal></transactions>
</auditfile>";

    // The entries of a zip by name.
    static Dictionary<string, byte[]> Unzip(string path)
    {
        // Entries are keyed by entry.Name without their folder, so two entries of the same name in
        // different folders keep only the last one read.
        Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
        using (ZipArchive zip = ZipFile.OpenRead(path))
        {
            foreach (ZipArchiveEntry entry in zip.Entries)
            {
                using (Stream s = entry.Open())
                using (MemoryStream m = new MemoryStream())
                {
                    s.CopyTo(m);
                    entries[entry.Name] = m.ToArray();
                }
            }
        }
        return entries;
    }

    static string Decode(byte[] aac, string password)
    {
        // The same two files are overwritten on each call, so Decode calls must run one after
        // another.
        string file = Path.Combine(Temp, "table.aac");
        File.WriteAllBytes(file, aac);
        // Blowfish decryption without decompression, with the export's password, writes the CSV
        // next to the .aac file.
        new InaCryptCompress { Password = password, CryptMode = CryptMode.cryptBlowfish,
            CompressMode = CompressMode.compressNone, Action = Zenrevex.InaCryptCompress.Action.crypt }.DecodeFile(file, file + ".csv");
        return File.ReadAllText(file + ".csv");
    }

    // The administration step: Decade asks for its data source, and as it knows no year before
    // its period is set, the year list centres on this year; a click on a row of the grid, which
    // has no focus, chooses the administration that Next logs on to.
    [Fact]
    public void NextLogsOnToTheClickedAdministrationInTheChosenYear()
    {
        using (PlugTestEnv env = new PlugTestEnv())
        using (frmConnector f = Start())
        {
            // The SQLite database behind DecadeWizard holds two clusters, C1 and C2. These rows
            // are the administrations the grid lists.
            env.AddDataSource("DecadeWizard", "SQLite3", "Database", env.CreateDatabase("decade", "CREATE TABLE CLUS_DEFINITIES(id, Omschrijving)",
                "INSERT INTO CLUS_DEFINITIES VALUES ('C1','Cluster een'),('C2','Cluster twee')"));
            Global.DecadeConnectMethod = "1";
            Global.DecadeDSN = "DecadeWizard";
            // The ODBC dialog that opens during the step is accepted with OK as it stands.
            env.Answer<frmOdbcOracle>(d => PlugTestEnv.Click(d, "cmdOK"));
            // PlugId turns Key 22 into its Id in Connector.xml, and SelectPlug takes that Id.
            Assert.True(f.SelectPlug(PlugTestEnv.PlugId(Field<Plug>(f, "Plug"), 22)));
            Field<Button>(f, "cmdNext").PerformClick();
            // The combo box holds int years, so the boxed SelectedItem is compared with an int.
            Assert.Equal(DateTime.Now.Year, Field<ComboBox>(f, "cmbFinancialYear").SelectedItem);
            DataGridView view = Field<smGrid>(f, "smgAdmin").Controls.OfType<DataGridView>().Single();
            // Row index 1 is the second row, C2. The column is the current cell's, so the click
            // lands on a visible cell.
            Rectangle cell = view.GetCellDisplayRectangle(view.CurrentCell.ColumnIndex, 1, false);
            // Calling the protected Control.OnMouseDown directly sends the click to the
            // DataGridView without a real mouse event or focus. The point is 2 pixels inside the
            // cell.
            typeof(Control).GetMethod("OnMouseDown", Private).Invoke(view, new object[] { new MouseEventArgs(MouseButtons.Left, 1, cell.X + 2, cell.Y + 2, 0) });
            Field<Button>(f, "cmdNext").PerformClick();
            // Administration number, name and year are joined into one string, so a single assert
            // reports all three.
            Assert.Equal("C2|Cluster twee|" + DateTime.Now.Year, Field<Label>(f, "lblAdminNr").Text + "|" + Field<Label>(f, "lblAdminName").Text + "|" + Global.FinancialYearFrom);
            Assert.Empty(env.Messages);
            f.Close();
        }
    }

    // Plug 7 to the check page, with the audit files chosen in turn and a password; the export
    // goes to a new folder.
    static Plug ToCheckPage(frmConnector f, string name, params string[] xafs)
    {
        Plug plug = Field<Plug>(f, "Plug");
        // Each caller's name gives it its own work and export folders under Temp, so an earlier
        // export is not found by Directory.GetFiles.
        Global.WorkfileFolder = Path.Combine(Temp, name);
        Global.Exportfolder = Directory.CreateDirectory(Path.Combine(Temp, name, "export")).FullName;
        Assert.True(f.SelectPlug((int)plug.dtPlugs.Select("Key = '7'")[0]["Id"]));
        Field<Button>(f, "cmdNext").PerformClick();
        // Every SetAuditFile must succeed; the last file chosen is the one the export reads.
        foreach (string xaf in xafs)
            Assert.True(f.SetAuditFile(xaf));
        Field<Button>(f, "cmdNext").PerformClick();
        // Both password boxes get the same text, which CheckExportSettings requires, as the
        // repeated-password test shows.
        Field<CheckBox>(f, "chkPassword").Checked = true;
        Field<TextBox>(f, "txtPassword1").Text = "geheim";
        Field<TextBox>(f, "txtPassword2").Text = "geheim";
        return plug;
    }

    static string AuditFile(string name, string xml)
    {
        string xaf = Path.Combine(Temp, name);
        File.WriteAllText(xaf, xml);
        return xaf;
    }

    // Plug 7 through the wizard's own steps: the audit file (a file chosen before it leaves
    // nothing), the check page with a password and periods 2 to 12, and the export to a zip
    // holding one .aac per table with rows, and AdmInfo.xml.
    [Fact]
    public void AnAuditFileBecomesAZipOfEncryptedTables()
    {
        using (PlugTestEnv boxes = new PlugTestEnv())
        using (frmConnector f = Start())
        {
            // first.xaf renames Kas to Bank. The ledger check below expects no "Bank", which shows
            // audit.xaf replaced it.
            Plug plug = ToCheckPage(f, "export", AuditFile("first.xaf", Xaf2.Replace("<accountDesc>Kas", "<accountDesc>Bank")), AuditFile("audit.xaf", Xaf2));
            Assert.Equal("Test BV", Field<TextBox>(f, "txtAuditFileCompany").Text);
            // Periods 2 to 12 leave out transaction 0, which is in period 1.
            Global.FinancialPeriodFrom = 2;
            Global.FinancialPeriodTill = 12;
            // The journals are left out in the tables dialog, its list sorted by a header click.
            boxes.Answer<frmSelectExportTables>(d =>
            {
                smGrid grid = PlugTestEnv.Find<smGrid>(d, "smgTable");
                DataGridView view = grid.Controls.OfType<DataGridView>().Single();
                // Column 1 and row -1 make a header click, which sorts the list. Rows are then
                // looked up by Name, because sorting changes their order.
                typeof(DataGridView).GetMethod("OnColumnHeaderMouseClick", Private).Invoke(view, new object[] { new DataGridViewCellMouseEventArgs(1, -1, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)) });
                string journals = plug.dtTables.Select("Key = '4'")[0]["Name"].ToString();
                for (int i = 0; i < grid.RowCount; i++)
                    if (grid.GetRow(i).Cells["Name"].Value.ToString() == journals)
                        grid.GetRow(i).IsChecked = false;
                PlugTestEnv.Click(d, "cmdOK");
            });
            Field<Button>(f, "cmdSelectExportTables").PerformClick();
            Field<Button>(f, "cmdNext").PerformClick();

            // Journals (Key 4) are unchecked in the dialog. Keys 1, 2, 3 and 7 are the tables
            // expected with rows; other tables produce no .aac entry.
            string[] withRows = { "1", "2", "3", "7" };
            List<string> expected = plug.dtTables.Rows.Cast<DataRow>().Where(r => withRows.Contains(r["Key"].ToString()))
                .Select(r => r["FileNameCSV"] + ".aac").Concat(new[] { "AdmInfo.xml" }).OrderBy(n => n).ToList();
            // The zip is named after the company with a parenthesised part. Single also asserts
            // that the folder holds only one zip.
            Dictionary<string, byte[]> zip = Unzip(Directory.GetFiles(Global.Exportfolder, "Test BV(*).czq").Single());
            Assert.Equal(expected, zip.Keys.OrderBy(n => n).ToList());
            string ledger = Decode(zip[plug.dtTables.Select("Key = '1'")[0]["FileNameCSV"] + ".aac"], "geheim");
            // The CSV quotes each field and separates fields with semicolons.
            Assert.Contains("\"1000\";\"Kas\"", ledger);
            Assert.Contains("\"8000\";\"Omzet\"", ledger);
            Assert.DoesNotContain("Bank", ledger);
            string customers = Decode(zip[plug.dtTables.Select("Key = '3'")[0]["FileNameCSV"] + ".aac"], "geheim");
            Assert.Contains("\"D100\";\"Klant BV\"", customers);
            string mutations = Decode(zip[plug.dtTables.Select("Key = '7'")[0]["FileNameCSV"] + ".aac"], "geheim");
            // Skip(1) drops the header line, and blank lines from the trailing newline are
            // removed. Any line without Kas or Omzet, such as a Januari line, stays as it is and
            // fails the comparison.
            Assert.Equal(new[] { "Kas", "Omzet" }, mutations.Split('\n').Skip(1).Where(l => l != "").Select(l => l.Contains("Kas") ? "Kas" : l.Contains("Omzet") ? "Omzet" : l));
            f.Close();
        }
    }

    /// <summary>
    /// Lists the step numbers NextStep gives from welcome up to and including StepProgress, then
    /// the step PreviousStep gives from StepCheck.
    /// </summary>
    static string Walk(Plug.Plugs plug)
    {
        frmConnector.enmWizardSteps step = frmConnector.enmWizardSteps.StepWelcome;
        string steps = ((int)step).ToString();
        while (step != frmConnector.enmWizardSteps.StepProgress)
        {
            step = frmConnector.NextStep(plug, step);
            steps += " " + (int)step;
        }
        return steps + " back " + (int)frmConnector.PreviousStep(plug, frmConnector.enmWizardSteps.StepCheck);
    }

    [Fact]
    public void EachPlugGoesThroughItsOwnStep()
    {
        // For plug 7 the wizard goes 1, 3, 6, 7, and Back from the check page returns to 3.
        Assert.Equal("1 3 6 7 back 3", Walk(Plug.Plugs.Plug7AuditFileXML));
        Assert.Equal("1 3 6 7 back 3", Walk(Plug.Plugs.Plug10AuditFileASCII));
        Assert.Equal("1 3 6 7 back 3", Walk(Plug.Plugs.Plug35AuditFileXML));
        Assert.Equal("1 3 6 7 back 3", Walk(Plug.Plugs.Plug37AuditFileXML30));
        // King goes through step 4 and Multivers through step 2 instead of 3.
        Assert.Equal("1 4 6 7 back 4", Walk(Plug.Plugs.Plug2King));
        Assert.Equal("1 2 6 7 back 2", Walk(Plug.Plugs.Plug1MultiversForWindows));
    }

    [Fact]
    public void TheExportNeedsARepeatedPasswordAndAnExistingFolder()
    {
        using (PlugTestEnv boxes = new PlugTestEnv())
        using (frmConnector f = Start())
        {
            Global.Exportfolder = Path.Combine(Temp, "not-there");
            // A missing export folder gives a non-empty message; an empty string means the
            // settings pass.
            Assert.NotEqual("", f.CheckExportSettings());
            Global.Exportfolder = Temp;
            Assert.Equal("", f.CheckExportSettings());
            Field<CheckBox>(f, "chkPassword").Checked = true;
            Field<TextBox>(f, "txtPassword1").Text = "geheim";
            // Passwords that differ give a message; once the second box matches, the check passes
            // again.
            Field<TextBox>(f, "txtPassword2").Text = "geheym";
            Assert.NotEqual("", f.CheckExportSettings());
            Field<TextBox>(f, "txtPassword2").Text = "geheim";
            Assert.Equal("", f.CheckExportSettings());
            f.Close();
        }
    }

    // Cancel during the export stops it at its first row: no table, plain or encrypted, goes into
    // the zip. After the export Cancel closes the wizard.
    [Fact]
    public void CancelStopsARunningExportAndOtherwiseCloses()
    {
        using (PlugTestEnv boxes = new PlugTestEnv())
        using (frmConnector f = Start())
        {
            ToCheckPage(f, "cancel", AuditFile("cancel.xaf", Xaf2));
            // Setting the private flag makes the form act as if an export were running, so Cancel
            // only marks it canceled and the form stays open.
            typeof(frmConnector).GetField("ExportIsRunning", Private).SetValue(f, true);
            Field<Button>(f, "cmdCancel").PerformClick();
            Assert.True(Field<bool>(f, "ExportIsCanceled"));
            Assert.True(f.Visible);
            Field<Button>(f, "cmdNext").PerformClick();
            // With the cancel flag set, the export run by Next writes only AdmInfo.xml into the
            // zip.
            Assert.Equal(new[] { "AdmInfo.xml" }, Unzip(Directory.GetFiles(Global.Exportfolder, "*.czq").Single()).Keys);
            // After the export, Cancel closes the form and disposes it.
            Field<Button>(f, "cmdCancel").PerformClick();
            Assert.True(f.IsDisposed);
        }
    }

    // King reads the journal file's name after the '*' of the mutation table's File.
    [Fact]
    public void KingTablesGetTheirFiles()
    {
        // Rows get only a Key, so every File starts out null until SetKingFiles fills it.
        DataTable tables = new DataTable();
        tables.Columns.Add("Key");
        tables.Columns.Add("File");
        foreach (string key in new[] { "1", "4", "7", "8", "10" })
            tables.Rows.Add(key);
        // Arguments are journal, ledger, mutations and VAT file. The expected list shows that Key
        // 1 gets the ledger file and Key 4 the journal file. Key 7 gets
        // "mutaties.csv*dagboek.csv", Key 8 the mutations file and Key 10 the VAT file.
        frmConnector.SetKingFiles(tables, "dagboek.csv", "grootboek.csv", "mutaties.csv", "btw.csv");
        Assert.Equal(new[] { "grootboek.csv", "dagboek.csv", "mutaties.csv*dagboek.csv", "mutaties.csv", "btw.csv" },
            tables.Rows.Cast<DataRow>().Select(r => r["File"].ToString()));
    }
}
