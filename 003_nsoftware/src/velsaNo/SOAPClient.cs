/*
 * Sends a SOAP request through p and interprets the reply. SendMessage and
 * SendMessageWithAttachments each clear the previous reply with ResetReply, write the request body
 * into a memory stream with PrepareMessage, and set the content type with UpdateContentType. They
 * then post and hand the answer to ProcessReply. ProcessReply fills outputBytes, xmlDocument,
 * bodyElement, responseType and the faults list, which the getters and GetFaultProperty read.
 * Input, output and attachment data each come from a file name, a stream or a byte array set
 * beforehand, and the config names handled by EQ and S carry the less common settings.
 */
using System;
using System.Collections;
using System.IO;
using SBHTTPSCommon;
namespace velsaNo
{
	[aU("SOAPClient", 925, "")]
	public class SOAPClient : bd
	{
		/// <summary>
		/// Creates SOAPClient objects in p. xT hands out the single static Instance, and EQ and S
		/// use it to convert config values.
		/// </summary>
		public class Factory : bd.eU
		{
			internal static readonly Factory Instance;
			public Factory(){}
			public override Type xH()
			{
				return typeof(SOAPClient);
			}

			static Factory()
			{
				Instance = new Factory();
			}

			public override Object p(Object owner, Object context)
			{
				return new SOAPClient(owner, context);
			}

			public override void xd()
			{
				base.xd();
			}

			public override void xS()
			{
				base.xS();
			}
		}

