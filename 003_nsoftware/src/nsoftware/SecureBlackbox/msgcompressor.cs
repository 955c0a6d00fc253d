/*
 * Wraps a core MessageCompressorComponent as a .NET component whose input and output can be given
 * as byte arrays, file paths or streams. Each property forwards to the component and rethrows core
 * SecureBlackboxErrorBase errors as SecureBlackboxMessageCompressorException. The constructor
 * builds the component and settles the runtime licence where it can. When it cannot, rtk_pass
 * stays false, and Compress, CompressAsync, Config, DoAction and Reset run
 * RuntimeKeyStore.CheckRuntimeKey before doing their work until one check passes. FireError,
 * FireNotification and FireSupercoreIntercept raise the matching events and turn exceptions from
 * user handlers into recorded core errors, while CompressAsync runs the same compression in a Task
 * and refuses a new call while an earlier one is still marked pending.
 */
using System;
using App.Events;
using System.IO;
using System.Runtime;
using System.ComponentModel;
using System.ComponentModel.Design;
using Core;
using System.Threading.Tasks;
using Neo;

namespace nsoftware.SecureBlackbox
{
		/// <summary>
		/// Exception type that wraps core errors; the internal constructor is the one every
		/// forwarding property and method in MessageCompressor uses.
		/// </summary>
		[Serializable]
		public class SecureBlackboxMessageCompressorException: nsoftware.SecureBlackbox.SecureBlackboxException
		{
			public SecureBlackboxMessageCompressorException():base()
			{
			}

			public SecureBlackboxMessageCompressorException(string msg) : base(msg)
			{
			}

			public SecureBlackboxMessageCompressorException(string msg, Exception e) : base(msg, e)
			{
			}

			internal SecureBlackboxMessageCompressorException(SecureBlackboxErrorBase e) : base (e)
			{
			}
		}

		/// <summary>
		/// Arguments for OnSupercoreIntercept; FireSupercoreIntercept fills the operation id, the
		/// id string and the underlying object through the internal fields, and only Charset is
		/// settable from outside.
		/// </summary>
		public class MessageCompressorSupercoreInterceptEventArgs: EventArgs
		{
			internal string _charset;
			internal int _opId;
			internal string _id;
			internal object _obj;
			public int OpId
			{
				get { return _opId; }
			}
			public string Id
			{
				get { return _id; }
			}
			public object Obj
			{
				get { return _obj; }
			}

			/// <summary>
			/// FireSupercoreIntercept sets this to the component name before calling handlers.
			/// </summary>
			public string Charset
			{
				get { return _charset; }
				set { _charset = value; }
			}

			public MessageCompressorSupercoreInterceptEventArgs()
			{
			}

		}

		/// <summary>
		/// Arguments for OnError, filled either by FireError or by the handler-exception paths of
		/// the other Fire methods; Charset here is visible only inside the assembly.
		/// </summary>
		public class MessageCompressorErrorEventArgs: EventArgs
		{
			internal string Charset;
			internal int _ErrorCode;
			internal string _Description;

			public int ErrorCode
			{
				get { return _ErrorCode; }
			}
			public string Description
			{
				get { return _Description; }
			}

			public MessageCompressorErrorEventArgs()
			{
			}

		}

		/// <summary>
		/// Arguments for OnNotification, filled by FireNotification with the event id and parameter
		/// strings passed to it.
		/// </summary>
		public class MessageCompressorNotificationEventArgs: EventArgs
		{
			internal string Charset;
			internal string _EventID;
			internal string _EventParam;

			public string EventID
			{
				get { return _EventID; }
			}
			public string EventParam
			{
				get { return _EventParam; }
			}

			public MessageCompressorNotificationEventArgs()
			{
			}

		}

		/// <summary>
		/// Arguments for CompressCompleted; when no core error was caught, both members keep their
		/// defaults, ErrorCode 0 and Description null.
		/// </summary>
		public class MessageCompressorAsyncCompletedEventArgs: EventArgs
		{
			internal int _ErrorCode;
			internal string _Description;

			public int ErrorCode
			{
				get { return _ErrorCode; }
			}
			public string Description
			{
				get { return _Description; }
			}

