/*
 * Verifies a timestamped message by driving a native TElMessageTimestampVerifier, taking input
 * from a file path, a stream or a byte array, and in detached mode also from separate data. Verify
 * and VerifyDetached first check the input choice and call ResetOutputs, then open the streams,
 * raise an intercept and run the native check. Afterwards the Extract methods copy details of the
 * first timestamp into fields, and ApplyVerifyResult turns the return code into a validity code.
 * Results are read back through getters, properties and GetConfig keys. ResetState, called by the
 * constructor and ClearState, rebuilds the native verifier; streams opened here are disposed,
 * caller streams are not.
 */
using System;
namespace Core{
[TypeInfoAttribute("MessageTimestampVerifier", 288, "")]
public class TimestampVerifier : ProviderSettings{
	/// <summary>
	/// Set only when the host implements ILogEvents; while null, progress callbacks are dropped.
	/// </summary>
	protected internal ILogEvents Notifier;
	/// <summary>
	/// Replaced by ResetState on every reset; getters such as GetTimestampType dereference it with
	/// no null check.
	/// </summary>
	protected internal SBMessages.TElMessageTimestampVerifier FMessageTimestampVerifier;
	/// <summary>
	/// Input comes from a path, a stream or bytes; Verify rejects a path and a stream set together.
	/// </summary>
	protected internal string InputFilePathValue;
	protected internal string DataFilePathValue;
	protected internal string OutputFilePathValue;
	protected internal System.IO.Stream InputStreamSource;
	protected internal System.IO.Stream DataStreamSource;
	protected internal System.IO.Stream OutputStreamSink;
	/// <summary>
	/// Considered only when neither an input path nor an input stream is set.
	/// </summary>
	protected internal byte[] InputBytesSource;
	/// <summary>
	/// Filled only when Verify had neither an output path nor an output stream and so wrote into
	/// its own memory stream.
	/// </summary>
	protected internal byte[] OutputBytesResult;
	protected internal byte[] DataBytesSource;
	protected internal string MessageImprintAlgorithmValue;
	protected internal byte[] MessageImprintBytes;
	/// <summary>
	/// Microseconds, combined from the three accuracy parts in ExtractTimestampInfo.
	/// </summary>
	protected internal long AccuracyValue;
	protected internal string SerialNumberValue;
	protected internal string TsaNameValue;
	protected internal string TimeValue;
	/// <summary>
	/// Created once in the constructor and only cleared afterwards, so GetCertificates keeps
	/// returning the same object.
	/// </summary>
	protected internal CertificateList2 CertificateStore;
	protected internal CertificateEntry SignerCertificateValue;
	/// <summary>
	/// Written only by ApplyVerifyResult: 0, 2, 3 or 4.
	/// </summary>
	protected internal int ValidityResultValue;
	/// <summary>
	/// Settable only through SetConfig("TempPath") and read back through GetConfig.
	/// </summary>
	protected internal string TempPathValue;
	/// <summary>
	/// Disposes any existing native verifier and builds a fresh one with the progress hook
	/// attached, then clears certificates, paths, streams and timestamp fields; the byte sources
	/// and ValidityResultValue are left unchanged.
	/// </summary>
	internal void ResetState(){
		object obj;
		// Null on the first call, because the constructor nulls the field before calling here.
		bool flag = this.FMessageTimestampVerifier != null;
		if (flag)
		{
			obj = this.FMessageTimestampVerifier;
			ValueUtilities.DisposeAndNull(ref obj);
			this.FMessageTimestampVerifier = (SBMessages.TElMessageTimestampVerifier)obj;
		}
		this.FMessageTimestampVerifier = new SBMessages.TElMessageTimestampVerifier((SBBaseClasses.TSBComponentBase)null);
		// The hook goes on the new instance, so progress from later Verify calls reaches
		// OnVerifyProgress.
		this.FMessageTimestampVerifier.OnProgress += new SBTypes.TSBProgressEvent(this.OnVerifyProgress);
		this.CertificateStore.Clear();
		obj = this.SignerCertificateValue;
		ValueUtilities.DisposeAndNull(ref obj);
		this.SignerCertificateValue = (CertificateEntry)obj;
		this.SignerCertificateValue = null;
		this.InputFilePathValue = "";
		this.DataFilePathValue = "";
		this.OutputFilePathValue = "";
		this.TempPathValue = "";
		this.InputStreamSource = null;
		this.DataStreamSource = null;
		this.OutputStreamSink = null;
		this.AccuracyValue = 0L;
		this.SerialNumberValue = "";
		this.TsaNameValue = "";
		this.TimeValue = "";
	}