		/// <summary>
		/// faults must exist before Initialize runs, because Initialize calls ClearFaults, which
		/// walks that list. xmlDocument is set to null first, so Initialize passes null to aT.j.
		/// </summary>
		public SOAPClient(Object owner, Object context) : base (owner, context)
		{
			xmlDocument = null;
			bodyElement = null;
			faults = new ArrayList();
			Initialize();
		}
		string inputFile;
		string outputFile;
		string attachmentFile;
		string outputAttachmentFile;
		Stream inputStream;
		Stream outputStream;
		Stream attachmentStream;
		Stream outputAttachmentStream;
		byte[] inputBytes;
		byte[] outputBytes;
		byte[] attachmentBytes;
		byte[] outputAttachmentBytes;
		string encoding;
		string contentType;
		string soapAction;
		/// <summary>
		/// 0 means no version is chosen. PrepareMessage then adopts the version of a SOAP input,
		/// and UpdateContentType treats 0 like version 2.
		/// </summary>
		int soapVersion;
		bool useSOAPAction;
		bool skipInputProcessing;
		bool skipOutputParsing;
		string bodyNodeName;
		string bodyNamespace;
		string soapPrefix;
		string relatedStartInfo;
		string relatedType;
		string attachmentFilename;
		string attachmentContentDescription;
		string attachmentContentId;
		string attachmentContentType;
		/// <summary>
		/// Shows how far reply handling got: 0 after a reset, 1 once the reply bytes are stored, 2
		/// once they load as XML, and 3 once they load as a SOAP message.
		/// </summary>
		int responseType;
		SBXMLCore.TElXMLDOMDocument xmlDocument;
		SBXMLCore.TElXMLDOMElement bodyElement;
		/// <summary>
		/// Holds the TElXMLSOAPFault objects read from a fault reply. Index 0 backs the FaultCode,
		/// FaultString, FaultActor and FaultDetail getters.
		/// </summary>
		ArrayList faults;
		/// <summary>
		/// Returns every setting and every reply field to its default. The constructor calls it,
		/// and so does xN after the base reset.
		/// </summary>
		private void Initialize()
		{
			inputFile = "";
			outputFile = "";
			attachmentFile = "";
			outputAttachmentFile = "";
			inputStream = null;
			outputStream = null;
			attachmentStream = null;
			outputAttachmentStream = null;
			inputBytes = aT.P();
			outputBytes = aT.P();
			attachmentBytes = aT.P();
			outputAttachmentBytes = aT.P();
			encoding = "utf-8";
			contentType = "";
			soapAction = "";
			soapVersion = 0;
			useSOAPAction = true;
			skipInputProcessing = false;
			skipOutputParsing = false;
			bodyNodeName = "";
			bodyNamespace = "";
			soapPrefix = "";
			relatedStartInfo = "";
			relatedType = "";
			attachmentFilename = "";
			attachmentContentDescription = "";
			attachmentContentId = "";
			attachmentContentType = "";
			responseType = 0;
			ClearFaults();
			object t = xmlDocument;
			aT.j(ref t);
			xmlDocument = (SBXMLCore.TElXMLDOMDocument)t;
			bodyElement = null;
		}
		/// <summary>
		/// Clears only reply state before a send, so input settings and an adopted soapVersion
		/// carry over between calls.
		/// </summary>
		private void ResetReply()
		{
			ClearFaults();
			object t = xmlDocument;
			aT.j(ref t);
			xmlDocument = (SBXMLCore.TElXMLDOMDocument)t;
			bodyElement = null;
			responseType = 0;
			outputBytes = aT.P();
			outputAttachmentBytes = aT.P();
		}
		/// <summary>
		/// Each stored fault is passed to aT.j before the list is emptied.
		/// </summary>
		private void ClearFaults()
		{
			for (int i = 0; i < faults.Count; i++)
			{
				SBXMLSOAPClient.TElXMLSOAPFault fault = faults[i] as SBXMLSOAPClient.TElXMLSOAPFault;
				Object temp = fault;
				aT.j(ref temp);
				fault = (SBXMLSOAPClient.TElXMLSOAPFault)temp;
			}
			faults.Clear();
		}
		/// <summary>
		/// Writes the request XML to output. The source is the input file when its name passes the
		/// aT.a check, else inputStream when set, else inputBytes. The first guards reject having
		/// both a file name and a stream.
		/// </summary>
		private void PrepareMessage(Stream output)
		{
			if (!aT.a(inputFile) && inputStream != null)
				aT.Ed(1048578, "Either input filename or input stream should be specified, but not both");
			if (!aT.a(inputFile) && !File.Exists(inputFile))
				aT.Ed(33554433, "The input file does not exist");
			if (!aT.a(outputFile) && outputStream != null)
				aT.Ed(1048578, "Either output filename or output stream should be specified, but not both");
			Stream source;
			if (!aT.a(inputFile))
				source = zq.f(inputFile);
			else if (inputStream == null)
				source = zq.a(inputBytes);
			else
				source = inputStream;
			try
			{
				// With SkipInputProcessing the bytes are copied unchanged, with no check that they
				// are SOAP.
				if (skipInputProcessing)
					SBStreams.__Global.CopyStream(source, output, 0, SBStreams.__Global.StreamSize(source), false);
				else
				{
					SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument();
					SBXMLCore.TElXMLDOMDocument envelopeDocument = null;
					SBXMLSOAP.TElXMLSOAPMessage message = new SBXMLSOAP.TElXMLSOAPMessage((SBBaseClasses.TSBComponentBase)null);
					try
					{
						try
						{
							document.LoadFromStream(source);
						}
						catch (Exception ex)
						{
							zq.Ep(ex, "Failed to load the file");
						}
						bool notSoap = false;
						try
						{
							// A document that loads as SOAP is sent as it is. With soapVersion 0,
							// its version becomes the client's, so the later content type matches
							// it.
							message.LoadFromXML(document);
							if (soapVersion == 0)
							{
								if (message.SOAPVersion == 1)
									soapVersion = 1;
								else if (message.SOAPVersion == 2)
									soapVersion = 2;
							}
						}
						catch (Exception)
						{
							notSoap = true;
						}
						// Non-SOAP input is wrapped in a new envelope. Version 1 is used only when
						// soapVersion is 1, so 0 gives a version 2 envelope. A SOAPPrefix of
						// nonzero length sets the envelope prefix.
						if (notSoap)
						{
							envelopeDocument = new SBXMLCore.TElXMLDOMDocument();
							short version;
							if (soapVersion == 1)
								version = 1;
							else
								version = 2;
							string prefix = soapPrefix;
							int prefixLength;
							if (prefix != null)
								prefixLength = prefix.Length;
							else
							{
								prefixLength = 0;
							}
							if (prefixLength > 0)
								message.CreateEnvelope(envelopeDocument, version, soapPrefix);
							else
								message.CreateEnvelope(envelopeDocument, version);
							message.Envelope.CreateBody();
							message.Envelope.Body.XMLElement.SetAttributeNS(message.Envelope.XMLElement.NamespaceURI, "encodingStyle", @"http://schemas.xmlsoap.org/soap/encoding/");
							SBXMLCore.TElXMLDOMElement bodyContent;
							// If a body node name is set and it differs from the input root's
							// local name or namespace, a new element of that name wraps copies of
							// all the input's top-level nodes. Otherwise the input root itself is
							// copied into the body. Example: input root <a> with BodyNodeName x:op
							// gives a body entry <x:op><a/></x:op>.
							if (!aT.a(bodyNodeName) && (document.DocumentElement.LocalName != SBXMLCore.__Global.XMLGetLocalName(bodyNodeName) || document.DocumentElement.NamespaceURI != bodyNamespace))
							{
								bodyContent = envelopeDocument.CreateElementNS(bodyNamespace, bodyNodeName);
								SBXMLCore.TElXMLDOMNode child = document.FirstChild;
								while (zq.ka(child))
								{
									bodyContent.AppendChild(child.CloneNode(true, envelopeDocument));
									child = child.NextSibling;
								}
							}
							else
								bodyContent = (SBXMLCore.TElXMLDOMElement)document.DocumentElement.CloneNode(true, envelopeDocument);
							message.Envelope.Body.XMLElement.AppendChild(bodyContent);
							// ReloadEntries lets the message object see the element that was
							// appended directly into the body XML.
							message.Envelope.Body.ReloadEntries();
							object oldDocument = document;
							aT.j(ref oldDocument);
							document = (SBXMLCore.TElXMLDOMDocument)oldDocument;
							// From here the envelope document is what gets saved. Setting
							// envelopeDocument to null means the finally block passes it to aT.j
							// only once, through document.
							document = envelopeDocument;
							envelopeDocument = null;
						}
						U(0, "SOAPClient.PrepareMessage.SOAPMessage", message);
						U(0, "SOAPClient.PrepareMessage.XMLDocument", document);
						// Saved in the configured encoding, which defaults to utf-8.
						document.SaveToStream(output, 0, encoding);
					}
					finally
					{
						object messageTemp = message;
						aT.j(ref messageTemp);
						message = (SBXMLSOAP.TElXMLSOAPMessage)messageTemp;
						object documentTemp = document;
						aT.j(ref documentTemp);
						document = (SBXMLCore.TElXMLDOMDocument)documentTemp;
						object envelopeTemp = envelopeDocument;
						aT.j(ref envelopeTemp);
						envelopeDocument = (SBXMLCore.TElXMLDOMDocument)envelopeTemp;
					}
				}
			}
			finally
			{
				// A stream the caller set as inputStream is not passed to aT.j. Only the sources
				// made here from the file or the bytes are.
				if (source != inputStream)
				{
					object sourceTemp = source;
					aT.j(ref sourceTemp);
					source = (Stream)sourceTemp;
				}
			}
			// Rewinds the stream so the post reads the request from its start.
			output.Position = 0;
		}
		/// <summary>
		/// Version 1 uses text/xml and, with UseSOAPAction, a SOAPAction header. Any other value,
		/// including 0, uses application/soap+xml and puts the action inside the content type.
		/// Example: version 2, encoding utf-8 and action urn:a give application/soap+xml;
		/// charset=utf-8; action="urn:a". A caller's ContentType replaces only the media type.
		/// </summary>
		private void UpdateContentType()
		{
			string value;
			if (soapVersion == 1)
			{
				if (!aT.a(contentType))
					value = contentType;
				else
					value = "text/xml";
				if (!aT.a(encoding))
					value = value + "; charset=" + encoding;
				p.RequestParameters.ContentType = value;
				if (useSOAPAction)
					TElHTTPUtils.SetHeaderByName(p.RequestParameters.CustomHeaders, "SOAPAction", soapAction);
			}
			else
			{
				if (!aT.a(contentType))
					value = contentType;
				else
					value = "application/soap+xml";
				if (!aT.a(encoding))
					value = value + "; charset=" + encoding;
				if (useSOAPAction)
					value = value + "; action=\"" + soapAction + "\"";
				p.RequestParameters.ContentType = value;
			}
		}
		/// <summary>
		/// Stores the reply and reads faults and the body from it. A status from 500 to 599 marks
		/// the call failed even when the body holds no fault. A 2xx reply fails only when its first
		/// body entry is a Fault.
		/// </summary>
		private void ProcessReply()
		{
			bool failed = false;
			TElHTTPMultipartReaderList parts = null;
			bool multipart = p.IsResponseMultipart;
			Stream reply;
			if (multipart)
			{
				try
				{
					parts = p.MultipartResponse;
					// Only a flat multipart reply with at least one part is handled. When it is
					// rejected, the raw reply is still stored into outputBytes before the error is
					// rethrown.
					if (parts.Count < 1 || parts.get_ValuesByIndex(0).IsMultipart)
						throw new EElHTTPSContentError("This format is not supported. Please use MultipartResponse property instead.");
				}
				catch (Exception)
				{
					outputBytes = zq.a(p.OutputStream, outputFile, outputStream, A);
					throw;
				}
				// The first part is taken as the SOAP envelope, and the later parts as
				// attachments.
				reply = zq.a(parts.get_ValuesByIndex(0).Content);
			}
			else
				reply = p.OutputStream;
			try
			{
				outputBytes = zq.a(reply, outputFile, outputStream, A);
				if (multipart)
				{
					// For each attachment, AttachmentFilename is set and the event fires before
					// the output attachment file or stream is read, so a handler can redirect each
					// part. outputAttachmentBytes keeps only the last part's result.
					for (int index = 1; index < parts.Count; index++)
					{
						attachmentFilename = parts.get_ValuesByIndex(index).FileName;
						DoBeforeReceiveAttachment();
						outputAttachmentBytes = zq.q(parts.get_ValuesByIndex(index).Content, outputAttachmentFile, outputAttachmentStream, A);
					}
				}
				int statusCode = p.ServerStatusCode;
				// Example: 302 or 404 raises the unexpected status error, while 503 passes this
				// check and sets failed.
				if (statusCode < 200 || (statusCode > 299 && statusCode < 500) || statusCode > 599)
					aT.T(33554437, "Unexpected HTTP status code: {0}", new object[]{statusCode});
				if (statusCode >= 500)
					failed = true;
				responseType = 1;
				// With SkipOutputParsing the reply is not kept as XML. Replies under 16384 bytes
				// are still parsed to find faults, and any parse error is ignored. Larger replies
				// raise a fault error only for a 5xx status.
				if (skipOutputParsing)
				{
					if (SBStreams.__Global.StreamSize(reply) < 16384)
					{
						try
						{
							SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument();
							try
							{
								reply.Position = 0;
								document.LoadFromStream(reply);
								SBXMLSOAP.TElXMLSOAPMessage message = new SBXMLSOAP.TElXMLSOAPMessage((SBBaseClasses.TSBComponentBase)null);
								try
								{
									message.LoadFromXML(document);
									UpdateSOAPVersion(message);
									if (!failed)
										failed = IsFaultReply(message);
									if (failed)
										ReadFaults(message);
								}
								finally
								{
									object messageTemp = message;
									aT.j(ref messageTemp);
									message = (SBXMLSOAP.TElXMLSOAPMessage)messageTemp;
								}
							}
							finally
							{
								object documentTemp = document;
								aT.j(ref documentTemp);
								document = (SBXMLCore.TElXMLDOMDocument)documentTemp;
							}
						}
						catch (Exception)
						{
						}
					}
					if (failed)
						RaiseFaultError();
					return;
				}
				// A reply that is not XML or not SOAP is no error here. The catch drops
				// xmlDocument and bodyElement, and responseType stays at 1 or 2.
				xmlDocument = new SBXMLCore.TElXMLDOMDocument();
				try
				{
					reply.Position = 0;
					xmlDocument.LoadFromStream(reply);
					responseType = 2;
					U(0, "SOAPClient.ProcessReply.XMLDocument", xmlDocument);
					SBXMLSOAP.TElXMLSOAPMessage message = new SBXMLSOAP.TElXMLSOAPMessage((SBBaseClasses.TSBComponentBase)null);
					try
					{
						message.LoadFromXML(xmlDocument);
						responseType = 3;
						UpdateSOAPVersion(message);
						if (!failed)
							failed = IsFaultReply(message);
						// bodyElement is set only for a non-fault reply, to its first body entry,
						// which the Out getters read.
						if (failed)
							ReadFaults(message);
						else if (message.Envelope.Body.EntryCount > 0)
							bodyElement = message.Envelope.Body[0].XMLElement;
						U(0, "SOAPClient.ProcessReply.SOAPMessage", message);
					}
					finally
					{
						object messageTemp = message;
						aT.j(ref messageTemp);
						message = (SBXMLSOAP.TElXMLSOAPMessage)messageTemp;
					}
				}
				catch (Exception)
				{
					object documentTemp = xmlDocument;
					aT.j(ref documentTemp);
					xmlDocument = (SBXMLCore.TElXMLDOMDocument)documentTemp;
					bodyElement = null;
				}
				// Raised after parsing, so the faults list is already filled when the error
				// reaches the caller.
				if (failed)
					RaiseFaultError();
			}
			finally
			{
				// Only the multipart reply was made here from part content. Otherwise reply is
				// p.OutputStream, which the sending method passes to aT.j.
				if (multipart)
				{
					object replyTemp = reply;
					aT.j(ref replyTemp);
					reply = (Stream)replyTemp;
				}
			}
		}
		private void DoBeforeReceiveAttachment()
		{
			if (dzs != null)
				(dzs as JMq).FireBeforeReceiveAttachment();
		}
		/// <summary>
		/// Returns true when no handler is set, which makes SendMessageWithAttachments add exactly
		/// one attachment. With a handler, the flag array from aT.qg(true) goes to it, and the
		/// result is read back with aT.qm.
		/// </summary>
		private bool DoBeforeSendAttachment()
		{
			bool result = true;
			if (dzs != null)
			{
				bool[] flag = aT.qg(true);
				(dzs as JMq).FireBeforeSendAttachment(flag);
				result = aT.qm(flag);
			}
			return result;
		}
		/// <summary>
		/// Reads Fault config values. FaultCount gives the number of faults. Other names may carry
		/// an index: when aT.s accepts the name, aT.X and aT.h split out the field and the index,
		/// otherwise the index is 0. With no faults stored, any name but FaultCount hits the
		/// out-of-bound error.
		/// </summary>
		private string GetFaultProperty(string name)
		{
			string result = default(string);
			try
			{
				if (aT.EW(name, "FaultCount"))
					return xT().xA((long)faults.Count);
				string fieldName;
				int index;
				if (aT.s(name))
				{
					fieldName = aT.X(name);
					index = aT.h(name);
				}
				else
				{
					fieldName = name;
					index = 0;
				}
				if (index < 0 || index >= faults.Count)
					aT.Ed(1048580, "Property index out of bound");
				SBXMLSOAPClient.TElXMLSOAPFault fault = faults[index] as SBXMLSOAPClient.TElXMLSOAPFault;
				if (aT.EW(fieldName, "FaultXML"))
					result = xT().xA(SBXMLUtils.__Global.StringToXMLString(fault.XMLElement.OuterXML));
				else if (aT.EW(fieldName, "FaultActor"))
					result = xT().xA(SBXMLUtils.__Global.StringToXMLString(fault.FaultActor));
				else if (aT.EW(fieldName, "FaultCode"))
					result = xT().xA(SBXMLUtils.__Global.StringToXMLString(fault.FaultCode));
				else if (aT.EW(fieldName, "FaultDetail"))
					result = xT().xA(SBXMLUtils.__Global.StringToXMLString(fault.Detail));
				else if (aT.EW(fieldName, "FaultString"))
					result = xT().xA(SBXMLUtils.__Global.StringToXMLString(fault.FaultString));
				else
					aT.R("Unknown config property name: " + name);
			}
			catch (aY)
			{
				throw;
			}
			catch (Exception ex)
			{
				zq.f(ex, 1048580, "Invalid value");
			}
			return result;
		}
		/// <summary>
		/// Only a JMq handler is kept, and both attachment events fire only through dzs.
		/// </summary>
		protected override void EO(Object handler, Object context)
		{
			if (handler is JMq)
				dzs = (JMq)handler;
		}
		protected override void ku()
		{
			base.ku();
		}

