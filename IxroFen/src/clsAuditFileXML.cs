/*
 * Holds audit-file records as public string fields and turns them into semicolon-separated text,
 * with every value wrapped in double quotes. GetHeader gives the column names in the order ToText
 * writes the values, and Init resets a record so one instance can be refilled record after record.
 * CorrAuditFile normalizes records before they are written. It maps journal, ledger and
 * customer/supplier types onto single codes, fills period and dates, and turns debit, credit and
 * sub-ledger amounts into one signed figure. Its customer and supplier lookups only find codes
 * already present as keys in htCustomers and htSuppliers, so those tables need filling before
 * mutations are corrected.
 */
using System;
using System.Collections;


namespace IxroFen
{
	/// <summary>
	/// Summary description for HeaderInfo.
	/// </summary>
	public class HeaderInfo
	{
		private string q = "\"";
		private string c = ";";
		/// <summary>
		/// Record counts per section; nothing in this class updates them.
		/// </summary>
		public int NrJournal = 0;
		public int NrGeneralLedger = 0;
		public int NrCustomers = 0;
		public int NrSuppliers = 0;
		public int NrLedgerMutations = 0;
		public int NrCostCenter = 0;
		public int NrCostType = 0;
		public int NrVatcode = 0;
		public int NrCustomerMutation = 0;
		public int NrSupplierMutation = 0;







		public string AuditFileVersion = "";
		public string CompanyID = "0";
		public string TaxRegistrationNr = "";
		public string CompanyName = "";
		public string CompanyAddress = "";
		public string CompanyCity = "";
		public string CompanyPostalCode = "";
		public string FiscalYear = "";
		public string StartDate = "";
		public string EndDate = "";
		public string CurrencyCode = "";
		public string DateCreated = "";
		/// <summary>
		/// Stays NotSet unless assigned; SoftWareType.UNKNOWN names the same value.
		/// </summary>
		public AuditFileXMLParser.enmSoftwareType Software = AuditFileXMLParser.enmSoftwareType.NotSet;
		public string ProductID = "";
		public string ProductVersion = "";
		// The parser leaves Software at NotSet for a product it does not know.
		public static class SoftWareType { public const AuditFileXMLParser.enmSoftwareType UNKNOWN = AuditFileXMLParser.enmSoftwareType.NotSet; }

		public HeaderInfo()
		{
		}
	}

	/// <summary>
	/// Summary description for CustomerSupplier.
	/// </summary>
	public class CustomerSupplier
	{
		/// <summary>
		/// These are the quote and separator used to build every output line of this record.
		/// </summary>
		private string q = "\"";
		private string c = ";";
		public string CustSupID = "";
		public string Type = "";
		public string TaxRegistrationNr = "";
		public string TaxVerificationDate = "";
		public string CompanyName = "";
		public string Address = "";
		public string PostalCode = "";
		public string City = "";
		public string Contact = "";
		public string Telephone = "";
		public string Fax = "";
		public string Email = "";
		public string Website = "";
		




		/// <summary>
		/// Besides building the line, this normalizes Type in place to its lowercase first
		/// character. The appended space keeps Substring(0,1) valid when Type is empty, so ""
		/// becomes " " and " Debtor" becomes "d". Type itself is not among the written columns,
		/// which follow GetHeader: code, name, address, postal code, city.
		/// </summary>
		public string ToText()
		{
			string sType = this.Type.ToString().Trim().ToLower();
			sType += " ";
			this.Type = sType.Substring(0,1);
			return q + this.CustSupID + q + c +
				q + this.CompanyName + q + c +
				q + this.Address + q + c +
				q + this.PostalCode + q + c +
				q + this.City + q;
		}

		/// <summary>
		/// Clears every field so the instance can take the next parsed record.
		/// </summary>
		public void Init()
		{
			this.CustSupID = "";
			this.Type = "";
			this.TaxRegistrationNr = "";
			this.TaxVerificationDate = "";
			this.CompanyName = "";
			this.Address = "";
			this.PostalCode = "";
			this.City = "";
			this.Contact = "";
			this.Telephone = "";
			this.Fax = "";
			this.Email = "";
			this.Website = "";
		}

		public string GetHeader()
		{
			return
				q + "Code" + q + c +
				q + "Name" + q + c +
				q + "Address" + q + c +
				q + "ZipCode" + q + c +
				q + "City" + q;
		}
	}
	

