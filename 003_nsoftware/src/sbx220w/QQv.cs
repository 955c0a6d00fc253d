/*
 * Signs, timestamps and updates Authenticode signatures in a binary, with each public operation
 * following the same path: check the input and output settings, open the input, load it into a
 * TTalveLixManager, ask the event sink to confirm, change the signatures, then save to the chosen
 * output. Timestamping either posts raw bytes over HTTP (legacy) or runs an iG client whose
 * callbacks come back into this class. Those callbacks can take the timestamp response from the
 * event sink instead of the network. TLS and chain events raised by securitySettings are forwarded
 * to eventSink. Lu must run last, because it releases the validator before it disposes
 * securitySettings.
 */
using System;
using System.IO;
using SBAuthenticode;
using SBCertValidator;
using SBEncoding;
using SBHTTPSClient;
using SBLists;
using SBPKCS7Utils;
using SBStrUtils;
using SBStreams;
using SBTSPClient;
using SBUtils;
using SBX509;

namespace sbx220w
{
	public class QQv : QyD
	{
		/// <summary>
		/// Set only when the owner passed to the constructor implements QQJ; every Handle* method
		/// checks it for null and then does nothing for the listener.
		/// </summary>
		protected QQJ eventSink;

		protected DateTime signingTime;

		protected string hashAlgorithm;

		/// <summary>
		/// Input has three sources, checked in this order: inputFile, then inputStream, then
		/// inputBytes. OpenInput uses the first one that is set.
		/// </summary>
		protected string inputFile;

		protected Stream inputStream;

		protected string outputFile;

		protected Stream outputStream;

		protected byte[] inputBytes;

		protected byte[] outputBytes;

		protected bool removeExistingSignatures;

		protected Qyi signedAttributes;

		protected string description;

		/// <summary>
		/// A negative value (the default is -1) makes Timestamp and Update act on every signature.
		/// A value of 0 or more selects one signature and must be below SignatureCount.
		/// </summary>
		protected int signatureIndex;

		protected string descriptionUrl;

		protected int statementType;

		protected string timestampServer;

		protected int timestampType;

		protected Qyi unsignedAttributes;

		/// <summary>
		/// Selects the merge mode AddUnsignedAttributes uses when it updates an existing signature.
		/// The modes are 0, 1, 2 and 3; any other value adds nothing.
		/// </summary>
		protected int attributeConflictResolution;

		protected int bufferSize;

		protected string extraInfo;

		protected string tempPath;

		/// <summary>
		/// Read only for signatures that already carry a timestamp: 1 replaces the timestamp, 2
		/// calls zE.S with an error message, and any other value leaves the signature unchanged.
		/// </summary>
		protected int timestampConflictResolution;

		/// <summary>
		/// Cleared before each TimestampRequest notification so a listener can fill it through the
		/// TimestampResponse config setting. HandleTimestampNeeded treats a non-empty value as the
		/// server's reply.
		/// </summary>
		protected string timestampResponse;

		protected string tspHashAlgorithm;

		protected string tspReqPolicy;

		protected int tspAttemptCount;

		protected QOQ options;

		protected Qnc signingCertificate;

		protected QnT signingChain;

		/// <summary>
		/// Records which chain was last passed to CA. This lets a repeated assignment of the same
		/// chain, or a repeated null, return without changing anything.
		/// </summary>
		protected QnT assignedSigningChain;
		
		protected Lr securitySettings;

		/// <summary>
		/// Exists only while an https timestamp request is running; SetupTlsValidator creates it
		/// and ReleaseTlsValidator disposes it.
		/// </summary>
		protected TElX509CertificateValidator tlsValidator;