			public MessageCompressorAsyncCompletedEventArgs()
			{
			}

		}

		/// <summary>
		/// <p>The MessageCompressor component allows compression of messages. </p>
		/// </summary>
		public class MessageCompressor: IDisposable, IErrorNotificationEvents, ISupercoreEvents
		{
			private static readonly object licenseManagerLock = new object();
			private static object httpCtx = null;

			private static object GetHttpContextBase()
			{
				
				return null;
			}

			private static object GetHttpContext()
			{
				try
				{
					return (httpCtx == null ? GetHttpContextBase() : httpCtx);
				}
				catch
				{
					return null;
				}
			}


			// The core 
			private MessageCompressorComponent obj;
			/// <summary>
			/// Created in the constructor and handed to the component together with this instance.
			/// </summary>
			private object syncObj;
			// Runtime license key
			private string rtk;
			/// <summary>
			/// Becomes true once the licence check has passed or was not needed; after that the
			/// methods skip RuntimeKeyStore.CheckRuntimeKey.
			/// </summary>
			private bool rtk_pass;
			private System.ComponentModel.License lob;

			/// <summary>Creates a new instance of MessageCompressor.</summary>
			public MessageCompressor() : this(null, null)
			{
			}

			/// <summary>Creates a new instance of MessageCompressor.</summary>
			/// <param name="rtk">Runtime license key.</param>
			public MessageCompressor(string rtk) : this(null, rtk)
			{
			}

			/// <summary>Creates a new instance of MessageCompressor.</summary>
			/// <param name="container">The IContainer to which the component should be added.</param>
			public MessageCompressor(System.ComponentModel.IContainer container) : this(container, null)
			{
			}

			/// <summary>
			/// Name of the pending async method, or empty when none is pending; CompressAsync sets
			/// it before starting the Task, and the Task's finally block clears it.
			/// </summary>
			private string asyncMethodName = "";
			/// <summary>Creates a new instance of MessageCompressor.</summary>
			/// <param name="container">The IContainer to which the component should be added.</param>
			/// <param name="rtk">Runtime license key.</param>
			public MessageCompressor(System.ComponentModel.IContainer container, string rtk)
			{
				// Registers a handle with a designer container when one is given, so the container
				// disposes this component.
				if (container != null)
					container.Add(new ContainerHandle(this));

				// Runs before the component exists and outside the try, so any exception it throws
				// leaves the constructor.
				Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
				try
				{
					// Core errors from creating or configuring the component are swallowed below,
					// so construction goes on to the licence step; the values set here match the
					// DefaultValue attributes on CompressionLevel, FIPSMode, InputFile and
					// OutputFile.
					syncObj = new object();
					obj = new MessageCompressorComponent(this, syncObj);
					obj.SetCompressionLevel(6);
			obj.SetDirty(false);
			obj.SetInputPath("");
			obj.SetOutputPath("");
				}
				catch (SecureBlackboxErrorBase)
				{
				}
				// When this returns true no key is needed, so rtk_pass is set and any rtk argument
				// is neither stored nor checked.
				if (FeatureFlags.IsSupported())
				{
					rtk_pass = true;
					return;
				}
				// A supplied key is kept, checked with RuntimeKeyStore.CheckRuntimeKey and then
				// passed to the endpoint, and rtk_pass is set only after the check returns; with
				// no key, rtk_pass stays false and the check waits for the first method call.
				if (rtk != null)
				{
					this.rtk = rtk;
					RuntimeKeyStore.CheckRuntimeKey(275, typeof(MessageCompressor), rtk);
					rtk_pass = true;
Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
					return;
				}

			}