	/// <summary>
	/// Summary description for GeneralLedger.
	/// </summary>
	public class GeneralLedger
	{
		private string q = "\"";
		private string c = ";";
		public string AccountID = "";
		public string AccountDesc = "";
		public string AccountType = "";
		public string LeadCode = "";
		public string LeadDescription = "";
		/// <summary>
		/// Not written by ToText; Init resets it to false.
		/// </summary>
		public bool SwDelete = false;
		
		


		public string ToText()
		{
			return q + this.AccountID + q + c +
				q + this.AccountDesc + q + c +
				q + this.AccountType + q + c +
				q + this.LeadCode + q + c +
				q + this.LeadDescription + q;
		}

		public void Init()
		{
			this.AccountID = "";
			this.AccountDesc = "";
			this.AccountType = "";
			this.LeadCode = "";
			this.LeadDescription = "";
			this.SwDelete = false;
		}

		public string GetHeader()
		{
			return
				q + "Code" + q + c +
				q + "Name" + q + c +
				q + "LedgerTypeID" + q;
		}
	}

	/// <summary>
	/// Summary description for Journal.
	/// </summary>
	public class Journal
	{
		private string q = "\"";
		private string c = ";";
		public string JournalID = "";
		public string Description = "";
		public string Type = "";
		public string LedgerCode = "";
		

		/// <summary>
		/// Type is written as it stands; CorrectJournal is what replaces it with a numeric code.
		/// </summary>
		public string ToText()
		{
			return 
				q + this.JournalID + q + c +
				q + this.Description + q + c +
				q + this.Type + q + c +
				q + this.LedgerCode + q;
		}

		public void Init()
		{
			this.JournalID = "";
			this.Description = "";
			this.Type = "";
			this.LedgerCode = "";
		}

		public string GetHeader()
		{
			return
				q + "Code" + q + c +
				q + "Name" + q + c +
				q + "JournalTypeID" + q + c +
				q + "LedgerCode" + q;
		}
	}

	/// <summary>
	/// Summary description for CostCenter.
	/// </summary>
	public class CostCenter
	{
		private string q = "\"";
		private string c = ";";
		public string CostCenterID = "";
		public string Description = "";
		

		/// <summary>
		/// Two columns, code then name, matching GetHeader.
		/// </summary>
		public string ToText()
		{
			return q + this.CostCenterID + q + c +
				q + this.Description + q;
		}

		public void Init()
		{
			this.CostCenterID = "";
			this.Description = "";
		}

		public string GetHeader()
		{
			return
				q + "Code" + q + c +
				q + "Name" + q;
		}
	}

	/// <summary>
	/// Summary description for CostType.
	/// </summary>
	public class CostType
	{
		private string q = "\"";
		private string c = ";";
		public string CostTypeID = "";
		public string Description = "";
		

		public string ToText()
		{
			return q + this.CostTypeID + q + c +
				q + this.Description + q;
		}

		public void Init()
		{
			this.CostTypeID = "";
			this.Description = "";
		}

		public string GetHeader()
		{
			return
				q + "Code" + q + c +
				q + "Name" + q;
		}

	}

	/// <summary>
	/// Summary description for CustomerMutation.
	/// </summary>
	public class CustomerMutation
	{
		private string q = "\"";
		private string c = ";";

		public string LineNr = "";
		public string JournalID = "";
		public string TransactionNr = "";
		public string TransactionLineNr = "";
		public string Description = "";
		public string Amount = "";
		public string AmountTp = "";
		public string DocumentReference = "";
		public string SbType = "";
		public string ReconReference = "";
		public string CustSupID = "";
		public string InvoiceReference = "";
		public string InvoiceType = "";
		public string InvoiceDate = "";
		public string InvoiceDueDate = "";
		public string CostID = "";
		public string ProductID = "";
		public string ProjectID = "";
		public string ArtGrpID = "";
		public string QuantityID = "";
		public string Quantity = "";
		public string Period = "20";
		public string EntryDate = "";
		public string VATID = "";
		public string VATPerc = "";
		public string VATAmount = "";
		/// <summary>
		/// Signed VAT amount. CorrectSubLedgerMutation30 flips its sign together with Amount and
		/// subtracts it from Amount to get NettAmount.
		/// </summary>
		public decimal dVatAmount = 0;
		public string NettAmount = "";
		

