using System;

using SAP.Connector;

namespace IxroFen
{
	/// <summary>
	/// Summary description for CorrAuditFileDgeDetailHandel.
	/// </summary>
	public class CorrAuditFileDgeDetailhandel : CorrAuditFile
	{

		#region Ledger
        
		/// <summary>
		/// Correction function to correct ledger entries specific to this source accounting system
		/// </summary>
		/// <param name="GeneralLedger"></param>
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
            // Account types are left to the base correction.
            base.CorrectLedger(GeneralLedger);
		}
        /// <summary>
        /// for DGE Detailhandel
        /// </summary>
        /// <param name="CustomerSupplier"></param>
        public override void CorrectCustSup(CustomerSupplier CustomerSupplier)
        {
            // Customer and supplier codes are left to the base correction.
            base.CorrectCustSup(CustomerSupplier);
        }

		/// <summary>
		/// Correction function to correct ledger mutations specific to this source accounting system
		/// </summary>
		/// <param name="LedgerMutation"></param>
		public override void CorrectLedgerMutation(LedgerMutation LedgerMutation)
		{
            //For DGE Detailhandel
            try
            {
                // The period comes from the month of the transaction date, parsed with the current
                // culture.
                int iMonth = DateTime.Parse(LedgerMutation.TransactionDate.ToString()).Month;
                // Two digits with a leading zero, e.g. July gives "07".
                LedgerMutation.Period = iMonth.ToString("00");
            }
            catch { }
            
			// An unparseable date is ignored and the original period passes to the base
			// correction.
			base.CorrectLedgerMutation(LedgerMutation);
		}
		#endregion Ledger
	}
}
