/*
 * Maps ledger type words to "1" or "2" and swaps the customer/supplier type letters, leaving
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
	public class CorrAuditFileReeleezee : CorrAuditFile
	{
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			switch(GeneralLedger.AccountType.ToString().Trim().ToLower())
			{
				// Activa and passiva give "1"; kosten, opbrengsten and any other word give "2".
				case "activa":
					GeneralLedger.AccountType = "1";
					break;
				case "passiva":
					GeneralLedger.AccountType = "1";
					break;
				case "kosten":
					GeneralLedger.AccountType = "2";
					break;
				case "opbrengsten":
					GeneralLedger.AccountType = "2";
					break;
				default:
					GeneralLedger.AccountType = "2";
					break;
			}
		}

		/// <summary>
		/// The test is case-sensitive: only "c" becomes "d". Every other value, "d" included,
		/// becomes "c".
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
