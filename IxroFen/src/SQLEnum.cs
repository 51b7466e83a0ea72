using System;
using System.Runtime.InteropServices;

namespace IxroFen
{
	/// <summary>
	/// The server information that SqlServer wraps: one entry of a server list at level 101.
	/// </summary>
	internal class SQLEnum
	{
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		internal struct SERVER_INFO_101
		{
			public int PlatformId;
			[MarshalAs(UnmanagedType.LPWStr)] public string Name;
			public int VersionMajor;
			public int VersionMinor;
			public int Type;
			[MarshalAs(UnmanagedType.LPWStr)] public string Comment;
		}
	}
}
