using System;

using CoreLab.Oracle;

namespace IxroFen
{
	/// <summary>
	/// Summary description for CorrAuditFileSnelStart.
	/// </summary>
	public class CorrAuditFileSnelStart : CorrAuditFile
	{

		#region Ledger
        
		/// <summary>
		/// Correction function to correct ledger entries specific to this source accounting system
		/// </summary>
		/// <param name="GeneralLedger"></param>
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			//BLNS
			if (GeneralLedger.AccountType.ToString().ToLower() == "blns")
			{	//Set Account type 1 for Balance Sheet
				// Only the exact code "blns", case-insensitive, counts as balance sheet.
				GeneralLedger.AccountType = "1";
			}
			else
			{	//Set Account type 2 for Profit and Loss
				// All other codes become profit and loss (2).
				GeneralLedger.AccountType = "2";
			}
		}
        /// <summary>
        /// for SnelStart
        /// </summary>
        /// <param name="CustomerSupplier"></param>
        public override void CorrectCustSup(CustomerSupplier CustomerSupplier)
        {
            // Exact match on "deb", case-insensitive; anything else becomes a supplier.
            if (CustomerSupplier.Type.ToLower() == "deb")
            {    //DEB
                // Customer is coded "d".
                CustomerSupplier.Type = "d";
            }
            else
            {   //CRE
                // Supplier is coded "c".
                CustomerSupplier.Type = "c";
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
