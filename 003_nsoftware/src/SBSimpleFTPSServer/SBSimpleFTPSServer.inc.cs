/*
 * Runs a background listener that accepts incoming connections on a bound server socket and passes
 * each new socket to a subscriber, who may keep it or reject it. Sockets that are rejected, or
 * that arrive when no one has subscribed, are closed and freed at once. When the loop stops, the
 * listening socket is closed, the owning server is told its bound address and port, and then
 * OnClose fires. A MetaClass gives a factory for creating the thread from type information. Shared
 * message strings, transfer direction codes and a process-wide flag live in __Global.
 */
using System;
using System.Security.Cryptography;
using System.Threading;

using SBX509;
using SBPEM;
using System.Collections.Generic;
using SBCustomCertStorage;
using SBConfigurationStorage;
using SBByteArrayStorageHelpers;
using SBLDAPUtils;
using SBx509Utils;
using SBCertificateSelection;
using SBUtilsCore;
using SBRevocationCommon;
using SBHashEvidenceRecord;
using SBPOP3Client;
using SBASN1Parser;
using SBPKCS7;
using SBPKCS8;
using SBTimestamping;
using SBLogger;
using SBSMIMEMessaging;
using SBPublicKeyCryptography;
using SBMIME;
using SBCMSSigner;
using SBPDF;
using SBCertRevocationHandling;
using SBEnhancedCertRevocationHandling;
using SBSSHUtils;
using System.Xml.Linq;

namespace SBSimpleFTPSServer
{
    /// <summary>
    /// Execute reads FSocket, so Socket must be assigned to a bound, listening socket before the
    /// thread runs. The owner passed to the constructor receives the stopped notice.
    /// </summary>
    public class TElSimpleFTPSServerListeningThread : SBThreading.TElThread
    {

        public override SBThreading.TElThread.MetaClass GetMetaClass()
        {
            return TElSimpleFTPSServerListeningThread.MetaClass.Instance;
        }
        /// <summary>
        /// Factory that matches the SBThreading metaclass pattern, so code that holds only the
        /// metaclass can create this thread type. The single Instance is built in the static
        /// constructor.
        /// </summary>
        public new class MetaClass : SBThreading.TElThread.MetaClass
        {
            public static readonly MetaClass Instance;

            protected internal MetaClass () : base()
            {
            }

            public override System.Type ActualType ()
            {
                return typeof(TElSimpleFTPSServerListeningThread);
            }

            public override object @new (bool CreateSuspended)
            {
                return new TElSimpleFTPSServerListeningThread(CreateSuspended);
            }

            /// <summary>
            /// Builds the thread through the owner constructor, which creates it suspended so the
            /// Socket and events can be set before it starts.
            /// </summary>
            public virtual object CreateForOwner (TElSimpleFTPSServer Owner)
            {
                return new TElSimpleFTPSServerListeningThread(Owner);
            }
            static MetaClass ()
            {
                Instance = new MetaClass();
            }
        }

        protected internal bool FDisposed;
        protected internal SBSocket.TElSocket FSocket;
        protected internal TElSimpleFTPSServer FOwner;
        protected internal TSBSimpleFTPSListenerNewConnectionEvent FOnNewConnection;
        protected internal SBTypes.TNotifyEvent FOnClose;

        /// <summary>
        /// Holds the socket currently being accepted between the loop and RaiseNewConnection. It is
        /// reset to null at the start of every pass so an old socket is never reported again.
        /// </summary>
        protected internal SBSocket.TElSocket FNewSocket;
        /// <summary>
        /// Set to false before each handler call. The handler sets it through its ref argument, and
        /// the loop reads it afterwards.
        /// </summary>
        protected internal bool FReject;

        /// <summary>
        /// Loops until Terminated is set. Each pass tries one Accept call and then sleeps 1 ms, so
        /// a stop request is noticed within about one pass.
        /// </summary>
        protected internal override void Execute ()
        {
            try
            {
                try
                {
                    while (!(Terminated))
                    {
                        FNewSocket = null;

                        try
                        {
                            FSocket.Accept(1, ref FNewSocket);
                        }
                        catch (Exception E)
                        {
                            // When the default handler returns true the exception is rethrown and
                            // ends the loop through the finally blocks. Otherwise the accept is
                            // treated as having produced no socket.
                            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                            {
                                throw;
                            }

                            FNewSocket = null;
                        }

                        if (!(FNewSocket == null))
                        {
                            FReject = false;

                            if (FOnNewConnection != null)
                            {
                                RaiseNewConnection();
                            }
                            else
                            {
                                // With no subscriber there is nobody to take ownership of the
                                // socket, so it is rejected and closed.
                                FReject = true;
                            }

                            try
                            {
                                // A kept socket is left open here. From this point the handler
                                // owns it, and FNewSocket is overwritten on the next pass.
                                if (FReject)
                                {
                                    FNewSocket.Close(true);
                                    object __tmpFNewSocket1 = FNewSocket;
                                    SBUtils.__Global.FreeAndNil(ref __tmpFNewSocket1);
                                    FNewSocket = (SBSocket.TElSocket)(__tmpFNewSocket1);
                                }
                            }
                            catch (Exception E)
                            {
                                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                                {
                                    throw;
                                }
                            }
                        }

                        System.Threading.Thread.Sleep(1);
                    }
                }
                finally
                {
                    // Runs whether the loop ends normally or by an exception, so the owner is
                    // always told that listening stopped before any outer rethrow.
                    FSocket.Close(true);
                    FOwner.HandleListeningStopped(this, FSocket.BoundAddress, FSocket.BoundPort);
                }
            }
            catch (Exception E)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                {
                    throw;
                }
            }
            finally
            {
                // OnClose fires last, after the owner notice, including when an exception from the
                // loop is rethrown.
                if (FOnClose != null)
                {
                    FOnClose(this);
                }
            }
        }
        /// <summary>
        /// FDisposed makes a second call do nothing. The listening socket is freed only when
        /// Disposing is true.
        /// </summary>
        protected internal virtual void Dispose (bool Disposing)
        {
            if (!(FDisposed))
            {
                try
                {
                    if (Disposing)
                    {
                        object __tmpFSocket1 = FSocket;
                        SBUtils.__Global.FreeAndNil(ref __tmpFSocket1);
                        FSocket = (SBSocket.TElSocket)(__tmpFSocket1);

                        System.GC.SuppressFinalize(this);
                    }

                    FDisposed = true;
                }
                finally
                {
                }
            }
        }