		/// <summary>
		/// Columns follow GetHeader. The financial year comes from Global.FinancialYearFrom rather
		/// than the record, ReductionAmount is always "0" and EmployeeCode is always empty. VAT is
		/// written from the decimal dVatAmount, not the VATAmount string, in the current culture's
		/// number format.
		/// </summary>
		public string ToText()
		{
			return q + this.CustSupID + q + c +
				q + this.JournalID + q + c +
				q + this.InvoiceReference + q + c +
				q + this.InvoiceDate + q + c +
				q + this.EntryDate + q + c +
				q + Global.FinancialYearFrom.ToString() + q + c +
				q + this.Period + q + c +
				q + this.Description + q + c +
				q + this.InvoiceDueDate + q + c +
				q + this.DocumentReference + q + c +
				q + this.NettAmount + q + c +
				q + this.dVatAmount.ToString() + q + c +
				q + "0" + q + c +
				q + this.Amount + q + c +
				q + "" + q;
		}

		/// <summary>
		/// Amount, SbType, Period, EntryDate and NettAmount are not touched here, so on a reused
		/// instance they keep the previous record's values unless reassigned.
		/// </summary>
		public void Init()
		{
			this.LineNr = "";
			this.JournalID = "";
			this.TransactionNr = "";
			this.TransactionLineNr = "";
			this.Description = "";
			this.AmountTp = "";
			this.DocumentReference = "";
			this.ReconReference = "";
			this.CustSupID = "";
			this.InvoiceReference = "";
			this.InvoiceType = "";
			this.InvoiceDate = "";
			this.InvoiceDueDate = "";
			this.CostID = "";
			this.ProductID = "";
			this.ProjectID = "";
			this.ArtGrpID = "";
			this.QuantityID = "";
			this.Quantity = "";
			this.VATID = "";
			this.VATPerc = "";
			this.VATAmount = "";
			this.dVatAmount = 0;
		}

		public string GetHeader()
		{
			return
				q + "CustomerCode" + q + c +
				q + "JournalCode" + q + c +
				q + "InvoiceNumber" + q + c +
				q + "InvoiceDate" + q + c +
				q + "EntryDate" + q + c +
				q + "FinancialYear" + q + c +
				q + "FinancialPeriod" + q + c +
				q + "Name" + q + c +
				q + "DueDate" + q + c +
				q + "Reference" + q + c +
				q + "NettAmount" + q + c +
				q + "VATAmount" + q + c +
				q + "ReductionAmount" + q + c +
				q + "TotalAmount" + q + c +
				q + "EmployeeCode" + q;
		}
	}

	/// <summary>
	/// Summary description for SupplierMutation.
	/// </summary>
	public class SupplierMutation
	{
		/// <summary>
		/// Only supplies the header row; it matches CustomerMutation's columns except that the
		/// first is SupplierCode.
		/// </summary>
		public string GetHeader()
		{
			return
				q + "SupplierCode" + q + c +
				q + "JournalCode" + q + c +
				q + "InvoiceNumber" + q + c +
				q + "InvoiceDate" + q + c +
				q + "EntryDate" + q + c +
				q + "FinancialYear" + q + c +
				q + "FinancialPeriod" + q + c +
				q + "Name" + q + c +
				q + "DueDate" + q + c +
				q + "Reference" + q + c +
				q + "NettAmount" + q + c +
				q + "VATAmount" + q + c +
				q + "ReductionAmount" + q + c +
				q + "TotalAmount" + q + c +
				q + "EmployeeCode" + q;
		}
		private string q = "\"";
		private string c = ";";
	}

	/// <summary>
	/// Summary description for VATcode.
	/// </summary>
	public class Vatcode
	{
		private string q = "\"";
		private string c = ";";
		public string VATID = "";
		public string VATDescription = "";
		public string VATPercentage = "0";
		public string VATLedgerCodePayable = "";
		public string VATLedgerCodeReceivable = "";

		

		public string ToText()
		{
			return q + this.VATID + q + c +
				q + this.VATDescription + q + c +
				q + this.VATPercentage + q + c +
				q + this.VATLedgerCodePayable + q + c +
				q + this.VATLedgerCodeReceivable + q;
		}

		/// <summary>
		/// Unlike the field initializer, which starts VATPercentage at "0", Init clears it to an
		/// empty string.
		/// </summary>
		public void Init()
		{
			this.VATID = "";
			this.VATDescription = "";
			this.VATPercentage = "";
			this.VATLedgerCodePayable = "";
			this.VATLedgerCodeReceivable = "";
		}

