/*
 * Sends a SOAP request to a URL and reads the reply, either as a single message or as a
 * multipart/related message with attachments. oX and t each call ResetState and build the request
 * body with PrepareMessage. PrepareMessage copies the input unchanged, keeps it as a loaded SOAP
 * message, or wraps other XML in a new envelope and Body. The request type is then set by
 * SetRequestContentType, the request is posted through b, and ProcessReply handles the result.
 * ProcessReply stores the raw reply and any attachments, records in responseType how far parsing
 * got, and collects faults on a 5xx status. The reply document, response element and fault list
 * are read later by the accessors and the Fault* config properties, and they last only until the
 * next send.
 */
using System;
using System.Runtime.CompilerServices;

namespace sbx200N
{
	/// <summary>
	/// Each input and output is held three ways: file name, stream and byte array. PrepareMessage
	/// and the attachment loop read a file name first, then a stream, then the bytes.
	/// </summary>
	[sj("SOAPClient", 925, "")]
	public class nOV : PP
	{
		private string inputFile;

		private string outputFile;

		private string attachmentInputFile;

		private string attachmentOutputFile;

		private System.IO.Stream inputStream;

		private System.IO.Stream outputStream;

		private System.IO.Stream attachmentInputStream;

		private System.IO.Stream attachmentOutputStream;

		/// <summary>
		/// Used only when neither inputFile nor inputStream is set; the setter y stores
		/// fc.OA(value), not value itself.
		/// </summary>
		private byte[] inputBytes;

		/// <summary>
		/// Filled by ProcessReply through sr.b, which is also given outputFile and outputStream;
		/// cleared by ResetState.
		/// </summary>
		private byte[] outputBytes;

		private byte[] attachmentInputBytes;

		private byte[] attachmentOutputBytes;

		private string encoding;

		private string contentType;

		private string soapAction;

		/// <summary>
		/// Holds 0, 1 or 2, since oo maps any other value to 0. While it is 0, PrepareMessage takes
		/// the version of a loaded SOAP input. ProcessReply overwrites it from every parsed reply,
		/// so the value can change between sends.
		/// </summary>
		private int soapVersion;

		/// <summary>
		/// Defaults to true. Version 1 sends soapAction as a SOAPAction header; other versions send
		/// it as an action parameter of the content type.
		/// </summary>
		private bool useSOAPAction;

		/// <summary>
		/// When true, PrepareMessage sends the input bytes as they are, with no XML loading or
		/// wrapping.
		/// </summary>
		private bool skipInputProcessing;

		/// <summary>
		/// When true, ProcessReply stops after storing the raw reply, so responseType stays 1 and
		/// no faults are read.
		/// </summary>
		private bool skipOutputParsing;

		private string operationName;

		private string operationNamespaceURI;

		private string soapPrefix;

		private string relatedStartInfo;

		private string relatedType;

		private string attachmentFilename;

		private string attachmentContentDescription;

		private string attachmentContentId;

		private string attachmentContentType;

		/// <summary>
		/// 0 after ResetState, 1 once the reply is stored and its status accepted, 2 once it loads
		/// as XML, 3 once it loads as a SOAP message.
		/// </summary>
		private int responseType;

		private SBXMLCore.TElXMLDOMDocument replyDocument;

		/// <summary>
		/// Points into replyDocument, which is why the reply accessors check that both are
		/// non-null.
		/// </summary>
		private SBXMLCore.TElXMLDOMElement responseElement;

		/// <summary>
		/// Holds TElXMLSOAPFault objects. The first one backs hO, hv, ha and hP, and
		/// GetFaultProperty reads any of them by index.
		/// </summary>
		private System.Collections.ArrayList faults;

		/// <summary>
		/// Drops what ProcessReply left from the previous send (faults, reply document, response
		/// element, response type and both output byte arrays); input settings are kept.
		/// </summary>
		private void ResetState()
		{
			ClearFaults();
			object freed = replyDocument;
			fc.Q(ref freed);
			replyDocument = (SBXMLCore.TElXMLDOMDocument)freed;
			responseElement = null;
			responseType = 0;
			outputBytes = fc.B();
			attachmentOutputBytes = fc.B();
		}

		private void ClearFaults()
		{
			// On an empty list last is -1 and the loop is skipped.
			int last = faults.Count - 1;
			int index = 0;
			if (index <= last)
			{
				// Turns last into an exclusive bound for the do-while; for example, Count 3 visits
				// indices 0, 1 and 2. Each fault goes through fc.Q before the list is cleared.
				last++;
				do
				{
					SBXMLSOAPClient.TElXMLSOAPFault fault = faults[index] as SBXMLSOAPClient.TElXMLSOAPFault;
					object freed = fault;
					fc.Q(ref freed);
					fault = (SBXMLSOAPClient.TElXMLSOAPFault)freed;
					index++;
				}
				while (index != last);
			}
			faults.Clear();
		}

