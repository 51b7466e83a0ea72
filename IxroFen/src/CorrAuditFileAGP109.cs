/*
 * Applies the same journal and ledger conversion as the sibling format, plus a ledger mutation
 * step that recomputes the period from the transaction date before the base correction runs.
 */
using System;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using U4_AccountAnalyser.DOMAIN;
using U4_AccountAnalyser.BUSINESSLOGIC;
using U4_AccountAnalyser.WINFORM;


namespace IxroFen
{
	public class CorrAuditFileAGP109 : CorrAuditFile
	{
		public override void CorrectJournal(Journal Journal)
		{
			
			// The trimmed, lower-cased type is matched against fixed codes; an unmatched type
			// keeps the default "4".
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
				// A source "0" gives "1"; everything else gives "2".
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
			int TempInt;
			try
			{
				// Parse uses the current culture. For a date read as 15 March, Month is 3 and
				// Period becomes "03". An unparsable date throws, the empty catch swallows it, and
				// Period keeps its incoming value.
				System.DateTime TempDate =System.DateTime.Parse(LedgerMutation.TransactionDate.ToString());
				TempInt = TempDate.Month;
				LedgerMutation.Period=TempInt.ToString("00");
			}
			catch 
			{
			}
			
			// Runs after the period is set, so the base correction receives the recomputed value.
			base.CorrectLedgerMutation(LedgerMutation);
		}
	}
}
