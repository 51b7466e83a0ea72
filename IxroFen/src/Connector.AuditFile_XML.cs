/*
 * Two nearly identical classes let the rest of the program query an XML audit file with SQL. The
 * parser turns the file into CSV files in the application temp folder, and the Jet OLE DB text
 * driver reads those files as tables. SetAuditFile must run first: it reads only the header, which
 * gives the version and fiscal year. InitTable then parses the whole file once, stores the query
 * and builds an empty DataTable with the query's column names. After that, each GetNextRow call
 * returns the next record until it returns null. AuditFileXML30 differs only in InitTable, which
 * returns false for an empty result and also counts VAT codes.
 */
using System;
using System.Data;

using System.Data.OleDb;
using System.Windows.Forms;
using System.IO;

namespace IxroFen
{
  /// <summary>
  /// Reads an XML audit file through generated CSV files
  /// </summary>
  public class AuditFileXML2
  {

    /// <summary>
    /// Set by InitTable; used only to choose which header count is shown as progress.
    /// </summary>
    private Plug.Tables CurrentTable;
    /// <summary>
    /// The query saved by InitTable after rewriting "!=". GetNextRow runs it again whenever rdr is
    /// null.
    /// </summary>
    private string CurrentSQL;

    private OleDbConnection oCon;
    /// <summary>
    /// Reader kept open across GetNextRow calls. InitTable uses a local reader with the same name,
    /// so this field stays null until the first GetNextRow call.
    /// </summary>
    private OleDbDataReader rdr = null;
    /// <summary>
    /// Holds the column layout and the single row that GetNextRow reuses. It is null after
    /// CloseTable.
    /// </summary>
    private DataTable dtTable = null;

    private smGrid smProgress;

    private string AuditFileName = "";
    /// <summary>
    /// SetAuditFile resets this to false, so the next InitTable parses the newly chosen file.
    /// </summary>
    private bool IsAuditFileParsed = false;
    /// <summary>
    /// Stays at the current calendar year until SetAuditFile replaces it with the header's fiscal
    /// year.
    /// </summary>
    public int FinancialYear = DateTime.Now.Year;
    /// <summary>
    /// Both period bounds are passed unchanged to every parser created here. Set them before
    /// SetAuditFile and InitTable for them to take effect.
    /// </summary>
    public int FinancialPeriodFrom = -1;
    public int FinancialPeriodTill = -1;
    /// <summary>
    /// Saved from the header so InitTable can put it back into HeaderInfo before the parse replaces
    /// HeaderInfo.
    /// </summary>
    private string AuditFileVersion;

    public HeaderInfo HeaderInfo = new HeaderInfo();

    public AuditFileXML2(smGrid _smProgress)
    {
      this.smProgress = _smProgress;
    }
    /// <summary>
    /// Reads only the header; the full parse happens in InitTable. Any exception, including a
    /// fiscal year that Convert.ToInt32 cannot convert, shows message 10082 and returns false.
    /// </summary>
    public bool SetAuditFile(string auditFile)
    {
      this.IsAuditFileParsed = false;
      this.AuditFileName = auditFile;

      try
      {
        AuditFileXMLParser parser = new AuditFileXMLParser(FinancialPeriodFrom, FinancialPeriodTill);
        HeaderInfo = parser.GetHeader(AuditFileName);
        AuditFileVersion = HeaderInfo.AuditFileVersion;
        parser = null;
        FinancialYear = Convert.ToInt32(HeaderInfo.FiscalYear);
      }
      catch (Exception Ex)
      {

        Global.MsgBox("10082", Ex.Message);
        return false;
      }

      // Unrecognised software only produces a warning; the method still returns true.
      if (this.HeaderInfo.Software == HeaderInfo.SoftWareType.UNKNOWN)
      {
        Global.MsgBox("10083", this.HeaderInfo.ProductID.Trim());
      }


      return true;
    }


    /// <summary>
    /// get a list of "administrations"
    /// In this case it will always be one item "Auditfile XML/XAF"
    /// </summary>
    /// <returns></returns>
    public DataTable GetAdministrations()
    {
      DataTable dt = new DataTable();

      dt = new DataTable();
      dt.Columns.Add("name");
      dt.Columns.Add("dbname");

      DataRow dr = dt.NewRow();
      dr["name"] = "Auditfile XML";
      dr["dbname"] = "1";

      dt.Rows.Add(dr);

      dt.AcceptChanges();

      return dt;
    }