		/// <summary>
		/// Lets the event sink answer a timestamp request instead of the server. The request bytes
		/// in h are read in full and encoded as text. A TimestampRequest notification is fired
		/// first, then FireTimestampRequest if no response has been set yet. A non-empty response
		/// is decoded with zE.Gd and written to u, and v is then set to true. If the response is
		/// empty, or decoding or writing throws, v stays false.
		/// </summary>
		protected void HandleTimestampNeeded(object e, Stream h, Stream u, ref bool v)
		{
			byte[] array = null;
			v = false;
			// Sizes the buffer to the full request stream, then rewinds the stream so the read
			// starts at its first byte.
			SBUtils.__Global.SetLength(ref array, (int)h.Length);
			h.Position = 0L;
			h.Read(array, 0, (array != null) ? array.Length : 0);
			string text = zE.H(array, 0, (array != null) ? array.Length : 0);
			timestampResponse = "";
			if (eventSink != null)
			{
				eventSink.FireNotification("TimestampRequest", text);
				// A listener handling the notification can fill timestampResponse; the second
				// event only fires when it did not.
				string obj = timestampResponse;
				int num = ((obj != null) ? obj.Length : 0);
				if (num == 0)
				{
					string[] responseHolder = zE.Gc("");
					bool[] flagHolder = zE.GP(true);
					eventSink.FireTimestampRequest(timestampServer, text, responseHolder, flagHolder);
					timestampResponse = zE.GA(responseHolder);
				}
			}
			string obj2 = timestampResponse;
			int num2 = ((obj2 != null) ? obj2.Length : 0);
			if (num2 <= 0)
			{
				return;
			}
			// Any exception here is swallowed. v is set only after the write succeeds, so a
			// failure reports that no response was provided.
			try
			{
				byte[] array2 = zE.Gd(timestampResponse);
				u.Write(array2, 0, (array2 != null) ? array2.Length : 0);
				v = true;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Reports a TSP failure as a TimestampError notification, then passes tspAttemptCount to
		/// the sending client's J. The client is reached only when the sender is an iG.
		/// </summary>
		protected void HandleTspError(object e, int h, int u, int v, string w)
		{
			if (eventSink != null)
			{
				eventSink.FireNotification("TimestampError", iG.f(h, u, v, w));
			}
			if (e is iG)
			{
				(e as iG).J(tspAttemptCount);
			}
		}

		/// <summary>
		/// Prepares an iG client before each trusted timestamp request and ignores any other
		/// sender. It applies the attempt count and the server URL (only when one is set). The
		/// request policy comes from tspReqPolicy when it is set and is an empty array otherwise,
		/// and the request format is set to 1. When tspClient.K() holds, the client's HTTPS client
		/// is configured from securitySettings in the same steps RequestLegacyTimestamp uses.
		/// </summary>
		protected void HandleBeforeTimestamp(object e)
		{
			QQv self = this;
			if (!(e is iG))
			{
				return;
			}
			iG tspClient = e as iG;
			if (eventSink != null)
			{
				eventSink.FireNotification("BeforeTimestamp", "");
			}
			tspClient.J(tspAttemptCount);
			if (!zE.l(timestampServer))
			{
				tspClient.n(timestampServer);
			}
			if (!zE.l(tspReqPolicy))
			{
				// tspReqPolicy is a dotted OID string, converted to its encoded form by StrToOID.
				tspClient.ReqPolicy = SBStrUtils.__Global.StrToOID(tspReqPolicy);
			}
			else
			{
				tspClient.ReqPolicy = SBUtils.__Global.EmptyArray();
			}
			tspClient.RequestFormat = 1;
			self.l(0, "AuthenticodeSigner.BeforeTrustedTimestamp.TspClient", tspClient);
			if (tspClient.K())
			{
				securitySettings.i().yF();
				TElHTTPSClient httpClient = tspClient.V();
				securitySettings.K(httpClient);
				((QnD)securitySettings).U(httpClient);
				Lk(httpClient);
				self.l(0, "AuthenticodeSigner.BeforeTrustedTimestamp.HttpClient", httpClient);
			}
		}

		protected void HandleTLSCertValidate(string e, string h, bool[] u)
		{
			if (eventSink != null)
			{
				eventSink.FireTLSCertValidate(e, h, u);
			}
		}

		protected void HandleChainElementNeeded(int e, string h, string u)
		{
			if (eventSink != null)
			{
				eventSink.FireChainElementNeeded(e, h, u);
			}
		}

		protected void HandleChainElementDownload(int e, string h, string u, string v, int[] w)
		{
			if (eventSink != null)
			{
				eventSink.FireChainElementDownload(e, h, u, v, w);
			}
		}

		protected void HandleChainValidationProgress(string e, string h, string u, int[] v)
		{
			if (eventSink != null)
			{
				eventSink.FireChainValidationProgress(e, h, u, v);
			}
		}

		protected void HandleError(int e, string h)
		{
			if (eventSink != null)
			{
				eventSink.FireError(e, h);
			}
		}

		protected void HandleTLSHandshake(string e, bool[] h)
		{
			if (eventSink != null)
			{
				eventSink.FireTLSHandshake(e, h);
			}
		}

		protected void HandleTLSEstablished(string e, string h, string u, byte[] v, bool[] w)
		{
			if (eventSink != null)
			{
				eventSink.FireTLSEstablished(e, h, u, v, w);
			}
		}

		protected void HandleTLSShutdown(string e)
		{
			if (eventSink != null)
			{
				eventSink.FireTLSShutdown(e);
			}
		}

		/// <summary>
		/// After notifying the sink, adds the A member of every entry in securitySettings.f() to
		/// securitySettings.d().U(), passing true each time. This is repeated on every firing of
		/// the event.
		/// </summary>
		protected void HandleTLSCertNeeded(string e, string h)
		{
			if (eventSink != null)
			{
				eventSink.FireTLSCertNeeded(e, h);
			}
			int num = securitySettings.f().get_Count() - 1;
			int i = 0;
			if (i <= num)
			{
				num++;
				do
				{
					securitySettings.d().U().Add(securitySettings.f().d(i).A, true);
					i++;
				}
				while (i != num);
			}
		}

		/// <summary>
		/// Merges signedAttributes into a new signature's attribute set. When an OID is missing, a
		/// new attribute slot is appended for it; the value is then added to that OID's value list.
		/// Two list entries with the same OID therefore become one attribute with two values.
		/// </summary>
		protected void AddSignedAttributes(TElPKCS7Attributes e)
		{
			if (signedAttributes.get_Count() == 0)
			{
				return;
			}
			int num = signedAttributes.get_Count() - 1;
			int i = 0;
			if (i > num)
			{
				return;
			}
			num++;
			do
			{
				byte[] array = QsK.p(signedAttributes.R(i).i());
				byte[] buffer = QsK.E(signedAttributes.R(i).J());
				int num2 = e.FindAttribute(array);
				if (num2 < 0)
				{
					num2 = e.Count;
					e.Count = num2 + 1;
					e[num2] = array;
				}
				e.get_Values(num2).Add(buffer);
				i++;
			}
			while (i != num);
		}

		/// <summary>
		/// Applies unsignedAttributes to a signature's unsigned set. An empty list clears every
		/// unsigned attribute in h, existing ones included. A negative e, as Sign passes, always
		/// merges by OID. An e of 0 or more, as Update passes, uses attributeConflictResolution.
		/// </summary>
		protected void AddUnsignedAttributes(int e, TElPKCS7Attributes h)
		{
			byte[] array = null;
			byte[] array2 = null;
			if (unsignedAttributes.get_Count() == 0)
			{
				h.Clear();
				return;
			}
			int num;
			int num2;
			int index;
			if (e >= 0)
			{
				// Mode 0 merges: values are appended to an existing attribute with the same OID,
				// or to a newly created one.
				switch (attributeConflictResolution)
				{
				case 0:
					num = unsignedAttributes.get_Count() - 1;
					num2 = 0;
					if (num2 <= num)
					{
						num++;
						do
						{
							array = QsK.p(unsignedAttributes.R(num2).i());
							array2 = QsK.E(unsignedAttributes.R(num2).J());
							index = h.FindAttribute(array);
							if (index < 0)
							{
								index = h.Count;
								h.Count = index + 1;
								h[index] = array;
							}
							h.get_Values(index).Add(array2);
							num2++;
						}
						while (num2 != num);
					}
					break;
				case 1:
				{
					// Mode 1 keeps attributes the signature already has. The list only tracks OIDs
					// created during this pass, so that later entries with the same OID add values
					// to those new attributes. Example: h holds A; the list has (A,x), (B,y),
					// (B,z). A is left untouched, and B is created with the values [y, z].
					TElByteArrayList tElByteArrayList = new TElByteArrayList();
					try
					{
						num = unsignedAttributes.get_Count() - 1;
						num2 = 0;
						if (num2 <= num)
						{
							num++;
							do
							{
								array = QsK.p(unsignedAttributes.R(num2).i());
								index = h.FindAttribute(array);
								int num3 = tElByteArrayList.IndexOf(array);
								if (index < 0)
								{
									array2 = QsK.E(unsignedAttributes.R(num2).J());
									index = h.Count;
									h.Count = index + 1;
									h[index] = array;
									h.get_Values(index).Add(array2);
									tElByteArrayList.Add(array);
								}
								else if (num3 >= 0)
								{
									array2 = QsK.E(unsignedAttributes.R(num2).J());
									h.get_Values(index).Add(array2);
								}
								num2++;
							}
							while (num2 != num);
						}
					}
					finally
					{
						object obj = tElByteArrayList;
						zE.J(ref obj);
						tElByteArrayList = (TElByteArrayList)obj;
					}
					break;
				}
				case 2:
				{
					// Mode 2 replaces. An entry with an empty or null value removes the existing
					// attribute and drops it from the tracking list. An attribute existing before
					// this pass has its values cleared once, at the first matching entry; later
					// entries for the same OID append. Example: h has A=[old]; the list has
					// (A,v1), (A,v2). The result is A=[v1, v2].
					TElByteArrayList tElByteArrayList = new TElByteArrayList();
					try
					{
						num = unsignedAttributes.get_Count() - 1;
						num2 = 0;
						if (num2 <= num)
						{
							num++;
							do
							{
								array = QsK.p(unsignedAttributes.R(num2).i());
								array2 = QsK.E(unsignedAttributes.R(num2).J());
								index = h.FindAttribute(array);
								int num4 = tElByteArrayList.IndexOf(array);
								if (index < 0)
								{
									index = h.Count;
									h.Count = index + 1;
									h[index] = array;
									h.get_Values(index).Add(array2);
									tElByteArrayList.Add(array);
								}
								else if ((array2 != null) ? (array2.Length == 0) : true)
								{
									// Dropping the OID from the tracking list means a later entry
									// for the same OID finds no attribute and creates a fresh one.
									h.Remove(index);
									if (num4 >= 0)
									{
										tElByteArrayList.Delete(num4);
									}
								}
								else if (num4 < 0)
								{
									h.get_Values(index).Clear();
									h.get_Values(index).Add(array2);
									tElByteArrayList.Add(array);
								}
								else
								{
									h.get_Values(index).Add(array2);
								}
								num2++;
							}
							while (num2 != num);
						}
					}
					finally
					{
						object obj2 = tElByteArrayList;
						zE.J(ref obj2);
						tElByteArrayList = (TElByteArrayList)obj2;
					}
					break;
				}
				case 3:
					// Mode 3 skips FindAttribute and always appends a new attribute slot, so the
					// same OID can end up appearing more than once.
					num = unsignedAttributes.get_Count() - 1;
					num2 = 0;
					if (num2 <= num)
					{
						num++;
						do
						{
							array = QsK.p(unsignedAttributes.R(num2).i());
							array2 = QsK.E(unsignedAttributes.R(num2).J());
							index = h.Count;
							h.Count = index + 1;
							h[index] = array;
							h.get_Values(index).Add(array2);
							num2++;
						}
						while (num2 != num);
					}
					break;
				}
				return;
			}
			num = unsignedAttributes.get_Count() - 1;
			num2 = 0;
			if (num2 > num)
			{
				return;
			}
			num++;
			do
			{
				array = QsK.p(unsignedAttributes.R(num2).i());
				array2 = QsK.E(unsignedAttributes.R(num2).J());
				index = h.FindAttribute(array);
				if (index < 0)
				{
					index = h.Count;
					h.Count = index + 1;
					h[index] = array;
				}
				h.get_Values(index).Add(array2);
				num2++;
			}
			while (num2 != num);
		}

		/// <summary>
		/// Returns true when there is no sink. Otherwise the listener receives the two checksums,
		/// the signed flag from Open and a flag holder that starts as false from zE.GP. The method
		/// returns the negation of zE.GQ on that holder, and the operation stops when it is false.
		/// </summary>
		protected bool ConfirmStart(int e, int h, bool u)
		{
			if (eventSink == null)
			{
				return true;
			}
			bool[] array = zE.GP(false);
			eventSink.FireStart(e, h, u, array);
			return !zE.GQ(array);
		}

		/// <summary>
		/// Requires at least one input source, and rejects a file and a stream set together. A file
		/// must exist on disk. inputBytes set alongside a file or stream is not rejected, but
		/// OpenInput then ignores it.
		/// </summary>
		protected void CheckInput()
		{
			bool noInput = zE.l(inputFile) && inputStream == null && ((inputBytes != null) ? inputBytes.Length : 0) == 0;
			if (noInput)
			{
				zE.R(1048578, "Neither input filename nor an input stream have been provided");
			}
			if (!zE.l(inputFile) && !(inputStream == null))
			{
				zE.R(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (!zE.l(inputFile) && !System.IO.File.Exists(inputFile))
			{
				zE.R(28311553, "The input file does not exist");
			}
		}

		protected void CheckOutput()
		{
			if (!zE.l(outputFile) && !(outputStream == null))
			{
				zE.R(1048578, "Either output filename or output stream should be specified, but not both");
			}
		}

		/// <summary>
		/// Parses every unsigned attribute's OID and value before any stream is opened, so a bad
		/// entry is reported with its index before the binary is touched. OIDs containing a dot go
		/// through StrToOID and others through zE.Gd. Values with a base64: prefix are
		/// Base64-decoded and others go through zE.Gd. The parsed bytes are not kept.
		/// </summary>
		protected void ValidateUnsignedAttributes()
		{
			if (unsignedAttributes.get_Count() == 0)
			{
				return;
			}
			int num = unsignedAttributes.get_Count() - 1;
			int i = 0;
			if (i <= num)
			{
				num++;
				do
				{
					string text = unsignedAttributes.R(i).i();
					byte[] array;
					try
					{
						array = ((zE.E(text, ".") >= 0) ? SBStrUtils.__Global.StrToOID(text) : zE.Gd(text));
					}
					catch (Exception)
					{
						zE.S(1048580, "Invalid OID ({0}) specified in the unsigned attributes ({1})", new object[2] { text, i });
					}
					text = unsignedAttributes.R(i).J();
					try
					{
						if (SBStrUtils.__Global.StringStartsWith(text, "base64:", true))
						{
							text = zE.O(text, 7 + zE.S());
							array = SBEncoding.__Global.Base64DecodeArray(text);
						}
						else
						{
							array = zE.Gd(text);
						}
					}
					catch (Exception)
					{
						zE.S(1048580, "Invalid value specified in the unsigned attribute ({0})", new object[1] { i });
					}
					i++;
				}
				while (i != num);
			}
		}

		/// <summary>
		/// Gets the timestamp request bytes from the signature and sends them to timestampServer.
		/// An https server gets a TLS validator first. Timestamp type 1 uses the legacy HTTP post;
		/// any other type (2 by default) uses the TSP client. Whatever the outcome, the validator's
		/// log is copied to securitySettings and the validator is released before the reply is
		/// applied. Any exception cancels the pending timestamp on the signature and is then
		/// rethrown.
		/// </summary>
		protected void TimestampSignature(TTalveLixSignature e)
		{
			QQv self = this;
			byte[] array = e.StartTimestamp(QsK.g(timestampType));
			try
			{
				if (SBStrUtils.__Global.StringStartsWith(timestampServer, "https://", true))
				{
					self.SetupTlsValidator();
				}
				byte[] dataToSign;
				try
				{
					securitySettings.U();
					securitySettings.i().yF();
					dataToSign = ((timestampType != 1) ? self.RequestTrustedTimestamp(array) : self.RequestLegacyTimestamp(array));
				}
				finally
				{
					if (tlsValidator != null)
					{
						securitySettings.YI(tlsValidator.InternalLogger.Log.Text);
					}
					self.ReleaseTlsValidator();
				}
				e.CompleteTimestamp(dataToSign);
			}
			catch (Exception)
			{
				e.CancelTimestamp();
				throw;
			}
		}

		/// <summary>
		/// Signatures without a timestamp are always timestamped. For timestamped ones,
		/// timestampConflictResolution decides: 1 removes the old timestamp and requests a new one,
		/// 2 calls zE.S with an error naming the signature index, and any other value leaves the
		/// signature as it is.
		/// </summary>
		protected void TimestampSignatureAt(TTalveLixManager e, int h)
		{
			QQv self = this;
			TTalveLixSignature tTalveLixSignature = e[h];
			if (tTalveLixSignature.Timestamp == null)
			{
				self.TimestampSignature(tTalveLixSignature);
				return;
			}
			switch (timestampConflictResolution)
			{
			case 1:
				tTalveLixSignature.RemoveTimestamp();
				self.TimestampSignature(tTalveLixSignature);
				break;
			case 2:
				zE.S(28311587, "Signature {0} already timestamped", new object[1] { h });
				break;
			}
		}

		/// <summary>
		/// Posts the raw request bytes to timestampServer as application/octet-stream and returns
		/// the whole response body. A status other than 200 leads to zE.S with the status code and
		/// reason phrase. The HTTPS client and the memory stream are created here and disposed in
		/// finally blocks, innermost first.
		/// </summary>
		protected byte[] RequestLegacyTimestamp(byte[] e)
		{
			QQv self = this;
			TElHTTPSClient tElHTTPSClient = new TElHTTPSClient();
			try
			{
				Lk(tElHTTPSClient);
				((QnD)securitySettings).U(tElHTTPSClient);
				securitySettings.K(tElHTTPSClient);
				tElHTTPSClient.RequestParameters.ContentType = "application/octet-stream";
				self.l(0, "AuthenticodeSigner.BeforeLegacyTimestamp.HttpClient", tElHTTPSClient);
				if (tlsValidator != null)
				{
					self.l(0, "AuthenticodeSigner.BeforeLegacyTimestamp.Validator", tlsValidator);
				}
				MemoryStream memoryStream = new MemoryStream();
				try
				{
					// The response body is collected in this memory stream; the stream is detached
					// from the client before disposal.
					tElHTTPSClient.OutputStream = memoryStream;
					if (tElHTTPSClient.Post(timestampServer, e) != 200)
					{
						zE.S(28311555, "Timestamping failed. Status: {0}. Reason: {1}", new object[2]
						{
							tElHTTPSClient.ServerStatusCode,
							tElHTTPSClient.ServerReasonPhrase
						});
					}
					return SBStreams.__Global.StreamReadAll(memoryStream);
				}
				finally
				{
					tElHTTPSClient.OutputStream = null;
					object obj = memoryStream;
					zE.J(ref obj);
					memoryStream = (MemoryStream)obj;
				}
			}
			finally
			{
				object obj2 = tElHTTPSClient;
				zE.J(ref obj2);
				tElHTTPSClient = (TElHTTPSClient)obj2;
			}
		}

		/// <summary>
		/// Runs an RFC 3161 style request through an iG client for http, https and virtual URLs;
		/// any other scheme leads to zE.R with an unsupported-type message. The handlers attached
		/// here route the client's events back into this class, letting listeners supply responses
		/// and adjust settings. A non-zero result from Timestamp is reported in hex; otherwise the
		/// token it returned is the result.
		/// </summary>
		protected byte[] RequestTrustedTimestamp(byte[] e)
		{
			QQv self = this;
			iG tspClient = null;
			int failureInfo = 0;
			int serverResult = 0;
			byte[] timeStampToken = default;
			if ((!SBStrUtils.__Global.StringStartsWith(timestampServer, "http://", true) ? SBStrUtils.__Global.StringStartsWith(timestampServer, "https://", true) : true) || SBStrUtils.__Global.StringStartsWith(timestampServer, "virtual://", true))
			{
				tspClient = new iG();
			}
			else
			{
				zE.R(1048584, "Unsupported timestamp type");
			}
			try
			{
				tspClient.i(timestampServer, tspHashAlgorithm, hashAlgorithm, 0);
				tspClient.C(new iO(HandleBeforeTimestamp));
				tspClient.OnTimestampNeeded += HandleTimestampNeeded;
				tspClient.OnTSPError += HandleTspError;
				if (tlsValidator != null)
				{
					self.l(0, "AuthenticodeSigner.BeforeTrustedTimestamp.Validator", tlsValidator);
				}
				int num = tspClient.Timestamp(e, ref serverResult, ref failureInfo, ref timeStampToken);
				if (num != 0)
				{
					zE.S(28311555, "Timestamping failed: 0x{0}", new object[1] { zE.f(num, 5) });
				}
			}
			finally
			{
				object obj = tspClient;
				zE.J(ref obj);
				tspClient = (iG)obj;
			}
			return timeStampToken;
		}

		/// <summary>
		/// Files are opened read-only, with others allowed to read them. A caller's stream is
		/// returned as is, and inputBytes is wrapped by Qys.U.
		/// </summary>
		protected Stream OpenInput()
		{
			if (!zE.l(inputFile))
			{
				return new FileStream(inputFile, FileMode.Open, FileAccess.Read, FileShare.Read);
			}
			if (inputStream == null)
			{
				return Qys.U(inputBytes);
			}
			return inputStream;
		}

		/// <summary>
		/// Disposes only streams this class opened; a caller-supplied inputStream is left open.
		/// </summary>
		protected void CloseInput(ref Stream e)
		{
			if (e != null && e != inputStream)
			{
				object obj = e;
				zE.J(ref obj);
				e = (Stream)obj;
			}
		}

		/// <summary>
		/// With no file and no stream, output goes to a new MemoryStream, whose contents the
		/// operations copy into outputBytes before closing it. An existing outputFile is replaced,
		/// because the file is opened with FileMode.Create.
		/// </summary>
		protected Stream OpenOutput()
		{
			if (!zE.l(outputFile))
			{
				return new FileStream(outputFile, FileMode.Create, FileAccess.Write, FileShare.Read);
			}
			if (outputStream == null)
			{
				return new MemoryStream();
			}
			return outputStream;
		}

		protected void CloseOutput(ref Stream e)
		{
			if (e != null && e != outputStream)
			{
				object obj = e;
				zE.J(ref obj);
				e = (Stream)obj;
			}
		}

		/// <summary>
		/// Creates a fresh validator and attaches it to securitySettings and to
		/// securitySettings.d(). If any step throws, the validator is released and the exception is
		/// rethrown.
		/// </summary>
		protected void SetupTlsValidator()
		{
			QQv self = this;
			try
			{
				securitySettings.O();
				tlsValidator = new TElX509CertificateValidator();
				securitySettings.b(tlsValidator);
				securitySettings.d().H(tlsValidator);
			}
			catch (Exception)
			{
				self.ReleaseTlsValidator();
				throw;
			}
		}

		/// <summary>
		/// Detaches the validator from securitySettings.d() and then disposes it. It is also called
		/// from Lu, where tlsValidator may already be null.
		/// </summary>
		protected void ReleaseTlsValidator()
		{
			securitySettings.d().U(tlsValidator);
			object obj = tlsValidator;
			zE.J(ref obj);
			tlsValidator = (TElX509CertificateValidator)obj;
			securitySettings.IT();
		}

		/// <summary>
		/// Reads a config setting by name. Names for which securitySettings.LL is true go to
		/// securitySettings first and so take precedence over the local names below. Unknown names
		/// fall through to the base class.
		/// </summary>
		protected override string km(string e)
		{
			if (securitySettings.LL(e))
			{
				return securitySettings.LI(e);
			}
			if (zE.K(e, "BufferSize"))
			{
				return Ly().LB((long)bufferSize);
			}
			if (zE.K(e, "TempPath"))
			{
				return Ly().LB(tempPath);
			}
			if (zE.K(e, "TimestampResponse"))
			{
				return zp.GL.f().LB(timestampResponse);
			}
			if (zE.K(e, "TspHashAlgorithm"))
			{
				return zp.GL.f().LB(tspHashAlgorithm);
			}
			if (zE.K(e, "TspReqPolicy"))
			{
				return zp.GL.f().LB(tspReqPolicy);
			}
			if (zE.K(e, "TspAttemptCount"))
			{
				return Ly().LB((long)tspAttemptCount);
			}
			if (zE.K(e, "AttributeConflictResolution"))
			{
				return Ly().LB((long)attributeConflictResolution);
			}
			if (zE.K(e, "TimestampConflictResolution"))
			{
				return Ly().LB((long)timestampConflictResolution);
			}
			return base.km(e);
		}

		/// <summary>
		/// Writes a config setting, using the same name routing as km. TimestampResponse is set
		/// here by a listener answering the TimestampRequest notification.
		/// </summary>
		protected override void z(string e, string h)
		{
			if (securitySettings.LL(e))
			{
				securitySettings.kh(e, h);
			}
			else if (zE.K(e, "BufferSize"))
			{
				bufferSize = Ly().M(h);
			}
			else if (zE.K(e, "TempPath"))
			{
				tempPath = Ly().R(h);
			}
			else if (zE.K(e, "TimestampResponse"))
			{
				timestampResponse = Ly().R(h);
			}
			else if (zE.K(e, "TspHashAlgorithm"))
			{
				tspHashAlgorithm = Ly().R(h);
			}
			else if (zE.K(e, "TspReqPolicy"))
			{
				tspReqPolicy = Ly().R(h);
			}
			else if (zE.K(e, "TspAttemptCount"))
			{
				tspAttemptCount = Ly().M(h);
			}
			else if (zE.K(e, "AttributeConflictResolution"))
			{
				attributeConflictResolution = Ly().M(h);
			}
			else if (zE.K(e, "TimestampConflictResolution"))
			{
				timestampConflictResolution = Ly().M(h);
			}
			else
			{
				base.z(e, h);
			}
		}

		/// <summary>
		/// Forwards every TLS and chain event from securitySettings and its d() object to the
		/// matching Handle* method. It then sets defaults: SHA256, statement type 1, timestamp type
		/// 2, one TSP attempt, merge mode 0 for both conflict settings, and signatureIndex -1.
		/// </summary>
		public QQv(object e, object h)
			: base(e, h)
		{
			if (e is QQJ)
			{
				eventSink = (QQJ)e;
			}
			securitySettings = new Lr();
			securitySettings.E(new LQ(HandleTLSCertValidate));
			securitySettings.n(new Ln(HandleTLSHandshake));
			securitySettings.S(new LO(HandleTLSEstablished));
			securitySettings.R(new LG(HandleTLSShutdown));
			securitySettings.p(new Lw(HandleTLSCertNeeded));
			securitySettings.d().W(new Qnp(HandleChainElementNeeded));
			securitySettings.d().x(new Qns(HandleChainElementDownload));
			securitySettings.d().p(new Qnm(HandleChainValidationProgress));
			securitySettings.d().C(new QnE(HandleError));
			securitySettings.d().Q(new Qnb(HandleTLSHandshake));
			securitySettings.d().V(new QnL(HandleTLSEstablished));
			securitySettings.d().i(new Qni(HandleTLSShutdown));
			securitySettings.d().Z(new Qnx(HandleTLSCertNeeded));
			signingTime = zE.M();
			hashAlgorithm = "SHA256";
			inputFile = zE.f();
			inputStream = null;
			outputFile = zE.f();
			outputStream = null;
			removeExistingSignatures = false;
			description = zE.f();
			signatureIndex = -1;
			descriptionUrl = zE.f();
			statementType = 1;
			timestampServer = zE.f();
			timestampType = 2;
			tspHashAlgorithm = zE.f();
			tspReqPolicy = zE.f();
			tspAttemptCount = 1;
			bufferSize = 1048576;
			tempPath = zE.f();
			extraInfo = zE.f();
			attributeConflictResolution = 0;
			timestampConflictResolution = 0;
			signingCertificate = null;
			signingChain = new QnT();
			// Both fields start out referring to the same chain object, so CA(CI()) returns early
			// without doing anything.
			assignedSigningChain = signingChain;
			options = new QOQ();
			signedAttributes = new Qyi();
			unsignedAttributes = new Qyi();
			QOy.f().Q();
		}

		/// <summary>
		/// Releases the TLS validator first, because that step uses securitySettings, which is
		/// disposed just before the base class cleans up.
		/// </summary>
		public override void Lu()
		{
			QQv self = this;
			self.ReleaseTlsValidator();
			object obj = signedAttributes;
			zE.J(ref obj);
			signedAttributes = (Qyi)obj;
			obj = unsignedAttributes;
			zE.J(ref obj);
			unsignedAttributes = (Qyi)obj;
			obj = signingCertificate;
			zE.J(ref obj);
			signingCertificate = (Qnc)obj;
			obj = signingChain;
			zE.J(ref obj);
			signingChain = (QnT)obj;
			obj = options;
			zE.J(ref obj);
			options = (QOQ)obj;
			obj = securitySettings;
			zE.J(ref obj);
			securitySettings = (Lr)obj;
			base.Lu();
		}

		/// <summary>
		/// Adds a new signature to the input binary. signingCertificate must be set, since its A
		/// member is read without a null check. Existing signatures are kept unless
		/// removeExistingSignatures is true and Open reports the file as signed. A timestamp is
		/// added only when timestampServer is set. Unsigned attributes use the plain merge path
		/// because -1 is passed.
		/// </summary>
		[zf("Sign")]
		public void n()
		{
			QQv self = this;
			Stream stream = null;
			Stream stream2 = null;
			self.CheckInput();
			self.CheckOutput();
			self.ValidateUnsignedAttributes();
			bool flag = false;
			stream = self.OpenInput();
			try
			{
				TTalveLixManager tTalveLixManager = new TTalveLixManager();
				try
				{
					tTalveLixManager.BufferSize = bufferSize;
					Exception ex;
					try
					{
						flag = tTalveLixManager.Open(stream);
					}
					catch (Exception ex2)
					{
						ex = ex2;
						Qys.Pm(ex);
					}
					self.l(0, "AuthenticodeSigner.AfterOpen.Manager", tTalveLixManager);
					// The sink sees the checksums and the signed flag before anything changes. A
					// refusal returns with no output written, and the finally blocks still dispose
					// the manager and the input.
					if (!self.ConfirmStart((int)tTalveLixManager.SpecifiedChecksum, (int)tTalveLixManager.ActualChecksum, flag))
					{
						return;
					}
					if (flag && removeExistingSignatures)
					{
						tTalveLixManager.RemoveSignatures();
					}
					TTalveLixSignature tTalveLixSignature = tTalveLixManager.AddSignature(SBAuthenticode.__Global.GetAuthenticodeDigestAlgorithm(QOG.Ys(hashAlgorithm)), signingCertificate.A, QsK.S(statementType), description, descriptionUrl, signingTime);
					self.AddSignedAttributes(tTalveLixSignature.SignedAttributes);
					self.AddUnsignedAttributes(-1, tTalveLixSignature.UnsignedAttributes);
					QOf.R(signingChain, tTalveLixSignature.Certificates, false);
					self.l(0, "AuthenticodeSigner.AfterSign.Signature", tTalveLixSignature);
					if (!zE.l(timestampServer))
					{
						self.TimestampSignature(tTalveLixSignature);
						self.l(0, "AuthenticodeSigner.AfterTimestamp.Timestamp", tTalveLixSignature.Timestamp);
					}
					stream2 = self.OpenOutput();
					try
					{
						self.l(0, "AuthenticodeSigner.BeforeSave.Manager", tTalveLixManager);
						try
						{
							tTalveLixManager.Save(stream2);
						}
						catch (Exception ex3)
						{
							ex = ex3;
							Qys.Pm(ex);
						}
						// outputBytes is filled only when the output went to the internal
						// MemoryStream, before CloseOutput disposes it.
						if (zE.l(outputFile) && outputStream == null)
						{
							outputBytes = Qys.K(stream2);
						}
					}
					finally
					{
						self.CloseOutput(ref stream2);
					}
				}
				finally
				{
					object obj = tTalveLixManager;
					zE.J(ref obj);
					tTalveLixManager = (TTalveLixManager)obj;
				}
			}
			finally
			{
				self.CloseInput(ref stream);
			}
		}

		[zf("SignExternal")]
		public void S()
		{
			zE.U();
		}
		
		[zf("SignAsyncBegin")]
		public string R()
		{
			zE.U();
			string result = default;
			return result;
		}

		[zf("SignAsyncEnd")]
		public void H(string e)
		{
			zE.U();
		}

		/// <summary>
		/// Timestamps existing signatures in place: the one at signatureIndex, or all of them when
		/// it is negative. It needs a timestamp server, a signed file and an index below
		/// SignatureCount. Errors raised while timestamping are passed to Qys.Pm before the file is
		/// saved.
		/// </summary>
		[zf("Timestamp")]
		public void p()
		{
			QQv self = this;
			Stream stream = null;
			Stream stream2 = null;
			bool flag = false;
			if (zE.l(timestampServer))
			{
				zE.R(1048578, "No timestamp server specified");
			}
			self.CheckInput();
			self.CheckOutput();
			stream = self.OpenInput();
			try
			{
				TTalveLixManager tTalveLixManager = new TTalveLixManager();
				try
				{
					tTalveLixManager.BufferSize = bufferSize;
					Exception ex;
					try
					{
						flag = tTalveLixManager.Open(stream);
					}
					catch (Exception ex2)
					{
						ex = ex2;
						Qys.Pm(ex);
					}
					self.l(0, "AuthenticodeSigner.AfterOpen.Manager", tTalveLixManager);
					if (!flag)
					{
						zE.R(28311586, "The file is not signed");
					}
					if (signatureIndex >= tTalveLixManager.SignatureCount)
					{
						zE.R(1048578, "Signature index is out of bounds");
					}
					if (!self.ConfirmStart((int)tTalveLixManager.SpecifiedChecksum, (int)tTalveLixManager.ActualChecksum, flag))
					{
						return;
					}
					try
					{
						if (signatureIndex >= 0)
						{
							self.TimestampSignatureAt(tTalveLixManager, signatureIndex);
						}
						else
						{
							int num = tTalveLixManager.SignatureCount - 1;
							int i = 0;
							if (i <= num)
							{
								num++;
								do
								{
									self.TimestampSignatureAt(tTalveLixManager, i);
									i++;
								}
								while (i != num);
							}
						}
					}
					catch (Exception ex3)
					{
						ex = ex3;
						Qys.Pm(ex);
					}
					stream2 = self.OpenOutput();
					try
					{
						self.l(0, "AuthenticodeSigner.BeforeSave.Manager", tTalveLixManager);
						try
						{
							tTalveLixManager.Save(stream2);
						}
						catch (Exception ex4)
						{
							ex = ex4;
							Qys.Pm(ex);
						}
						if (zE.l(outputFile) && outputStream == null)
						{
							outputBytes = Qys.K(stream2);
						}
					}
					finally
					{
						self.CloseOutput(ref stream2);
					}
				}
				finally
				{
					object obj = tTalveLixManager;
					zE.J(ref obj);
					tTalveLixManager = (TTalveLixManager)obj;
				}
			}
			finally
			{
				self.CloseInput(ref stream);
			}
		}

		/// <summary>
		/// Applies unsignedAttributes to existing signatures using each signature's index. Because
		/// that index is 0 or more, attributeConflictResolution decides how existing attributes are
		/// treated. An empty unsignedAttributes list clears the selected signatures' unsigned
		/// attributes.
		/// </summary>
		[zf("Update")]
		public void V()
		{
			QQv self = this;
			Stream stream = null;
			Stream stream2 = null;
			bool flag = false;
			self.CheckInput();
			self.CheckOutput();
			self.ValidateUnsignedAttributes();
			stream = self.OpenInput();
			try
			{
				TTalveLixManager tTalveLixManager = new TTalveLixManager();
				try
				{
					tTalveLixManager.BufferSize = bufferSize;
					Exception ex;
					try
					{
						flag = tTalveLixManager.Open(stream);
					}
					catch (Exception ex2)
					{
						ex = ex2;
						Qys.Pm(ex);
					}
					self.l(0, "AuthenticodeSigner.AfterOpen.Manager", tTalveLixManager);
					if (!flag)
					{
						zE.R(28311586, "The file is not signed");
					}
					if (signatureIndex >= tTalveLixManager.SignatureCount)
					{
						zE.R(1048578, "Signature index is out of bounds");
					}
					if (!self.ConfirmStart((int)tTalveLixManager.SpecifiedChecksum, (int)tTalveLixManager.ActualChecksum, flag))
					{
						return;
					}
					if (signatureIndex >= 0)
					{
						TTalveLixSignature tTalveLixSignature = tTalveLixManager[signatureIndex];
						self.AddUnsignedAttributes(signatureIndex, tTalveLixSignature.UnsignedAttributes);
					}
					else
					{
						int num = tTalveLixManager.SignatureCount - 1;
						int num2 = 0;
						if (num2 <= num)
						{
							num++;
							do
							{
								TTalveLixSignature tTalveLixSignature = tTalveLixManager[num2];
								self.AddUnsignedAttributes(num2, tTalveLixSignature.UnsignedAttributes);
								num2++;
							}
							while (num2 != num);
						}
					}
					stream2 = self.OpenOutput();
					try
					{
						self.l(0, "AuthenticodeSigner.BeforeSave.Manager", tTalveLixManager);
						try
						{
							tTalveLixManager.Save(stream2);
						}
						catch (Exception ex3)
						{
							ex = ex3;
							Qys.Pm(ex);
						}
						if (zE.l(outputFile) && outputStream == null)
						{
							outputBytes = Qys.K(stream2);
						}
					}
					finally
					{
						self.CloseOutput(ref stream2);
					}
				}
				finally
				{
					object obj = tTalveLixManager;
					zE.J(ref obj);
					tTalveLixManager = (TTalveLixManager)obj;
				}
			}
			finally
			{
				self.CloseInput(ref stream);
			}
		}

		[zf("ExtractAsyncData")]
		public string g(string e)
		{
			zE.U();
			string result = default;
			return result;
		}

		public QnT J()
		{
			return securitySettings.x();
		}

		/// <summary>
		/// Returns signingTime converted to text by zE.M; f(string) parses the text back with zE.i.
		/// </summary>
		public string g()
		{
			return zE.M(signingTime);
		}

		public Qyi t()
		{
			return signedAttributes;
		}

		public Qyi Z()
		{
			return unsignedAttributes;
		}

		public string CH()
		{
			return hashAlgorithm;
		}

		public byte[] CC()
		{
			return inputBytes;
		}

		public string Co()
		{
			return inputFile;
		}

		public Stream CF()
		{
			return inputStream;
		}

		/// <summary>
		/// The getters from here on that read securitySettings return its state directly; this
		/// class keeps no copy of its own.
		/// </summary>
		public QnT CQ()
		{
			return securitySettings.a();
		}

		public Qnv CU()
		{
			return securitySettings.Y();
		}

		public QnH CL()
		{
			return securitySettings.V();
		}

		public byte[] CX()
		{
			return outputBytes;
		}

		public string CK()
		{
			return outputFile;
		}

		public Stream CD()
		{
			return outputStream;
		}

		public bool Cb()
		{
			return removeExistingSignatures;
		}

		public string CA()
		{
			return description;
		}

		public int Cm()
		{
			return signatureIndex;
		}

		public string Cy()
		{
			return descriptionUrl;
		}

		public Qnc CE()
		{
			return signingCertificate;
		}

		public QnT CI()
		{
			return signingChain;
		}

		public int Cn()
		{
			return statementType;
		}

		public string CS()
		{
			return timestampServer;
		}

		public int CR()
		{
			return timestampType;
		}

		public QnT Cp()
		{
			return securitySettings.n();
		}

		public Dv Cw()
		{
			return securitySettings.UO();
		}

		public Db CV()
		{
			return securitySettings.Uk();
		}

		public zQ CJ()
		{
			return securitySettings.UQ();
		}

		public QnT Cg()
		{
			return securitySettings.f();
		}

		public QnT Ct()
		{
			return securitySettings.M();
		}

		public bool CZ()
		{
			return securitySettings.UU();
		}

		public bool oH()
		{
			return securitySettings.Uj();
		}

		public int oC()
		{
			return ((QnD)securitySettings).f();
		}

		public string oo()
		{
			return securitySettings.UL();
		}

		public QOQ oF()
		{
			return options;
		}

		public string oQ()
		{
			return extraInfo;
		}

		public void t(QnT e)
		{
			securitySettings.l(e);
		}

		public void f(string e)
		{
			signingTime = zE.i(e);
		}

		/// <summary>
		/// An empty name resets the algorithm to SHA256. Any other name must be recognized by
		/// QOG.Ys and must map to an Authenticode digest algorithm other than 0; otherwise zE.R is
		/// called. The name is stored as given and converted again at signing time.
		/// </summary>
		public void Cj(string e)
		{
			if (zE.l(e))
			{
				hashAlgorithm = "SHA256";
				return;
			}
			int num = QOG.Ys(e);
			if (num == 32767)
			{
				zE.R(1048580, "Unsupported hash algorithm");
			}
			if ((int)SBAuthenticode.__Global.GetAuthenticodeDigestAlgorithm(num) == 0)
			{
				zE.R(1048580, "Unsupported hash algorithm");
			}
			hashAlgorithm = e;
		}

		/// <summary>
		/// Stores the result of zE.GT applied to the caller's array. The bytes are only used when
		/// neither an input file nor an input stream is set.
		/// </summary>
		public void CC(byte[] e)
		{
			inputBytes = zE.GT(e);
		}

		public void CE(string e)
		{
			inputFile = e;
		}

		public void Ck(Stream e)
		{
			inputStream = e;
		}

		public void CS(QnT e)
		{
			securitySettings.p(e);
		}

		public void Cd(Qnv e)
		{
			securitySettings.n(e);
		}

		public void Cq(QnH e)
		{
			securitySettings.E(e);
		}

		public void CR(string e)
		{
			outputFile = e;
		}

		public void CX(Stream e)
		{
			outputStream = e;
		}

		public void Cw(bool e)
		{
			removeExistingSignatures = e;
		}

		public void CO(string e)
		{
			description = e;
		}

		public void Cp(int e)
		{
			signatureIndex = e;
		}

		public void CI(string e)
		{
			descriptionUrl = e;
		}

		/// <summary>
		/// Assigning the current instance again does nothing. Otherwise the previous certificate is
		/// disposed, and for a non-null argument a new Qnc receives a clone of e.A, so the caller's
		/// object is not stored.
		/// </summary>
		public void CN(Qnc e)
		{
			if (signingCertificate == e)
			{
				return;
			}
			object obj = signingCertificate;
			zE.J(ref obj);
			signingCertificate = (Qnc)obj;
			if (e != null)
			{
				signingCertificate = new Qnc();
				e.A.Clone(signingCertificate.A, true);
			}
		}

		/// <summary>
		/// A non-null chain is loaded into the class's own signingChain through ku, so the field
		/// keeps the same object. A null argument clears that chain. assignedSigningChain records
		/// the last assignment, so repeating it returns early.
		/// </summary>
		public void CA(QnT e)
		{
			if (e == assignedSigningChain)
			{
				return;
			}
			if (e != null)
			{
				signingChain.ku(e);
				assignedSigningChain = signingChain;
			}
			else
			{
				signingChain.Clear();
				assignedSigningChain = null;
			}
		}

		/// <summary>
		/// Only statement types 1 and 2 are accepted; other values go to zE.R and the stored type
		/// is left unchanged.
		/// </summary>
		public void Cl(int e)
		{
			if (e != 1 && e != 2)
			{
				zE.R(1048580, "Cannot sign the binary with this statement type");
			}
			statementType = e;
		}

		public void Cm(string e)
		{
			timestampServer = e;
		}

		/// <summary>
		/// Only timestamp types 1 and 2 are accepted: 1 selects RequestLegacyTimestamp, and 2
		/// selects RequestTrustedTimestamp in TimestampSignature.
		/// </summary>
		public void CH(int e)
		{
			if (e != 1 && e != 2)
			{
				zE.R(1048580, "Cannot timestamp the binary with this timestamp type");
			}
			timestampType = e;
		}

		public void Cg(QnT e)
		{
			securitySettings.J(e);
		}

		public void Cv(bool e)
		{
			securitySettings.YO(e);
		}

		public void Cy(bool e)
		{
			securitySettings.H(e);
		}

		public void Cu(int e)
		{
			securitySettings.R(e);
		}

		public void CB(QnT e)
		{
			securitySettings.b(e);
		}

		public void Ct(string e)
		{
			extraInfo = e;
		}

		public override zp.GL Ly()
		{
			return Gx.F;
		}

		/// <summary>
		/// Factory registered for this class: F is a single shared instance created in the static
		/// constructor and returned by Ly, and kF creates a QQv with the same two constructor
		/// arguments.
		/// </summary>
		public new class Gx : QyD.Gi
		{
			internal static readonly QQv.Gx F;

			public Gx()
			{
			}

			public override Type Lr()
			{
				return typeof(QQv);
			}

			static Gx()
			{
				F = new QQv.Gx();
			}

			public override object kF(object e, object h)
			{
				return new QQv(e, h);
			}

			public override void Lz()
			{
				base.Lz();
			}

			public override void IF()
			{
				base.IF();
			}
		}
	}
}
