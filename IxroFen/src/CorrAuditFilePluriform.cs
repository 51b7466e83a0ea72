using System;

namespace IxroFen
{
	/// <summary>
	/// Summary description for CorrAuditFilePluriform.
	/// </summary>
	public class CorrAuditFilePluriform : CorrAuditFile
	{

		#region Ledger
        
		/// <summary>
		/// Correction function to correct ledger entries specific to this source accounting system
		/// </summary>
		/// <param name="GeneralLedger"></param>
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			// Both assets ("actief") and liabilities ("passief") are balance sheet accounts; the
			// text is not trimmed.
			if (GeneralLedger.AccountType.ToString().ToLower().StartsWith("actief") || GeneralLedger.AccountType.ToString().ToLower().StartsWith("passief"))
			{	//Set Account type 1 for Balance Sheet
				GeneralLedger.AccountType = "1";
			}
			else
			{	//Set Account type 2 for Profit and Loss
				// All other types become profit and loss (2).
				GeneralLedger.AccountType = "2";
			}
		}
		/// <summary>
		/// Correction function to correct ledger mutations specific to this source accounting system
		/// </summary>
		/// <param name="LedgerMutation"></param>
		public override void CorrectLedgerMutation(LedgerMutation LedgerMutation)
		{
			// Only the base correction applies.
			base.CorrectLedgerMutation(LedgerMutation);
		}
		#endregion Ledger
	}
}
