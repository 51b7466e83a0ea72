using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Net.NetworkInformation;
using U4_AccountAnalyser.DOMAIN;
using U4_AccountAnalyser.BUSINESSLOGIC;
using U4_AccountAnalyser.WINFORM;


namespace IxroFen
{
	/// <summary>
	/// Correction rules that classify ledgers by the first letter.
	/// </summary>
	public class CorrAuditFileDavBus : CorrAuditFile
	{
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			// An empty type is padded to one character. Any word starting with "b" is balance (1).
			switch(GeneralLedger.AccountType.ToString().Trim().ToLower().PadRight(1).Substring(0,1))
			{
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
