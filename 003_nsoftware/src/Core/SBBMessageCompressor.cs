/*
 * Compresses and decompresses data through configurable components. MessageCompressorComponent
 * holds one input source (file path, stream or byte array) and one output target (file path,
 * stream or in-memory result), and it passes the compression level and named config values to an
 * owned TElMessageCompressor. Its Compress method checks the sources, opens or adopts the streams,
 * runs the engine and disposes only the streams it opened itself; progress reaches the owner as
 * "Progress" notifications. MessageDecompressor is a public facade that runs the runtime license
 * check once, forwards every property and method to a MessageDecompressor2 instance, and rethrows
 * its SecureBlackboxException2 as SecureBlackboxMessageDecompressorException.
 */
using App.Events;
namespace Core {
	using System;
	using System.IO;
	using System.ComponentModel;
	using SBTypes;
	using SBBaseClasses;
	using SBMessages;

		/// <summary>
		/// Compresses one input into one output using an owned TElMessageCompressor, which
		/// ResetCompressor rebuilds on construction and on ClearState.
		/// </summary>
		[TypeInfoAttribute("MessageCompressor", 288, "")]
			public class MessageCompressorComponent : ProviderSettings
		{
			#region Properties

/// <summary>
/// Input file path; Compress prefers it over SourceBytes, and it may not be combined with
/// SourceStream. ResetCompressor sets it to an empty string, not null.
/// </summary>
protected internal string InputPath; 
        /// <summary>
        /// The source file containing the data to be compressed.
        /// </summary>
        
			public string GetInputPath(){
		string result = InputPath;
		return result;
}
			
			public void SetInputPath(string value){
		InputPath = value;
}


/// <summary>
/// Output file path; when it is set, Compress creates the file itself and disposes that stream
/// afterward. It may not be combined with TargetStream.
/// </summary>
protected internal string OutputPath; 
        /// <summary>
        /// The destination file to store the output to.
        /// </summary>
        
			public string GetOutputPath(){
		string result = OutputPath;
		return result;
}
			
			public void SetOutputPath(string value){
		OutputPath = value;
}


/// <summary>
/// Input stream owned by the caller: Compress reads from it but leaves it open, because its finally
/// block only disposes streams that differ from SourceStream.
/// </summary>
protected internal System.IO.Stream SourceStream; 
        /// <summary>
        /// Stream object that contains the input data to be compressed.
        /// </summary>
        
			public System.IO.Stream GetSourceStream(){
		System.IO.Stream result = SourceStream;
		return result;
}
			
			public void SetSourceStream(System.IO.Stream value){
		SourceStream = value;
}


/// <summary>
/// Output stream owned by the caller, which is also left open after Compress. When neither this nor
/// OutputPath is set, the output goes to ResultBytes instead.
/// </summary>
protected internal System.IO.Stream TargetStream; 
        /// <summary>
        /// A stream to output the compressed data to.
        /// </summary>
        
			public System.IO.Stream GetTargetStream(){
		System.IO.Stream result = TargetStream;
		return result;
}
			
			public void SetTargetStream(System.IO.Stream value){
		TargetStream = value;
}


protected internal byte[] SourceBytes; 
        /// <summary>
        /// An input data to work with.
        /// </summary>
        
			public byte[] GetSourceBytes(){
		byte[] result = SourceBytes;
		return result;
}
			
			/// <summary>
			/// Stored through ValueUtilities.CloneBytes; Compress reads these bytes only when
			/// InputPath is empty and SourceStream is null.
			/// </summary>
			public void SetSourceBytes(byte[] value){
		SourceBytes = ValueUtilities.CloneBytes(value);
}


/// <summary>
/// Filled by Compress only when the output went to its own MemoryStream. Compress resets it to an
/// empty array once validation passes, so a run to a file or stream, or a failed compression,
/// leaves no earlier result here.
/// </summary>
protected internal byte[] ResultBytes; 
        /// <summary>
        /// The compressed data produced by the component.
        /// </summary>
        
			public byte[] GetResultBytes(){
		// Hands out the array held in ResultBytes; this method makes no copy of its own.
		byte[] result = ResultBytes;
		return result;
}
			

			/// <summary>
			/// The level is stored on FMessageCompressor, not in a field here, so when
			/// ResetCompressor builds a new compressor, a level set earlier is not kept.
			/// </summary>
			public int GetCompressionLevel(){
		int result = FMessageCompressor.CompressionLevel;
		return result;
}

