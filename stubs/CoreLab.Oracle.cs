// Stand-in for CoreLab.Oracle (the dotConnect ADO.NET provider for Oracle), written from its callers in
// IxroFen (Oracle.cs; CorrAuditFileSnelStart.cs only imports the namespace). It hands every call on to
// System.Data.Odbc; the SQL is passed on as the caller wrote it.
//
// Connection mapping (Oracle.cs builds the connection either way):
//   method "1" sets Server, Sid, UserId, Password, Port (Direct = true): the Sid names the ODBC data
//     source (DSN), or the Server when no Sid is given; Server and Port are otherwise left to the DSN.
//   method "2" sets ConnectionString "Server=..;Sid=..;User Id=..;Password=..;Port=..;Direct=.." (keys in
//     any case, "UserId" also read): its keys are read into those properties and mapped the same way.
//   Open() connects "DSN=<Sid or Server>;UID=<UserId>;PWD=<Password>".
// ODBC errors surface as OracleException, which the callers catch.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using Stubs;

namespace CoreLab.Oracle
{
    public class OracleException : DbException
    {
        public OracleException(string message, Exception inner) : base(message, inner) { }

        internal static OracleException From(OdbcException e)
        {
            return new OracleException(e.Message, e);
        }
    }

    public class OracleConnection
    {
        internal readonly OdbcConnection Odbc = new OdbcConnection();
        private string connectionString = "";

        public bool Direct { get; set; }
        public string Server { get; set; }
        public string Sid { get; set; }
        public string UserId { get; set; }
        public string Password { get; set; }
        public int Port { get; set; }

        public string ConnectionString
        {
            get { return connectionString; }
            set
            {
                connectionString = value ?? "";
                foreach (KeyValuePair<string, string> key in OdbcHandOn.Keys(connectionString))
                {
                    string val = key.Value;
                    switch (key.Key.ToLowerInvariant())
                    {
                        case "server": Server = val; break;
                        case "sid": Sid = val; break;
                        case "user id":
                        case "userid": UserId = val; break;
                        case "password": Password = val; break;
                        case "port": Port = int.Parse(val); break;
                        case "direct": Direct = bool.Parse(val); break;
                    }
                }
            }
        }

        public ConnectionState State
        {
            get { return Odbc.State; }
        }

        public void Open()
        {
            string dsn = string.IsNullOrEmpty(Sid) ? Server : Sid;
            Odbc.ConnectionString = OdbcHandOn.Connect(dsn, UserId, Password);
            OdbcHandOn.Run(() => Odbc.Open(), OracleException.From);
        }
    }

    public class OracleCommand
    {
        private readonly OdbcCommand cmd;

        public OracleCommand(string commandText, OracleConnection connection)
        {
            cmd = new OdbcCommand(commandText, connection.Odbc);
        }

        public int CommandTimeout
        {
            get { return cmd.CommandTimeout; }
            set { cmd.CommandTimeout = value; }
        }

        public OracleDataReader ExecuteReader()
        {
            return OdbcHandOn.Run(() => new OracleDataReader(cmd.ExecuteReader()), OracleException.From);
        }

        public object ExecuteScalar()
        {
            return OdbcHandOn.Run(() => cmd.ExecuteScalar(), OracleException.From);
        }
    }

    public class OracleDataReader : OdbcHandOnReader
    {
        internal OracleDataReader(OdbcDataReader reader) : base(reader, OracleException.From)
        {
        }

        public bool HasRows
        {
            get { return rdr.HasRows; }
        }
    }

    public class OracleDataAdapter : IDisposable
    {
        private readonly OdbcDataAdapter adapter;

        public OracleDataAdapter(string selectCommandText, OracleConnection connection)
        {
            adapter = new OdbcDataAdapter(selectCommandText, connection.Odbc);
        }

        public int Fill(DataTable dataTable)
        {
            return OdbcHandOn.Run(() => adapter.Fill(dataTable), OracleException.From);
        }

        public void Dispose()
        {
            adapter.Dispose();
        }
    }
}