    /// <summary>
    /// Open the SQL connection
    /// </summary>
    private void OpenConnection()
    {
      string ConnectionString = "";

      try
      {
        if (oCon != null) oCon.Close();
        ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
                                           "Data Source=" + Global.ApplicationDataFolderTemp + ";" +
                                           "Extended Properties='text;FMT=Delimited;" +
                                           "HDR=YES'";
        oCon = new OleDbConnection(ConnectionString);
      }
      catch (Exception Ex)
      {
        Global.MsgBox(Global.TL("10194"), Ex.Message, ConnectionString);
        oCon = null;
        return;
      }
      oCon.Open();
      CreateSchemaIni();
    }

    /// <summary>
    /// The old schema.ini is deleted first so sections for removed files do not remain. Every file
    /// in the temp folder gets a section: a header row, semicolon delimiters, MaxScanRows=0 so all
    /// rows are scanned, ANSI characters and a point as the decimal symbol.
    /// </summary>
    public void CreateSchemaIni()
    {
      if (System.IO.File.Exists(this.SchemaIniFile))
      {
        System.IO.File.Delete(SchemaIniFile);
      }

      FileInfo schemaIniFile = new FileInfo(Global.ApplicationDataFolderTemp + @"\schema.ini");
      StreamWriter sw = schemaIniFile.CreateText();

      string[] file_entries = System.IO.Directory.GetFiles(Global.ApplicationDataFolderTemp);
      foreach (string file in file_entries)
      {
        sw.WriteLine("[" + System.IO.Path.GetFileName(file) + "]");
        sw.WriteLine("ColNameHeader=True");
        sw.WriteLine("Format=Delimited(;)");
        sw.WriteLine("MaxScanRows=0");
        sw.WriteLine("CharacterSet=ANSI");
        sw.WriteLine("DecimalSymbol=.");

      }
      sw.Close();
    }

    /// <summary>
    /// Gives the same path that CreateSchemaIni builds by concatenating strings.
    /// </summary>
    private string SchemaIniFile
    {
      get
      {
        return System.IO.Path.Combine(Global.ApplicationDataFolderTemp, "schema.ini");
      }
    }

    /// <summary>
    /// Close the SQL connection
    /// </summary>
    private void CloseConnection()
    {
      oCon.Close();
      oCon = null;
    }

    /// <summary>
    /// Init the DatatTable
    /// </summary>
    /// <param name="Query">sql query</param>
    /// <returns>true</returns>
    public bool InitTable(Plug.Tables Table, string Query, bool CountRows)
    {
      if (!this.IsAuditFileParsed)
      {
        AuditFileXMLParser parser = new AuditFileXMLParser(FinancialPeriodFrom, FinancialPeriodTill);

        this.HeaderInfo.AuditFileVersion = AuditFileVersion;

        // Version "clair3.00.00" (compared case-insensitively) switches the parser into its 3.0
        // mode.
        if (this.HeaderInfo.AuditFileVersion.ToLower() == "clair3.00.00") parser.Auditfileversion30 = true;

        this.HeaderInfo = parser.ParseXMLFileAndCreateCSVFiles(AuditFileName);
        parser = null;
        this.IsAuditFileParsed = true;
      }
      this.CurrentTable = Table;
      this.CloseTable();
      this.OpenConnection();

      // Jet SQL uses "<>", so for example "WHERE a != 1" is sent as "WHERE a <> 1".
      Query = Query.Replace("!=", "<>");


      this.CurrentSQL = Query;
      OleDbCommand command = new OleDbCommand(this.CurrentSQL, this.oCon);
      OleDbDataReader rdr = command.ExecuteReader();
      bool HasRows = rdr.HasRows;

      this.dtTable = new DataTable();
      for (int i = 0; i < rdr.FieldCount; i++)
      {
        string Header = (rdr.GetName(i));
        // Columns.Add(string) creates columns of the default string type, so GetNextRow stores
        // every value as text.
        this.dtTable.Columns.Add(Header);
      }
      // Table kinds not listed here leave the progress count at 0.
      if (CountRows)
      {
        int rowcount = 0;
        switch (CurrentTable)
        {
          case Plug.Tables.Journal:
            rowcount = HeaderInfo.NrJournal;
            break;
          case Plug.Tables.Customer:
            rowcount = HeaderInfo.NrCustomers;
            break;
          case Plug.Tables.Supplier:
            rowcount = HeaderInfo.NrSuppliers;
            break;
          case Plug.Tables.Ledger:
            rowcount = HeaderInfo.NrGeneralLedger;
            break;
          case Plug.Tables.LedgerMutation:
            rowcount = HeaderInfo.NrLedgerMutations;
            break;
        }
        this.ShowProgress(rowcount);
      }
      // Only the column schema is kept; GetNextRow runs the query again from the start.
      rdr.Close();
      rdr = null;
      return true;
    }

