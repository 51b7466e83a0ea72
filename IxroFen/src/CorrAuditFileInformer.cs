using System;

namespace IxroFen
{
	/// <summary>
	/// Summary description for CorrAuditFileInformer.
	/// </summary>
	public class CorrAuditFileInformer : CorrAuditFile
	{

		#region Journal
		/// <summary>
		/// Correction function to correct Journals
		/// </summary>
		/// <param name="Journal"></param>
		public override void CorrectJournal(Journal Journal)
		{
			//Set Journal Type 4 for General/Memo by default: otherwise DataVault will not import the file
			string sType = Journal.Type.ToString().Trim().ToLower();
			// The original text is kept in sType; any name matching no prefix stays General/Memo
			// (4).
			Journal.Type = "4";
			// Cash, bank and giro journals share type 1; the prefixes cannot overlap, so at most
			// one branch applies.
			if (sType.StartsWith("kas") || sType.StartsWith("bank") || sType.StartsWith("giro"))
			{
				Journal.Type = "1";
			}
			if (sType.StartsWith("inkoop"))
			{
				Journal.Type = "2";
			}
			if (sType.StartsWith("verkoop"))
			{
				Journal.Type = "3";
			}
		}
		#endregion Journal

		#region Ledger
        
		/// <summary>
		/// Correction function to correct ledger entries specific to this source accounting system
		/// </summary>
		/// <param name="GeneralLedger"></param>
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			// Not trimmed, so a leading space makes a "balans" account profit and loss.
			if (GeneralLedger.AccountType.ToString().ToLower().StartsWith("balans"))
			{	//Set Account type 1 for Balance Sheet
				GeneralLedger.AccountType = "1";
			}
			else
			{	//Set Account type 2 for Profit and Loss
				// Everything not starting with "balans" is profit and loss (2).
				GeneralLedger.AccountType = "2";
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
