using System;
using System.IO;
using System.Windows.Forms;
using Xceed.Compression;
using Xceed.FileSystem;
using Xceed.Zip;

namespace IxroFen
{
    /// <summary>
    /// Summary description for ZipLib.
    /// </summary>
    ///
    public class ZipLib
    {
        private string DefaultProgressText = "";
        private Label lblProgress;

        /// <summary>
        /// The license key must be set before any archive is created.
        /// </summary>
        public ZipLib()
        {
            // Set license key for the componentZip16
            Xceed.Zip.Licenser.LicenseKey = "YOUR_XCEED_ZIP_LICENSE_KEY";
        }
        public void PutFilesInZipFile(string[] FileNames, string ZipFileName, Label _lblProgress)
        {
            lblProgress = _lblProgress;
            DefaultProgressText = lblProgress.Text;

            // Remove zipfile
            if (File.Exists(ZipFileName))
                File.Delete(ZipFileName);

            // Create a new (empty) zipfile
            DiskFile oZipFile = new DiskFile(ZipFileName);

            if (!oZipFile.Exists)
                oZipFile.Create();

            // Create new zip archive
            ZipArchive oZipArchive = new ZipArchive((AbstractFile)oZipFile);
            oZipArchive.DefaultCompressionMethod = CompressionMethod.Deflated;
            oZipArchive.DefaultEncryptionPassword = "";
            oZipArchive.AllowSpanning = false;

            // Add a progress monitor
            ZipEvents zEvents = new ZipEvents();
            zEvents.ByteProgression += new ByteProgressionEventHandler(OnByteProgression);

            // Add files to archive
            foreach (string s in FileNames)
            {
                DiskFile oDiskFile = new DiskFile(s);
                // The true argument overwrites an entry with the same name already in the archive.
                oDiskFile.CopyTo(
                    zEvents, // A progress monitor
                    "Zipping", // The operation type 
                    oZipArchive, // The target to which we copy/move the file/folder(that is zipArchive)
                    true // overwrite
                    );
            }
        }

        /// <summary>
        /// Shows the current file and the total percent after the original label text, and pumps
        /// messages so the label repaints.
        /// </summary>
        private void OnByteProgression(object sender, ByteProgressionEventArgs e)
        {
            lblProgress.Text = DefaultProgressText + "(" + e.CurrentItem.Name + " - " + e.AllFilesBytes.Percent + "%)";
            Application.DoEvents();
        }
    }
}
