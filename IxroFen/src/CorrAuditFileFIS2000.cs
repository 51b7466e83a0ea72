/*
 * Classifies ledger accounts by the first letters of their type and marks subtotal lines for
 * deletion; ledger mutations only get the base correction.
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
	public class CorrAuditFileFIS2000 : CorrAuditFile
	{
	    public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			string TempStr=GeneralLedger.AccountType.ToString().Trim().ToLower();
	   		// Defaults to "2", and a type starting with "b" is raised to "1".
	   		GeneralLedger.AccountType = "2";
			if (TempStr.StartsWith("b")) //balans
			{
                GeneralLedger.AccountType = "1";
			}
   		    if (TempStr.StartsWith("w")) //W/V
			{
                GeneralLedger.AccountType = "2";
			}
		    // A "sub..." type such as "Subtotaal omzet" still carries "2" but gets SwDelete set.
		    if (TempStr.StartsWith("sub")) //Subtotaal
			{
				GeneralLedger.SwDelete = true;
			}
		}
		
		public override void CorrectLedgerMutation(LedgerMutation LedgerMutation)
		{					
			base.CorrectLedgerMutation(LedgerMutation);
		}
	}
}
