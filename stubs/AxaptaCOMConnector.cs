// Stand-in for AxaptaCOMConnector (the COM business connector to an Axapta 3 object server), written from
// its caller in IxroFen (Axapta3.cs). The object server is a host and is not rebuilt: this plain
// stand-in lets the caller's code run. Logon2 succeeds; every statement finds no records (Found stays
// false), so the plug's code runs to an empty result. Statements before a logon fail as they would.
using System;

namespace AxaptaCOMConnector
{
    public interface IAxaptaRecord
    {
        string Company { get; set; }
        bool Found { get; }
        void Next();
        object get_field(string fieldName);
    }

    public class Axapta2Class
    {
        private bool loggedOn;

        public void Logon2(string user, string password, string domain, string language, string serverManager,
            string objectServer, string configuration, bool useConfigurationFile, object reserved1, object reserved2)
        {
            loggedOn = true;
        }

        public void Logoff()
        {
            loggedOn = false;
        }

        public IAxaptaRecord CreateRecord(string tableName)
        {
            CheckLoggedOn();
            return new Record();
        }

        /// <summary>Runs the statement over the records passed as %1..%3: it selects nothing.</summary>
        public void ExecuteStmt(string statement, IAxaptaRecord record1, IAxaptaRecord record2, IAxaptaRecord record3,
            object record4, object record5, object record6)
        {
            CheckLoggedOn();
        }

        private void CheckLoggedOn()
        {
            if (!loggedOn)
            {
                throw new InvalidOperationException("Not logged on to the Axapta object server");
            }
        }

        private class Record : IAxaptaRecord
        {
            public string Company { get; set; }

            public bool Found
            {
                get { return false; }
            }

            public void Next()
            {
            }

            public object get_field(string fieldName)
            {
                throw new InvalidOperationException("No record selected");
            }
        }
    }
}
