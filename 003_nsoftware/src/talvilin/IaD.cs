using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Collections;
using SBBaseClasses;
using SBBaseInterfaces;
namespace talvilin{
	///<system-remark>
	/// This component implements XML Web services client.
	/// 
	///</system-remark>
	[Oh("SOAPClient",925,"")]
	public class IaD : gj {
		/// <summary><para>Specifies the input file to read data from.</para></summary>
		///<system-remark><para/>
		/// 
		/// <para>Specify the name of the input file to read XML from. If both <c>InputFile</c> and <c>InputStream</c>
		///  properties are specified, the component will raise an exception during processing.</para>
		/// 
		///</system-remark>
		private string inputFile;
		/// <summary><para>Specifies the output file to write data to.</para></summary>
		///<system-remark><para/>
		/// 
		/// <para>This property specifies the name of the output file, the component will write XML to. If both <c>OutputFile</c>
		///  and <c>OutputStream</c> properties are specified, the component will raise an exception when
		///  processing.</para>
		/// 
		///</system-remark>
		private string outputFile;
		/// <summary><para>Specifies the related file to be transmitted with the message.</para></summary>
		///<system-remark><para/>
		/// 
		/// <para>Specify the name of the input file to read related info from. If both <c>RelatedFile</c> and <c>RelatedStream</c>
		///  properties are specified, the component will raise an exception during processing.</para>
		/// 
		///</system-remark>
		private string relatedFile;
		/// <summary><para>Specifies the name of the related data file, received from the server.</para></summary>
		///<system-remark><para/>
		/// 
		/// <para>This property specifies the name of the output file, the component will write related MIME part to.</para>
		/// 
		///</system-remark>
		private string relatedOutputFile;
		/// <summary><para>Specifies the input stream to read data from.</para></summary>
		///<system-remark><para/>
		/// 
		/// <para>This property contains the stream to read XML from. If both <c>InputFile</c> and <c>InputStream</c>
		///  properties are specified, the component will raise an exception during processing.</para>
		/// 
		///</system-remark>
		private System.IO.Stream inputStream;
		/// <summary><para>Specifies the output stream to write data to.</para></summary>
		///<system-remark><para/>
		/// 
		/// <para>This property contains the stream to write server response to. If both <c>OutputFile</c>
		///  and <c>OutputStream</c> properties are specified, the component will raise an exception
		///  when processing.</para>
		/// 
		///</system-remark>
		private System.IO.Stream outputStream;
		/// <summary><para>Specifies the daa stream to read data from.</para></summary>
		///<system-remark><para/>
		/// 
		/// <para>Specify the stream to read related data from. If both <c>RelatedFile</c>
		///  and <c>RelatedStream</c> properties are specified, the component will raise an exception
		///  during processing.</para>
		/// 
		///</system-remark>
		private System.IO.Stream relatedStream;
		/// <summary><para>Specifies the related data stream, received from the server.</para></summary>
		///<system-remark><para/>
		/// 
		/// <para>This property contains the stream to write related MIME part to.</para>
		/// 
		///</system-remark>
		private System.IO.Stream relatedOutputStream;
		/// <summary><para>Specifies the array of bytes to read XML from.</para></summary>
		///<system-remark>This property implements the same functionality as <c>SOAPClient.InputStream</c>
		///
		///</system-remark>
		private byte[] inputBytes;
		/// <summary><para>Contains the server response.</para></summary>
		private byte[] outputBytes;
		/// <summary><para>Specifies the related data bytes.</para></summary>
		///<system-remark>This property specifies the input array with related data.
		///
		///</system-remark>
		private byte[] relatedBytes;
		/// <summary><para>Specify the binary data returned by server.</para></summary>
		///<system-remark>This property specifies the output array to write binary data returned by server
		///  to.
		///
		///</system-remark>
		private byte[] relatedOutputBytes;
		/// <summary><para>Specifies a character set that describes an encoding that is used by HTTP.</para></summary>
		///<system-remark>'utf-8'
		///
		///</system-remark>
		private string charset;
		/// <summary><para>Specifies the value of the Content-Type header that HTTP sends for posting the SOAP message.</para></summary>
		private string contentType;
		/// <summary><para>Specifies the value to be sent to the SOAP server as the SOAPAction header to post
		///  to.</para></summary>
		private string soapAction;
		/// <summary><para>Specifies the version of the SOAP protocol to use.</para></summary>
		///<system-remark><para/>
		/// 
		/// <para>Use the <c>SOAPProtocolVersion</c> property to specify what version of the SOAP protocol
		///  this component uses. After processing has occurred, this property always contains the version
		///  of the protocol that was actually used.</para>
		/// 
		///</system-remark>
		private int soapVersion;
		/// <summary><para>Specifies whether to use the value of <c>SOAPAction</c> header.</para></summary>
		private bool useSOAPAction;
		/// <summary><para>Specifies whether the input XML should not be processed by the component.</para></summary>
		///<system-remark>False
		///
		///</system-remark>
		private bool skipInputProcessing;
		/// <summary><para>Specifies whether the component should not process server reply.</para></summary>
		///<system-remark>False
		///
		///</system-remark>
		private bool skipOutputParsing;
		/// <summary><para>Specifies that component should wrap the outgoing message using the specified element.</para></summary>
		///<system-remark>''
		///
		///</system-remark>
		private string operationName;
		/// <summary><para>Specifies the namespace of the body element.</para></summary>
		///<system-remark>''
		///
		///</system-remark>
		private string operationNamespace;
		/// <summary><para>Specifies the prefix for the SOAP namespace when the <c>OperationName</c> is used.</para></summary>
		///<system-remark>''
		///
		///</system-remark>
		private string soapPrefix;
		/// <summary><para>Specifies the start Content-ID parameter for a multipart/related message.</para></summary>
		///<system-remark>''
		///
		///</system-remark>
		private string relatedStartInfo;
		/// <summary><para>Specifies the value of a type (Content-Type) parameter for a multipart/related message.</para></summary>
		///<system-remark>''
		///
		///</system-remark>
		private string relatedType;
		/// <summary><para>Specifies the name of the related file.</para></summary>
		///<system-remark>''
		///
		///</system-remark>
		private string attachmentFilename;
		/// <summary><para>Specifies the content description of the attachment.</para></summary>
		///<system-remark>''
		///
		///</system-remark>
		private string attachmentContentDescription;
		/// <summary><para>Specifies the id of the attachment.</para></summary>
		///<system-remark>''
		///
		///</system-remark>
		private string attachmentContentId;
		/// <summary><para>Specifies the content type of the attachment.</para></summary>
		///<system-remark>''
		///
		///</system-remark>
		private string attachmentContentType;
		/// <summary><para>Specifies the type of the response returned by server.</para></summary>
		private int replyType;
		/// <summary><para>Here, the server response is stored.</para></summary>
		private SBXMLCore.TElXMLDOMDocument replyDocument;
		/// <summary><para>The first body entry of the server response.</para></summary>
		private SBXMLCore.TElXMLDOMElement replyElement = null;
		/// <summary><para>the collection of the SOAP faults that were found in the last processed reply.</para></summary>
		///<system-remark>If there are multiple SOAP faults, this collection will contain multiple SOAP fault objects.</system-remark>
		private System.Collections.ArrayList faults;
		void ResetProperties(){
			IaD _this = this;
			_this.inputFile="";
			_this.outputFile="";
			_this.relatedFile="";
			_this.relatedOutputFile="";
			_this.inputStream=null;
			_this.outputStream=null;
			_this.relatedStream=null;
			_this.relatedOutputStream=null;
			_this.inputBytes=Ol.V();
			_this.outputBytes=Ol.V();
			_this.relatedBytes=Ol.V();
			_this.relatedOutputBytes=Ol.V();
			_this.charset="utf-8";
			_this.contentType="";
			_this.soapAction="";
			_this.soapVersion=0;
			_this.useSOAPAction=true;
			_this.skipInputProcessing=false;
			_this.skipOutputParsing=false;
			_this.operationName="";
			_this.operationNamespace="";
			_this.soapPrefix="";
			_this.relatedStartInfo="";
			_this.relatedType="";
			_this.attachmentFilename="";
			_this.attachmentContentDescription="";
			_this.attachmentContentId="";
			_this.attachmentContentType="";
			_this.replyType=0;
			_this.ClearFaults();
			object obj_replyDocument=_this.replyDocument;
			Ol.f(ref obj_replyDocument);_this.replyDocument=(SBXMLCore.TElXMLDOMDocument) obj_replyDocument;
			_this.replyElement=null;
		}
		void ResetReply(){
			IaD _this = this;
			_this.ClearFaults();
			object obj_replyDocument=_this.replyDocument;
			Ol.f(ref obj_replyDocument);_this.replyDocument=(SBXMLCore.TElXMLDOMDocument) obj_replyDocument;
			_this.replyElement=null;
			_this.replyType=0;
			_this.outputBytes=Ol.V();
			_this.relatedOutputBytes=Ol.V();
		}
		void ClearFaults(){
			int last=faults.Count-1;
			int index=0;
			if(index<=last){
				last++;
				do{
					SBXMLSOAPClient.TElXMLSOAPFault fault=faults[index] as SBXMLSOAPClient.TElXMLSOAPFault;
					object tmp=fault;
					Ol.f(ref tmp);fault=(SBXMLSOAPClient.TElXMLSOAPFault)tmp;
					index=index+1;
				} while(index != last);
			}
			faults.Clear();
		}
		void PrepareMessage(System.IO.Stream destination){
			IaD _this=this;
			if(!(Ol.h(inputFile) || inputStream==null))
				Ol.C(1048578,"Either input filename or input stream should be specified, but not both");
			if(!(Ol.h(inputFile) || !System.IO.File.Exists(inputFile)))
				Ol.C(33554433,"The input file does not exist");
			if(!(Ol.h(outputFile) || outputStream==null))
				Ol.C(1048578,"Either output filename or output stream should be specified, but not both");
			System.IO.Stream source;
			if(!(Ol.h(inputFile))) source=yW.K(inputFile); else if(inputStream==null) source=yW.i(inputBytes); else source=inputStream;
			try{
				if(skipInputProcessing)
					SBStreams.__Global.CopyStream(source,destination,0L,SBStreams.__Global.StreamSize(source),false);
				else{
					SBXMLCore.TElXMLDOMDocument document=new SBXMLCore.TElXMLDOMDocument();
					SBXMLCore.TElXMLDOMDocument envelopeDocument=null;
					SBXMLSOAP.TElXMLSOAPMessage message=new SBXMLSOAP.TElXMLSOAPMessage(null);
					try{
						try{
							document.LoadFromStream(source);
						} catch(System.Exception ex){
							yW.i(ex,"Failed to load the file");
						}
						bool notSOAPMessage=false;
						try{
							message.LoadFromXML(document);
							if(soapVersion==0)
								if(message.SOAPVersion==1) soapVersion=1; else if(message.SOAPVersion==2) soapVersion=2;
						} catch(System.Exception){
							notSOAPMessage=true;
						}
						if(notSOAPMessage){
							envelopeDocument=new SBXMLCore.TElXMLDOMDocument();
							short version;
							if(soapVersion==1) version=1; else version=2;
							if(soapPrefix!=null && soapPrefix.Length>0)
								message.CreateEnvelope(envelopeDocument,version,soapPrefix);
							else
								message.CreateEnvelope(envelopeDocument,version);
							message.Envelope.CreateBody();
							message.Envelope.Body.XMLElement.SetAttributeNS(message.Envelope.XMLElement.NamespaceURI,"encodingStyle","http://schemas.xmlsoap.org/soap/encoding/");
							SBXMLCore.TElXMLDOMElement bodyElement;
							if(!(Ol.h(operationName)) && (document.DocumentElement.LocalName!=SBXMLCore.__Global.XMLGetLocalName(operationName) || document.DocumentElement.NamespaceURI!=operationNamespace)){
								bodyElement=envelopeDocument.CreateElementNS(operationNamespace,operationName);
								SBXMLCore.TElXMLDOMNode node=document.FirstChild;
								while(yW.Oi(node)){
									bodyElement.AppendChild(node.CloneNode(true,envelopeDocument));
									node=node.NextSibling;
								}
							} else
								bodyElement=(SBXMLCore.TElXMLDOMElement) document.DocumentElement.CloneNode(true,envelopeDocument);
							message.Envelope.Body.XMLElement.AppendChild(bodyElement);
							message.Envelope.Body.ReloadEntries();
							object tmp211=document;
							Ol.f(ref tmp211);document=(SBXMLCore.TElXMLDOMDocument) tmp211;
							document=envelopeDocument;
							envelopeDocument=null;
						}
						_this.M(0,"SOAPClient.PrepareMessage.SOAPMessage",message);
						_this.M(0,"SOAPClient.PrepareMessage.XMLDocument",document);
						document.SaveToStream(destination,0,charset);
					} finally{
						object tmp225=message;
						Ol.f(ref tmp225);message=(SBXMLSOAP.TElXMLSOAPMessage) tmp225;
						object tmp228=document;
						Ol.f(ref tmp228);document=(SBXMLCore.TElXMLDOMDocument) tmp228;
						object tmp231=envelopeDocument;
						Ol.f(ref tmp231);envelopeDocument=(SBXMLCore.TElXMLDOMDocument) tmp231;
					}
				}
			} finally{
				if(source!=(object)(inputStream)){
					object tmp239=source;
					Ol.f(ref tmp239);source=(System.IO.Stream) tmp239;
				}
			}
			destination.Position=0L;
		}
		void SetRequestContentType(){
			if(soapVersion==1){
				string requestContentType;
				if(!(Ol.h(contentType))) requestContentType=contentType; else requestContentType="text/xml";
				if(!(Ol.h(charset)))
					requestContentType=requestContentType+"; charset="+charset;
				ekn.RequestParameters.ContentType=requestContentType;
				if(useSOAPAction)
					SBHTTPSCommon.TElHTTPUtils.SetHeaderByName(ekn.RequestParameters.CustomHeaders,"SOAPAction",soapAction);
			} else{
				string requestContentType;
				if(!(Ol.h(contentType))) requestContentType=contentType; else requestContentType="application/soap+xml";
				if(!(Ol.h(charset)))
					requestContentType=requestContentType+"; charset="+charset;
				if(useSOAPAction)
					requestContentType=requestContentType+"; action=\""+soapAction+"\"";
				ekn.RequestParameters.ContentType=requestContentType;
			}
		}
		void ProcessReply(){
			IaD _this=this;
			bool isFault=false;
			SBHTTPSCommon.TElHTTPMultipartReaderList parts=null;
			bool isMultipart=ekn.IsResponseMultipart;
			System.IO.Stream reply;
			if(isMultipart){
				try{
					parts=ekn.MultipartResponse;
					if(parts.Count<1 || parts.get_ValuesByIndex(0).IsMultipart)
						throw new SBHTTPSCommon.EElHTTPSContentError("This format is not supported. Please use MultipartResponse property instead.");
				} catch(System.Exception){
					outputBytes=yW.K(ekn.OutputStream,outputFile,outputStream,ekt);
					throw;
				}
				reply=yW.i(parts.get_ValuesByIndex(0).Content);
			} else reply=ekn.OutputStream;
			SBXMLCore.TElXMLDOMDocument document;
			SBXMLSOAP.TElXMLSOAPMessage message;
			try{
				outputBytes=yW.K(reply,outputFile,outputStream,ekt);
				if(isMultipart){
					int last=parts.Count-1;
					int index=1;
					if(index<=last){
						last++;
						do{
							attachmentFilename=parts.get_ValuesByIndex(index).FileName;
							_this.DoBeforeReceiveAttachment();
							relatedOutputBytes=yW.q(parts.get_ValuesByIndex(index).Content,relatedOutputFile,relatedOutputStream,ekt);
							index=index+1;
						} while(index != last);
					}
				}
				int statusCode=ekn.ServerStatusCode;
				if(statusCode<200 || (statusCode>299 && statusCode<500) || statusCode>599)
					Ol.O(33554437,"Unexpected HTTP status code: {0}",new object[]{statusCode});
				if(statusCode>=500)
					isFault=true;
				replyType=1;
				if(skipOutputParsing){
					if(SBStreams.__Global.StreamSize(reply)<(long)(16384)){
						try{
							document=new SBXMLCore.TElXMLDOMDocument();
							try{
								reply.Position=0L;
								document.LoadFromStream(reply);
								SBXMLSOAP.TElXMLSOAPMessage parsed=new SBXMLSOAP.TElXMLSOAPMessage(null);
								try{
									parsed.LoadFromXML(document);
									_this.UpdateSOAPVersion(parsed);
									if(!(isFault)) isFault=_this.IsFaultReply(parsed);
									if(isFault) _this.LoadFaults(parsed);
								} finally{
									object tmp181=parsed;
									Ol.f(ref tmp181);parsed=(SBXMLSOAP.TElXMLSOAPMessage) tmp181;
								}
							} finally{
								object tmp187=document;
								Ol.f(ref tmp187);document=(SBXMLCore.TElXMLDOMDocument) tmp187;
							}
						} catch(System.Exception){}
					}
					if(isFault)
						_this.RaiseServiceFault();
					return;
				}
				replyDocument=new SBXMLCore.TElXMLDOMDocument();
				try{
					reply.Position=0L;
					replyDocument.LoadFromStream(reply);
					replyType=2;
					_this.M(0,"SOAPClient.ProcessReply.XMLDocument",replyDocument);
					message=new SBXMLSOAP.TElXMLSOAPMessage(null);
					try{
						message.LoadFromXML(replyDocument);
						replyType=3;
						_this.UpdateSOAPVersion(message);
						if(!(isFault)) isFault=_this.IsFaultReply(message);
						if(isFault) _this.LoadFaults(message);
						else if(message.Envelope.Body.EntryCount>0)
							replyElement=message.Envelope.Body[0].XMLElement;
						_this.M(0,"SOAPClient.ProcessReply.SOAPMessage",message);
					} finally{
						object tmp323=message;
						Ol.f(ref tmp323);message=(SBXMLSOAP.TElXMLSOAPMessage) tmp323;
					}
				} catch(System.Exception){
					object tmp327=replyDocument;
					Ol.f(ref tmp327);replyDocument=(SBXMLCore.TElXMLDOMDocument) tmp327;
					replyElement=null;
				}
				if(isFault)
					_this.RaiseServiceFault();
			} finally{
				if(isMultipart){
					object tmp339=reply;
					Ol.f(ref tmp339);reply=(System.IO.Stream) tmp339;
				}
			}
		}
		void DoBeforeReceiveAttachment(){
			if(ekm!=null)
				((IaE)ekm).FireBeforeReceiveAttachment();
		}
		bool DoBeforeSendAttachment(){
			bool result=true;
			if(ekm!=null){
				bool[] done=Ol.Ia(true);
				((IaE)ekm).FireBeforeSendAttachment(done);
				result=Ol.IC(done);
			}
			return result;
		}
		string GetFaultProperty(string name){
			string result=default(string);
			try{
				if(Ol.E(name,"FaultCount")){
					result=this.am().aX((long)faults.Count);
					return result;
				}
				string propertyName;
				int index;
				if((Ol.Z(name))){
					propertyName=Ol.g(name);
					index=Ol.s(name);
				} else{
					propertyName=name;
					index=0;
				}
				if(index<0 || index>=faults.Count)
					Ol.C(1048580,"Property index out of bound");
				SBXMLSOAPClient.TElXMLSOAPFault fault=faults[index] as SBXMLSOAPClient.TElXMLSOAPFault;
				if(Ol.E(propertyName,"FaultXML"))
					result=this.am().aX(SBXMLUtils.__Global.StringToXMLString(fault.XMLElement.OuterXML));
				else if(Ol.E(propertyName,"FaultActor"))
					result=this.am().aX(SBXMLUtils.__Global.StringToXMLString(fault.FaultActor));
				else if(Ol.E(propertyName,"FaultCode"))
					result=this.am().aX(SBXMLUtils.__Global.StringToXMLString(fault.FaultCode));
				else if(Ol.E(propertyName,"FaultDetail"))
					result=this.am().aX(SBXMLUtils.__Global.StringToXMLString(fault.Detail));
				else if(Ol.E(propertyName,"FaultString"))
					result=this.am().aX(SBXMLUtils.__Global.StringToXMLString(fault.FaultString));
				else
					Ol.j("Unknown config property name: "+name);
			} catch(Os){
				throw;
			} catch(System.Exception ex){
				yW.O(ex,1048580,"Invalid value");
			}
			return result;
		}
		#if !_NCSTUB_
		/// <exclude/>
		protected override void DG(object handler, object source){
			if(handler is IaE)
				ekm=(IaE) handler;
		}
		#endif
		