        /// <summary>
        /// Delegates to the owner constructor with a null owner, which passes true to the base
        /// class, so the thread starts out suspended.
        /// </summary>
        public TElSimpleFTPSServerListeningThread (bool CreateSuspended) : this((TElSimpleFTPSServer)null)
        {
        }

        public TElSimpleFTPSServerListeningThread (TElSimpleFTPSServer Owner) : base(true)
        {
            FDisposed = false;
            FOwner = Owner;
            FOnNewConnection = null;
            FOnClose = null;
        }

        public SBSocket.TElSocket Socket
        {
            get
            {
                return FSocket;
            }

            set
            {
                FSocket = value;
            }
        }
        public event TSBSimpleFTPSListenerNewConnectionEvent OnNewConnection
    {
            add {
                FOnNewConnection = (TSBSimpleFTPSListenerNewConnectionEvent)System.Delegate.Combine(FOnNewConnection, value);
            }
            remove {
                FOnNewConnection = (TSBSimpleFTPSListenerNewConnectionEvent)System.Delegate.Remove(FOnNewConnection, value);
        }
    }
        public event SBTypes.TNotifyEvent OnClose
    {
            add {
                FOnClose = (SBTypes.TNotifyEvent)System.Delegate.Combine(FOnClose, value);
            }
            remove {
                FOnClose = (SBTypes.TNotifyEvent)System.Delegate.Remove(FOnClose, value);
        }
    }

        /// <summary>
        /// The handler receives the listener, the accepted socket and the reject flag by reference.
        /// Setting the flag to true makes Execute close and free the socket.
        /// </summary>
        internal void RaiseNewConnection()
        {
            if (FOnNewConnection != null)
            {
                FOnNewConnection(this, FNewSocket, ref FReject);
        }
    }
    }

    public class __Global
{
        /// <summary> Server is not opened </summary>
        public const string SServerIsNotOpened = "Server is not opened";

        /// <summary> Failed to bind server socket </summary>
        public const string SFailedToBindServerSocket = "Failed to bind server socket";

        /// <summary> Failed to listen on server socket </summary>
        public const string SFailedToListenOnServerSocket = "Failed to listen on server socket";

        /// <summary> Operation is not supported </summary>
        public const string SOperationNotSupported = "Operation is not supported";

        /// <summary> Control channel transfer error </summary>
        public const string SControlChannelTransferError = "Control channel transfer error";

        /// <summary> Data channel transfer error </summary>
        public const string SDataChannelTransferError = "Data channel transfer error";

        /// <summary> Read operation failed due to error %d </summary>
        public const string SReadFailed = "Read operation failed due to error %d";

        /// <summary> Write operation failed due to error %d </summary>
        public const string SWriteFailed = "Write operation failed due to error %d";

        /// <summary> Close operation failed due to error %d </summary>
        public const string SCloseFailed = "Close operation failed due to error %d";

        /// <summary> Wrong connection ID </summary>
        public const string SWrongConnectionId = "Wrong connection ID";

        /// <summary> Certificate validation handler is not assigned. Please handle the OnCertificateValidate event and implement proper certificate validation code there. </summary>
        public const string SUnassignedValidationHandler = "Certificate validation handler is not assigned. Please handle the OnCertificateValidate event and implement proper certificate validation code there.";


        /// <summary>
        /// Transfer direction codes: 0 unknown, 1 download, 2 upload.
        /// </summary>
        public const int froUnknown = 0;

        public const int froDownload = 1;

        public const int froUpload = 2;


        /// <summary>
        /// Static and writable, so one change affects every reader in the process. Its default is
        /// true.
        /// </summary>
        public static bool G_FTPQuickListeningSocketDisposal = true;       
    }   
}