    /// <summary>
    /// Pushes the row count to the grid and runs DoEvents so the UI repaints. Any failure is
    /// swallowed so progress display cannot stop the import.
    /// </summary>
    private void ShowProgress(int i)
    {
      try
      {
        smProgress.SetValue("Rows", i);
        smProgress.Refresh();
        System.Windows.Forms.Application.DoEvents();
      }
      catch
      { }
    }

    /// <summary>
    /// Needs InitTable first, because it fills dtTable. On the first call after InitTable or
    /// CloseTable it reconnects and runs CurrentSQL again. It returns null and closes the table
    /// when the result is empty, when records run out, or after a read error (message 10049). The
    /// returned array always holds the same DataRow object, overwritten on each call, so callers
    /// must copy its values before calling again.
    /// </summary>
    public System.Data.DataRow[] GetNextRow()
    {
      if (rdr == null)
      {
        OpenConnection();

        OleDbCommand command = new OleDbCommand(CurrentSQL, oCon);
        rdr = command.ExecuteReader();
        bool HasRows = rdr.HasRows;
        if (!HasRows)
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
      catch (Exception Ex)
      {
        Global.MsgBox("10049", Ex.Message);
        CloseTable();
        return null;
      }

      // Marks the previous values as accepted before they are overwritten, so the row does not
      // pile up Modified state.
      dtTable.AcceptChanges();
      if (dtTable.Rows.Count == 0)
      {

        // Only the first call finds the table empty; later calls reuse this one row.
        dtTable.Rows.Add(dtTable.NewRow());


      }
      DataRow r = dtTable.Rows[0];
      for (int i = 0; i < rdr.FieldCount; i++)
      {
        // Reset first so a NULL field does not keep the value from the previous record.
        r[i] = System.DBNull.Value;
        if (!rdr.IsDBNull(i))
        {
          r[i] = rdr.GetValue(i);
        }
      }
      DataRow[] rows = new DataRow[1];
      rows[0] = r;
      return rows;

    }

    /// <summary>
    /// Each step has its own try, so a null reader (Close throws) does not stop the later resets.
    /// The connection itself stays open.
    /// </summary>
    public void CloseTable()
    {
      try
      {
        this.rdr.Close();
      }
      catch { }
      try
      {
        this.rdr = null;
      }
      catch { }
      try
      {
        this.dtTable = null;
      }
      catch { }
    }

  }
  /// <summary>
  /// Reads an XML audit file of version 3.0 through generated CSV files
  /// </summary>
  public class AuditFileXML30
  {

    /// <summary>
    /// Same role as in AuditFileXML2: chooses which header count InitTable shows as progress.
    /// </summary>
    private Plug.Tables CurrentTable;
    private string CurrentSQL;

    private OleDbConnection oCon;
    /// <summary>
    /// As in AuditFileXML2, only GetNextRow sets this field; InitTable reads through a local reader
    /// of the same name.
    /// </summary>
    private OleDbDataReader rdr = null;
    private DataTable dtTable = null;

    private smGrid smProgress;

    private string AuditFileName = "";
    private bool IsAuditFileParsed = false;
    public int FinancialYear = DateTime.Now.Year;
    public int FinancialPeriodFrom = -1;
    public int FinancialPeriodTill = -1;
    private string AuditFileVersion;

