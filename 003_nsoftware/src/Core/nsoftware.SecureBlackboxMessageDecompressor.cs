/*
 * Lets callers decompress a message from a file, a stream or a byte array into a file, a stream or
 * an in-memory byte array, using a SBMessages.TElMessageDecompressor held in FMessageDecompressor.
 * Input and output choices are kept in fields set through the properties. Decompress checks them,
 * opens the chosen source and target, runs the decompressor, and copies the result into OutputData
 * when no output target was given. ResetDecompressor runs from the constructor and from
 * ClearState; it swaps in a fresh decompressor and clears the file, stream and temp-path settings.
 * Progress reports from the decompressor reach the owner as "Progress" notifications when the
 * owner implements IFailureEvents.
 */
using System;
using System.IO;

using Core;



using nsoftware.SecureBlackbox;


namespace Core
{

	[TypeInfo("MessageDecompressor", 288, "")]
	public class MessageDecompressor2 : ProviderSettings
	{
		/// <summary>
		/// Set only by the constructor, and only when the owner implements IFailureEvents; while it
		/// is null, progress reports are dropped.
		/// </summary>
		protected internal IFailureEvents Host7;

		// internal fields
		protected internal SBMessages.TElMessageDecompressor FMessageDecompressor;

		// fields for properties
		protected internal string InputFile;

		protected internal string OutputFile;

		/// <summary>
		/// Caller-owned: Decompress reads from it but never disposes it.
		/// </summary>
		protected internal System.IO.Stream InputStreamBuffer;

		/// <summary>
		/// Caller-owned like InputStreamBuffer; it is written to and left open.
		/// </summary>
		protected internal System.IO.Stream OutputStreamBuffer;

		/// <summary>
		/// Holds a private copy of the caller's array; it is read only when neither InputFile nor
		/// InputStreamBuffer is set.
		/// </summary>
		protected internal byte[] InputBytes;

		/// <summary>
		/// Emptied at the start of every Decompress and filled only when the result went to an
		/// internal memory stream.
		/// </summary>
		protected internal byte[] OutputBytes;

		/// <summary>
		/// In the shown code it is only stored and read back through the "TempPath" config name.
		/// </summary>
		protected internal string TempPath;

		/// <summary>
		/// Disposes the current decompressor, creates a new one with no owner and hooks its
		/// progress event. It then clears the file names, the temp path and both stream references;
		/// InputBytes and OutputBytes keep their values.
		/// </summary>
		internal void ResetDecompressor()
		{
			if (FMessageDecompressor != null)
			{
				// The dispose helper takes a ref object, so the field passes through a local and
				// is written back before the new instance replaces it.
				object decompressor = FMessageDecompressor;
				ValueUtilities.DisposeAndNull(ref decompressor);
				FMessageDecompressor = (SBMessages.TElMessageDecompressor)decompressor;
			}
			FMessageDecompressor = new SBMessages.TElMessageDecompressor((SBBaseClasses.TSBComponentBase)null);
			FMessageDecompressor.OnProgress += new SBTypes.TSBProgressEvent(HandleProgress);
			InputFile = "";
			OutputFile = "";
			TempPath = "";
			InputStreamBuffer = null;
			OutputStreamBuffer = null;
		}

		/// <summary>
		/// Passes total and current to BuildRangePath and sends the result as the "Progress"
		/// notification; cancel is left untouched.
		/// </summary>
		protected internal void HandleProgress(object sender, long total, long current, ref bool cancel)
		{
			if (Host7 != null)
			{
				Host7.FireNotification("Progress", StreamUtils.BuildRangePath(total, current));
			}
		}

		/// <summary>
		/// "ContentType" is read from the current decompressor and turned from bytes into a string,
		/// "TempPath" comes from the field, and any other name goes to the base class.
		/// </summary>
		protected internal override string GetConfig(string name)
		{
			string result;
			if (SBStrUtils.__Global.StringEquals(name, "ContentType", true))
			{
				result = GetConverter().FormatString(SBUtils.__Global.StringOfBytes(FMessageDecompressor.ContentType));
			}
			else
			{
				if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
				{
					result = GetConverter().FormatString(TempPath);
				}
				else
				{
					result = base.GetConfig(name);
				}
			}
			return result;
		}

		/// <summary>
		/// Only "TempPath" is stored here; every other name, including "ContentType", goes to the
		/// base class.
		/// </summary>
		protected internal override void SetConfig(string name, string value)
		{
			if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
			{
				TempPath = GetConverter().FormatRaw(value);
			}
			else
			{
				base.SetConfig(name, value);
			}
		}