		public string GetHeader()
		{
			return
				q + "Code" + q + c +
				q + "Name" + q + c +
				q + "Percentage" + q + c +
				q + "LedgerCodePayableVAT" + q + c +
				q + "LedgerCodeReceivableVAT" + q;
		}
	}

	/// <summary>
	/// Summary description for LedgerMutations.
	/// </summary>
	public class LedgerMutations : System.Collections.CollectionBase
	{
		/// <summary>
		/// Appends through CollectionBase's List, so the indexer returns items in insertion order.
		/// </summary>
		public void Add(LedgerMutation ledgerMutation)
		{
			List.Add(ledgerMutation);
		}

		// The indexer is used to return a specific ledger mutation
		public LedgerMutation this[int Index]
		{
			get
			{
				// An index outside 0 to Count-1 throws ArgumentOutOfRangeException.
				return ((LedgerMutation)(List[Index]));
			}
		}
	}

	/// <summary>
	/// Summary description for LedgerMutation.
	/// </summary>
	public class LedgerMutation
	{
		private string q = "\"";
		private string c = ";";
		public string TransactionID = "";
		public string SourceID = "";
		public string JournalID = "";
		public string AccountID = "";
		public string Period = "";
		public string TransactionDate = "";
		public string RecordID = "";
		public string CustSupID = "";
		public string CustomerCode = "";
		public string SupplierCode = "";
		public string DocumentID = "";
		public string EffectiveDate = "";
		public string Description = "";
		public string Amount = "";
		public string DebitAmount = "";
		public string CreditAmount = "";
		public string CostDesc = "";
		public string ProductDesc = "";
		public string ProjectDesc = "";
		public string VatCode = "";
		public string VatPercentage = "";
		public string VatAmount = "";
		public string CurrencyCode = "";
		public string CurrencyDebitAmount = "";
		public string CurrencyCreditAmount = "";
		public string TransDescription = "";
		
		//for calculation
		public decimal dVatAmount = 0;
		public decimal dCurrencyDebitAmount = 0;
		public decimal dCurrencyCreditAmount = 0;
		public bool SwDelete = false;
		

		/// <summary>
		/// Correction flags; only InitLine clears them, and Init leaves them as they were.
		/// </summary>
		public bool bCorrectedDebitAmount = false;
		public bool bCorrectedCreditAmount = false;
		public bool bCorrectedVatAmount = false;
		public bool bCorrectedCurrencyCreditAmount = false;
		public bool bCorrectedCurrencyDebitAmount = false;

		public string ToText()
		{
			// Both dates default to 1 January of Global.FinancialYearFrom. They are parsed in one
			// try, so if TransactionDate is not yyyy-MM-dd the EffectiveDate parse is skipped and
			// both keep the default. A valid TransactionDate with an EffectiveDate in another
			// layout gives the parsed date and 1 January.
			DateTime dTransactionDate = new DateTime(Global.FinancialYearFrom,1,1);
			DateTime dEffectiveDate = new DateTime(Global.FinancialYearFrom,1,1);
			try
			{
				dTransactionDate = DateTime.ParseExact(
					this.TransactionDate,"yyyy-MM-dd",null);
				dEffectiveDate = DateTime.ParseExact(
					this.EffectiveDate,"yyyy-MM-dd",null);
			}
			catch{}
			// This mutates the record: an empty TransactionID is replaced by a non-blank
			// DocumentID and stays so after the call.
			if(this.DocumentID.ToString().Trim() != string.Empty && this.TransactionID == string.Empty)
			{
				this.TransactionID = this.DocumentID;
			}
			// Columns follow GetHeader, with CostDesc and ProductDesc filling the CostCenterCode
			// and CostTypeCode columns. VAT and currency amounts come from the decimal fields, not
			// their string counterparts. Dates pass through the current culture's short date form
			// before Global.DateToConnectorFormat.
			return q + this.TransactionID + q + c +
				q + this.SourceID + q + c +
				q + Global.FinancialYearFrom.ToString() + q + c +
				q + this.JournalID + q + c +
				q + this.AccountID + q + c +
				q + this.Period + q + c +
				q + Global.DateToConnectorFormat(dTransactionDate.ToShortDateString()) + q + c +
				q + this.RecordID + q + c +
				q + this.CustSupID + q + c +
				q + this.CustomerCode + q + c +
				q + this.SupplierCode + q + c +
				q + this.DocumentID + q + c +
				q + Global.DateToConnectorFormat(dEffectiveDate.ToShortDateString()) + q + c +
				q + this.Description + q + c +
				q + this.Amount + q + c +
				q + this.DebitAmount + q + c +
				q + this.CreditAmount + q + c +
				q + this.CostDesc + q + c +
				q + this.ProductDesc + q + c +
				q + this.ProjectDesc + q + c +
				q + this.VatCode + q + c +
				q + this.VatPercentage + q + c +
				q + this.dVatAmount.ToString() + q + c +
				q + this.CurrencyCode + q + c +
				q + this.dCurrencyDebitAmount.ToString() + q + c +
				q + this.dCurrencyCreditAmount.ToString() + q;
		}

