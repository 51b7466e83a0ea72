/*
 * Translates two full ledger type phrases from one export format into "1" and "2"; ledger
 * mutations only get the base correction.
 */
using System;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using U4_AccountAnalyser.DOMAIN;
using U4_AccountAnalyser.BUSINESSLOGIC;
using U4_AccountAnalyser.WINFORM;


namespace IxroFen
{
	public class CorrAuditFileAxapta30 : CorrAuditFile
	{
		
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			switch(GeneralLedger.AccountType.ToString().Trim().ToLower())
			{
				// The whole trimmed, lower-cased text must match: "Balans " gives "1", but "bal"
				// falls to the default "2".
				case "balans":
					GeneralLedger.AccountType = "1";
					break;
				case "winst en verlies":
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