			/// <summary>
			/// Releases lob first and clears it, so a repeat call skips it, then disposes the core
			/// component.
			/// </summary>
			private void MyDispose()
			{
				if (lob != null)
                {
                    lob.Dispose();
                    lob = null;
                }
                if (obj != null)
                    obj.Dispose();
			}

			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			[System.ComponentModel.Browsable(false)]
			[DefaultValue("")]
			[System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
			[Category("MessageCompressor")]
			public string RuntimeLicense
			{
				// Returns the stored key when there is one; otherwise it asks RuntimeKeyStore for
				// a key, ignoring any exception, and caches and publishes a non-empty result,
				// turning null into "" on return.
				get
				{
					if (rtk != null && rtk.Length > 0)
						return rtk;
					try
					{
						int status = 0;
						rtk = RuntimeKeyStore.GetRuntimeKey(275, typeof(MessageCompressor), ref status);
					}
					catch (Exception)
					{
					}
					if (!String.IsNullOrEmpty(rtk))
						{
						NeoOuterLayerEndpoint.SetRtk(rtk);
				}
					return (rtk != null) ? rtk : "";
				}
				// The string "-" clears both the key and the endpoint's copy, and null or empty is
				// ignored; setting a key here leaves rtk_pass as it is, so the key matters only to
				// a check that has not yet passed.
				set
				{
					if (value == "-")
					{
						rtk = null;
Neo.NeoOuterLayerEndpoint.SetRtk("");
						return;
					}
					if (value != null && value.Length > 0)
					{
						rtk = value;
						Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
					}

				}
			}

			/// <summary>
			/// With disposing false nothing happens; only the disposing path releases lob and the
			/// component.
			/// </summary>
			protected virtual void Dispose(bool disposing)
			{
				if (disposing)
				{
					MyDispose();
				}
			}

			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}


			// Events

			public delegate void OnErrorHandler(object sender, MessageCompressorErrorEventArgs e);
			/// <summary>
			/// Information about errors during PKCS#7 message encryption.
			/// </summary>
			[System.ComponentModel.Description("Information about errors during PKCS#7 message encryption.")]
			public event OnErrorHandler OnError;

			public delegate void OnNotificationHandler(object sender, MessageCompressorNotificationEventArgs e);
			/// <summary>
			/// This event notifies the application about an underlying control flow event.
			/// </summary>
			[System.ComponentModel.Description("This event notifies the application about an underlying control flow event.")]
			public event OnNotificationHandler OnNotification;

			public delegate void OnSupercoreInterceptHandler(object sender, MessageCompressorSupercoreInterceptEventArgs e);
			/// <summary>
			/// Allows to work with underlying SBB component.
			/// </summary>
			[System.ComponentModel.Description("Allows to work with underlying SBB component.")]
			public event OnSupercoreInterceptHandler OnSupercoreIntercept;

			/// <summary>
			/// Raised from CompressAsync when its work ends, whether or not compression succeeded;
			/// the synchronous Compress does not raise it.
			/// </summary>
			public delegate void OnCompressCompletedHandler(object sender, MessageCompressorAsyncCompletedEventArgs e);
			public event OnCompressCompletedHandler CompressCompleted;



