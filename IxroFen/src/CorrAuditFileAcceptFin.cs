using System;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using U4_AccountAnalyser.DOMAIN;
using U4_AccountAnalyser.BUSINESSLOGIC;
using U4_AccountAnalyser.WINFORM;


namespace IxroFen
{
	/// <summary>
	/// Correction rules for files using the journal codes listed below.
	/// </summary>
	public class CorrAuditFileAcceptFin : CorrAuditFile
	{
		public override void CorrectJournal(Journal Journal)
		{
			//Memo- MEM - M    - Miscel.mut
			//Sales - VRK - V  - Verkoop
			//WBalance - WB - B         - Wisselkoers Balanscorr
			//WPnl - WW - W             - Wisselkoers W/V corr
			//Credit - KRD - K      - Kredietboek
			//CashPayment - KAS - K - Kasboek
			//Purchases - INK - I   - Inkoop
			//Bank - BNK - B                - Bankboek
			
			string TempType = Journal.Type.ToString().Trim().ToLower();
			// Default memo (4) covers M, W and every code not listed.
			Journal.Type="4";
			if (TempType=="k") Journal.Type="1";
			// "k" covers both Credit and CashPayment, and "b" covers both Bank and WBalance, so
			// all of these become cash/bank (1).
			if (TempType=="b") Journal.Type="1";
			if (TempType=="g") Journal.Type="1";
			if (TempType=="i") Journal.Type="2";
			if (TempType=="v") Journal.Type="3";
		}
		
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			switch(GeneralLedger.AccountType.ToString().Trim().ToLower())
			{
				// Only "b" is balance (1); everything else is profit and loss (2).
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
