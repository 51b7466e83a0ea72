/*
 * Maps journal letters and ledger types to numeric codes. Each ledger mutation's effective and
 * transaction dates are swapped before the base correction runs.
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
	public class CorrAuditFileMinox : CorrAuditFile
		{
			public override void CorrectJournal(Journal Journal)
		{		
			// k, b and g all give "1", i gives "2" and v gives "3"; anything else stays "4".
			string TempType = Journal.Type.ToString().Trim().ToLower();
			Journal.Type="4";
			if (TempType=="k") Journal.Type="1";
			if (TempType=="b") Journal.Type="1";
			if (TempType=="g") Journal.Type="1";
			if (TempType=="i") Journal.Type="2";
			if (TempType=="v") Journal.Type="3";
		}
		
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			// An empty type is padded to one character. A "b" start gives 1, else 2.
			switch(GeneralLedger.AccountType.ToString().Trim().ToLower().PadRight(1).Substring(0,1))
			{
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
			// Both dates are read into temporaries before either is written, so neither is lost.
			// Each temporary is named for the field it ends up in.
			string TempTransactionDate=LedgerMutation.EffectiveDate;
			string TempEffectiveDate=LedgerMutation.TransactionDate;
			LedgerMutation.EffectiveDate=TempEffectiveDate;
			LedgerMutation.TransactionDate=TempTransactionDate;
			// The base correction runs on the swapped dates.
			base.CorrectLedgerMutation(LedgerMutation);
		}
	}
}
