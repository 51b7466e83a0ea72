/*
 * Loads the plug definitions from Connector.xml in the program folder, lets the caller select one
 * by Id, and then forwards each operation to the single reader object created for that plug. The
 * constructor fills dtPlugs through GetPlugs. SetCurrentPlug stores the choice in Global and in
 * _CurrentPlug, rebuilds dtTables from that plug's Table elements and, when asked, creates the
 * matching reader. Every other public member switches on CurrentPlug and delegates to that reader,
 * so SetCurrentPlug with CreateClass true has to run before them. The Label, smGrid and
 * ProgressBar given to the constructor are only handed on to the readers' constructors.
 */
using System;
using System.IO;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using Janus.Windows.GridEX;
using Microsoft.Win32;

namespace IxroFen
{
	/// <summary>
	/// One instance has one current plug at a time. Selecting another plug creates that plug's
	/// reader but does not clear the reader fields of plugs chosen earlier.
	/// </summary>
	public class Plug
	{
		/// <summary>
		/// Connector.xml is parsed once in the constructor, and each GetPlugs call reads this
		/// in-memory copy again. Changes to the file on disk are therefore not seen until a new
		/// Plug is constructed.
		/// </summary>
		private XmlDocument objXmlDoc;
		/// <summary>
		/// Holds one row per active Plug element and is filled by GetPlugs. SetCurrentPlug finds
		/// the selected plug here by unboxing the Int32 Id column.
		/// </summary>
		public DataTable dtPlugs;
		/// <summary>
		/// Holds the result of the last GetAdministrations call. It is null before that call and
		/// stays null when the current plug is 0.
		/// </summary>
		public DataTable dtAdmins;
		/// <summary>
		/// Holds the table definitions of the current plug and is rebuilt by each SetCurrentPlug
		/// call with CreateClass true. InitTable and GetRows find a row by comparing its Key text
		/// with the number of a Tables member.
		/// </summary>
		public DataTable dtTables;
		/// <summary>
		/// These widgets come from the caller and are only passed to reader constructors. ADME and
		/// AFASDOS get the admin label. SAP and Axapta3 get the progress bar and the export label.
		/// Most readers get the smGrid.
		/// </summary>
		private Label lblProgressAdmin;
		private Label lblProgressExport;
		private smGrid smProgress;
		private ProgressBar pbProgress;
		/// <summary>
		/// There is one reader field per Plugs member, and SetCurrentPlug creates only the field
		/// for the selected plug. Each dispatching method dereferences that field without a null
		/// check, so calling it before the reader exists throws NullReferenceException.
		/// </summary>
		private Multivers mul;
		private King kng;
		private AccountView acv;
		private ExactDos exd;
		private ExactWindows exw;
		private ExactGlobe2000SQLServer exg;
		private AuditFileXML afx;
		private ADME adme;
		private ABW abw;
		private AuditFileASCII afa;
		private AFASDOS afd;
		private Navision370SQL nav370SQL;
		private Navision370 nav370;
		private AFAS2003SQL afas2003SQL;
		private SnelstartV6 ssV6;
		private ZWFina zwf;
		private Omnivers8 omn8;
		private ExactFinancials exf;
		private ExactFinancialsProgress exfp;
		private ExactGlobeWindows egw;
		private SAPclass sap;
		private AFAS2005SQL afas2005SQL;
		private Decade dec;
		private SnelstartV7acc ssV7a;
		private SnelstartV7sql ssV7s;
		private Imuis213 Im213;
		private Imuis351SQL Im351SQL;
		private Minox401 m401;
		private Davilex9 Dav9;
		private Axapta3 Axa3;
		private Opera Ope;
		private ABW55 abw55;
		private Oracle ora;
		private Abacus aba;
		private Ekon ekon;
		private AuditFileXML2 afx2;
		private Omnivers85 omn85;
		private AuditFileXML30 afx30;
		private AFAS2008SQL afas2008SQL;
		/// <summary>
		/// Stores the selected plug. It is set to 0 when SetCurrentPlug finds no row with the
		/// requested Id. No Plugs member has the value 0, so with 0 every switch takes its default
		/// branch or does nothing.
		/// </summary>
		private Plugs _CurrentPlug;
		/// <summary>
		/// These are copied from the selected dtPlugs row. A missing DSN, Uid or Pwd attribute
		/// arrives here as an empty string, because DBNull.ToString() returns an empty string.
		/// </summary>
		private string dsn = "";
		private string uid = "";
		private string pwd = "";

		// constructor
		public Plug(Label _lblProgressAdmin, Label _lblProgressExport, smGrid _smProgress, ProgressBar _pbProgress)
		{
			this.lblProgressAdmin = _lblProgressAdmin;
			this.lblProgressExport = _lblProgressExport;
			this.smProgress = _smProgress;
			this.pbProgress = _pbProgress;

			objXmlDoc = new XmlDocument();
			try
			{
				// The file must sit in the folder of the executable. A missing file or malformed
				// XML makes Load throw, and the catch below handles it.
				objXmlDoc.Load(Application.StartupPath + "\\Connector.xml");
			}
			catch (Exception ex)
			{
				// On failure the constructor shows message 10125 and returns early. dtPlugs and
				// dtTables then stay null and GetPlugs is never called, so any later use of either
				// table throws NullReferenceException.
				Global.MsgBox("10125",new string[] { ex.Message});
				return;
			}

			// De Plug-dataset initialiseren
			dtPlugs = new DataTable();
			// Id is typed Int32 so that SetCurrentPlug can unbox it with a plain (int) cast. The
			// row assignment in GetPlugs converts the Id text, so a non-numeric Id throws there.
			// All other columns hold strings.
			dtPlugs.Columns.Add("Id", System.Type.GetType("System.Int32"));
			dtPlugs.Columns.Add("Key");
			dtPlugs.Columns.Add("Name");
			dtPlugs.Columns.Add("Version");
			dtPlugs.Columns.Add("Database");
			dtPlugs.Columns.Add("DSN");
			dtPlugs.Columns.Add("Uid");
			dtPlugs.Columns.Add("Pwd");
			dtPlugs.Columns.Add("PVersion");
			dtPlugs.Columns.Add("XMLdefinition");
			dtPlugs.Columns.Add("Active");
			dtPlugs.Columns.Add("Seqnr");
			dtPlugs.Columns.Add("DocId");

			// De Table-dataset initialiseren
			dtTables = new DataTable();
			// Export and Enabled start as true for every table. This class never reads them again,
			// and it never fills Folder or File.
			dtTables.Columns.Add("Export", System.Type.GetType("System.Boolean"));
			dtTables.Columns.Add("Enabled", System.Type.GetType("System.Boolean"));
			dtTables.Columns.Add("Key");
			dtTables.Columns.Add("Name");
			dtTables.Columns.Add("FileNameCSV");
			dtTables.Columns.Add("Query");
			dtTables.Columns.Add("Folder");
			dtTables.Columns.Add("File");

			// Alle beschikbare plugs ophalen
			GetPlugs();
		}
		
