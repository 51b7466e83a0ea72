/*
 * Turns ledger account type "b" into "1" and every other type into "2"; ledger mutations pass to
 * the base correction unchanged.
 */
using System;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using U4_AccountAnalyser.DOMAIN;
using U4_AccountAnalyser.BUSINESSLOGIC;
using U4_AccountAnalyser.WINFORM;

using System.Xml.Serialization;

namespace IxroFen
{
	public class CorrAuditFileExactFinancials : CorrAuditFile
	{
		
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			switch(GeneralLedger.AccountType.ToString().Trim().ToLower())
			{
				// This is an exact match after trimming and lower-casing, so "B" qualifies but
				// "balans" gets "2".
				case "b":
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
