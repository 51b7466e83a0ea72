using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace IxroFen
{
	/// <summary>
	/// Connector for version 5.5: logs on through frmABW55 to the SQL Server database of a
	/// configured data source with the user's own login. LogOn, InitTable and GetNextRow are ABW's.
	/// </summary>
	public class ABW55 : ABW
	{
		private string Password="";
		private bool Located=false;

		public ABW55(smGrid _smProgress)
		{
			smProgress=_smProgress;
		}

		/// <summary>
		/// Shows the logon dialog with the saved server, database and user. On OK these are saved
		/// in the settings; the password is kept only in memory for this instance.
		/// </summary>
		public new bool SetDatabaseLocation()
		{
			bool Ok=false;
			frmABW55 frm=new frmABW55(Global.ABW55sqlserver, Global.ABW55database, Global.ABW55username);
			if(frm.ShowDialog()==DialogResult.OK)
			{
				Global.ABW55sqlserver=frm.SelectedDbServer.Text.Trim();
				Global.ABW55database=frm.SelectedDbName.Text.Trim();
				Global.ABW55username=frm.txtLoginName.Text.Trim();
				Password=frm.txtPassword.Text;
				Global.SaveSettings();
				Located=true;
				Ok=true;
			}
			frm.Close();
			return Ok;
		}

		/// <summary>
		/// Asks for the logon first if it has not been given yet; returns null when it is
		/// cancelled or the connection fails.
		/// </summary>
		public new DataTable GetAdministrations()
		{
			if(!Located && !SetDatabaseLocation())
			{
				return null;
			}

			U4_AccountAnalyser.U4_SqlConnector sqlCon=new U4_AccountAnalyser.U4_SqlConnector();
			sqlCon.AllowManualLogin=true;
			conSQL=sqlCon.OpenConnection(Global.ABW55sqlserver, Global.ABW55database, Global.ABW55username, Password);
			if(conSQL.State!=ConnectionState.Open)
			{
				return null;
			}

			string strSQL=@"SELECT Client as AdminNr, Client as dbname, Client_name as name FROM acrclient ORDER BY client";

			DataTable dt=new DataTable();
			try
			{
				SqlDataAdapter adp=new SqlDataAdapter(strSQL, conSQL);
				adp.Fill(dt);
			}
			catch(SqlException e)
			{
				Global.MsgBox("10046", e.Message);
				return null;
			}
			return dt;
		}
	}
}
