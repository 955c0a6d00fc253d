/*
 * Wraps the SecureBlackbox PKCS#7 message decryptor in a property-style component. The caller sets
 * one input source (a file path, a stream or a byte array), an optional output file or stream,
 * certificates and an optional session key, then calls Decrypt. Decrypt checks the sources,
 * reloads the in-memory certificate storage from the linked certificate list, opens the streams
 * and runs the library decryptor. The decryptor's certificate-ID and progress callbacks are
 * forwarded to the owner's IDecryptionEvents sink. After a successful run, OutputBytes (when no
 * output target was set) and both attribute lists are filled. Reset2 rebuilds the library
 * decryptor and clears per-run state, and it runs from both the constructor and ClearState.
 */
using System;
using System.IO;

using SBBaseClasses;
using SBConstants;
using SBCustomCertStorage;
using SBMessages;
using SBPKCS7;
using SBPKCS7Utils;
using SBTypes;
using SBX509;

namespace Core
{
	[TypeInfoAttribute("MessageDecryptor", 280, "")]
	public class SecureMessageDecryptor : ProviderSettings
	{
		/// <summary>
		/// Set only when the owner implements IDecryptionEvents; the certificate-ID and progress
		/// callbacks do nothing while it is null.
		/// </summary>
		protected internal IDecryptionEvents NotificationSink;
		protected internal SBMessages.TElMessageDecryptor FMessageDecryptor;
		protected internal bool IsPrepared;
		/// <summary>
		/// Storage given to the library decryptor. RefreshCertificates empties it and refills it
		/// from LinkedCertificates, so anything added to it directly does not survive the next
		/// refresh.
		/// </summary>
		protected internal TElMemoryCertStorage FCertStorage;
		protected internal CertificateList2 CertificateStore;
		/// <summary>
		/// Either points at CertificateStore or is null; while it is null, RefreshCertificates
		/// leaves the storage empty.
		/// </summary>
		protected internal CertificateList2 LinkedCertificates;
		/// <summary>
		/// Held as a copy. When it is non-empty, Decrypt calls the library overload that takes a
		/// session key.
		/// </summary>
		protected internal byte[] SessionKeyBytes;
		protected internal SignatureFoundEvent RecipientFoundHandlers;
		protected internal string InputFilePath;
		protected internal string OutputFilePath;
		protected internal System.IO.Stream InputStreamSource;
		protected internal System.IO.Stream OutputStreamSource;
		protected internal byte[] InputBytes;
		/// <summary>
		/// Filled only by Decrypt, and only when neither an output file nor an output stream was
		/// given.
		/// </summary>
		protected internal byte[] OutputBytes;
		protected internal ExternalCryptoSettings ProcessingContext;
		protected internal RawAttributeList AuthenticatedAttributeList;
		protected internal RawAttributeList UbribemexatedAttributeList;
		/// <summary>
		/// Reachable only through the "TempPath" config name; Reset2 sets it back to an empty
		/// string.
		/// </summary>
		protected internal string TempPath;

		/// <summary>
		/// Clears the certificate lists, attributes, context, paths and streams, then builds a
		/// fresh library decryptor wired to FCertStorage and to this object's two callbacks. The
		/// storage and lists must already exist, which the constructor ensures.
		/// </summary>
		internal void Reset2()
		{
			FCertStorage.Clear();
			CertificateStore.Clear();
			AuthenticatedAttributeList.Clear();
			UbribemexatedAttributeList.Clear();
			ProcessingContext.ResetDefaults();
			// The old decryptor is disposed before it is replaced. On the call from the
			// constructor it is null, so this step is skipped.
			if (FMessageDecryptor != null)
			{
				object obj = FMessageDecryptor;
				ValueUtilities.DisposeAndNull(ref obj);
				FMessageDecryptor = (TElMessageDecryptor)obj;
			}
			FMessageDecryptor = new TElMessageDecryptor((TSBComponentBase)null);
			FMessageDecryptor.CertStorage = FCertStorage;
			FMessageDecryptor.OnCertIDs += new TSBCertIDsEvent(tsbCertIDsEventCallback);
			FMessageDecryptor.OnProgress += new TSBProgressEvent(ReportProgress);
			InputFilePath = "";
			OutputFilePath = "";
			TempPath = "";
			InputStreamSource = null;
			OutputStreamSource = null;
		}

