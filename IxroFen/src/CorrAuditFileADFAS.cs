/*
 * Turns ledger account type codes from one export format into "1" or "2"; ledger mutations go to
 * the base correction unchanged.
 */
using System;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using U4_AccountAnalyser.DOMAIN;
using U4_AccountAnalyser.BUSINESSLOGIC;
using U4_AccountAnalyser.WINFORM;


namespace IxroFen
{
	public class CorrAuditFileADFAS : CorrAuditFile
	{
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			switch(GeneralLedger.AccountType.ToString().Trim().ToLower())
			{
				// The match runs on the trimmed, lower-cased code, so " B " also gives "1". Both
				// "r" and any other value give "2".
				case "b":
					GeneralLedger.AccountType = "1";
					break;
				case "r":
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
