/*
 * Adapts an SSH client's terminal settings to the IValueHolder interface, which uses numbered int,
 * string, bool and byte getters and setters. It also supplies a worker thread and the identifier,
 * constant and error tables for the SSH layer. SshTerminal holds the client and the terminal info
 * it reads from that client at construction. Every accessor checks its reference first and falls
 * back to 0, an empty string or false, so the accessors can still be called after disposal or when
 * there is no client. SshWorkerThread hands its run to the session's worker loop, and SshErrors
 * must have RegisterErrors called to publish its messages.
 */
using System;

namespace Core
{
    /// <summary>
    /// Slot mapping: ints 1 to 4 are columns, rows, width and height. String 1 is the client's
    /// environment text and string 3 is the terminal type. Bool 1 says whether a terminal is
    /// requested. Bytes 1 is ExtraData, which is held locally.
    /// </summary>
    public class SshTerminal : DisposableBase, IValueHolder
    {
        protected internal SBSimpleSSH.TElSimpleSSHClient FClient;
        protected internal SBSSHTerm.TElTerminalInfo FTermInfo;
        /// <summary>
        /// Kept on this object rather than on the client, so it survives DisposeManaged and is
        /// never null after construction.
        /// </summary>
        protected internal byte[] ExtraData;
        public SshTerminal(SBSimpleSSH.TElSimpleSSHClient Client) : base()
        {
            // Starts as an empty array so GetBytesValue1 returns a non-null value before any set.
            ExtraData = new byte[0];
            FClient = Client;
            // Terminal info is captured once here; later accessors use this reference rather than
            // asking the client again.
            if ((FClient != null))
            {
                FTermInfo = FClient.TerminalInfo;
            }
            else
            {
                FTermInfo = null;
            }
        }

        public override void DisposeManaged()
        {
            // Only drops the references and calls nothing on the client. Afterwards the getters
            // return their defaults and the setters do nothing.
            FClient = null;
            FTermInfo = null;
            base.DisposeManaged();
        }

