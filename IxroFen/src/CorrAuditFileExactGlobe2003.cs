/*
 * Normalises journal and ledger types and rewrites each ledger mutation's customer or supplier ID
 * to a form found in the htCustomers or htSuppliers tables. CorrectLedgerMutation runs the ID
 * conversion first and then the base correction, so the base step works on the rewritten ID.
 */
using System;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using U4_AccountAnalyser.DOMAIN;
using U4_AccountAnalyser.BUSINESSLOGIC;
using U4_AccountAnalyser.WINFORM;


namespace IxroFen
{
	public class CorrAuditFileExactGlobe2003 : CorrAuditFile
	{
		
		public override void CorrectJournal(Journal Journal)
		{			
			// Kasboek and bankboek both give "1"; unknown journal names keep "4".
			string TempType = Journal.Type.ToString().Trim().ToLower();
			Journal.Type="4";
			if (TempType=="kasboek") Journal.Type="1";
			if (TempType=="bankboek") Journal.Type="1";
			if (TempType=="inkoopboek") Journal.Type="2";
			if (TempType=="verkoopboek") Journal.Type="3";
		}
		
		public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			// An empty type is padded to one character and falls to the default.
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
			// The converted ID replaces CustSupID before the base correction runs.
			string TempCustSupID =ConvertExactGlobe2003CusSupID(LedgerMutation.CustSupID.ToString());
            LedgerMutation.CustSupID =TempCustSupID;
			base.CorrectLedgerMutation(LedgerMutation);
		}


		public string ConvertExactGlobe2003CusSupID(string TempDebCred)
		{
			//Debiteuren en Crediteuren in Exact Globe 2003
			// mogelijkheid om verschillende lengtes aan te maken ivm historie
			//eerste 8 posities bewaren
			//200000 -> D0000200 -> D000200 etc
			//21.0000 -> C0000021 -> C000021 etc
			if (TempDebCred=="") return TempDebCred;
			// The first character is kept as the prefix and leading zeros are stripped from the
			// rest, so "D0000200" becomes "D200".
			string TempLetter = TempDebCred.Substring(0,1);
            // A one-character input leaves an empty remainder, so only the bare prefix and the
            // prefix followed by zeros are tried.
            string TempInputValue = TempDebCred.Substring(1) ;
			string TempValue = TempInputValue.TrimStart('0');
			string TempCode =TempLetter + TempValue;
			string TempTestCode;
			
			int i=0;
			// Tries up to eight forms, inserting one more zero after the prefix each round: D200,
			// D0200, D00200 and so on. The first form found in either table is returned trimmed.
			for(i=0;i<8;i++)
			{
				if (htCustomers.ContainsKey(TempCode.ToString().Trim())==true)
				{
					return TempCode.ToString().Trim();
				}
				if (htSuppliers.ContainsKey(TempCode.ToString().Trim())==true)
				{
					return TempCode.ToString().Trim();
				}
				TempTestCode = TempCode.Substring(0,1) + "0" +  TempCode.Substring(1);
				TempCode =TempTestCode ;
			}
			// No form matched, so the ID is returned exactly as it came in.
			return TempDebCred;
		}
	}
}
