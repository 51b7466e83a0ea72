/*
 * Maps two full ledger type phrases to "1" and "2". An empty ledger mutation period is filled with
 * "0" before the base correction.
 */
using System;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using U4_AccountAnalyser.DOMAIN;
using U4_AccountAnalyser.BUSINESSLOGIC;
using U4_AccountAnalyser.WINFORM;


namespace IxroFen
{
	public class CorrAuditFileFMS7 : CorrAuditFile
	{
		
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			switch(GeneralLedger.AccountType.ToString().Trim().ToLower())
			{
				case "balansrekening":
					GeneralLedger.AccountType = "1";
					break;
				case "verlies en winstrekening":
					GeneralLedger.AccountType = "2";
					break;
				default:
					GeneralLedger.AccountType = "2";
					break;
			}
		}
		
		public override void CorrectLedgerMutation(LedgerMutation LedgerMutation)
		{			
			// Only an exactly empty period is replaced; a period of spaces is left alone. The
			// replacement happens before the base call, so that step receives "0".
			if(LedgerMutation.Period.ToString() == "")
			{
				LedgerMutation.Period="0";
			}
			base.CorrectLedgerMutation(LedgerMutation);
		}
	}
}
