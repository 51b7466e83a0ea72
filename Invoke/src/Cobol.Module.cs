/*
 * Holds a handle to a loaded native library and three entry values taken from it, and declares the
 * kernel32 and oleaut32 imports for loading and freeing libraries, looking up symbols and
 * allocating strings. The constructor starts with no module and zeroed entries. Free releases the
 * library and resets them, so a second Free does nothing.
 */
using System.Runtime.InteropServices;
using System.Security;
using System.Runtime.CompilerServices;
using System.CodeDom.Compiler;

namespace Invoke
{
	public partial class Cobol
	{
		/// <summary>
		/// Null means no library is loaded, and Free checks this before releasing anything.
		/// </summary>
		private unsafe HINSTANCE__ *mModule;
		public unsafe Cobol()
		{
			this.mModule = null;
			this.mInitFP = 0;
			this.mExitFP = 0;
			this.mExecFP = 0;
		}
		public unsafe void Free()
		{
			if (this.mModule != null)
			{
				Module.FreeLibrary(this.mModule);
				// Clearing the handle and entries right after FreeLibrary keeps addresses from the
				// unloaded library from being reused.
				this.mModule = null;
				this.mInitFP = 0;
				this.mExitFP = 0;
				this.mExecFP = 0;
			}
		}
	}
}
internal class Module
{
	[DllImport("kernel32.dll"), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
	public static unsafe extern HINSTANCE__ * LoadLibraryW(ushort *p0);
	[DllImport("kernel32.dll"), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
	public static unsafe extern int FreeLibrary(HINSTANCE__ *p0);
	[DllImport("oleaut32.dll"), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
	public static unsafe extern void SysFreeString(ushort *p0);
	[DllImport("oleaut32.dll"), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
	public static unsafe extern ushort *SysAllocString(ushort *p0);
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
	public static unsafe extern int h(void *p0, uint p1, void *p2);
	/// <summary>
	/// CharSet.Ansi marshals the symbol name as a narrow string, which is the only form
	/// GetProcAddress accepts.
	/// </summary>
	[DllImport("kernel32.dll", CharSet = CharSet.Ansi, ExactSpelling = true), SuppressUnmanagedCodeSecurity]
	public static unsafe extern void *GetProcAddress(HINSTANCE__ *p0, string p1);
}
