/*
 * Connects to an Abacus Pervasive database and streams rows from caller-supplied queries one at a
 * time, with the same call order as the other connectors: GetAdministrations logs on, then LogOn
 * picks a client, then InitTable prepares each table and GetNextRow reads it until it returns
 * null. Placeholders in each query are filled from the period settings and the client ID. For
 * ledger mutations starting at period 0, opening-balance rows are added to the query. Each
 * ordinary ledger mutation is split into balancing booking lines before it is returned.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Globalization;

using Pervasive.Data.SqlClient;

namespace IxroFen
{
	public class Abacus
	{
		private PsqlConnection con;
		private PsqlDataReader rdr=null;
		private DataTable dtTable=null;
		private Plug.Tables CurrentTable;
		private string CurrentSQL;
		private smGrid smProgress;

		/// <summary>
		/// Both years start at the current year; the period bounds start at 0.
		/// </summary>
		public int FinancialYearFrom=DateTime.Now.Year;
		public int FinancialYearTill=DateTime.Now.Year;
		public int FinancialPeriodFrom=0;
		public int FinancialPeriodTill=0;
		private string AdminID="";


		public Abacus(smGrid _smProgress)
		{
			smProgress=_smProgress;

			// The server DSN is read from the registry only when none is set; a missing key or
			// value is ignored and the DSN stays empty.
			if(Global.AbacusServerDSN=="")
			{
				try
				{
					Microsoft.Win32.RegistryKey MyKey=Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\ABACUS Research AG");
					Global.AbacusServerDSN=MyKey.GetValue("ABAC Location").ToString();
				}
				catch
				{ }
			}

			// The location dialog is shown on every construction, whatever its result.
			SetDatabaseLocation();
		}

		public bool SetDatabaseLocation()
		{
			bool retF=false;
			IxroFen.frmAbacus fDLS=new IxroFen.frmAbacus();
			if(fDLS.ShowDialog()==DialogResult.OK)
			{
				retF=true;
			}
			fDLS.Close();
			fDLS=null;
			Application.DoEvents();
			return retF; //succes
		}

		public DataTable GetAdministrations()
		{
			bool Retry=true;
			// Logon is retried until it succeeds or the dialog is cancelled; a failed attempt
			// still leaves con set, so the state check below does not meet a null connection.
			while(Retry && !LogOnToDatabase())
			{
				Retry=SetDatabaseLocation();
			}
			if(con.State!=System.Data.ConnectionState.Open)
			{
				Global.MsgBox("10186");
				return null;
			}

			string strSQL=@"
				SELECT ID adminNr,
                       ID DbName, 
                       RTRIM(NAME)+' ('+RTRIM(Ort)+')' Name
				FROM PUBL_PSI";

			DataTable dt=new DataTable();
			PsqlDataAdapter adp;
			try
			{
				adp=new PsqlDataAdapter(strSQL, con);
				adp.Fill(dt);
			}
			catch(PsqlException e)
			{
				Global.MsgBox("10187", e.Message);
				return null;
			}
			return dt;
		}


		public bool LogOnToDatabase()
		{
			// The four values are inserted unquoted in the order server name, DSN, user, password.
			string strConnectionString=
				@"
				ServerName={0};
				ServerDSN={1};
				UID={2};
				PWD={3};";
			strConnectionString=string.Format(strConnectionString,
				Global.AbacusServerName, Global.AbacusServerDSN, Global.AbacusUID, Global.AbacusPWD);

			con=new PsqlConnection(strConnectionString);
			try
			{
				con.Open();
			}
			catch(PsqlException e)
			{
				Global.MsgBox("10188", e.Message);
				return false;
			}
			return(con.State==System.Data.ConnectionState.Open);
		}

		public bool LogOn(string _AdminID)
		{
			AdminID=_AdminID;
			return(true);
		}

		public bool InitTable(Plug.Tables Table, string Query, bool CountRows)
		{
			CloseTable();
			CurrentTable=Table;

			// Opening balances are added only when reading from period 0. They come from fibu_kos
			// rows with a nonzero SALVOR, get journal code U4A and must match the main query's
			// column order. The block is appended before the replacements so that its placeholders
			// are filled too.
			if(CurrentTable==Plug.Tables.LedgerMutation && FinancialPeriodFrom==0)
			{
				Query+=@"
					UNION ALL
					SELECT KTO,
					       null,
					       null,
					       'U4A',
					       [BeginBalansDate],
					       [BeginBalansDate],
						   [YearFrom],
						   MONTH,
						   '[BeginBalansDescription]',
						   SALVOR,
						   null,
						   null,
						   null,
						   null,
						   null,
						   null,
						   null,
						   null,
						   null 
					FROM fibu_kos
					WHERE KTO <> '0' AND
					      SALVOR <> 0 AND
					      KTR_BU=0 AND
					      KST=0 AND
					      PRO=0 AND
					      TYP=0 AND
					      YEAR=[YearFrom]";
			}

			DateTime dt=Global.BeginBalansDate;
			// Moves the configured opening-balance date into FinancialYearFrom, keeping its month
			// and day.
			dt=dt.AddYears(FinancialYearFrom-dt.Year);

			Query=Query.Replace("[AdminNr]", "'"+(AdminID==null ? "" : AdminID.Replace("'", "''"))+"'");
			Query=Query.Replace("!=", "<>");
			Query=Query.Replace("[ge]", ">=");
			Query=Query.Replace("[le]", "<=");
			// Takes the third and fourth digits of the year, which is the last two digits of a
			// four-digit year.
			Query=Query.Replace("[FinancialYear]", FinancialYearFrom.ToString().Substring(2,2));
			Query=Query.Replace("[YearFrom]", FinancialYearFrom.ToString());
			Query=Query.Replace("[PeriodTill]", FinancialPeriodTill.ToString());
			Query=Query.Replace("[PeriodFrom]", FinancialPeriodFrom.ToString());
			Query=Query.Replace("[PeilDatum]", Global.DateToQueryFormat(Global.OpenAccountsDate));
			Query=Query.Replace("[BeginBalansDate]", Global.DateToQueryFormat(dt));
			Query=Query.Replace("[BeginBalansDescription]", Global.TL("10064"));
			Query=Query.Replace("[BegbalJournalDescription]", Global.TL("10171"));

			CurrentSQL=Query;

			PsqlCommand com=new PsqlCommand(CurrentSQL, con);
			com.CommandTimeout=0;	// unlimited command time
			PsqlDataReader tmp_rdr=com.ExecuteReader();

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
		/// Returns null at the end of the rows or on a read error, closing the table either way.
		/// Otherwise it returns the single reused row, or the split lines for a ledger mutation.
		/// The query runs again here because InitTable always closes its own reader.
		/// </summary>
		public DataRow[] GetNextRow()
		{
			if(rdr==null)
			{
				PsqlCommand com=new PsqlCommand(CurrentSQL, con);
				com.CommandTimeout=0;	// unlimited command time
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
				// A read error shows a message and ends the row loop.
				Global.MsgBox("10049", e.Message);
				CloseTable();
				return null;
			}


			if(dtTable==null)
			{
				dtTable=new DataTable();
				for(int a=0; a<rdr.FieldCount; a++)
				{
					dtTable.Columns.Add(rdr.GetName(a));
				}
			}

			//re-use the first row, prefend new rows
			if(dtTable.Rows.Count==0)
			{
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

			// The reused row was added to the table, so its state is Added and ordinary ledger
			// mutations pass this test; the split lines are appended to the same table.
			if(CurrentTable==Plug.Tables.LedgerMutation && dr.RowState!=DataRowState.Detached && dr.RowState!=DataRowState.Unchanged)
			{
				return GetSupplementaryRowsLedgerMutation(dr);
			}

			return new DataRow[]{dr};
		}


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


		#region Row correction methods
		public DataRow CorrectRow(DataRow drRow)
		{
			switch(CurrentTable)
			{
				case Plug.Tables.Ledger:
				{
					drRow=CorrectLedgerRow(drRow);
					break;
				}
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
			}

			return drRow;
		}

		/// <summary>
		/// Adds the column when the query lacks it, and its empty value then maps to "2". Types A
		/// and B, in either case, map to "1".
		/// </summary>
		private DataRow CorrectLedgerRow(DataRow dr)
		{
			if(!dr.Table.Columns.Contains("LedgerTypeID"))
			{
				dr.Table.Columns.Add("LedgerTypeID");
			}
			if(dr["LedgerTypeID"].ToString().ToUpper()=="A" || dr["LedgerTypeID"].ToString().ToUpper()=="B")
			{
				dr["LedgerTypeID"]="1";
			}
			else
			{
				dr["LedgerTypeID"]="2";
			}
			return dr;
		}

		/// <summary>
		/// Dates are parsed with the current culture and written as dd-MM-yyyy. An empty or null
		/// value makes Convert.ToDateTime throw, and nothing in this method catches it.
		/// </summary>
		private DataRow CorrectLedgerMutationRow(DataRow dr)
		{
			DateTime dt=new DateTime();
			dt=Convert.ToDateTime(dr["Date"].ToString(), CultureInfo.CurrentCulture);
			dr["Date"]=dt.ToString("dd-MM-yyyy");

			dt=Convert.ToDateTime(dr["EffectiveDate"].ToString(), CultureInfo.CurrentCulture);
			dr["EffectiveDate"]=dt.ToString("dd-MM-yyyy");

			return dr;
		}

		public DataRow CorrectSubMutationRow(DataRow dr)
		{
			return dr;
		}
		#endregion

		#region Supplementary rows
		/// <summary>
		/// Opening-balance rows (journal U4A) pass through unchanged. Any other row becomes copies:
		/// the line on its own ledger without VAT, and a counter line on GKTO with the opposite
		/// amount. When VAT is present, two more lines follow. Amount 100 with VATamount 21 gives
		/// 100 on LedgerCode, -100 on GKTO with VAT -21, -21 on VATLedgerCode2 and 21 on
		/// VATLedgerCode, so the amounts sum to zero. The input row itself is not returned.
		/// </summary>
		public DataRow[] GetSupplementaryRowsLedgerMutation(DataRow dr)
		{
			string bookTypeID=dr["JournalCode"].ToString();
			if(bookTypeID=="U4A")
			{
				return new DataRow[]{dr};
			}

			string vatCode=dr["VATcode"].ToString();
			decimal mainLedgerAmount=Convert.ToDecimal(dr["Amount"]);

			decimal vatAmount=0;

			if(!dr.IsNull("VATamount"))
			{
				vatAmount=Convert.ToDecimal(dr["VATamount"]);
				// The sign is flipped first, so every VAT line below uses the negated amount.
				vatAmount=vatAmount*-1;
			}

			DataRow[] returnRows=new DataRow[2];
			if(vatAmount!=0)
			{
				returnRows=new DataRow[4];
			}

			returnRows[0]=dr.Table.NewRow();
			returnRows[0].ItemArray=dr.ItemArray;

			returnRows[0]["VATcode"]=DBNull.Value;
			returnRows[0]["VATamount"]=DBNull.Value;


			dr.Table.Rows.Add(returnRows[0]);

			returnRows[1]=dr.Table.NewRow();
			returnRows[1].ItemArray=dr.ItemArray;

			returnRows[1]["LedgerCode"]=dr["GKTO"];
			returnRows[1]["Amount"]=-1*mainLedgerAmount;
			returnRows[1]["VATcode"]=vatCode;
			returnRows[1]["VATamount"]=vatAmount;

			dr.Table.Rows.Add(returnRows[1]);

			if(returnRows.GetLength(0)==4) //there is VAT involved
			{
				returnRows[2]=dr.Table.NewRow();
				returnRows[2].ItemArray=dr.ItemArray;

				returnRows[2]["LedgerCode"]=dr["VATLedgerCode2"];
				returnRows[2]["Amount"]=vatAmount;
				returnRows[2]["VATcode"]=vatCode;
				returnRows[2]["VATamount"]=DBNull.Value;

				dr.Table.Rows.Add(returnRows[2]);

				returnRows[3]=dr.Table.NewRow();
				returnRows[3].ItemArray=dr.ItemArray;

				returnRows[3]["LedgerCode"]=dr["VATLedgerCode"];
				returnRows[3]["Amount"]=-1*vatAmount;
				returnRows[3]["VATcode"]=DBNull.Value;
				returnRows[3]["VATamount"]=DBNull.Value;

				dr.Table.Rows.Add(returnRows[3]);
			}

			return returnRows;
		}
		#endregion
	}
}