		/// <summary>
		/// Writes the request body into output and rewinds it. Only one of inputFile and
		/// inputStream may be set, and likewise for the output pair. Streams opened here go through
		/// fc.Q in the outer finally, but a caller's inputStream does not.
		/// </summary>
		private void PrepareMessage(System.IO.Stream output)
		{
			if (!fc.t(inputFile) && inputStream != null) fc.y(1048578, "Either input filename or input stream should be specified, but not both");
			if (!fc.t(inputFile) && !System.IO.File.Exists(inputFile)) fc.y(33554433, "The input file does not exist");
			// The output pair is checked now, though it is only written in ProcessReply, so the
			// conflict is reported before anything is sent.
			if (!fc.t(outputFile) && outputStream != null) fc.y(1048578, "Either output filename or output stream should be specified, but not both");
			System.IO.Stream input;
			if (!fc.t(inputFile)) input = sr.V(inputFile);
			else
			{
				if (inputStream == null)
				{
					input = sr.B(inputBytes);
				}
				else input = inputStream;
			}
			SBXMLCore.TElXMLDOMDocument document;
			SBXMLCore.TElXMLDOMDocument envelopeDocument;
			SBXMLSOAP.TElXMLSOAPMessage message;
			bool notSoap;
			short version;
			SBXMLCore.TElXMLDOMElement bodyElement;
			SBXMLCore.TElXMLDOMNode node;
			object freed;
			try
			{
				if (skipInputProcessing)
				{
					// Copies the input unchanged, with no XML parsing.
					SBStreams.__Global.CopyStream(input, output, 0L, SBStreams.__Global.StreamSize(input), false);
				}
				else
				{
					document = new SBXMLCore.TElXMLDOMDocument();
					envelopeDocument = null;
					message = new SBXMLSOAP.TElXMLSOAPMessage((SBBaseClasses.TSBComponentBase)null);
					try
					{
						try
						{
							document.LoadFromStream(input);
						}
						catch (Exception e)
						{
							sr.B(e, "Failed to load the file");
						}
						notSoap = false;
						// Any exception from LoadFromXML only marks the input as not SOAP, so a
						// malformed envelope is wrapped like any other XML instead of failing.
						try
						{
							message.LoadFromXML(document);
							// The input's version is adopted only when none was set, so an
							// explicit 1 or 2 overrides the document.
							if (soapVersion == 0)
							{
								if (message.SOAPVersion == 1) soapVersion = 1;
								else
								{
									if (message.SOAPVersion == 2) soapVersion = 2;
								}
							}
						}
						catch (Exception)
						{
							notSoap = true;
						}
						if (notSoap)
						{
							envelopeDocument = new SBXMLCore.TElXMLDOMDocument();
							// An unset version 0 builds a version-2 envelope, the same as 2.
							if (soapVersion == 1) version = 1;
							else version = 2;
							string prefix = soapPrefix;
							int prefixLength;
							if (prefix != null) prefixLength = prefix.Length;
							else
							{
								prefixLength = 0;
							}
							// A null or empty soapPrefix uses the CreateEnvelope overload without
							// a prefix.
							if (prefixLength > 0)
							{
								message.CreateEnvelope(envelopeDocument, version, soapPrefix);
							}
							else
							{
								message.CreateEnvelope(envelopeDocument, version);
							}
							message.Envelope.CreateBody();
							// The wrapped Body always gets an encodingStyle attribute in the
							// envelope's namespace, set to the SOAP encoding URI.
							message.Envelope.Body.XMLElement.SetAttributeNS(message.Envelope.XMLElement.NamespaceURI, "encodingStyle", "http://schemas.xmlsoap.org/soap/encoding/");
							// When operationName is set and the input root differs from it in
							// local name or namespace, the whole input becomes children of a new
							// operation element; otherwise the root itself is the Body entry. For
							// example, root GetPrice with operationName m:GetPrice and the same
							// namespace is used directly, while root Args is wrapped in
							// m:GetPrice.
							if (!fc.t(operationName) && (document.DocumentElement.LocalName != SBXMLCore.__Global.XMLGetLocalName(operationName) || document.DocumentElement.NamespaceURI != operationNamespaceURI))
							{
								bodyElement = envelopeDocument.CreateElementNS(operationNamespaceURI, operationName);
								// Starts at the document's FirstChild, so any nodes beside the
								// root element are copied too.
								node = document.FirstChild;
								while (true)
								{
									if (node == null)
									{
										break;
									}
									bodyElement.AppendChild(node.CloneNode(true, envelopeDocument));
									node = node.NextSibling;
								}
							}
							else bodyElement = (SBXMLCore.TElXMLDOMElement)document.DocumentElement.CloneNode(true, envelopeDocument);
							message.Envelope.Body.XMLElement.AppendChild(bodyElement);
							// Refreshes the Body's entry list so it includes the element just
							// appended.
							message.Envelope.Body.ReloadEntries();
							// The original document goes through fc.Q and is replaced by the
							// envelope. envelopeDocument is nulled so the finally does not pass
							// the same object to fc.Q twice.
							freed = document;
							fc.Q(ref freed);
							document = (SBXMLCore.TElXMLDOMDocument)freed;
							document = envelopeDocument;
							envelopeDocument = null;
						}
						b(0, "SOAPClient.PrepareMessage.SOAPMessage", message);
						b(0, "SOAPClient.PrepareMessage.XMLDocument", document);
						// Saves in the configured encoding; SetRequestContentType puts the same
						// value in the charset parameter.
						document.SaveToStream(output, (short)0, encoding);
					}
					finally
					{
						freed = message;
						fc.Q(ref freed);
						message = (SBXMLSOAP.TElXMLSOAPMessage)freed;
						freed = document;
						fc.Q(ref freed);
						document = (SBXMLCore.TElXMLDOMDocument)freed;
						freed = envelopeDocument;
						fc.Q(ref freed);
						envelopeDocument = (SBXMLCore.TElXMLDOMDocument)freed;
					}
				}
			}
			finally
			{
				if (input != inputStream)
				{
					freed = input;
					fc.Q(ref freed);
					input = (System.IO.Stream)freed;
				}
			}
			// Rewinds so the posted body is read from its start.
			output.Position = 0L;
		}