		/// <summary>
		/// Rebuilds dtPlugs from every Plug element in the cached document. Id, Key, Name, Version
		/// and Database are required. A missing one gives a null attribute and an uncaught
		/// NullReferenceException, which ends the loop and keeps the rows added so far. The
		/// remaining attributes are optional, and each one's catch block supplies a default or
		/// leaves the column empty.
		/// </summary>
		public void GetPlugs()
		{
			// Alles van de ene dataset overhevelen naar de andere onder toevoeging van een Description kolom
			dtPlugs.Rows.Clear();

			// GetElementsByTagName matches Plug elements at any depth, in document order, so a
			// nested Plug element is read as well.
			XmlNodeList nodelstPlugs = objXmlDoc.GetElementsByTagName("Plug");
            // Seqnr is a running counter for default sequence numbers. It continues from the last
            // explicit Seqnr and also advances for inactive plugs, because it is updated before
            // the Active check.
            int Seqnr = 0;
			foreach (XmlNode nodPlug in nodelstPlugs)
			{
				DataRow dr = dtPlugs.NewRow();
				// Id and Key are stored upper-cased. The column converts Id to Int32 on
				// assignment, and SetCurrentPlug later parses Key with Int16.Parse, so both must
				// be plain integers.
				dr["Id"]= ((XmlNode)nodPlug.Attributes["Id"]).Value.ToString().ToUpper();
				dr["Key"]= ((XmlNode)nodPlug.Attributes["Key"]).Value.ToString().ToUpper();
				// Name, Version, Database and PVersion go through Global.TL. DSN, Uid, Pwd, Seqnr,
				// DocId and Active are stored exactly as written, apart from Active being
				// upper-cased.
				dr["Name"]= Global.TL(((XmlNode)nodPlug.Attributes["Name"]).Value.ToString());

                try
                {
                    dr["PVersion"] = Global.TL(((XmlNode)nodPlug.Attributes["PVersion"]).Value.ToString());
                }
                catch { }

                dr["Version"] = Global.TL(((XmlNode)nodPlug.Attributes["Version"]).Value.ToString());
				dr["Database"] = Global.TL(((XmlNode)nodPlug.Attributes["Database"]).Value.ToString());

				// Optionele attributen specifiek voor een bepaalde plug
				try
				{
					// Each optional attribute has its own try. A missing attribute makes
					// Attributes[...] return null, and the exception only leaves that column empty
					// instead of dropping the whole plug.
					dr["DSN"] = ((XmlNode)nodPlug.Attributes["DSN"]).Value.ToString();
				}
				catch {}

				try
				{
					dr["Uid"] = ((XmlNode)nodPlug.Attributes["Uid"]).Value.ToString();
				}
				catch {}

				try
				{
					dr["Pwd"] = ((XmlNode)nodPlug.Attributes["Pwd"]).Value.ToString();
				}
				catch {}

                try
                {
                    // An explicit Seqnr is stored as written and also resets the counter. For
                    // example, a Plug with Seqnr="010" followed by one without Seqnr gives "010"
                    // and then "011". If the value is present but not an integer, the raw text is
                    // stored first, Convert then throws, and the catch overwrites it with the next
                    // counter value.
                    string sSeqnr = ((XmlNode)nodPlug.Attributes["Seqnr"]).Value.ToString();
                    dr["Seqnr"] = ((XmlNode)nodPlug.Attributes["Seqnr"]).Value.ToString(); 
                    Seqnr = System.Convert.ToInt32(sSeqnr);
                }
                catch
                {
                    Seqnr++;
                    // Format d3 pads to at least three digits. A counter of 1 becomes "001", 12
                    // becomes "012", and 1000 stays "1000".
                    dr["Seqnr"] = Seqnr.ToString("d3");
                }

                try
                {
                    // When DocId is missing, the catch copies the plug's Id into DocId.
                    // SetCurrentPlug therefore always has a value to parse into Global.PlugDocId.
                    string sDocId = ((XmlNode)nodPlug.Attributes["DocId"]).Value.ToString();
                    dr["DocId"] = ((XmlNode)nodPlug.Attributes["DocId"]).Value.ToString();
                }
                catch
                {
                    dr["DocId"] = dr["Id"];
                }

                try
                {
                    dr["PVersion"] = Global.TL(((XmlNode)nodPlug.Attributes["PVersion"]).Value.ToString());
                }
                catch { }

                try
                {
                    // Active is upper-cased and defaults to "Y". A missing attribute therefore
                    // means active, and both "n" and "N" hide the plug.
                    dr["Active"] = ((XmlNode)nodPlug.Attributes["Active"]).Value.ToString().ToUpper();
                }
                catch
                {
                    dr["Active"] = "Y";
                }
        
                // InnerXml is the markup inside the Plug element, without the element itself.
                // SetCurrentPlug parses it with LoadXml, which accepts only one root element. The
                // content must therefore be one top-level element that holds the Table elements,
                // or a single Table.
                dr["XMLdefinition"] = nodPlug.InnerXml;

				// Inactive rows are built but never added, so SetCurrentPlug cannot select them.
				if (dr["Active"].ToString() != "N")
				{
					dtPlugs.Rows.Add(dr);
				}
			}		
		}

		// PLUGS
		public bool SetCurrentPlug(int Id)
		{
			// With this overload SetCurrentPlug always rebuilds dtTables and creates the reader.
			return SetCurrentPlug(Id, true);
		}

