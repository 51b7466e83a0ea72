/*
 * Reads accounting data from a SQL Server database chosen by the user and hands it out one row at
 * a time. The constructor shows the server and database dialog, and GetAdministrations opens the
 * connection in LogOnToDatabase and lists the companies. LogOn only stores the administration id.
 * InitTable fills the id and other placeholders into a query, checks that it returns rows and can
 * count them for the progress grid. GetNextRow then re-runs that stored query and refills one
 * reused row per call until it returns null.
 */
using System;

using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;

using U4_AccountAnalyser;

namespace IxroFen
{
	public class Ekon
	{
		private SqlConnection conSQL;
		/// <summary>
		/// Reader shared between GetNextRow calls; null means the next call runs CurrentSQL again
		/// from the start.
		/// </summary>
		private SqlDataReader rdr = null;
		private Plug.Tables CurrentTable;
		private string CurrentSQL;
		private string DatabasePwd = "";
		/// <summary>
		/// One-row table whose single row is overwritten for every record read.
		/// </summary>
		private DataTable dtTable = null;
		private smGrid smProgress;
		public int FinancialYearFrom = DateTime.Now.Year;
		public int FinancialYearTill = DateTime.Now.Year;
		public int FinancialPeriodFrom = 0;
		public int FinancialPeriodTill = 0;
		private string AdminID = "";
	
		public Ekon(smGrid _smProgress)
		{
			// Constructor
			smProgress = _smProgress;
			// The selection dialog opens as soon as the object is built; if it is cancelled, the
			// Global server and database settings keep their previous values.
			SetDatabaseLocation();
		}

		public bool SetDatabaseLocation()
		{
			bool FolderChanged = false;
			string Title = Global.TL("10199");
			frmDatabaseSelect f = new frmDatabaseSelect(Global.EkonSQLserver,Title);
			f.DbServer = Global.EkonSQLserver;
			if (f.ShowDialog() == DialogResult.OK)
			{
				Global.EkonSQLserver = f.DbServer;
				Global.EkonSQLdatabase = f.DbName;
				FolderChanged = true;
			}
			f.Close();
			return FolderChanged;
		}

		public DataTable GetAdministrations()
		{
			// An empty database name gives the user one more chance to pick one; if it is still
			// empty, null is returned.
			if (Global.EkonSQLdatabase == "")
			{
				// No database selected
				SetDatabaseLocation();
				if (Global.EkonSQLdatabase == "")
				{
					return null;
				}
			}
			if (!LogOnToDatabase())
			{
				return null;
			}
			string Query="";
			Query = @"
				SELECT xempgen_id as 'dbname', xempgen_id as 'AdminNr',
				xnombre AS 'name'
				FROM imp.pc_empresas";
			DataTable dt = new DataTable();
			try
			{
				SqlDataAdapter da = new SqlDataAdapter(Query,conSQL);
				da.Fill(dt);
			}
			catch (SqlException e)
			{
				Global.MsgBox("10192",new string []{e.Message});
				return null;
			}
			if (dt.Rows.Count == 0) // No companies: allow test company
			{
				DataRow dr = dt.NewRow();
				dr["AdminNr"] = "Test";
				dr["dbname"] = "Test";
				dr["name"] = "Test";
				dt.Rows.Add(dr);
			}
			return dt;
		}

		private bool LogOnToDatabase()
		{
			U4_AccountAnalyser.U4_SqlConnector SQLserver = new U4_AccountAnalyser.U4_SqlConnector();
		 	SQLserver.AllowManualLogin = true;		
			// The password field is only ever empty in this class, so the connector's manual login
			// is what can supply credentials.
			conSQL = SQLserver.OpenConnection(
				Global.EkonSQLserver,
				Global.EkonSQLdatabase,
				Global.EkonSQLuser,
				DatabasePwd);
			if (conSQL.State != ConnectionState.Open)
				return false;
			return true;
		}

		public bool LogOn(string _AdminID)
		{
			AdminID = _AdminID;
			return true;
		}

