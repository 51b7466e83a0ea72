/*
 * Connects to an Agresso SQL Server database and streams rows from caller-supplied queries one at
 * a time, correcting each row for the table type it belongs to. The server and database come from
 * the first entry of the Datasources section in agresso32.ini, or from a manual choice in the
 * location dialog. The call order is GetAdministrations (which logs on), then LogOn for one
 * client, then InitTable for each table, then GetNextRow until it returns null. InitTable and
 * GetNextRow share CurrentTable, CurrentSQL, the open reader and the single reused DataTable row.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.IO;

using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace IxroFen
{
	public class ABW
	{
		// =============================================================
		// DLL IMPORT CODE FOR INI FILES....
		//==============================================================
		[DllImport("KERNEL32.DLL")]
		protected internal static extern int GetPrivateProfileSection(string lpAppName, byte[] lpReturnedString, int nSize, string lpFileName);
		[DllImport("kernel32")]
		private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);


		private const string AGRESSO32="agresso32.ini";

		/// <summary>
		/// Opened by LogOnToDatabase and used by every later query, so LogOn, InitTable and
		/// GetNextRow need GetAdministrations to have run first.
		/// </summary>
		protected SqlConnection conSQL;
		/// <summary>
		/// The reader and its one-row table live across GetNextRow calls; CloseTable resets both so
		/// the next call runs CurrentSQL again from the start.
		/// </summary>
		private SqlDataReader rdr=null;
		private DataTable dtTable=null;
		private Plug.Tables CurrentTable;
		private string CurrentSQL;
		protected smGrid smProgress;

		/// <summary>
		/// The Code and Type of the last customer or supplier row returned, used by
		/// CorrectCustSupRow to skip repeats.
		/// </summary>
		private string previous_Code="";
		private string previous_Type="";

		public int FinancialYearFrom=0;
		public int FinancialYearTill=0;
		public int FinancialPeriodFrom=0;
		public int FinancialPeriodTill=0;

		private string SQLserver="";
		private string SQLdatabase="";
		private string SQLuser="sa";
		private string AdminCode="";
		private string AdminCodeForCustomer="";
		private string AdminCodeForSupplier="";
		private bool ManualSelectedDatabase=false;

		public ABW(smGrid _smProgress)
		{
			smProgress=_smProgress;

			// Keeps the stored folder if it holds agresso32.ini; otherwise searches for the file
			// and stores the found folder only if it holds the file too.
			if(!IsValidFolder(Global.ABWfolder))
			{
				string folder=Global.AutomaticFindFolderSimple(AGRESSO32, "ABW");
				if(IsValidFolder(folder))
				{
					Global.ABWfolder=folder;
				}
			}
		}

		/// <summary>
		/// For ABW55, which logs on through its own dialog and needs no agresso32.ini.
		/// </summary>
		protected ABW()
		{
		}

		/// <summary>
		/// Returns true if the dialog was confirmed with a folder, a database name or both; when
		/// both are given, the manual database wins, because its branch runs last and sets
		/// ManualSelectedDatabase to true.
		/// </summary>
		public bool SetDatabaseLocation()
		{
			bool retF=false;
			string mText=Global.TL("10050", AGRESSO32);
			string fbDescr=Global.TL("10051");
			frmDatabaseLocation D=new frmDatabaseLocation(mText, AGRESSO32, Global.ABWfolder, true, this.SQLserver, fbDescr);
			if(D.ShowDialog()==DialogResult.OK)
			{
				//agresso32.ini selected
				if(D.SelectedFolder!="")
				{
					this.ManualSelectedDatabase=false;
					retF=true;
					Global.ABWfolder=D.SelectedFolder;
				}

				//manual db name selected
				if(D.SelectedDbName!="")
				{
					retF=true;
					this.ManualSelectedDatabase=true;
					SQLserver=D.SelectedDbServer;
					SQLdatabase=D.SelectedDbName;
				}
			}
			D.Close();
			return retF; //succes
		}

		private bool IsValidFolder(string Folder)
		{
			try
			{
				FileInfo tmpFile=new FileInfo(Folder+"\\"+AGRESSO32);
				return tmpFile.Exists;
			}
			catch
			{
				return false;
			}
		}

		public DataTable GetAdministrations()
		{
			// The dialog is offered once; if the folder is still invalid and no database was typed
			// in, there is nothing to connect to and null is returned.
			if(!IsValidFolder(Global.ABWfolder) && !ManualSelectedDatabase)
			{
				SetDatabaseLocation();
			}

			if(!IsValidFolder(Global.ABWfolder) && !ManualSelectedDatabase)
			{
				return null;
			}

			// Without a manual choice, the server and database come from the INI file; if that cannot
			// be read, the entered values stay.
			if(!ManualSelectedDatabase)
			{
				GetServerAndDatabaseName();
			}

			if(!LogOnToDatabase())
			{
				return null;
			}

			string strSQL=@"SELECT Client as AdminNr, Client as dbname, Client_name as name FROM acrclient ORDER BY client";

			DataTable dt=new DataTable();
			SqlDataAdapter adp;
			try
			{
				adp=new SqlDataAdapter(strSQL, conSQL);
				adp.Fill(dt);
			}
			catch(SqlException e)
			{
				Global.MsgBox("10046", e.Message);
				return null;
			}
			return dt;
		}

		/// <summary>
		/// Leaves SQLserver and SQLdatabase untouched when no INI file is found, the Datasources
		/// section is empty or its first entry has no '='.
		/// </summary>
		private void GetServerAndDatabaseName()
		{
			string iniFile=Global.ABWfolder+"\\AGRESSO32.INI";
			if(!File.Exists(iniFile))
			{
				iniFile=Global.ApplicationDataFolder+"\\AGRESSO32.INI";
				if(!File.Exists(iniFile))
				{
					return;
				}
			}

			StringCollection mySections=new StringCollection();
			//first Datasource is main company
			byte[] bytes=new byte[32768];
			int Result = 0;
			// The section comes back as key=value strings separated by zero bytes; the loop below
			// splits on those bytes and skips empty pieces.
			Result = GetPrivateProfileSection("Datasources",bytes,bytes.GetUpperBound(0),iniFile);
			if (Result > 0) 
			{
				StringBuilder Section = new StringBuilder();  
				int X;
				for (X=0;X<Result;X++) 
				{
					if (bytes[X] != 0)
						Section.Append((char) bytes[X]);
					else 
					{
						if (Section.Length>0) 
						{
							mySections.Add(Section.ToString());
							Section = new StringBuilder();
						}
					}
				}
			}

			string SectionName="";
			try
			{
				// The key of the first entry names the INI section that holds the connection
				// settings, so an entry "Main=x" reads section "Main".
				SectionName=mySections[0].Substring(0, mySections[0].IndexOf("="));
			}
			catch
			{
				return;
			}
			
			StringBuilder retVal=new StringBuilder(255);
			GetPrivateProfileString(SectionName,"DatabaseType","",retVal,255,iniFile);
			string DatabaseType=retVal.ToString().Trim().ToLower();
			if(DatabaseType!="mssql")
			{
				string mText="10047";
				Global.MsgBox(mText);
				return;
			}

			GetPrivateProfileString(SectionName,"DataSource","",retVal,255,iniFile);
			this.SQLdatabase=retVal.ToString();
			GetPrivateProfileString(SectionName,"address","",retVal,255,iniFile);
			this.SQLserver=retVal.ToString();
			// Text from the last comma on is dropped, so "host,1433" becomes "host"; a comma at
			// position 0 is kept.
			int commaIndex=SQLserver.LastIndexOf(",");
			if(commaIndex>0)
			{
				SQLserver=SQLserver.Substring(0, commaIndex);
			}
		}

		private bool LogOnToDatabase()
		{
			U4_AccountAnalyser.U4_SqlConnector sqlCon=new U4_AccountAnalyser.U4_SqlConnector();
			sqlCon.AllowManualLogin=true;
			conSQL=sqlCon.OpenConnection(SQLserver, SQLdatabase, SQLuser, "");
			
			return(conSQL.State==System.Data.ConnectionState.Open);
		}

		/// <summary>
		/// Looks up the client's pay_client and leg_act_cli codes, used for customer and supplier
		/// queries; an unknown client leaves no row, so Rows[0] throws and false is returned after
		/// a message.
		/// </summary>
		public bool LogOn(string _AdminCode)
		{
			AdminCode=_AdminCode;
			try
			{
				DataTable dt=new DataTable();
				string SQL="SELECT pay_client, leg_act_cli FROM acrclient WHERE client=@client";
				SqlDataAdapter adp=new SqlDataAdapter(SQL, conSQL);
				adp.SelectCommand.Parameters.AddWithValue("@client", (object)AdminCode ?? DBNull.Value);
				adp.Fill(dt);
				AdminCodeForCustomer=dt.Rows[0]["pay_client"].ToString();
				AdminCodeForSupplier=dt.Rows[0]["leg_act_cli"].ToString();
			}
			catch(Exception e)
			{
				Global.MsgBox("10048", e.Message);
				return false;
			}
			return(true);
		}

		/// <summary>
		/// Wraps the value in single quotes and doubles any quote inside, so a'b becomes 'a''b';
		/// null becomes ''.
		/// </summary>
		private static string QuoteLiteral(string value)
		{
			return "'"+(value==null ? "" : value.Replace("'", "''"))+"'";
		}

		/// <summary>
		/// Replaces the bracketed placeholders with the period settings and the client code chosen
		/// by table, then runs the query once. It returns false if there are no rows. With
		/// CountRows it also reads every row to report a count, for example 2500 rows shows 1000,
		/// 2000, then 2500. GetNextRow runs the query again, because this reader is always closed
		/// here.
		/// </summary>
		public bool InitTable(Plug.Tables Table, string Query, bool CountRows)
		{
			CloseTable();
			CurrentTable=Table;

			Query=Query.Replace("!=", "<>");
			Query=Query.Replace("[YearFrom]", FinancialYearFrom.ToString());
			Query=Query.Replace("[YearTill]", FinancialYearTill.ToString());
			Query=Query.Replace("[PeriodFrom]", FinancialPeriodFrom.ToString());
			Query=Query.Replace("[PeriodTill]", FinancialPeriodTill.ToString());
			Query=Query.Replace("[PeilDatum]", Global.DateToQueryFormat(Global.OpenAccountsDate));
			switch(Table)
			{
				case Plug.Tables.Customer:
				{
					Query=Query.Replace("[AdminCode]", QuoteLiteral(AdminCodeForCustomer));
					break;
				}
				case Plug.Tables.Supplier:
				{
					Query=Query.Replace("[AdminCode]", QuoteLiteral(AdminCodeForSupplier));
					break;
				}
				default:
				{
					Query=Query.Replace("[AdminCode]", QuoteLiteral(AdminCode));
					break;
				}
			}

			CurrentSQL=Query;

			SqlCommand com=new SqlCommand(CurrentSQL, conSQL);
			// The timeout is in seconds.
			com.CommandTimeout=9000;
			SqlDataReader tmp_rdr=com.ExecuteReader();

			if(!tmp_rdr.HasRows)
			{
				tmp_rdr.Close();
				tmp_rdr=null;
				return false;
			}

			if(CountRows)
			{
				int c=0;
				while(tmp_rdr.Read())
				{
					c++;
					if(c%1000==0)
					{
						ShowProgress(c);
					}
				}
				ShowProgress(c);
			}

			tmp_rdr.Close();
			tmp_rdr=null;
			return true;
		}

		private void ShowProgress(int i)
		{
			try
			{
				smProgress.SetValue("Rows", i);
				smProgress.Refresh();
				Application.DoEvents();
			}
			catch
			{ }
		}

		/// <summary>
		/// Returns the next row wrapped in an array, or null at the end of the rows or on a read
		/// error; either way the table is closed. The same DataRow object comes back on every call,
		/// so the caller must use its values before calling again.
		/// </summary>
		public DataRow[] GetNextRow()
		{
			if(rdr==null)
			{
				SqlCommand com=new SqlCommand(CurrentSQL, conSQL);
				com.CommandTimeout=9000;
				rdr=com.ExecuteReader();

				//clear the DataTable, nessesary for the next table
				dtTable=null;

				if(!rdr.HasRows)
				{
					CloseTable();
					return null;
				}
			}

			try
			{
				if(!rdr.Read())
				{
					CloseTable();
					return null;
				}
			}
			catch(Exception e)
			{
				// As in the other connector, a read error is shown and ends the rows.
				Global.MsgBox("10049", e.Message);
				CloseTable();
				return null;
			}



			if(dtTable==null)
			{
				dtTable=new DataTable();
				// Columns are added by name only, so they take the default string type and every
				// value is stored as text.
				for(int a=0; a<rdr.FieldCount; a++)
				{
					dtTable.Columns.Add(rdr.GetName(a));
				}
			}

			//re-use the first row, prefend new rows
			if(dtTable.Rows.Count==0)
			{
				// A row removed by CorrectCustSupRow leaves the table empty, so a fresh row is
				// added here on the next call.
				dtTable.Rows.Add(dtTable.NewRow());
			}

			DataRow dr=dtTable.Rows[0];

			for(int a=0; a<rdr.FieldCount; a++)
			{
				dr[a]=DBNull.Value;
				if(!rdr.IsDBNull(a))
				{
					dr[a]=rdr.GetValue(a);
				}
			}

			//correct filled row 
			dr=CorrectRow(dr);

			return new DataRow[]{dr};
		}


		/// <summary>
		/// Each step is guarded, so calling it with no open reader, as InitTable does first, is
		/// harmless.
		/// </summary>
		public void CloseTable()
		{
			try
			{
				rdr.Close();
			}
			catch
			{ }
			try
			{
				rdr=null;
			}
			catch
			{ }
			try
			{
				dtTable=null;
			}
			catch
			{ }
		}

		#region corrections
		public DataRow CorrectRow(DataRow drRow)
		{
			switch(CurrentTable)
			{
				case Plug.Tables.LedgerMutation:
				{
					drRow=CorrectLedgerMutationRow(drRow);
					break;
				}
				case Plug.Tables.CustomerMutation:
				case Plug.Tables.SupplierMutation:
				{
					drRow=CorrectSubMutationRow(drRow);
					break;
				}
				case Plug.Tables.Supplier:
				case Plug.Tables.Customer:
				{
					drRow=CorrectCustSupRow(drRow);
					break;
				}
				case Plug.Tables.AccountsPayable:
				case Plug.Tables.AccountsReceivable:
				{
					drRow=CorrectOpenAccountsRow(drRow);
					break;
				}
				case Plug.Tables.Journal:
				{
					break;
				}
				case Plug.Tables.CostCenter:
				{
					break;
				}
				case Plug.Tables.CostType:
				{
					break;
				}
			}

			return drRow;
		}

		/// <summary>
		/// Only neighbouring rows are compared, so duplicates are dropped only when the query sorts
		/// by Code and Type. A repeated row is deleted from its table but still returned, and the
		/// caller can tell it apart by its row state.
		/// </summary>
		private DataRow CorrectCustSupRow(DataRow dr)
		{
			if(dr["Code"].ToString()!=previous_Code || dr["Type"].ToString()!=previous_Type)
			{
				previous_Code=dr["Code"].ToString();
				previous_Type=dr["Type"].ToString();
			}
			else
			{
				dr.Delete();
			}

			return dr;
		}

		private DataRow CorrectLedgerMutationRow(DataRow dr)
		{
			dr["Date"]=Global.DateToConnectorFormat(dr["Date"].ToString());

			// For credit lines the debit is zeroed and the credit sign flipped, so -250.00 becomes
			// 250.00; every other line has its credit zeroed.
			if(dr["DCFlag"].ToString().Trim()=="-1")
			{
				dr["DebitAmount"]=0;
				dr["CreditAmount"]=decimal.Parse(dr["CreditAmount"].ToString())*-1;
			}
			else
			{
				dr["CreditAmount"]=0;
			}
			return dr;
		}

		public DataRow CorrectSubMutationRow(DataRow dr)
		{
			dr["InvoiceDate"]=Global.DateToConnectorFormat(dr["InvoiceDate"].ToString());
			dr["DueDate"]=Global.DateToConnectorFormat(dr["DueDate"].ToString());
			dr["EntryDate"]=Global.DateToConnectorFormat(dr["EntryDate"].ToString());

			return dr;
		}
		public DataRow CorrectOpenAccountsRow(DataRow dr)
		{
			dr["InvoiceDate"]=Global.DateToConnectorFormat(dr["InvoiceDate"].ToString());
			dr["DueDate"]=Global.DateToConnectorFormat(dr["DueDate"].ToString());

			return dr;
		}

		#endregion
	}
}
