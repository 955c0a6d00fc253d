/*
 * Holds SAML conversion helpers and two worker threads for public-key work. SamlBindingUtils turns
 * binding names into a bit set (SOAP 2, PAOS 4, Redirect 8, POST 16, Artifact 32) and back. It
 * also maps list indices to and from binding types, data types, POST modes and decisions, and
 * names the service provider stages; each lookup falls back to a default value and calls zE.R with
 * an error code and message on unknown input. KeyGenerationThread and PublicKeyOperationThread are
 * built suspended around the object they serve and configured through setters. Each runs one
 * key-material or crypto call in Execute, records success or the exception message, and then calls
 * OnThreadTerminate on that object. BufferSet groups scratch arrays with a single Release step.
 */
using System;
namespace sbx220w {
	public class SamlBindingUtils{
		/// <summary>
		/// Accepts names separated by commas or semicolons, in any case, each optionally prefixed
		/// with + (set) or - (clear). Tokens are applied left to right to flags that start at 0, so
		/// later tokens win. Example: "soap,-post" becomes "SOAP;-POST", which sets 2 and then
		/// clears 16, giving 2; "POST;-POST" gives 0.
		/// </summary>
		public static short ParseBindings (string value) {
			short flags=0;
			string name=SBStrUtils.__Global.StringReplace(value,",",";");
			name=SBStrUtils.__Global.StringToUpper(name);
			string[] parts=SBStrUtils.__Global.StringSplit(name,';',true);
			int count;
			if(parts!=null){
				count=parts.Length;
			}else{
				count=0;
			}
			// The do-while runs index from 0 to count-1, because last is raised to count and the
			// loop stops at index==count. The if skips the loop for null or empty input, which
			// returns 0.
			int last=count - 1;
			int index=0;
			if(index<=last){
				last++;
				do{
					name=parts[index];
					bool enable=true;
					// A leading '-' only marks the token as a clear; the sign is then stripped so
					// the comparisons below see the bare word.
					if(name[zE.S()]=='-'){
						enable=false;
					}
					if(name[zE.S()]=='-' ||name[zE.S()]=='+' ){
						name=SBStrUtils.__Global.StringRemove(name,zE.S(),1);
					}
					if(name=="SOAP"){
						if(enable){
							flags|=2;
						}else{
							// 65533 is every 16-bit bit except 2, so this clears only the SOAP
							// bit. The masks below do the same for 4, 8, 16 and 32.
							flags=(short) (flags&65533);
						}
					}else if(name=="PAOS"){
						if(enable){
							flags|=4;
						}else{
							flags=(short) (flags&65531);
						}
					}else if(name=="REDIRECT"){
						if(enable){
							flags|=8;
						}else{
							flags=(short) (flags&65527);
						}
					}else if(name=="POST"){
						if(enable){
							flags|=16;
						}else{
							flags=(short) (flags&65519);
						}
					}else if(name=="ARTIFACT"){
						if(enable){
							flags|=32;
						}else{
							flags=(short) (flags&65503);
						}
					}else{
						// This branch does not touch flags; it passes error code 30408705 and the
						// unmatched name to zE.R.
						zE.R(30408705,"Invalid binding name: " + name);
					}
					index++;
				}while(!(index==last));
			}
			return flags;
		}
		/// <summary>
		/// Writes all five bindings in a fixed order, with + when the bit is set and - otherwise.
		/// Example: flags 18 (2|16) builds "+SOAP,-PAOS,-Redirect,+POST,-Artifact," before the
		/// final step. Bit 1 is never listed.
		/// </summary>
		public static string BindingsToString (short flags) {
			string result=zE.f();
			result=result + new string(BindingSign(2,flags),1) + "SOAP,";
			result=result + new string(BindingSign(4,flags),1) + "PAOS,";
			result=result + new string(BindingSign(8,flags),1) + "Redirect,";
			result=result + new string(BindingSign(16,flags),1) + "POST,";
			result=result + new string(BindingSign(32,flags),1) + "Artifact,";
			string text=result;
			int length;
			if(text!=null){
				length=text.Length;
			}else{
				length=0;
			}
			// After the five appends the string ends with a comma and is never empty, so this
			// branch is always taken. It hands zE.M the string together with a count one less than
			// its length.
			if(length>0){
				string source=result;
				int start=zE.S();
				string current=result;
				int currentLength;
				if(current!=null){
					currentLength=current.Length;
				}else{
					currentLength=0;
				}
				result=zE.M(source,start,currentLength - 1);
			}
			return result;
		}
		/// <summary>
		/// Single-name form of ParseBindings with no sign handling; it returns one flag value. An
		/// unknown name yields 1, which no name here maps to, after the zE.R call.
		/// </summary>
		public static short BindingNameToType (string name) {
			name=SBStrUtils.__Global.StringToUpper(name);
			short result;
			if(name=="SOAP"){
				result=2;
			}else if(name=="PAOS"){
				result=4;
			}else if(name=="REDIRECT"){
				result=8;
			}else if(name=="POST"){
				result=16;
			}else if(name=="ARTIFACT"){
				result=32;
			}else{
				result=1;
				zE.R(30408705,"Invalid SAML binding type: " + name);
			}
			return result;
		}
		/// <summary>
		/// Index i in 0..5 maps to 1 shifted left by i; for example, 3 gives 8 (REDIRECT). Index 0
		/// gives 1, the same value as the fallback, so out-of-range input differs only by the zE.R
		/// call.
		/// </summary>
		public static short IndexToBindingType (int index) {
			short result;
			if(index==0){
				result=1;
			}else if(index==1){
				result=2;
			}else if(index==2){
				result=4;
			}else if(index==3){
				result=8;
			}else if(index==4){
				result=16;
			}else if(index==5){
				result=32;
			}else{
				result=1;
				zE.R(30408706,"Invalid SAML binding type: " + zE.Gi(index));
			}
			return result;
		}
		/// <summary>
		/// Reverses IndexToBindingType and accepts only single-bit values. A combined mask such as
		/// 18 from ParseBindings takes the fallback 0.
		/// </summary>
		public static int BindingTypeToIndex (short bindingType) {
			int result;
			if(bindingType==1){
				result=0;
			}else if(bindingType==2){
				result=1;
			}else if(bindingType==4){
				result=2;
			}else if(bindingType==8){
				result=3;
			}else if(bindingType==16){
				result=4;
			}else if(bindingType==32){
				result=5;
			}else{
				result=0;
				zE.R(30408706,"Invalid SAML binding type: ");
			}
			return result;
		}
		/// <summary>
		/// Orders the data types as Text 0, XML 1, XHTML 2. IndexToDataTypeValue and
		/// DataTypeValueToIndex use the same order on the enum's short value.
		/// </summary>
		public static int DataTypeToIndex (SBXMLSAMLBind.TSBSAMLDataType dataType) {
			int result;
			if(dataType==SBXMLSAMLBind.TSBSAMLDataType.sdtText){
				result=0;
			}else if(dataType==SBXMLSAMLBind.TSBSAMLDataType.sdtXML){
				result=1;
			}else if(dataType==SBXMLSAMLBind.TSBSAMLDataType.sdtXHTML){
				result=2;
			}else{
				result=0;
				zE.R(30408708,"Invalid SAML binding type: ");
			}
			return result;
		}
		public static short IndexToDataTypeValue (int index) {
			short result;
			if(index==0){
				result=(short)SBXMLSAMLBind.TSBSAMLDataType.sdtText;
			}else if(index==1){
				result=(short)SBXMLSAMLBind.TSBSAMLDataType.sdtXML;
			}else if(index==2){
				result=(short)SBXMLSAMLBind.TSBSAMLDataType.sdtXHTML;
			}else{
				result=(short)SBXMLSAMLBind.TSBSAMLDataType.sdtText;
				zE.R(30408708,"Invalid SAML binding type: ");
			}
			return result;
		}
		public static int DataTypeValueToIndex (short dataType) {
			int result;
			if(dataType==(short)SBXMLSAMLBind.TSBSAMLDataType.sdtText){
				result=0;
			}else if(dataType==(short)SBXMLSAMLBind.TSBSAMLDataType.sdtXML){
				result=1;
			}else if(dataType==(short)SBXMLSAMLBind.TSBSAMLDataType.sdtXHTML){
				result=2;
			}else{
				result=0;
				zE.R(30408708,"Invalid SAML binding type: ");
			}
			return result;
		}
		/// <summary>
		/// For 0..4 the index and the mode value are the same number. An out-of-range index returns
		/// 0 here, while PostBindingModeValueToIndex returns -1 for an unknown value.
		/// </summary>
		public static short IndexToPostBindingModeValue (int index) {
			short result;
			if(index==0){
				result=0;
			}else if(index==1){
				result=1;
			}else if(index==2){
				result=2;
			}else if(index==3){
				result=3;
			}else if(index==4){
				result=4;
			}else{
				result=0;
				zE.R(30408708,"Invalid SAML binding type: ");
			}
			return result;
		}
		public static int PostBindingModeValueToIndex (short mode) {
			int result;
			if(mode==0){
				result=0;
			}else if(mode==1){
				result=1;
			}else if(mode==2){
				result=2;
			}else if(mode==3){
				result=3;
			}else if(mode==4){
				result=4;
			}else{
				result=-1;
				zE.R(30408708,"Invalid SAML binding type: ");
			}
			return result;
		}
		/// <summary>
		/// Maps only two modes, 0 to client and 1 to server; any other index falls back to client.
		/// </summary>
		public static SBXMLSAMLBind.TSBSAMLPOSTBindingMode IndexToPostBindingMode (int index) {
			SBXMLSAMLBind.TSBSAMLPOSTBindingMode result;
			if(index==0){
				result=SBXMLSAMLBind.TSBSAMLPOSTBindingMode.spmClient;
			}else if(index==1){
				result=SBXMLSAMLBind.TSBSAMLPOSTBindingMode.spmServer;
			}else{
				result=SBXMLSAMLBind.TSBSAMLPOSTBindingMode.spmClient;
				zE.R(30408708,"Invalid SAML binding type: ");
			}
			return result;
		}
		/// <summary>
		/// Returns an array with one element per entry of a string list built by assigning text to
		/// its Text property.
		/// </summary>
		public static string[] SplitLines (string text) {
			SBStringList.TElStringList list=new SBStringList.TElStringList();
			string[] lines=null;
			try {
				list.Text=text;
				// The array is sized from list.Count before the copy loop. With zero entries the
				// loop is skipped.
				lines=zE.l(lines,list.Count);
				int last=list.Count - 1;
				int index=0;
				if(index<=last){
					last++;
					do{
						lines[index]=list[index];
						index++;
					}while(!(index==last));
				}
			}finally {
				// The list goes through an object local because a ref argument must be a variable
				// of exactly the parameter's type. Doing this in finally means it also runs when
				// the copy throws.
				object listObject=list;
				zE.J(ref listObject);
			}
			return lines;
		}
		/// <summary>
		/// Maps 0 to Permit, 1 to Deny and 2 to Indeterminate. DecisionToIndex reverses this, but
		/// it returns -1 rather than 0 for an unknown value.
		/// </summary>
		public static SBXMLSAMLCore.TSBSAMLDecision IndexToDecision (int index) {
			SBXMLSAMLCore.TSBSAMLDecision result;
			if(index==0){
				result=SBXMLSAMLCore.TSBSAMLDecision.sadnPermit;
			}else if(index==1){
				result=SBXMLSAMLCore.TSBSAMLDecision.sadnDeny;
			}else if(index==2){
				result=SBXMLSAMLCore.TSBSAMLDecision.sadnIndeterminate;
			}else{
				result=SBXMLSAMLCore.TSBSAMLDecision.sadnPermit;
				zE.R(30408708,"Invalid SAML binding type: ");
			}
			return result;
		}
		public static int DecisionToIndex (SBXMLSAMLCore.TSBSAMLDecision decision) {
			int result;
			if(decision==SBXMLSAMLCore.TSBSAMLDecision.sadnPermit){
				result=0;
			}else if(decision==SBXMLSAMLCore.TSBSAMLDecision.sadnDeny){
				result=1;
			}else if(decision==SBXMLSAMLCore.TSBSAMLDecision.sadnIndeterminate){
				result=2;
			}else{
				result=-1;
				zE.R(30408708,"Invalid SAML binding type: ");
			}
			return result;
		}
		/// <summary>
		/// Returns the stage name without its sps prefix. Any stage not listed yields an empty
		/// string and makes no error call.
		/// </summary>
		public static string StageToString (SBSAMLServiceProvider.TSBSAMLSPStage stage) {
			if(stage==SBSAMLServiceProvider.TSBSAMLSPStage.spsStart){
				return "Start";
			}else if(stage==SBSAMLServiceProvider.TSBSAMLSPStage.spsAuthnRequestSent){
				return "AuthnRequestSent";
			}else if(stage==SBSAMLServiceProvider.TSBSAMLSPStage.spsResponseReceived){
				return "ResponseReceived";
			}else if(stage==SBSAMLServiceProvider.TSBSAMLSPStage.spsResourceSupplied){
				return "ResourceSupplied";
			}else if(stage==SBSAMLServiceProvider.TSBSAMLSPStage.spsLogoutRequestSent){
				return "LogoutRequestSent";
			}else if(stage==SBSAMLServiceProvider.TSBSAMLSPStage.spsLogoutResponseReceived){
				return "LogoutResponseReceived";
			}else if(stage==SBSAMLServiceProvider.TSBSAMLSPStage.spsLogoutRequestRecv){
				return "LogoutRequestRecv";
			}else if(stage==SBSAMLServiceProvider.TSBSAMLSPStage.spsLogoutResponseSent){
				return "LogoutResponseSent";
			}else if(stage==SBSAMLServiceProvider.TSBSAMLSPStage.spsArtifactResolveRecv){
				return "ArtifactResolveRecv";
			}else if(stage==SBSAMLServiceProvider.TSBSAMLSPStage.spsArtifactResponseSent){
				return "ArtifactResponseSent";
			}else if(stage==SBSAMLServiceProvider.TSBSAMLSPStage.spsFinish){
				return "Finish";
			}else{
				return "";
			}
		}
		public SamlBindingUtils () {
		}
		/// <summary>
		/// Tests for a nonzero AND rather than equality, so for the single-bit flags passed in, any
		/// matching set bit gives '+'.
		/// </summary>
		private static char BindingSign(short flag,short flags) {
			if((flags&flag)>0){
				return '+';
			}else{
				return '-';
			}
		}
	}
	/// <summary>
	/// Generates key material on a worker thread. Set bits, and qBits for DSA, before the thread
	/// starts; after it ends, read GetSucceeded and GetErrorMessage.
	/// </summary>
	internal sealed class KeyGenerationThread : SBThreading.TElThread {
		public sealed class KeyGenerationThreadMetaClass : SBThreading.TElThread.MetaClass {
			internal static readonly KeyGenerationThreadMetaClass Instance = new KeyGenerationThreadMetaClass();
			public KeyGenerationThreadMetaClass () {
			}
			public override System.Type get_ActualType() {
				return typeof(sbx220w.KeyGenerationThread);
			}
			public override object @new(bool createSuspended) {
				return new sbx220w.KeyGenerationThread(createSuspended);
			}
		}
		internal bool succeeded=false;
		internal int bits=0;
		internal int qBits=0;
		internal SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial=null;
		internal string errorMessage="";
		/// <summary>
		/// When used as a progress handler, it sets cancel whenever the thread has been asked to
		/// terminate, so a long generation can stop early.
		/// </summary>
		internal void OnProgress(long total,long current,object data,ref bool cancel) {
			sbx220w.KeyGenerationThread thread=this;
			cancel=thread.Terminated;
		}
		protected override void Execute() {
			// Reset first, so a run that fails reports false even after an earlier success.
			this.succeeded=false;
			try{
				// The two-argument generate is used only for DSA material with a nonzero qBits. A
				// qBits of 0 falls through to the bits-only call.
				if((keyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial) && !(qBits==0)){
					((SBPublicKeyCrypto.TElDSAKeyMaterial)keyMaterial).InternalGenerate(bits,qBits);
				}else{
					keyMaterial.InternalGenerate(bits);
				}
				this.succeeded=true;
			}catch(Exception ex){
				// When the handler returns true, the exception is rethrown and OnThreadTerminate
				// below is not reached; otherwise only the message is kept.
				if(SBBaseClasses.__Global.DefaultExceptionHandler(ex,""))throw;
				this.errorMessage=ex.Message;
			}
			// Runs after both success and a handled failure, and hands this thread back to the
			// material it was built for.
			keyMaterial.OnThreadTerminate(this);
		}
		public KeyGenerationThread(bool createSuspended):base(createSuspended){
			this.succeeded=false;
			this.bits=0;
			this.qBits=0;
			this.errorMessage="";
			this.keyMaterial=null;
		}
		/// <summary>
		/// Passing true creates the thread suspended, so SetBits and SetQBits can be called before
		/// it runs.
		/// </summary>
		public KeyGenerationThread(SBPublicKeyCrypto.TElPublicKeyMaterial material):this(true){
			this.keyMaterial=material;
		}
		public bool GetSucceeded () {
			return this.succeeded;
		}
		public void SetBits (int value) {
			this.bits=value;
		}
		public void SetQBits (int value) {
			this.qBits=value;
		}
		public string GetErrorMessage () {
			return this.errorMessage;
		}
		public override SBThreading.TElThread.MetaClass GetMetaClass() {
			return sbx220w.KeyGenerationThread.KeyGenerationThreadMetaClass.Instance;
		}
	}
	/// <summary>
	/// Runs one encrypt, decrypt, sign or verify call of a TElPublicKeyCrypto on a worker thread.
	/// The useStreams flag chooses between the argument-free calls and the stream forms.
	/// </summary>
	internal sealed class PublicKeyOperationThread : SBThreading.TElThread {
		public sealed class PublicKeyOperationThreadMetaClass : SBThreading.TElThread.MetaClass {
			internal static readonly PublicKeyOperationThreadMetaClass Instance = new PublicKeyOperationThreadMetaClass();
			public PublicKeyOperationThreadMetaClass () {
			}
			public override System.Type get_ActualType() {
				return typeof(sbx220w.PublicKeyOperationThread);
			}
			public override object @new(bool createSuspended) {
				return new sbx220w.PublicKeyOperationThread(createSuspended);
			}
		}
		internal bool succeeded=false;
		internal SBPublicKeyCrypto.TElPublicKeyCrypto crypto=null;
		internal SBPublicKeyCrypto.TSBPublicKeyOperation operation;
		internal System.IO.Stream inputStream=null;
		internal System.IO.Stream outputStream=null;
		internal System.IO.Stream signatureStream=null;
		internal int inputCount=0;
		internal int signatureCount=0;
		internal SBPublicKeyCrypto.TSBPublicKeyVerificationResult verificationResult;
		internal bool useStreams=false;
		internal string errorMessage="";
		internal void OnProgress(long total,long current,object data,ref bool cancel) {
			sbx220w.PublicKeyOperationThread thread=this;
			cancel=thread.Terminated;
		}
		protected override void Execute() {
			// Both result fields are reset on each run. An operation value outside the six handled
			// runs nothing and still ends with succeeded set to true.
			this.succeeded=false;
			this.errorMessage="";
			try{
				if(!this.useStreams){
					if(this.operation==SBPublicKeyCrypto.TSBPublicKeyOperation.poEncrypt){
						this.crypto.InternalEncrypt();
					}else if(this.operation==SBPublicKeyCrypto.TSBPublicKeyOperation.poDecrypt){
						this.crypto.InternalDecrypt();
					}else if(this.operation==SBPublicKeyCrypto.TSBPublicKeyOperation.poSign){
						this.crypto.InternalSign();
					}else if(this.operation==SBPublicKeyCrypto.TSBPublicKeyOperation.poSignDetached){
						this.crypto.InternalSignDetached();
					}else if(this.operation==SBPublicKeyCrypto.TSBPublicKeyOperation.poVerify){
						// Only the verify operations write verificationResult; after any other
						// operation it keeps its previous value.
						this.verificationResult=this.crypto.InternalVerify();
					}else if(this.operation==SBPublicKeyCrypto.TSBPublicKeyOperation.poVerifyDetached){
						this.verificationResult=this.crypto.InternalVerifyDetached();
					}
				}else{
					if(this.operation==SBPublicKeyCrypto.TSBPublicKeyOperation.poEncrypt){
						this.crypto.InternalEncrypt(this.inputStream,this.outputStream,this.inputCount);
					}else if(this.operation==SBPublicKeyCrypto.TSBPublicKeyOperation.poDecrypt){
						this.crypto.InternalDecrypt(this.inputStream,this.outputStream,this.inputCount);
					}else if(this.operation==SBPublicKeyCrypto.TSBPublicKeyOperation.poSign){
						this.crypto.InternalSign(this.inputStream,this.outputStream,this.inputCount);
					}else if(this.operation==SBPublicKeyCrypto.TSBPublicKeyOperation.poSignDetached){
						this.crypto.InternalSignDetached(this.inputStream,this.outputStream,this.inputCount);
					}else if(this.operation==SBPublicKeyCrypto.TSBPublicKeyOperation.poVerify){
						this.verificationResult=this.crypto.InternalVerify(this.inputStream,this.outputStream,this.inputCount);
					}else if(this.operation==SBPublicKeyCrypto.TSBPublicKeyOperation.poVerifyDetached){
						// Detached verify is the only call that reads signatureStream and
						// signatureCount, and it takes no output stream.
						this.verificationResult=this.crypto.InternalVerifyDetached(this.inputStream,this.signatureStream,this.inputCount,this.signatureCount);
					}
				}
				this.succeeded=true;
			}catch(Exception ex){
				// When the handler returns true the exception is rethrown and crypto is not
				// notified; otherwise the message is kept for GetErrorMessage.
				if(SBBaseClasses.__Global.DefaultExceptionHandler(ex,""))throw;
				this.errorMessage=ex.Message;
			}
			this.crypto.OnThreadTerminate(this);
		}
		public PublicKeyOperationThread(bool createSuspended):base(createSuspended){
			this.crypto=null;
			this.inputStream=null;
			this.outputStream=null;
			this.signatureStream=null;
			this.useStreams=false;
			this.succeeded=false;
			this.errorMessage="";
		}
		/// <summary>
		/// Created suspended, so the operation, streams, counts and useStreams can be set before
		/// Execute runs.
		/// </summary>
		public PublicKeyOperationThread(SBPublicKeyCrypto.TElPublicKeyCrypto publicKeyCrypto):this(true){
			this.crypto=publicKeyCrypto;
		}
		public void SetInputStream (System.IO.Stream value) {
			this.inputStream=value;
		}
		public void SetOutputStream (System.IO.Stream value) {
			this.outputStream=value;
		}
		public void SetSignatureStream (System.IO.Stream value) {
			this.signatureStream=value;
		}
		public void SetInputCount (int value) {
			this.inputCount=value;
		}
		public void SetSignatureCount (int value) {
			this.signatureCount=value;
		}
		public void SetOperation (SBPublicKeyCrypto.TSBPublicKeyOperation value) {
			this.operation=value;
		}
		public SBPublicKeyCrypto.TSBPublicKeyVerificationResult GetVerificationResult () {
			return this.verificationResult;
		}
		public void SetUseStreams (bool value) {
			this.useStreams=value;
		}
		public string GetErrorMessage () {
			return this.errorMessage;
		}
		public bool GetSucceeded () {
			return this.succeeded;
		}
		public override SBThreading.TElThread.MetaClass GetMetaClass() {
			return sbx220w.PublicKeyOperationThread.PublicKeyOperationThreadMetaClass.Instance;
		}
	}
	/// <summary>
	/// Holds two byte buffers with separate length fields and a word array. Release does not change
	/// the length fields.
	/// </summary>
	internal struct BufferSet {
		internal byte[] FirstBuffer;
		internal byte[] SecondBuffer;
		internal int FirstLength;
		internal int SecondLength;
		internal ulong[] Words;
		/// <summary>
		/// Because this is a struct method, it acts on the variable it is called on; calling it on
		/// a copy leaves the original's array fields as they were.
		/// </summary>
		internal void Release () {
			SBUtils.__Global.ReleaseArrays(ref this.FirstBuffer,ref this.SecondBuffer);
			SBUtils.__Global.ReleaseArray(ref this.Words);
		}
	}
	/// <summary>
	/// Adds no members; it only passes the message to the base error type.
	/// </summary>
	internal sealed class InternalSecureBlackboxError : SBBaseClasses.ESecureBlackboxError {
		public InternalSecureBlackboxError(string message):base(message){
		}
	}
}
