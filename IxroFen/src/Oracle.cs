/*
 * Reads accounting data from an Oracle database through the CoreLab.Oracle provider and hands it
 * out one row at a time. The constructor shows the connection dialog at once. GetAdministrations
 * keeps trying to log on, reopening the dialog, until it succeeds or the user cancels, and then
 * lists the operating units. LogOn looks up the chosen unit's set of books, chart of accounts,
 * currency and segment columns, and InitTable puts those values into query placeholders.
 * GetNextRow executes the stored query again and, for ledger rows, converts the ledger type.
 */
using System;
using System.Data;
using System.Windows.Forms;
using CoreLab.Oracle;

namespace IxroFen
{
	public class Oracle
	{
		private CoreLab.Oracle.OracleConnection con;
		private OracleDataReader rdr=null;
		private Plug.Tables CurrentTable;
		private string CurrentSQL;
		private DataTable dtTable=null;
		private smGrid smProgress;
		/// <summary>
		/// Fixed list of dimension numbers and names that is passed to the connection dialog.
		/// </summary>
		private DataTable dtDimensions;

		/// <summary>
		/// The year range defaults to the current year, and the periods default to 0.
		/// </summary>
		public int FinancialYearFrom = System.DateTime.Now.Year;
		public int FinancialYearTill = System.DateTime.Now.Year;
		public int FinancialPeriodFrom = 0;
		public int FinancialPeriodTill = 0;
		private string AdminID = "";
		private string CurrencyCode = "";
		private string SetOfBooksID = "";
		private string ChartOfAccountsID = "";
		/// <summary>
		/// These hold column names, not values: InitTable puts LedgerSegment and CompanySegment
		/// into queries unquoted, as column references.
		/// </summary>
		private string LedgerSegment = "";
		private string LedgerFlexValueSetID = "";
		private string CompanySegment = "";

		#region Init
		public Oracle(smGrid _smProgress)
		{
			this.smProgress = _smProgress;
			this.dtDimensions = this.CreateDataTableWithDimensions();
			// Method 1 means separate server, database, user, password and port fields; method 2
			// means a full connection string. An empty method defaults to 1.
			if (Global.OracleConnectMethod == "") {Global.OracleConnectMethod = "1";}
			this.SetDatabaseLocation();
		}	

		public bool SetDatabaseLocation()
		{
			bool Ok=false;
			// The dialog opens with the current Global settings. On OK they are all overwritten
			// from its fields; on cancel they stay unchanged.
			frmOraDirect frmOra = new frmOraDirect(Global.OracleConnectMethod, Global.OracleServer, Global.OracleDatabase, Global.OracleUID, Global.OraclePWD, Global.OraclePort, Global.OracleConnectionString, this.dtDimensions);
			if (frmOra.ShowDialog() == DialogResult.OK)
			{
				// The method is reset to 1 and switched to 2 only when the connection-string
				// option is checked.
				Global.OracleConnectMethod = "1";
				if (frmOra.rbConnectionString.Checked){Global.OracleConnectMethod = "2";}
				Global.OracleServer           = frmOra.txtServer.Text;
				Global.OracleDatabase         = frmOra.txtDatabase.Text;
				Global.OracleUID              = frmOra.txtUID.Text;
				Global.OraclePWD              = frmOra.txtPWD.Text;
				// The numeric port control is stored as text, and LogOnToDatabase converts it back
				// to an integer.
				Global.OraclePort             = Convert.ToInt32(frmOra.numPort.Value).ToString();
				Global.OracleConnectionString = frmOra.txtConnectString.Text;
				Ok=true;
			}
			frmOra.Close();
			((System.ComponentModel.Component)frmOra).Dispose();
			return Ok;
		}

		#endregion Init

