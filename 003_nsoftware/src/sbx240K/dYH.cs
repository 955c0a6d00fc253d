/*
 * Signs executable files with Authenticode signatures, adds timestamps to signatures already in a
 * file, and merges unsigned attributes into existing signatures. Each operation opens the input
 * through a TTalveLixManager, changes its signatures and saves the result to the chosen output.
 * Input and output each come from a file name, a stream or an in-memory byte array; the Check
 * methods validate them and the Open/Close pairs manage them. Timestamps come either from a plain
 * HTTP POST or from a TSP client. The OX security helper supplies TLS settings and a certificate
 * validator, and its events are relayed to the host, which can also cancel, answer timestamp
 * requests or sign hashes externally.
 */
namespace sbx240K
{
	public class dYH : zw
	{
		/// <summary>
		/// Set only when the constructor's parent is a dYf. Every relay checks it for null, so
		/// without a host no callbacks are made and ConfirmStart always proceeds.
		/// </summary>
		protected dYf host;
		protected System.DateTime signingTime;
		protected string hashAlgorithm;
		protected string inputFile;
		protected System.IO.Stream inputStream;
		protected string outputFile;
		protected System.IO.Stream outputStream;
		protected byte[] inputBytes;
		protected byte[] outputBytes;
		protected bool removeExisting;
		/// <summary>
		/// Copied into each new signature's signed attributes by SignInternal, after
		/// CheckSignedAttributes has converted every entry's identifier text.
		/// </summary>
		protected LH signedAttributes;
		protected string signatureDescription;
		/// <summary>
		/// Defaults to -1, which makes Z and BD act on every existing signature. A value at or
		/// above the signature count is rejected; a negative value is never rejected.
		/// </summary>
		protected int signatureIndex;
		protected string signatureUrl;
		protected int statementType;
		protected string timestampServer;
		/// <summary>
		/// A value of 1 selects RequestLegacyTimestamp; any other value selects
		/// RequestTrustedTimestamp. Jw accepts only 1 or 2.
		/// </summary>
		protected int timestampType;
		protected LH unsignedAttributes;
		/// <summary>
		/// Picks one of the modes 0 to 3 in ApplyUnsignedAttributes when attributes go into an
		/// existing signature. Any other value leaves the signature's attributes unchanged.
		/// </summary>
		protected int attributeConflictResolution;
		protected int bufferSize;
		protected string customData;
		protected string tempPath;
		/// <summary>
		/// Used by TimestampSignatureAt when a signature already has a timestamp: 1 replaces it, 2
		/// signals an error, and any other value keeps the old timestamp.
		/// </summary>
		protected int timestampConflictResolution;
		/// <summary>
		/// Cleared before each TSP exchange. It may be filled during the TimestampRequest
		/// notification, for example through the TimestampResponse setting in q; if it is still
		/// empty, the reply of FireTimestampRequest is used.
		/// </summary>
		protected string timestampResponse;
		protected string tspHashAlgorithm;
		protected string tspReqPolicy;
		/// <summary>
		/// Passed to the TSP client's G before each connection and again after each TSP error.
		/// </summary>
		protected int tspAttemptCount;
		protected bool usePss;
		/// <summary>
		/// When its Ju() value is 3 or 4, SignHashExternally wraps the hash through dda.X and
		/// unwraps the host's reply through dda.N.
		/// </summary>
		protected ddJ externalCrypto;
		protected ddf signingCertificate;
		protected ddH certificates;
		/// <summary>
		/// Records the collection last accepted by JP. It equals certificates after a copy and is
		/// null after a clear.
		/// </summary>
		protected ddH assignedCertificates;
		protected OX securityHelper;
		/// <summary>
		/// Exists only around an https timestamp request: SetupValidator creates it and
		/// TimestampSignature's finally block releases it.
		/// </summary>
		protected SBCertValidator.TElX509CertificateValidator validator;

		/// <summary>
		/// Builds a new security helper and restores every setting to its default; called from the
		/// constructor and from ve. An existing helper first has its validator released and is then
		/// passed to Qe.G, before the new helper is wired to the Handle methods.
		/// </summary>
		private void InitializeDefaults()
		{
			if (securityHelper != null)
			{
				ReleaseValidator();
				object helper = securityHelper;
				Qe.G(ref helper);
				securityHelper = (OX)helper;
			}
			securityHelper = new OX();
			// Routes the helper's TLS events, and those of the chain validation object returned by
			// pv(), to the Handle methods that relay them to the host.
			securityHelper.W(new Oe(HandleTlsCertValidate));
			securityHelper.L(new Os(HandleTlsHandshake));
			securityHelper.J(new OG(HandleTlsEstablished));
			securityHelper.Q(new Or(HandleTlsShutdown));
			securityHelper.R(new Ou(HandleTlsCertNeeded));
			securityHelper.pv().dY(new ddG(HandleChainElementNeeded));
			securityHelper.pv().dd(new ddr(HandleChainElementDownload));
			securityHelper.pv().df(new ddu(HandleChainValidationProgress));
			securityHelper.pv().dH(new ddX(HandleError));
			securityHelper.pv().dm(new ddt(HandleTlsHandshake));
			securityHelper.pv().dC(new ddi(HandleTlsEstablished));
			securityHelper.pv().de(new ddw(HandleTlsShutdown));
			securityHelper.pv().ds(new ddB(HandleTlsCertNeeded));
			signingTime = Qe.X();
			hashAlgorithm = "SHA256";
			inputFile = Qe.G();
			inputStream = null;
			outputFile = Qe.G();
			outputStream = null;
			removeExisting = false;
			signatureDescription = Qe.G();
			signatureIndex = -1;
			signatureUrl = Qe.G();
			statementType = 1;
			timestampServer = Qe.G();
			timestampType = 2;
			tspHashAlgorithm = Qe.G();
			tspReqPolicy = Qe.G();
			tspAttemptCount = 1;
			// 1048576 bytes is 1 MiB; this value is handed to the manager as BufferSize.
			bufferSize = 1048576;
			tempPath = Qe.G();
			customData = Qe.G();
			attributeConflictResolution = 0;
			timestampConflictResolution = 0;
			// Drops any signing certificate through the same path the public setter uses.
			JL(null);
			externalCrypto.J();
			// The collections are cleared in place rather than replaced, so references already
			// handed out by Bw, BA and Bg keep pointing at the live lists.
			certificates.Clear();
			signedAttributes.Clear();
			unsignedAttributes.Clear();
			usePss = false;
		}

