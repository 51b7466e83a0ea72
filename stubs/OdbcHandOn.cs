// Part of the ODBC stand-ins (stubs/CoreLab.Oracle.cs, stubs/Pervasive.Data.SqlClient.cs, stubs/Borland.Data.cs):
// what the three share in handing their calls on to System.Data.Odbc.
using System;
using System.Collections.Generic;
using System.Data.Odbc;

namespace Stubs
{
    internal static class OdbcHandOn
    {
        /// <summary>
        /// Runs an ODBC call; an ODBC failure comes out as the stand-in's own exception, made by Wrap.
        /// </summary>
        internal static T Run<T>(Func<T> Call, Func<OdbcException, Exception> Wrap)
        {
            try
            {
                return Call();
            }
            catch (OdbcException e)
            {
                throw Wrap(e);
            }
        }

        internal static void Run(Action Call, Func<OdbcException, Exception> Wrap)
        {
            Run(() => { Call(); return 0; }, Wrap);
        }

        /// <summary>
        /// The key=value pairs of a provider's connection string, trimmed; parts without '=' are
        /// passed over.
        /// </summary>
        internal static IEnumerable<KeyValuePair<string, string>> Keys(string ConnectionString)
        {
            foreach (string part in ConnectionString.Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq >= 0)
                {
                    yield return new KeyValuePair<string, string>(part.Substring(0, eq).Trim(), part.Substring(eq + 1).Trim());
                }
            }
        }

        /// <summary>
        /// The ODBC connection string of a data source with its user and password.
        /// </summary>
        internal static string Connect(string Dsn, string Uid, string Pwd)
        {
            return "DSN=" + Quote(Dsn) + ";UID=" + Quote(Uid) + ";PWD=" + Quote(Pwd);
        }

        private static string Quote(string Value)
        {
            Value = Value ?? "";
            return Value.IndexOfAny(new[] { ';', '{', '}' }) < 0 && Value.Trim() == Value ? Value : "{" + Value.Replace("}", "}}") + "}";
        }
    }

    /// <summary>
    /// The reader the three stand-ins hand out: an ODBC reader whose failures come out as the
    /// stand-in's own exception.
    /// </summary>
    public abstract class OdbcHandOnReader
    {
        protected readonly OdbcDataReader rdr;
        private readonly Func<OdbcException, Exception> wrap;

        internal OdbcHandOnReader(OdbcDataReader Reader, Func<OdbcException, Exception> Wrap)
        {
            rdr = Reader;
            wrap = Wrap;
        }

        public int FieldCount
        {
            get { return rdr.FieldCount; }
        }

        public bool Read()
        {
            return OdbcHandOn.Run(() => rdr.Read(), wrap);
        }

        public string GetName(int i)
        {
            return rdr.GetName(i);
        }

        public bool IsDBNull(int i)
        {
            return rdr.IsDBNull(i);
        }

        public object GetValue(int i)
        {
            return OdbcHandOn.Run(() => rdr.GetValue(i), wrap);
        }

        public void Close()
        {
            rdr.Close();
        }
    }
}