		/// <summary>
		/// Base state is cleared first, then the decompressor and its settings are reset.
		/// </summary>
		protected internal override void ClearState()
		{
			MessageDecompressor2 self = this;
			base.ClearState();
			self.ResetDecompressor();
		}

		public string GetInputFileName()
		{
			string value = InputFile;
			return value;
		}

		public void SetInputFileName(string value)
		{
			InputFile = value;
		}

		public string GetOutputFileName()
		{
			string value = OutputFile;
			return value;
		}

		public void SetOutputFileName(string value)
		{
			OutputFile = value;
		}

		public System.IO.Stream GetInputStream()
		{
			System.IO.Stream value = InputStreamBuffer;
			return value;
		}

		public void SetInputStream(System.IO.Stream value)
		{
			InputStreamBuffer = value;
		}

		public System.IO.Stream GetOutputStream()
		{
			System.IO.Stream value = OutputStreamBuffer;
			return value;
		}

		public void SetOutputStream(System.IO.Stream value)
		{
			OutputStreamBuffer = value;
		}

		public byte[] GetInputData()
		{
			byte[] value = InputBytes;
			return value;
		}

		public void SetInputData(byte[] value)
		{
			// The array is cloned, so later changes to the caller's array do not reach the next
			// Decompress.
			InputBytes = ValueUtilities.CloneBytes(value);
		}

		public byte[] GetOutputData()
		{
			// Returns the stored array itself, not a copy.
			byte[] value = OutputBytes;
			return value;
		}

		/// <summary>
		/// Host7 is taken from owner, not host. The field is nulled first so ResetDecompressor has
		/// nothing to dispose on first use.
		/// </summary>
		public MessageDecompressor2(object owner,object host) : base(owner,host)
		{
			MessageDecompressor2 self = this;
			if (owner is IFailureEvents)
			{
				Host7 = (IFailureEvents)owner;
			}
			FMessageDecompressor = null;
			self.ResetDecompressor();
			RetrieverRegistrar.GetInstance().EnsureInitialized();
		}

		/// <summary>
		/// Disposes the decompressor before the base class tears down.
		/// </summary>
		public override void DisposeManaged()
		{
			object decompressor = FMessageDecompressor;
			ValueUtilities.DisposeAndNull(ref decompressor);
			FMessageDecompressor = (SBMessages.TElMessageDecompressor)decompressor;
			base.DisposeManaged();
		}

		public static void RegisterComponent()
		{
			RegisterClass(ClassFactory.Instance64);
		}

		public static void UnregisterComponent()
		{
			UnregisterClass(ClassFactory.Instance64);
		}

