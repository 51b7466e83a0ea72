/*
 * Leaves ledger account types exactly as read by overriding the ledger correction with an empty
 * body, and passes ledger mutations to the base correction.
 */
using System.Windows.Forms;
using System.Net.NetworkInformation;
using U4_AccountAnalyser.DOMAIN;
using U4_AccountAnalyser.BUSINESSLOGIC;
using U4_AccountAnalyser.WINFORM;


namespace IxroFen
{
	public class CorrAuditFileUnknown : CorrAuditFile
	{
		
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
		}
		
		public override void CorrectLedgerMutation(LedgerMutation LedgerMutation)
		{			
			base.CorrectLedgerMutation(LedgerMutation);
		}
	}
}
