using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using IxroFen;
using Microsoft.Win32;

/// <summary>
/// What a connector test needs around the program: a temp folder, data sources in an odbc.ini of
/// its own (ODBCINI, read by unixODBC at each connect) on SQLite databases made from SQL, values
/// in Mono's file registry (MONO_REGISTRY_PATH, set by tests/run.sh), a Plug made as the wizard
/// makes it, dialogs answered as a user answers them, and a table read as the export reads it.
/// Message boxes are closed and their texts kept in Messages. Where a connector's given SQL needs
/// a server, its data sources go to PostgreSQL (.ci/run starts it, with a superuser role for the
/// user that runs the tests, reached over the local socket).
/// </summary>
public sealed class PlugTestEnv : IDisposable
{
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "plugtest-" + Guid.NewGuid().ToString("N"));
    /// <summary>Texts of the message boxes shown, in order.</summary>
    public readonly List<string> Messages = new List<string>();
    /// <summary>Type names of the dialogs answered, in order.</summary>
    public readonly List<string> Dialogs = new List<string>();
    readonly string odbcIni;
    readonly Dictionary<Type, Action<Form>> answers = new Dictionary<Type, Action<Form>>();
    readonly List<Form> seen = new List<Form>();
    readonly Timer timer = new Timer { Interval = 50 };
    readonly List<string> databases = new List<string>();
    const string PostgreSql = "Driver={PostgreSQL Unicode};Servername=/var/run/postgresql;Database=";

    public PlugTestEnv()
    {
        // The registry must be a folder of the test's own, never the machine's; Mono takes the
        // variable from the environment the process starts with.
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH")))
            throw new InvalidOperationException("MONO_REGISTRY_PATH is not set (see tests/run.sh).");
        Directory.CreateDirectory(Folder);
        odbcIni = Path.Combine(Folder, "odbc.ini");
        File.WriteAllText(odbcIni, "");
        Environment.SetEnvironmentVariable("ODBCINI", odbcIni);
        // The program reads its files beside the started exe, which is the runner's folder.
        foreach (string name in new[] { "Connector.xml", "Translations-connector.xml", "settings.xml" })
        {
            string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
            string beside = Path.Combine(Application.StartupPath, name);
            if (shipped != beside && File.Exists(shipped))
                File.Copy(shipped, beside, true);
        }
        timer.Tick += delegate { Answer(); };
        timer.Start();
    }

    public void Dispose()
    {
        timer.Dispose();
        OdbcConnection.ReleaseObjectPool();
        foreach (string database in databases)
            Execute(PostgreSql + "postgres", "DROP DATABASE " + database + " WITH (FORCE)");
        try { Directory.Delete(Folder, true); } catch { }
    }

    /// <summary>
    /// A SQLite database in the temp folder, made by the statements; returns its path.
    /// </summary>
    public string CreateDatabase(string name, params string[] statements)
    {
        string path = Path.Combine(Folder, name + ".db");
        Execute("Driver=SQLite3;Database=" + path, statements);
        return path;
    }

    /// <summary>
    /// A data source on a new PostgreSQL database made by the statements, dropped on Dispose. The
    /// login logs on to it with its password over TCP and reads what the statements grant it.
    /// </summary>
    public void AddPostgreSqlDataSource(string dsn, string login, string password, params string[] statements)
    {
        string database = dsn.ToLowerInvariant() + Guid.NewGuid().ToString("N");
        Execute(PostgreSql + "postgres", "CREATE DATABASE " + database,
            "DO $$BEGIN CREATE ROLE " + login + " LOGIN; EXCEPTION WHEN duplicate_object THEN NULL; END$$",
            "ALTER ROLE " + login + " PASSWORD '" + password + "'");
        databases.Add(database);
        Execute(PostgreSql + database, statements);
        AddDataSource(dsn, "PostgreSQL Unicode", "Servername", "localhost", "Port", "5432", "Database", database);
    }

    public static void Execute(string connectionString, params string[] statements)
    {
        using (OdbcConnection con = new OdbcConnection(connectionString))
        {
            con.Open();
            foreach (string sql in statements)
                using (OdbcCommand cmd = new OdbcCommand(sql, con))
                    cmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Adds a data source to the odbc.ini and lists it in the registry as the ODBC administrator
    /// does: under ODBC Data Sources and with its Driver under its own key. Keys are pairs such as
    /// "Database", path.
    /// </summary>
    public void AddDataSource(string dsn, string driver, params string[] keys)
    {
        StringBuilder sb = new StringBuilder("[" + dsn + "]\nDriver=" + driver + "\n");
        for (int i = 0; i + 1 < keys.Length; i += 2)
            sb.Append(keys[i] + "=" + keys[i + 1] + "\n");
        File.AppendAllText(odbcIni, sb.ToString());
        RegisterDriver(driver);
        SetRegistryValue(@"SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources", dsn, driver);
        SetRegistryValue(@"SOFTWARE\ODBC\ODBC.INI\" + dsn, "Driver", driver);
    }

    /// <summary>Lists the ODBC driver as installed, where the connectors and dialogs look.</summary>
    public static void RegisterDriver(string driver)
    {
        SetRegistryValue(@"SOFTWARE\ODBC\ODBCINST.INI\ODBC Drivers", driver, "Installed");
    }

    /// <summary>A value under HKEY_LOCAL_MACHINE, in Mono's file registry.</summary>
    public static void SetRegistryValue(string key, string name, string value)
    {
        using (RegistryKey k = Registry.LocalMachine.CreateSubKey(key))
            k.SetValue(name, value);
    }

    /// <summary>
    /// A Plug on the controls the wizard gives it; the progress grid holds a Rows column as
    /// during the export.
    /// </summary>
    public static Plug NewPlug()
    {
        DataTable progress = new DataTable();
        progress.Columns.Add("Rows", typeof(int));
        progress.Columns.Add("Ready", typeof(int));
        progress.Rows.Add(0, 0);
        smGrid grid = new smGrid();
        grid.SetDataSource(progress);
        grid.Row = 0;
        return new Plug(new Label(), new Label(), grid, new ProgressBar());
    }

    /// <summary>The Id in Connector.xml of the plug with this Key.</summary>
    public static int PlugId(Plug plug, int key)
    {
        foreach (DataRow dr in plug.dtPlugs.Rows)
            if (dr["Key"].ToString() == key.ToString())
                return (int)dr["Id"];
        throw new ArgumentException("No plug with Key " + key + " in Connector.xml");
    }

    /// <summary>
    /// LogOn with the columns of the chosen administration row, as the wizard passes them; the
    /// year is the row's FinancialYear or else the year chosen in the wizard.
    /// </summary>
    public static bool LogOn(Plug plug, DataRow admin, int year)
    {
        Func<string, string> value = c => admin.Table.Columns.Contains(c) ? admin[c].ToString() : "";
        string financialYear = value("FinancialYear") != "" ? value("FinancialYear") : year.ToString();
        return plug.LogOn(value("dbserver"), value("dbname"), financialYear, value("SpareArea"));
    }

    /// <summary>
    /// A table as the export reads it (frmConnector.ExportTable2): InitTable, then GetNextRow
    /// until null, leaving out deleted rows and the xxx_ columns; each value as the CSV writes
    /// it. Null when InitTable finds nothing.
    /// </summary>
    public static DataTable ReadTable(Plug plug, Plug.Tables table)
    {
        if (!plug.InitTable(table, true))
            return null;
        DataTable result = null;
        for (DataRow[] rows = plug.GetNextRow(); rows != null; rows = plug.GetNextRow())
        {
            foreach (DataRow row in rows)
            {
                if (row.RowState == DataRowState.Deleted || row.RowState == DataRowState.Detached)
                    continue;
                if (result == null)
                {
                    result = new DataTable(table.ToString());
                    foreach (DataColumn dc in row.Table.Columns)
                        if (!dc.ColumnName.StartsWith("xxx_"))
                            result.Columns.Add(dc.ColumnName);
                }
                DataRow copy = result.NewRow();
                foreach (DataColumn dc in result.Columns)
                    copy[dc.ColumnName] = row[dc.ColumnName].ToString().Trim();
                result.Rows.Add(copy);
            }
        }
        return result ?? new DataTable(table.ToString());
    }

    /// <summary>
    /// Every table of the plug read as ReadTable reads it, in the order of Connector.xml.
    /// </summary>
    public static Dictionary<Plug.Tables, DataTable> ReadTables(Plug plug)
    {
        Dictionary<Plug.Tables, DataTable> tables = new Dictionary<Plug.Tables, DataTable>();
        foreach (DataRow dr in plug.dtTables.Rows)
        {
            Plug.Tables table = (Plug.Tables)int.Parse(dr["Key"].ToString());
            tables[table] = ReadTable(plug, table);
        }
        return tables;
    }

    /// <summary>
    /// Answers every dialog of type T that opens from now on: fill sets its fields and presses
    /// its button, as a user does (see Set and Click).
    /// </summary>
    public void Answer<T>(Action<T> fill) where T : Form
    {
        answers[typeof(T)] = f => fill((T)f);
    }

    /// <summary>A control of the form by its Name, also a private one.</summary>
    public static T Find<T>(Control form, string name) where T : Control
    {
        Control[] found = form.Controls.Find(name, true);
        if (found.Length == 0)
            throw new ArgumentException(form.Name + " has no control " + name);
        return (T)found[0];
    }

    /// <summary>Types the text into the named box or combo box.</summary>
    public static void Set(Form form, string name, string text)
    {
        Find<Control>(form, name).Text = text;
    }

    /// <summary>Presses the named button (or checks the named radio button).</summary>
    public static void Click(Form form, string name)
    {
        Control c = Find<Control>(form, name);
        if (c is RadioButton)
            ((RadioButton)c).Checked = true;
        else
            ((Button)c).PerformClick();
    }

    /// <summary>Picks the data source in the DSN list and presses OK.</summary>
    public static void ChooseDataSource(frmSelectDSN f, string dsn)
    {
        smGrid grid = Find<smGrid>(f, "smgDSN");
        for (int i = 0; i < grid.RowCount; i++)
            if (grid.GetRow(i).Cells["Name"].Value.ToString() == dsn)
                grid.Row = i;
        Click(f, "cmdOK");
    }

    void Answer()
    {
        for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
        {
            Form f = Application.OpenForms[i];
            if (!f.Visible || seen.Contains(f))
                continue;
            FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            Action<Form> fill;
            if (text != null)
            {
                seen.Add(f);
                Messages.Add((string)text.GetValue(f));
                f.Close();
            }
            else if (answers.TryGetValue(f.GetType(), out fill))
            {
                seen.Add(f);
                Dialogs.Add(f.GetType().Name);
                // Posted, so that the timer ticks again in a dialog that the answer opens.
                f.BeginInvoke((MethodInvoker)delegate { fill(f); });
            }
        }
    }
}
