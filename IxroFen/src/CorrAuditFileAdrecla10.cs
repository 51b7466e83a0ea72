/*
 * Converts journal letters and ledger type words from one export format into numeric codes. For
 * ledger mutations it blanks the supplier and customer codes after the base correction.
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
	public class CorrAuditFileAdrecla10 : CorrAuditFile
	{
		public override void CorrectJournal(Journal Journal)
		{		
			// g, c and d map to "1", "2" and "3"; "j" and anything else stay "4".
			string TempStr=Journal.Type.ToString().Trim().ToLower();
			Journal.Type="4";
			if (TempStr=="g") Journal.Type="1"; 
			if (TempStr=="c") Journal.Type="2"; 
			if (TempStr=="d") Journal.Type="3"; 
			if (TempStr=="j") Journal.Type="4"; 
		}
		
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			// Only the first letter decides: "balans" gives "1", while "verlies" or an empty value
			// stays on the default "2".
			string TempStr=GeneralLedger.AccountType.ToString().Trim().ToLower();
	   		GeneralLedger.AccountType = "2";
			if (TempStr.StartsWith("b")) //balans
			{
                GeneralLedger.AccountType = "1";
			}

			if (TempStr.StartsWith("v")) //W/V
			{
                GeneralLedger.AccountType = "2";
			}

		}

		public override void CorrectLedgerMutation(LedgerMutation LedgerMutation)
		{					
			base.CorrectLedgerMutation(LedgerMutation);
			// These are cleared after the base call, so both codes end up empty whatever the base
			// step left in them.
			LedgerMutation.SupplierCode="";
			LedgerMutation.CustomerCode="";
		}

	}
}