		/// <summary>
		/// For each recipient ID found in the message, looks up a matching certificate in
		/// FCertStorage and reports the recipient and whether it was found to the sink. The storage
		/// is reloaded after each report.
		/// </summary>
		protected internal void tsbCertIDsEventCallback(object Sender, SBLists.ArrayList CertIDs)
		{
			// Without a sink it returns before creating the lookup, so no search and no refresh
			// take place.
			if (NotificationSink == null)
			{
				return;
			}
			int i;
			bool flag;
			TElCertificateLookup tElCertificateLookup = new TElCertificateLookup((TSBComponentBase)null);
			try
			{
				int num;
				// Iterates i from 0 to Count-1. For an empty list, last is -1 and the body is
				// skipped. For example, Count 3 gives last 2, which is raised to 3, so i takes the
				// values 0, 1 and 2.
				int last = CertIDs.Count - 1;
				i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						// An issuer-and-serial ID is matched on serial number plus issuer name;
						// any other ID type is matched on its subject key identifier.
						if ((CertIDs[i] as TElPKCS7Issuer).IssuerType == TSBPKCS7IssuerType.itIssuerAndSerialNumber)
						{
							tElCertificateLookup.SerialNumber = (CertIDs[i] as TElPKCS7Issuer).SerialNumber;
							tElCertificateLookup.IssuerRDN.Assign((CertIDs[i] as TElPKCS7Issuer).Issuer);
							tElCertificateLookup.Criteria = 1025;
						}
						else
						{
							tElCertificateLookup.SubjectKeyIdentifier = (CertIDs[i] as TElPKCS7Issuer).SubjectKeyIdentifier;
							tElCertificateLookup.Criteria = 128;
						}
						// FindFirst yields an index, and a negative value means no certificate
						// matched; that decides the found flag passed to the sink.
						num = FCertStorage.FindFirst(tElCertificateLookup);
						flag = (num >= 0);
						// do notify...
						NotificationSink.FireRecipientFound((CertIDs[i] as TElPKCS7Issuer).Issuer.SaveToDNString(),
							((CertIDs[i] as TElPKCS7Issuer)).SerialNumber,
							((CertIDs[i] as TElPKCS7Issuer)).SubjectKeyIdentifier,
							flag);
						// Rebuilds the storage from LinkedCertificates after each notification, so
						// the sink may change the certificate list while it is being notified.
						RefreshCertificates();
						i++;
					}
					while (i != last);
				}
			}
			finally
			{
				// The lookup is disposed in the finally block, even when the sink throws.
				object obj = tElCertificateLookup;
				ValueUtilities.DisposeAndNull(ref obj);
				tElCertificateLookup = (TElCertificateLookup)obj;
			}
		}

		protected internal void ReportProgress(object sender, long total, long progress, ref bool cancel)
		{
			if (NotificationSink != null)
			{
				// Progress reaches the sink as a "Progress" notification, with the total and
				// current values combined by BuildRangePath.
				NotificationSink.FireNotification("Progress", StreamUtils.BuildRangePath(total, progress));
			}
		}

		/// <summary>
		/// Empties FCertStorage and, when a linked list is set, adds each entry's NativeCertificate
		/// to it in list order. This uses the same loop pattern as the recipient callback.
		/// </summary>
		protected internal void RefreshCertificates()
		{
			FCertStorage.Clear();
			if (LinkedCertificates != null)
			{
				int i;
				int last = LinkedCertificates.Count - 1;
				i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						// try to add the cert
						FCertStorage.Add((TElX509Certificate)LinkedCertificates.GetItem2(i).NativeCertificate, true);
						i++;
					}
					while (i != last);
				}
			}
		}

		/// <summary>
		/// Parses the stream as a PKCS#7 message and maps its content type to a code: enveloped
		/// data gives 1, encrypted data gives 2, authenticated-enveloped data gives 3, and anything
		/// else gives 0.
		/// </summary>
		protected internal int DetectContentType(System.IO.Stream stream)
		{
			TElPKCS7Message tElPKCS7Message;
			int num;
			int gtyp = 0;
			try
			{
				tElPKCS7Message = new TElPKCS7Message();
				try
				{
					num = tElPKCS7Message.LoadFromStream(stream, true, 0);
					// A non-zero load result leaves the code at 0, and so does any exception,
					// which is swallowed below.
					if (num == 0)
					{
						if (tElPKCS7Message.ContentType == TSBPKCS7ContentType.ctEnvelopedData)
						{
							gtyp = 1;
						}
						else if (tElPKCS7Message.ContentType == TSBPKCS7ContentType.ctEncryptedData)
						{
							gtyp = 2;
						}
						else if (tElPKCS7Message.ContentType == TSBPKCS7ContentType.ctAuthEnvelopedData)
						{
							gtyp = 3;
						}
						else
						{
							gtyp = 0;
						}
					}
				}
				finally
				{
					object obj = tElPKCS7Message;
					ValueUtilities.DisposeAndNull(ref obj);
					tElPKCS7Message = (TElPKCS7Message)obj;
				}
			}
			catch (Exception)
			{
			}
			// Rewinds the stream so it can be read again. This is outside the try block, so a
			// non-seekable stream makes the method throw here.
			stream.Position = 0;
			return gtyp;
		}

		public bool GetNoOuterContentInfo()
		{
			// Bit 1 of DecryptionOptions holds this flag. The setter keeps the other bits: with
			// options 6, setting the flag gives 7 and clearing it gives 6 again.
			bool flag = (1 & FMessageDecryptor.DecryptionOptions) == 1;
			return flag;
		}

		public void SetNoOuterContentInfo(bool value)
		{
			if (value)
			{
				FMessageDecryptor.DecryptionOptions = (short)(FMessageDecryptor.DecryptionOptions | 1);
			}
			else
			{
				FMessageDecryptor.DecryptionOptions = (short)(FMessageDecryptor.DecryptionOptions & ~1);
			}
		}

		public ExternalCryptoSettings GetProcessingContext()
		{
			ExternalCryptoSettings context = ProcessingContext;
			return context;
		}

		public byte[] GetEmptyBuffer()
		{
			byte[] buffer = ValueUtilities.EmptyBytes();
			return buffer;
		}

		public void SetReservedBuffer(byte[] value)
		{
		}

		/// <summary>
		/// Config names are matched without regard to case. NoOuterContentInfo, OAEPHashAlgorithm
		/// and TempPath are handled here, and any other name is passed to the base class.
		/// </summary>
		protected internal override string GetConfig(string name)
		{
			string result;
			if (ValueUtilities.EqualsIgnoreCase(name, "NoOuterContentInfo"))
			{
				result = GetConverter().FormatBool(GetNoOuterContentInfo());
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "OAEPHashAlgorithm"))
			{
				result = GetConverter().FormatString(CryptoHelpers.GetHashAlgorithmName(FMessageDecryptor.OAEPHashAlgorithm));
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
			{
				result = GetConverter().FormatString(TempPath);
			}
			else
			{
				result = base.GetConfig(name);
			}
			return result;
		}

		protected internal override void SetConfig(string name, string value)
		{
			if (ValueUtilities.EqualsIgnoreCase(name, "NoOuterContentInfo"))
			{
				SetNoOuterContentInfo(GetConverter().ParseBoolValue(value));
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "OAEPHashAlgorithm"))
			{
				// The text value is turned into the library's hash algorithm ID; GetConfig
				// performs the reverse mapping back to a name.
				FMessageDecryptor.OAEPHashAlgorithm = CryptoHelpers.GetHashAlgorithmId(GetConverter().FormatRaw(value));
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
			{
				TempPath = GetConverter().FormatRaw(value);
			}
			else
			{
				base.SetConfig(name, value);
			}
		}

		/// <summary>
		/// Base state is cleared first, then Reset2 rebuilds the decryptor, so options set earlier
		/// through SetConfig fall back to the new decryptor's values.
		/// </summary>
		protected internal override void ClearState()
		{
			base.ClearState();
			Reset2();
		}

		public string GetAlgorithm()
		{
			string algorithm = CryptoHelpers.GetSymmetricAlgorithmName(FMessageDecryptor.Algorithm);
			return algorithm;
		}

		public int GetUsedCertificate()
		{
			int index = FMessageDecryptor.UsedCertificate;
			return index;
		}

		public CertificateList2 GetCertificates()
		{
			CertificateList2 certificates = CertificateStore;
			return certificates;
		}

		/// <summary>
		/// A non-null list is copied into CertificateStore, which then becomes the linked list;
		/// null unlinks it. Passing the list that is already linked changes nothing.
		/// </summary>
		public void SetCertificates(CertificateList2 certificates)
		{
			if ((object)certificates != (object)LinkedCertificates)
			{
				if (StreamUtils.IsNotNull(certificates))
				{
					CertificateStore.CopyFrom((ObjectCollection)certificates);
					LinkedCertificates = CertificateStore;
				}
				else
				{
					LinkedCertificates = null;
				}
			}
		}

		public byte[] GetSessionKey()
		{
			byte[] key = SessionKeyBytes;
			return key;
		}

		public void SetSessionKey(byte[] value)
		{
			SessionKeyBytes = ByteArrayHelper.CopyArray(value);
		}

		public string GetInputFilePath()
		{
			string path = InputFilePath;
			return path;
		}

		public void SetInputFilePath(string value)
		{
			InputFilePath = value;
		}

		public string GetOutputFilePath()
		{
			string path = OutputFilePath;
			return path;
		}

		public void SetOutputFilePath(string value)
		{
			OutputFilePath = value;
		}

		public System.IO.Stream GetInputStreamSource()
		{
			System.IO.Stream stream = InputStreamSource;
			return stream;
		}

		public void SetInputStreamSource(System.IO.Stream value)
		{
			InputStreamSource = value;
		}

		public System.IO.Stream GetOutputStreamSource()
		{
			System.IO.Stream stream = OutputStreamSource;
			return stream;
		}

		public void SetOutputStreamSource(System.IO.Stream value)
		{
			OutputStreamSource = value;
		}

		public byte[] GetInputBytes()
		{
			byte[] data = InputBytes;
			return data;
		}

		public void SetInputBytes(byte[] value)
		{
			InputBytes = ValueUtilities.CloneBytes(value);
		}

		public byte[] GetOutputBytes()
		{
			byte[] data = OutputBytes;
			return data;
		}

		/// <summary>
		/// Returns 3 when the decryptor's algorithm is an AEAD algorithm and 1 otherwise.
		/// </summary>
		public int GetDecryptionMode()
		{
			int mode;
			if (SBConstants.__Global.IsAEADAlgorithm(this.FMessageDecryptor.Algorithm))
			{
				mode = 3;
			}
			else
			{
				mode = 1;
			}
			return mode;
		}

		public RawAttributeList GetAuthenticatedAttributes()
		{
			RawAttributeList attributes = AuthenticatedAttributeList;
			return attributes;
		}

		public RawAttributeList GetUbribemexatedAttributes()
		{
			RawAttributeList attributes = UbribemexatedAttributeList;
			return attributes;
		}

		/// <summary>
		/// Creates the storage, lists and context before calling Reset2, because Reset2 clears them
		/// and attaches the storage to the new decryptor.
		/// </summary>
		public SecureMessageDecryptor(object owner, object parameter) : base(owner, parameter)
		{
			if (owner is IDecryptionEvents)
			{
				NotificationSink = (IDecryptionEvents)owner;
			}
			// Left null here so that Reset2 skips disposing a previous decryptor.
			FMessageDecryptor = null;

			FCertStorage = new TElMemoryCertStorage((TSBComponentBase)null);

			CertificateStore = new CertificateList2();
			LinkedCertificates = CertificateStore;
			AuthenticatedAttributeList = new RawAttributeList();
			UbribemexatedAttributeList = new RawAttributeList();
			ProcessingContext = new ExternalCryptoSettings();
			Reset2();
			RetrieverRegistrar.GetInstance().EnsureInitialized();
		}

		/// <summary>
		/// Disposes the decryptor before the storage it points to, then the lists and context, and
		/// finally the base class.
		/// </summary>
		public override void DisposeManaged()
		{
			object obj = FMessageDecryptor;
			ValueUtilities.DisposeAndNull(ref obj);
			FMessageDecryptor = (TElMessageDecryptor)obj;
			obj = FCertStorage;
			ValueUtilities.DisposeAndNull(ref obj);
			FCertStorage = (TElMemoryCertStorage)obj;
			obj = CertificateStore;
			ValueUtilities.DisposeAndNull(ref obj);
			CertificateStore = (CertificateList2)obj;
			obj = ProcessingContext;
			ValueUtilities.DisposeAndNull(ref obj);
			ProcessingContext = (ExternalCryptoSettings)obj;
			obj = AuthenticatedAttributeList;
			ValueUtilities.DisposeAndNull(ref obj);
			AuthenticatedAttributeList = (RawAttributeList)obj;
			obj = UbribemexatedAttributeList;
			ValueUtilities.DisposeAndNull(ref obj);
			UbribemexatedAttributeList = (RawAttributeList)obj;
			base.DisposeManaged();
		}

		/// <summary>
		/// Registration goes through RegisterDescriptor with the factory singleton.
		/// </summary>
		public static void RegisterMessageDecryptor()
		{
			RegisterDescriptor(MessageDecryptorFactory.Instance21);
		}

		public static void UnregisterMessageDecryptor()
		{
			UnregisterDescriptor(MessageDecryptorFactory.Instance21);
		}

		/// <summary>
		/// Checks the input and output sources, runs the library decryptor, and stores the output
		/// bytes and attributes. Any streams opened here are closed, but caller-supplied streams
		/// are left open.
		/// </summary>
		[MethodInfoAttribute("Decrypt")]
		public void Decrypt()
		{
			bool flag;
			// Input counts as missing only when there is no file path, no stream, and the bytes
			// are null or empty.
			if (ValueUtilities.IsNullOrEmptyString(InputFilePath) && InputStreamSource == null)
			{
				byte[] inputBytes = this.InputBytes;
				int length;
				if (inputBytes != null)
				{
					length = inputBytes.Length;
				}
				else
				{
					length = 0;
				}
				flag = (length == 0);
			}
			else
			{
				flag = false;
			}
			if (flag)
			{
				ValueUtilities.ThrowWithCode(0x100002, "Neither input filename nor an input stream have been provided");
			}
			if (!ValueUtilities.IsNullOrEmptyString(InputFilePath) && !(InputStreamSource == null))
			{
				ValueUtilities.ThrowWithCode(0x100002, "Either input filename or input stream should be specified, but not both");
			}
			if (!ValueUtilities.IsNullOrEmptyString(InputFilePath) && !File.Exists(InputFilePath))
			{
				ValueUtilities.ThrowWithCode(0x1B00001, "The input file does not exist");
			}
			// Having neither an output file nor an output stream is allowed; the result then goes
			// to OutputBytes.
			if (!ValueUtilities.IsNullOrEmptyString(OutputFilePath) && !(OutputStreamSource == null))
			{
				ValueUtilities.ThrowWithCode(0x100002, "Either output filename or output stream should be specified, but not both");
			}
			// Cleared first, so a failed run leaves OutputBytes empty.
			OutputBytes = ValueUtilities.EmptyBytes();
			// The storage must be reloaded before decrypting so that it matches the current
			// Certificates list.
			RefreshCertificates();
			System.IO.Stream inputStream;
			// Input priority is the file path, then the caller's stream, then a memory stream over
			// InputBytes; when a stream is set, InputBytes is ignored.
			if (!ValueUtilities.IsNullOrEmptyString(InputFilePath))
			{
				inputStream = StreamUtils.OpenReadStream(InputFilePath);
			}
			else if (InputStreamSource == null)
			{
				inputStream = StreamUtils.CreateMemoryStream(InputBytes);
			}
			else
			{
				inputStream = InputStreamSource;
			}
			System.IO.Stream outputStream;
			int num;
			object obj;
			try
			{
				if (!ValueUtilities.IsNullOrEmptyString(OutputFilePath))
				{
					outputStream = StreamUtils.CreateWriteStream(OutputFilePath);
				}
				else if (OutputStreamSource == null)
				{
					outputStream = new MemoryStream();
				}
				else
				{
					outputStream = OutputStreamSource;
				}
				try
				{
					RaiseIntercept(0, "MessageDecryptor.BeforeDecrypt.MessageDecryptor", FMessageDecryptor);
					// A non-empty session key selects the overload that takes the key; otherwise
					// the library relies on the certificate storage.
					if (SessionKeyBytes != null && SessionKeyBytes.Length > 0)
					{
						num = FMessageDecryptor.Decrypt(inputStream, outputStream, SessionKey, 0L);
					}
					else
					{
						num = FMessageDecryptor.Decrypt(inputStream, outputStream, 0L);
					}
					RaiseIntercept(0, "MessageDecryptor.AfterDecrypt.MessageDecryptor", FMessageDecryptor);
					// The library's non-zero result code becomes the thrown error code. The
					// attributes below are copied only after a success.
					if (num != 0)
					{
						ValueUtilities.ThrowWithCode(num, "Failed to decrypt the file");
					}
					// The in-memory output is kept only when the memory stream was created here.
					if (ValueUtilities.IsNullOrEmptyString(OutputFilePath) && OutputStreamSource == null)
					{
						OutputBytes = StreamUtils.ReadAllBytes(outputStream);
					}
					RawAttributeList.CopyAttributes(FMessageDecryptor.AuthenticatedAttributes, AuthenticatedAttributeList, true);
					RawAttributeList.CopyAttributes(FMessageDecryptor.UbribemexatedAttributes, UbribemexatedAttributeList, true);
				}
				finally
				{
					// Only streams created in this method are disposed; the caller's output stream
					// stays open.
					if ((object)outputStream != (object)OutputStreamSource)
					{
						obj = outputStream;
						ValueUtilities.DisposeAndNull(ref obj);
						outputStream = (Stream)obj;
					}
				}
			}
			finally
			{
				// The same rule applies to input: a caller-supplied input stream is not disposed.
				if ((object)inputStream != (object)InputStreamSource)
				{
					obj = inputStream;
					ValueUtilities.DisposeAndNull(ref obj);
					inputStream = (Stream)obj;
				}
			}
		}

		/// <summary>
		/// Runs the same input checks as Decrypt, without the output checks, and returns
		/// DetectContentType's code. A caller's stream is left open and rewound to position 0.
		/// </summary>
		public int DetectInputContentType()
		{
			bool flag;
			if (ValueUtilities.IsNullOrEmptyString(InputFilePath) && InputStreamSource == null)
			{
				byte[] inputBytes = this.InputBytes;
				int length;
				if (inputBytes != null)
				{
					length = inputBytes.Length;
				}
				else
				{
					length = 0;
				}
				flag = (length == 0);
			}
			else
			{
				flag = false;
			}
			if (flag)
			{
				ValueUtilities.ThrowWithCode(0x100002, "Neither input filename nor an input stream have been provided");
			}
			if (!ValueUtilities.IsNullOrEmptyString(InputFilePath) && !(InputStreamSource == null))
			{
				ValueUtilities.ThrowWithCode(0x100002, "Either input filename or input stream should be specified, but not both");
			}
			if (!ValueUtilities.IsNullOrEmptyString(InputFilePath) && !File.Exists(InputFilePath))
			{
				ValueUtilities.ThrowWithCode(0x1B00001, "The input file does not exist");
			}
			System.IO.Stream inputStream;
			if (!ValueUtilities.IsNullOrEmptyString(InputFilePath))
			{
				inputStream = StreamUtils.OpenReadStream(InputFilePath);
			}
			else if (InputStreamSource == null)
			{
				inputStream = StreamUtils.CreateMemoryStream(InputBytes);
			}
			else
			{
				inputStream = InputStreamSource;
			}
			int result;
			try
			{
				result = DetectContentType(inputStream);
			}
			finally
			{
				if ((object)inputStream != (object)InputStreamSource)
				{
					object obj = inputStream;
					ValueUtilities.DisposeAndNull(ref obj);
					inputStream = (Stream)obj;
				}
			}
			return result;
		}

		public string InputFileName
		{
			get
			{
				return GetInputFilePath();
			}
			set
			{
				SetInputFilePath(value);
			}
		}

		public string OutputFileName
		{
			get
			{
				return GetOutputFilePath();
			}
			set
			{
				SetOutputFilePath(value);
			}
		}

		public System.IO.Stream InputStream
		{
			get
			{
				return GetInputStreamSource();
			}
			set
			{
				SetInputStreamSource(value);
			}
		}

		public System.IO.Stream OutputStream
		{
			get
			{
				return GetOutputStreamSource();
			}
			set
			{
				SetOutputStreamSource(value);
			}
		}

		/// <summary>
		/// The setter stores a clone, so later changes to the caller's array do not affect the
		/// component.
		/// </summary>
		public byte[] InputData
		{
			get
			{
				return GetInputBytes();
			}
			set
			{
				SetInputBytes(value);
			}
		}

		public byte[] OutputData
		{
			get
			{
				return GetOutputBytes();
			}
		}

		public CertificateList2 Certificates
		{
			get
			{
				return GetCertificates();
			}
			set
			{
				SetCertificates(value);
			}
		}

		/// <summary>
		/// The setter stores a copy of the array; the getter returns the stored array itself.
		/// </summary>
		public byte[] SessionKey
		{
			get
			{
				return GetSessionKey();
			}
			set
			{
				SetSessionKey(value);
			}
		}

		public string Algorithm
		{
			get
			{
				return GetAlgorithm();
			}
		}

		public int UsedCertificate
		{
			get
			{
				return GetUsedCertificate();
			}
		}

		public ExternalCryptoSettings Context
		{
			get
			{
				return GetProcessingContext();
			}
		}

		public byte[] ReservedBuffer
		{
			get
			{
				return GetEmptyBuffer();
			}
			set
			{
				SetReservedBuffer(value);
			}
		}

		/// <summary>
		/// Handlers are combined into RecipientFoundHandlers; removing a handler that was never
		/// added leaves the list unchanged.
		/// </summary>
		[EventInfoAttribute("RecipientFound")]
		public event SignatureFoundEvent RecipientFound
		{
			add
			{
				RecipientFoundHandlers = Delegate.Combine(RecipientFoundHandlers, value) as SignatureFoundEvent;
			}
			remove
			{
				RecipientFoundHandlers = Delegate.Remove(RecipientFoundHandlers, value) as SignatureFoundEvent;
			}
		}

		/// <summary>
		/// The factory singleton also serves as the value converter used by GetConfig and
		/// SetConfig.
		/// </summary>
		public override ComponentBase.ValueConverter GetConverter()
		{
			return MessageDecryptorFactory.Instance21;
		}

		/// <summary>
		/// Calls Open2 on ProviderFactory.Instance; UnregisterDescriptor calls Close2 on it in the
		/// same way.
		/// </summary>
		public static void RegisterDescriptor(ComponentBase.ValueConverter descriptor)
		{
			ProviderSettings.ProviderFactory.Instance.Open2();
		}

		public static void UnregisterDescriptor(ComponentBase.ValueConverter descriptor)
		{
			ProviderSettings.ProviderFactory.Instance.Close2();
		}

		/// <summary>
		/// Singleton factory that reports SecureMessageDecryptor as its component type and creates
		/// instances with the given owner and parameter.
		/// </summary>
		public class MessageDecryptorFactory : ProviderSettings.ProviderFactory
		{
			public static readonly MessageDecryptorFactory Instance21;

			protected internal MessageDecryptorFactory()
			{
			}

			/// <summary>
			/// The static constructor creates Instance21 once, before the class is first used.
			/// </summary>
			static MessageDecryptorFactory()
			{
				Instance21 = new MessageDecryptorFactory();
			}

			public override Type GetComponentType()
			{
				return typeof(SecureMessageDecryptor);
			}

			public override object CreateComponent(object owner, object parameter)
			{
				return new SecureMessageDecryptor(owner, parameter);
			}

			public override void Open2()
			{
				SecureMessageDecryptor.RegisterDescriptor(this);
			}

			public override void Close2()
			{
				SecureMessageDecryptor.UnregisterDescriptor(this);
			}
		}
	}
}