		public void Init()
		{
			
			// Resets the whole record, including transaction-level fields, but leaves Period and
			// the bCorrected flags unchanged.
			this.dVatAmount = 0;
			this.dCurrencyDebitAmount = 0;
			this.dCurrencyCreditAmount = 0;
			SwDelete = false;

			this.TransactionID = "";
			this.SourceID = "";
			this.JournalID = "";
			this.AccountID = "";
			this.TransactionDate = "";
			this.RecordID = "";
			this.CustSupID = "";
			this.CustomerCode = "";
			this.SupplierCode = "";
			this.DocumentID = "";
			this.EffectiveDate = "";
			this.Description = "";
			this.Amount = "";
			this.DebitAmount = "";
			this.CreditAmount = "";
			this.CostDesc = "";
			this.ProductDesc = "";
			this.ProjectDesc = "";
			this.VatCode = "";
			this.VatPercentage = "";
			this.VatAmount = "";
			this.CurrencyCode = "";
			this.CurrencyDebitAmount = "";
			this.CurrencyCreditAmount = "";
			
		}

		//init for each line
		public void InitLine()
		{
			// Clears only amounts, VAT, currency, customer/supplier codes, SwDelete and the
			// correction flags. TransactionID, JournalID, AccountID, Period, dates and
			// descriptions carry over to the next line.
			this.dVatAmount = 0;
			this.dCurrencyDebitAmount = 0;
			this.dCurrencyCreditAmount = 0;
			this.Amount = "";
			this.DebitAmount = "";
			this.CreditAmount = "";
			this.VatCode = "";
			this.VatPercentage = "";
			this.VatAmount = "";
			this.CurrencyCode = "";
			this.CurrencyDebitAmount = "";
			this.CurrencyCreditAmount = "";
			this.CustSupID = "";
			this.CustomerCode = "";
			this.SupplierCode = "";
			this.SwDelete = false;
			this.bCorrectedDebitAmount = false;
			this.bCorrectedCreditAmount = false;
			this.bCorrectedVatAmount= false;
			this.bCorrectedCurrencyCreditAmount= false;
			this.bCorrectedCurrencyDebitAmount= false;
		}
		
		public string GetHeader()
		{
			return
				q + "JournalEntryNumber" + q + c +
				q + "SourceID" + q + c +
				q + "FinancialYear" + q + c +
				q + "JournalCode" + q + c +
				q + "LedgerCode" + q + c +
				q + "FinancialPeriod" + q + c +
				q + "Date" + q + c +
				q + "recordID" + q + c +
				q + "custSupID" + q + c +
				q + "CustomerCode" + q + c +
				q + "SupplierCode" + q + c +
				q + "documentID" + q + c +
				q + "effectiveDate" + q + c +
				q + "Description" + q + c +
				q + "Amount" + q + c +
				q + "DebitAmount" + q + c +
				q + "CreditAmount" + q + c +
				q + "CostCenterCode" + q + c +
				q + "CostTypeCode" + q + c +
				q + "projectDesc" + q + c +
				q + "VATcode" + q + c +
				q + "vatPercentage" + q + c +
				q + "VATamount" + q + c +
				q + "currencyCode" + q + c +
				q + "currencyDebitAmount" + q + c +
				q + "currencyCreditAmount" + q;
		}
		
	}


