/*
 * Builds a MIME mail message from HTML held in a string, a stream or a file. LoadHtml either
 * copies the source straight into the HTML buffer or feeds it to the HTML parser, whose callbacks
 * (AppendText, WriteStartTag, WriteEndTag and the rest) rebuild the HTML while deriving a
 * plain-text copy and rewriting local image, link and background references into cid: references
 * held in the image and linked-file lists. BuildMessage then lays out the plain text, HTML,
 * images, attachments and linked files as a single body or a multipart MIME message, written to
 * memory or a base64 temporary file. Send reloads a pending source, builds the message if needed
 * and runs the base send under a busy guard. Settings pass through HandleProperty, and events
 * reach the owner only when it is a MailEventSink.
 */
namespace KerberosClient;

using IPWorks.KeyChecks;
using System;
using System.Globalization;
using System.IO;

/// <summary>
/// Keeps two parallel output buffers, htmlText for the rewritten HTML and plainText for the derived
/// text, which the parser callbacks fill side by side.
/// </summary>
internal class HtmlMessageBuilder:MailComponentBase,IMailSettings{
	private int currentAction;
	private bool useTempFile;
	private bool overrideFilename;
	/// <summary>
	/// When false, source text is copied into htmlText unchanged and plainText stays empty; when
	/// true, it goes through the parser callbacks.
	/// </summary>
	private bool parsingHtml;
	/// <summary>
	/// True between a PRE start tag and its end tag, so AppendText keeps whitespace as is in the
	/// plain text.
	/// </summary>
	private bool preformatted;
	/// <summary>
	/// True inside a Style element; combined with removeStyleContent it makes AppendText drop the
	/// text.
	/// </summary>
	private bool inStyle;
	/// <summary>
	/// Lets Send skip BuildMessage when a message is already built; DoAction clears it after every
	/// send.
	/// </summary>
	private bool messageBuilt;
	private bool skipEmptyPlaintextPart;
	private bool convertImgDataToCid;
	private bool removeStyleContent;
	protected internal FilePath tempFile;
	private TextBuffer plainText;
	private TextBuffer htmlText;
	/// <summary>
	/// Set when HTML text or a source file is assigned, so ReloadSource parses again at send time;
	/// LoadHtml clears it.
	/// </summary>
	private bool reloadPending;
	/// <summary>
	/// True after WritePlainText, so ReloadSource can restore caller-written plain text that a
	/// reload would otherwise wipe; LoadHtml clears it.
	/// </summary>
	private bool plainTextSet;
	private DataSource sourceStream;
	private HtmlParser parser;
	private MailEventSink eventSink;
	/// <summary>
	/// Set from a BASE tag's HREF and joined by CombinePath with relative attribute values that
	/// follow it.
	/// </summary>
	private string baseUrl="";
	private string[] excludeTags=new string[0];
	/// <summary>
	/// Name of the exclude tag that is open right now; while it is non-empty, AppendText adds
	/// nothing. Only one open tag is tracked at a time.
	/// </summary>
	private string excludedTag="";
	/// <summary>
	/// Entries are BinaryParameter objects looked up by GetRealm, with the content id kept as the
	/// user name and either a file name or in-memory bytes.
	/// </summary>
	private ObjectList images=new ObjectList();
	private ObjectList linkedFiles=new ObjectList();
	private ObjectList attachments=new ObjectList();
	/// <summary>
	/// Headers of the outer MIME object from the last build; GetMessageText appends them to the
	/// base text.
	/// </summary>
	private string messageHeaders="";
	private string currentDirectory="";
	private string sourceFile="";
	private string htmlSource="";
	private string tempFilePath="";
	/// <summary>
	/// Passed via _DMh for each text part that BuildMessage creates.
	/// </summary>
	private int messageTextEncoding=1;
	private string outerMimeContentType="";
	/// <summary>
	/// Keeps a typed reference only when the target is a MailEventSink; with any other target the
	/// On* forwarders send nothing.
	/// </summary>
	public HtmlMessageBuilder(object eventTarget,object eventState):base(eventTarget,eventState){
		if(eventTarget is MailEventSink){
			eventSink=(MailEventSink)eventTarget;
		}
		Initialize();
	}
	/// <summary>
	/// Returns every field to its default and creates a new parser that calls back into this
	/// object. Reset runs this too, so it also drops images, attachments, loaded text and settings
	/// such as ExcludeTags.
	/// </summary>
	private void Initialize(){
		_fZD(60);
		currentAction=0;
		useTempFile=false;
		overrideFilename=false;
		parsingHtml=false;
		preformatted=false;
		inStyle=false;
		messageBuilt=false;
		skipEmptyPlaintextPart=false;
		baseUrl="";
		images=new ObjectList();
		linkedFiles=new ObjectList();
		attachments=new ObjectList();
		tempFile=null;
		plainText=null;
		htmlText=null;
		messageHeaders="";
		currentDirectory="";
		sourceFile="";
		htmlSource="";
		tempFilePath="";
		messageTextEncoding=1;
		removeStyleContent=false;
		excludeTags=new string[0];
		excludedTag="";
		outerMimeContentType="";
		sourceStream=null;
		parser=null;
		reloadPending=false;
		plainTextSet=false;
		plainText=new TextBuffer();
		htmlText=new TextBuffer();
		parser=new HtmlParser(this,_KMD);
		parser._b1B("HTMLComments=true");
		parser._b1B("ValidateLessThanSign=false");
	}
	public override void Reset(){
		Initialize();
	}
	public override void Dispose(bool disposing){
		if(parser!=null){
			parser.Dispose();
		}
		base.Dispose(disposing);
	}
	public override void SetOwner(object eventTarget){
		if(eventTarget is MailEventSink){
			eventSink=(MailEventSink)eventTarget;
		}
		base.SetOwner(eventTarget);
	}
	public override void Send(){
		DoAction(1);
	}
	public override void Abort(){
		DoAction(0);
	}
	/// <summary>
	/// Non-zero only while DoAction is running a send.
	/// </summary>
	public override int GetStatus(){
		return currentAction;
	}
	/// <summary>
	/// Base message text followed by the headers of the last built MIME object, so the headers make
	/// up the message header block.
	/// </summary>
	public override string GetMessageText(){
		return base.GetMessageText()+messageHeaders;
	}
	public string GetTempFilePath(){
		return tempFilePath;
	}
	public void SetTempFilePath(string value){
		tempFilePath=TextUtil._Oab(value);
	}
	public string GetOuterMimeContentType(){
		return outerMimeContentType;
	}
	public void SetOuterMimeContentType(string value){
		outerMimeContentType=value;
	}
	public bool GetUseTempFile(){
		return useTempFile;
	}
	public void SetUseTempFile(bool value){
		useTempFile=value;
	}
	public void SetMessageTextEncoding(int value){
		messageTextEncoding=value;
	}
	protected internal virtual bool ShouldUseTempFile(){
		return useTempFile;
	}
	/// <summary>
	/// Picks a layout from partCount = 1 + images + attachments + linked files. Part 0 is the body;
	/// images, then attachments, then linked files fill the later slots in that order. Example: 2
	/// images and 1 attachment give 4 parts: the body at 0, images at 1 and 2, the attachment at 3.
	/// </summary>
	protected internal void BuildMessage(){
		DataSource output=null;
		try{
			// A temporary file receives base64-wrapped output; otherwise output collects in an
			// in-memory ByteBuffer that is appended to the body at the end.
			if(ShouldUseTempFile()){
				tempFile=FilePath._o7F(tempFilePath);
				try{
					output=DataSource._0sD(new Base64Wrapper(DataSource._w1E(new CertFile(tempFile))));
				}
				catch(IOException){
					throw new MailException(_mOG,"Error creating temporary file.");
				}
			}
			else{
				output=new ByteBuffer();
			}
			MimeMessage alternative=null;
			MimeMessage mail=new MimeMessage(null,_KMD);
			int partCount=1+images.Count+attachments.Count+linkedFiles.Count;
			// Nothing but plain text, so no MIME structure: the plain text becomes the message
			// text as is.
			if(partCount==1&&htmlText._Ebf==0){
				//text only
				base.WritePlainText(plainText._PAB());
				_4Zd(GetMessageText());
			}
			else if((skipEmptyPlaintextPart)&&(partCount==1)&&(htmlText._Ebf>0)&&(plainText._Ebf==0)){
				//HTML only
				base.WritePlainText(htmlText._PAB());
				// With SkipEmptyPlaintextPart, a message with only HTML and empty plain text sends
				// the HTML as the sole body.
				_4Zd(GetMessageText());
			}
			else{
				mail._b1B("MaxParts="+partCount.ToString()+3.ToString());
				// Fills one empty part per slot so the later steps can set each part by index.
				mail._Khc().Clear();
				for(int i=0; i<partCount; i++){
					mail._Khc().Add(new MimePart());
				}
				// HTML is present: builds a two-part multipart/alternative with plain text at
				// index 0 and HTML at index 1, both tagged with the current charset when one is
				// set.
				if(htmlText._Ebf>0){
					alternative=new MimeMessage(null,_KMD);
					alternative._Khc().Add(new MimePart());
					alternative._Khc().Add(new MimePart());
					alternative._Gde(_LQc());
					alternative._pw("multipart/alternative");
					//plain text part
					alternative._4Id(0,MimeEncoding._nYH(plainText._PAB()));
					alternative._JHA(0,"text/plain");
					alternative._DMh(0,messageTextEncoding);
					//HTML part
					alternative._4Id(1,MimeEncoding._nYH(htmlText._PAB()));
					alternative._DMh(1,messageTextEncoding);
					alternative._JHA(1,"text/html");
					string charset=MimeEncoding._Fvh();
					if(charset.Length>0){
						alternative._6nD(0,"charset=\""+charset+"\"");
						alternative._6nD(1,"charset=\""+charset+"\"");
					}
					if(partCount>1){
						// HTML-only body inside a multipart message when SkipEmptyPlaintextPart is
						// on and the plain text is empty; otherwise the whole alternative block
						// becomes part 0.
						if((skipEmptyPlaintextPart)&&(plainText._Ebf==0)&&(htmlText._Ebf>0)){
							if(MimeEncoding._Fvh().Length!=0) mail._6nD(0,"charset=\""+MimeEncoding._Fvh()+"\"");
							mail._4Id(0,htmlText==null?PlatformInfo._XJD:MimeEncoding._nYH(htmlText._PAB()));
							mail._JHA(0,"text/html");
							mail._DMh(0,messageTextEncoding);
						}
						else{
							alternative._ISG();
							// The serialized alternative's content and its headers become outer
							// part 0.
							mail._4Id(0,alternative._qse());
							mail._DMh(0,4);
							mail._fU(0,alternative._A9E());
						}
					}
					else{
						// No other parts: the alternative block is itself the message, so its body
						// goes to output, its headers go to messageHeaders and the text is
						// replaced by a MIME preamble.
						alternative._3wA(output);
						messageHeaders=alternative._A9E();
						base.WritePlainText("\r\nThis is a message encoded in MIME format.\r\n\r\n");
						if(ShouldUseTempFile()){
							_sih(tempFile._1eE());
						}
					}
				}
				else if(partCount>1){
					// No HTML but other parts exist: the plain text becomes part 0 as text/plain.
					if(MimeEncoding._Fvh().Length!=0) mail._6nD(0,"charset=\""+MimeEncoding._Fvh()+"\"");
					mail._4Id(0,plainText==null?PlatformInfo._XJD:MimeEncoding._nYH(plainText._PAB()));
					mail._JHA(0,"text/plain");
					mail._DMh(0,messageTextEncoding);
				}
				else{
					base.WritePlainText(plainText._PAB());
				}
				//more than one part, encode the complete message
				if(partCount>1){
					// An explicit OuterMimeContentType wins; otherwise images make it
					// multipart/related so cid: references resolve, and anything else gives
					// multipart/mixed.
					if(outerMimeContentType.Length>0){
						mail._pw(outerMimeContentType);
					}
					else{
						if(images.Count>0){
							mail._pw("multipart/related");
						}
						else{
							mail._pw("multipart/mixed");
						}
					}
					// Starts at 1 because part 0 already holds the body.
					int partIndex=1;
					for(int i=0; i<images.Count; i++){
						string fileName=GetImage(i).GetName();
						fileName=ResolvePath(fileName);
						byte[] data=GetImage(i).GetData();
						// Images from data URIs carry their bytes and default to image/bmp when
						// they have no type; the rest are read from disk through the resolved path
						// and must exist, or a MailException is thrown.
						if(data!=null&&data.Length!=0){
							mail._4Id(partIndex,((BinaryParameter)images[i]).GetData());
							string imageType=GetImage(i).GetValue();
							mail._JHA(partIndex,TextUtil.IsEmpty(imageType)?"image/bmp":imageType);
						}
						else{
							CheckFileExists(fileName);
							mail._f7D(partIndex,fileName);
						}
						string contentId=GetImage(i).GetUserName();
						// The content id goes in angle brackets and the part is marked inline, so
						// the HTML's cid: references match it.
						mail._XV(partIndex,"<"+contentId+">");
						mail._d8b(partIndex,"inline");
						partIndex++;
					}
					for(int i=0; i<GetAttachmentCount(); i++){
						ObjectList parts=mail._Khc();
						Attachment attachment=(Attachment)attachments[i];
						if(overrideFilename){
							attachment._VoF(attachment._LCB());
						}
						parts._HKC(attachment,partIndex);
						partIndex++;
					}
					//add the referenced files such as style sheets
					for(int i=0; i<linkedFiles.Count; i++){
						string fileName=GetLinkedFileName(i);
						// The content id is looked up before the path is resolved, so it matches
						// the name stored while parsing rather than the resolved path.
						string contentId=GetLinkedFileContentId(i,fileName);
						fileName=ResolvePath(fileName);
						CheckFileExists(fileName);
						mail._f7D(partIndex,fileName);
						mail._XV(partIndex,"<"+contentId+">");
						mail._DMh(partIndex,2);
						string extension="";
						// The extension runs from the last dot, and the comparison with ".css" is
						// case-sensitive: "site.CSS" takes the other branch and uses the stored
						// content type.
						if(fileName.LastIndexOf(".",StringComparison.OrdinalIgnoreCase)>=0){
							extension=TextUtil._0aD(fileName,fileName.LastIndexOf(".",StringComparison.OrdinalIgnoreCase));
						}
						if(extension.Equals(".css")){
							mail._DMh(partIndex,1);
							mail._JHA(partIndex,"text/css");
						}
						else{
							mail._DMh(partIndex,2);
							mail._JHA(partIndex,GetLinkedFileContentType(i));
						}
						partIndex++;
					}
					mail._3wA(output);
					messageHeaders=mail._A9E();
					base.WritePlainText("\r\nThis is a message encoded in MIME format.\r\n\r\n");
					if(ShouldUseTempFile()){
						_sih(tempFile._1eE());
					}
				}
			}
			// Without a temporary file, the serialized output is added after the current plain
			// text, which is the preamble or the plain body. Headers are parsed first so that a
			// base64 Content-Transfer-Encoding converts that text through _lW and _xjd before the
			// output bytes follow it.
			if(!(ShouldUseTempFile())){
				ObjectList headers=new ObjectList();
				string body=base.GetPlainText();
				HeaderUtil._vkE(headers,GetMessageText());
				TextParameter transferEncoding=HeaderUtil._NaD(headers,"Content-Transfer-Encoding");
				if((transferEncoding!=null)&&(transferEncoding.GetValue().Equals("base64"))){
					body=TextUtil._xjd(TextUtil._lW(body));
				}
				base.WritePlainText(body+TextUtil._YE(((ByteBuffer)output)._Qaf()));
			}
			messageBuilt=true;
		}
		finally{
			// Output is always closed, even when the build throws; IO errors on close are ignored.
			if(output!=null){
				try{
					output._YZc();
				}
				catch(IOException){
				}
			}
		}
	}
	/// <summary>
	/// Runs only when a source was assigned since the last load. It passes false so images and
	/// linked files stay listed, and it puts back plain text written through WritePlainText,
	/// because LoadHtml empties plainText.
	/// </summary>
	protected internal void ReloadSource(){
		if(reloadPending){
			string data="";
			bool keepPlainText=plainTextSet;
			if(keepPlainText){
				data=plainText._PAB();
			}
			LoadHtml(false);
			if(keepPlainText){
				plainText._bdD(0);
				plainText._WRA(data);
			}
		}
	}
	/// <summary>
	/// Action 0 aborts through _kJI; action 1 sends. The busy check and the status change happen
	/// under a lock on _KMD, so a second Send during a running one throws error 166. The finally
	/// block always clears messageBuilt, deletes any temporary file (a failure is reported through
	/// _x7G, not thrown) and sets the status back to 0.
	/// </summary>
	private void DoAction(int action){
		switch(action){
		case 0:
			//cancel
			_kJI();
			break;
		case 1:
			//send
			ReloadSource();
			lock(_KMD){
				if(currentAction!=0){
					throw new MailException(166,"Busy performing current action.");
				}
				_geA();
				currentAction=action;
			}
			try{
				if(!(messageBuilt)){
					BuildMessage();
				}
				_aUC(3);
			}
			finally{
				messageBuilt=false;
				if(tempFile!=null){
					try{
						tempFile._pAE();
					}
					catch(Exception){
						_x7G(new MailException(_b9i,"Could not delete temporary file \""+tempFile._3ig()+"\"."));
					}
					tempFile=null;
				}
				lock(_KMD){
					currentAction=0;
					_f4f();
					_Wai();
				}
			}
			break;
		}
	}
	/// <summary>
	/// Also clears messageHeaders so headers from an earlier build are not appended to the next
	/// message text.
	/// </summary>
	protected internal override void ClearAttachments(){
		if(attachments!=null){
			attachments.Clear();
		}
		base.ClearAttachments();
		messageHeaders="";
	}
	/// <summary>
	/// For each known name, a bare entry returns the current value as a string; otherwise the value
	/// is stored and "" is returned. HTMLComments goes to the parser and unknown names go to the
	/// base class. ExcludeTags is split and joined on commas.
	/// </summary>
	protected internal override string HandleProperty(SettingEntry entry){
		if(entry.NameMatches("CurrentDirectory")){
			if(entry.IsBare()){
				return GetCurrentDirectory();
			}
			SetCurrentDirectory(entry.GetValue());
		}
		else if(entry.NameMatches("TempFilePath")){
			if(entry.IsBare()){
				return GetTempFilePath();
			}
			SetTempFilePath(entry.GetValue());
		}
		else if(entry.NameMatches("OuterMimeContentType")){
			if(entry.IsBare()){
				return GetOuterMimeContentType();
			}
			SetOuterMimeContentType(entry.GetValue());
		}
		else if(entry.NameMatches("OverrideFilename")){
			if(entry.IsBare()){
				return (GetOverrideFilename()).ToString();
			}
			else{
				SetOverrideFilename(entry.GetBool());
			}
		}
		else if(entry.NameMatches("AttachmentType")){
			int index=entry.GetIndex();
			if(entry.IsBare()){
				return ((Attachment)attachments[index])._RlI();
			}
			((Attachment)attachments[index])._ODD(entry.GetValue());
		}
		else if(entry.NameMatches("MessageTextEncoding")){
			if(entry.IsBare()){
				return (messageTextEncoding).ToString();
			}
			messageTextEncoding=entry.GetInt();
		}
		else if(entry.NameMatches("HTMLComments")){
			return parser._hAg(entry);
		}
		else if(entry.NameMatches("UseTempFile")){
			if(entry.IsBare()){
				return (GetUseTempFile()).ToString();
			}
			SetUseTempFile(entry.GetBool());
		}
		else if(entry.NameMatches("AttachmentEncoding")){
			int index=entry.GetIndex();
			if(entry.IsBare()){
				return ((Attachment)attachments[index])._ffh().ToString();
			}
			((Attachment)attachments[index])._ogb(entry.GetInt());
		}
		else if(entry.NameMatches("ConvertImgData2CID")){
			if(entry.IsBare()){
				return convertImgDataToCid.ToString();
			}
			convertImgDataToCid=entry.GetBool();
		}
		else if(entry.NameMatches("RemoveStyleContent")){
			if(entry.IsBare()){
				return removeStyleContent.ToString();
			}
			removeStyleContent=entry.GetBool();
		}
		else if(entry.NameMatches("ExcludeTags")){
			if(entry.IsBare()){
				return TextUtil._ZKI(excludeTags,",");
			}
			excludeTags=TextUtil._mlh(entry.GetValue(),",",true,false);
		}
		else if(entry.NameMatches("SkipEmptyPlaintextPart")){
			if(entry.IsBare()){
				return skipEmptyPlaintextPart.ToString();
			}
			skipEmptyPlaintextPart=entry.GetBool();
		}
		else{
			return base.HandleProperty(entry);
		}
		return "";
	}
	/// <summary>
	/// The stream is read again on every LoadHtml, but only while htmlSource is empty.
	/// reloadPending is not set here, so Send does not read the stream again.
	/// </summary>
	public void LoadFromStream(DataSource reader){
		sourceStream=reader;
		plainTextSet=false;
		LoadHtml(true);
	}
	private void CheckFileExists(string fileName){
		if(!(new FilePath(fileName))._9Yc()){
			throw new MailException(_Toe,"File '"+fileName+"' does not exist.");
		}
	}
	public ObjectList GetAttachments(){
		return attachments;
	}
	public Attachment GetAttachment(int index){
		EnsureAttachment(index);
		return (Attachment)attachments[index];
	}
	/// <summary>
	/// Throws for indexes outside the list and fills an empty slot with a new Attachment on first
	/// access.
	/// </summary>
	internal void EnsureAttachment(int index){
		if(index<0||index>=attachments.Count){
			throw new MailException(202,"Invalid AttachmentIndex.");
		}
		if(attachments[index]==null){
			attachments._HKC(new Attachment(),index);
		}
	}
	public int GetAttachmentCount(){
		return attachments.Count;
	}
	/// <summary>
	/// Negative counts are ignored.
	/// </summary>
	private void ResizeAttachments(int count){
		if(count>=0){
			attachments._Dmc(count);
		}
	}
	public bool GetOverrideFilename(){
		return overrideFilename;
	}
	public void SetOverrideFilename(bool value){
		overrideFilename=value;
	}
	/// <summary>
	/// Forces parsing on for one load so the buffers hold parsed output, and restores the earlier
	/// flag even if loading throws.
	/// </summary>
	public void ParseSource(){
		bool wasParsing=IsParsingHtml();
		SetParsingHtml(true);
		try{
			LoadHtml(true);
		}
		finally{
			SetParsingHtml(wasParsing);
		}
	}
	/// <summary>
	/// Grows the list by one; EnsureAttachment inside GetAttachment then creates the new entry that
	/// receives the file name.
	/// </summary>
	public void AddAttachment(string fileName){
		ResizeAttachments(GetAttachmentCount()+1);
		GetAttachment(GetAttachmentCount()-1)._pIB(fileName);
	}
	private void ClearResources(){
		images.Clear();
		linkedFiles.Clear();
	}
	/// <summary>
	/// Empties both buffers and the per-parse state, resets the parser, then reads in
	/// 4096-character chunks: first htmlSource if it is non-empty, otherwise the stream, and after
	/// that sourceFile if one is set, so both can add to the same buffers. Any IOException becomes
	/// a MailException.
	/// </summary>
	private void LoadHtml(bool clearResources){
		if(clearResources){
			ClearResources();
		}
		plainText._bdD(0);
		htmlText._bdD(0);
		preformatted=false;
		inStyle=false;
		baseUrl="";
		excludedTag="";
		parser._BcI();
		parser._Ywg(_nCi());
		char[] buffer=new char[4096];
		TextReader reader;
		int read;
		try{
			if(((htmlSource.Length>0)||(sourceStream!=null))){
				if(htmlSource.Length>0){
					reader=new StringReader(htmlSource);
				}
				else{
					// The stream is decoded with the current MIME charset.
					reader=PlatformHelper.CreateTextReaderEncoding(sourceStream,MimeEncoding._Fvh());
				}
				while(((read=reader.Read(buffer,0,buffer.Length))>0)){
					if(parsingHtml){
						parser._HsC(buffer,0,read);
					}
					else{
						htmlText._tIB(buffer,0,read);
					}
				}
			}
			//read the HTML from the source file
			if(sourceFile.Length>0){
				DataSource fileSource=null;
				try{
					fileSource=DataSource._0sD(new TextStreamWrapper(DataSource._w1E(new FileInputStream(sourceFile))));
					reader=PlatformHelper.CreateTextReaderEncoding(fileSource,MimeEncoding._Fvh());
					while(((read=reader.Read(buffer,0,buffer.Length))>0)){
						if(parsingHtml){
							parser._HsC(buffer,0,read);
						}
						else{
							htmlText._tIB(buffer,0,read);
						}
					}
				}
				finally{
					try{
						if(fileSource!=null){
							fileSource._YZc();
						}
					}
					catch(Exception){
					}
				}
			}
		}
		catch(IOException){
			throw new MailException(_jRf,"Cannot read file.");
		}
		parser._bjB(false);
		reloadPending=false;
		plainTextSet=false;
	}
	public BinaryParameter GetImage(int index){
		EnsureImage(index);
		return (BinaryParameter)(images[index]);
	}
	/// <summary>
	/// Throws for indexes outside the list and fills an empty slot with a new BinaryParameter on
	/// first access.
	/// </summary>
	internal void EnsureImage(int index){
		if(index<0||index>=images.Count){
			throw new MailException(202,"Invalid ImageIndex.");
		}
		if(images[index]==null){
			images._HKC(new BinaryParameter(),index);
		}
	}
	public ObjectList GetImages(){
		return images;
	}
	public string GetHtmlText(){
		return htmlText._PAB();
	}
	/// <summary>
	/// Loads at once with the parsing setting in effect, and marks a reload so Send parses again
	/// with the setting in effect at send time.
	/// </summary>
	public void SetHtmlText(string value){
		htmlSource=value;
		reloadPending=true;
		plainTextSet=false;
		LoadHtml(true);
	}
	public string GetCurrentDirectory(){
		return currentDirectory;
	}
	/// <summary>
	/// An empty value becomes ".", so relative paths resolve against the working directory.
	/// </summary>
	public void SetCurrentDirectory(string value){
		if(value.Equals("")){
			value=".";
		}
		currentDirectory=value;
	}
	/// <summary>
	/// Trims the value; rooted paths are returned unchanged and others are joined with
	/// currentDirectory through FilePath.
	/// </summary>
	private string ResolvePath(string value){
		value=value.Trim();
		if(Path.IsPathRooted(value)){
			return value;
		}
		else{
			return new FilePath(currentDirectory,value)._1eE();
		}
	}
	public string GetSourceFile(){
		return sourceFile;
	}
	/// <summary>
	/// Loads the file before the directory changes, then sets the current directory from
	/// FilePath._CYi of the path as given.
	/// </summary>
	public void SetSourceFile(string value){
		sourceFile=TextUtil._Oab(value);
		reloadPending=true;
		plainTextSet=false;
		LoadHtml(true);
		if(value.Length>0){
			FilePath file=new FilePath(value);
			SetCurrentDirectory(file._CYi());
		}
	}
	/// <summary>
	/// Letters and digits are kept; every other character goes to _CjG as its numeric code. For
	/// "a.gif", '.' goes in as 46 and the other characters stay as they are.
	/// </summary>
	private string MakeContentId(string value){
		TextBuffer result=new TextBuffer();
		for(int i=0; i<value.Length; i++){
			char c=value[i];
			if(char.IsLetterOrDigit(c)){
				result._ZhH(c);
			}
			else{
				result._CjG((int)c);
			}
		}
		return result._PAB();
	}
	/// <summary>
	/// Linear search with exact, case-sensitive equality on GetRealm; returns -1 when nothing
	/// matches.
	/// </summary>
	private int FindByName(string value,ObjectList list){
		for(int i=0; i<list.Count; i++){
			if((((PrincipalInfo)(list[i])).GetRealm()).Equals(value)){
				return i;
			}
		}
		return -1;
	}
	/// <summary>
	/// An index of -1 or out of range means search by name. A miss adds an entry whose type comes
	/// from the text after the first dot, so "logo.v2.png" gives ".v2.png" and falls through to
	/// application/binary. Repeated references to the same path get the same id and share one part.
	/// </summary>
	private string GetContentId(int index,ObjectList list,string value){
		value=TextUtil._Rqf(3,value);
		if(index==-1||index>=list.Count){
			index=FindByName(value,list);
		}
		string result;
		if(index==-1){
			string extension=value.IndexOf(".",StringComparison.OrdinalIgnoreCase)>=0?TextUtil._0aD(value,value.IndexOf(".",StringComparison.OrdinalIgnoreCase)):"";
			if(TextUtil._Ifb(extension,".GIF")){
				list.Add(new BinaryParameter(value,MakeContentId(value),"image/gif"));
			}
			else if(TextUtil._Ifb(extension,".JPG") || TextUtil._Ifb(extension,".JPEG")){
				list.Add(new BinaryParameter(value,MakeContentId(value),"image/jpeg"));
			}
			else if(TextUtil._Ifb(extension,".PNG")){
				list.Add(new BinaryParameter(value,MakeContentId(value),"image/png"));
			}
			else if(TextUtil._Ifb(extension,".BMP")){
				list.Add(new BinaryParameter(value,MakeContentId(value),"image/bmp"));
			}
			else{
				list.Add(new BinaryParameter(value,MakeContentId(value),"application/binary"));
			}
			index=list.Count-1;
		}
		result=((BinaryParameter)(list[index])).GetUserName();
		if(result==null){
			((BinaryParameter)(list[index])).SetUserName(result=MakeContentId(value));
		}
		return result;
	}
	/// <summary>
	/// Accepts only "data:&lt;type&gt;;&lt;encoding&gt;,&lt;payload&gt;" with base64 encoding and
	/// returns "" in any other case. For "data:image/png;base64,AAAA" the type is "image/png" and
	/// the payload is "AAAA". The name includes a SHA-1 of the bytes, so identical images are added
	/// once.
	/// </summary>
	private string ConvertDataUriToCid(string value){
		if(!value.StartsWith("data:",StringComparison.OrdinalIgnoreCase)){
			return "";
		}
		value=TextUtil._0aD(value,"data:".Length);
		int index=value.IndexOf(";",StringComparison.OrdinalIgnoreCase);
		if(index<0){
			return "";
		}
		string contentType=TextUtil._2QC(value,0,index);
		value=TextUtil._0aD(value,index+1).Trim();
		index=value.IndexOf(",",StringComparison.OrdinalIgnoreCase);
		if(index<0){
			return "";
		}
		string encoding=TextUtil._2QC(value,0,index).Trim();
		value=TextUtil._0aD(value,index+1).Trim();
		//only base64 encoding is supported
		if(!(TextUtil._Ifb(encoding,"base64"))){
			return "";
		}
		byte[] bytes=TextUtil._ZUE(value);
		//create name for the new image
		string name="data-"+MakeContentId(contentType)+"-sha1-"+TextUtil._PJC(CertificateSigner._iMH("sha1",bytes));
		int existing=FindByName(name,images);
		//already added
		if(existing>=0){
			return ((BinaryParameter)(images[existing])).GetUserName();
		}
		images.Add(new BinaryParameter(bytes,name,contentType));
		return name;
	}
	private string GetImageContentId(int index,string value){
		return GetContentId(index,images,value);
	}
	private string GetLinkedFileContentId(int index,string value){
		return GetContentId(index,linkedFiles,value);
	}
	private string GetLinkedFileName(int index){
		return ((PrincipalInfo)(linkedFiles[index])).GetRealm();
	}
	private string GetLinkedFileContentType(int index){
		return ((PrincipalInfo)(linkedFiles[index])).GetServiceName();
	}
	public override string GetPlainText(){
		return plainText._PAB();
	}
	/// <summary>
	/// Replaces the plain buffer and marks it as caller-set; BuildMessage also writes the message
	/// text through here.
	/// </summary>
	public override void WritePlainText(string text){
		plainText._bdD(0);
		if(text!=null){
			plainText._WRA(text);
		}
		plainTextSet=true;
	}
	public bool IsParsingHtml(){
		return parsingHtml;
	}
	public void SetParsingHtml(bool value){
		parsingHtml=value;
	}
	/// <summary>
	/// An empty base returns the path, an empty path returns the base, and a path with ':' as its
	/// second character counts as absolute. With base "docs/html", "img/a.gif" becomes
	/// "docs/html/img/a.gif", while "/img/a.gif" cuts the base after its first separator to give
	/// "docs/img/a.gif".
	/// </summary>
	private static string CombinePath(string basePath,string path){
		if(TextUtil._6TA(basePath)){
			return path;
		}
		if(TextUtil._6TA(path)){
			return basePath;
		}
		// absolute path
		if((path.Length>1)&&(path[1]==':')){
			return path;
		}
		if(path.StartsWith("/",StringComparison.OrdinalIgnoreCase) || path.StartsWith("\\",StringComparison.OrdinalIgnoreCase)){
			int index=basePath.IndexOf("/",StringComparison.OrdinalIgnoreCase);
			if(index<0){
				index=basePath.IndexOf("\\",StringComparison.OrdinalIgnoreCase);
			}
			if(index>=0){
				basePath=TextUtil._2QC(basePath,0,index+1);
			}
			path=TextUtil._0aD(path,1);
		}
		if(!(basePath.EndsWith("/",StringComparison.OrdinalIgnoreCase) || basePath.EndsWith("\\",StringComparison.OrdinalIgnoreCase))){
			basePath+="/";
		}
		return basePath+path;
	}
	/// <summary>
	/// Each On* forwarder drops the event when no MailEventSink owner is set; here the extra
	/// argument is not passed on.
	/// </summary>
	public override void OnConnectionStatus(string connectionEvent,int statusCode,string description,string extra){
		if(eventSink!=null){
			eventSink.FireConnectionStatus(connectionEvent,statusCode,description);
		}
	}
	public override void OnPITrail(int direction,string message){
		if(eventSink!=null){
			eventSink.FirePITrail(direction,message);
		}
	}
	public override void OnStartTransfer(int direction){
		if(eventSink!=null){
			eventSink.FireStartTransfer(direction);
		}
	}
	public override void OnTransfer(int direction,long progress,byte[] text){
		// Keeps the last transferred bytes in _UfI even when no sink is set.
		_UfI=text;
		if(eventSink!=null){
			eventSink.FireTransfer(direction,progress,_sVe[direction]._aeA(progress),text);
		}
	}
	public override void OnEndTransfer(int direction){
		if(eventSink!=null){
			eventSink.FireEndTransfer(direction);
		}
	}
	public override void OnError(int direction,string error){
		if(eventSink!=null){
			eventSink.FireError(direction,error);
		}
	}
	/// <summary>
	/// Text callback from the parser. The control characters 1 to 5 are the placeholders
	/// ResolveEntity gives for the five entities: HTML gets the entity back and plain text gets the
	/// literal character. Outside PRE, whitespace runs collapse to one space in plain text but stay
	/// as they are in HTML. lastSpace starts from plainText's last character so collapsing also
	/// works across calls; for example "a \n b" gives "a b". Text inside an excluded tag, or inside
	/// Style when removeStyleContent is set, goes to neither buffer.
	/// </summary>
	public void AppendText(string text){
		bool lastSpace=false;
		//checks if the last char in the plain text is a space
		if(plainText._Ebf>0){
			char last=TextUtil._7QF(plainText,plainText._Ebf-1);
			if(last==' '||last=='\n'){
				lastSpace=true;
			}
		}
		if(removeStyleContent&&inStyle){
			return;
		}
		if(excludedTag.Length>0){
			return;
		}
		string value=text;
		for(int i=0; i<value.Length; i++){
			char c=value[i];
			switch(c){
			case '\x0001':
				plainText._ZhH('<');
				lastSpace = false;
				htmlText._WRA("&lt;");
				continue;
			case '\x0002':
				plainText._ZhH('>');
				lastSpace = false;
				htmlText._WRA("&gt;");
				continue;
			case '\x0003':
				plainText._ZhH('&');
				lastSpace = false;
				htmlText._WRA("&amp;");
				continue;
			case '\x0004':
				//nonbreaking space.
				plainText._ZhH(' ');
				lastSpace=true;
				htmlText._WRA("&nbsp;");
				continue;
			case '\x0005':
				//quoted text.
				plainText._ZhH('"');
				lastSpace = false;
				htmlText._WRA("&quot;");
				continue;
			case '\t':
			case '\n':
			case '\r':
			case ' ':
				htmlText._ZhH(c);
				if(preformatted){
					plainText._ZhH(c);
				}
				else{
					if(lastSpace) continue;
					plainText._ZhH(' ');
				}
				lastSpace=true;
				continue;
			default:
				plainText._ZhH(c);
				lastSpace=false;
				htmlText._ZhH(c);
				continue;
			}
		}
	}
	/// <summary>
	/// Unknown tags and empty-tag notices add nothing to either buffer.
	/// </summary>
	public void OnTagNameUnknown(string tag,string text){
	}
	public void OnEmptyTag(string tag){
	}
	/// <summary>
	/// Raw HTML goes only to the HTML buffer; plain text gets a separating space unless it already
	/// ends with a space or newline.
	/// </summary>
	public void AppendHtmlText(string text){
		if(plainText._Ebf>0){
			char last=TextUtil._7QF(plainText,plainText._Ebf-1);
			if(last!=' '&&last!='\n'){
				plainText._ZhH(' ');
			}
		}
		htmlText._WRA(text);
	}
	/// <summary>
	/// Maps lt, gt, amp, nbsp and quot to placeholder characters so AppendText can tell entities
	/// from literal text; other entities leave result untouched.
	/// </summary>
	public void ResolveEntity(string entity,string[] result){
		if(TextUtil._Ifb(entity,"lt")){
			result[0]="\x0001";
			return;
		}
		if(TextUtil._Ifb(entity,"gt")){
			result[0]="\x0002";
			return;
		}
		if(TextUtil._Ifb(entity,"amp")){
			result[0]="\x0003";
			return;
		}
		if(TextUtil._Ifb(entity,"nbsp")){
			result[0]="\x0004";
			return;
		}
		if(TextUtil._Ifb(entity,"quot")){
			result[0]="\x0005";
			return;
		}
	}
	public void WriteStartTag(string ns,string prefix,string tag,bool isEmpty){
		// start tag
		htmlText._WRA("<")._WRA(tag);
		bool isImg=TextUtil._Ifb(tag,"IMG");
		bool isLink=TextUtil._Ifb(tag,"LINK");
		bool isBody=TextUtil._Ifb(tag,"BODY");
		bool isBase=TextUtil._Ifb(tag,"BASE");
		if(TextUtil._Ifb(tag,"PRE")){
			//preformatted text: don't strip whitespace
			preformatted=true;
		}
		if(TextUtil._Ifb(tag,"Style")){
			inStyle=true;
		}
		// Records only the first matching exclude tag, and only while none is open, so a nested
		// match does not replace the outer one.
		if((excludeTags.Length!=0)&&(excludedTag.Length==0)){
			for(int i=0; i<excludeTags.Length; i++){
				if(TextUtil._Ifb(tag,excludeTags[i])){
					excludedTag=excludeTags[i];
					break;
				}
			}
		}
		for(int i=0; i<parser._3TD.Count; i++){
			HtmlAttribute attribute=(HtmlAttribute)(parser._3TD[i]);
			string name=attribute._Fbh();
			string value=attribute._0yf();
			if(value.ToLower(CultureInfo.InvariantCulture).StartsWith("file:///",StringComparison.OrdinalIgnoreCase)){
				value=TextUtil._0aD(value,8);
			}
			htmlText._WRA(" "+name);
			if(value.Length>0){
				// Values containing "://" are remote. A relative value under a remote BASE URL
				// also counts as remote and is left unchanged.
				bool isRemote=value.IndexOf("://",StringComparison.OrdinalIgnoreCase)>=0;
				if(!isRemote && !TextUtil._6TA(baseUrl) && !value.StartsWith("data:",StringComparison.OrdinalIgnoreCase)){
					// this reference is a relative path, correct with the base URL
					isRemote=baseUrl.IndexOf("://",StringComparison.OrdinalIgnoreCase)>=0;
				}
				// Uses single quotes when the value holds a double quote after its first
				// character.
				char quote=value.IndexOf("\"",StringComparison.OrdinalIgnoreCase)>0?'\'':'"';
				htmlText._WRA("="+quote);
				// change local references to content ids
				if(isImg&&!isRemote&&TextUtil._Ifb(name,"SRC")){
					if(value.StartsWith("data:",StringComparison.OrdinalIgnoreCase)){
						if(convertImgDataToCid){
							// encode data image inline as CID image attachment
							string contentId=ConvertDataUriToCid(value);
							if(TextUtil._6TA(contentId)){
								_JYc(0,"Failed to convert IMG data to CID: "+value);
							}
							else{
								htmlText._WRA("cid:"+contentId);
							}
						}
						else{
							htmlText._WRA(value);
						}
					}
					else if(value.StartsWith("cid:",StringComparison.OrdinalIgnoreCase)){
						htmlText._WRA(value);
					}
					else{
						htmlText._WRA("cid:"+GetImageContentId(-1,CombinePath(baseUrl,value)));
					}
				}
				else if(isLink&&!isRemote&&TextUtil._Ifb(name,"HREF")&&(value[0]!='/')){
					htmlText._WRA("cid:"+GetLinkedFileContentId(-1,CombinePath(baseUrl,value)));
				}
				else if(isBody&&!isRemote&&TextUtil._Ifb(name,"BACKGROUND")){
					// <BODY BACKGROUND="file.gif">
					if(IsImageFile(value)){
						htmlText._WRA("cid:"+GetImageContentId(-1,CombinePath(baseUrl,value)));
					}
					else{
						htmlText._WRA("cid:"+GetLinkedFileContentId(-1,CombinePath(baseUrl,value)));
					}
				}
				else if(isBase&&TextUtil._Ifb(name,"HREF")){
					baseUrl=value;
					htmlText._WRA(value);
				}
				else{
					// Other values are copied, with placeholder characters turned back into their
					// entities.
					char[] chars=value.ToCharArray();
					for(int j=0; j<chars.Length; j++){
						switch(chars[j]){
						case '\x0001':
							htmlText._WRA("&lt;");
							continue;
						case '\x0002':
							htmlText._WRA("&gt;");
							continue;
						case '\x0003':
							htmlText._WRA("&amp;");
							continue;
						case '\x0004':
							htmlText._WRA("&nbsp;");
							continue;
						case '\x0005':
							htmlText._WRA("&quot;");
							continue;
						}
						htmlText._ZhH(chars[j]);
					}
				}
				htmlText._ZhH(quote);
			}
		}
		htmlText._WRA(">");
		//add newlines after paragraph and some other tags
		if(TextUtil._Ifb(tag,"P")){
			plainText._WRA("\r\n\r\n");
		}
		else if((TextUtil._Ifb(tag,"BR"))||(TextUtil._Ifb(tag,"LI"))||(TextUtil._Ifb(tag,"DT"))||(TextUtil._Ifb(tag,"DD"))||(TextUtil._Ifb(tag,"UL"))||(TextUtil._Ifb(tag,"H1"))||(TextUtil._Ifb(tag,"H2"))||(TextUtil._Ifb(tag,"H3"))||(TextUtil._Ifb(tag,"H4"))||(TextUtil._Ifb(tag,"H5"))||(TextUtil._Ifb(tag,"H6"))||(TextUtil._Ifb(tag,"H7"))||(TextUtil._Ifb(tag,"H8"))||(TextUtil._Ifb(tag,"H9"))||(TextUtil._Ifb(tag,"DIV"))||(TextUtil._Ifb(tag,"OL"))||(TextUtil._Ifb(tag,"TR"))){
			plainText._WRA(_lAD);
		}
		if((TextUtil._Ifb(tag,"TD"))||(TextUtil._Ifb(tag,"TH"))||(TextUtil._Ifb(tag,"LI"))||(TextUtil._Ifb(tag,"DT"))||(TextUtil._Ifb(tag,"DD"))){
			//pad tables
			plainText._WRA("  ");
		}
	}
	/// <summary>
	/// The excluded state ends only when the closing tag matches the recorded name; an end tag is
	/// written only when the element was not self-closed.
	/// </summary>
	public void WriteEndTag(string ns,string prefix,string tag,bool isEmpty){
		// end tag
		if(TextUtil._Ifb(tag,"PRE")){
			preformatted=false;
		}
		if(TextUtil._Ifb(tag,"Style")){
			inStyle=false;
		}
		if(TextUtil._Ifb(tag,excludedTag)){
			excludedTag="";
		}
		if(!(isEmpty)){
			// no short tag, write end tag
			htmlText._WRA("</"+tag+">");
		}
	}
	public void WriteProcessingInstruction(string text){
		htmlText._WRA("<?"+text+">");
	}
	public void WriteComment(string text){
		htmlText._WRA("<!--"+text+"-->");
	}
	public void WriteConditionalComment(string directive,string content){
		// "if..." and "endif" directives are written without their content; any other directive
		// wraps its content as "<![ directive [content]]>".
		if(directive.ToLower(CultureInfo.InvariantCulture).StartsWith("if",StringComparison.OrdinalIgnoreCase)||(TextUtil._Ifb(directive,"endif"))){
			htmlText._WRA("<!["+directive+"]>");
			return;
		}
		htmlText._WRA("<![ "+directive+" ["+content+"]]>");
	}
	public void WriteDeclaration(string text){
		htmlText._WRA("<!"+text+">");
	}
	/// <summary>
	/// Decides by a trimmed, case-insensitive extension: jpg, jpeg, bmp, png or gif.
	/// </summary>
	private bool IsImageFile(string value){
		value=value.ToLower(CultureInfo.InvariantCulture).Trim();
		if(value.EndsWith(".jpg",StringComparison.OrdinalIgnoreCase)||value.EndsWith(".bmp",StringComparison.OrdinalIgnoreCase)||value.EndsWith(".png",StringComparison.OrdinalIgnoreCase)||value.EndsWith(".gif",StringComparison.OrdinalIgnoreCase)||value.EndsWith(".jpeg",StringComparison.OrdinalIgnoreCase)){
			return true;
		}
		return false;
	}
}
