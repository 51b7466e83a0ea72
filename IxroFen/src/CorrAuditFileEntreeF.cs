namespace IxroFen
{
	/// <summary>
	/// Summary description for CorrAuditFileEntreeF.
	/// </summary>
	public class CorrAuditFileEntreeF : CorrAuditFile
	{

		#region Ledger

		/// <summary>
		/// Correction function to correct ledger entries specific to this source accounting system
		/// </summary>
		/// <param name="GeneralLedger"></param>
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			//Set Account type 1 for Balance Sheet and 2 for Profit and Loss: otherwise DataVault will not import the file
			GeneralLedger.AccountType = "1";
		}
		/// <summary>
		/// Correction function to correct ledger mutations specific to this source accounting system
		/// </summary>
		/// <param name="LedgerMutation"></param>
		public override void CorrectLedgerMutation(LedgerMutation LedgerMutation)
		{
			// Only the base correction applies; every account has already been forced to balance
			// sheet (1).
			base.CorrectLedgerMutation(LedgerMutation);
		}
		#endregion Ledger
	}
}
