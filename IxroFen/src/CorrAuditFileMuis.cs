/*
 * Maps single-letter ledger type codes to "1" or "2" and flags accounts with no type for deletion.
 * Ledger mutations go to the base correction.
 */
using System;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using U4_AccountAnalyser.DOMAIN;
using U4_AccountAnalyser.BUSINESSLOGIC;
using U4_AccountAnalyser.WINFORM;


namespace IxroFen
{
	public class CorrAuditFileMuis : CorrAuditFile
	{
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			switch(GeneralLedger.AccountType.ToString().Trim().ToLower())
			{
				// a and p give "1"; b, l and any unknown letter give "2".
				case "a":
					GeneralLedger.AccountType = "1";
					break;
				case "b":
					GeneralLedger.AccountType = "2";
					break;
				case "p":
					GeneralLedger.AccountType = "1";
					break;
				case "l":
					GeneralLedger.AccountType = "2";
					break;
				// A type that is blank after trimming sets SwDelete and leaves AccountType
				// unchanged.
				case "":
					GeneralLedger.SwDelete = true;;
					break;
				case " ":
					GeneralLedger.SwDelete = true;;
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
