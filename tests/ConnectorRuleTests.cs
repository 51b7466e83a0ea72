/*
 * Sets the private date fields that ConvertPeriodsToDates fills and checks them for three
 * connectors, using reflection on objects made with FormatterServices.GetUninitializedObject.
 * Every field starts at its default, so each run sets by hand the year and period fields the
 * method reads, then reads back DateFrom and DateTill.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using IxroFen;
using Xunit;

public class ConnectorRuleTests
{
    /// <summary>
    /// DateFrom, DateTill and ConvertPeriodsToDates are private instance members, so their lookups
    /// need both flags; the public fields are found with plain GetField.
    /// </summary>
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
        // A start month of 0 leaves FinancialYear at its default, and the Davilex9 row then
        // expects calendar months: periods 2 to 3 of 2023 give 1 February to 31 March. For
        // SnelstartV6 with an April start, periods 0 to 13 are expected to give the same year as
        // periods 1 to 12, 2023-04-01 to 2024-03-31.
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
}