		[MethodInfo("Decompress")]
		public void Decompress()
		{
			// An empty InputData array counts as no input: with no file name, a null InputStream
			// and InputData = new byte[0], the call throws with code 1048578.
			bool noInput = ValueUtilities.IsNullOrEmptyString(InputFile)
				&& InputStreamBuffer == null
				&& (InputBytes == null || InputBytes.Length == 0);
			if (noInput)
			{
				ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");
			}
			// Supplying InputData together with a file or a stream is allowed, and the bytes are
			// then ignored.
			if (!ValueUtilities.IsNullOrEmptyString(InputFile) && InputStreamBuffer != null)
			{
				ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (!ValueUtilities.IsNullOrEmptyString(InputFile) && !System.IO.File.Exists(InputFile))
			{
				ValueUtilities.ThrowWithCode(28311553, "The input file does not exist");
			}
			// Leaving both output targets unset is allowed; the result then goes to OutputData.
			if (!ValueUtilities.IsNullOrEmptyString(OutputFile) && OutputStreamBuffer != null)
			{
				ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");
			}
			// Cleared before any work, so a failed run leaves OutputData empty rather than holding
			// the previous result.
			OutputBytes = ValueUtilities.EmptyBytes();
			System.IO.Stream input;
			// Input precedence: file name first, then the byte array when no stream is set,
			// otherwise the caller's stream.
			if (!ValueUtilities.IsNullOrEmptyString(InputFile))
			{
				input = StreamUtils.OpenReadStream(InputFile);
			}
			else if (InputStreamBuffer == null)
			{
				input = StreamUtils.CreateMemoryStream(InputBytes);
			}
			else
			{
				input = InputStreamBuffer;
			}
			try
			{
				System.IO.Stream output;
				if (!ValueUtilities.IsNullOrEmptyString(OutputFile))
				{
					output = StreamUtils.CreateWriteStream(OutputFile);
				}
				else if (OutputStreamBuffer == null)
				{
					output = new System.IO.MemoryStream();
				}
				else
				{
					output = OutputStreamBuffer;
				}
				try
				{
					// Hands the decompressor to intercept handlers with operation id 0 just before
					// decompression starts.
					RaiseIntercept(0, "MessageDecompressor.BeforeTimestamp.MessageDecompressor", FMessageDecompressor);
					int result = FMessageDecompressor.Decompress(input, output, 0);
					// A nonzero result code from the decompressor is rethrown with that same code.
					if (result != 0)
					{
						ValueUtilities.ThrowWithCode(result, "Failed to decompress the file");
					}
					// Only the internal MemoryStream case copies bytes back; file and
					// caller-stream outputs leave OutputData empty.
					if (ValueUtilities.IsNullOrEmptyString(OutputFile) && OutputStreamBuffer == null)
					{
						OutputBytes = StreamUtils.ReadAllBytes(output);
					}
				}
				finally
				{
					// Only streams opened by this method are disposed; a caller's stream is left
					// open.
					if (output != OutputStreamBuffer)
					{
						object disposable = output;
						ValueUtilities.DisposeAndNull(ref disposable);
					}
				}
			}
			finally
			{
				if (input != InputStreamBuffer)
				{
					object disposable = input;
					ValueUtilities.DisposeAndNull(ref disposable);
				}
			}
		}

		public string InputFileName
		{
			get
			{
				MessageDecompressor2 self = this;
				return self.GetInputFileName();
			}
			set
			{
				MessageDecompressor2 self = this;
				self.SetInputFileName(value);
			}
		}

		public string OutputFileName
		{
			get
			{
				MessageDecompressor2 self = this;
				return self.GetOutputFileName();
			}
			set
			{
				MessageDecompressor2 self = this;
				self.SetOutputFileName(value);
			}
		}

		public System.IO.Stream InputStream
		{
			get
			{
				MessageDecompressor2 self = this;
				return self.GetInputStream();
			}
			set
			{
				MessageDecompressor2 self = this;
				self.SetInputStream(value);
			}
		}

		public System.IO.Stream OutputStream
		{
			get
			{
				MessageDecompressor2 self = this;
				return self.GetOutputStream();
			}
			set
			{
				MessageDecompressor2 self = this;
				self.SetOutputStream(value);
			}
		}

		public byte[] InputData
		{
			get
			{
				MessageDecompressor2 self = this;
				return self.GetInputData();
			}
			set
			{
				MessageDecompressor2 self = this;
				self.SetInputData(value);
			}
		}

		/// <summary>
		/// Read-only: output bytes can only be produced by Decompress.
		/// </summary>
		public byte[] OutputData
		{
			get
			{
				MessageDecompressor2 self = this;
				return self.GetOutputData();
			}
		}

		public override ComponentBase.ValueConverter GetConverter()
		{
			// The ClassFactory singleton doubles as the value converter used by GetConfig and
			// SetConfig.
			return ClassFactory.Instance64;
		}

		public static void RegisterClass(ComponentBase.ValueConverter converter)
		{
			// The converter argument is not used; registration goes through
			// ProviderFactory.Instance.
			ProviderSettings.ProviderFactory.Instance.Open2();
		}

		public static void UnregisterClass(ComponentBase.ValueConverter converter)
		{
			ProviderSettings.ProviderFactory.Instance.Close2();
		}

		/// <summary>
		/// Creates MessageDecompressor2 instances for any owner and host; Instance64 is its single
		/// instance, built in the static constructor.
		/// </summary>
		public class ClassFactory : ProviderSettings.ProviderFactory
		{
			public static readonly ClassFactory Instance64;

			
			protected internal ClassFactory() : base()
			{
			}

			static ClassFactory()
			{
				Instance64 = new ClassFactory();
			}

			public override System.Type GetComponentType()
			{
					return typeof(MessageDecompressor2);
			}

			public override object CreateComponent(object owner,object host)
			{
				return new MessageDecompressor2(owner,host);
			}

			public override void Open2()
			{
				RegisterClass(this);
			}

			public override void Close2()
			{
				UnregisterClass(this);
			}
		}
	}
}

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Empty subclass of TypeEditorBase, hidden from COM.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutMessageDecompressorTypeEditor : Core.TypeEditorBase {}
}