		/// <summary>
		/// Called by the TSP client when it needs the server's reply. It turns the request stream
		/// into text, lets the host supply a response as text, and writes that response back as
		/// bytes. success stays false unless a non-empty response is written without an exception.
		/// </summary>
		protected void HandleTimestampNeeded(object sender, System.IO.Stream request, System.IO.Stream response, ref bool success)
		{
			byte[] requestBytes = null;
			success = false;
			// Sizes the buffer from request.Length and rewinds the stream, so the whole request is
			// read from its start.
			SBUtils.__Global.SetLength(ref requestBytes, (int)request.Length);
			request.Position = 0L;
			int requestLength = requestBytes != null ? requestBytes.Length : 0;
			request.Read(requestBytes, 0, requestLength);
			string requestText = Qe.u(requestBytes, 0, requestLength);
			timestampResponse = "";
			if (host != null)
			{
				host.FireNotification("TimestampRequest", requestText);
				// FireTimestampRequest is asked only when the notification left no response; the
				// host's reply is read back from responseText through Qe.va.
				if (string.IsNullOrEmpty(timestampResponse))
				{
					string[] responseText = Qe.vN("");
					bool[] handled = Qe.vq(true);
					host.FireTimestampRequest(timestampServer, requestText, responseText, handled);
					timestampResponse = Qe.va(responseText);
				}
			}
			if (!string.IsNullOrEmpty(timestampResponse))
			{
				// A failure to convert or write the response is swallowed, and success stays
				// false.
				try
				{
					byte[] responseBytes = Qe.WS(timestampResponse);
					response.Write(responseBytes, 0, responseBytes != null ? responseBytes.Length : 0);
					success = true;
				}
				catch (System.Exception)
				{
				}
			}
		}

		/// <summary>
		/// Reports the error to the host as a TimestampError notification with the formatted
		/// details, then gives the client tspAttemptCount through G, as HandleBeforeOpenConnection
		/// does.
		/// </summary>
		protected void HandleTspError(object sender, int errorCode, int serverResult, int failureInfo, string message)
		{
			if (host != null)
			{
				host.FireNotification("TimestampError", sbx240K.Ja.l(errorCode, serverResult, failureInfo, message));
			}
			if (sender is sbx240K.Ja)
			{
				(sender as Ja).G(tspAttemptCount);
			}
		}

		/// <summary>
		/// Runs before the TSP client connects. It applies the server address, the request policy
		/// and request format 1, then passes the client to J. When client.V() is true, it also sets
		/// up the client's HTTP transport from the security helper.
		/// </summary>
		protected void HandleBeforeOpenConnection(object sender)
		{
			if (!(sender is sbx240K.Ja))
			{
				return;
			}
			Ja client = sender as Ja;
			if (host != null)
			{
				host.FireNotification("BeforeTimestamp", "");
			}
			client.G(tspAttemptCount);
			if (!Qe.W(timestampServer))
			{
				client.E(timestampServer);
			}
			// A non-empty policy is parsed from dotted text by StrToOID; otherwise an empty array
			// is set.
			if (!Qe.W(tspReqPolicy))
			{
				client.ReqPolicy = SBStrUtils.__Global.StrToOID(tspReqPolicy);
			}
			else
			{
				client.ReqPolicy = SBUtils.__Global.EmptyArray();
			}
			client.RequestFormat = 1;
			J(0, "AuthenticodeSigner.BeforeTrustedTimestamp.TspClient", client);
			if (client.V())
			{
				securityHelper.O().Jr();
				SBHTTPSClient.TElHTTPSClient httpClient = client.A();
				securityHelper.d(httpClient);
				securityHelper.gg(httpClient);
				vK(httpClient);
				J(0, "AuthenticodeSigner.BeforeTrustedTimestamp.HttpClient", httpClient);
			}
		}

		/// <summary>
		/// Attached to the manager by N, through SignInternal, and by BD. The signature for the
		/// manager's hash comes from SignHashExternally.
		/// </summary>
		protected void HandleRemoteSign(object sender, byte[] hash, ref byte[] signature)
		{
			signature = SignHashExternally(hash);
		}

		/// <summary>
		/// Runs the signing for I (external false) and N (external true). All settings are checked
		/// before anything is opened. Then the input is read, the host confirms, old signatures may
		/// be removed, the signature is added and possibly timestamped, and the result is saved.
		/// Nested finally blocks release output, manager and input in reverse order, even when a
		/// step fails.
		/// </summary>
		protected void SignInternal(bool external)
		{
			System.IO.Stream input = null;
			System.IO.Stream output = null;
			CheckInput();
			CheckOutput();
			CheckSignedAttributes();
			CheckUnsignedAttributes();
			bool signed = false;
			input = OpenInput();
			try
			{
				SBAuthenticode.TTalveLixManager manager = new SBAuthenticode.TTalveLixManager();
				try
				{
					if (external)
					{
						manager.OnRemoteSign += new SBAuthenticode.TSBAuthenticodeRemoteSignEvent(HandleRemoteSign);
						manager.RemoteSigningMode = true;
					}
					manager.UsePSS = usePss;
					manager.BufferSize = bufferSize;
					try
					{
						// Open reports whether the file already carries signatures. Its exceptions
						// are passed to zs.dt.
						signed = manager.Open(input);
					}
					catch (System.Exception ex)
					{
						zs.dt(ex);
					}
					J(0, "AuthenticodeSigner.AfterOpen.Manager", manager);
					// If the host cancels, the method returns before any output is opened; the
					// finally blocks still release the manager and the input.
					if (!ConfirmStart((int)manager.SpecifiedChecksum, (int)manager.ActualChecksum, signed))
					{
						return;
					}
					// Old signatures are removed only when the file had some and removeExisting is
					// set; otherwise the new signature is added beside them.
					if (signed && removeExisting)
					{
						manager.RemoveSignatures();
					}
					SBAuthenticode.TTalveLixSignature signature = manager.AddSignature(SBAuthenticode.__Global.GetAuthenticodeDigestAlgorithm(dda.LB(hashAlgorithm)), signingCertificate.fL(), dnw.W(statementType), signatureDescription, signatureUrl, signingTime);
					LH.L(signedAttributes, signature.SignedAttributes, true, true);
					// Index -1 marks a new signature, so all configured unsigned attributes are
					// copied without conflict handling.
					ApplyUnsignedAttributes(-1, signature.UnsignedAttributes);
					dfY.q(certificates, signature.Certificates, false);
					J(0, "AuthenticodeSigner.AfterSign.Signature", signature);
					// A timestamp is requested only when a server is set, and before saving, so
					// the saved file contains it.
					if (!Qe.W(timestampServer))
					{
						TimestampSignature(signature);
						J(0, "AuthenticodeSigner.AfterTimestamp.Timestamp", signature.Timestamp);
					}
					output = OpenOutput();
					try
					{
						J(0, "AuthenticodeSigner.BeforeSave.Manager", manager);
						try
						{
							manager.Save(output);
						}
						catch (System.Exception ex)
						{
							zs.dt(ex);
						}
						// Only when neither an output file nor an output stream is set is output
						// the MemoryStream from OpenOutput. Its content is kept in outputBytes,
						// which BM returns.
						if (Qe.W(outputFile) && outputStream == null)
						{
							outputBytes = zs.O(output);
						}
					}
					finally
					{
						CloseOutput(ref output);
					}
				}
				finally
				{
					object disposable = manager;
					Qe.G(ref disposable);
					manager = (SBAuthenticode.TTalveLixManager)disposable;
				}
			}
			finally
			{
				CloseInput(ref input);
			}
		}

