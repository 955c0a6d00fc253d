using System;
using System.Runtime.InteropServices;
using System.Security;
using System.ComponentModel;
using TlsHandshake;
using Common;
using Microsoft.Win32;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;
using System.Net;

namespace nsoftware.async.IPWorks {
/// <summary>
///   The GRPC component allows sending and receiving encoded messages over a gRPC connection.
/// </summary>
/// <remarks>
///   <para>The GRPC component is a client implementation of the gRPC over HTTP/2 protocol.  GRPC (or gRPC) is a high-performance, language-neutral, open-source, remote procedure call (RPC) framework that can run in any environment.  It is a client-server protocol in which a client may call a published procedure on a remote server.  Streaming, where the component receives multiple messages after issuing a single request to the server, is also supported.</para>
///   <para>gRPC uses Protocol Buffers for specifying the data structures and service methods, and for serializing data.  Protocol Buffers is essentially a language-neutral, efficient, extensible mechanism for serializing structured data.</para>
///   <para>To make a request, first call BeginWriteMessage to specify the message to be encoded.  Use the WriteXxx methods to encode the message.  Once complete, call EndWriteMessage to finish construction of the message.  </para>
///   <para>Next, call the Post method to make the request to the server.  Events such as Connected, Transfer, Redirect, SSLStatus, Transfer, Disconnected, Error, and Log should fire in the order shown.</para>
///   <para>After the request is completed, use the BeginReadMessage and ReadXxx methods to decode the message received from the server.  Once completed, call EndReadMessage to finish the decoding of the message.  Before each individual field is read, ReadFieldNumber can be called to determine the ID of the next field.</para>
///   <para>Another method of issuing requests is to specify the contents of the message using the MessageDataB (or MessageData) property instead of constructing the message directly.  In this case, first set the message data through one of these properties, to the raw data to be encoded as a message before making the request.  Then call EndWriteMessage to construct the message from MessageDataB (or MessageData). After making the request, MessageDataB (or MessageData) will contain the contents of the received response after calling EndReadMessage.</para>
///   <para>To send a message made up of a packed message, use BeginWritePacked in place of BeginWriteMessage.  Call WritePackedBool, WritePackedDouble, WritePackedFloat, WritePackedInt32, WritePackedInt64, WritePackedSint32, or WritePackedSint64, in place of the corresponding Write methods to encode each packed field.  End the message with EndWritePacked instead of EndWriteMessage.</para>
///   <para>Reading a packed message is similar.  Use BeginReadPacked, in place of BeginReadMessage, to start reading the packed message.  ReadPackedBool, ReadPackedDouble, ReadPackedFloat, ReadPackedInt32, ReadPackedInt64, ReadPackedSint32, and ReadPackedSint64 should be called in place of the corresponding Read methods, to read each packed field.  The number of packed fields is provided by the XCount property after BeginReadPacked  returns.  On the last packed field, EndReadPacked should be called instead of ReadXxx to ensure the wire type is correctly read from the end of the packed message, provided the expected wire type returned from BeginReadPacked was valid.  EndReadPacked may also be called when XCount is 1 instead of ReadXxx to skip reading the wire type.</para>
///   <para>The GRPC component can be customized to work against any generic gRPC server.  Please see the documentation for the Issuing a GRPC Request and Customizing the Interface sections in the help documentation for more information.</para>
/// <para>This component is an implementation of the IComponent interface and can be added to the Visual Studio Form Designer on the Components Palette tab.  After being placed on the form, any of the properties may be set at design time through the Properties Window.</para><para>The component is activated by calling any of the synchronous methods below.  It runs differently under Mono for Android than on the .NET Framework.  In particular, on Android the framework operates under asynchronous messages (similar to the Android Message Queue), while on the .NET Framework the framework runs on threads similar to many other Microsoft-related operating systems.  Please be sure to read the documentation We have provided below to understand how to write code that runs properly on each platform.</para><para><b>Mono for Android Details:</b></para><para>The majority of Mono for Android API is asynchronous, which gives your Android application a smooth feel because the main thread (or Looper thread) does not get locked up waiting for operations to complete.</para><para>In order for the synchronous methods and events in the API to function correctly on Android, they must run on a separate thread - not on the main thread.  This is necessary because the API must wait for asynchronous operations (using the Mono for Android message loop) to complete.</para><para>In order to write code that runs on both .NET and Mono for Android, it is necessary to implement calls using the API on a secondary thread using the threading capabilities of the System namespace (such as the ThreadPool or Thread classes), and make project wide conditional compilation definitions to specify which calls should run as threaded code, and which must be put into their own separate thread.</para><para><b>Event Driven Programming on Android:</b></para><para>By design, on Android you need to program in an event driven way by utilizing the Mono for Android features to set up event handlers for the various asynchronous events which take place, and write code that reacts to these events.  As each event is received it needs to be handled quickly, and returned from.  If event handlers remain "busy" or locked up for extended periods of time, the Android operating system may pop-up a dialog box to the user indicating the application is not responding, and ask if they would like to close the process.</para><para>A good practice to follow in any platform is to try and limit the amount of time spent inside each asynchronous event handler.  Rather than perform a length operation ("busy work") within the event handler, it is better to start a new thread to execute the operation, and return immediately from the event handler.</para><para>The type EventHandler is provided to help with this technique; it creates a new thread and executes the event handler code passed to it as a parameter.  Please see the documentation for EventHandler for mode details.</para><para><b>.NET Details:</b></para><para>Windows operating systems are multi-threaded, meaning that the operating system provides the ability to run a program inside separate threads, which operate independently from each other, with independent timing and event queues.</para><para>On .NET, each time an event is fired, normally the operating system allocates a new thread for the event, and that event completes on that thread.  It is also possible to start additional threads, or setup your own thread queues on .NET as needed.</para>
/// </remarks>
/// <example>
/// using System;
/// using System.Threading.Tasks;
/// using nsoftware.async.IPWorks;
/// 
/// class GRPCExample {
///  public static async Task Main(string[] args) {
///    Console.WriteLine("Example runs against a grpcbin server.  Make sure it is installed.");
///    Console.WriteLine("");
///
///    GRPC grpc = new GRPC();
///
///    grpc.OnConnected += (o, e) => {
///      Console.WriteLine("Connected: " + e.StatusCode + " " + e.Description);
///      return Task.CompletedTask;
///    };
///
///    grpc.OnConnectionStatus += (o, e) => {
///      Console.WriteLine("Connection status: " + e.ConnectionEvent + " " + e.StatusCode + " " + e.Description);
///      return Task.CompletedTask;
///    };
///
///    grpc.OnDisconnected += (o, e) => {
///      Console.WriteLine("Disconnected: " + e.StatusCode + " " + e.Description);
///      return Task.CompletedTask;
///    };
///
///    grpc.OnEndTransfer += (o, e) => {
///      Console.WriteLine("End transfer: " + e.Direction);
///      return Task.CompletedTask;
///    };
///
///    grpc.OnError += (o, e) => {
///      Console.WriteLine("Error: " + e.ErrorCode + " " + e.Description);
///      return Task.CompletedTask;
///    };
///
///    grpc.OnLog += (o, e) => {
///      Console.WriteLine("Log: " + e.LogLevel + " " + e.Message + " " + e.LogType);
///      return Task.CompletedTask;
///    };
///
///    grpc.OnMessageIn += (o, e) => {
///      Console.WriteLine("Message in: " + e.MessageLength + " " + e.Compressed);
///      return Task.CompletedTask;
///    };
///
///    grpc.OnRedirect += (o, e) => {
///      Console.WriteLine("Redirect: " + e.Location);
///      return Task.CompletedTask;
///    };
///
///    grpc.OnSSLServerAuthentication += (o, e) => {
///      e.Accept = true;
///      return Task.CompletedTask;
///    };
///
///    grpc.OnSSLStatus += (o, e) => {
///      Console.WriteLine("SSL status: " + e.Message);
///      return Task.CompletedTask;
///    };
///
///    grpc.OnStartTransfer += (o, e) => {
///      Console.WriteLine("Start transfer: " + e.Direction);
///      return Task.CompletedTask;
///    };
///
///    grpc.OnStatus += (o, e) => {
///      Console.WriteLine("Status line: " + e.HTTPVersion + " " + e.StatusCode + " " + e.Description);
///      return Task.CompletedTask;
///    };
///
///    grpc.OnTransfer += (o, e) => {
///      Console.WriteLine("Transfer: " + e.Direction + " " + e.BytesTransferred + " " + e.PercentDone);
///      return Task.CompletedTask;
///    };
///
///    grpc.SSLAcceptServerCert = null; //please see the SSLAcceptServerCert property to set this property
///    grpc.SSLCert = null; //please see the SSLCert property to set this property
///    grpc.URL = "http://127.0.0.1:11002/hello.HelloService/SayHello";
///
///    bool breakLoop = false;
///    string action;
///    do {
///      action = "";
///      Console.WriteLine("Enter command (h for help): ");
///      string input = Console.ReadLine();
///      string[] arrInput = input.Split(' ');
///      if (arrInput.Length > 0) action = arrInput[0];
///
///        //clear out last message action
///      grpc.MessageData = "";
///
///      switch (action) {
///        case "h":
///          break;
///        case "q":
///          breakLoop = true;
///          break;
///        case "bm":
///          await grpc.BeginWriteMessage();
///          await grpc.WriteString("Hello there!");
///          break;
///        case "em":
///          await grpc.EndWriteMessage();
///          break;
///        case "p":
///          await grpc.Post("http://127.0.0.1:11002/hello.HelloService/SayHello");
///          break;
///        case "bm2":
///          await grpc.BeginReadMessage();
///          break;
///        case "wf":
///          if (arrInput.Length < 2) throw new Exception("Please enter Number");
///          int fieldNumber = Int32.Parse(arrInput[1]);
///          await grpc.WriteFieldNumber(fieldNumber);
///          break;
///        case "ws":
///          if (arrInput.Length < 2) throw new Exception("Please enter String");
///          string stringValue = arrInput[1];
///          await grpc.WriteString(stringValue);
///          break;
///        case "wb":
///          bool boolValue;
///          if (arrInput.Length < 2 || !Boolean.TryParse(arrInput[1].ToLower(), out boolValue)) throw new Exception("Please enter Boolean");
///          await grpc.WriteBool(boolValue);
///          break;
///        case "rf":
///          int fieldNumber1 = await grpc.ReadFieldNumber();
///          Console.WriteLine("\"" + fieldNumber1 + "\"");
///          break;
///        case "rs":
///          string stringValue1 = await grpc.ReadString();
///          Console.WriteLine("\"" + stringValue1 + "\"");
///          break;
///        case "rb":
///          bool boolValue1 = await grpc.ReadBool();
///          Console.WriteLine("\"" + boolValue1 + "\"");
///          break;
///        default:
///          Console.WriteLine("Invalid command");
///          break;
///      }
///    } while (!breakLoop);
///  }
/// }
 ///
/// </example>
 [DefaultEvent("OnTransfer")]
 [LicenseProvider(typeof(GRPCExtraValues))]
 public class GRPC : System.ComponentModel.Component, CallListener, ISslEvents {
     /// <summary>
     /// Event delegate type for every event on this component. Handlers return a Task and are
     /// awaited one after another, so each handler must return a non-null Task, such as
     /// Task.CompletedTask when it has nothing to await.
     /// </summary>
     public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);
     /// <summary>
     ///   Fired immediately after a connection completes (or fails).
     /// </summary>
     [Description("Fired immediately after a connection completes (or fails).")]
     public event AsyncEventHandler<GRPCConnectedEventArgs> OnConnected;
     /// <summary>
     /// Raises Connected. All Fire methods share one shape: nothing is built when no handler is
     /// attached, one args object is shared by every handler, handlers run in subscription order,
     /// and a handler failure is reported instead of thrown to the caller.
     /// </summary>
     [EditorBrowsable(EditorBrowsableState.Never)]
     public async Task FireConnected(int statusCode, string description, CancellationToken cancellationToken) {
         GRPCConnectedEventArgs e = null;
         // With no subscribers the method returns without reading the charset or touching the lock
         // counters.
         if (OnConnected != null) {
             e = new GRPCConnectedEventArgs(cancellationToken);
             #pragma warning disable
             // Args are built once and passed to every handler, so a value one handler sets is
             // seen by the next.
             e.Charset = obj.GetCharset(); e._StatusCode = statusCode; e._Description = description;
             #pragma warning restore
             // Paired with DecrementActive in the finally, so the count stays balanced whether
             // handlers finish, throw or are cancelled.
             objLock.IncrementActive();
             try {
				// GetInvocationList returns a snapshot. Handlers added or removed while this loop
				// runs take effect on the next raise.
				var handlers = OnConnected.GetInvocationList();
				
                for (int handlerIndex = 0; handlerIndex < handlers.Length; handlerIndex++) {
				    var handler = (AsyncEventHandler<GRPCConnectedEventArgs>)handlers[handlerIndex];
					// Checked before each handler, so cancellation stops the remaining handlers.
					// The OperationCanceledException is caught below like any handler failure and
					// reported; it is not propagated to the caller.
					e.CancellationToken.ThrowIfCancellationRequested();
                    // Awaited in sequence: handler N+1 starts only after handler N's Task
                    // completes.
                    await DoInvokeHandler(() => {
							return handler.Invoke(this, e);
						});
                }
             }
             catch (Exception ex) {
                 // The first failing handler ends the loop, and later handlers in the list are not
                 // called for this raise. The wrapped error carries code -1 and the handler's
                 // message appended to a fixed prefix.
                 MailException ce = new MailException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
                 
                 // OnError hears about the failure first, then the wire-call object. Neither step
                 // rethrows to whoever called FireConnected.
                 await ReportEventError(ce, cancellationToken);
                 obj.ReportHandlerError(ce);
             }
             finally { objLock.DecrementActive();}
         }
     }
     /// <summary>
     ///   Fired to indicate changes in the connection state.
     /// </summary>
     [Description("Fired to indicate changes in the connection state.")]
     public event AsyncEventHandler<GRPCConnectionStatusEventArgs> OnConnectionStatus;
     /// <summary>
     /// Raises ConnectionStatus under the same dispatch, cancellation and error rules as
     /// FireConnected.
     /// </summary>
     [EditorBrowsableAttribute(EditorBrowsableState.Never)]
     public async Task FireConnectionStatus(string connectionEvent, int statusCode, string description, CancellationToken cancellationToken) {
         GRPCConnectionStatusEventArgs e = null;
         if (OnConnectionStatus != null) {
             e = new GRPCConnectionStatusEventArgs(cancellationToken);
             #pragma warning disable
             e.Charset = obj.GetCharset(); e._ConnectionEvent = connectionEvent; e._StatusCode = statusCode; e._Description = description;
             #pragma warning restore
             objLock.IncrementActive();
             try {
				var handlers = OnConnectionStatus.GetInvocationList();
				
                for (int handlerIndex = 0; handlerIndex < handlers.Length; handlerIndex++) {
				    var handler = (AsyncEventHandler<GRPCConnectionStatusEventArgs>)handlers[handlerIndex];
					// Cancellation here is reported through OnError like a handler exception, not
					// thrown to the caller.
					e.CancellationToken.ThrowIfCancellationRequested();
                    await DoInvokeHandler(() => {
							return handler.Invoke(this, e);
						});
                }
             }
             catch (Exception ex) {
                 MailException ce = new MailException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
                 
                 await ReportEventError(ce, cancellationToken);
                 obj.ReportHandlerError(ce);
             }
             finally { objLock.DecrementActive();}
         }
     }
     /// <summary>
     ///   Fired when a connection is closed.
     /// </summary>
     [Description("Fired when a connection is closed.")]
     public event AsyncEventHandler<GRPCDisconnectedEventArgs> OnDisconnected;
     /// <summary>
     /// Raises Disconnected under the same rules as FireConnected. A handler that throws here does
     /// not stop the disconnect itself, because the exception is reported rather than propagated.
     /// </summary>
     [EditorBrowsableAttribute(EditorBrowsableState.Never)]
     public async Task FireDisconnected(int statusCode, string description, CancellationToken cancellationToken) {
         GRPCDisconnectedEventArgs e = null;
         if (OnDisconnected != null) {
             e = new GRPCDisconnectedEventArgs(cancellationToken);
             #pragma warning disable
             e.Charset = obj.GetCharset(); e._StatusCode = statusCode; e._Description = description;
             #pragma warning restore
             objLock.IncrementActive();
             try {
				var handlers = OnDisconnected.GetInvocationList();
				
                for (int handlerIndex = 0; handlerIndex < handlers.Length; handlerIndex++) {
				    var handler = (AsyncEventHandler<GRPCDisconnectedEventArgs>)handlers[handlerIndex];
					e.CancellationToken.ThrowIfCancellationRequested();
                    await DoInvokeHandler(() => {
							return handler.Invoke(this, e);
						});
                }
             }
             catch (Exception ex) {
                 MailException ce = new MailException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
                 
                 await ReportEventError(ce, cancellationToken);
                 obj.ReportHandlerError(ce);
             }
             finally { objLock.DecrementActive();}
         }
     }
     /// <summary>
     ///   Fired when a document finishes transferring.
     /// </summary>
     [Description("Fired when a document finishes transferring.")]
     public event AsyncEventHandler<GRPCEndTransferEventArgs> OnEndTransfer;
     /// <summary>
     /// Raises EndTransfer. direction is passed to handlers unchanged.
     /// </summary>
     [EditorBrowsableAttribute(EditorBrowsableState.Never)]
     public async Task FireEndTransfer(int direction, CancellationToken cancellationToken) {
         GRPCEndTransferEventArgs e = null;
         if (OnEndTransfer != null) {
             e = new GRPCEndTransferEventArgs(cancellationToken);
             #pragma warning disable
             e.Charset = obj.GetCharset(); e._Direction = direction;
             #pragma warning restore
             objLock.IncrementActive();
             try {
				var handlers = OnEndTransfer.GetInvocationList();
				
                for (int handlerIndex = 0; handlerIndex < handlers.Length; handlerIndex++) {
				    var handler = (AsyncEventHandler<GRPCEndTransferEventArgs>)handlers[handlerIndex];
					e.CancellationToken.ThrowIfCancellationRequested();
                    await DoInvokeHandler(() => {
							return handler.Invoke(this, e);
						});
                }
             }
             catch (Exception ex) {
                 MailException ce = new MailException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
                 
                 await ReportEventError(ce, cancellationToken);
                 obj.ReportHandlerError(ce);
             }
             finally { objLock.DecrementActive();}
         }
     }
     /// <summary>
     ///   Fired when information is available about errors during data delivery.
     /// </summary>
     [Description("Fired when information is available about errors during data delivery.")]
     public event AsyncEventHandler<GRPCErrorEventArgs> OnError;
     /// <summary>
     /// Raises Error. Unlike the other Fire methods, a failing Error handler is not sent to
     /// ReportEventError. That call would raise OnError again and could keep hitting the same
     /// failing handler.
     /// </summary>
     [EditorBrowsableAttribute(EditorBrowsableState.Never)]
     public async Task FireError(int errorCode, string description, CancellationToken cancellationToken) {
         GRPCErrorEventArgs e = null;
         if (OnError != null) {
             e = new GRPCErrorEventArgs(cancellationToken);
             #pragma warning disable
             e.Charset = obj.GetCharset(); e._ErrorCode = errorCode; e._Description = description;
             #pragma warning restore
             objLock.IncrementActive();
             try {
				var handlers = OnError.GetInvocationList();
				
                for (int handlerIndex = 0; handlerIndex < handlers.Length; handlerIndex++) {
				    var handler = (AsyncEventHandler<GRPCErrorEventArgs>)handlers[handlerIndex];
					e.CancellationToken.ThrowIfCancellationRequested();
                    await DoInvokeHandler(() => {
							return handler.Invoke(this, e);
						});
                }
             }
             catch (Exception ex) {
                 // Only the wire-call object is told when an Error handler fails.
                 MailException ce = new MailException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                 obj.ReportHandlerError(ce);
             }
             finally { objLock.DecrementActive();}

         }
     }
     /// <summary>
     ///   Fired once for each log message.
     /// </summary>
     [Description("Fired once for each log message.")]
     public event AsyncEventHandler<GRPCLogEventArgs> OnLog;
     /// <summary>
     /// Raises Log. This can fire often, so any slow handler directly delays the operation that
     /// logged, because handlers are awaited before the Fire method returns.
     /// </summary>
     [EditorBrowsableAttribute(EditorBrowsableState.Never)]
     public async Task FireLog(int logLevel, string message, string logType, CancellationToken cancellationToken) {
         GRPCLogEventArgs e = null;
         if (OnLog != null) {
             e = new GRPCLogEventArgs(cancellationToken);
             #pragma warning disable
             e.Charset = obj.GetCharset(); e._LogLevel = logLevel; e._Message = message; e._LogType = logType;
             #pragma warning restore
             objLock.IncrementActive();
             try {
				var handlers = OnLog.GetInvocationList();
				
                for (int handlerIndex = 0; handlerIndex < handlers.Length; handlerIndex++) {
				    var handler = (AsyncEventHandler<GRPCLogEventArgs>)handlers[handlerIndex];
					e.CancellationToken.ThrowIfCancellationRequested();
                    await DoInvokeHandler(() => {
							return handler.Invoke(this, e);
						});
                }
             }
             catch (Exception ex) {
                 MailException ce = new MailException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
                 
                 await ReportEventError(ce, cancellationToken);
                 obj.ReportHandlerError(ce);
             }
             finally { objLock.DecrementActive();}
         }
     }
     /// <summary>
     ///   This event fires when a message response is sent by the server.
     /// </summary>
     [Description("This event fires when a message response is sent by the server.")]
     public event AsyncEventHandler<GRPCMessageInEventArgs> OnMessageIn;
     /// <summary>
     /// Raises MessageIn with the compressed flag and length as received.
     /// </summary>
     [EditorBrowsableAttribute(EditorBrowsableState.Never)]
     public async Task FireMessageIn(bool compressed, int messageLength, CancellationToken cancellationToken) {
         GRPCMessageInEventArgs e = null;
         if (OnMessageIn != null) {
             e = new GRPCMessageInEventArgs(cancellationToken);
             #pragma warning disable
             e.Charset = obj.GetCharset(); e._Compressed = compressed; e._MessageLength = messageLength;
             #pragma warning restore
             objLock.IncrementActive();
             try {
				var handlers = OnMessageIn.GetInvocationList();
				
                for (int handlerIndex = 0; handlerIndex < handlers.Length; handlerIndex++) {
				    var handler = (AsyncEventHandler<GRPCMessageInEventArgs>)handlers[handlerIndex];
					e.CancellationToken.ThrowIfCancellationRequested();
                    await DoInvokeHandler(() => {
							return handler.Invoke(this, e);
						});
                }
             }
             catch (Exception ex) {
                 MailException ce = new MailException(ex, -1, "An unhandled error occurred in the MessageIn event handler: " + ex.Message);
                 
                 await ReportEventError(ce, cancellationToken);
                 obj.ReportHandlerError(ce);
             }
             finally { objLock.DecrementActive();}
         }
     }
     /// <summary>
     ///   Fired when a redirection is received from the server.
     /// </summary>
     [Description("Fired when a redirection is received from the server.")]
     public event AsyncEventHandler<GRPCRedirectEventArgs> OnRedirect;
     /// <summary>
     /// accept is a one-element in/out array. accept[0] seeds e.Accept and receives the final value
     /// after all handlers run. With no subscribers, accept[0] is left exactly as passed.
     /// </summary>
     [EditorBrowsableAttribute(EditorBrowsableState.Never)]
     public async Task FireRedirect(string location, bool[] accept, CancellationToken cancellationToken) {
         GRPCRedirectEventArgs e = null;
         if (OnRedirect != null) {
             e = new GRPCRedirectEventArgs(cancellationToken);
             #pragma warning disable
             // This line is outside the try, so an empty accept array throws
             // IndexOutOfRangeException straight to the caller once any handler is attached.
             e.Charset = obj.GetCharset(); e._Location = location; e._Accept = accept[0];
             #pragma warning restore
             objLock.IncrementActive();
             try {
				var handlers = OnRedirect.GetInvocationList();
				
                for (int handlerIndex = 0; handlerIndex < handlers.Length; handlerIndex++) {
				    var handler = (AsyncEventHandler<GRPCRedirectEventArgs>)handlers[handlerIndex];
					e.CancellationToken.ThrowIfCancellationRequested();
                    await DoInvokeHandler(() => {
							return handler.Invoke(this, e);
						});
                }
             }
             catch (Exception ex) {
                 MailException ce = new MailException(ex, -1, "An unhandled error occurred in the Redirect event handler: " + ex.Message);
                 
                 await ReportEventError(ce, cancellationToken);
                 obj.ReportHandlerError(ce);
             }
             finally { objLock.DecrementActive();}
             // Written back after the finally, so a value set by one handler is still returned
             // when a later handler threw or was cancelled.
             accept[0] = e._Accept;
         }
     }
     /// <summary>
     ///   Fired after the server presents its certificate to the client.
     /// </summary>
     [Description("Fired after the server presents its certificate to the client.")]
     public event AsyncEventHandler<GRPCSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;
     /// <summary>
     /// Same in/out contract as FireRedirect. accept[0] enters as the caller's preliminary verdict
     /// and leaves as whatever the last handler to run left in e.Accept.
     /// </summary>
     [EditorBrowsableAttribute(EditorBrowsableState.Never)]
     public async Task FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept, CancellationToken cancellationToken) {
         GRPCSSLServerAuthenticationEventArgs e = null;
         if (OnSSLServerAuthentication != null) {
             e = new GRPCSSLServerAuthenticationEventArgs(cancellationToken);
             #pragma warning disable
             // Also outside the try: accept must hold at least one element whenever a handler is
             // attached.
             e.Charset = obj.GetCharset(); e._CertEncodedB = certEncoded; e._CertSubject = certSubject; e._CertIssuer = certIssuer; e._Status = status; e._Accept = accept[0];
             #pragma warning restore
             objLock.IncrementActive();
             try {
				var handlers = OnSSLServerAuthentication.GetInvocationList();
				
                for (int handlerIndex = 0; handlerIndex < handlers.Length; handlerIndex++) {
				    var handler = (AsyncEventHandler<GRPCSSLServerAuthenticationEventArgs>)handlers[handlerIndex];
					e.CancellationToken.ThrowIfCancellationRequested();
                    await DoInvokeHandler(() => {
							return handler.Invoke(this, e);
						});
                }
             }
             catch (Exception ex) {
                 MailException ce = new MailException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
                 
                 await ReportEventError(ce, cancellationToken);
                 obj.ReportHandlerError(ce);
             }
             finally { objLock.DecrementActive();}
             // Written back even after a handler failure, so the decision made before the failure
             // stands.
             accept[0] = e._Accept;
         }
     }
     /// <summary>
     ///   Fired when secure connection progress messages are available.
     /// </summary>
     [Description("Fired when secure connection progress messages are available.")]
     public event AsyncEventHandler<GRPCSSLStatusEventArgs> OnSSLStatus;
     /// <summary>
     /// Raises SSLStatus with progress text only; handlers can't change anything through these
     /// args.
     /// </summary>
     [EditorBrowsableAttribute(EditorBrowsableState.Never)]
     public async Task FireSSLStatus(string message, CancellationToken cancellationToken) {
         GRPCSSLStatusEventArgs e = null;
         if (OnSSLStatus != null) {
             e = new GRPCSSLStatusEventArgs(cancellationToken);
             #pragma warning disable
             e.Charset = obj.GetCharset(); e._Message = message;
             #pragma warning restore
             objLock.IncrementActive();
             try {
				var handlers = OnSSLStatus.GetInvocationList();
				
                for (int handlerIndex = 0; handlerIndex < handlers.Length; handlerIndex++) {
				    var handler = (AsyncEventHandler<GRPCSSLStatusEventArgs>)handlers[handlerIndex];
					e.CancellationToken.ThrowIfCancellationRequested();
                    await DoInvokeHandler(() => {
							return handler.Invoke(this, e);
						});
                }
             }
             catch (Exception ex) {
                 MailException ce = new MailException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
                 
                 await ReportEventError(ce, cancellationToken);
                 obj.ReportHandlerError(ce);
             }
             finally { objLock.DecrementActive();}
         }
     }
     /// <summary>
     ///   Fired when a document starts transferring (after the headers).
     /// </summary>
     [Description("Fired when a document starts transferring (after the headers).")]
     public event AsyncEventHandler<GRPCStartTransferEventArgs> OnStartTransfer;
     /// <summary>
     /// Raises StartTransfer under the same rules as FireConnected.
     /// </summary>
     [EditorBrowsableAttribute(EditorBrowsableState.Never)]
     public async Task FireStartTransfer(int direction, CancellationToken cancellationToken) {
         GRPCStartTransferEventArgs e = null;
         if (OnStartTransfer != null) {
             e = new GRPCStartTransferEventArgs(cancellationToken);
             #pragma warning disable
             e.Charset = obj.GetCharset(); e._Direction = direction;
             #pragma warning restore
             objLock.IncrementActive();
             try {
				var handlers = OnStartTransfer.GetInvocationList();
				
                for (int handlerIndex = 0; handlerIndex < handlers.Length; handlerIndex++) {
				    var handler = (AsyncEventHandler<GRPCStartTransferEventArgs>)handlers[handlerIndex];
					e.CancellationToken.ThrowIfCancellationRequested();
                    await DoInvokeHandler(() => {
							return handler.Invoke(this, e);
						});
                }
             }
             catch (Exception ex) {
                 MailException ce = new MailException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
                 
                 await ReportEventError(ce, cancellationToken);
                 obj.ReportHandlerError(ce);
             }
             finally { objLock.DecrementActive();}
         }
     }
     /// <summary>
     ///   Fired when the HTTP status line is received from the server.
     /// </summary>
     [Description("Fired when the HTTP status line is received from the server.")]
     public event AsyncEventHandler<GRPCStatusEventArgs> OnStatus;
     /// <summary>
     /// Raises Status. HTTPVersion, statusCode and description are passed through without parsing
     /// here.
     /// </summary>
     [EditorBrowsableAttribute(EditorBrowsableState.Never)]
     public async Task FireStatus(string HTTPVersion, int statusCode, string description, CancellationToken cancellationToken) {
         GRPCStatusEventArgs e = null;
         if (OnStatus != null) {
             e = new GRPCStatusEventArgs(cancellationToken);
             #pragma warning disable
             e.Charset = obj.GetCharset(); e._HTTPVersion = HTTPVersion; e._StatusCode = statusCode; e._Description = description;
             #pragma warning restore
             objLock.IncrementActive();
             try {
				var handlers = OnStatus.GetInvocationList();
				
                for (int handlerIndex = 0; handlerIndex < handlers.Length; handlerIndex++) {
				    var handler = (AsyncEventHandler<GRPCStatusEventArgs>)handlers[handlerIndex];
					e.CancellationToken.ThrowIfCancellationRequested();
                    await DoInvokeHandler(() => {
							return handler.Invoke(this, e);
						});
                }
             }
             catch (Exception ex) {
                 MailException ce = new MailException(ex, -1, "An unhandled error occurred in the Status event handler: " + ex.Message);
                 
                 await ReportEventError(ce, cancellationToken);
                 obj.ReportHandlerError(ce);
             }
             finally { objLock.DecrementActive();}
         }
     }
     /// <summary>
     ///   Fired while a document transfers (delivers document).
     /// </summary>
     [Description("Fired while a document transfers (delivers document).")]
     public event AsyncEventHandler<GRPCTransferEventArgs> OnTransfer;
     /// <summary>
     /// Raises Transfer. bytesTransferred is a long, so totals beyond Int32.MaxValue are reported
     /// without overflow in this wrapper.
     /// </summary>
     [EditorBrowsableAttribute(EditorBrowsableState.Never)]
     public async Task FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, CancellationToken cancellationToken) {
         GRPCTransferEventArgs e = null;
         if (OnTransfer != null) {
             e = new GRPCTransferEventArgs(cancellationToken);
             #pragma warning disable
             e.Charset = obj.GetCharset(); e._Direction = direction; e._BytesTransferred = bytesTransferred; e._PercentDone = percentDone; e._TextB = text;
             #pragma warning restore
             objLock.IncrementActive();
             try {
				var handlers = OnTransfer.GetInvocationList();
				
                for (int handlerIndex = 0; handlerIndex < handlers.Length; handlerIndex++) {
				    var handler = (AsyncEventHandler<GRPCTransferEventArgs>)handlers[handlerIndex];
					e.CancellationToken.ThrowIfCancellationRequested();
                    await DoInvokeHandler(() => {
							return handler.Invoke(this, e);
						});
                }
             }
             catch (Exception ex) {
                 MailException ce = new MailException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
                 
                 await ReportEventError(ce, cancellationToken);
                 obj.ReportHandlerError(ce);
             }
             finally { objLock.DecrementActive();}
         }
     }
     /// <summary>
     /// Sends a handler failure to OnError with the MailException's code and message. It runs
     /// without the per-handler cancellation check and swallows anything Error handlers throw. That
     /// way the caller still goes on to ReportHandlerError with the original failure.
     /// </summary>
     private async Task ReportEventError(MailException ce, CancellationToken cancellationToken) {
         GRPCErrorEventArgs args = null;
         if (OnError != null) {
             args = new GRPCErrorEventArgs(cancellationToken);
             args._ErrorCode = ce.GetErrorCode();
             args._Description = ce.GetErrorMessage();
             try {
				var handlers = OnError.GetInvocationList();
                // A throwing Error handler ends this loop, so later Error handlers don't see this
                // particular report.
                for (int handlerIndex = 0; handlerIndex < handlers.Length; handlerIndex++) {
                    var handler = (AsyncEventHandler<GRPCErrorEventArgs>)handlers[handlerIndex];
                    await DoInvokeHandler(() => {
							return handler.Invoke(this, args);
						});
                }
             }
             catch (Exception) { }
         }
     }
     /// <summary>
     /// Held by the wire-call object, not by this wrapper; both accessors go straight through.
     /// </summary>
     [Description("Gets or sets an object that can be used to synchronize access to this component."),
     Browsable(false),
     DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
     public object SyncRoot {
         get { return obj.GetSyncRoot(); }
         set { obj.SetSyncRoot(value); }
     }

     /// <summary>
     /// Null means handlers run on whatever thread raises the event.
     /// </summary>
     SynchronizationContext invoker = null;
     /// <summary>
     ///   If set to a valid Control, all event calls are synchronized through it.
     /// </summary>
     [DefaultValue(null),
     Description("If set to a valid Control, all event calls are synchronized through it."),
     Browsable(true)]
     public SynchronizationContext InvokeThrough {
         get { return invoker; }
         set { invoker = value; }
     }
     /// <summary>
     /// Runs one handler, either inline or through InvokeThrough. The returned task completes only
     /// when the handler's own Task completes, so handlers posted to a context still run one at a
     /// time and in order.
     /// </summary>
     private async Task DoInvokeHandler(Func<Task> invoke) 
	 {
        // Read once into a local so a concurrent change to InvokeThrough can't switch contexts
        // between the check and the post.
        SynchronizationContext sc = invoker;
         // Posting is skipped when the caller already runs on that context, so the handler starts
         // inline with no extra trip through the context's queue.
         if (sc != null && sc != SynchronizationContext.Current) {
             // Post to the captured synchronization context.
             var posted = new TaskCompletionSource<Task>(TaskCreationOptions.RunContinuationsAsynchronously);
             // The TaskCompletionSource carries the handler's Task itself, not its result.
             // RunContinuationsAsynchronously keeps the awaiting code from resuming inside the
             // posted delegate on the context's thread.
             sc.Post(
                 delegate {
                     try {
                         // A handler that throws before returning its Task is caught here and
                         // surfaces at the await below. It then reaches the same catch in the Fire
                         // method as a failure inside the handler's Task.
                         posted.TrySetResult(invoke());
                     }
                     catch (Exception ex) {
                         posted.TrySetException(ex);
                     }
                 },
                 null
             );
             // The outer await waits for the post to run and yield the handler's Task; the inner
             // await waits for that Task to finish. A handler that returns null fails here with
             // NullReferenceException, which the Fire method reports as a handler error.
             await await posted.Task;
         }
         else {
             // The same null-Task rule applies on the inline path.
             await invoke();
         }
	 }
 #region LicenseManager Helper

     #region Helpers for HttpContext retrieval
     private static object httpCtx = null;
     /// <summary>
     /// Any exception while looking up the context yields null, which sends the constructor down
     /// the plain LicenseManager.Validate path.
     /// </summary>
     private static object GetHttpContext() {
         try {
             return httpCtx ?? GetHttpContextBase();
         } catch {
             return null;
         }
     }
     private static object GetHttpContextBase()
     {
         return null;
     }
     #endregion
     /// <summary>
     /// Static key for LicenseManager.LockContext and UnlockContext. The same object must be passed
     /// to both, and it is shared by every instance.
     /// </summary>
     private static readonly object licenseManagerLock = new object();
 #endregion

     /// <summary>
     ///   This is the authorization string to be sent to the server.
     /// </summary>
     /// <remarks>
     ///   This property contains the authorization string that the GRPC component uses to populate the request header.  This string is of the form "Authorization: Basic ***".    If the Authorization property is not set by the user, the component will attempt to calculate the correct authorization string using the user name and password provided in the URL.
     /// </remarks>
     [
     DefaultValue(""),
     Category("GRPC"),
     Description("This is the authorization string to be sent to the server."),
     Browsable(true),
     DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
     ]
     public string Authorization {
         // Every property accessor in this class converts MailException into IPWorksException
         // tagged "GRPC". Exceptions of other types pass through unwrapped.
         get {
             try {
                 return obj.GetAuthorizationHeader();
             }
             catch(MailException ge) {
                 throw new IPWorksException(ge, "GRPC"); }
         }
         set {
             try {
                 obj.SetAuthorization(value); 
             }
             catch(MailException ge) {
                 throw new IPWorksException(ge, "GRPC"); }
         }
     }

     /// <summary>
     ///   Shows whether the component is connected.
     /// </summary>
     /// <remarks>
     ///   This property shows whether the component has an active connection or not.  If the remote end closes the connection or if the connection times out (after 
     ///   <see cref="Timeout"/>
     ///    seconds), this property will be set to False.
     /// </remarks>
     [
     DefaultValue(false),
     ReadOnly(true),
     Category("GRPC"),
     Description("This property shows whether the component is connected."),
     Browsable(false),
     DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
     ]
     public bool Connected {
         get {
             try {
                 // Read from the wire-call object on every access; this wrapper caches nothing.
                 return obj.IsHttp2Available();
             }
             catch(MailException ge) {
                 throw new IPWorksException(ge, "GRPC"); }
         }
     }

     /// <summary>
     ///   A set of properties related to firewall access.
     /// </summary>
     /// <remarks>
     /// This property includes a set of properties related to firewall access.<para>The properties of <c>Firewall</c> are most often set at design time.</para>
     /// </remarks>
     [
     Category("GRPC"),
     Description("A set of properties related to firewall access."),
     Browsable(true),
     DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
     ]
     public Firewall Firewall {
         get {
             try {
                 FirewallSettings val = 
                        obj.GetFirewall();
                 // A new Firewall wrapper is built on every read, and null from the wire-call
                 // object stays null. Changes made to one returned wrapper only reach the
                 // component if that wrapper is assigned back or shares the underlying settings.
                 return val == null ? null : new Firewall(val);
             }
             catch(MailException ex) {
                 throw new IPWorksException(ex, "GRPC");
             }
         }
         set {
             try {
                 // Null is passed through as null. Otherwise the settings object inside the
                 // wrapper is handed over.
                 obj.SetFirewall(
                        value==null? null : value.Unwrap());
             }
             catch(MailException ex) {
                 throw new IPWorksException(ex, "GRPC");
             }
         }
     }

     /// <summary>
     /// Designer serialization hook found by its name. Firewall is written whenever the getter
     /// returns non-null, and each call builds a fresh wrapper through that getter.
     /// </summary>
     [EditorBrowsableAttribute(EditorBrowsableState.Never)]
     private bool ShouldSerializeFirewall() { return Firewall != null; }
     /// <summary>
     ///   This property determines what happens when the server issues a redirect.
     /// </summary>
     /// <remarks>
     ///   This property determines what happens when the server issues a redirect (status codes 301, 302, 303, and 307). The valid values are:  
     ///  <list type="table"><listheader><term>Value</term><description>Description</description></listheader>
     ///  <item><term>frNever  (default)</term><description>Redirects are not automatically followed.</description></item>
     ///  <item><term>frAlways</term><description>Redirects are always followed.</description></item>
     ///  <item><term>frSameScheme</term><description>Redirects are followed if the target is on the same scheme (http or https) as the original URL.</description></item>
     ///  </list>
     ///    
     ///   Note that when using the HTTP scheme, only headers (and not the message data) are passed through to the new URL.  When using the HTTPS scheme, both the headers and message data are transmitted to the new URL.<para>This behavior may not conform to RFC 2616, which states that the client generally should prompt the user for such redirections.</para>
     /// </remarks>
     [
     DefaultValue(GRPCFollowRedirects.frNever),
     Category("GRPC"),
     Description("This property determines what happens when the server issues a redirect."),
     Browsable(true),
     DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
     ]
     public GRPCFollowRedirects FollowRedirects {
         get {
             try {
                 // The enum cast does not validate, so an integer outside GRPCFollowRedirects
                 // comes back as an undefined enum value rather than an error.
                 return (GRPCFollowRedirects)(obj.GetRedirectMode());
             }
             catch(MailException ge) {
                 throw new IPWorksException(ge, "GRPC"); }
         }
         set {
             try {
                 // The enum's integer value goes across unchanged. Undefined values are not
                 // rejected by this wrapper.
                 obj.SetRedirectMode((int)value); 
             }
             catch(MailException ge) {
                 throw new IPWorksException(ge, "GRPC"); }
         }
     }

     /// <summary>
     ///   The gRPC timeout.
     /// </summary>
     /// <remarks>
     ///   The gRPC timeout in milliseconds specified in the ASCII decimal representation.
     /// </remarks>
     [
     DefaultValue(0),
     Category("GRPC"),
     Description("The gRPC timeout."),
     Browsable(true),
     DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
     ]
     public int GRPCTimeout {
         get {
             try {
                 // Getter and setter call differently named members of the wire-call object; keep
                 // both in step when changing either side.
                 return obj.GetTimeout7();
             }
             catch(MailException ge) {
                 throw new IPWorksException(ge, "GRPC"); }
         }
         set {
             try {
                 obj.SetTimeout9(value); 
             }
             catch(MailException ge) {
                 throw new IPWorksException(ge, "GRPC"); }
         }
     }

     /// <summary>
     ///   The current status of the component.
     /// </summary>
     /// <remarks>
     ///   This property indicates if the component is busy (performing an operation) or idle.  This property can also be used when the component is configured to run synchronously (not recommended).
     /// </remarks>
     [
     DefaultValue(true),
     ReadOnly(true),
     Category("GRPC"),
     Description("The current status of the component."),
     Browsable(true),
     DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
     ]
     public bool Idle {
         get {
             try {
                 return obj.IsAuthNone();
             }
             catch(MailException ge) {
                 throw new IPWorksException(ge, "GRPC"); }
         }
     }

     /// <summary>
     ///   This property contains the message in a raw format.
     /// </summary>
     /// <remarks>
     ///   This property contains the message in a raw format.
     /// </remarks>
     [
     Category("GRPC"),
     Description("This property contains the message in a raw format."),
     Browsable(false),
     DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
     ]
     public byte[] MessageDataB {
         // No copy is made in this getter, unlike the setter below.
         get {
             try {
                 return obj.GetMessageBytes();
             }
             catch(MailException ge) {
                 throw new IPWorksException(ge, "GRPC"); }
         }
         set {
             try {
                 // Cloned so later edits to the caller's array don't change the stored message.
                 // Null is passed as null.
                 obj.SetMessageBytes(value == null ? null : (byte[])value.Clone());
             }
             catch(MailException ge) {
                 throw new IPWorksException(ge, "GRPC"); }
         }
     }
     /// <summary>
     ///   This property contains the message in a raw format.
     /// </summary>
     /// <remarks>
     ///   This property contains the message in a raw format.
     /// </remarks>
     [
     DefaultValue(""),
     Category("GRPC"),
     Description("This property contains the message in a raw format."),
     Browsable(true)
     ]
     public string MessageData {

         get {
             try
             {
                 // Text view of the same bytes as MessageDataB, decoded with the component's
                 // current charset.
                 return TextCodec.DecodeText(obj.GetMessageBytes(), obj.GetCharset());
             }
             catch(MailException ge) {
                 throw new IPWorksException(ge, "GRPC"); }
         }
         set {
             try {
                 // Replaces the stored bytes with the charset encoding of the string. The example
                 // clears the last message this way by assigning "".
                 obj.SetMessageBytes(TextCodec.EncodeText(value, obj.GetCharset())); 
             }
             catch(MailException ge) {
                 throw new IPWorksException(ge, "GRPC"); }
         }
     }
     public void SetMessageData(byte[] value, int offset, int length) {
         try {
             // Stores only the slice: offset 4 with length 10 stores bytes 4 through 13 of value.
             obj.SetMessageBytes(StringUtil.CopyRange(value, offset, length));
         }
         catch (MailException caught11)
         {
             throw new IPWorksException(caught11, "GRPC");
         }
     }

     /// <summary>
     ///   This property includes other headers as determined by the user (optional).
     /// </summary>
     /// <remarks>
     ///   This property contains other headers that the user may want to send to the HTTP server.  The headers must be fully formed and carriage-return/linefeed separated.  The component will automatically generate the initial request line and the terminating carriage-return/linefeed. 
     ///  <para> The CRLF pair found in other header strings must contain both a CR and a LF character in that sequence (0x0D and 0x0A) and the CRLF may be repeated as per normal MIME encodings to signify header line continuation.  </para>
     ///  <para> Header lines within a string are not case-sensitive, and may be in any order.  The OtherHeaders property is blanked at the beginning of an invocation to any of the main methods (e.g. Post) so any custom headers must be set prior to each call.  </para>
     /// </remarks>
     [
     DefaultValue(""),
     Category("GRPC"),
     Description("This property includes other headers as determined by the user (optional)."),
     Browsable(false),
     DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
     ]
     public string OtherHeaders {
         get {
             try {
                 return obj.GetCookieValue();
             }
             catch(MailException ge) {
                 throw new IPWorksException(ge, "GRPC"); }
         }
         set {
             try {
                 obj.SetCookieValue(value); 
             }
             catch(MailException ge) {
                 throw new IPWorksException(ge, "GRPC"); }
         }
     }

     /// <summary>
     ///   This property includes a collection of headers returned from the last request.
     /// </summary>
     /// <remarks>
     /// This property includes a collection of headers returned from the last request.<para>This property is <b>read-only</b> and not available at design time.</para>
     /// </remarks>
     [
     Category("GRPC"),
     Description("This property includes a collection of headers returned from the last request."),
     DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
     Browsable(false)
     ]
     public HeaderList ParsedHeaders {
         get {
             try {
                 // A new HeaderList is built on every read, so keep one reference instead of
                 // reading the property inside a loop.
                 return new HeaderList(obj.GetHeaders(), true);
             }
             catch(MailException ex) {
                 throw new IPWorksException(ex, "GRPC");
             }
         }
     }

     /// <summary>
     ///   A set of properties related to proxy access.
     /// </summary>
     /// <remarks>
     /// This property includes a set of properties related to proxy access.<para>The properties of <c>Proxy</c> are most often set at design time.</para>
     /// </remarks>
     [
     Category("GRPC"),
     Description("A set of properties related to proxy access."),
     Browsable(true),
     DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
     ]
     public nsoftware.IPWorks.Proxy Proxy {
         get {
             try {
                 CertificateTools.ProxyConfiguration val = 
                        obj.GetProxyState();
                 // Same wrapper-per-read rule as Firewall; null stays null.
                 return val == null ? null : new nsoftware.IPWorks.Proxy(val);
             }
             catch(MailException ex) {
                 throw new IPWorksException(ex, "GRPC");
             }
         }
         set {
             try {
                 // Null clears through to the wire-call object; otherwise the unwrapped settings
                 // are handed over.
                 obj.SetProxyState(
                        value==null? null : value.Unwrap());
             }
             catch(MailException ex) {
                 throw new IPWorksException(ex, "GRPC");
             }
         }
     }

     /// <summary>
     /// Designer hook: Proxy is written into designer code whenever the getter returns non-null.
     /// </summary>
     [EditorBrowsableAttribute(EditorBrowsableState.Never)]
     private bool ShouldSerializeProxy() { return Proxy != null; }
     /// <summary>
     ///   Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
     /// </summary>
     /// <remarks>
     ///   This is the certificate that the component will use to authenticate the server. The server must authenticate itself using the same Certificate (based on byte-by-byte comparison).  If the server cannot do this, the user may choose not to proceed with the connection.
     ///   If this certificate is specified, the component will NOT fire the SSLServerAuthentication event, because the server is authenticated automatically.
     ///   Setting SSLAcceptServerCert to an empty certificate (the default) will cause the component to reject all certificates.
     /// </remarks>
     [
     Category("GRPC"),
     Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate."),
     Browsable(true),
     DesignerSerializationVisibility(DesignerSerializationVisibility.Content), 
     Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")
     ]
     public Certificate SSLAcceptServerCert {
         get {
             try {
              Certificate2 val = 
                        obj.GetSslAcceptServerCert();
              // A new Certificate wrapper is built on every read.
              return val == null ? null : new Certificate(val);
             }
             catch(MailException ex) {
                 throw new IPWorksException(ex, "GRPC");
             }
         }
         set {
             try {
                 // Null is passed through. The doc above describes an empty certificate as
                 // rejecting all server certificates.
                 obj.SetSslAcceptServerCert(
                        value==null? null : value.Unwrap());
             }
             catch(MailException ex) {
                 throw new IPWorksException(ex, "GRPC");
             }
         }
     }

     /// <summary>
     /// Designer hook: written whenever a certificate is present.
     /// </summary>
     [EditorBrowsableAttribute(EditorBrowsableState.Never)]
     private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null; }
     /// <summary>
     ///   The certificate to be provided to the server when an SSL/TLS negotiation takes place.
     /// </summary>
     /// <remarks>
     /// This property includes the client SSL/TLS certificate used by the server to verify the client during <a href="/IPWorks.v26/DocumentationOnline/UsingGardeLia.html">SSL/TLS negotiation</a>.<para>To assign a value to this property, first create a <see cref="nsoftware.async.IPWorks.Certificate"/> type variable and use the appropriate methods to load the certificate.  Assign this object to the SSLCert property.</para><para>The properties of <c>SSLCert</c> are most often set at design time.</para>
     /// </remarks>
     [
     Category("GRPC"),
     Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation."),
     Browsable(true),
     DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
     ,Editor("nsoftware.async.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")
     ]
     public Certificate SSLCert {
         get {
             try {
              Certificate2 val = 
                        obj.GetSslCert();
              // A new Certificate wrapper is built on every read.
              return val == null ? null : new Certificate(val);
             }
             catch(MailException ex) {
                 throw new IPWorksException(ex, "GRPC");
             }
         }
         set {
             try {
                 obj.SetSslCert(
                        value==null? null : value.Unwrap());
             }
             catch(MailException ex) {
                 throw new IPWorksException(ex, "GRPC");
             }
         }
     }

     /// <summary>
     /// Designer hook: written whenever a client certificate is present.
     /// </summary>
     [EditorBrowsableAttribute(EditorBrowsableState.Never)]
     private bool ShouldSerializeSSLCert() { return SSLCert != null; }
     /// <summary>
     ///   The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.
     /// </summary>
     /// <remarks>
     ///   The communicaton protocol (SSL 3.0 and TLS 1.0, 1.1, and 1.2). When using a protocol based on TLS 1.0 or later, TLS 1.2 will be preferred during negotiation, but the server may negotiate any of the other TLS protocols specified. SSL 2.0 and PCT 1.0 are not supported.
     /// 
     ///  <list type="table"><listheader><term>Value</term><description>Description</description></listheader>
     ///    <item><term>sslpAutomatic (0)</term><description>Automatic (default)</description></item>
     ///    <item><term>sslpTLS1_3 (8)</term><description>TLS 1.3--This value is not supported on macOS and Mac Catalyst because it uses <a href="https://developer.apple.com/reference/security/2980705-secure_transport">Secure Transport, which does not support TLS 1.3</a>.  The property will default to TLS 1.2 instead.</description></item>
     ///    <item><term>sslpTLS1_2 (7)</term><description>TLS 1.2</description></item>
     ///    <item><term>sslpTLS1_1 (6)</term><description>TLS 1.1</description></item>
     ///    <item><term>sslpTLS1 (1)</term><description>TLS 1.0, RFC 2246 (**Avoid)</description></item>
     ///    <item><term>sslpSSL3 (4)</term><description>SSL 3 (**Avoid)</description></item>
     ///  </list>
     ///    
     ///   Automatic: the component will automatically select the most secure protocol supported by each server that is connected to (by trying each supported protocol in order from most secure to least, except SSL 3.0 which is not used unless specifically selected).  Recommended for use in most cases.
     ///  </remarks>
     [
     DefaultValue(GRPCSSLProviders.sslpAutomatic),
     Category("GRPC"),
     Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use."),
     Browsable(true),
     DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
     ]
     public GRPCSSLProviders SSLProvider {
         get {
             try {
                 // Unchecked enum cast; an out-of-range integer becomes an undefined
                 // GRPCSSLProviders value.
                 return (GRPCSSLProviders)(obj.GetSslProvider());
             }
             catch(MailException ge) {
                 throw new IPWorksException(ge, "GRPC"); }
         }
         set {
             try {
                 // The enum's integer value is passed across as is; sslpTLS1_3 is 8 and sslpTLS1_2
                 // is 7, as listed above.
                 obj.SetSslProvider((int)value); 
             }
             catch(MailException ge) {
                 throw new IPWorksException(ge, "GRPC"); }
         }
     }

     /// <summary>
     ///   The server certificate for the last established connection.
     /// </summary>
     /// <remarks>
     ///   This property is the 
     ///   <see cref="Certificate"/>
     ///    that was presented by the server during the last successfully connection.
     /// </remarks>
     [
     ReadOnly(true),
     Category("GRPC"),
     Description("The server certificate for the last established connection."),
     Browsable(true),
     DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
     ]
     public Certificate SSLServerCert {
         get {
             try {
              Certificate2 val = 
                        obj.GetSslServerCert();
              // Runtime state from the last connection; null before any secure connection has been
              // made.
              return val == null ? null : new Certificate(val);
             }
             catch(MailException ex) {
                 throw new IPWorksException(ex, "GRPC");
             }
         }
     }

     /// <summary>
     /// Always false: the server certificate is runtime state and is never written into designer
     /// code.
     /// </summary>
     [EditorBrowsableAttribute(EditorBrowsableState.Never)]
     private bool ShouldSerializeSSLServerCert() { return false; }
     /// <summary>
     ///   This property includes the gRPC status code.
     /// </summary>
     /// <remarks>
     ///   This property includes the gRPC status code, as a numeric value from 0 (no error) to 16.  This should only be used by advanced users to debug gRPC responses.  When BeginReadMessage fires, the Status property is set from the grpc-status header.  This property contains the numeric value only.  See also StatusDescription.
     /// </remarks>
     [
     DefaultValue(""),
     ReadOnly(true),
     Category("GRPC"),
     Description("This property includes the gRPC status code."),
     Browsable(true),
     DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
     ]
     public string Status {
         get {
             try {
                 // Returned as a string, not an int. Compare against "0" for success, per the 0 to
                 // 16 range given above.
                 return obj.GetGrpcStatus();
             }
             catch(MailException ge) {
                 throw new IPWorksException(ge, "GRPC"); }
         }
     }

     /// <summary>
     ///   This property includes a unicode string description of an error, which is physically encoded as UTF-8 followed by percent-encoding.
     /// </summary>
     /// <remarks>
     ///   This property includes a unicode string description of an error, which is physically encoded as UTF-8 followed by percent-encoding.  Decode with DecodeURL or similar to convert percent-encoding, and DecodeUTF8 or similar to convert from UTF-8.  See the grpc-message response header for more detail.
     /// </remarks>
     [
     DefaultValue(""),
     ReadOnly(true),
     Category("GRPC"),
     Description("This property includes a unicode string description of an error, which is physically encoded as UTF-8 followed by percent-encoding."),
     Browsable(true),
     DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
     ]
     public string StatusDescription {
         get {
             try {
                 // This wrapper applies no decoding. A description such as "not%20found" comes
                 // back exactly so.
                 return obj.GetGrpcMessage();
             }
             catch(MailException ge) {
                 throw new IPWorksException(ge, "GRPC"); }
         }
     }

     /// <summary>
     ///   This property is the first line of the last server response.
     /// </summary>
     /// <remarks>
     ///   This property is the first line of the last server response.  It consists of three parts separated by a space.  The first part is the HTTP protocol version, the second part is the three-digit HTTP response code, and the third part is the message reason description.
     /// </remarks>
     [
     DefaultValue(""),
     ReadOnly(true),
     Category("GRPC"),
     Description("This property is the first line of the last server response."),
     Browsable(false),
     DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
     ]
     public string StatusLine {
         get {
             try {
                 return obj.GetStatusLine();
             }
             catch(MailException ge) {
                 throw new IPWorksException(ge, "GRPC"); }
         }
     }

     /// <summary>
     ///   The timeout for the component.
     /// </summary>
     /// <remarks>
     ///   This property governs the amount of time for connecting, sending a request, and receiving a response.
     ///   This property governs how long the component will wait before timing out.  The component will timeout under the following conditions:  During connection: 
     ///   <see cref="Timeout"/>
     ///    seconds is the maximum time that the component will wait for a successful connection.
     /// <para>* While sending a request: </para>
     /// <para>Timeout seconds is the maximum time that the component will wait for the completion of a single low level send operation.  In this case, if the component does not receive a response from the remote host for Timeout seconds during a send operation, the component will fail with a timeout error.  However, it is possible for a send operation to succeed partially before timing out.  Therefore, the component may time out before having finished sending all the bytes that compose the request.  </para>
     /// <para>* While receiving a response: </para>
     /// <para>Timeout seconds is the maximum time that the component will wait for the completion of a single low level receive operation.  If the server shuts down the connection once it has finished transmitting the response, this is equivalent to a complete response and the operation will succeed.  If the server does not shut down the connection (HTTP keep-alives are enabled), the connection will not be shut down after the document is sent.  In this case, the component will wait for Timeout seconds for the low level receive operation to complete, thereby timing out. Since the response was completed, the response will be indicated as successful. </para>
     ///   Specifying  
     ///   <see cref="Timeout"/>
     ///    as 0 indicates that all operations (including connecting) should run uninterrupted until completion. This is typically not advised, but is useful when implementing transfers that require very low timeout values (under a second, for example). 
     /// </remarks>
     [
     DefaultValue(60),
     Category("GRPC"),
     Description("The timeout for the component."),
     Browsable(true),
     DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
     ]
     public int Timeout {
         get {
             try {
                 return obj.GetTimeout();
             }
             catch(MailException ge) {
                 throw new IPWorksException(ge, "GRPC"); }
         }
         set {
             try {
                 obj.SetTimeout(value); 
             }
             catch(MailException ge) {
                 throw new IPWorksException(ge, "GRPC"); }
         }
     }

     /// <summary>
     ///   This property includes the contents of the last response from the server.
     /// </summary>
     /// <remarks>
     ///   This property holds data received from the server during the course of a request.
     /// </remarks>
     [
     ReadOnly(true),
     Category("GRPC"),
     Description("This property includes the contents of the last response from the server."),
     Browsable(false),
     DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
     ]
     public byte[] TransferredDataB {
         get {
             try {
                 return obj.GetRequestBody();
             }
             catch(MailException ge) {
                 throw new IPWorksException(ge, "GRPC"); }
         }
     }
     /// <summary>
     ///   This property includes the contents of the last response from the server.
     /// </summary>
     /// <remarks>
     ///   This property holds data received from the server during the course of a request.
     /// </remarks>
     [
     DefaultValue(""),
     Category("GRPC"),
     Description("This property includes the contents of the last response from the server."),
     Browsable(false),
     DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
     ]
     public string TransferredData 
     {
         get {
             try
             {
                 // Decoded with the component's charset at read time, so the same bytes can read
                 // differently after a charset change.
                 return TextCodec.DecodeText(obj.GetRequestBody(), obj.GetCharset());
             }
             catch(MailException ge) {
                 throw new IPWorksException(ge, "GRPC"); }
         }
     }

     /// <summary>
     ///   This property specifies the maximum amount of data to be transferred.
     /// </summary>
     /// <remarks>
     ///   This property determines the maximum number of bytes of the response document that will be returned to the user.  This is useful in cases where only the beginning of a document is required (a web page header, for example).
     /// </remarks>
     [
     DefaultValue(0L),
     Category("GRPC"),
     Description("This property specifies the maximum amount of data to be transferred."),
     Browsable(true),
     DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
     ]
     public long TransferredDataLimit {
         get {
             try {
                 return obj.GetRangeOffset();
             }
             catch(MailException ge) {
                 throw new IPWorksException(ge, "GRPC"); }
         }
         set {
             try {
                 // 0 is the value the constructor sets, matching DefaultValue(0L).
                 obj.SetRangeOffset(value); 
             }
             catch(MailException ge) {
                 throw new IPWorksException(ge, "GRPC"); }
         }
     }

     /// <summary>
     ///   This property includes the complete set of headers as received from the server.
     /// </summary>
     /// <remarks>
     ///   Response-Headers returned from the server may range from simple to quite complex.  This property contains the headers as received from the server.  The individual response headers may be parsed from this string.
     /// </remarks>
     [
     DefaultValue(""),
     ReadOnly(true),
     Category("GRPC"),
     Description("This property includes the complete set of headers as received from the server."),
     Browsable(false),
     DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
     ]
     public string TransferredHeaders {
         get {
             try {
                 return obj.GetRawData();
             }
             catch(MailException ge) {
                 throw new IPWorksException(ge, "GRPC"); }
         }
     }

     /// <summary>
     ///   This property includes the URL to post.
     /// </summary>
     /// <remarks>
     /// This property includes a URL to post.<para>This property contains the Uniform Resource Locator (URL).  The URL is the address of a service on the Internet (http://www.example.com/doc.html, for example).  The URL may also denote a secure channel, such as https://www.example.com/sdoc.html. The URL may also specify a port number, like so: http://www.example.com:677/doc.html (this is an unsecure connection to port 677).</para><para>In addition to the scheme, host, port, and URI, it is also possible for the URL to specify authentication information (such as username, password, etc.) in the host (authority) portion. The format is:</para><para>URL = scheme "://" authority "/" path  [ "?" query ] [ "#" id ]</para><para>  where scheme would be one of the aforementioned protocols (http, https and so on), and authority would be of the form:</para><para>authority = [user_info "@"] host [":" port]</para><para>where user_info can be of the form "user" or "user:password".</para><para>The path is the specific path on the server for the resource, for example, /user/index.htm.</para><para>The user_info and port portions are optional.  The host portion may contain either the hostname (such as www.example.com), or the IP address (such as 127.0.0.1).</para>
     /// </remarks>
     [
     DefaultValue(""),
     Category("GRPC"),
     Description("This property includes the URL to post."),
     Browsable(true),
     DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
     ]
     public string URL {
         get {
             try {
                 return obj.GetCurrentUrl();
             }
             catch(MailException ge) {
                 throw new IPWorksException(ge, "GRPC"); }
         }
         set {
             try {
                 // The constructor assigns "" through this same call to establish the default.
                 obj.NavigateTo(value); 
             }
             catch(MailException ge) {
                 throw new IPWorksException(ge, "GRPC"); }
         }
     }

     /// <summary>
     ///   This property includes the number of packed fields or instances of the field specified by <c>XPath</c>.
     /// </summary>
     /// <remarks>
     ///   If <c>XPath</c> ends with a digit character, indicating it refers to an instance of a specific field, <c>XCount</c> will be 1 after validating <c>XPath</c> successfully, if the field is encoded in the message.  If <c>XPath</c> ends with ".", the size of the root object is returned.  If the end of <c>XPath</c> is not one of these, <c>XCount</c> is the number of packed fields encoded in the message. Packed fields must be the last element prior to the end of <c>XPath</c> to be validly parsed.
     /// </remarks>
     [
     DefaultValue(0),
     ReadOnly(true),
     Category("GRPC"),
     Description("This property includes the number of packed fields or instances of the field specified by XPath ."),
     Browsable(true),
     DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
     ]
     public int XCount {
         get {
             try {
                 // Meaningful only after BeginReadPacked or after setting XPath; see the remarks
                 // above for how the value is chosen.
                 return obj.GetCurrentCount();
             }
             catch(MailException ge) {
                 throw new IPWorksException(ge, "GRPC"); }
         }
     }

     /// <summary>
     ///   This property provides a way to point to a specific field in the message.
     /// </summary>
     /// <remarks>
     ///   This property allows a program to specify a path to specify a field encoded in the message. The path is separated by periods (e.g. "1.3.4"), and a number can be used to point to an instance of a particular field.  For example "3.2.1" will point to the first instance of the message nested eight levels deep.  See the Customizing the Interface section for more information.
     /// </remarks>
     [
     DefaultValue(""),
     Category("GRPC"),
     Description("This property provides a way to point to a specific field in the message."),
     Browsable(true),
     DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
     ]
     public string XPath {
         get {
             try {
                 return obj.GetXPath();
             }
             catch(MailException ge) {
                 throw new IPWorksException(ge, "GRPC"); }
         }
         set {
             try {
                 // Set after the WriteXxx calls, as the BeginWriteMessage remarks require.
                 obj.SetXPath(value); 
             }
             catch(MailException ge) {
                 throw new IPWorksException(ge, "GRPC"); }
         }
     }
    /// <summary>
    /// Overload without a token; same as passing CancellationToken.None. Every method below has one
    /// of these.
    /// </summary>
    public Task BeginReadMessage()
    {
        return BeginReadMessage(CancellationToken.None);
    }
    /// <summary>
    ///   Reads a message from the gRPC connection.
    /// </summary>
    /// <remarks>
    ///   This method should be called when finished setting HTTP request properties.  The method will not return until the operation completes.
    /// </remarks>
    public async Task BeginReadMessage(CancellationToken cancellationToken) {
        // Every public method follows this order: reject after Dispose, take the wire-call
        // reference once, check the license, then enter objLock. The license check runs before the
        // lock, so an unlicensed call fails without waiting for another call to finish.
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        // Local copy: the rest of the call, including the finally, works on this one reference.
        AsyncGrpcEngine localObj = obj;
        // obj is null only when creating the wire-call object threw a MailException, which the
        // constructor swallows. That case is reported as ObjectDisposedException too.
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        // The wait honours cancellationToken. When entered is false, this call neither installs
        // nor clears a token, so the token of the call that holds the lock stays in force.
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        // AcquireKey only after a real entry. ReleaseCurrentKey below receives the same flag so
        // the two match.
        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                // Installed on the wire-call object for the length of this call, so work done
                // inside it sees this call's token.
                localObj.SetCancellationToken(cancellationToken);
            }

            // Starts reading the received message; Status is documented as set at this point.
            await localObj.BeginReadMessageAsync();
        }
        catch(MailException ge) {
            // A TaskCanceledException anywhere in the inner chain is rethrown as is. Every other
            // MailException is wrapped in IPWorksException tagged "GRPC".
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            // Reset to None so a cancelled token from this call can't affect the next call.
            // Skipped after Dispose.
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            // Runs whether or not the lock was entered; the flag tells it which case applies.
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task<int> BeginReadPacked(int wireType)
    {
        return BeginReadPacked(wireType, CancellationToken.None);
    }
    /// <summary>
    ///   Attempts to read the packed field from received message body with the specified wire type.
    /// </summary>
    /// <remarks>
    ///   This method reads a packed message and attempts to read packed fields with the specified wire type.   For example, if BeginReadPacked is called with WireType = 1, only packed fields with wire type 1 can be read using ReadPackedBool, ReadPackedDouble, etc.  EndReadPacked may also be called after reading a single packed field.
    /// <para>XCount will contain the number of fields in the packed message, which can be iterated through by calling ReadPackedXxx once for each packed field.  On the last packed field, EndReadPacked should be called instead of the ReadXxx, to ensure there are no errors due to a wire type mismatch.  EndReadPacked may also be called for single field packed messages too.  This should be used to read nested packed messages of length-delimited wire type.</para>
    /// </remarks>
    public async Task<int> BeginReadPacked(int wireType, CancellationToken cancellationToken) {
        // Same guard and lock sequence as BeginReadMessage. The result is the packed-field count
        // for wireType, and only fields of that wire type can then be read.
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            // The returned count tells how many ReadPackedXxx calls follow, with EndReadPacked
            // allowed in place of the last one.
            return await localObj.ReadPackedCountAsync(wireType);
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task BeginWriteMessage()
    {
        return BeginWriteMessage(CancellationToken.None);
    }
    /// <summary>
    ///   Prepares an empty gRPC message.
    /// </summary>
    /// <remarks>
    ///   This method prepares to construct a message body to send for a particular gRPC URL endpoint.  The WriteXxx functions will write each field, and need to be called before setting the XPath.  The end of the message may be set with EndWriteMessage, which will then assemble the message body.  Another way to assemble the message body is to set the MessageDataB (or MessageData) and call EndWriteMessage.
    /// </remarks>
    public async Task BeginWriteMessage(CancellationToken cancellationToken) {
        // Starts an empty outgoing message. WriteXxx calls only make sense between this and
        // EndWriteMessage.
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            await localObj.BeginWriteMessageAsync();
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task BeginWritePacked()
    {
        return BeginWritePacked(CancellationToken.None);
    }

    /// <summary>
    /// Packed counterpart of BeginWriteMessage. It must be closed with EndWritePacked, not
    /// EndWriteMessage.
    /// </summary>
    public async Task BeginWritePacked(CancellationToken cancellationToken) {
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            await localObj.BeginPackedMessageAsync();
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task CalcAuthorization()
    {
        return CalcAuthorization(CancellationToken.None);
    }
    /// <summary>
    ///   Generates a valid authentication string if possible.
    /// </summary>
    /// <remarks>
    ///   This method is used to generate an authentication string from the URL.
    /// </remarks>
    public async Task CalcAuthorization(CancellationToken cancellationToken) {
        // Builds the authorization value from the URL. Calling it after changing the URL keeps
        // Authorization in step.
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            await localObj.PrepareRequestAsync();
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    private readonly AsyncReentrantLock objLock = new AsyncReentrantLock();
    public Task<string> Config(string configurationString)
    {
        return Config(configurationString, CancellationToken.None);
    }
    /// <summary>
    ///   Sets or retrieves a configuration setting.
    /// </summary>
    /// <remarks>
    ///   Config is a generic method available in every IPWorks component.  It is used to set and retrieve configuration settings for the component.
    ///   These settings are similar in function to properties, but are rarely used. They exist mainly to configure input on a per-need basis rather than to store description of the current state of the component.
    /// <para>Query the special configuration setting <i>BuildInfo</i> to retrieve a detailed build description of the IPWorks component on the current platform.  For example, in C# code:</para>
    /// <code>
    /// string s = grpc.Config("BuildInfo");
    /// </code>
    /// <para>Query the configuration setting <i>LicenseInfo</i> to retrieve details about the current license on the component.</para>
    /// <para>This configuration setting also allows the programmer to simulate any value for one of the design-time licensing properties (those marked with the DesigntimeOnly attribute).  This may be helpful, for example, if you wish to verify certain design-time behavior based on that property value.</para>
    /// <para>For example, in .NET and Java, the setting <i>LicenseInfo.User</i> will return the <c>developer</c> value from the machine-wide license at design time, and "" at runtime in .NET (where the entire RuntimeLicense property can be sent to Config)</para>
    /// <para>Alternatively, <c>grpc.Config("LicenseInfo.User=""")</c> may be used to set the property value used for the current instance of the class.  In this case, the license check will fail and the component will not function in the designer.</para>
    /// <para>Similarly, <c>grpc.Config("LicenseInfo.User=""ABC""")</c> may be used to set the property value used for the current instance of the class.  In this case, the license check will also fail because it uses a different value than the machine-wide license.</para>
    /// <para>To simulate a successful license check at runtime, begin by setting <c>grpc.Config("LicenseInfo.User=""ABC""")</c>, or with the same value you used at design time. Then execute <c>grpc.Config("LicenseInfo.RuntimeLicense=""ABC""")</c> using the exact same value that was used at design time.  This will set the correct <c>RuntimeLicense</c> property value needed to initialize the component and load it Userly in the designer.</para>
    /// <para>The value of the <c>RuntimeLicense</c> property contains information about the license validity (expiration date, user, and so on), and the list of components licensed. This information is RSA-encrypted along with a signature to prevent tampering.</para>
    /// <para>If using the value from design time in a runtime (non-design) application, you must also omit the <c>developer</c> entirely from your value in the licenses file.  This will prevent the license check from entering a special design-time mode that allows all licenses on the machine.</para>
    /// </remarks>
    public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
        // The queries below are answered before RTKCheck and before the lock, so they work without
        // a valid runtime license and while another call holds the lock. Matching is exact and
        // case-sensitive: "buildinfo" falls through to ConfigAsync.
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        if (configurationString == "NodeID"){
              return NodeIdProvider.GetNodeId();
        }
        else if (configurationString == "BuildInfo") {
             return "26.0.9785";
        }
        else if (configurationString == "MajorVersion") {
             return "26";
        }
        else if (configurationString == "LicenseInfo") {
             // Uses the same product argument as RuntimeLicense and RTKCheck; the three must stay
             // in step.
             return LicenseHelper.GetLicenseInfo(35, typeof(GRPC), rtk, "");
        }
        else if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
        {
            // Reached for a FIPS assignment such as " usefipscompliantapi=true" (trimmed,
            // case-insensitive, '=' required after the name). A bare query without '=' skips this.
            // Either way the string then continues to ConfigAsync.
            LicenseHelper.EnableFips(rtk);
        }
        // Every other configuration string, including the FIPS assignment, needs a passing license
        // check.
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            // Returns the wire-call object's answer. For assignments this is whatever ConfigAsync
            // returns, not necessarily the new value.
            return await localObj.ConfigAsync(configurationString);
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task DoEvents()
    {
        return DoEvents(CancellationToken.None);
    }
    /// <summary>
    ///   Processes events from the internal message queue.
    /// </summary>
    /// <remarks>
    ///   This methods processes any incoming messages targeted for the GRPC component.  All events will be processed inside this call.  No user interface is provided.
    /// </remarks>
    public async Task DoEvents(CancellationToken cancellationToken) {
        // Processes queued events under objLock, so event handlers raised here run while this call
        // holds the lock.
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            await localObj.DoEventsAsync();
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task EndReadMessage()
    {
        return EndReadMessage(CancellationToken.None);
    }
    /// <summary>
    ///   Ends reading a message body from a gRPC connection.
    /// </summary>
    /// <remarks>
    ///   This method ends reading a received message, and performs any cleanup as necessary.  Call this after BeginReadMessage and reading all fields with ReadXxx.
    /// </remarks>
    public async Task EndReadMessage(CancellationToken cancellationToken) {
        // Closes a read started by BeginReadMessage. It uses the same lock and token rules, so it
        // can't interleave with a ReadXxx from another caller.
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            await localObj.EndReadMessageAsync();
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task EndReadPacked()
    {
        return EndReadPacked(CancellationToken.None);
    }
    /// <summary>
    ///   Finalizes a packed message body.
    /// </summary>
    /// <remarks>
    ///   This method should be called after a packed message body has been read to ensure the internal parser's state is valid.  Once all packed messages are read (the XCount is the last field of the packed message), EndReadPacked may be called to ensure the message was successfully parsed with a valid wire type.
    ///   An error will be thrown if the wire type does not match the expected WireType from BeginReadPacked.
    /// </remarks>
    public async Task EndReadPacked(CancellationToken cancellationToken) {
        // Closes a packed read. The wire type read at the end must match the one given to
        // BeginReadPacked.
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            await localObj.EndReadPackedAsync();
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task EndWriteMessage()
    {
        return EndWriteMessage(CancellationToken.None);
    }
    /// <summary>
    ///   Finalizes the message prior to POSTing.
    /// </summary>
    /// <remarks>
    ///   Before issuing a request, include any fields with BeginWriteMessage and WriteXxx.  Once all fields are added, call EndWriteMessage to construct the message body to be sent to the server.  The completed message body can be retrieved with MessageDataB and sent with Post.
    ///   Before calling Post it is possible modify the message body retrieved by the MessageDataB property or the MessageData property (for text messages).  Note that if modifying MessageDataB or MessageData to a completed message, the EndWriteMessage method is not necessary.
    /// </remarks>
    public async Task EndWriteMessage(CancellationToken cancellationToken) {
        // Assembles the outgoing body from the written fields, or from MessageDataB when that was
        // set instead.
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            await localObj.EndWriteMessageAsync();
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task EndWritePacked()
    {
        return EndWritePacked(CancellationToken.None);
    }

    /// <summary>
    /// Closes a packed write started by BeginWritePacked.
    /// </summary>
    public async Task EndWritePacked(CancellationToken cancellationToken) {
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            await localObj.EndPackedMessageAsync();
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task<bool> HasXPath(string XPath)
    {
        return HasXPath(XPath, CancellationToken.None);
    }
    /// <summary>
    ///   Validates whether the XPath specified is a valid path in the message.
    /// </summary>
    /// <remarks>
    ///   This method checks if the specified XPath is a valid path in the message. It will return True if the path is valid, otherwise if will return False.
    /// </remarks>
    public async Task<bool> HasXPath(string XPath, CancellationToken cancellationToken) {
        // Checks a path without keeping it, unlike TryXPath, which goes through a different
        // wire-call member.
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            return await localObj.TryValidateXPathAsync(XPath);
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task Interrupt()
    {
        return Interrupt(CancellationToken.None);
    }
    /// <summary>
    ///   Interrupt the current method.
    /// </summary>
    /// <remarks>
    ///   This method interrupts the currently executing method, if any.
    /// </remarks>
    public async Task Interrupt(CancellationToken cancellationToken) {
        // Goes through the same WaitForLockAsync as every other method. From inside an event
        // handler of a running call, entered is false and the running call's token stays
        // installed.
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            await localObj.CloseAsync2();
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task Post(string URL)
    {
        return Post(URL, CancellationToken.None);
    }
    /// <summary>
    /// Make a gRPC call, sending the data already written to the server and waiting for its response.
    /// </summary>
    /// <remarks>
    /// Issue a request to the gRPC service. The method will not return until the service has finished processing the response.  The 
    ///   <see cref="Status"/>
    ///    will be populated following method return.
    /// </remarks>
    ///   <param name="URL">  The host URL for the gRPC service.  </param>
    public async Task Post(string URL, CancellationToken cancellationToken) {
        // The URL argument is passed per call. This wrapper does not assign it to the URL
        // property.
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            // Sends whatever body EndWriteMessage or MessageDataB left in place; an empty body is
            // passed on as empty.
            await localObj.PutAsync(URL);
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task<bool> ReadBool()
    {
        return ReadBool(CancellationToken.None);
    }
    /// <summary>
    /// Reads the next bool value.
    /// </summary>
    /// <remarks>
    /// This message reads the next message encoded as 'bool'.  
    /// </remarks>
    public async Task<bool> ReadBool(CancellationToken cancellationToken) {
        // Reads the next field as bool under the shared lock rules. The read position advances, so
        // call order must follow field order.
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            return await localObj.ReadBoolAsync();
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task<byte[]> ReadBytes()
    {
        return ReadBytes(CancellationToken.None);
    }
    /// <summary>
    ///   Reads the next bytes value.
    /// </summary>
    /// <remarks>
    ///   This message reads the next message encoded as 'bytes'.
    /// </remarks>
    public async Task<byte[]> ReadBytes(CancellationToken cancellationToken) {
        // Reads a length-delimited value as raw bytes; no charset is applied.
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            return await localObj.ReadBytesAsync();
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task<string> ReadDouble()
    {
        return ReadDouble(CancellationToken.None);
    }
    /// <summary>
    ///   Reads the next double value.
    /// </summary>
    /// <remarks>
    ///   This message reads the next message encoded as 'double', which will be a 64-bit hexadecimal value.
    /// </remarks>
    public async Task<string> ReadDouble(CancellationToken cancellationToken) {
        // Double values cross this API as text, not System.Double, so this wrapper does no
        // binary-to-decimal rounding.
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            return await localObj.ReadDoubleTextAsync();
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task<int> ReadFieldNumber()
    {
        return ReadFieldNumber(CancellationToken.None);
    }
    /// <summary>
    ///   Reads the next field number in the body.
    /// </summary>
    /// <remarks>
    ///   This method reads the next field number encoded as 'int32' in message body.
    /// </remarks>
    public async Task<int> ReadFieldNumber(CancellationToken cancellationToken) {
        // Call before each ReadXxx so the caller can pick the matching read or ReadSkip for fields
        // it doesn't handle.
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            return await localObj.ReadFieldNumberAsync();
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task<int> ReadFixed32()
    {
        return ReadFixed32(CancellationToken.None);
    }
    /// <summary>
    /// Reads the next fixed32 value.
    /// </summary>
    /// <remarks>
    /// This message reads the next message encoded as 'fixed32'.
    /// </remarks>
    public async Task<int> ReadFixed32(CancellationToken cancellationToken) {
        // fixed32 travels here as int, so an unsigned value above 2147483647 can't come back as a
        // positive number.
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            return await localObj.ReadFixed32Async();
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task<long> ReadFixed64()
    {
        return ReadFixed64(CancellationToken.None);
    }
    /// <summary>
    /// Reads the next fixed64 value.
    /// </summary>
    /// <remarks>
    /// This message reads the next message encoded as 'fixed64'.
    /// </remarks>
    public async Task<long> ReadFixed64(CancellationToken cancellationToken) {
        // fixed64 travels here as long, so an unsigned value above 9223372036854775807 can't come
        // back as a positive number.
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            return await localObj.ReadFixed64Async();
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task<string> ReadFloat()
    {
        return ReadFloat(CancellationToken.None);
    }
    /// <summary>
    ///   Reads the next float value.
    /// </summary>
    /// <remarks>
    ///   This message reads the next message encoded as 'float', which will be a 32-bit hexadecimal value.
    /// </remarks>
    public async Task<string> ReadFloat(CancellationToken cancellationToken) {
        // Float values cross this API as text, like ReadDouble.
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            return await localObj.ReadFloatTextAsync();
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task<int> ReadInt32()
    {
        return ReadInt32(CancellationToken.None);
    }
    /// <summary>
    ///   Reads the next int32 value.
    /// </summary>
    /// <remarks>
    ///   This message reads the next message encoded as 'int32'.
    /// </remarks>
    public async Task<int> ReadInt32(CancellationToken cancellationToken) {
        // Reads the next field as int32 under the shared lock rules.
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            return await localObj.ReadInt32Async();
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task<long> ReadInt64()
    {
        return ReadInt64(CancellationToken.None);
    }
    /// <summary>
    /// Reads the next int64 value.
    /// </summary>
    /// <remarks>
    /// This message reads the next message encoded as 'int64'.
    /// </remarks>
    public async Task<long> ReadInt64(CancellationToken cancellationToken) {
        // Reads the next field as int64 under the shared lock rules.
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            return await localObj.ReadInt64Async();
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task<int> ReadSint32()
    {
        return ReadSint32(CancellationToken.None);
    }
    /// <summary>
    ///   Reads the next sint32 value.
    /// </summary>
    /// <remarks>
    ///   This message reads the next message encoded as 'sint32'.
    /// </remarks>
    public async Task<int> ReadSint32(CancellationToken cancellationToken) {
        // For a field written as sint32, this is the matching read. ReadInt32 on such a field
        // would see the ZigZag form, for example 1 where -1 was sent.
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            return await localObj.ReadSint32Async();
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task<long> ReadSint64()
    {
        return ReadSint64(CancellationToken.None);
    }
    /// <summary>
    /// Reads the next sint64 value.
    /// </summary>
    /// <remarks>
    /// This message reads the next message encoded as 'sint64'.
    /// </remarks>
    public async Task<long> ReadSint64(CancellationToken cancellationToken) {
        // Matching read for sint64 fields, for the same ZigZag reason as ReadSint32.
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            return await localObj.ReadSint64Async();
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task ReadSkip()
    {
        return ReadSkip(CancellationToken.None);
    }
    /// <summary>
    ///   Skips the next message value.
    /// </summary>
    /// <remarks>
    ///   This method skips reading the next message field.  This method also works with nested messages as they are read lazily.  They will be skipped until next BeginReadMessage.
    /// </remarks>
    public async Task ReadSkip(CancellationToken cancellationToken) {
        // Moves the read position past the next value without returning it. Nested messages are
        // skipped whole.
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            await localObj.SkipFieldAsync();
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task<string> ReadString()
    {
        return ReadString(CancellationToken.None);
    }
    /// <summary>
    ///   Reads the next string value.
    /// </summary>
    /// <remarks>
    ///   This message reads the next message encoded as 'string'.
    /// </remarks>
    public async Task<string> ReadString(CancellationToken cancellationToken) {
        // Reads a length-delimited value as text.
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            return await localObj.ReadStringAsync();
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task Reset()
    {
        return Reset(CancellationToken.None);
    }
    /// <summary>
    ///   Resets XPath to the default value.
    /// </summary>
    /// <remarks>
    ///   This method is used to restore XPath to its default value.  Typically, XPath is set automatically during BeginWriteMessage or BeginReadMessage.  This method is useful multi-service implementations where the component is being repurposed rather than recreated.
    /// </remarks>
    public async Task Reset(CancellationToken cancellationToken) {
        // Restores XPath to its default so a reused instance doesn't start from the previous
        // call's path.
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            await localObj.InterruptAsync();
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task<bool> TryXPath(string xpath)
    {
        return TryXPath(xpath, CancellationToken.None);
    }
    /// <summary>
    /// Sets XPath to the specified value and indicates via return value if implementation found the field in message body.
    /// </summary>
    /// <remarks>
    /// This method is used to lazy-parse a message body while reading it.  Use it in cases where the XPath may or may not exist depending on the message type.   This method will return false if the field is not found instead of throwing an error.
    /// </remarks>
    public async Task<bool> TryXPath(string xpath, CancellationToken cancellationToken) {
        // Returns false instead of throwing when the field is absent, for paths that exist only in
        // some message types.
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            return await localObj.TryApplyXPathAsync(xpath);
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task WriteBool(bool value)
    {
        return WriteBool(value, CancellationToken.None);
    }
    /// <summary>
    /// Per the Protocol Buffers encoding, true is the varint 1 and false is 0, one byte each.
    /// </summary>
    public async Task WriteBool(bool value, CancellationToken cancellationToken) {
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            await localObj.WriteBoolAsync(value);
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task WriteBytes(byte[] value)
    {
        return WriteBytes(value, CancellationToken.None);
    }
    /// <summary>
    /// Written length-delimited: a varint length, then the bytes. A 300-byte value gets the
    /// two-byte prefix 0xAC 0x02.
    /// </summary>
    public async Task WriteBytes(byte[] value, CancellationToken cancellationToken) {
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            await localObj.WriteBytesAsync(value);
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task WriteDouble(string value)
    {
        return WriteDouble(value, CancellationToken.None);
    }
    /// <summary>
    /// Takes text, like ReadDouble returns text; no System.Double parsing happens in this wrapper.
    /// </summary>
    public async Task WriteDouble(string value, CancellationToken cancellationToken) {
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            await localObj.WriteDoubleAsync(value);
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task WriteFieldNumber(int value)
    {
        return WriteFieldNumber(value, CancellationToken.None);
    }
    /// <summary>
    /// Protocol Buffers field numbers run from 1 to 536870911, with 19000 to 19999 reserved by the
    /// standard.
    /// </summary>
    public async Task WriteFieldNumber(int value, CancellationToken cancellationToken) {
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            await localObj.WriteFieldNumberAsync(value);
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task WriteFixed32(int value)
    {
        return WriteFixed32(value, CancellationToken.None);
    }
    /// <summary>
    /// Per the standard, fixed32 always takes four bytes whatever the value, so -1 and 1 cost the
    /// same.
    /// </summary>
    public async Task WriteFixed32(int value, CancellationToken cancellationToken) {
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            await localObj.WriteFixed32Async(value);
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task WriteFixed64(long value)
    {
        return WriteFixed64(value, CancellationToken.None);
    }
    /// <summary>
    /// Per the standard, fixed64 always takes eight bytes whatever the value.
    /// </summary>
    public async Task WriteFixed64(long value, CancellationToken cancellationToken) {
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            await localObj.WriteFixed64Async(value);
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task WriteFloat(string value)
    {
        return WriteFloat(value, CancellationToken.None);
    }
    /// <summary>
    /// Takes text, like ReadFloat returns text.
    /// </summary>
    public async Task WriteFloat(string value, CancellationToken cancellationToken) {
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            await localObj.WriteFloatAsync(value);
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task WriteInt32(int value)
    {
        return WriteInt32(value, CancellationToken.None);
    }
    /// <summary>
    /// Per the standard, a negative int32 is sign-extended to 64 bits on the wire, so -1 takes ten
    /// bytes. WriteSint32 keeps it to one.
    /// </summary>
    public async Task WriteInt32(int value, CancellationToken cancellationToken) {
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            await localObj.WriteInt32Async(value);
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task WriteInt64(long value)
    {
        return WriteInt64(value, CancellationToken.None);
    }
    /// <summary>
    /// As a varint, -1 takes ten bytes and 1 takes one.
    /// </summary>
    public async Task WriteInt64(long value, CancellationToken cancellationToken) {
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            await localObj.WriteInt64Async(value);
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task WriteSint32(int value)
    {
        return WriteSint32(value, CancellationToken.None);
    }
    /// <summary>
    /// Per the standard, sint32 uses ZigZag so small negatives stay short: -1 encodes as 1, 1 as 2,
    /// -2 as 3.
    /// </summary>
    public async Task WriteSint32(int value, CancellationToken cancellationToken) {
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            await localObj.WriteSint32Async(value);
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task WriteSint64(long value)
    {
        return WriteSint64(value, CancellationToken.None);
    }
    /// <summary>
    /// ZigZag over 64 bits: -1 encodes as 1, 1 as 2, and Int64.MinValue as the largest unsigned
    /// value.
    /// </summary>
    public async Task WriteSint64(long value, CancellationToken cancellationToken) {
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            await localObj.WriteSint64Async(value);
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }
    public Task WriteString(string value)
    {
        return WriteString(value, CancellationToken.None);
    }
    /// <summary>
    /// Written length-delimited. Per the standard the length counts UTF-8 bytes, not characters, so
    /// "é" is one character but adds two bytes.
    /// </summary>
    public async Task WriteString(string value, CancellationToken cancellationToken) {
        if (disposed) { throw new System.ObjectDisposedException("GRPC"); }
        AsyncGrpcEngine localObj = obj;
        if (localObj == null) { throw new System.ObjectDisposedException("GRPC"); }
        RTKCheck();
        var entered = await objLock.WaitForLockAsync(cancellationToken); // avoid double entry of sync/async method (or double callback)

        if (entered) { objLock.AcquireKey(); }
        try 
        {
            if (entered)
            {
                localObj.SetCancellationToken(cancellationToken);
            }

            await localObj.WriteStringAsync(value);
        }
        catch(MailException ge) {
            CheckCancelException(ge);
            throw new IPWorksException(ge, "GRPC"); }
        finally { 
            if (entered && !disposed)
            {
                localObj.SetCancellationToken(CancellationToken.None);
            }
            objLock.ReleaseCurrentKey(entered);
        }
    }

     [ParenthesizePropertyName(true)]
     [Editor("nsoftware.async.IPWorks.AboutGRPCTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
     [Description("Information about the component. Click to visit the product web page.")]
     [DefaultValue("IPWorks 2026 - www.nsoftware.com")]
     public string About {
         // Fixed text, independent of any setting.
         get { return "IPWorks 2026 [Build 9785]"; }
         // Assignments are ignored so the designer can list About but never change it.
         set { }
     }

	 /// <summary>
	 /// Walks the exception and its InnerException chain and rethrows the first
	 /// TaskCanceledException, so a cancelled call surfaces as cancellation rather than
	 /// IPWorksException. Only TaskCanceledException is matched; a plain OperationCanceledException
	 /// in the chain stays wrapped. When nothing matches, this returns and the caller wraps the
	 /// original.
	 /// </summary>
	 void CheckCancelException(Exception ex) {
		for (Exception e = ex; e != null; e = e.InnerException) {
			if(e is TaskCanceledException) {
				throw e;
			}
		}
	 }

 #region Constructors and Destructors
	 

     /// <summary>
     /// Parameterless form for code and the designer: no container, no runtime key.
     /// </summary>
     public GRPC()
         : this((IContainer)null) {
     }


     /// <summary>
     /// Supplying rtk runs the license check during construction instead of on first use.
     /// </summary>
     public GRPC(string rtk)
         : this((IContainer)null, rtk) {
     }
     /// <summary>
     /// Container form used by the designer so the component is disposed along with its container.
     /// </summary>
     public GRPC(IContainer container)
         : this(container, null) {
     }

     public GRPC(IContainer container, string rtk) {
         // Added to the container first, so the container holds it even if a non-Mail exception
         // escapes the setup below.
         if (container != null) container.Add(this);

         // A MailException during setup is swallowed. obj may then be null, and public methods
         // report a null obj as ObjectDisposedException.
         try {                 

             // The runner is created before the wire-call object, which takes it as an argument,
             // and gets its Context only afterwards, because each refers to the other.
             syncObj = new EventCallRunner(objLock);
             obj = new AsyncGrpcEngine(this, syncObj);
             syncObj.Context = obj;
             // These values mirror the DefaultValue attributes on the matching properties
             // (frNever, 0, empty bytes, sslpAutomatic, 60, 0, ""). The designer then treats a
             // fresh component as unchanged and serializes none of them, so change both together.
             obj.SetProductName("IPWorks"); obj.SetBuildNumber("9785"); obj.SetAuthorization(""); obj.SetRedirectMode((int)GRPCFollowRedirects.frNever); obj.SetTimeout9(0); obj.SetMessageBytes(new byte[0]); obj.SetSslProvider((int)GRPCSSLProviders.sslpAutomatic); obj.SetTimeout(60); obj.SetRangeOffset(0); obj.NavigateTo(""); obj.SetXPath("");
         }
         catch (MailException) { }

         // Check for design-time and run-time license validation
         if (LicenseChecker.IsLicensed()) { rtk_pass = true; return; }
         else if (rtk != null) { 
             // An explicit key is stored and checked at once. Design time returned earlier with
             // rtk_pass already true.
             this.rtk = rtk; 
             RTKCheck();
         }
         else
         {
             // This branch swaps in a RuntimeLicenseContext for the Validate call and restores the
             // previous context in the finally.
             if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
             {
                 // LicenseManager.CurrentContext is process-wide, so the swap happens under a lock
                 // on the LicenseManager type. LockContext with the shared static key blocks other
                 // code from changing the context meanwhile.
                 lock (typeof(LicenseManager))
                 {
                     LicenseContext prevCtx = LicenseManager.CurrentContext;
                     try
                     {
                         LicenseManager.CurrentContext = new RuntimeLicenseContext();
                         LicenseManager.LockContext(licenseManagerLock);
                         LicenseManager.Validate(typeof(GRPC), this);
                     }
                     catch(System.Exception)
                     {
                         // A failed validation leaves the component constructed with rtk_pass
                         // false, so RTKCheck checks again on the first method call.
                         return;
                     }
                     finally
                     {
                         // Unlock comes before the restore because setting CurrentContext while it
                         // is locked throws InvalidOperationException.
                         LicenseManager.UnlockContext(licenseManagerLock);
                         LicenseManager.CurrentContext = prevCtx;
                     }
                 }
             }
             else
             {
                 // The returned License is kept in lob and released in MyDispose.
                 lob = LicenseManager.Validate(typeof(GRPC), this);
             }
         }
     }
	 private string rtk;
	 /// <summary>
	 /// Set once the check has passed, or at design time; after that RTKCheck does nothing.
	 /// </summary>
	 private bool rtk_pass;
     [DefaultValue("")]
     [Category("GRPC")]
     [Description("Runtime license key (derived automatically from the development license).")]
     [Browsable(false)]
     [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
     public string RuntimeLicense {
         // A stored non-empty key wins. Otherwise one is derived through LicenseHelper and cached
         // in rtk. Failures are swallowed and "" is returned, so reading this property never
         // throws.
         get {
             if (rtk != null && rtk.Length > 0) return rtk;
             try {
                 int err = 0;
                 rtk = LicenseHelper.GetRuntimeLicense(35, typeof(GRPC), ref err);
             }catch (Exception) {}
             return rtk ?? "";
         }
         set {
             // Null or "" leaves the current key unchanged.
             if (value != null && value.Length > 0) rtk = value;
             // "-" clears the key: the line above stores it, and this one replaces it with null.
             if (value == "-") rtk = null;
         }
     }

     private void RTKCheck() {
         // rtk_pass is set only after CheckRuntimeLicense returns, so a check that throws is
         // repeated on every call until it passes.
         if (!rtk_pass) { LicenseHelper.CheckRuntimeLicense(35, typeof(GRPC), rtk); rtk_pass = true; }
     }

     private void MyDispose() {
         // lob is nulled after disposal so repeated Dispose calls release it only once.
         if (lob != null) { lob.Dispose(); lob = null; }
         // obj keeps its reference afterwards. Public methods rely on the disposed flag, not a
         // null obj, to refuse work.
         if (obj != null) obj.Dispose();
     }

     private System.ComponentModel.License lob;

     /// <summary>
     /// MyDispose runs before the disposed flag is tested, so it runs on every Dispose call,
     /// including the finalizer-free designer teardown path.
     /// </summary>
     protected override void Dispose(bool disposing)
     {
         try
         {
             MyDispose();

             if (!this.disposed)
             {
                 // Note that this is not thread safe.
                 // Another thread could start disposing the object
                 // after the managed resources are disposed,
                 // but before the disposed flag is set to true.
                 // If thread safety is necessary, it must be
                 // implemented by the client.

             }
             this.disposed = true;
         }
         finally
         {
             // In the finally so Component still removes itself from its container and raises
             // Disposed even when MyDispose throws.
             base.Dispose(disposing);
         }
     }
#endregion


 /// <summary>
 /// Created in the constructor and never reassigned in this class; null only if that creation
 /// failed.
 /// </summary>
 private AsyncGrpcEngine obj;
 /// <summary>
 /// Receives the same objLock instance this class uses, so event dispatch and public methods see
 /// one lock.
 /// </summary>
 private EventCallRunner syncObj;
 /// <summary>
 /// Checked at the start of every public method; set by Dispose.
 /// </summary>
 private bool disposed = false;
 }
}
