/*
 * Reads accounting data from a Navision SQL Server database and hands it to the caller one row at
 * a time, with values converted into the forms the caller expects. GetAdministrations asks for a
 * server and database when none is set, logs on, reads the identifier string from the database
 * properties to look up system table names, and lists the companies. LogOn then fixes the company
 * name and builds the accounting period table. InitTable fills placeholders into a query and
 * checks that it returns rows; GetNextRow runs that stored query again and passes each row through
 * CorrectRow, which picks a conversion by the current table kind. The calls must come in the order
 * GetAdministrations, LogOn, InitTable, then GetNextRow until it returns null, because each step
 * relies on fields set by the one before.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using U4_AccountAnalyser;

namespace IxroFen
{
	public class Navision370SQL
	{
		/// <summary>
		/// Year and period bounds for ledger and sub-ledger mutations; the period bounds are only
		/// checked when From and Till are the same year.
		/// </summary>
		public int FinancialYearFrom=0;
		public int FinancialYearTill=0;
		public int FinancialPeriodFrom=0;
		public int FinancialPeriodTill=0;
		private SqlConnection conSQL;
		private Plug.Tables CurrentTable;
		private string CurrentSQL;
		/// <summary>
		/// Open reader used by GetNextRow; null means the next call runs CurrentSQL again from the
		/// start.
		/// </summary>
		private SqlDataReader rdr=null;
		/// <summary>
		/// Holds the single row that GetNextRow refills on every call.
		/// </summary>
		DataTable dtTable=null;
		/// <summary>
		/// Identifiers value read from $ndo$dbproperty and parsed by GetTableName.
		/// </summary>
		private string Identifiers;
		private string AdminName;
		/// <summary>
		/// Table names looked up by GetTableName in GetAdministrations; InitTable writes them into
		/// queries.
		/// </summary>
		private string NmBedrijf;
		private string NmUser;
		private string NmUserRole;
		private string NmUserGroupUser;
		private string NmUserGroupRight;
		private string DatabasePwd="";
		/// <summary>
		/// Accounting periods sorted newest first; SetFinancialYearAndPeriod filters it to find the
		/// period that holds a date.
		/// </summary>
		private System.Data.DataView dvPeriod;
		/// <summary>
		/// Used as counters while GetFinancialPeriods numbers the periods, then set for each row by
		/// SetFinancialYearAndPeriod and read by the mutation corrections.
		/// </summary>
		private int FinancialYear;
		private int FinancialPeriod;
		private smGrid smProgress;
		
		public Navision370SQL(smGrid _smProgress)
		{
			smProgress=_smProgress;
		}
		
		/// <summary>
		/// Shows the database dialog filled with the current server; only on OK are the server and
		/// database written to Global, and only then does it return true.
		/// </summary>
		public bool SetDatabaseLocation()
		{
			bool _Result=false;
			string TLMessage=Global.TL("10121");	//Setup geen correctie.
			frmDatabaseSelect frmDatabase=new frmDatabaseSelect( Global.NavisionSQLserver, TLMessage);
			frmDatabase.DbServer=Global.NavisionSQLserver;
			if(frmDatabase.ShowDialog()==DialogResult.OK)
			{
				Global.NavisionSQLserver=frmDatabase.DbServer;
				Global.NavisionSQLdatabase=frmDatabase.DbName;
				_Result=true;
			}
			frmDatabase.Close();
			return _Result;
		}

		public DataTable GetAdministrations()
		{
			// With no database chosen the user is asked once; if the name is still empty, null is
			// returned.
			if(Global.NavisionSQLdatabase=="")
			{
				SetDatabaseLocation();
				if(Global.NavisionSQLdatabase=="")
				{
					return null;
				}
			}
			if(!LogOnToDatabase())
			{
				return null;
			}
			string SQL;
			DataTable dtNavision=new DataTable();

			//identifiers
			SQL="SELECT databaseversionno as DBVersion, identifiers as Identifiers FROM [$ndo$dbproperty]";	//identifiers
			try 
			{ 
				SqlDataAdapter adapter;
				adapter = new SqlDataAdapter(SQL,conSQL);
				adapter.Fill(dtNavision);
			}
			catch (SqlException ex) 
			{ 
				Global.MsgBox("10122", new string[] {ex.Message});	//Error loading SQL data.
				return null;
			}
			// If more than one row comes back, the last one sets Identifiers; a version below 15
			// only shows a warning and the method goes on.
			foreach(DataRow row in dtNavision.Rows)
			{
				int DbVersion=int.Parse(row["DBVersion"].ToString());
				if(DbVersion<15)
					Global.MsgBox("10175", new string[] {DbVersion.ToString()});	//Database Version 15 of hoger verwacht.
				Identifiers=row["Identifiers"].ToString();
			}
			// Each ID is matched against the identifier table, and column 4 of the matching row
			// gives the real table name.
			NmUser=GetTableName("2000000002", 4);
			NmUserGroupUser=GetTableName("2000000003", 4);
			NmUserRole=GetTableName("2000000004", 4);
			NmUserGroupRight=GetTableName("2000000005", 4);
			NmBedrijf=GetTableName("2000000006", 4);
			//get list of Administrations
			DataTable dtAdmin=new DataTable();
			SQL="SELECT * FROM "+NmBedrijf;
			try 
			{ 
				SqlDataAdapter adapter;
				adapter = new SqlDataAdapter(SQL,conSQL);
				adapter.Fill(dtAdmin);
			}
			catch (SqlException ex) 
			{ 
				Global.MsgBox("10122", new string[] {ex.Message});	//Error loading SQL data.
				return null;
			}
			// AdminNr is added but left empty; the second original column is renamed Name and
			// copied into dbname for each company.
			dtAdmin.Columns.Add("AdminNr");
			dtAdmin.Columns.Add("dbname");
			dtAdmin.Columns[1].ColumnName="Name";
			foreach(DataRow row in dtAdmin.Rows)
			{
				row["dbname"]=row["Name"];
			}
			return dtAdmin;
		}

		private bool LogOnToDatabase()
		{
			U4_SqlConnector sc=new U4_SqlConnector();
			sc.AllowManualLogin=true;
			conSQL=sc.OpenConnection(Global.NavisionSQLserver, Global.NavisionSQLdatabase, Global.NavisionSQLuser, DatabasePwd);
			// True only when the connector leaves the connection open.
			return conSQL.State == ConnectionState.Open;
		}

		/// <summary>
		/// Stores the company name used in table names; when the database converts identifiers,
		/// each listed invalid character is replaced, so with '.' listed "A.B" becomes "A_B". It
		/// then builds the period table and returns true.
		/// </summary>
		public bool LogOn(string _AdminName)
		{
			AdminName=_AdminName;
			string SQL="\r\n"+
				"\t\t\t\tSELECT invalididentifierchars \r\n"+
				"\t\t\t\tFROM [$ndo$dbproperty] \r\n"+
				"\t\t\t\tWHERE convertidentifiers=1";
			object objResult=ExecuteScalar(SQL);
			// Null comes back both when no row matches and on a SQL error, and in both cases the
			// name is used as given.
			if(objResult!=null)
			{
				char[] InvalidChars=objResult.ToString().ToCharArray();
				for(int i=0;i<=InvalidChars.GetUpperBound(0);i++)
				{
					AdminName=AdminName.Replace(InvalidChars[i],'_');
				}
			}
			GetFinancialPeriods();
			return true;
		}
		
		/// <summary>
		/// Fixed comma, the same separator that ConvertAmountColumn writes into amounts.
		/// </summary>
		public string DecimalSeparator()
		{
			return ",";
		}
		
		/// <summary>
		/// Closes any open reader, sets the table kind that CorrectRow will use, and fills the
		/// placeholders. The query runs here only to see whether it has rows and, if asked, to
		/// count them; GetNextRow runs it again to read the data.
		/// </summary>
		public bool InitTable(Plug.Tables Table, string Query, bool CountRows)
		{
			CloseTable();
			CurrentTable=Table;
			Query=Query.Replace("!=","<>"); 
			Query=Query.Replace("[AdminName]",AdminName);
			Query=Query.Replace("[PeilDatum]",Global.DateToQueryFormat(Global.OpenAccountsDate));
			Query=Query.Replace("[UserTable]",NmUser);
			Query=Query.Replace("[UserRole]",NmUserRole);
			Query=Query.Replace("[UserGroupUser]",NmUserGroupUser);
			Query=Query.Replace("[UserGroupRight]",NmUserGroupRight);
			CurrentSQL=Query;
			SqlCommand cmdData=new SqlCommand(CurrentSQL,conSQL);
			// Timeout in seconds for long reads.
			cmdData.CommandTimeout=9000;
			SqlDataReader dr;
			dr=cmdData.ExecuteReader();
			if(!dr.HasRows)
			{
				dr.Close();
				dr=null;
				return false;
			}
			if(CountRows)
			{
				int i=0;
				while(dr.Read())
				{
					i++;
					// Progress is shown every 1000 rows and once more with the final count.
					if(i % 1000==0)
					{
						ShowProgress(i);
					}
				}
				ShowProgress(i);
			}
			dr.Close();
			dr=null;
			return true;
		}

		/// <summary>
		/// Any error from the progress display is ignored so that counting goes on; DoEvents keeps
		/// the form responding during long reads.
		/// </summary>
		private void ShowProgress(int i)
		{
			try
			{
				smProgress.SetValue("Rows", i);
				smProgress.Refresh();
				Application.DoEvents();
			}
			catch{}
		}
		
		/// <summary>
		/// Returns an array holding one row, or null at the end, when there are no rows, or after a
		/// read error; the reader is opened on the first call.
		/// </summary>
		public DataRow[] GetNextRow()
		{
			int i;
			if(rdr==null)
			{
				SqlCommand cmdData=new SqlCommand(CurrentSQL,conSQL);
				cmdData.CommandTimeout=9000;
				rdr=cmdData.ExecuteReader();
				// Cleared so the columns are built again from the new reader.
				dtTable=null;
				if(!rdr.HasRows)
				{
					CloseTable();
					return null;
				}
			}
			try
			{
				// If Read throws, a message is shown and no row is returned.
				if(!rdr.Read())
				{
					CloseTable();
					return null;
				}
			}
			catch(Exception ex)
			{
				Global.MsgBox("10049", new string[] {ex.Message});	//Fout bij het uitlezen van de regels. , Error reading a row
				CloseTable();
				return null;
			}
			if(dtTable==null)
			{
				dtTable=new DataTable();
				for(i=0;i<rdr.FieldCount;i++)
				{
					dtTable.Columns.Add(rdr.GetName(i));
				}
			}
			// A row that a correction deleted on the last call is removed here, so the count drops
			// to 0 and a fresh row is added.
			dtTable.AcceptChanges();
			if(dtTable.Rows.Count==0)
			{
				dtTable.Rows.Add(dtTable.NewRow());
			}
			// The same DataRow object comes back on every call, so the caller must copy its values
			// before calling again.
			DataRow drRow=dtTable.Rows[0];
			for(i=0;i<rdr.FieldCount;i++)
			{
				drRow[i]=DBNull.Value;
				if(!rdr.IsDBNull(i))
				{
					drRow[i]=rdr.GetValue(i);
				}
			}
			// The result may be a new row from another table, for user tables, or a row whose
			// RowState is Deleted, for mutations outside the set range.
			drRow=CorrectRow(drRow);
			DataRow[] drRows=new DataRow[1];
			drRows[0]=drRow;
			return drRows;
		}
		
		/// <summary>
		/// Each step has its own try, so a null reader does not stop the fields from being reset.
		/// </summary>
		public void CloseTable()
		{
			try
			{
				rdr.Close();
			}
			catch{}
			try
			{
				rdr=null;
			}
			catch{}
			try
			{
				dtTable=null;
			}
			catch{}
		}
		
		public DataRow CorrectRow(DataRow drRow)
		{
			switch(CurrentTable)
			{
				case Plug.Tables.VATcode:
					drRow=CorrectVatRow(drRow);
					break;
				case Plug.Tables.User:
					drRow=CorrectUserRow(drRow);
					break;
				case Plug.Tables.UserGroup:
					drRow=CorrectUserGroupRow(drRow);
					break;
				case Plug.Tables.UserGroupRight:
					drRow=CorrectUserGroupRight(drRow);
					break;
				case Plug.Tables.Journal:
					drRow=CorrectJournalRow(drRow);
					break;
				case Plug.Tables.LedgerMutation:
					// The period must be set before the correction, because the corrections filter
					// on FinancialYear and FinancialPeriod and copy them into the row.
					SetFinancialYearAndPeriod(drRow["EffectiveDate"].ToString());
					drRow=CorrectLedgerMutationRow(drRow);
					break;
				case Plug.Tables.CustomerMutation:
				case Plug.Tables.SupplierMutation:
					SetFinancialYearAndPeriod(drRow["InvoiceDate"].ToString());
					drRow=CorrectSubMutationRow(drRow);
					break;
			}
			return drRow;
		}

		/// <summary>
		/// Maps source journal types to the ones the caller uses: 1 to 3, 2 to 2, 11 and 12 to 1,
		/// and any other value to 4. LedgerCode is kept when the contra type is 0, taken from
		/// Tegenrekening2 when it is 3, and cleared otherwise.
		/// </summary>
		private DataRow CorrectJournalRow(DataRow dr)
		{
//			Journaaltypen voor AA:
//				0. standaard
//				1. verkoopdagboek
//				2. inkoopdagboek
//				3. memoriaal
//				4. bank/kas
//			Journaaltypen in de brongegevens:
//				1. inkoopboek
//				2. verkoopboek
//				3. bank/kas
//				4. memoriaal
//				11. uitgaande betalingen
//				12. inkomende betalingen

			switch(dr["JournalTypeID"].ToString().ToUpper())
			{
				case "1":
					dr["JournalTypeID"]="3";	//verkoopdagboek->memoriaal
					break;
				case "2":
					dr["JournalTypeID"]="2";	//inkoopdagboek->inkoopdagboek
					break;
				case "11":
				case "12":
					dr["JournalTypeID"]="1";	//betalingen->verkoopdagboek
					break;
				default:
					dr["JournalTypeID"]="4";	//standaard->memoriaal;
					break;
			}
			switch(dr["TypeTegenrekening"].ToString().ToUpper())
			{
				case "0":
					dr["LedgerCode"]=dr["LedgerCode"];
					break;
				case "3":
					dr["LedgerCode"]=dr["Tegenrekening2"];
					break;
				default:
					dr["LedgerCode"]=DBNull.Value;
					break;
			}
			return dr;
		}

		/// <summary>
		/// Builds a new Code/Name row from columns 1 and 3 by position, so it depends on the column
		/// order of the query.
		/// </summary>
		private DataRow CorrectUserRow(DataRow dr)
		{
			DataTable dtResult=new DataTable();
			dtResult.Columns.Add("Code");
			dtResult.Columns.Add("Name");
			DataRow drNew=dtResult.NewRow();
			drNew["Code"]=dr[1];
			drNew["Name"]=dr[3];
			dtResult.Rows.Add(drNew);
			return drNew;
		}
		
		private DataRow CorrectVatRow(DataRow dr)
		{
			dr["percentage"]=ConvertAmountColumn(dr["percentage"].ToString());
			return dr;
		}

		/// <summary>
		/// A blank value becomes "0,00" and dots become commas, so "21.5" becomes "21,5".
		/// </summary>
		private string ConvertAmountColumn(string d)
		{
			if(d.ToString().Trim() =="") d="0,00";
			return d.Replace(".",",");
		}

		private DataRow CorrectUserGroupRow(DataRow dr)
		{
			DataTable dtResult=new DataTable();
			dtResult.Columns.Add("Code");
			dtResult.Columns.Add("Name");
			DataRow drNew=dtResult.NewRow();
			drNew["Code"]=dr[1];
			drNew["Name"]=dr[2];
			dtResult.Rows.Add(drNew);
			return drNew;
		}

		/// <summary>
		/// Copies columns 1 and 3 to 8 by position into a new rights row.
		/// </summary>
		private DataRow CorrectUserGroupRight(DataRow dr)
		{
			DataTable dtResult=new DataTable();
			dtResult.Columns.Add("UsergroupCode");
			dtResult.Columns.Add("SubjectCode");
			dtResult.Columns.Add("Lezen");
			dtResult.Columns.Add("Invoegen");
			dtResult.Columns.Add("Wijzigen");
			dtResult.Columns.Add("Verwijderen");
			dtResult.Columns.Add("Uitvoeren");
			DataRow drNew=dtResult.NewRow();
			drNew["UsergroupCode"]=dr[1];
			drNew["SubjectCode"]=dr[3];
			drNew["Lezen"]=dr[4];
			drNew["Invoegen"]=dr[5];
			drNew["Wijzigen"]=dr[6];
			drNew["Verwijderen"]=dr[7];
			drNew["Uitvoeren"]=dr[8];
			dtResult.Rows.Add(drNew);
			return drNew;
		}

		private DataRow CorrectLedgerMutationRow(DataRow dr)
		{
			// Rows outside the year range are marked deleted; with From=Till=2020 and periods 1 to
			// 3, a period 4 row is also deleted, while with years 2019 to 2020 every period is
			// kept.
			if(FinancialYear<FinancialYearFrom || FinancialYear>FinancialYearTill)
			{
				dr.Delete();
				return dr;
			}
			if(FinancialYearFrom==FinancialYearTill)
			{
				if(FinancialPeriod<FinancialPeriodFrom || FinancialPeriod>FinancialPeriodTill)
				{
					dr.Delete();
					return dr;
				}
			}
			
			dr["Amount"]=ConvertAmountColumn(dr["Amount"].ToString());
			dr["DebitAmount"]=ConvertAmountColumn(dr["DebitAmount"].ToString());
			dr["CreditAmount"]=ConvertAmountColumn(dr["CreditAmount"].ToString());
			dr["VATamount"]=ConvertAmountColumn(dr["VATamount"].ToString());
			dr["FinancialYear"] = FinancialYear.ToString();
			dr["FinancialPeriod"] = FinancialPeriod.ToString();
			// Dates are converted only after SetFinancialYearAndPeriod has used the raw
			// EffectiveDate.
			dr["Date"] = Global.DateToConnectorFormat(dr["Date"].ToString());
			dr["EffectiveDate"] = Global.DateToConnectorFormat(dr["EffectiveDate"].ToString());
			return dr;
		}

		private DataRow CorrectSubMutationRow(DataRow dr)
		{
			if(FinancialYear<FinancialYearFrom || FinancialYear>FinancialYearTill)
			{
				dr.Delete();
				return dr;
			}
			if(FinancialYearFrom==FinancialYearTill)
			{
				if(FinancialPeriod<FinancialPeriodFrom || FinancialPeriod>FinancialPeriodTill)
				{
					dr.Delete();
					return dr;
				}
			}
			
			dr["NettAmount"]=ConvertAmountColumn(dr["NettAmount"].ToString());
			dr["VATamount"]=ConvertAmountColumn(dr["VATamount"].ToString());
			dr["TotalAmount"]=ConvertAmountColumn(dr["TotalAmount"].ToString());
			dr["FinancialYear"] = FinancialYear.ToString();
			dr["FinancialPeriod"] = FinancialPeriod.ToString();
			dr["InvoiceDate"] = Global.DateToConnectorFormat(dr["InvoiceDate"].ToString());
			dr["DueDate"] = Global.DateToConnectorFormat(dr["DueDate"].ToString());
			dr["EntryDate"] = Global.DateToConnectorFormat(dr["EntryDate"].ToString());
			return dr;
		}

		private DataRow CorrectOpenAccountRow(DataRow dr)
		{
			dr["InvoiceDate"] = Global.DateToConnectorFormat(dr["InvoiceDate"].ToString());
			dr["DueDate"] = Global.DateToConnectorFormat(dr["DueDate"].ToString());
			return dr;
		}
		
		/// <summary>
		/// Numbers the periods in date order: a row flagged as a new fiscal year starts the year at
		/// the calendar year of its start date with period 1, and the row before it is marked as
		/// the last period of its year. For monthly periods from January 2020, January 2021 becomes
		/// 2021/1 and December 2020 is marked last. The first row always starts a year, and the
		/// final row is never marked.
		/// </summary>
		private void GetFinancialPeriods()
		{
			string SQL;
			SQL="SELECT [Starting Date] as StartDate,"+
			"        [New Fiscal Year] as NewFiscalYear "+
			"FROM [" + (AdminName==null ? null : AdminName.Replace("]","]]")) + "$Accounting Period] "+
			"ORDER BY [Starting Date] ";
			SqlDataAdapter adapter = new SqlDataAdapter(SQL,conSQL);
			DataTable dt=new DataTable();
			adapter.Fill(dt);
			dt.Columns.Add("FinancialYear");
			dt.Columns.Add("FinancialPeriod");
			dt.Columns.Add("LastPeriodInYear");
			if(dt.Rows.Count>0)
			{
				System.DateTime startDate=(System.DateTime)dt.Rows[0]["StartDate"];
				FinancialYear=startDate.Year;
				FinancialPeriod=1;
			}
			for(int i=0;i<dt.Rows.Count;i++)
			{
				DataRow row=dt.Rows[i];
				dt.Rows[i]["LastPeriodInYear"] = "0";
				if(row["NewFiscalYear"].ToString()=="1")
				{
					System.DateTime startDate=(System.DateTime)row["StartDate"];
					FinancialYear=startDate.Year;
					FinancialPeriod=1;
					if(i>0)
					{
						dt.Rows[i-1]["LastPeriodInYear"] = "1";
					}

				}
				row["FinancialYear"]=FinancialYear;
				row["FinancialPeriod"]=FinancialPeriod;
				row.AcceptChanges();
				FinancialPeriod++;
			}
			dvPeriod=new DataView(dt);
			// Newest first, so after filtering, the first row is the latest period that starts on
			// or before the date.
			dvPeriod.Sort="StartDate DESC";
		}
		
		/// <summary>
		/// Finds the period of a date by filtering on start dates; a date equal to the last one
		/// skips the lookup. With no match, the values from the previous row stay. A time of
		/// 23:59:59 in the last period of a year gives period 999, so the year stays and the period
		/// becomes 999.
		/// </summary>
		private void SetFinancialYearAndPeriod(string Datum)
		{
			string filter="StartDate<='"+Datum+"'";
			if(filter!=dvPeriod.RowFilter)
			{
				dvPeriod.RowFilter=filter;
				if(dvPeriod.Count>0)
				{
					FinancialYear=int.Parse(dvPeriod[0]["FinancialYear"].ToString());
					FinancialPeriod=int.Parse(dvPeriod[0]["FinancialPeriod"].ToString());
					if(dvPeriod[0]["LastPeriodInYear"].ToString()=="1")
					{
						System.DateTime dtTime=System.DateTime.Parse(Datum);
						if(dtTime.Hour==23 && dtTime.Minute==59 && dtTime.Second==59)
						{
							FinancialPeriod=999;	//jaaroverdracht
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Takes the text between the first '=' and the first ',' of Identifiers and drops the
		/// quotes around it: for a="T", the '=' is at index 1 and the comma at 5, the quote moves
		/// the bounds to 3 and 4, and T is returned. That table is then read by ID, and the given
		/// column of the first row is returned; with no matching row this throws.
		/// </summary>
		private string GetTableName(string ID, int FieldIndex)
		{
			int iIndex=Identifiers.IndexOf("=")+1;
			if(iIndex<=0)
			{
				Global.MsgBox("10180");	//Database versie interpretatie mislukt (geen identifier gevonden)
			}
			int iLenght=Identifiers.IndexOf(",");
			if(Identifiers.Substring(iIndex,1)=="\"")
			{
				iLenght--;
				iIndex++;
			}
			string strTable=Identifiers.Substring(iIndex, iLenght-iIndex);

			string SQL;
			SQL="SELECT * from ["+strTable+"] where ID=@ID";
			SqlDataAdapter adapter = new SqlDataAdapter(SQL,conSQL);
			adapter.SelectCommand.Parameters.AddWithValue("@ID", ID);
			DataTable dt=new DataTable();
			adapter.Fill(dt);
			return (string)dt.Rows[0][FieldIndex];
		}

		public Object ExecuteScalar(string query)
		{
			SqlCommand cmdExec=new SqlCommand(query,conSQL);
			// Zero means no timeout; a SqlException gives null, the same as an empty result.
			cmdExec.CommandTimeout=0;
			try 
			{
				return cmdExec.ExecuteScalar();
			}
			catch(SqlException)
			{
				return null;
			}
		}

	}
}
