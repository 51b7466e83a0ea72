/*
 * Reads accounting data from a SQL Server database into single-row DataTables for a caller that
 * pulls records one at a time. GetAdministrations connects and lists the books to choose from, and
 * LogOn stores the chosen administration ID. InitTable fills the placeholders in a query and can
 * count its rows while updating the smGrid progress display. GetNextRow then runs the stored query
 * again and streams its rows, refilling one buffered row per call until it returns null.
 * CloseTable resets the reader and the buffer for the next query.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using DateTime = System.DateTime;

namespace IxroFen
{
    public class GreatPlains
    {
        private SqlConnection con;
        /// <summary>
        /// Reader that GetNextRow streams from. Null means the stored query has not started yet, so
        /// the next GetNextRow call executes it from the first row.
        /// </summary>
        private SqlDataReader rdr = null;
        private Plug.Tables CurrentTable;
        private string CurrentSQL;
        /// <summary>
        /// Buffer whose single row every GetNextRow call overwrites, so a caller must finish with a
        /// returned row before asking for the next one.
        /// </summary>
        private DataTable dtTable = null;

        private smGrid smProgress;


        /// <summary>
        /// InitTable pastes these into the [YearFrom], [YearTill], [PeriodFrom] and [PeriodTill]
        /// placeholders, so callers set them before calling it.
        /// </summary>
        public int FinancialYearFrom = System.DateTime.Now.Year;
        public int FinancialYearTill = System.DateTime.Now.Year;
        public int FinancialPeriodFrom = 0;
        public int FinancialPeriodTill = 0;
        private string AdminID = "";


        public GreatPlains(smGrid _smProgress)
        {
            smProgress = _smProgress;
            SetDatabaseLocation();
        }

        public bool SetDatabaseLocation()
        {
            // Nothing here sets this to true, so GetAdministrations stops its retry loop after the
            // first failed logon.
            bool ShowInputBox = false;

            return ShowInputBox;
        }


        public DataTable GetAdministrations()
        {
            bool Retry = true;
            while (Retry && !LogOnToDatabase())
            {
                Retry = SetDatabaseLocation();
            }
            // A failed logon leaves the connection unopened, and this check reports it as message
            // 10186.
            if (con.State != ConnectionState.Open)
            {
                Global.MsgBox("10186");
                return null;
            }
            // The aliases give the AdminNr, Name and dbname columns that
            // Imuis213.GetAdministrations also returns, so both lists have the same shape.
            string SQLtxt = @"
				SELECT set_of_books_id as dbname,
                       short_name as AdminNr,
			           Name
				FROM gl_sets_of_books";
            DataTable dtTable = new DataTable();
            SqlDataAdapter Adap;
            try
            {
                Adap = new SqlDataAdapter(SQLtxt, con);
                Adap.Fill(dtTable);
            }
            catch (SqlException e)
            {
                Global.MsgBox("10187", e.Message);
                return null;
            }

            //Construct a dummy row if table is empty
            if (dtTable.Rows.Count == 0)
            {
                DataRow DummyRow = dtTable.NewRow();
                DummyRow["AdminNr"] = "Test";
                DummyRow["dbname"] = "Test";
                // The column is aliased Name, and DataRow lookup by name falls back to a
                // case-insensitive match, so "name" finds it.
                DummyRow["name"] = "Test";
                dtTable.Rows.Add(DummyRow);
            }

            return dtTable;
        }

        public bool LogOnToDatabase()
        {
            // A new connection object replaces con on every call. Both exception types from Open
            // become message 10188 and a false result.
            con = new SqlConnection();
            try
            {
                con.Open();
            }
            catch (SqlException e)
            {
                Global.MsgBox("10188", e.Message);
                return false;
            }
            catch (InvalidOperationException e)
            {
                Global.MsgBox("10188", e.Message);
                return false;
            }
            return (con.State == ConnectionState.Open);
        }


        public bool LogOn(string _AdminID)
        {
            // Only stores the ID and opens no connection. InitTable later quotes it into the
            // [AdminNr] placeholder.
            AdminID = _AdminID;
            return true;
        }

        public bool InitTable(Plug.Tables Table, string Query, bool CountRows)
        {
            // Clearing the old reader and buffer first makes GetNextRow start the new query from
            // its first row with freshly built columns.
            CloseTable();
            CurrentTable = Table;
            //Replace the SQL wildcards
            Query = Query.Replace("[AdminNr]", "'" + (AdminID ?? "").Replace("'", "''") + "'");
            Query = Query.Replace("!=", "<>");
            Query = Query.Replace("[ge]", ">=");
            Query = Query.Replace("[le]", "<=");
            Query = Query.Replace("[YearFrom]", FinancialYearFrom.ToString());
            Query = Query.Replace("[YearTill]", FinancialYearTill.ToString());
            Query = Query.Replace("[PeriodTill]", FinancialPeriodTill.ToString());
            Query = Query.Replace("[PeriodFrom]", FinancialPeriodFrom.ToString());
            Query = Query.Replace("[PeilDatum]", Global.DateToQueryFormat(Global.OpenAccountsDate));
            Query = Query.Replace("[BeginBalansDate]", Global.DateToQueryFormat(Global.BeginBalansDate));
            Query = Query.Replace("[BeginBalansDescription]", Global.TL("10064"));
            Query = Query.Replace("[BegbalJournalDescription]", Global.TL("10171"));
            CurrentSQL = Query;
            SqlCommand Command = new SqlCommand(CurrentSQL, con);
            // SqlCommand treats a timeout of 0 as no time limit.
            Command.CommandTimeout = 0;
            // This reader is local and serves only the count below. The rdr field stays null, so
            // GetNextRow executes CurrentSQL again.
            SqlDataReader rdr = Command.ExecuteReader();
            if (!rdr.HasRows)
            {
                rdr.Close();
                rdr = null;
                return false;
            }

            if (CountRows)
            {
                int i = 0;
                while (rdr.Read())
                {
                    i++;
                    // Progress is shown every 1000 rows and once more with the total, so 2500 rows
                    // show 1000, 2000 and then 2500.
                    if (i % 1000 == 0)
                    {
                        ShowProgress(i);
                    }
                }
                ShowProgress(i);
            }
            rdr.Close();
            rdr = null;
            return true;
        }

        private void ShowProgress(int i)
        {
            // Any failure of the progress display is swallowed so it cannot stop a read. DoEvents
            // lets the window repaint during long loops.
            try
            {
                smProgress.SetValue("Rows", i);
                smProgress.Refresh();
                Application.DoEvents();
            }
            catch { }
        }

        public DataRow[] GetNextRow()
        {
            if (rdr == null)
            {
                SqlCommand Command = new SqlCommand(CurrentSQL, con);
                Command.CommandTimeout = 0;
                rdr = Command.ExecuteReader();
                dtTable = null;
                if (!rdr.HasRows)
                {
                    CloseTable();
                    return null;
                }
            }

            try
            {
                if (!rdr.Read())
                {
                    CloseTable();
                    return null;
                }
            }
            catch (Exception e)
            {
                // A read failure is reported as message 10049 and treated like the end of the
                // data.
                Global.MsgBox("10049", e.Message);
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

                if (CurrentTable == Plug.Tables.LedgerMutation && dtTable.Columns.Contains("EntryDate")) dtTable.Columns["EntryDate"].ColumnName = "Date";
            }
            // Only one row is kept: it is added on the first call and overwritten afterwards, with
            // database nulls stored as DBNull.
            if (dtTable.Rows.Count == 0) dtTable.Rows.Add(dtTable.NewRow());

            DataRow dr = dtTable.Rows[0];
            for (int i = 0; i < rdr.FieldCount; i++)
            {
                dr[i] = DBNull.Value;
                if (!rdr.IsDBNull(i))
                {
                    dr[i] = rdr.GetValue(i);
                }
            }
            dr = CorrectRow(dr);

            DataRow[] rows = { dr };
            return rows;
        }

        public void CloseTable()
        {
            // Each step swallows its own exception, so this can run when no reader is open, as it
            // does at the start of InitTable.
            try
            {
                rdr.Close();
            }
            catch { }
            try
            {
                rdr = null;
            }
            catch { }
            try
            {
                dtTable = null;
            }
            catch { }
        }

        public DataRow CorrectRow(DataRow drRow)
        {
            // Returns the row unchanged; Imuis213.CorrectRow is the counterpart that rewrites rows
            // per table.
            return drRow;
        }

    }

}
