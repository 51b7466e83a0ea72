/*
 * Runs each ODBC connector as the wizard does, on a small database holding the package's tables.
 * PlugTestEnv creates the database, registers it as a data source, and answers the connector's
 * dialogs through Answer. Start selects the plug by key, and LogOn takes the first administration
 * and sets the year and period range. ReadTables then collects every table, with null for a table
 * the connector does not give. The assertions compare exported values as text, so they also fix
 * each connector's date format. Dialogs records which forms opened and in what order, and Messages
 * records the messages shown. The Global settings a connector reads are set before Start.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using IxroFen;
using Xunit;

/// <summary>
/// The connectors that reach their package through ODBC, each run as the wizard runs it on a small
/// database of the package's tables: SQLite through unixODBC, PostgreSQL where the connector's
/// own SQL names a schema.
/// </summary>
public class OdbcPlugTests
{
    /// <summary>
    /// PlugId maps the test's key to the plug's id; SetCurrentPlug must accept it.
    /// </summary>
    static Plug Start(int key)
    {
        // Each test gets a new Plug from the environment.
        Plug plug = PlugTestEnv.NewPlug();
        Assert.True(plug.SetCurrentPlug(PlugTestEnv.PlugId(plug, key)));
        return plug;
    }

    /// <summary>
    /// GetAdministrations fills dtAdmins, and the first row is used, so the first administration in
    /// the database is the one exported. Both date bounds are passed as DateTime.MinValue, which
    /// leaves only the year and period range as criteria.
    /// </summary>
    static DataRow LogOn(Plug plug, int yearFrom, int yearTill, int periodFrom, int periodTill)
    {
        plug.GetAdministrations();
        Assert.NotNull(plug.dtAdmins);
        DataRow admin = plug.dtAdmins.Rows[0];
        // PlugTestEnv.LogOn must succeed for the chosen administration and the first year.
        Assert.True(PlugTestEnv.LogOn(plug, admin, yearFrom));
        plug.SetMutationSelectionCriteria(yearFrom, yearTill, periodFrom, periodTill, DateTime.MinValue, DateTime.MinValue);
        return admin;
    }

    static string[] Column(DataTable t, string name)
    {
        // ToString turns DBNull into an empty string, so missing values compare as "".
        return t.Rows.Cast<DataRow>().Select(r => r[name].ToString()).ToArray();
    }

    // Navision's C/ODBC data source has a fixed name; the company is chosen with CN=. Its
    // accounting periods give each entry its year and period, and entries outside the chosen
    // years are left out.
    [Fact]
    public void Navision370ExportsACompanyThroughItsDataSource()
    {
        using (PlugTestEnv env = new PlugTestEnv())
        {
            // Years start where New Fiscal Year is 1: 2022 starts on 1 October 2022, and 2023 has
            // four periods starting in January, April, July and October. D5, dated 2024, falls
            // outside the chosen years, and the Vendor Ledger Entry of 2024 gives no supplier
            // mutation.
            string db = env.CreateDatabase("navision",
                "CREATE TABLE Company(Name TEXT)",
                "INSERT INTO Company VALUES('CRONUS')",
                "CREATE TABLE [CRONUS$Accounting Period]([Starting Date] DATETIME, [New Fiscal Year] INT)",
                "INSERT INTO [CRONUS$Accounting Period] VALUES ('2022-10-01 00:00:00',1),('2023-01-01 00:00:00',1),"
                    + "('2023-04-01 00:00:00',0),('2023-07-01 00:00:00',0),('2023-10-01 00:00:00',0),('2024-01-01 00:00:00',1)",
                "CREATE TABLE [G/L Account]([No.], Name, [Income/Balance])",
                "INSERT INTO [G/L Account] VALUES ('8000','Omzet',0)",
                "CREATE TABLE Vendor([No.], Name, Address, [Post Code], City, [VAT Registration No.])",
                "INSERT INTO Vendor VALUES ('L1','Leverancier','Weg 1','1234 AB','Utrecht','NL1')",
                "CREATE TABLE Customer([No.], Name, Address, [Post Code], City, [VAT Registration No.])",
                "INSERT INTO Customer VALUES ('K1','Klant','Laan 2','5678 CD','Breda','NL2')",
                "CREATE TABLE [Gen. Journal Batch](Name, Description, [Template Type], [Bal. Account No.], [Bal. Account Type])",
                "INSERT INTO [Gen. Journal Batch] VALUES ('BANK','Bank',1,'1100',3),('MEMO','Memoriaal',0,'1200',1)",
                "CREATE TABLE [Dimension Value](Code, Name, [Global Dimension No.])",
                "INSERT INTO [Dimension Value] VALUES ('KP1','Verkoop',1),('KD1','Product',2)",
                "CREATE TABLE [G/L Entry]([G/L Account No.], [Document No.], [Source Code], [Posting Date] DATETIME, [Global Dimension 1 Code],"
                    + " [Global Dimension 2 Code], Amount, [Debit Amount], [Credit Amount], Description, [VAT Prod. Posting Group], [VAT Amount])",
                "INSERT INTO [G/L Entry] VALUES ('8000','D1','VERK','2022-11-15 00:00:00','KP1','KD1',-100,0,100,'Oud','HOOG',-21),"
                    + "('8000','D2','VERK','2023-05-10 00:00:00','','',-200,0,200,'Verkoop','HOOG',-42),"
                    + "('8000','D3','VERK','2023-10-01 12:00:00','','',50,50,0,'Correctie','',0),"
                    + "('9999','D4','AFSL','2023-12-31 23:59:59','','',150,150,0,'Afsluiting','',0),"
                    + "('8000','D5','VERK','2024-02-01 00:00:00','','',-10,0,10,'Nieuw','',0)",
                "CREATE TABLE [Cust. Ledger Entry]([Customer No.], [Source Code], [Document No.], [Posting Date] DATETIME, [Due Date] DATETIME,"
                    + " Description, [Sales (LCY)], [Document Date] DATETIME, [Currency Code], [Open])",
                "INSERT INTO [Cust. Ledger Entry] VALUES ('K1','VERK','F1','2023-05-10 00:00:00','2023-06-09 00:00:00','Factuur',242,'2023-05-10 00:00:00','',1)",
                "CREATE TABLE [Vendor Ledger Entry]([Vendor No.], [Source Code], [External Document No.], [Posting Date] DATETIME, [Due Date] DATETIME,"
                    + " Description, [Purchase (LCY)], [Document Date] DATETIME, [Currency Code], [Open])",
                "INSERT INTO [Vendor Ledger Entry] VALUES ('L1','INK','I7','2024-01-15 00:00:00','2024-02-14 00:00:00','Inkoop',-121,'2024-01-15 00:00:00','',1)",
                "CREATE TABLE [VAT Posting Setup]([VAT Prod. Posting Group], [VAT Identifier], [VAT %], [Sales VAT Account], [Purchase VAT Account])",
                "INSERT INTO [VAT Posting Setup] VALUES ('HOOG','BTW hoog',21,'1500','1510')",
                "CREATE TABLE [User](timestamp, [User ID], Password, Name)",
                "INSERT INTO [User] VALUES (1,'JAN','x','Jan Jansen')",
                "CREATE TABLE [User Role](timestamp, [Role ID], Name)",
                "INSERT INTO [User Role] VALUES (1,'SUPER','Alle rechten')",
                "CREATE TABLE [Member Of]([User ID], [Role ID])",
                "INSERT INTO [Member Of] VALUES ('JAN','SUPER')",
                "CREATE TABLE Permission(timestamp, [Role ID], [Object Type], [Object ID], [Read Permission], [Insert Permission],"
                    + " [Modify Permission], [Delete Permission], [Execute Permission])",
                "INSERT INTO Permission VALUES (1,'SUPER',0,17,1,1,1,0,0)");
            // The database is registered under the connector's fixed data source name, with the
            // SQLite3 driver and its path as the Database attribute.
            env.AddDataSource("Navision3.60", "SQLite3", "Database", db);
            // OpenAccountsDate is Global state read by the plug, so it is set before Start.
            Global.OpenAccountsDate = new DateTime(2023, 12, 31);

            Plug plug = Start(13);
            // Years 2022 to 2023 with periods 1 to 12 cover both fiscal years that the periods
            // table defines.
            DataRow admin = LogOn(plug, 2022, 2023, 1, 12);
            Dictionary<Plug.Tables, DataTable> t = PlugTestEnv.ReadTables(plug);

            // The administration name comes from the Company table.
            Assert.Equal("CRONUS", admin["name"]);
            DataTable lm = t[Plug.Tables.LedgerMutation];
            // D5 is missing: 2024 lies outside the chosen years.
            Assert.Equal(new[] { "D1", "D2", "D3", "D4" }, Column(lm, "JournalEntryNumber"));
            // Worked through the periods table: D1 (15 November 2022) falls in 2022 period 1, D2
            // (10 May 2023) in 2023 period 2, and D3 (1 October 2023, 12:00) in period 4.
            Assert.Equal(new[] { "2022", "2023", "2023", "2023" }, Column(lm, "FinancialYear"));
            // The entry at 23:59:59 on the last day of the year's last period closes the year.
            Assert.Equal(new[] { "1", "2", "4", "999" }, Column(lm, "FinancialPeriod"));
            // The time of day is dropped from the dates.
            Assert.Equal(new[] { "15-11-2022", "10-05-2023", "01-10-2023", "31-12-2023" }, Column(lm, "Date"));
            // Template types 1 and 0 are expected to become 3 and 4. The batch with Bal. Account
            // Type 3 keeps its account 1100, and the one with type 1 gets an empty LedgerCode.
            Assert.Equal(new[] { "3", "4" }, Column(t[Plug.Tables.Journal], "JournalTypeID"));
            Assert.Equal(new[] { "1100", "" }, Column(t[Plug.Tables.Journal], "LedgerCode"));
            // The posting date of 10 May 2023 falls in the period that starts in April, so it is
            // period 2.
            Assert.Equal(new[] { "10-05-2023|09-06-2023|2023|2" },
                t[Plug.Tables.CustomerMutation].Rows.Cast<DataRow>().Select(r => r["InvoiceDate"] + "|" + r["DueDate"] + "|" + r["FinancialYear"] + "|" + r["FinancialPeriod"]));
            Assert.Empty(t[Plug.Tables.SupplierMutation].Rows);
            // The user row holds only User ID and Name; timestamp and Password are not among its
            // columns.
            Assert.Equal("JAN|Jan Jansen", string.Join("|", t[Plug.Tables.User].Rows[0].ItemArray));
            // Role ID, Object ID and the five permission flags make up the row; timestamp and
            // Object Type are not in it.
            Assert.Equal("SUPER|17|1|1|1|0|0", string.Join("|", t[Plug.Tables.UserGroupRight].Rows[0].ItemArray));
            // The invoice dates come from Document Date and Due Date, with the time dropped.
            Assert.Equal(new[] { "F1|10-05-2023|09-06-2023" },
                t[Plug.Tables.AccountsReceivable].Rows.Cast<DataRow>().Select(r => r["InvoiceNumber"] + "|" + r["InvoiceDate"] + "|" + r["DueDate"]));
            // AccountsPayable is expected null rather than an empty table.
            Assert.Null(t[Plug.Tables.AccountsPayable]);
            // Only the value of Global Dimension 1 becomes a cost center; KD1 of dimension 2 does
            // not.
            Assert.Equal(new[] { "KP1" }, Column(t[Plug.Tables.CostCenter], "Code"));
            // The run must show no message at all.
            Assert.Empty(env.Messages);
        }
    }

    // Exact Financials' tables; the Progress edition names the same columns with hyphens.
    static readonly string[] ExactTables = {
        "CREATE TABLE admdat(adm_nr, adm_name)",
        "INSERT INTO admdat VALUES ('001','Bedrijf A'),('002','Bedrijf B')",
        "CREATE TABLE gbrek(adm_nr, gb_nr, omschr, bal_vw)",
        "INSERT INTO gbrek VALUES ('001','8000','Omzet','W'),('002','9000','Anders','B')",
        "CREATE TABLE crediteur(adm_nr, cred_nr, naam, adres, postcode, plaats)",
        "CREATE TABLE debiteur(adm_nr, deb_nr, naam, adres, postcode, plaats)",
        "INSERT INTO debiteur VALUES ('001','K1','Klant','Laan 2','5678 CD','Breda')",
        "CREATE TABLE dagboek(adm_nr, dgb_code, omschr, dgb_type, gb_nr)",
        "INSERT INTO dagboek VALUES ('001','V','Verkoop',2,'1300'),('001','K','Kas',7,'1000'),('001','B','Bank',8,'1100'),('001','M','Memoriaal',5,'')",
        "CREATE TABLE kostenplaats(adm_nr, kpl_code, omschr)",
        "CREATE TABLE kostendrager(adm_nr, kdr_code, omschr)",
        "CREATE TABLE gbmut(adm_nr, gb_nr, boekst_nr, dgb_code, boek_datum DATE, cred_nr, deb_nr, kpl_code, kdr_code, fin_jaar, fin_per, bedrag NUMERIC(15,2), omschr, btw_code, btw_bedrag NUMERIC(15,2))",
        "INSERT INTO gbmut VALUES ('001','8000','B1','V','2023-05-10','','K1','','',2023,5,-250,'Verkoop','H',0),"
            + "('001','1300','B1','V','2023-05-10','','K1','','',2023,5,302.5,'Verkoop','',52.5),"
            + "('001','8000','B2','M','2023-12-31','','','','',2023,13,10,'Na de periode','',0),"
            + "('002','9000','B3','M','2023-05-10','','','','',2023,5,10,'Ander bedrijf','',0)",
        "CREATE TABLE debmut(adm_nr, deb_nr, dgb_code, fact_nr, fact_datum, verv_datum, boek_datum, fin_jaar, fin_per, omschr, bedrag NUMERIC(15,2), btw_bedrag NUMERIC(15,2))",
        "INSERT INTO debmut VALUES ('001','K1','V','F1','2023-05-10','2023-06-09','2023-05-11',2023,5,'Factuur',302.5,52.5)",
        "CREATE TABLE credmut(adm_nr, cred_nr, dgb_code, fact_nr, fact_datum, verv_datum, boek_datum, fin_jaar, fin_per, omschr, bedrag, btw_bedrag)",
        "CREATE TABLE btwcode(adm_nr, btw_code, omschr, btw_perc, gb_nr_af, gb_nr_vord)",
        "INSERT INTO btwcode VALUES ('001','H','Hoog',21,'1500','1510')",
        "CREATE TABLE credopen(adm_nr, cred_nr, fact_nr, fact_datum, verv_datum, omschr, bedrag, saldo, val_code)",
        "CREATE TABLE debopen(adm_nr, deb_nr, fact_nr, fact_datum, verv_datum, omschr, bedrag, saldo, val_code)",
        "INSERT INTO debopen VALUES ('001','K1','F1','2023-05-10','2023-06-09','Factuur',302.5,100,'EUR'),"
            + "('001','K1','F0','2023-01-10','2023-02-09','Betaald',50,0,'EUR'),('001','K1','F9','2024-01-10','2024-02-09','Later',50,50,'EUR')"
    };

    // The corrections both Exact Financials connectors make, on the rows of administration 001.
    static void AssertExactFinancialsExport(Dictionary<Plug.Tables, DataTable> t)
    {
        // Ledger 9000 belongs to administration 002, so only 8000 is expected.
        Assert.Equal(new[] { "8000" }, Column(t[Plug.Tables.Ledger], "Code"));
        // The four dagboek rows (types 2, 7, 8 and 5) are expected to come out as 1 to 4.
        Assert.Equal(new[] { "1", "2", "3", "4" }, Column(t[Plug.Tables.Journal], "JournalTypeID"));
        // B2 is in period 13, outside 1 to 12, and B3 belongs to 002, so two rows remain.
        DataTable lm = t[Plug.Tables.LedgerMutation];
        Assert.Equal(new[] { "10-05-2023", "10-05-2023" }, Column(lm, "Date"));
        // The amount's sign picks the side: -250 gives credit 250, and 302.5 gives debit 302.5.
        Assert.Equal(new[] { "0", "302.5" }, Column(lm, "DebitAmount"));
        Assert.Equal(new[] { "250", "0" }, Column(lm, "CreditAmount"));
        DataRow cm = Assert.Single(t[Plug.Tables.CustomerMutation].Rows.Cast<DataRow>());
        // The dates come from fact_datum, verv_datum and boek_datum, and the net amount is 302.5 -
        // 52.5 = 250.0.
        Assert.Equal("10-05-2023|09-06-2023|11-05-2023|250.0", cm["InvoiceDate"] + "|" + cm["DueDate"] + "|" + cm["EntryDate"] + "|" + cm["NettAmount"]);
        // credmut exists but is empty, and SupplierMutation is expected null.
        Assert.Null(t[Plug.Tables.SupplierMutation]);
        // Only F1 is expected: F0 has saldo 0, and F9 is dated 2024-01-10, after OpenAccountsDate.
        Assert.Equal(new[] { "F1" }, Column(t[Plug.Tables.AccountsReceivable], "InvoiceNumber"));
        Assert.Equal(new[] { "10-05-2023" }, Column(t[Plug.Tables.AccountsReceivable], "InvoiceDate"));
    }

    // On the first run the connector tries the Oracle driver it finds among the installed ODBC
    // drivers; that fails here, so its dialog opens and the user chooses the data source.
    [Fact]
    public void ExactFinancialsAsksForTheDataSourceAndExportsAnAdministration()
    {
        using (PlugTestEnv env = new PlugTestEnv())
        {
            env.AddDataSource("ExactFin", "SQLite3", "Database", env.CreateDatabase("exact", ExactTables));
            // The empty connect method is what makes this run the first one.
            Global.ExactFinancialsConnectMethod = "";
            Global.OpenAccountsDate = new DateTime(2023, 12, 31);
            // When the form opens, the test picks the DSN option, types the data source name and
            // presses OK.
            env.Answer<frmExactFinancials>(f =>
            {
                PlugTestEnv.Click(f, "rbDSN");
                PlugTestEnv.Set(f, "txtDSN", "ExactFin");
                PlugTestEnv.Click(f, "cmdOK");
            });

            Plug plug = Start(18);
            DataRow admin = LogOn(plug, 2023, 2023, 1, 12);

            // Exactly one dialog opened.
            Assert.Equal(new[] { "frmExactFinancials" }, env.Dialogs);
            // The choice the dialog made is stored in Global as connect method "1".
            Assert.Equal("1", Global.ExactFinancialsConnectMethod);
            // AdminNr and dbname both carry adm_nr.
            Assert.Equal("001|001|Bedrijf A", admin["AdminNr"] + "|" + admin["dbname"] + "|" + admin["name"]);
            AssertExactFinancialsExport(PlugTestEnv.ReadTables(plug));
        }
    }

    // The Progress edition always opens its dialog first; here the user connects with a
    // connection string and no table prefix.
    [Fact]
    public void ExactFinancialsProgressConnectsWithAConnectionStringAndExportsAnAdministration()
    {
        using (PlugTestEnv env = new PlugTestEnv())
        {
            // The pattern quotes every lower-case name that contains an underscore and turns each
            // underscore into a hyphen: adm_nr becomes "adm-nr" and boek_datum becomes
            // "boek-datum". Single words such as gbrek or omschr, and values with capitals or
            // spaces, stay as they are.
            string[] progressTables = ExactTables.Select(sql => System.Text.RegularExpressions.Regex.Replace(sql,
                @"\b[a-z]+(_[a-z]+)+\b", m => "\"" + m.Value.Replace('_', '-') + "\"")).ToArray();
            string db = env.CreateDatabase("exactprogress", progressTables);
            // The connection string names a driver rather than a data source, so the driver is
            // registered on its own.
            PlugTestEnv.RegisterDriver("SQLite3");
            Global.ExactFinancialsProgressConnectMethod = "1";
            // The SQLite tables have no schema. The saved prefix "PUB." is therefore replaced
            // through the dialog, which sets txtPrefix empty.
            Global.ExactFinancialsProgressPrefix = "PUB.";
            Global.OpenAccountsDate = new DateTime(2023, 12, 31);
            env.Answer<frmExactFinancialsProgress>(f =>
            {
                PlugTestEnv.Click(f, "rbConnectionString");
                PlugTestEnv.Set(f, "txtConnectString", "Driver=SQLite3;Database=" + db);
                PlugTestEnv.Set(f, "txtPrefix", "");
                PlugTestEnv.Click(f, "cmdOK");
            });

            Plug plug = Start(28);
            DataRow admin = LogOn(plug, 2023, 2023, 1, 12);

            // The dialog opens once, even though a connect method was already saved.
            Assert.Equal(new[] { "frmExactFinancialsProgress" }, env.Dialogs);
            Assert.Equal("001|Bedrijf A", admin["dbname"] + "|" + admin["name"]);
            // The hyphenated columns are expected to give the same export as the connector with
            // underscores.
            AssertExactFinancialsExport(PlugTestEnv.ReadTables(plug));
        }
    }

    // Decade always opens the ODBC dialog first; the user picks the data source from the list of
    // the registry's data sources.
    [Fact]
    public void DecadeAsksForTheDataSourceAndExportsACluster()
    {
        using (PlugTestEnv env = new PlugTestEnv())
        {
            // Rows of cluster C2 and the row of 2022 must be left out. The opening balance of
            // period 0 stays in only because LogOn below starts at period 0.
            string db = env.CreateDatabase("decade",
                "CREATE TABLE CLUS_DEFINITIES(id, Omschrijving)",
                "INSERT INTO CLUS_DEFINITIES VALUES ('C1','Cluster een'),('C2','Cluster twee')",
                "CREATE TABLE GROOTBOEKREKENINGEN(CLUSTER_ID, REKENING, OMSCHRIJVING, BALANS)",
                "INSERT INTO GROOTBOEKREKENINGEN VALUES ('C1','0100','Gebouwen',1),('C1','8000','Omzet',0),('C2','9000','Anders',0)",
                "CREATE TABLE RELATIES(CLUSTER_ID, RELATIE, NAAM, ADRES, POSTCODE, PLAATS, SOORT)",
                "INSERT INTO RELATIES VALUES ('C1','D1','Klant','Laan 2','5678 CD','Breda','D'),('C1','C1','Leverancier','Weg 1','1234 AB','Utrecht','C')",
                "CREATE TABLE DAGBOEKEN(CLUSTER_ID, DAGBOEK, OMSCHRIJVING, DAGBOEKSOORT, REKENING)",
                "INSERT INTO DAGBOEKEN VALUES ('C1','KAS','Kas','DGBB','1000'),('C1','BNK','Bank','DGBC','1100'),('C1','VRK','Verkoop','DGBD','1300'),('C1','MEM','Memoriaal','DGBM','')",
                "CREATE TABLE KOSTENPLAATSEN(CLUSTER_ID, KOSTENPLAATS, OMSCHRIJVING)",
                "CREATE TABLE KOSTENDRAGERS(CLUSTER_ID, KOSTENDRAGER, OMSCHRIJVING)",
                "CREATE TABLE BOEKINGEN(CLUSTER_ID, REKENING, BOEKSTUK, DAGBOEK, BOEKDATUM DATE, CREDITEUR, DEBITEUR, KOSTENPLAATS, KOSTENDRAGER,"
                    + " BOEKJAAR, PERIODE, BEDRAG, DC, OMSCHRIJVING, BTWCODE, BTWBEDRAG)",
                "INSERT INTO BOEKINGEN VALUES ('C1','0100','1','MEM','2023-01-01','','','','',2023,0,500,0,'Beginbalans','',0),"
                    + "('C1','8000','2','VRK','2023-03-15','','D1','','',2023,3,121,1,'Verkoop','H',21),"
                    + "('C1','1300','2','VRK','2023-03-15','','D1','','',2023,3,121,0,'Verkoop','',0),"
                    + "('C1','8000','3','VRK','2022-12-15','','D1','','',2022,12,50,1,'Vorig jaar','',0),"
                    + "('C2','9000','4','MEM','2023-03-15','','','','',2023,3,10,0,'Ander cluster','',0)",
                "CREATE TABLE FACTUREN(CLUSTER_ID, RELATIE, SOORT, DAGBOEK, FACTUURNUMMER, FACTUURDATUM, VERVALDATUM, BOEKDATUM, BOEKJAAR, PERIODE,"
                    + " OMSCHRIJVING, BEDRAG, BTWBEDRAG, OPENSTAAND)",
                "INSERT INTO FACTUREN VALUES ('C1','D1','D','VRK','F1','2023-03-15','2023-04-14','2023-03-16',2023,3,'Factuur',121,21,121),"
                    + "('C1','D1','D','VRK','F0','2023-02-01','2023-03-01','2023-02-01',2023,2,'Betaald',60,0,0)",
                "CREATE TABLE BTWCODES(CLUSTER_ID, BTWCODE, OMSCHRIJVING, PERCENTAGE, REKENING_AF, REKENING_VOOR)",
                "INSERT INTO BTWCODES VALUES ('C1','H','Hoog',21,'1500','1510')");
            env.AddDataSource("Decade", "SQLite3", "Database", db);
            // The stored connect method "2" is replaced by the dialog; the run is expected to save
            // "1" together with the chosen data source.
            Global.DecadeConnectMethod = "2";
            Global.OpenAccountsDate = new DateTime(2023, 12, 31);
            // Both forms get answers. cmdDSN opens the selection form, which is why Dialogs lists
            // frmSelectDSN after frmOdbcOracle.
            env.Answer<frmSelectDSN>(f => PlugTestEnv.ChooseDataSource(f, "Decade"));
            env.Answer<frmOdbcOracle>(f =>
            {
                PlugTestEnv.Click(f, "rbDSN");
                PlugTestEnv.Click(f, "cmdDSN");
                PlugTestEnv.Click(f, "cmdOK");
            });

            Plug plug = Start(22);
            // periodFrom is 0 so that the opening-balance row, with PERIODE 0, is in range.
            DataRow admin = LogOn(plug, 2023, 2023, 0, 12);
            Dictionary<Plug.Tables, DataTable> t = PlugTestEnv.ReadTables(plug);

            Assert.Equal(new[] { "frmOdbcOracle", "frmSelectDSN" }, env.Dialogs);
            Assert.Equal("1|Decade", Global.DecadeConnectMethod + "|" + Global.DecadeDSN);
            Assert.Equal("C1|Cluster een", admin["dbname"] + "|" + admin["name"]);
            // BALANS 1 is expected to give "1" and BALANS 0 "2".
            Assert.Equal(new[] { "1", "2" }, Column(t[Plug.Tables.Ledger], "LedgerTypeID"));
            // DAGBOEKSOORT DGBB, DGBC, DGBD and DGBM are expected to become 1 to 4, in row order.
            Assert.Equal(new[] { "1", "2", "3", "4" }, Column(t[Plug.Tables.Journal], "JournalTypeID"));
            // Only the relation of SOORT C becomes a supplier.
            Assert.Equal(new[] { "C1" }, Column(t[Plug.Tables.Supplier], "Code"));
            DataTable lm = t[Plug.Tables.LedgerMutation];
            // The opening balance (period 0) keeps both amounts; dc 1 is a credit.
            Assert.Equal(new[] { "500", "0", "121" }, Column(lm, "DebitAmount"));
            // The 121 line with dc 1 becomes credit 121, and the 121 line with dc 0 becomes debit
            // 121.
            Assert.Equal(new[] { "500", "121", "0" }, Column(lm, "CreditAmount"));
            Assert.Equal(new[] { "01-01-2023", "15-03-2023", "15-03-2023" }, Column(lm, "Date"));
            DataRow cm = t[Plug.Tables.CustomerMutation].Rows[0];
            // The dates come from FACTUURDATUM, VERVALDATUM and BOEKDATUM, and the net amount is
            // 121 - 21 = 100.
            Assert.Equal("15-03-2023|14-04-2023|16-03-2023|100", cm["InvoiceDate"] + "|" + cm["DueDate"] + "|" + cm["EntryDate"] + "|" + cm["NettAmount"]);
            // F0 has OPENSTAAND 0, so F1 is the only open item.
            DataRow ar = Assert.Single(t[Plug.Tables.AccountsReceivable].Rows.Cast<DataRow>());
            Assert.Equal("F1|15-03-2023|0", ar["InvoiceNumber"] + "|" + ar["InvoiceDate"] + "|" + ar["VATAmount"]);
        }
    }

    // Omnivers 8.5's own SQL names the schema PUB, so its tables live in PostgreSQL. The user picks the data source and logs on with a login of the database.
    [Fact]
    public void Omnivers85LogsOnThroughItsDataSourceAndExportsAnAdministration()
    {
        // {0} becomes cddeb or cdcred. The hyphenated and upper-case names are double-quoted
        // because PostgreSQL folds unquoted names to lower case.
        const string Invoice = "(cdadmin text, {0} text, dagboek text, boekjaar int, periode int, factnr text, factdatum date, \"SYS-DATE\" date,"
            + " \"omschr-30\" text, betkenm text, factbtw numeric, \"factbdr-lv\" numeric, \"factbdr-incl\" numeric, \"SYS-USER\" text,"
            + " vervaldatum date, factsaldo numeric, \"datum-manen\" date, cdvaluta text, \"factbdr-vv\" numeric, \"factsaldo-vv\" numeric)";
        // adresdelen holds the tagged parts of the address; the assertions below show which of
        // them the export uses.
        const string Relation = "(cdadmin text, {0} text, naamorg text, adres text, postcode text, plaats text, btwnr text, vervaldgnbet int, adresdelen text)";
        using (PlugTestEnv env = new PlugTestEnv())
        {
            // A login with a password is created, and the GRANTs let it read every table in schema
            // pub.
            env.AddPostgreSqlDataSource("Omnivers", "omnivers", "geheim",
                "CREATE SCHEMA pub",
                "CREATE TABLE pub.\"sb-02\"(cdadmin text, naam text)",
                "INSERT INTO pub.\"sb-02\" VALUES ('1','Omnivers BV')",
                "CREATE TABLE pub.grootboek(cdadmin text, grbreknr text, \"omschr-30\" text, cdreksrt text)",
                "INSERT INTO pub.grootboek VALUES ('1','0100','Gebouwen','B'),('1','8000','Omzet','R'),('2','9000','Ander','A')",
                "CREATE TABLE pub.crediteur" + string.Format(Relation, "cdcred"),
                "INSERT INTO pub.crediteur VALUES ('1','C1','Leverancier','Dorp 7','1234 AB','Ede','NL1',14,'ADS=DorpHNR=7')",
                "CREATE TABLE pub.debiteur" + string.Format(Relation, "cddeb"),
                "INSERT INTO pub.debiteur VALUES ('1','D1','Klant','Kerkstraat 12','5678 CD','Breda','NL2',30,'ADS=KerkstraatHNR=12PCD=5678CDPLT=Breda')",
                "CREATE TABLE pub.dagboek(cdadmin text, dagboek text, \"omschr-30\" text, cdsrtdagboek text, grbreknr text)",
                "INSERT INTO pub.dagboek VALUES ('1','KAS','Kas','K','1000'),('1','INK','Inkoop','I','1600'),('1','VRK','Verkoop','V','1300'),('1','MEM','Memoriaal','M','')",
                "CREATE TABLE pub.kostenplaats(cdadmin text, kostenplaats text, \"omschr-30\" text)",
                "CREATE TABLE pub.kostendrager(cdadmin text, kostendrager text, \"omschr-30\" text)",
                "CREATE TABLE pub.journaalregel(cdadmin text, grbreknr text, boekstuk text, dagboek text, \"datum-boeken\" date, boekjaar int, periode int,"
                    + " \"omschr-30\" text, cddebcred text, \"mutatie-bdrg\" numeric, kostenplaats text, kostendrager text, cdsub text, cdrefbasis text,"
                    + " \"SYS-USER\" text, transnummer int, cdsubadm text, cdrefjp text)",
                "INSERT INTO pub.journaalregel VALUES ('1','1500','F1','VRK','2023-03-15',2023,3,'BTW','C',21,'','','','BT1','JAN',7,'','h'),"
                    + "('1','8000','F1','VRK','2023-03-15',2023,3,'Omzet','C',100,'','','','BTT','JAN',7,'',''),"
                    + "('1','1300','F1','VRK','2023-03-15',2023,3,'Klant','D',121,'','','D1','','JAN',7,'D',''),"
                    + "('1','8000','M9','MEM','2023-03-31',2023,3,'Correctie','D',5,'KP1','','','','JAN',8,'',''),"
                    + "('1','8000','F0','VRK','2022-12-15',2022,12,'Vorig jaar','C',50,'','','','','JAN',1,'','')",
                "CREATE TABLE pub.\"deb-factuur\"" + string.Format(Invoice, "cddeb"),
                "INSERT INTO pub.\"deb-factuur\" VALUES ('1','D1','VRK',2023,3,'F1','2023-03-15','2023-03-16','Factuur','REF',21,100,121,'JAN','2023-04-14',60,NULL,'USD',125,75)",
                "CREATE TABLE pub.\"cred-factuur\"" + string.Format(Invoice, "cdcred"),
                "CREATE TABLE pub.\"btw-code\"(cdadmin text, cdbtw text, \"omschr-30\" text, \"perc-btw\" numeric, grbreknr text)",
                "INSERT INTO pub.\"btw-code\" VALUES ('1','BT1','Hoog',21,'1500')",
                "CREATE TABLE pub.gebruiker(gebruiker text, naam text)",
                "INSERT INTO pub.gebruiker VALUES ('JAN','Jan Jansen')",
                "CREATE TABLE pub.autogroep(cdautogrp text, \"omschr-30\" text)",
                "GRANT USAGE ON SCHEMA pub TO omnivers",
                "GRANT SELECT ON ALL TABLES IN SCHEMA pub TO omnivers");
            // Both settings are empty, so the data source dialog and the login dialog both open.
            Global.Omnivers8DSN = "";
            Global.OmniversLoginName = "";
            // The data source is chosen from the list on the selection form.
            env.Answer<frmSelectDSN>(f => PlugTestEnv.ChooseDataSource(f, "Omnivers"));
            env.Answer<frmLogin>(f =>
            {
                PlugTestEnv.Set(f, "txtLoginName", "omnivers");
                PlugTestEnv.Set(f, "txtPassword", "geheim");
                PlugTestEnv.Click(f, "cmdOK");
            });

            Plug plug = Start(36);
            // The 2022 line F0 falls outside the chosen year.
            DataRow admin = LogOn(plug, 2023, 2023, 1, 12);
            Dictionary<Plug.Tables, DataTable> t = PlugTestEnv.ReadTables(plug);

            // The selection form opens before the login form.
            Assert.Equal(new[] { "frmSelectDSN", "frmLogin" }, env.Dialogs);
            Assert.Empty(env.Messages);
            Assert.Equal("1|Omnivers BV", admin["dbname"] + "|" + admin["name"]);
            // cdreksrt B is expected to become "1" and R "2"; the third ledger belongs to
            // administration 2.
            Assert.Equal(new[] { "1", "2" }, Column(t[Plug.Tables.Ledger], "LedgerTypeID"));
            // The dagboek kinds K, I, V and M are expected to become 1 to 4, in row order.
            Assert.Equal(new[] { "1", "2", "3", "4" }, Column(t[Plug.Tables.Journal], "JournalTypeID"));
            // The address joins the ADS and HNR parts with no space ("Kerkstraat12"), and the city
            // is Breda.
            Assert.Equal("D1|Kerkstraat12|Breda", string.Join("|", t[Plug.Tables.Customer].Rows[0]["Code"], t[Plug.Tables.Customer].Rows[0]["Address"], t[Plug.Tables.Customer].Rows[0]["City"]));
            // An address field that ends with its house number, with no tag after it.
            Assert.Equal("C1|Dorp7", t[Plug.Tables.Supplier].Rows[0]["Code"] + "|" + t[Plug.Tables.Supplier].Rows[0]["Address"]);
            DataTable lm = t[Plug.Tables.LedgerMutation];
            // The three F1 lines keep their boekstuk, while the memorial line gets year, dagboek
            // and transnummer joined by '_': 2023_MEM_8.
            Assert.Equal(new[] { "F1", "F1", "F1", "2023_MEM_8" }, Column(lm, "JournalEntryNumber"));
            // mutatie-bdrg is positive in every row, and cddebcred picks the side: D gives a debit
            // and C a credit.
            Assert.Equal(new[] { "0", "0", "121", "5" }, Column(lm, "DebitAmount"));
            Assert.Equal(new[] { "21", "100", "0", "0" }, Column(lm, "CreditAmount"));
            // The VAT line's code and amount go to the turnover line that follows it.
            Assert.Equal(new[] { "", "BT1-H", "", "" }, Column(lm, "VATcode"));
            // The VAT line's credit of 21 moves as -21 to the turnover line.
            Assert.Equal(new[] { "0", "-21", "0", "0" }, Column(lm, "VATAmount"));
            // Only the line with cdsub D1 and cdsubadm D gets a customer code; no line gets a
            // supplier code.
            Assert.Equal(new[] { "|", "|", "D1|", "|" }, lm.Rows.Cast<DataRow>().Select(r => r["CustomerCode"] + "|" + r["SupplierCode"]));
            Assert.Equal(new[] { "15-03-2023", "15-03-2023", "15-03-2023", "31-03-2023" }, Column(lm, "Date"));
            DataRow cm = Assert.Single(t[Plug.Tables.CustomerMutation].Rows.Cast<DataRow>());
            // The total is factbdr-incl and the net amount factbdr-lv. The dates come from
            // factdatum and SYS-DATE.
            Assert.Equal("121.00|100.00|15-03-2023|16-03-2023", cm["TotalAmount"] + "|" + cm["NettAmount"] + "|" + cm["InvoiceDate"] + "|" + cm["EntryDate"]);
            // A foreign currency's open amount is converted at the invoice's own rate.
            DataRow ar = Assert.Single(t[Plug.Tables.AccountsReceivable].Rows.Cast<DataRow>());
            Assert.Equal("F1|60.0", ar["InvoiceNumber"] + "|" + ar["OpenAmount"]);
            // The first column of the open-items table is CustomerCode.
            Assert.Equal("CustomerCode", ar.Table.Columns[0].ColumnName);
            // The code is cdbtw, with the percentage taken from perc-btw.
            Assert.Equal("BT1|21", t[Plug.Tables.VATcode].Rows[0]["Code"] + "|" + t[Plug.Tables.VATcode].Rows[0]["Percentage"]);
            // The user row holds only the user code and the name.
            Assert.Equal("JAN|Jan Jansen", string.Join("|", t[Plug.Tables.User].Rows[0].ItemArray));
        }
    }
}