	/// <summary>
	/// Clears only the results of a previous run; inputs and the native verifier stay. Both Verify
	/// methods call it after their argument checks, so a run that fails validation leaves earlier
	/// results in place.
	/// </summary>
	protected internal void ResetOutputs(){
		TimestampVerifier t = this;
		t.ClearCertificates();
		object obj = this.SignerCertificateValue;
		ValueUtilities.DisposeAndNull(ref obj);
		this.SignerCertificateValue = (CertificateEntry)obj;
		this.SignerCertificateValue = null;
		// Empty arrays instead of null, so OutputBytes is empty when the output went to a file or
		// a caller stream.
		this.OutputBytesResult = ValueUtilities.EmptyBytes();
		this.MessageImprintAlgorithmValue = "";
		this.MessageImprintBytes = ValueUtilities.EmptyBytes();
		this.AccuracyValue = 0L;
		this.SerialNumberValue = "";
		this.TsaNameValue = "";
		this.TimeValue = "";
	}

	protected internal void ClearCertificates(){
		this.CertificateStore.Clear();
	}

	/// <summary>
	/// Reads only the first timestamp. It copies that timestamp's certificates into
	/// CertificateStore, clones the signer certificate into a new CertificateEntry, and splits the
	/// message imprint into an algorithm OID and hash bytes. With no timestamps nothing changes, so
	/// the values from ResetOutputs remain.
	/// </summary>
	protected internal void ExtractSignerInfo(){
		SBMessages.TElMessageTimestampVerifier r = this.FMessageTimestampVerifier;
		SBX509.TElX509Certificate s;
		if (r.TimestampCount > 0)
		{
			SBTSPClient.TElClientTSPInfo elClientTSPInfo = r[0];
			StorageCopier.CopyCertificates(elClientTSPInfo.Certificates, this.CertificateStore, false, false, false);
			s = elClientTSPInfo.GetSignerCertificate();
			// When no signer certificate is returned, SignerCertificateValue stays null from
			// ResetOutputs.
			if (s != null)
			{
				this.SignerCertificateValue = new CertificateEntry();
				s.Clone(this.SignerCertificateValue.NativeCertificate, false);
			}
			byte[] ds = null;
			byte[] ds2 = null;
			// If parsing fails, the imprint algorithm and bytes stay empty.
			if (SBMessages.TElMessageTimestampVerifier.ParseMessageImprint(elClientTSPInfo.MessageImprint, ref ds, ref ds2))
			{
				// ds holds the algorithm OID; it is mapped to an algorithm id and then to a hash
				// name.
				int algorithmByOID = SBConstants.__Global.GetAlgorithmByOID(ds, false);
				this.MessageImprintAlgorithmValue = CryptoHelpers.GetHashAlgorithmName(algorithmByOID);
				this.MessageImprintBytes = ValueUtilities.CloneBytes(ds2);
			}
		}
	}

