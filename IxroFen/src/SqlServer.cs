/*
 * Wraps entries of the SERVER_INFO_101 type in a struct that exposes only their Name. It also
 * provides a non-generic enumerator over an array of them, which starts before the first element,
 * stops at the end and throws when Current is read outside the array.
 */
using System;
using System.ComponentModel;
using System.Collections;

namespace IxroFen
{
	/// <summary>
	/// Structure for the list of database Servers.
	/// </summary>
	public struct SqlServer
	{
		private SQLEnum.SERVER_INFO_101 _serverinfo;

		internal SqlServer(SQLEnum.SERVER_INFO_101 info)
		{
			_serverinfo = info;
		}

		public string Name
		{
			get
			{
				return _serverinfo.Name;
			}
		}
	}

	/// <summary>
	/// Enumerator over a list of database servers.
	/// </summary>
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public class ServerEnumerator : IEnumerator
	{
		SqlServer [] g_Servers;
		int Index;

		internal ServerEnumerator(SqlServer [] Servers)
		{
			g_Servers = Servers;
			Index = -1;
		}
		public void Reset(){Index = -1;}

		public object Current
		{
			get
			{
				// Reading Current before the first MoveNext or after the last one throws.
				if (Index < 0 || Index == g_Servers.Length)
				{
					throw new System.InvalidOperationException();
				}
				return g_Servers[Index];
			}
		}

		public bool MoveNext()
		{
			if (g_Servers == null)
			{
				return false;
			}
			// The index never passes Length: with two servers MoveNext returns true, true, then
			// false on every later call.
			if (Index < g_Servers.Length)
			{
				Index ++;
			}
			return Index == g_Servers.Length? false:true;
		}
	}
}
