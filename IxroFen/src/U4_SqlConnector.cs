using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using IxroFen;

namespace U4_AccountAnalyser
{
	/// <summary>
	/// Opens a connection to one database on a SQL Server. The returned connection is never null:
	/// callers test its State. On a failed logon the error is shown (ShowError) and, with
	/// AllowManualLogin, the user is asked for a login name and password and the logon is tried
	/// again until it succeeds or the user cancels. UID and PWD hold the credentials last tried.
	/// </summary>
	public class U4_SqlConnector
	{
		public bool AllowManualLogin = false;
		public bool AllowSavePassword = false;
		public bool ShowError = true;
		/// <summary>True after a successful logon when the caller allows the password to be saved.</summary>
		public bool SavePassword = false;
		public string UID = "";
		public string PWD = "";

		public SqlConnection OpenConnection(string Server, string Database, string Uid, string Pwd)
		{
			UID = Uid;
			PWD = Pwd;
			SavePassword = false;
			SqlConnection con = new SqlConnection();
			while (true)
			{
				try
				{
					SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder();
					csb.DataSource = Server;
					csb.InitialCatalog = Database;
					csb.UserID = UID;
					csb.Password = PWD;
					con.ConnectionString = csb.ConnectionString;
					con.Open();
					Global.LogFileWrite("  - Verbonden met SQL server " + Server + ", database " + Database + " als " + UID);
					SavePassword = AllowSavePassword;
					return con;
				}
				catch (System.Exception ex)
				{
					Global.LogFileWrite("  - Verbinding met SQL server " + Server + ", database " + Database + " als " + UID + " mislukt: " + ex.Message);
					if (ShowError)
					{
						Global.MsgBox("10188", ex.Message);
					}
					if (!AllowManualLogin)
					{
						return con;
					}
					frmLogin frm = new frmLogin(UID, PWD);
					DialogResult dr = frm.ShowDialog();
					string login = frm.txtLoginName.Text;
					string password = frm.txtPassword.Text;
					frm.Close();
					frm.Dispose();
					if (dr != DialogResult.OK)
					{
						Global.LogFileWrite("Handmatig inloggen ge-annuleerd");
						return con;
					}
					UID = login;
					PWD = password;
				}
			}
		}
	}
}
