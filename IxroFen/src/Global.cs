/*
 * Holds the connector's process-wide state in static members: one settings row loaded from an XML
 * file in the user's application data folder, period and date choices kept in memory, a
 * translation table, a log file, and helpers for dialogs and folder searches. The static
 * constructor runs RefetchSettings, which finds or copies the settings file, reads it into a
 * DataSet, adds any missing columns and fixes row 0 as drSettings. Each property backed by
 * drSettings reads or writes a column of that row, and nothing reaches disk until SaveSettings
 * writes the whole DataSet back. Several getters write a default into the row when it is empty, so
 * the next save persists those defaults. Translations load on the first TL call from a file beside
 * the executable, and MsgBox and TranslateControls pass their texts through TL.
 */
using System;
using System.IO;
using System.Data;
using IxroFen;
using System.Windows.Forms;
using System.Collections;
using Zenrevex.InaCryptCompress;

namespace IxroFen
{
	public class Global
	{
		/// <summary>
		/// Maps trimmed key text to translated text; it stays null until the first TL call makes
		/// ReadApplicationTexts fill it.
		/// </summary>
		static private Hashtable htTranslate = null;

		/// <summary>
		/// Runs after all static field initializers, so any access to a member of Global finds
		/// drSettings already loaded.
		/// </summary>
		static Global()
		{
			RefetchSettings();
		}