		/// <exclude/>
		protected override void LR(){base.LR();
}
		/**<summary>Specifies the input file to read data from.</summary>
<remarks>Specify the name of the input file to read XML from. If both <c>InputFile</c> and <c>InputStream</c>
 properties are specified, the component will raise an exception during processing.</remarks>
 */
		public string A(){
			return inputFile;
		}
		/// <exclude/>
		public void x(string value){
			inputFile=value;
		}
		/**<summary>Specifies the output file to write data to.</summary>
<remarks>This property specifies the name of the output file, the component will write XML to. If both <c>OutputFile</c>
 and <c>OutputStream</c> properties are specified, the component will raise an exception when
 processing.</remarks>
 */
		public string j(){
			return outputFile;
		}
		/// <exclude/>
		public void i(string value){
			outputFile=value;
		}
		/**<summary>Specifies the related file to be transmitted with the message.</summary>
<remarks>Specify the name of the input file to read related info from. If both <c>RelatedFile</c> and <c>RelatedStream</c>
 properties are specified, the component will raise an exception during processing.</remarks>
 */
		public string E(){
			return relatedFile;
		}
		/// <exclude/>
		public void U(string value){
			relatedFile=value;
		}
		/**<summary>Specifies the name of the related data file, received from the server.</summary>
<remarks>This property specifies the name of the output file, the component will write related MIME part to.</remarks>
 */
		public string V(){
			return relatedOutputFile;
		}
		/// <exclude/>
		public void o(string value){
			relatedOutputFile=value;
		}
		/**<summary>Specifies the input stream to read data from.</summary>
<remarks>This property contains the stream to read XML from. If both <c>InputFile</c> and <c>InputStream</c>
 properties are specified, the component will raise an exception during processing.</remarks>
 */
		public System.IO.Stream f(){
			return inputStream;
		}
		/// <exclude/>
		public void C(System.IO.Stream value){
			inputStream=value;
		}
		/**<summary>Specifies the output stream to write data to.</summary>
<remarks>This property contains the stream to write server response to. If both <c>OutputFile</c>
 and <c>OutputStream</c> properties are specified, the component will raise an exception
 when processing.</remarks>
 */
		public System.IO.Stream BP(){
			return outputStream;
		}
		/// <exclude/>
		public void M(System.IO.Stream value){
			outputStream=value;
		}
		/**<summary>Specifies the daa stream to read data from.</summary>
<remarks>Specify the stream to read related data from. If both <c>RelatedFile</c>
 and <c>RelatedStream</c> properties are specified, the component will raise an exception
 during processing.</remarks>
 */
		public System.IO.Stream BB(){
			return relatedStream;
		}
		/// <exclude/>
		public void W(System.IO.Stream value){
			relatedStream=value;
		}
		/**<summary>Specifies the related data stream, received from the server.</summary>
<remarks>This property contains the stream to write related MIME part to.</remarks>
 */
		public System.IO.Stream Bm(){
			return relatedOutputStream;
		}
		/// <exclude/>
		public void E(System.IO.Stream value){
			relatedOutputStream=value;
		}
		/**<summary>Specifies the array of bytes to read XML from.</summary>
<remarks>This property implements the same functionality as <c>SOAPClient.InputStream</c>
</remarks>
 */
		public byte[] Bh(){
			return inputBytes;
		}
		/// <exclude/>
		public void T(byte[] value){
			inputBytes=Ol.Iy(value);
		}
		/**<summary>Contains the server response.</summary>
 */
		public byte[] BN(){
			return outputBytes;
		}
		/**<summary>Specifies the related data bytes.</summary>
<remarks>This property specifies the input array with related data.
</remarks>
 */
		public byte[] BD(){
			return relatedBytes;
		}
		/// <exclude/>
		public void Y(byte[] value){
			relatedBytes=Ol.Iy(value);
		}
		/**<summary>Specify the binary data returned by server.</summary>
<remarks>This property specifies the output array to write binary data returned by server
 to.
</remarks>
 */
		public byte[] BY(){
			return relatedOutputBytes;
		}
		/**<summary>Specifies a character set that describes an encoding that is used by HTTP.</summary>
'utf-8'
*/
		public string Bl(){
			return charset;
		}
		/// <exclude/>
		public void j(string value){
			charset=value;
		}
		/**<summary>Specifies the value of the Content-Type header that HTTP sends for posting the SOAP message.</summary>
*/
		public string Bq(){
			return contentType;
		}
		/// <exclude/>
		public void g(string value){
			contentType=value;
		}
		/**<summary>Specifies the value to be sent to the SOAP server as the SOAPAction header to post
 to.</summary>
*/
		public string BR(){
			return soapAction;
		}
		/// <exclude/>
		public void B(string value){
			soapAction=value;
		}
		/**<summary>Specifies the version of the SOAP protocol to use.</summary>
<remarks>Use the <c>SOAPProtocolVersion</c> property to specify what version of the SOAP protocol
 this component uses. After processing has occurred, this property always contains the version
 of the protocol that was actually used.</remarks>
 */
		public int Bk(){
			return soapVersion;
		}
		/// <exclude/>
		public void s([OE("SOAPProtocolVersion")] int value){
			if((value==1 || value==2))
				soapVersion=value;
			else
				soapVersion=0;
		}
		/**<summary>Specifies that component should wrap the outgoing message using the specified element.</summary>
''
*/
		public string Bc(){
			return operationName;
		}
		/// <exclude/>
		public void LH(string value){
			operationName=value;
		}
		/**<summary>Specifies the namespace of the body element.</summary>
''
*/
		public string Bs(){
			return operationNamespace;
		}
		/// <exclude/>
		public void LL(string value){
			operationNamespace=value;
		}
		/// <exclude/>
		public string BO(){
			if(!(yW.Oi(replyElement)) || !(yW.Oi(replyDocument)))
				return "";
			return SBXMLUtils.__Global.XMLStringToString(replyElement.LocalName);
		}
		/// <exclude/>
		public string BA(){
			if(!(yW.Oi(replyElement)) || !(yW.Oi(replyDocument)))
				return "";
			return SBXMLUtils.__Global.XMLStringToString(replyElement.NamespaceURI);
		}
		/// <exclude/>
		public string BI(){
			if(!(yW.Oi(replyElement)) || !(yW.Oi(replyDocument)))
				return "";
			return SBXMLUtils.__Global.XMLStringToString(replyElement.OuterXML);
		}
		/// <exclude/>
		public string Bj(){
			if(!(yW.Oi(replyElement)) || !(yW.Oi(replyDocument)))
				return "";
			return SBXMLUtils.__Global.XMLStringToString(replyElement.TextContent);
		}
		/// <exclude/>
		public int BX(){
			return replyType;
		}
		/// <exclude/>
		public string Bw(){
			if(faults.Count>0)
				return (faults[0] as SBXMLSOAPClient.TElXMLSOAPFault).FaultActor;
			return "";
		}
		/// <exclude/>
		public string BE(){
			if(faults.Count>0)
				return (faults[0] as SBXMLSOAPClient.TElXMLSOAPFault).FaultCode;
			return "";
		}
		/// <exclude/>
		public string BV(){
			if(faults.Count>0)
				return (faults[0] as SBXMLSOAPClient.TElXMLSOAPFault).Detail;
			return "";
		}
		/// <exclude/>
		public string Bu(){
			if(faults.Count>0)
				return (faults[0] as SBXMLSOAPClient.TElXMLSOAPFault).FaultString;
			return "";
		}
		#if !_NCSTUB_
		/// <exclude/>
		protected override string Dk(string name){
			IaD _this=this;
			if(Ol.E(name,"UseSOAPAction"))
				return this.am().aX(useSOAPAction);
			if(Ol.E(name,"SOAPPrefix"))
				return this.am().aX(soapPrefix);
			if(Ol.E(name,"SkipInputProcessing"))
				return this.am().aX(skipInputProcessing);
			if(Ol.E(name,"SkipOutputParsing"))
				return this.am().aX(skipOutputParsing);
			if(Ol.E(name,"RelatedStartInfo"))
				return this.am().aX(relatedStartInfo);
			if(Ol.E(name,"RelatedType"))
				return this.am().aX(relatedType);
			if(Ol.E(name,"AttachmentFilename"))
				return this.am().aX(attachmentFilename);
			if(Ol.E(name,"AttachmentContentDescription"))
				return this.am().aX(attachmentContentDescription);
			if(Ol.E(name,"AttachmentContentId"))
				return this.am().aX(attachmentContentId);
			if(Ol.E(name,"AttachmentContentType"))
				return this.am().aX(attachmentContentType);
			else if(SBStrUtils.__Global.StringStartsWith(name,"Fault",true))
				return _this.GetFaultProperty(name);
			else
				return base.Dk(name);
		}
		/// <exclude/>
		protected override void I(string name,string value){
			if(Ol.E(name,"UseSOAPAction"))
				useSOAPAction=this.am().aw(value);
			else if(Ol.E(name,"SOAPPrefix"))
				soapPrefix=this.am().aJ(value);
			else if(Ol.E(name,"SkipInputProcessing"))
				skipInputProcessing=this.am().aw(value);
			else if(Ol.E(name,"SkipOutputParsing"))
				skipOutputParsing=this.am().aw(value);
			else if(Ol.E(name,"RelatedStartInfo"))
				relatedStartInfo=this.am().aJ(value);
			else if(Ol.E(name,"RelatedType"))
				relatedType=this.am().aJ(value);
			else if(Ol.E(name,"AttachmentFilename"))
				attachmentFilename=this.am().aJ(value);
			else if(Ol.E(name,"AttachmentContentDescription"))
				attachmentContentDescription=this.am().aJ(value);
			else if(Ol.E(name,"AttachmentContentId"))
				attachmentContentId=this.am().aJ(value);
			else if(Ol.E(name,"AttachmentContentType"))
				attachmentContentType=this.am().aJ(value);
			else base.I(name,value);
		}
		/// <exclude/>
		protected override void aO(){
			IaD _this=this;
			base.aO();
			_this.ResetProperties();
		}
		#endif
		
