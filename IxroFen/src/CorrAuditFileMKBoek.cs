namespace IxroFen
{
	/// <summary>
	/// Summary description for CorrAuditFileMKBoek.
	/// </summary>
	public class CorrAuditFileMKBoek : CorrAuditFile
	{

		#region Ledger
        
		/// <summary>
		/// Correction function to correct ledger mutations specific to this source accounting system
		/// </summary>
		/// <param name="LedgerMutation"></param>
		public override void CorrectLedgerMutation(LedgerMutation LedgerMutation)
		{
			// Only the base correction applies; ledger accounts are left to the base
			// CorrectLedger.
			base.CorrectLedgerMutation(LedgerMutation);
		}
		#endregion Ledger
	}
}