	/// <summary>
	/// Fills time, TSA name, accuracy and serial number from the first timestamp. Only Verify calls
	/// it, so after VerifyDetached these GetConfig values stay empty.
	/// </summary>
	protected internal void ExtractTimestampInfo(){
		SBMessages.TElMessageTimestampVerifier r = this.FMessageTimestampVerifier;
		bool flag;
		if (r.TimestampCount > 0)
		{
			SBTSPClient.TElClientTSPInfo elClientTSPInfo = r[0];
			this.TimeValue = ValueUtilities.FormatDateTime(elClientTSPInfo.Time);
			// The TSA name is kept only when it is set, non-empty and a URI general name; any
			// other name form gives "".
			flag = elClientTSPInfo.TSANameSet;
			if (flag)
			{
				flag = !elClientTSPInfo.TSAName.IsEmpty;
			}
			if (flag)
			{
				flag = elClientTSPInfo.TSAName.NameType == SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier;
				if (flag)
				{
					this.TsaNameValue = elClientTSPInfo.TSAName.UniformResourceIdentifier;
				}
				else
				{
					this.TsaNameValue = "";
				}
			}
			else
			{
				this.TsaNameValue = "";
			}
			flag = elClientTSPInfo.AccuracySet;
			if (flag)
			{
				// Casting to long before multiplying prevents int overflow; e.g. 1 s, 250 ms, 7 µs
				// gives 1*1000000 + 250*1000 + 7 = 1250007.
				this.AccuracyValue = (long)elClientTSPInfo.AccuracySec*(long)1000000 + (long)elClientTSPInfo.AccuracyMilli*(long)1000 + (long)elClientTSPInfo.AccuracyMicro;
			}
			else
			{
				this.AccuracyValue = 0L;
			}
			this.SerialNumberValue = SBBufferUtils.__Global.BinaryToString(elClientTSPInfo.SerialNumber);
		}
	}

	/// <summary>
	/// rh is the native Verify return code. On 0 the result starts at 0 and each timestamp's CMS is
	/// checked again with a separate TElMessageVerifier: 8194 sets 3 and any other nonzero code
	/// sets 2. Later timestamps overwrite earlier ones, so for returns 8194 then 5 the result is 2.
	/// 8218 maps to 2, and every other code maps to 4.
	/// </summary>
	protected internal void ApplyVerifyResult(int rh){
		byte[] output = null;
		int num;
		switch (rh)
		{
		case 0:
			this.ValidityResultValue = 0;
			// Runs TimestampCount times; with no timestamps num is -1, the loop is skipped and the
			// result stays 0.
			num = this.FMessageTimestampVerifier.TimestampCount - 1;
			for (int i = 0; i <= num; i++)
			{
				SBMessages.TElMessageVerifier r = new SBMessages.TElMessageVerifier((SBBaseClasses.TSBComponentBase)null);
				try
				{
					byte[] cMS = this.FMessageTimestampVerifier[i].CMS;
					// A null CMS gives size 0, so the output buffer gets length 0.
					int size = cMS != null ? cMS.Length : 0;
					SBUtils.__Global.SetLength(ref output, size);
					int verifyResult = r.Verify(cMS, ref output, ref size);
					if (verifyResult == 8194)
					{
						this.ValidityResultValue = 3;
					}
					else if (verifyResult != 0)
					{
						this.ValidityResultValue = 2;
					}
				}
				finally
				{
					// Disposing in finally releases each iteration's verifier even when Verify
					// throws.
					object obj = r;
					ValueUtilities.DisposeAndNull(ref obj);
					r = (SBMessages.TElMessageVerifier)obj;
				}
			}
			break;
		case 8218:
			this.ValidityResultValue = 2;
			break;
		default:
			this.ValidityResultValue = 4;
			break;
		}
	}

	/// <summary>
	/// Passes progress on as a "Progress" notification, with a range string built from cY and cZ;
	/// abort is never set, so progress cannot cancel the run.
	/// </summary>
	protected internal void OnVerifyProgress(object obj,long cY,long cZ,ref bool abort){
		bool flag = this.Notifier != null;
		if (flag)
		{
			this.Notifier.FireNotification("Progress", StreamUtils.BuildRangePath(cY, cZ));
		}
	}