		/// <summary>
		/// This method and the eight after it forward a TLS or chain event unchanged to the host
		/// and do nothing without one. The accept, abort and action arrays carry the host's answer
		/// back to the caller.
		/// </summary>
		protected void HandleTlsCertValidate(string serverHost, string serverIp, bool[] accept)
		{
			if (host != null)
			{
				host.FireTLSCertValidate(serverHost, serverIp, accept);
			}
		}

		protected void HandleChainElementNeeded(int kind, string certRef, string caCertRef)
		{
			if (host != null)
			{
				host.FireChainElementNeeded(kind, certRef, caCertRef);
			}
		}

		protected void HandleChainElementDownload(int kind, string certRef, string caCertRef, string location, int[] action)
		{
			if (host != null)
			{
				host.FireChainElementDownload(kind, certRef, caCertRef, location, action);
			}
		}

		protected void HandleChainValidationProgress(string eventKind, string certRef, string caCertRef, int[] action)
		{
			if (host != null)
			{
				host.FireChainValidationProgress(eventKind, certRef, caCertRef, action);
			}
		}

		protected void HandleError(int errorCode, string description)
		{
			if (host != null)
			{
				host.FireError(errorCode, description);
			}
		}

		protected void HandleTlsHandshake(string serverHost, bool[] abort)
		{
			if (host != null)
			{
				host.FireTLSHandshake(serverHost, abort);
			}
		}

		protected void HandleTlsEstablished(string serverHost, string version, string ciphersuite, byte[] connectionId, bool[] abort)
		{
			if (host != null)
			{
				host.FireTLSEstablished(serverHost, version, ciphersuite, connectionId, abort);
			}
		}

		protected void HandleTlsShutdown(string serverHost)
		{
			if (host != null)
			{
				host.FireTLSShutdown(serverHost);
			}
		}

		protected void HandleTlsCertNeeded(string serverHost, string caNames)
		{
			if (host != null)
			{
				host.FireTLSCertNeeded(serverHost, caNames);
			}
			// After the host notification, copies each certificate in securityHelper.M() into the
			// list from pv().L(), so any certificates present after the notification are included.
			int last = securityHelper.M().get_Count() - 1;
			for (int i = 0; i <= last; i++)
			{
				securityHelper.pv().L().Add((SBX509.TElX509Certificate)securityHelper.M().E(i).fL(), true);
			}
		}

		/// <summary>
		/// Builds a parameter string for the host's external signer, hands it the hash through
		/// FireExternalSign, and converts the host's text reply into signature bytes. For example,
		/// without PSS the parameters are exactly "InputIsHash=1;Scheme=PKCS1". With PSS they read
		/// "InputIsHash=1;Scheme=PSS" followed by text that dda.La derives from the signing
		/// certificate.
		/// </summary>
		protected byte[] SignHashExternally(byte[] hash)
		{
			try
			{
				string algorithm = hashAlgorithm;
				string parameters = "InputIsHash=1";
				SBX509.TElX509Certificate certificate;
				if (usePss)
				{
					parameters += ";Scheme=PSS";
					certificate = signingCertificate.fL();
					parameters += dda.La(certificate);
				}
				else
				{
					parameters += ";Scheme=PKCS1";
				}
				int hashLength = hash != null ? hash.Length : 0;
				string data;
				// Modes 3 and 4 wrap the hash text through dda.X before the host sees it. In other
				// modes the host receives the hash text directly.
				if (externalCrypto.Ju() == 3 || externalCrypto.Ju() == 4)
				{
					data = dda.X(externalCrypto, "", algorithm, parameters, Qe.u(hash, 0, hashLength));
				}
				else
				{
					data = Qe.u(hash, 0, hashLength);
				}
				string[] signedData = Qe.vN("");
				if (host != null)
				{
					host.FireExternalSign("", hashAlgorithm, parameters, data, signedData);
				}
				if (externalCrypto.Ju() == 3 || externalCrypto.Ju() == 4)
				{
					return vJ.c(dda.N(externalCrypto, Qe.va(signedData)));
				}
				return vJ.c(Qe.va(signedData));
			}
			catch (System.Exception ex)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
				{
					throw;
				}
				return Qe.u();
			}
		}

