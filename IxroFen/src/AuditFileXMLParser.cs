/*
 * Converts an XML audit file into ASCII text files in the application's temporary folder: ledger
 * accounts, customers, suppliers, journals, ledger mutations and VAT codes, plus cost centres,
 * cost types and customer and supplier sub-ledger mutations for the 3.0 layout.
 * ParseXMLFileAndCreateCSVFiles opens the source through OpenAuditFile, which may substitute a
 * cleaned .corr copy, and walks it with one shared forward-only XmlTextReader. It hands top-level
 * elements to Do* readers, and most of them read up to their own end tag, fill a reused record
 * object, pass it to the CorrectAuditFile object and write one line. The header must come first,
 * because DoReadHeader sets the version flag and picks the product-specific correction object
 * through SetSoftwareType. The 3.0 output files are opened according to Auditfileversion30 before
 * the header is read, so the flag must be set beforehand, for example by GetHeader on the same
 * instance.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Collections;

namespace IxroFen {

	public class AuditFileXMLParser {

		/// <summary>
		/// Product families recognised by SetSoftwareType, which stores one of them in
		/// Header.Software together with the matching correction class. AGP108 and AGP109 come from
		/// the same product prefix and are told apart by ProductVersion.
		/// </summary>
		public enum enmSoftwareType {
			NotSet, King, Multivers, Muis, AccountView, CTB_BMS, Unknown, AcceptFin,
			AFAS, ADFAS, MKG, ExactFinancials, FIS2000, Adrecla10, TriaFin4, Reeleezee,
			AGP108, Tradium, AGP109, Profit2005, FMS7, Axapta30, VakWare, MicroStar, NavAttain, 
			Cash,ExactGlobe2003, DavBus, ExactOnline, VemaSoft, Minox, NavFin, Mamut,
			Twinfield,AgroIT, FinSys, Adp, Syn , MKBoek, NTF, SyntessAtrium,Minipak,Davilex,
			iProfit, EntreeF, Informer, Pluriform, ComplBoekhouden, Product, Metacom, Exquise, SAP,
			SnelStart, dgeDetailhandel
		}

		public const string q =  "\"";
        public const string c = ";";

		/// <summary>
		/// The single forward-only reader shared by every Do* method. Each method moves it forward
		/// and leaves it where the caller's next Read continues, so nothing may rewind or reopen it
		/// while a parse is running.
		/// </summary>
		private XmlTextReader		Reader					= null;


		/// <summary>
		/// Reused record buffers: most record methods call Init or InitLine on one of these, fill
		/// it from the XML, hand it to CorrectAuditFile and write it. A record's values therefore
		/// live only until the next record of the same kind starts.
		/// </summary>
		private CustomerSupplier	CustomerSupplier		= null;
		private HeaderInfo			Header					= null;

		private GeneralLedger		GeneralLedger			= null;
		private Journal				Journal					= null;
		private LedgerMutation		LedgerMutation			= null;
		private Vatcode				Vatcode					= null;

		private CostCenter			CostCenter				= null;
		private CostType			CostType				= null;
		private CustomerMutation	CustomerMutation		= null;
		private SupplierMutation	SupplierMutation		= null;


		/// <summary>
		/// Date and description of the current 3.0 opening balance, cleared when an openingBalance
		/// element starts. The obLine and obSbLine readers copy them into their lines, so opBalDate
		/// and opBalDesc have to appear before those lines to take effect.
		/// </summary>
		private string				OpeningBalanceDate		= "";
		private string				OpeningBalanceDesc		= "";

		/// <summary>
		/// Output writers, opened by ParseXMLFileAndCreateCSVFiles through OpenFile and closed at
		/// its end. The cost centre, cost type and sub-ledger mutation writers are opened only when
		/// Auditfileversion30 is true before the parse begins.
		/// </summary>
		private StreamWriter		swCust					= null;
		private StreamWriter		swSup					= null;
		private StreamWriter		swGeneralLedger			= null;
		private StreamWriter		swJournal				= null;
		private StreamWriter		swVatcode				= null;
        private StreamWriter		swledgerMutations 		= null;
		private StreamWriter		swCostCenter			= null;
		private StreamWriter		swCostType				= null;
		private StreamWriter		swSupplierMutation		= null;
		private StreamWriter		swCustomerMutation		= null;

		private frmAuditFileXMLProgress	fProgress			= null;
		/// <summary>
		/// Lines of the current 2.0 transaction. The buffer is cleared at each transaction start,
		/// and its lines are written only once the transaction's own fields are known.
		/// </summary>
		private LedgerMutations		LedgerMutations			= new LedgerMutations();

		/// <summary>
		/// Type and description of the current opening-balance sub-ledger block. Its obSbLine lines
		/// use them for the customer/supplier split and as a fallback description.
		/// </summary>
		private string				obSubLedgerType			= "";
		private string				obSubLedgerDesc			= "";

		/// <summary>
		/// Controls the single U4A journal row written for opening balances. It starts true and is
		/// only ever set to false, so on one parser instance the first opening-balance line of any
		/// parse writes the row and no later line does.
		/// </summary>
		private bool				U4A_First				= true;
		/// <summary>
		/// A Windows Forms timer whose Tick only runs when messages are pumped. Here that happens
		/// through Application.DoEvents, so the progress labels refresh only while UpdateProgress
		/// keeps pumping.
		/// </summary>
		private Timer				ProcessTimer			= null;

		/// <summary>
		/// Counts the XmlExceptions caught in ReadElementValue.
		/// </summary>
		private int					ErrorNrs				= 0;
		private int					NumberErrors			= 0;
		private int					NumberErrorsNonFatal	= 0;
		/// <summary>
		/// Call counter for UpdateProgress, which pumps messages and sets it back to 0 once it
		/// passes 500.
		/// </summary>
		private int					Count					= 0;
		/// <summary>
		/// Set the first time a transaction arrives without a journal ID, so the warning appears at
		/// most once per parser instance. It is not reset between parses.
		/// </summary>
		private bool				SeqWarning				= false;

		/// <summary>
		/// Product-specific correction object chosen by SetSoftwareType from the header. The record
		/// readers call it before writing, so the header has to be parsed before any record.
		/// </summary>
		public CorrAuditFile		CorrectAuditFile		= null;
		/// <summary>
		/// Number of 2.0 lines in which at least one amount was replaced by 0. The parse reports it
		/// and resets it at the end.
		/// </summary>
		private int					iCorrections			= 0;
		/// <summary>
		/// True when TestAndCorrAuditfile wrote a .corr copy, which the parse deletes at its end.
		/// </summary>
		private bool				bCorrected				= false;
		private string				_SelectedXafVersion;

		/// <summary>
		/// Lookup tables for 3.0 basics, one per basic type, keyed by basicID with the description
		/// as value. They are created at the start of a parse and set to null at its end, so they
		/// hold data only during a parse.
		/// </summary>
		public Hashtable			ht01					;
		public Hashtable			ht02					;
		public Hashtable			ht03					;
		public Hashtable			ht04					;
		public Hashtable			ht12					;
		public Hashtable			ht23					;
		public Hashtable			ht29					;
		/// <summary>
		/// Maps journal ID plus transaction number to a two-digit period followed by the
		/// transaction date. It is filled from 3.0 transactions and read by sub-ledger lines to get
		/// their period and entry date.
		/// </summary>
		public Hashtable			htTransaction			;

		/// <summary>
		/// Inclusive range of periods kept for transaction lines; a negative FinancialPeriodFrom
		/// turns the check off. Example: with 1 and 12, a line with period 13 is dropped.
		/// </summary>
		public int					FinancialPeriodFrom				= 1;
		public int					FinancialPeriodTill				= 99;
		/// <summary>
		/// Chooses between the 3.0 and 2.0 element layouts. DoReadHeader sets it from
		/// AuditFileVersion, but ParseXMLFileAndCreateCSVFiles reads it to open the 3.0 output
		/// files before the header is parsed, so it must already hold the right value.
		/// </summary>
		public bool					Auditfileversion30				= false;
        //***********************************************
        // Constructor
        //***********************************************
		public AuditFileXMLParser(int financialPeriodFrom, int financialPeriodTill) {

			// Stores the period range that the transaction line filters in DoReadTrLine30 and
			// DoReadTransaction use.
			FinancialPeriodFrom = financialPeriodFrom;
			FinancialPeriodTill = financialPeriodTill;

		}
		//***********************************************
		// GetHeader
		//***********************************************
		public HeaderInfo GetHeader(string XMLFileName) {

			// Reads only as far as the header: the loop stops at the first header element, so the
			// rest of the file is not parsed. DoReadHeader also sets Auditfileversion30, and the
			// later full parse on this instance depends on that flag.
			Header = new HeaderInfo();
			StreamReader				sr;


			// May open a .corr copy made by TestAndCorrAuditfile. This method leaves that copy on
			// disk; only the full parse deletes it.
			sr		= OpenAuditFile(XMLFileName);
			Reader  = new XmlTextReader(sr);
			Reader.WhitespaceHandling = WhitespaceHandling.None;
			// With XmlResolver set to null, external resources such as a referenced DTD are not
			// fetched.
			Reader.XmlResolver = null;

			while (Reader.Read()) {

				if (Reader.IsStartElement()) {
					
					if (Reader.Name.ToLower() == "header") {
						DoReadHeader();
						break;
					}

				}

			} 


			Reader.Close();
			Reader = null;
			sr.Close();
			sr = null;

			// An empty ProductID makes the caller get null instead of a header. This happens, for
			// example, when productID was an empty element, for which ReadElementValue returns an
			// empty string.
			if (Header.ProductID == "") 
				return null;
			else
				return Header;

		}
		//***********************************************
		// 
		//***********************************************
		public StreamReader OpenAuditFile(string xmlFileName) {

			// Runs the text clean-up first, so everything below works on either the original name
			// or the .corr name it returns.
			xmlFileName = TestAndCorrAuditfile(xmlFileName);
						
			//Open file
			FileInfo	fi				= new FileInfo(xmlFileName);
			long		filesize		= fi.Length;
			fi							= null;

			FileStream	fs				= new FileStream(  xmlFileName, FileMode.Open, FileAccess.Read);
            BinaryReader br				= new BinaryReader( fs);
			br.BaseStream.Seek(0, SeekOrigin.Begin);

			string		head			= "";
   
			// Only the first 2000 characters are scanned for the XML declaration, or fewer when
			// the file is shorter. The byte length from FileInfo caps the count.
			long		len				= 2000; //2K
			if (filesize < len) len		= filesize;

			// BinaryReader decodes UTF-8 by default, so each ReadChar returns one character and a
			// UTF-8 byte-order mark comes back as U+FEFF.
			for (int i=1; i<=len; i++) {
				head = head + br.ReadChar();
			}

			br.Close();
			fs.Close();


			//Test BOM
			int indexxml			= head.IndexOf("<?xml "); 
			StreamReader reader		= null;
			
			// With no declaration in the scanned part, the file is handed over from its first
			// character.
			if (indexxml == -1) {
				reader		= new StreamReader(xmlFileName);
				return (reader);
			}

			reader			= new StreamReader(xmlFileName);

			// The StreamReader already skips a byte-order mark, so a decoded mark is not counted.
			if (indexxml > 0 && head[0] == '\uFEFF') indexxml--;
			// Anything before "<?xml" (for example stray text) is
			// consumed here. The XML reader then sees the declaration as the very first content,
			// as XML requires.
			if (indexxml > 0) {
				// Worked case: a head of "ab<?xml ..." gives indexxml 2, so two characters are
				// read and discarded before the reader is returned.
				char[] cs = new char[indexxml];
				reader.Read(cs,0,indexxml);
			}
			return (reader);
 
		}
		//***********************************************
		// 
		//***********************************************
		public string TestAndCorrAuditfile(string xmlFileName) {

			// Decides from the first 2000 characters whether a rewrite is needed. bCorrected tells
			// the parse whether there is a .corr file to delete afterwards.
			bCorrected = false;
			//Open file
			FileInfo	fi				= new FileInfo(xmlFileName);
			long		filesize		= fi.Length;
			fi							= null;

			FileStream	fs				= new FileStream(  xmlFileName, FileMode.Open, FileAccess.Read);
            BinaryReader br				= new BinaryReader( fs);
			br.BaseStream.Seek(0, SeekOrigin.Begin);

			string		head			= "";
   
			long		len				= 2000; //2K
			if (filesize < len) len		= filesize;

			for (int i=1; i<=len; i++) {
				head = head + br.ReadChar();
			}

			br.Close();
			fs.Close();

			// Looks for a header start tag preceded by a space, which marks an indented header
			// element.
			int indexHeader			= head.ToLower().IndexOf(" <header");
			//Test if unused empty lines exists
			string head2			= head.Replace("\r\n\r\n", "\r\n"); //Empty lines...
			// When this marker is the only trigger, neither edit below applies and the content is
			// copied unchanged to the .corr file.
			int indexExactOnline	= head.ToLower().IndexOf(">exact online<");
			
			if (head == head2
				&& indexHeader == -1
				&& indexExactOnline == -1) {
				return xmlFileName;
			}

			// The whole file is loaded into memory for the edits.
			StreamReader	sr				= new StreamReader(xmlFileName);
			string			xmlfile			= sr.ReadToEnd();
			sr.Close();

			string strTemp					= "";
			if (head != head2) {
				// String.Replace does not rescan its own output, so one pass halves each run of
				// blank lines. Three CRLFs in a row become two, not one.
				strTemp		= xmlfile.Replace("\r\n\r\n", "\r\n"); //Empty lines...
				xmlfile		= strTemp;
			}

			if (indexHeader !=-1) {
				indexHeader		= xmlfile.ToLower().IndexOf(" <header");
				int n			= indexHeader;
				// Walks back over the spaces before the tag. Example: CRLF, three spaces, then
				// <header. indexHeader points at the third space and n stops right after the LF,
				// so the cut keeps CRLF, one space and the tag, removing two spaces.
				while (xmlfile.Substring(n-1, 1) == " ") {
					n--;
				}
				// The index is taken again from xmlfile, which may already be shorter after the
				// blank-line pass above.
				strTemp = xmlfile.Substring(0, n) + xmlfile.Substring(indexHeader, xmlfile.Length - indexHeader);
				xmlfile = strTemp;
			}
            //Save file
			StreamWriter sw			= new StreamWriter(xmlFileName + ".corr");
			sw.Write(xmlfile);
			sw.Close(); 
			   
			// Marks the copy for deletion by ParseXMLFileAndCreateCSVFiles. The returned name is
			// the one the caller must open.
			bCorrected				= true;
			return (xmlFileName + ".corr");

		}
		//***********************************************
		// ParseXMLFileAndCreateCSVFiles
		//***********************************************
		public HeaderInfo ParseXMLFileAndCreateCSVFiles(string XMLFileName) {

            // Runs the full conversion. It shows a progress form, opens the output files with
            // their header rows, reads the file with the 2.0 or 3.0 dispatcher, then closes
            // everything and reports corrections. It returns the Header that DoReadHeader built
            // during this pass.
            fProgress				= new frmAuditFileXMLProgress();
            fProgress.Show();

			StreamReader				sr;


			sr						= OpenAuditFile(XMLFileName);

			Reader					= new XmlTextReader(sr);
			Reader.WhitespaceHandling = WhitespaceHandling.None;
			Reader.XmlResolver		= null;
			this.GeneralLedger		= new GeneralLedger();
			// OpenFile deletes any earlier file of that name in the temporary folder, so each
			// parse starts with empty outputs.
			swGeneralLedger			= OpenFile("GeneralLedger.txt");
			swGeneralLedger.WriteLine(this.GeneralLedger.GetHeader());

			this.CustomerSupplier	= new CustomerSupplier();
			swCust					= OpenFile("Customers.txt");
			swCust.WriteLine(this.CustomerSupplier.GetHeader());

			// Suppliers use the same column layout as customers, so both files get
			// CustomerSupplier's header row.
			swSup					= OpenFile("Suppliers.txt");
			swSup.WriteLine(this.CustomerSupplier.GetHeader());

			this.Journal			= new Journal();
			swJournal				= OpenFile("Journal.txt");
			swJournal.WriteLine(this.Journal.GetHeader());

			// These four writers exist only for 3.0. The basics and sub-ledger readers that write
			// to them are reached only from the 3.0 dispatcher.
			if (Auditfileversion30) {
				this.CostCenter			= new CostCenter();
				swCostCenter			= OpenFile("Costcenter.txt");
				swCostCenter.WriteLine(this.CostCenter.GetHeader());

				this.CostType			= new CostType();
				swCostType				= OpenFile("CostType.txt");
				swCostType.WriteLine(this.CostType.GetHeader());

				this.CustomerMutation	= new CustomerMutation();
				swCustomerMutation		= OpenFile("CustomerMutation.txt");
				swCustomerMutation.WriteLine(this.CustomerMutation.GetHeader());

				this.SupplierMutation	= new SupplierMutation();
				swSupplierMutation		= OpenFile("SupplierMutation.txt");
				swSupplierMutation.WriteLine(this.SupplierMutation.GetHeader());

			}



			this.Vatcode			= new Vatcode();
			swVatcode				= OpenFile("Vatcode.txt");
			swVatcode.WriteLine(this.Vatcode.GetHeader());

			this.LedgerMutation		= new LedgerMutation();
			swledgerMutations		= OpenFile("LedgerMutations.txt");
			swledgerMutations.WriteLine(this.LedgerMutation.GetHeader());

			// Fresh tables for each parse. A repeated basicID within one basic type makes
			// Hashtable.Add throw, and DoReadBasic30 does not catch that.
			ht01					= new Hashtable();
			ht02					= new Hashtable();
			ht03					= new Hashtable();
			ht04					= new Hashtable();
			ht12					= new Hashtable();
			ht23					= new Hashtable();
			ht29					= new Hashtable();
			htTransaction			= new Hashtable();


			// Ticks every 1000 ms, but only when messages are processed, which happens inside
			// UpdateProgress.
			ProcessTimer				= new Timer();
			ProcessTimer.Tick			+= new EventHandler(ProcessTimerUpdate);
			ProcessTimer.Interval		= 1000; 
			ProcessTimer.Enabled		= true;
			ProcessTimer.Start();
			iCorrections				= 0;

			// Pumps messages once so the progress form paints before the long read loop starts.
			Application.DoEvents();
			fProgress.Cursor			= Cursors.WaitCursor;

			// The 2.0 dispatcher reacts only to record-level elements. Each handler consumes its
			// element up to the end tag, so names nested inside a record never reach this switch.
			if (!Auditfileversion30) {
				
				while (Reader.Read()) {

					if (Reader.IsStartElement()) {

						switch (Reader.Name.ToLower()) {

							case "header":
								DoReadHeader();
								break;

							case "ledgeraccount":
								DoReadGeneralLedger();
								break;

							case "customersupplier":
								DoReadCustomersSuppliers();
								break;

							case "journal":
								DoReadJournal();
								break;

						} //switch

					}	

				}
			}
			else {


				// The 3.0 dispatcher. Transactions have to come before subledgers, because
				// sub-ledger lines take their period and date from htTransaction, which
				// DoReadTransaction30 fills.
				while (Reader.Read()) {

					if (Reader.IsStartElement()) {
						switch (Reader.Name.ToLower()) {

							case "header":
								System.Console.WriteLine("Process Header");
								DoReadHeader();
								break;

							case "basics":
							System.Console.WriteLine("Process Basics");
								DoReadBasics30();
								break;

							case "generalledger":
							System.Console.WriteLine("Process General Ledger");
								DoReadGeneralLedger30();
								break;
							case "vatcodes":
							System.Console.WriteLine("VAT Codes");
								DoReadVatCodes30();
								break;

							case "periods":
							System.Console.WriteLine("Process Periods");
							DoReadPeriods30();
								break;

							case "openingbalance":
							System.Console.WriteLine("Process Opening Balance");
								DoReadOpeningBalance30();
								break;

							case "transactions":
							System.Console.WriteLine("Process Transactions");
								DoReadTransactions30();
								break;

							case "subledgers":
							System.Console.WriteLine("Process Subledgers");
								DoReadSubledgers30();
								break;

							case "customerssuppliers":
							System.Console.WriteLine("Process Customers/suppliers");
								DoReadCustomerSuppliers30();
								break;

						} //switch

					}	

				}

			} //else


			Reader.Close();


			sr.Close();
			
			// Closing the writers flushes their buffered lines to disk.
			swCust.Close();
			swSup.Close();
			swGeneralLedger.Close();
			swledgerMutations.Close();
			swJournal.Close();
			swVatcode.Close();

			if (Auditfileversion30) {
				swCostCenter.Close();
				swCostType.Close();
				swCustomerMutation.Close();
				swSupplierMutation.Close();
			}

			ProcessTimer.Stop();
			fProgress.Close();
			fProgress.Cursor		= Cursors.Default;

			// The lookup tables are dropped after each parse, so outside code sees null between
			// parses.
			ht01					= null;
			ht02					= null;
			ht03					= null;
			ht04					= null;
			ht12					= null;
			ht23					= null;
			ht29					= null;
			htTransaction			= null;
			// XMLFileName is still the caller's name, so adding the .corr suffix rebuilds the path
			// of the copy.
			if (bCorrected) {
				File.Delete(XMLFileName + ".corr");
			}
			// One summary message carries the number of 2.0 lines whose amounts were replaced by
			// 0. The counter is then cleared for the next parse.
			if (iCorrections != 0) {
				Global.MsgBox("10204", iCorrections.ToString());
				iCorrections = 0;
			}
		

			return Header;
		} //ParseXMLFileAndCreateCSVFiles
		//***********************************************
		// ProcessTimerUpdate
		//***********************************************
		private void ProcessTimerUpdate(Object sender, EventArgs eArgs) {
			// Runs on the UI thread through the timer and copies the counters that the readers
			// increment on Header into the progress labels.
			fProgress.lblJournals.Text			= Header.NrJournal.ToString();
			fProgress.lblCustomers.Text			= Header.NrCustomers.ToString();
			fProgress.lblSuppliers.Text			= Header.NrSuppliers.ToString();
			fProgress.lblGeneralLedger.Text		= Header.NrGeneralLedger.ToString();
			fProgress.lblLedgerMutations.Text	= Header.NrLedgerMutations.ToString();          
			fProgress.lblCostCenter.Text		= Header.NrCostCenter.ToString();
			fProgress.lblCostType.Text			= Header.NrCostType.ToString();
		}
		//***********************************************
		// SetSoftwareType
		//***********************************************
		private void SetSoftwareType() {
			// Starts from the base CorrAuditFile, which stays in place when no product prefix
			// matches.
			CorrectAuditFile			= new CorrAuditFile();

			// Matching is a case-insensitive prefix test on the product ID, and the first match
			// returns. A more specific prefix therefore has to be tested before a shorter one that
			// also matches it.
			string SW				= Header.ProductID.ToLower();
			// AuditfileSupported is "Y" unless no branch matches, in which case it ends as "N".
			// AuditfileTag keeps the product ID with its original case.
			Global.AuditfileSupported = "Y";
            Global.AuditfileTag = Header.ProductID;
			// For the 3.0 layout only the Multivers prefix is recognised. Every other product is
			// marked unsupported and keeps the base corrections.
			if (Auditfileversion30) {

				if (SW.StartsWith("unit 4 multivers")) {
					Header.Software			= enmSoftwareType.Multivers;
					CorrectAuditFile		= new CorrAuditFileMultiVers();
				}
				else {
					Global.AuditfileSupported = "N";
				}
				return;
			}


			if (SW.StartsWith("king")) {
				Header.Software			= enmSoftwareType.King;
				CorrectAuditFile		= new CorrAuditFileKing();
				return;
			}

			if (SW.StartsWith("multivers")) {
				Header.Software			= enmSoftwareType.Multivers;
				CorrectAuditFile		= new CorrAuditFileMultiVers();
				return;
			}

			if (SW.StartsWith("imuis")) {
				Header.Software			= enmSoftwareType.Muis;
				CorrectAuditFile		= new CorrAuditFileMuis();
				return;
			}

			if (SW.StartsWith("accountview")) {
				Header.Software				= enmSoftwareType.AccountView;
				CorrectAuditFile			= new CorrAuditFileAccountView();
				return;
			}

			if (SW.StartsWith("ctb")) {
				Header.Software				= enmSoftwareType.CTB_BMS;
				CorrectAuditFile			= new CorrAuditFileCTB_BMS();
				return;
			}

			if (SW.StartsWith("accept")) {
				Header.Software				= enmSoftwareType.AcceptFin;
				CorrectAuditFile			= new CorrAuditFileAcceptFin();
				return;
			}

			if (SW.StartsWith("afas")) {
				Header.Software				= enmSoftwareType.AFAS;
				CorrectAuditFile			= new CorrAuditFileAFAS();
				return;
			}

			if (SW.StartsWith("adfas")) {
				Header.Software				= enmSoftwareType.ADFAS;
				CorrectAuditFile			= new CorrAuditFileADFAS();
				return;
			}

			if (SW.StartsWith("mkg")) {
				Header.Software				= enmSoftwareType.MKG;
				CorrectAuditFile			= new CorrAuditFileMKG();
				return;
			}

			if (SW.StartsWith("exact financials")) {
				Header.Software				= enmSoftwareType.ExactFinancials;
				CorrectAuditFile			= new CorrAuditFileExactFinancials();
				return;
			}

			if (SW.StartsWith("fis2000")) {
				Header.Software				= enmSoftwareType.FIS2000;
				CorrectAuditFile			= new CorrAuditFileFIS2000();
				return;
			}

			if (SW.StartsWith("adrecla")) {
				Header.Software				= enmSoftwareType.Adrecla10;
				CorrectAuditFile			= new CorrAuditFileAdrecla10();
				return;
			}

			if (SW.StartsWith("triafin4")) {
				Header.Software				= enmSoftwareType.TriaFin4;
				CorrectAuditFile			= new CorrAuditFileTriaFin4();
				return;
			}

			if (SW.StartsWith("reeleezee")) {
				Header.Software				= enmSoftwareType.Reeleezee;
				CorrectAuditFile			= new CorrAuditFileReeleezee();
				return;
			}

			// One prefix covers two correction classes: a ProductVersion of exactly "1.09" selects
			// AGP109, and any other version keeps AGP108.
			if (SW.StartsWith("agp - financieel")) {
				Header.Software				= enmSoftwareType.AGP108;
				if (Header.ProductVersion == "1.09") {
					Header.Software			= enmSoftwareType.AGP109;
					CorrectAuditFile		= new CorrAuditFileAGP109();
				}
				else {
					CorrectAuditFile		= new CorrAuditFileAGP108();
				}
				return;
			}

			if (SW.StartsWith("tradium")) {
				Header.Software				= enmSoftwareType.Tradium;
				CorrectAuditFile			= new CorrAuditFileTradium();
				return;
			}

			if (SW.StartsWith("profit")) {
				Header.Software				= enmSoftwareType.Profit2005;
				CorrectAuditFile			= new CorrAuditFileProfit2005();
				return;
			}

			if (SW.StartsWith("fms")) {
				Header.Software				= enmSoftwareType.FMS7;
				CorrectAuditFile			= new CorrAuditFileFMS7();
				return;
			}

			if (SW.StartsWith("microsoft business solutions-axapta")) {
				Header.Software				= enmSoftwareType.Axapta30;
				CorrectAuditFile			= new CorrAuditFileAxapta30();
				return;
			}

			if (SW.StartsWith("vakware")) {
				Header.Software				= enmSoftwareType.VakWare;
				CorrectAuditFile			= new CorrAuditFileVakWare();
				return;
			}

			if (SW.StartsWith("microstar")) {
				Header.Software				= enmSoftwareType.MicroStar;
				CorrectAuditFile			= new CorrAuditFileMicroStar();
				return;
			}

			if (SW.StartsWith("microsoft navision attain")) {
				Header.Software				= enmSoftwareType.NavAttain;
				CorrectAuditFile			= new CorrAuditFileNavAttain();
				return;
			}

			if (SW.StartsWith("cash")) {
				Header.Software				= enmSoftwareType.Cash;
				CorrectAuditFile			= new CorrAuditFileCash();
				return;
			}

			if (SW.StartsWith("exact globe")) {
				Header.Software				= enmSoftwareType.ExactGlobe2003;
				CorrectAuditFile			= new CorrAuditFileExactGlobe2003();
				return;
			}

			// Tested before the plain "davilex" prefix, which would also match it. "davilex
			// business x" ends here, while "davilex account" falls through to the next test.
			if (SW.StartsWith("davilex business")) {
				Header.Software				= enmSoftwareType.DavBus;
				CorrectAuditFile			= new CorrAuditFileDavBus();
				return;
			}

			if (SW.StartsWith("davilex")) {
				Header.Software				= enmSoftwareType.Davilex;
				CorrectAuditFile			= new CorrAuditFileDavilex();
				return;
			}


			if (SW.StartsWith("exact online")) {
				Header.Software				= enmSoftwareType.ExactOnline;
				CorrectAuditFile			= new CorrAuditFileExactOnline();
				return;
			}

			if (SW.StartsWith("vemasoft")) {
				Header.Software				= enmSoftwareType.VemaSoft;
				CorrectAuditFile			= new CorrAuditFileVemaSoft();
				return;
			}

			if (SW.StartsWith("minox")) {
				Header.Software				= enmSoftwareType.Minox;
				CorrectAuditFile			= new CorrAuditFileMinox();
				return;
			}

			if (SW.StartsWith("navision financ")) {
				Header.Software				= enmSoftwareType.NavFin;
				CorrectAuditFile			= new CorrAuditFileNavFin();
				return;
			}

			if (SW.StartsWith("mamut")) {
				Header.Software				= enmSoftwareType.Mamut;
				CorrectAuditFile			= new CorrAuditFileMamut();
				return;
			}

			if (SW.StartsWith("twinfield")) {
				Header.Software				= enmSoftwareType.Twinfield;
				CorrectAuditFile			= new CorrAuditFileTwinfield();
				return;
			}

			if (SW.StartsWith("agro it")) {
				Header.Software				= enmSoftwareType.AgroIT;
				CorrectAuditFile			= new CorrAuditFileAgroIT();
				return;
			}

			if (SW.StartsWith("lodder applicaties - finsys")) {
				Header.Software				= enmSoftwareType.FinSys;
				CorrectAuditFile			= new CorrAuditFileFinSys();
				return;
			}

			if (SW.StartsWith("adp dealer")) {
				Header.Software				= enmSoftwareType.Adp;
				CorrectAuditFile			= new CorrAuditFileAdp();
				return;
			}

			if (SW.StartsWith("synergie financ")) {
				Header.Software				= enmSoftwareType.Syn;
				CorrectAuditFile			= new CorrAuditFileSyn();
				return;
			}

			if (SW.StartsWith("mkboek")) {
				Header.Software				= enmSoftwareType.MKBoek;
				CorrectAuditFile			= new CorrAuditFileMKBoek();
				return;
			}

			if (SW.StartsWith("ntf")) {
				Header.Software				= enmSoftwareType.NTF;
				CorrectAuditFile			= new CorrAuditFileNTF();
				return;
			}

			if (SW.StartsWith("syntess atrium")) {
				Header.Software				= enmSoftwareType.SyntessAtrium;
				CorrectAuditFile			= new CorrAuditFileSyntessAtrium();
				return;
			}

			if (SW.StartsWith("minipak")) {
				Header.Software				= enmSoftwareType.Minipak;
				CorrectAuditFile			= new CorrAuditFileMinipak();
				return;
			}

            if (SW.StartsWith("iprofit"))
            {
                Header.Software         = enmSoftwareType.iProfit;
                CorrectAuditFile        = new CorrAuditFileiProfit();
                return;
            }

            if (SW.StartsWith("entree f"))
            {
                Header.Software = enmSoftwareType.EntreeF;
                CorrectAuditFile = new CorrAuditFileEntreeF();
                return;
            }

            if (SW.StartsWith("informer"))
            {
                Header.Software     = enmSoftwareType.Informer;
                CorrectAuditFile    = new CorrAuditFileInformer();
                return;
            }

            if (SW.StartsWith("pluriform"))
            {
                Header.Software = enmSoftwareType.Pluriform;
                CorrectAuditFile = new CorrAuditFilePluriform();
                return;
            }

            if (SW.StartsWith("compleet bo"))
            {
                Header.Software         = enmSoftwareType.ComplBoekhouden;
                CorrectAuditFile        = new CorrAuditFileComplBoekhouden();
                return;
            }

            if (SW.StartsWith("product"))
            {
                Header.Software     = enmSoftwareType.Product;
                CorrectAuditFile    = new CorrAuditFileProduct();
                return;
            }

            if (SW.StartsWith("metacom"))
            {
                Header.Software     = enmSoftwareType.Metacom;
                CorrectAuditFile    = new CorrAuditFileMetacom();
                return;
            }

            if (SW.StartsWith("exquise"))
            {
                Header.Software     = enmSoftwareType.Exquise;
                CorrectAuditFile    = new CorrAuditFileExquise();
                return;
            }

            if (SW.StartsWith("sap sbo nl"))
            {
                Header.Software     = enmSoftwareType.SAP;
                CorrectAuditFile    = new CorrAuditFileSAP();
                return;
            }

            if (SW.StartsWith("snelstart!boek"))
            {
                Header.Software = enmSoftwareType.SnelStart;
                CorrectAuditFile = new CorrAuditFileSnelStart();
                return;
            }

						if (SW.StartsWith("dgedetailhandel"))
            {
                Header.Software = enmSoftwareType.dgeDetailhandel;
                CorrectAuditFile = new CorrAuditFileDgeDetailhandel();
                return;
            }

			// No prefix matched. Header.Software keeps its previous value and CorrectAuditFile
			// stays the base class.
			Global.AuditfileSupported = "N";
		}

		#region File Header : HeaderInfo GetHeader(string XMLFileName)
		//***********************************************
		// DoReadHeader
		//***********************************************
		private void DoReadHeader() {
			// Maps each known element name to a case number so several spellings can share a
			// branch. Old and new names for the product ID (13, 14) and the product version (15,
			// 16) both work.
			Hashtable hhash				= new Hashtable(24, .5f);
			hhash.Add("curcode",			0);	//oud
			hhash.Add("auditfileversion",	1);	//nieuw
			hhash.Add("companyid",			2);	//nieuw
			hhash.Add("taxregistrationnr",	3);	//nieuw
			hhash.Add("companyname",		4);	//nieuw
			hhash.Add("companyaddress",		5);	//nieuw
			hhash.Add("companycity",		6);	//nieuw
			hhash.Add("companypostalcode",	7);	//nieuw
			hhash.Add("fiscalyear",			8);	//nieuw
			hhash.Add("startdate",			9);	//nieuw
			hhash.Add("enddate",			10);	//nieuw
			hhash.Add("currencycode",		11);	//nieuw
			hhash.Add("datecreated",		12);	//nieuw
			hhash.Add("productid",			13);	//nieuw
			hhash.Add("softwaredesc",		14);	//oud
			hhash.Add("productversion",		15);	//nieuw
			hhash.Add("softwareversion",	16);	//oud

			Header						= new HeaderInfo();

			while (Reader.Read()) {

				// Stops at the closing header tag. Every element inside it is consumed, and
				// unknown ones are read through the default branch.
				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "header")
				{
					break;
				}

				if (Reader.IsStartElement()) {
					string element		= Reader.Name.ToLower();
					// Hashtable returns null for a name it does not hold, and null matches no case
					// label, so such elements go to default.
					switch (hhash[element]) {
						// An old-style curcode element sets the version text to CLAIR3.00.00 and
						// supplies the currency code.
						case 0 :
							Header.AuditFileVersion	= "CLAIR3.00.00";
							Header.CurrencyCode		= ReadElementValue(false);
							break;
						case 1 :
							Header.AuditFileVersion	= ReadElementValue(false);
							break;
						case 2 :
							Header.CompanyID		= ReadElementValue(false);
							break;
						case 3 :
							Header.TaxRegistrationNr= ReadElementValue(false);
							break;
						case 4 :
							Header.CompanyName		= ReadElementValue(false);
							break;
						case 5 :
							Header.CompanyAddress	= ReadElementValue(false);
							break;
						case 6 :
							Header.CompanyCity	    = ReadElementValue(false);
							break;
						case 7 :
							Header.CompanyPostalCode= ReadElementValue(false);
							break;
						case 8 :
							Header.FiscalYear		= ReadElementValue(true); //---->Fatal
							break;
						case 9 :
							Header.StartDate		= ReadElementValue(false);
							break;
						case 10 :
							Header.EndDate			= ReadElementValue(false);
							break;
						case 11 :
							Header.CurrencyCode		= ReadElementValue(false);
							break;
						case 12 :
							Header.DateCreated		= ReadElementValue(false);
							break;
						case 13 :
						case 14 :
							Header.ProductID		= ReadElementValue(true);	//---->Fatal
							break;
						case 15 :
						case 16 :
							Header.ProductVersion	= ReadElementValue(false);
							break;
						default :
							ReadElementValue(false);
							break;
					}

				} //if (isStartElement)
			} //loop

			bool bStop						= false;
			// Only the two exact version texts change the flag, compared without case. Any other
			// text leaves Auditfileversion30 as it was.
			if (Header.AuditFileVersion.ToLower() == "clair3.00.00")
				Auditfileversion30			= true; //******** 3.0
			else if (Header.AuditFileVersion.ToLower() == "clair2.00.00")
				Auditfileversion30			= false;

			// For 3.0, company details follow the header, so the reader keeps going past it to
			// collect them before control returns to the dispatcher.
			if (Auditfileversion30) {

				//Read Name Company
				Reader.MoveToContent();
				while (Reader.Read()) {
					if (Reader.NodeType == XmlNodeType.Element) {
						// Stops on the generalLedger or customersSuppliers start tag, or on the
						// first element after companyName has been read. The element it stops on
						// stays the current node.
						if (Reader.Name.ToLower() == "generalledger" || Reader.Name.ToLower() == "customerssuppliers" || bStop)  {
							break;
						}
					}
					if (Reader.IsStartElement()) {

						switch (Reader.Name.ToLower()) {

							case "companyname":
								bStop				= true;
								Header.CompanyName	= ReadElementValue(false);
								break;

							case "companyident":
								Header.CompanyID	= ReadElementValue(false);
								break;

							case "city":
								// City is taken only when the header did not already supply one.
								if (Header.CompanyCity == "") 
									Header.CompanyCity	= ReadElementValue(false);
								break;

						} //switch

					} //if (isStartElement)
				} //loop
			}
			
			// Product detection runs after the version is known, because the 3.0 branch of
			// SetSoftwareType depends on it. The version flag is then passed on to the chosen
			// correction object.
			SetSoftwareType();	
			CorrectAuditFile.Auditfileversion30 = Auditfileversion30;
		}//DoReadHeader
		#endregion


		//***********************************************
		// DoReadCustomersSuppliers
		//***********************************************
		private void DoReadCustomersSuppliers() {
			// Reads a 2.0 customer/supplier record. Its Type value decides which output file and
			// which CorrectAuditFile table receive it.
			Hashtable hhash				= new Hashtable(24, .5f);
			hhash.Add("streetaddress"			, 0);
			hhash.Add("postaladdress"			, 1);
			hhash.Add("custsupid"				, 2);
			hhash.Add("type"					, 3);
			hhash.Add("taxregistrationnr"		, 4);
			hhash.Add("taxverificationdate"		, 5);
			hhash.Add("companyname"				, 6);
			hhash.Add("contact"					, 7);
			hhash.Add("telephone"				, 8);
			hhash.Add("fax"						, 9);
			hhash.Add("email"					, 10);
			hhash.Add("website"					, 11);


			this.CustomerSupplier.Init();

			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "customersupplier") {
					break;
				}

				if (Reader.IsStartElement()) {

					switch (hhash[Reader.Name.ToLower()]) {

						case 0:
							DoReadAddress("streetaddress");
							break;

						case 1:
							DoReadAddress("postaladdress");
							break;

						case 2:
							this.CustomerSupplier.CustSupID						= ReadElementValue(true);	//---->Fatal
							break;


						case 3:
							this.CustomerSupplier.Type							= ReadElementValue(true);	//---->Fatal
							break;

						case 4:
							this.CustomerSupplier.TaxRegistrationNr				= ReadElementValue(false);
							break;

						case 5:
							this.CustomerSupplier.TaxVerificationDate			= ReadElementValue(false);
							break;

						case 6:
							this.CustomerSupplier.CompanyName					= ReadElementValue(false);
							break;

						case 7:
							this.CustomerSupplier.Contact						= ReadElementValue(false);
							break;

						case 8:
							this.CustomerSupplier.Telephone						= ReadElementValue(false);
							break;

						case 9:
							this.CustomerSupplier.Fax							= ReadElementValue(false);
							break;

						case 10:
							this.CustomerSupplier.Email							= ReadElementValue(false);
							break;

						case 11:
							this.CustomerSupplier.Website						= ReadElementValue(false);
							break;
					} //switch

				} //if (isStartElement)
			} //loop
			// The type below is examined only after CorrectCustSup has been applied to the record.
			CorrectAuditFile.CorrectCustSup(this.CustomerSupplier);

			// Only "d", written as a customer, and "c", written as a supplier, are handled, in
			// either case. Any other type is read and dropped without being counted.
			switch (this.CustomerSupplier.Type.ToLower()) {
   
				case "d" :
					try {
						// A repeated ID makes Hashtable.Add throw. The empty catch keeps the first
						// entry, and the record is still written and counted again.
						CorrectAuditFile.htCustomers.Add(this.CustomerSupplier.CustSupID.ToString().Trim(), "");
					}
					catch {}
					swCust.WriteLine(this.CustomerSupplier.ToText());
					Header.NrCustomers++;
					UpdateProgress();
					break;

				case "c" :
					try {
						CorrectAuditFile.htSuppliers.Add(this.CustomerSupplier.CustSupID.ToString().Trim(), "");
					}
					catch {}
					swSup.WriteLine(this.CustomerSupplier.ToText());
					Header.NrSuppliers++;
					UpdateProgress();
					break;
			} //switch
		}//DoReadCustomersSuppliers
		//***********************************************
		// 
		//***********************************************
		private void DoReadAddress(string elementName) {

			// An empty address element has no end tag, so the loop below would read on past it
			// looking for one.
			if (Reader.IsEmptyElement)	return; 

			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == elementName) {
					break;
				}

				if (Reader.IsStartElement()) {

					switch (Reader.Name.ToLower()) {

						// Only children of streetaddress are stored. Inside postaladdress these
						// names are skipped without being read, and the reader steps past their
						// text on its next Read.
						case "address":
							if (elementName == "streetaddress")
								this.CustomerSupplier.Address				= ReadElementValue(false);
							break;

						case "city":
							if (elementName == "streetaddress")
								this.CustomerSupplier.City					= ReadElementValue(false);
							break;

						case "postalcode":
							if (elementName == "streetaddress")
								this.CustomerSupplier.PostalCode			= ReadElementValue(false);
							break;

						case "streetname":
							if (elementName == "streetaddress")
								this.CustomerSupplier.Address				= ReadElementValue(false);
							break;

						// Number and extension are appended after a space, so streetName "Main"
						// followed by number "12" gives "Main 12". A number that comes before the
						// street name is overwritten by it.
						case "number":
						case "numbereextension":
							if (elementName == "streetaddress")
								this.CustomerSupplier.Address				= this.CustomerSupplier.Address + " " + ReadElementValue(false);
							break;

						default:
							ReadElementValue(false);
							break;
					}//switch

				} //if (isStartElement)

			} //loop

		}//DoReadAddress
        //***********************************************
        // DoReadGeneralLedger
        //***********************************************
		private void DoReadGeneralLedger() {

			// Reads a 2.0 ledger account: fields are taken by name, and the record is written
			// unless the correction step marked it for deletion.
			this.GeneralLedger.Init();

			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "ledgeraccount") {
					break;
				}

				if (Reader.IsStartElement()) {

					switch (Reader.Name.ToLower()) {

						case "accountid":
							this.GeneralLedger.AccountID					= ReadElementValue(true);   // fatal
							break;

						case "accountdesc":
							this.GeneralLedger.AccountDesc					= ReadElementValue(false);
							break;

						case "accounttype":
							this.GeneralLedger.AccountType					= ReadElementValue(false);
							break;

						case "leadcode":
							this.GeneralLedger.LeadCode						= ReadElementValue(false);
							break;

						case "leaddescription":
							this.GeneralLedger.LeadDescription				= ReadElementValue(false);
							break;

					} //switch

				} //if (isStartElement)
			} //loop

			CorrectAuditFile.CorrectLedger(this.GeneralLedger);

			// SwDelete is checked only after CorrectLedger has run. Accounts with it set are
			// neither written nor counted.
			if (!this.GeneralLedger.SwDelete) {
				swGeneralLedger.WriteLine(this.GeneralLedger.ToText());
				Header.NrGeneralLedger++;
				UpdateProgress();
			}

		}//DoReadGeneralLedger
        //***********************************************
        // DoReadGeneralLedger30
        //***********************************************
		private void DoReadGeneralLedger30() {

			// Container for 3.0 general-ledger content. Basics nested here go to the same handler
			// as top-level basics.
			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "generalledger") {
					break;
				}

				if (Reader.IsStartElement()) {

					switch (Reader.Name.ToLower()) {

						case "basics" :
							DoReadBasics30();
							break;

						case "ledgeraccount" :
							DoReadLedgerAccount30();
							break;

					} //switch

				} //if (isStartElement)
			} //loop
		}//DoReadGeneralLedger30
        //***********************************************
        // DoReadLedgerAccount30
        //***********************************************
		private void DoReadLedgerAccount30() {

			// Reads a 3.0 ledger account with the short element names. Unlike the 2.0 reader, the
			// account ID is read as non-fatal.
			this.GeneralLedger.Init();

			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "ledgeraccount") {
					break;
				}

				if (Reader.IsStartElement()) {

					switch (Reader.Name.ToLower()) {

						case "accid":
							this.GeneralLedger.AccountID					= ReadElementValue(false);   
							break;

						case "accdesc":
							this.GeneralLedger.AccountDesc					= ReadElementValue(false);
							break;

						case "acctp":
							this.GeneralLedger.AccountType					= ReadElementValue(false);
							break;

					} //switch

				} //if (isStartElement)
			} //loop

			CorrectAuditFile.CorrectLedger(this.GeneralLedger);

			if (!this.GeneralLedger.SwDelete) {
				swGeneralLedger.WriteLine(this.GeneralLedger.ToText());
				Header.NrGeneralLedger++;
				UpdateProgress();
			}
		}//DoReadLedgerAccount30
        //***********************************************
        // DoReadBasics30
        //***********************************************
		private void DoReadBasics30() {

			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "basics") {
					break;
				}

				if (Reader.IsStartElement()) {

					switch (Reader.Name.ToLower()) {

						case "basic" :
							DoReadBasic30();
							break;

					} //switch

				} //if (isStartElement)
			} //loop

		}//DoReadBasics30
        //***********************************************
        // DoReadBasic30
        //***********************************************
		private void DoReadBasic30() {

			// Collects one basic's three values first and acts after the end tag, so the order of
			// children inside basic does not matter.
			string  basictype			= "";
			string	basicid				= "";
			string	basicdesc			= "";

			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "basic") {
					break;
				}

				if (Reader.IsStartElement()) {

					switch (Reader.Name.ToLower()) {

						case "basictype" :
							basictype		= ReadElementValue(false);
							break;

						case "basicid" :
							basicid			= ReadElementValue(false);
							break;

						case "basicdesc" :
							basicdesc		= ReadElementValue(false);
							break;

					} //switch


				} //if (isStartElement)
			} //loop
			
			// Types are compared as exact strings, so "2" instead of "02" matches nothing and the
			// basic is silently dropped.
			switch (basictype) {
				    
				case "01" :
					ht01.Add(basicid, basicdesc);
					break;

				case "02" :
					ht02.Add(basicid, basicdesc);
					// Cost centres and cost types are also written to their own files straight
					// away. A single record object is reused without Init, so only the two
					// assigned fields change between rows.
					this.CostCenter.CostCenterID		= basicid;
					this.CostCenter.Description			= basicdesc;
					swCostCenter.WriteLine(this.CostCenter.ToText());
					Header.NrCostCenter ++;
					UpdateProgress();
					break;

				case "03" :
					ht03.Add(basicid, basicdesc);
					this.CostType.CostTypeID			= basicid;
					this.CostType.Description			= basicdesc;
					swCostType.WriteLine(this.CostType.ToText());
					Header.NrCostType ++;
					UpdateProgress();						
					break;

				case "04" :
					ht04.Add(basicid, basicdesc);
					break;

				case "12" :
					ht12.Add(basicid, basicdesc);
					break;

				case "23" :
					ht23.Add(basicid, basicdesc);
					break;

				case "29" :
					ht29.Add(basicid, basicdesc);
					break;
			} //switch



		}//DoReadBasic30
        //***********************************************
        // DoReadVatCodes30
        //***********************************************
		private void DoReadVatCodes30() {

			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "vatcodes") {
					break;
				}

				if (Reader.IsStartElement()) {

					switch (Reader.Name.ToLower()) {

						case "vatcode" :
							DoReadVatCode30();
							break;

					} //switch

				} //if (isStartElement)
			} //loop

		}//DoReadVatCodes30

        //***********************************************
        // DoReadVatCode30
        //***********************************************
		private void DoReadVatCode30() {

			// Each vatCode element yields one row, with no deletion check. A code with missing
			// children is still written with whatever Init left in those fields.
			this.Vatcode.Init();

			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "vatcode") {
					break;
				}

				if (Reader.IsStartElement()) {

					switch (Reader.Name.ToLower()) {

						case "vatid":
							this.Vatcode.VATID							= ReadElementValue(false);
							break;

						case "vatdesc":
							this.Vatcode.VATDescription					= ReadElementValue(true);
							break;

						case "vattopayaccid":
							this.Vatcode.VATLedgerCodePayable			= ReadElementValue(true);
							break;

						case "vattoclaimaccid":
							this.Vatcode.VATLedgerCodeReceivable		= ReadElementValue(true);
							break;

					} //switch

				} //if (isStartElement)
			} //loop

			swVatcode.WriteLine(this.Vatcode.ToText());
			Header.NrVatcode++;
			UpdateProgress();
		} //DoReadVatCode30
        //***********************************************
        // DoReadPeriods30
        //***********************************************
		private void DoReadPeriods30() {

			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "periods") {
					break;
				}

				if (Reader.IsStartElement()) {

					switch (Reader.Name.ToLower()) {

						case "period" :
							DoReadPeriod30();
							break;

					} //switch

				} //if (isStartElement)
			} //loop  

		}//DoReadPeriods30

        //***********************************************
        // DoReadPeriod30
        //***********************************************
		private void DoReadPeriod30() {

			// Period details are read only to move the reader past them; no value is kept.
			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "period") {
					break;
				}

				if (Reader.IsStartElement()) {

					switch (Reader.Name.ToLower()) {

						case "periodnumber":
							ReadElementValue(false);
							break;

						case "perioddesc":
							ReadElementValue(true);
							break;

						case "startdateperiod":
							ReadElementValue(true);
							break;

						case "starttimeperiod":
							ReadElementValue(true);
							break;

						case "enddateperiod":
							ReadElementValue(true);
							break;

						case "endtimeperiod":
							ReadElementValue(true);
							break;

					} //switch

				} //if (isStartElement)
			} //loop
		
		}//DoReadPeriod30
        //***********************************************
        // DoReadOpeningBalance30
        //***********************************************
		private void DoReadOpeningBalance30() {

			// Clears the previous block's date and description so lines of this block never pick
			// up old values.
			OpeningBalanceDate			= "";
			OpeningBalanceDesc			= "";

			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "openingbalance") {
					break;
				}

				if (Reader.IsStartElement()) {

					switch (Reader.Name.ToLower()) {

						case "opbaldate":
							OpeningBalanceDate	= ReadElementValue(true);					// ->Fatal
							break;

						case "opbaldesc":
							OpeningBalanceDesc	= ReadElementValue(true);					// ->Fatal
							break;

						case "obline":
							DoReadOpeningBalanceLine30();
							break;

						case "obsubledgers":
							DoReadOpeningBalanceSubLedgers30();
							break;

					} //switch

				} //if (isStartElement)
			} //loop			

		}//DoReadOpeningBalance30

        //***********************************************
        // DoReadOpeningBalanceSubLedgers30
        //***********************************************
		private void DoReadOpeningBalanceSubLedgers30() {

			// Reset for each obSubledgers block. sbType and sbDesc must come before the obSbLine
			// elements to apply to them.
			obSubLedgerType				= "";
			obSubLedgerDesc				= "";

			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "obsubledgers") {
					break;
				}

				if (Reader.IsStartElement()) {

					switch (Reader.Name.ToLower()) {
						case "sbtype":
							obSubLedgerType		= ReadElementValue(true);					// ->Fatal
							break;

						case "sbdesc":
							obSubLedgerDesc		= ReadElementValue(true);					// ->Fatal
							break;

						case "obsbline":
							DoReadOpeningBalanceSubledgerLine30();
							break;

					} //switch


				} //if (isStartElement)
			} //loop
		}//DoReadOpeningBalanceSubLedgers30
        //***********************************************
        // DoReadOpeningBalanceSubledgerLine30
        //***********************************************
		private void DoReadOpeningBalanceSubledgerLine30() {

			// Case numbers follow the element names shown in the trailing comments. Elements not
			// listed reach default and are read as fatal.
			Hashtable hhash				= new Hashtable(40, .5f);
			hhash.Add("nr",				0);
			hhash.Add("trnr",			1);
			hhash.Add("oblinenr",		2);
			hhash.Add("desc",			3);
			hhash.Add("amnt",			4);
			hhash.Add("amnttp",			5);
			hhash.Add("docref",			6);
			hhash.Add("recref",			7);
			hhash.Add("custsupid",		8);
			hhash.Add("invref",			9);
			hhash.Add("invtp",			10);
			hhash.Add("invdt",			11);
			hhash.Add("costid",			12);
			hhash.Add("prodid",			13);
			hhash.Add("projid",			14);
			hhash.Add("artgrpid",		15);
			hhash.Add("qntityid",		16);
			hhash.Add("qntity",			17);
			hhash.Add("invduedt",		18);


			this.CustomerMutation.Init();

			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "obsbline") {
					break;
				}

				if (Reader.IsStartElement()) {

					string element		= Reader.Name.ToLower();
					switch (hhash[element]) {

						case 0:	//					"nr",
							this.CustomerMutation.LineNr					= ReadElementValue(true);
							break;

						case 1:	//					"trnr",			
							this.CustomerMutation.TransactionNr				= ReadElementValue(true);
							break;
			
						case 2:	//					"oblinenr",
							this.CustomerMutation.TransactionLineNr			= ReadElementValue(true);
							break;

						case 3:	//					"desc",
							this.CustomerMutation.Description				= ReadElementValue(true);
							break;

						case 4:	//					"amnt",
							this.CustomerMutation.Amount					= ReadElementValue(true);
							break;

						case 5:	//					"amnttp",	
							this.CustomerMutation.AmountTp					= ReadElementValue(true);
							break;

						case 6:	//					"docref",
							this.CustomerMutation.DocumentReference			= ReadElementValue(true);
							break;

						case 7:	//					"recref",
							this.CustomerMutation.ReconReference			= ReadElementValue(true);
							break;

						case 8:	//					"custsupid",
							this.CustomerMutation.CustSupID					= ReadElementValue(true);
							break;

						case 9:	//					"invref",
							this.CustomerMutation.InvoiceReference			= ReadElementValue(true);
							break;

						case 10:	//					"invtp",
							this.CustomerMutation.InvoiceType				= ReadElementValue(true);
							break;

						case 11://					"invdt",
							this.CustomerMutation.InvoiceDate				= ReadElementValue(true);
							break;

						case 12://					"costid",
							this.CustomerMutation.CostID					= ReadElementValue(true);
							break;

						case 13://					"prodid",		
							this.CustomerMutation.ProductID					= ReadElementValue(true);
							break;

						case 14://					"projid",
							this.CustomerMutation.ProjectID					= ReadElementValue(true);
							break;

						case 15://				"artgrpid",
							this.CustomerMutation.ArtGrpID					= ReadElementValue(true);
							break;

						case 16://				"qntityid",
							this.CustomerMutation.QuantityID				= ReadElementValue(true);
							break;

						case 17://				"qntity",
							this.CustomerMutation.Quantity					= ReadElementValue(true);
							break;

						case 18://				"invduedt",					
							this.CustomerMutation.InvoiceDueDate			= ReadElementValue(true);
							break;

						default:
							ReadElementValue(true);
							break;
					} //switch

				} //if (isStartElement)
			} //loop

			// Opening-balance sub-ledger lines get period "00" and the U4A journal, with the
			// opening balance date as entry date.
			this.CustomerMutation.Period			= "00" ;
			this.CustomerMutation.EntryDate			= OpeningBalanceDate ;
			this.CustomerMutation.JournalID			= "U4A" ;

			//Overrule Desc
			if (this.CustomerMutation.Description == "") 
				this.CustomerMutation.Description	= this.obSubLedgerDesc;

			// Fallback chain for the description: the line's own desc, then the block's sbDesc,
			// then the opening balance description. The first non-empty one wins.
			if (this.CustomerMutation.Description == "") 
				this.CustomerMutation.Description	= this.OpeningBalanceDesc;
					
			// The correction runs before SbType is set from the block type below. For CU and SU
			// blocks the block type therefore overrides whatever SbType the correction left.
			CorrectAuditFile.CorrectSubLedgerMutation30(this.CustomerMutation);

			// The block type is compared without case here. DoReadSbLine30 instead receives sbtype
			// already upper-cased.
			if (this.obSubLedgerType.ToUpper() == "CU") {
				this.CustomerMutation.SbType		= "D";
			}
			if (this.obSubLedgerType.ToUpper() == "SU") {
				this.CustomerMutation.SbType		= "C";
			}

			// "CU" maps to customer and "SU" to supplier. Lines whose SbType is not "D" or "C"
			// are not written.
			switch (this.CustomerMutation.SbType) {
				  
				case "D" :
					swCustomerMutation.WriteLine(this.CustomerMutation.ToText());
					Header.NrCustomerMutation++;
					break;

				case "C" :
					swSupplierMutation.WriteLine(this.CustomerMutation.ToText());
					Header.NrSupplierMutation++;
					break;
			} //switch

			// The U4A journal row is written here or in DoReadOpeningBalanceLine30, whichever runs
			// first on this instance.
			if (this.U4A_First) {
				this.U4A_First		= false;
				this.Journal.Init();
				this.Journal.JournalID			= "U4A";
				this.Journal.Description		= "Beginbalans";
				this.Journal.Type				= "4";
				this.Journal.LedgerCode			= "";

				swJournal.WriteLine(this.Journal.ToText());
				Header.NrJournal ++;
			}

			UpdateProgress();
		}//DoReadOpeningBalanceSubledgerLine30
        //***********************************************
        // DoReadOpeningBalanceLine30
        //***********************************************
		private void DoReadOpeningBalanceLine30() {

			// Starts an opening-balance ledger line. Amount and type stay in locals until the end
			// tag, so their order inside obLine does not matter.
			this.LedgerMutation.InitLine();
			this.LedgerMutation.DocumentID	= "";
			this.LedgerMutation.AccountID	= "";
			this.LedgerMutation.EffectiveDate = "";
			string	amnt					= "0";
			string	amntType				= "";

			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "obline") {
					break;
				}

				if (Reader.IsStartElement()) {

					switch (Reader.Name.ToLower()) {

						case "nr":
							this.LedgerMutation.RecordID							= ReadElementValue(false);
							break;

						case "accid":
							this.LedgerMutation.AccountID							= ReadElementValue(true);
							break;

						case "amnt":
							amnt													= ReadElementValue(false);
							break;

						case "amnttp":
							amntType												= ReadElementValue(false);
							break;

					} //switch

				} //if (isStartElement)
			} //loop

			// Only "d" makes a debit; "c", any other value or a missing amntTp makes a credit.
			// Example: amnt "150.00" with amntTp "D" sets DebitAmount to "150.00", while with no
			// amntTp CreditAmount gets it.
			switch (amntType.ToLower()) {

				case "d" :
					this.LedgerMutation.DebitAmount							= amnt;
					break;

				default :
					this.LedgerMutation.CreditAmount						= amnt;
					break;

			} //switch

			// Description, both dates, period "00" and journal U4A all come from the block,
			// replacing anything read for the line.
			this.LedgerMutation.Description			= this.OpeningBalanceDesc;
			this.LedgerMutation.TransactionDate		= this.OpeningBalanceDate;
			this.LedgerMutation.EffectiveDate		= this.OpeningBalanceDate;
			this.LedgerMutation.Period				= "00" ;
			this.LedgerMutation.JournalID			= "U4A" ;
			
			// Opening-balance lines skip the period range check used for transaction lines, so
			// period "00" is kept even when FinancialPeriodFrom is 1.
			CorrectAuditFile.CorrectLedgerMutation(this.LedgerMutation);
			swledgerMutations.WriteLine(this.LedgerMutation.ToText());
			Header.NrLedgerMutations++; 
			UpdateProgress();
			//Journals
			if (this.U4A_First) {
				this.U4A_First		= false;
				this.Journal.Init();
				this.Journal.JournalID			= "U4A";
				this.Journal.Description		= "Beginbalans";
				this.Journal.Type				= "4";
				this.Journal.LedgerCode			= "";

				swJournal.WriteLine(this.Journal.ToText());
				Header.NrJournal ++;
			}
		}//DoReadOpeningBalanceLine30
        //***********************************************
        // DoReadTransactions30
        //***********************************************
		private void DoReadTransactions30() {

			// Totals and line counts are read and discarded. Journals and nested subledgers are
			// handed to their readers in file order.
			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "transactions") {
					break;
				}

				if (Reader.IsStartElement()) {
					   
					switch (Reader.Name.ToLower()) {

						case "linescount":
							ReadElementValue(true);
							break;

						case "totaldebit":
							ReadElementValue(true);
							break;

						case "totalcredit":
							ReadElementValue(true);
							break;

						case "journal":
							DoReadJournal30();
							break;

						case "subledgers":
							DoReadSubledgers30();
							break;


					} //switch

				} //if (isStartElement)
			} //loop

		} //DoReadTransactions30
        //***********************************************
        // DoReadJournal30
        //***********************************************
		private void DoReadJournal30() {

			// Reads a 3.0 journal. The journal row is written after all of its transactions,
			// because jrnID, desc and the other fields may be spread around them.
			this.Journal.Init();
			this.LedgerMutation.Init();

			// Holds the jrnID seen so far. Transactions placed before jrnID receive an empty ID
			// and trigger the one-time warning in DoReadTransaction30.
			string tempJournalID		= "";

			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "journal") {
					break;
				}

				if (Reader.IsStartElement()) {

					switch (Reader.Name.ToLower()) {

						case "jrnid":
							this.Journal.JournalID			= ReadElementValue(true);			// ->Fatal
							tempJournalID					= this.Journal.JournalID;
							break;

						case "desc":
							this.Journal.Description		= ReadElementValue(false);
							break;

						case "jrntp":
							this.Journal.Type				= ReadElementValue(false);
							break;

						case "offsetaccid":
							this.Journal.LedgerCode			= ReadElementValue(false);
							break;

						case "transaction":
							DoReadTransaction30(tempJournalID);
							break;


					} //switch


				} //if (isStartElement)
			} //loop

			CorrectAuditFile.CorrectJournal(this.Journal);
			swJournal.WriteLine(this.Journal.ToText());
			Header.NrJournal ++;
			UpdateProgress();
                    
		}//DoReadJournal30
        //***********************************************
        // DoRead_Transaction30
        //***********************************************
		private void DoReadTransaction30(string JournalID) {

			// An empty journal ID shows message 10194, once per parser instance.
			string			period			= "" ;
			if (JournalID.ToString().Trim() == "" && !this.SeqWarning) {
				this.SeqWarning		= true;
				Global.MsgBox(Global.TL("10194"));
			}


			// Clears the line buffer and the running VAT total before this transaction's lines are
			// read.
			this.LedgerMutations.Clear();
			this.LedgerMutation.dVatAmount = 0 ;

			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "transaction") {
					break;
				}

				if (Reader.IsStartElement()) {

					switch (Reader.Name.ToLower()) {

						case "trline":
							DoReadTrLine30(JournalID);
							break;

						case "nr":
							this.LedgerMutation.TransactionID					= ReadElementValue(true);
							break;

						case "desc":
							this.LedgerMutation.Description						= ReadElementValue(false);
							this.LedgerMutation.TransDescription				= ReadElementValue(false);
							break;

						case "periodnumber":
							this.LedgerMutation.Period							= ReadElementValue(true);
							break;

						case "trdt":
							this.LedgerMutation.TransactionDate					= ReadElementValue(true);
							break;

						case "sourceid":
							this.LedgerMutation.SourceID						= ReadElementValue(false);
							break;

					} //switch

				} //if (isStartElement)
			} //loop

			// Period must hold an integer here, otherwise int.Parse throws out of the whole parse.
			// Example: "3" becomes "03", and with transaction date D the stored value is "03"
			// followed by D.
			int iPeriod = int.Parse(this.LedgerMutation.Period);
			period =  iPeriod.ToString("d2");
			string strTransDate = period + this.LedgerMutation.TransactionDate	;

			// The first transaction with a given journal-plus-number key wins. Later ones with the
			// same key leave the stored period and date unchanged.
			if (!htTransaction.ContainsKey(JournalID + this.LedgerMutation.TransactionID)) {
				htTransaction.Add(JournalID + this.LedgerMutation.TransactionID, strTransDate);
			}
				


		}//DoRead_Transaction30
        //***********************************************
        // DoReadTrLine30
        //***********************************************
		private void DoReadTrLine30(string Journal) {

			// Maps trLine element names to case numbers; anything else comes back as null and is
			// ignored.
			Hashtable hhash				= new Hashtable(28, .5f);
			hhash.Add("vat",				0);
			hhash.Add("currency",			1);
			hhash.Add("docref",				2);
			hhash.Add("accid",				3);
			hhash.Add("custsupid",			4);
			hhash.Add("nr"	,				5);
			hhash.Add("effdate",			6);
			hhash.Add("desc",				7);
			hhash.Add("amnt",				8);
			hhash.Add("amnttp",				9);
			hhash.Add("costid",				10);
			hhash.Add("prodid",				11);
			hhash.Add("projid",				12);

			// The line is written before DoReadTransaction30 finishes. The Period, TransactionID
			// and TransactionDate it uses are whatever the shared LedgerMutation holds now, so in
			// the file those elements have to precede the trLine elements.
			this.LedgerMutation.InitLine();
			this.LedgerMutation.DocumentID	= "";
			this.LedgerMutation.AccountID	= "";
			this.LedgerMutation.EffectiveDate = "";
			this.LedgerMutation.CostDesc	= "";
			this.LedgerMutation.ProductDesc	= "";
			this.LedgerMutation.ProjectDesc	= "";
			string	amnt					= "0";
			string	amntType				= "";

			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "trline") {
					break;
				}

				if (Reader.IsStartElement()) {

					string	element			= Reader.Name.ToLower();
					switch (hhash[element]) {

						case 0 :
							DoReadVat30();
							break;

						case 1 :
							if (Reader.AttributeCount > 0) {
								for (int i=1; i <= Reader.AttributeCount;i++) {
									Reader.GetAttribute(i-1);
									string Name			= Reader.Name	;
									string Value		= Reader.Value	;
								} //for
							}
							else {
								DoReadCurrency30();
							}
							break;


						case 2 :
							this.LedgerMutation.DocumentID						= ReadElementValue(false);
							break;

						case 3 :
							this.LedgerMutation.AccountID							= ReadElementValue(true);
							break;

						case 4 :
							this.LedgerMutation.CustSupID							= ReadElementValue(true);
							break;

						case 5 :
							this.LedgerMutation.RecordID								= ReadElementValue(true);
							break;

						case 6 :
							this.LedgerMutation.EffectiveDate						= ReadElementValue(true);
							break;

						case 7 :
							// A blank line description does not replace the one already held, so
							// the transaction description stays in place.
							string description			= ReadElementValue(false);
							if (description.Trim() != "")
								this.LedgerMutation.Description						= description;
							break;

						case 8 :
							amnt									= ReadElementValue(false);
							break;

						case 9 :
							amntType								= ReadElementValue(false);
							break;

						case 10 :
							this.LedgerMutation.CostDesc			= ReadElementValue(false);
							break;

						case 11 :
							this.LedgerMutation.ProductDesc			= ReadElementValue(false);
							break;

						case 12 :
							this.LedgerMutation.ProjectDesc			= ReadElementValue(false);
							break;

					} //switch

				} //if (isStartElement)
			} //loop
					
			// Same debit/credit rule as opening-balance lines: only amntTp "d" gives a debit, and
			// everything else a credit.
			switch (amntType.ToLower()) {

				case "d" :
					this.LedgerMutation.DebitAmount							= amnt;
					break;

				default :
					this.LedgerMutation.CreditAmount						= amnt;
					break;
			} //switch

			//Overrule description
			if (this.LedgerMutation.Description == "") 
				this.LedgerMutation.Description				= this.LedgerMutation.TransDescription;

			// The first letter of the ID decides the role. "D100" becomes the customer code, while
			// "1000" or an empty ID becomes the supplier code.
			if (this.LedgerMutation.CustSupID.ToLower().Trim().StartsWith("d")) 
				this.LedgerMutation.CustomerCode			= this.LedgerMutation.CustSupID;
			else
				this.LedgerMutation.SupplierCode			= this.LedgerMutation.CustSupID;

			// The journal comes from the enclosing journal element, not from the line.
			this.LedgerMutation.JournalID					= Journal;
			CorrectAuditFile.CorrectLedgerMutation(this.LedgerMutation);

			// Example with range 1 to 12: period "07" is kept and "13" is marked SwDelete. A
			// non-numeric period shows an error box and is treated as 22, so it is dropped too.
			if (this.FinancialPeriodFrom >= 0) {
				int iVal			= 22;
				try {
					iVal			= int.Parse(this.LedgerMutation.Period.ToString());
				}
				catch {
					Global.MsgBox("Error");
				}
				if (iVal < this.FinancialPeriodFrom || iVal > this.FinancialPeriodTill) {
					this.LedgerMutation.SwDelete				= true;
				}
			}

			// Filtered lines are neither written nor counted in NrLedgerMutations.
			if (!this.LedgerMutation.SwDelete) {
				swledgerMutations.WriteLine(this.LedgerMutation.ToText());
				Header.NrLedgerMutations++; 
				UpdateProgress();
			}

		}//DoReadTrLine30
        //***********************************************
        // DoReadVat30
        //***********************************************
		private void DoReadVat30() {

			// Reads one vat element of a 3.0 line into the shared LedgerMutation.
			string	vatType				= "";

			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "vat") {
					break;
				}

				if (Reader.IsStartElement()) {


					switch (Reader.Name.ToLower()) {
						case "vatid" :
							this.LedgerMutation.VatCode									= ReadElementValue(false);
							break;

						case "vatperc" :
							this.LedgerMutation.VatPercentage							= ReadElementValue(false);
							break;

						case "vatamnt" :
							// A value that TestAmount rejects is replaced by 0 and sets
							// bCorrectedVatAmount. The amount is added to dVatAmount rather than
							// assigned to it.
							decimal vatAmount											= 0;
							string parseString											= "";
							try {
								parseString												= ReadElementValue(false);
								if (!TestAmount(parseString)) {
									parseString											= "0";
									this.LedgerMutation.bCorrectedVatAmount				= true;
								}
								// The dot is turned into a comma, which is read as the decimal
								// separator whatever the culture.
								vatAmount												= CorrAuditFile.ParseCommaDecimal(parseString.ToString().Replace(".",","));
							}
							catch {
							}
							this.LedgerMutation.dVatAmount								= this.LedgerMutation.dVatAmount + vatAmount ;
							break;

						case "vatamnttp" :
							vatType														= ReadElementValue(false);
							break;

					} //switch


					if (vatType.ToLower() == "c")  {
						this.LedgerMutation.dVatAmount			= this.LedgerMutation.dVatAmount * -1 ;
					}

				} //if (isStartElement)
			} //loop

		}//DoReadVat30
        //***********************************************
        // DoReadCurrency30
        //***********************************************
		private void DoReadCurrency30() {

			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "currency") {
					break;
				}

				if (Reader.IsStartElement()) {

					// curAmnt values are added to the currency debit total; a rejected value
					// counts as 0 and sets its correction flag.
					decimal cAmnt		= 0;
					string currency		= "";
					
					switch (Reader.Name.ToLower()) {

						case "curcode":
							this.LedgerMutation.CurrencyCode					= ReadElementValue(false);
							break;

						case "curamnt":
							try {
								currency									= ReadElementValue(false);
								if (!TestAmount(currency)) {
									currency								= "0";
									this.LedgerMutation.bCorrectedCurrencyDebitAmount = true;
								}
								cAmnt										= CorrAuditFile.ParseCommaDecimal(currency.ToString().Replace(".",","));
							}
							catch {
							}
							this.LedgerMutation.dCurrencyDebitAmount		= this.LedgerMutation.dCurrencyDebitAmount + cAmnt ;
							 break;

						case "currencycreditamount":
							try {
								currency									= ReadElementValue(false);
								if (!TestAmount(currency)) {
									currency								= "0";
									this.LedgerMutation.bCorrectedCurrencyCreditAmount = true;
								}
								cAmnt										= CorrAuditFile.ParseCommaDecimal(currency.ToString().Replace(".",","));
							}
							catch {
							}
							this.LedgerMutation.dCurrencyCreditAmount		= this.LedgerMutation.dCurrencyCreditAmount + cAmnt ;
							break;

					} //switch

				} //if (isStartElement)
			} //loop

		}//DoReadCurrency30
        //***********************************************
        // DoReadSubledgers30
        //***********************************************
		private void DoReadSubledgers30() {

			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "subledgers") {
					break;
				}

				if (Reader.IsStartElement()) {

					switch (Reader.Name.ToLower()) {

						case "subledger" :
							DoReadSubledger30();
							break;

					} //switch
				} //if (isStartElement)
			} //loop
		}//DoReadSubledgers30
        //***********************************************
        // DoReadSubledger30
        //***********************************************
		private void DoReadSubledger30() {

			// sbType is kept upper-cased in a local and passed to each following sbLine, so it
			// must come before the lines it classifies.
			string sbtype						= "";

			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "subledger") {
					break;
				}

				if (Reader.IsStartElement()) {

					switch (Reader.Name.ToLower()) {
						case "sbline":
							DoReadSbLine30(sbtype);
							break;

						case "sbtype":
							// An upper-case value lets DoReadSbLine30 compare it exactly against
							// "CU" and "SU".
							sbtype								= ReadElementValue(true);				// ->Fatal
							sbtype								= sbtype.ToUpper();
							break;

						case "linescount":
							ReadElementValue(true);
							break;

						case "totaldebit":
							ReadElementValue(true);
							break;

						case "totalcredit":
							ReadElementValue(true);
							break;

					} //switch

				} //if (isStartElement)
			} //loop

		}//DoReadSubledger30
        //***********************************************
        // DoReadSbLine30
        //***********************************************
		private void DoReadSbLine30(string sbtype) {

	   		// Maps element names of a 3.0 sub-ledger line to case numbers. vat and currency
	   		// children go to their own readers.
	   		Hashtable hhash				= new Hashtable(44, .5f);
			hhash.Add("nr",					0);
			hhash.Add("jrnid",				1);
			hhash.Add("trnr",				2);
			hhash.Add("trlinenr",			3);
			hhash.Add("desc",				4);
			hhash.Add("amnt",				5);
			hhash.Add("amnttp",				6);
			hhash.Add("docref",				7);
			hhash.Add("recref",				8);
			hhash.Add("custsupid",			9);
			hhash.Add("invref",				10);
			hhash.Add("invtp",				11);
			hhash.Add("invdt",				12);
			hhash.Add("costid",				13);
			hhash.Add("prodid",				14);
			hhash.Add("projid",				15);
			hhash.Add("artgrpid",			16);
			hhash.Add("qntityid",			17);
			hhash.Add("qntity",				18);
			hhash.Add("invduedt",			19);
			hhash.Add("vat",				20);
			hhash.Add("currency",			21);


			this.CustomerMutation.Init();

			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "sbline") {
					break;
				}

				if (Reader.IsStartElement()) {

					string element		= Reader.Name.ToLower();
					switch (hhash[element]) {

						case 0:	//					"nr",
							this.CustomerMutation.LineNr					= ReadElementValue(true);
							break;

						case 1:	//					"jrnid",	
							this.CustomerMutation.JournalID					= ReadElementValue(true);
							break;

						case 2:	//					"trnr",			
							this.CustomerMutation.TransactionNr				= ReadElementValue(true);
							break;
			
						case 3:	//					"trlinenr",
							this.CustomerMutation.TransactionLineNr			= ReadElementValue(true);
							break;

						case 4:	//					"desc",
							this.CustomerMutation.Description				= ReadElementValue(true);
							break;

						case 5:	//					"amnt",
							this.CustomerMutation.Amount					= ReadElementValue(true);
							break;

						case 6:	//					"amnttp",	
							this.CustomerMutation.AmountTp					= ReadElementValue(true);
							break;

						case 7:	//					"docref",
							this.CustomerMutation.DocumentReference			= ReadElementValue(true);
							break;

						case 8:	//					"recref",
							this.CustomerMutation.ReconReference			= ReadElementValue(true);
							break;

						case 9:	//					"custsupid",
							this.CustomerMutation.CustSupID					= ReadElementValue(true);
							break;

						case 10:	//					"invref",
							this.CustomerMutation.InvoiceReference			= ReadElementValue(true);
							break;

						case 11:	//					"invtp",
							this.CustomerMutation.InvoiceType				= ReadElementValue(true);
							break;

						case 12://					"invdt",
							this.CustomerMutation.InvoiceDate				= ReadElementValue(true);
							break;

						case 13://					"costid",
							this.CustomerMutation.CostID					= ReadElementValue(true);
							break;

						case 14://					"prodid",		
							this.CustomerMutation.ProductID					= ReadElementValue(true);
							break;

						case 15://					"projid",
							this.CustomerMutation.ProjectID					= ReadElementValue(true);
							break;

						case 16://				"artgrpid",
							this.CustomerMutation.ArtGrpID					= ReadElementValue(true);
							break;

						case 17://				"qntityid",
							this.CustomerMutation.QuantityID				= ReadElementValue(true);
							break;

						case 18://				"qntity",
							this.CustomerMutation.Quantity					= ReadElementValue(true);
							break;

						case 19://				"invduedt",					
							this.CustomerMutation.InvoiceDueDate			= ReadElementValue(true);
							break;

						case 20://				"vat", 
							DoReadSBVat30();
							break;

						case 21://				"currency",
							DoReadSBCur30();
							break;


					} //switch


				} //if (isStartElement)
			} //loop

			// Looks up the enclosing transaction by jrnID plus trNr. Example: "70" and "12" give
			// the key "7012", and a stored "03" followed by D splits into period "03" and entry
			// date D. Without a match, period and entry date keep the values left by Init.
			if (htTransaction.ContainsKey(this.CustomerMutation.JournalID + this.CustomerMutation.TransactionNr)) {
				this.CustomerMutation.Period			= htTransaction[this.CustomerMutation.JournalID + this.CustomerMutation.TransactionNr].ToString().Substring(0, 2);
				this.CustomerMutation.EntryDate			= htTransaction[this.CustomerMutation.JournalID + this.CustomerMutation.TransactionNr].ToString().Substring(2);
			}


			// As in the opening-balance reader, CU and SU override SbType after the correction.
			// Other block types keep the corrected value, and the line is written only if that
			// value is D or C.
			CorrectAuditFile.CorrectSubLedgerMutation30(this.CustomerMutation);

			if (sbtype == "CU") {
				this.CustomerMutation.SbType		= "D";
			}
			if (sbtype == "SU")	 {
				this.CustomerMutation.SbType		= "C";
			}

			switch (this.CustomerMutation.SbType) {
				  
				case "D" :
					swCustomerMutation.WriteLine(this.CustomerMutation.ToText());
					Header.NrCustomerMutation++;
					break;

				case "C" :
					swSupplierMutation.WriteLine(this.CustomerMutation.ToText());
					Header.NrSupplierMutation++;
					break;
			} //switch


			UpdateProgress();

		}//DoReadSbLine30
        //***********************************************
        // DoReadSBVat30
        //***********************************************
		private void DoReadSBVat30() {

            // Sub-ledger VAT goes to the CustomerMutation. A rejected amount counts as 0 without a
            // correction flag, and vatAmntTp is read but not applied.
            while (Reader.Read())
            {

                if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "vat")
                {
                    break;
                }

                if (Reader.IsStartElement())
                {

                    switch (Reader.Name.ToLower())
                    {

							case "vatid":
								this.CustomerMutation.VATID				= ReadElementValue(false);
								break;

							case "vatperc":
								this.CustomerMutation.VATPerc				= ReadElementValue(false);
								break;


							case "vatamnt":
								decimal vatAmount								= 0;
								string parseString								= "";
								try {
									parseString									= ReadElementValue(false);
									if (!TestAmount(parseString)) {
										parseString								= "0";
									}
									vatAmount									= CorrAuditFile.ParseCommaDecimal(parseString.ToString().Replace(".",","));
								}
								catch {
								}
								
								this.CustomerMutation.dVatAmount				= this.CustomerMutation.dVatAmount + vatAmount ;
								break;

							case "vatamnttp":
								ReadElementValue(false);
								break;

						} //switch


					} //if (isStartElement)
				} //loop		

		}//DoReadSBVat30
        //***********************************************
        // DoReadSBCur30
        //***********************************************
		private void DoReadSBCur30() {

			// Consumes the currency element of a sub-ledger line without keeping any value.
			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "currency") {
					break;
				}

				if (Reader.IsStartElement()) {

					switch (Reader.Name.ToLower()) {

					} //switch

				} //if (isStartElement)
			} //loop

		}//DoReadSBCur30
        //***********************************************
        // DoReadCustomerSuppliers30
        //***********************************************
		private void DoReadCustomerSuppliers30() {

			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "customerssuppliers") {
					break;
				}

				if (Reader.IsStartElement()) {

					switch (Reader.Name.ToLower()) {

						case "customersupplier":
							DoReadCustomerSupplier30();
							break;

					} //switch

				} //if (isStartElement)
			} //loop

		}//DoReadCustomerSuppliers30
        //***********************************************
        // DoReadCustomerSupplier30
        //***********************************************
		private void DoReadCustomerSupplier30() {

			// 3.0 counterpart of DoReadCustomersSuppliers, using cstp and custSupName. Writing and
			// duplicate handling are the same.
			Hashtable hhash				= new Hashtable(24, .5f);
			hhash.Add("streetaddress",			0);
			hhash.Add("postaladdress",			1);
			hhash.Add("custsupid",				2);
			hhash.Add("cstp",					3);
			hhash.Add("custsupname",			4);
			hhash.Add("contact",				5);
			hhash.Add("telephone",				6);
			hhash.Add("fax",					7);
			hhash.Add("email",					8);
			hhash.Add("website",				9);
			hhash.Add("taxregistrationnr",		10);
			hhash.Add("taxverificationdate",	11);


			this.CustomerSupplier.Init();

			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "customersupplier") {
					break;
				}

				if (Reader.IsStartElement()) {

					switch (hhash[Reader.Name.ToLower()]) {

						case 0:
							DoReadAddress30("streetaddress");
							break;

						case 1:
							DoReadAddress30("postaladdress");
							break;

						case 2:	//custsupid
							this.CustomerSupplier.CustSupID						= ReadElementValue(true);	//---->Fatal
							break;


						case 3:	//cstp
							this.CustomerSupplier.Type							= ReadElementValue(true);	//---->Fatal
							break;

						case 4:	//custsupname
							this.CustomerSupplier.CompanyName					= ReadElementValue(false);
							break;

						case 5:	//contact
							this.CustomerSupplier.Contact						= ReadElementValue(false);
							break;

						case 6:	//telephone
							this.CustomerSupplier.Telephone						= ReadElementValue(false);
							break;

						case 7:	//fax
							this.CustomerSupplier.Fax							= ReadElementValue(false);
							break;

						case 8:	//email
							this.CustomerSupplier.Email							= ReadElementValue(false);
							break;

						case 9:	//website
							this.CustomerSupplier.Website						= ReadElementValue(false);
							break;

						case 10:	// taxregistrationnr
							this.CustomerSupplier.TaxRegistrationNr				= ReadElementValue(false);
							break;

						case 11:	// taxverificationdate
							this.CustomerSupplier.TaxVerificationDate			= ReadElementValue(false);
							break;
					} //switch

				} //if (isStartElement)
			} //loop
			CorrectAuditFile.CorrectCustSup(this.CustomerSupplier);

			switch (this.CustomerSupplier.Type.ToLower()) {
   
				case "d" :
					try {
						CorrectAuditFile.htCustomers.Add(this.CustomerSupplier.CustSupID.ToString().Trim(), "");
					}
					catch {}
					swCust.WriteLine(this.CustomerSupplier.ToText());
					Header.NrCustomers++;
					UpdateProgress();
					break;

				case "c" :
					try {
						CorrectAuditFile.htSuppliers.Add(this.CustomerSupplier.CustSupID.ToString().Trim(), "");
					}
					catch {}
					swSup.WriteLine(this.CustomerSupplier.ToText());
					Header.NrSuppliers++;
					UpdateProgress();
					break;
			} //switch
		}//DoReadCustomerSupplier30

           //***********************************************
           // DoReadAddress30
           //***********************************************
		private void DoReadAddress30(string elementName) {

			// Same early return as DoReadAddress. Only street address parts are stored, and there
			// is no house-number step in this layout.
			if (Reader.IsEmptyElement)	return; 

			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == elementName) {
					break;
				}

				if (Reader.IsStartElement()) {

					switch (Reader.Name.ToLower()) {

						case "streetname":
							if (elementName == "streetaddress")
								this.CustomerSupplier.Address							= ReadElementValue(false);
							break;

						case "city":
							if (elementName == "streetaddress")
								this.CustomerSupplier.City								= ReadElementValue(false);
							break;

						case "postalcode":
							if (elementName == "streetaddress")
								this.CustomerSupplier.PostalCode						= ReadElementValue(false);
							break;

						case "country":
							break;

						default:
							ReadElementValue(false);
							break;
					}//switch

				} //if (isStartElement)

			} //loop

		}//DoReadAddress30

        //***********************************************
        // DoReadJournal
        //***********************************************
		private void DoReadJournal() {

			// Reads a 2.0 journal, which is written after its transactions. The ID is passed to
			// transactions only once journalID has been read.
			this.Journal.Init();
			this.LedgerMutation.Init();

			string tempJournalID		= "";

			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "journal") {
					break;
				}

				if (Reader.IsStartElement()) {

						switch (Reader.Name.ToLower()) {


						case "journalid":
							this.Journal.JournalID			= ReadElementValue(true);			// ->Fatal
							tempJournalID					= this.Journal.JournalID;
							break;

						case "description":
							this.Journal.Description		= ReadElementValue(false);
							break;

						case "type":
							this.Journal.Type				= ReadElementValue(false);
							break;

						case "transaction":
							DoReadTransaction(tempJournalID);
							break;

					} //switch

				} //if (isStartElement)
			} //loop

		   CorrectAuditFile.CorrectJournal(this.Journal);
		   swJournal.WriteLine(this.Journal.ToText());
		   Header.NrJournal ++;
		   UpdateProgress();
                    
		}//DoReadJournal
        //***********************************************
        // DoReadTransaction
        //***********************************************
		private void DoReadTransaction(string JournalID) {

			// Transaction fields are kept in locals and applied to the buffered lines after the
			// end tag. In 2.0 their position relative to the line elements therefore does not
			// matter.
			string	transactionID			= "";
			string	description				= "";
			string	period					= "" ;
			string	transactionDate			= "" ;
			string	sourceID				= "" ;
			if (JournalID.ToString().Trim() == "" && !this.SeqWarning) {
				this.SeqWarning		= true;
				Global.MsgBox(Global.TL("10194"));
			}

			this.LedgerMutations.Clear();
			this.LedgerMutation.dVatAmount = 0 ;

			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "transaction") {
					break;
				}

				if (Reader.IsStartElement()) {

						switch (Reader.Name.ToLower()) {


						case "line":
							DoReadLine();
							break;

						case "transactionid":
							transactionID							= ReadElementValue(true);
							break;

						case "description":
							description								= ReadElementValue(false);
							break;

						case "period":
							period									= ReadElementValue(true);
							break;

						case "transactiondate":
							transactionDate							= ReadElementValue(true);
							break;

						case "sourceid":
							sourceID								= ReadElementValue(false);
							break;

						} //switch

				} //if (isStartElement)
			} //loop

			//Overrule description
			for (int i=0; i < this.LedgerMutations.Count; i ++) {
				// Every buffered line gets the transaction ID, period, date and source. The
				// transaction description is used only where the line had none.
				this.LedgerMutations[i].TransactionID				= transactionID;
				if (this.LedgerMutations[i].Description == "")  {
					this.LedgerMutations[i].Description = description;
				}
				this.LedgerMutations[i].Period						= period;
				this.LedgerMutations[i].TransactionDate				= transactionDate;
				this.LedgerMutations[i].SourceID					= sourceID;
				// A line flagged in DoReadLine carries "**ERR**" alone, and it is prefixed with
				// the journal ID here: journal "70" gives "70**ERR**".
				if (this.LedgerMutations[i].JournalID == "**ERR**") 
					this.LedgerMutations[i].JournalID				= JournalID + "**ERR**";

				// Lines without a journal ID take the enclosing one.
				if (this.LedgerMutations[i].JournalID == "") 
					this.LedgerMutations[i].JournalID					= JournalID;

				// Correction, period filter and writing follow for each line, with the same range
				// rule and fallback value 22 as in DoReadTrLine30.
				CorrectAuditFile.CorrectLedgerMutation(this.LedgerMutations[i]);

				if (this.FinancialPeriodFrom >= 0) {
					int iVal			= 22;
					try {
						iVal			= int.Parse(this.LedgerMutations[i].Period.ToString());
					}
					catch {
						Global.MsgBox("Error");
					}
					if (iVal < this.FinancialPeriodFrom || iVal > this.FinancialPeriodTill) {
						this.LedgerMutations[i].SwDelete				= true;
					}
				}

				if (!this.LedgerMutations[i].SwDelete) {
					swledgerMutations.WriteLine(this.LedgerMutations[i].ToText());
					Header.NrLedgerMutations++; 
					UpdateProgress();
				}
			}
		} //DoReadTransaction

        //***********************************************
        // DoReadLine
        //***********************************************
		private void DoReadLine() {

			// Maps 2.0 line element names to case numbers; unknown names come back as null and are
			// skipped.
			Hashtable hhash				= new Hashtable(26, .5f);
			hhash.Add("vat",				0);
			hhash.Add("currency",			1);
			hhash.Add("recordid",			2);
			hhash.Add("accountid",			3);
			hhash.Add("custsupid",			4);
			hhash.Add("documentid",			5);
			hhash.Add("effectivedate",		6);
			hhash.Add("description",		7);
			hhash.Add("debitamount",		8);
			hhash.Add("creditamount",		9);
			hhash.Add("costdesc",			10);
			hhash.Add("productdesc",		11);
			hhash.Add("projectdesc",		12);

            // A new object per line is needed because the list stores references. Reusing one
            // object would make every buffered line show the values of the last line read.
            this.LedgerMutation = new LedgerMutation();
			this.LedgerMutation.InitLine();

			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "line") {
					break;
				}

				if (Reader.IsStartElement()) {

					string	element			= Reader.Name.ToLower();
					switch (hhash[element]) {

						case 0:	//					"vat",	
							DoReadVat();
							break;

						case 1 :	//				"currency",
							if (Reader.AttributeCount > 0) {
								for (int i=1; i <= Reader.AttributeCount;i++) {
									Reader.GetAttribute(i-1);
									string Name			= Reader.Name	;
									string Value		= Reader.Value	;
								} //for
							}
							else {
								DoReadCurrency();
							}
							break;


						case 2 :
							this.LedgerMutation.RecordID							= ReadElementValue(false);
							break;

						case 3 :
							this.LedgerMutation.AccountID							= ReadElementValue(true);
							break;

						case 4 :
							this.LedgerMutation.CustSupID							= ReadElementValue(true);
							break;

						case 5 :
							this.LedgerMutation.DocumentID							= ReadElementValue(true);
							break;

						case 6 :
							this.LedgerMutation.EffectiveDate						= ReadElementValue(true);
							break;

						case 7 :
							string description			= ReadElementValue(false);
							if (description.Trim() != "")
								this.LedgerMutation.Description						= description;
							break;

						// An amount that TestAmount rejects is stored as "0" and flagged. Example:
						// "12,3x" becomes "0" with bCorrectedDebitAmount set.
						case 8 :
							this.LedgerMutation.DebitAmount							= ReadElementValue(false);
							if (!TestAmount(this.LedgerMutation.DebitAmount)) {
								this.LedgerMutation.DebitAmount						= "0";
								this.LedgerMutation.bCorrectedDebitAmount			= true;
							}
							break;

						case 9 :
							this.LedgerMutation.CreditAmount						= ReadElementValue(false);
							if (!TestAmount(this.LedgerMutation.CreditAmount)) {
								this.LedgerMutation.CreditAmount					= "0";
								this.LedgerMutation.bCorrectedCreditAmount			= true;
							}
							break;

						case 10 :
							this.LedgerMutation.CostDesc							= ReadElementValue(false);
							break;

						case 11 :
							this.LedgerMutation.ProductDesc							= ReadElementValue(false);
							break;

						case 12 :
							this.LedgerMutation.ProjectDesc							= ReadElementValue(false);
							break;

					} //switch

				} //if (isStartElement)
			} //loop
			//Increment Counter


			if (this.LedgerMutation.bCorrectedCurrencyCreditAmount
				|| this.LedgerMutation.bCorrectedCurrencyDebitAmount
				|| this.LedgerMutation.bCorrectedCreditAmount
				|| this.LedgerMutation.bCorrectedDebitAmount
				|| this.LedgerMutation.bCorrectedVatAmount) {
					// Any corrected amount in the line counts once towards the summary and marks
					// the journal ID with "**ERR**".
					iCorrections++;
					if (this.LedgerMutation.JournalID != "") {
						this.LedgerMutation.JournalID				= this.LedgerMutation.JournalID + "**ERR**";
					}
					else {
						this.LedgerMutation.JournalID				= "**ERR**";
					}
			}

			this.LedgerMutations.Add(LedgerMutation);

		}//DoReadLine
        //***********************************************
        // TestAmount
        //***********************************************
		private bool TestAmount(string Amount) {


			// Accepts an amount when decimal.Parse succeeds after trimming, and a blank value
			// passes as "0". Parsing uses the current culture's number format, so the accepted
			// strings follow the machine's regional settings. Example: "  " passes and "abc"
			// fails.
			string strAmount						= Amount.ToString().Trim();

			if (strAmount == "") {
				strAmount							= "0";
			}
			try {
				decimal.Parse(strAmount);
				return true;
			}
			catch {
			}
			return false;

		}//TestAmount
        //***********************************************
        // UpdateProgress
        //***********************************************
		private void UpdateProgress() {
			// DoEvents runs on every 501st call: Count reaches 501, messages are pumped so the
			// timer and form can update, and Count returns to 0.
			Count ++;
			if (Count > 500) {
				Application.DoEvents();
				Count = 0;
			}
		}//UpdateProgress
        //***********************************************
        // DoReadVat
        //***********************************************
		private void DoReadVat() {

			// 2.0 VAT: code and percentage are stored. Each vatAmount is added to dVatAmount, and
			// a rejected one counts as 0 and sets bCorrectedVatAmount.
			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "vat") {
					break;
				}

				if (Reader.IsStartElement()) {

					switch (Reader.Name.ToLower()) {


						case "vatcode":
							this.LedgerMutation.VatCode						= ReadElementValue(false);
							break;

						case "vatpercentage":
							this.LedgerMutation.VatPercentage				= ReadElementValue(false);
							break;

						case "vatamount":
							decimal vatAmount								= 0;
							string parseString								= "";
							try {
								parseString									= ReadElementValue(false);
								if (!TestAmount(parseString)) {
									parseString									= "0";
									this.LedgerMutation.bCorrectedVatAmount		= true;
								}
								vatAmount									= CorrAuditFile.ParseCommaDecimal(parseString.ToString().Replace(".",","));
							}
							catch {
							}
							this.LedgerMutation.dVatAmount					= this.LedgerMutation.dVatAmount + vatAmount ;
							break;

					} //switch

				} //if (isStartElement)
			} //loop

		}//DoReadVat
        //***********************************************
        // DoReadCurrency
        //***********************************************
		private void DoReadCurrency() {

			// 2.0 currency: debit and credit amounts are summed separately into the current line.
			// A rejected value counts as 0 and sets its own correction flag.
			while (Reader.Read()) {

				if (Reader.NodeType == XmlNodeType.EndElement && Reader.Name.ToLower() == "currency") {
					break;
				}

				if (Reader.IsStartElement()) {

					decimal cAmnt		= 0;
					string	currency	= "";

					switch (Reader.Name.ToLower()) {

						case "currencycode":
							this.LedgerMutation.CurrencyCode				= ReadElementValue(false);
							break;

						case "currencydebitamount":
							try {
								currency									= ReadElementValue(false);
								if (!TestAmount(currency)) {
									currency								= "0";
									this.LedgerMutation.bCorrectedCurrencyDebitAmount = true;
								}
								cAmnt										= CorrAuditFile.ParseCommaDecimal(currency.ToString().Replace(".",","));
							}
							catch {
							}
							this.LedgerMutation.dCurrencyDebitAmount		= this.LedgerMutation.dCurrencyDebitAmount + cAmnt ;
							break;

						case "currencycreditamount":
							try {
								currency									= ReadElementValue(false);
								if (!TestAmount(currency)) {
									currency								= "0";
									this.LedgerMutation.bCorrectedCurrencyCreditAmount = true;
								}
								cAmnt										= CorrAuditFile.ParseCommaDecimal(currency.ToString().Replace(".",","));
							}
							catch {
							}
							this.LedgerMutation.dCurrencyCreditAmount		= this.LedgerMutation.dCurrencyCreditAmount + cAmnt ;
							break;

					} //switch

				} //if (isStartElement)
			} //loop

		}//DoReadCurrency

        /// <summary>
        /// Returns the text of the current element by reading exactly one node. An empty element
        /// gives "", and when the next node is not text, its Value is returned, such as "" for a
        /// child element or an end tag.
        /// </summary>
        private string ReadElementValue(bool fatal)
        {

            if (Reader.IsEmptyElement)
            {
                string name = Reader.Name;
                UpdateProgress();
                return "";
            }

            string value = "";

            try
            {
                Reader.Read();
                value = Reader.Value;
                // Non-fatal values have double quotes turned into single quotes, so the text He
                // said "x" becomes He said 'x'.
                if (!fatal)
                    value = value.Replace("\"", "'");
                UpdateProgress();
            }
            catch (XmlException ex)
            {

                // On malformed XML, a fatal field shows the line and position and returns an empty
                // string, while a non-fatal field returns one space. ErrorNrs is incremented in
                // both cases.
                ErrorNrs++;

                if (fatal)
                {
                    MessageBox.Show("Fatal error on line  : " + ex.LineNumber + ", position : " + ex.LinePosition);
                }
                else
                {
                    return " ";
                }
            }

            return value;
        }

		/// <summary>
		/// Output files always go to Global.ApplicationDataFolderTemp, and an existing file of the
		/// same name is deleted first.
		/// </summary>
		private StreamWriter OpenFile(string fileName) {
			string path						= System.IO.Path.Combine(Global.ApplicationDataFolderTemp, fileName);
			if (System.IO.File.Exists(path)) {
				System.IO.File.Delete(path);
			}

            FileStream fs					= File.Open( path, FileMode.Create);
			// ASCII encoding turns each non-ASCII character into '?', so accented names lose those
			// letters in the outputs.
			StreamWriter sw					= new StreamWriter(fs, System.Text.Encoding.ASCII);
			return sw;
		}

    } //class
} //namespace
