/*
 * Sets ledger types to "1" for "balans" and to "2" otherwise. Each ledger mutation's period
 * becomes the two-digit month of its transaction date before the base correction.
 */
using System;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using U4_AccountAnalyser.DOMAIN;
using U4_AccountAnalyser.BUSINESSLOGIC;
using U4_AccountAnalyser.WINFORM;


namespace IxroFen
{
	public class CorrAuditFileCash : CorrAuditFile
	{
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			switch(GeneralLedger.AccountType.ToString().Trim().ToLower())
			{
				case "balans":
					GeneralLedger.AccountType = "1";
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
				// A value parsed as 7 July gives Period "07". If parsing throws, the catch ignores
				// it and the existing Period is kept.
				System.DateTime TempDate =System.DateTime.Parse(LedgerMutation.TransactionDate.ToString());
				TempInt = TempDate.Month;
				LedgerMutation.Period=TempInt.ToString("00");
			}
			catch 
			{
			}			
			base.CorrectLedgerMutation(LedgerMutation);
		}
	}
}