		public bool InitTable(Plug.Tables Table, string Query, bool CountRows)
		{
			CloseTable();
			CurrentTable = Table;
			// Single quotes in the id are doubled before quoting, so an id A'B becomes 'A''B' in
			// the SQL text.
			Query = Query.Replace("[AdminNr]","'" + (AdminID ?? "").Replace("'","''") + "'");
			Query = Query.Replace("!=","<>");			
			Query = Query.Replace("[ge]",">=");
			Query = Query.Replace("[le]","<=");
			Query = Query.Replace("[YearFrom]",FinancialYearFrom.ToString());
			Query = Query.Replace("[YearTill]",FinancialYearTill.ToString());
			Query = Query.Replace("[PeriodTill]",FinancialPeriodTill.ToString());
			Query = Query.Replace("[PeriodFrom]",FinancialPeriodFrom.ToString());
			Query = Query.Replace("[PeilDatum]",Global.DateToQueryFormat(Global.OpenAccountsDate));
			Query = Query.Replace("[BeginBalansDate]",Global.DateToQueryFormat(Global.BeginBalansDate));
			Query = Query.Replace("[BeginBalansDescription]",Global.TL("10064"));
			Query = Query.Replace("[BegbalJournalDescription]",Global.TL("10171"));
			CurrentSQL = Query;
			SqlCommand cmd = new SqlCommand(CurrentSQL,conSQL);
			cmd.CommandTimeout = 0; // unlimited
			// This reader is a local that shadows the field: it is only used to check for rows and
			// to count them, so GetNextRow still starts its own reader.
			SqlDataReader rdr = cmd.ExecuteReader();
			if (!rdr.HasRows)
			{
				rdr.Close();
				rdr = null;
				return false;
			}
			if (CountRows)
			{
				int counter = 0;
				while (rdr.Read())
				{
					counter++;
					// Progress is updated every 1000 rows and once more with the exact total, e.g.
					// 2500 rows show 1000, 2000, then 2500.
					if (counter % 1000 == 0)
					{
						ShowProgress(counter);
					}
				}
				ShowProgress(counter);
			}
			rdr.Close();
			rdr = null;
			return true;
		}

		private void ShowProgress(int i)
		{
			try
			{
				smProgress.SetValue("Rows",i);
				smProgress.Refresh();
				// DoEvents keeps the window responsive during long reads, and the empty catch
				// means a progress failure never stops the count.
				Application.DoEvents();
			}
			catch{}
		}

		public DataRow[] GetNextRow()
		{
			if (rdr == null)
			{
				SqlCommand cmd = new SqlCommand(CurrentSQL,conSQL);
				cmd.CommandTimeout = 0; // unlimited
				rdr = cmd.ExecuteReader();
				dtTable = null;
				if (!rdr.HasRows)
				{
					CloseTable();
					return null;
				}
			}
			try
			{
				if (!rdr.Read()) // No Item
				{
					CloseTable();
					return null;
				}
			}
			catch (Exception e)
			{
				Global.MsgBox("10049",new string[]{e.Message});
				CloseTable();
				return null;
			}
			if (dtTable == null)
			{
				dtTable = new DataTable();
				for (int i = 0; i < rdr.FieldCount; i++)
				{
					dtTable.Columns.Add(rdr.GetName(i));
				}
				// Ledger mutation queries may return EntryDate, which is renamed so callers always
				// find the column Date.
				if (CurrentTable == Plug.Tables.LedgerMutation && dtTable.Columns.Contains("EntryDate"))
				{
					dtTable.Columns["EntryDate"].ColumnName = "Date";
				}
			}
			if (dtTable.Rows.Count == 0)
			{
				dtTable.Rows.Add(dtTable.NewRow());
			}
			// Callers get the same DataRow object on every call, so they must copy its values
			// before asking for the next row.
			DataRow dr = dtTable.Rows[0];
			for (int i = 0; i < rdr.FieldCount; i++)
			{
				// Each field is reset to DBNull first so a null column does not keep the previous
				// record's value.
				dr[i] = DBNull.Value;
				if (!rdr.IsDBNull(i))
					dr[i] = rdr.GetValue(i);
			}
			dr = CorrectRow(dr);
			DataRow[] drr = new DataRow[1];
			drr[0] = dr;
			return drr;
		}

		public void CloseTable()
		{
			try
			{
				// With no open reader, rdr is null and the exception is swallowed, so CloseTable
				// can be called at any time.
				rdr.Close();
			}
			catch {}
			try
			{
				rdr = null;
			}
			catch {}
			try
			{
				dtTable = null;
			}
			catch {}
		}

		public DataRow CorrectRow(DataRow drRow)
		{
			return drRow;
		}

	}
}
