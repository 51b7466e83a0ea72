using System;

using SAP.Connector;

namespace IxroFen
{
	/// <summary>
	/// Summary description for CorrAuditFileSAP.
	/// </summary>
	public class CorrAuditFileSAP : CorrAuditFile
	{

		#region Ledger
        
		/// <summary>
		/// Correction function to correct ledger entries specific to this source accounting system
		/// </summary>
		/// <param name="GeneralLedger"></param>
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			// The source already supplies "1" for balance sheet; only that exact string is kept.
			if (GeneralLedger.AccountType.ToString() == "1")
			{	//Set Account type 1 for Balance Sheet
				GeneralLedger.AccountType = "1";
			}
			else
			{	//Set Account type 2 for Profit and Loss
				// Every other value, including "2" or blanks, becomes profit and loss (2).
				GeneralLedger.AccountType = "2";
			}
		}
        /// <summary>
        /// for Sap
        /// </summary>
        /// <param name="CustomerSupplier"></param>
        public override void CorrectCustSup(CustomerSupplier CustomerSupplier)
        {
            // "s" marks a supplier.
            if (CustomerSupplier.Type.ToLower() == "s")
            {    //Set Customer/Supplier Type C
                // Suppliers are coded "c".
                CustomerSupplier.Type = "c";
            }
            else
            {   //Set Customer/Supplier Type D
                // Everything else is treated as a customer, "d".
                CustomerSupplier.Type = "d";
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