	/// <summary>
	/// Summary description for clsAuditFileCorr.
	/// </summary>
	public class CorrAuditFile
	{
		/// <summary>
		/// Keyed by trimmed customer code. Only the keys are consulted here, by GetCustomerCode,
		/// CorrectLedgerMutation and CorrectSubLedgerMutation30.
		/// </summary>
		public System.Collections.Hashtable htCustomers = new Hashtable();
		/// <summary>
		/// Keyed by trimmed supplier code and consulted the same way as htCustomers.
		/// </summary>
		public System.Collections.Hashtable htSuppliers = new Hashtable();
		/// <summary>
		/// Selects the letter-code journal mapping in CorrectJournal; when false, every journal
		/// becomes type "4".
		/// </summary>
		public bool Auditfileversion30 = false;

		// A comma decimal and a dot between thousands, whatever the culture; made once, as the
		// parser reads every amount through it.
		private static readonly System.Globalization.NumberFormatInfo CommaDecimal = new System.Globalization.NumberFormatInfo { NumberDecimalSeparator = ",", NumberGroupSeparator = "." };

		/// <summary>
		/// Uses decimal.Parse's default Number style with the fixed format, so "1234,56" and
		/// "1.234,56" both give 1234.56. A malformed value throws, and each caller catches that and
		/// uses 0.
		/// </summary>
		internal static decimal ParseCommaDecimal(string value)
		{
			return decimal.Parse(value, CommaDecimal);
		}

