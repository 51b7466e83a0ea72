/*
 * Reads accounting data exported as comma-separated text files in Global.Kingfolder through the
 * Jet OLE DB text driver, and reshapes the rows into the codes and columns used for each
 * Plug.Tables kind. GetRows first rewrites each file once through CorrectFile and CorrectLine. It
 * then writes a schema.ini for that file, runs the query with its placeholders filled in, deletes
 * the schema.ini again and applies the fix-ups for the table kind. The Correct*Mutation methods
 * are then called row by row and read the public settings, which must be set beforehand.
 * CorrectMutation also carries state from one row to the next and uses the journal list that a
 * LedgerMutation call to GetRows builds.
 */
using System;
using System.IO;
using System.Data;
using System.Data.OleDb;
using Invoke;

namespace IxroFen
{
	public class King
	{
		private System.Data.OleDb.OleDbConnection oCon;
		/// <summary>
		/// Leading digits that mark customer codes (ParagraphDeb) and supplier codes
		/// (ParagraphCred); a ledger code starting with these digits is replaced by LedgerDeb or
		/// LedgerCred.
		/// </summary>
		public int ParagraphDeb;
		public int ParagraphCred;
		public int LedgerDeb;
		public int LedgerCred;
		public int FinancialYear;
		public int FirstPeriod;

	    /// <summary>
	    /// Inclusive period window used by the mutation methods. With both left at -1, every period
	    /// is above FinancialPeriodTill, so every dated row is deleted; set them before converting.
	    /// </summary>
	    public int FinancialPeriodFrom = -1;
	    public int FinancialPeriodTill = -1;

		/// <summary>
		/// Journal codes of sales and purchase journals, each preceded by "-", for example
		/// "-VK-IK". Filled by GetSalesAndPurchaseJournals.
		/// </summary>
		private string SalesAndPurchaseJournals = "";
        /// <summary>
        /// Journal code plus "/" plus entry number of the last row seen by CorrectMutation, with
        /// the customer and supplier taken from that entry's first row.
        /// </summary>
        private string CurrentBoekstuk = "";
        private string CurrentCustomer = "";
        private string CurrentSupplier = "";

	    /// <summary>
	    /// Names of files already rewritten by CorrectFile, each preceded by "*", so each file is
	    /// rewritten at most once per instance.
	    /// </summary>
	    private string CorrectedFiles = "";

		public King()
		{
			// Only when no folder is known yet, the King50.exe application path is read from the
			// registry; any failure leaves the folder empty.
			if(Global.Kingfolder == "")
			{
				try
				{
					Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App paths\\King50.exe");
					Global.Kingfolder = rk.GetValue("Path").ToString();
					rk.Close();
				}catch{}
			}
		}

		public bool SetDatabaseLocation()
		{
			string Text = Global.TL("10105");
			string NewDir = Global.BrowseForFolder(Text,Global.Kingfolder);
			// Returns true only when the chosen folder differs from the current one.
			if(NewDir != Global.Kingfolder)
			{
				Global.Kingfolder = NewDir;
				return true;
			}
			return false;	
		}

		private string SchemaIniFile
		{
			get {
				return Global.Kingfolder + "\\schema.ini";
			}
		}

		private void OpenConnection()
		{
			// The text driver treats the folder as the database and each file in it as a table.
			// The connection is not opened here; the data adapter's Fill opens and closes it
			// itself.
			string sConnect = "";
			try
			{
				sConnect = "Provider=Microsoft.Jet.OLEDB.4.0" +
					";Data Source=" + Global.Kingfolder +
					";Extended Properties='text;FMT=Delimited;HDR=YES'";
				oCon = new OleDbConnection( sConnect );
			}
			catch( System.Exception oExc )
			{
				Global.MsgBox("10106",new string[]{oExc.Message,sConnect});
				oCon = null;
			}
		}

		/// <summary>
		/// A single fixed administration row.
		/// </summary>
		public System.Data.DataTable GetAdministrations()
		{
			System.Data.DataTable dt = new System.Data.DataTable();
            
			dt = new System.Data.DataTable();
			dt.Columns.Add("name");
			dt.Columns.Add("dbname");
			
			System.Data.DataRow dr = dt.NewRow();
			dr["name"]="King";
			dr["dbname"]="1";
			dt.Rows.Add(dr);
			
			dt.AcceptChanges();
			
			return dt;
		}