		public string GetInputFile()
		{
			return inputFile;
		}

		public void SetInputFile(string value)
		{
			inputFile = value;
		}

		public string GetOutputFile()
		{
			return outputFile;
		}

		public void SetOutputFile(string value)
		{
			outputFile = value;
		}

		public string GetAttachmentFile()
		{
			return attachmentFile;
		}

		public void SetAttachmentFile(string value)
		{
			attachmentFile = value;
		}

		public string GetOutputAttachmentFile()
		{
			return outputAttachmentFile;
		}

		public void SetOutputAttachmentFile(string value)
		{
			outputAttachmentFile = value;
		}

		public Stream GetInputStream()
		{
			return inputStream;
		}

		public void SetInputStream(Stream value)
		{
			inputStream = value;
		}

		public Stream GetOutputStream()
		{
			return outputStream;
		}

		public void SetOutputStream(Stream value)
		{
			outputStream = value;
		}

		public Stream GetAttachmentStream()
		{
			return attachmentStream;
		}

		public void SetAttachmentStream(Stream value)
		{
			attachmentStream = value;
		}

		public Stream GetOutputAttachmentStream()
		{
			return outputAttachmentStream;
		}

		public void SetOutputAttachmentStream(Stream value)
		{
			outputAttachmentStream = value;
		}

