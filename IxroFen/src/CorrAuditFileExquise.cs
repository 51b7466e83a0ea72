using System;

namespace IxroFen
{
	/// <summary>
	/// CorrAuditFileExquise Class to add Exquise specific code
	/// </summary> 

	public class CorrAuditFileExquise: CorrAuditFile
	{

        #region Ledger
        
		/// <summary>
		/// Correction function to correct ledger entries specific to this source accounting system
		/// </summary>
		/// <param name="GeneralLedger"></param>
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			// Not trimmed; a type starting with "balans" becomes balance sheet (1).
			if (GeneralLedger.AccountType.ToString().ToLower().StartsWith("balans"))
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
        /// Handle Debiteur and Crediteur
        /// </summary>
        /// <param name="CustomerSupplier"></param>
        public override void CorrectCustSup(CustomerSupplier CustomerSupplier)
        {
            // Exact match only, case-insensitive; anything else, including an empty type, becomes
            // a supplier.
            if (CustomerSupplier.Type.ToLower() == "debiteur")
            {    //Set Customer/Supplier Type D
                // Customer is coded "d".
                CustomerSupplier.Type = "d";
            }
            else
            {   //Set Customer/Supplier Type C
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
            //For Exquise
            try
            {
                // The period is taken from the month of the transaction date, parsed with the
                // current culture.
                int iMonth = DateTime.Parse(LedgerMutation.TransactionDate.ToString()).Month;
                // Two digits with a leading zero, e.g. March gives "03".
                LedgerMutation.Period = iMonth.ToString("00");
            }
            catch { }
            

			// If the date cannot be parsed the exception is swallowed and the source period is
			// kept unchanged before the base correction.
			base.CorrectLedgerMutation(LedgerMutation);
		}
		#endregion Ledger
	}
}