		/// <summary>
		/// Version 1 uses text/xml plus a SOAPAction header; any other version, including 0, uses
		/// application/soap+xml. A set contentType replaces the default type in both cases. For
		/// example, version 2, encoding utf-8 and soapAction urn:x give application/soap+xml;
		/// charset=utf-8; action="urn:x".
		/// </summary>
		private void SetRequestContentType()
		{
			string value;
			if (soapVersion == 1)
			{
				if (!fc.t(contentType)) value = contentType;
				else value = "text/xml";
				if (!fc.t(encoding)) value = value + "; charset=" + encoding;
				b.RequestParameters.ContentType = value;
				// The header is set whenever useSOAPAction is true, whatever soapAction holds.
				if (useSOAPAction) SBHTTPSCommon.TElHTTPUtils.SetHeaderByName(b.RequestParameters.CustomHeaders, "SOAPAction", soapAction);
			}
			else
			{
				if (!fc.t(contentType)) value = contentType;
				else value = "application/soap+xml";
				if (!fc.t(encoding)) value = value + "; charset=" + encoding;
				if (useSOAPAction)
				{
					value = value + "; action=\"" + soapAction + "\"";
				}
				b.RequestParameters.ContentType = value;
			}
		}

		/// <summary>
		/// Stores the raw reply and any attachments, checks the status, then parses the reply as
		/// far as it can, with responseType marking the last step reached.
		/// </summary>
		private void ProcessReply()
		{
			bool failed = false;
			SBHTTPSCommon.TElHTTPMultipartReaderList parts = null;
			bool isMultipart = b.IsResponseMultipart;
			System.IO.Stream reply;
			if (isMultipart)
			{
				try
				{
					parts = b.MultipartResponse;
					// Only a multipart reply whose first part is not itself multipart is handled.
					// On any error here the whole raw output is still stored through sr.b before
					// the exception is rethrown.
					if (parts.Count < 1 || parts.get_ValuesByIndex(0).IsMultipart) throw new SBHTTPSCommon.EElHTTPSContentError("This format is not supported. Please use MultipartOutput property instead.");
				}
				catch (Exception)
				{
					outputBytes = sr.b(b.OutputStream, outputFile, outputStream, dbu);
					throw;
				}
				// This stream over the first part's content goes through fc.Q in the finally
				// because isMultipart is true.
				reply = sr.B(parts.get_ValuesByIndex(0).Content);
			}
			else reply = b.OutputStream;
			int last, index, statusCode;
			SBXMLSOAP.TElXMLSOAPMessage message;
			SBXMLCore.TElXMLDOMElement entry;
			SBXMLSOAPClient.TElXMLSOAPFault fault;
			object freed;
			try
			{
				outputBytes = sr.b(reply, outputFile, outputStream, dbu);
				if (isMultipart)
				{
					// Parts from index 1 onward are attachments. attachmentFilename is set before
					// the handler fires and the output targets are read after it, so the handler
					// sees the current part's name and any targets it changes apply.
					// attachmentOutputBytes keeps only the last attachment's result.
					last = parts.Count - 1;
					index = 1;
					if (index <= last)
					{
						last++;
						do
						{
							attachmentFilename = parts.get_ValuesByIndex(index).FileName;
							DoBeforeReceiveAttachment();
							attachmentOutputBytes = sr.d(parts.get_ValuesByIndex(index).Content, attachmentOutputFile, attachmentOutputStream, dbu);
							index++;
						}
						while (index != last);
					}
				}
				statusCode = b.ServerStatusCode;
				// Only 2xx and 5xx are accepted. For example, 404 is reported through fc.g with
				// its code, while 500 goes on so the fault body can be read.
				if (!(statusCode >= 200 && statusCode <= 299 || statusCode >= 500 && statusCode <= 599)) fc.g(33554689, "Unexpected HTTP status code: {0}", new object[] { statusCode });
				if (statusCode >= 500) failed = true;
				responseType = 1;
				if (skipOutputParsing)
				{
					// With parsing skipped, a 5xx status is still reported, but without fault
					// details.
					if (failed) fc.y(33554690, "SOAP service failed");
					return;
				}
				replyDocument = new SBXMLCore.TElXMLDOMDocument();
				try
				{
					// Rewinds reply before parsing, since it was just passed to sr.b.
					reply.Position = 0L;
					replyDocument.LoadFromStream(reply);
					responseType = 2;
					b(0, "SOAPClient.ProcessReply.XMLDocument", replyDocument);
					message = new SBXMLSOAP.TElXMLSOAPMessage((SBBaseClasses.TSBComponentBase)null);
					try
					{
						message.LoadFromXML(replyDocument);
						responseType = 3;
						if (message.SOAPVersion == 1) soapVersion = 1;
						else
						{
							if (message.SOAPVersion == 2) soapVersion = 2;
						}
						// On 5xx each Body entry is tried as a fault. Entries that fail to load go
						// through fc.Q and are skipped, so faults can hold fewer items than the
						// Body has entries.
						if (failed)
						{
							last = message.Envelope.Body.EntryCount - 1;
							index = 0;
							if (index <= last)
							{
								last++;
								do
								{
									entry = message.Envelope.Body[index].XMLElement;
									fault = new SBXMLSOAPClient.TElXMLSOAPFault(message.SOAPVersion, message.Envelope.NamespaceURI);
									try
									{
										fault.LoadFromXML(entry);
										faults.Add(fault);
									}
									catch (Exception)
									{
										freed = fault;
										fc.Q(ref freed);
										fault = (SBXMLSOAPClient.TElXMLSOAPFault)freed;
									}
									index++;
								}
								while (index != last);
							}
						}
						else if (message.Envelope.Body.EntryCount > 0) responseElement = message.Envelope.Body[0].XMLElement;
						b(0, "SOAPClient.ProcessReply.SOAPMessage", message);
					}
					finally
					{
						freed = message;
						fc.Q(ref freed);
						message = (SBXMLSOAP.TElXMLSOAPMessage)freed;
					}
				}
				catch (Exception)
				{
					freed = replyDocument;
					fc.Q(ref freed);
					replyDocument = (SBXMLCore.TElXMLDOMDocument)freed;
					responseElement = null;
				}
				// A 5xx status is reported even when parsing failed. The message uses the first
				// fault's code, and its string as well when both are set. With a string but no
				// code, the plain message is used.
				if (failed)
				{
					if (!fc.t(hn()) && !fc.t(hw())) fc.g(33554690, "SOAP service failed, code: {0}, message: {1}", new object[] { hn(), hw() });
					else
					{
						if (!fc.t(hn())) fc.g(33554690, "SOAP service failed, code: {0}", new object[]
						{
							hn()
						});
						else fc.y(33554690, "SOAP service failed");
					}
				}
			}
			finally
			{
				if (isMultipart)
				{
					freed = reply;
					fc.Q(ref freed);
					reply = (System.IO.Stream)freed;
				}
			}
		}