			public void SetCompressionLevel(int value){
		FMessageCompressor.CompressionLevel = value;
}


/// <summary>
/// InputFile, OutputFile, InputStream, OutputStream and InputBytes only route to the Get/Set pairs
/// above, so any check on a value belongs in those methods.
/// </summary>
public string InputFile{
			get{
		return GetInputPath();
}
			set{
		SetInputPath(value);
}

}

public string OutputFile{
			get{
		return GetOutputPath();
}
			set{
		SetOutputPath(value);
}

}

public System.IO.Stream InputStream{
			get{
		return GetSourceStream();
}
			set{
		SetSourceStream(value);
}

}

public System.IO.Stream OutputStream{
			get{
		return GetTargetStream();
}
			set{
		SetTargetStream(value);
}

}

public byte[] InputBytes{
			get{
		return GetSourceBytes();
}
			set{
		SetSourceBytes(value);
}

}

/// <summary>
/// Read-only, because only Compress assigns ResultBytes.
/// </summary>
public byte[] OutputBytes{
			get{
		return GetResultBytes();
}

}

public int CompressionLevel{
			get{
		return GetCompressionLevel();
}
			set{
		SetCompressionLevel(value);
}

} 
				#endregion  // Properties

			#region Implementation

			/// <summary>
			/// Set from Owner in the constructor when Owner implements IErrorNotificationEvents;
			/// otherwise it stays null and progress is not reported.
			/// </summary>
			protected internal IErrorNotificationEvents Listener;
			/// <summary>
			/// Owned engine, created by ResetCompressor and disposed by ResetCompressor or
			/// DisposeManaged; it holds the compression level and the UseUndefSize, ContentType and
			/// FragmentSize settings.
			/// </summary>
			protected internal SBMessages.TElMessageCompressor FMessageCompressor;
			/// <summary>
			/// Written through the TempPath config value and cleared by ResetCompressor; inside
			/// this class it is only read back by GetConfig.
			/// </summary>
			protected internal string TempPath;
			/// <summary>
			/// Subscribed to FMessageCompressor.OnProgress. It turns each Current/Total pair into a
			/// "Progress" notification through StreamUtils.BuildRangePath. Cancel is left
			/// unchanged, so a listener cannot stop the run from here.
			/// </summary>
			protected internal void OnCompressorProgress(object Sender, long Current, long Total, ref bool Cancel)
			{
				if (Listener != null){
					Listener.FireNotification("Progress", StreamUtils.BuildRangePath(Current, Total));
}

}

/// <summary>
/// Handles four names, matched without regard to case, and passes any other name to the base class.
/// ContentType is held as bytes on the compressor and is turned into a string with StringOfBytes
/// before it is formatted.
/// </summary>
protected internal override string GetConfig(string PropName)
			{
				string result;
				if (ValueUtilities.EqualsIgnoreCase(PropName, "UseUndefSize")) {
					result = GetConverter().FormatBool(FMessageCompressor.UseUndefSize);
} else if (ValueUtilities.EqualsIgnoreCase(PropName, "ContentType")) {
					result = GetConverter().FormatString(SBUtils.__Global.StringOfBytes(FMessageCompressor.ContentType));
} else if (ValueUtilities.EqualsIgnoreCase(PropName, "FragmentSize")) {
					result = GetConverter().FormatLong(FMessageCompressor.FragmentSize);
} else if (ValueUtilities.EqualsIgnoreCase(PropName, "TempPath")) {
					result = GetConverter().FormatString(TempPath);
} else {
					result = base.GetConfig(PropName);
}
				return result;
}

/// <summary>
/// Mirror of GetConfig for the same four names. Values go straight onto the current compressor, so
/// a later ResetCompressor, as ClearState runs it, drops UseUndefSize, ContentType and
/// FragmentSize.
/// </summary>
protected internal override void SetConfig(string PropName, string PropValue)
			{
				if (ValueUtilities.EqualsIgnoreCase(PropName, "UseUndefSize")) {
					FMessageCompressor.UseUndefSize = GetConverter().ParseBoolValue(PropValue);
} else if (ValueUtilities.EqualsIgnoreCase(PropName, "ContentType")) {
					FMessageCompressor.ContentType = SBUtils.__Global.BytesOfString(GetConverter().FormatRaw(PropValue));
} else if (ValueUtilities.EqualsIgnoreCase(PropName, "FragmentSize")) {
					FMessageCompressor.FragmentSize = GetConverter().ParseIntValue(PropValue);
} else if (ValueUtilities.EqualsIgnoreCase(PropName, "TempPath")) {
					TempPath = GetConverter().FormatRaw(PropValue);
} else {
					base.SetConfig(PropName, PropValue);
}
}
/// <summary>
/// Disposes any existing compressor, builds a new one subscribed to OnCompressorProgress, and
/// clears the paths, streams and TempPath; SourceBytes and ResultBytes are left as they are.
/// </summary>
internal void ResetCompressor()
			{
				if (FMessageCompressor != null) {
					// DisposeAndNull takes a ref object, so the field is copied into a local, and
					// the nulled value is written back afterward.
					object disposable = FMessageCompressor;
					ValueUtilities.DisposeAndNull(ref disposable);
					FMessageCompressor = (SBMessages.TElMessageCompressor)disposable;
}
				FMessageCompressor = new SBMessages.TElMessageCompressor(null);
				FMessageCompressor.OnProgress += OnCompressorProgress;
				InputPath = "";
				OutputPath = "";
				TempPath = "";
				SourceStream = null;
				TargetStream = null;
}

/// <summary>
/// Runs the base reset first, then rebuilds the compressor and clears this class's paths and
/// streams.
/// </summary>
protected internal override void ClearState()
			{
				base.ClearState();
				ResetCompressor();
}
/// <summary>
/// Listener is taken from Owner only when Owner implements IErrorNotificationEvents.
/// FMessageCompressor is nulled before ResetCompressor, so the dispose branch is skipped and only a
/// new compressor is built.
/// </summary>
public MessageCompressorComponent(object Owner, object Controllee) : base( Owner,  Controllee)
			{
				if (Owner is IErrorNotificationEvents) {
					Listener = (IErrorNotificationEvents)Owner;
}
				FMessageCompressor = null;
				ResetCompressor();
				RetrieverRegistrar.GetInstance().EnsureInitialized();
}
/// <summary>
/// Disposes the compressor and leaves the field null before base disposal; streams supplied by the
/// caller are not touched.
/// </summary>
public override void DisposeManaged()
			{
				object disposable = FMessageCompressor;
				ValueUtilities.DisposeAndNull(ref disposable);
				FMessageCompressor = (SBMessages.TElMessageCompressor)disposable;
				base.DisposeManaged();
}

/// <summary>
/// Every instance shares the single static ComponentFactory.Instance33 as its value converter,
/// which formats and parses the config values above.
/// </summary>
public override ComponentBase.ValueConverter GetConverter()
			{
				return ComponentFactory.Instance33;
}

public static void RegisterComponent()
			{
				RegisterFactory(ComponentFactory.Instance33);
}

public static void UnregisterComponent()
			{
				UnregisterFactory(ComponentFactory.Instance33);
}

public  static  void RegisterFactory(ComponentBase.ValueConverter Resource)
			{
				ProviderSettings.ProviderFactory.Instance.Open2();
}



public  static  void UnregisterFactory(ComponentBase.ValueConverter Resource)
			{
				ProviderSettings.ProviderFactory.Instance.Close2();
}