		public byte[] GetInputBytes()
		{
			return inputBytes;
		}

		public void SetInputBytes(byte[] value)
		{
			inputBytes = aT.qd(value);
		}

		public byte[] GetOutputBytes()
		{
			return outputBytes;
		}

		public byte[] GetAttachmentBytes()
		{
			return attachmentBytes;
		}

		public void SetAttachmentBytes(byte[] value)
		{
			attachmentBytes = aT.qd(value);
		}

		public byte[] GetOutputAttachmentBytes()
		{
			return outputAttachmentBytes;
		}

		public string GetEncoding()
		{
			return encoding;
		}

		public void SetEncoding(string value)
		{
			encoding = value;
		}

		public string GetContentType()
		{
			return contentType;
		}

		public void SetContentType(string value)
		{
			contentType = value;
		}

		public string GetSOAPAction()
		{
			return soapAction;
		}

		public void SetSOAPAction(string value)
		{
			soapAction = value;
		}

		public int GetSOAPVersion()
		{
			return soapVersion;
		}

		/// <summary>
		/// Any value other than 1 or 2 stores 0. For example, 3 becomes 0, so PrepareMessage takes
		/// the version from the input.
		/// </summary>
		public void SetSOAPVersion([ar("SOAPProtocolVersion")] int value)
		{
			if (value == 1 || value == 2)
				soapVersion = value;
			else
				soapVersion = 0;
		}

