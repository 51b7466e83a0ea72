/*
 * Maps journal letters and ledger types from one export format into "1" to "4" and "1"/"2"; ledger
 * mutations pass to the base correction unchanged.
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
	public class CorrAuditFileVemaSoft : CorrAuditFile
	{
		public override void CorrectJournal(Journal Journal)
		{		
			// k, b and g give "1", i gives "2" and v gives "3"; m and anything else keep the
			// default "4".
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
			// An empty type is padded to one character. A "b" start is balance (1).
			switch(GeneralLedger.AccountType.ToString().Trim().ToLower().PadRight(1).Substring(0,1))
			{
				// For example, "Balans" gives "1", while "W/V" or a blank type gives "2".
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
