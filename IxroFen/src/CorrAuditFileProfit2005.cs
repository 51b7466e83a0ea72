/*
 * Rewrites journal type words and ledger account type words from one export format into "1" to "4"
 * and "1"/"2". Ledger mutations only get the base correction.
 */
using System;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using U4_AccountAnalyser.DOMAIN;
using U4_AccountAnalyser.BUSINESSLOGIC;
using U4_AccountAnalyser.WINFORM;


namespace IxroFen
{
	public class CorrAuditFileProfit2005 : CorrAuditFile
	{
		
		public override void CorrectJournal(Journal Journal)
		{			
			// "4" is assigned before the checks, so any journal name other than the three listed
			// keeps "4".
			string TempType = Journal.Type.ToString().Trim().ToLower();
			Journal.Type="4";
			if (TempType=="financieel") Journal.Type="1";
			if (TempType=="inkoop") Journal.Type="2";
			if (TempType=="verkoop") Journal.Type="3";
		}
		
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			switch(GeneralLedger.AccountType.ToString().Trim().ToLower())
			{
				// Activa and passiva give "1"; kosten, opbrengsten and unknown words give "2".
				case "activa":
					GeneralLedger.AccountType = "1";
					break;
				case "passiva":
					GeneralLedger.AccountType = "1";
					break;
				case "kosten":
					GeneralLedger.AccountType = "2";
					break;
				case "opbrengsten":
					GeneralLedger.AccountType = "2";
					break;
				default:
					GeneralLedger.AccountType = "2";
					break;
			}
		}
		
		public override void CorrectLedgerMutation(LedgerMutation LedgerMutation)
		{					
			base.CorrectLedgerMutation(LedgerMutation);
		}
	}
}
