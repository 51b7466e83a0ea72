/*
 * Chooses between two audit file layouts using the inherited Auditfileversion30 flag. For the
 * older layout it maps journal letters itself; for version 3.0 it hands journals to the base class
 * and copies each mutation's CustSupID into the customer or supplier code before the base
 * correction.
 */
using System;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using U4_AccountAnalyser.DOMAIN;
using U4_AccountAnalyser.BUSINESSLOGIC;
using U4_AccountAnalyser.WINFORM;
using Invoke;


namespace IxroFen
{
	public class CorrAuditFileMultiVers : CorrAuditFile
	{
        public override void CorrectJournal(Journal Journal)
		{		
			if(Auditfileversion30==false)
			{
				// k, b and g give "1", i gives "2" and v gives "3"; m, s and unknown letters give
				// "4".
				string TempType = Journal.Type.ToString().Trim().ToLower();
				Journal.Type="4";
				if (TempType=="k") Journal.Type="1";
				if (TempType=="b") Journal.Type="1";
				if (TempType=="g") Journal.Type="1";
				if (TempType=="i") Journal.Type="2";
				if (TempType=="v") Journal.Type="3";
				if (TempType=="m") Journal.Type="4";
				if (TempType=="s") Journal.Type="4";
			}
            else base.CorrectJournal(Journal);
        }
        public override void CorrectLedger(GeneralLedger GeneralLedger)
		{
			// Only an exact "b" after trimming and lower-casing gives "1".
			if(GeneralLedger.AccountType.ToString().Trim().ToLower() == "b")
			{
                GeneralLedger.AccountType = "1";
			}else{
                GeneralLedger.AccountType = "2";
			}
		}

		public override void CorrectLedgerMutation(LedgerMutation LedgerMutation)
		{
			if(Auditfileversion30==true)
			{
				// An ID starting with "d" or "D" goes to CustomerCode. Any other ID, including an
				// empty one, goes to SupplierCode.
				if(LedgerMutation.CustSupID.ToLower().StartsWith("d"))
				{
					LedgerMutation.CustomerCode=LedgerMutation.CustSupID;
				}else{
					LedgerMutation.SupplierCode=LedgerMutation.CustSupID;;
				}
			}
			base.CorrectLedgerMutation(LedgerMutation);		
		}

		
	}
}