        /// <summary>
        /// Returns 0 when there is no terminal info, so a zero size cannot be told apart from a
        /// missing terminal.
        /// </summary>
        public int GetIntValue1()
        {
            if ((FTermInfo != null))
            {
                return FTermInfo.Cols;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Silently ignored when there is no terminal info, for example after construction with a
        /// null client.
        /// </summary>
        public void SetIntValue1(int a)
        {
            if ((FTermInfo != null))
            {
                FTermInfo.Cols = a;
            }
        }

        public int GetIntValue2()
        {
            if ((FTermInfo != null))
            {
                return FTermInfo.Rows;
            }
            else
            {
                return 0;
            }
        }

        public void SetIntValue2(int a)
        {
            if ((FTermInfo != null))
            {
                FTermInfo.Rows = a;
            }
        }

        public int GetIntValue3()
        {
            if ((FTermInfo != null))
            {
                return FTermInfo.Width;
            }
            else
            {
                return 0;
            }
        }

        public void SetIntValue3(int a)
        {
            if ((FTermInfo != null))
            {
                FTermInfo.Width = a;
            }
        }

        public int GetIntValue4()
        {
            if ((FTermInfo != null))
            {
                return FTermInfo.Height;
            }
            else
            {
                return 0;
            }
        }

        public void SetIntValue4(int a)
        {
            if ((FTermInfo != null))
            {
                FTermInfo.Height = a;
            }
        }

        public string GetStringValue1()
        {
            if ((FClient != null))
            {
                return FClient.Environment.Text;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Writes straight through to the client's environment, so the change is seen by anyone
        /// else holding the same client.
        /// </summary>
        public void SetStringValue1(string a)
        {
            if ((FClient != null))
            {
                FClient.Environment.Text = a;
            }
        }

        public string GetStringValue2()
        {
            // Slot 2 has no backing value. The getter yields null, not the empty string used by
            // the other string fallbacks, and the setter discards its input.
            string result = default;
            return result;
        }

        public void SetStringValue2(string a)
        {
            // DO NOTHING
        }

        public string GetStringValue3()
        {
            if ((FTermInfo != null))
            {
                return FTermInfo.TerminalType;
            }
            else
            {
                return "";
            }
        }

        public void SetStringValue3(string a)
        {
            if ((FTermInfo != null))
            {
                FTermInfo.TerminalType = a;
            }
        }

        /// <summary>
        /// Without a client this is false, the same result as an explicit false request.
        /// </summary>
        public bool GetBoolValue1()
        {
            if ((FClient != null))
            {
                return FClient.RequestTerminal;
            }
            else
            {
                return false;
            }
        }

        public void SetBoolValue1(bool a)
        {
            if ((FClient != null))
            {
                FClient.RequestTerminal = a;
            }
        }

        public byte[] GetBytesValue1()
        {
            byte[] result = default;
            // Returns the stored array itself, so a caller who edits it changes ExtraData.
            result = ExtraData;
            return result;
        }

        public void SetBytesValue1(byte[] a)
        {
            // Stored through ValueUtilities.CloneBytes rather than by keeping the caller's
            // reference directly.
            ExtraData = ValueUtilities.CloneBytes(a);
        }
    }

    // Worker thread
    public class SshWorkerThread : SBThreading.TElThread
    {
        /// <summary>
        /// Singleton metaclass that reports SshWorkerThread as the actual type and builds workers
        /// bound to a given session.
        /// </summary>
        public class SshWorkerMetaClass : SBThreading.TElThread.MetaClass
        {
            public static readonly SshWorkerMetaClass Instance = new SshWorkerMetaClass();
            protected internal SshWorkerMetaClass()
            { }
            public override Type ActualType()
            {
                return typeof(SshWorkerThread);
            }
            public object CreateWorker(SshSession a)
            {
                return new SshWorkerThread(a);
            }
        }

        protected internal SshSession Session;
        /// <summary>
        /// Any exception thrown by the session loop is caught here and ends the thread without
        /// reaching the thread machinery.
        /// </summary>
        protected internal override void Execute()
        {
            try
            {
                Session.RunWorkerLoop();
            }
            catch
            {
            }
        }

        public SshWorkerThread(SshSession a) : base(true)
        {
            // The session must be set before Execute runs, because Execute dereferences it without
            // a check.
            Session = a;
        }

        public override SBThreading.TElThread.MetaClass GetMetaClass()
        {
            return SshWorkerMetaClass.Instance;
        }
    }

}


namespace SBThreading
{
    public class __Global
    {
        /// <summary>
        /// Blocks the calling thread for the given number of milliseconds.
        /// </summary>
        public static void Sleep(int Milliseconds)
        {
            System.Threading.Thread.Sleep(Milliseconds);
        }
    }
}


namespace Core
{
    public class SshIdentifiers
    {
        public const int SB_SA_ID_SSH_BASE = 1536;
        public const int SB_SA_ID_SSH_KEY = 1537;
        public const int SB_SA_ID_SSH_KEY_MANAGER = 1538;
        public const int SB_SA_ID_SSH_USER = 1539;
        public const int SB_SA_ID_SSH_USER_MANAGER = 1540;
        public const int SB_SA_ID_SSH_CLIENT = 1541;
        public const int SB_SA_ID_SSH_TUNNEL = 1542;
        public const int SB_SA_ID_SSH_LINK = 1543;
    }

    [ClassName("SSHKeyFormat")]
    public class SshKeyFormat
    {
        /// <summary>
        /// Unknown is -1 so it stays distinct from Default, which is 0.
        /// </summary>
        public const int Unknown = -1;
        public const int Default = 0;
        public const int Ssh2 = 1;
        public const int OpenSsh = 2;
        public const int Pkcs1 = 3;
        public const int Pkcs8 = 4;
        public const int Pem = 5;
        public const int Der = 6;
        public const int Pkcs12 = 7;
        public const int Putty = 8;
        public const int Sshcom = 9;
        public const int Other = 10;
    }

    [ClassName("SSHKeyType")]
    public class SshKeyType
    {
        /// <summary>
        /// Here, by contrast, Unknown is 0.
        /// </summary>
        public const int Unknown = 0;
        public const int Standard = 1;
    }

    [ClassName("ActionType")]
    public class SshActionType
    {
        public const int Open = 1;
        public const int Close = 2;
        public const int Refresh = 3;
    }

    [ClassName("SSHCloseReason")]
    public class SshCloseReason
    {
        public const int Normal = 0;
        public const int Error = 1;

    }
}

namespace Core
{
    internal class SshErrors
    {
        // Registers errors in the SBErrors classes and mapper
        public static void RegisterErrors()
        {
            // The inclusive code range 34603009 to 34603014 spans six codes, matching the six
            // messages; keep the bounds and the array in step when adding entries.
            SBErrors.__Global.RegisterErrors((string[])ErrorMessages, 34603009, 34603014);
        }
        /// <summary>
        /// Order matters: each message lines up by position with a code in the registered range.
        /// </summary>
        public static readonly string[] ErrorMessages = new string[]{
            "Failed to loaded the trusted keys",
            "Other operation is in progress",
            "Command execution failed",
            "Failed to read data from the connection",
            "Failed to write data to the connection",
            "No signing key provided",
        };
    }
}

namespace Core
{
    public class SshInfoIdentifiers
    {
        public const int SB_SA_ID_SSH_INFO = 2352;
    }
}
namespace Core
{
    public class SshSettingsIdentifiers
    {
        public const int SB_SA_ID_SSH_SETTINGS = 2368;
    }
}
namespace Core
{
    public class SshTermIdentifiers
    {
        public const int SB_SA_ID_SSH_TERM = 2384;
    }
}