		/// <summary>
		/// Loads the settings row at most once per process. After a complete run SettingsRetrieved
		/// is true and every later call returns at once, so later edits to the file on disk are not
		/// re-read. When the per-user file is missing, it is seeded from the first source found, in
		/// this order: settings.xml beside the executable, then the local application data copy,
		/// then the machine-wide copy.
		/// </summary>
		static public void RefetchSettings()
		{
      if (SettingsRetrieved)
      {
        return;
      }
			string SourceFile;
			// First seed source is a settings.xml in the executable's folder, copied only while
			// the per-user file is still absent.
			if (File.Exists(_XMLsettingFile) == false)
			{
				SourceFile = Application.StartupPath + @"\settings.xml";
				if (File.Exists(SourceFile))
				{
					File.Copy(SourceFile,_XMLsettingFile);
				}
			}

      if (File.Exists(_XMLsettingFile) == false)
      {
        // Second seed source is the per-user local (non-roaming) application data folder.
        // ApplicationDataFolder points at the roaming folder, so these are different paths.
        string PublicApplicationDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\AccountAnalyserConnector";
        string PublicSettingsXML = PublicApplicationDataFolder + @"\Settings.xml";
        if (File.Exists(PublicSettingsXML))
        {
          File.Copy(PublicSettingsXML, _XMLsettingFile);
        }
      }

      if (File.Exists(_XMLsettingFile) == false)
      {
        // Third seed source is the machine-wide CommonApplicationData folder, tried only if both
        // earlier sources were absent.
        string PublicSettingsXML = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\AccountAnalyserConnector\Settings.xml";
        if (File.Exists(PublicSettingsXML))
        {
          File.Copy(PublicSettingsXML, _XMLsettingFile);
        }
      }

			DataSet dsSettings = new DataSet();
			if (File.Exists(_XMLsettingFile))
			{
				///Als het settings-bestand niet beschrijfbaar is, dan gaat het fout
        ///Bij het lezen wordt deze eigenschap verwijderd
        FileInfo fi = new FileInfo(_XMLsettingFile);
        fi.Attributes = fi.Attributes & FileAttributes.Normal;

        dsSettings.ReadXml(_XMLsettingFile);
			} 
			else
			{
				// With no file at all, an unnamed empty table is added so that Tables[0] exists
				// for the column setup below.
				dsSettings.Tables.Add();
			}

			/// Zorg dat deze kolom bestaat
			try { dsSettings.Tables[0].Columns.Add("PlugId"); } catch {}
			// Each Add is wrapped so that a column already present, whether read from the file or
			// added earlier in this list, raises an exception that is swallowed. A file that lacks
			// newer columns gains them empty, and names repeated in this list do no harm.
			try { dsSettings.Tables[0].Columns.Add("PlugVersion"); } catch {}

			try { dsSettings.Tables[0].Columns.Add("CustomerNr"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("CustomerName"); } catch {}

			try { dsSettings.Tables[0].Columns.Add("FolderExport"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("FolderWorkfile"); } catch {}
			// ANALIST
      try { dsSettings.Tables[0].Columns.Add("MultiversLoginName"); } catch { }
			try { dsSettings.Tables[0].Columns.Add("FolderExactDOS"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("FolderExactWindows"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("FolderSnelStartV6"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("FolderSnelStartV7acc"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("FolderSnelStartV7accData"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("FolderSnelStartV7sql"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("FolderAccountView"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("FolderADME"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("FolderMKB"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("FolderKing"); } catch {}
      try { dsSettings.Tables[0].Columns.Add("FolderAFASDOS"); } catch {}

			try { dsSettings.Tables[0].Columns.Add("FolderABW"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("ABW55sqlserver"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("ABW55database"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("ABW55username"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("FolderExactGlobe2000"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("FolderMinox401"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("ExactGlobe2000DBServer"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("ExactGlobe2000DBPwd"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("ExactGlobe2000DBUid"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("FolderAFASProfit"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("FolderImuis"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("NavisionSQLserver"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("NavisionSQLdatabase"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("NavisionSQLuser"); } catch {}
			
			// EKON
			try { dsSettings.Tables[0].Columns.Add("EkonSQLserver"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("EkonSQLdatabase"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("EkonSQLuser"); } catch {}

			try { dsSettings.Tables[0].Columns.Add("FolderZWFina"); } catch {}

			try { dsSettings.Tables[0].Columns.Add("Omnivers8DSN"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("OmniversLoginName"); } catch {}
			
			try { dsSettings.Tables[0].Columns.Add("ExactFinancialsConnectMethod"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("ExactFinancialsDSN"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("ExactFinancialsConnectString"); } catch {}

			try { dsSettings.Tables[0].Columns.Add("ExactFinancialsDSN"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("ExactFinancialsODBCDriver"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("ExactFinancialsDbServer"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("ExactFinancialsDbName"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("ExactFinancialsDbUID"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("ExactFinancialsDbPWD"); } catch {}

			try { dsSettings.Tables[0].Columns.Add("ExactFinancialsProgressConnectMethod"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("ExactFinancialsProgressDSN"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("ExactFinancialsProgressConnectString"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("ExactFinancialsProgressPrefix"); } catch {}

			try { dsSettings.Tables[0].Columns.Add("ExactFinancialsProgressDSN"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("ExactFinancialsProgressODBCDriver"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("ExactFinancialsProgressDbServer"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("ExactFinancialsProgressDbName"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("ExactFinancialsProgressDbUID"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("ExactFinancialsProgressDbPWD"); } catch {}
			
			try { dsSettings.Tables[0].Columns.Add("ExactGlobeWindowsDbServer"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("ExactGlobeWindowsMasterDbName"); } catch {}

			// ANALIST2000
			try { dsSettings.Tables[0].Columns.Add("DecadeConnectMethod"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("DecadeODBCDriver"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("DecadeUserName"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("DecadePassword"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("DecadeDbName"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("DecadeDSN"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("DecadeConnectString"); } catch {}
			
			// SAP
			try { dsSettings.Tables[0].Columns.Add("SAPServer"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("SAPRouterString"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("SAPClient"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("SAPSystemNumber"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("SAPLanguage"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("SAPUserName"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("SAPStepInterval"); } catch {}
		try { dsSettings.Tables[0].Columns.Add("SAPDocumentRangePrecision"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("SAPDimension1"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("SAPDimension2"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("SAPDefaultDimensions"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("SAPExcludeUMSKZ"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("SAPExcludeDefaultUMSKZ"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("SAPExcludeBSTAT"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("SAPExcludeDefaultBSTAT"); } catch {}

			// AFAS Profit 2005
			try { dsSettings.Tables[0].Columns.Add("AFASProfit2005SQLServer"); } catch {}

      // AFAS Profit 2008
      try { dsSettings.Tables[0].Columns.Add("AFASProfit2008SQLServer"); } catch { }

			// SNELSTART 7
			try { dsSettings.Tables[0].Columns.Add  ("Snelstart7SQLServer"); } catch {}

			// IMUIS 2.1.3
			try { dsSettings.Tables[0].Columns.Add("Imuis213Server"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("Imuis213Folder"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("Imuis213LoginName"); } catch {}

			// Davilex 9
			try { dsSettings.Tables[0].Columns.Add("Davilex9SQLServer"); } catch {}

			//axapta 3
			try { dsSettings.Tables[0].Columns.Add("Axapta3User"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("Axapta3ServerManager"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("Axapta3ObjectServer"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("Axapta3Configuration"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("Axapta3UseFile"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("Axapta3UseConfigFileName"); } catch {}
		
			//Opera
			try { dsSettings.Tables[0].Columns.Add("OperaFolder"); } catch {}
			
			//Oracle
			try { dsSettings.Tables[0].Columns.Add("OracleConnectMethod"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("OracleServer"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("OracleDatabase"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("OracleUID"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("OraclePWD"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("OraclePort"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("OracleConnectionString"); } catch {}
			
			// Abacus
			try { dsSettings.Tables[0].Columns.Add("AbacusServerName"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("AbacusServerDSN"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("AbacusUID"); } catch {}
			try { dsSettings.Tables[0].Columns.Add("AbacusPWD"); } catch {}
			
			// Auditfile
			try { dsSettings.Tables[0].Columns.Add("AuditfileTag"); } catch {}

			//Nederlands certificaat
			try { dsSettings.Tables[0].Columns.Add("AuditfileSupported"); } catch {}

      //MailTo
      try { dsSettings.Tables[0].Columns.Add("MailTo"); } catch { }
      try { dsSettings.Tables[0].Columns.Add("ShowRemainingTime"); } catch { }
			try { dsSettings.Tables[0].Columns.Add("Language"); } catch { }
      try { dsSettings.Tables[0].Columns.Add("LogUnTranslatableTexts"); } catch { }

			// A table with columns but no rows, such as the fresh empty one, gets one blank row.
			// Only row 0 is taken into drSettings; any further rows are only written back
			// unchanged.
			if (dsSettings.Tables[0].Rows.Count == 0)
			{
				dsSettings.Tables[0].Rows.Add(dsSettings.Tables[0].NewRow());
			}
			drSettings = dsSettings.Tables[0].Rows[0];
			// PlugId (definitie)
			if (drSettings["PlugID"] == null || drSettings["PlugID"].ToString().Trim() == "")
			{
				// The key "PlugID" finds the "PlugId" column because DataRow name lookup falls
				// back to a case-insensitive match. An empty or DBNull value maps to -1, the same
				// value as the initializer of _PlugId.
				PlugId = -1;
			}
			else
			{
				// int.Parse throws FormatException on text such as "12a". When this runs from the
				// static constructor, that surfaces as a TypeInitializationException on first use
				// of Global.
				PlugId = int.Parse(drSettings["PlugID"].ToString());
			}

			// PlugVersion (definitie)
			if (drSettings["PlugVersion"] == null || drSettings["PlugVersion"].ToString().Trim() == "")
			{
				PlugVersion = "";
			}
			else
			{
				PlugVersion = drSettings["PlugVersion"].ToString();
			}
            // Set only after a full load, so a load that throws leaves the flag false.
            SettingsRetrieved = true;
		
		}
		/// <summary>
		/// Writes the whole DataSet back to the per-user file, overwriting it. This includes
		/// columns added during loading and defaults that getters wrote. PlugID is copied in only
		/// when SavePlugId is true; otherwise the value read at load stays in the row.
		/// AcceptChanges only clears the row's change state, and WriteXml writes the current values
		/// either way.
		/// </summary>
		static public void SaveSettings()
		{
			if (SavePlugId)
			{
				drSettings["PlugID"] = PlugId;
			}
			drSettings.AcceptChanges();
			drSettings.Table.DataSet.WriteXml(_XMLsettingFile);
		}

		#region  Properties
		/// <summary>
		/// PlugId and PlugVersion are filled from the file at load, and only PlugId can be written
		/// back, in SaveSettings. PlugDocId and PlugName live in memory only.
		/// </summary>
		static private int _PlugId = -1;
		static private int _PlugDocId = -1;
		static private string _PlugVersion = "";
		static private string _PlugName = "";
		
		static public int PlugId
		{
			get
			{
				return _PlugId;
			}
			set
			{
				_PlugId = value;
			}
		}
		/// <summary>
		/// Holds the file's text as read, or an empty string when the column was empty. Setting it
		/// does not change the settings row.
		/// </summary>
		static public string PlugVersion
		{
			get
			{
				return _PlugVersion;
			}
			set
			{
				_PlugVersion = value;
			}
		}
		static public int PlugDocId
		{
			get
			{
				return _PlugDocId;
			}
			set
			{
				_PlugDocId = value;
			}
		}
		
		static public string PlugName
		{
			get
			{
				return _PlugName;
			}
			set
			{
				_PlugName = value;
			}
		}
		/// <summary>
		/// An unset column holds DBNull, whose ToString gives an empty string, so this getter and
		/// the other plain getters return "" rather than null.
		/// </summary>
		static public string CustomerNr
		{
			get
			{
				return drSettings["CustomerNr"].ToString();
			}
			set
			{
				drSettings["CustomerNr"] = value;
			}
		}
		static public string CustomerName
		{
			get
			{
				return drSettings["CustomerName"].ToString();
			}
			set
			{
				drSettings["CustomerName"] = value;
			}
		}
		/// <summary>
		/// Folder setters strip trailing backslashes, spaces, CR and LF with FS_STRIP, so "X:\Data\
		/// " is stored as "X:\Data". Callers add their own separator before a file name, and a null
		/// value throws in TrimEnd.
		/// </summary>
		static public string ADMEfolder
		{
			get
			{
				return drSettings["FolderADME"].ToString();
			}
			set
			{
				value = value.TrimEnd(FS_STRIP);
				drSettings["FolderADME"] = value;
			}
		}
		static public string MKBfolder
		{
			get
			{
				return drSettings["FolderMKB"].ToString();
			}
			set
			{
				value = value.TrimEnd(FS_STRIP);
				drSettings["FolderMKB"] = value;
			}
		}
		static public string ExactDOSfolder
		{
			get
			{
				return drSettings["FolderExactDOS"].ToString();
			}
			set
			{
				value = value.TrimEnd(FS_STRIP);
				drSettings["FolderExactDOS"] = value;
			}
		}
		static public string ExactWindowsfolder
		{
			get
			{
				return drSettings["FolderExactWindows"].ToString();
			}
			set
			{
				value = value.TrimEnd(FS_STRIP);
				drSettings["FolderExactWindows"] = value;
			}
		}
		/// <summary>
		/// The key "FolderSnelstartV6" differs in case from the column added at load. DataRow
		/// lookup falls back to a case-insensitive match when only one column fits, so both refer
		/// to the same column.
		/// </summary>
		static public string SnelStartV6folder
		{
			get
			{
				return drSettings["FolderSnelstartV6"].ToString();
			}
			set
			{
				value = value.TrimEnd(FS_STRIP);
				drSettings["FolderSnelstartV6"] = value;
			}
		}
		static public string SnelStartV7accfolder
		{
			get
			{
				return drSettings["FolderSnelstartV7acc"].ToString();
			}
			set
			{
				value = value.TrimEnd(FS_STRIP);
				drSettings["FolderSnelstartV7acc"] = value;
			}
		}
		static public string SnelStartV7accfolderData
		{
			get
			{
				return drSettings["FolderSnelstartV7accData"].ToString();
			}
			set
			{
				value = value.TrimEnd(FS_STRIP);
				drSettings["FolderSnelstartV7accData"] = value;
			}
		}
		
		static public string AccountViewfolder
		{
			get
			{
				return drSettings["FolderAccountView"].ToString();
			}
			set
			{
				value = value.TrimEnd(FS_STRIP);
				drSettings["FolderAccountView"] = value;
			}
		}
		static public string Kingfolder
		{
			get
			{
				return drSettings["FolderKing"].ToString();
			}
			set
			{
				value = value.TrimEnd(FS_STRIP);
				drSettings["FolderKing"] = value;
			}
		}
		static public string AFASDOSfolder
		{
			get
			{
        return drSettings["FolderAFASDOS"].ToString();
			}
			set
			{
				value = value.TrimEnd(FS_STRIP);
				drSettings["FolderAFASDOS"] = value;
			}
		}

		static public string ABWfolder
		{
			get
			{
        return drSettings["FolderABW"].ToString();
			}
			set
			{
				value = value.TrimEnd(FS_STRIP);
				drSettings["FolderABW"] = value;
			}
		}
		
		/// <summary>
		/// This is not a folder, yet the value goes through the same FS_STRIP trim. A trailing
		/// backslash or space is therefore dropped from the database, server and user names of this
		/// group.
		/// </summary>
		static public string ABW55database
		{
			get
			{
				return drSettings["ABW55database"].ToString();
			}
			set
			{
				value = value.TrimEnd(FS_STRIP);
				drSettings["ABW55database"] = value;
			}
		}
		static public string ABW55sqlserver
		{
			get
			{
				return drSettings["ABW55sqlserver"].ToString();
			}
			set
			{
				value = value.TrimEnd(FS_STRIP);
				drSettings["ABW55sqlserver"] = value;
			}
		}
		static public string ABW55username
		{
			get
			{
				return drSettings["ABW55username"].ToString();
			}
			set
			{
				value = value.TrimEnd(FS_STRIP);
				drSettings["ABW55username"] = value;
			}
		}
		static public string ExactGlobe2000folder
		{
			get
			{
				return drSettings["FolderExactGlobe2000"].ToString();
			}
			set
			{
				value = value.TrimEnd(FS_STRIP);
				drSettings["FolderExactGlobe2000"] = value;
			}
		}
		/// <summary>
		/// Stores the text unchanged, with no FS_STRIP trim, unlike the folder settings.
		/// </summary>
		static public string ExactGlobe2000DBServer
		{
			get
			{
				if (drSettings["ExactGlobe2000DBServer"] == null)
				{
					drSettings["ExactGlobe2000DBServer"] = "";
				}
				return drSettings["ExactGlobe2000DBServer"].ToString();
			}
			set
			{
				drSettings["ExactGlobe2000DBServer"] = value;
			}
		}
		/// <summary>
		/// The column holds the password encoded by InaCryptCompress with Blowfish and default
		/// compression. An empty password is stored and returned as empty text without encoding.
		/// </summary>
		static public string ExactGlobe2000DBPwd
		{
			get
			{
				string DBPwd = drSettings["ExactGlobe2000DBPwd"].ToString();
				if (DBPwd == "")
				{
					return "";
				}
				else
				{
					// Password, CryptMode, CompressMode and Action must match the setter exactly,
					// or values stored earlier no longer decode.
					InaCryptCompress ic = new InaCryptCompress();
					ic.Password = "<settings-encryption-password>";
					ic.CryptMode = Zenrevex.InaCryptCompress.CryptMode.cryptBlowfish;
					ic.CompressMode = Zenrevex.InaCryptCompress.CompressMode.compressDefault;
					ic.Action = Zenrevex.InaCryptCompress.Action.compressPwd;

					// If Decode throws, DBPwd keeps the stored encoded text, and that text is
					// returned instead of an error.
					try
          {
            DBPwd = ic.Decode(DBPwd);
          }
          catch { }
          return DBPwd;
				}
			}
			set
			{
				if (value == "")
				{
					drSettings["ExactGlobe2000DBPwd"] = "";
				}
				else
				{
					// The encoded value replaces the column text, and it reaches the file only
					// through SaveSettings.
					InaCryptCompress ic = new InaCryptCompress();
					ic.Password = "<settings-encryption-password>";
					ic.CryptMode = Zenrevex.InaCryptCompress.CryptMode.cryptBlowfish;
					ic.CompressMode = Zenrevex.InaCryptCompress.CompressMode.compressDefault;
					ic.Action = Zenrevex.InaCryptCompress.Action.compressPwd;

					drSettings["ExactGlobe2000DBPwd"] = ic.Encode(value);
					ic = null;
				}
			}
		}
		
		/// <summary>
		/// Empty or whitespace-only text yields "sa". Unlike NavisionSQLuser, this default is only
		/// returned and is not written into the row.
		/// </summary>
		static public string ExactGlobe2000DBUid
		{
			get
			{
				if (drSettings["ExactGlobe2000DBUid"].ToString().Trim() == null)
				{
					return "sa";
				}
				else if (drSettings["ExactGlobe2000DBUid"].ToString().Trim() == "")
				{
					return "sa";
				}
				else
				{
					return drSettings["ExactGlobe2000DBUid"].ToString();
				}
			}
			set
			{
				drSettings["ExactGlobe2000DBUid"] = value;
			}
		}
		static public string Minox401folder
		{
			get
			{
				return drSettings["FolderMinox401"].ToString();
			}
			set
			{
				value = value.TrimEnd(FS_STRIP);
				drSettings["FolderMinox401"] = value;
			}
		}
		static public string AFASProfitfolder
		{
			get
			{
				return drSettings["FolderAFASProfit"].ToString();
			}
			set
			{
				value = value.TrimEnd(FS_STRIP);
				drSettings["FolderAFASProfit"] = value;
			}
		}
		static public string Imuisfolder
		{
			get
			{
				return drSettings["FolderImuis"].ToString();
			}
			set
			{
				value = value.TrimEnd(FS_STRIP);
				drSettings["FolderImuis"] = value;
			}
		}
		/// <summary>
		/// A DBNull column is filled with "." and that value stays in the row, so the next
		/// SaveSettings writes it. An explicitly empty string is returned as it is.
		/// </summary>
		static public string NavisionSQLserver
		{
			get
			{
				if (drSettings["NavisionSQLserver"] == DBNull.Value)
				{
					drSettings["NavisionSQLserver"] = ".";
				}
				return drSettings["NavisionSQLserver"].ToString();
			}
			set
			{
				value = value.TrimEnd(FS_STRIP);
				drSettings["NavisionSQLserver"] = value;
			}
		}
		/// <summary>
		/// The setter stores the value as given, with no FS_STRIP trim, unlike NavisionSQLserver.
		/// </summary>
		static public string NavisionSQLdatabase
		{
			get
			{
				if (drSettings["NavisionSQLdatabase"] == null)
				{
					drSettings["NavisionSQLdatabase"] = " ";
				}
				return drSettings["NavisionSQLdatabase"].ToString();
			}
			set
			{
				drSettings["NavisionSQLdatabase"] = value;
			}
		}
		/// <summary>
		/// Empty or DBNull is replaced by "sa" in the row itself. After the setter stores "", the
		/// next read writes "sa" back.
		/// </summary>
		static public string NavisionSQLuser
		{
			get
			{
				if (drSettings["NavisionSQLuser"] == null || drSettings["NavisionSQLuser"].ToString() == "")
				{
					drSettings["NavisionSQLuser"] = "sa";
				}
				return drSettings["NavisionSQLuser"].ToString();
			}
			set
			{
				drSettings["NavisionSQLuser"] = value;
			}
		}
		/// <summary>
		/// Follows the same rule as NavisionSQLserver: DBNull becomes "." and is kept in the row.
		/// </summary>
		static public string EkonSQLserver
		{
			get
			{
				if (drSettings["EkonSQLserver"] == DBNull.Value)
				{
					drSettings["EkonSQLserver"] = ".";
				}
				return drSettings["EkonSQLserver"].ToString();
			}
			set
			{
				value = value.TrimEnd(FS_STRIP);
				drSettings["EkonSQLserver"] = value;
			}
		}
		static public string EkonSQLdatabase
		{
			get
			{
				if (drSettings["EkonSQLdatabase"] == null)
				{
					drSettings["EkonSQLdatabase"] = " ";
				}
				return drSettings["EkonSQLdatabase"].ToString();
			}
			set
			{
				drSettings["EkonSQLdatabase"] = value;
			}
		}
		/// <summary>
		/// Follows the same rule as NavisionSQLuser: an empty value is replaced by "sa" in the row
		/// on read.
		/// </summary>
		static public string EkonSQLuser
		{
			get
			{
				if (drSettings["EkonSQLuser"] == null || drSettings["EkonSQLuser"].ToString() == "")
				{
					drSettings["EkonSQLuser"] = "sa";
				}
				return drSettings["EkonSQLuser"].ToString();
			}
			set
			{
				drSettings["EkonSQLuser"] = value;
			}
		}
		static public string ZWFinaFolder
		{
			get
			{
				return drSettings["FolderZWFina"].ToString();
			}
			set
			{
				value = value.TrimEnd(FS_STRIP);
				drSettings["FolderZWFina"] = value;
			}
		}
		static public string Omnivers8DSN
		{
			get
			{
				return drSettings["Omnivers8DSN"].ToString();
			}
			set
			{
				drSettings["Omnivers8DSN"] = value;
			}
		}
		static public string OmniversLoginName
		{
			get
			{
				return drSettings["OmniversLoginName"].ToString();
			}
			set
			{
				drSettings["OmniversLoginName"] = value;
			}
		}
		/// <summary>
		/// DBNull is replaced by an empty string in the row. The column then takes part in the next
		/// WriteXml as an empty element instead of being left out.
		/// </summary>
		static public string ExactFinancialsConnectMethod
		{
			get
			{
				if (drSettings["ExactFinancialsConnectMethod"] == DBNull.Value)
				{
					drSettings["ExactFinancialsConnectMethod"] = "";
				}
				return drSettings["ExactFinancialsConnectMethod"].ToString();
			}
			set
			{
				drSettings["ExactFinancialsConnectMethod"] = value;
			}
		}
		static public string ExactFinancialsDSN
		{
			get
			{
				if (drSettings["ExactFinancialsDSN"] == null)
				{
					drSettings["ExactFinancialsDSN"] = "";
				}
				return drSettings["ExactFinancialsDSN"].ToString();
			}
			set
			{
				drSettings["ExactFinancialsDSN"] = value;
			}
		}
		static public string ExactFinancialsConnectString
		{
			get
			{
				if (drSettings["ExactFinancialsConnectString"] == null)
				{
					drSettings["ExactFinancialsConnectString"] = "";
				}
				return drSettings["ExactFinancialsConnectString"].ToString();
			}
			set
			{
				drSettings["ExactFinancialsConnectString"] = value;
			}
		}

		static public string ExactFinancialsODBCDriver
		{
			get
			{
				if (drSettings["ExactFinancialsODBCDriver"] == null)
				{
					drSettings["ExactFinancialsODBCDriver"] = "";
				}
				return drSettings["ExactFinancialsODBCDriver"].ToString();
			}
			set
			{
				drSettings["ExactFinancialsODBCDriver"] = value;
			}
		}
		static public string ExactFinancialsDbServer
		{
			get
			{
				if (drSettings["ExactFinancialsDbServer"] == null)
				{
					drSettings["ExactFinancialsDbServer"] = "";
				}
				return drSettings["ExactFinancialsDbServer"].ToString();
			}
			set
			{
				drSettings["ExactFinancialsDbServer"] = value;
			}
		}
		static public string ExactFinancialsDbName
		{
			get
			{
				if (drSettings["ExactFinancialsDbName"] == null)
				{
					drSettings["ExactFinancialsDbName"] = "";
				}
				return drSettings["ExactFinancialsDbName"].ToString();
			}
			set
			{
				drSettings["ExactFinancialsDbName"] = value;
			}
		}
		static public string ExactFinancialsDbUID
		{
			get
			{
				if (drSettings["ExactFinancialsDbUID"] == null)
				{
					drSettings["ExactFinancialsDbUID"] = "";
				}
				return drSettings["ExactFinancialsDbUID"].ToString();
			}
			set
			{
				drSettings["ExactFinancialsDbUID"] = value;
			}
		}
		static public string ExactFinancialsDbPWD
		{
			get
			{
				if (drSettings["ExactFinancialsDbPWD"] == null)
				{
					drSettings["ExactFinancialsDbPWD"] = "";
				}
				return drSettings["ExactFinancialsDbPWD"].ToString();
			}
			set
			{
				drSettings["ExactFinancialsDbPWD"] = value;
			}
		}
		static public string ExactFinancialsProgressConnectMethod
		{
			get
			{
				if (drSettings["ExactFinancialsProgressConnectMethod"] == DBNull.Value)
				{
					drSettings["ExactFinancialsProgressConnectMethod"] = "";
				}
				return drSettings["ExactFinancialsProgressConnectMethod"].ToString();
			}
			set
			{
				drSettings["ExactFinancialsProgressConnectMethod"] = value;
			}
		}
		static public string ExactFinancialsProgressDSN
		{
			get
			{
				if (drSettings["ExactFinancialsProgressDSN"] == null)
				{
					drSettings["ExactFinancialsProgressDSN"] = "";
				}
				return drSettings["ExactFinancialsProgressDSN"].ToString();
			}
			set
			{
				drSettings["ExactFinancialsProgressDSN"] = value;
			}
		}
		static public string ExactFinancialsProgressConnectString
		{
			get
			{
				if (drSettings["ExactFinancialsProgressConnectString"] == null)
				{
					drSettings["ExactFinancialsProgressConnectString"] = "";
				}
				return drSettings["ExactFinancialsProgressConnectString"].ToString();
			}
			set
			{
				drSettings["ExactFinancialsProgressConnectString"] = value;
			}
		}
		/// <summary>
		/// An unset column defaults to "PUB." and that value is stored back. An empty string set by
		/// a caller is kept, since only DBNull triggers the default.
		/// </summary>
		static public string ExactFinancialsProgressPrefix
		{
			get
			{
				if (drSettings["ExactFinancialsProgressPrefix"] == DBNull.Value)
				{
					drSettings["ExactFinancialsProgressPrefix"] = "PUB.";
				}
				return drSettings["ExactFinancialsProgressPrefix"].ToString();
			}
			set
			{
				drSettings["ExactFinancialsProgressPrefix"] = value;
			}
		}
		static public string ExactFinancialsProgressODBCDriver
		{
			get
			{
				if (drSettings["ExactFinancialsProgressODBCDriver"] == null)
				{
					drSettings["ExactFinancialsProgressODBCDriver"] = "";
				}
				return drSettings["ExactFinancialsProgressODBCDriver"].ToString();
			}
			set
			{
				drSettings["ExactFinancialsProgressODBCDriver"] = value;
			}
		}
		static public string ExactFinancialsProgressDbServer
		{
			get
			{
				if (drSettings["ExactFinancialsProgressDbServer"] == null)
				{
					drSettings["ExactFinancialsProgressDbServer"] = "";
				}
				return drSettings["ExactFinancialsProgressDbServer"].ToString();
			}
			set
			{
				drSettings["ExactFinancialsProgressDbServer"] = value;
			}
		}
		static public string ExactFinancialsProgressDbName
		{
			get
			{
				if (drSettings["ExactFinancialsProgressDbName"] == null)
				{
					drSettings["ExactFinancialsProgressDbName"] = "";
				}
				return drSettings["ExactFinancialsProgressDbName"].ToString();
			}
			set
			{
				drSettings["ExactFinancialsProgressDbName"] = value;
			}
		}
		static public string ExactFinancialsProgressDbUID
		{
			get
			{
				if (drSettings["ExactFinancialsProgressDbUID"] == null)
				{
					drSettings["ExactFinancialsProgressDbUID"] = "";
				}
				return drSettings["ExactFinancialsProgressDbUID"].ToString();
			}
			set
			{
				drSettings["ExactFinancialsProgressDbUID"] = value;
			}
		}
		static public string ExactFinancialsProgressDbPWD
		{
			get
			{
				if (drSettings["ExactFinancialsProgressDbPWD"] == null)
				{
					drSettings["ExactFinancialsProgressDbPWD"] = "";
				}
				return drSettings["ExactFinancialsProgressDbPWD"].ToString();
			}
			set
			{
				drSettings["ExactFinancialsProgressDbPWD"] = value;
			}
		}
		static public string ExactGlobeWindowsDbServer
		{
			get
			{
				if (drSettings["ExactGlobeWindowsDbServer"] == null)
				{
					drSettings["ExactGlobeWindowsDbServer"] = "";
				}
				return drSettings["ExactGlobeWindowsDbServer"].ToString();
			}
			set
			{
				drSettings["ExactGlobeWindowsDbServer"] = value;
			}
		}
		static public string ExactGlobeWindowsMasterDbName
		{
			get
			{
				if (drSettings["ExactGlobeWindowsMasterDbName"] == null)
				{
					drSettings["ExactGlobeWindowsMasterDbName"] = "";
				}
				return drSettings["ExactGlobeWindowsMasterDbName"].ToString();
			}
			set
			{
				drSettings["ExactGlobeWindowsMasterDbName"] = value;
			}
		}
		
		static public string AFASProfit2005SQLServer
		{
			get
			{
				if (drSettings["AFASProfit2005SQLServer"] == null)
				{
					drSettings["AFASProfit2005SQLServer"] = "";
				}
				return drSettings["AFASProfit2005SQLServer"].ToString();
			}
			set
			{
				drSettings["AFASProfit2005SQLServer"] = value;
			}
		}

    static public string AFASProfit2008SQLServer
    {
      get
      {
        if (drSettings["AFASProfit2008SQLServer"] == null)
        {
          drSettings["AFASProfit2008SQLServer"] = "";
        }
        return drSettings["AFASProfit2008SQLServer"].ToString();
      }
      set
      {
        drSettings["AFASProfit2008SQLServer"] = value;
      }
    }

		static public string Snelstart7SQLServer
		{
			get
			{
				if (drSettings["Snelstart7SQLServer"] == null)
				{
					drSettings["Snelstart7SQLServer"] = "";
				}
				return drSettings["Snelstart7SQLServer"].ToString();
			}
			set
			{
				drSettings["Snelstart7SQLServer"] = value;
			}
		}

		/// <summary>
		/// Same scheme as ExactFinancialsConnectMethod: DBNull becomes an empty string in the row
		/// on first read.
		/// </summary>
		static public string DecadeConnectMethod
		{
			get
			{
				if (drSettings["DecadeConnectMethod"] == DBNull.Value)
				{
					drSettings["DecadeConnectMethod"] = "";
				}
				return drSettings["DecadeConnectMethod"].ToString();
			}
			set
			{
				drSettings["DecadeConnectMethod"] = value;
			}
		}
		static public string DecadeODBCDriver
		{
			get
			{
				if (drSettings["DecadeODBCDriver"] == null)
				{
					drSettings["DecadeODBCDriver"] = "";
				}
				return drSettings["DecadeODBCDriver"].ToString();
			}
			set
			{
				drSettings["DecadeODBCDriver"] = value;
			}
		}
		static public string DecadeDbName
		{
			get
			{
				if (drSettings["DecadeDbName"] == null)
				{
					drSettings["DecadeDbName"] = "";
				}
				return drSettings["DecadeDbName"].ToString();
			}
			set
			{
				drSettings["DecadeDbName"] = value;
			}
		}
		static public string DecadeUserName
		{
			get
			{
				if (drSettings["DecadeUserName"] == null)
				{
					drSettings["DecadeUserName"] = "";
				}
				return drSettings["DecadeUserName"].ToString();
			}
			set
			{
				drSettings["DecadeUserName"] = value;
			}
		}
		static public string DecadePassword
		{
			get
			{
				if (drSettings["DecadePassword"] == null)
				{
					drSettings["DecadePassword"] = "";
				}
				return drSettings["DecadePassword"].ToString();
			}
			set
			{
				drSettings["DecadePassword"] = value;
			}
		}
		static public string DecadeDSN
		{
			get
			{
				if (drSettings["DecadeDSN"] == null)
				{
					drSettings["DecadeDSN"] = "";
				}
				return drSettings["DecadeDSN"].ToString();
			}
			set
			{
				drSettings["DecadeDSN"] = value;
			}
		}
		static public string DecadeConnectString
		{
			get
			{
				if (drSettings["DecadeConnectString"] == null)
				{
					drSettings["DecadeConnectString"] = "";
				}
				return drSettings["DecadeConnectString"].ToString();
			}
			set
			{
				drSettings["DecadeConnectString"] = value;
			}
		}
		/// <summary>
		/// The text is returned as stored, and no default applies when it is empty.
		/// </summary>
		static public string SAPServer
		{
			get
			{
				if (drSettings["SAPServer"] == null)
				{
					drSettings["SAPServer"] = "";
				}
				return drSettings["SAPServer"].ToString();
			}
			set
			{
				drSettings["SAPServer"] = value;
			}
		}
		static public string SAPRouterString
		{
			get
			{
				if (drSettings["SAPRouterString"] == null)
				{
					drSettings["SAPRouterString"] = "";
				}
				return drSettings["SAPRouterString"].ToString();
			}
			set
			{
				drSettings["SAPRouterString"] = value;
			}
		}
		static public string SAPClient
		{
			get
			{
				if (drSettings["SAPClient"] == null)
				{
					drSettings["SAPClient"] = "";
				}
				return drSettings["SAPClient"].ToString();
			}
			set
			{
				drSettings["SAPClient"] = value;
			}
		}
		static public string SAPSystemNumber
		{
			get
			{
				if (drSettings["SAPSystemNumber"] == null)
				{
					drSettings["SAPSystemNumber"] = "";
				}
				return drSettings["SAPSystemNumber"].ToString();
			}
			set
			{
				drSettings["SAPSystemNumber"] = value;
			}
		}
		static public string SAPLanguage
		{
			get
			{
				if (drSettings["SAPLanguage"] == null)
				{
					drSettings["SAPLanguage"] = "";
				}
				return drSettings["SAPLanguage"].ToString();
			}
			set
			{
				drSettings["SAPLanguage"] = value;
			}
		}
		static public string SAPUserName
		{
			get
			{
				if (drSettings["SAPUserName"] == null)
				{
					drSettings["SAPUserName"] = "";
				}
				return drSettings["SAPUserName"].ToString();
			}
			set
			{
				drSettings["SAPUserName"] = value;
			}
		}

		/// <summary>
		/// The number is kept as text in the row. An unset or empty value becomes "250" before
		/// parsing, and non-numeric text makes Int32.Parse throw FormatException. The setter stores
		/// the number's ToString, so a value round-trips unchanged.
		/// </summary>
		static public int SAPStepInterval
		{
			get
			{
        if (drSettings["SAPStepInterval"] == null || drSettings["SAPStepInterval"] == DBNull.Value || drSettings["SAPStepInterval"].ToString() == "")
				{
					drSettings["SAPStepInterval"] = "250";
				}
				return Int32.Parse(drSettings["SAPStepInterval"].ToString());
			}
			set
			{
				drSettings["SAPStepInterval"] = value.ToString();
			}
		}

    /// <summary>
    /// Same scheme as SAPStepInterval, with the default "6" written into the row.
    /// </summary>
    static public int SAPDocumentRangePrecision
    {
			get
			{
        if (drSettings["SAPDocumentRangePrecision"] == null || drSettings["SAPDocumentRangePrecision"] == DBNull.Value || drSettings["SAPDocumentRangePrecision"].ToString() == "")
				{
					drSettings["SAPDocumentRangePrecision"] = "6";
				}
				return Int32.Parse(drSettings["SAPDocumentRangePrecision"].ToString());
			}
			set
			{
				drSettings["SAPDocumentRangePrecision"] = value.ToString();
			}
		}
		/// <summary>
		/// Same scheme, with the default "1". SAPDimension2 below uses "2".
		/// </summary>
		static public int SAPDimension1
		{
			get
			{
				if (drSettings["SAPDimension1"] == null || drSettings["SAPDimension1"] == DBNull.Value || drSettings["SAPDimension1"].ToString() == "")
				{
					drSettings["SAPDimension1"] = "1";
				}
				return Int32.Parse(drSettings["SAPDimension1"].ToString());
			}
			set
			{
				drSettings["SAPDimension1"] = value.ToString();
			}
		}
		static public int SAPDimension2
		{
			get
			{
				if (drSettings["SAPDimension2"] == null || drSettings["SAPDimension2"] == DBNull.Value || drSettings["SAPDimension2"].ToString() == "")
				{
					drSettings["SAPDimension2"] = "2";
				}
				return Int32.Parse(drSettings["SAPDimension2"].ToString());
			}
			set
			{
				drSettings["SAPDimension2"] = value.ToString();
			}
		}
		/// <summary>
		/// The column is string-typed, so the bool is kept as "True" or "False". Convert.ToBoolean
		/// parses that text without regard to case and throws on anything else, such as "yes". An
		/// unset value defaults to false and is written into the row.
		/// </summary>
		static public bool SAPDefaultDimensions
		{
			get
			{
				if (drSettings["SAPDefaultDimensions"] == null || drSettings["SAPDefaultDimensions"] == DBNull.Value || drSettings["SAPDefaultDimensions"].ToString() == "")
				{
					drSettings["SAPDefaultDimensions"] = false;
				}
				return Convert.ToBoolean(drSettings["SAPDefaultDimensions"]);
			}
			set
			{
				drSettings["SAPDefaultDimensions"] = value;
			}
		}

		/// <summary>
		/// Defaults to true when unset, and that default is written into the row.
		/// </summary>
		static public bool SAPExcludeDefaultUMSKZ
		{
			get
			{
        if (drSettings["SAPExcludeDefaultUMSKZ"] == null || drSettings["SAPExcludeDefaultUMSKZ"] == DBNull.Value || drSettings["SAPExcludeDefaultUMSKZ"] == "")
				{
					drSettings["SAPExcludeDefaultUMSKZ"] = true;
				}
				return Convert.ToBoolean(drSettings["SAPExcludeDefaultUMSKZ"]);
			}
			set
			{
				drSettings["SAPExcludeDefaultUMSKZ"] = value;
			}
		}
		/// <summary>
		/// An unset column defaults to the comma-separated text "R,F". An empty string set by a
		/// caller is kept, since only DBNull triggers the default.
		/// </summary>
		static public string SAPExcludeUMSKZ
		{
			get
			{
				if (drSettings["SAPExcludeUMSKZ"] == null || drSettings["SAPExcludeUMSKZ"] == DBNull.Value)
				{
					drSettings["SAPExcludeUMSKZ"] = "R,F";
				}
				return drSettings["SAPExcludeUMSKZ"].ToString();
			}
			set
			{
				drSettings["SAPExcludeUMSKZ"] = value.ToString();
			}
		}
		/// <summary>
		/// Same rule as SAPExcludeDefaultUMSKZ: an unset value becomes true in the row.
		/// </summary>
		static public bool SAPExcludeDefaultBSTAT
		{
			get
			{
                if (drSettings["SAPExcludeDefaultBSTAT"] == null || drSettings["SAPExcludeDefaultBSTAT"] == DBNull.Value || drSettings["SAPExcludeDefaultBSTAT"] == "")
				{
					drSettings["SAPExcludeDefaultBSTAT"] = true;
				}
				return Convert.ToBoolean(drSettings["SAPExcludeDefaultBSTAT"]);
			}
			set
			{
				drSettings["SAPExcludeDefaultBSTAT"] = value;
			}
		}
		/// <summary>
		/// An unset column becomes an empty string in the row, so no default list applies.
		/// </summary>
		static public string SAPExcludeBSTAT
		{
			get
			{
				if (drSettings["SAPExcludeBSTAT"] == null || drSettings["SAPExcludeBSTAT"] == DBNull.Value)
				{
					drSettings["SAPExcludeBSTAT"] = "";
				}
				return drSettings["SAPExcludeBSTAT"].ToString();
			}
			set
			{
				drSettings["SAPExcludeBSTAT"] = value.ToString();
			}
		}
		/// <summary>
		/// The getter trims both ends but the setter stores the value untouched. The file can keep
		/// surrounding spaces that callers never see; the other trimmed getters below behave the
		/// same way.
		/// </summary>
		static public string Imuis213Server
		{
			get
			{
				if (drSettings["Imuis213Server"] == null)
				{
					drSettings["Imuis213Server"] = "";
				}
				return drSettings["Imuis213Server"].ToString().Trim();
			}
			set
			{
				drSettings["Imuis213Server"] = value;
			}
		}
		static public string Imuis213Folder
		{
			get
			{
				if (drSettings["Imuis213Folder"] == null)
				{
					drSettings["Imuis213Folder"] = "";
				}
				return drSettings["Imuis213Folder"].ToString().Trim();
			}
			set
			{
				drSettings["Imuis213Folder"] = value;
			}
		}
		static public string Imuis213LoginName
		{
			get
			{
				if (drSettings["Imuis213LoginName"] == null)
				{
					drSettings["Imuis213LoginName"] = "";
				}
				return drSettings["Imuis213LoginName"].ToString();
			}
			set
			{
				drSettings["Imuis213LoginName"] = value;
			}
		}
		static public string Davilex9SQLServer
		{
			get
			{
				if (drSettings["Davilex9SQLServer"] == null)
				{
					drSettings["Davilex9SQLServer"] = "";
				}
				return drSettings["Davilex9SQLServer"].ToString();
			}
			set
			{
				drSettings["Davilex9SQLServer"] = value;
			}
		}
		static public string Axapta3User
		{
			get
			{
				if (drSettings["Axapta3User"] == null)
				{
					drSettings["Axapta3User"] = "";
				}
				return drSettings["Axapta3User"].ToString().Trim();
			}
			set
			{
				drSettings["Axapta3User"] = value;
			}
		}
		static public string Axapta3ServerManager
		{
			get
			{
				if (drSettings["Axapta3ServerManager"] == null)
				{
					drSettings["Axapta3ServerManager"] = "";
				}
				return drSettings["Axapta3ServerManager"].ToString().Trim();
			}
			set
			{
				drSettings["Axapta3ServerManager"] = value;
			}
		}
		static public string Axapta3ObjectServer
		{
			get
			{
				if (drSettings["Axapta3ObjectServer"] == null)
				{
					drSettings["Axapta3ObjectServer"] = "";
				}
				return drSettings["Axapta3ObjectServer"].ToString().Trim();
			}
			set
			{
				drSettings["Axapta3ObjectServer"] = value;
			}
		}
		static public string Axapta3Configuration
		{
			get
			{
				if (drSettings["Axapta3Configuration"] == null)
				{
					drSettings["Axapta3Configuration"] = "";
				}
				return drSettings["Axapta3Configuration"].ToString().Trim();
			}
			set
			{
				drSettings["Axapta3Configuration"] = value;
			}
		}
		/// <summary>
		/// Uses the same bool handling as SAPDefaultDimensions, with false as the default written
		/// into the row.
		/// </summary>
		static public bool Axapta3UseFile
		{
			get
			{
                if (drSettings["Axapta3UseFile"] == null || drSettings["Axapta3UseFile"] == DBNull.Value || drSettings["Axapta3UseFile"] == "")
				{
					drSettings["Axapta3UseFile"] = false;
				}
				return Convert.ToBoolean(drSettings["Axapta3UseFile"]);
			}
			set
			{
				drSettings["Axapta3UseFile"] = value;
			}
		}
		static public string Axapta3UseConfigFileName
		{
			get
			{
				if (drSettings["Axapta3UseConfigFileName"] == null)
				{
					drSettings["Axapta3UseConfigFileName"] = "";
				}
				return drSettings["Axapta3UseConfigFileName"].ToString().Trim();
			}
			set
			{
				drSettings["Axapta3UseConfigFileName"] = value;
			}
		}
		static public string OperaFolder
		{
			get
			{
				if (drSettings["OperaFolder"] == null)
				{
					drSettings["OperaFolder"] = "";
				}
				return drSettings["OperaFolder"].ToString().Trim();
			}
			set
			{
				drSettings["OperaFolder"] = value;
			}
		}
		static public string MultiversLoginName
		{
			get
			{
				return drSettings["MultiversLoginName"].ToString().Trim();
			}
			set
			{
				drSettings["MultiversLoginName"] = value;
			}
		}
		/// <summary>
		/// From here on, getters trim both ends and add no default, so unset columns read as empty
		/// strings.
		/// </summary>
		static public string OracleConnectMethod
		{
			get
			{
				return drSettings["OracleConnectMethod"].ToString().Trim();
			}
			set
			{
				drSettings["OracleConnectMethod"] = value;
			}
		}
		static public string OracleServer
		{
			get
			{
				return drSettings["OracleServer"].ToString().Trim();
			}
			set
			{
				drSettings["OracleServer"] = value;
			}
		}
		static public string OracleDatabase
		{
			get
			{
				return drSettings["OracleDatabase"].ToString().Trim();
			}
			set
			{
				drSettings["OracleDatabase"] = value;
			}
		}
		static public string OracleUID
		{
			get
			{
				return drSettings["OracleUID"].ToString().Trim();
			}
			set
			{
				drSettings["OracleUID"] = value;
			}
		}
		static public string OraclePWD
		{
			get
			{
				return drSettings["OraclePWD"].ToString().Trim();
			}
			set
			{
				drSettings["OraclePWD"] = value;
			}
		}
		static public string OraclePort
		{
			get
			{
				return drSettings["OraclePort"].ToString().Trim();
			}
			set
			{
				drSettings["OraclePort"] = value;
			}
		}
		static public string OracleConnectionString
		{
			get
			{
				return drSettings["OracleConnectionString"].ToString().Trim();
				
			}
			set
			{
				drSettings["OracleConnectionString"] = value;
			}
		}
		static public string AbacusServerName
		{
			get
			{
				return drSettings["AbacusServerName"].ToString().Trim();
			}
			set
			{
				drSettings["AbacusServerName"] = value;
			}
		}
		static public string AbacusServerDSN
		{
			get
			{
				return drSettings["AbacusServerDSN"].ToString().Trim();
			}
			set
			{
				drSettings["AbacusServerDSN"] = value;
			}
		}
		static public string AbacusUID
		{
			get
			{
				return drSettings["AbacusUID"].ToString().Trim();
			}
			set
			{
				drSettings["AbacusUID"] = value;
			}
		}
		static public string AbacusPWD
		{
			get
			{
				return drSettings["AbacusPWD"].ToString().Trim();
			}
			set
			{
				drSettings["AbacusPWD"] = value;
			}
		}
		static public string AuditfileTag
		{
			get
			{
				return drSettings["AuditfileTag"].ToString().Trim();
			}
			set
			{
				drSettings["AuditfileTag"] = value;
			}
		}
		/// <summary>
		/// Kept as text and not parsed to a bool.
		/// </summary>
		static public string AuditfileSupported
		{
			get
			{
				return drSettings["AuditfileSupported"].ToString().Trim();
			}
			set
			{
				drSettings["AuditfileSupported"] = value;
			}
		}
		/// <summary>
		/// Gates SaveSettings: while this is false, changes to PlugId stay in memory only.
		/// </summary>
		static private bool _SavePlugId = false;
		static public bool SavePlugId
		{
			get
			{
				return _SavePlugId;
			}
			set
			{
				_SavePlugId = value;
			}
		}
		#endregion  Properties
		#region  Headerproperties
		/// <summary>
		/// The period and date selection lives only in memory and is not part of the settings file.
		/// The year fields take the current year when Global is first used.
		/// </summary>
		static private bool _AllowMultipleYears = false;
		static private int _FinancialYearFrom = DateTime.Now.Year;
		static private int _FinancialYearTill = DateTime.Now.Year;
		static private int _FinancialPeriodFrom = 0;
		/// <summary>
		/// By default the selection spans periods 0 through 53.
		/// </summary>
		static private int _FinancialPeriodTill = 53;
		static private DateTime _StartDate = DateTime.MinValue;
		static private DateTime _EndDate = DateTime.MinValue;
		static private DateTime _OpenAccountsDate = DateTime.MinValue;
		static private DateTime _BeginBalansDate = DateTime.MinValue;

		static public bool AllowMultipleYears
		{
			get
			{
				return _AllowMultipleYears;
			}
			set
			{
				_AllowMultipleYears = value;
			}
		}
		static public int FinancialYearFrom
		{
			get
			{
				return _FinancialYearFrom;
			}
			set
			{
				_FinancialYearFrom = value;
			}
		}
		static public int FinancialYearTill
		{
			get
			{
				return _FinancialYearTill;
			}
			set
			{
				_FinancialYearTill = value;
			}
		}
		static public int FinancialPeriodFrom
		{
			get
			{
				return _FinancialPeriodFrom;
			}
			set
			{
				_FinancialPeriodFrom = value;
			}
		}
		static public int FinancialPeriodTill
		{
			get
			{
				return _FinancialPeriodTill;
			}
			set
			{
				_FinancialPeriodTill = value;
			}
		}
		/// <summary>
		/// DateTime.MinValue marks "not set". In that case the first of January of
		/// FinancialYearFrom is computed on every read, so later year changes are followed.
		/// </summary>
		static public DateTime StartDate
		{
			get
			{
				if (_StartDate != DateTime.MinValue)
				{
					return _StartDate;
				}
				return new DateTime(FinancialYearFrom, 1, 1);
			}
			set
			{
				_StartDate = value;
			}
		}
		/// <summary>
		/// Likewise, unset yields 31 December of FinancialYearTill, recomputed on each read.
		/// </summary>
		static public DateTime EndDate
		{
			get
			{
				if (_EndDate != DateTime.MinValue)
				{
					return _EndDate;
				}
				return new DateTime(FinancialYearTill, 12, 31);
			}
			set
			{
				_EndDate = value;
			}
		}
		/// <summary>
		/// When unset, the getter takes the last day of the month numbered FinancialPeriodTill in
		/// FinancialYearTill, with the month clamped to 1 through 12. Period 14 gives 31 December,
		/// period 2 in a non-leap year gives 28 February, and period 0 gives 1 January. A result
		/// that is not before today is replaced by DateTime.Now, which keeps the time of day.
		/// </summary>
		static public System.DateTime OpenAccountsDate
		{
			get
			{
                if (_OpenAccountsDate == DateTime.MinValue)
                {
                    // Bereken de laatste dag van de maand
                    int daysInMonth = 0;
                    int month = FinancialPeriodTill;
                    if (month > 12)
                    {
                        month = 12;
                    }
                    if (month < 1)
                    {
                        month = 1;
                    }
                    // Period 0 gives day 1 of January. A negative period is also clamped to
                    // January but still gets its full 31 days.
                    if (FinancialPeriodTill == 0)
                    {
                        month = 1;
                        daysInMonth = 1;
                    }
                    else
                    {
                        daysInMonth = System.DateTime.DaysInMonth(FinancialYearTill, month);
                    }
                    DateTime y = new DateTime(FinancialYearTill, month, daysInMonth);
                    // Only dates are compared, so a derived date equal to today also yields
                    // DateTime.Now.
                    if (y.Date < DateTime.Now.Date)
                    {
                        return y;
                    }
                    else
                    {
                        return DateTime.Now;
                    }
                }
                else
                {
                    return _OpenAccountsDate;
                }
			}
			set
			{
				_OpenAccountsDate = value;
			}
		}

        /// <summary>
        /// Unset means 1 January of the current calendar year, which does not depend on
        /// FinancialYearFrom.
        /// </summary>
        static public System.DateTime BeginBalansDate
        {
            get
            {
                if (_BeginBalansDate == DateTime.MinValue)
                {
                    DateTime y = new DateTime(System.DateTime.Now.Year, 1, 1);
                    return y;
                }
                else
                {
                    return _BeginBalansDate;
                }
            }
            set
            {
                _BeginBalansDate = value;
            }
        }

		/// <summary>
		/// Builds an ODBC date escape with zero-padded month and day. Month 3 and day 5 give "{d'"
		/// plus the year plus "-03-05'}".
		/// </summary>
		static public string DateToQueryFormat(DateTime dt)
		{
			string result = "";
			result = "{d'" + dt.Year.ToString() + "-" +
				dt.Month.ToString().PadLeft(2,'0') + "-" +
				dt.Day.ToString().PadLeft(2, '0') + "'}";

			return result;
		}
		/// <summary>
		/// Produces the same year-month-day text without the braces and quotes, e.g. the year
		/// followed by "-03-05".
		/// </summary>
		static public string DateToQueryFormatProgress9(DateTime dt)
		{
			string result = "";
			result = dt.Year.ToString() + "-" +
				dt.Month.ToString().PadLeft(2,'0') + "-" +
				dt.Day.ToString().PadLeft(2, '0');

			return result;
		}
		/// <summary>
		/// Wraps the same date in To_Date with an explicit 'YYYY-MM-DD' mask, so the result does
		/// not depend on the session's default date format.
		/// </summary>
		static public string DateToOracleQueryFormat(DateTime dt)
		{
			string result = "";
			result = String.Format("To_Date('{0}-{1}-{2}','YYYY-MM-DD')", 
				dt.Year.ToString(),
				dt.Month.ToString().PadLeft(2,'0'),
				dt.Day.ToString().PadLeft(2, '0'));

			return result;
		}
		/// <summary>
		/// True for an amount that parses to a value other than zero; empty text counts as zero.
		/// </summary>
		static public bool IsNonZero(object value)
		{
			// Parsing follows the current culture's number format. Text that fails to parse counts
			// as zero, and a null value throws NullReferenceException at ToString.
			decimal d;
			return decimal.TryParse(value.ToString().Trim(), out d) && d != 0;
		}
		/// <summary>
		/// Parses with the current culture and rewrites as day-month-year with dashes, so day 5 of
		/// month 3 becomes "05-03-" followed by the year. Text that does not parse is returned
		/// unchanged.
		/// </summary>
		static public string DateToConnectorFormat(string dt)
		{
			try
			{
				DateTime testDate = DateTime.Parse(dt);
				return testDate.ToString("dd-MM-yyyy");
			}
			catch {};
			return dt;
		}
		/// <summary>
		/// The setter applies the same FS_STRIP trim as the other folder settings.
		/// </summary>
		static public string Exportfolder 
		{
			get
			{
				return drSettings["FolderExport"].ToString();
			}
			set
			{
				value = value.TrimEnd(FS_STRIP);
				drSettings["FolderExport"] = value;
			}

		}
		/// <summary>
		/// ApplicationDataFolderTemp places its temp folder under this path when it is set to an
		/// existing directory.
		/// </summary>
		static public string WorkfileFolder
		{
			get
			{
				return drSettings["FolderWorkfile"].ToString();
			}
			set
			{
				value = value.TrimEnd(FS_STRIP);
				drSettings["FolderWorkfile"] = value;
			}
		}
		
    /// <summary>
    /// Returns the per-user roaming application data path plus the connector's subfolder, creating
    /// the folder on each read if it is missing. The settings file, the log and the default temp
    /// folder all live here.
    /// </summary>
    static public string ApplicationDataFolder
    {
      get
      {
        string folder =
          Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
          @"\AccountAnalyserConnector";

        folder = folder.TrimEnd(FS_STRIP);
        DirectoryInfo fi = new DirectoryInfo(folder);
        if (!fi.Exists) { fi.Create(); }
        return folder;
      }
		}

		/// <summary>
		/// Uses WorkfileFolder when it is set and exists at the time of the call, otherwise
		/// ApplicationDataFolder. It then appends connector_temp, creates that folder if needed and
		/// sets WorkFolderCreated on every read.
		/// </summary>
		static public string ApplicationDataFolderTemp
		{
			get
			{
				string folder = ApplicationDataFolder;
				if (WorkfileFolder != "" && Directory.Exists(WorkfileFolder))
				{
					folder = WorkfileFolder;
				}
				folder = folder + @"\connector_temp";
				DirectoryInfo fi = new DirectoryInfo(folder);
				if (!fi.Exists) { fi.Create(); }
				WorkFolderCreated = true;
				return folder;
			}
		}
		/// <summary>
		/// Targets the connector_temp folder under ApplicationDataFolder only. DirectoryInfo.Delete
		/// without the recursive flag fails when the folder has contents; the catch swallows that,
		/// and the method returns true in every case.
		/// </summary>
		static public bool RemoveWorkFolder()
		{
			string folder = ApplicationDataFolder;
			folder = folder + @"\connector_temp";
			DirectoryInfo fi = new DirectoryInfo(folder);
			if (fi.Exists)
			{
				try
				{
					fi.Delete();
					WorkFolderCreated = true;
				}
				catch {};
			}
			return true;
		}

		static public string MailTo
		{
			get
			{
				return drSettings["MailTo"].ToString();
			}
			set
			{
				drSettings["MailTo"] = value;
			}
		}

		static public bool ShowRemainingTime
		{
			get
			{
				if (drSettings["ShowRemainingTime"].ToString() == "")
				{
					return true;
				}
				else 
				{
					try
					{
						return bool.Parse(drSettings["ShowRemainingTime"].ToString());
					}
                    catch
                    {
                        return true;
                    }
				}
			}
			set
			{
				drSettings["ShowRemainingTime"] = value;
			}
		}
		#endregion Headerproperties
		#region  Bestand zoeken

		/// <summary>
		/// Shared result slot for the recursive search. It must be reset to "" before each search,
		/// because SearchForFileInFolderAndSubFolders returns at once while it is non-empty.
		/// </summary>
		private static string _AutomaticFoundFolder = "";
		/// <summary>
		/// Characters removed from the end of folder values are backslash, space, CR and LF, so
		/// "C:\" becomes "C:". It is declared before _XMLsettingFile, so it is already initialized
		/// when that field's initializer calls ApplicationDataFolder.
		/// </summary>
		static private char[] FS_STRIP =  { '\\', ' ', '\r', '\n' };
        
		#region  Automatic find Simple
		/// <summary>
		/// With no expected folder, only drive roots, first-level folders and Program Files are
		/// searched.
		/// </summary>
		static public string AutomaticFindFolderSimple (string FileToSearchFor)
		{
			return AutomaticFindFolderSimple (FileToSearchFor, "");
		}
		/// <summary>
		/// Shows a wait form with the translated text for its key, formatted with PlugName, then
		/// runs the search and closes the form. Any exception from the search is swallowed and
		/// yields "".
		/// </summary>
		static public string AutomaticFindFolderSimple (string FileToSearchFor, string ExpectedFolder)
		{
			U4_AccountAnalyser.U4_Wait w = new U4_AccountAnalyser.U4_Wait();
		  w.ShowWaitForm("ClientConnector", TL("10101", new string[] { Global.PlugName }));

		  string rs = "";
			try
			{
				rs = DoAutomaticFindFolderSimple(FileToSearchFor, ExpectedFolder);
			}
			catch {};
			w.EndWaitForm();
			w = null;
			return rs;
		}

		/// <summary>
		/// Only drives whose name starts with c or d are scanned, in the order GetLogicalDrives
		/// returns them. On each drive, a file in the root returns the drive itself, and a
		/// first-level folder holding the file returns that folder. A first-level folder whose path
		/// contains ExpectedFolder is searched recursively, and finally Program Files on that drive
		/// is searched recursively. An error on one drive is logged and the next drive is tried.
		/// </summary>
		static private string DoAutomaticFindFolderSimple(string FileToSearchFor, string ExpectedFolder)
		{
			AutomaticFoundFolder = "";
			LogFileWrite("Automatisch(simpel) folder bepalen met bestand '" + FileToSearchFor +
				"'. Verwachte folder '" + ExpectedFolder + "'.");
			string s;

			string[] drives = Directory.GetLogicalDrives();
			for (int driveCount = 0;driveCount < drives.Length;++driveCount)
			{
				string drive = drives[driveCount];
				if (drive.ToLower().StartsWith("a") == false)
				{
					if (Directory.Exists(drive))
					{
						if (drive.ToLower().StartsWith("c") || drive.ToLower().StartsWith("d"))
						{
							try
							{
								if (File.Exists(drive + FileToSearchFor))
								{
									// Returns the drive string such as "C:\", the only result that
									// keeps a trailing backslash.
									return drive;
								}

								foreach (string dir in Directory.GetDirectories(drive, "*"))
								{
									if (File.Exists(dir + @"\" + FileToSearchFor))
									{
										LogFileWrite("  - Gevonden (root)folder:'" + dir+ "'");
										return dir;
									}
									else
									{
										// ExpectedFolder is matched without regard to case as a
										// substring of the full path, so "data" also matches a
										// folder "C:\olddata".
										if (ExpectedFolder != "" && dir.ToLower().IndexOf(ExpectedFolder.ToLower()) >= 0)
										{
											SearchForFileInFolderAndSubFolders(dir, FileToSearchFor);
											if (AutomaticFoundFolder != "")
											{
												return AutomaticFoundFolder;
											}
										}
									}
								}
								LogFileWrite("  - Niets gevonden in drive " + drive);
								s = drive + @"Program Files";
								if (Directory.Exists(s))
								{
									AutomaticFoundFolder = "";
									SearchForFileInFolderAndSubFolders(s, FileToSearchFor);
									if (AutomaticFoundFolder != "")
									{
										return AutomaticFoundFolder;
									}
								}
							}
							catch
							{
								LogFileWrite("  - Fout bij doorlopen van de folders in drive " + drive);
							}
						}
					}
				}
			}
			LogFileWrite("Einde Automatisch(simpel) folder bepalen. Geen folder gevonden met bestand '" + FileToSearchFor + "'");						
			return "";
		}
        
		/// <summary>
		/// Searches depth-first: each subfolder is probed for the file directly and then descended
		/// into. A hit is reported through AutomaticFoundFolder rather than a return value, and
		/// once it is set, pending recursive calls return immediately. An exception while listing a
		/// folder, such as denied access, is logged and skips that folder's subtree.
		/// </summary>
		static private void SearchForFileInFolderAndSubFolders(string MainFolder, string FileToSearch)
		{
			if (AutomaticFoundFolder != "")
			{
				return;
			}
			try
			{
				foreach (string dir in Directory.GetDirectories(MainFolder, "*"))
				{
					string path = dir + @"\" + FileToSearch;
					if (File.Exists(path))
					{
						LogFileWrite("  - Gevonden file :'" + path + "'");
						AutomaticFoundFolder = dir;
						return;
					}
					else
					{
						SearchForFileInFolderAndSubFolders(dir, FileToSearch);
					}
				}
			}

			catch (System.Exception ex)
			{
				LogFileWrite("  - Fout bij doorlopen van de folders in folder " + MainFolder + ":" + ex.Message);
			}

		}

		static private string AutomaticFoundFolder
		{
			get
			{
				return _AutomaticFoundFolder;
			}
			set
			{
				_AutomaticFoundFolder = value;
			}
		}
		#endregion Automatic find Simple single disk
		#endregion Bestand zoeken
		#region  Work folder
		/// <summary>
		/// Set by ApplicationDataFolderTemp whenever the temp folder is requested; no code in this
		/// class sets it back to false.
		/// </summary>
		static private bool _WorkFolderCreated = false;
		static public bool WorkFolderCreated
		{
			get
			{
				return _WorkFolderCreated;
			}
			set
			{
				_WorkFolderCreated = value;
			}
		}
		#endregion Work Folder
		#region  Brows for folder
		/// <summary>
		/// Returns "" both when the dialog is cancelled and when the user confirms the folder that
		/// was passed in, so "" means "no change". The dialog does not offer to create a new
		/// folder.
		/// </summary>
		static public string BrowseForFolder(string InfoText, string Folder)
		{
			string result = "";
			FolderBrowserDialog f = new FolderBrowserDialog();
			f.ShowNewFolderButton = false;
			f.SelectedPath = Folder;
			f.Description = InfoText;
			if (f.ShowDialog() == DialogResult.OK)
			{
				if (Folder != f.SelectedPath)
				{
					result = f.SelectedPath;
				}
			}
			result = result.TrimEnd(FS_STRIP);
			return result;
		}
		#endregion Brows for folder
		#region  Bladeren naar file
		/// <summary>
		/// The user picks the file itself, but the method returns its parent folder trimmed with
		/// FS_STRIP, or "" on cancel. The first filter entry shows only files with exactly that
		/// name, and the second shows all files.
		/// </summary>
		static public string BrowseForFile(string FileName, string CurrentFolder)
		{
			string result = "";
			LogFileWrite("Handmatig zoeken naar '" + FileName + "'");
			OpenFileDialog f = new OpenFileDialog();
			f.Title = "Handmatig zoeken naar '" + FileName + "'";
			f.Multiselect = false;
			if (CurrentFolder != "")
			{
				f.InitialDirectory = CurrentFolder;
			}
			f.Filter = FileName + "|" + FileName + "|Alle bestanden (*.*)|*.*";
			f.CheckFileExists = true;
			f.CheckPathExists = true;

			if (f.ShowDialog() == DialogResult.OK)
			{
				result = Directory.GetParent(f.FileName).FullName;
				LogFileWrite("  - Handmatig geselecteerde folder:'" + result + "'");
			}
			else
			{
				LogFileWrite("  - Handmatig zoeken ge-annuleerd.");
			}
			f = null;
			result = result.TrimEnd(FS_STRIP);
			return result;
		}

		#endregion Bladeren naar file
		#region  File operations
		/// <summary>
		/// After the first open, srLog stays non-null (closed but not cleared). That is what limits
		/// the log reset to the first write of a run.
		/// </summary>
		static private StreamWriter srLog = null;

		/// <summary>
		/// On the first call of a process srLog is still null, so an existing log from an earlier
		/// run is deleted; later calls append. Returns false if the file cannot be opened, and the
		/// caller then drops the line.
		/// </summary>
		static bool LogFileOpen()
		{
			string logFile = ApplicationDataFolder + @"\Connector.log";
			if (srLog == null && File.Exists(logFile))
			{
				File.Delete(logFile);
			}

			try
			{
				srLog = File.AppendText(logFile);
				return true;
			}
			catch (System.Exception)
			{
				return false;
			}
		}
		/// <summary>
		/// Opens the file, writes one time-stamped line and closes it on every call, so each line
		/// is on disk as soon as this returns.
		/// </summary>
		static public void LogFileWrite(string txt)
		{
			if (LogFileOpen() == false)
			{
				return;
			}
			txt = DateTime.Now.ToString() + " - " + txt;
			srLog.WriteLine(txt);
			LogFileClose();
		}
		/// <summary>
		/// Errors are swallowed, including a null srLog when no log was ever opened.
		/// </summary>
		static public void LogFileClose()
		{
			try
			{
				srLog.Close();
			}
			catch {};
		}

		#endregion File Operations
		#region  Support procedures
		/// <summary>
		/// Translates first and then formats, so the placeholders must exist in the translated
		/// text: "{0} found" with a parameter "X" gives "X found". A null array skips formatting,
		/// while an empty array still formats, so stray braces raise FormatException.
		/// </summary>
		static public string TL(string Text, params string[] Parameters)
		{
			Text = TL(Text);
			if (Parameters != null)
			{
				Text = String.Format(Text, Parameters);
			}
			return Text;
		}
    
    /// <summary>
    /// The key is the trimmed text, and empty text returns "". A known key with an empty
    /// translation and an unknown key both return the trimmed text. When LogUnTranslatableTexts is
    /// on, each unknown key is appended once as a Translation entry to a log file beside the
    /// executable.
    /// </summary>
    static public string TL(string Text)
		{
			Text = Text.Trim();
            if (Text == "")
            {
                return "";
            }
            // Translation is captured before the escaping below, so the returned text is never
            // altered by it.
            string Translation = Text;
			if (htTranslate == null)
            {
                ReadApplicationTexts();
            }
            if (htTranslate.ContainsKey(Text))
            {
                Translation = htTranslate[Text].ToString();
                if (Translation == "")
                {
                    Translation = Text;
                }
            }
            else
            {
                if (LogUnTranslatableTexts)
                {
                  string translationsFn = Application.StartupPath + @"\Translations-connector.log";
                  string TranslationsLog = "";
                  if (File.Exists(translationsFn))
                  {
                    StreamReader sr = new StreamReader(translationsFn);
                    TranslationsLog = sr.ReadToEnd();
                    sr.Close();
                  }

                  // Characters are turned into XML character references before the duplicate check
                  // and the write, so the check compares against the encoded form already stored
                  // in the file.
                  Text = Text.Replace("ë", "&#xEB;");
                  Text = Text.Replace("<", "&#x3C;");
                  Text = Text.Replace(">", "&#x3E;");
                  Text = Text.Replace("é", "&#xE9;");
                  Text = Text.Replace("ï", "&#xEF;");
                  Text = Text.Replace("&", "&amp;");

                  // Does a plain substring search over the whole file, and appends an entry only
                  // if this exact Key element is not present yet.
                  if (TranslationsLog.IndexOf("<Key>" + Text + "</Key>") == -1)
                  {
                    StreamWriter sw;
                    if (File.Exists(translationsFn))
                    {
                      sw = File.AppendText(translationsFn);
                    }
                    else
                    {
                        sw = File.CreateText(translationsFn);
                    }
                    sw.WriteLine("<Translation>");
                    sw.WriteLine("  <Key>" + Text + "</Key>");
                    sw.WriteLine("</Translation>");
                    sw.Close();
                  }
                }

            }

			return Translation;
		}
        
        /// <summary>
        /// htTranslate is assigned before the file is read, so a MsgBox from the catch below, which
        /// calls TL, finds a table and does not re-enter this method. If ReadXml throws, the first
        /// caller gets the exception, the empty table stays, and later TL calls return texts
        /// untranslated.
        /// </summary>
        static public void ReadApplicationTexts()
		{
			// Lees de vertalingen
			htTranslate = new Hashtable();
			DataSet ds = new DataSet();
			ds.ReadXml(Application.StartupPath + @"\Translations-connector.xml");
			foreach (DataRow dr in ds.Tables[0].Rows)
			{

				try
				{
					// Each row needs a KEY column and a column named after Language, such as NL. A
					// missing language column or a duplicate key fails that row and shows one
					// message box per failing row.
					string key = RemoveXMLtokens(dr["KEY"].ToString().Trim());
					string t = RemoveXMLtokens(dr[Language].ToString().Trim());
					htTranslate.Add(key, t);
				}
				catch (System.Exception ex)
				{
					Global.MsgBox("Er is een fout opgetreden bij het inlezen van de AccountAnalyser vertalingen:\r\n{0}", 
						new string[] {ex.Message});
				}
			}
		}
        /// <summary>
        /// Replaces "&amp;amp;" last, so an encoded "&amp;amp;#xEB;" becomes "&amp;#xEB;" rather
        /// than the decoded letter.
        /// </summary>
        static private string RemoveXMLtokens(string Text)
        {
          Text = Text.Replace("&#xEB;", "ë");
          Text = Text.Replace("&#x3C;", "<");
          Text = Text.Replace("&#x3E;", ">");
          Text = Text.Replace("&#xE9;", "é");
          Text = Text.Replace("&#xEF;", "ï");
          Text = Text.Replace("&amp;", "&");
          return Text;
        }


		/// <summary>
		/// Calls RefetchSettings, which returns at once when settings are already loaded. An empty
		/// value becomes "NL" in the row. Setting Language does not clear htTranslate, so
		/// translations already loaded stay in the earlier language.
		/// </summary>
		static public string Language
		{
			get
			{
				RefetchSettings();
				if (drSettings["Language"].ToString() == "")
				{
					drSettings["Language"] = "NL";
				}
				return drSettings["Language"].ToString();
			}
			set
			{
				drSettings["Language"] = value;
			}
		}

    /// <summary>
    /// Only the text "yes", in any letter case, turns logging on, and an empty value becomes "No"
    /// in the row. There is no setter, so only the settings file decides.
    /// </summary>
    static public bool LogUnTranslatableTexts
    {
      get
      {
        RefetchSettings();
        if (drSettings["LogUnTranslatableTexts"].ToString() == "")
        {
          drSettings["LogUnTranslatableTexts"] = "No";
        }
        return drSettings["LogUnTranslatableTexts"].ToString().ToLower() == "yes";
      }
    }
		#endregion Support procedures

		#region  Searchroutines folders

		#region  Support Procedures
		/// <summary>
		/// Masks the value after the first "pwd=", matched without regard to case, up to the next
		/// ";" or the end. "uid=u;PWD=abc;dsn=d" becomes "uid=u;PWD=********;dsn=d". Null or empty
		/// input is returned as it is, and later occurrences stay unmasked.
		/// </summary>
		static public string RemovePwd(string connectString)
		{
			string s = "";
			if (connectString == null || connectString == "")
			{
				return connectString;
			}
			int i1 = connectString.ToLower().IndexOf("pwd=");
			if (i1 < 0)
			{
				return connectString;
			}
			i1 += 4;
			int i2 = connectString.IndexOf(";", i1);
			if (i2 < 0)
			{
				s = connectString.Substring(0, i1) + "********";
			}
			else
			{
				s = connectString.Substring(0, i1) + "********" + connectString.Substring(i2);
			}
			return s;
		}
		/// <summary>
		/// Set to true by RefetchSettings after its first complete run.
		/// </summary>
		static private bool SettingsRetrieved = false;
		/// <summary>
		/// This initializer calls ApplicationDataFolder, which creates the folder and trims with
		/// FS_STRIP. Static initializers run in textual order before the static constructor, so
		/// FS_STRIP is ready here.
		/// </summary>
		static private string _XMLsettingFile = ApplicationDataFolder + @"\Settings.xml";
		/// <summary>
		/// Row 0 of the loaded settings DataSet. Every settings property reads and writes this row,
		/// and SaveSettings reaches the DataSet through drSettings.Table.
		/// </summary>
		static private DataRow drSettings;
		
		/// <summary>
		/// Recurses through the whole control tree and replaces each Text with its TL result.
		/// Because TL trims, surrounding spaces in control texts are dropped even when no
		/// translation exists.
		/// </summary>
		static public void TranslateControls(Control ctlParent)
		{
			ctlParent.Text = TL(ctlParent.Text);
			foreach (Control ctl in ctlParent.Controls)
			{
				TranslateControls(ctl);
			}
		}
		/// <summary>
		/// Every MsgBox and MsgBoxYesNo overload ends here. The message is translated and formatted
		/// with parms by TL, then shown with a fixed caption.
		/// </summary>
		static public DialogResult MsgBox(string msg, string[] parms, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultbutton)
		{
			msg = TL(msg, parms);
			return MessageBox.Show(msg, "ClientConnector", buttons,	icon,defaultbutton);
		}
		static public DialogResult MsgBox(string msg, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultbutton)
		{
			return MsgBox(msg, null, buttons, icon, defaultbutton);
		}
		/// <summary>
		/// A params call with no extra arguments supplies an empty array rather than null, so
		/// formatting still runs. A plain MsgBox(text) call binds to the one-argument overload
		/// below, which passes null instead.
		/// </summary>
		static public DialogResult MsgBox(string msg, params string[] parms)
		{
			return MsgBox(msg, parms, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
		}
		static public DialogResult MsgBox(string msg)
		{
			return MsgBox(msg, null, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
		}
		/// <summary>
		/// Shows Yes and No buttons with the question icon, so the returned DialogResult is Yes or
		/// No.
		/// </summary>
		static public DialogResult MsgBoxYesNo(string msg, string[] parms, MessageBoxDefaultButton defaultbutton)
		{
			return MsgBox(msg, parms, MessageBoxButtons.YesNo, MessageBoxIcon.Question, defaultbutton);
		}
		static public DialogResult MsgBoxYesNo(string msg, MessageBoxDefaultButton defaultbutton)
		{
			return MsgBoxYesNo(msg, null, defaultbutton);
		}
		/// <summary>
		/// Focus starts on the first button, Yes.
		/// </summary>
		static public DialogResult MsgBoxYesNo(string msg, params string[] parms)
		{
			return MsgBoxYesNo(msg, parms, MessageBoxDefaultButton.Button1);
		}
		static public DialogResult MsgBoxYesNo(string msg)
		{
			return MsgBoxYesNo(msg, null, MessageBoxDefaultButton.Button1);
		}        
        #endregion Support procedures
		#endregion Searchroutines folders
    }
}