		/// <exclude/>
		#if !_NCSTUB_
		public IaD(object owner,object state) : base(owner,state){IaD _this=this;
			replyDocument=null;
			replyElement=null;
			faults=new System.Collections.ArrayList();
			_this.ResetProperties();
		}
		#endif
		/// <exclude/>
		public override void av(){
			IaD _this=this;
			_this.ClearFaults();
			object tmp3=faults;
			Ol.f(ref tmp3);faults=(System.Collections.ArrayList) tmp3;
			object tmp6=replyDocument;
			Ol.f(ref tmp6);replyDocument=(SBXMLCore.TElXMLDOMDocument) tmp6;
			replyElement=null;
			base.av();
		}
		/**<summary>Sends a SOAP request of the format that is currently set.</summary>
<remarks>Use the <c>SendMessage</c> method to post the current request.</remarks>
 */
		[Ov("SendMessage")]
		#pragma warning disable
		public void LK(string url){
			IaD _this=this;
			_this.ResetReply();
			if(Ol.h(url))
				Ol.C(1048577,"The URL is empty");
			try{
				System.IO.Stream request=new System.IO.MemoryStream();
				try{
					_this.PrepareMessage(request);
					base.B();
					System.IO.Stream response=new System.IO.MemoryStream();
					try{
						ekn.OutputStream=response;
						_this.SetRequestContentType();
						_this.M(0,"SOAPClient.BeforeSendMessage.HTTPSClient",ekn);
						ekn.Post(url,request,false);
						_this.M(0,"SOAPClient.AfterSendMessage.HTTPSClient",ekn);
						_this.ProcessReply();
					} finally{
						base.h();
						ekn.Close(true);
						ekn.OutputStream=null;
						object tmp18=response;
						Ol.f(ref tmp18);response=(System.IO.Stream) tmp18;
					}
				} finally{
					object tmp21=request;
					Ol.f(ref tmp21);request=(System.IO.Stream) tmp21;
				}
			} catch(Os){
				throw;
			} catch(System.Exception ex){
				yW.i(ex,"Failed to send the message");
			}
		}
		#pragma warning restore
		