		/// <summary>
		/// Jet reads schema.ini from the data folder. The section named after the file makes the
		/// driver read the header row as column names, use comma-separated ANSI text and treat '.'
		/// as the decimal point.
		/// </summary>
		public void CreateSchemaIni(string TextFile)
		{
			DeleteSchemaIni();
				
			FileInfo oFInfo = new FileInfo(SchemaIniFile);
			StreamWriter SWriter = oFInfo.CreateText();
			SWriter.WriteLine("[" + TextFile + "]");
			SWriter.WriteLine("ColNameHeader=True");	//Used to import the first row of a text file as field name or to import it as a data row.
			SWriter.WriteLine("Format=CSVDelimited");	//Specifies the delimiter used to separate field values in a data file
			SWriter.WriteLine("MaxScanRows=0");			//Determines the number of rows to use when scanning a text file to determine data types.
			SWriter.WriteLine("CharacterSet=ANSI");		//Specifies the character set of the data in the text file.
			SWriter.WriteLine("DecimalSymbol=.");       //Specifies a symbol used as a decimal separator in numeric values.
			SWriter.Close();
		}

		private void DeleteSchemaIni()
		{
			FileInfo oFInfo = new FileInfo(SchemaIniFile);
			if (oFInfo.Exists) 
			{
				// Delete the actual file.
				oFInfo.Delete();
			}
			oFInfo = null;
		}

		/// <summary>
		/// Removing schema.ini after each query means the next query always writes its own.
		/// </summary>
		private void CloseConnection()
		{
			DeleteSchemaIni();
			oCon = null;
		}

		/// <summary>
		/// For LedgerMutation, TextFile holds "mutationfile*journalfile". The part after '*' is the
		/// journal file used to find the sales and purchase journals, and a missing '*' makes s[1]
		/// throw.
		/// </summary>
		public System.Data.DataTable GetRows(Plug.Tables Table, string TextFile, string Query)
		{		
			string subquery = "";
			if(Table == Plug.Tables.LedgerMutation)
			{
				string[]s = TextFile.Split('*');
				TextFile = s[0];
				subquery = s[1];
			}

			CorrectFile(TextFile);

			
			OpenConnection();
			CreateSchemaIni(TextFile);

			// Every occurrence of the literal text TextFile in the query, such as in FROM
			// [TextFile], becomes the file name.
			Query = Query.Replace("TextFile",TextFile);
			Query = Query.Replace("[DebPar]",ParagraphDeb.ToString());
			Query = Query.Replace("[CredPar]",ParagraphCred.ToString());
			
			System.Data.OleDb.OleDbDataAdapter oDa = new System.Data.OleDb.OleDbDataAdapter(Query, oCon);
			System.Data.DataSet oDs = new System.Data.DataSet();
			try
			{
				// A failed query is reported and leaves the DataSet without tables, so the method
				// returns null.
				oDa.Fill(oDs);
			}
			catch (System.Exception oExc)
			{
				Global.MsgBox("10107",new string[]{TextFile,oExc.Message});
			}
			CloseConnection();
			if (oDs.Tables.Count == 0) 
				return null;

			DataTable dt = oDs.Tables[0];

			switch(Table)
			{
				case Plug.Tables.Journal:
					dt = CorrectJournal(dt);
					break;
				case Plug.Tables.Ledger:
					dt = CorrectLedger(dt);
					break;
				case Plug.Tables.VATcode:
					dt = CorrectVATcode(dt);
					break;
				case Plug.Tables.LedgerMutation:
					dt.Columns["Boekdatum"].ColumnName = "Date";
					// This nested GetRows call on the journal file runs after the outer connection
					// is closed and its schema.ini deleted.
					GetSalesAndPurchaseJournals(subquery);
					break;
			}

			return dt;
		}

		/// <summary>
		/// Renumbers journal types: 0 and 5 become 4, 1 becomes 3, 2 stays 2, and 3 and 4 become 1.
		/// Other values are left unchanged.
		/// </summary>
		public System.Data.DataTable CorrectJournal(System.Data.DataTable dt)
		{
			foreach(DataRow dr in dt.Rows)
			{
				switch(dr["JournalTypeID"].ToString())
				{
					case "0":
					case "5":
						dr["JournalTypeID"] = "4";
						break;
					case "1":
						dr["JournalTypeID"] = "3";
						break;
					case "2":
						dr["JournalTypeID"] = "2";
						break;
					case "3":
					case "4":
						dr["JournalTypeID"] = "1";
						break;
				}
			}
			return dt;
		}
		
