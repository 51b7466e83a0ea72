using System;

namespace IxroFen
{
	/// <summary>
	/// Summary description for CorrAuditFileDavilex.
	/// </summary>
	public class CorrAuditFileDavilex : CorrAuditFile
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
			// The original text is kept in sType, so overwriting Type first is safe; any name
			// matching no prefix stays General/Memo (4).
			Journal.Type = "4";
			// Cash, bank and giro journals share type 1. The checks are independent ifs; the
			// prefixes cannot overlap, so at most one applies.
			if (sType.StartsWith("kas") || sType.StartsWith("bank") || sType.StartsWith("giro"))
			{
				Journal.Type = "1";
			}
			// Purchase journals are type 2.
			if (sType.StartsWith("inkoop"))
			{
				Journal.Type = "2";
			}
			// Sales journals are type 3.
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
			// First character of the trimmed, lower-cased type; an empty or blank type falls to the
			// default.
			switch (GeneralLedger.AccountType.ToString().Trim().ToLower().PadRight(1).Substring(0, 1))
			{   
				//Set Account type 1 for Balance Sheet and 2 for Profit and Loss
				case "b":	//Balans
					// A type starting with "b" becomes balance sheet (1).
					GeneralLedger.AccountType = "1";
					break;

				default:
					// All other types become profit and loss (2).
					GeneralLedger.AccountType = "2";
					break;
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
