/*
 * Converts one-letter journal codes and short ledger type codes from one export format into "1" to
 * "4" and "1"/"2"; ledger mutations only get the base correction.
 */
using System;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using U4_AccountAnalyser.DOMAIN;
using U4_AccountAnalyser.BUSINESSLOGIC;
using U4_AccountAnalyser.WINFORM;


namespace IxroFen
{
	public class CorrAuditFileMKG : CorrAuditFile
	{
		public override void CorrectJournal(Journal Journal)
		{
			// f gives "1", i gives "2" and v gives "3"; m and any unmatched letter keep "4".
			string TempType = Journal.Type.ToString().Trim().ToLower();
			Journal.Type="4";
			
			if (TempType=="f") Journal.Type="1";
			if (TempType=="i") Journal.Type="2";
			if (TempType=="v") Journal.Type="3";
			if (TempType=="m") Journal.Type="4";
		}
		
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			switch(GeneralLedger.AccountType.ToString().Trim().ToLower())
			{
				// Only "bal" is "1"; "vw" and every other value are "2".
				case "bal":
					GeneralLedger.AccountType = "1";
					break;
				case "vw":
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