		public string GetBodyNodeName()
		{
			return bodyNodeName;
		}

		public void SetBodyNodeName(string value)
		{
			bodyNodeName = value;
		}

		public string GetBodyNamespace()
		{
			return bodyNamespace;
		}

		public void SetBodyNamespace(string value)
		{
			bodyNamespace = value;
		}

		/// <summary>
		/// The Out getters return empty text unless a SOAP reply left both bodyElement and
		/// xmlDocument set.
		/// </summary>
		public string GetBodyNodeNameOut()
		{
			if (zq.ka(bodyElement) && zq.ka(xmlDocument))
				return SBXMLUtils.__Global.XMLStringToString(bodyElement.LocalName);
			return "";
		}

		public string GetBodyNamespaceOut()
		{
			if (zq.ka(bodyElement) && zq.ka(xmlDocument))
				return SBXMLUtils.__Global.XMLStringToString(bodyElement.NamespaceURI);
			return "";
		}

		public string GetBodyOuterXMLOut()
		{
			if (zq.ka(bodyElement) && zq.ka(xmlDocument))
				return SBXMLUtils.__Global.XMLStringToString(bodyElement.OuterXML);
			return "";
		}

		public string GetBodyTextContentOut()
		{
			if (zq.ka(bodyElement) && zq.ka(xmlDocument))
				return SBXMLUtils.__Global.XMLStringToString(bodyElement.TextContent);
			return "";
		}

