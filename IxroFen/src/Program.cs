using System;
using System.Windows.Forms;

namespace IxroFen
{
	/// <summary>
	/// Starts the wizard with the command-line arguments (language=XX, keepworkfiles).
	/// </summary>
	public class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			Application.Run(new frmConnector(args));
		}
	}
}