		/// <summary>
		/// Reports MessageCompressorComponent as its component type and builds instances from the
		/// given Owner and Controllee; the static constructor creates its one shared instance.
		/// </summary>
		public class ComponentFactory : ProviderSettings.ProviderFactory
		{
			public static readonly ComponentFactory Instance33;
			protected internal ComponentFactory(): base()
			{
			}
public override Type GetComponentType()
			{
				return typeof(MessageCompressorComponent);
}
public override object CreateComponent(object Owner, object Controllee)
			{
				return new MessageCompressorComponent( Owner,  Controllee);
}
			public override void Open2()
			{
				RegisterFactory(this);
}
			public override void Close2()
			{
				UnregisterFactory(this);
}

static ComponentFactory()
			{
				Instance33 = new ComponentFactory();
}

}

/// <summary>
/// Checks in this order: some input is given, InputPath and SourceStream are not both set, the
/// input file exists, and OutputPath and TargetStream are not both set. Each failure throws through
/// ThrowWithCode before any stream opens. Example: InputPath "a.txt" plus SourceBytes passes, reads
/// the file and ignores the bytes, while InputPath plus SourceStream is rejected.
/// </summary>
[MethodInfoAttribute("Compress")]
			public void Compress()
			{
				// SourceBytes counts as input only when it is non-null and non-empty, so an empty
				// array with no path or stream fails here.
				if (ValueUtilities.IsNullOrEmptyString(InputPath) && (SourceStream == null) && ((SourceBytes == null ? 0 : SourceBytes.Length) == 0)) {
					ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");
}
				if (!ValueUtilities.IsNullOrEmptyString(InputPath) && (SourceStream != null)) {
					ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");
}
				if (!ValueUtilities.IsNullOrEmptyString(InputPath) && !File.Exists(InputPath)) {
					ValueUtilities.ThrowWithCode(28311553, "The input file does not exist");
}
				if (!ValueUtilities.IsNullOrEmptyString(OutputPath) && (TargetStream != null)) {
					ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");
}
				// Cleared before any stream work, so a failed compression leaves an empty result
				// rather than an earlier one.
				ResultBytes = ValueUtilities.EmptyBytes();
				// Input is chosen in this order: the path first, then SourceBytes when no stream
				// is set, and otherwise the caller's SourceStream.
				System.IO.Stream FS = null;
				if (!ValueUtilities.IsNullOrEmptyString(InputPath)) {
					FS = StreamUtils.OpenReadStream(InputPath);
} else if (SourceStream == null) {
					FS = StreamUtils.CreateMemoryStream(SourceBytes);
} else {
					FS = SourceStream;
}
				// The outer try guards the input stream and the inner try guards the output
				// stream. Each stream opened here is therefore disposed even when opening the
				// output or the compression itself throws.
				try {
					System.IO.Stream outStream = null;
					if (!ValueUtilities.IsNullOrEmptyString(OutputPath)) {
					outStream = StreamUtils.CreateWriteStream(OutputPath);
} else if (TargetStream == null) {
					// With no output path and no output stream, the result is gathered in memory
					// and copied to ResultBytes after compression.
					outStream = new System.IO.MemoryStream();
} else {
					outStream = TargetStream;
}
					try {
					// Passes the compressor to intercept handlers before it runs.
					RaiseIntercept(0, "MessageCompressor.BeforeTimestamp.MessageCompressor", FMessageCompressor);
					// A non-zero return counts as failure and is thrown again with that same code.
					int errorCode = FMessageCompressor.Compress(FS, outStream, 0L);
					if (errorCode != 0) {
							ValueUtilities.ThrowWithCode(errorCode, "Failed to compress the file");
}
					// Only the in-memory case fills ResultBytes; file and stream outputs leave it
					// empty.
					if (ValueUtilities.IsNullOrEmptyString(OutputPath) && (TargetStream == null)) {
							ResultBytes = StreamUtils.ReadAllBytes(outStream);
}
}
					finally {
						// TargetStream stays open for the caller; only the MemoryStream or file
						// stream created above is disposed.
						if (outStream != TargetStream) {
							object disposable = outStream;
							ValueUtilities.DisposeAndNull(ref disposable);
							outStream = (System.IO.Stream)disposable;
}
}
}
				finally {
					// In the same way the caller's SourceStream stays open, while a file or
					// byte-array stream opened here is disposed.
					if (FS != SourceStream) {
						object disposable = FS;
						ValueUtilities.DisposeAndNull(ref disposable);
						FS = (System.IO.Stream)disposable;
}
}
}
			#endregion
}
}