		/// <summary>
		/// Hr sets dbm when the owner is an nOT; without it no event fires.
		/// </summary>
		private void DoBeforeReceiveAttachment()
		{
			if (dbm != null) (dbm as nOT).FireBeforeReceiveAttachment();
		}

		/// <summary>
		/// The handler gets a holder made by fc.OW(true) and its value is read back with fc.OL.
		/// With no dbm this returns true, so the send loop adds exactly one attachment.
		/// </summary>
		private bool DoBeforeSendAttachment()
		{
			bool last = true;
			if (dbm != null)
			{
				bool[] lastHolder = fc.OW(true);
				(dbm as nOT).FireBeforeSendAttachment(lastHolder);
				last = fc.OL(lastHolder);
			}
			return last;
		}

		/// <summary>
		/// FaultCount gives the number of faults. When fc.B(name) is true, the name and index come
		/// from fc.p and fc.G; otherwise index 0 is used. An index outside 0 to Count-1 is
		/// reported, so with no faults every Fault* name except FaultCount fails.
		/// </summary>
		private string GetFaultProperty(string name)
		{
			string result = default(string);
			try
			{
				if (SBStrUtils.__Global.StringEquals(name, "FaultCount", true))
				{
					return Ml().Mq((long)faults.Count);
				}
				string propertyName;
				int index;
				if (fc.B(name))
				{
					propertyName = fc.p(name);
					index = fc.G(name);
				}
				else
				{
					propertyName = name;
					index = 0;
				}
				if (index < 0 || index >= faults.Count) fc.y(1048580, "Property index out of bound");
				SBXMLSOAPClient.TElXMLSOAPFault fault = faults[index] as SBXMLSOAPClient.TElXMLSOAPFault;
				// Each value passes through StringToXMLString before Ml().Mq formats it.
				if (SBStrUtils.__Global.StringEquals(propertyName, "FaultXML", true)) result = Ml().Mq(SBXMLUtils.__Global.StringToXMLString(fault.XMLElement.OuterXML));
				else
				{
					if (SBStrUtils.__Global.StringEquals(propertyName, "FaultActor", true)) result = Ml().Mq(SBXMLUtils.__Global.StringToXMLString(fault.FaultActor));
					else
					{
						if (SBStrUtils.__Global.StringEquals(propertyName, "FaultCode", true)) result = Ml().Mq(SBXMLUtils.__Global.StringToXMLString(fault.FaultCode));
						else
						{
							if (SBStrUtils.__Global.StringEquals(propertyName, "FaultDetail", true)) result = Ml().Mq(SBXMLUtils.__Global.StringToXMLString(fault.Detail));
							else
							{
								if (SBStrUtils.__Global.StringEquals(propertyName, "FaultString", true)) result = Ml().Mq(SBXMLUtils.__Global.StringToXMLString(fault.FaultString));
								else fc.J("Unknown config property name: " + name);
							}
						}
					}
				}
			}
			catch (fm)
			{
				throw;
			}
			catch (Exception e)
			{
				sr.o(e, 1048580, "Invalid value");
			}
			return result;
		}

