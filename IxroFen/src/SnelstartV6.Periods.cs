using System;

namespace IxroFen
{
	public partial class SnelstartV6
	{
		/// <summary>
		/// Sets DateFrom to the first day of FinancialPeriodFrom in FinancialYearFrom and DateTill
		/// to the last day of FinancialPeriodTill in FinancialYearTill.
		/// </summary>
		private void ConvertPeriodsToDates()
		{
			DateFrom = PeriodStart(FinancialYear, FinancialYearFrom, FinancialPeriodFrom);
			DateTill = PeriodStart(FinancialYear, FinancialYearTill, FinancialPeriodTill).AddMonths(1).AddDays(-1);
		}

		/// <summary>
		/// Periods are months counted from the month the booking year starts in (BookYearStart),
		/// in the calendar year Year. Period 0 counts as 1 and periods above 12 as 12. Example:
		/// with booking years starting in April, period 11 of 2023 starts on 1 February 2024.
		/// Shared by the Snelstart and Davilex connectors.
		/// </summary>
		internal static DateTime PeriodStart(DateTime BookYearStart, int Year, int Period)
		{
			Period = Math.Min(Math.Max(Period, 1), 12);
			return new DateTime(Year, BookYearStart.Month, 1).AddMonths(Period - 1);
		}
	}
}
