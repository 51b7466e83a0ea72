/*
 * Drives five bookkeeping plugs through the wizard's steps, each against data the test builds
 * itself: SQLite or PostgreSQL databases registered as ODBC data sources, or a folder of
 * semicolon-separated table files. Before a plug starts, the test sets the static Global settings
 * it reads and registers an answer for the plug's connection dialog, which fills the fields and
 * presses OK. Start then picks the plug by key, loads and logs on to its single administration and
 * sets the period. PlugTestEnv.ReadTables fetches every exported table, and Rows flattens chosen
 * columns into one string so that a whole table is checked in one assertion. Each test ends by
 * checking the dialogs shown and the messages raised.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using IxroFen;
using Xunit;

/// <summary>
/// The plugs that reach their package through a stand-in under stubs/: Abacus (Pervasive),
/// Oracle (CoreLab) and Imuis213 (Borland) onto ODBC data sources on SQLite (Oracle's on
/// PostgreSQL), SAP onto a folder of table files, Axapta3 onto an object server that finds
/// nothing. Each goes the wizard's way: the plug, its dialogs, the administrations, LogOn, the
/// period, then every table it exports.
/// </summary>
public class StandInPlugTests
{
    /// <summary>
    /// Flattens a table for comparison: the columns of a row are joined by commas and the rows by "
    /// | ", in the table's own order. For example, two ledger rows give "1000,Kasse,1 |
    /// 8000,Ertrag,2". A DBNull cell prints as an empty string, which is why some expected strings
    /// end in a comma.
    /// </summary>
    static string Rows(DataTable dt, params string[] columns)
    {
        return string.Join(" | ", dt.Rows.Cast<DataRow>().Select(r => string.Join(",", columns.Select(c => r[c].ToString()))));
    }

    /// <summary>
    /// Runs the wizard up to the export: select the plug by its key, require exactly one
    /// administration, log on to it for the given year, and select that year's periods periodFrom
    /// to periodTill with dates from 1 January to 31 December. Returns the plug so the caller can
    /// read its tables.
    /// </summary>
    static Plug Start(int key, int year, int periodFrom, int periodTill, Plug plug = null)
    {
        // Plug 20 passes its own plug, built around a progress grid; every other caller gets a
        // fresh one.
        plug = plug ?? PlugTestEnv.NewPlug();
        Assert.True(plug.SetCurrentPlug(PlugTestEnv.PlugId(plug, key)));
        plug.GetAdministrations();
        Assert.NotNull(plug.dtAdmins);
        // Each test's data holds one administration, so Rows[0] below is the only one there is.
        Assert.Equal(1, plug.dtAdmins.Rows.Count);
        Assert.True(PlugTestEnv.LogOn(plug, plug.dtAdmins.Rows[0], year));
        // From-year and till-year are the same, so the selection never spans two financial years.
        plug.SetMutationSelectionCriteria(year, year, periodFrom, periodTill, new DateTime(year, 1, 1), new DateTime(year, 12, 31));
        return plug;
    }

    // Pervasive onto ODBC: the DSN typed in frmAbacus. The ledger type becomes 1/2, a posting
    // with VAT becomes four balancing lines, the opening balance of fibu_kos joins as U4A (the
    // year is read from period 0) and dates become dd-MM-yyyy.
    [Fact]
    public void AbacusExportsItsBooksThroughPervasive()
    {
        using (PlugTestEnv env = new PlugTestEnv())
        {
            // Data for administration 7. The account 9999 of administration 8 and the 2022 posting
            // must stay out of the export, and the 1100 opening balance is zero.
            string db = env.CreateDatabase("abacus",
                "CREATE TABLE PUBL_PSI (ID INTEGER, NAME TEXT, Ort TEXT)",
                "INSERT INTO PUBL_PSI VALUES (7, 'Muster AG', 'Bern')",
                "CREATE TABLE fibu_kto (MAN INTEGER, KTO TEXT, TEXT TEXT, KTOART TEXT)",
                "INSERT INTO fibu_kto VALUES (7, '1000', 'Kasse', 'A'), (7, '8000', 'Ertrag', 'E'), (8, '9999', 'Andere', 'A')",
                "CREATE TABLE kred_adr (MAN INTEGER, KRED TEXT, NAME TEXT, STRASSE TEXT, PLZ TEXT, ORT TEXT)",
                "CREATE TABLE deb_adr (MAN INTEGER, DEB TEXT, NAME TEXT, STRASSE TEXT, PLZ TEXT, ORT TEXT)",
                "INSERT INTO deb_adr VALUES (7, 'D1', 'Kunde AG', 'Gasse 1', '3000', 'Bern')",
                "CREATE TABLE fibu_buart (MAN INTEGER, BUART TEXT, TEXT TEXT)",
                "INSERT INTO fibu_buart VALUES (7, 'AR', 'Ausgangsrechnungen')",
                "CREATE TABLE fibu_kst (MAN INTEGER, KST TEXT, TEXT TEXT)",
                "CREATE TABLE fibu_ktr (MAN INTEGER, KTR TEXT, TEXT TEXT)",
                "CREATE TABLE fibu_buch (MAN INTEGER, KTO TEXT, BELEG TEXT, BELEG2 TEXT, BUART TEXT, DATUM DATE, VALUTA DATE, YEAR INTEGER, MONTH INTEGER, TEXT TEXT, BETRAG NUMERIC, MWST TEXT, MWSTBETRAG NUMERIC, GKTO TEXT, MWSTKTO TEXT, MWSTKTO2 TEXT, DEB TEXT, KRED TEXT, KST TEXT, KTR TEXT)",
                "INSERT INTO fibu_buch VALUES (7, '1100', '1', 'F1', 'AR', '2023-03-05', '2023-03-06', 2023, 3, 'Rechnung 1', 121, 'V21', -21, '8000', '2200', '8000', 'D1', NULL, NULL, NULL)",
                "INSERT INTO fibu_buch VALUES (7, '1100', '2', 'F2', 'AR', '2022-03-05', '2022-03-05', 2022, 3, 'Vorjahr', 50, NULL, NULL, '8000', NULL, NULL, 'D1', NULL, NULL, NULL)",
                "CREATE TABLE fibu_kos (KTO TEXT, SALVOR NUMERIC, KTR_BU INTEGER, KST INTEGER, PRO INTEGER, TYP INTEGER, YEAR INTEGER, MONTH INTEGER)",
                "INSERT INTO fibu_kos VALUES ('1000', 500, 0, 0, 0, 0, 2023, 0), ('1100', 0, 0, 0, 0, 0, 2023, 0)",
                "CREATE TABLE deb_buch (MAN INTEGER, DEB TEXT, BUART TEXT, BELEG TEXT, DATUM DATE, FAELLIG DATE, YEAR INTEGER, MONTH INTEGER, TEXT TEXT, BETRAG NUMERIC, MWSTBETRAG NUMERIC)",
                "INSERT INTO deb_buch VALUES (7, 'D1', 'AR', 'F1', '2023-03-05', '2023-04-04', 2023, 3, 'Rechnung 1', 121, 21)",
                "CREATE TABLE kred_buch (MAN INTEGER, KRED TEXT, BUART TEXT, BELEG TEXT, DATUM DATE, FAELLIG DATE, YEAR INTEGER, MONTH INTEGER, TEXT TEXT, BETRAG NUMERIC, MWSTBETRAG NUMERIC)",
                "CREATE TABLE fibu_mwst (MAN INTEGER, MWST TEXT, TEXT TEXT, SATZ NUMERIC, KTO TEXT, KTO2 TEXT)",
                "INSERT INTO fibu_mwst VALUES (7, 'V21', 'Normalsatz', 21, '2200', '8000')");
            // The data source name is the one typed into txtServerDSN below, which is how the plug
            // reaches this database.
            env.AddDataSource("AbacusData", "SQLite3", "Database", db);
            // Global is static and shared by all tests in the process, so every setting the plug
            // reads is set here first rather than left over from another test.
            Global.AbacusServerName = "";
            Global.AbacusServerDSN = "";
            Global.AbacusUID = "";
            Global.AbacusPWD = "";
            Global.BeginBalansDate = new DateTime(2020, 1, 1);
            env.Answer<frmAbacus>(f =>
            {
                PlugTestEnv.Set(f, "txtServerName", "abacus-server");
                PlugTestEnv.Set(f, "txtServerDSN", "AbacusData");
                PlugTestEnv.Set(f, "txtUID", "fibu");
                PlugTestEnv.Click(f, "cmdOK");
            });

            // Plug 34 over periods 0 to 12 of 2023.
            Plug plug = Start(34, 2023, 0, 12);

            // The administration number 7 comes from PUBL_PSI's ID.
            Assert.Equal("7", plug.dtAdmins.Rows[0]["DbName"].ToString());
            Dictionary<Plug.Tables, DataTable> t = PlugTestEnv.ReadTables(plug);
            // 9999 belongs to administration 8 and is left out; KTOART A gives ledger type 1 and E
            // gives 2.
            Assert.Equal("1000,Kasse,1 | 8000,Ertrag,2", Rows(t[Plug.Tables.Ledger], "Code", "Name", "LedgerTypeID"));
            Assert.Equal("AR,Ausgangsrechnungen,4", Rows(t[Plug.Tables.Journal], "Code", "Name", "JournalTypeID"));
            Assert.Equal("D1,Kunde AG,Bern", Rows(t[Plug.Tables.Customer], "Code", "Name", "City"));
            // The 121 posting on 1100 against 8000 with MWSTBETRAG -21 splits into 1100 +121, 8000
            // -121 carrying VAT 21, 8000 +21 and the VAT account 2200 -21, so the four lines sum
            // to zero. The 2022 posting is left out. Of fibu_kos, only 1000's 500 appears as U4A
            // on 1 January; 1100 has SALVOR 0.
            Assert.Equal("1100,AR,05-03-2023,06-03-2023,121, | 8000,AR,05-03-2023,06-03-2023,-121,21 | "
                + "8000,AR,05-03-2023,06-03-2023,21, | 2200,AR,05-03-2023,06-03-2023,-21, | 1000,U4A,01-01-2023,01-01-2023,500,",
                Rows(t[Plug.Tables.LedgerMutation], "LedgerCode", "JournalCode", "Date", "EffectiveDate", "Amount", "VATamount"));
            // The nett amount is BETRAG minus MWSTBETRAG: 121 - 21 = 100.
            Assert.Equal("D1,F1,100", Rows(t[Plug.Tables.CustomerMutation], "CustomerCode", "InvoiceNumber", "NettAmount"));
            Assert.Equal("V21,21,2200", Rows(t[Plug.Tables.VATcode], "Code", "Percentage", "LedgerCodePayableVAT"));
            Assert.Equal(new[] { "frmAbacus" }, env.Dialogs);
            Assert.Empty(env.Messages);
        }
    }

    // Borland onto ODBC: MWSYS lists the administrations, MW000001 holds one. The registry names
    // the package folder, frmInterbaseLogin takes the login. A posting becomes its legs (counter
    // account, ledger, VAT ledger from BTWXU), journal and ledger types become numbers, dates
    // dd-MM-yyyy; users come from MWSYS.
    [Fact]
    public void Imuis213ExportsItsBooksThroughBorland()
    {
        using (PlugTestEnv env = new PlugTestEnv())
        {
            // The system database: ADMXU gives the one administration, and GEBRXU gives the users.
            string sys = env.CreateDatabase("mwsys",
                "CREATE TABLE ADMXU (NR INTEGER, NM TEXT, Server TEXT)",
                "INSERT INTO ADMXU VALUES (1, 'Bakkerij Jansen', 'ibserver')",
                "CREATE TABLE GEBRXU (NR TEXT, NM TEXT)",
                "INSERT INTO GEBRXU VALUES ('PJ', 'Piet Jansen')",
                "CREATE TABLE GROEPXU (NR TEXT, OMSCHR TEXT)",
                "CREATE TABLE GEBRGROEPXU (GROEP TEXT, GEBR TEXT)",
                "CREATE TABLE GROEPRECHTXU (GROEP TEXT, RECHT TEXT)");
            // The administration's books. BTWXU ties VAT code 2 to ledger 1500, and the second
            // BOEKXU row is from 2022, so it must stay out of the export.
            string adm = env.CreateDatabase("mw000001",
                "CREATE TABLE BTWXU (NR INTEGER, OMSCHR TEXT, PERC NUMERIC, GRB INTEGER)",
                "INSERT INTO BTWXU VALUES (2, 'Hoog', 21, 1500)",
                "CREATE TABLE BASFINXU (REKKB INTEGER)",
                "INSERT INTO BASFINXU VALUES (1400)",
                "CREATE TABLE GRBXU (NR INTEGER, OMSCHR TEXT, SOORT TEXT)",
                "INSERT INTO GRBXU VALUES (1300, 'Debiteuren', 'A'), (8000, 'Omzet', 'B')",
                "CREATE TABLE CRDXU (NR INTEGER, NM TEXT, ADRES TEXT, POSTC TEXT, PLAATS TEXT)",
                "CREATE TABLE DEBXU (NR INTEGER, NM TEXT, ADRES TEXT, POSTC TEXT, PLAATS TEXT)",
                "INSERT INTO DEBXU VALUES (100, 'Klant BV', 'Dorpsstraat 1', '1234 AB', 'Ede')",
                "CREATE TABLE DAGBXU (NR TEXT, OMSCHR TEXT, SOORT TEXT, GRB INTEGER)",
                "INSERT INTO DAGBXU VALUES ('V', 'Verkoop', 'V', 1300), ('M', 'Memoriaal', 'M', 0)",
                "CREATE TABLE KPLXU (NR INTEGER, OMSCHR TEXT)",
                "CREATE TABLE KDRXU (NR INTEGER, OMSCHR TEXT)",
                "CREATE TABLE BOEKXU (GRB INTEGER, BOEKSTUK INTEGER, DAGB TEXT, DATUM DATE, CRED INTEGER, DEB INTEGER, KPL INTEGER, KDR INTEGER, JR INTEGER, PN INTEGER, BEDRAG NUMERIC, BEDRAGINCL NUMERIC, OMSCHR TEXT, BTWCODE INTEGER, BTW NUMERIC, BEDRAGKB NUMERIC, OPBOEK TEXT, TEGREK INTEGER)",
                "INSERT INTO BOEKXU VALUES (8000, 1, 'V', '2023-03-05', 0, 100, 0, 0, 2023, 3, 100, 121, 'Factuur 1', 2, 21, 0, 'n', 1300)",
                "INSERT INTO BOEKXU VALUES (8000, 9, 'V', '2022-03-05', 0, 100, 0, 0, 2022, 3, 50, 50, 'Vorig jaar', 0, 0, 0, 'n', 1300)",
                "CREATE TABLE DEBBOEKXU (NR INTEGER, DAGB TEXT, FACT TEXT, FACTDAT DATE, VERVDAT DATE, DATUM DATE, JR INTEGER, PN INTEGER, OMSCHR TEXT, BEDRAG NUMERIC, BTW NUMERIC)",
                "INSERT INTO DEBBOEKXU VALUES (100, 'V', 'F1', '2023-03-05', '2023-04-04', '2023-03-05', 2023, 3, 'Factuur 1', 121, 21)",
                "CREATE TABLE CRDBOEKXU (NR INTEGER, DAGB TEXT, FACT TEXT, FACTDAT DATE, VERVDAT DATE, DATUM DATE, JR INTEGER, PN INTEGER, OMSCHR TEXT, BEDRAG NUMERIC, BTW NUMERIC)",
                "CREATE TABLE CRDOPENXU (NR INTEGER, FACT TEXT, FACTDAT DATE, VERVDAT DATE, OMSCHR TEXT, BEDRAG NUMERIC, OPENST NUMERIC)",
                "CREATE TABLE DEBOPENXU (NR INTEGER, FACT TEXT, FACTDAT DATE, VERVDAT DATE, OMSCHR TEXT, BEDRAG NUMERIC, OPENST NUMERIC)",
                "INSERT INTO DEBOPENXU VALUES (100, 'F1', '2023-03-05', '2023-04-04', 'Factuur 1', 121, 121), (100, 'F0', '2023-01-05', '2023-02-04', 'Betaald', 50, 0)");
            // The second data source carries the same name as the dbname asserted below, MW000001.
            env.AddDataSource("MWSYS", "SQLite3", "Database", sys);
            env.AddDataSource("MW000001", "SQLite3", "Database", adm);
            // The registry Path value should reach the dialog's database folder, which the answer
            // below captures.
            PlugTestEnv.SetRegistryValue(@"SOFTWARE\MUIS\Settings", "Path", Path.Combine(env.Folder, "imuis"));
            Global.Imuis213Folder = "";
            Global.Imuis213Server = "";
            Global.Imuis213LoginName = "";
            // Captured from inside the dialog so the test can check what was filled in before the
            // answer typed anything.
            string folder = null;
            env.Answer<frmInterbaseLogin>(f =>
            {
                folder = PlugTestEnv.Find<TextBox>(f, "txtDataBaseFolder").Text;
                PlugTestEnv.Set(f, "txtServer", "ibserver");
                PlugTestEnv.Set(f, "txtPassword", "masterkey");
                PlugTestEnv.Click(f, "cmdOK");
            });

            // Plug 25 over periods 1 to 12 of 2023.
            Plug plug = Start(25, 2023, 1, 12);

            Assert.Equal(Path.Combine(env.Folder, "imuis"), folder);
            // No login name is typed into the dialog and the Global was cleared, yet SYSDBA comes
            // back.
            Assert.Equal("SYSDBA", Global.Imuis213LoginName);
            Assert.Equal("MW000001", plug.dtAdmins.Rows[0]["dbname"].ToString());
            Dictionary<Plug.Tables, DataTable> t = PlugTestEnv.ReadTables(plug);
            // SOORT A gives ledger type 1 and B gives 2.
            Assert.Equal("1300,1 | 8000,2", Rows(t[Plug.Tables.Ledger], "Code", "LedgerTypeID"));
            // The journal SOORT V gives type 3 and M gives 4.
            Assert.Equal("V,3 | M,4", Rows(t[Plug.Tables.Journal], "Code", "JournalTypeID"));
            // Booking 1 of 100 excl. / 121 incl. splits into the counter account TEGREK 1300 at
            // -121 (credit 121), the ledger 8000 at 100 carrying VAT code 2, VAT 21 and customer
            // 100, and BTWXU's ledger 1500 at 21. The legs sum to zero. The 2022 booking is left
            // out.
            Assert.Equal("1300,05-03-2023,-121,0,121,,, | 8000,05-03-2023,100,100,0,2,21,100 | 1500,05-03-2023,21,21,0,,,",
                Rows(t[Plug.Tables.LedgerMutation], "LedgerCode", "Date", "Amount", "DebitAmount", "CreditAmount", "VATCode", "VATAmount", "CustomerCode"));
            // FACTDAT, VERVDAT and DATUM map to the invoice, due and entry dates, all as
            // dd-MM-yyyy.
            Assert.Equal("100,05-03-2023,04-04-2023,05-03-2023", Rows(t[Plug.Tables.CustomerMutation], "CustomerCode", "InvoiceDate", "DueDate", "EntryDate"));
            // F0 has OPENST 0 and does not appear; only F1, still open for 121, does.
            Assert.Equal("F1,05-03-2023,121", Rows(t[Plug.Tables.AccountsReceivable], "InvoiceNumber", "InvoiceDate", "OpenAmount"));
            Assert.Equal("PJ,Piet Jansen", Rows(t[Plug.Tables.User], "Code", "Name"));
            Assert.Equal(new[] { "frmInterbaseLogin" }, env.Dialogs);
            Assert.Empty(env.Messages);
        }
    }

    // SAP tables by RFC_READ_TABLE, from table files in SAP_TABLE_FOLDER. The server comes from
    // SAP Logon's saplogon.ini. frmSAP takes the password and keeps the dimensions (cost center,
    // business area) and the saved exclusions: the default special G/L indicators and parked
    // documents (BSTAT V). The plug joins its tables, makes journal codes per account type, strips leading
    // zeros, and writes the ledger mutations itself: the GLT0 opening balance as U4A and each
    // BSEG line of the days asked, signed, in the encrypted file of the table being exported.
    // The open items come from BSIK and BSID, credit ones signed.
    [Fact]
    public void SapExportsItsBooksFromTableFiles()
    {
        using (PlugTestEnv env = new PlugTestEnv())
        {
            string sap = Path.Combine(env.Folder, "sap");
            Directory.CreateDirectory(sap);
            // Writes one table file, name.csv, whose first line holds the field names and whose
            // other lines hold the rows, separated by semicolons.
            Action<string, string[]> table = (name, lines) => File.WriteAllLines(Path.Combine(sap, name + ".csv"), lines);
            // Company 1000 becomes the one administration; its country NL picks the TAXNL tax
            // procedure from T005.
            table("T001", new[] { "BUKRS;BUTXT;ORT01;LAND1;KTOPL", "1000;Acme BV;Utrecht;NL;INT" });
            // T002 maps the Global language EN to the key E, which selects the E texts in SKAT,
            // T003T, CSKT, TGSBT and T007S.
            table("T002", new[] { "SPRAS;LAISO", "D;DE", "E;EN" });
            table("TKA02", new[] { "BUKRS;KOKRS", "1000;A100" });
            table("TBSL", new[] { "BSCHL;KOART;XZAHL", "01;D;", "15;D;X", "50;S;" });
            table("T005", new[] { "LAND1;KALSM", "DE;TAXD", "NL;TAXNL" });
            // Only company 1000's accounts count; 0000999999 belongs to 2000.
            table("SKB1", new[] { "BUKRS;SAKNR", "1000;0000140000", "1000;0000400000", "2000;0000999999" });
            table("SKAT", new[] { "KTOPL;SPRAS;SAKNR;TXT50", "INT;E;0000140000;Receivables", "INT;D;0000400000;Umsatz", "INT;E;0000400000;Revenue" });
            table("SKA1", new[] { "KTOPL;SAKNR;XBILK", "INT;0000140000;X", "INT;0000400000;" });
            table("KNB1", new[] { "BUKRS;KUNNR", "1000;0000001000" });
            table("KNA1", new[] { "KUNNR;NAME1;ORT01;PSTLZ;STRAS;TELF1;TELFX", "0000001000;Klant BV;Ede;6711 AA;Markt 1;0318-123456;", "0000002000;Ander BV;Epe;8161 AB;Dorp 2;;" });
            table("LFB1", new[] { "BUKRS;LIFNR" });
            // Document type DR is the source of the DR-… journal codes asserted below.
            table("T003", new[] { "BLART;XKOAA;XKOAD;XKOAK;XKOAM;XKOAS", "DR;;X;;;X" });
            table("T003T", new[] { "SPRAS;BLART;LTEXT", "E;DR;Customer invoice" });
            // Two cost centers, and only 4711 comes out; 4712 has DATBI 20201231.
            table("CSKT", new[] { "KOKRS;SPRAS;DATBI;KOSTL;LTEXT", "A100;E;99991231;0000004711;Sales", "A100;E;20201231;0000004712;Closed" });
            table("TGSBT", new[] { "SPRAS;GSBER;GTEXT", "E;0001;North" });
            table("T007S", new[] { "SPRAS;KALSM;MWSKZ;TEXT1", "E;TAXNL;A1;Output tax 21%", "E;TAXD;D1;Umsatzsteuer" });
            table("USR21", new[] { "BNAME;PERSNUMBER", "AUDIT;P1" });
            // The same person appears twice, and the row with an empty NATION gives the user's
            // name.
            table("ADRP", new[] { "PERSNUMBER;NATION;NAME_TEXT", "P1;;Anna Audit", "P1;I;Anna Audit Intl" });
            table("USR11", new[] { "LANGU;PROFN;PTEXT", "E;Z_FI;Finance" });
            table("USR04", new[] { "BNAME;NRPRO;PROFS", "AUDIT;1;Z_FI" });
            // The vendor open items stay empty, so AccountsPayable comes out with no rows.
            table("BSIK", new[] { "BUKRS;LIFNR;UMSKS;BELNR;BLDAT;DMBTR;XBLNR;MONAT;GJAHR;WAERS;WRBTR;SHKZG" });
            table("BSID", new[] { "BUKRS;KUNNR;UMSKS;BELNR;BLDAT;DMBTR;XBLNR;MONAT;GJAHR;WAERS;WRBTR;SHKZG",
                "1000;0000001000;;0100000001;20230301;121.00;INV-1;03;2023;EUR;121.00;S", "1000;0000001000;;0100000004;20230304;10.00;CN-1;03;2023;EUR;10.00;H" });
            // Two 2023 lines of 500 and -200 give the opening balance of 300; the 2022 line of 900
            // is ignored.
            table("GLT0", new[] { "BUKRS;RYEAR;RLDNR;RACCT;HSLVT;DRCRK", "1000;2023;00;0000140000;500.00;S", "1000;2023;00;0000140000;-200.00;H", "1000;2022;00;0000140000;900.00;S" });
            // Document 2 is parked (BSTAT V), and document 3 has no BSEG lines.
            table("BKPF", new[] { "BUKRS;BELNR;GJAHR;BLART;BUDAT;BLDAT;CPUDT;MONAT;USNAM;XBLNR;BSTAT;TCODE",
                "1000;0100000001;2023;DR;20230302;20230301;20230303;03;AUDIT;INV-1;;FB70",
                "1000;0100000002;2023;DR;20230302;20230302;20230302;03;AUDIT;INV-2;V;FB70",
                "1000;0100000003;2023;DR;20230305;20230305;20230305;03;AUDIT;INV-3;;FB70" });
            string bseg = "BUKRS;BELNR;GJAHR;HKONT;AUGBL;GSBER;SGTXT;DMBTR;SHKZG;LIFNR;KUNNR;MWSKZ;MWSTS;BSCHL;PSWSL;XNEGP;KOSTL;UMSKZ;XSKST;XSAUF;XSPRO;XSERG";
            // The fourth line carries the special G/L indicator F, and the fifth belongs to the
            // parked document 2. With the exclusions set below, neither reaches the mutation file.
            table("BSEG", new[] { bseg,
                "1000;0100000001;2023;0000140000;;0001;Invoice 1;121.00;S;;0000001000;A1;;01;EUR;;;;;;;",
                "1000;0100000001;2023;0000400000;;0001;Invoice 1;100.00;H;;;A1;21.00;50;EUR;;0000004711;;;;;",
                "1000;0100000001;2023;0000175000;;0001;VAT;21.00;H;;;A1;;50;EUR;;;;;;;",
                "1000;0100000001;2023;0000140000;;0001;Request;50.00;S;;0000001000;;;01;EUR;;;F;;;;",
                "1000;0100000002;2023;0000400000;;0001;Parked;70.00;H;;;;;50;EUR;;;;;;;" });
            // The plug reads its tables from the folder this variable names.
            Environment.SetEnvironmentVariable("SAP_TABLE_FOLDER", sap);
            // The ini lives in the real ApplicationData folder, not in env.Folder, so it is
            // deleted right after Start.
            string saplogon = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SAP", "Common");
            Directory.CreateDirectory(saplogon);
            File.WriteAllLines(Path.Combine(saplogon, "saplogon.ini"), new[] { "[Server]", "Item1=sap-host", "Item2=other", "[Database]", "Item1=00", "[Router]", "Item1=" });
            Global.SAPServer = "";
            // Set to a non-empty router on purpose: after logon it reads empty, taken from the
            // ini's empty Router item.
            Global.SAPRouterString = "/H/router";
            Global.SAPClient = "100";
            Global.SAPSystemNumber = "";
            Global.SAPLanguage = "EN";
            Global.SAPUserName = "AUDIT";
            Global.SAPStepInterval = 250;
            Global.SAPDocumentRangePrecision = 6;
            // This leaves out the default special G/L indicators; BSEG's line with UMSKZ F is one
            // of them.
            Global.SAPExcludeDefaultUMSKZ = true;
            Global.SAPExcludeUMSKZ = "";
            Global.SAPExcludeDefaultBSTAT = false;
            // The default BSTAT exclusion is off; the explicit V still leaves the parked document
            // out.
            Global.SAPExcludeBSTAT = "V";
            Global.BeginBalansDate = new DateTime(2020, 1, 1);
            Global.FinancialYearFrom = 2023;
            // The mutation work file is checked under Global.ApplicationDataFolderTemp below.
            Global.WorkfileFolder = env.Folder;
            env.Answer<frmSAP>(f =>
            {
                PlugTestEnv.Set(f, "txtPassword", "secret");
                PlugTestEnv.Find<Button>(f, "btnOk").PerformClick();
            });
            // The export's progress grid: SAP names its ledger mutation file after the table row.
            DataTable progress = new DataTable();
            // FileNameCSV of the current row gives the work file its name: GLmutations.aac.
            progress.Columns.Add("FileNameCSV");
            progress.Columns.Add("Rows", typeof(int));
            progress.Columns.Add("Ready", typeof(int));
            progress.Rows.Add("GLmutations", 0, 0);
            smGrid grid = new smGrid();
            grid.SetDataSource(progress);
            // Selects the row whose file name the export uses.
            grid.Row = 0;

            // Plug 20 over periods 0 to 3, built with labels, a progress bar and the grid above.
            Plug plug = Start(20, 2023, 0, 3, new Plug(new Label(), new Label(), grid, new ProgressBar()));
            Directory.Delete(saplogon, true);
            // Item1 of each ini section supplies the server, the system number 00 and the empty
            // router.
            Assert.Equal("sap-host|00|", Global.SAPServer + "|" + Global.SAPSystemNumber + "|" + Global.SAPRouterString);
            // Narrows the days to 1 to 3 March 2023 while keeping periods 0 to 3.
            plug.SetMutationSelectionCriteria(2023, 2023, 0, 3, new DateTime(2023, 3, 1), new DateTime(2023, 3, 3));

            // The administration's name combines BUTXT and ORT01.
            Assert.Equal("1000,Acme BV (Utrecht),1000", Rows(plug.dtAdmins, "AdminNr", "Name", "DbName"));
            Dictionary<Plug.Tables, DataTable> t = PlugTestEnv.ReadTables(plug);
            // Leading zeros are stripped (0000140000 becomes 140000), names come from the E texts,
            // and XBILK X gives ledger type 1 while an empty XBILK gives 2.
            Assert.Equal("140000,Receivables,1 | 400000,Revenue,2", Rows(t[Plug.Tables.Ledger], "Code", "Name", "LedgerTypeID"));
            // Only the customer listed in KNB1 for company 1000 appears; 0000002000 does not.
            Assert.Equal("1000,Klant BV,Ede", Rows(t[Plug.Tables.Customer], "Code", "Name", "City"));
            Assert.Empty(t[Plug.Tables.Supplier].Rows);
            // In the mutation file below, the account 140000 with XBILK X takes DR-B, while 400000
            // and the unlisted 175000 take DR-E.
            Assert.Equal("DR-B,3 | DR-Bb,1 | DR-E,4 | DR-Eb,1 | U4A,4", Rows(t[Plug.Tables.Journal], "Code", "JournalTypeID"));
            // Cost center codes lose their leading zeros as well: 0000004711 becomes 4711.
            Assert.Equal("4711,Sales", Rows(t[Plug.Tables.CostCenter], "Code", "Name"));
            // Business area 0001 becomes cost type 1.
            Assert.Equal("1,North", Rows(t[Plug.Tables.CostType], "Code", "Name"));
            // Only TAXNL's code A1 matches the company's country. T007S has no rate, so the
            // percentage is 0.
            Assert.Equal("A1,Output tax 21%,0", Rows(t[Plug.Tables.VATcode], "Code", "Name", "Percentage"));
            Assert.Equal("AUDIT,Anna Audit", Rows(t[Plug.Tables.User], "Code", "Name"));
            Assert.Equal("Z_FI,Finance", Rows(t[Plug.Tables.UserGroup], "Code", "Name"));
            Assert.Equal("AUDIT,Z_FI", Rows(t[Plug.Tables.UserGroupUser], "Code", "Name"));
            // ReadTables returns no rows here: the ledger mutations go only to the work file.
            Assert.Empty(t[Plug.Tables.LedgerMutation].Rows);
            Assert.Empty(t[Plug.Tables.AccountsPayable].Rows);
            // Dates go from yyyyMMdd to dd-MM-yyyy. The H item of 10.00 is signed as -10.00, and
            // DMBTR keeps its two decimals.
            Assert.Equal("1000,0100000001,01-03-2023,121.00 | 1000,0100000004,04-03-2023,-10.00", Rows(t[Plug.Tables.AccountsReceivable], "CustomerCode", "InvoiceNumber", "InvoiceDate", "OpenAmount"));

            string aac = Path.Combine(Global.ApplicationDataFolderTemp, "GLmutations.aac");
            // Decodes the work file to plain CSV with Blowfish and no compression, so its lines
            // can be compared.
            new Zenrevex.InaCryptCompress.InaCryptCompress { Password = "DEFAULT_PASSWORD_PLACEHOLDER", CryptMode = Zenrevex.InaCryptCompress.CryptMode.cryptBlowfish,
                CompressMode = Zenrevex.InaCryptCompress.CompressMode.compressNone, Action = Zenrevex.InaCryptCompress.Action.crypt }.DecodeFile(aac, aac + ".csv");
            // Trace: the U4A row holds 300 (500 - 200) on 1 January. Each BSEG line of document 1
            // follows, signed by SHKZG (S 121 positive, H 100 and 21 negative, and MWSTS 21 on the
            // H line gives VAT -21). BUDAT supplies EffectiveDate, CPUDT supplies Date, MONAT
            // supplies the period, GSBER 0001 supplies cost type 1, and USNAM supplies the
            // employee code.
            Assert.Equal(new[] {
                "\"LedgerCode\";\"SupplierCode\";\"CustomerCode\";\"JournalCode\";\"JournalEntryNumber\";\"CostCenterCode\";\"CostTypeCode\";\"EffectiveDate\";\"Date\";\"Amount\";\"Description\";\"FinancialYear\";\"FinancialPeriod\";\"VATCode\";\"VATAmount\";\"EmployeeCode\"",
                "\"140000\";\"\";\"\";\"U4A\";\"\";\"\";\"\";\"01-01-2023\";\"01-01-2023\";\"300\";\"" + Global.TL("10156") + " 2023\";\"2023\";\"0\";\"\";\"\";\"\"",
                "\"140000\";\"\";\"1000\";\"DR-B\";\"0100000001\";\"\";\"1\";\"02-03-2023\";\"03-03-2023\";\"121\";\"Invoice 1\";\"2023\";\"03\";\"A1\";\"0\";\"AUDIT\"",
                "\"400000\";\"\";\"\";\"DR-E\";\"0100000001\";\"4711\";\"1\";\"02-03-2023\";\"03-03-2023\";\"-100\";\"Invoice 1\";\"2023\";\"03\";\"A1\";\"-21\";\"AUDIT\"",
                "\"175000\";\"\";\"\";\"DR-E\";\"0100000001\";\"\";\"1\";\"02-03-2023\";\"03-03-2023\";\"-21\";\"VAT\";\"2023\";\"03\";\"A1\";\"0\";\"AUDIT\"" },
                File.ReadAllLines(aac + ".csv"));
            Assert.Equal(new[] { "frmSAP" }, env.Dialogs);
            Assert.Empty(env.Messages);

            // The SAP system gone during the export: each read says so and its table comes out empty.
            Environment.SetEnvironmentVariable("SAP_TABLE_FOLDER", Path.Combine(env.Folder, "gone"));
            foreach (Plug.Tables gone in new[] { Plug.Tables.Ledger, Plug.Tables.Journal, Plug.Tables.Customer, Plug.Tables.User })
                Assert.Empty(PlugTestEnv.ReadTable(plug, gone).Rows);
            // The message list was empty before these four reads, so all seven messages come from
            // them.
            Assert.Equal(7, env.Messages.Count);
        }
    }

    // CoreLab onto ODBC: frmOraDirect's database name is the data source, on PostgreSQL, which
    // has the to_date and to_char of the connector's SQL (Oracle's one-argument TO_CHAR is made
    // in the database). LogOn finds the unit's set of books and its account segment; the ledger
    // type (the fifth character of the compiled attributes) E/R becomes 2, else 1; lines of
    // another currency or year, invoices before the opening date and settled ones are left out.
    [Fact]
    public void OracleExportsAnOperatingUnitThroughCoreLab()
    {
        using (PlugTestEnv env = new PlugTestEnv())
        {
            // Creates the PostgreSQL data source EBS, reached by the role apps; the final GRANT
            // lets that role read every table created here.
            env.AddPostgreSqlDataSource("EBS", "apps", "apps",
                "CREATE FUNCTION to_char(numeric) RETURNS text LANGUAGE sql AS 'SELECT $1::text'",
                "CREATE TABLE hr_organization_information (organization_id numeric, org_information3 text, org_information_context text)",
                "INSERT INTO hr_organization_information VALUES (101, '1', 'Operating Unit Information'), (101, '9', 'Other')",
                "CREATE TABLE hr_all_organization_units (organization_id numeric, name text)",
                "INSERT INTO hr_all_organization_units VALUES (101, 'Vision NL')",
                "CREATE TABLE gl_sets_of_books (set_of_books_id numeric, name text, chart_of_accounts_id numeric, currency_code text, period_set_name text)",
                "INSERT INTO gl_sets_of_books VALUES (1, 'Boeken NL', 50101, 'EUR', 'Kalender')",
                "CREATE TABLE fnd_segment_attribute_values (id_flex_code text, id_flex_num numeric, segment_attribute_type text, attribute_value text, application_column_name text)",
                "INSERT INTO fnd_segment_attribute_values VALUES ('GL#', 50101, 'GL_ACCOUNT', 'Y', 'SEGMENT3'), ('GL#', 50101, 'GL_BALANCING', 'Y', 'SEGMENT1'), ('GL#', 50101, 'GL_ACCOUNT', 'N', 'SEGMENT1')",
                "CREATE TABLE fnd_id_flex_segments (flex_value_set_id numeric, id_flex_num numeric, application_column_name text, application_id numeric, id_flex_code text)",
                "INSERT INTO fnd_id_flex_segments VALUES (1002, 50101, 'SEGMENT3', 101, 'GL#'), (1001, 50101, 'SEGMENT1', 101, 'GL#')",
                "CREATE TABLE fnd_flex_values (flex_value_id numeric, flex_value_set_id numeric, flex_value text, compiled_value_attributes text)",
                "INSERT INTO fnd_flex_values VALUES (11, 1002, '1300', 'Y\nY\nA'), (12, 1002, '8000', 'Y\nY\nR'), (13, 1001, '01', 'Y\nY\nE')",
                "CREATE TABLE fnd_flex_values_tl (flex_value_id numeric, language text, description text)",
                "INSERT INTO fnd_flex_values_tl VALUES (11, 'US', 'Debiteuren'), (12, 'US', 'Omzet'), (12, 'NL', 'Omzet NL'), (13, 'US', 'Bedrijf')",
                "CREATE TABLE po_vendors (vendor_id numeric, segment1 text, vendor_name text)",
                "INSERT INTO po_vendors VALUES (201, 'L1', 'Leverancier BV')",
                "CREATE TABLE ra_customers (customer_id numeric, customer_number text, customer_name text)",
                "INSERT INTO ra_customers VALUES (301, 'K1', 'Klant BV')",
                "CREATE TABLE gl_je_sources (je_source_name text, user_je_source_name text)",
                "INSERT INTO gl_je_sources VALUES ('Receivables', 'Debiteuren')",
                "CREATE TABLE gl_code_combinations (code_combination_id numeric, segment1 text, segment3 text)",
                "INSERT INTO gl_code_combinations VALUES (1, '01', '8000'), (2, '01', '1300')",
                "CREATE TABLE gl_je_headers (je_header_id numeric, doc_sequence_value numeric, je_source text, set_of_books_id numeric, currency_code text)",
                "INSERT INTO gl_je_headers VALUES (1, 7, 'Receivables', 1, 'EUR'), (2, 8, 'Receivables', 1, 'USD'), (3, 9, 'Receivables', 1, 'EUR')",
                "CREATE TABLE gl_periods (period_set_name text, period_name text, period_year numeric, period_num numeric)",
                "INSERT INTO gl_periods VALUES ('Kalender', 'MAR-23', 2023, 3), ('Kalender', 'DEC-22', 2022, 12)",
                "CREATE TABLE gl_je_lines (je_header_id numeric, code_combination_id numeric, period_name text, effective_date date, accounted_dr numeric, accounted_cr numeric, description text)",
                "INSERT INTO gl_je_lines VALUES (1, 2, 'MAR-23', '2023-03-15', 121, NULL, 'Factuur F1'), (1, 1, 'MAR-23', '2023-03-15', NULL, 121, 'Factuur F1'),"
                    + " (2, 1, 'MAR-23', '2023-03-15', NULL, 50, 'Dollars'), (3, 1, 'DEC-22', '2022-12-20', NULL, 60, 'Vorig jaar')",
                "CREATE TABLE ra_customer_trx_all (customer_trx_id numeric, trx_number text, trx_date date, bill_to_customer_id numeric, org_id numeric)",
                "INSERT INTO ra_customer_trx_all VALUES (401, 'F1', '2023-03-15', 301, 101), (402, 'F0', '2022-12-20', 301, 101)",
                "CREATE TABLE ar_payment_schedules_all (customer_trx_id numeric, due_date date, amount_due_original numeric, tax_original numeric, amount_due_remaining numeric)",
                "INSERT INTO ar_payment_schedules_all VALUES (401, '2023-04-14', 121, 21, 121), (402, '2023-01-19', 60, NULL, 0)",
                "CREATE TABLE ap_invoices_all (vendor_id numeric, invoice_num text, invoice_date date, gl_date date, invoice_amount numeric, tax_amount numeric, amount_paid numeric, org_id numeric)",
                "INSERT INTO ap_invoices_all VALUES (201, 'I1', '2023-02-01', '2023-02-02', 242, 42, 100, 101), (201, 'I2', '2023-02-05', '2023-02-05', 50, NULL, 50, 101)",
                "CREATE TABLE ap_tax_codes_all (tax_code text, description text, tax_rate numeric, org_id numeric)",
                "INSERT INTO ap_tax_codes_all VALUES ('H', 'Hoog', 21, 101), ('X', 'Ander', 0, 102)",
                "GRANT SELECT ON ALL TABLES IN SCHEMA public TO apps");
            Global.OracleConnectMethod = "";
            Global.BeginBalansDate = new DateTime(2020, 1, 1);
            // Settled invoices and invoices before this opening date should stay out of the open
            // items.
            Global.OpenAccountsDate = new DateTime(2023, 12, 31);
            env.Answer<frmOraDirect>(f =>
            {
                // Selects entry by connection data, so the server, database and login fields are
                // the ones used.
                PlugTestEnv.Click(f, "rbConnectionData");
                PlugTestEnv.Set(f, "txtServer", "ebs-host");
                PlugTestEnv.Set(f, "txtDatabase", "EBS");
                PlugTestEnv.Set(f, "txtUID", "apps");
                PlugTestEnv.Set(f, "txtPWD", "apps");
                PlugTestEnv.Click(f, "cmdOK");
            });

            // Plug 32 over periods 1 to 12 of 2023.
            Plug plug = Start(32, 2023, 1, 12);

            // Only unit 101's Operating Unit Information row counts; the unit's name is followed
            // by the name of its set of books.
            Assert.Equal("101,Vision NL (Boeken NL)", Rows(plug.dtAdmins, "dbname", "name"));
            Dictionary<Plug.Tables, DataTable> t = PlugTestEnv.ReadTables(plug);
            // The connector's queries have no ORDER BY.
            Func<Plug.Tables, string[], string> sorted = (table, columns) =>
                string.Join(" | ", Rows(t[table], columns).Split(new[] { " | " }, StringSplitOptions.None).OrderBy(r => r, StringComparer.Ordinal));
            // 01 sits in the balancing segment SEGMENT1, so it is no ledger. On 'Y\nY\nA' the
            // fifth character is A, giving type 1, and on 'Y\nY\nR' it is R, giving type 2. The US
            // text wins over Omzet NL.
            Assert.Equal("1300,Debiteuren,1 | 8000,Omzet,2", sorted(Plug.Tables.Ledger, new[] { "Code", "Name", "LedgerTypeID" }));
            Assert.Equal("L1,Leverancier BV", Rows(t[Plug.Tables.Supplier], "Code", "Name"));
            Assert.Equal("K1,Klant BV", Rows(t[Plug.Tables.Customer], "Code", "Name"));
            Assert.Equal("Receivables,4", Rows(t[Plug.Tables.Journal], "Code", "JournalTypeID"));
            // Mutation dates come back as DateTime.ToString() in the current culture, so the
            // expected value is formatted the same way.
            string day = new DateTime(2023, 3, 15).ToString();
            // Header 1's two lines become +121 (debit) and -121 (credit), numbered by
            // doc_sequence_value 7. Header 2 is in USD and header 3 is in DEC-22 of 2022, so both
            // are left out.
            Assert.Equal("1300,7," + day + ",121,121,0 | 8000,7," + day + ",-121,0,121",
                sorted(Plug.Tables.LedgerMutation, new[] { "LedgerCode", "JournalEntryNumber", "Date", "Amount", "DebitAmount", "CreditAmount" }));
            // Nett equals the original amount less the original tax: 121 - 21 = 100.
            Assert.Equal("K1,F1,121,21,100", Rows(t[Plug.Tables.CustomerMutation], "CustomerCode", "InvoiceNumber", "TotalAmount", "VATamount", "NettAmount"));
            // A NULL tax counts as 0, so I2's nett equals its total of 50.
            Assert.Equal("L1,I1,242,42,200 | L1,I2,50,0,50", sorted(Plug.Tables.SupplierMutation, new[] { "SupplierCode", "InvoiceNumber", "TotalAmount", "VATamount", "NettAmount" }));
            // Code X belongs to organization 102 and is left out.
            Assert.Equal("H,Hoog,21", Rows(t[Plug.Tables.VATcode], "Code", "Name", "Percentage"));
            // I1 remains open for 242 - 100 = 142; I2 is fully paid and is left out.
            Assert.Equal("L1,I1,142", Rows(t[Plug.Tables.AccountsPayable], "SupplierCode", "InvoiceNumber", "OpenAmount"));
            // F0 has nothing remaining and is left out.
            Assert.Equal("K1,F1,121", Rows(t[Plug.Tables.AccountsReceivable], "CustomerCode", "InvoiceNumber", "OpenAmount"));
            Assert.Equal(new[] { "frmOraDirect" }, env.Dialogs);
            Assert.Empty(env.Messages);
        }
    }

    // The object server stand-in: the logon in frmAxapta3 succeeds and every statement finds no
    // records, so the company list and each table come back empty, without a message.
    [Fact]
    public void Axapta3LogsOnAndFindsNothing()
    {
        using (PlugTestEnv env = new PlugTestEnv())
        {
            Global.Axapta3User = "";
            Global.Axapta3UseFile = false;
            env.Answer<frmAxapta3>(f =>
            {
                PlugTestEnv.Set(f, "txtUser", "admin");
                PlugTestEnv.Set(f, "txtPassword", "secret");
                PlugTestEnv.Set(f, "txtServerManager", "aos-manager");
                PlugTestEnv.Set(f, "txtObjectServer", "aos");
                PlugTestEnv.Set(f, "cmbConfiguration", "Live");
                PlugTestEnv.Click(f, "cmdOK");
            });

            // Plug 29 is driven by hand here, because Start requires exactly one administration.
            Plug plug = PlugTestEnv.NewPlug();
            Assert.True(plug.SetCurrentPlug(PlugTestEnv.PlugId(plug, 29)));
            plug.GetAdministrations();
            Assert.Equal(0, plug.dtAdmins.Rows.Count);
            // The administration table still has its dbname column even when no company is found.
            Assert.True(plug.dtAdmins.Columns.Contains("dbname"));
            Assert.Equal("admin", Global.Axapta3User);
            Assert.Equal("Live", Global.Axapta3Configuration);
            // LogOn is called directly with company DAT and year 2023, as no administration row
            // exists to take them from.
            Assert.True(plug.LogOn("", "DAT", "2023", ""));
            plug.SetMutationSelectionCriteria(2023, 2023, 1, 12, new DateTime(2023, 1, 1), new DateTime(2023, 12, 31));

            Dictionary<Plug.Tables, DataTable> t = PlugTestEnv.ReadTables(plug);
            // Every table the plug lists is read and comes back as a table, even though each one
            // is empty.
            Assert.Equal(plug.dtTables.Rows.Count, t.Count);
            Assert.All(t.Values, dt => Assert.Empty(dt.Rows));
            Assert.Equal(new[] { "frmAxapta3" }, env.Dialogs);
            Assert.Empty(env.Messages);
        }
    }
}
