using System;

namespace IxroFen
{
	public partial class SnelstartV7acc
	{
		/// <summary>
		/// As in SnelstartV6: DateFrom is the first day of FinancialPeriodFrom in FinancialYearFrom,
		/// DateTill the last day of FinancialPeriodTill in FinancialYearTill.
		/// </summary>
		private void ConvertPeriodsToDates()
		{
			DateFrom = SnelstartV6.PeriodStart(FinancialYear, FinancialYearFrom, FinancialPeriodFrom);
			DateTill = SnelstartV6.PeriodStart(FinancialYear, FinancialYearTill, FinancialPeriodTill).AddMonths(1).AddDays(-1);
		}
	}
}
