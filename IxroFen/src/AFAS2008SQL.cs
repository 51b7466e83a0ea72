/*
 * Finds accounting administrations on a SQL Server instance and streams query results from the
 * chosen one, one row at a time. The constructor asks for a server when none is stored globally.
 * GetAdministrations lists each database that holds an AfasKnSalRelation object, with its units.
 * LogOn opens the chosen database and keeps the unit id. InitTable fills placeholders into a query
 * and checks that it returns rows; GetNextRow then reruns the stored query and returns each record
 * after CorrectRow adjusts dates and amounts for the current table type.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using U4_AccountAnalyser;

namespace IxroFen
{
	public class AFAS2008SQL
	{
		private SqlConnection conSQL;
		private SqlDataReader rdr=null;
		private Plug.Tables CurrentTable;
		private string CurrentSQL;
		private DataTable dtTable=null;
		private DataTable dtAdm=null;
		private smGrid smProgress;

		public int FinancialYearFrom=0;  
		public int FinancialYearTill=0;
		public int FinancialPeriodFrom=0;
		public int FinancialPeriodTill=0;
		private string DatabaseUser="sa"; 
		private string DatabasePwd="";
		private string UnitNr="";

		public AFAS2008SQL(smGrid _smProgress)
		{
			smProgress=_smProgress;
			// The dialog's result is ignored here, so the server can still be empty after
			// construction.
			if(Global.AFASProfit2008SQLServer == "")
			{
				SetDatabaseLocation();
			}
		}

		public bool SetDatabaseLocation()
		{
			bool result = false;
			string message = Global.TL("10065"); 

			frmSqlServerSelect dlg = new frmSqlServerSelect(Global.AFASProfit2008SQLServer, message);

			// The global server is overwritten only when the user confirms with a non-empty name;
			// cancelling returns false and keeps the old value.
			if (dlg.ShowDialog() == DialogResult.OK && dlg.SQLServer != "")
			{
				result = true;
				Global.AFASProfit2008SQLServer = dlg.SQLServer;
			}

			dlg.Close();
			return result;
		}

		public DataTable GetAdministrations()
		{
			U4_SqlConnector u4Sql=new U4_SqlConnector();
			u4Sql.AllowManualLogin=true;
			// Connects to master to list databases; the same connection is kept in conSQL and
			// switched between databases below.
			conSQL=u4Sql.OpenConnection(Global.AFASProfit2008SQLServer,"master",DatabaseUser,DatabasePwd);
			if(conSQL.State!=ConnectionState.Open)
			{
				return null;
			}
      
			// All three columns hold the database name; only DbName is read later.
			string select="SELECT name as DbName, name as AdminNr, name as AdminName FROM sysdatabases WHERE name not in ('master','tempdb','model','msdb','pubs','northwind')";
			DataTable mydataTable=SQLselect(conSQL,select);	
			
			// Delete all DB's not containing an AFAS administration
			foreach (DataRow dr in mydataTable.Rows)
			{
				// Closing brackets are doubled so a database name cannot end the bracketed
				// identifier. A failed query returns null, so that database is dropped as well.
				select="SELECT 1 FROM ["+dr["DbName"].ToString().Replace("]","]]")+"].dbo.sysobjects WHERE name='AfasKnSalRelation'";
				object res=ExecuteScalar(conSQL,select);
				if(res==null || res.ToString()!="1")
				{
					dr.Delete();
				}
			}
			// Delete only marks rows, which keeps the foreach valid; AcceptChanges then removes
			// them before the second loop.
			mydataTable.AcceptChanges();

			dtAdm=new DataTable();
			dtAdm.Columns.Add("AdminNr");
			dtAdm.Columns.Add("Name");
			dtAdm.Columns.Add("DbName");
			dtAdm.Columns.Add("SpareArea");

			foreach (DataRow dr in mydataTable.Rows)
			{
				// The shared connection is left pointing at the last database processed.
				conSQL.ChangeDatabase(dr["DbName"].ToString());
				select="SELECT * FROM afasknunit";
				DataTable dt=SQLselect(conSQL,select);
				// SQLselect returns null on a SqlException, so a database without a readable
				// afasknunit table is skipped.
				if (dt == null)
				{
					continue;
				}
				foreach (DataRow dr1 in dt.Rows)
				{
					// One row per unit: AdminNr and DbName both hold the database name, and
					// SpareArea holds the unit id that is later passed to LogOn.
					DataRow dr2=dtAdm.NewRow();
					dr2["AdminNr"]=dr["DbName"].ToString();
					dr2["Name"]=dr1["AfasKnUnitName"].ToString();
					dr2["SpareArea"]=dr1["AfasKnUnitId"].ToString();
					dr2["DbName"]=dr["DbName"].ToString();
					dtAdm.Rows.Add(dr2);
				}
			}
			return dtAdm;
		}

		public bool LogOn(string DbServer, string AdminName, string SpareArea)
		{
			// AdminName is used as the database name; DbServer is not read, because the global
			// server is used instead.
			string Database=AdminName;

			U4_SqlConnector u4Sql=new U4_SqlConnector();
			u4Sql.AllowManualLogin=true;
			conSQL=u4Sql.OpenConnection(Global.AFASProfit2008SQLServer,Database,DatabaseUser,DatabasePwd);
			if(conSQL.State!=ConnectionState.Open)
			{
				return false;
			}
			conSQL.ChangeDatabase(Database);
			// UnitNr replaces the [UnitNr] placeholder in InitTable.
			UnitNr=SpareArea;
			
			return true;
		}

		public bool InitTable(Plug.Tables Table, string Query, bool CountRows)
		{
			// Drops any reader left open, because GetNextRow creates a new reader only when rdr is
			// null.
			CloseTable();
			CurrentTable=Table;

			// Values are spliced in as text, and the year and period fields stay 0 unless set
			// before this call; with FinancialYearFrom=5, "[YearFrom]" becomes 5 in the SQL.
			Query=Query.Replace("!=","<>");
			Query=Query.Replace("[YearFrom]",FinancialYearFrom.ToString());
			Query=Query.Replace("[YearTill]",FinancialYearTill.ToString());
			Query=Query.Replace("[PeriodFrom]",FinancialPeriodFrom.ToString());
			Query=Query.Replace("[PeriodTill]",FinancialPeriodTill.ToString());
			Query=Query.Replace("[UnitNr]",UnitNr.ToString());
			Query=Query.Replace("[BeginBalansDate]",Global.BeginBalansDate.ToShortDateString());
			Query=Query.Replace("[BeginBalansDescription]",Global.TL("10064"));
			Query=Query.Replace("[BegbalJournalDescription]",Global.TL("10171"));

			
			CurrentSQL=Query;

 			SqlCommand cmd = new SqlCommand(CurrentSQL, conSQL);
			cmd.CommandTimeout=9000; 
			// This reader only tests for rows and optionally counts them; GetNextRow executes the
			// query again.
			SqlDataReader testrdr = cmd.ExecuteReader();
			if(!testrdr.HasRows)
			{
				testrdr.Close(); testrdr = null;	
				return false;
			}
			else
			{
				if (CountRows)
				{
					// How much rows int the query
					int count=0;
					while(testrdr.Read())
					{
						count++;
						// With 2500 rows, progress shows 1000 and 2000 inside the loop, then 2500
						// after it.
						if (count % 1000==0)
						{
							ShowProgress(count);
						}
					}
					ShowProgress(count);
				}
				testrdr.Close(); testrdr = null;	
				return true;
			}

		}

		private void ShowProgress(int i)
		{
			// Exceptions from the progress grid are swallowed so that counting continues.
			try
			{
				smProgress.SetValue("Rows", i);
				smProgress.Refresh();
				Application.DoEvents();
			}
			catch
			{

			}
		}
		
		public DataRow[] GetNextRow()
		{
			// The first call after InitTable or CloseTable runs CurrentSQL; later calls continue
			// with the open reader.
			if (rdr == null)
			{
				SqlCommand cmd = new SqlCommand(CurrentSQL, conSQL);
				cmd.CommandTimeout=9000; 
				rdr=cmd.ExecuteReader();
				dtTable=null;
				if (!rdr.HasRows)
				{
					CloseTable();
					return null;
				}
			}
			try
			{

				// At end of data or on a read error, the reader is closed and null is returned, so
				// a further call restarts the query.
				if (!rdr.Read())
				{
					CloseTable();
					return null;
				}
			}
			catch(Exception ex)
			{
				Global.MsgBox("10049", ex.Message);
				CloseTable();
				return null;
			}

			if (dtTable==null)
			{
				dtTable=new DataTable(); 
				for (int i=0; i < rdr.FieldCount; i++)
				{
					dtTable.Columns.Add(rdr.GetName(i));
				}
			}
			// A single row is reused for every record, so the returned row is overwritten by the
			// next call; callers must copy any values they keep.
			if (dtTable.Rows.Count==0)
			{
				dtTable.Rows.Add(dtTable.NewRow());
			}
			DataRow dr=dtTable.Rows[0];
			for (int i=0; i < rdr.FieldCount; i++)
			{
				// Resetting each field to DBNull first stops a null here from keeping the previous
				// record's value.
				dr[i]=System.DBNull.Value;
				if (!rdr.IsDBNull(i))
				{
					dr[i]=rdr.GetValue(i);
				}
			}
			dr=CorrectRow(dr);
			return new DataRow[] {dr};   
		}

		public void CloseTable()
		{
			try
			{
                // rdr may be null; the empty catch absorbs that.
                rdr.Close();
			}
			catch
			{
			}
			try
			{
                rdr = null;
			}
			catch
			{
			}
			try
			{
                dtTable = null;
			}
			catch
			{
			}
		}

		public DataRow CorrectRow(DataRow drRow)
		{
            // Rows for table types not listed are returned unchanged.
            switch(CurrentTable)
			{
			case Plug.Tables.LedgerMutation:
				drRow=CorrectLedgerMutationRow(drRow);
				break;
			case Plug.Tables.CustomerMutation:
			case Plug.Tables.SupplierMutation:
				drRow=CorrectSubMutationRow(drRow);
				break;
			case Plug.Tables.AccountsPayable:
			case Plug.Tables.AccountsReceivable:
				drRow=CorrectOpenAccountsRow(drRow);
				break;
			}
			return drRow;
		}

		private DataRow CorrectLedgerMutationRow(DataRow dr)
		{
			string s=Global.DateToConnectorFormat(dr["Date"].ToString());
			// Keeps the first six characters of the converted date and replaces the rest with
			// FinancialYear.
			dr["Date"]=s.Substring(0,6)+dr["FinancialYear"].ToString();

			// For journal U4A, an Amount of -12.346 rounds to -12.35, which gives DebitAmount 0
			// and CreditAmount 12.35.
			if (dr["JournalCode"].ToString()=="U4A")
			{
				// This is the opening balance.
				dr["Description"] = dr["Description"].ToString().Trim() + " " + dr["FinancialYear"].ToString();
				// NumberStyles.Float accepts exponent notation and uses the current culture's
				// decimal separator.
				decimal d=Decimal.Parse(dr["Amount"].ToString(), System.Globalization.NumberStyles.Float);
				d=decimal.Round(d,2);
				dr["Amount"]=d;
				if (d < 0)
				{
					dr["DebitAmount"]=0;
					dr["CreditAmount"]=d*-1;
				}
				else
				{
					dr["DebitAmount"]=d;
					dr["CreditAmount"]=0;
				}
			}
			return dr;
		}
		
		public DataRow CorrectSubMutationRow(DataRow dr)
		{
			// A row without any of these three columns throws.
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

		// Selecting and returning a DataTable.
		private DataTable SQLselect(SqlConnection con,string select)
		{
			try
			{
				DataSet mydataSet=new DataSet();
				SqlDataAdapter myDataAdapter=new SqlDataAdapter(select,con);
				myDataAdapter.Fill(mydataSet);
				// Only the first result table is returned; SQL errors give null, while other
				// exceptions propagate.
				return mydataSet.Tables[0];
			}
			catch (SqlException)
			{
				return null;
			}
		}

		// Executing an SQL statement not rquiring a returned value.
		private object ExecuteNonQuery(SqlConnection con,string query)
		{
			SqlCommand cmd=new SqlCommand(query,con);
			cmd.CommandTimeout=0;
			try
			{
				return cmd.ExecuteNonQuery();
			}
			catch (SqlException)
			{
				return null;
			}
		}

		// Executing an SQL statement reqiring a value returned.
		private object ExecuteScalar(SqlConnection con,string query)
		{
			// A CommandTimeout of 0 waits without limit; a SqlException gives null, which
			// GetAdministrations treats as no match.
			SqlCommand cmd=new SqlCommand(query,con);
			cmd.CommandTimeout=0;
			try
			{
				return cmd.ExecuteScalar();
			}
			catch (SqlException)
			{
				return null;
			}
		}

	}
}