		/**<summary>Sends a SOAP request with attachments of the format that is currently set.</summary>
<remarks>Use the <c>SendMessageWithAttachments</c> method to post the current request with the attachment
 to the SOAP server. Use the <c>RelatedStartInfo</c> property to
 specify the start parameter of the multipart/related message, use the <c>RelatedType</c>
 property to specify the type parameter of the multipart/related message.</remarks>
 */
		[Ov("SendMessageWithAttachments")]
		#pragma warning disable
		public void Y(string url,string contentId){
			IaD _this=this;
			_this.ResetReply();
			if(Ol.h(url))
				Ol.C(1048577,"The URL is empty");
			try{
				SBHTTPSCommon.TElHTTPMultipartWriterList parts=new SBHTTPSCommon.TElHTTPMultipartWriterList();
				try{
					System.IO.Stream message=new System.IO.MemoryStream();
					try{
						_this.PrepareMessage(message);
						string multipartType=relatedType;
						if(Ol.h(multipartType))
							if(!(Ol.h(contentType))) multipartType=contentType; else if(soapVersion==1) multipartType="text/xml"; else multipartType="application/soap+xml";
						SBHTTPSCommon.TElHTTPMultipartWriterPart soapPart=new SBHTTPSCommon.TElHTTPMultipartWriterPart();
						parts.Insert(0,soapPart);
						soapPart.ContentID=contentId;
						_this.SetRequestContentType();
						soapPart.ContentType=ekn.RequestParameters.ContentType;
						soapPart.ContentTransferEncoding="8bit";
						soapPart.Stream=message;
						soapPart.CloseStream=false;
						bool done;
						System.IO.Stream attachment;
						while(true){
							done=_this.DoBeforeSendAttachment();
							if(!(Ol.h(relatedFile) || relatedStream==null))
								Ol.C(1048578,"Either input filename or input stream should be specified, but not both");
							if(!(Ol.h(relatedFile) || !System.IO.File.Exists(relatedFile)))
								Ol.C(33554433,"The input file does not exist");
							if(!(Ol.h(relatedFile))) attachment=yW.K(relatedFile); else if(relatedStream==null) attachment=yW.i(relatedBytes); else attachment=relatedStream;
							attachment.Position=0L;
							int index=parts.AddContentStream(attachmentContentId,attachmentContentType,attachment,!(attachment==(object)(relatedStream)));
							SBHTTPSCommon.TElHTTPMultipartWriterPart attachmentPart=parts[index];
							attachmentPart.Filename=attachmentFilename;
							attachmentPart.ContentDescription=attachmentContentDescription;
							if(done) break;
						}
						base.B();
						System.IO.Stream response=new System.IO.MemoryStream();
						try{
							ekn.OutputStream=response;
							_this.SetRequestContentType();
							_this.M(0,"SOAPClient.BeforeSendMessageWithAttachments.HTTPSClient",ekn);
							_this.M(0,"SOAPClient.BeforeSendMessageWithAttachments.HTTPMultipartWriterList",parts);
							ekn.PostMultipart(url,SBHTTPSCommon.TSBHTTPMultipartMode.hmpRelated,contentId,relatedStartInfo,multipartType,parts);
							_this.M(0,"SOAPClient.AfterSendMessageWithAttachments.HTTPSClient",ekn);
							_this.ProcessReply();
						} finally{
							base.h();
							ekn.Close(true);
							ekn.OutputStream=null;
							object tmp160=response;
							Ol.f(ref tmp160);response=(System.IO.Stream) tmp160;
						}
					} finally{
						object tmp163=message;
						Ol.f(ref tmp163);message=(System.IO.Stream) tmp163;
					}
				} finally{
					object tmp166=parts;
					Ol.f(ref tmp166);parts=(SBHTTPSCommon.TElHTTPMultipartWriterList) tmp166;
				}
			} catch(Os){
				throw;
			} catch(System.Exception ex){
				yW.i(ex,"Failed to send the message");
			}
		}
		#pragma warning restore
		
