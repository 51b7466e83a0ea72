// Stand-in for the Borland Data Provider (namespaces Borland.Data.Provider and Borland.Data.Common), written
// from its caller in IxroFen (Imuis213.cs). It hands every call on to System.Data.Odbc; the SQL is
// passed on as written.
//
// Connection mapping: Imuis213.cs builds "Provider=interbase;Assembly=..;Database=<server>:<folder>\adm\
// <NAME>.<GDB|IB>;UserName=<user>;Password=<password>;". The database file's name without folder and
// extension (MWSYS for the system database, MWnnnnnn for an administration) names the ODBC data source;
// the server and folder are left to that DSN, Provider and Assembly are not used:
//   "DSN=<NAME>;UID=<UserName>;PWD=<Password>".
// ODBC errors surface as Borland.Data.Common.BdpException, which the caller catches.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using Stubs;
using Borland.Data.Common;

namespace Borland.Data.Common
{
    public class BdpException : System.Data.Common.DbException
    {
        public BdpException(string message, Exception inner) : base(message, inner) { }

        internal static BdpException From(OdbcException e)
        {
            return new BdpException(e.Message, e);
        }
    }
}

namespace Borland.Data.Provider
{
    public class BdpConnection
    {
        internal readonly OdbcConnection Odbc = new OdbcConnection();

        public BdpConnection(string connectionString)
        {
            string dsn = "", uid = "", pwd = "";
            foreach (KeyValuePair<string, string> key in OdbcHandOn.Keys(connectionString))
            {
                string val = key.Value;
                switch (key.Key.ToUpperInvariant())
                {
                    case "DATABASE":
                        string file = val.Substring(val.LastIndexOfAny(new[] { '\\', '/', ':' }) + 1);
                        int dot = file.LastIndexOf('.');
                        dsn = dot < 0 ? file : file.Substring(0, dot);
                        break;
                    case "USERNAME": uid = val; break;
                    case "PASSWORD": pwd = val; break;
                }
            }
            Odbc.ConnectionString = OdbcHandOn.Connect(dsn, uid, pwd);
        }

        public ConnectionState State
        {
            get { return Odbc.State; }
        }

        public void Open()
        {
            OdbcHandOn.Run(() => Odbc.Open(), BdpException.From);
        }

        public void Close()
        {
            Odbc.Close();
        }
    }

    public class BdpCommand
    {
        private readonly OdbcCommand cmd;

        public BdpCommand(string commandText, BdpConnection connection)
        {
            cmd = new OdbcCommand(commandText, connection.Odbc);
        }

        public BdpDataReader ExecuteReader()
        {
            return OdbcHandOn.Run(() => new BdpDataReader(cmd.ExecuteReader()), BdpException.From);
        }

        public object ExecuteScalar()
        {
            return OdbcHandOn.Run(() => cmd.ExecuteScalar(), BdpException.From);
        }
    }

    public class BdpDataReader : OdbcHandOnReader
    {
        internal BdpDataReader(OdbcDataReader reader) : base(reader, BdpException.From)
        {
        }
    }

    public class BdpDataAdapter
    {
        private readonly OdbcDataAdapter adapter;

        public BdpDataAdapter(string selectCommandText, BdpConnection connection)
        {
            adapter = new OdbcDataAdapter(selectCommandText, connection.Odbc);
        }

        public int Fill(DataTable dataTable)
        {
            return OdbcHandOn.Run(() => adapter.Fill(dataTable), BdpException.From);
        }
    }
}