		#region Administrations
		public DataTable GetAdministrations()
		{
			bool TryAgain=true;
			// The loop ends when logon succeeds or the dialog is cancelled. A cancel leaves the
			// connection closed, so the State check below shows a message and returns null.
			while (TryAgain)
			{
				TryAgain=false;
				if (!this.LogOnToDatabase())
				{
					TryAgain = this.SetDatabaseLocation();
				}
			}
			
			if (this.con.State != System.Data.ConnectionState.Open)
			{
				Global.MsgBox("10186");
				return null;
			}

			// Each unit's name is shown with its set of books' name in parentheses, for example
			// "Unit A (Books X)". The organization id serves as both AdminNr and DbName.
			string Query = @"
				SELECT hoi.organization_id AdminNr, 
                       hoi.organization_id DbName,
                       hou.name||' ('||sob.name||')' Name
				FROM hr_organization_information hoi,
					 hr_all_organization_units hou,
					 gl_sets_of_books sob
				WHERE  hoi.organization_id = hou.organization_id AND
				       org_information3 = TO_CHAR(sob.set_of_books_id) AND
				       org_information_context = 'Operating Unit Information'";
			
			DataTable dt = new DataTable();
			try
			{
                OracleDataAdapter da = new OracleDataAdapter(Query, this.con);
                da.Fill(dt);
			}
            catch (OracleException exc)
            {
                Global.MsgBox("10187", exc.Message);
                return null;
            }
			return dt;
		}
		public bool LogOnToDatabase()
		{
			// A new connection object replaces the previous one on every attempt.
			this.con = new OracleConnection();
			con.Direct = true;

			if (Global.OracleConnectMethod=="2")
			{
				this.con.ConnectionString = Global.OracleConnectionString;
			}
			else
			{
				this.con.Server = Global.OracleServer;
				this.con.Sid =Global.OracleDatabase;
				this.con.UserId = Global.OracleUID;
				this.con.Password = Global.OraclePWD;
				// A port that is not numeric throws here, outside the try.
				this.con.Port = Convert.ToInt32(Global.OraclePort);
			}

			try
			{
				// Only OracleException is caught. It gives false, which lets GetAdministrations
				// reopen the dialog.
				this.con.Open();
			}
            catch (OracleException exc)
            {
                Global.MsgBox("10188", exc.Message);
                return false;
            }
			return this.con.State == System.Data.ConnectionState.Open;
		}
		