	    /// <summary>
	    /// Finds the row with the given Id and copies its details into Global and into dsn, uid and
	    /// pwd. Unless CreateClass is false, it then rebuilds dtTables and creates the reader. It
	    /// returns false in three cases: the Id is unknown, the Key matches no case below, or a
	    /// Snelstart installation check fails. In the last two cases _CurrentPlug and dtTables have
	    /// already been changed.
	    /// </summary>
	    public bool SetCurrentPlug(int Id, bool CreateClass)
		{
			// Global.PlugId is set before the search, so it holds the requested Id even when no
			// row matches.
			Global.PlugId = Id;
			string strKeyXML = "";
			bool found = false;
			foreach (DataRow dr in dtPlugs.Rows)
			{
				if (Id == (int)dr["Id"])
				{
                    // The Key text is parsed as Int16 and cast to Plugs. A non-numeric key throws
                    // FormatException. An integer that matches no member is accepted and later
                    // falls into the default branches.
                    _CurrentPlug = (Plugs)System.Int16.Parse(dr["Key"].ToString());
					strKeyXML = dr["XMLdefinition"].ToString();
					found = true;
					
                    dsn = dr["DSN"].ToString();
                    // If no column has exactly the given name, DataRow falls back to a
                    // case-insensitive match. That is how "UID", "PWD" and "name" find the Uid,
                    // Pwd and Name columns.
                    uid = dr["UID"].ToString();
                    pwd = dr["PWD"].ToString();


                    // plug - versiegegevens ophalen, ivm SAP rapport
                    string VersionName = "";
                    // For example, Name "Alpha", Version "2" and Database "SQL" give "Alpha 2
                    // (SQL)". With Version and Database both empty the result is "Alpha ",
                    // including the trailing space.
                    VersionName = dr["name"].ToString() + " ";
                    if (dr["Version"].ToString() != "")
                    {
                        VersionName = VersionName + dr["Version"].ToString() + " ";
                    }
                    if (dr["Database"].ToString() != "")
                    {
                        VersionName = VersionName + "(" + dr["Database"].ToString() + ")";
                    }
                    Global.PlugName = VersionName;

                    try
                    {
                        Global.PlugVersion = dr["PVersion"].ToString();
                    }
                    catch { }

                    try
                    {
                        // DocId must fit in an Int16. When parsing fails, the catch leaves
                        // Global.PlugDocId at the value from an earlier selection.
                        Global.PlugDocId = System.Int16.Parse(dr["DocId"].ToString());
                    }
                    catch {}

					// Ids are not checked for uniqueness, so the first active row with the
					// requested Id is used.
					break;
				}
			}

			if (!found)
			{
				// Resetting to 0 sends every later dispatch to its default branch, instead of
				// letting it use the reader of a previously selected plug.
				_CurrentPlug = 0;
				return false;
			}

			// With CreateClass false, only the lookup, the Global values and the connection fields
			// are updated. dtTables and the reader fields keep what an earlier call left, so the
			// dispatch methods work only if that earlier call created the reader for this same
			// plug.
			if (CreateClass == false)
			{
				return true;
			}

			// Plug-dataset ophalen en onderliggende tabellen initialiseren
			XmlDocument xmlPlugs = new XmlDocument();
			// LoadXml throws XmlException when the stored inner markup is empty or has more than
			// one top-level element.
			xmlPlugs.LoadXml(strKeyXML);
				
			// Table elements at any depth are used, in document order, and each one becomes a
			// dtTables row in that order.
			XmlNodeList nodelstTables = xmlPlugs.GetElementsByTagName("Table");
			dtTables.Rows.Clear();
			foreach (XmlNode nodTable in nodelstTables)
			{
				DataRow dr = dtTables.NewRow();
				dr["Export"]= true;
				dr["Enabled"]= true;
				// Key, FileNameCSV, Name and Query are required. A missing one throws
				// NullReferenceException, which leaves dtTables partly filled.
				dr["Key"]= ((XmlNode)nodTable.Attributes["Key"]).Value ;
				dr["FileNameCSV"]= ((XmlNode)nodTable.Attributes["FileNameCSV"]).Value;
				dr["Name"]= Global.TL(((XmlNode)nodTable.Attributes["Name"]).Value);
					
				string Query = ((XmlNode)nodTable.Attributes["Query"]).Value;

				// query-tekens in de query setten die in
				// het xml-bestand problemen kunnen veroorzaken ( <, >, = )
				// en niet gebruikt kunnen worden.
				Query = Query.Replace("[ne]", "<>");
				// The tokens are replaced wherever they occur in the text. For example,
				// "Amount[ge]0 AND Code[ne]'X'" becomes "Amount>=0 AND Code<>'X'".
				Query = Query.Replace("[ge]", ">=");
				Query = Query.Replace("[le]", "<=");
				Query = Query.Replace("[gt]", ">");
				Query = Query.Replace("[lt]", "<");
				Query = Query.Replace("[eq]", "=");

				// query-tekens wegfilteren die teveel spaties geven ( bv TAB, CR)
				Query = Query.Replace("\t", "");
				// Tabs and line breaks are removed, not replaced by a space, so words separated
				// only by one are joined. For example, "SELECT *", a line break and "FROM T"
				// become "SELECT *FROM T". The query in the XML must therefore keep a real space
				// at such breaks.
				Query = Query.Replace("\r", "");
				Query = Query.Replace("\n", "");

				// De query zoveel mogelijk inkorten (belang voor verzoek naar derde-partij software)
				Query = Query.Replace("  ", " ");
				Query = Query.Replace("  ", " ");
				Query = Query.Replace("  ", " ");

				dr["Query"]= Query;
				// Rows are added in the order of the Table elements, which is the order InitTable
				// and GetRows search them.
				dtTables.Rows.Add(dr);
			}		
				
			// Only the reader that matches the selected plug is created. Constructor arguments
			// differ per reader: some take the progress grid, some also take the admin label or
			// the progress bar and export label, and some take nothing.
			switch (CurrentPlug)
			{
				case Plugs.Plug1MultiversForWindows:
					mul = new Multivers(smProgress);
					if (mul == null)
					{
						return false;
					}
					break;

				case Plugs.Plug2King:
					kng = new King();
					if (kng == null)
					{
						return false;
					}
					break;

				case Plugs.Plug3AccountView:
					acv = new AccountView(smProgress);
					if (acv == null)
					{
						return false;
					}
					break;

				case Plugs.Plug4ExactDos:
					exd = new ExactDos(smProgress);
					if (exd == null)
					{
						return false;
					}
					break;

				case Plugs.Plug5ExactWindows:
					exw = new ExactWindows(smProgress);
					if (exw == null)
					{
						return false;
					}
					break;

				case Plugs.Plug6ExactGlobe2000SQLServer:
					exg = new ExactGlobe2000SQLServer(smProgress);
					if (exg == null)
					{
						return false;
					}
					break;

				case Plugs.Plug7AuditFileXML:
					afx = new AuditFileXML();
					if (afx == null)
					{
						return false;
					}
					break;

				case Plugs.Plug8ADME:
					adme = new ADME(lblProgressAdmin, smProgress);
					if (adme == null)
					{
						return false;
					}
					break;

				case Plugs.Plug9ABW:
					abw = new ABW(smProgress);
					if (abw == null)
					{
						return false;
					}
					break;

				case Plugs.Plug10AuditFileASCII:
					afa = new AuditFileASCII(smProgress);
					if (afa == null)
					{
						return false;
					}
					break;

				case Plugs.Plug11AFASDOS:
					afd = new AFASDOS(lblProgressAdmin, smProgress);
					if (afd == null)
					{
						return false;
					}
					break;

				case Plugs.Plug12Navision370SQL:
					nav370SQL = new Navision370SQL(smProgress);
					if (nav370SQL == null)
					{
						return false;
					}
					break;

				case Plugs.Plug13Navision370:
					nav370 = new Navision370();
					if (nav370 == null)
					{
						return false;
					}
					break;

				case Plugs.Plug14AFAS2003SQL:
					afas2003SQL = new AFAS2003SQL(smProgress);
					if (afas2003SQL == null)
					{
						return false;
					}
					break;

				case Plugs.Plug15SnelstartV6:
                    ssV6 = new SnelstartV6(smProgress);
                    if (ssV6 == null)
                    {
                        return false;
                    }
                    // Besides being created, the Snelstart V6 and V7acc readers must report an
                    // installation. When that check fails, the method returns false, but the
                    // reader and _CurrentPlug are already set.
                    if (!ssV6.IsSnelstartInstalled())
                    {
                        return false;
                    }
                    break;

				case Plugs.Plug16zwFina:
                    zwf = new ZWFina(smProgress);
                    if (zwf == null)
                    {
                        return false;
                    }
                    break;

				case Plugs.Plug17Omnivers8:
                    omn8 = new Omnivers8(smProgress);
                    if (omn8 == null)
                    {
                        return false;
                    }
                    break;

				case Plugs.Plug18ExactFinancials:
                    exf = new ExactFinancials(smProgress);
                    if (exf == null)
                    {
                        return false;
                    }
                    break;

				case Plugs.Plug19ExactGlobeWindows:
                    egw = new ExactGlobeWindows(smProgress);
                    if (egw == null)
                    {
                        return false;
                    }
                    break;

                case Plugs.Plug20SAP:
                    // SAP and Axapta3 are the only readers that receive the progress bar and the
                    // export label.
                    sap = new SAPclass(smProgress, pbProgress, lblProgressExport);
                    if (sap == null)
                    {
                        return false;
                    }
                    break;

                case Plugs.Plug21AFAS2005SQL:
                    afas2005SQL = new AFAS2005SQL(smProgress);
                    if (afas2005SQL == null)
                    {
                        return false;
                    }
                    break;

                case Plugs.Plug22Decade:
                    dec = new Decade(smProgress);
                    if (dec == null)
                    {
                        return false;
                    }
                    break;

                case Plugs.Plug23SnelstartV7acc:
                    ssV7a = new SnelstartV7acc(smProgress);
                    if (ssV7a == null)
                    {
                        return false;
                    }
                    if (!ssV7a.IsSnelstartInstalled())
                    {
                        return false;
                    }
                    break;

                case Plugs.Plug24SnelstartV7sql:
                    ssV7s = new SnelstartV7sql(smProgress);
                    if (ssV7s == null)
                    {
                        return false;
                    }
                    break;

                case Plugs.Plug25Imuis213:
                    Im213 = new Imuis213(smProgress);
                    if (Im213 == null)
                    {
                        return false;
                    }
                    break;

                case Plugs.Plug39Imuis351SQL:
                    Im351SQL = new Imuis351SQL(smProgress);
                    if (Im351SQL == null)
                    {
                        return false;
                    }
                    break;

                case Plugs.Plug26Minox401:
                    m401 = new Minox401(smProgress);
                    if (m401 == null)
                    {
                        return false;
                    }
                    break;

                case Plugs.Plug27Davilex9:
                    Dav9 = new Davilex9(smProgress);
                    if (Dav9 == null)
                    {
                        return false;
                    }
                    break;

                case Plugs.Plug28ExactFinancialsProgress:
                    exfp = new ExactFinancialsProgress(smProgress);
                    if (exfp == null)
                    {
                        return false;
                    }
                    break;

                case Plugs.Plug29Axapta3:
                    Axa3 = new Axapta3(smProgress, pbProgress, lblProgressExport);
                    if (Axa3 == null)
                    {
                        return false;
                    }
                    break;

                case Plugs.Plug30Opera:
                    Ope = new Opera(smProgress);
                    if (Ope == null)
                    {
                        return false;
                    }
                    break;
        
                case Plugs.Plug31ABW55:
                    abw55 = new ABW55(smProgress);
                    if (abw55 == null)
                    {
                        return false;
                    }
                    break;

                case Plugs.Plug32Oracle:
                    ora = new Oracle(smProgress);
                    if (ora == null)
                    {
                        return false;
                    }
                    break;

                case Plugs.Plug33Ekon:
                    ekon = new Ekon(smProgress);
                    if (ekon == null)
                    {
                        return false;
                    }
                    break;

                case Plugs.Plug34Abacus:
                    aba = new Abacus(smProgress);
                    if (aba == null)
                    {
                        return false;
                    }
                    break;

                case Plugs.Plug35AuditFileXML:
                    afx2 = new AuditFileXML2(smProgress);
                    if (afx2 == null)
                    {
                        return false;
                    }
                    break;

                case Plugs.Plug36Omnivers85:
                    omn85 = new Omnivers85(smProgress);
                    if (omn85 == null)
                    {
                        return false;
                    }
                    break;

                case Plugs.Plug37AuditFileXML30:
                    afx30 = new AuditFileXML30(smProgress);
                    if (afx30 == null)
                    {
                        return false;
                    }
                    break;

                case Plugs.Plug38AFAS2008SQL:
                    afas2008SQL = new AFAS2008SQL(smProgress);
                    if (afas2008SQL == null)
                    {
                        return false;
                    }
                    break;


				// A Key that parses to a value with no case here ends in this branch and returns
				// false. dtTables has already been rebuilt for it.
				default :
					return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// Every dispatching switch reads this property. It has no setter, so only SetCurrentPlug
		/// changes it.
		/// </summary>
		public Plugs CurrentPlug
		{
			get { return _CurrentPlug; }
		}
		
		
		/// <summary>
		/// Replaces dtAdmins with the administration list from the current reader. Every Plugs
		/// member has a case. Because dtAdmins is cleared first, it stays null only when the
		/// current plug is 0 or an unmatched value.
		/// </summary>
		public void GetAdministrations()
		{
			dtAdmins = null;

			switch (CurrentPlug)
			{
				case Plugs.Plug1MultiversForWindows:
					// Multivers is the only reader given the DSN from Connector.xml, and it gets
					// it just before its administrations are listed.
					mul.DSN = dsn;
					dtAdmins = mul.GetAdministrations();
					break;

				case Plugs.Plug2King:
					dtAdmins = kng.GetAdministrations();
					break;

				case Plugs.Plug3AccountView:
					dtAdmins = acv.GetAdministrations();
					break;

				case Plugs.Plug4ExactDos:
					dtAdmins = exd.GetAdministrations();
					break;

				case Plugs.Plug5ExactWindows:
					dtAdmins = exw.GetAdministrations();
					break;

				case Plugs.Plug6ExactGlobe2000SQLServer:
					dtAdmins = exg.GetAdministrations();
					break;

				case Plugs.Plug7AuditFileXML:
					dtAdmins = afx.GetAdministrations();
					break;

				case Plugs.Plug8ADME:
					dtAdmins = adme.GetAdministrations();
					break;

				case Plugs.Plug9ABW:
					dtAdmins = abw.GetAdministrations();
					break;

                case Plugs.Plug31ABW55:
                    dtAdmins = abw55.GetAdministrations();
                    break;
        
                case Plugs.Plug10AuditFileASCII:
					dtAdmins = afa.GetAdministrations();
					break;

				case Plugs.Plug11AFASDOS:
					dtAdmins = afd.GetAdministrations();
					break;

				case Plugs.Plug12Navision370SQL:
					dtAdmins = nav370SQL.GetAdministrations();
					break;

				case Plugs.Plug13Navision370:
					dtAdmins = nav370.GetAdministrations();
					break;

				case Plugs.Plug14AFAS2003SQL:
					dtAdmins = afas2003SQL.GetAdministrations();
					break;

				case Plugs.Plug15SnelstartV6:
					dtAdmins = ssV6.GetAdministrations();
					break;

				case Plugs.Plug16zwFina:
					dtAdmins = zwf.GetAdministrations();
					break;

				case Plugs.Plug17Omnivers8:
					dtAdmins = omn8.GetAdministrations();
					break;

				case Plugs.Plug18ExactFinancials:
					dtAdmins = exf.GetAdministrations();
					break;

				case Plugs.Plug19ExactGlobeWindows:
					dtAdmins = egw.GetAdministrations();
					break;

                case Plugs.Plug20SAP:
                    dtAdmins = sap.GetAdministrations();
                    break;

                case Plugs.Plug21AFAS2005SQL:
                    dtAdmins = afas2005SQL.GetAdministrations();
                    break;

                case Plugs.Plug38AFAS2008SQL:
                    dtAdmins = afas2008SQL.GetAdministrations();
                    break;

                case Plugs.Plug22Decade:
                    dtAdmins = dec.GetAdministrations();
                    break;

                case Plugs.Plug23SnelstartV7acc:
                    dtAdmins = ssV7a.GetAdministrations();
                    break;

                case Plugs.Plug24SnelstartV7sql:
                    dtAdmins = ssV7s.GetAdministrations();
                    break;

                case Plugs.Plug25Imuis213:
                    dtAdmins = Im213.GetAdministrations();
                    break;

                case Plugs.Plug39Imuis351SQL:
                    dtAdmins = Im351SQL.GetAdministrations();
                    break;

                case Plugs.Plug26Minox401:
                    dtAdmins = m401.GetAdministrations();
                    break;

                case Plugs.Plug27Davilex9:
                    dtAdmins = Dav9.GetAdministrations();
                    break;

                case Plugs.Plug28ExactFinancialsProgress:
                    dtAdmins = exfp.GetAdministrations();
                    break;

                case Plugs.Plug29Axapta3:
                    dtAdmins = Axa3.GetAdministrations();
                    break;

                case Plugs.Plug30Opera:
                    dtAdmins = Ope.GetAdministrations();
                    break;

                case Plugs.Plug32Oracle:
                    dtAdmins = ora.GetAdministrations();
                    break;

                case Plugs.Plug33Ekon:
                    dtAdmins = ekon.GetAdministrations();
                    break;

                case Plugs.Plug34Abacus:
                    dtAdmins = aba.GetAdministrations();
                    break;

                case Plugs.Plug35AuditFileXML:
                    dtAdmins = afx2.GetAdministrations();
                    break;

                case Plugs.Plug36Omnivers85:
                    dtAdmins = omn85.GetAdministrations();
                    break;

                case Plugs.Plug37AuditFileXML30:
                    dtAdmins = afx30.GetAdministrations();
                    break;

			}
		}

		/// <summary>
		/// Forwards the logon to the current reader, passing only the arguments that reader takes.
		/// server goes to plugs 6, 14, 19, 21, 38 and 39. FinancialYear goes to plugs 1, 8, 17 and
		/// 36. SpareArea goes to plugs 1, 21, 30 and 38. King and the audit file plugs 7, 10, 35
		/// and 37 return true without calling a reader.
		/// </summary>
		public bool LogOn(string server, string dbname, string FinancialYear, string SpareArea)
		{
			switch (CurrentPlug)
			{
				case Plugs.Plug1MultiversForWindows:
					return mul.LogOn(dbname, FinancialYear, SpareArea);

				case Plugs.Plug2King:
					// er is in 2003 een andere routine als in de oude smConnector
					return true;

				case Plugs.Plug3AccountView:
					return acv.LogOn(dbname);

				case Plugs.Plug4ExactDos:
					return exd.LogOn(dbname);

				case Plugs.Plug5ExactWindows:
					return exw.LogOn(dbname);

				case Plugs.Plug6ExactGlobe2000SQLServer:
					return exg.LogOn(server, dbname);

				case Plugs.Plug7AuditFileXML:
					return true;

				case Plugs.Plug8ADME:
					return adme.LogOn(dbname, FinancialYear);

				case Plugs.Plug9ABW:
					return abw.LogOn(dbname);

                case Plugs.Plug31ABW55:
                    return abw55.LogOn(dbname);
        
                case Plugs.Plug10AuditFileASCII:
					return true;

				case Plugs.Plug11AFASDOS:
					return afd.LogOn(dbname);

				case Plugs.Plug12Navision370SQL:
					return nav370SQL.LogOn(dbname);

				case Plugs.Plug13Navision370:
					return nav370.LogOn(dbname);

				case Plugs.Plug14AFAS2003SQL:
					return afas2003SQL.LogOn(server, dbname);

				case Plugs.Plug15SnelstartV6:
					return ssV6.LogOn(dbname);

				case Plugs.Plug16zwFina:
					return zwf.LogOn(dbname);

				case Plugs.Plug17Omnivers8:
					return omn8.LogOn(dbname, FinancialYear);

				case Plugs.Plug18ExactFinancials:
					return exf.LogOn(dbname);

				case Plugs.Plug19ExactGlobeWindows:
					return egw.LogOn(server, dbname);

				case Plugs.Plug20SAP:
					return sap.LogOn(dbname);

                case Plugs.Plug21AFAS2005SQL:
                    return afas2005SQL.LogOn(server, dbname, SpareArea);

                case Plugs.Plug38AFAS2008SQL:
                    return afas2008SQL.LogOn(server, dbname, SpareArea);

                case Plugs.Plug22Decade:
                    return dec.LogOn(dbname);

                case Plugs.Plug23SnelstartV7acc:
                    return ssV7a.LogOn(dbname);

                case Plugs.Plug24SnelstartV7sql:
                    return ssV7s.LogOn(dbname);

                case Plugs.Plug25Imuis213:
                    return Im213.LogOn(dbname);

                case Plugs.Plug39Imuis351SQL:
                    return Im351SQL.LogOn(server,dbname);

                case Plugs.Plug26Minox401:
                    return m401.LogOn(dbname);

                case Plugs.Plug27Davilex9:
                    return Dav9.LogOn(dbname);

                case Plugs.Plug28ExactFinancialsProgress:
                    return exfp.LogOn(dbname);

                case Plugs.Plug29Axapta3:
                    return Axa3.LogOn(dbname);

				case Plugs.Plug30Opera:
                    return Ope.LogOn(dbname, SpareArea);

                case Plugs.Plug32Oracle:
                    return ora.LogOn(dbname);

                case Plugs.Plug33Ekon:
                    return ekon.LogOn(dbname);

                case Plugs.Plug34Abacus:
                    return aba.LogOn(dbname);

                case Plugs.Plug35AuditFileXML:
                    return true;

                case Plugs.Plug36Omnivers85:
                    return omn85.LogOn(dbname, FinancialYear);

                case Plugs.Plug37AuditFileXML30:
                    return true;

				default :
					return false;
			}
		}

		/// <summary>
		/// Only the Multivers reader has a logoff call here. Every other plug returns false without
		/// calling its reader.
		/// </summary>
		public bool LogOff()
		{
			switch (CurrentPlug)
			{
				case Plugs.Plug1MultiversForWindows:
					return mul.LogOff();

				default :
					return false;
			}
		}

		/// <summary>
		/// Writes a log line, then forwards to the current reader's database location method. Plugs
		/// 1, 7, 10, 13, 35 and 37 have no case here, so they return false, as does plug 0.
		/// </summary>
		public bool SetDatabaseLocation()
		{
			Global.LogFileWrite("SetDatabaseLocation pressed");
			switch (CurrentPlug)
			{
				case Plugs.Plug2King:
					return kng.SetDatabaseLocation();

				case Plugs.Plug3AccountView:
					return acv.SetDatabaseLocation();

				case Plugs.Plug4ExactDos:
					return exd.SetDatabaseLocation();

				case Plugs.Plug5ExactWindows:
					return exw.SetDatabaseLocation();

				case Plugs.Plug6ExactGlobe2000SQLServer:
					// The two Exact Globe readers spell the method with a lower-case l, as
					// SetDatabaselocation.
					return exg.SetDatabaselocation();

				case Plugs.Plug8ADME:
					return adme.SetDatabaseLocation();

				case Plugs.Plug9ABW:
					return abw.SetDatabaseLocation();

                case Plugs.Plug31ABW55:
                    return abw55.SetDatabaseLocation();
        
                case Plugs.Plug11AFASDOS:
					return afd.SetDatabaseLocation();

				case Plugs.Plug12Navision370SQL:
					return nav370SQL.SetDatabaseLocation();

				case Plugs.Plug14AFAS2003SQL:
					return afas2003SQL.SetDatabaseLocation();

				case Plugs.Plug15SnelstartV6:
					return ssV6.SetDatabaseLocation();

				case Plugs.Plug16zwFina:
					return zwf.SetDatabaseLocation();

				case Plugs.Plug17Omnivers8:
					return omn8.SetDatabaseLocation();

				case Plugs.Plug18ExactFinancials:
					return exf.SetDatabaseLocation();

				case Plugs.Plug19ExactGlobeWindows:
					return egw.SetDatabaselocation();

				case Plugs.Plug20SAP:
					return sap.SetDatabaseLocation();

                case Plugs.Plug21AFAS2005SQL:
                    return afas2005SQL.SetDatabaseLocation();

                case Plugs.Plug38AFAS2008SQL:
                    return afas2008SQL.SetDatabaseLocation();

                case Plugs.Plug22Decade:
                    return dec.SetDatabaseLocation();

                case Plugs.Plug23SnelstartV7acc:
                    return ssV7a.SetDatabaseLocation();

                case Plugs.Plug24SnelstartV7sql:
                    return ssV7s.SetDatabaseLocation();

                case Plugs.Plug26Minox401:
                    return m401.SetDatabaseLocation();

                case Plugs.Plug25Imuis213:
                    return Im213.SetDatabaseLocation();

                case Plugs.Plug39Imuis351SQL:
                    return Im351SQL.SetDatabaseLocation();

                case Plugs.Plug27Davilex9:
                    return Dav9.SetDatabaseLocation();

                case Plugs.Plug28ExactFinancialsProgress:
                    return exfp.SetDatabaseLocation();

                case Plugs.Plug29Axapta3:
                    return Axa3.SetDatabaseLocation();

                case Plugs.Plug30Opera:
                    return Ope.SetDatabaseLocation();

                case Plugs.Plug32Oracle:
                    return ora.SetDatabaseLocation();

                case Plugs.Plug33Ekon:
                    return ekon.SetDatabaseLocation();

                case Plugs.Plug34Abacus:
                    return aba.SetDatabaseLocation();

                case Plugs.Plug36Omnivers85:
                    return omn85.SetDatabaseLocation();

				default :
					return false;
			}
		}

		/// <summary>
		/// Each numeric value must equal a Key attribute in Connector.xml, because SetCurrentPlug
		/// casts the parsed Key straight to this enum. Renumbering a member changes which Plug
		/// element selects it.
		/// </summary>
		public enum Plugs
		{
			Plug1MultiversForWindows = 1,
			Plug2King = 2,
			Plug3AccountView = 3,
			Plug4ExactDos = 4,
			Plug5ExactWindows = 5,
			Plug6ExactGlobe2000SQLServer = 6,
			Plug7AuditFileXML = 7,
			Plug8ADME = 8,
			Plug9ABW = 9,
			Plug10AuditFileASCII = 10,
			Plug11AFASDOS = 11,
			Plug12Navision370SQL = 12,
			Plug13Navision370 = 13,
			Plug14AFAS2003SQL = 14,
			Plug15SnelstartV6 = 15,
			Plug16zwFina = 16,
            Plug17Omnivers8 = 17,
			Plug18ExactFinancials = 18,
			Plug19ExactGlobeWindows = 19,
			Plug20SAP = 20,
            Plug21AFAS2005SQL = 21,
            Plug22Decade = 22,
			Plug23SnelstartV7acc = 23,
            Plug24SnelstartV7sql = 24,
			Plug25Imuis213 = 25,
            Plug26Minox401 = 26,
            Plug27Davilex9 = 27,
            Plug28ExactFinancialsProgress = 28,
            Plug29Axapta3 = 29,
            Plug30Opera = 30,
            Plug31ABW55 = 31,
            Plug32Oracle = 32,
            Plug33Ekon = 33,
            Plug34Abacus = 34,
            Plug35AuditFileXML = 35,
            Plug36Omnivers85 = 36,
            Plug37AuditFileXML30 = 37,
            Plug38AFAS2008SQL = 38,
            Plug39Imuis351SQL = 39
		}



		/// <summary>
		/// Member values are compared as decimal text with the Key attribute of Table elements.
		/// LedgerMutation is found under Key "7", while a key written as "07" would not match.
		/// </summary>
		public enum Tables
		{
			Ledger = 1,
			Supplier = 2,
			Customer = 3,
			Journal = 4,
			CostCenter = 5,
			CostType = 6,
			LedgerMutation = 7,
			CustomerMutation = 8,
			SupplierMutation = 9,
			VATcode = 10,
			User = 11,
			UserGroup = 12,
			Right = 13,
			UserGroupUser = 14,
			UserGroupRight = 15,
			AccountsPayable = 16,
			AccountsReceivable = 17,
		}

		/// <summary>
		/// Finds the dtTables row whose Key equals the table's number and passes the table, its
		/// prepared query and CountRows to the current reader. It returns false when the current
		/// plug defines no such table. It also returns false for King and plug 7, which have no
		/// case here and are served by GetRows.
		/// </summary>
		public bool InitTable(Tables Table, bool CountRows)
		{
			// For example, Tables.Customer gives the key "3".
			string Key = ((int)Table).ToString();
			// The first row with a matching key is used. Export and Enabled are not consulted.
			foreach (DataRow dr in dtTables.Rows)
			{
				if (Key == dr["Key"].ToString())
				{
					switch (CurrentPlug)
					{
						case Plugs.Plug1MultiversForWindows:
							return mul.InitTable(Table, dr["Query"].ToString(), CountRows);

						case Plugs.Plug3AccountView:
							return acv.InitTable(Table, dr["Query"].ToString(), CountRows);

						case Plugs.Plug4ExactDos:
							// Exact DOS, Exact Windows and ADME receive no query from
							// Connector.xml. SAP and Axapta3, further down, receive only the
							// table.
							return exd.InitTable(Table, CountRows);

						case Plugs.Plug5ExactWindows:
							return exw.InitTable(Table, CountRows);

						case Plugs.Plug6ExactGlobe2000SQLServer:
							return exg.InitTable(Table, dr["Query"].ToString(), CountRows);

						case Plugs.Plug8ADME:
							return adme.InitTable(Table, CountRows);

						case Plugs.Plug9ABW:
							return abw.InitTable(Table, dr["Query"].ToString(), CountRows);

                        case Plugs.Plug31ABW55:
                            return abw55.InitTable(Table, dr["Query"].ToString(), CountRows);
        
                        case Plugs.Plug10AuditFileASCII:
							return afa.InitTable(Table, dr["Query"].ToString(), CountRows);

						case Plugs.Plug11AFASDOS:
							return afd.InitTable(Table, dr["Query"].ToString(), CountRows);

						case Plugs.Plug12Navision370SQL:
							return nav370SQL.InitTable(Table, dr["Query"].ToString(), CountRows);

						case Plugs.Plug13Navision370:
							return nav370.InitTable(Table, dr["Query"].ToString(), CountRows);

						case Plugs.Plug14AFAS2003SQL:
							return afas2003SQL.InitTable(Table, dr["Query"].ToString(), CountRows);

						case Plugs.Plug15SnelstartV6:
							return ssV6.InitTable(Table, dr["Query"].ToString(), CountRows);

						case Plugs.Plug16zwFina:
							return zwf.InitTable(Table, dr["Query"].ToString(), CountRows);

						case Plugs.Plug17Omnivers8:
							return omn8.InitTable(Table, dr["Query"].ToString(), CountRows);

						case Plugs.Plug18ExactFinancials:
							return exf.InitTable(Table, dr["Query"].ToString(), CountRows);

						case Plugs.Plug19ExactGlobeWindows:
							return egw.InitTable(Table, dr["Query"].ToString(), CountRows);

						case Plugs.Plug20SAP:
							return sap.InitTable(Table);

                        case Plugs.Plug21AFAS2005SQL:
                            return afas2005SQL.InitTable(Table, dr["Query"].ToString(), CountRows);

                        case Plugs.Plug38AFAS2008SQL:
                            return afas2008SQL.InitTable(Table, dr["Query"].ToString(), CountRows);

                        case Plugs.Plug22Decade:
                            return dec.InitTable(Table, dr["Query"].ToString(), CountRows);

                        case Plugs.Plug23SnelstartV7acc:
                            return ssV7a.InitTable(Table, dr["Query"].ToString(), CountRows);

                        case Plugs.Plug24SnelstartV7sql:
                            return ssV7s.InitTable(Table, dr["Query"].ToString(), CountRows);

                        case Plugs.Plug25Imuis213:
                            return Im213.InitTable(Table, dr["Query"].ToString(), CountRows);

                        case Plugs.Plug39Imuis351SQL:
                            return Im351SQL.InitTable(Table, dr["Query"].ToString(), CountRows);

                        case Plugs.Plug26Minox401:
                            return m401.InitTable(Table, dr["Query"].ToString(), CountRows);

                        case Plugs.Plug27Davilex9:
                            return Dav9.InitTable(Table, dr["Query"].ToString(), CountRows);

                        case Plugs.Plug28ExactFinancialsProgress:
                            return exfp.InitTable(Table, dr["Query"].ToString(), CountRows);

                        case Plugs.Plug29Axapta3:
                            return Axa3.InitTable(Table);

                        case Plugs.Plug30Opera:
                            return Ope.InitTable(Table, dr["Query"].ToString(), CountRows);

                        case Plugs.Plug32Oracle:
                            return ora.InitTable(Table, dr["Query"].ToString(), CountRows);

                        case Plugs.Plug33Ekon:
                            return ekon.InitTable(Table, dr["Query"].ToString(), CountRows);

                        case Plugs.Plug34Abacus:
                            return aba.InitTable(Table, dr["Query"].ToString(), CountRows);

                        case Plugs.Plug35AuditFileXML:
                            return afx2.InitTable(Table, dr["Query"].ToString(), CountRows);

                        case Plugs.Plug36Omnivers85:
                            return omn85.InitTable(Table, dr["Query"].ToString(), CountRows);

                        case Plugs.Plug37AuditFileXML30:
                            return afx30.InitTable(Table, dr["Query"].ToString(), CountRows);
   
						default :
							return false;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Delegates to the current reader's GetNextRow. King, plug 7 and an unmatched plug have no
		/// case here and return null.
		/// </summary>
		public DataRow[] GetNextRow()
		{
			switch (CurrentPlug)
			{
				case Plugs.Plug1MultiversForWindows:
					return mul.GetNextRow();

				case Plugs.Plug3AccountView:
					return acv.GetNextRow();

				case Plugs.Plug4ExactDos:
					return exd.GetNextRow();

				case Plugs.Plug5ExactWindows:
					return exw.GetNextRow();

				case Plugs.Plug6ExactGlobe2000SQLServer:
					return exg.GetNextRow();

				case Plugs.Plug8ADME:
					return adme.GetNextRow();

				case Plugs.Plug9ABW:
					return abw.GetNextRow();

                case Plugs.Plug31ABW55:
                    return abw55.GetNextRow();
        
                case Plugs.Plug10AuditFileASCII:
					return afa.GetNextRow();

				case Plugs.Plug11AFASDOS:
					return afd.GetNextRow();

				case Plugs.Plug12Navision370SQL:
					return nav370SQL.GetNextRow();

				case Plugs.Plug13Navision370:
					return nav370.GetNextRow();

				case Plugs.Plug14AFAS2003SQL:
					return afas2003SQL.GetNextRow();

				case Plugs.Plug15SnelstartV6:
					return ssV6.GetNextRow();

				case Plugs.Plug16zwFina:
					return zwf.GetNextRow();

				case Plugs.Plug17Omnivers8:
					return omn8.GetNextRow();

				case Plugs.Plug18ExactFinancials:
					return exf.GetNextRow();

				case Plugs.Plug19ExactGlobeWindows:
					return egw.GetNextRow();

				case Plugs.Plug20SAP:
					return sap.GetNextRow();

                case Plugs.Plug21AFAS2005SQL:
                    return afas2005SQL.GetNextRow();

                case Plugs.Plug38AFAS2008SQL:
                    return afas2008SQL.GetNextRow();

                case Plugs.Plug22Decade:
                    return dec.GetNextRow();

                case Plugs.Plug23SnelstartV7acc:
                    return ssV7a.GetNextRow();

                case Plugs.Plug24SnelstartV7sql:
                    return ssV7s.GetNextRow();

                case Plugs.Plug25Imuis213:
                    return Im213.GetNextRow();

                case Plugs.Plug39Imuis351SQL:
                    return Im351SQL.GetNextRow();

                case Plugs.Plug26Minox401:
                    return m401.GetNextRow();

                case Plugs.Plug27Davilex9:
                    return Dav9.GetNextRow();

                case Plugs.Plug28ExactFinancialsProgress:
                    return exfp.GetNextRow();

                case Plugs.Plug29Axapta3:
                    return Axa3.GetNextRow();

                case Plugs.Plug30Opera:
                    return Ope.GetNextRow();

                case Plugs.Plug32Oracle:
                    return ora.GetNextRow();

                case Plugs.Plug33Ekon:
                    return ekon.GetNextRow();

                case Plugs.Plug34Abacus:
                    return aba.GetNextRow();

                case Plugs.Plug35AuditFileXML:
                    return afx2.GetNextRow();

                case Plugs.Plug36Omnivers85:
                    return omn85.GetNextRow();

                case Plugs.Plug37AuditFileXML30:
                    return afx30.GetNextRow();
    
                default :
					return null;
			}
		}

		/// <summary>
		/// Reads a whole table, but only for King and plug 7. King also gets the row's File and
		/// Query values. Because this class never fills File, King receives an empty string there
		/// unless other code sets it in the public dtTables. Every other plug, and a key the
		/// current plug does not define, gives null.
		/// </summary>
		public DataTable GetRows(Tables Table)
		{
			string Key = ((int)Table).ToString();
			foreach (DataRow dr in dtTables.Rows)
			{
				if (Key == dr["Key"].ToString())
				{
					switch (CurrentPlug)
					{
						case Plugs.Plug2King:
							return kng.GetRows(Table, dr["File"].ToString(), dr["Query"].ToString());

						case Plugs.Plug7AuditFileXML:
							return afx.GetRows(Table);
		
						default :
							return null;
					}
				}
			}
			return null;
		}

		
		/// <summary>
		/// Passes the selection range to the current reader. Most readers get both year and period
		/// ranges. King and plugs 7, 8, 10, 11, 16, 17, 35, 36 and 37 get only the period range.
		/// Only SAP also receives StartDate and EndDate. An unmatched plug is ignored without any
		/// signal.
		/// </summary>
		public void SetMutationSelectionCriteria(int FinancialYearFrom, int FinancialYearTill, int FinancialPeriodFrom, int FinancialPeriodTill, DateTime StartDate, DateTime EndDate)
		{
			switch (CurrentPlug)
			{
				case Plugs.Plug1MultiversForWindows:
					// Multivers takes a single FinancialYear, so FinancialYearTill is not passed
					// on, and a range of several years is reduced to its first year.
					mul.FinancialYear = FinancialYearFrom;
					mul.FinancialPeriodFrom = FinancialPeriodFrom;
					mul.FinancialPeriodTill = FinancialPeriodTill;
					break;

				case Plugs.Plug2King:
					kng.FinancialPeriodFrom = FinancialPeriodFrom;
					kng.FinancialPeriodTill = FinancialPeriodTill;
					break;

				case Plugs.Plug3AccountView:
					acv.FinancialYearFrom = FinancialYearFrom;
					acv.FinancialYearTill = FinancialYearTill;
					acv.FinancialPeriodFrom = FinancialPeriodFrom;
					acv.FinancialPeriodTill = FinancialPeriodTill;
					break;

				case Plugs.Plug4ExactDos:
					exd.FinancialYearFrom = FinancialYearFrom;
					exd.FinancialYearTill = FinancialYearTill;
					exd.FinancialPeriodFrom = FinancialPeriodFrom;
					exd.FinancialPeriodTill = FinancialPeriodTill;
					break;

				case Plugs.Plug5ExactWindows:
					exw.FinancialYearFrom = FinancialYearFrom;
					exw.FinancialYearTill = FinancialYearTill;
					exw.FinancialPeriodFrom = FinancialPeriodFrom;
					exw.FinancialPeriodTill = FinancialPeriodTill;
					break;

				case Plugs.Plug6ExactGlobe2000SQLServer:
					exg.FinancialYearFrom = FinancialYearFrom;
					exg.FinancialYearTill = FinancialYearTill;
					exg.FinancialPeriodFrom = FinancialPeriodFrom;
					exg.FinancialPeriodTill = FinancialPeriodTill;
					break;

				case Plugs.Plug7AuditFileXML:
					afx.FinancialPeriodFrom = FinancialPeriodFrom;
					afx.FinancialPeriodTill = FinancialPeriodTill;
					break;

				case Plugs.Plug8ADME:
					adme.FinancialPeriodFrom = FinancialPeriodFrom;
					adme.FinancialPeriodTill = FinancialPeriodTill;
					break;
	
				case Plugs.Plug9ABW:
					abw.FinancialYearFrom = FinancialYearFrom;
					abw.FinancialYearTill = FinancialYearTill;
					abw.FinancialPeriodFrom = FinancialPeriodFrom;
					abw.FinancialPeriodTill = FinancialPeriodTill;
					break;

                case Plugs.Plug31ABW55:
                    abw55.FinancialYearFrom = FinancialYearFrom;
                    abw55.FinancialYearTill = FinancialYearTill;
                    abw55.FinancialPeriodFrom = FinancialPeriodFrom;
                    abw55.FinancialPeriodTill = FinancialPeriodTill;
                    break;
        
                case Plugs.Plug10AuditFileASCII:
					afa.FinancialPeriodFrom = FinancialPeriodFrom;
					afa.FinancialPeriodTill = FinancialPeriodTill;
					break;

				case Plugs.Plug11AFASDOS:
					afd.FinancialPeriodFrom = FinancialPeriodFrom;
					afd.FinancialPeriodTill = FinancialPeriodTill;
					break;

				case Plugs.Plug12Navision370SQL:
					nav370SQL.FinancialYearFrom = FinancialYearFrom;
					nav370SQL.FinancialYearTill = FinancialYearTill;
					nav370SQL.FinancialPeriodFrom = FinancialPeriodFrom;
					nav370SQL.FinancialPeriodTill = FinancialPeriodTill;
					break;

				case Plugs.Plug13Navision370:
					nav370.FinancialYearFrom = FinancialYearFrom;
					nav370.FinancialYearTill = FinancialYearTill;
					nav370.FinancialPeriodFrom = FinancialPeriodFrom;
					nav370.FinancialPeriodTill = FinancialPeriodTill;
					break;

				case Plugs.Plug14AFAS2003SQL:
					afas2003SQL.FinancialYearFrom = FinancialYearFrom;
					afas2003SQL.FinancialYearTill = FinancialYearTill;
					afas2003SQL.FinancialPeriodFrom = FinancialPeriodFrom;
					afas2003SQL.FinancialPeriodTill = FinancialPeriodTill;
					break;

				case Plugs.Plug15SnelstartV6:
					ssV6.FinancialYearFrom = FinancialYearFrom;
					ssV6.FinancialYearTill = FinancialYearTill;
					ssV6.FinancialPeriodFrom = FinancialPeriodFrom;
					ssV6.FinancialPeriodTill = FinancialPeriodTill;
					break;

				case Plugs.Plug16zwFina:
					zwf.FinancialPeriodFrom = FinancialPeriodFrom;
					zwf.FinancialPeriodTill = FinancialPeriodTill;
					break;
		
				case Plugs.Plug17Omnivers8:
					omn8.FinancialPeriodFrom = FinancialPeriodFrom;
					omn8.FinancialPeriodTill = FinancialPeriodTill;
					break;
		
				case Plugs.Plug18ExactFinancials:
					exf.FinancialYearFrom = FinancialYearFrom;
					exf.FinancialYearTill = FinancialYearTill;
					exf.FinancialPeriodFrom = FinancialPeriodFrom;
					exf.FinancialPeriodTill = FinancialPeriodTill;
					break;

				case Plugs.Plug19ExactGlobeWindows:
					egw.FinancialYearFrom = FinancialYearFrom;
					egw.FinancialYearTill = FinancialYearTill;
					egw.FinancialPeriodFrom = FinancialPeriodFrom;
					egw.FinancialPeriodTill = FinancialPeriodTill;
					break;

				case Plugs.Plug20SAP:
					sap.FinancialYearFrom = FinancialYearFrom;
					sap.FinancialYearTill = FinancialYearTill;
					sap.FinancialPeriodFrom = FinancialPeriodFrom;
					sap.FinancialPeriodTill = FinancialPeriodTill;
					sap.StartDate = StartDate;
					sap.EndDate = EndDate;
					break;

                case Plugs.Plug21AFAS2005SQL:
                    afas2005SQL.FinancialYearFrom = FinancialYearFrom;
                    afas2005SQL.FinancialYearTill = FinancialYearTill;
                    afas2005SQL.FinancialPeriodFrom = FinancialPeriodFrom;
                    afas2005SQL.FinancialPeriodTill = FinancialPeriodTill;
                    break;

                case Plugs.Plug38AFAS2008SQL:
                    afas2008SQL.FinancialYearFrom = FinancialYearFrom;
                    afas2008SQL.FinancialYearTill = FinancialYearTill;
                    afas2008SQL.FinancialPeriodFrom = FinancialPeriodFrom;
                    afas2008SQL.FinancialPeriodTill = FinancialPeriodTill;
                    break;

                case Plugs.Plug22Decade:
                    dec.FinancialYearFrom = FinancialYearFrom;
                    dec.FinancialYearTill = FinancialYearTill;
                    dec.FinancialPeriodFrom = FinancialPeriodFrom;
                    dec.FinancialPeriodTill = FinancialPeriodTill;
                    break;

                case Plugs.Plug23SnelstartV7acc:
                    ssV7a.FinancialYearFrom = FinancialYearFrom;
                    ssV7a.FinancialYearTill = FinancialYearTill;
                    ssV7a.FinancialPeriodFrom = FinancialPeriodFrom;
                    ssV7a.FinancialPeriodTill = FinancialPeriodTill;
                    break;

                case Plugs.Plug24SnelstartV7sql:
                    ssV7s.FinancialYearFrom = FinancialYearFrom;
                    ssV7s.FinancialYearTill = FinancialYearTill;
                    ssV7s.FinancialPeriodFrom = FinancialPeriodFrom;
                    ssV7s.FinancialPeriodTill = FinancialPeriodTill;
                    break;

                case Plugs.Plug25Imuis213:
                    Im213.FinancialYearFrom = FinancialYearFrom;
                    Im213.FinancialYearTill = FinancialYearTill;
                    Im213.FinancialPeriodFrom = FinancialPeriodFrom;
                    Im213.FinancialPeriodTill = FinancialPeriodTill;
                    break;

                case Plugs.Plug39Imuis351SQL:
                    Im351SQL.FinancialYearFrom = FinancialYearFrom;
                    Im351SQL.FinancialYearTill = FinancialYearTill;
                    Im351SQL.FinancialPeriodFrom = FinancialPeriodFrom;
                    Im351SQL.FinancialPeriodTill = FinancialPeriodTill;
                    break;

                case Plugs.Plug26Minox401:
                    m401.FinancialYearFrom = FinancialYearFrom;
                    m401.FinancialYearTill = FinancialYearTill;
                    m401.FinancialPeriodFrom = FinancialPeriodFrom;
                    m401.FinancialPeriodTill = FinancialPeriodTill;
                    break;

                case Plugs.Plug27Davilex9:
                    Dav9.FinancialYearFrom = FinancialYearFrom;
                    Dav9.FinancialYearTill = FinancialYearTill;
                    Dav9.FinancialPeriodFrom = FinancialPeriodFrom;
                    Dav9.FinancialPeriodTill = FinancialPeriodTill;
                    break;

                case Plugs.Plug28ExactFinancialsProgress:
                    exfp.FinancialYearFrom = FinancialYearFrom;
                    exfp.FinancialYearTill = FinancialYearTill;
                    exfp.FinancialPeriodFrom = FinancialPeriodFrom;
                    exfp.FinancialPeriodTill = FinancialPeriodTill;
                    break;

                case Plugs.Plug29Axapta3:
                    Axa3.FinancialYearFrom = FinancialYearFrom;
                    Axa3.FinancialYearTill = FinancialYearTill;
                    Axa3.FinancialPeriodFrom = FinancialPeriodFrom;
                    Axa3.FinancialPeriodTill = FinancialPeriodTill;
                    break;

                case Plugs.Plug30Opera:
                    Ope.FinancialYearFrom = FinancialYearFrom;
                    Ope.FinancialYearTill = FinancialYearTill;
                    Ope.FinancialPeriodFrom = FinancialPeriodFrom;
                    Ope.FinancialPeriodTill = FinancialPeriodTill;
                    break;

                case Plugs.Plug32Oracle:
                    ora.FinancialYearFrom = FinancialYearFrom;
                    ora.FinancialYearTill = FinancialYearTill;
                    ora.FinancialPeriodFrom = FinancialPeriodFrom;
                    ora.FinancialPeriodTill = FinancialPeriodTill;
                    break;

                case Plugs.Plug33Ekon:
                    ekon.FinancialYearFrom = FinancialYearFrom;
                    ekon.FinancialYearTill = FinancialYearTill;
                    ekon.FinancialPeriodFrom = FinancialPeriodFrom;
                    ekon.FinancialPeriodTill = FinancialPeriodTill;
                    break;

                case Plugs.Plug34Abacus:
                    aba.FinancialYearFrom = FinancialYearFrom;
                    aba.FinancialYearTill = FinancialYearTill;
                    aba.FinancialPeriodFrom = FinancialPeriodFrom;
                    aba.FinancialPeriodTill = FinancialPeriodTill;
                    break;

                case Plugs.Plug35AuditFileXML:
                    afx2.FinancialPeriodFrom = FinancialPeriodFrom;
                    afx2.FinancialPeriodTill = FinancialPeriodTill;
                    break;

                case Plugs.Plug36Omnivers85:
                    omn85.FinancialPeriodFrom = FinancialPeriodFrom;
                    omn85.FinancialPeriodTill = FinancialPeriodTill;
                    break;

                case Plugs.Plug37AuditFileXML30:
                    afx30.FinancialPeriodFrom = FinancialPeriodFrom;
                    afx30.FinancialPeriodTill = FinancialPeriodTill;
                    break;
			}
		}

		// Haal het boekjaar op

		public int GetFinancialYear()
		{
			// Reads the financial year back from readers that expose one. Plugs without a case
			// here, including plug 0, fall back to the current calendar year from the system
			// clock.
			switch (CurrentPlug)
			{
				case Plugs.Plug3AccountView:
					return acv.FinancialYear;
									
				case Plugs.Plug7AuditFileXML:
					return afx.FinancialYear;
	
				case Plugs.Plug10AuditFileASCII:
					return afa.FinancialYear;

				case Plugs.Plug11AFASDOS:
					return afd.FinancialYear;

				case Plugs.Plug15SnelstartV6:
					// The Snelstart readers expose a value with a Year property, and only its year
					// is returned.
					return ssV6.FinancialYear.Year;

				case Plugs.Plug16zwFina:
					return zwf.FinancialYear;

                case Plugs.Plug22Decade:
                    // Decade, Oracle, Ekon and Abacus return FinancialYearFrom, the property that
                    // SetMutationSelectionCriteria assigns on those readers.
                    return dec.FinancialYearFrom;

                case Plugs.Plug23SnelstartV7acc:
                    return ssV7a.FinancialYear.Year;

                case Plugs.Plug24SnelstartV7sql:
                    return ssV7s.FinancialYear.Year;

                case Plugs.Plug26Minox401:
                    return m401.FinancialYear;

                case Plugs.Plug30Opera:
                    // Opera and the XML audit file readers of plugs 35 and 37 need an explicit
                    // cast to int.
                    return (int)Ope.FinancialYear;

                case Plugs.Plug32Oracle:
                    return ora.FinancialYearFrom;

                case Plugs.Plug33Ekon:
                    return ekon.FinancialYearFrom;

                case Plugs.Plug34Abacus:
                    return aba.FinancialYearFrom;

                case Plugs.Plug35AuditFileXML:
                    return (int)afx2.FinancialYear;

                case Plugs.Plug37AuditFileXML30:
                    return (int)afx30.FinancialYear;

				default :
					return System.DateTime.Now.Year;
			}
		}

		// Kingparameters

		public void SetKingParameters(string Folder, int ParagraphDeb, int ParagraphCred, int LedgerDeb, int LedgerCred, int FinancialYear, int FirstPeriod)
		{
			// Writes the King settings straight into the King reader without checking CurrentPlug.
			// SetCurrentPlug must have created that reader first, otherwise kng is null and this
			// line throws.
			kng.ParagraphDeb = ParagraphDeb;
			kng.ParagraphCred = ParagraphCred;
			kng.LedgerDeb = LedgerDeb;
			kng.LedgerCred = LedgerCred;
			kng.FinancialYear = FinancialYear;
			kng.FirstPeriod = FirstPeriod;
		}

		// Auditfile
		public bool SetAuditFileName(string FileName)
		{
			// Only the four audit file plugs (7, 10, 35 and 37) accept a file name. Every other
			// plug returns false.
			switch (CurrentPlug)
			{
				case Plugs.Plug7AuditFileXML:
					return afx.SetAuditFile(FileName);

				case Plugs.Plug10AuditFileASCII:
					return afa.SetAuditFile(FileName);

                case Plugs.Plug35AuditFileXML:
                    return afx2.SetAuditFile(FileName);

                case Plugs.Plug37AuditFileXML30:
                    return afx30.SetAuditFile(FileName);

				default :
					return false;
			}
		}

		/// <summary>
		/// Returns the header of the audit files read by plugs 35 and 37 as a HeaderInfo object.
		/// GetAuditFileHeaderInfo below serves plugs 7 and 10, which expose their header as a
		/// DataRow. Any other plug gives null.
		/// </summary>
		public HeaderInfo GetAuditFileHeaderInfo2()
		{
			switch (CurrentPlug)
			{
				case Plugs.Plug35AuditFileXML:
					return afx2.HeaderInfo;

                case Plugs.Plug37AuditFileXML30:
                    return afx30.HeaderInfo;
                
                default:
                    return null;
			}
		}


		public DataRow GetAuditFileHeaderInfo()
		{
			switch (CurrentPlug)
			{
				case Plugs.Plug7AuditFileXML:
					return afx.HeaderInfo;

				case Plugs.Plug10AuditFileASCII:
					return afa.drHeader;
					
				default :
					return null;
			}
		}

		
		/// <summary>
		/// Applies plug-specific corrections to mutation rows only. Rows of every other table come
		/// back unchanged. The row the reader returns replaces the argument, so callers must use
		/// the returned reference.
		/// </summary>
		public DataRow CorrectRow(DataRow dr, Tables Table)
		{
			switch (Table)
			{
				case Tables.LedgerMutation:
					dr = CorrectLedgerMutation(dr);
					break;
                case Tables.SupplierMutation:
                    dr = CorrectSupplierMutation(dr);
                    break;
                case Tables.CustomerMutation:
                    dr = CorrectCustomerMutation(dr);
                    break;
            }
			return (dr);
		}

	
		/// <summary>
		/// Ledger mutations are corrected for King and plug 7, while customer and supplier
		/// mutations below are corrected only for King. Any other plug returns the row untouched.
		/// </summary>
		private DataRow CorrectLedgerMutation(DataRow dr)
		{
			switch (CurrentPlug)
			{
				case Plugs.Plug2King:
					dr = kng.CorrectMutation(dr);
					break;
				case Plugs.Plug7AuditFileXML:
					dr = afx.CorrectMutation(dr);
					break;
			}
			return (dr);
		}

		private DataRow CorrectCustomerMutation(DataRow dr)
		{
			switch (CurrentPlug)
			{
				case Plugs.Plug2King:
					dr = kng.CorrectCustomerMutation(dr);
					break;
			}
			return (dr);
		}

		private DataRow CorrectSupplierMutation(DataRow dr)
		{
			switch (CurrentPlug)
			{
				case Plugs.Plug2King:
					dr = kng.CorrectSupplierMutation(dr);
					break;
			}
			return (dr);
		}
		

		
		//  
		//  Messages per plug
		//
		public string GetPlugSpecificMessage()
		{
			// Returns the current reader's message passed through Global.TL. Plugs without a case
			// get Global.TL of an empty string.
			string strMessage = "";
			switch (CurrentPlug)
			{
				// For Multivers this call is not read-only: it ends the reader's session and
				// leaves the message empty.
				case Plugs.Plug1MultiversForWindows:
					// Multivers kan maar onder 1 user code benaderd worden
					// omdat de dochter administraties geen WINmcode hebben
					// voordat we de mutaties van de dochter administraties gaan lezen
					// moet de gebruiker dus uitloggen met de multivers-code.
					
					mul.LogOff();
					break;

				case Plugs.Plug2King:
					strMessage = kng.GetPlugSpecificMessage();
					break;

				case Plugs.Plug7AuditFileXML:
					strMessage = afx.GetPlugSpecificMessage();
					break;

				case Plugs.Plug8ADME:
					strMessage = adme.GetPlugSpecificMessage();
					break;

				case Plugs.Plug10AuditFileASCII:
					strMessage = afa.GetPlugSpecificMessage();
					break;	

				case Plugs.Plug15SnelstartV6:
					strMessage = ssV6.GetPlugSpecificMessage();
					break;

				case Plugs.Plug16zwFina:
					strMessage = zwf.GetPlugSpecificMessage();
					break;

				case Plugs.Plug17Omnivers8:
					strMessage = omn8.GetPlugSpecificMessage();
					break;

                case Plugs.Plug23SnelstartV7acc:
                    strMessage = ssV7a.GetPlugSpecificMessage();
                    break;

                case Plugs.Plug24SnelstartV7sql:
                    strMessage = ssV7s.GetPlugSpecificMessage();
                    break;

				case Plugs.Plug36Omnivers85:
					strMessage = omn85.GetPlugSpecificMessage();
					break;
			}
			return (Global.TL(strMessage));
		}

		/// <summary>
		/// Starts from the currency decimal separator of the current thread's culture, for example
		/// "," under nl-NL. For plugs 4, 5, 12 and 20 it is replaced by the reader's own separator.
		/// </summary>
		public string DecimalSeparator
		{
			get
			{
				string decimalSeparator = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
			
				switch (CurrentPlug)
				{
					case Plugs.Plug4ExactDos:
						decimalSeparator = exd.DecimalSeparator;
						break;
					case Plugs.Plug5ExactWindows:
						decimalSeparator = exw.DecimalSeparator;
						break;
					case Plugs.Plug20SAP:
						decimalSeparator = sap.DecimalSeparator;
						break;
					case Plugs.Plug12Navision370SQL :
						// Navision370SQL exposes the separator through a method call, while the
						// other three readers use a property.
						decimalSeparator = nav370SQL.DecimalSeparator();
						break;
				}
				return decimalSeparator;
			}
		
		}

        /// <summary>
        /// Defaults to "CostCenter", the same text as the Tables member CostCenter. Only SAP
        /// replaces it with its reader's Dimension1.
        /// </summary>
        public string Dimension1
        {
            get
            {
                string ss = "CostCenter";

                switch (CurrentPlug)
                {
                    case Plugs.Plug20SAP:
                        ss = sap.Dimension1;
                        break;
                }
                return ss;
            }
        }

        /// <summary>
        /// Defaults to "CostType", the same text as the Tables member CostType. Only SAP replaces
        /// it with its reader's Dimension2.
        /// </summary>
        public string Dimension2
        {
            get
            {
                string ss = "CostType";

                switch (CurrentPlug)
                {
                    case Plugs.Plug20SAP:
                        ss = sap.Dimension2;
                        break;
                }
                return ss;
            }
        }
	}
}
