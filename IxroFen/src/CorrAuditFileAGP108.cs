/*
 * Converts journal type codes and numeric ledger type codes from one export format into "1" to "4"
 * and "1"/"2"; ledger mutations go to the base correction unchanged.
 */
using System;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using U4_AccountAnalyser.DOMAIN;
using U4_AccountAnalyser.BUSINESSLOGIC;
using U4_AccountAnalyser.WINFORM;


namespace IxroFen
{
	public class CorrAuditFileAGP108 : CorrAuditFile
	{		
		public override void CorrectJournal(Journal Journal)
		{		
			
			// Codes are compared after trimming and lower-casing, so "!FINAN" gives "1". "_vrkfac"
			// joins "!verkoop" on "3", and anything unmatched stays on the "4" set first.
			string TempType = Journal.Type.ToString().Trim().ToLower();
			Journal.Type="4";
			if (TempType=="!finan") Journal.Type="1";
			if (TempType=="!inkoop") Journal.Type="2";
			if (TempType=="!verkoop") Journal.Type="3";
			if (TempType=="_vrkfac") Journal.Type="3";
			if (TempType=="j") Journal.Type="4";
		}
		
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			switch(GeneralLedger.AccountType.ToString().Trim().ToLower())
			{
				// A source "0" becomes "1"; "1", a blank and any other value become "2".
				case "0":
					GeneralLedger.AccountType = "1";
					break;
				case "1":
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