		/// <summary>
		/// Runs four lookups in order, each using the result before it: the unit's set of books,
		/// chart of accounts and currency; the chart's account segment column; that segment's value
		/// set; and the balancing segment column. It returns false only when the first lookup fails
		/// or finds no row.
		/// </summary>
		public bool LogOn(string _AdminID)
		{
			AdminID = _AdminID;

            string Query = string.Format(@"
				SELECT hoi.org_information3 SetOfBooksID
                       , chart_of_accounts_id ChartOfAccountsID
                       , sob.Currency_Code CurrencyCode
				FROM hr_organization_information hoi
                     , gl_sets_of_books sob
				WHERE hoi.organization_id = {0} 
				      AND hoi.org_information_context = 'Operating Unit Information'
                      AND hoi.org_information3 = TO_CHAR(sob.set_of_books_id)", AdminID);

			DataTable dt = this.SqlSelect(Query);
			if (dt==null || dt.Rows.Count==0) {return false;}
			
			SetOfBooksID = dt.Rows[0]["SetOfBooksID"].ToString();
			ChartOfAccountsID = dt.Rows[0]["ChartOfAccountsID"].ToString();
			CurrencyCode = dt.Rows[0]["CurrencyCode"].ToString();

            Query = string.Format(@"
                 SELECT application_column_name
                 FROM fnd_segment_attribute_values 
                 WHERE id_flex_code = 'GL#'
                 AND id_flex_num = {0}
                 AND segment_attribute_type = 'GL_ACCOUNT'
                 AND attribute_value = 'Y'", ChartOfAccountsID);
            // If this lookup fails or finds no row, ExecuteScalar gives null and ToString throws,
            // so LogOn ends by exception rather than returning false. The same holds for the next
            // two lookups.
            LedgerSegment = this.ExecuteScalar(Query).ToString();

			// The account segment's column name found above is quoted into the query; for example,
			// SEGMENT3 becomes '{1}' here.
			Query = string.Format(@"
                 SELECT flex_value_set_id
                 FROM fnd_id_flex_segments
                 WHERE id_flex_num = {0}
                 AND application_column_name = '{1}'
                 AND application_id = 101
                 AND id_flex_code = 'GL#'", ChartOfAccountsID, LedgerSegment);
			LedgerFlexValueSetID = this.ExecuteScalar(Query).ToString();

            Query = string.Format(@"
                 SELECT application_column_name
                 FROM fnd_segment_attribute_values 
                 WHERE id_flex_code = 'GL#'
                 AND id_flex_num = {0}
                 AND segment_attribute_type = 'GL_BALANCING'
                 AND attribute_value = 'Y'", ChartOfAccountsID);
			CompanySegment = this.ExecuteScalar(Query).ToString();
			
			return true;
		}

		/// <summary>
		/// Numbering starts at 1, so CreateDataTableWithDimensions fills Nr with 1 to 10.
		/// </summary>
		private enum enmDimension{
			CostCenter=1, CostObject, ProfitCenter, InternalOrder, BusinessArea, Plant, WBSelement,
			NetworkNumber, CreditControlArea, Company}
		#endregion Administrations
		
		#region Query's
		/// <summary>
		/// Values used as SQL literals are wrapped in single quotes, while segment names go in bare
		/// as columns. For example, with LedgerSegment SEGMENT3, "gcc.[LedgerSegment]" becomes
		/// "gcc.SEGMENT3" and "[AdminNr]" becomes "'204'" for AdminID 204.
		/// </summary>
		public bool InitTable(Plug.Tables Table, string Query, bool CountRows)
		{
			CloseTable();
			this.CurrentTable=Table;
			Query=Query.Replace("[AdminNr]", "'" + this.AdminID + "'");
			Query=Query.Replace("[SetOfBooksID]", "'" + this.SetOfBooksID + "'");
			Query=Query.Replace("[ChartOfAccountsID]", "'" + this.ChartOfAccountsID + "'");
			Query=Query.Replace("[LedgerFlexValueSetID]", "'" + this.LedgerFlexValueSetID + "'");
			Query=Query.Replace("[LedgerSegment]", this.LedgerSegment);
			Query=Query.Replace("[CompanySegment]", this.CompanySegment);

			Query=Query.Replace("[CurrencyCode]", "'" + this.CurrencyCode + "'");

			Query=Query.Replace("!=", "<>");
			Query=Query.Replace("[ge]", ">=");
			Query=Query.Replace("[le]", "<=");
			Query=Query.Replace("[YearFrom]", FinancialYearFrom.ToString());
			Query=Query.Replace("[YearTill]", FinancialYearTill.ToString());
			Query=Query.Replace("[PeriodTill]", FinancialPeriodTill.ToString());
			Query=Query.Replace("[PeriodFrom]", FinancialPeriodFrom.ToString());
			Query=Query.Replace("[PeilDatum]", Global.DateToOracleQueryFormat(Global.OpenAccountsDate));
			// The opening balance date keeps its day and month but moves to FinancialYearFrom: a
			// date two years earlier gets AddYears(2). A 29 February that lands in a non-leap year
			// becomes 28 February.
			DateTime d=Global.BeginBalansDate;
			d = d.AddYears(FinancialYearFrom - d.Year);
			Query=Query.Replace("[BeginBalansDate]", Global.DateToOracleQueryFormat(d));
			Query=Query.Replace("[BeginBalansDescription]", Global.TL("10064"));
			Query=Query.Replace("[BegbalJournalDescription]", Global.TL("10171"));
			
			CurrentSQL=Query;
			OracleCommand cmd = new OracleCommand(CurrentSQL, con);
			cmd.CommandTimeout=0;
			// This reader only tests for rows and, if asked, counts them. Progress shows every
			// 1000 rows and at the end; GetNextRow executes the query again with its own reader.
			OracleDataReader dr = cmd.ExecuteReader();
			if (dr.HasRows == false)
			{
				dr.Close(); dr=null;
				return false;
			}
			int i=0;
			if (CountRows)
			{
				while (dr.Read())
				{
					i+=1;
					if (i%1000==0){ShowProgress(i);}
				}
				ShowProgress(i);
			}
			dr.Close(); dr=null;
			return true;
		}
		
		private void ShowProgress(int i)
		{
			try
			{
				this.smProgress.SetValue("Rows", i);
				this.smProgress.Refresh();
				Application.DoEvents();
			}
			catch{;}
		}
		
		/// <summary>
		/// Returns a one-element array with the next row, or null at the end of the rows or on a
		/// read error. The single row of dtTable is reused, so a returned row is valid only until
		/// the next call.
		/// </summary>
		public DataRow[] GetNextRow()
		{
			if (rdr==null)
			{
				OracleCommand cmd = new OracleCommand(CurrentSQL, con);
				cmd.CommandTimeout=0;
				rdr = cmd.ExecuteReader();
				dtTable=null;
				if (!rdr.HasRows)
				{
				    this.CloseTable();
					return null;
				}
			}
			try
			{
				if (rdr.Read()==false)
				{
					CloseTable();
					return null;
				}
			}
			catch(System.Exception exc)
			{
				Global.MsgBox("10049", exc.Message);
				CloseTable();
				return null;
			}
			
			if (dtTable==null)
			{
				dtTable = new DataTable();
				for( int i=0; i< rdr.FieldCount; i++){dtTable.Columns.Add(rdr.GetName(i));}
				// For ledger mutations an EntryDate column is renamed Date, once per query, when
				// the table is built.
				if (CurrentTable == Plug.Tables.LedgerMutation && dtTable.Columns.Contains("EntryDate")) {dtTable.Columns["EntryDate"].ColumnName = "Date";}
			}
			
			if (dtTable.Rows.Count==0)
			{
				dtTable.Rows.Add(dtTable.NewRow());
			}
			
			DataRow dr = dtTable.Rows[0];
			
			for( int i=0; i< rdr.FieldCount; i++)
			{
				// Each field is reset to DBNull first, so a null does not keep the previous row's
				// value.
				dr[i]=DBNull.Value;
				if (!rdr.IsDBNull(i))
				{
					dr[i]=rdr.GetValue(i);
				}
			}

			dr = this.CorrectRow(dr);
 
			return new DataRow[1]{dr};
		}
		/// <summary>
		/// Can be called with no open reader: the exception from closing null is swallowed.
		/// </summary>
		public void CloseTable()
		{
			try{rdr.Close();}catch{;}
			try{rdr=null;}catch{;}
			try{dtTable=null;}catch{;}
		}
		#endregion Query's

		#region Correct Rows
		/// <summary>
		/// Only ledger rows are converted; every other table passes through unchanged.
		/// </summary>
		public DataRow CorrectRow(DataRow drRow)
		{
			switch (this.CurrentTable)
			{
				case Plug.Tables.Ledger               : drRow=CorrectLedgerRow(drRow);           break;
			}
			return drRow;
		}
		
		private DataRow CorrectLedgerRow(DataRow dr)
		{
		  // If the query has no LedgerTypeID column, one is added to the shared table. A new
		  // column holds null, so such rows get type 1.
		  if (!dr.Table.Columns.Contains("LedgerTypeID")) {dr.Table.Columns.Add("LedgerTypeID");}
		  // Types E and R, in either case, become 2, and everything else, including null, becomes
		  // 1.
		  if ( dr["LedgerTypeID"].ToString().ToUpper() == "E" || dr["LedgerTypeID"].ToString().ToUpper() == "R")
			{dr["LedgerTypeID"] = "2";}
		  else{dr["LedgerTypeID"] = "1";}
		  return dr;
		}

		#endregion Correct Rows

		#region Utils
		/// <summary>
		/// Rows are built from enmDimension, so each Nr matches its enum value, from 1 for cost
		/// center to 10 for company.
		/// </summary>
		private DataTable CreateDataTableWithDimensions()
		{
			DataTable dt = new DataTable();
			dt.Columns.Add("Nr", System.Type.GetType("System.Int32"));
			dt.Columns.Add("Name");
			DataRow r;
			r = dt.NewRow(); r["Nr"] = (int)enmDimension.CostCenter; 			r["Name"] = "Cost center";								dt.Rows.Add(r);
			r = dt.NewRow(); r["Nr"] = (int)enmDimension.CostObject; 			r["Name"] = "Cost object";								dt.Rows.Add(r);
			r = dt.NewRow(); r["Nr"] = (int)enmDimension.ProfitCenter; 		r["Name"] = "Profit center";							dt.Rows.Add(r);
			r = dt.NewRow(); r["Nr"] = (int)enmDimension.InternalOrder; 		r["Name"] = "Internal order";							dt.Rows.Add(r);
			r = dt.NewRow(); r["Nr"] = (int)enmDimension.BusinessArea; 		r["Name"] = "Business Area";							dt.Rows.Add(r);
			r = dt.NewRow(); r["Nr"] = (int)enmDimension.Plant; 				r["Name"] = "Plant";									dt.Rows.Add(r);
			r = dt.NewRow(); r["Nr"] = (int)enmDimension.WBSelement; 			r["Name"] = "WBS element";								dt.Rows.Add(r);
			r = dt.NewRow(); r["Nr"] = (int)enmDimension.NetworkNumber; 		r["Name"] = "Network number";							dt.Rows.Add(r);
			r = dt.NewRow(); r["Nr"] = (int)enmDimension.CreditControlArea; 	r["Name"] = "Credit control area";						dt.Rows.Add(r);
			r = dt.NewRow(); r["Nr"] = (int)enmDimension.Company; 			r["Name"] = "Company";									dt.Rows.Add(r);
			return dt;
		}
		#endregion Utils
		
		#region basic sql functions
		/// <summary>
		/// Any error gives null instead of an exception; LogOn treats null the same as an empty
		/// result.
		/// </summary>
		private DataTable SqlSelect(string query)
		{
            OracleDataAdapter da;
            DataTable dt = new DataTable();
            try
            {
                da = new OracleDataAdapter(query, this.con);
                da.Fill(dt);
                da.Dispose();
            }
            catch
            {
                return null;
            }
            return dt;
		}

		/// <summary>
		/// Returns null on an Oracle error and also when the query returns no rows, because
		/// ExecuteScalar gives null in that case.
		/// </summary>
		private object ExecuteScalar(string query)
		{
			OracleCommand cmd = new OracleCommand(query, this.con);
            cmd.CommandTimeout = 0;
            object ScalarResult;
			try
			{
				ScalarResult = cmd.ExecuteScalar();
			}
			catch (OracleException)
			{
				return null;
			}
			return ScalarResult;
		}
		#endregion basic sql functions
	}
}
