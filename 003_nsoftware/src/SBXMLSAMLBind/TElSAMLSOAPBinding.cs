/*
 * Wraps SAML messages in SOAP envelopes and unwraps them. Save serializes the document's root and
 * lets DoXMLPrepared rewrite it. It then copies the root into the body of a new envelope of the
 * configured Version and lets OnBeforeEnvelope adjust the message before the envelope is
 * serialized. Load parses the envelope text and returns the XML inside its body after
 * DoXMLReceived. Detect guesses request or response from the name of the single body entry.
 */
namespace SBXMLSAMLBind {
    using System;
    using System.IO;
    using SBBaseClasses;
    using SBXMLCore;
    using SBXMLSOAP;
    using SBXMLSAMLCore;
    using SBUtils;
    using SBDumper;
    using SBStrUtils;
    using SBStreams;

	public class TElSAMLSOAPBinding : TElSAMLBinding {
	
		/// <summary>
		/// SOAP version handed to CreateEnvelope; the constructor sets 1.
		/// </summary>
		internal short FVersion;
		internal TSBSAMLBeforeSOAPEnvelope FOnBeforeEnvelope;

		internal string Save(TElXMLDOMDocument Doc, bool Request) {
			string Result;
			TElXMLSOAPMessage SOAPMsg = new TElXMLSOAPMessage(null);
			try {
				string data;
				data = Doc.DocumentElement.GetOuterXMLCanonical(0);
				string data2 = data;
				DoXMLPrepared(Request, Doc.DocumentElement.LocalName, ref  data2);
				// Doc is reloaded only when the hook changed the text, so the envelope receives
				// the altered message; the reload is done on the caller's own Doc.
				if (!SBStrUtils.__Global.StringEquals(data2, data)) {
					MemoryStream Mem = new MemoryStream();
					try {
						byte[] buf = SBUtils.__Global.BytesOfString(data2);
						SBStreams.__Global.StreamWrite(Mem, buf);
						SBStreams.__Global.StreamSetPosition(Mem, 0);
						Doc.LoadFromStream(Mem);
					}
					finally {
						object obj = (object)Mem;
						SBUtils.__Global.FreeAndNil(ref  obj);
						Mem = (MemoryStream)obj;
					}
				}
				SBUtils.__Global.ReleaseString(ref  data2);
				SBUtils.__Global.ReleaseString(ref  data);
				TElXMLDOMDocument SoapDoc = new TElXMLDOMDocument();
				try {
					SOAPMsg.CreateEnvelope(SoapDoc, FVersion);
					SOAPMsg.Envelope.CreateHeader();
					SOAPMsg.Envelope.CreateBody();
					// The root is deep-cloned into the envelope's owning document before it is
					// appended to the body.
					TElXMLDOMElement el = Doc.DocumentElement.CloneNode(true, SOAPMsg.Envelope.Body.XMLElement.OwnerDocument) as TElXMLDOMElement;
					SOAPMsg.Envelope.Body.XMLElement.AppendChild(el);
					// The handler sees the complete envelope and can add headers or change the
					// body before serialization.
					if (FOnBeforeEnvelope != null) {
						FOnBeforeEnvelope(this, SOAPMsg);
					}
					Result = SOAPMsg.Envelope.XMLElement.GetOuterXMLCanonical(1);
				}
				finally {
					object obj = (object)SoapDoc;
					SBUtils.__Global.FreeAndNil(ref  obj);
					SoapDoc = (TElXMLDOMDocument)obj;
				}
			}
			finally {
				object obj = (object)SOAPMsg;
				SBUtils.__Global.FreeAndNil(ref  obj);
				SOAPMsg = (TElXMLSOAPMessage)obj;
			}
			return Result;
		}