		protected override void Hr(object owner, object args)
		{
			if (owner is nOT) dbm = (nOT)owner;
		}

		protected override void rq()
		{
			base.rq();
		}

		public string B()
		{
			return inputFile;
		}

		public void f(string value)
		{
			inputFile = value;
		}

		public string O()
		{
			return outputFile;
		}

		public void p(string value)
		{
			outputFile = value;
		}

		public string a()
		{
			return attachmentInputFile;
		}

		public void R(string value)
		{
			attachmentInputFile = value;
		}

		public string D()
		{
			return attachmentOutputFile;
		}

		public void S(string value)
		{
			attachmentOutputFile = value;
		}

		public System.IO.Stream I()
		{
			return inputStream;
		}

		public void I(System.IO.Stream value)
		{
			inputStream = value;
		}

		public System.IO.Stream n()
		{
			return outputStream;
		}

		public void L(System.IO.Stream value)
		{
			outputStream = value;
		}

		public System.IO.Stream w()
		{
			return attachmentInputStream;
		}

		public void D(System.IO.Stream value)
		{
			attachmentInputStream = value;
		}

		public System.IO.Stream K()
		{
			return attachmentOutputStream;
		}

		public void e(System.IO.Stream value)
		{
			attachmentOutputStream = value;
		}

		public byte[] z()
		{
			return inputBytes;
		}

		/// <summary>
		/// Stores fc.OA(value) rather than the caller's array; c does the same for attachment
		/// bytes.
		/// </summary>
		public void y(byte[] value)
		{
			inputBytes = fc.OA(value);
		}

		public byte[] hq()
		{
			return outputBytes;
		}

		public byte[] hh()
		{
			return attachmentInputBytes;
		}

		public void c(byte[] value)
		{
			attachmentInputBytes = fc.OA(value);
		}

		public byte[] hJ()
		{
			return attachmentOutputBytes;
		}

		public string hs()
		{
			return encoding;
		}

		public void n(string value)
		{
			encoding = value;
		}

		public string hg()
		{
			return contentType;
		}

		public void V(string value)
		{
			contentType = value;
		}

		public string hR()
		{
			return soapAction;
		}

		public void og(string value)
		{
			soapAction = value;
		}

		public int hu()
		{
			return soapVersion;
		}

		/// <summary>
		/// Any value other than 1 and 2 becomes 0; for example, 3 stores 0.
		/// </summary>
		public void oo([fO("SOAPProtocolVersion")] int value)
		{
			if (value == 1 || value == 2) soapVersion = value;
			else soapVersion = 0;
		}

		public string hT()
		{
			return operationName;
		}

		public void oU(string value)
		{
			operationName = value;
		}

		public string hL()
		{
			return operationNamespaceURI;
		}

