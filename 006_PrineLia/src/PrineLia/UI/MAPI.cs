/*
 * Builds a Simple MAPI message from the collected recipients and attachments and hands it to
 * MAPISendMail with the dialog flag, so the mail program shows the message for the user to finish.
 * The lists are copied into unmanaged arrays of MAPI structures that the message points to. A
 * finally block then frees each element's marshalled strings and each array, whether or not the
 * call succeeded. Nothing clears the lists, so a second call sends the same recipients and files
 * again.
 */
namespace PrineLia.UI
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Opens the user's mail program with a new message (recipients, subject, body and attached
    /// files) through Simple MAPI, for the support e-mail.
    /// </summary>
    public class MAPI
    {
        /// <summary>
        /// MAPI_LOGON_UI lets MAPI ask for a logon; MAPI_DIALOG shows the message to the user
        /// instead of sending it at once.
        /// </summary>
        private const int MAPI_LOGON_UI = 0x00000001;
        private const int MAPI_DIALOG = 0x00000008;
        /// <summary>
        /// Recipient class of the To line.
        /// </summary>
        private const int MAPI_TO = 1;
        private const int SUCCESS_SUCCESS = 0;
        private const int MAPI_USER_ABORT = 1;

        private readonly List<string> recipientsTo = new List<string>();
        private readonly List<string> attachments = new List<string>();

        public void AddRecipientTo(string EmailAddress)
        {
            if (!string.IsNullOrWhiteSpace(EmailAddress))
            {
                recipientsTo.Add(EmailAddress);
            }
        }

        /// <summary>
        /// Files that do not exist are skipped.
        /// </summary>
        public void AddAttachment(string FilePath)
        {
            if (!string.IsNullOrWhiteSpace(FilePath) && File.Exists(FilePath))
            {
                attachments.Add(FilePath);
            }
        }

        /// <summary>
        /// Shows the new message to the user; returns the MAPI result (0 success, 1 cancelled by
        /// the user).
        /// </summary>
        public int SendMailPopup(string Subject, string Body)
        {
            MapiMessage message = new MapiMessage();
            message.subject = Subject;
            message.noteText = Body;

            // The out parameters set recipCount and fileCount to the array lengths; an empty list
            // gives a zero pointer and a count of 0.
            IntPtr recipients = AllocRecipients(out message.recipCount);
            IntPtr files = AllocAttachments(out message.fileCount);
            message.recips = recipients;
            message.files = files;
            try
            {
                // No session and no parent window handle are passed.
                int result = MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
                // A user cancel is returned as 1; any other nonzero code becomes an exception
                // after the finally block frees the arrays.
                if (result != SUCCESS_SUCCESS && result != MAPI_USER_ABORT)
                {
                    throw new InvalidOperationException("MAPISendMail failed with error " + result);
                }
                return result;
            }
            finally
            {
                // Frees with the list counts, the same counts the arrays were built with.
                Free(recipients, recipientsTo.Count, typeof(MapiRecipDesc));
                Free(files, attachments.Count, typeof(MapiFileDesc));
            }
        }

        private IntPtr AllocRecipients(out int Count)
        {
            Count = recipientsTo.Count;
            if (Count == 0)
            {
                return IntPtr.Zero;
            }
            int size = Marshal.SizeOf(typeof(MapiRecipDesc));
            // One contiguous block; element i starts at block + i * size, so element 2 starts at
            // block + 2 * size.
            IntPtr block = Marshal.AllocHGlobal(Count * size);
            for (int i = 0; i < Count; i++)
            {
                MapiRecipDesc recipient = new MapiRecipDesc();
                recipient.recipClass = MAPI_TO;
                recipient.name = recipientsTo[i];
                // Name holds the bare address; the address field carries it behind the SMTP
                // address type.
                recipient.address = "SMTP:" + recipientsTo[i];
                // False because the block is fresh memory with no earlier structure whose strings
                // would need freeing.
                Marshal.StructureToPtr(recipient, new IntPtr(block.ToInt64() + i * size), false);
            }
            return block;
        }

        private IntPtr AllocAttachments(out int Count)
        {
            Count = attachments.Count;
            if (Count == 0)
            {
                return IntPtr.Zero;
            }
            int size = Marshal.SizeOf(typeof(MapiFileDesc));
            IntPtr block = Marshal.AllocHGlobal(Count * size);
            for (int i = 0; i < Count; i++)
            {
                MapiFileDesc file = new MapiFileDesc();
                // Position -1 means the attachment is not placed at a point in the body text.
                file.position = -1;
                file.path = attachments[i];
                // The name shown for the attachment is the file name without its folder.
                file.name = Path.GetFileName(attachments[i]);
                Marshal.StructureToPtr(file, new IntPtr(block.ToInt64() + i * size), false);
            }
            return block;
        }

        private static void Free(IntPtr Block, int Count, Type StructType)
        {
            if (Block == IntPtr.Zero)
            {
                return;
            }
            int size = Marshal.SizeOf(StructType);
            for (int i = 0; i < Count; i++)
            {
                // Frees the strings StructureToPtr allocated inside each element; FreeHGlobal
                // alone would leave them allocated.
                Marshal.DestroyStructure(new IntPtr(Block.ToInt64() + i * size), StructType);
            }
            Marshal.FreeHGlobal(Block);
        }

        /// <summary>
        /// Ansi marshalling sends the strings in the system's ANSI code page.
        /// </summary>
        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr Session, IntPtr UIParam, MapiMessage Message, int Flags, int Reserved);

        /// <summary>
        /// Field order and types must match the native MAPI message structure; fields not set here
        /// stay zero or null.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiRecipDesc
        {
            public int reserved;
            public int recipClass;
            public string name;
            public string address;
            public int eIDSize;
            public IntPtr entryID;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc
        {
            public int reserved;
            public int flags;
            public int position;
            public string path;
            public string name;
            public IntPtr type;
        }
    }
}
