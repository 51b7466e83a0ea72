/*
 * Maps journal type words and ledger type codes from one export format to "1" to "4" and "1"/"2",
 * leaving ledger mutations to the base correction.
 */
using System;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using U4_AccountAnalyser.DOMAIN;
using U4_AccountAnalyser.BUSINESSLOGIC;
using U4_AccountAnalyser.WINFORM;


namespace IxroFen
{
	public class CorrAuditFileAccountView : CorrAuditFile
	{
		
		public override void CorrectJournal(Journal Journal)
		{		
			// Bank gives "1", pchs gives "2" and sale gives "3"; "mem" and every other value end
			// on the default "4".
			string TempType = Journal.Type.ToString().Trim().ToLower();
			Journal.Type="4";
			if (TempType=="bank") Journal.Type="1";
			if (TempType=="pchs") Journal.Type="2";
			if (TempType=="sale") Journal.Type="3";
			if (TempType=="mem") Journal.Type="4";
		}
		
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			switch(GeneralLedger.AccountType.ToString().Trim().ToLower())
			{
				// Only an exact "bal" after trimming and lower-casing is "1"; every other value,
				// including "balans", becomes "2".
				case "bal":
					GeneralLedger.AccountType = "1";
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