		public int GetResponseType()
		{
			return responseType;
		}

		/// <summary>
		/// The fault getters read only the first stored fault and return empty text when there is
		/// none.
		/// </summary>
		public string GetFaultActor()
		{
			if (faults.Count > 0)
				return (faults[0] as SBXMLSOAPClient.TElXMLSOAPFault).FaultActor;
			return "";
		}

		public string GetFaultCode()
		{
			if (faults.Count > 0)
				return (faults[0] as SBXMLSOAPClient.TElXMLSOAPFault).FaultCode;
			return "";
		}

		public string GetFaultDetail()
		{
			if (faults.Count > 0)
				return (faults[0] as SBXMLSOAPClient.TElXMLSOAPFault).Detail;
			return "";
		}

		public string GetFaultString()
		{
			if (faults.Count > 0)
				return (faults[0] as SBXMLSOAPClient.TElXMLSOAPFault).FaultString;
			return "";
		}

		/// <summary>
		/// Named settings are matched before the Fault prefix, and unmatched names fall through to
		/// the base class.
		/// </summary>
		protected override string EQ(string name)
		{
			if (aT.EW(name, "UseSOAPAction"))
				return xT().xA(useSOAPAction);
			if (aT.EW(name, "SOAPPrefix"))
				return xT().xA(soapPrefix);
			if (aT.EW(name, "SkipInputProcessing"))
				return xT().xA(skipInputProcessing);
			if (aT.EW(name, "SkipOutputParsing"))
				return xT().xA(skipOutputParsing);
			if (aT.EW(name, "RelatedStartInfo"))
				return xT().xA(relatedStartInfo);
			if (aT.EW(name, "RelatedType"))
				return xT().xA(relatedType);
			if (aT.EW(name, "AttachmentFilename"))
				return xT().xA(attachmentFilename);
			if (aT.EW(name, "AttachmentContentDescription"))
				return xT().xA(attachmentContentDescription);
			if (aT.EW(name, "AttachmentContentId"))
				return xT().xA(attachmentContentId);
			if (aT.EW(name, "AttachmentContentType"))
				return xT().xA(attachmentContentType);
			if (SBStrUtils.__Global.StringStartsWith(name, "Fault", true))
				return GetFaultProperty(name);
			return base.EQ(name);
		}

