using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Invoke
{
	// Calls the COBOL runtime DLL through its C interface: acu_initv starts the runtime, acu_cobol
	// calls a program with its arguments passed by reference, acu_shutdown stops it. Every method
	// returns 0 on success and nonzero on failure, as the callers check.
	public partial class Cobol
	{
		// Size of the data buffer handed to the program: its reply overwrites it in place.
		private const int DataLength = 4096;

		private long mInitFP;
		private long mExitFP;
		private long mExecFP;

		[StructLayout(LayoutKind.Sequential)]
		private struct Argument
		{
			public IntPtr a_address;
			public int a_length;
		}

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int InitProc(int argc, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr)] string[] argv);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void ExitProc(int waitForUser);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int ExecProc([MarshalAs(UnmanagedType.LPStr)] string name, int numArgs, [In] Argument[] args);

		public unsafe int Load(string dll)
		{
			try
			{
				fixed (char *p = dll)
				{
					this.mModule = Module.LoadLibraryW((ushort *)p);
				}
				if (this.mModule == null)
					return -1;
				this.mInitFP = (long)Module.GetProcAddress(this.mModule, "acu_initv");
				this.mExitFP = (long)Module.GetProcAddress(this.mModule, "acu_shutdown");
				this.mExecFP = (long)Module.GetProcAddress(this.mModule, "acu_cobol");
			}
			catch (Exception)
			{
				// No loader for Windows DLLs here (kernel32 missing): the runtime is not there.
				return -1;
			}
			if (this.mInitFP == 0 || this.mExitFP == 0 || this.mExecFP == 0)
			{
				this.Free();
				return -1;
			}
			return 0;
		}

		public int Init(string args)
		{
			if (this.mInitFP == 0)
				return -1;
			// argv[0] is the program name; the rest is the option and its value, which may hold spaces.
			string[] parts = args.Split(new char[] { ' ' }, 2);
			string[] argv = new string[parts.Length + 1];
			argv[0] = "wrun32";
			parts.CopyTo(argv, 1);
			InitProc init = (InitProc)Marshal.GetDelegateForFunctionPointer(new IntPtr(this.mInitFP), typeof(InitProc));
			return init(argv.Length, argv);
		}

		public int Execute(string program, ref string status, ref string functionId, ref string data)
		{
			if (this.mExecFP == 0)
				return -1;
			string[] values = { status, functionId, data };
			int[] lengths = { status.Length, functionId.Length, DataLength };
			Argument[] args = new Argument[values.Length];
			try
			{
				for (int i = 0; i < args.Length; i++)
				{
					byte[] bytes = Encoding.Default.GetBytes(values[i].PadRight(lengths[i]).Substring(0, lengths[i]));
					args[i].a_address = Marshal.AllocHGlobal(bytes.Length);
					args[i].a_length = bytes.Length;
					Marshal.Copy(bytes, 0, args[i].a_address, bytes.Length);
				}
				ExecProc exec = (ExecProc)Marshal.GetDelegateForFunctionPointer(new IntPtr(this.mExecFP), typeof(ExecProc));
				int result = exec(program, args.Length, args);
				for (int i = 0; i < args.Length; i++)
				{
					byte[] bytes = new byte[args[i].a_length];
					Marshal.Copy(args[i].a_address, bytes, 0, bytes.Length);
					values[i] = Encoding.Default.GetString(bytes);
				}
				status = values[0];
				functionId = values[1];
				data = values[2];
				return result;
			}
			finally
			{
				foreach (Argument arg in args)
					if (arg.a_address != IntPtr.Zero)
						Marshal.FreeHGlobal(arg.a_address);
			}
		}

		public void Exit()
		{
			if (this.mExitFP == 0)
				return;
			ExitProc exit = (ExitProc)Marshal.GetDelegateForFunctionPointer(new IntPtr(this.mExitFP), typeof(ExitProc));
			exit(0);
		}
	}
}
