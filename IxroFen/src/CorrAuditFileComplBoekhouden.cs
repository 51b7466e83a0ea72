using System;

namespace IxroFen
{
	/// <summary>
	/// Summary description for CorrAuditFileComplBoekhouden.
	/// </summary>
	public class CorrAuditFileComplBoekhouden : CorrAuditFile
	{

		#region Ledger
        
		/// <summary>
		/// Correction function to correct ledger entries specific to this source accounting system
		/// </summary>
		/// <param name="GeneralLedger"></param>
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			// Any type beginning with "b", untrimmed, is balance sheet.
			if (GeneralLedger.AccountType.ToString().ToLower().StartsWith("b"))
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
		/// Correction function to correct customers and suppliers specific to this source accounting system
		/// </summary>
		/// <param name="CustomerSupplier"></param>
		public override void CorrectCustSup(CustomerSupplier CustomerSupplier)
		{
		}
				/// <summary>
		/// Correction function to correct ledger mutations specific to this source accounting system
		/// </summary>
		/// <param name="LedgerMutation"></param>
		public override void CorrectLedgerMutation(LedgerMutation LedgerMutation)
		{
			// Only the base correction applies; customers and suppliers are left unchanged by the
			// empty override.
			base.CorrectLedgerMutation(LedgerMutation);
		}
		#endregion Ledger
	}
}
