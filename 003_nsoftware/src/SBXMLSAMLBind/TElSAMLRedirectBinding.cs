/*
 * Builds and parses SAML messages carried in a URL query string. Outgoing, Save strips enveloped
 * ds:Signature children and canonicalizes the root. It deflates the text with CompressStream, then
 * Base64- and URL-encodes it under SAMLRequest or SAMLResponse. When signing is due it appends
 * SigAlg and a Signature over the query text, made by Sign or the sign event. Incoming, Load
 * splits off the URL, inflates the message with DecompressStream, rebuilds the signed query text
 * and checks it through the events or Verify, which gets its crypto object from
 * GetSignatureAlgorithm. Loading overwrites FURL, FRelayState and FSignatureAlg, which saving
 * reads, so state carries over between calls on one instance.
 */
using System;
using SBDumper;
using SBEncoding;
using SBPublicKeyCrypto;
using SBSHA;
using SBStrUtils;
using SBStringList;
using SBUtils;
using SBXMLCore;
using SBXMLSAMLCore;
using SBXMLUtils;

namespace SBXMLSAMLBind
{
	/// <summary>
	/// Handles the HTTP-Redirect form of SAML requests, responses and artifacts; Detect probes a
	/// string with a throwaway instance.
	/// </summary>
	public class TElSAMLRedirectBinding : TElSAMLBinding
	{
		/// <summary>
		/// Part of the URL before the first '?'. Save prefixes it to its output, Load and
		/// LoadArtifact overwrite it with the incoming one, and Verify passes it to the validation
		/// events.
		/// </summary>
		internal string FURL;

		/// <summary>
		/// Only stored, exposed through Encoding and released in Destroy; no method here reads it
		/// when building or parsing messages.
		/// </summary>
		internal string FEncoding;

		/// <summary>
		/// Sent as the RelayState parameter only when non-empty. Load and LoadArtifact replace it
		/// with the URL-decoded incoming value, but keep the old value when the incoming query has
		/// none.
		/// </summary>
		internal string FRelayState;

		/// <summary>
		/// Signature algorithm URI. It picks the crypto class and hash in GetSignatureAlgorithm and
		/// is written as SigAlg on save. Every Load overwrites it from SigAlg, even when that
		/// parameter is empty.
		/// </summary>
		internal string FSignatureAlg;

		/// <summary>
		/// Read only by SetKeyMaterial to choose FSignatureAlg, so it has effect only if set before
		/// the key material is assigned.
		/// </summary>
		internal int FHashAlgorithm;

		/// <summary>
		/// When true, Save signs the query even if the document had no ds:Signature child.
		/// </summary>
		internal bool FForceSign;

		/// <summary>
		/// Key used by Sign, and by Verify when the crypto object has no key of its own.
		/// </summary>
		internal TElPublicKeyMaterial FKeyMaterial;

		/// <summary>
		/// When false, Verify returns true without checking. Load also uses it as the default
		/// answer to whether a found signature gets checked.
		/// </summary>
		internal bool FVerifySignatures;

		/// <summary>
		/// Outcome of the latest check; every Verify call first resets it to pkvrFailure.
		/// </summary>
		internal TSBPublicKeyVerificationResult FLastValidationResult;

		/// <summary>
		/// When true, unknown algorithms and failed checks throw EElSAMLError; when false they show
		/// only through return values and FLastValidationResult.
		/// </summary>
		internal bool FFireSignatureExceptions;

		/// <summary>
		/// Set by Load only when both SigAlg and Signature are present, whether or not the
		/// signature was then checked.
		/// </summary>
		internal bool FSigned;

		/// <summary>
		/// If assigned, replaces Sign and must return the raw signature bytes for the given query
		/// text and algorithm URI.
		/// </summary>
		internal TSBSAMLRedirectBinderSign FOnRedirectBinderSign;

		/// <summary>
		/// If assigned, replaces Verify inside Load; its boolean answer alone sets
		/// FLastValidationResult.
		/// </summary>
		internal TSBSAMLRedirectBinderVerify FOnRedirectBinderVerify;

		/// <summary>
		/// If assigned, decides per message whether a found signature is checked, in place of
		/// FVerifySignatures.
		/// </summary>
		internal TSBSAMLRedirectBinderSignatureFound FOnRedirectBinderSignatureFound;

		/// <summary>
		/// Called by Verify before checking. Returning false stops with pkvrFailure; a handler may
		/// also set the crypto object's key material, which Verify then keeps.
		/// </summary>
		internal TSBSAMLRedirectBinderBeforeSignatureValidate FOnRedirectBinderBeforeSignatureValidate;

		/// <summary>
		/// Called after the check, and its return value replaces the result Verify reports.
		/// </summary>
		internal TSBSAMLRedirectBinderAfterSignatureValidate FOnRedirectBinderAfterSignatureValidate;