		/**<summary>Indicates the version of the SOAP protocol that the component is using.</summary>
<remarks>Use the <c>SOAPProtocolVersion</c> property to specify what version of the SOAP protocol
 this component is using. After processing has occurred, this property always contains the version
 of the protocol that was actually used.</remarks>
 */
		[OE("SOAPProtocolVersion")]
		public int z_{
			get{
				IaD _this=this;
				return _this.Bk();
			}

			set{
				IaD _this=this;
				_this.s(value);
			}
		}
		
		/**<summary>Indicates the type of the reply returned by the server.</summary>
 */
		[OE("SOAPResponseTypeEnum")]
		public int aa_{
			get{
				IaD _this=this;
				return _this.BX();
			}
		}
		
		/**<summary>Returns the fault code of the received server reply.</summary>
<remarks>This property specifies the contents of the <c>faultcode</c> element of the current SOAP message.
</remarks>
 */
		public string Bf(){
			IaD _this=this;
			return _this.BE();
		}
		
		/**<summary>Returns the descriptive information about a SOAP fault.</summary>
<remarks>This property specifies the contents of the <c>faultstring</c> element of the current SOAP message.
</remarks>
 */
		public string Bz(){
			IaD _this=this;
			return _this.Bu();
		}
		
		#if !_NCSTUB_
		/// <exclude/>
		public override Of.BM am(){
			return IaD.px.Instance;
		}
		#endif
				private void RaiseServiceFault(){
					IaD _this=this;
					if(!(Ol.h(_this.Bf())) && !(Ol.h(_this.Bz())))
						Ol.O(33554438,"SOAP service failed, code: {0}, message: {1}",new object[]{_this.Bf(),_this.Bz()});
					else if(!(Ol.h(_this.Bf())))
						Ol.O(33554438,"SOAP service failed, code: {0}",new object[]{_this.Bf()});
					else
						Ol.C(33554438,"SOAP service failed");
				}
				void UpdateSOAPVersion(SBXMLSOAP.TElXMLSOAPMessage msg){
					if(msg.SOAPVersion==1) soapVersion=1; else if(msg.SOAPVersion==2) soapVersion=2;
				}
				bool IsFaultReply(SBXMLSOAP.TElXMLSOAPMessage msg){
					bool result=false;
					if(msg.Envelope.Body.EntryCount>0){
						SBXMLCore.TElXMLDOMElement entry=msg.Envelope.Body[0].XMLElement;
						if(entry.LocalName == "Fault" && entry.NamespaceURI == msg.Envelope.XMLElement.NamespaceURI)
							result=true;
					}
					return result;
				}
				void LoadFaults(SBXMLSOAP.TElXMLSOAPMessage msg){
					int last=msg.Envelope.Body.EntryCount-1;
					int index=0;
					if(index<=last){
						last++;
						do{
							SBXMLCore.TElXMLDOMElement entry =
								msg.Envelope.Body[index].XMLElement;
							SBXMLSOAPClient.TElXMLSOAPFault fault =
								new SBXMLSOAPClient.TElXMLSOAPFault(msg.SOAPVersion,
								                                    msg.Envelope.NamespaceURI);
							try{
								fault.LoadFromXML(entry);
								faults.Add(fault);
							} catch(System.Exception){
								object tmp132=fault;
								Ol.f(ref tmp132);fault=(SBXMLSOAPClient.TElXMLSOAPFault) tmp132;
							}
							index=index+1;
						} while(index != last);
					}
				}
		/// <exclude/>
		/// <exclude />
				public new class px : gj.BS{
					internal static readonly IaD.px Instance;
					public px(){}
					public override System.Type az(){return typeof(IaD);}
					public override object y(object owner,object state){return new IaD(owner,state);}
					static px(){Instance = new IaD.px();}
					public override void LN(){base.LN();
}
					public override void LD(){base.LD();
}
				}
	}
	///<system-remark>
	/// This class is used for verifying XAdES signatures.
	/// 
	///</system-remark>
	[Oh("XAdESVerifier",1797,"")]
	public class Iap : ICb {
		/// <exclude/>
		#if !_NCSTUB_
		protected override void La(object handler){
			fqd=null;
			if(handler is IaR)
				elv=(IaR) handler;
		}
		#endif
		
		/// <exclude/>
		#if !_NCSTUB_
		protected override void LL(SBXMLSig.TElXMLVerifier verifier){
			Iap _this=this;
			base.LL(verifier);
			verifier.XAdESProcessor=new SBXMLAdESIntf.TElXAdESVerifier(null);
			_this.f(verifier.XAdESProcessor);
			_this.M(0,elw+".AfterPrepareVerifier.XAdESVerifier",verifier.XAdESProcessor);
		}
		#endif
		
		/// <exclude/>
		#if !_NCSTUB_
		public Iap(object owner,object state) : base(owner,state){
			elw="XAdESVerifier";
		}
		#endif
		
		/// <exclude/>
		public override void av(){
			base.av();
		}
		
		#if !_NCSTUB_
		/// <exclude/>
		public override Of.BM am(){
			return Iap.pr.Instance;
		}
		#endif
		
		/// <exclude/>
		/// <exclude />
		public new class pr : ICb.pW{
			internal static readonly Iap.pr Instance;
			public pr(){}
			public override System.Type az(){return typeof(Iap);}
			public override object y(object owner,object state){return new Iap(owner,state);}
			static pr(){Instance = new Iap.pr();}
		}
	}
}