		public System.Data.DataTable CorrectLedger(System.Data.DataTable dt)
		{
			// Types below 3 become 1, others 2; a non-numeric type makes short.Parse throw.
			foreach(DataRow dr in dt.Rows)
				if(short.Parse(dr["LedgerTypeID"].ToString())<3)
					dr["LedgerTypeID"] = 1;
				else
					dr["LedgerTypeID"] = 2;

			// Adds the two collective accounts that debtor and creditor ledger codes are mapped to
			// in CorrectMutation.
			DataRow row;
			row = dt.NewRow();
			row["Code"] = LedgerCred;
			row["Name"] = "Rekening crediteuren";
			row["LedgerTypeID"] = 1;
			dt.Rows.Add(row);
		
			row = dt.NewRow();
			row["Code"] = LedgerDeb;
			row["Name"] = "Rekening debiteuren";
			row["LedgerTypeID"] = 1;
			dt.Rows.Add(row);

			dt.AcceptChanges();
			return dt;
		}

		private System.Data.DataTable CorrectVATcode(System.Data.DataTable dt)
		{
			// SoortBTW "1" clears the receivable VAT ledger and "2" the payable one.
			foreach(DataRow dr in dt.Rows)
				switch (dr["SoortBTW"].ToString())
				{
					case "1":
						dr["LedgerCodeReceivableVAT"]=DBNull.Value;
						break;
					case "2":
						dr["LedgerCodePayableVAT"]=DBNull.Value;
						break;
				}
			dt.AcceptChanges();
			return dt;
		}

	    public System.Data.DataRow CorrectMutation(System.Data.DataRow dr)
	    {
            // Rows with neither ledger nor amount are marked deleted and returned without further
            // changes.
            if (dr["LedgerCode"] == DBNull.Value && dr["Amount"] == DBNull.Value)
            {
                dr.Delete();
                return dr;
            }

            dr["FinancialYear"] = FinancialYear;

			// Period relative to the first month of the financial year. With FirstPeriod 4, April
			// gives 4-3=1 and February gives 2-3=-1, plus 12, so 11.
			int iperiod = DateTime.Parse(dr["Date"].ToString()).Month - (FirstPeriod-1);
			if(iperiod <= 0)
				iperiod = iperiod + 12;

			dr["FinancialPeriod"] = iperiod;

            if (iperiod<FinancialPeriodFrom || iperiod>FinancialPeriodTill)
            {
                dr.Delete();
                return dr;
            }

            // Rows are expected grouped by entry. On the first row of a new entry in a sales or
            // purchase journal, a customer or supplier code with the right leading digits is
            // remembered and later stamped on every row of that entry.
            if (CurrentBoekstuk != dr["JournalCode"].ToString().Trim() + "/" + dr["JournalEntryNumber"].ToString().Trim())
			{
                CurrentBoekstuk = dr["JournalCode"].ToString().Trim() + "/" + dr["JournalEntryNumber"].ToString().Trim();
                CurrentCustomer = "";
                CurrentSupplier = "";
				if (SalesAndPurchaseJournals.IndexOf("-" +  dr["JournalCode"].ToString()) != -1)
				{
                    if (dr["CustomerCode"].ToString().StartsWith(ParagraphDeb.ToString()))
                        CurrentCustomer = dr["CustomerCode"].ToString();
                    if (dr["SupplierCode"].ToString().StartsWith(ParagraphCred.ToString()))
                        CurrentSupplier = dr["SupplierCode"].ToString();
				}
			}

            // A code such as "8000.10.20" is split into ledger, cost center and cost type. With
            // only two parts, the ledger and cost center are set before parts[2] throws and the
            // exception is ignored.
            if (dr["LedgerCode"].ToString().IndexOf(".") > 0)
            {
                try
                {
					string[] parts = dr["LedgerCode"].ToString().Split('.');
					dr["LedgerCode"] = parts[0];
                    dr["CostCenterCode"] = parts[1];
                    dr["CostTypeCode"] = parts[2];
                }
                catch { }
            }


			if (dr["LedgerCode"].ToString().StartsWith(ParagraphDeb.ToString()))
				dr["LedgerCode"] = LedgerDeb;

			if (dr["LedgerCode"].ToString().StartsWith(ParagraphCred.ToString()))
				dr["LedgerCode"] = LedgerCred;

			if (dr["LedgerCode"].ToString().StartsWith(ParagraphDeb.ToString()))
				dr["LedgerCode"] = LedgerDeb;

			// Customer and supplier codes without their leading digits are cleared.
			if (!dr["SupplierCode"].ToString().StartsWith(ParagraphCred.ToString()))
				dr["SupplierCode"] = DBNull.Value;

            if (!dr["CustomerCode"].ToString().StartsWith(ParagraphDeb.ToString()))
                dr["CustomerCode"] = DBNull.Value;

            if (SalesAndPurchaseJournals.IndexOf("-" +  dr["JournalCode"].ToString()) != -1)
            {
                dr["SupplierCode"] = CurrentSupplier;
                dr["CustomerCode"] = CurrentCustomer;
            }

            // Boekzijde "1" negates the amount.
            if (dr["Boekzijde"].ToString() == "1")
                    dr["Amount"] = decimal.Parse(dr["Amount"].ToString()) * new Decimal(-1);

            // VAT is kept only for HulpRekeningSoort "1", negated unless HulpRekeningBoekzijde is
            // "1"; otherwise code and amount are cleared.
            if (dr["HulpRekeningSoort"].ToString() == "1")
            {
                if(dr["HulpRekeningBoekzijde"].ToString() != "1")
			        dr["VATamount"] = decimal.Parse(dr["VATamount"].ToString()) * new Decimal(-1);
            }
            else
            {
                dr["VATcode"]="";
                dr["VATamount"]=0;
            }

			
			dr.AcceptChanges();
			return dr;
		}
		