namespace nsoftware.SecureBlackbox {
	using Core;

	using System;
	using System.IO;
	using System.ComponentModel;

	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public class AboutMessageCompressorTypeEditor : TypeEditorBase
	{
		public AboutMessageCompressorTypeEditor()
		{
		}	}

	/// <summary>
	/// Thrown by the public MessageDecompressor members; the internal constructor wraps a
	/// SecureBlackboxException2 raised by the inner object.
	/// </summary>
	[Serializable]
	public class SecureBlackboxMessageDecompressorException : SecureBlackboxException
	{
		public SecureBlackboxMessageDecompressorException() : base()
		{
		}
		public SecureBlackboxMessageDecompressorException(String msg) : base(msg)
		{
		}
		public SecureBlackboxMessageDecompressorException(String msg, System.Exception e) : base(msg, e)
		{
		}
		internal SecureBlackboxMessageDecompressorException(SecureBlackboxException2 e) : base(e)
		{
		}
	}

	/// <summary>
	/// Arguments for OnSupercoreIntercept: FireSupercoreIntercept fills OpId, Id and Obj, and
	/// Charset is the only member a handler can set.
	/// </summary>
	public class MessageDecompressorSupercoreInterceptEventArgs : EventArgs
	{
		internal int _opId;
		public int OpId { get { return _opId; } }
		internal String _id;
		public String Id { get { return _id; } }
		internal object _obj;
		public object Obj { get { return _obj; } }
		internal string _charset;
		public string Charset
		{
			get { return _charset; }
			set { _charset = value; }
		}
	}


	/// <summary>
	/// Arguments for OnError, filled by FireError and by the other Fire methods when their handler
	/// throws.
	/// </summary>
	public class MessageDecompressorErrorEventArgs : EventArgs
	{
		internal int _ErrorCode;
		public int ErrorCode { get { return _ErrorCode; } }
		internal String _Description;
		public String Description { get { return _Description; } }
		internal string Charset;
	}


