// Stand-in for the Xceed Zip library (namespaces Xceed.Zip, Xceed.FileSystem and Xceed.Compression), an
// outside library that no package registry serves. Written from its caller IxroFen/src/ZipLib.cs, with
// only the members it uses. Copying a disk file into a ZipArchive writes it as a deflated entry, named by
// the file's name, with System.IO.Compression, and reports the bytes copied through the events' ByteProgression.
using System;
using System.IO;
using System.IO.Compression;

namespace Xceed.Compression
{
	public enum CompressionMethod { Deflated }
}

namespace Xceed.FileSystem
{
	public delegate void ByteProgressionEventHandler(object sender, ByteProgressionEventArgs e);

	/// <summary>Byte counts of an operation.</summary>
	public class ByteProgressionInfo
	{
		internal ByteProgressionInfo(long processed, long total)
		{
			Processed = processed;
			Total = total;
		}

		public long Processed { get; private set; }
		public long Total { get; private set; }
		public int Percent
		{
			get { return Total <= 0 ? 100 : (int)(Processed * 100 / Total); }
		}
	}

	public class ByteProgressionEventArgs : EventArgs
	{
		internal ByteProgressionEventArgs(AbstractFile currentItem, ByteProgressionInfo allFilesBytes)
		{
			CurrentItem = currentItem;
			AllFilesBytes = allFilesBytes;
		}

		/// <summary>The file being copied.</summary>
		public AbstractFile CurrentItem { get; private set; }
		/// <summary>Bytes copied of all the files of the operation.</summary>
		public ByteProgressionInfo AllFilesBytes { get; private set; }
	}

	/// <summary>The events raised while a file operation runs.</summary>
	public class FileSystemEvents
	{
		public event ByteProgressionEventHandler ByteProgression;

		internal void OnByteProgression(object sender, ByteProgressionEventArgs e)
		{
			ByteProgressionEventHandler h = ByteProgression;
			if (h != null) h(sender, e);
		}
	}

	/// <summary>A folder that files can be copied into.</summary>
	public abstract class AbstractFolder
	{
		internal abstract void AddFile(AbstractFile file, FileSystemEvents events, bool replaceExisting);
	}

	public abstract class AbstractFile
	{
		/// <summary>The file's name, without its folder.</summary>
		public abstract string Name { get; }
		public abstract bool Exists { get; }
		internal abstract DateTime LastWriteTime { get; }
		internal abstract Stream OpenRead();
		/// <summary>Opens the existing file for reading and writing.</summary>
		internal abstract Stream OpenReadWrite();

		/// <summary>Copies this file into the folder; events (may be null) gets the progress. userData is not used.</summary>
		public void CopyTo(FileSystemEvents events, object userData, AbstractFolder destination, bool replaceExisting)
		{
			destination.AddFile(this, events, replaceExisting);
		}
	}

	/// <summary>A file on disk, by its path as given.</summary>
	public class DiskFile : AbstractFile
	{
		private readonly string path;

		public DiskFile(string path) { this.path = path; }

		public override string Name
		{
			get { return path.Substring(path.LastIndexOfAny(new char[] { '/', '\\' }) + 1); }
		}

		public override bool Exists
		{
			get { return File.Exists(path); }
		}

		internal override DateTime LastWriteTime
		{
			get { return File.GetLastWriteTime(path); }
		}

		/// <summary>Creates the file empty.</summary>
		public void Create()
		{
			File.Create(path).Dispose();
		}

		internal override Stream OpenRead()
		{
			return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
		}

		internal override Stream OpenReadWrite()
		{
			return new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
		}
	}
}

namespace Xceed.Zip
{
	using Xceed.Compression;
	using Xceed.FileSystem;

	public static class Licenser
	{
		/// <summary>Kept only; the stand-in needs no key.</summary>
		public static string LicenseKey { get; set; }
	}

	public class ZipEvents : FileSystemEvents
	{
	}

	/// <summary>A zip archive kept in a file; every copy into it updates the file and closes it again.</summary>
	public class ZipArchive : AbstractFolder
	{
		private const int BufferSize = 81920;
		private readonly AbstractFile zipFile;

		public ZipArchive(AbstractFile zipFile) { this.zipFile = zipFile; }

		public CompressionMethod DefaultCompressionMethod { get; set; }

		/// <summary>The program sets it empty: the entries are not encrypted.</summary>
		public string DefaultEncryptionPassword { get; set; }

		/// <summary>The archive is always written as one file.</summary>
		public bool AllowSpanning { get; set; }

		internal override void AddFile(AbstractFile file, FileSystemEvents events, bool replaceExisting)
		{
			using (Stream archiveStream = zipFile.OpenReadWrite())
			using (System.IO.Compression.ZipArchive archive = new System.IO.Compression.ZipArchive(archiveStream, ZipArchiveMode.Update))
			using (Stream source = file.OpenRead())
			{
				ZipArchiveEntry old = archive.GetEntry(file.Name);
				if (old != null)
				{
					if (!replaceExisting) throw new IOException("The archive already holds " + file.Name + ".");
					old.Delete();
				}
				ZipArchiveEntry entry = archive.CreateEntry(file.Name, CompressionLevel.Optimal);
				entry.LastWriteTime = file.LastWriteTime;
				long total = source.Length, done = 0;
				byte[] buffer = new byte[BufferSize];
				using (Stream target = entry.Open())
				{
					int n;
					do
					{
						n = source.Read(buffer, 0, buffer.Length);
						target.Write(buffer, 0, n);
						done += n;
						if (events != null && (n > 0 || total == 0))
							events.OnByteProgression(this, new ByteProgressionEventArgs(file, new ByteProgressionInfo(done, total)));
					} while (n > 0);
				}
			}
		}
	}
}
