/*
 * Maps one-letter journal codes to "1" to "4" and sets every ledger account type to "2" regardless
 * of input. Ledger mutations go to the base correction.
 */
using System;
using System.Windows.Forms;
using U4_AccountAnalyser.DOMAIN;
using U4_AccountAnalyser.BUSINESSLOGIC;

namespace IxroFen
{
	public class CorrAuditFileCTB_BMS : CorrAuditFile
	{
		public override void CorrectJournal(Journal Journal)
		{		
			//KB Kasboek
			//BB Bankboek
			//GB Girorekeningboek
			//IP Inkoopboek
			//VP Verkoopboek
			//MB Memo (Overige) boek	

			string TempType = Journal.Type.ToString().Trim().ToLower();
			// The fallback is set before the checks, so "K", "B" and "G" give "1", "I" gives "2",
			// "V" gives "3" and anything else gives "4".
			Journal.Type="4";
			
			if (TempType=="k") Journal.Type="1";
			if (TempType=="b") Journal.Type="1";
			if (TempType=="g") Journal.Type="1";
			if (TempType=="i") Journal.Type="2";
			if (TempType=="v") Journal.Type="3";
			if (TempType=="m") Journal.Type="4";
		}
		
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			// The incoming type is never read; every account gets "2".
			GeneralLedger.AccountType = "2";
		}
		
		public override void CorrectLedgerMutation(LedgerMutation LedgerMutation)
		{			
			base.CorrectLedgerMutation(LedgerMutation);
		}
	}
}