	public class MessageDecompressorNotificationEventArgs : EventArgs
	{
		internal String _EventID;
		public String EventID { get { return _EventID; } }
		internal String _EventParam;
		public String EventParam { get { return _EventParam; } }
		internal string Charset;
	}


	/// <summary>
	/// Arguments for DecompressCompleted; ErrorCode and Description stay at their defaults, 0 and
	/// null, when the run raised no SecureBlackboxException2.
	/// </summary>
	public class MessageDecompressorAsyncCompletedEventArgs : EventArgs
	{
		internal int _ErrorCode;
		public int ErrorCode { get { return _ErrorCode; } }
		internal String _Description;
		public String Description { get { return _Description; } }
	}


	/// <summary>
	/// Each property and method forwards to obj and rethrows SecureBlackboxException2 as
	/// SecureBlackboxMessageDecompressorException. The Fire methods raise the events and keep
	/// handler exceptions from spreading.
	/// </summary>
	public class MessageDecompressor : IDisposable, IFailureEvents, ISupercoreEvents
	{
		/// <summary>
		/// Product id passed to every RuntimeLicenseStore call in this class.
		/// </summary>
		private const int CURR_PID = 276;
				private static readonly object licenseManagerLock = new object();



		private MessageDecompressor2 obj;
		private static object httpCtx = null;

		/// <summary>
		/// rtkPass records that the license step is settled, so the public methods run
		/// CheckRuntimeLicense at most once.
		/// </summary>
		private string rtk;
		private bool rtkPass;


		private static object GetHttpContextBase()
		{
			return null;
		}

		/// <summary>
		/// Returns httpCtx when it is set, otherwise GetHttpContextBase, which returns null here;
		/// any exception also yields null.
		/// </summary>
		private static object GetHttpContext()
		{
			try {
				return (httpCtx == null ? GetHttpContextBase() : httpCtx);
			}catch(Exception) {
				return null;
			}
		}



		/// <summary>
		/// Creates MessageDecompressor instance.
		/// </summary>
		public MessageDecompressor() : this(null, null)
		{
		}

		/// <summary>
		/// Creates MessageDecompressor instance (Standard Edition only).
		/// </summary>
		public MessageDecompressor(string rtk) : this(null, rtk)
		{
		}

		/// <summary>
		/// Creates MessageDecompressor instance (For IDE).
		/// </summary>
		public MessageDecompressor(IContainer container) : this(container, null)
		{
		}



		private object	syncObj;
		string asyncMethodName = "";


		/// <summary>
		/// Order: join the container, connect to the Supercore endpoint, build obj with its
		/// starting values, then settle licensing.
		/// </summary>
		public MessageDecompressor(IContainer container, string rtk)
		{
			if (container != null)
				container.Add(this as IComponent);

			Neo.NeoOuterLayerEndpoint.ConnectToSupercore();

			// A SecureBlackboxException2 during this setup is caught, so construction still
			// reaches the license step.
			try {
				syncObj = new object();
				obj = new MessageDecompressor2(this, syncObj);
				
				// Assigning initial property values
				obj.SetDirty(false); // FIPSMode
				obj.SetInputFileName(""); // InputFile
				obj.SetOutputFileName(""); // OutputFile
				
			} catch (SecureBlackboxException2) {
			}


			// When LicenseChecker.IsSupported is true, no rtk is stored or checked. With an rtk,
			// CheckRuntimeLicense runs now. With neither, rtkPass stays false and the first public
			// method call runs the check instead.
			if (LicenseChecker.IsSupported()) {
				rtkPass = true;
				return;
			}

			if (rtk != null) {
				this.rtk = rtk;
				RuntimeLicenseStore.CheckRuntimeLicense(CURR_PID, typeof(MessageDecompressor), rtk);
				rtkPass = true;
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				return;
			}
		}

		/// <summary>
		/// Releases lob if it is present and disposes obj; reached only through Dispose(true).
		/// </summary>
		private void MyDispose()
		{
			if (lob != null)
			{
				lob.Dispose();
				lob = null;
			}
			if (obj != null) {
				obj.Dispose();
			}
		}