		/// <summary>
		/// Merges the configured unsigned attributes into a signature's attribute set. An empty
		/// configuration clears the target set. Index -1, used for a newly added signature, copies
		/// everything through LH.L. Any other index applies the mode chosen by
		/// attributeConflictResolution.
		/// </summary>
		protected void ApplyUnsignedAttributes(int index, SBPKCS7Utils.TElPKCS7Attributes attributes)
		{
			byte[] oid = null;
			byte[] value = null;
			if (unsignedAttributes.get_Count() == 0)
			{
				attributes.Clear();
				return;
			}
			if (index < 0)
			{
				LH.L(unsignedAttributes, attributes, false, true);
				return;
			}
			switch (attributeConflictResolution)
			{
				// Mode 0 also uses LH.L, but with its last argument false, whereas index -1 passes
				// true.
				case 0:
				{
					LH.L(unsignedAttributes, attributes, false, false);
					break;
				}
				// Mode 1 keeps attributes the signature already had. An OID not present yet is
				// appended and remembered in added, and later entries with that OID add further
				// values. For example, config [A=1, A=2, B=3] on a signature holding B yields A
				// with values 1 and 2, and B is unchanged.
				case 1:
				{
					SBLists.TElByteArrayList added = new SBLists.TElByteArrayList();
					try
					{
						int last = unsignedAttributes.get_Count() - 1;
						for (int i = 0; i <= last; i++)
						{
							oid = dnw.c(unsignedAttributes.X(i).u());
							value = unsignedAttributes.X(i).X();
							int position = attributes.FindAttribute(oid);
							int addedIndex = added.IndexOf(oid);
							if (position < 0)
							{
								position = attributes.Count;
								attributes.Count = position + 1;
								attributes[position] = oid;
								attributes.get_Values(position).Add(value);
								added.Add(oid);
							}
							else if (addedIndex >= 0)
							{
								attributes.get_Values(position).Add(value);
							}
						}
					}
					finally
					{
						object disposable = added;
						Qe.G(ref disposable);
						added = (SBLists.TElByteArrayList)disposable;
					}
					break;
				}
				// Mode 2 replaces existing values. The first configured value for an existing OID
				// clears its old values; later values for that OID are appended; an empty value
				// removes the attribute. For example, with A=old, config [A=1, A=2] yields A with
				// 1 and 2, while config [A=empty] removes A.
				case 2:
				{
					SBLists.TElByteArrayList added = new SBLists.TElByteArrayList();
					try
					{
						int last = unsignedAttributes.get_Count() - 1;
						for (int i = 0; i <= last; i++)
						{
							oid = dnw.c(unsignedAttributes.X(i).u());
							value = unsignedAttributes.X(i).X();
							int position = attributes.FindAttribute(oid);
							int addedIndex = added.IndexOf(oid);
							if (position < 0)
							{
								position = attributes.Count;
								attributes.Count = position + 1;
								attributes[position] = oid;
								attributes.get_Values(position).Add(value);
								added.Add(oid);
							}
							else if ((value != null ? value.Length : 0) == 0)
							{
								attributes.Remove(position);
								if (addedIndex >= 0)
								{
									added.Delete(addedIndex);
								}
							}
							else if (addedIndex < 0)
							{
								attributes.get_Values(position).Clear();
								attributes.get_Values(position).Add(value);
								added.Add(oid);
							}
							else
							{
								attributes.get_Values(position).Add(value);
							}
						}
					}
					finally
					{
						object disposable = added;
						Qe.G(ref disposable);
						added = (SBLists.TElByteArrayList)disposable;
					}
					break;
				}
				// Mode 3 appends every configured entry as a separate attribute, even when the OID
				// already occurs.
				case 3:
				{
					int last = unsignedAttributes.get_Count() - 1;
					for (int i = 0; i <= last; i++)
					{
						oid = dnw.c(unsignedAttributes.X(i).u());
						value = unsignedAttributes.X(i).X();
						int position = attributes.Count;
						attributes.Count = position + 1;
						attributes[position] = oid;
						attributes.get_Values(position).Add(value);
					}
					break;
				}
			}
		}

		/// <summary>
		/// Passes both checksums and the signed flag to the host's FireStart. Returns false only
		/// when the host sets cancel, and true when there is no host.
		/// </summary>
		protected bool ConfirmStart(int specifiedChecksum, int actualChecksum, bool signed)
		{
			if (host == null)
			{
				return true;
			}
			bool[] cancel = Qe.vq(false);
			host.FireStart(specifiedChecksum, actualChecksum, signed, cancel);
			return !Qe.vj(cancel);
		}