			[System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
			[System.ComponentModel.Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
			public object SyncRoot 
			{ 
				// Reads and writes the component's context object rather than a field of this
				// class.
				get 
				{
					return obj.GetContext();
				}
				set 
				{
					obj.SetContext(value);
				}
			}

			/// <summary>
			/// Builds event arguments only when a handler is attached, with the component name in
			/// Charset.
			/// </summary>
			[EditorBrowsable(EditorBrowsableState.Never)]
			public void FireSupercoreIntercept(int opId, string id, Object sbbObj)
			{
				if (OnSupercoreIntercept != null)
				{
					MessageCompressorSupercoreInterceptEventArgs e = new MessageCompressorSupercoreInterceptEventArgs();
					e.Charset = obj.GetName();
					e._opId = opId;
					e._id = id;
					e._obj = sbbObj;
					// A handler exception is caught here: it is wrapped with code -1 and a message
					// naming the event, passed to OnError when one is attached, then stored with
					// obj.SetError.
					try
					{
						OnSupercoreIntercept(this, e);
					}
					catch (Exception _e)
					{
						SecureBlackboxErrorBase e2 = new SecureBlackboxErrorBase(_e, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + _e.Message);
						// This OnError call sits outside any try, so an exception from an OnError
						// handler leaves this method and SetError below is not reached.
						if (OnError != null)
						{
							MessageCompressorErrorEventArgs err = new MessageCompressorErrorEventArgs();
							err._ErrorCode = e2.GetErrorCode();
							err._Description = e2.GetDescription();
							OnError(this, err);
						}

						obj.SetError(e2);
					}
				}
			}

			/// <summary>
			/// Unlike the other Fire methods, an exception from an OnError handler is not sent
			/// through OnError again; it is only stored with obj.SetError under code -1.
			/// </summary>
			[EditorBrowsable(EditorBrowsableState.Never)]
			public void FireError(int errorCode, string description)
			{
				if (OnError != null)
				{
					MessageCompressorErrorEventArgs e = new MessageCompressorErrorEventArgs();
					e.Charset = obj.GetName();
					e._ErrorCode = errorCode;
					e._Description = description;
					try
					{
						OnError(this, e);
					}
					catch (Exception _e)
					{
						SecureBlackboxErrorBase e2 = new SecureBlackboxErrorBase(_e, -1, "An unhandled error occurred in the Error event handler: " + _e.Message);
						obj.SetError(e2);
					}
				}
			}

			/// <summary>
			/// Same flow as FireSupercoreIntercept: arguments are built only when a handler is
			/// attached, and a handler exception becomes code -1, goes to OnError if attached, then
			/// to obj.SetError.
			/// </summary>
			[EditorBrowsable(EditorBrowsableState.Never)]
			public void FireNotification(string eventID, string eventParam)
			{
				if (OnNotification != null)
				{
					MessageCompressorNotificationEventArgs e = new MessageCompressorNotificationEventArgs();
					e.Charset = obj.GetName();
					e._EventID = eventID;
					e._EventParam = eventParam;
					try
					{
						OnNotification(this, e);
					}
					catch (Exception _e)
					{
						SecureBlackboxErrorBase e2 = new SecureBlackboxErrorBase(_e, -1, "An unhandled error occurred in the Notification event handler: " + _e.Message);
						if (OnError != null)
						{
							MessageCompressorErrorEventArgs err = new MessageCompressorErrorEventArgs();
							err._ErrorCode = e2.GetErrorCode();
							err._Description = e2.GetDescription();
							OnError(this, err);
						}

						obj.SetError(e2);
					}
				}
			}

			// Component properties

			/// <summary>
			/// Compression level to apply (1-9).
			/// </summary>
			[Category("MessageCompressor")]
			[Browsable(true)]
					[DefaultValue(6)]
					[Description("Compression level to apply (1-9).")]
			public int CompressionLevel 
			{ 
				// Getter and setter pass straight to the component, so any range check on the
				// level happens there; a core error comes back as
				// SecureBlackboxMessageCompressorException.
				get 
				{
					try
					{
						return obj.GetCompressionLevel();
					}
					catch (SecureBlackboxErrorBase _e)
					{
						throw new SecureBlackboxMessageCompressorException(_e);
					}
				}
				set 
				{
					try
					{
						obj.SetCompressionLevel(value);
					}
					catch (SecureBlackboxErrorBase _e)
					{
						throw new SecureBlackboxMessageCompressorException(_e);
					}
				}
			}

			/// <summary>
			/// Reserved.
			/// </summary>
			[Category("MessageCompressor")]
			[Browsable(true)]
			[DefaultValue(false)]
			[Description("Reserved.")]
			public bool FIPSMode 
			{ 
				// Backed by the component's Dirty flag, the same one the constructor clears.
				get 
				{
					try
					{
						return obj.GetDirty();
					}
					catch (SecureBlackboxErrorBase _e)
					{
						throw new SecureBlackboxMessageCompressorException(_e);
					}
				}
				set 
				{
					try
					{
						obj.SetDirty(value);
					}
					catch (SecureBlackboxErrorBase _e)
					{
						throw new SecureBlackboxMessageCompressorException(_e);
					}
				}
			}

			/// <summary>
			/// Use this property to pass the input to component in byte array form.
			/// </summary>
			[System.ComponentModel.Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
			[Category("MessageCompressor")]
			[Description("Use this property to pass the input to component in byte array form.")]
			public byte[] InputBytes 
			{ 
				get 
				{
					try
					{
						return obj.GetSourceBytes();
					}
					catch (SecureBlackboxErrorBase _e)
					{
						throw new SecureBlackboxMessageCompressorException(_e);
					}
				}
				set 
				{
					try
					{
						// The array is cloned before it is handed over, so later changes to the
						// caller's array do not alter the input; null passes through as null.
						obj.SetSourceBytes((value != null) ? (byte[])value.Clone() : null);
					}
					catch (SecureBlackboxErrorBase _e)
					{
						throw new SecureBlackboxMessageCompressorException(_e);
					}
				}
			}

			/// <summary>
			/// Path to the source (uncompressed) file.
			/// </summary>
			[Category("MessageCompressor")]
			[Browsable(true)]
					[DefaultValue("")]
					[Description("Path to the source (uncompressed) file.")]
			public string InputFile 
			{ 
				get 
				{
					try
					{
						return obj.GetInputPath();
					}
					catch (SecureBlackboxErrorBase _e)
					{
						throw new SecureBlackboxMessageCompressorException(_e);
					}
				}
				set 
				{
					try
					{
						obj.SetInputPath(value);
					}
					catch (SecureBlackboxErrorBase _e)
					{
						throw new SecureBlackboxMessageCompressorException(_e);
					}
				}
			}

			/// <summary>
			/// A stream containing the source data.
			/// </summary>
			[System.ComponentModel.Browsable(false)]
			[Category("MessageCompressor")]
			[DefaultValue(null)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
			[Description("A stream containing the source data.")]
			public Stream InputStream 
			{ 
				get 
				{
					try
					{
						return obj.GetSourceStream();
					}
					catch (SecureBlackboxErrorBase _e)
					{
						throw new SecureBlackboxMessageCompressorException(_e);
					}
				}
				set 
				{
					try
					{
						// The stream is passed on as is; this class neither opens, closes nor
						// disposes it.
						obj.SetSourceStream(value);
					}
					catch (SecureBlackboxErrorBase _e)
					{
						throw new SecureBlackboxMessageCompressorException(_e);
					}
				}
			}

			/// <summary>
			/// Use this property to read the output the component object has produced.
			/// </summary>
			[System.ComponentModel.Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
			[Category("MessageCompressor")]
			[System.ComponentModel.ReadOnly(true)]
			[Description("Use this property to read the output the component object has produced.")]
			public byte[] OutputBytes 
			{ 
				// Read-only here, with no setter, so the bytes can come only from the component.
				get 
				{
					try
					{
						return obj.GetResultBytes();
					}
					catch (SecureBlackboxErrorBase _e)
					{
						throw new SecureBlackboxMessageCompressorException(_e);
					}
				}
			}

			/// <summary>
			/// Path to the destination (compressed) file.
			/// </summary>
			[Category("MessageCompressor")]
			[Browsable(true)]
			[DefaultValue("")]
			[Description("Path to the destination (compressed) file.")]
			public string OutputFile 
			{ 
				get 
				{
					try
					{
						return obj.GetOutputPath();
					}
					catch (SecureBlackboxErrorBase _e)
					{
						throw new SecureBlackboxMessageCompressorException(_e);
					}
				}
				set 
				{
					try
					{
						obj.SetOutputPath(value);
					}
					catch (SecureBlackboxErrorBase _e)
					{
						throw new SecureBlackboxMessageCompressorException(_e);
					}
				}
			}

			/// <summary>
			/// A stream to save the compressed data.
			/// </summary>
			[System.ComponentModel.Browsable(false)]
			[DefaultValue(null)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
			[Category("MessageCompressor")]
			[Description("A stream to save the compressed data.")]
			public Stream OutputStream 
			{ 
				get 
				{
					try
					{
						return obj.GetTargetStream();
					}
					catch (SecureBlackboxErrorBase _e)
					{
						throw new SecureBlackboxMessageCompressorException(_e);
					}
				}
				set 
				{
					try
					{
						// Passed on as is, like InputStream, without being opened or closed here.
						obj.SetTargetStream(value);
					}
					catch (SecureBlackboxErrorBase _e)
					{
						throw new SecureBlackboxMessageCompressorException(_e);
					}
				}
			}

			// Component methods

			public void Compress()
			{
				// Deferred licence check: it runs only while rtk_pass is false, uses whatever key
				// rtk holds now, which may be null, and a passing check is remembered in rtk_pass.
				if (!rtk_pass)
				{
					RuntimeKeyStore.CheckRuntimeKey(275, typeof(MessageCompressor), rtk);
					rtk_pass = true;
				}
				try
				{
					obj.Compress();
				}
				catch (SecureBlackboxErrorBase _e)
				{
					throw new SecureBlackboxMessageCompressorException(_e);
				}
			}

			/// <summary>
			/// The licence check and the pending-call guard run on the caller's thread before the
			/// Task starts, so their exceptions are thrown directly rather than through the Task.
			/// </summary>
			public Task CompressAsync()
			{
				if (!rtk_pass)
				{
					RuntimeKeyStore.CheckRuntimeKey(275, typeof(MessageCompressor), rtk);
					rtk_pass = true;
				}
				// Only CompressAsync sets this name, so a second CompressAsync before the first
				// finishes gets InvalidOperationException naming "CompressAsync"; the synchronous
				// methods do not consult it.
				if (!String.IsNullOrEmpty(asyncMethodName))
					throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
				asyncMethodName = "CompressAsync";
				// Both the compression and the CompressCompleted event run inside this delegate,
				// on the scheduler Task.Factory.StartNew picks.
				return Task.Factory.StartNew(delegate()
				{
					SecureBlackboxErrorBase _e = null;
					try
					{
						obj.Compress();
						return;
					}
					catch (SecureBlackboxErrorBase _e2)
					{
						// Core errors fault the Task only when no CompressCompleted handler is
						// attached. Otherwise they are reported through CompressCompleted's
						// ErrorCode and Description, and the Task completes normally.
						_e = _e2;
						if (CompressCompleted == null) throw new SecureBlackboxMessageCompressorException(_e2);
						return;
					}
					finally
					{
						// Runs on every exit from the try, including the rethrow in the catch, so
						// the guard is cleared before CompressCompleted fires.
						asyncMethodName = "";

						// With _e null, which happens after success or after an exception of a
						// type other than SecureBlackboxErrorBase that faults the Task, the
						// arguments keep ErrorCode 0 and Description null.
						if (CompressCompleted != null)
						{
							MessageCompressorAsyncCompletedEventArgs e = new MessageCompressorAsyncCompletedEventArgs();
							if (_e != null)
							{
								e._ErrorCode = _e.GetErrorCode();
								e._Description = _e.GetDescription();
							}
							CompressCompleted(this, e);
						}
					}
				});
			}

			/// <summary>
			/// The exact, case-sensitive string "NodeID" is answered from NodeInfo.NodeIdentity
			/// without reaching the component, and every other string goes to HandleConfig; the
			/// licence check still runs first.
			/// </summary>
			public string Config(string configurationString)
			{
				if (!rtk_pass)
				{
					RuntimeKeyStore.CheckRuntimeKey(275, typeof(MessageCompressor), rtk);
					rtk_pass = true;
				}
				if (configurationString == "NodeID")
					return NodeInfo.NodeIdentity.GetNodeId();
				try
				{
					return obj.HandleConfig(configurationString);
				}
				catch (SecureBlackboxErrorBase _e)
				{
					throw new SecureBlackboxMessageCompressorException(_e);
				}
			}

			/// <summary>
			/// Same licence-then-forward pattern as Config, passing the action id and parameters to
			/// the component unchanged.
			/// </summary>
			public string DoAction(string actionID, string actionParams)
			{
				if (!rtk_pass)
				{
					RuntimeKeyStore.CheckRuntimeKey(275, typeof(MessageCompressor), rtk);
					rtk_pass = true;
				}
				try
				{
					return obj.DoAction(actionID, actionParams);
				}
				catch (SecureBlackboxErrorBase _e)
				{
					throw new SecureBlackboxMessageCompressorException(_e);
				}
			}

			/// <summary>
			/// Licence check, then the component's own Reset; values kept only in this wrapper,
			/// such as rtk and asyncMethodName, are not touched.
			/// </summary>
			public void Reset()
			{
				if (!rtk_pass)
				{
					RuntimeKeyStore.CheckRuntimeKey(275, typeof(MessageCompressor), rtk);
					rtk_pass = true;
				}
				try
				{
					obj.Reset();
				}
				catch (SecureBlackboxErrorBase _e)
				{
					throw new SecureBlackboxMessageCompressorException(_e);
				}
			}

		}
}