		/// <summary>
		/// This property allows to set the runtime license for MessageDecompressor (Standard Edition only).
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("MessageDecompressor")]
		[DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense
		{
			// Returns a non-empty cached rtk as is. Otherwise it asks RuntimeLicenseStore,
			// ignoring its exceptions, passes a non-empty result on to the endpoint, and returns
			// "" rather than null.
			get
			{
				if (rtk != null && rtk.Length > 0)
					return rtk;
				try {
					int pInstanceId = 0;
					rtk = RuntimeLicenseStore.RetrieveRuntimeLicense(CURR_PID, typeof(MessageDecompressor), ref pInstanceId);
				} catch (Exception) {
				}
				if (!string.IsNullOrEmpty(rtk)) {
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}
				if (rtk != null)
					return rtk;
				return "";
			}
			// The value "-" clears rtk and the endpoint's copy; null or empty is ignored, so the
			// current rtk stays.
			set
			{
		   		if(value == "-") {
				  rtk = null;
		   		  Neo.NeoOuterLayerEndpoint.SetRtk("");
				  return;
				}
				if (value != null && value.Length > 0) {
					rtk = value;
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}
			}
		}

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


		private System.ComponentModel.License lob = null;

		/// <summary>
		///	Fires when additional information, related to an arbitrary event in the component, is available.
		/// </summary>
		///	<remarks>
		///	The OnNotification event may fire in different situations depending on the types of data exchanged between the components.
		///	It is generally a good idea to see which types of data the components exchange during various control events in addition
		///	to the usual calls to properties and methods. The OnNotification event is then used to track the underlying processes down to exact
		///	time and place, facilitating more precise and less intrusive setup of the components.
		///	</remarks>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		public delegate void OnNotificationHandler(object sender, MessageDecompressorNotificationEventArgs e);

		public delegate void OnSupercoreInterceptHandler(object sender, MessageDecompressorSupercoreInterceptEventArgs e);

		/// <summary>
		///	Reports errors during decryption, signing, verification etc.
		/// </summary>
		[Description("Information about errors during PKCS#7 message encryption.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, MessageDecompressorErrorEventArgs e);

		public event OnDecompressCompletedHandler DecompressCompleted;
		public delegate void OnDecompressCompletedHandler(object sender, MessageDecompressorAsyncCompletedEventArgs e);

		/*
		 * Fires the SupercoreIntercept event
				 */
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, String id, object sbbObj)
		{
			// Arguments are built only when a handler is attached. A handler's exception is
			// caught, wrapped as a SecureBlackboxException2 with code -1, reported through OnError
			// when one is attached, and stored on obj with SetError.
			if (OnSupercoreIntercept != null) {
				MessageDecompressorSupercoreInterceptEventArgs e = new MessageDecompressorSupercoreInterceptEventArgs();
				e.Charset = obj.GetName();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try {
					OnSupercoreIntercept(this, e);
				} catch (Exception _ex) {
					SecureBlackboxException2 _ex2 = new SecureBlackboxException2(_ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + _ex.Message);
					if (OnError != null) {
						MessageDecompressorErrorEventArgs _e = new MessageDecompressorErrorEventArgs();
						_e._ErrorCode = _ex2.GetErrorCode();
						_e._Description = _ex2.GetDescription();
						OnError(this, _e);
					}
					obj.SetError(_ex2);
				}
			}
		}


		/*
		 * Fires the Error event
				 */
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			// Unlike the other Fire methods, this one does not report a throwing OnError handler
			// back through OnError, which would call the same handler again; the error goes only
			// to obj.SetError.
			if (OnError != null) {
				MessageDecompressorErrorEventArgs e = new MessageDecompressorErrorEventArgs();
				e.Charset = obj.GetName();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					OnError(this, e);
				} catch (Exception _ex) {
					SecureBlackboxException2 _ex2 = new SecureBlackboxException2(_ex, -1, "An unhandled error occurred in the Error event handler: " + _ex.Message);
					obj.SetError(_ex2);
				}
			}
		}


