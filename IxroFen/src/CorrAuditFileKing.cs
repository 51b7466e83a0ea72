/*
 * Maps this source's Dutch journal and ledger type names onto the same numeric codes the base
 * class produces, and keeps the base handling for ledger mutations.
 */
using System;
using IxroFen;

namespace IxroFen
{
	/// <summary>
	/// Summary description for clsAuditFileCorrKing.
	/// </summary>
	public class CorrAuditFileKing : CorrAuditFile
	{
		public override void CorrectJournal(Journal Journal)
		{
			// The name is read before Type is overwritten with the default "4", which any
			// unmatched name keeps.
			string sType = Journal.Type.ToString().Trim().ToLower();
			Journal.Type = "4";
			
			if(sType == "kasboek" ||sType == "bankboek")
			{
				Journal.Type = "1";
			}
			if(sType== "inkoop/crediteuren")
			{
				Journal.Type = "2";
			}
			if(sType == "verkoop/debiteuren")
			{
				Journal.Type = "3";
			}
		}
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			string sType = GeneralLedger.AccountType.ToString().Trim().ToLower();
			// Unlisted or empty types fall back to "2"; for example, " Activa " is trimmed and
			// lowercased and becomes "1".
			GeneralLedger.AccountType = "2";
			switch(sType)
			{

				case "balans":
				case "activa":
				case "passiva":
				case "debiteur":
				case "crediteur":
					GeneralLedger.AccountType = "1";
					break;
				case "kosten":
				case "resultaten":
				case "opbrengsten":
					GeneralLedger.AccountType = "2";
					break;
			}
		}
		public override void CorrectLedgerMutation(LedgerMutation LedgerMutation)
		{
			base.CorrectLedgerMutation (LedgerMutation);
		}
	}
}
