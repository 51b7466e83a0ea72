/*
 * Classifies ledger accounts by the first letter of their type, swaps customer/supplier type
 * letters and hands ledger mutations to the base correction.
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
	public class CorrAuditFileTradium : CorrAuditFile
	{
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			string TempStr=GeneralLedger.AccountType.ToString().Trim().ToLower();
	   		// Defaults to "2"; only a type starting with "b", such as "balans", is raised to "1".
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
		
		/// <summary>
		/// Only an exact lower-case "c" turns into "d"; anything else, "d" or empty included, turns
		/// into "c".
		/// </summary>
		public override void CorrectCustSup(CustomerSupplier CustomerSupplier)
		{
			//orgineel : c=Crediteuren ; d=Debiteuren
			// 1 april : switch =U4A codes
			//vertaling: d=Crediteuren ; c=Debiteuren
			if (CustomerSupplier.Type=="c")
			{
				CustomerSupplier.Type="d";
			}else{
				CustomerSupplier.Type="c";
			}
		}

		public override void CorrectLedgerMutation(LedgerMutation LedgerMutation)
		{					
			base.CorrectLedgerMutation(LedgerMutation);			
		}
	}
}