		internal string Load(string Value, bool Request) {
			string Result;
			TElXMLDOMDocument Doc = new TElXMLDOMDocument();
			try {
				TElXMLDOMElement el;
				// String parsing is tried first. If it fails, the text is turned into bytes and
				// loaded as a stream instead, and an error at that point propagates to the caller.
				try {
					el = SBXMLUtils.__Global.ParseElementFromXMLString(Value, Doc);
				}
				catch (Exception E) {
					if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) {
						SBDumper.__Global.Dumper().WriteException(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", 
							"TElSAMLSOAPBinding", "LoadRequest", E);
					}
					MemoryStream Mem = new MemoryStream();
					try {
						byte[] buf = SBUtils.__Global.BytesOfString(Value);
						Mem.Write(buf, 0, buf != null ? buf.Length : 0);
						Mem.Position = 0;
						SBUtils.__Global.ReleaseArray(ref  buf);
						Doc.LoadFromStream(Mem);
						el = Doc.DocumentElement;
					}
					finally {
						object obj = (object)Mem;
						SBUtils.__Global.FreeAndNil(ref  obj);
						Mem = (MemoryStream)obj;
					}
				}
				TElXMLSOAPMessage SMsg = new TElXMLSOAPMessage(null);
				try {
					SMsg.LoadFromXML(el);
					// InnerXML of Body joins all of its children, so an envelope with several
					// entries returns them together as one string.
					Result = SMsg.Envelope.Body.XMLElement.InnerXML;
				}
				finally {
					object obj = (object)SMsg;
					SBUtils.__Global.FreeAndNil(ref  obj);
					SMsg = (TElXMLSOAPMessage)obj;
				}
				DoXMLReceived(Request, ref  Result);
			}
			finally {
				object obj = (object)Doc;
				SBUtils.__Global.FreeAndNil(ref  obj);
				Doc = (TElXMLDOMDocument)obj;
			}
			return Result;
		}

		public TElSAMLSOAPBinding() : base() {
			FVersion = 1;
		}

		public override void Destroy() {
			base.Destroy();
		}

		public override string GetName() {
			string result = "SOAP";
			return result;
		}

		public static TSBSAMLDataType Detect(string Buf, out string Proto) {
			TSBSAMLDataType result = TSBSAMLDataType.sdtNone;
			Proto = SBStrUtils.__Global.EmptyString;
			try {
				TElXMLDOMDocument Doc = new TElXMLDOMDocument();
				try {
					TElXMLDOMElement el = SBXMLUtils.__Global.ParseElementFromXMLString(Buf, Doc);
					TElXMLSOAPMessage SMsg = new TElXMLSOAPMessage(null);
					try {
						SMsg.LoadFromXML(el);
						// Only a body with exactly one entry is classified. NodeName keeps any
						// prefix: samlp:ArtifactResolve gives sdtRequest, and
						// samlp:ArtifactResponse gives sdtResponse because Response is tested
						// first.
						if (SMsg.Envelope.Body.EntryCount == 1) {
							Proto = SMsg.Envelope.Body[0].XMLElement.NodeName;
							if (SBStrUtils.__Global.StringIndexOf(Proto, "Response") >= 0) {
								result = TSBSAMLDataType.sdtResponse;
							}
							else {
								if (SBStrUtils.__Global.StringIndexOf(Proto, "Request") >= 0 || SBStrUtils.__Global.StringIndexOf(Proto, "Resolve") >= 0) {
									result = TSBSAMLDataType.sdtRequest;
								}
							}
						}
					}
					finally {
						object obj = (object)SMsg;
						SBUtils.__Global.FreeAndNil(ref  obj);
						SMsg = (TElXMLSOAPMessage)obj;
					}
				}
				finally {
					object obj = (object)Doc;
					SBUtils.__Global.FreeAndNil(ref  obj);
					Doc = (TElXMLDOMDocument)obj;
				}
			}
			catch (Exception E) {
				if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone) {
					SBDumper.__Global.Dumper().WriteException(TSBDumperDetailLevel.ddlDebug, "", "SAMLCommon", "SBXMLSAMLBind", 
						"TElSAMLSOAPBinding", "Detect", E);
				}
			}
			return result;
		}

		public override string SaveRequest(TElXMLDOMDocument Doc) {
			string result = Save(Doc, true);
			return result;
		}

		public override string SaveResponse(TElXMLDOMDocument Doc) {
			string result = Save(Doc, false);
			return result;
		}

		public override string LoadRequest(string Request) {
			string result = Load(Request, true);
			return result;
		}

		public override string LoadResponse(string Response) {
			string result = Load(Response, false);
			return result;
		}

		public short Version {
			get { return FVersion; }
			set { FVersion = value; }
		}

		public event TSBSAMLBeforeSOAPEnvelope OnBeforeEnvelope {
			add { FOnBeforeEnvelope += value; }
			remove { FOnBeforeEnvelope -= value; }
		}
	}
}