    public HeaderInfo HeaderInfo = new HeaderInfo();

    public AuditFileXML30(smGrid _smProgress)
    {
      this.smProgress = _smProgress;
    }
    /// <summary>
    /// Same header-only read as AuditFileXML2.SetAuditFile: returns false with message 10082 if the
    /// header or fiscal year cannot be read.
    /// </summary>
    public bool SetAuditFile(string auditFile)
    {
      this.IsAuditFileParsed = false;
      this.AuditFileName = auditFile;

      try
      {
        AuditFileXMLParser parser = new AuditFileXMLParser(FinancialPeriodFrom, FinancialPeriodTill);
        HeaderInfo = parser.GetHeader(AuditFileName);
        AuditFileVersion = HeaderInfo.AuditFileVersion;
        parser = null;
        FinancialYear = Convert.ToInt32(HeaderInfo.FiscalYear);
      }
      catch (Exception Ex)
      {

        Global.MsgBox("10082", Ex.Message);
        return false;
      }

      if (this.HeaderInfo.Software == HeaderInfo.SoftWareType.UNKNOWN)
      {
        Global.MsgBox("10083", this.HeaderInfo.ProductID.Trim());
      }


      return true;
    }


    /// <summary>
    /// get a list of "administrations"
    /// In this case it will always be one item "Auditfile XML/XAF"
    /// </summary>
    /// <returns></returns>
    public DataTable GetAdministrations()
    {
      DataTable dt = new DataTable();

      dt = new DataTable();
      dt.Columns.Add("name");
      dt.Columns.Add("dbname");

      DataRow dr = dt.NewRow();
      dr["name"] = "Auditfile XML";
      dr["dbname"] = "1";

      dt.Rows.Add(dr);

      dt.AcceptChanges();

      return dt;
    }

    /// <summary>
    /// Open the SQL connection
    /// </summary>
    private void OpenConnection()
    {
      // Same Jet text connection as AuditFileXML2: the temp folder is the database, and each CSV
      // file in it is a table.
      string ConnectionString = "";

      try
      {
        if (oCon != null) oCon.Close();
        ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
                                           "Data Source=" + Global.ApplicationDataFolderTemp + ";" +
                                           "Extended Properties='text;FMT=Delimited;" +
                                           "HDR=YES'";
        oCon = new OleDbConnection(ConnectionString);
      }
      catch (Exception Ex)
      {
        Global.MsgBox(Global.TL("10194"), Ex.Message, ConnectionString);
        oCon = null;
        return;
      }
      oCon.Open();
      CreateSchemaIni();
    }

    /// <summary>
    /// Writes the same per-file sections as AuditFileXML2.CreateSchemaIni.
    /// </summary>
    public void CreateSchemaIni()
    {
      if (System.IO.File.Exists(this.SchemaIniFile))
      {
        System.IO.File.Delete(SchemaIniFile);
      }

      FileInfo schemaIniFile = new FileInfo(Global.ApplicationDataFolderTemp + @"\schema.ini");
      StreamWriter sw = schemaIniFile.CreateText();

      string[] file_entries = System.IO.Directory.GetFiles(Global.ApplicationDataFolderTemp);
      foreach (string file in file_entries)
      {
        sw.WriteLine("[" + System.IO.Path.GetFileName(file) + "]");
        sw.WriteLine("ColNameHeader=True");
        sw.WriteLine("Format=Delimited(;)");
        sw.WriteLine("MaxScanRows=0");
        sw.WriteLine("CharacterSet=ANSI");
        sw.WriteLine("DecimalSymbol=.");

      }
      sw.Close();
    }

