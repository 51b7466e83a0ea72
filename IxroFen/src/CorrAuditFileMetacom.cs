using System;

namespace IxroFen
{
	/// <summary>
	/// Summary description for CorrAuditFileMetacom.
	/// </summary>
	public class CorrAuditFileMetacom : CorrAuditFile
	{

		#region Ledger
        
		/// <summary>
		/// Correction function to correct ledger entries specific to this source accounting system
		/// </summary>
		/// <param name="GeneralLedger"></param>
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			// The trailing space is part of the prefix, so "balans" alone or "balansxyz" falls
			// through to profit and loss.
			if (GeneralLedger.AccountType.ToString().ToLower().StartsWith("balans "))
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
            //For Metacom
            if (LedgerMutation.Period.ToString().Length > 2)
                LedgerMutation.Period = LedgerMutation.Period.ToString().Substring(2, 2);

			// Runs after the period is cut to the two characters from index 2, e.g. "2007" becomes
			// "07"; a three-character period throws.
			base.CorrectLedgerMutation(LedgerMutation);
		}
		#endregion Ledger
	}
}