		public void oB(string value)
		{
			operationNamespaceURI = value;
		}

		/// <summary>
		/// Returns an empty string unless both fields are set, which only a non-fault SOAP reply
		/// with at least one Body entry leaves; hx, hE and hf follow the same rule.
		/// </summary>
		public string hM()
		{
			if (responseElement != null && replyDocument != null) return SBXMLUtils.__Global.XMLStringToString(responseElement.LocalName);
			return "";
		}

		public string hx()
		{
			if (responseElement != null && replyDocument != null) return SBXMLUtils.__Global.XMLStringToString(responseElement.NamespaceURI);
			return "";
		}

		public string hE()
		{
			if (responseElement != null && replyDocument != null) return SBXMLUtils.__Global.XMLStringToString(responseElement.OuterXML);
			return "";
		}

		public string hf()
		{
			if (responseElement != null && replyDocument != null) return SBXMLUtils.__Global.XMLStringToString(responseElement.TextContent);
			return "";
		}

		public int hB()
		{
			return responseType;
		}

		/// <summary>
		/// Reads the first collected fault only and gives an empty string when there is none; hv,
		/// ha and hP work the same way.
		/// </summary>
		public string hO()
		{
			if (faults.Count > 0) return (faults[0] as SBXMLSOAPClient.TElXMLSOAPFault).FaultActor;
			return "";
		}

		public string hv()
		{
			if (faults.Count > 0) return (faults[0] as SBXMLSOAPClient.TElXMLSOAPFault).FaultCode;
			return "";
		}

		public string ha()
		{
			if (faults.Count > 0) return (faults[0] as SBXMLSOAPClient.TElXMLSOAPFault).Detail;
			return "";
		}

		public string hP()
		{
			if (faults.Count > 0) return (faults[0] as SBXMLSOAPClient.TElXMLSOAPFault).FaultString;
			return "";
		}