	/// <summary>
	/// Matches keys without regard to case, in a fixed order, and hands unknown keys to the base
	/// class. MediaType, TimestampType and CMS are read live from the native verifier; the other
	/// keys return values stored by the last run.
	/// </summary>
	protected internal override string GetConfig(string propId){
		TimestampVerifier t = this;
		string result;
		bool flag = SBStrUtils.__Global.StringEquals(propId, "MediaType", true);
		if (flag)
		{
			result = GetConverter().FormatString(this.FMessageTimestampVerifier.MediaType);
		}
		else
		{
			flag = SBStrUtils.__Global.StringEquals(propId, "TempPath", true);
			if (flag)
			{
				result = GetConverter().FormatString(this.TempPathValue);
			}
			else
			{
				flag = SBStrUtils.__Global.StringEquals(propId, "TimestampType", true);
				if (flag)
				{
					result = GetConverter().FormatString(t.GetTimestampType());
				}
				else
				{
					flag = SBStrUtils.__Global.StringEquals(propId, "CMS", true);
					if (flag)
					{
						result = GetConverter().FormatString(t.GetCmsText());
					}
					else
					{
						flag = SBStrUtils.__Global.StringEquals(propId, "MessageImprintAlgorithm", true);
						if (flag)
						{
							result = GetConverter().FormatString(this.MessageImprintAlgorithmValue);
						}
						else
						{
							flag = SBStrUtils.__Global.StringEquals(propId, "MessageImprint", true);
							if (flag)
							{
								// A null imprint gives length 0 for the copy.
								result = GetConverter().FormatString(ValueUtilities.CopyOfRange(this.MessageImprintBytes, 0, this.MessageImprintBytes != null ? this.MessageImprintBytes.Length : 0));
							}
							else
							{
								flag = ValueUtilities.EqualsIgnoreCase(propId, "Accuracy");
								if (flag)
								{
									result = GetConverter().FormatLong(this.AccuracyValue);
								}
								else
								{
									flag = ValueUtilities.EqualsIgnoreCase(propId, "SerialNumber");
									if (flag)
									{
										result = GetConverter().FormatString(this.SerialNumberValue);
									}
									else
									{
										flag = ValueUtilities.EqualsIgnoreCase(propId, "TSAName");
										if (flag)
										{
											result = GetConverter().FormatString(this.TsaNameValue);
										}
										else
										{
											flag = ValueUtilities.EqualsIgnoreCase(propId, "Time");
											if (flag)
											{
												result = GetConverter().FormatString(this.TimeValue);
											}
											else
											{
												result = base.GetConfig(propId);
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Only TempPath is writable here; all other keys, including the read-only results, go to the
	/// base class.
	/// </summary>
	protected internal override void SetConfig(string propId,string newVal){
		bool flag = SBStrUtils.__Global.StringEquals(propId, "TempPath", true);
		if (flag)
		{
			this.TempPathValue = GetConverter().FormatRaw(newVal);
		}
		else
		{
			base.SetConfig(propId, newVal);
		}
	}

	protected internal override void ClearState(){
		TimestampVerifier t = this;
		// Base state is cleared first, then this component's own state is rebuilt.
		base.ClearState();
		t.ResetState();
	}

	/// <summary>
	/// CMS of the first timestamp as a string, or "" when there is none.
	/// </summary>
	protected internal string GetCmsText(){
		bool hasTimestamps = this.FMessageTimestampVerifier.TimestampCount > 0;
		string rh;
		if (hasTimestamps)
		{
			rh = SBBufferUtils.__Global.BinaryToString(this.FMessageTimestampVerifier[0].CMS);
		}
		else
		{
			rh = "";
		}
		return rh;
	}

	public string GetInputFilePath(){
		return this.InputFilePathValue;
	}

	public void SetInputFilePath(string newVal){
		this.InputFilePathValue = newVal;
	}

	public string GetDataFilePath(){
		return this.DataFilePathValue;
	}

	public void SetDataFilePath(string newVal){
		this.DataFilePathValue = newVal;
	}

	public string GetOutputFilePath(){
		return this.OutputFilePathValue;
	}

	public void SetOutputFilePath(string newVal){
		this.OutputFilePathValue = newVal;
	}

	public System.IO.Stream GetInputStream(){
		return this.InputStreamSource;
	}

	public void SetInputStream(System.IO.Stream newVal){
		this.InputStreamSource = newVal;
	}

	public System.IO.Stream GetDataStream(){
		return this.DataStreamSource;
	}

	public void SetDataStream(System.IO.Stream newVal){
		this.DataStreamSource = newVal;
	}

	public System.IO.Stream GetOutputStream(){
		return this.OutputStreamSink;
	}

	public void SetOutputStream(System.IO.Stream newVal){
		this.OutputStreamSink = newVal;
	}

	public byte[] GetInputBytes(){
		return this.InputBytesSource;
	}

	public void SetInputBytes(byte[] newVal){
		this.InputBytesSource = ValueUtilities.CloneBytes(newVal);
	}

	public byte[] GetDataBytes(){
		return this.DataBytesSource;
	}

	public void SetDataBytes(byte[] newVal){
		this.DataBytesSource = ValueUtilities.CloneBytes(newVal);
	}

	public byte[] GetOutputBytes(){
		return this.OutputBytesResult;
	}

	public string GetDataUri(){
		return this.FMessageTimestampVerifier.DataURI;
	}

	public string GetFileName(){
		return this.FMessageTimestampVerifier.FileName;
	}

	/// <summary>
	/// Maps the native type 0, 1 or 2 to a name; no timestamps or an unknown value gives "".
	/// </summary>
	public string GetTimestampType(){
		bool noTimestamps = this.FMessageTimestampVerifier.TimestampCount <= 0;
		string result;
		if (noTimestamps)
		{
			result = "";
		}
		else
		{
			int eo = (int)this.FMessageTimestampVerifier.TimestampType;
			switch (eo)
			{
			case 0:
				result = "RFC5544";
				break;
			case 1:
				result = "CMS";
				break;
			case 2:
				result = "TSPReply";
				break;
			default:
				result = "";
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Uses the same mapping shifted by one so that 0 means none or unknown; e.g. native 1 gives 2
	/// ("CMS").
	/// </summary>
	public int GetTimestampTypeCode(){
		bool noTimestamps = this.FMessageTimestampVerifier.TimestampCount <= 0;
		int result;
		if (noTimestamps)
		{
			result = 0;
		}
		else
		{
			int eo = (int)this.FMessageTimestampVerifier.TimestampType;
			switch (eo)
			{
			case 0:
				result = 1;
				break;
			case 1:
				result = 2;
				break;
			case 2:
				result = 3;
				break;
			default:
				result = 0;
				break;
			}
		}
		return result;
	}

	public int GetValidityResult(){
		return this.ValidityResultValue;
	}

	public CertificateEntry GetSignerCertificate(){
		return this.SignerCertificateValue;
	}

	public CertificateList2 GetCertificates(){
		return this.CertificateStore;
	}

	/// <summary>
	/// Reads the native verifier directly, so unlike the "Time" config key it also has a value
	/// after VerifyDetached.
	/// </summary>
	public string GetTimeText(){
		bool hasTimestamps = this.FMessageTimestampVerifier.TimestampCount > 0;
		string result;
		if (hasTimestamps)
		{
			result = ValueUtilities.FormatDateTime(this.FMessageTimestampVerifier[0].Time);
		}
		else
		{
			result = "";
		}
		return result;
	}

	/// <summary>
	/// The fields are nulled before ResetState so that it disposes nothing, and CertificateStore
	/// must exist beforehand because ResetState clears it.
	/// </summary>
	public TimestampVerifier(object host,object client) : base(host, client){
		TimestampVerifier t = this;
		bool isNotifier = host is ILogEvents;
		if (isNotifier)
		{
			this.Notifier = (ILogEvents)host;
		}
		this.FMessageTimestampVerifier = null;
		this.SignerCertificateValue = null;
		this.CertificateStore = new CertificateList2();
		t.ResetState();
		RetrieverRegistrar.GetInstance().EnsureInitialized();
	}

	/// <summary>
	/// Disposes the certificate store, the signer certificate and the native verifier, then the
	/// base.
	/// </summary>
	public override void DisposeManaged(){
		object obj = this.CertificateStore;
		ValueUtilities.DisposeAndNull(ref obj);
		this.CertificateStore = (CertificateList2)obj;
		obj = this.SignerCertificateValue;
		ValueUtilities.DisposeAndNull(ref obj);
		this.SignerCertificateValue = (CertificateEntry)obj;
		obj = this.FMessageTimestampVerifier;
		ValueUtilities.DisposeAndNull(ref obj);
		this.FMessageTimestampVerifier = (SBMessages.TElMessageTimestampVerifier)obj;
		base.DisposeManaged();
	}

	/// <summary>
	/// RegisterDescriptor ignores its argument and calls Open2 on ProviderFactory.Instance.
	/// </summary>
	public static void RegisterVerifier(){
		RegisterDescriptor(TimestampVerifier.Descriptor2.Instance87);
	}

	public static void UnregisterVerifier(){
		UnregisterDescriptor(TimestampVerifier.Descriptor2.Instance87);
	}

	/// <summary>
	/// Needs exactly one input source: a path (the file must exist), a stream, or non-empty bytes,
	/// which count only when neither of the others is set. A path and a stream together are
	/// rejected, for input and for output. Input is taken from the path first, then from the bytes
	/// when no stream is set, otherwise from the stream. Output goes to the path, otherwise to the
	/// caller's stream, otherwise to an internal memory stream that fills OutputBytes.
	/// </summary>
	[MethodInfoAttribute("Verify")]
	public void Verify(){
		TimestampVerifier f = this;
		bool rh = ValueUtilities.IsNullOrEmptyString(this.InputFilePathValue) && this.InputStreamSource == null;
		if (rh)
		{
			rh = this.InputBytesSource == null || this.InputBytesSource.Length == 0;
		}
		if (rh)
		{
			ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");
		}
		if (!ValueUtilities.IsNullOrEmptyString(this.InputFilePathValue) && this.InputStreamSource != null)
		{
			ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");
		}
		if (!ValueUtilities.IsNullOrEmptyString(this.InputFilePathValue) && !System.IO.File.Exists(this.InputFilePathValue))
		{
			ValueUtilities.ThrowWithCode(28311553, "The input file does not exist");
		}
		if (!ValueUtilities.IsNullOrEmptyString(this.OutputFilePathValue) && this.OutputStreamSink != null)
		{
			ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");
		}
		f.ResetOutputs();
		object obj;
		System.IO.Stream istream;
		if (!ValueUtilities.IsNullOrEmptyString(this.InputFilePathValue))
		{
			istream = StreamUtils.OpenReadStream(this.InputFilePathValue);
		}
		else if (this.InputStreamSource == null)
		{
			istream = StreamUtils.CreateMemoryStream(this.InputBytesSource);
		}
		else
		{
			istream = this.InputStreamSource;
		}
		System.IO.Stream ostream;
		try
		{
			if (!ValueUtilities.IsNullOrEmptyString(this.OutputFilePathValue))
			{
				ostream = StreamUtils.CreateWriteStream(this.OutputFilePathValue);
			}
			else if (this.OutputStreamSink == null)
			{
				ostream = new System.IO.MemoryStream();
			}
			else
			{
				ostream = this.OutputStreamSink;
			}
			try
			{
				f.RaiseIntercept(0, "MessageTimestampVerifier.BeforeVerify.MessageTimestampVerifier", this.FMessageTimestampVerifier);
				int ns = this.FMessageTimestampVerifier.Verify(istream, ostream, 0L);
				// Only the internal memory stream is read back; file and caller output are left
				// where they were written.
				bool flag = ValueUtilities.IsNullOrEmptyString(this.OutputFilePathValue) && this.OutputStreamSink == null;
				if (flag)
				{
					this.OutputBytesResult = StreamUtils.ReadAllBytes(ostream);
				}
				f.ExtractSignerInfo();
				f.ExtractTimestampInfo();
				f.ApplyVerifyResult(ns);
			}
			finally
			{
				// Only streams opened here are disposed; the caller's stream stays open.
				bool flag = ostream != this.OutputStreamSink;
				if (flag)
				{
					obj = ostream;
					ValueUtilities.DisposeAndNull(ref obj);
					ostream = (System.IO.Stream)obj;
				}
			}
		}
		finally
		{
			bool flag = istream != this.InputStreamSource;
			if (flag)
			{
				obj = istream;
				ValueUtilities.DisposeAndNull(ref obj);
				istream = (System.IO.Stream)obj;
			}
		}
	}

	/// <summary>
	/// Uses the same input rules as Verify, plus the same one-source rule for the detached data. It
	/// writes no output and skips ExtractTimestampInfo, so only the signer details, certificates,
	/// imprint and validity are refreshed.
	/// </summary>
	[MethodInfoAttribute("VerifyDetached")]
	public void VerifyDetached(){
		TimestampVerifier t = this;
		bool rh = ValueUtilities.IsNullOrEmptyString(this.InputFilePathValue) && this.InputStreamSource == null;
		if (rh)
		{
			rh = this.InputBytesSource == null || this.InputBytesSource.Length == 0;
		}
		if (rh)
		{
			ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");
		}
		if (!ValueUtilities.IsNullOrEmptyString(this.InputFilePathValue) && this.InputStreamSource != null)
		{
			ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");
		}
		if (!ValueUtilities.IsNullOrEmptyString(this.InputFilePathValue) && !System.IO.File.Exists(this.InputFilePathValue))
		{
			ValueUtilities.ThrowWithCode(28311553, "The input file does not exist");
		}
		bool noData = ValueUtilities.IsNullOrEmptyString(this.DataFilePathValue) && this.DataStreamSource == null;
		if (noData)
		{
			noData = this.DataBytesSource == null || this.DataBytesSource.Length == 0;
		}
		if (noData)
		{
			ValueUtilities.ThrowWithCode(1048578, "Neither data filename nor a data stream have been provided");
		}
		if (!ValueUtilities.IsNullOrEmptyString(this.DataFilePathValue) && this.DataStreamSource != null)
		{
			ValueUtilities.ThrowWithCode(1048578, "Either data filename or data stream should be specified, but not both");
		}
		t.ResetOutputs();
		object obj;
		System.IO.Stream istream;
		if (!ValueUtilities.IsNullOrEmptyString(this.InputFilePathValue))
		{
			istream = StreamUtils.OpenReadStream(this.InputFilePathValue);
		}
		else if (this.InputStreamSource == null)
		{
			istream = StreamUtils.CreateMemoryStream(this.InputBytesSource);
		}
		else
		{
			istream = this.InputStreamSource;
		}
		System.IO.Stream odata;
		try
		{
			if (!ValueUtilities.IsNullOrEmptyString(this.DataFilePathValue))
			{
				odata = StreamUtils.OpenReadStream(this.DataFilePathValue);
			}
			else if (this.DataStreamSource == null)
			{
				odata = StreamUtils.CreateMemoryStream(this.DataBytesSource);
			}
			else
			{
				odata = this.DataStreamSource;
			}
			try
			{
				t.RaiseIntercept(0, "MessageTimestampVerifier.BeforeVerify.MessageTimestampVerifier", this.FMessageTimestampVerifier);
				// Both offset arguments are 0.
				int ns = this.FMessageTimestampVerifier.VerifyDetached(istream, odata, 0L, 0L);
				t.ExtractSignerInfo();
				t.ApplyVerifyResult(ns);
			}
			finally
			{
				// The data stream is disposed only when it was opened here from a path or bytes.
				bool flag = odata != this.DataStreamSource;
				if (flag)
				{
					obj = odata;
					ValueUtilities.DisposeAndNull(ref obj);
					odata = (System.IO.Stream)obj;
				}
			}
		}
		finally
		{
			bool flag = istream != this.InputStreamSource;
			if (flag)
			{
				obj = istream;
				ValueUtilities.DisposeAndNull(ref obj);
				istream = (System.IO.Stream)obj;
			}
		}
	}

	/// <summary>
	/// Like the properties below, this only forwards to its get and set methods.
	/// </summary>
	public string InputFileName{
		get{
			TimestampVerifier t = this;
			return t.GetInputFilePath();
		}
		set{
			TimestampVerifier t = this;
			t.SetInputFilePath(value);
		}
	}

	public string DataFileName{
		get{
			TimestampVerifier t = this;
			return t.GetDataFilePath();
		}
		set{
			TimestampVerifier t = this;
			t.SetDataFilePath(value);
		}
	}

	public string OutputFileName{
		get{
			TimestampVerifier t = this;
			return t.GetOutputFilePath();
		}
		set{
			TimestampVerifier t = this;
			t.SetOutputFilePath(value);
		}
	}

	public System.IO.Stream InputStream{
		get{
			TimestampVerifier t = this;
			return t.GetInputStream();
		}
		set{
			TimestampVerifier t = this;
			t.SetInputStream(value);
		}
	}

	public System.IO.Stream DataStream{
		get{
			TimestampVerifier t = this;
			return t.GetDataStream();
		}
		set{
			TimestampVerifier t = this;
			t.SetDataStream(value);
		}
	}

	public System.IO.Stream OutputStream{
		get{
			TimestampVerifier t = this;
			return t.GetOutputStream();
		}
		set{
			TimestampVerifier t = this;
			t.SetOutputStream(value);
		}
	}

	public byte[] InputBytes{
		get{
			TimestampVerifier t = this;
			return t.GetInputBytes();
		}
		set{
			TimestampVerifier t = this;
			t.SetInputBytes(value);
		}
	}

	public byte[] DataBytes{
		get{
			TimestampVerifier t = this;
			return t.GetDataBytes();
		}
		set{
			TimestampVerifier t = this;
			t.SetDataBytes(value);
		}
	}

	public byte[] OutputBytes{
		get{
			TimestampVerifier t = this;
			return t.GetOutputBytes();
		}
	}

	public string DataUri{
		get{
			TimestampVerifier t = this;
			return t.GetDataUri();
		}
	}

	public string FileName{
		get{
			TimestampVerifier t = this;
			return t.GetFileName();
		}
	}

	public string TimestampType{
		get{
			TimestampVerifier t = this;
			return t.GetTimestampType();
		}
	}

	public int TimestampTypeCode{
		get{
			TimestampVerifier t = this;
			return t.GetTimestampTypeCode();
		}
	}

	[LabelAttribute("SignatureValidity")]
	public int SignatureValidity{
		get{
			TimestampVerifier t = this;
			return t.GetValidityResult();
		}
	}

	public CertificateEntry SignerCertificate{
		get{
			TimestampVerifier t = this;
			return t.GetSignerCertificate();
		}
	}

	public CertificateList2 Certificates{
		get{
			TimestampVerifier t = this;
			return t.GetCertificates();
		}
	}

	public string TimeText{
		get{
			TimestampVerifier t = this;
			return t.GetTimeText();
		}
	}

	/// <summary>
	/// Every instance shares the single Descriptor2 instance as its converter.
	/// </summary>
	public override ComponentBase.ValueConverter GetConverter(){
		return TimestampVerifier.Descriptor2.Instance87;
	}

	public static void RegisterDescriptor(ComponentBase.ValueConverter r){
		ProviderSettings.ProviderFactory.Instance.Open2();
	}

	public static void UnregisterDescriptor(ComponentBase.ValueConverter r){
		ProviderSettings.ProviderFactory.Instance.Close2();
	}

	/// <summary>
	/// Factory for this component: the static constructor builds the single Instance87, and
	/// CreateComponent passes owner and peerInfo on as host and client.
	/// </summary>
	public class Descriptor2 : ProviderSettings.ProviderFactory{
		public static readonly TimestampVerifier.Descriptor2 Instance87;
		protected internal Descriptor2(){}

		static Descriptor2() {
			TimestampVerifier.Descriptor2.Instance87 = new TimestampVerifier.Descriptor2();
		}

		public override System.Type GetComponentType(){
			return typeof(TimestampVerifier);
		}

		public override object CreateComponent(object owner,object peerInfo){
			return new TimestampVerifier(owner, peerInfo);
		}

		public override void Open2(){
			TimestampVerifier.RegisterDescriptor(this);
		}

		public override void Close2(){
			TimestampVerifier.UnregisterDescriptor(this);
		}
	}
}}
