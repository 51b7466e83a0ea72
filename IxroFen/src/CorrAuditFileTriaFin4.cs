/*
 * Classifies ledger accounts as "1" or "2" by the first letter of their type; ledger mutations
 * only get the base correction.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Net.NetworkInformation;
using U4_AccountAnalyser.DOMAIN;
using U4_AccountAnalyser.BUSINESSLOGIC;
using U4_AccountAnalyser.WINFORM;


namespace IxroFen
{
	public class CorrAuditFileTriaFin4 : CorrAuditFile
	{
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			string TempStr=GeneralLedger.AccountType.ToString().Trim().ToLower();
	   		// Starts at "2", and a "b" start raises it to "1". "w" or any other start keeps "2".
	   		GeneralLedger.AccountType = "2";
			if (TempStr.StartsWith("b")) //balans
			{
                GeneralLedger.AccountType = "1";
			}
   		    if (TempStr.StartsWith("w")) //W/V
			{
                GeneralLedger.AccountType = "2";
			}
		}
		
		public override void CorrectLedgerMutation(LedgerMutation LedgerMutation)
		{					
			base.CorrectLedgerMutation(LedgerMutation);
		}
	}
}