		/*
		 * Fires the Notification event
				 */
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam)
		{
			// Uses the same handler isolation as FireSupercoreIntercept: the exception is wrapped,
			// passed to OnError, then stored with obj.SetError.
			if (OnNotification != null) {
				MessageDecompressorNotificationEventArgs e = new MessageDecompressorNotificationEventArgs();
				e.Charset = obj.GetName();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
					OnNotification(this, e);
				} catch (Exception _ex) {
					SecureBlackboxException2 _ex2 = new SecureBlackboxException2(_ex, -1, "An unhandled error occurred in the Notification event handler: " + _ex.Message);
					if (OnError != null) {
						MessageDecompressorErrorEventArgs _e = new MessageDecompressorErrorEventArgs();
						_e._ErrorCode = _ex2.GetErrorCode();
						_e._Description = _ex2.GetDescription();
						OnError(this, _e);
					}
					obj.SetError(_ex2);
				}
			}
		}



		/// <summary>
		/// Allows to work with underlying SBB component.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		#region  Properties if any



		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot
		{
			get
			{
				// Kept on obj through GetContext and SetContext; these accessors do not translate
				// exceptions the way the other properties do.
				return obj.GetContext();
			}
			set
			{
				obj.SetContext(value);
			}
		}


		/// <summary>
		///	Indicates whether the library is in the FIPS compliant mode.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(false)]
		[Category("MessageDecompressor")]
		[Description("Reserved.")]
		public bool FIPSMode
		{
			get
			{
				try {
					// Backed by obj.GetDirty and SetDirty; the constructor starts it at false.
					return obj.GetDirty();
				} catch (SecureBlackboxException2 _ex) {
					throw new SecureBlackboxMessageDecompressorException(_ex);
				}
			}
			set
			{
				try {
					obj.SetDirty(value);
				} catch (SecureBlackboxException2 _ex) {
					throw new SecureBlackboxMessageDecompressorException(_ex);
				}
			}
		}



		/// <summary>
		///	Input as a byte array
		/// </summary>
		[Browsable(false)]
		[Category("MessageDecompressor")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Use this property to pass the input to component in byte array form.")]
		public byte[] InputBytes
		{
			get
			{
				try {
					return obj.GetInputData();
				} catch (SecureBlackboxException2 _ex) {
					throw new SecureBlackboxMessageDecompressorException(_ex);
				}
			}
			set
			{
				try {
					// The caller's array is cloned, so later changes to it do not reach obj; the
					// getter returns whatever obj.GetInputData gives back.
					obj.SetInputData(value != null ? (byte[])value.Clone() : null);
				} catch (SecureBlackboxException2 _ex) {
					throw new SecureBlackboxMessageDecompressorException(_ex);
				}
			}
		}



		/// <summary>
		///	The source file containing the compressed data.
		/// </summary>
		[Browsable(true)]
		[Category("MessageDecompressor")]
		[DefaultValue("")]
		[Description("Path to the file containing the compressed data.")]
		public string InputFile
		{
			get
			{
				try {
					return obj.GetInputFileName();
				} catch (SecureBlackboxException2 _ex) {
					throw new SecureBlackboxMessageDecompressorException(_ex);
				}
			}
			set
			{
				try {
					obj.SetInputFileName(value);
				} catch (SecureBlackboxException2 _ex) {
					throw new SecureBlackboxMessageDecompressorException(_ex);
				}
			}
		}



		/// <summary>
		///	Stream object that contains the compressed data.
		/// </summary>
		[Browsable(false)]
		[Category("MessageDecompressor")]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("A stream to read compressed data from.")]
		public System.IO.Stream InputStream
		{
			get
			{
				try {
					return obj.GetInputStream();
				} catch (SecureBlackboxException2 _ex) {
					throw new SecureBlackboxMessageDecompressorException(_ex);
				}
			}
			set
			{
				try {
					obj.SetInputStream(value);
				} catch (SecureBlackboxException2 _ex) {
					throw new SecureBlackboxMessageDecompressorException(_ex);
				}
			}
		}



		/// <summary>
		///	Output as a byte array
		/// </summary>
		[Browsable(false)]
		[Category("MessageDecompressor")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Description("Use this property to read the output the component object has produced.")]
		public byte[] OutputBytes
		{
			get
			{
				try {
					return obj.GetOutputData();
				} catch (SecureBlackboxException2 _ex) {
					throw new SecureBlackboxMessageDecompressorException(_ex);
				}
			}
		}



		/// <summary>
		///	The destination file to store the output to.
		/// </summary>
		[Browsable(true)]
		[Category("MessageDecompressor")]
		[DefaultValue("")]
		[Description("Path to a file to write the decompressed data to.")]
		public string OutputFile
		{
			get
			{
				try {
					return obj.GetOutputFileName();
				} catch (SecureBlackboxException2 _ex) {
					throw new SecureBlackboxMessageDecompressorException(_ex);
				}
			}
			set
			{
				try {
					obj.SetOutputFileName(value);
				} catch (SecureBlackboxException2 _ex) {
					throw new SecureBlackboxMessageDecompressorException(_ex);
				}
			}
		}



		/// <summary>
		///	A stream to output the decompressed data to.
		/// </summary>
		[Browsable(false)]
		[Category("MessageDecompressor")]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The stream to write the decompressed data to.")]
		public System.IO.Stream OutputStream
		{
			get
			{
				try {
					return obj.GetOutputStream();
				} catch (SecureBlackboxException2 _ex) {
					throw new SecureBlackboxMessageDecompressorException(_ex);
				}
			}
			set
			{
				try {
					obj.SetOutputStream(value);
				} catch (SecureBlackboxException2 _ex) {
					throw new SecureBlackboxMessageDecompressorException(_ex);
				}
			}
		}


		#endregion


		#region  Methods if any

		/// <summary>
		///	Use this method to set the component specific configuration properties.
		/// </summary>
		///	<remarks>
		///	This method helps developers manage the wealth of configuration options the SecureBlackbox product line offers while preserving
		///	little code redundancy for opening/closing the certificate and key storages. Use the configuration method to get and set any
		///	specific configuration values that are not normally exposed by component level properties or you want to configure at a component level.
		/// </remarks>
		public string Config(string configurationString)
		{
			// Runs the license check on the first call of any public method when the constructor
			// did not settle it. "NodeID", matched with exact case, is answered from
			// NodeIdentityProvider without reaching obj.
			if (!rtkPass) {
				RuntimeLicenseStore.CheckRuntimeLicense(CURR_PID, typeof(MessageDecompressor), rtk);
				rtkPass = true;
			}
			if (configurationString == "NodeID") {
				return NodeInfo.NodeIdentityProvider.GetNodeId();
			}

			try {
				return obj.HandleConfig( configurationString);
			}
			catch (SecureBlackboxException2 _ex) {
				throw new SecureBlackboxMessageDecompressorException(_ex);
			}
		}


		/// <summary>
		///	Decompresses the input data.
		/// </summary>
		public void Decompress()
		{
			// Runs the same one-time license check, then decompresses synchronously on obj.
			if (!rtkPass) {
				RuntimeLicenseStore.CheckRuntimeLicense(CURR_PID, typeof(MessageDecompressor), rtk);
				rtkPass = true;
			}

			try {
				obj.Decompress();
			}
			catch (SecureBlackboxException2 _ex) {
				throw new SecureBlackboxMessageDecompressorException(_ex);
			}
		}


		public System.Threading.Tasks.Task DecompressAsync()
		{
			if (!rtkPass) {
				RuntimeLicenseStore.CheckRuntimeLicense(CURR_PID, typeof(MessageDecompressor), rtk);
				rtkPass = true;
			}

			// Rejects a new call while asyncMethodName still names an earlier one that has not
			// finished.
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}

			asyncMethodName = "DecompressAsync";
			// obj.Decompress runs in a task started by Task.Factory.StartNew. A
			// SecureBlackboxException2 is captured rather than thrown, so the task completes
			// normally and the error travels in DecompressCompleted's arguments; any other
			// exception faults the task.
			return System.Threading.Tasks.Task.Factory.StartNew(delegate() {
				SecureBlackboxException2 ex = null;
				try {
					obj.Decompress();
				}
				catch (SecureBlackboxException2 _ex) {
					ex = _ex;
				}
				finally {
					// Cleared before DecompressCompleted fires, so a handler can start another
					// DecompressAsync call.
					asyncMethodName = "";
					if (DecompressCompleted != null) {
						MessageDecompressorAsyncCompletedEventArgs e = new MessageDecompressorAsyncCompletedEventArgs();
						if (ex != null) {
							e._ErrorCode = ex.GetErrorCode();
							e._Description = ex.GetDescription();
						}
						DecompressCompleted(this, e);
					}
				}
			});
		}


		/// <summary>
		///	Performs control-specific actions.
		/// </summary>
		///	<remarks>
		///	The DoAction method of the MessageDecompressor class is used to execute control-specific actions. This method may or may not
		///	return data; it depends of the way how a control has been designed. The first case is an analog of a function call; the second
		///	one is a pure procedure call. Use DoAction for actions that are not covered by other component methods.
		/// </remarks>
		public string DoAction(string actionID, string actionParams)
		{
			// Passes both strings to obj unchanged after the license check.
			if (!rtkPass) {
				RuntimeLicenseStore.CheckRuntimeLicense(CURR_PID, typeof(MessageDecompressor), rtk);
				rtkPass = true;
			}

			try {
				return obj.DoAction( actionID, actionParams);
			}
			catch (SecureBlackboxException2 _ex) {
				throw new SecureBlackboxMessageDecompressorException(_ex);
			}
		}


		/// <summary>
		///	Resets the component to its initial state.
		/// </summary>
		public void Reset()
		{
			// Delegates to obj.Reset after the license check.
			if (!rtkPass) {
				RuntimeLicenseStore.CheckRuntimeLicense(CURR_PID, typeof(MessageDecompressor), rtk);
				rtkPass = true;
			}

			try {
				obj.Reset();
			}
			catch (SecureBlackboxException2 _ex) {
				throw new SecureBlackboxMessageDecompressorException(_ex);
			}
		}


		#endregion
	}
}