		/// <summary>
		/// Returns the trimmed code when it is a customer key, otherwise an empty string; " D100 "
		/// gives "D100" if "D100" is stored.
		/// </summary>
		public string GetCustomerCode(string custSupCode)
		{
			
			
			custSupCode = custSupCode.Trim();
			if(this.htCustomers.ContainsKey(custSupCode.Trim()))
				return custSupCode;
			return "";
		}
		/// <summary>
		/// Same lookup, against htSuppliers.
		/// </summary>
		public string GetSupplierCode(string custSupCode)
		{
			custSupCode = custSupCode.Trim();
			if(this.htSuppliers.ContainsKey(custSupCode.Trim()))
				return custSupCode;
			return "";
		}
		public virtual void CorrectJournal(Journal Journal)
		{
			// The one-letter type maps case-insensitively: b or c to "1", p to "2", s to "3", and
			// anything else to "4".
			if(this.Auditfileversion30)
			{
				if(Journal.Type.ToLower()=="b" || Journal.Type.ToLower()=="c")
				{
					Journal.Type = "1";
				}
				else if(Journal.Type.ToLower()=="p")
				{
					Journal.Type = "2";
				}
				else if(Journal.Type.ToLower()=="s")
				{
					Journal.Type = "3";
				}
				else
				{
					Journal.Type = "4";
				}
				return;
			}
			Journal.Type = "4";
		}
		public virtual void CorrectLedger(GeneralLedger GeneralLedger)
		{
			// Values already "1" or "2" are kept. Any other value, trimmed and lowercased, becomes
			// "1" if it starts with b and "2" otherwise, so "Balans" gives "1", and "" or "W" give
			// "2".
			if(GeneralLedger.AccountType != "1" && GeneralLedger.AccountType != "2" )
			{
				string AccountType = GeneralLedger.AccountType.ToString().Trim().ToLower();
				GeneralLedger.AccountType = "2";
				if(AccountType.StartsWith("b"))
				{
					GeneralLedger.AccountType = "1";
				}
			}
		

		}
		public virtual void CorrectCustSup(CustomerSupplier CustomerSupplier)
		{
			// Reduces Type to its lowercase first character; the appended space keeps Substring
			// valid for an empty Type. If that is neither d nor c, the first character of
			// CustSupID decides, so Type "" with ID "C100" gives "c". Failing both, Type stays as
			// the single character, such as " ".
			string type = CustomerSupplier.Type.ToString().Trim().ToLower();
			type += " ";
			CustomerSupplier.Type = type.Substring(0,1);
			if(CustomerSupplier.Type != "d" && CustomerSupplier.Type != "c")
			{
				switch((CustomerSupplier.CustSupID.ToString().Trim().ToLower() + " ").Substring(0,1))
				{
					case "d":
						CustomerSupplier.Type = "d";
						break;
					case "c":
						CustomerSupplier.Type = "c";
						break;
				}
			}
		}
		public virtual void CorrectLedgerMutation(LedgerMutation LedgerMutation)
		{
			
			
			// Each empty date is filled from the other, so when only one is present both end up
			// equal; when both are empty they stay empty.
			if(LedgerMutation.TransactionDate == "")
			{
				LedgerMutation.TransactionDate = LedgerMutation.EffectiveDate;
			}
			if(LedgerMutation.EffectiveDate == "")
			{
				LedgerMutation.EffectiveDate = LedgerMutation.TransactionDate;
			}
			// A non-numeric Period falls back to the month of TransactionDate, parsed with the
			// current culture; if that also fails, the exception leaves the method. The result is
			// two digits, so "3" becomes "03".
			int iPeriod = 0;
			try
			{
				iPeriod = int.Parse(LedgerMutation.Period);
			}
			catch
			{
				iPeriod = DateTime.Parse(LedgerMutation.TransactionDate.ToString()).Month;
			}
			LedgerMutation.Period = iPeriod.ToString("00");
			// A code present in both tables sets both CustomerCode and SupplierCode; an unknown
			// code leaves them as they were.
			if(this.htCustomers.ContainsKey(LedgerMutation.CustSupID.Trim()))
			{
				LedgerMutation.CustomerCode = LedgerMutation.CustSupID.Trim();
			}
			if(this.htSuppliers.ContainsKey(LedgerMutation.CustSupID.Trim()))
			{
				LedgerMutation.SupplierCode = LedgerMutation.CustSupID.Trim();
			}
			decimal dDebitAmount = 0 ;
			decimal dCreditAmount = 0 ;
			// Dots become commas and the changed text is stored back on the record. An amount with
			// both separators, such as "1.234,56", then has two commas, fails to parse and counts
			// as 0.
			if(LedgerMutation.DebitAmount != "")
			{
				LedgerMutation.DebitAmount = LedgerMutation.DebitAmount.ToString().Replace(".",",");
				try
				{
					dDebitAmount = ParseCommaDecimal(LedgerMutation.DebitAmount);
				}
				catch
				{
					dDebitAmount = 0;
				}
			}
			if(LedgerMutation.CreditAmount != "")
			{
				LedgerMutation.CreditAmount = LedgerMutation.CreditAmount.ToString().Replace(".",",");
				try
				{
					dCreditAmount = ParseCommaDecimal(LedgerMutation.CreditAmount);
				}
				catch
				{
					dCreditAmount = 0;
				}
			}
			try
			{
				// A non-zero credit wins and is negated; otherwise Amount is the debit, or 0 when
				// both are empty or unparsable. A credit of "12.50" gives Amount -12.50 and a
				// credit of "-5" gives 5, written in the current culture's number format.
				if(dCreditAmount != 0)
				{
					dCreditAmount = dCreditAmount * -1;
					LedgerMutation.Amount = dCreditAmount.ToString();

				}
				else
				{
					LedgerMutation.Amount = dDebitAmount.ToString();
				}

			}
			catch
			{}

		}
		public virtual void CorrectSubLedgerMutation30(CustomerMutation CustomerMutation)
		{
			// A code found in both tables ends with SbType "C", because the supplier check runs
			// second.
			if(this.htCustomers.ContainsKey(CustomerMutation.CustSupID.Trim()))
			{
				CustomerMutation.SbType ="D";
			}
			if(this.htSuppliers.ContainsKey(CustomerMutation.CustSupID.Trim()))
			{
				CustomerMutation.SbType = "C";
			}
			// Dots are swapped for commas before parsing, and the amount is read with a comma as
			// decimal separator whatever the culture. An unparsable
			// amount becomes 0.
			CustomerMutation.Amount = CustomerMutation.Amount.ToString().Replace(".",",");
			decimal dAmount = 0;
			try
			{
				dAmount = ParseCommaDecimal(CustomerMutation.Amount);
			}
			catch
			{
				dAmount = 0;
			}
			// Any AmountTp other than d, including empty, negates both Amount and dVatAmount in
			// place, so each further call flips the signs again. For example, "121.00" with type
			// "C" and dVatAmount 21 gives Amount -121, VAT -21 and NettAmount -100.
			if(CustomerMutation.AmountTp.ToLower() != "d")
			{
				dAmount = dAmount * -1;
				CustomerMutation.dVatAmount = CustomerMutation.dVatAmount*-1;
			
				
			}
			CustomerMutation.Amount = dAmount.ToString();
			decimal dNettAmount = dAmount - CustomerMutation.dVatAmount;
			CustomerMutation.NettAmount = dNettAmount.ToString();
				
		}
		

	}


}