		/// <summary>
		/// Requires exactly one input source: a file name, a stream, or, when neither is set, a
		/// non-empty inputBytes. A given file name must exist on disk. For example, an empty
		/// inputFile, a null inputStream and zero-length inputBytes signal the first error.
		/// </summary>
		protected void CheckInput()
		{
			bool noInput;
			if (Qe.W(inputFile) && inputStream == null)
			{
				noInput = (inputBytes != null ? inputBytes.Length : 0) == 0;
			}
			else
			{
				noInput = false;
			}
			if (noInput)
			{
				Qe.y(1048578, "Neither input filename nor an input stream have been provided");
			}
			if (!Qe.W(inputFile) && inputStream != null)
			{
				Qe.y(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (!Qe.W(inputFile) && !System.IO.File.Exists(inputFile))
			{
				Qe.y(28311553, "The input file does not exist");
			}
		}

		/// <summary>
		/// Output may be left unset; OpenOutput then writes to memory.
		/// </summary>
		protected void CheckOutput()
		{
			if (!Qe.W(outputFile) && outputStream != null)
			{
				Qe.y(1048578, "Either output filename or output stream should be specified, but not both");
			}
		}

		/// <summary>
		/// Checks each signed attribute's identifier text before any file is opened. Text without a
		/// dot goes through Qe.WS and dotted text through StrToOID. A failure is reported with the
		/// text and its index, and the converted bytes are discarded.
		/// </summary>
		protected void CheckSignedAttributes()
		{
			if (signedAttributes.get_Count() == 0)
			{
				return;
			}
			int last = signedAttributes.get_Count() - 1;
			for (int i = 0; i <= last; i++)
			{
				string text = signedAttributes.X(i).u();
				try
				{
					byte[] oid;
					if (Qe.u(text, ".") < 0)
					{
						oid = Qe.WS(text);
					}
					else
					{
						oid = SBStrUtils.__Global.StrToOID(text);
					}
				}
				catch (System.Exception)
				{
					Qe.d(1048580, "Invalid OID ({0}) specified in the signed attributes ({1})", new object[]
					{
						text,
						i
					});
				}
			}
		}

		/// <summary>
		/// Applies the same check as CheckSignedAttributes to the unsigned attributes.
		/// </summary>
		protected void CheckUnsignedAttributes()
		{
			if (unsignedAttributes.get_Count() == 0)
			{
				return;
			}
			int last = unsignedAttributes.get_Count() - 1;
			for (int i = 0; i <= last; i++)
			{
				string text = unsignedAttributes.X(i).u();
				try
				{
					byte[] oid;
					if (Qe.u(text, ".") < 0)
					{
						oid = Qe.WS(text);
					}
					else
					{
						oid = SBStrUtils.__Global.StrToOID(text);
					}
				}
				catch (System.Exception)
				{
					Qe.d(1048580, "Invalid OID ({0}) specified in the unsigned attributes ({1})", new object[]
					{
						text,
						i
					});
				}
			}
		}

		/// <summary>
		/// Starts a timestamp to obtain the request bytes, then fetches the response through the
		/// path chosen by timestampType and completes the timestamp with it. For https servers a
		/// validator is set up first; it is always released afterwards, and its log is handed to
		/// the helper through gl. On any failure the pending timestamp is cancelled before the
		/// exception propagates.
		/// </summary>
		protected void TimestampSignature(SBAuthenticode.TTalveLixSignature signature)
		{
			byte[] request = signature.StartTimestamp(dnw.J(timestampType));
			try
			{
				if (SBStrUtils.__Global.StringStartsWith(timestampServer, "https://", true))
				{
					SetupValidator();
				}
				byte[] response;
				try
				{
					securityHelper.gt();
					securityHelper.O().Jr();
					if (timestampType == 1)
					{
						response = RequestLegacyTimestamp(request);
					}
					else
					{
						response = RequestTrustedTimestamp(request);
					}
				}
				finally
				{
					if (validator != null)
					{
						securityHelper.gl(validator.InternalLogger.Log.Text);
					}
					ReleaseValidator();
				}
				signature.CompleteTimestamp(response);
			}
			catch (System.Exception)
			{
				signature.CancelTimestamp();
				throw;
			}
		}

		protected void TimestampSignatureAt(SBAuthenticode.TTalveLixManager manager, int index)
		{
			SBAuthenticode.TTalveLixSignature signature = manager[index];
			// A signature without a timestamp is always stamped, whatever the conflict setting.
			if (signature.Timestamp == null)
			{
				TimestampSignature(signature);
				return;
			}
			if (timestampConflictResolution == 1)
			{
				signature.RemoveTimestamp();
				TimestampSignature(signature);
				return;
			}
			if (timestampConflictResolution == 2)
			{
				Qe.d(28311581, "Signature {0} already timestamped", new object[]
				{
					index
				});
			}
		}

		/// <summary>
		/// Posts the raw request to timestampServer as application/octet-stream, using the helper's
		/// connection settings, and returns the whole body. Any status other than 200 is signalled
		/// with the server's status code and reason phrase.
		/// </summary>
		protected byte[] RequestLegacyTimestamp(byte[] request)
		{
			SBHTTPSClient.TElHTTPSClient client = new SBHTTPSClient.TElHTTPSClient();
			object disposable;
			try
			{
				vK(client);
				securityHelper.gg(client);
				securityHelper.d(client);
				client.RequestParameters.ContentType = "application/octet-stream";
				J(0, "AuthenticodeSigner.BeforeLegacyTimestamp.HttpClient", client);
				if (validator != null)
				{
					J(0, "AuthenticodeSigner.BeforeLegacyTimestamp.Validator", validator);
				}
				System.IO.MemoryStream response = new System.IO.MemoryStream();
				try
				{
					client.OutputStream = response;
					if (client.Post(timestampServer, request) != 200)
					{
						Qe.d(28311555, "Timestamping failed. Status: {0}. Reason: {1}", new object[]
						{
							client.ServerStatusCode,
							client.ServerReasonPhrase
						});
					}
					return SBStreams.__Global.StreamReadAll(response);
				}
				finally
				{
					// The client is detached from the memory stream before that stream is passed
					// to Qe.G.
					client.OutputStream = null;
					disposable = response;
					Qe.G(ref disposable);
					response = (System.IO.MemoryStream)disposable;
				}
			}
			finally
			{
				disposable = client;
				Qe.G(ref disposable);
				client = (SBHTTPSClient.TElHTTPSClient)disposable;
			}
		}

		/// <summary>
		/// Accepts only http, https and virtual addresses, matched case-insensitively; any other
		/// address is signalled as unsupported. The TSP client receives the server, both hash
		/// algorithm names and the handlers above. A non-zero result from Timestamp is reported as
		/// text formatted by Qe.JJ.
		/// </summary>
		protected byte[] RequestTrustedTimestamp(byte[] request)
		{
			Ja client = null;
			int failureInfo = 0;
			int serverResult = 0;
			if (SBStrUtils.__Global.StringStartsWith(timestampServer, "http://", true) || SBStrUtils.__Global.StringStartsWith(timestampServer, "https://", true) || SBStrUtils.__Global.StringStartsWith(timestampServer, "virtual://", true))
			{
				client = new Ja();
			}
			else
			{
				Qe.y(1048584, "Unsupported timestamp type");
			}
			byte[] timestamp = null;
			try
			{
				client.E(timestampServer, tspHashAlgorithm, hashAlgorithm, 0);
				client.F(new Jn(HandleBeforeOpenConnection));
				client.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(HandleTimestampNeeded);
				client.OnTSPError += new SBTSPClient.TSBTSPErrorEvent(HandleTspError);
				if (validator != null)
				{
					J(0, "AuthenticodeSigner.BeforeTrustedTimestamp.Validator", validator);
				}
				int result = client.Timestamp(request, ref serverResult, ref failureInfo, ref timestamp);
				if (result != 0)
				{
					Qe.d(28311555, "Timestamping failed: 0x{0}", new object[]
					{
						Qe.JJ(result, 5)
					});
				}
			}
			finally
			{
				object disposable = client;
				Qe.G(ref disposable);
				client = (Ja)disposable;
			}
			return timestamp;
		}

		/// <summary>
		/// Order of preference: the file name, then inputBytes when no stream is set, and the
		/// caller's stream last. The file is opened read-only and shares reading with others.
		/// </summary>
		protected System.IO.Stream OpenInput()
		{
			if (!Qe.W(inputFile))
			{
				return new System.IO.FileStream(inputFile, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
			}
			if (inputStream == null)
			{
				return zs.X(inputBytes);
			}
			return inputStream;
		}

		/// <summary>
		/// Releases only streams this class opened; the caller's inputStream is left as it was.
		/// </summary>
		protected void CloseInput(ref System.IO.Stream stream)
		{
			if (stream != null && stream != inputStream)
			{
				object disposable = stream;
				Qe.G(ref disposable);
				stream = (System.IO.Stream)disposable;
			}
		}

		protected System.IO.Stream OpenOutput()
		{
			if (!Qe.W(outputFile))
			{
				// FileMode.Create truncates an existing output file or creates a new one.
				return new System.IO.FileStream(outputFile, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);
			}
			if (outputStream == null)
			{
				return new System.IO.MemoryStream();
			}
			return outputStream;
		}

		protected void CloseOutput(ref System.IO.Stream stream)
		{
			// The caller's outputStream is never released here.
			if (stream != null && stream != outputStream)
			{
				object disposable = stream;
				Qe.G(ref disposable);
				stream = (System.IO.Stream)disposable;
			}
		}

		/// <summary>
		/// Calls the helper's gz, then creates a fresh validator and registers it with the helper
		/// and with pv(). If any step throws, ReleaseValidator runs before the exception is
		/// rethrown.
		/// </summary>
		protected void SetupValidator()
		{
			try
			{
				securityHelper.gz();
				validator = new SBCertValidator.TElX509CertificateValidator();
				securityHelper.gv(validator);
				securityHelper.pv().L(validator);
			}
			catch (System.Exception)
			{
				ReleaseValidator();
				throw;
			}
		}

		/// <summary>
		/// Unregisters the validator from pv(), passes it to Qe.G and calls gD on the helper. It
		/// also runs from InitializeDefaults and vo, whether or not a validator exists.
		/// </summary>
		protected void ReleaseValidator()
		{
			securityHelper.pv().O(validator);
			object disposable = validator;
			Qe.G(ref disposable);
			validator = (SBCertValidator.TElX509CertificateValidator)disposable;
			securityHelper.gD();
		}

		/// <summary>
		/// Reads a named setting. Names the helper recognises are answered by the helper first,
		/// then this class's names, then the base class. Numbers and flags are formatted through
		/// vl().vo; the TimestampResponse, TspHashAlgorithm and TspReqPolicy strings go through
		/// QH.Xe.d().vo.
		/// </summary>
		protected override string Yi(string name)
		{
			if (securityHelper.vH(name))
			{
				return securityHelper.vS(name);
			}
			if (Qe.d(name, "BufferSize"))
			{
				return vl().vo((long)bufferSize);
			}
			if (Qe.d(name, "TempPath"))
			{
				return vl().vo(tempPath);
			}
			if (Qe.d(name, "TimestampResponse"))
			{
				return QH.Xe.d().vo(timestampResponse);
			}
			if (Qe.d(name, "TspHashAlgorithm"))
			{
				return QH.Xe.d().vo(tspHashAlgorithm);
			}
			if (Qe.d(name, "TspReqPolicy"))
			{
				return QH.Xe.d().vo(tspReqPolicy);
			}
			if (Qe.d(name, "TspAttemptCount"))
			{
				return vl().vo((long)tspAttemptCount);
			}
			if (Qe.d(name, "AttributeConflictResolution"))
			{
				return vl().vo((long)attributeConflictResolution);
			}
			if (Qe.d(name, "TimestampConflictResolution"))
			{
				return vl().vo((long)timestampConflictResolution);
			}
			if (Qe.d(name, "UsePSS"))
			{
				return vl().vo(usePss);
			}
			return base.Yi(name);
		}

		/// <summary>
		/// Writes a named setting, using the same lookup order as Yi. Values are parsed by vl().W
		/// for integers, V for flags and E for strings; unlike JK and Jw, nothing here checks
		/// ranges.
		/// </summary>
		protected override void q(string name, string value)
		{
			if (securityHelper.vH(name))
			{
				securityHelper.YH(name, value);
				return;
			}
			if (Qe.d(name, "BufferSize"))
			{
				bufferSize = vl().W(value);
				return;
			}
			if (Qe.d(name, "TempPath"))
			{
				tempPath = vl().E(value);
				return;
			}
			if (Qe.d(name, "TimestampResponse"))
			{
				timestampResponse = vl().E(value);
				return;
			}
			if (Qe.d(name, "TspHashAlgorithm"))
			{
				tspHashAlgorithm = vl().E(value);
				return;
			}
			if (Qe.d(name, "TspReqPolicy"))
			{
				tspReqPolicy = vl().E(value);
				return;
			}
			if (Qe.d(name, "TspAttemptCount"))
			{
				tspAttemptCount = vl().W(value);
				return;
			}
			if (Qe.d(name, "AttributeConflictResolution"))
			{
				attributeConflictResolution = vl().W(value);
				return;
			}
			if (Qe.d(name, "TimestampConflictResolution"))
			{
				timestampConflictResolution = vl().W(value);
				return;
			}
			if (Qe.d(name, "UsePSS"))
			{
				usePss = vl().V(value);
				return;
			}
			base.q(name, value);
		}

		/// <summary>
		/// Resets the base class first, then every setting of this class.
		/// </summary>
		protected override void ve()
		{
			base.ve();
			InitializeDefaults();
		}

		/// <summary>
		/// The collections are created before InitializeDefaults because it clears them and calls
		/// externalCrypto.J(). securityHelper is null at that point, so no old helper is released.
		/// </summary>
		public dYH(object parent, object context) : base(parent, context)
		{
			if (parent is dYf)
			{
				host = (dYf)parent;
			}
			securityHelper = null;
			signingCertificate = null;
			certificates = new ddH();
			assignedCertificates = certificates;
			externalCrypto = new ddJ();
			signedAttributes = new LH();
			unsignedAttributes = new LH();
			InitializeDefaults();
			// Calls gt on the object returned by ddO.gz() once per instance, after the defaults
			// are in place.
			ddO.gz().gt();
		}

		/// <summary>
		/// Releases the validator first, because ReleaseValidator still needs securityHelper. The
		/// owned objects follow, with the helper last, and then the base class.
		/// </summary>
		public override void vo()
		{
			ReleaseValidator();
			object disposable = signedAttributes;
			Qe.G(ref disposable);
			signedAttributes = (LH)disposable;
			disposable = unsignedAttributes;
			Qe.G(ref disposable);
			unsignedAttributes = (LH)disposable;
			disposable = signingCertificate;
			Qe.G(ref disposable);
			signingCertificate = (ddf)disposable;
			disposable = certificates;
			Qe.G(ref disposable);
			certificates = (ddH)disposable;
			disposable = externalCrypto;
			Qe.G(ref disposable);
			externalCrypto = (ddJ)disposable;
			disposable = securityHelper;
			Qe.G(ref disposable);
			securityHelper = (OX)disposable;
			base.vo();
		}

		/// <summary>
		/// Builds an attribute from an OID text and a value and adds it to the signed or unsigned
		/// list, returning df's result. The attribute is passed to Qe.G only when building or
		/// adding it throws.
		/// </summary>
		public int O(string oid, byte[] value, bool signed)
		{
			Lf attribute = new Lf();
			try
			{
				attribute.X(oid);
				attribute.N(value);
				if (signed)
				{
					return signedAttributes.df(attribute);
				}
				return unsignedAttributes.df(attribute);
			}
			catch (System.Exception)
			{
				object disposable = attribute;
				Qe.G(ref disposable);
				attribute = (Lf)disposable;
				throw;
			}
		}

		public string M(string name)
		{
			Qe.O();
			string result = default(string);
			return result;
		}

		/// <summary>
		/// Signs without remote mode, so the manager never calls HandleRemoteSign.
		/// </summary>
		public void I()
		{
			SignInternal(false);
		}

		public string F()
		{
			Qe.O();
			string result = default(string);
			return result;
		}

		public void u(string value)
		{
			Qe.O();
		}

		/// <summary>
		/// Signs in remote mode: the manager obtains the signature over its hash from
		/// HandleRemoteSign, and so from the host.
		/// </summary>
		public void N()
		{
			SignInternal(true);
		}

		/// <summary>
		/// Timestamps existing signatures without adding new ones. It needs a timestamp server and
		/// a signed input, and signatureIndex must be below the signature count. Errors while
		/// stamping go to zs.dt before the output is opened.
		/// </summary>
		public void Z()
		{
			System.IO.Stream input = null;
			System.IO.Stream output = null;
			bool signed = false;
			if (Qe.W(timestampServer))
			{
				Qe.y(1048578, "No timestamp server specified");
			}
			CheckInput();
			CheckOutput();
			input = OpenInput();
			try
			{
				SBAuthenticode.TTalveLixManager manager = new SBAuthenticode.TTalveLixManager();
				try
				{
					manager.BufferSize = bufferSize;
					try
					{
						signed = manager.Open(input);
					}
					catch (System.Exception ex)
					{
						zs.dt(ex);
					}
					J(0, "AuthenticodeSigner.AfterOpen.Manager", manager);
					if (!signed)
					{
						Qe.y(28311580, "The file is not signed");
					}
					// Only the upper bound is checked; any negative index makes the loop below
					// stamp each signature in turn.
					if (signatureIndex >= manager.SignatureCount)
					{
						Qe.y(1048578, "Signature index is out of bounds");
					}
					if (!ConfirmStart((int)manager.SpecifiedChecksum, (int)manager.ActualChecksum, signed))
					{
						return;
					}
					try
					{
						if (signatureIndex >= 0)
						{
							TimestampSignatureAt(manager, signatureIndex);
						}
						else
						{
							int last = manager.SignatureCount - 1;
							for (int i = 0; i <= last; i++)
							{
								TimestampSignatureAt(manager, i);
							}
						}
					}
					catch (System.Exception ex)
					{
						zs.dt(ex);
					}
					output = OpenOutput();
					try
					{
						J(0, "AuthenticodeSigner.BeforeSave.Manager", manager);
						try
						{
							manager.Save(output);
						}
						catch (System.Exception ex)
						{
							zs.dt(ex);
						}
						if (Qe.W(outputFile) && outputStream == null)
						{
							outputBytes = zs.O(output);
						}
					}
					finally
					{
						CloseOutput(ref output);
					}
				}
				finally
				{
					object disposable = manager;
					Qe.G(ref disposable);
					manager = (SBAuthenticode.TTalveLixManager)disposable;
				}
			}
			finally
			{
				CloseInput(ref input);
			}
		}

		/// <summary>
		/// Applies the configured unsigned attributes to existing signatures, chosen by
		/// signatureIndex as in Z. Signed attributes are not checked here, because this method does
		/// not use them.
		/// </summary>
		public void BD()
		{
			System.IO.Stream input = null;
			System.IO.Stream output = null;
			bool signed = false;
			CheckInput();
			CheckOutput();
			CheckUnsignedAttributes();
			input = OpenInput();
			try
			{
				SBAuthenticode.TTalveLixManager manager = new SBAuthenticode.TTalveLixManager();
				try
				{
					manager.OnRemoteSign += new SBAuthenticode.TSBAuthenticodeRemoteSignEvent(HandleRemoteSign);
					manager.BufferSize = bufferSize;
					try
					{
						signed = manager.Open(input);
					}
					catch (System.Exception ex)
					{
						zs.dt(ex);
					}
					J(0, "AuthenticodeSigner.AfterOpen.Manager", manager);
					if (!signed)
					{
						Qe.y(28311580, "The file is not signed");
					}
					if (signatureIndex >= manager.SignatureCount)
					{
						Qe.y(1048578, "Signature index is out of bounds");
					}
					if (!ConfirmStart((int)manager.SpecifiedChecksum, (int)manager.ActualChecksum, signed))
					{
						return;
					}
					SBAuthenticode.TTalveLixSignature signature;
					if (signatureIndex >= 0)
					{
						signature = manager[signatureIndex];
						// A real index is passed, so ApplyUnsignedAttributes follows the conflict
						// mode. With no configured unsigned attributes, the signature's existing
						// unsigned attributes are cleared.
						ApplyUnsignedAttributes(signatureIndex, signature.UnsignedAttributes);
					}
					else
					{
						int last = manager.SignatureCount - 1;
						for (int i = 0; i <= last; i++)
						{
							signature = manager[i];
							ApplyUnsignedAttributes(i, signature.UnsignedAttributes);
						}
					}
					output = OpenOutput();
					try
					{
						J(0, "AuthenticodeSigner.BeforeSave.Manager", manager);
						try
						{
							manager.Save(output);
						}
						catch (System.Exception ex)
						{
							zs.dt(ex);
						}
						if (Qe.W(outputFile) && outputStream == null)
						{
							outputBytes = zs.O(output);
						}
					}
					finally
					{
						CloseOutput(ref output);
					}
				}
				finally
				{
					object disposable = manager;
					Qe.G(ref disposable);
					manager = (SBAuthenticode.TTalveLixManager)disposable;
				}
			}
			finally
			{
				CloseInput(ref input);
			}
		}

		public ddH BB()
		{
			return securityHelper.pp();
		}

		/// <summary>
		/// Formats signingTime as text through Qe.M; JJ parses it back through Qe.N.
		/// </summary>
		public string Bl()
		{
			return Qe.M(signingTime);
		}

		public string Bx()
		{
			return hashAlgorithm;
		}

		public byte[] Bt()
		{
			return inputBytes;
		}

		public string BU()
		{
			return inputFile;
		}

		public System.IO.Stream BO()
		{
			return inputStream;
		}

		public ddH Bc()
		{
			return securityHelper.pD();
		}

		public ddC BJ()
		{
			return securityHelper.pK();
		}

		public dds Bs()
		{
			return securityHelper.pH();
		}

		/// <summary>
		/// Filled only by an operation whose output went to memory.
		/// </summary>
		public byte[] BM()
		{
			return outputBytes;
		}

		public string Bv()
		{
			return outputFile;
		}

		public System.IO.Stream Br()
		{
			return outputStream;
		}

		public bool Bh()
		{
			return removeExisting;
		}

		public string Bq()
		{
			return signatureDescription;
		}

		public int By()
		{
			return signatureIndex;
		}

		public string Bk()
		{
			return signatureUrl;
		}

		public LH BA()
		{
			return signedAttributes;
		}

		public ddf Be()
		{
			return signingCertificate;
		}

		public ddH Bw()
		{
			return certificates;
		}

		public int BI()
		{
			return statementType;
		}

		public string BF()
		{
			return timestampServer;
		}

		public int BN()
		{
			return timestampType;
		}

		public ddH Bp()
		{
			return securityHelper.pg();
		}

		public LH Bg()
		{
			return unsignedAttributes;
		}

		public aY BZ()
		{
			return securityHelper.pU();
		}

		public @as lD()
		{
			return securityHelper.pm();
		}

		public aw lB()
		{
			return securityHelper.pe();
		}

		public ddH ll()
		{
			return securityHelper.M();
		}

		public ddH lx()
		{
			return securityHelper.u();
		}

		public bool lt()
		{
			return securityHelper.pn();
		}

		public bool lU()
		{
			return securityHelper.po();
		}

		public int lO()
		{
			return securityHelper.pS();
		}

		public string lc()
		{
			return securityHelper.pr();
		}

		public ddJ lJ()
		{
			return externalCrypto;
		}

		public string ls()
		{
			return customData;
		}

		public void JC(ddH value)
		{
			securityHelper.gD(value);
		}

		public void JJ(string value)
		{
			signingTime = Qe.N(value);
		}

		/// <summary>
		/// An empty name restores SHA256. Any other name must not give 32767 from dda.LB and must
		/// map to a non-zero Authenticode digest algorithm.
		/// </summary>
		public void Jy(string value)
		{
			if (Qe.W(value))
			{
				hashAlgorithm = "SHA256";
				return;
			}
			int algorithm = dda.LB(value);
			if (algorithm == 32767)
			{
				Qe.y(1048580, "Unsupported hash algorithm");
			}
			if ((int)SBAuthenticode.__Global.GetAuthenticodeDigestAlgorithm(algorithm) == 0)
			{
				Qe.y(1048580, "Unsupported hash algorithm");
			}
			hashAlgorithm = value;
		}

		public void Jv(byte[] value)
		{
			// The array is stored through Qe.WM rather than assigned directly.
			inputBytes = Qe.WM(value);
		}

		public void Jo(string value)
		{
			inputFile = value;
		}

		public void JX(System.IO.Stream value)
		{
			inputStream = value;
		}

		public void Ji(ddH value)
		{
			securityHelper.gK(value);
		}

		public void JN(ddC value)
		{
			securityHelper.gH(value);
		}

		public void Jt(dds value)
		{
			securityHelper.gS(value);
		}

		public void Jg(string value)
		{
			outputFile = value;
		}

		public void JH(System.IO.Stream value)
		{
			outputStream = value;
		}

		public void Jf(bool value)
		{
			removeExisting = value;
		}

		public void Ja(string value)
		{
			signatureDescription = value;
		}

		public void Je(int value)
		{
			signatureIndex = value;
		}

		public void Jd(string value)
		{
			signatureUrl = value;
		}

		/// <summary>
		/// Passing the current object again does nothing. Otherwise the old certificate is passed
		/// to Qe.G, and when zs.dB accepts the new value, a fresh ddf receives a clone of it, so
		/// the class holds its own object rather than the caller's.
		/// </summary>
		public void JL(ddf value)
		{
			if ((object)signingCertificate == (object)value)
			{
				return;
			}
			object disposable = signingCertificate;
			Qe.G(ref disposable);
			signingCertificate = (ddf)disposable;
			if (zs.dB(value))
			{
				signingCertificate = new ddf();
				value.fL().Clone(signingCertificate.fL(), true);
			}
		}

		/// <summary>
		/// When zs.dB accepts the value, its contents are copied into certificates through Ya;
		/// otherwise certificates is cleared and assignedCertificates set to null. Passing back the
		/// collection from Bw does nothing, since that is certificates itself.
		/// </summary>
		public void JP(ddH value)
		{
			if ((object)value != (object)assignedCertificates)
			{
				if (zs.dB(value))
				{
					certificates.Ya((QC)value);
					assignedCertificates = certificates;
					return;
				}
				certificates.Clear();
				assignedCertificates = null;
			}
		}

		public void JK(int value)
		{
			// Only statement types 1 and 2 are accepted.
			if (value != 1 && value != 2)
			{
				Qe.y(1048580, "Cannot sign the binary with this statement type");
			}
			statementType = value;
		}

		public void Jq(string value)
		{
			timestampServer = value;
		}

		public void Jw(int value)
		{
			if (value != 1 && value != 2)
			{
				Qe.y(1048580, "Cannot timestamp the binary with this timestamp type");
			}
			timestampType = value;
		}

		public void Jr(ddH value)
		{
			securityHelper.gp(value);
		}

		public void Jb(bool value)
		{
			securityHelper.gU(value);
		}

		public void Js(bool value)
		{
			securityHelper.gn(value);
		}

		public void JM(int value)
		{
			securityHelper.go(value);
		}

		public void Ju(ddH value)
		{
			securityHelper.I(value);
		}

		public void Jz(string value)
		{
			customData = value;
		}

		/// <summary>
		/// Returns the shared XL instance, whose parsing and formatting Yi and q use for setting
		/// values.
		/// </summary>
		public override QH.Xe vl()
		{
			return dYH.XL.E;
		}

		/// <summary>
		/// Descriptor for dYH: vf reports the type, and w creates an instance from a parent and a
		/// context.
		/// </summary>
		public class XL : zw.Xd
		{
			internal static readonly dYH.XL E = new dYH.XL();

			public XL()
			{
			}

			public override System.Type vf()
			{
				return typeof(dYH);
			}

			public override object w(object parent, object context)
			{
				return new dYH(parent, context);
			}

			public override void vr()
			{
				base.vr();
			}

			public override void vq()
			{
				base.vq();
			}
		}
	}
}