    private string SchemaIniFile
    {
      get
      {
        return System.IO.Path.Combine(Global.ApplicationDataFolderTemp, "schema.ini");
      }
    }
    /// <summary>
    /// Close the SQL connection
    /// </summary>
    private void CloseConnection()
    {
      oCon.Close();
      oCon = null;
    }
    /// <summary>
    /// Same flow as AuditFileXML2.InitTable, except that an empty result returns false.
    /// </summary>
    public bool InitTable(Plug.Tables Table, string Query, bool CountRows)
    {
      if (!this.IsAuditFileParsed)
      {
        AuditFileXMLParser parser = new AuditFileXMLParser(FinancialPeriodFrom, FinancialPeriodTill);

        this.HeaderInfo.AuditFileVersion = AuditFileVersion;

        if (this.HeaderInfo.AuditFileVersion.ToLower() == "clair3.00.00") parser.Auditfileversion30 = true;

        this.HeaderInfo = parser.ParseXMLFileAndCreateCSVFiles(AuditFileName);
        parser = null;
        this.IsAuditFileParsed = true;
      }
      this.CurrentTable = Table;
      this.CloseTable();
      this.OpenConnection();

      Query = Query.Replace("!=", "<>");

      this.CurrentSQL = Query;
      OleDbCommand command = new OleDbCommand(this.CurrentSQL, this.oCon);
      OleDbDataReader rdr = command.ExecuteReader();
      // dtTable stays null from CloseTable here. A later GetNextRow re-runs the same query, finds
      // no rows and returns null without touching dtTable.
      if (rdr.HasRows == false)
      {
        // no rows => nothing to do
        rdr.Close();
        rdr = null;
        return false;
      }

      this.dtTable = new DataTable();
      for (int i = 0; i < rdr.FieldCount; i++)
      {
        string Header = (rdr.GetName(i));
        this.dtTable.Columns.Add(Header);
      }
      if (CountRows)
      {
        int rowcount = 0;
        switch (CurrentTable)
        {
          case Plug.Tables.Journal:
            rowcount = HeaderInfo.NrJournal;
            break;
          case Plug.Tables.Customer:
            rowcount = HeaderInfo.NrCustomers;
            break;
          case Plug.Tables.Supplier:
            rowcount = HeaderInfo.NrSuppliers;
            break;
          case Plug.Tables.Ledger:
            rowcount = HeaderInfo.NrGeneralLedger;
            break;
          case Plug.Tables.LedgerMutation:
            rowcount = HeaderInfo.NrLedgerMutations;
            break;
          // This class also reports the VAT code count; AuditFileXML2 reports 0 for that table.
          case Plug.Tables.VATcode:
            rowcount = HeaderInfo.NrVatcode;
            break;
        }
        this.ShowProgress(rowcount);
      }
      rdr.Close();
      rdr = null;
      return true;
    }

    private void ShowProgress(int i)
    {
      try
      {
        smProgress.SetValue("Rows", i);
        smProgress.Refresh();
        System.Windows.Forms.Application.DoEvents();
      }
      catch
      { }
    }
    /// <summary>
    /// Same one-row-at-a-time contract as AuditFileXML2.GetNextRow: the same DataRow object is
    /// returned each time, and null ends the sequence.
    /// </summary>
    public System.Data.DataRow[] GetNextRow()
    {
      if (rdr == null)
      {
        OpenConnection();

        OleDbCommand command = new OleDbCommand(CurrentSQL, oCon);
        rdr = command.ExecuteReader();
        bool HasRows = rdr.HasRows;
        if (!HasRows)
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
      catch (Exception Ex)
      {
        Global.MsgBox("10049", Ex.Message);
        CloseTable();
        return null;
      }

      dtTable.AcceptChanges();
      if (dtTable.Rows.Count == 0)
      {

        dtTable.Rows.Add(dtTable.NewRow());


      }
      DataRow r = dtTable.Rows[0];
      for (int i = 0; i < rdr.FieldCount; i++)
      {
        // Cleared first so a NULL field cannot show the value from the previous record.
        r[i] = System.DBNull.Value;
        if (!rdr.IsDBNull(i))
        {
          r[i] = rdr.GetValue(i);
        }
      }
      DataRow[] rows = new DataRow[1];
      rows[0] = r;
      return rows;

    }
    /// <summary>
    /// A null reader makes Close throw; the empty catch lets the field resets still run.
    /// </summary>
    public void CloseTable()
    {
      try
      {
        this.rdr.Close();
      }
      catch { }
      try
      {
        this.rdr = null;
      }
      catch { }
      try
      {
        this.dtTable = null;
      }
      catch { }
    }

  }
}
