/*
 * Encrypts a file to a new file with Blowfish and no compression, using the InaCryptCompress
 * component. An empty password is replaced by a fixed built-in one. Failures in creating the
 * component or in encoding are shown to the user with the file name and error text, and false is
 * returned.
 */
using System;
using Zenrevex.InaCryptCompress;

namespace IxroFen
{
	public class EncryptFile
	{
		public EncryptFile()
		{
		}

		public bool EncodeFile(string SourceFile, string DestinationFile, string Password)
		{
			InaCryptCompress encODE;

			try
			{
				encODE = new InaCryptCompress();
			}
			catch (Zenrevex.InaCryptCompress.Exception ez)
			{
				ShowError(SourceFile, ez.Message);
				return false;
			}
			if (Password == "")
			{
				encODE.Password = "DEFAULT_PASSWORD_PLACEHOLDER";
			}
			else
			{
				encODE.Password = Password;
			}
			encODE.CryptMode = CryptMode.cryptBlowfish;
			encODE.CompressMode = CompressMode.compressNone;
			encODE.Action = Zenrevex.InaCryptCompress.Action.crypt;
			
			try
			{
				encODE.EncodeFile(SourceFile, DestinationFile);
			}
			catch (Zenrevex.InaCryptCompress.Exception ez)
			{
				ShowError(SourceFile, ez.Message);
				return false;
			}
			return true;
		}

		private void ShowError(string SourceFile,string ErrorMessage)
		{
			Global.MsgBox("10087",new string[]{SourceFile,ErrorMessage});
		}
	}
}