		/// <summary>
		/// No Fault names are handled here, so fault values can only be read. Other names go to the
		/// base class.
		/// </summary>
		protected override void S(string name, string value)
		{
			if (aT.EW(name, "UseSOAPAction"))
				useSOAPAction = xT().q(value);
			else if (aT.EW(name, "SOAPPrefix"))
				soapPrefix = xT().L(value);
			else if (aT.EW(name, "SkipInputProcessing"))
				skipInputProcessing = xT().q(value);
			else if (aT.EW(name, "SkipOutputParsing"))
				skipOutputParsing = xT().q(value);
			else if (aT.EW(name, "RelatedStartInfo"))
				relatedStartInfo = xT().L(value);
			else if (aT.EW(name, "RelatedType"))
				relatedType = xT().L(value);
			else if (aT.EW(name, "AttachmentFilename"))
				attachmentFilename = xT().L(value);
			else if (aT.EW(name, "AttachmentContentDescription"))
				attachmentContentDescription = xT().L(value);
			else if (aT.EW(name, "AttachmentContentId"))
				attachmentContentId = xT().L(value);
			else if (aT.EW(name, "AttachmentContentType"))
				attachmentContentType = xT().L(value);
			else
				base.S(name, value);
		}

		protected override void xN()
		{
			base.xN();
			Initialize();
		}

		/// <summary>
		/// Reply state is released before the base cleanup runs.
		/// </summary>
		public override void xC()
		{
			ClearFaults();
			object temp = faults;
			aT.j(ref temp);
			faults = (ArrayList)temp;
			temp = xmlDocument;
			aT.j(ref temp);
			xmlDocument = (SBXMLCore.TElXMLDOMDocument)temp;
			bodyElement = null;
			base.xC();
		}

		[ae("SendMessage")]
		public void SendMessage(string url)
		{
			ResetReply();
			if (aT.a(url))
				aT.Ed(1048577, "The URL is empty");
			try
			{
				Stream request = new MemoryStream();
				Stream response;
				try
				{
					PrepareMessage(request);
					kO();
					response = new MemoryStream();
					try
					{
						p.OutputStream = response;
						UpdateContentType();
						U(0, "SOAPClient.BeforeSendMessage.HTTPSClient", p);
						p.Post(url, request, false);
						U(0, "SOAPClient.AfterSendMessage.HTTPSClient", p);
						ProcessReply();
					}
					finally
					{
						kA();
						p.Close(true);
						p.OutputStream = null;
						object responseTemp = response;
						aT.j(ref responseTemp);
						response = (Stream)responseTemp;
					}
				}
				finally
				{
					object requestTemp = request;
					aT.j(ref requestTemp);
					request = (Stream)requestTemp;
				}
			}
			catch (aY)
			{
				throw;
			}
			catch (Exception exception)
			{
				zq.Ep(exception, "Failed to send the message");
			}
		}

		[ae("SendMessageWithAttachments")]
		public void SendMessageWithAttachments(string url, string contentId)
		{
			ResetReply();
			if (aT.a(url))
				aT.Ed(1048577, "The URL is empty");
			try
			{
				TElHTTPMultipartWriterList parts = new TElHTTPMultipartWriterList();
				Stream request = new MemoryStream();
				try
				{
					PrepareMessage(request);
					string type = relatedType;
					if (aT.a(type))
					{
						if (!aT.a(contentType))
							type = contentType;
						else if (soapVersion == 1)
							type = "text/xml";
						else
							type = "application/soap+xml";
					}
					TElHTTPMultipartWriterPart main;
					main = new TElHTTPMultipartWriterPart();
					parts.Insert(0, main);
					main.ContentID = contentId;
					// The root part's content type is read after UpdateContentType runs for this
					// call, so it holds the value for this message.
					UpdateContentType();
					main.ContentType = p.RequestParameters.ContentType;
					main.ContentTransferEncoding = "8bit";
					main.Stream = request;
					main.CloseStream = false;
					Stream attachment;
					int index;
					TElHTTPMultipartWriterPart part;
					// Each pass runs the before-send handler first, so it may change the
					// attachment fields. The pass then builds one part from the attachment file,
					// stream or bytes, with the same precedence and checks as the input. The loop
					// ends when DoBeforeSendAttachment returns true.
					while (true)
					{
						bool last = DoBeforeSendAttachment();
						if (!aT.a(attachmentFile) && attachmentStream != null)
							aT.Ed(1048578, "Either input filename or input stream should be specified, but not both");
						if (!aT.a(attachmentFile) && !File.Exists(attachmentFile))
							aT.Ed(33554433, "The input file does not exist");
						if (!aT.a(attachmentFile))
							attachment = zq.f(attachmentFile);
						else if (attachmentStream == null)
							attachment = zq.a(attachmentBytes);
						else
							attachment = attachmentStream;
						attachment.Position = 0;
						// The last argument is false only when the part reads the caller's own
						// attachmentStream.
						index = parts.AddContentStream(attachmentContentId, attachmentContentType, attachment, attachment != attachmentStream);
						part = parts[index];
						part.Filename = attachmentFilename;
						part.ContentDescription = attachmentContentDescription;
						if (last)
							break;
					}
					kO();
					Stream response = new MemoryStream();
					try
					{
						p.OutputStream = response;
						UpdateContentType();
						U(0, "SOAPClient.BeforeSendMessageWithAttachments.HTTPSClient", p);
						U(0, "SOAPClient.BeforeSendMessageWithAttachments.HTTPMultipartWriterList", parts);
						p.PostMultipart(url, TSBHTTPMultipartMode.hmpRelated, contentId, relatedStartInfo, type, parts);
						U(0, "SOAPClient.AfterSendMessageWithAttachments.HTTPSClient", p);
						ProcessReply();
					}
					finally
					{
						kA();
						p.Close(true);
						p.OutputStream = null;
						object responseTemp = response;
						aT.j(ref responseTemp);
						response = (Stream)responseTemp;
					}
				}
				finally
				{
					object requestTemp = request;
					aT.j(ref requestTemp);
					request = (Stream)requestTemp;
					object partsTemp = parts;
					aT.j(ref partsTemp);
					parts = (TElHTTPMultipartWriterList)partsTemp;
				}
			}
			catch (aY)
			{
				throw;
			}
			catch (Exception exception)
			{
				zq.Ep(exception, "Failed to send the message");
			}
		}

