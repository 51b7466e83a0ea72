using System;

namespace IxroFen
{
	/// <summary>
	/// Summary description for CorrAuditFileiProfit.
	/// </summary>
	public class CorrAuditFileiProfit : CorrAuditFile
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
				case "b":	//Balans
					// A type starting with "b" becomes balance sheet (1).
					GeneralLedger.AccountType = "1";
					break;

				default:
					// All other types become profit and loss (2).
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
			// Only the base correction applies.
			base.CorrectLedgerMutation(LedgerMutation);
		}
		#endregion Ledger
	}
}
