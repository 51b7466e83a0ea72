using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using IxroFen;
using Zenrevex.InaCryptCompress;
using Xunit;

public class ConnectorRuleTests
{
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    // The dates InitTable puts in [DateFrom] and [DateTill]. The connector is made without its
    // constructor, which would look for the package; the fields are those LogOn and
    // SetMutationSelectionCriteria fill.
    [Theory]
    [InlineData(typeof(SnelstartV6), 4, 1, 12, "2023-04-01", "2024-03-31")]
    [InlineData(typeof(SnelstartV6), 4, 0, 13, "2023-04-01", "2024-03-31")]
    [InlineData(typeof(Davilex9), 0, 2, 3, "2023-02-01", "2023-03-31")]
    public void PeriodsOfAFinancialYearBecomeTheDatesOfTheQuery(Type connector, int startMonth, int periodFrom, int periodTill, string from, string till)
    {
        object c = FormatterServices.GetUninitializedObject(connector);
        if (startMonth > 0)
        {
            connector.GetField("FinancialYear").SetValue(c, new DateTime(2023, startMonth, 1));
        }
        connector.GetField("FinancialYearFrom").SetValue(c, 2023);
        connector.GetField("FinancialYearTill").SetValue(c, 2023);
        connector.GetField("FinancialPeriodFrom").SetValue(c, periodFrom);
        connector.GetField("FinancialPeriodTill").SetValue(c, periodTill);

        connector.GetMethod("ConvertPeriodsToDates", Private).Invoke(c, null);

        Assert.Equal(DateTime.Parse(from), connector.GetField("DateFrom", Private).GetValue(c));
        Assert.Equal(DateTime.Parse(till), connector.GetField("DateTill", Private).GetValue(c));
    }

    // SAP writes the ledger mutations itself: InitTable opens the file named after the table being
    // exported, with the header, and the end of the pass closes and encrypts it.
    [Fact]
    public void SapLedgerMutationFileStartsWithItsHeader()
    {
        string dir = Path.Combine(Path.GetTempPath(), "sap-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string workFolder = Global.WorkfileFolder;
        try
        {
            Global.WorkfileFolder = dir;
            DataTable progress = new DataTable();
            progress.Columns.Add("Key");
            progress.Columns.Add("FileNameCSV");
            progress.Rows.Add("7", "GLmutations");
            smGrid grid = new smGrid();
            grid.SetDataSource(progress);
            grid.Row = 0;
            SAPclass sap = new SAPclass(grid, new ProgressBar(), new Label());
            sap.FinancialPeriodFrom = 1;
            sap.StartDate = new DateTime(2023, 1, 2);
            sap.EndDate = new DateTime(2023, 1, 1);

            Assert.False(sap.InitTable(Plug.Tables.CustomerMutation));
            Assert.True(sap.InitTable(Plug.Tables.LedgerMutation));
            Assert.Null(sap.GetNextRow());

            string aac = Path.Combine(dir, "connector_temp", "GLmutations.aac");
            string csv = Path.Combine(dir, "plain.csv");
            new InaCryptCompress { Password = "DEFAULT_PASSWORD_PLACEHOLDER", CryptMode = CryptMode.cryptBlowfish,
                CompressMode = CompressMode.compressNone, Action = Zenrevex.InaCryptCompress.Action.crypt }.DecodeFile(aac, csv);
            Assert.StartsWith("\"LedgerCode\";\"SupplierCode\";\"CustomerCode\";\"JournalCode\";", File.ReadAllText(csv));
        }
        finally
        {
            Global.WorkfileFolder = workFolder;
            Directory.Delete(dir, true);
        }
    }
}