		[ar("SOAPProtocolVersion")]
		public int SOAPVersion
		{
			get
			{
				return GetSOAPVersion();
			}

			set
			{
				SetSOAPVersion(value);
			}
		}

		[ar("SOAPResponseTypeEnum")]
		public int ResponseType
		{
			get
			{
				return GetResponseType();
			}
		}

		public string FaultCode
		{
			get
			{
				return GetFaultCode();
			}
		}

		public string FaultString
		{
			get
			{
				return GetFaultString();
			}
		}

		public override aN.sd xT()
		{
			return Factory.Instance;
		}

		/// <summary>
		/// The error text holds the code and the string, the code only, or neither, following the
		/// aT.a checks. A fault string is never included without its code.
		/// </summary>
		private void RaiseFaultError()
		{
			if (!aT.a(FaultCode) && !aT.a(FaultString))
				aT.T(33554438, "SOAP service failed, code: {0}, message: {1}", new object[]{FaultCode, FaultString});
			else if (!aT.a(FaultCode))
				aT.T(33554438, "SOAP service failed, code: {0}", new object[]{FaultCode});
			else
				aT.Ed(33554438, "SOAP service failed");
		}

		/// <summary>
		/// Adopts the reply's version. Any other value leaves soapVersion unchanged.
		/// </summary>
		private void UpdateSOAPVersion(SBXMLSOAP.TElXMLSOAPMessage message)
		{
			if (message.SOAPVersion == 1)
				soapVersion = 1;
			else if (message.SOAPVersion == 2)
				soapVersion = 2;
		}

		/// <summary>
		/// Only the first body entry is checked. It counts as a fault when it is named Fault in the
		/// envelope's own namespace.
		/// </summary>
		private bool IsFaultReply(SBXMLSOAP.TElXMLSOAPMessage message)
		{
			bool result = false;
			if (message.Envelope.Body.EntryCount > 0)
			{
				SBXMLCore.TElXMLDOMElement element = message.Envelope.Body[0].XMLElement;
				if (element.LocalName == "Fault" && element.NamespaceURI == message.Envelope.XMLElement.NamespaceURI)
					result = true;
			}
			return result;
		}

		/// <summary>
		/// Every body entry is tried as a fault, not just the first. Entries that fail to load are
		/// passed to aT.j and skipped, so faults can hold fewer items than the body has entries.
		/// </summary>
		private void ReadFaults(SBXMLSOAP.TElXMLSOAPMessage message)
		{
			for (int i = 0; i < message.Envelope.Body.EntryCount; i++)
			{
				SBXMLCore.TElXMLDOMElement element = message.Envelope.Body[i].XMLElement;
				SBXMLSOAPClient.TElXMLSOAPFault fault = new SBXMLSOAPClient.TElXMLSOAPFault(message.SOAPVersion, message.Envelope.NamespaceURI);
				try
				{
					fault.LoadFromXML(element);
					faults.Add(fault);
				}
				catch (Exception)
				{
					object temp = fault;
					aT.j(ref temp);
					fault = (SBXMLSOAPClient.TElXMLSOAPFault)temp;
				}
			}
		}
	}
}