		/// <summary>
		/// Names are matched case-insensitively. Any name starting with Fault goes to
		/// GetFaultProperty, and unmatched names fall through to base.HE.
		/// </summary>
		protected override string HE(string name)
		{
			if (SBStrUtils.__Global.StringEquals(name, "UseSOAPAction", true)) return Ml().Mq(useSOAPAction);
			else
			{
				if (SBStrUtils.__Global.StringEquals(name, "SOAPPrefix", true)) return Ml().Mq(soapPrefix);
				else
				{
					if (SBStrUtils.__Global.StringEquals(name, "SkipInputProcessing", true)) return Ml().Mq(skipInputProcessing);
					else
					{
						if (SBStrUtils.__Global.StringEquals(name, "SkipOutputParsing", true)) return Ml().Mq(skipOutputParsing);
						else
						{
							if (SBStrUtils.__Global.StringEquals(name, "RelatedStartInfo", true)) return Ml().Mq(relatedStartInfo);
							else
							{
								if (SBStrUtils.__Global.StringEquals(name, "RelatedType", true)) return Ml().Mq(relatedType);
								else
								{
									if (SBStrUtils.__Global.StringEquals(name, "AttachmentFilename", true)) return Ml().Mq(attachmentFilename);
									else
									{
										if (SBStrUtils.__Global.StringEquals(name, "AttachmentContentDescription", true)) return Ml().Mq(attachmentContentDescription);
										else
										{
											if (SBStrUtils.__Global.StringEquals(name, "AttachmentContentId", true)) return Ml().Mq(attachmentContentId);
											else
											{
												if (SBStrUtils.__Global.StringEquals(name, "AttachmentContentType", true)) return Ml().Mq(attachmentContentType);
												else
												{
													if (SBStrUtils.__Global.StringStartsWith(name, "Fault", true)) return GetFaultProperty(name);
													else return base.HE(name);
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
		}

		/// <summary>
		/// Booleans are parsed by Ml().J with the current value passed along, and strings by
		/// Ml().D. Fault* names are not handled here, so they reach base.T.
		/// </summary>
		protected override void T(string name, string value)
		{
			if (SBStrUtils.__Global.StringEquals(name, "UseSOAPAction", true)) useSOAPAction = Ml().J(value, useSOAPAction);
			else
			{
				if (SBStrUtils.__Global.StringEquals(name, "SOAPPrefix", true)) soapPrefix = Ml().D(value);
				else
				{
					if (SBStrUtils.__Global.StringEquals(name, "SkipInputProcessing", true)) skipInputProcessing = Ml().J(value, skipInputProcessing);
					else
					{
						if (SBStrUtils.__Global.StringEquals(name, "SkipOutputParsing", true)) skipOutputParsing = Ml().J(value, skipOutputParsing);
						else
						{
							if (SBStrUtils.__Global.StringEquals(name, "RelatedStartInfo", true)) relatedStartInfo = Ml().D(value);
							else
							{
								if (SBStrUtils.__Global.StringEquals(name, "RelatedType", true)) relatedType = Ml().D(value);
								else
								{
									if (SBStrUtils.__Global.StringEquals(name, "AttachmentFilename", true)) attachmentFilename = Ml().D(value);
									else
									{
										if (SBStrUtils.__Global.StringEquals(name, "AttachmentContentDescription", true)) attachmentContentDescription = Ml().D(value);
										else
										{
											if (SBStrUtils.__Global.StringEquals(name, "AttachmentContentId", true)) attachmentContentId = Ml().D(value);
											else
											{
												if (SBStrUtils.__Global.StringEquals(name, "AttachmentContentType", true)) attachmentContentType = Ml().D(value);
												else base.T(name, value);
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

		/// <summary>
		/// Defaults include utf-8 encoding, useSOAPAction true and soapVersion 0, which leaves the
		/// version to the input or to the version-2 paths.
		/// </summary>
		public nOV(object owner, object args) : base(owner, args)
		{
			inputFile = "";
			outputFile = "";
			attachmentInputFile = "";
			attachmentOutputFile = "";
			inputStream = null;
			outputStream = null;
			attachmentInputStream = null;
			attachmentOutputStream = null;
			inputBytes = fc.B();
			outputBytes = fc.B();
			attachmentInputBytes = fc.B();
			attachmentOutputBytes = fc.B();
			encoding = "utf-8";
			contentType = "";
			soapAction = "";
			soapVersion = 0;
			useSOAPAction = true;
			skipInputProcessing = false;
			skipOutputParsing = false;
			operationName = "";
			operationNamespaceURI = "";
			soapPrefix = "";
			relatedStartInfo = "";
			relatedType = "";
			attachmentFilename = "";
			attachmentContentDescription = "";
			attachmentContentId = "";
			attachmentContentType = "";
			responseType = 0;
			replyDocument = null;
			responseElement = null;
			faults = new System.Collections.ArrayList();
		}

		public override void MP()
		{
			// Runs before the list itself goes through fc.Q, because ClearFaults reads
			// faults.Count.
			ClearFaults();
			object freed = faults;
			fc.Q(ref freed);
			faults = (System.Collections.ArrayList)freed;
			freed = replyDocument;
			fc.Q(ref freed);
			replyDocument = (SBXMLCore.TElXMLDOMDocument)freed;
			responseElement = null;
			base.MP();
		}

		/// <summary>
		/// ResetState runs before the URL check, so the previous call's results are gone even when
		/// the URL is rejected.
		/// </summary>
		[fE("SendMessage")]
		public void oX(string url)
		{
			ResetState();
			if (fc.t(url)) fc.y(1048577, "The URL is empty");
			try
			{
				System.IO.Stream request = new System.IO.MemoryStream();
				System.IO.Stream response;
				object freed;
				try
				{
					PrepareMessage(request);
					G();
					response = new System.IO.MemoryStream();
					try
					{
						// The response stream must be attached before Post, because ProcessReply
						// reads the non-multipart reply from b.OutputStream.
						b.OutputStream = response;
						SetRequestContentType();
						b(0, "SOAPClient.BeforeSendMessage.HTTPSClient", b);
						b.Post(url, request, false);
						b(0, "SOAPClient.AfterSendMessage.HTTPSClient", b);
						ProcessReply();
					}
					finally
					{
						// Runs whether Post or ProcessReply throws: b is closed and its
						// OutputStream detached before response goes through fc.Q.
						base.w();
						b.Close(true);
						b.OutputStream = null;
						freed = response;
						fc.Q(ref freed);
						response = (System.IO.Stream)freed;
					}
				}
				finally
				{
					freed = request;
					fc.Q(ref freed);
					request = (System.IO.Stream)freed;
				}
			}
			catch (fm)
			{
				throw;
			}
			catch (Exception e)
			{
				sr.B(e, "Failed to send the message");
			}
		}

		/// <summary>
		/// Builds a multipart/related request whose first part is the prepared SOAP body and whose
		/// later parts come from the attachment settings.
		/// </summary>
		[fE("SendMessageWithAttachments")]
		public void t(string url, string rootContentId)
		{
			ResetState();
			if (fc.t(url)) fc.y(1048577, "The URL is empty");
			try
			{
				SBHTTPSCommon.TElHTTPMultipartWriterList parts = new SBHTTPSCommon.TElHTTPMultipartWriterList();
				System.IO.Stream message = new System.IO.MemoryStream();
				string type;
				SBHTTPSCommon.TElHTTPMultipartWriterPart rootPart;
				bool lastAttachment;
				System.IO.Stream attachment;
				int partIndex;
				SBHTTPSCommon.TElHTTPMultipartWriterPart part;
				System.IO.Stream response;
				object freed;
				try
				{
					PrepareMessage(message);
					type = relatedType;
					// The else binds to the inner if, so a set relatedType is kept. When
					// relatedType is empty, type falls back to contentType and then to the version
					// default; for example, both empty with version 1 give text/xml.
					if (fc.t(type)) if (!fc.t(contentType)) type = contentType;
					else
					{
						if (soapVersion == 1) type = "text/xml";
						else type = "application/soap+xml";
					}
					rootPart = new SBHTTPSCommon.TElHTTPMultipartWriterPart();
					parts.Insert(0, rootPart);
					rootPart.ContentID = rootContentId;
					// This holds the Content-Type set earlier on the same client until
					// SetRequestContentType runs for this call, and it is set again after that.
					rootPart.ContentType = b.RequestParameters.ContentType;
					rootPart.ContentTransferEncoding = "8bit";
					rootPart.Stream = message;
					// The part does not close message, which goes through fc.Q in the finally here
					// instead.
					rootPart.CloseStream = false;
					// At least one attachment is always added. The handler fires first, the
					// attachment fields it may have changed are then read, and the loop ends after
					// the part for which it returned true.
					while (true)
					{
						lastAttachment = DoBeforeSendAttachment();
						if (!fc.t(attachmentInputFile) && attachmentInputStream != null) fc.y(1048578, "Either input filename or input stream should be specified, but not both");
						if (!fc.t(attachmentInputFile) && !System.IO.File.Exists(attachmentInputFile)) fc.y(33554433, "The input file does not exist");
						if (!fc.t(attachmentInputFile)) attachment = sr.V(attachmentInputFile);
						else
						{
							if (attachmentInputStream == null)
							{
								attachment = sr.B(attachmentInputBytes);
							}
							else attachment = attachmentInputStream;
						}
						// Rewinds even a caller's stream, so the whole stream is sent from its
						// start.
						attachment.Position = 0L;
						// The last argument is true only for streams opened here, not for a
						// caller's attachmentInputStream.
						partIndex = parts.AddContentStream(attachmentContentId, attachmentContentType, attachment, attachment != attachmentInputStream);
						part = parts[partIndex];
						part.Filename = attachmentFilename;
						part.ContentDescription = attachmentContentDescription;
						if (lastAttachment)
						{
							break;
						}
					}
					G();
					response = new System.IO.MemoryStream();
					try
					{
						b.OutputStream = response;
						SetRequestContentType();
						// Reassigned after SetRequestContentType so the root part carries the type
						// computed for this call.
						rootPart.ContentType = b.RequestParameters.ContentType;
						b(0, "SOAPClient.BeforeSendMessageWithAttachments.HTTPSClient", b);
						b(0, "SOAPClient.BeforeSendMessageWithAttachments.HTTPMultipartWriterList", parts);
						b.PostMultipart(url, SBHTTPSCommon.TSBHTTPMultipartMode.hmpRelated, rootContentId, relatedStartInfo, type, parts);
						b(0, "SOAPClient.AfterSendMessageWithAttachments.HTTPSClient", b);
						ProcessReply();
					}
					finally
					{
						base.w();
						b.Close(true);
						b.OutputStream = null;
						freed = response;
						fc.Q(ref freed);
						response = (System.IO.Stream)freed;
					}
				}
				finally
				{
					freed = message;
					fc.Q(ref freed);
					message = (System.IO.Stream)freed;
					freed = parts;
					fc.Q(ref freed);
					parts = (SBHTTPSCommon.TElHTTPMultipartWriterList)freed;
				}
			}
			catch (fm)
			{
				throw;
			}
			catch (Exception e)
			{
				sr.B(e, "Failed to send the message");
			}
		}

		/// <summary>
		/// Same value and rules as hu and oo.
		/// </summary>
		[fO("SOAPProtocolVersion")]
		public int A
		{
			get
			{
				return hu();
			}
			set
			{
				oo(value);
			}
		}

		/// <summary>
		/// Read-only view of responseType.
		/// </summary>
		[fO("SOAPResponseTypeEnum")]
		public int j
		{
			get
			{
				return hB();
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string hn()
		{
			return hv();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string hw()
		{
			return hP();
		}

		/// <summary>
		/// Returns the single shared Tm.y instance.
		/// </summary>
		public override fY.bp Ml()
		{
			return Tm.y;
		}

		/// <summary>
		/// Reports nOV as its type and makes new instances through b(owner, args).
		/// </summary>
		public class Tm : PP.bo
		{
			internal static readonly Tm y = new Tm();

			public Tm()
			{
			}

			public override System.Type Ms()
			{
				return typeof(nOV);
			}

			public override object b(object owner, object args)
			{
				return new nOV(owner, args);
			}

			public override void Mu()
			{
				base.Mu();
			}

			public override void MF()
			{
				base.MF();
			}
		}
	}
}
