/*
 * Sets every ledger account type to "1" and swaps the customer/supplier type letters, leaving
 * ledger mutations to the base correction.
 */
using System;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using U4_AccountAnalyser.DOMAIN;
using U4_AccountAnalyser.BUSINESSLOGIC;
using U4_AccountAnalyser.WINFORM;


namespace IxroFen
{
	public class CorrAuditFileMamut : CorrAuditFile
	{
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			GeneralLedger.AccountType = "1";
		}
		
		/// <summary>
		/// The test is case-sensitive: only "c" becomes "d". Everything else, whether "d", "C" or
		/// empty, becomes "c".
		/// </summary>
		public override void CorrectCustSup(CustomerSupplier CustomerSupplier)
		{
			//Mamut : c=Crediteuren ; d=Debiteuren 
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
