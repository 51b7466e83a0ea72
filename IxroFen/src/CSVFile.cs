/*
 * Reads a semicolon-separated text file: OpenFile turns the first line into column names, and
 * GetNextRow returns each later line in one reused, detached row, with surrounding quotes removed,
 * and null at end of file.
 */
using System;
using System.Data;
using System.IO;

namespace IxroFen
{
	/// <summary>
	/// CSVFile read-only class.
	/// Use the .net streamreader class to open a csv file end return a datatable.
	/// 
	/// NB.: CSVfile are always semicolon-separated NOT comma-separated.
	/// 
	/// </summary>
	public class CSVFile
	{

		private StreamReader	sr;
		private DataTable		dtTable = null;
		private DataRow			drRow = null;

		public CSVFile()
		{

		}

		public bool OpenFile(string CSVfile)
		{

			CloseFile();

			if (!File.Exists(CSVfile)) 
				return false; 

			sr = File.OpenText(CSVfile);
		
			string aLine = sr.ReadLine();
		
			if (aLine == null)
				return false;

			// Add columns
			try
			{

				dtTable = new DataTable();

				string []aFields = aLine.Split(';');

				// Stops before the last split element, so a header "A;B;" gives columns A and B.
				for (int i = aFields.GetLowerBound(0) ; i < aFields.GetUpperBound(0) ; i++)
				{

					string aField = RemoveQuotes(aFields[i]);

					dtTable.Columns.Add(aField);

				}

				drRow = dtTable.NewRow();

				return true;

			}
			catch
			{

				return false;

			}


		}

		public void CloseFile()
		{

			try 
			{

				dtTable = null;
				drRow = null;
			
				sr.Close();

			}
			catch{}

		}

		public DataRow GetNextRow()
		{
			

			string aLine = sr.ReadLine();
		
			if (aLine == null)
				return null;

			string []aFields = aLine.Split(';');

			// Clears the row first so fields missing from a short line read as DBNull; extra
			// fields are ignored.
			for (int i = 0 ; i < dtTable.Columns.Count ; i++)
				drRow[i] = DBNull.Value;

			for (int i = aFields.GetLowerBound(0) ; i < aFields.GetUpperBound(0) && i < dtTable.Columns.Count ; i++)
			{

				string aField = RemoveQuotes(aFields[i]);

				drRow[i] = aField;

			}

			return drRow;

		}

		private string RemoveQuotes(string txt)
		{

			if (txt == "")
				return txt ;

			// Drops the first and last characters whenever the first is a quote.
			if ( txt.Substring(0,1) == "\"")
				txt = txt.Substring(1 ,txt.Length - 2);

			return txt;

		}

	}
}
