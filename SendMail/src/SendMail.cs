/*
 * Loads MAPI32.DLL at run time, looks up MAPISendMail and calls it through a delegate. The message
 * is built from managed structures, and the recipient and attachment descriptors are copied into
 * unmanaged memory. The call itself marshals the message. On every path, early returns and
 * exceptions included, the finally block frees both descriptors and unloads the library.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace SendMail
{
    // Hands the mail to the system's mail client through Simple MAPI (MAPI32.DLL), which shows
    // it for the user to send. Returns 0 when sent, else the MAPI error (1: cancelled by the user).
    public partial class SendMail
    {
        private const int MAPI_E_FAILURE = 2;
        private const uint MAPI_TO = 1;
        private const uint MAPI_LOGON_UI = 0x1;
        private const uint MAPI_DIALOG = 0x8;
        private const uint SEM_FAILCRITICALERRORS = 0x1;
        private const uint SEM_NOOPENFILEERRORBOX = 0x8000;

        /// <summary>
        /// Field order, widths and ANSI strings follow the Simple MAPI C layouts, because these
        /// structures are copied field by field into native memory. Reordering one field shifts
        /// every later one.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiMessage
        {
            public uint ulReserved;
            public string lpszSubject;
            public string lpszNoteText;
            public string lpszMessageType;
            public string lpszDateReceived;
            public string lpszConversationID;
            public uint flFlags;
            public IntPtr lpOriginator;
            public uint nRecipCount;
            public IntPtr lpRecips;
            public uint nFileCount;
            public IntPtr lpFiles;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiRecipDesc
        {
            public uint ulReserved;
            public uint ulRecipClass;
            public string lpszName;
            public string lpszAddress;
            public uint ulEIDSize;
            public IntPtr lpEntryID;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiFileDesc
        {
            public uint ulReserved;
            public uint flFlags;
            public uint nPosition;
            public string lpszPathName;
            public string lpszFileName;
            public IntPtr lpFileType;
        }

        /// <summary>
        /// StdCall matches the WINAPI convention of the exported function.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate uint MAPISendMail(IntPtr lhSession, IntPtr ulUIParam, ref MapiMessage lpMessage, uint flFlags, uint ulReserved);

        // to: "SMTP:address", or "" to let the user fill in the recipient.
        public unsafe int SendMailWithAttachment(string to, string subject, string body, string attachmentPath)
        {
            HINSTANCE__* module = null;
            IntPtr recip = IntPtr.Zero, file = IntPtr.Zero;
            try
            {
                // Suppresses the system message boxes for a missing DLL or drive, so a failed load
                // just returns null.
                uint oldMode = Module.SetErrorMode(SEM_FAILCRITICALERRORS | SEM_NOOPENFILEERRORBOX);
                // The terminator is added by hand because GetBytes writes none and LoadLibraryA
                // reads a C string. The fixed block pins the array during the call.
                fixed (byte* name = Encoding.ASCII.GetBytes("MAPI32.DLL\0"))
                {
                    module = Module.LoadLibraryA((sbyte*)name);
                }
                Module.SetErrorMode(oldMode);
                if (module == null)
                    return MAPI_E_FAILURE;
                void* proc = Module.GetProcAddress(module, "MAPISendMail");
                if (proc == null)
                    return MAPI_E_FAILURE;
                MAPISendMail send = (MAPISendMail)Marshal.GetDelegateForFunctionPointer((IntPtr)proc, typeof(MAPISendMail));

                MapiMessage message = new MapiMessage();
                message.lpszSubject = subject;
                message.lpszNoteText = body;
                // With an empty to, nRecipCount stays 0 and lpRecips stays null, so the client
                // opens with no recipient.
                if (to != "")
                {
                    MapiRecipDesc r = new MapiRecipDesc();
                    r.ulRecipClass = MAPI_TO;
                    // The display name drops the 5-character "SMTP:" prefix. Text without that
                    // prefix is used unchanged as both name and address.
                    r.lpszName = to.StartsWith("SMTP:") ? to.Substring(5) : to;
                    r.lpszAddress = to;
                    // StructureToPtr also allocates unmanaged ANSI copies of the strings, which
                    // DestroyStructure releases in the finally block.
                    recip = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MapiRecipDesc)));
                    Marshal.StructureToPtr(r, recip, false);
                    message.nRecipCount = 1;
                    message.lpRecips = recip;
                }
                MapiFileDesc f = new MapiFileDesc();
                // -1 as unsigned: the attachment gets no position inside the body text.
                f.nPosition = 0xFFFFFFFF;
                f.lpszPathName = attachmentPath;
                f.lpszFileName = Path.GetFileName(attachmentPath);
                file = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MapiFileDesc)));
                Marshal.StructureToPtr(f, file, false);
                message.nFileCount = 1;
                message.lpFiles = file;

                // MAPI_LOGON_UI lets the client ask for a logon, and MAPI_DIALOG shows the message
                // to the user instead of sending it at once. The zero session handle is passed as
                // 0.
                return (int)send(IntPtr.Zero, IntPtr.Zero, ref message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
            }
            catch (Exception)
            {
                // No Windows loader here (kernel32 missing): there is no mail client to hand to.
                return MAPI_E_FAILURE;
            }
            finally
            {
                // DestroyStructure runs before FreeHGlobal because it reads the string pointers
                // stored in the block.
                if (recip != IntPtr.Zero)
                {
                    Marshal.DestroyStructure(recip, typeof(MapiRecipDesc));
                    Marshal.FreeHGlobal(recip);
                }
                if (file != IntPtr.Zero)
                {
                    Marshal.DestroyStructure(file, typeof(MapiFileDesc));
                    Marshal.FreeHGlobal(file);
                }
                // Unloaded last, after send has returned, since the delegate points into this
                // library.
                if (module != null)
                    Module.FreeLibrary(module);
            }
        }
    }
}
