/*
 * Loads an XML audit file into a DataSet, works out which accounting software wrote it, and
 * rewrites its journals, ledger accounts, customers, suppliers and transaction lines into uniform
 * tables. A caller first loads a file with SetAuditFile (or SetAuditFileOld), which reads the
 * text, escapes stray ampersands, runs ReadXml and then SetSoftwareType. SetSoftwareType sets the
 * Software field and FinancialYear from the header, and both steer every later branch. The first
 * GetRows call after a load runs Conversion once, which renames columns and then runs
 * CorrectJournal, CorrectLedger, CorrectCustomerSupplier and CorrectMutations in that order.
 * CorrectMutation then lets the caller drop rows outside a period range.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Text;
using System.Collections;
using U4_AccountAnalyser;

namespace IxroFen
{
	/// <summary>
	/// Summary description for AuditFileXML.
	/// </summary>
	public class AuditFileXML 
	{
		///<summary>Gets, checks or sets the type of software from the administration</summary>
		private enum SoftwareType
		{
			/// <summary>
			/// King
			/// </summary>
			King = 1,
			/// <summary>
			/// Multivers
			/// </summary>
			Multivers = 2,
			/// <summary>
			/// Muis
			/// </summary>
			Muis = 3,
			/// <summary>
			/// AccountView
			/// </summary>
			AccountView = 4,
			/// <summary>
			/// CTB/BMS
			/// </summary>
			CTB_BMS = 5,
			/// <summary>
			/// Unknown
			/// </summary> 
			Unknown = 6,
			/// <summary>
			/// AcceptFin
			/// </summary>
			AcceptFin = 7,
			/// <summary>
			/// AFAS
			/// </summary>
			AFAS = 8,
			/// <summary>
			/// ADFAS
			/// </summary>
			ADFAS = 9,
			/// <summary>
			/// MKG
			/// </summary>
			MKG = 10,
			/// <summary>
			/// Exact Fianancials
			/// </summary>
			ExactFinancials = 11,
			/// <summary>
			/// FIS2000
			/// </summary>
			FIS2000 = 12,
			/// <summary>
			/// Adrecla 1.0
			/// </summary>
			Adrecla10 = 13,
			/// <summary>
			/// TriaFin
			/// </summary>
			TriaFin4 = 14,
			/// <summary>
			/// Reeleezee
			/// </summary>
			Reeleezee = 15,
			/// <summary>
			/// AGP 1.08 / FP Kas
			/// </summary>
			AGP108 = 16,
			/// <summary>
			/// Tradium
			/// </summary>
			Tradium = 17,
			/// <summary>
			/// AGP 1.09
			/// </summary>
			AGP109 = 18,
			/// <summary>
			/// Profit 2005
			/// </summary>
			Profit2005 = 19,
			/// <summary>
			/// FMS 7
			/// </summary>
			FMS7 = 20,
			/// <summary>
			/// Axapta 3.0
			/// </summary>
			Axapta30 = 21,
			/// <summary>
			/// VakWare
			/// </summary>
			VakWare = 22,
			/// <summary>
			/// MicroStar
			/// </summary>
			MicroStar = 23,
			/// <summary>
			/// Navision Attain
			/// </summary>
			NavAttain = 24,
			/// <summary>
			/// Cash
			/// </summary>
			Cash = 25,
			/// <summary>
			/// Exact Globe 2003
			/// </summary>
			ExactGlobe2003 = 26,
			/// <summary>
			/// Davilex Business
			/// </summary>
			DavBus = 27,
			/// <summary>
			/// Exact Online
			/// </summary>
			ExactOnline = 28,
			/// <summary>
			/// VemaSoft
			/// </summary>
			VemaSoft = 29,
			/// <summary>
			/// Minox
			/// </summary>
			Minox = 30,
			/// <summary>
			/// Navision Financials
			/// </summary>
			NavFin = 31,
			/// <summary>
			/// Mamut
			/// </summary>
			Mamut = 32,
			/// <summary>
			/// Twinfield XML output
			/// </summary>
			Twinfield = 33 ,
			/// <summary>
			/// Agro I.T.
			/// </summary>
			AgroIT = 34,
			/// <summary>
			/// Lodder
			/// </summary>
			FinSys = 35,
			/// <summary>
			/// ADP dealer
			/// </summary>
			Adp = 36,
			/// <summary>
			/// Synergie Financieel
			/// </summary>
			Syn = 37,
			/// <summary>
			/// MKBoek
			/// </summary>
			MKBoek = 38,
			/// <summary>
			/// NTF NieuwTypeFinancieel
			/// </summary>
			NTF = 39,
			/// <summary>
			/// Syntess Atrium
			/// </summary>
			SyntessAtrium = 40,
			/// <summary>
			/// Minipak
			/// </summary>
			Minipak = 41,
			/// <summary>
			/// Davilex
			/// </summary>
			Davilex = 42,
			/// <summary>
			/// iProfit_free
			/// </summary>
			iProfit = 43,
			/// <summary>
			/// entree facturatie en boekhouden
			/// </summary>
			EntreeF = 44,
			/// <summary>
			/// Informer
			/// </summary>
			Informer = 45
		}

		/// <summary>
		/// Set by SetSoftwareType and read by every per-software branch, so only one branch acts on
		/// any row.
		/// </summary>
		private SoftwareType Software;
		/// <summary>
		/// Replaced on every load; ReadXml names its tables after the XML elements and links nested
		/// elements through relations such as journal_Transaction.
		/// </summary>
		private System.Data.DataSet ds;
		/// <summary>
		/// Built by CorrectMutations: one row per transaction line, with both debit and credit
		/// amounts and a signed Amount.
		/// </summary>
		private System.Data.DataTable dtLedgerMutation;
		/// <summary>
		/// Built by CorrectCustomerSupplier with only Code and Name; both tables are rebuilt on
		/// every conversion.
		/// </summary>
		private System.Data.DataTable dtCustomer;
		private System.Data.DataTable dtSupplier;
		/// <summary>
		/// Used as a set of trimmed customer codes (the values are empty strings). CorrectMutations
		/// looks up line codes here, and ConvertExactGlobe2003CusSupID matches codes against it and
		/// against htSupplier.
		/// </summary>
		private Hashtable htCustomer;
		private Hashtable htSupplier;
		/// <summary>
		/// Only SetAuditFileOld uses this field; SetAuditFile declares a local of the same name
		/// that hides it.
		/// </summary>
		private StringReader XMLString;
		private string _AuditFileXML="";
		/// <summary>
		/// Cleared on each load and set by Conversion, so the column renames run once per file. A
		/// second run would fail, because columns such as AccountID no longer exist under their old
		/// names.
		/// </summary>
		private bool DataIsConverted = false;
		/// <summary>Financial year</summary>
		public int FinancialYear = DateTime.Now.Year;
		/// <summary>Financial Period from</summary> 
		public int FinancialPeriodFrom = -1;
		/// <summary>Financial Period until</summary>
		public int FinancialPeriodTill = -1;
	
		/// <summary>
		/// Hold the amounts of the transaction line CorrectMutations handled last and are
		/// overwritten for every line.
		/// </summary>
		public decimal bDebit = 0;
		public decimal bCredit = 0;

		/// <summary>
		/// Constructor
		/// </summary>
		public AuditFileXML()
		{
			// Gives ds an empty set until a file is loaded; HeaderInfo and GetRows need a loaded
			// file.
			ds = new DataSet();
	
		}

		/// <summary>
		///  Returns a DataTable with only one row for the name of the Audit File XML Selection
		/// </summary>
		/// <returns></returns>
		public System.Data.DataTable GetAdministrations()
		{
			System.Data.DataTable dtAdministration = null;
			dtAdministration = new System.Data.DataTable();
			dtAdministration.Columns.Add("name");			
			dtAdministration.Columns.Add("dbname");
			// Exactly one row with a fixed name and dbname "1", since one audit file counts as one
			// administration.
			System.Data.DataRow dr = dtAdministration.NewRow();		
			dr["name"]="Auditfile XML";
			dr["dbname"]="1";

			dtAdministration.Rows.Add(dr);	
			dtAdministration.AcceptChanges();
			return dtAdministration;
		}
		/// <summary>
		///  To be used for Administration selection
		/// </summary>
		/// <param name="AuditFileName">AuditFile XML</param>
		/// <returns></returns>
		public bool SetAuditFileOld(string AuditFileName)
		{
			string msg;
			FileInfo fi = new FileInfo(AuditFileName);
			// FileInfo.Length throws when the file does not exist, before any wait form is
			// created. The size picks the message and whether the form is shown.
			long size = fi.Length;
			msg = Global.TL("10181");

			// Above 5,000,000 bytes a second text is appended to the message. For example, a
			// 3,000,000-byte file shows the form with only the first text.
			if (size > 5000000 )
			{
				msg += Global.TL("10182");
			}
			
			frmWait ofrmWait = new frmWait(msg);
			if (size > 1000000 )
			{
				// The form is shown only above 1,000,000 bytes, yet it is always closed and
				// disposed later; closing a form that was never shown does no harm.
				ofrmWait.Show();  //only for larger files
			}
			
			Cursor.Current = Cursors.WaitCursor;
			// Lets the shown form and the wait cursor paint before the blocking read and parse.
			Application.DoEvents();

			StreamReader sr = new StreamReader(AuditFileName);
			// The whole file is read into memory as one string, so the repair pass can run on the
			// same text if the first parse fails.
			string tempString = sr.ReadToEnd();

			XMLString = new StringReader( tempString );
			try
			{			
				DataIsConverted = false;  //========= at  the beginning
				ds = new DataSet();
				// The first attempt parses the raw text. Any exception here, including one from
				// SetSoftwareType on a bad header, sends control to the repair path.
				ds.ReadXml(XMLString);
				SetSoftwareType();
			}
			catch (Exception)
			{
				Cursor.Current = Cursors.Default;
				if (size > 1000000 )
				{
					// The first form is closed only if it was shown, and always disposed, before a
					// new form with the longer message replaces it.
					ofrmWait.Close();
				}
				ofrmWait.Dispose();
				msg += Global.TL("");
				
				ofrmWait = new frmWait(msg);
				if (size > 1000000 )
				{
					ofrmWait.Show();  //only for larger files
				}
				
				Cursor.Current = Cursors.WaitCursor;
				Application.DoEvents();
				
				// Second attempt: the text is repaired by CorrectXMLFile and parsed again. A
				// second failure shows message 10082 with the exception text and returns false.
				string fileString = CorrectXMLFile(tempString);
				XMLString = new StringReader( fileString );
				try
				{					
					ds.ReadXml(XMLString);
					SetSoftwareType();
				}
				catch (Exception err)
				{
					
					Cursor.Current = Cursors.Default;
					ofrmWait.Close();
					ofrmWait.Dispose();
					
					Global.MsgBox("10082",new string[1]{err.Message});
					return false;
				}
			}
			
			Cursor.Current = Cursors.Default;
			ofrmWait.Close();
			ofrmWait.Dispose();
			return true;
		}
		/// <summary>
		///  To be used for Administration selection
		/// </summary>
		/// <param name="AuditFileName">AuditFile XML</param>
		/// <returns></returns>
		public bool SetAuditFile(string AuditFileName)
		{
			string msg;
			FileInfo fi = new FileInfo(AuditFileName);
			long size = fi.Length;
			msg = Global.TL("10181");

			if (size > 5000000 )
			{
				msg += Global.TL("10182");
			}
			
			frmWait ofrmWait = new frmWait(msg);
			if (size > 1000000 )
			{
				ofrmWait.Show();  //only for larger files
			}
			
			Cursor.Current = Cursors.WaitCursor;
			Application.DoEvents();

			StreamReader sr = new StreamReader(AuditFileName);
			// Unlike SetAuditFileOld, this always repairs the text before parsing and makes a
			// single attempt.
			StringBuilder tempString = new StringBuilder(sr.ReadToEnd());
			sr = null;

			string fileString = CorrectXMLFile(tempString.ToString());
			StringReader XMLString = new StringReader(fileString);
			try
			{				
				// A new DataSet for each file, and its data still to be converted by GetRows.
				DataIsConverted = false;
				ds = new DataSet();
				// Parse errors and exceptions from SetSoftwareType, such as a missing header table
				// or a non-numeric fiscalYear, all end in the catch below and make the method
				// return false.
				ds.ReadXml(XMLString);
				XMLString = null; // To improve memory management;
				SetSoftwareType();
			}
			catch (Exception ex)
			{				
				Cursor.Current = Cursors.Default;
				ofrmWait.Close();
				ofrmWait.Dispose();				

				// Message 10082 receives the exception text. The caller sees false, and the
				// previous DataSet has already been replaced.
				Global.MsgBox("10082",new string[1]{ex.Message});
				return false;			
			}
			
			Cursor.Current = Cursors.Default;
			ofrmWait.Close();
			ofrmWait.Dispose();			
			return true;
		}

		/// <summary>
		/// Escapes bare ampersands in a StringBuilder. The search runs over a lowercase copy that
		/// is never updated, so its positions refer to the original text. Each replacement calls
		/// Replace on the builder, which changes every occurrence of that six-character window and
		/// matches it case-sensitively against the lowercased text.
		/// </summary>
		private void CorrectXML(ref StringBuilder sb)
		{
			string tempString = sb.ToString().ToLower();

			int nCntr = 0;
			int nTempCntr = 0;

			while(nTempCntr != -1)
			{
				/* == Search for the '&' */
				nTempCntr = tempString.IndexOf("&",nCntr);

				if(nTempCntr != -1)
				{
					// Takes six characters from the '&', which throws when fewer than six remain.
					string strFind = tempString.Substring(nTempCntr,6);

					/* == all other looks oke verify is an other form */
					if(!strFind.StartsWith("&amp;") && !strFind.StartsWith("&apos;") && 
						!strFind.StartsWith("&quot;") && !strFind.StartsWith("&lt;") && 
						!strFind.StartsWith("&gt;") && !strFind.StartsWith("&#"))
					{
						/* == replace it */
						string strReplace= strFind.Replace("&","&amp;");
						sb = sb.Replace(strFind, strReplace);						
					}
				
					// Searching resumes one character after this '&', which ends the loop once
					// IndexOf returns -1.
					nCntr = nTempCntr+1;
				}
			}
		}

		private string CorrectXMLFile(string str)
		{
			// Repairs raw audit-file text for ReadXml: text before the XML declaration is dropped
			// and bare ampersands are escaped. For example, "A & B" becomes "A &amp; B", while
			// "&#233;" and "&amp;" stay as they are.
			int iCounter1=0, iFoundStart=0;
			int iPosition=0;
			string sTemp="";
			string strTemp= str;
			
			// The start is compared without regard to case, but the search for the declaration is
			// case-sensitive. Text shorter than six characters makes Substring throw here.
			if(strTemp.Substring(0,6).ToLower()!="<?xml ")
			{
				iFoundStart=strTemp.IndexOf("<?xml ");
				if(iFoundStart==-1)
				{
					// Without a declaration the text is returned unchanged and unrepaired, and
					// ReadXml then decides whether it parses.
					return str;
				}
				strTemp=strTemp.Substring(iFoundStart);
			}
			
			while(iPosition!=-1)
			{
				iPosition=strTemp.IndexOf("&",iCounter1);
				if(iPosition!=-1)
				{
					// Any '&' that does not begin a known entity or a character reference is
					// escaped as "&amp;". Searching resumes one character after it, so the
					// inserted "amp;" is not scanned again. A '&' within the last few characters
					// can make Substring run past the end and throw.
					if((strTemp.ToLower().Substring(iPosition,5)!="&amp;")&&(strTemp.ToLower().Substring(iPosition,6)!="&apos;")&&(strTemp.ToLower().Substring(iPosition,6)!="&quot;")&&(strTemp.ToLower().Substring(iPosition,4)!="&lt;")&&(strTemp.ToLower().Substring(iPosition,4)!="&gt;")&&(strTemp.ToLower().Substring(iPosition,2)!="&#"))
					{
						// Rebuilds the whole string around the '&', so the text grows by four
						// characters for each escape.
						sTemp=strTemp.Substring(0,iPosition)+"&amp;"+strTemp.Substring(iPosition+1);
						strTemp=sTemp;
						sTemp="";
					}
					iCounter1=iPosition+1;
				}
			}
			return strTemp;
		}

		private void SetSoftwareType()
		{
			// Reset first, so a product ID that matches no prefix leaves Unknown from this call
			// rather than the type of an earlier file.
			Software = SoftwareType.Unknown;

			// Throws when the file has no header element or it has no rows; both load methods
			// catch this and report it.
			DataRow drHeader = ds.Tables["header"].Rows[0];

			string productID = drHeader["ProductID"].ToString().ToLower();
			// Overwrites the default of the current year. An empty or non-numeric fiscalYear makes
			// int.Parse throw, which fails the load.
			FinancialYear = int.Parse(drHeader["fiscalYear"].ToString());
			

			// Prefixes are tested in order against the lowercased ID. Where two prefixes share a
			// first word, the longer one is tested first; otherwise the shorter prefix would also
			// capture it.
			if(productID.StartsWith("king"))
			{
				Software=SoftwareType.King;
			}
			else if(productID.StartsWith("multivers"))
			{
				Software=SoftwareType.Multivers;
			}
			else if(productID.StartsWith("imuis"))
			{
				Software = SoftwareType.Muis;
			}
			else if(productID.StartsWith("accountview"))
			{
				Software = SoftwareType.AccountView;
			}
			else if(productID.StartsWith("ctb"))
			{
				Software=SoftwareType.CTB_BMS;
			}
			else if(productID.StartsWith("accept"))
			{
				Software=SoftwareType.AcceptFin;
			}
			else if(productID.StartsWith("afas"))
			{
				Software = SoftwareType.AFAS;
			}
			else if(productID.StartsWith("adfas"))
			{
				Software=SoftwareType.ADFAS;
			}
			else if(productID.StartsWith("mkg"))
			{
				Software = SoftwareType.MKG;
			}
			else if(productID.StartsWith("exact financials"))
			{
				Software = SoftwareType.ExactFinancials;
			}
			else if(productID.StartsWith("fis2000"))
			{
				Software = SoftwareType.FIS2000;
			}
			else if(productID.StartsWith("adrecla"))
			{
				Software = SoftwareType.Adrecla10;
			}
			else if(productID.StartsWith("triafin4"))
			{
				Software = SoftwareType.TriaFin4;
			}
			else if(productID.StartsWith("reeleezee"))
			{
				Software = SoftwareType.Reeleezee;
			}
			else if(productID.StartsWith("agp - financieel"))
			{
				Software = SoftwareType.AGP108;
				// The version must be exactly the string "1.09"; any other version keeps the first
				// type.
				if (drHeader["productVersion"].ToString() == "1.09")
				{
					Software = SoftwareType.AGP109;
				}
				// Adds an empty Type column. Without one, CorrectCustomerSupplier returns at once;
				// for these types the customer/supplier split then comes from the codes or from a
				// swap. If the file already has a Type column, or has no customerSupplier table,
				// this line throws and the load fails.
				ds.Tables["customerSupplier"].Columns.Add("Type");
			}
			else if(productID.StartsWith("tradium"))
			{
				Software = SoftwareType.Tradium;
				ds.Tables["customerSupplier"].Columns.Add("Type");
			}
			else if(productID.StartsWith("profit"))
			{
			Software = SoftwareType.Profit2005;
			}
			else if(productID.StartsWith("fms"))
			{
				Software = SoftwareType.FMS7;
			}
			else if(productID.StartsWith("microsoft business solutions-axapta"))
			{
				Software = SoftwareType.Axapta30;
			}
			else if(productID.StartsWith("vakware"))
			{
				Software = SoftwareType.VakWare;
			}
			else if(productID.StartsWith("microstar"))
			{
				Software = SoftwareType.MicroStar;
			}
			else if(productID.StartsWith("microsoft navision attain"))
			{
				Software = SoftwareType.NavAttain;
			}
			else if(productID.StartsWith("cash"))
			{
				Software = SoftwareType.Cash;
			}
			else if(productID.StartsWith("exact globe 2003"))
			{
				Software = SoftwareType.ExactGlobe2003;
			}
			else if(productID.StartsWith("davilex business"))
			{
				Software = SoftwareType.DavBus;
			}
			else if(productID.StartsWith("davilex"))
			{
				Software = SoftwareType.Davilex;
			}
			else if(productID.StartsWith("exact online"))
			{
				Software = SoftwareType.ExactOnline;
			}
			else if(productID.StartsWith("vemasoft"))
			{
				Software = SoftwareType.VemaSoft;
			}
			else if(productID.StartsWith("minox"))
			{
				Software = SoftwareType.Minox;
			}
			else if(productID.StartsWith("navision financ"))
			{
				Software = SoftwareType.NavFin;
			}
			else if(productID.StartsWith("mamut"))
			{
				Software = SoftwareType.Mamut;
			}
			else if(productID.StartsWith("twinfield"))
			{
				Software = SoftwareType.Twinfield;
			}
			else if(productID.StartsWith("agro it"))
			{
				Software = SoftwareType.AgroIT;
				ds.Tables["customerSupplier"].Columns.Add("Type");
			}
			else if(productID.StartsWith("lodder applicaties - finsys"))
			{
				Software = SoftwareType.FinSys;
				ds.Tables["customerSupplier"].Columns.Add("Type");
			}
			else if(productID.StartsWith("adp dealer"))
			{
				Software = SoftwareType.Adp;
				ds.Tables["customerSupplier"].Columns.Add("Type");
			}
			else if(productID.StartsWith("synergie financ"))
			{
				Software = SoftwareType.Syn;
			}
			else if(productID.StartsWith("mkboek"))
			{
				Software = SoftwareType.MKBoek;
			}
			else if (productID.StartsWith("ntf"))
			{
				Software = SoftwareType.NTF;
			}
			else if(productID.StartsWith("syntess atrium"))
			{
				Software = SoftwareType.SyntessAtrium;
				ds.Tables["customerSupplier"].Columns.Add("Type");
			}
			else if(productID.StartsWith("minipak"))
			{
				Software = SoftwareType.Minipak;
			}
			else if(productID.StartsWith("iprofit"))
			{
				Software = SoftwareType.iProfit;
			}
			else if(productID.StartsWith("entree f"))
			{
				Software = SoftwareType.EntreeF;
			}
			else if(productID.StartsWith("informer"))
			{
				Software = SoftwareType.Informer;
			}
			else
			{
				// An unknown product is reported with message 10083 but still loads. Software
				// stays Unknown, so journals get type "4", and no ledger branch changes the ledger
				// types.
				Global.MsgBox("10083",new string[1]{ds.Tables["header"].Rows[0]["ProductID"].ToString().Trim()});
			}
		}

		/// <summary>
		/// Runs at most once per loaded file. The flag is set before the work, so if a step throws,
		/// later GetRows calls do not retry and return the tables as far as they were converted.
		/// </summary>
		private void Conversion()
		{
			if (DataIsConverted)
			{
				return;
			}
			DataIsConverted = true;
			// Both journal renames share one try, so if JournalID is missing, Description keeps
			// its name as well.
			try
			{
				ds.Tables["Journal"].Columns["JournalID"].ColumnName="Code";
				ds.Tables["Journal"].Columns["Description"].ColumnName="Name";
			}
			catch{}
			try
			{
				// A journal type column is renamed when present; otherwise an empty JournalTypeID
				// is added, so CorrectJournal can always read and write it.
				ds.Tables["Journal"].Columns["Type"].ColumnName="JournalTypeID";
			}
			catch
			{
				ds.Tables["Journal"].Columns.Add("JournalTypeID");
			}
			// These ledger renames are not guarded; a missing column throws out of Conversion and
			// GetRows.
			ds.Tables["ledgerAccount"].Columns["AccountID"].ColumnName="Code";
			ds.Tables["ledgerAccount"].Columns["AccountDesc"].ColumnName="Name";
			ds.Tables["ledgerAccount"].Columns["AccountType"].ColumnName="LedgerTypeID";

			// Order matters: CorrectMutations reads the journal Code column renamed above and the
			// customer set filled by CorrectCustomerSupplier.
			CorrectJournal();
			CorrectLedger();
			CorrectCustomerSupplier();
			CorrectMutations();
			

		}

		/// <summary>
		/// Triggers the one-time conversion and returns the live table, not a copy, so a caller's
		/// changes show up in later calls. A value not handled by the switch returns a new empty
		/// table.
		/// </summary>
		public System.Data.DataTable GetRows(Plug.Tables Table)
		{
			Conversion();
			System.Data.DataTable dtRows = new System.Data.DataTable();
			switch(Table)
			{
				case Plug.Tables.Journal:
					// DataSet table lookup ignores case when names are unique, so "journal" finds
					// the table that Conversion used as "Journal".
					dtRows = ds.Tables["journal"];					
					break;

				case Plug.Tables.Ledger:
					dtRows = ds.Tables["ledgerAccount"];					
					break;

				case Plug.Tables.Customer:
					dtRows = dtCustomer;					
					break;

				case Plug.Tables.Supplier:
					dtRows = dtSupplier;					
					break;

				case Plug.Tables.LedgerMutation:
					dtRows = dtLedgerMutation;					
					break;

			}
			return dtRows;
		}

		/// <summary>
		/// Maps each journal's type to "1", "2", "3" or "4". For three software types the early
		/// return leaves the values from the file untouched.
		/// </summary>
		private void CorrectJournal()
		{
			if(Software == SoftwareType.Muis || Software == SoftwareType.ADFAS || Software == SoftwareType.FIS2000)
			{
				return;
			}
			foreach(DataRow dr in ds.Tables["Journal"].Rows)
			{
				// The raw value is read first, and then the type is preset to "4", so a value that
				// no branch recognises ends as "4". For example, "V" under a branch that tests "v"
				// becomes "3".
				string sType =dr["JournalTypeID"].ToString().Trim().ToLower();
				dr["JournalTypeID"]= "4";
				switch (Software)
				{
					case SoftwareType.Davilex:
					case SoftwareType.Informer:
						// These branches compare prefixes, so any value starting with one of the
						// words matches; most other branches need the whole value to match.
						if((sType.StartsWith("kas")) || (sType.StartsWith("bank")) || (sType.StartsWith("giro")))
						{
							dr["JournalTypeID"]= "1";
						}
						if(sType.StartsWith("inkoop"))
						{
							dr["JournalTypeID"]= "2";
						}
						if(sType.StartsWith("verkoop"))
						{
							dr["JournalTypeID"]= "3";
						}
						break;

					case SoftwareType.King:
						if((sType == "kasboek")|| (sType =="bankboek"))
						{
							dr["JournalTypeID"]= "1";
						}
						if(sType == "inkoop/crediteuren")
						{
							dr["JournalTypeID"]= "2";
						}
						if(sType == "verkoop/debiteuren")
						{
							dr["JournalTypeID"]= "3";
						}
						if((sType == "beginbalans")|| (sType =="algemeen"))
						{
							dr["JournalTypeID"]= "4";
						}
						break;

					
					case SoftwareType.Multivers:
						if((sType == "k")||(sType =="b")||(sType =="g"))
						{
							dr["JournalTypeID"]= "1";
						}
						if(sType == "i")
						{
							dr["JournalTypeID"]= "2";
						}
						if(sType == "v")
						{
							dr["JournalTypeID"]= "3";
						}
						if((sType == "m")|| (sType =="s"))
						{
							dr["JournalTypeID"]= "4";
						}
						break;

					case SoftwareType.Muis:
						dr["JournalTypeID"]= "4";
						break;

					case SoftwareType.AccountView:
						if(sType == "bank")
						{
							dr["JournalTypeID"]= "1";
						}
						if(sType == "pchs")
						{
							dr["JournalTypeID"]= "2";
						}
						if(sType == "sale")
						{
							dr["JournalTypeID"]= "3";
						}
						if(sType == "mem")
						{
							dr["JournalTypeID"]= "4";
						}
						break; 

					case SoftwareType.CTB_BMS:
						if((sType == "k")||(sType =="b")||(sType =="g"))
						{
							dr["JournalTypeID"]= "1";
						}
						if(sType == "i")
						{
							dr["JournalTypeID"]= "2";
						}
						if(sType == "v")
						{
							dr["JournalTypeID"]= "3";
						}
						if(sType == "m")
						{
							dr["JournalTypeID"]= "4";
						}
						break;

					case SoftwareType.Unknown:
						dr["JournalTypeID"]= "4";
						break;

					case SoftwareType.AcceptFin:
						if((sType == "k")||(sType =="b")||(sType =="g"))
						{
							dr["JournalTypeID"]= "1";
						}
						if(sType == "i")
						{
							dr["JournalTypeID"]= "2";
						}
						if(sType == "v")
						{
							dr["JournalTypeID"]= "3";
						}
						break;
					
					case SoftwareType.AFAS:
						if(sType == "financieel")
						{
							dr["JournalTypeID"]= "1";
						}
						if(sType == "inkoop")
						{
							dr["JournalTypeID"]= "2";
						}
						if(sType == "verkoop")
						{
							dr["JournalTypeID"]= "3";
						}
						break;

					case SoftwareType.ADFAS:
						dr["JournalTypeID"]= "4";
						break;

					case SoftwareType.MKG:
						if(sType == "f")
						{
							dr["JournalTypeID"]= "1";
						}
						if(sType == "i")
						{
							dr["JournalTypeID"]= "2";
						}
						if(sType == "v")
						{
							dr["JournalTypeID"]= "3";
						}
						if(sType == "m")
						{
							dr["JournalTypeID"]= "4";
						}
						break;
					
					case SoftwareType.FIS2000:
						dr["JournalTypeID"]= "4";
						break;

					case SoftwareType.Adrecla10:
						if(sType == "g")
						{
							dr["JournalTypeID"]= "1";
						}
						if(sType == "c")
						{
							dr["JournalTypeID"]= "2";
						}
						if(sType == "d")
						{
							dr["JournalTypeID"]= "3";
						}
						if(sType == "j")
						{
							dr["JournalTypeID"]= "4";
						}
						break;

					case SoftwareType.TriaFin4:
						dr["JournalTypeID"]= "4";
						break;
					
					case SoftwareType.Reeleezee:
						dr["JournalTypeID"]= "4";
						break;

					case SoftwareType.AGP108:
					case SoftwareType.AGP109:
						if(sType == "!finan")
						{
							dr["JournalTypeID"]= "1";
						}
						if(sType == "!inkoop")
						{
							dr["JournalTypeID"]= "2";
						}
						if((sType == "!verkoop") || (sType == "_vrkfac"))
						{
							dr["JournalTypeID"]= "3";
						}
						if(sType == "j")
						{
							dr["JournalTypeID"]= "4";
						}
						break;

					case SoftwareType.Profit2005:
						if(sType == "financieel")
						{
							dr["JournalTypeID"]= "1";
						}
						if(sType == "inkoop")
						{
							dr["JournalTypeID"]= "2";
						}
						if(sType == "verkoop")
						{
							dr["JournalTypeID"]= "3";
						}
						break;

					case SoftwareType.ExactGlobe2003:
						if((sType == "kasboek") || (sType == "bankboek"))
						{
							dr["JournalTypeID"]= "1";
						}
						if(sType == "inkoopboek")
						{
							dr["JournalTypeID"]= "2";
						}
						if(sType == "verkoopboek")
						{
							dr["JournalTypeID"]= "3";
						}
						break;

					// The default label applies only to types without a case of their own,
					// wherever it stands in the switch.
					default:
						dr["JournalTypeID"]= "4";
						break;

					case SoftwareType.VemaSoft:
						if((sType == "k")||(sType =="b")||(sType =="g"))
						{
							dr["JournalTypeID"]= "1";
						}
						if(sType == "i")
						{
							dr["JournalTypeID"]= "2";
						}
						if(sType == "v")
						{
							dr["JournalTypeID"]= "3";
						}
						break;

					case SoftwareType.Minox:
						if((sType == "k")||(sType =="b")||(sType =="g"))
						{
							dr["JournalTypeID"]= "1";
						}
						if(sType == "i")
						{
							dr["JournalTypeID"]= "2";
						}
						if(sType == "v")
						{
							dr["JournalTypeID"]= "3";
						}
						break;

					case SoftwareType.NavFin:
						dr["JournalTypeID"]= "4";
						break;

					case SoftwareType.Mamut:
						dr["JournalTypeID"]= "4";
						break;
					
					case SoftwareType.Twinfield:
						dr["JournalTypeID"]= "4";
						break;

					case SoftwareType.FinSys:
						dr["JournalTypeID"]= "4";
						break;

					case SoftwareType.Adp:
						dr["JournalTypeID"]= "4";
						break;

					case SoftwareType.Syn:
						dr["JournalTypeID"]= "4";
						break;

					case SoftwareType.NTF:
						dr["JournalTypeID"]= "4";
						break;
			
					case SoftwareType.SyntessAtrium:
						dr["JournalTypeID"]= "4";
						break;
					case SoftwareType.Minipak:
						dr["JournalTypeID"]= "4";
						break;

					case SoftwareType.iProfit:
						dr["JournalTypeID"]= "4";
						break;

					case SoftwareType.EntreeF:
						dr["JournalTypeID"]= "4";
						break;
				}
			}
		}
		/// <summary>
		/// Maps each ledger account's LedgerTypeID to "1" or "2". Each block below tests Software,
		/// so only one runs per row. A block without a default leaves unmatched values as they came
		/// from the file.
		/// </summary>
		private void CorrectLedger()
		{
			for (int i = 0; i < ds.Tables["ledgerAccount"].Rows.Count; i++)
			{
				DataRow dr=ds.Tables["ledgerAccount"].Rows[i];
				if(Software==SoftwareType.Multivers)
				{
					// Only "b" becomes "1"; every other value, including an empty one, becomes
					// "2".
					if(dr["LedgerTypeID"].ToString().Trim().ToLower()=="b")
					{
						dr["LedgerTypeID"]="1";
					}
					else
					{
						dr["LedgerTypeID"]="2";
					}
				}
				if (Software == SoftwareType.Informer)
				{
					if (dr["LedgerTypeID"].ToString().ToLower().StartsWith("balans"))
					{
						dr["LedgerTypeID"] = "1";
					}
					else
					{
						dr["LedgerTypeID"] = "2";
					}
				}
				if(Software==SoftwareType.Muis)
				{
					switch(dr["LedgerTypeID"].ToString().Trim().ToLower())
					{
						case "a":
						case "p":
							dr["LedgerTypeID"]="1";
							break;
						case "b":
						case "l":
							dr["LedgerTypeID"]="2";
							break;
						case "":
						case " ":
							dr.Delete();
							// Rows loaded by ReadXml are Added, so Delete takes the row out of the
							// collection and stepping i back makes the loop read the next row.
							i--;
							break;
					}
				}
				if(Software==SoftwareType.King)
				{
					switch(dr["LedgerTypeID"].ToString().Trim().ToLower())
					{
						case "balans":
						case "activa":
						case "passiva":
						case "debiteur":
						case "crediteur":
							dr["LedgerTypeID"]="1";
							break;
						case "kosten":
						case "resultaten":
						case "opbrengsten":
							dr["LedgerTypeID"]="2";
							break;
					}
				}

				if(Software==SoftwareType.AccountView)
				{
					switch(dr["LedgerTypeID"].ToString().Trim().ToLower())
					{
						case "bal":
							dr["LedgerTypeID"]="1";
							break;
						default:
							dr["LedgerTypeID"]="2";
							break;
					}
				}

				if(Software==SoftwareType.CTB_BMS)
				{
					// This type becomes "2" for all ledgers, whatever the file says.
					dr["LedgerTypeID"]="2";
				}

				if(Software==SoftwareType.AcceptFin)
				{
					switch(dr["LedgerTypeID"].ToString().Trim().ToLower())
					{
						
						case "b":
							dr["LedgerTypeID"]="1";
							break;
						default:
							dr["LedgerTypeID"]="2";
							break;
					}
				}

				if(Software==SoftwareType.AFAS)
				{
					switch(dr["LedgerTypeID"].ToString().Trim().ToLower())
					{
						case "activa":
						case "passiva":
							dr["LedgerTypeID"]="1";
							break;
						case "kosten":
						case "opbrengsten":
							dr["LedgerTypeID"]="2";
							break;
					}
				}

				if(Software==SoftwareType.ADFAS)
				{
					switch(dr["LedgerTypeID"].ToString().Trim().ToLower())
					{
						case "b":
							dr["LedgerTypeID"]="1";
							break;
						case "r":
							dr["LedgerTypeID"]="2";
							break;
					}
				}
				if(Software==SoftwareType.MKG)
				{
					switch(dr["LedgerTypeID"].ToString().Trim().ToLower())
					{
						case "bal":
							dr["LedgerTypeID"]="1";
							break;
						case "vw":
							dr["LedgerTypeID"]="2";
							break;
					}
				}
				if(Software==SoftwareType.ExactFinancials)
				{
					switch(dr["LedgerTypeID"].ToString().Trim().ToLower())
					{
						
						case "b":
							dr["LedgerTypeID"]="1";
							break;
						default:
							dr["LedgerTypeID"]="2";
							break;
					}
				}
				// voor FIS2000
				if(Software==SoftwareType.FIS2000)
				{
					string s = dr["LedgerTypeID"].ToString().Trim().ToLower();
					if (s.StartsWith("b"))
					{
						dr["LedgerTypeID"]="1";
					}
					else if (s.StartsWith("w"))
					{
						dr["LedgerTypeID"]="2";
					}
					else if (s.StartsWith("sub"))
					{
						// Deletes a sub-account row the same way as the empty-type rows above: the
						// row leaves the collection and i steps back so the next row is not
						// skipped.
						dr.Delete();
						i--;
					}
				}

				if(Software==SoftwareType.Adrecla10)
				{
					string s = dr["LedgerTypeID"].ToString().Trim().ToLower();
					if (s.StartsWith("b"))
					{
						dr["LedgerTypeID"]="1";
					}
					if (s.StartsWith("v"))
					{
						dr["LedgerTypeID"]="2";
					}
				}

				if(Software==SoftwareType.TriaFin4)
				{
					string s = dr["LedgerTypeID"].ToString().Trim().ToLower();
					if (s.StartsWith("b"))
					{
						dr["LedgerTypeID"]="1";
					}
					if (s.StartsWith("w"))
					{
						dr["LedgerTypeID"]="2";
					}
				}
				if(Software==SoftwareType.Reeleezee)
				{
					switch(dr["LedgerTypeID"].ToString().Trim().ToLower())
					{
						case "activa":
						case "passiva":
							dr["LedgerTypeID"]="1";
							break;
						case "kosten":
						case "opbrengsten":
							dr["LedgerTypeID"]="2";
							break;
					}
				}

				if(Software==SoftwareType.AGP108 || Software==SoftwareType.AGP109)
				{
					switch(dr["LedgerTypeID"].ToString().Trim().ToLower())
					{
						case "0":
							dr["LedgerTypeID"]="1";
							break;
						case "1":
							dr["LedgerTypeID"]="2";
							break;
					}
				}
				if(Software==SoftwareType.Tradium)
				{
					string s = dr["LedgerTypeID"].ToString().Trim().ToLower();
					if (s.StartsWith("b"))
					{
						dr["LedgerTypeID"]="1";
					}
					if (s.StartsWith("v"))
					{
						dr["LedgerTypeID"]="2";
					}
				}

				if(Software==SoftwareType.Profit2005)
				{
					switch(dr["LedgerTypeID"].ToString().Trim().ToLower())
					{
						case "activa":
						case "passiva":
							dr["LedgerTypeID"]="1";
							break;
						case "kosten":
						case "opbrengsten":
							dr["LedgerTypeID"]="2";
							break;
					}
				}

				if(Software==SoftwareType.FMS7)
				{
					switch(dr["LedgerTypeID"].ToString().Trim().ToLower())
					{
						case "balansrekening":
							dr["LedgerTypeID"]="1";
							break;
						case "verlies en winstrekening":
							dr["LedgerTypeID"]="2";
							break;
					}
				}


				if(Software==SoftwareType.Axapta30)
				{
					switch(dr["LedgerTypeID"].ToString().Trim().ToLower())
					{
						case "balans":
							dr["LedgerTypeID"]="1";
							break;
						case "winst en verlies":
							dr["LedgerTypeID"]="2";
							break;
					}
				}
				if(Software==SoftwareType.VakWare)
				{
					switch(dr["LedgerTypeID"].ToString().Trim().ToLower())
					{
						case "b":
							dr["LedgerTypeID"]="1";
							break;
						default:
							dr["LedgerTypeID"]="2";
							break;
					}
				}

				if(Software==SoftwareType.MicroStar)
				{
					switch(dr["LedgerTypeID"].ToString().Trim().ToLower())
					{
						case "balans":
							dr["LedgerTypeID"]="1";
							break;
						default:
							dr["LedgerTypeID"]="2";
							break;
					}
				}

				if(Software==SoftwareType.NavAttain)
				{
					switch(dr["LedgerTypeID"].ToString().Trim().ToLower())
					{
						case "balans":
							dr["LedgerTypeID"]="1";
							break;
						default:
							dr["LedgerTypeID"]="2";
							break;
					}
				}

				if(Software==SoftwareType.Cash || Software==SoftwareType.ExactGlobe2003)
				{
					switch(dr["LedgerTypeID"].ToString().Trim().ToLower())
					{
						case "balans":
							dr["LedgerTypeID"]="1";
							break;
						default:
							dr["LedgerTypeID"]="2";
							break;
					}
				}

				if(Software==SoftwareType.DavBus || Software == SoftwareType.Davilex)
				{
					// Only the first letter counts after trimming. "Balans " becomes "b" and maps
					// to "1"; any other letter maps to "2". An empty value makes Substring throw,
					// which stops Conversion.
					switch(dr["LedgerTypeID"].ToString().Trim().ToLower().Substring(0,1))  // to cater for "balans " and "balans"
					{
						case "b":
							dr["LedgerTypeID"]="1";
							break;
						default:
							dr["LedgerTypeID"]="2";
							break;
					}
				}

				if(Software==SoftwareType.ExactOnline)
				{
					switch(dr["LedgerTypeID"].ToString().Trim().ToLower().Substring(0,1))
					{
						case "b":
							dr["LedgerTypeID"]="1";
							break;
						default:
							dr["LedgerTypeID"]="2";
							break;
					}
				}

				if(Software==SoftwareType.VemaSoft)
				{
					switch(dr["LedgerTypeID"].ToString().Trim().ToLower().Substring(0,1))
					{
						case "b":
							dr["LedgerTypeID"]="1";
							break;
						default:
							dr["LedgerTypeID"]="2";
							break;
					}
				}

				if(Software==SoftwareType.Minox)
				{
					switch(dr["LedgerTypeID"].ToString().Trim().ToLower().Substring(0,1))
					{
						case "b":
							dr["LedgerTypeID"]="1";
							break;
						default:
							dr["LedgerTypeID"]="2";
							break;
					}
				}

				if(Software==SoftwareType.NavFin)
				{
					switch(dr["LedgerTypeID"].ToString().Trim().ToLower().Substring(0,1))
					{
						case "b":
							dr["LedgerTypeID"]="1";
							break;
						default:
							dr["LedgerTypeID"]="2";
							break;
					}
				}

				if(Software==SoftwareType.Mamut)
				{
					// Every ledger of this type becomes "1".
					dr["LedgerTypeID"]="1";
				}

				if(Software==SoftwareType.Twinfield)
				{
					switch(dr["LedgerTypeID"].ToString().Trim().ToLower().Substring(0,1))
					{
						case "b":
							dr["LedgerTypeID"]="1";
							break;
						default:
							dr["LedgerTypeID"]="2";
							break;
					}
				}

				if(Software==SoftwareType.AgroIT)
				{
					switch(dr["LedgerTypeID"].ToString().Trim().ToLower().Substring(0,1))
					{
						case "b":
							dr["LedgerTypeID"]="1";
							break;
						default:
							dr["LedgerTypeID"]="2";
							break;
					}
				}

				if(Software==SoftwareType.FinSys)
				{
					switch(dr["LedgerTypeID"].ToString().Trim().ToLower().Substring(0,1))
					{
						case "b":
							dr["LedgerTypeID"]="1";
							break;
						default:
							dr["LedgerTypeID"]="2";
							break;
					}
				}
				if(Software == SoftwareType.Adp)
				{
					dr["LedgerTypeID"] = "2";
				}
				if(Software == SoftwareType.Syn || Software == SoftwareType.SyntessAtrium)
				{
					switch(dr["LedgerTypeID"].ToString().Trim().ToLower().Substring(0,1))
					{
						case "b":
							dr["LedgerTypeID"]="1";
							break;
						default:
							dr["LedgerTypeID"]="2";
							break;
					}
				}
				if(Software == SoftwareType.NTF)
				{
					switch(dr["LedgerTypeID"].ToString().Trim().ToLower().Substring(0,1))
					{
						case "b":
						// Here values starting with "s" also become "1".
						case "s":
							dr["LedgerTypeID"]="1";
							break;
						default:
							dr["LedgerTypeID"]="2";
							break;
					}
				}
				if(Software == SoftwareType.Minipak)
				{
					switch(dr["LedgerTypeID"].ToString().Trim().ToLower().Substring(0,1))
					{
						case "b":
							dr["LedgerTypeID"]="1";
							break;
						default:
							dr["LedgerTypeID"]="2";
							break;
					}
				}
				if(Software == SoftwareType.iProfit)
				{
					switch(dr["LedgerTypeID"].ToString().Trim().ToLower().Substring(0,1))
					{
						case "b":
							dr["LedgerTypeID"]="1";
							break;
						default:
							dr["LedgerTypeID"]="2";
							break;
					}
				}
				if(Software == SoftwareType.EntreeF)
				{
					// Every ledger of this type becomes "1". The first-letter read still throws on
					// an empty value.
					string item = dr["LedgerTypeID"].ToString().Trim().ToLower().Substring(0,1);
					dr["LedgerTypeID"]="1";
				}
				
			}
		}
		/// <summary>
		/// Splits customerSupplier rows into the customer and supplier tables and fills the code
		/// sets used later. Tables and sets are new on each call, so they stay empty when the file
		/// has no such table or no Type column.
		/// </summary>
		private void CorrectCustomerSupplier()
		{
			dtCustomer = new System.Data.DataTable();
			dtCustomer.Columns.Add("Code");
			dtCustomer.Columns.Add("Name");
			htCustomer = new Hashtable();

			dtSupplier = new System.Data.DataTable();
			dtSupplier.Columns.Add("Code");
			dtSupplier.Columns.Add("Name");
			htSupplier = new Hashtable();
			
			if(!ds.Tables.Contains("customerSupplier"))
			{
				return;
			}
			if(!ds.Tables["customerSupplier"].Columns.Contains("Type"))
			{
				return;
			}

			foreach(DataRow dr in ds.Tables["customerSupplier"].Rows)
			{
				string type=dr["type"].ToString().Trim().ToLower();
				// Padding keeps Substring(0,1) valid for an empty type: "" becomes " ", which
				// matches neither "d" nor "c", so the row is skipped unless a branch below
				// reassigns it.
				type = type + " "; // to cater for "d "
				type = type.Substring(0,1);
				string sName = dr["companyName"].ToString();
				// For this type the letters are swapped: "c" becomes a customer, and anything
				// else, an empty value included, becomes a supplier.
				if (Software == SoftwareType.Reeleezee)
				{
					if (type == "c")
					{
						type = "d";
					}
					else
					{
						type = "c";
					}
				}
				if (Software == SoftwareType.AGP108 || Software == SoftwareType.AGP109 ||
					Software == SoftwareType.AgroIT || Software == SoftwareType.FinSys ||
					Software == SoftwareType.SyntessAtrium || Software == SoftwareType.Adp || 
					Software == SoftwareType.iProfit)
				{
					// For these types the added Type column is empty, so the kind comes from the
					// code itself. A code starting with "c" is a supplier, and every other code is
					// a customer.
					type = dr["custSupID"].ToString().Trim().ToLower();
					if (type.StartsWith("c"))
					{
						type = "c";
					}
					else
					{
						type = "d";
					}
				}
				// Same swap as above. With the empty added Type column, every row of the first of
				// these types becomes a supplier.
				if (Software == SoftwareType.Tradium || Software == SoftwareType.Mamut)
				{
					if (type == "c")
					{
						type = "d";
					}
					else
					{
						type = "c";
					}
				}
				if (Software == SoftwareType.VakWare)
				{
					if (type!="d") // voor GB en S
					{
						type="c";
					}
				}
				// Here "c" becomes a customer and "s" a supplier, while "d" stays a customer.
				if (Software == SoftwareType.ExactOnline)
				{
					if (type == "c")
					{
						type = "d";
					}
					else if (type == "s")
					{
						type = "c";
					}
				}
				switch(type)
				{
					case "d":
						DataRow drc=dtCustomer.NewRow();
						drc["Code"]=dr["CustSupID"].ToString().Trim();
						drc["Name"]=dr["CompanyName"];
						dtCustomer.Rows.Add(drc);
						// Hashtable.Add throws on a code already in the set, so a code repeated
						// within one group stops the conversion.
						htCustomer.Add(dr["CustSupID"].ToString().Trim(),"");
						break;

					case "c":
						DataRow drs=dtSupplier.NewRow();
						drs["Code"]=dr["CustSupID"].ToString().Trim();
						drs["Name"]=dr["CompanyName"];
						dtSupplier.Rows.Add(drs);
						htSupplier.Add(dr["CustSupID"].ToString().Trim(),"");
						break;
				}
			}
		}

		/// <summary>
		/// Turns each transaction line into one row of dtLedgerMutation, combining it with its
		/// transaction and journal. When the file has no transaction table, the result is an empty
		/// table with these columns.
		/// </summary>
		private void CorrectMutations()
		{
			dtLedgerMutation = new System.Data.DataTable();
			dtLedgerMutation.Columns.Add("LedgerCode");
			dtLedgerMutation.Columns.Add("JournalEntryNumber");
			dtLedgerMutation.Columns.Add("JournalCode");
			dtLedgerMutation.Columns.Add("FinancialYear", System.Type.GetType("System.Int32"));
			dtLedgerMutation.Columns.Add("FinancialPeriod", System.Type.GetType("System.Int32"));
			dtLedgerMutation.Columns.Add("Date");
			dtLedgerMutation.Columns.Add("SupplierCode");
			dtLedgerMutation.Columns.Add("CustomerCode");
			dtLedgerMutation.Columns.Add("CostCenterCode");
			dtLedgerMutation.Columns.Add("CostTypeCode");
			dtLedgerMutation.Columns.Add("Amount", System.Type.GetType("System.Decimal"));
			dtLedgerMutation.Columns.Add("DebitAmount", System.Type.GetType("System.Decimal"));
			dtLedgerMutation.Columns.Add("CreditAmount", System.Type.GetType("System.Decimal"));
			dtLedgerMutation.Columns.Add("Description");
			dtLedgerMutation.Columns.Add("VATcode");
			dtLedgerMutation.Columns.Add("VATamount", System.Type.GetType("System.Decimal"));
			if(!ds.Tables.Contains("transaction"))
			{
				return;
			}
			// Suspends notifications, index upkeep and constraint checks while rows are added,
			// until EndLoadData at the end.
			dtLedgerMutation.BeginLoadData();
			foreach(DataRow drTransaction in ds.Tables["transaction"].Rows)
			{
				// Relation names come from the nesting that ReadXml inferred. The journal parent
				// supplies the renamed Code column.
				DataRow dr = drTransaction.GetParentRow("journal_Transaction");
				DataRow[] transactionLines = drTransaction.GetChildRows("transaction_line");
				for(int i = transactionLines.GetLowerBound(0); i <= transactionLines.GetUpperBound(0); ++i)
				{
					DataRow drLines = dtLedgerMutation.NewRow();
					DataRow oTransactionLine = transactionLines[i];
					drLines["LedgerCode"] = oTransactionLine["AccountID"];
					drLines["JournalEntryNumber"] = drTransaction["TransactionID"];
					drLines["JournalCode"] = dr["Code"];
					drLines["FinancialYear"] = FinancialYear;
					// An empty period is written back into the source row as 0, so every line of
					// that transaction gets period 0.
					if(drTransaction["period"].ToString() == "")
					{
						drTransaction["period"] = 0;
					}
					if(Software == SoftwareType.Adp)
					{
						string myString = drTransaction["period"].ToString();
						// A value such as "24.06" becomes "06", which the Int32 column then stores
						// as 6.
						if(myString.Length > 3 && myString.Substring(2,1) == ".")
						{
							drTransaction["period"] = myString.Substring(3,2);
						}
					}
					try
					{
						// A value that does not convert to Int32 throws and is ignored, leaving
						// FinancialPeriod null.
						drLines["FinancialPeriod"] = drTransaction["period"];
					}
					catch{}
					if(Software == SoftwareType.AcceptFin ||Software == SoftwareType.AGP109)
					{
						drLines["Date"] = oTransactionLine["effectiveDate"];
					}
					else
					{
						try
						{
							drLines["Date"] = drTransaction["transactionDate"];
						}
						catch
						{
							// When the transactionDate column is missing, the line is dated 1
							// January of the fiscal year.
							drLines["Date"] = new DateTime(FinancialYear, 1, 1);
						}
					}
					drLines["Date"] = Global.DateToConnectorFormat(drLines["Date"].ToString());
					if(Software == SoftwareType.AGP109 || Software == SoftwareType.Cash)
					{
						try
						{
							// For these types the period is replaced by the month of the converted
							// date. When parsing fails, the period set above is kept.
							int month = DateTime.Parse(drLines["Date"].ToString()).Month;
							drLines["FinancialPeriod"] = month;
						}
						catch{}
					}
					if(Software == SoftwareType.NTF)
					{
						string period = drTransaction["Period"].ToString();
						if(period.Length > 2)
						{
							// Longer values use the two characters from index 2, so "0407" gives
							// period 7. Shorter values are parsed whole.
							int intPeriod = int.Parse(drTransaction["Period"].ToString().Substring(2,2));
							drLines["FinancialPeriod"] = intPeriod;
						}
						else
						{
							int intPeriod = int.Parse(drTransaction["Period"].ToString());
							drLines["FinancialPeriod"] = intPeriod;
						}
						
					}
					if(Software==SoftwareType.ExactGlobe2003)
					{
						string custSupID = ConvertExactGlobe2003CusSupID(oTransactionLine["CustSupID"].ToString());
						// The normalised code is written back into the source line, so the
						// customer lookup below sees it.
						oTransactionLine["CustSupID"]=custSupID;
					}
					if(oTransactionLine.Table.Columns.Contains("CustSupID"))
					{
						// A code not in the customer set is treated as a supplier, and an empty
						// code ends up as an empty SupplierCode.
						if(this.htCustomer.ContainsKey(oTransactionLine["CustSupID"].ToString().Trim()))
						{
							drLines["CustomerCode"]=oTransactionLine["CustSupID"].ToString().Trim();
						}
						else
						{				
							drLines["SupplierCode"]=oTransactionLine["CustSupID"].ToString().Trim();
						}
					}
					if(Software == SoftwareType.Adrecla10)
					{
						drLines["SupplierCode"] = "";
						drLines["CustomerCode"] = "";
					}
					try
					{
						// A missing costDesc or productDesc column throws and is ignored, leaving
						// the field null.
						drLines["CostCenterCode"] = oTransactionLine["costDesc"];
					}
					catch{}
					try
					{
						drLines["CostTypeCode"] = oTransactionLine["productDesc"];
					}
					catch{}
					
					drLines["Amount"]=0;
					bDebit = MkNumeric(oTransactionLine["debitamount"].ToString());
					bCredit = MkNumeric(oTransactionLine["creditamount"].ToString());
					

					// Debit is positive and credit negative. If both are non-zero, the credit wins
					// for Amount while both amount columns stay filled. For example, credit 25.50
					// gives Amount -25.50, CreditAmount 25.50 and a null DebitAmount.
					if (bDebit != 0)
					{
						drLines["Amount"]=bDebit;
						drLines["DebitAmount"]=bDebit;
					}
					if (bCredit != 0)
					{
						drLines["Amount"]=bCredit * -1;
						drLines["CreditAmount"]=bCredit;
					}
					if(Software == SoftwareType.NTF)
					{
						drLines["Description"] = drTransaction["description"];
					}
					else
					{
						drLines["Description"] = oTransactionLine["description"];
					}
					
					string TempVat="";
					decimal TempVatAmount=0;
					DataRow[] VatLines=oTransactionLine.GetChildRows("line_vat");
					// An upper bound of 0 or more means the line has at least one VAT child.
					if(VatLines.GetUpperBound(0)>=0)
					{
						for(int j=VatLines.GetLowerBound(0);j<=VatLines.GetUpperBound(0);++j)
						{
							DataRow VatLine=VatLines[j];
							// A VAT code is kept only when there is exactly one VAT line, and
							// never for one software type. Amounts are summed across all VAT
							// lines: 21.00 and 9.00 give code "" and amount 30.00.
							if(VatLines.GetUpperBound(0)==0 && Software != SoftwareType.Mamut)
							{
								TempVat=VatLine["VatCode"].ToString();
							}
							try
							{
								// Each amount gets the same dot-to-comma swap as MkNumeric. An
								// amount that fails to parse is skipped and adds nothing to the
								// sum.
								TempVatAmount=TempVatAmount + CorrAuditFile.ParseCommaDecimal(VatLine["VatAmount"].ToString().Replace(".",","));
							}
							catch{}
						}
					}
					drLines["VATcode"]=TempVat;
					drLines["VATamount"]=TempVatAmount;

					dtLedgerMutation.Rows.Add(drLines);
				}
			}
			dtLedgerMutation.EndLoadData();
		}
		private decimal MkNumeric(string bedrag)
		{
			decimal Temp=0;
			try
			{
				// The dot is swapped for a comma, which is read as the decimal separator whatever
				// the culture. Text that cannot be parsed yields 0.
				Temp = CorrAuditFile.ParseCommaDecimal(bedrag.ToString().Replace(".",","));
			}
			catch{}
			return Temp;
		}

		/// <summary>
		/// Filters one mutation row by period when FinancialPeriodFrom is 0 or more; the default of
		/// -1 turns filtering off. Both bounds must be set, because with Till left at -1 every row
		/// falls outside.
		/// </summary>
		public System.Data.DataRow CorrectMutation(System.Data.DataRow dr)
		{
			if(FinancialPeriodFrom>=0)
			{
				int TempPeriod=99;
				try
				{
					// An unparsable period shows a message box and keeps 99, so the row is deleted
					// unless the range includes 99.
					TempPeriod=int.Parse(dr["FinancialPeriod"].ToString());
				}
				catch
				{
					Global.MsgBox("Error");
				}
				if(TempPeriod<FinancialPeriodFrom || TempPeriod > FinancialPeriodTill)
				{
					// With From 1 and Till 3, a row with period 5 is deleted here. A row added and
					// never accepted leaves its table when deleted, and the row is still returned
					// to the caller.
					dr.Delete();
				}
			}
			return dr;
		}
		/// <summary>
		/// Finds the stored form of a code whose leading zeros differ. Zeros after the first
		/// character are stripped, and then zero to seven zeros are tried after that character
		/// until the code is found in either set. For example, "D00042" is tried as "D42", "D042"
		/// and then "D0042". When nothing matches after eight tries, the input is returned
		/// unchanged.
		/// </summary>
		public string ConvertExactGlobe2003CusSupID(string TempDebCred)
		{
			// An empty code is returned at once, since Substring(0,1) would throw on it.
			if(TempDebCred=="")
			{
				return TempDebCred;
			}
			string FirstLetter=TempDebCred.Substring(0,1);
			string remainder=TempDebCred.Substring(1);
			string TempCounter1=remainder.TrimStart(new char[1]{'0'});
			string TempCounter2=FirstLetter + TempCounter1;

			for(int idx=0; idx < 8 ;++idx)
			{
				if (this.htCustomer.ContainsKey(TempCounter2.ToString().Trim()))
				{
					return TempCounter2.ToString().Trim();
				}
				if (this.htSupplier.ContainsKey(TempCounter2.ToString().Trim()))
				{
					return TempCounter2.ToString().Trim();
				}
				string x=TempCounter2.Substring(0,1) +"0"+ TempCounter2.Substring(1);
				TempCounter2=x;
			}
			return TempDebCred;
		}
		public string GetPlugSpecificMessage()
		{
			// Returns the text that Global.TL gives for key 10084.
			return Global.TL("10084");
		}
		/// <summary>
		/// Returns header info
		/// </summary>
		public System.Data.DataRow HeaderInfo
		{ 
			get
			{
				// The first header row of the loaded file. Before any load, ds has no header table
				// and this throws.
				return ds.Tables["header"].Rows[0];
			}
		}
	}
}