		/// <summary>
		/// Relies on CorrectJournal having renumbered types first, so types 2 and 3 here are the
		/// original types 2 and 1.
		/// </summary>
		private void GetSalesAndPurchaseJournals(string JournalFile)
		{
			CreateSchemaIni(JournalFile);          // create a schemafile for the JournalFile

			SalesAndPurchaseJournals = "";
			DataTable dt = GetRows(Plug.Tables.Journal,JournalFile,"SELECT DagboekCode AS Code, Dagboeksoort as JournalTypeID FROM [TextFile]");
			foreach(DataRow dr in dt.Rows)
				if (dr["JournalTypeID"].ToString() == "2" || dr["JournalTypeID"].ToString() == "3")
					SalesAndPurchaseJournals = SalesAndPurchaseJournals + "-" + dr["Code"].ToString();

		}

		public System.Data.DataRow CorrectCustomerMutation(System.Data.DataRow dr)
		{
            // A date that cannot be parsed is ignored: the row keeps no period and is not filtered
            // by the window.
            if (dr["CustomerCode"].ToString()=="" && dr["TotalAmount"].ToString() == "")
            {
                dr.Delete();
                return dr;
            }

            try
                {
                    DateTime dtm = DateTime.Parse(dr["InvoiceDate"].ToString());

                    int iperiod = dtm.Month - (FirstPeriod-1);
                    if(iperiod <= 0)
                        iperiod = iperiod + 12;

                    dr["FinancialPeriod"] = iperiod;

                    if (iperiod<FinancialPeriodFrom || iperiod>FinancialPeriodTill)
                    {
                        dr.Delete();
                        return dr;
                    }
                }
                catch {}

			dr["FinancialYear"] = FinancialYear;

			// Amounts that cannot be parsed become 0.
			try{dr["VATamount"] = decimal.Parse(dr["VATamount"].ToString());}
			catch{dr["VATamount"] = 0;}

			try{dr["TotalAmount"] = decimal.Parse(dr["TotalAmount"].ToString());}
			catch{dr["TotalAmount"] = 0;}


			if (dr["Boekzijde"].ToString() == "1")
			{
                        try{dr["VATamount"] = decimal.Parse(dr["VATamount"].ToString()) * new Decimal(-1);}
                        catch{}
                        try{dr["TotalAmount"] = decimal.Parse(dr["TotalAmount"].ToString()) * new Decimal(-1);}
                        catch{}
			}

            // Net is total minus VAT. For example, with Boekzijde "1", a total of 121 and VAT of
            // 21 become -121 and -21, so net is -100.
            dr["NettAmount"] = decimal.Parse(dr["TotalAmount"].ToString()) - decimal.Parse(dr["VatAmount"].ToString());
            dr.AcceptChanges();
			return dr;
		}

