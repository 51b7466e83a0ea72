/*
 * Reduces ledger types to "1" or "2" and collapses every customer/supplier type except "d" into
 * "c"; ledger mutations get only the base correction.
 */
using System;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using U4_AccountAnalyser.DOMAIN;
using U4_AccountAnalyser.BUSINESSLOGIC;
using U4_AccountAnalyser.WINFORM;


namespace IxroFen
{
	public class CorrAuditFileVakWare : CorrAuditFile
	{
		
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			switch(GeneralLedger.AccountType.ToString().Trim().ToLower())
			{
				// Only an exact "b" gives "1"; "balans" gives "2".
				case "b":
					GeneralLedger.AccountType = "1";
					break;
				default:
					GeneralLedger.AccountType = "2";
					break;
			}
		}
		
		/// <summary>
		/// The test is case-insensitive: "d" and "D" are kept as they are, while "hbs", "hbc" or
		/// any other value becomes "c".
		/// </summary>
		public override void CorrectCustSup(CustomerSupplier CustomerSupplier)
		{
			//Vakware : etc=Crediteuren ; d=Debiteuren ; hbs=Sopo/Aankomst ; hbc=Sold to
			if (CustomerSupplier.Type.ToLower()!="d")
			{
				CustomerSupplier.Type="c";
			}
		}
		
		public override void CorrectLedgerMutation(LedgerMutation LedgerMutation)
		{			
			base.CorrectLedgerMutation(LedgerMutation);
		}
	}
}
