// Stand-in for Pervasive.Data.SqlClient (the Pervasive PSQL ADO.NET provider), written from its caller in
// IxroFen (Abacus.cs). It hands every call on to System.Data.Odbc; the SQL is passed on as written.
//
// Connection mapping: Abacus.cs builds "ServerName=<server>;ServerDSN=<dsn>;UID=<user>;PWD=<password>;"
// (keys may be surrounded by blanks and line breaks). ServerDSN names the ODBC data source, UID and PWD
// are passed on; ServerName is left to the DSN, which says where the server is:
//   "DSN=<ServerDSN>;UID=<UID>;PWD=<PWD>".
// ODBC errors surface as PsqlException, which the caller catches.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using Stubs;

namespace Pervasive.Data.SqlClient
{
    public class PsqlException : DbException
    {
        public PsqlException(string message, Exception inner) : base(message, inner) { }

        internal static PsqlException From(OdbcException e)
        {
            return new PsqlException(e.Message, e);
        }
    }

    public class PsqlConnection
    {
        internal readonly OdbcConnection Odbc = new OdbcConnection();

        public PsqlConnection(string connectionString)
        {
            string dsn = "", uid = "", pwd = "";
            foreach (KeyValuePair<string, string> key in OdbcHandOn.Keys(connectionString))
            {
                string val = key.Value;
                switch (key.Key.ToUpperInvariant())
                {
                    case "SERVERDSN": dsn = val; break;
                    case "UID": uid = val; break;
                    case "PWD": pwd = val; break;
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
            OdbcHandOn.Run(() => Odbc.Open(), PsqlException.From);
        }
    }

    public class PsqlCommand
    {
        private readonly OdbcCommand cmd;

        public PsqlCommand(string commandText, PsqlConnection connection)
        {
            cmd = new OdbcCommand(commandText, connection.Odbc);
        }

        public int CommandTimeout
        {
            get { return cmd.CommandTimeout; }
            set { cmd.CommandTimeout = value; }
        }

        public PsqlDataReader ExecuteReader()
        {
            return OdbcHandOn.Run(() => new PsqlDataReader(cmd.ExecuteReader()), PsqlException.From);
        }
    }

    public class PsqlDataReader : OdbcHandOnReader
    {
        internal PsqlDataReader(OdbcDataReader reader) : base(reader, PsqlException.From)
        {
        }

        public bool HasRows
        {
            get { return rdr.HasRows; }
        }
    }

    public class PsqlDataAdapter
    {
        private readonly OdbcDataAdapter adapter;

        public PsqlDataAdapter(string selectCommandText, PsqlConnection connection)
        {
            adapter = new OdbcDataAdapter(selectCommandText, connection.Odbc);
        }

        public int Fill(DataTable dataTable)
        {
            return OdbcHandOn.Run(() => adapter.Fill(dataTable), PsqlException.From);
        }
    }
}
