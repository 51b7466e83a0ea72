namespace IxroFen
{
	/// <summary>
	/// Summary description for CorrAuditFileAdp.
	/// </summary>
	public class CorrAuditFileAdp : CorrAuditFile
	{
		#region Ledger
        
		/// <summary>
		/// Correction function to correct ledger entries specific to this source accounting system
		/// </summary>
		/// <param name="GeneralLedger"></param>
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			//Set Account type 1 for Balance Sheet and 2 for Profit and Loss: otherwise DataVault will not import the file
			GeneralLedger.AccountType = "2";
		}
		/// <summary>
		/// Correction function to correct ledger mutations specific to this source accounting system
		/// </summary>
		/// <param name="LedgerMutation"></param>
		public override void CorrectLedgerMutation(LedgerMutation LedgerMutation)
		{
            //For Adp
            string Period = LedgerMutation.Period.ToString();
            // A period such as "20.07" has a dot in the third position; only then the two
            // characters after the dot are kept. A period of length four (e.g. "20.7") keeps the
            // single character after the dot.
            if ((Period.Length > 3) && (Period.Substring(2, 1) == "."))
            {
                // Example: "20.07" becomes "07".
                LedgerMutation.Period = Period.Substring(3, System.Math.Min(2, Period.Length - 3));
            }

            // The base correction runs after the period is shortened, so it sees the two-character
            // form.
            base.CorrectLedgerMutation(LedgerMutation);
		}
		#endregion Ledger
	}
}
