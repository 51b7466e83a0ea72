/*
 * Checks installation prerequisites: registry version entries for data access components and
 * Internet Explorer, and whether the application data folder accepts a new file. Each check
 * returns a bool, and any exception counts as failure. The Internet Explorer check lets the user
 * accept an older version, and the folder check shows a message when it fails.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace IxroFen
{
    /// <summary>
    /// Summary description for ValidateInstallation.
    /// </summary>
    public class ValidateInstallation
    {
        public ValidateInstallation()
        {
        }

        public bool IsMDACversionUpToDate()
        {
            bool blnTest = false;
            string MDACversion = "Onbekend";

            try
            {
                //check if we have MDAC installed
                Microsoft.Win32.RegistryKey aKey;

                aKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\DataAccess");
                MDACversion = aKey.GetValue("Version").ToString();

                // Versions are compared as text, not as numbers; for example "2.8" passes and
                // "2.5" fails.
                if (MDACversion.CompareTo("2.6") >= 0)
                    blnTest = true;
            }
            catch { }

            return blnTest;
        }

        public bool IsInternetExplorerUpToDate()
        {
            bool blnTest = false;
            string IEversion = "Onbekend";

            try
            {
                Microsoft.Win32.RegistryKey aKey;

                aKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Internet Explorer");
                IEversion = aKey.GetValue("Version").ToString();
                if (IEversion.CompareTo("5.01") >= 0)
                    blnTest = true;
            }
            catch { }

            if (!blnTest)
                if (Global.MsgBoxYesNo("10168", MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    blnTest = true;

            return blnTest;
        }

        public bool IsApplicationDataFolderWritable()
        {
            bool blnResult = false;

            try
            {
                // Determine if directory writeable
                string path = Global.ApplicationDataFolder + @"\test.txt";

                // Passes only if a test file can be created and then deleted; otherwise a message
                // is shown.
                StreamWriter fs = File.CreateText(path);
                fs.Close();

                if (File.Exists(path))
                {
                    File.Delete(path);

                    if (!File.Exists(path))
                        blnResult = true;
                }
            }
            catch
            {
            }

            if (!blnResult)
                Global.MsgBox("10169");

            return blnResult;
        }
    }
}