		/// <summary>
		/// Reads Input from its current position in 10240-byte blocks and deflates each through a
		/// compressing TElSAMLCompressedProcessor into Output. The caller must position Input
		/// first; Output is left positioned at its end.
		/// </summary>
		internal void CompressStream(System.IO.Stream Input, System.IO.Stream Output, int CompLevel)
		{
			byte[] buffer = null;
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLRedirectBinding", "CompressStream", "CompLevel: " + SBStrUtils.__Global.IntToStr(CompLevel));
				if (Input != null)
				{
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLRedirectBinding", "CompressStream", "Input:");
					SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLRedirectBinding", "CompressStream", Input);
				}
			}
			TElSAMLCompressedProcessor processor = new TElSAMLCompressedProcessor();
			processor.Deflated = true;
			processor.CompressionLevel = CompLevel;
			processor.Initialize(true);
			try
			{
				SBUtils.__Global.SetLength(ref buffer, 10240);
				byte[] chunk;
				int bytesRead;
				do
				{
					bytesRead = Input.Read(buffer, 0, (buffer != null) ? buffer.Length : 0);
					if (bytesRead > 0)
					{
						chunk = processor.EncodeData(buffer, 0, bytesRead);
						Output.Write(chunk, 0, (chunk != null) ? chunk.Length : 0);
						SBUtils.__Global.ReleaseArray(ref chunk);
					}
				}
				while (bytesRead > 0);
				// The zero-length call after the loop marks the end of input, letting the
				// processor emit what it still holds after the last block.
				chunk = processor.EncodeData(buffer, 0, 0);
				Output.Write(chunk, 0, (chunk != null) ? chunk.Length : 0);
				SBUtils.__Global.ReleaseArray(ref chunk);
			}
			finally
			{
				// The processor is freed even when reading or writing throws.
				object obj = processor;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone && Output != null)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLRedirectBinding", "CompressStream", "Output:");
				SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLRedirectBinding", "CompressStream", Output);
			}
		}

		/// <summary>
		/// Inflates Input block by block into Output. offset and finished are passed by reference
		/// to every DecodeData call rather than reset per block.
		/// </summary>
		internal void DecompressStream(System.IO.Stream Input, System.IO.Stream Output)
		{
			byte[] buffer = null;
			byte[] chunk;
			int bytesRead;
			int offset = 0;
			bool finished = false;
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone && Input != null)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLRedirectBinding", "DecompressStream", "Input:");
				SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLRedirectBinding", "DecompressStream", Input);
			}
			TElSAMLCompressedProcessor processor = new TElSAMLCompressedProcessor();
			processor.Deflated = true;
			processor.Initialize(false);
			try
			{
				SBUtils.__Global.SetLength(ref buffer, 10240);
				do
				{
					bytesRead = Input.Read(buffer, 0, (buffer != null) ? buffer.Length : 0);
					if (bytesRead > 0)
					{
						chunk = processor.DecodeData(buffer, 0, bytesRead, ref offset, ref finished);
						Output.Write(chunk, 0, (chunk != null) ? chunk.Length : 0);
						SBUtils.__Global.ReleaseArray(ref chunk);
					}
				}
				while (bytesRead > 0);
			}
			finally
			{
				object obj = processor;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone && Output != null)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLRedirectBinding", "DecompressStream", "Output:");
				SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLRedirectBinding", "DecompressStream", Output);
			}
		}

		/// <summary>
		/// Returns a URL of the form FURL?QS=message, optionally followed by RelayState and then
		/// SigAlg and Signature. The caller's Doc is modified: its signature elements are removed.
		/// </summary>
		internal string Save(TElXMLDOMDocument Doc, string QS, bool Request)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLRedirectBinding", "Save", "Doc: " + Doc.InnerXML);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLRedirectBinding", "Save", "QS: " + QS);
			}
			TElXMLNamespaceMap namespaceMap = new TElXMLNamespaceMap();
			TElXMLNodeSet signatureNodes = null;
			bool hasSignature;
			try
			{
				// Only direct ds:Signature children of the root match. They are removed from Doc
				// itself, and their presence alone, or FForceSign, turns query signing on.
				namespaceMap.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
				signatureNodes = Doc.DocumentElement.SelectNodes("ds:Signature", namespaceMap);
				hasSignature = signatureNodes.Count > 0;
				int count = signatureNodes.Count;
				for (int index = 0; index < count; index++)
				{
					(signatureNodes[index] as TElXMLDOMElement).ParentNode.RemoveChild(signatureNodes[index]);
				}
			}
			finally
			{
				object obj = signatureNodes;
				SBUtils.__Global.FreeAndNil(ref obj);
				obj = namespaceMap;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
			string result;
			using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
			{
				// The canonical form of the root is encoded; DoXMLPrepared may still rewrite the
				// text before it becomes UTF-8.
				string text = Doc.DocumentElement.GetOuterXMLCanonical(0);
				DoXMLPrepared(Request, Doc.DocumentElement.LocalName, ref text);
				byte[] data = SBStrUtils.__Global.StrToUTF8(text);
				SBUtils.__Global.ReleaseString(ref text);
				memoryStream.Write(data, 0, (data != null) ? data.Length : 0);
				SBUtils.__Global.ReleaseArray(ref data);
				memoryStream.Position = 0L;
				using (System.IO.MemoryStream compressedStream = new System.IO.MemoryStream())
				{
					// After compression memoryStream is emptied and reused to hold the Base64
					// text, so only two streams are needed.
					CompressStream(memoryStream, compressedStream, 9);
					compressedStream.Position = 0L;
					memoryStream.SetLength(0L);
					__Global.Base64EncodeStream(compressedStream, memoryStream);
					memoryStream.Position = 0L;
				}
				text = SBXMLSAMLCore.__Global.StreamToStr(memoryStream);
				// The Base64 text is URL-encoded because '+', '/' and '=' have meaning in a query
				// string.
				result = FURL + "?" + QS + "=" + SBEncoding.__Global.URLEncode(text);
				SBUtils.__Global.ReleaseString(ref text);
				string relayState = FRelayState;
				if (((relayState != null) ? relayState.Length : 0) > 0)
				{
					result = result + "&RelayState=" + SBEncoding.__Global.URLEncode(FRelayState);
				}
			}
			if (hasSignature || FForceSign)
			{
				result = result + "&SigAlg=" + SBEncoding.__Global.URLEncode(FSignatureAlg);
				// The signed text is everything after the first '?'. For example, from
				// URL?SAMLRequest=abc&RelayState=r&SigAlg=s it is
				// SAMLRequest=abc&RelayState=r&SigAlg=s, so SigAlg must be appended before this
				// step and Signature after it.
				string signedPart = SBStrUtils.__Global.StringSubstring(result, SBStrUtils.__Global.StringIndexOf(result, '?') + 1);
				byte[] signature;
				if (FOnRedirectBinderSign != null)
				{
					signature = FOnRedirectBinderSign(this, signedPart, FSignatureAlg);
				}
				else
				{
					signature = Sign(signedPart);
				}
				SBUtils.__Global.ReleaseString(ref signedPart);
				result = result + "&Signature=" + SBEncoding.__Global.URLEncode(SBEncoding.__Global.Base64EncodeArray(signature, false));
				SBUtils.__Global.ReleaseArray(ref signature);
			}
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLRedirectBinding", "Save", "Result: " + result);
			}
			return result;
		}

		/// <summary>
		/// Parses a redirect URL and returns the decoded XML when Decompress is true, otherwise an
		/// empty string. IsDetect skips DoXMLReceived, and Request is passed through to it.
		/// </summary>
		internal string Load(string Input, string QS, bool Decompress, bool Request, bool IsDetect)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLRedirectBinding", "Load", "Input: " + Input);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLRedirectBinding", "Load", "QS: " + QS);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLRedirectBinding", "Load", "Decompress: " + SBUtils.__Global.SBBoolToStr(Decompress));
			}
			string result = SBStrUtils.__Global.EmptyString;
			// Only the first '?' separates URL from query; input without one is rejected.
			int separator = SBStrUtils.__Global.StringIndexOf(Input, '?');
			if (separator < 0)
			{
				throw new EElSAMLError("Wrong redirect data format");
			}
			FURL = SBStrUtils.__Global.StringSubstring(Input, 0, separator);
			string query = SBStrUtils.__Global.StringSubstring(Input, separator + 1);
			// Reset before parsing so an unsigned or failed load never reports an earlier
			// message's signature.
			FSigned = false;
			try
			{
				TElStringList parameters = new TElStringList();
				try
				{
					__Global.ParseHTTPParameters(query, parameters);
					string value = parameters.Value(QS);
					if (SBStrUtils.__Global.StringIsEmpty(value))
					{
						throw new EElSAMLError("Wrong redirect data format");
					}
					// The signed text is rebuilt from the raw, still-encoded values in the order
					// message, RelayState, SigAlg, matching what Save signed; decoded values would
					// give different bytes.
					string signedPart = QS + "=" + value;
					string decoded = SBEncoding.__Global.URLDecode(value, false);
					SBUtils.__Global.ReleaseString(ref value);
					byte[] data = SBEncoding.__Global.Base64DecodeArray(decoded);
					SBUtils.__Global.ReleaseString(ref decoded);
					// With Decompress false the Base64 data is decoded but not used, and result
					// stays empty.
					if (Decompress)
					{
						using (System.IO.MemoryStream compressedStream = new System.IO.MemoryStream())
						{
							compressedStream.Write(data, 0, (data != null) ? data.Length : 0);
							SBUtils.__Global.ReleaseArray(ref data);
							compressedStream.Position = 0L;
							using (System.IO.MemoryStream decompressedStream = new System.IO.MemoryStream())
							{
								DecompressStream(compressedStream, decompressedStream);
								decompressedStream.Position = 0L;
								string xml = SBXMLSAMLCore.__Global.StreamToStr(decompressedStream);
								if (!IsDetect)
								{
									DoXMLReceived(Request, ref xml);
								}
								result = xml;
							}
						}
					}
					value = parameters.Value("RelayState");
					if (!SBStrUtils.__Global.StringIsEmpty(value))
					{
						signedPart = signedPart + "&RelayState=" + value;
						FRelayState = SBEncoding.__Global.URLDecode(value, false);
						SBUtils.__Global.ReleaseString(ref value);
					}
					// SigAlg is appended to signedPart even when absent, and FSignatureAlg is
					// overwritten even when the value is empty.
					value = parameters.Value("SigAlg");
					signedPart = signedPart + "&SigAlg=" + value;
					FSignatureAlg = SBEncoding.__Global.URLDecode(value, false);
					SBUtils.__Global.ReleaseString(ref value);
					// A SigAlg without a Signature is a format error. With no SigAlg, no check is
					// made and FSigned stays false.
					if (!SBStrUtils.__Global.StringIsEmpty(FSignatureAlg))
					{
						value = parameters.Value("Signature");
						if (!SBStrUtils.__Global.StringIsEmpty(value))
						{
							FSigned = true;
							data = SBEncoding.__Global.Base64DecodeArray(SBEncoding.__Global.URLDecode(value, false));
							SBUtils.__Global.ReleaseString(ref value);
							// The issuer comes from the decoded XML and is handed to the events
							// and to Verify.
							string issuer = __Global.GetRequestIssuer(result);
							bool verify;
							if (FOnRedirectBinderSignatureFound != null)
							{
								verify = FOnRedirectBinderSignatureFound(this, issuer, signedPart, FSignatureAlg, data, FKeyMaterial != null);
							}
							else
							{
								verify = FVerifySignatures;
							}
							if (verify)
							{
								// Setting the property ensures Verify below does not return early;
								// it stays true after Load returns and affects later calls.
								VerifySignatures = true;
								if (FOnRedirectBinderVerify != null)
								{
									// A false answer from the event marks the signature invalid
									// but throws only when FFireSignatureExceptions is set.
									if (!FOnRedirectBinderVerify(this, issuer, signedPart, FSignatureAlg, data))
									{
										FLastValidationResult = TSBPublicKeyVerificationResult.pkvrInvalidSignature;
										if (FFireSignatureExceptions)
										{
											throw new EElSAMLError("Wrong redirect signature");
										}
									}
									else
									{
										FLastValidationResult = TSBPublicKeyVerificationResult.pkvrSuccess;
									}
								}
								else if (!Verify(signedPart, data, issuer) && FFireSignatureExceptions)
								{
									throw new EElSAMLError("Wrong redirect signature");
								}
							}
							SBUtils.__Global.ReleaseArray(ref data);
						}
						else
						{
							throw new EElSAMLError("Wrong redirect data format");
						}
					}
				}
				finally
				{
					object obj = parameters;
					SBUtils.__Global.FreeAndNil(ref obj);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref query);
			}
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLRedirectBinding", "Load", "Result: " + result);
			}
			return result;
		}

		/// <summary>
		/// Signs the UTF-8 bytes of the query text with FKeyMaterial, using the crypto object
		/// chosen from FSignatureAlg; with no key it throws.
		/// </summary>
		internal byte[] Sign(string Input)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLRedirectBinding", "Sign", "Input: " + Input);
			}
			if (FKeyMaterial == null)
			{
				throw new EElSAMLError("No key material set for signing procedure");
			}
			TElPublicKeyCrypto crypto = GetSignatureAlgorithm(FSignatureAlg);
			byte[] signature = null;
			try
			{
				crypto.KeyMaterial = FKeyMaterial;
				byte[] data = SBStrUtils.__Global.StrToUTF8(Input);
				int signatureSize = 0;
				// The first call has no buffer, so it only reports the needed length in
				// signatureSize. The array is then sized, filled by the second call and trimmed to
				// the length actually written.
				crypto.SignDetached(data, 0, (data != null) ? data.Length : 0, ref signature, 0, ref signatureSize);
				SBUtils.__Global.SetLength(ref signature, signatureSize);
				crypto.SignDetached(data, 0, (data != null) ? data.Length : 0, ref signature, 0, ref signatureSize);
				SBUtils.__Global.SetLength(ref signature, signatureSize);
				SBUtils.__Global.ReleaseArray(ref data);
			}
			finally
			{
				object obj = crypto;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLRedirectBinding", "Sign", "Result:");
				SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLRedirectBinding", "Sign", signature, 0, (signature != null) ? signature.Length : 0);
			}
			return signature;
		}

		internal bool Verify(string Input, byte[] Sign, string Issuer)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLRedirectBinding", "Verify", "Input: " + Input);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLRedirectBinding", "Verify", "Sign:");
				SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLRedirectBinding", "Verify", Sign, 0, (Sign != null) ? Sign.Length : 0);
			}
			// Preset so every exit leaves a defined result. When checking is disabled the method
			// returns true while the result stays pkvrFailure.
			FLastValidationResult = TSBPublicKeyVerificationResult.pkvrFailure;
			if (!FVerifySignatures)
			{
				return true;
			}
			TElPublicKeyCrypto crypto = GetSignatureAlgorithm(FSignatureAlg);
			bool result;
			if (crypto != null)
			{
				try
				{
					bool proceed = FOnRedirectBinderBeforeSignatureValidate == null || FOnRedirectBinderBeforeSignatureValidate(this, Issuer, FURL, FSignatureAlg, crypto);
					if (proceed)
					{
						// A key already on the crypto object, such as one set by the before-event,
						// wins over FKeyMaterial. With neither, the result is pkvrKeyNotFound and
						// the method returns false unless the after-event changes it.
						if (FKeyMaterial == null && crypto.KeyMaterial == null)
						{
							FLastValidationResult = TSBPublicKeyVerificationResult.pkvrKeyNotFound;
						}
						else
						{
							if (crypto.KeyMaterial == null)
							{
								crypto.KeyMaterial = FKeyMaterial;
							}
							byte[] data = SBStrUtils.__Global.StrToUTF8(Input);
							FLastValidationResult = crypto.VerifyDetached(data, 0, (data != null) ? data.Length : 0, Sign, 0, (Sign != null) ? Sign.Length : 0);
							SBUtils.__Global.ReleaseArray(ref data);
						}
						if (FOnRedirectBinderAfterSignatureValidate != null)
						{
							FLastValidationResult = FOnRedirectBinderAfterSignatureValidate(this, Issuer, FURL, FSignatureAlg, crypto, FLastValidationResult);
						}
						// Only pkvrSuccess counts as valid.
						result = (FLastValidationResult == TSBPublicKeyVerificationResult.pkvrSuccess);
					}
					else
					{
						FLastValidationResult = TSBPublicKeyVerificationResult.pkvrFailure;
						result = false;
					}
				}
				finally
				{
					object obj = crypto;
					SBUtils.__Global.FreeAndNil(ref obj);
				}
			}
			else
			{
				// A null crypto object arises only when FFireSignatureExceptions is off and
				// FSignatureAlg matches no known URI.
				FLastValidationResult = TSBPublicKeyVerificationResult.pkvrFailure;
				result = false;
			}
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLRedirectBinding", "Verify", "Result: " + SBUtils.__Global.SBBoolToStr(result));
			}
			return result;
		}

		/// <summary>
		/// Matches the current FSignatureAlg against the known URIs and returns a new DSA or RSA
		/// crypto object carrying the hash constant paired with that URI; the caller frees it. An
		/// unknown URI throws when FFireSignatureExceptions is set, otherwise returns null.
		/// </summary>
		internal TElPublicKeyCrypto GetSignatureAlgorithm(string Alg)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLRedirectBinding", "GetSignatureAlgorithm", "Alg: " + Alg);
			}
			// This initial value is never applied, since a URI that matches nothing also leaves
			// crypto null.
			int hashAlgorithm = 32767;
			TElPublicKeyCrypto crypto = null;
			if (SBStrUtils.__Global.StringEquals(FSignatureAlg, "http://www.w3.org/2000/09/xmldsig#dsa-sha1"))
			{
				hashAlgorithm = 28929;
			}
			else if (SBStrUtils.__Global.StringEquals(FSignatureAlg, "http://www.w3.org/2009/xmldsig11#dsa-sha256"))
			{
				hashAlgorithm = 28932;
			}
			else if (SBStrUtils.__Global.StringEquals(FSignatureAlg, "http://www.w3.org/2000/09/xmldsig#rsa-sha1"))
			{
				hashAlgorithm = 28929;
			}
			else if (SBStrUtils.__Global.StringEquals(FSignatureAlg, "http://www.w3.org/2007/05/xmldsig-more#rsa-sha224"))
			{
				hashAlgorithm = 28935;
			}
			else if (SBStrUtils.__Global.StringEquals(FSignatureAlg, "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256"))
			{
				hashAlgorithm = 28932;
			}
			else if (SBStrUtils.__Global.StringEquals(FSignatureAlg, "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384"))
			{
				hashAlgorithm = 28933;
			}
			else if (SBStrUtils.__Global.StringEquals(FSignatureAlg, "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512"))
			{
				hashAlgorithm = 28934;
			}
			else if (SBStrUtils.__Global.StringEquals(FSignatureAlg, "http://www.w3.org/2001/04/xmldsig-more#rsa-ripemd160"))
			{
				hashAlgorithm = 28937;
			}
			else if (SBStrUtils.__Global.StringEquals(FSignatureAlg, "http://www.w3.org/2007/05/xmldsig-more#rsa-whirlpool"))
			{
				hashAlgorithm = 28941;
			}
			else if (FFireSignatureExceptions)
			{
				throw new EElSAMLError("Unknown signing algorithm");
			}
			// The second chain covers the same URIs as the first, so every URI given a hash
			// constant also gets a crypto object.
			if (SBStrUtils.__Global.StringEquals(FSignatureAlg, "http://www.w3.org/2000/09/xmldsig#dsa-sha1") || SBStrUtils.__Global.StringEquals(FSignatureAlg, "http://www.w3.org/2009/xmldsig11#dsa-sha256"))
			{
				crypto = new TElDSAPublicKeyCrypto();
			}
			else if (SBStrUtils.__Global.StringEquals(FSignatureAlg, "http://www.w3.org/2000/09/xmldsig#rsa-sha1") || SBStrUtils.__Global.StringEquals(FSignatureAlg, "http://www.w3.org/2007/05/xmldsig-more#rsa-sha224") || SBStrUtils.__Global.StringEquals(FSignatureAlg, "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256") || SBStrUtils.__Global.StringEquals(FSignatureAlg, "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384") || SBStrUtils.__Global.StringEquals(FSignatureAlg, "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512") || SBStrUtils.__Global.StringEquals(FSignatureAlg, "http://www.w3.org/2001/04/xmldsig-more#rsa-ripemd160") || SBStrUtils.__Global.StringEquals(FSignatureAlg, "http://www.w3.org/2007/05/xmldsig-more#rsa-whirlpool"))
			{
				crypto = new TElRSAPublicKeyCrypto();
			}
			else if (FFireSignatureExceptions)
			{
				throw new EElSAMLError("Unknown signing algorithm");
			}
			if (crypto != null)
			{
				crypto.HashAlgorithm = hashAlgorithm;
			}
			return crypto;
		}

		/// <summary>
		/// Values longer than 80 characters are rejected. Null and empty are accepted and mean no
		/// RelayState parameter is sent.
		/// </summary>
		internal void SetRelayState(string Value)
		{
			if (((Value != null) ? Value.Length : 0) > 80)
			{
				throw new EElSAMLError("Relay state must not exceed 80 bytes");
			}
			FRelayState = Value;
		}

		/// <summary>
		/// Assigning the same object again returns early without recomputing FSignatureAlg. For
		/// example, FHashAlgorithm 28933 with an RSA key gives the rsa-sha384 URI, and an unlisted
		/// value gives rsa-sha256. With a DSA key, 28929 gives dsa-sha1 and anything else
		/// dsa-sha256. Null and other key types leave FSignatureAlg unchanged.
		/// </summary>
		internal void SetKeyMaterial(TElPublicKeyMaterial Value)
		{
			if (Value == FKeyMaterial)
			{
				return;
			}
			FKeyMaterial = Value;
			if (Value is TElRSAKeyMaterial)
			{
				switch (FHashAlgorithm)
				{
				case 28932:
					FSignatureAlg = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
					break;
				case 28935:
					FSignatureAlg = "http://www.w3.org/2007/05/xmldsig-more#rsa-sha224";
					break;
				case 28933:
					FSignatureAlg = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384";
					break;
				case 28934:
					FSignatureAlg = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512";
					break;
				case 28937:
					FSignatureAlg = "http://www.w3.org/2001/04/xmldsig-more#rsa-ripemd160";
					break;
				case 28941:
					FSignatureAlg = "http://www.w3.org/2007/05/xmldsig-more#rsa-whirlpool";
					break;
				case 28929:
					FSignatureAlg = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
					break;
				default:
					FSignatureAlg = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
					break;
				}
			}
			else if (Value is TElDSAKeyMaterial)
			{
				if (FHashAlgorithm == 28929)
				{
					FSignatureAlg = "http://www.w3.org/2000/09/xmldsig#dsa-sha1";
				}
				else
				{
					FSignatureAlg = "http://www.w3.org/2009/xmldsig11#dsa-sha256";
				}
			}
		}

		/// <summary>
		/// By default signatures are checked, failures throw, and saving signs only when the
		/// document already carries a signature.
		/// </summary>
		public TElSAMLRedirectBinding()
		{
			FURL = SBStrUtils.__Global.EmptyString;
			FEncoding = "urn:oasis:names:tc:SAML:2.0:bindings:URL-Encoding:DEFLATE";
			FRelayState = SBStrUtils.__Global.EmptyString;
			FSignatureAlg = "http://www.w3.org/2000/09/xmldsig#dsa-sha1";
			FHashAlgorithm = 28932;
			FForceSign = false;
			FVerifySignatures = true;
			FFireSignatureExceptions = true;
			FLastValidationResult = TSBPublicKeyVerificationResult.pkvrFailure;
			FSigned = false;
		}

		/// <summary>
		/// Only the string fields are released; key material is not freed here and stays with
		/// whoever supplied it.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FURL);
			SBUtils.__Global.ReleaseString(ref FEncoding);
			SBUtils.__Global.ReleaseString(ref FRelayState);
			SBUtils.__Global.ReleaseString(ref FSignatureAlg);
		}

		/// <summary>
		/// Tries SAMLRequest, then SAMLResponse, then an artifact; the first that loads decides the
		/// result. Proto gets the root element's local name for a request or response and stays
		/// empty otherwise.
		/// </summary>
		public static TSBSAMLDataType Detect(string Buf, out string Proto)
		{
			string text = null;
			byte[] data;
			TSBSAMLDataType result = TSBSAMLDataType.sdtNone;
			Proto = SBStrUtils.__Global.EmptyString;
			TElSAMLRedirectBinding binding = new TElSAMLRedirectBinding();
			try
			{
				// No signatures are checked while probing. Each attempt's exception is logged and
				// swallowed so the next form can be tried.
				binding.VerifySignatures = false;
				try
				{
					text = binding.Load(Buf, "SAMLRequest", true, true, true);
					result = TSBSAMLDataType.sdtRequest;
				}
				catch (Exception ex)
				{
					if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper().WriteException(TSBDumperDetailLevel.ddlDebug, "", "SAMLCommon", "SBXMLSAMLBind", "TElSAMLRedirectBinding", "Detect", ex);
					}
				}
				if (result == TSBSAMLDataType.sdtNone)
				{
					try
					{
						text = binding.Load(Buf, "SAMLResponse", true, false, true);
						result = TSBSAMLDataType.sdtResponse;
					}
					catch (Exception ex)
					{
						if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
						{
							SBDumper.__Global.Dumper().WriteException(TSBDumperDetailLevel.ddlDebug, "", "SAMLCommon", "SBXMLSAMLBind", "TElSAMLRedirectBinding", "Detect", ex);
						}
					}
				}
				if (result == TSBSAMLDataType.sdtNone)
				{
					try
					{
						data = binding.LoadArtifact(Buf);
						SBUtils.__Global.ReleaseArray(ref data);
						result = TSBSAMLDataType.sdtArtifact;
					}
					catch (Exception ex)
					{
						if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
						{
							SBDumper.__Global.Dumper().WriteException(TSBDumperDetailLevel.ddlDebug, "", "SAMLCommon", "SBXMLSAMLBind", "TElSAMLRedirectBinding", "Detect", ex);
						}
					}
				}
				// If ParseElementFromXMLString throws, the text is loaded again through
				// LoadFromStream; an exception from that fallback leaves Detect.
				if (((text != null) ? text.Length : 0) > 0 && (result == TSBSAMLDataType.sdtRequest || result == TSBSAMLDataType.sdtResponse))
				{
					TElXMLDOMDocument document = new TElXMLDOMDocument();
					try
					{
						TElXMLDOMElement element;
						try
						{
							element = SBXMLUtils.__Global.ParseElementFromXMLString(text, document);
						}
						catch (Exception ex)
						{
							if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
							{
								SBDumper.__Global.Dumper().WriteException(TSBDumperDetailLevel.ddlDebug, "", "SAMLCommon", "SBXMLSAMLBind", "TElSAMLRedirectBinding", "Detect", ex);
							}
							using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
							{
								data = SBUtils.__Global.BytesOfString(text);
								memoryStream.Write(data, 0, (data != null) ? data.Length : 0);
								memoryStream.Position = 0L;
								SBUtils.__Global.ReleaseArray(ref data);
								document.LoadFromStream(memoryStream);
								element = document.DocumentElement;
							}
						}
						if (element != null)
						{
							Proto = element.LocalName;
						}
					}
					finally
					{
						object obj = document;
						SBUtils.__Global.FreeAndNil(ref obj);
					}
				}
			}
			finally
			{
				object obj2 = binding;
				SBUtils.__Global.FreeAndNil(ref obj2);
				SBUtils.__Global.ReleaseString(ref text);
			}
			return result;
		}

		public override string GetName()
		{
			return "Redirect";
		}

		public override string SaveRequest(TElXMLDOMDocument Doc)
		{
			return Save(Doc, "SAMLRequest", true);
		}

		public override string SaveResponse(TElXMLDOMDocument Doc)
		{
			return Save(Doc, "SAMLResponse", false);
		}

		/// <summary>
		/// The artifact bytes become a string through StringOfBytes and are URL-encoded; nothing is
		/// signed. LoadArtifact reverses this.
		/// </summary>
		public override string SaveArtifact(byte[] Artifact)
		{
			string text = FURL + "?SAMLart=" + SBEncoding.__Global.URLEncode(SBUtils.__Global.StringOfBytes(Artifact));
			string relayState = FRelayState;
			if (((relayState != null) ? relayState.Length : 0) > 0)
			{
				text = text + "&RelayState=" + SBEncoding.__Global.URLEncode(FRelayState);
			}
			return text;
		}

		public override string LoadRequest(string Request)
		{
			return Load(Request, "SAMLRequest", true, true, false);
		}

		public override string LoadResponse(string Response)
		{
			return Load(Response, "SAMLResponse", true, false, false);
		}

		/// <summary>
		/// Requires exactly one '?'. Overwrites FURL, returns the bytes of the URL-decoded SAMLart
		/// value, and updates FRelayState only when one is present.
		/// </summary>
		public override byte[] LoadArtifact(string Artifact)
		{
			string[] parts = SBStrUtils.__Global.StringSplit(Artifact, '?');
			if (((parts != null) ? parts.Length : 0) != 2)
			{
				throw new EElSAMLError("Wrong redirect data format");
			}
			FURL = parts[0];
			string query = parts[1];
			byte[] result;
			TElStringList parameters = new TElStringList();
			try
			{
				__Global.ParseHTTPParameters(query, parameters);
				string value = parameters.Value("SAMLart");
				if (SBStrUtils.__Global.StringIsEmpty(value))
				{
					throw new EElSAMLError("Wrong redirect data format");
				}
				result = SBUtils.__Global.BytesOfString(SBEncoding.__Global.URLDecode(value, false));
				SBUtils.__Global.ReleaseString(ref value);
				value = parameters.Value("RelayState");
				if (!SBStrUtils.__Global.StringIsEmpty(value))
				{
					FRelayState = SBEncoding.__Global.URLDecode(value, false);
					SBUtils.__Global.ReleaseString(ref value);
				}
			}
			finally
			{
				object obj = parameters;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
			SBUtils.__Global.ReleaseString(ref query);
			return result;
		}

		public string URL
		{
			get { return FURL; }
			set { FURL = value; }
		}

		public string Encoding
		{
			get { return FEncoding; }
			set { FEncoding = value; }
		}

		/// <summary>
		/// Goes through SetRelayState so the 80-character limit applies.
		/// </summary>
		public string RelayState
		{
			get { return FRelayState; }
			set { SetRelayState(value); }
		}

		/// <summary>
		/// Set without checking; an unknown URI is caught only later by GetSignatureAlgorithm.
		/// </summary>
		public string SignatureAlg
		{
			get { return FSignatureAlg; }
			set { FSignatureAlg = value; }
		}

		public bool ForceSign
		{
			get { return FForceSign; }
			set { FForceSign = value; }
		}

		/// <summary>
		/// Goes through SetKeyMaterial, which may overwrite SignatureAlg, so an explicit
		/// SignatureAlg must be set after the key.
		/// </summary>
		public TElPublicKeyMaterial KeyMaterial
		{
			get { return FKeyMaterial; }
			set { SetKeyMaterial(value); }
		}

		public bool VerifySignatures
		{
			get { return FVerifySignatures; }
			set { FVerifySignatures = value; }
		}

		/// <summary>
		/// Affects only the next assignment of a different key material.
		/// </summary>
		public int HashAlgorithm
		{
			get { return FHashAlgorithm; }
			set { FHashAlgorithm = value; }
		}

		public bool FireSignatureExceptions
		{
			get { return FFireSignatureExceptions; }
			set { FFireSignatureExceptions = value; }
		}

		public TSBPublicKeyVerificationResult LastValidationResult
		{
			get { return FLastValidationResult; }
		}

		public bool Signed
		{
			get { return FSigned; }
		}

		/// <summary>
		/// Handlers are combined into one multicast delegate; invoking it returns the last
		/// handler's value. The same holds for the other events below.
		/// </summary>
		public event TSBSAMLRedirectBinderSign OnRedirectBinderSign
		{
			add { FOnRedirectBinderSign = Delegate.Combine(FOnRedirectBinderSign, value) as TSBSAMLRedirectBinderSign; }
			remove { FOnRedirectBinderSign = Delegate.Remove(FOnRedirectBinderSign, value) as TSBSAMLRedirectBinderSign; }
		}

		public event TSBSAMLRedirectBinderVerify OnRedirectBinderVerify
		{
			add { FOnRedirectBinderVerify = Delegate.Combine(FOnRedirectBinderVerify, value) as TSBSAMLRedirectBinderVerify; }
			remove { FOnRedirectBinderVerify = Delegate.Remove(FOnRedirectBinderVerify, value) as TSBSAMLRedirectBinderVerify; }
		}

		public event TSBSAMLRedirectBinderSignatureFound OnRedirectBinderSignatureFound
		{
			add { FOnRedirectBinderSignatureFound = Delegate.Combine(FOnRedirectBinderSignatureFound, value) as TSBSAMLRedirectBinderSignatureFound; }
			remove { FOnRedirectBinderSignatureFound = Delegate.Remove(FOnRedirectBinderSignatureFound, value) as TSBSAMLRedirectBinderSignatureFound; }
		}

		public event TSBSAMLRedirectBinderBeforeSignatureValidate OnRedirectBinderBeforeSignatureValidate
		{
			add { FOnRedirectBinderBeforeSignatureValidate = Delegate.Combine(FOnRedirectBinderBeforeSignatureValidate, value) as TSBSAMLRedirectBinderBeforeSignatureValidate; }
			remove { FOnRedirectBinderBeforeSignatureValidate = Delegate.Remove(FOnRedirectBinderBeforeSignatureValidate, value) as TSBSAMLRedirectBinderBeforeSignatureValidate; }
		}

		public event TSBSAMLRedirectBinderAfterSignatureValidate OnRedirectBinderAfterSignatureValidate
		{
			add { FOnRedirectBinderAfterSignatureValidate = Delegate.Combine(FOnRedirectBinderAfterSignatureValidate, value) as TSBSAMLRedirectBinderAfterSignatureValidate; }
			remove { FOnRedirectBinderAfterSignatureValidate = Delegate.Remove(FOnRedirectBinderAfterSignatureValidate, value) as TSBSAMLRedirectBinderAfterSignatureValidate; }
		}
	}
}
