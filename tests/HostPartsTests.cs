/*
 * Builds, in a new temp folder, the files that a package's host would leave behind: a data folder
 * with its .DAT file, an audit file, or the .txt files of an export tool. It then runs the plug's
 * class on them and compares the rows or text lines that come out, with the thread culture set to
 * nl-NL. Where a test changes a static Global folder, it saves the old value and puts it back in
 * finally, and it deletes its folder there too. The export-tool tests never run the tool. Export
 * writes the file the tool would write, and Exported sets by reflection the fields that InitTable
 * would set, before GetNextRow is called.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using IxroFen;
using Xunit;

// The parts of host-joined plugs that run here without their host, each through the plug's own
// class: AFAS DOS's AFASD004.DAT, the audit-file parser's .txt files, and Exact's reading of the
// .txt files that its export tool writes.
public class HostPartsTests
{
    /// <summary>
    /// The connector fields that these tests read and set (edw, CurrentTable, dtTable) are private
    /// instance fields.
    /// </summary>
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    static string NewFolder(string name)
    {
        // A new GUID in the name stops tests and reruns from sharing a folder; the "N" format
        // writes it as 32 hex digits with no hyphens.
        string dir = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    // The users' culture: the packages' amounts carry a decimal comma.
    static void Dutch(Action test)
    {
        // The culture is saved first so that finally can restore it even when an assertion inside
        // test throws; otherwise a failed test would leave nl-NL on the thread.
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        Thread.CurrentThread.CurrentCulture = new CultureInfo("nl-NL");
        try { test(); }
        finally { Thread.CurrentThread.CurrentCulture = culture; }
    }

    // ---- AFAS DOS: the administration list and the VAT codes come from AFASD004.DAT ----

    // One VAT slot as InitializeAdministration reads it: id, a byte, the percentage, four bytes,
    // the account, thirteen bytes, then 'V' for VAT to pay.
    static void VatSlot(byte[] dat, int slot, byte id, float percentage, short account, char side)
    {
        // Slots are 40 bytes apart and start at byte 1, so slot 0 starts at 1 and slot 1 at 41.
        // The float goes at at+2, the short account at at+10 and the side letter at at+25: slot 1,
        // for example, puts 'T' at byte 66. BitConverter writes the values in the machine's byte
        // order.
        int at = 1 + slot * 40;
        dat[at] = id;
        BitConverter.GetBytes(percentage).CopyTo(dat, at + 2);
        BitConverter.GetBytes(account).CopyTo(dat, at + 10);
        dat[at + 25] = (byte)side;
    }

    [Fact]
    public void AfasDosListsItsAdministrationsAndVatCodesFromTheDatFile()
    {
        string root = NewFolder("afas");
        // The test gives these files and the backup folder no content, so only their presence can
        // matter.
        File.WriteAllText(Path.Combine(root, "afas0000.exe"), "");
        Directory.CreateDirectory(Path.Combine(root, "backup"));
        string admin = Path.Combine(root, "001");
        Directory.CreateDirectory(admin);
        foreach (string ddf in new[] { "FILE.DDF", "FIELD.DDF", "INDEX.DDF" })
            File.WriteAllText(Path.Combine(admin, ddf), "");
        // 40096 bytes end exactly after the year: the name takes the 24 bytes from 40000 to 40023,
        // and the short year takes 40094 and 40095.
        byte[] dat = new byte[40096];
        VatSlot(dat, 0, 1, 19f, 1500, 'V');
        // Slot 1 gets side 'T' rather than 'V'. The rows expected below put its account 1510 in
        // the last column, and the account 1500 of the 'V' slot in the fourth.
        VatSlot(dat, 1, 2, 6f, 1510, 'T');
        // PadRight fills the name out to 24 characters with spaces; the expected display name
        // "Test BV (2006)" shows no trailing spaces.
        Encoding.ASCII.GetBytes("Test BV".PadRight(24)).CopyTo(dat, 40000);
        BitConverter.GetBytes((short)2006).CopyTo(dat, 40094);
        File.WriteAllBytes(Path.Combine(admin, "AFASD004.DAT"), dat);

        // AFASDOSfolder is shared static state. It is saved here and restored in finally so that
        // later tests see the old folder.
        string folder = Global.AFASDOSfolder;
        try
        {
            Global.AFASDOSfolder = root;
            // The environment collects the messages the plug shows; the last assertion reads them.
            using (PlugTestEnv boxes = new PlugTestEnv())
            {
                // The Label and the smGrid only satisfy the constructor; the test reads neither of
                // them.
                AFASDOS afas = new AFASDOS(new Label(), new smGrid());
                // Folder 001 is the only administration under root, so exactly one row is
                // expected. It holds the name with the year in parentheses, the full folder path,
                // the folder name, and the year as text.
                DataRow a = Assert.Single(afas.GetAdministrations().Rows.Cast<DataRow>());
                Assert.Equal(new object[] { "Test BV (2006)", admin, "001", "2006" }, a.ItemArray);

                // The .DAT file is read first; the Pervasive driver, the host, then cannot connect.
                Assert.False(afas.LogOn(admin));
                // The year is the short written at offset 40094, which is already set although
                // LogOn returned false.
                Assert.Equal(2006, afas.FinancialYear);
                // InitTable still succeeds after the failed LogOn; the VAT rows come from the
                // slots of the .DAT file.
                Assert.True(afas.InitTable(Plug.Tables.VATcode, "", false));
                // The percentage comes out as text without decimals ("19", "6"), and the
                // description names the side and the percentage. The last two columns hold the pay
                // account and the claim account, with DBNull for the side the slot does not have.
                Assert.Equal(new object[] { "1", "Af te dragen BTW 19%", "19", "1500", DBNull.Value }, afas.GetNextRow()[0].ItemArray);
                Assert.Equal(new object[] { "2", "Te vorderen BTW 6%", "6", DBNull.Value, "1510" }, afas.GetNextRow()[0].ItemArray);
                // GetNextRow returns null after the two filled slots; the zero-filled slots that
                // follow give no row.
                Assert.Null(afas.GetNextRow());
                // The failed connection is reported.
                Assert.NotEmpty(boxes.Messages);
            }
        }
        finally
        {
            Global.AFASDOSfolder = folder;
            // The recursive delete removes the whole fake installation, the .DAT file included.
            Directory.Delete(root, true);
        }
    }

    // ---- Audit files, plugs 35 and 37: the parser writes one .txt file per table ----

    const string Xaf3 = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<auditfile xmlns=""http://www.auditfiles.nl/XAF/3.2"">
  <header><fiscalYear>2023</fiscalYear><startDate>2023-01-01</startDate><endDate>2023-12-31</endDate>
    <curCode>EUR</curCode><dateCreated>2024-01-15</dateCreated>
    <softwareDesc>Unit 4 Multivers</softwareDesc><softwareVersion>9.0</softwareVersion></header>
  <company>
    <companyIdent>12345678</companyIdent><companyName>Test BV</companyName>
    <taxRegistrationCountry>NL</taxRegistrationCountry>
    <customersSuppliers>
      <customerSupplier><custSupID>D100</custSupID><custSupName>Klant BV</custSupName><custSupTp>C</custSupTp></customerSupplier>
      <customerSupplier><custSupID>C200</custSupID><custSupName>Leverancier BV</custSupName><custSupTp>S</custSupTp></customerSupplier>
    </customersSuppliers>
    <generalLedger>
      <ledgerAccount><accID>1300</accID><accDesc>Debiteuren</accDesc><accTp>B</accTp></ledgerAccount>
      <ledgerAccount><accID>8000</accID><accDesc>Omzet</accDesc><accTp>P</accTp></ledgerAccount>
      <basics><basic><basicType>02</basicType><basicID>KP1</basicID><basicDesc>Kostenplaats 1</basicDesc></basic></basics>
    </generalLedger>
    <vatCodes><vatCode><vatID>1</vatID><vatDesc>Hoog</vatDesc><vatToPayAccID>1500</vatToPayAccID><vatToClaimAccID>1510</vatToClaimAccID></vatCode></vatCodes>
    <transactions><linesCount>2</linesCount><totalDebit>121.50</totalDebit><totalCredit>121.50</totalCredit>
      <journal><jrnID>V</jrnID><desc>Verkoop</desc><jrnTp>S</jrnTp>
        <transaction><nr>1</nr><desc>Factuur 1</desc><periodNumber>3</periodNumber><trDt>2023-03-15</trDt>
          <trLine><nr>1</nr><accID>1300</accID><docRef>F1</docRef><effDate>2023-03-15</effDate><desc>Factuur 1</desc>
            <amnt>121.50</amnt><amntTp>D</amntTp><custSupID>D100</custSupID><costID>KP1</costID></trLine>
          <trLine><nr>2</nr><accID>8000</accID><docRef>F1</docRef><effDate>2023-03-15</effDate><desc>Omzet</desc>
            <amnt>121.50</amnt><amntTp>C</amntTp></trLine>
        </transaction></journal>
      <subledgers><subledger><sbType>CU</sbType><sbDesc>Debiteuren</sbDesc>
        <sbLine><nr>1</nr><jrnID>V</jrnID><trNr>1</trNr><trLineNr>1</trLineNr><desc>Factuur 1</desc><amnt>121.50</amnt>
          <amntTp>D</amntTp><custSupID>D100</custSupID><invRef>F1</invRef></sbLine></subledger></subledgers>
    </transactions>
  </company>
</auditfile>";

    /// <summary>
    /// The second audit-file format: it has no namespace, and each line has separate debitAmount
    /// and creditAmount elements instead of amnt with amntTp. It holds one transaction line in
    /// period 3, so a period range of 4 to 12 must leave no mutation.
    /// </summary>
    const string Xaf2 = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<auditfile>
  <header><auditfileVersion>CLAIR2.00.00</auditfileVersion><companyID>1</companyID><companyName>Test BV</companyName>
    <fiscalYear>2006</fiscalYear><productID>Multivers</productID><productVersion>7.0</productVersion></header>
  <generalLedger>
    <ledgerAccount><accountID>8000</accountID><accountDesc>Omzet</accountDesc><accountType>W</accountType></ledgerAccount>
  </generalLedger>
  <transactions><journal><journalID>V</journalID><description>Verkoop</description><type>V</type>
    <transaction><transactionID>1</transactionID><description>Factuur 1</description><period>3</period><transactionDate>2006-03-15</transactionDate>
      <line><recordID>1</recordID><accountID>8000</accountID><documentID>F1</documentID><description>Omzet</description>
        <debitAmount>0</debitAmount><creditAmount>121.50</creditAmount></line>
    </transaction></journal></transactions>
</auditfile>";

    // The lines of one .txt file the parser wrote, header first.
    static string[] Txt(string name)
    {
        // Every Parse writes the same file names into ApplicationDataFolderTemp and replaces the
        // earlier output, so a test must read a file before it parses again.
        return File.ReadAllLines(Path.Combine(Global.ApplicationDataFolderTemp, name));
    }

    // What the program does with an audit file: AuditFileXML2.SetAuditFile reads the header, the
    // wizard takes its year, and the first InitTable parses the file into the .txt files before it
    // reads them back through Jet (the host).
    static HeaderInfo Parse(string xml, int periodFrom, int periodTill)
    {
        // Each audit file gets a new folder of its own, which is deleted once parsing is done; the
        // .txt output is written elsewhere and stays.
        string file = Path.Combine(NewFolder("xaf"), "audit.xaf");
        File.WriteAllText(file, xml);
        AuditFileXML2 afx2 = new AuditFileXML2(new smGrid());
        afx2.FinancialPeriodFrom = periodFrom;
        afx2.FinancialPeriodTill = periodTill;
        // SetAuditFile must succeed: it fills FinancialYear and HeaderInfo, and both are used
        // below.
        Assert.True(afx2.SetAuditFile(file));
        // The parser receives only the period range, so the year reaches it through
        // Global.FinancialYearFrom, which is set before it is constructed.
        Global.FinancialYearFrom = afx2.FinancialYear;
        AuditFileXMLParser parser = new AuditFileXMLParser(afx2.FinancialPeriodFrom, afx2.FinancialPeriodTill);
        // ToLower makes the comparison ignore case; any other version, such as CLAIR2.00.00,
        // leaves Auditfileversion30 false.
        parser.Auditfileversion30 = afx2.HeaderInfo.AuditFileVersion.ToLower() == "clair3.00.00";
        // The parser returns the header as it read it; the tests check its Software and
        // CompanyName.
        HeaderInfo header = parser.ParseXMLFileAndCreateCSVFiles(file);
        Directory.Delete(Path.GetDirectoryName(file), true);
        return header;
    }

    [Fact]
    public void AnXaf3AuditFileBecomesTextFilesWithTheCorrectionsOfItsPackage()
    {
        // Under nl-NL the amounts are written as 121,50 in the .txt files.
        Dutch(delegate
        {
            HeaderInfo header = Parse(Xaf3, 1, 12);

            // The header's software description is expected to give enmSoftwareType.Multivers.
            Assert.Equal(AuditFileXMLParser.enmSoftwareType.Multivers, header.Software);
            Assert.Equal("Test BV", header.CompanyName);
            // Skip(1) drops the header line of column names. Every field is quoted and separated
            // by ';', and journal type S is expected to come out as "3".
            Assert.Equal(new[] { "\"V\";\"Verkoop\";\"3\";\"\"" }, Txt("Journal.txt").Skip(1));
            // Account type B is expected to become "1" and type P "2".
            Assert.Equal(new[] { "\"1300\";\"Debiteuren\";\"1\";\"\";\"\"", "\"8000\";\"Omzet\";\"2\";\"\";\"\"" }, Txt("GeneralLedger.txt").Skip(1));
            // Relations of type C go to Customers.txt and relations of type S to Suppliers.txt,
            // one file per side.
            Assert.Equal(new[] { "\"D100\";\"Klant BV\";\"\";\"\";\"\"" }, Txt("Customers.txt").Skip(1));
            Assert.Equal(new[] { "\"C200\";\"Leverancier BV\";\"\";\"\";\"\"" }, Txt("Suppliers.txt").Skip(1));
            // The basic of basicType 02 is expected to become the cost center.
            Assert.Equal(new[] { "\"KP1\";\"Kostenplaats 1\"" }, Txt("Costcenter.txt").Skip(1));
            // The vatCode's pay account and claim account come after an empty third field.
            Assert.Equal(new[] { "\"1\";\"Hoog\";\"\";\"1500\";\"1510\"" }, Txt("Vatcode.txt").Skip(1));
            // Each line has a two-digit period ("03") and dd-MM-yyyy dates. The debit line has
            // 121,50 as both amount and debit, and the credit line has -121,50 as amount and
            // 121,50 as credit. The customer D100 appears twice on the debit line, and the cost
            // center KP1 only there.
            Assert.Equal(new[] {
                "\"1\";\"\";\"2023\";\"V\";\"1300\";\"03\";\"15-03-2023\";\"1\";\"D100\";\"D100\";\"\";\"F1\";\"15-03-2023\";\"Factuur 1\";\"121,50\";\"121,50\";\"\";\"KP1\";\"\";\"\";\"\";\"\";\"0\";\"\";\"0\";\"0\"",
                "\"1\";\"\";\"2023\";\"V\";\"8000\";\"03\";\"15-03-2023\";\"2\";\"\";\"\";\"\";\"F1\";\"15-03-2023\";\"Omzet\";\"-121,50\";\"\";\"121,50\";\"\";\"\";\"\";\"\";\"\";\"0\";\"\";\"0\";\"0\"" },
                Txt("LedgerMutations.txt").Skip(1));
            // The subledger line becomes the customer mutation; its date stays in yyyy-MM-dd form,
            // unlike in LedgerMutations.txt.
            Assert.Equal(new[] { "\"D100\";\"V\";\"F1\";\"\";\"2023-03-15\";\"2023\";\"03\";\"Factuur 1\";\"\";\"\";\"121,50\";\"0\";\"0\";\"121,50\";\"\"" },
                Txt("CustomerMutation.txt").Skip(1));
            // Only the header line: the audit file has no supplier subledger.
            Assert.Single(Txt("SupplierMutation.txt"));

            // A byte-order mark before the declaration, as many exporters write one, changes
            // nothing. The header starts its line, so the file is read as given, not rewritten.
            string[] mutations = Txt("LedgerMutations.txt");
            // The environment records any message the second parse shows; none is expected.
            using (PlugTestEnv boxes = new PlugTestEnv())
            {
                // Replace moves <header> to the start of its line, so the only change is the
                // U+FEFF mark in front.
                Parse("\uFEFF" + Xaf3.Replace("\n  <header>", "\n<header>"), 1, 12);
                // The whole file is compared, header line included, with the output of the first
                // parse.
                Assert.Equal(mutations, Txt("LedgerMutations.txt"));
                Assert.Empty(boxes.Messages);
            }
        });
    }

    // An XAF 2 file takes the version 2 readers; the package's own journal types hold there, and
    // lines outside the chosen periods are left out.
    [Fact]
    public void AnXaf2AuditFileKeepsThePackagesJournalTypesAndThePeriodRange()
    {
        // The amounts in the XAF 2 lines are also written with a decimal comma.
        Dutch(delegate
        {
            // Journal type V is expected to give "3", the same value that type S gives in the XAF
            // 3 file.
            Parse(Xaf2, 1, 12);
            Assert.Equal(new[] { "\"V\";\"Verkoop\";\"3\";\"\"" }, Txt("Journal.txt").Skip(1));
            string line = Assert.Single(Txt("LedgerMutations.txt").Skip(1));
            // StartsWith leaves the later fields unchecked.
            Assert.StartsWith("\"1\";\"\";\"2006\";\"V\";\"8000\";\"03\";\"15-03-2006\";\"1\";\"\";\"\";\"\";\"F1\";", line);
            // Here the missing debit reads "0", where the XAF 3 credit line had an empty field.
            Assert.Contains("\"Omzet\";\"-121,50\";\"0\";\"121,50\";", line);

            // Period 3 lies outside 4 to 12, so only the header line remains.
            Parse(Xaf2, 4, 12);
            Assert.Single(Txt("LedgerMutations.txt"));
        });
    }

    // ---- Exact DOS and Windows: the .txt files of the export tool, read and corrected ----

    // What InitTable does once EPlug.exe, the host's export tool, has written the table's file.
    static void Exported(object plug, Plug.Tables table)
    {
        // edw is the plug's private ExactDOSandWindows object; it gives the empty table for the
        // chosen kind of table.
        ExactDOSandWindows edw = (ExactDOSandWindows)plug.GetType().GetField("edw", Private).GetValue(plug);
        DataTable dt = edw.GetEmptyDataTableAndLookupTables(table);
        // As InitTable would leave it, dtTable starts with one blank row.
        dt.Rows.Add(dt.NewRow());
        // CurrentTable and dtTable are private, so both are set by reflection.
        plug.GetType().GetField("CurrentTable", Private).SetValue(plug, table);
        plug.GetType().GetField("dtTable", Private).SetValue(plug, dt);
    }

    // A file as the export tool writes it: quoted fields, each line ending in ';'.
    static void Export(string file, params string[] lines)
    {
        // The files go to the "temp" folder under ApplicationDataFolder. Each field is quoted and
        // followed by ';': "1001|Klant BV" becomes "1001";"Klant BV";. The first line passed in is
        // the header of column names.
        File.WriteAllLines(Path.Combine(Global.ApplicationDataFolder, "temp", file),
            lines.Select(l => string.Concat(l.Split('|').Select(f => "\"" + f + "\";"))));
    }

    /// <summary>
    /// Calls GetNextRow until it returns null and turns the first row of each result into a map
    /// from column name to text.
    /// </summary>
    static List<Dictionary<string, string>> Rows(ExactDos exd)
    {
        List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
        // Only r[0] of each returned array is kept; DBNull reads as an empty string through
        // ToString.
        for (DataRow[] r = exd.GetNextRow(); r != null; r = exd.GetNextRow())
            rows.Add(r[0].Table.Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName, c => r[0][c].ToString()));
        return rows;
    }

    static ExactDos StartExactDos(string data)
    {
        // An earlier connector's finalizer deletes the .txt files in the temp folder.
        GC.Collect();
        // Waiting for the finalizers means a late finalizer cannot delete the .txt files that this
        // test is about to export.
        GC.WaitForPendingFinalizers();
        // An empty bedryf file in the data folder; the test gives it no content.
        File.WriteAllText(Path.Combine(data, "bedryf"), "");
        Global.ExactDOSfolder = data;
        ExactDos exd = new ExactDos(new smGrid());
        // LogOn must succeed with only that file in the folder.
        Assert.True(exd.LogOn("001"));
        // Year 2006 and periods 1 to 12 match the bkjrcode and periode fields of the exported
        // lines.
        exd.FinancialYearFrom = 2006;
        exd.FinancialYearTill = 2006;
        exd.FinancialPeriodFrom = 1;
        exd.FinancialPeriodTill = 12;
        return exd;
    }

    // The ledger mutations are split into debit and credit and give their VAT to the customer
    // mutation of the same invoice, whose net amount follows.
    [Fact]
    public void ExactDosMutationsAreSplitAndTheInvoiceGetsItsVat()
    {
        string data = NewFolder("exactdos");
        string folder = Global.ExactDOSfolder;
        try
        {
            Dutch(delegate
            {
                ExactDos exd = StartExactDos(data);
                // The 8000 line carries VAT code 2 with -21,00 in btw_bdr_3; the 1300 line has
                // none.
                Export("gbkmut.txt", "reknr|bkstnr|dagbknr|datum|crdnr|debnr|kstplcode|kstdrcode|bkjrcode|periode|bdr_hfl|oms25|btw_code|btw_bdr_3",
                    "1300|70001|70|15-03-2006||1001|||2006|3|121,00|Factuur 70001||",
                    "8000|70001|70|15-03-2006||1001|||2006|3|-100,00|Factuur 70001|2|-21,00");
                Exported(exd, Plug.Tables.LedgerMutation);
                List<Dictionary<string, string>> mutations = Rows(exd);
                Assert.Equal(2, mutations.Count);
                // Amount keeps its sign, and the sign picks the side: 121,00 gives debit 121,00
                // and credit 0, while -100,00 gives debit 0 and credit 100,00.
                Assert.Equal(new[] { "1300", "121,00", "121,00", "0" }, new[] { "LedgerCode", "Amount", "DebitAmount", "CreditAmount" }.Select(c => mutations[0][c]));
                Assert.Equal(new[] { "8000", "-100,00", "0", "100,00", "2", "-21,00" },
                    new[] { "LedgerCode", "Amount", "DebitAmount", "CreditAmount", "VATcode", "VATamount" }.Select(c => mutations[1][c]));

                // The invoice number in bkstnr_fa, 70001, is the bkstnr of both ledger mutations
                // read above on the same plug.
                Export("debmut.txt", "debnr|bkjrcode|periode|dagbknr|bkstnr|datum|oms25|bdr_hfl|bkstnr_fa",
                    "1001|2006|3|70|70001|15-03-2006|Factuur 70001|121,00|70001");
                Exported(exd, Plug.Tables.CustomerMutation);
                Dictionary<string, string> invoice = Assert.Single(Rows(exd));
                // The VAT 21,00 is the 8000 line's -21,00 with its sign dropped, and the net
                // amount is 121,00 - 21,00 = 100,00.
                Assert.Equal(new[] { "1001", "121,00", "21,00", "100,00" }, new[] { "CustomerCode", "TotalAmount", "VATamount", "NettAmount" }.Select(c => invoice[c]));
            });
        }
        finally
        {
            // Global.ExactDOSfolder is shared; the saved value goes back before the folder is
            // deleted.
            Global.ExactDOSfolder = folder;
            Directory.Delete(data, true);
        }
    }

    // The codes Exact uses become the standard ones, and relations get their payment terms and
    // (DOS) VAT numbers from the lookup files exported with them.
    [Fact]
    public void ExactDosCodesAndLookupsBecomeTheStandardFields()
    {
        string data = NewFolder("exactdos");
        string folder = Global.ExactDOSfolder;
        try
        {
            Dutch(delegate
            {
                ExactDos exd = StartExactDos(data);
                // betcd maps term code 30 to "30 dagen"; in btwdc, the 'd' row links customer 1001
                // to a VAT number.
                Export("betcd.txt", "betcond|termijn", "30|30 dagen");
                Export("btwdc.txt", "code_dc|nummer_dc|btw_nummer", "d|1001|NL001234567B01");
                Export("debitr.txt", "debnr|naam|Adres1|Postcode|Woonpl|Telnr|Faxnr|Banknr|Pstbanknrd|betcond",
                    "1001|Klant BV|Straat 1|1234 AB|Utrecht|||||30", "1002|Ander BV|Straat 2|1234 AB|Utrecht|||||");
                Exported(exd, Plug.Tables.Customer);
                // Customer 1002 has no betcond and no btwdc line, so both of its lookups are
                // expected empty.
                Assert.Equal(new[] { "Klant BV|30 dagen|NL001234567B01", "Ander BV||" }, Rows(exd).Select(r => r["Name"] + "|" + r["TermsOfPayment"] + "|" + r["VATnumber"]));

                Export("dagbk.txt", "dagbknr|oms25|type_dgbk|reknr", "10|Kas|K|1000", "60|Inkoop|I|1600", "70|Verkoop|V|1300", "90|Memoriaal|M|");
                Exported(exd, Plug.Tables.Journal);
                // Journal types K, I, V and M are expected to come out as 1 to 4, in that row
                // order.
                Assert.Equal(new[] { "1", "2", "3", "4" }, Rows(exd).Select(r => r["JournalTypeID"]));

                Export("grtbk.txt", "reknr|oms25|bal_vw", "1000|Kas|B", "8000|Omzet|W");
                Exported(exd, Plug.Tables.Ledger);
                // bal_vw B is expected to become "1" and W "2".
                Assert.Equal(new[] { "1", "2" }, Rows(exd).Select(r => r["LedgerTypeID"]));

                Export("btwtrs.txt", "btwtrscode|oms30|btwper|reknr|rek_btw_vk", "2|Hoog|1750|1510|1500");
                Exported(exd, Plug.Tables.VATcode);
                // btwper holds hundredths of a percent: 1750 / 100 = 17.5, written as 17,5 under
                // nl-NL.
                Assert.Equal("17,5", Assert.Single(Rows(exd))["Percentage"]);
            });
        }
        finally
        {
            // The folder setting is restored before the delete, even when an assertion failed.
            Global.ExactDOSfolder = folder;
            Directory.Delete(data, true);
        }
    }
}
