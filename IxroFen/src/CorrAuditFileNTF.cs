using System;

namespace IxroFen
{
	/// <summary>
	/// Summary description for CorrAuditFileNTF.
	/// </summary>
	public class CorrAuditFileNTF : CorrAuditFile
	{
		#region Ledger
        
		/// <summary>
		/// Correction function to correct ledger entries specific to this source accounting system
		/// </summary>
		/// <param name="GeneralLedger"></param>
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			// First character of the trimmed, lower-cased type; an empty or blank type falls to the
			// default.
			switch (GeneralLedger.AccountType.ToString().Trim().ToLower().PadRight(1).Substring(0, 1))
			{   
				//Set Account type 1 for Balance Sheet and 2 for Profit and Loss
				case "b":
				// Here "s" also counts as balance sheet, in addition to "b".
				case "s":
					GeneralLedger.AccountType = "1";
					break;

				default:
					// All other first characters are profit and loss (2).
					GeneralLedger.AccountType = "2";
					break;
			}
		}
		/// <summary>
		/// Correction function to correct ledger mutations specific to this source accounting system
		/// </summary>
		/// <param name="LedgerMutation"></param>
		public override void CorrectLedgerMutation(LedgerMutation LedgerMutation)
		{
            // A period longer than two characters keeps the two characters from index 2, e.g.
            // "2007" becomes "07"; a three-character period throws in Substring(2, 2).
            if (LedgerMutation.Period.ToString().Length > 2)
				LedgerMutation.Period = LedgerMutation.Period.ToString().Substring(2, 2);

			// Runs after the period is cut to two characters.
			base.CorrectLedgerMutation(LedgerMutation);
		}
		#endregion Ledger
	}
}