		/// <summary>
		/// Same steps as CorrectCustomerMutation, keyed on SupplierCode.
		/// </summary>
		public System.Data.DataRow CorrectSupplierMutation(System.Data.DataRow dr)
		{
            if (dr["SupplierCode"].ToString()=="" && dr["TotalAmount"].ToString() == "")
            {
                dr.Delete();
                return dr;
            }

            try
            {
                DateTime dtm = DateTime.Parse(dr["InvoiceDate"].ToString());
                int iperiod = dtm.Month - (FirstPeriod-1);
                if(iperiod <= 0)
                    iperiod = iperiod + 12;

                dr["FinancialPeriod"] = iperiod;

                if (iperiod<FinancialPeriodFrom || iperiod>FinancialPeriodTill)
                {
                    dr.Delete();
                    return dr;
                }
            }
            catch { }


			dr["FinancialYear"] = FinancialYear;

			try{dr["VATamount"] = decimal.Parse(dr["VATamount"].ToString());}
			catch{dr["VATamount"] = 0;}

			try{dr["TotalAmount"] = decimal.Parse(dr["TotalAmount"].ToString());}
			catch{dr["TotalAmount"] = 0;}


			if (dr["Boekzijde"].ToString() == "1")
			{
                        try{dr["VATamount"] = decimal.Parse(dr["VATamount"].ToString()) * new Decimal(-1);}
                        catch{}
                        try{dr["TotalAmount"] = decimal.Parse(dr["TotalAmount"].ToString()) * new Decimal(-1);}
                        catch{}
			}

            dr["NettAmount"] = decimal.Parse(dr["TotalAmount"].ToString()) - decimal.Parse(dr["VATamount"].ToString());
            
            dr.AcceptChanges();
			return dr;
		}

	    /// <summary>
	    /// Rewrites the file in place through a "tmp"-prefixed copy, passing each line through
	    /// CorrectLine. The lookup in CorrectedFiles is case-insensitive.
	    /// </summary>
	    private void CorrectFile(string TextFile)
	    {
            if (CorrectedFiles.ToLower().IndexOf("*" + TextFile.ToLower())>=0)
                return;
			string fname = Global.Kingfolder + "\\" + TextFile;
			string tmpfname = Global.Kingfolder + "\\tmp" + TextFile;
			
			FileInfo oFInfo = new FileInfo(tmpfname);
			try
			{
				oFInfo.Delete();
			}
			catch{}
			StreamWriter stf = oFInfo.CreateText();
			string row = "";
			StreamReader stw = new StreamReader(fname);
            while (row != null)
            {
                row = stw.ReadLine();
                if (row != null)
                {
                    row = CorrectLine(row);
                    stf.WriteLine(row);
                }
            }
            stw.Close();
            stf.Close();
            System.IO.File.Delete(fname);
            System.IO.File.Move(tmpfname, fname);

            CorrectedFiles = CorrectedFiles + "*" + TextFile;

        }

	    /// <summary>
	    /// Splits on the quote-comma-quote separator into S[1..Z] (index 0 unused, at most 39
	    /// fields). It strips the outer quote from the first and last fields, replaces inner double
	    /// quotes with two single quotes and rejoins with quotes. For "A","B": S[1]="A (with a
	    /// leading quote) and S[2]=B" (with a trailing quote), which strip to A and B and rejoin as
	    /// "A","B". A line without any separator leaves L at 0 and is returned empty.
	    /// </summary>
	    private string CorrectLine(string Line)
        {
            string T = "";
            string[] S = new string[40];

            string F = "\",\"";
            int Z = 0;
            int L = 0;
            int I = Line.IndexOf(F, 0);
            while (I > 0)
            {
                Z++;
                S[Z] = Line.Substring(L, I - L);
                L = I + 3;
                I = Line.IndexOf(F, L);
            }
            Z++;
            S[Z] = Line.Substring(L);
            if (L > 1)
            {
                for (int Q = 1; Q <= Z; Q++)
                {
                    if (Q == 1)
                        S[Q] = S[Q].Substring(1);
                    if (Q == Z)
                        S[Q] = S[Q].Substring(0, S[Q].Length - 1);
                    S[Q] = S[Q].Replace("\"", "''");
                    if (Q > 1)
                        T = T + ",";
                    T = T + '"' + S[Q] + '"';
                }
            }
            return T;
        }

    	/// <summary>
    	/// Message text that Global.TL looks up by its key.
    	/// </summary>
    	public string GetPlugSpecificMessage()
		{
			return Global.TL("10108");
		}	
	}
}
