using System;
using System.Net.Sockets;
using System.Threading;
namespace telrira160V{
	internal sealed class piS : Dr{
		private string requestData;
		private string applicationId;
		private string applicationName;
		private string companyFile;
		private string result;
		private string remoteUrl;
		private string user;
		private string password;
		private bool aborted;
		private int timeout;
		/// <summary>
		/// Selects the branch in ProcessLocal and is sent as the X-AcctSyncInteractionType header
		/// by ProcessRemote.
		/// </summary>
		private int interactionType;
		private int connectionMode;
		private int delayAfterClose;
		private DT component;
		private byte[] trustedCert;
		private object syncRoot;
		private Thread worker;
		/// <summary>
		/// Holds the detail of the last failed HTTP call; ProcessRemote and PostData set it while
		/// returning "Error: -4".
		/// </summary>
		internal string h="";

		private string qbxmlVersion="";
		private string recordToFile="";
		private string postUrl="";
		private string userAgent="Sample Vendor QuickBooks Integrator - www.vendor.example";

		/// <summary>
		/// Work code for GM: 1 local request, 2 remote request, 3 open session, 4 close session, 5
		/// plain post; 0 means idle and is restored by GM after each action.
		/// </summary>
		private int pendingAction=0;
		private int authFlags=0;
		private bool preferenceFlag=false;
		/// <summary>
		/// Holds 2 or 1, written through u and read back as text by M.
		/// </summary>
		private int unattendedModePref=2;
		/// <summary>
		/// Holds 3, 2 or 1, written through K(string) and read back as text by N.
		/// </summary>
		private int personalDataPref=2;
		private bool isPos=false;
		private string posVersion="11";
		private string posOption="";
		private bool posPractice=false;
		private bool openOption=false;
		private bool acceptAnyCert=false;
		private int delayAfterOpen=0;
		private bool allowForceClose=false;
		private bool running=false;
		private piW processor=null;
		/// <summary>
		/// Session ticket returned when GR opens a company file; an empty string means no session
		/// is open, and most of the methods below check for that first.
		/// </summary>
		private string ticket="";
		private string lastError="";
		/// <summary>
		/// The two timeouts are kept in milliseconds, and each deadline is an Environment.TickCount
		/// value or 0 when none is set.
		/// </summary>
		private int persistentTimeout=0;
		private int persistentDeadline=0;
		private int connectionTimeout=0;
		private int connectionDeadline=0;
		#region Public Methods

		#region Constructors
		
		public piS(){
		}

		public piS(object lockObject,object owner){
			syncRoot=lockObject;
			SetComponent(owner);
		}
		#endregion
		public void J(int value){
			authFlags=value;
		}
		
		public int a(){
			return authFlags;
		}

		public void M(bool value){
			preferenceFlag=value;
		}
		
		public bool G(){
			return preferenceFlag;
		}

		public void X(string value){
			userAgent=value;
		}
		
		public string K(){
			return userAgent;
		}

		/// <summary>
		/// Matching ignores case because the value is lowercased, so "UMPRequired" sets 1; null
		/// becomes empty, and any unknown text leaves the setting unchanged.
		/// </summary>
		public void u(string value){
			value=value==null?"":value.ToLower();
			if(value.Equals("umpoptional")){
				this.unattendedModePref=2;
				return;
			}
			if(value.Equals("umprequired")){
				this.unattendedModePref=1;
				return;
			}
		}
		
		/// <summary>
		/// Any stored value other than 1 or 2 is reported as "umpOptional".
		/// </summary>
		public string M(){
			switch(this.unattendedModePref){
				case 2:
					return "umpOptional";
				case 1:
					return "umpRequired";
			}
			return "umpOptional";
		}

		/// <summary>
		/// Same scheme as u: "PDPNotNeeded" stores 3, and an unmatched or null value keeps the
		/// previous setting.
		/// </summary>
		public void K(string value){
			value=value==null?"":value.ToLower();
			if(value.Equals("pdpnotneeded")){
				personalDataPref=3;
				return;
			}
			if(value.Equals("pdpoptional")){
				personalDataPref=2;
				return;
			}
			if(value.Equals("pdprequired")){
				personalDataPref=1;
				return;
			}
		}
		
		public string N(){
			switch(personalDataPref){
				case 3:
					return "pdpNotNeeded";
				case 2:
					return "pdpOptional";
				case 1:
					return "pdpRequired";
			}
			return "pdpOptional";
		}

		public void H(bool value){
			isPos=value;
		}
		
		public bool l(){
			return isPos;
		}

		public void r(string value){
			posVersion=value;
		}
		
		public string i(){
			return posVersion;
		}

		public void E(string value){
			posOption=value;
		}
		
		public string Q(){
			return posOption;
		}

		public void d(bool value){
			posPractice=value;
		}
		
		public bool Y(){
			return posPractice;
		}

		public int c(){
			return delayAfterOpen;
		}
		
		public void f(int value){
			delayAfterOpen=value;
		}
		
		public void Y(string value){
			recordToFile=value;
		}
		
		public string t(){
			return recordToFile;
		}
		public void W(bool value){
			allowForceClose=value;
		}
		
		public bool X(){
			return allowForceClose;
		}
		
		#endregion
		#region Private Methods

		/// <summary>
		/// pendingAction is cleared before the thread starts, so the new worker idles until the
		/// caller sets a code; running keeps GM looping.
		/// </summary>
		private void StartWorker(){
			pendingAction=0;
			running=true;
			worker=new Thread(new ThreadStart(GM));
			worker.ApartmentState=ApartmentState.STA;
			worker.Start();
		}

		/// <summary>
		/// Holds syncRoot and calls component.hD(100) between checks until the worker resets
		/// pendingAction to 0; after Gw, it reports an error string instead of result.
		/// </summary>
		private string WaitForCompletion(){
			lock(syncRoot){
				JT.a(syncRoot);
				while(pendingAction!=0){
					component.hD(100);
				}
			}
			if(aborted)return "Error: "+12345;
			return result;
		}

		private void SetComponent(object owner){
			if(owner is DT){ 
				component=(DT)owner; 
			}else{ 
				component=null;
			}
		}

		private void Log(string message){
			if(component!=null) {
				if(component is Hx)((Hx)component).Ow(message);
			}
		}

		private bool IsVerbose(){
			if(component!=null) {
				if(component is Hx)return ((Hx)component).G();
			}
			return false;
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Runs PostData on a fresh worker (action 5), then clears running so GM exits; the result
		/// is the response text or "Error: -4" with details in h.
		/// </summary>
		public string f(string data,string url){
			aborted=false;
			requestData=data;
			postUrl=url;
			StartWorker();
			pendingAction=5;
			WaitForCompletion();
			running=false;
			return result;
		}
		
		/// <summary>
		/// Remote path: stores every connection setting, runs ProcessRemote on a fresh worker
		/// (action 2) and stops the worker afterward; a timeoutSeconds of 0 becomes 30 there.
		/// </summary>
		public string n(string data,int interaction,string url,string userName,string userPassword,int timeoutSeconds,string appId,string appName,string companyFilePath,int mode,int closeDelay,string version,byte[] certificate,bool trustAll){
			aborted=false;
			requestData=data;
			interactionType=interaction;
			remoteUrl=url;
			user=userName;
			password=userPassword;
			timeout=timeoutSeconds;
			applicationId=appId;
			applicationName=appName;
			companyFile=companyFilePath;
			connectionMode=mode;
			delayAfterClose=closeDelay;
			qbxmlVersion=version;
			trustedCert=certificate;
			acceptAnyCert=trustAll;
			StartWorker();
			pendingAction=2;
			WaitForCompletion();
			running=false;
			return result;
		}

		/// <summary>
		/// Local path: first closes an open session that no longer matches the new request. The
		/// worker starts only when no ticket exists and is stopped only when none remains, so a
		/// session left open keeps its worker alive for the next call. Interaction 101 maps to GR,
		/// 102 to Gi, and anything else to ProcessLocal.
		/// </summary>
		public string I(string data,int interaction,string appId,string appName,string companyFilePath,int mode,bool option,int closeDelay,string version){
			aborted=false;
			if(NeedsReconnect(interaction,appId,appName,companyFilePath,mode,version)){
				Log("Need to close old persistent connection.");
				Gi();
			}
			requestData=data;
			interactionType=interaction;
			applicationId=appId;
			applicationName=appName;
			companyFile=companyFilePath;
			connectionMode=mode;
			delayAfterClose=closeDelay;
			qbxmlVersion=version;
			openOption=option;
			if(ticket.Equals(""))StartWorker();
			if(interaction==101)pendingAction=3;else if(interaction==102)pendingAction=4;else pendingAction=1;
			WaitForCompletion();
			if(ticket.Equals(""))running=false;
			return result;
		}
		/// <summary>
		/// Sets aborted, so WaitForCompletion reports an error string, and interrupts the worker
		/// thread.
		/// </summary>
		public void Gw(){
			aborted=true;
			worker.Interrupt();
		}

		/// <summary>
		/// Worker loop: while holding syncRoot, runs the method for pendingAction and stores its
		/// text in result, except action 4, which leaves result untouched. It then resets the code
		/// to 0 and calls JT.a and JT.M(…,100) on syncRoot before checking running again.
		/// </summary>
		public void GM(){
			lock(syncRoot){
				while(running){
					if(pendingAction!=0){
						switch(pendingAction){
							case 1:
								result=ProcessLocal();
								break;
							case 2:
								result=ProcessRemote();
								break;
							case 3:
								result=GR();
								break;
							case 4:
								Gi();
								break;
							case 5:
								result=PostData();
								break;
							default:
								break;
						}
						pendingAction=0;
					}
					JT.a(syncRoot);
					JT.M(syncRoot,100);
				}
			}
		}
		#endregion

		#region Helper Methods

		/// <summary>
		/// Timeouts are exposed in seconds and stored in milliseconds, for example S(30) stores
		/// 30000 and S() returns 30.
		/// </summary>
		public int S(){
			return persistentTimeout/1000;
		}
		
		public void S(int value){
			persistentTimeout=value*1000;
		}

		public int O(){
			return connectionTimeout/1000;
		}
		
		public void TJ(int value){
			connectionTimeout=value*1000;
		}
		
		public string f(){
			return ticket;
		}
		
		/// <summary>
		/// Non-POS processors are ranked 0 (none), 1 (pix) or 2 (pOg). Rank 2 is required when
		/// Hx.Y(qbxmlVersion,"3.0") is true or the version is empty. A processor of equal or higher
		/// rank is kept; a lower one is closed and replaced, e.g. pix with an empty version leads
		/// to Gi and a new pOg. POS mode uses piv, replacing any other type.
		/// </summary>
		private void EnsureProcessor(){
			if (!isPos){
				int current=0;
				if(this.processor==null)current=0;else if(this.processor is pix)current=1;else if(this.processor is pOg)current=2;
				int required=1;
				if(Hx.Y(qbxmlVersion,"3.0"))required=2;
				if(qbxmlVersion.Length==0)required=2;
				if(current>=required)return;
				if(this.processor!=null)Gi();
				if(required==1)this.processor=new pix();else if(required==2)this.processor=new pOg();
			} else {
				if(this.processor!=null&&!(this.processor is piv)){
					Gi();
					this.processor=null;
				}
				if(this.processor==null){
					this.processor=new piv();
				}
			}
		}

		/// <summary>
		/// Closes the session once TickCount passes persistentDeadline; this does nothing when no
		/// timeout is set, no deadline is pending or no session is open.
		/// </summary>
		public void GD(){
			if(persistentTimeout==0)return;
			if(this.persistentDeadline==0)return;
			if(ticket.Length==0)return;
			if(Environment.TickCount>this.persistentDeadline){
				Log("QuickBooks persistent connection timeout. Closing the connection/session.");
				Gi();
			}
		}

		/// <summary>
		/// Same check as GD, but against connectionDeadline.
		/// </summary>
		public void GV(){
			if(connectionTimeout==0)return;
			if(this.connectionDeadline==0)return;
			if(ticket.Length==0)return;
			if(Environment.TickCount>this.connectionDeadline){
				Log("QuickBooks connection timeout. Closing the connection/session.");
				Gi();
			}
		}

		/// <summary>
		/// Returns false when no session is open or the call is a close (102). Returns true when
		/// the app id, app name, company file or mode differs, or when the current processor ranks
		/// below what the stored qbxmlVersion requires.
		/// </summary>
		private bool NeedsReconnect(int interaction,string appId,string appName,string companyFilePath,int mode,string version){
			if(ticket.Length==0)return false;
			if(interaction==102)return false;
			if(!appId.Equals(applicationId))return true;
			if(!appName.Equals(applicationName))return true;
			if(!companyFilePath.Equals(companyFile))return true;
			if(mode!=connectionMode)return true;
			if(!isPos){
				int current=0;
				if(this.processor==null)current=0;else if(this.processor is pix)current=1;else if(this.processor is pOg)current=2;
				int required=1;
				if(Hx.Y(qbxmlVersion,"3.0"))required=2;
				if(qbxmlVersion.Length==0)required=2;
				if(current<required)return true;
			}
			return false;
		}

		/// <summary>
		/// Restarts both windows after each local request, e.g. a persistentTimeout of 30000 at
		/// TickCount 1000 gives a deadline of 31000; a timeout of 0 clears its deadline.
		/// </summary>
		private void ResetDeadlines(){
			if(persistentTimeout>0){
				this.persistentDeadline=Environment.TickCount+persistentTimeout;
			}else{
				persistentDeadline=0;
			}
			if(connectionTimeout>0){
				connectionDeadline=Environment.TickCount+connectionTimeout;
			}else{
				connectionDeadline=0;
			}
		}

		#endregion

		#region Connection Managment Methods

		/// <summary>
		/// Passes the stored preferences to the processor, connects, then opens the company file to
		/// obtain ticket. A nonzero RD() after either step returns "Error: " plus the code, with
		/// Rs() text added in POS mode, and drops the processor; the second failure also calls Rh.
		/// Success returns "".
		/// </summary>
		public string GR(){
			EnsureProcessor();
			lastError="";
			this.processor.oC(authFlags);
			this.processor.oF(preferenceFlag);						
			this.processor.oj(unattendedModePref);
			this.processor.ok(personalDataPref);
			this.processor.oI(openOption);
			if(this.l()){
				this.processor.oU(posVersion);
				this.processor.og(posPractice);
				if(posOption.Length>0){
					processor.ow(posOption);
				}
			}
			string appId=applicationId;
			// POS mode substitutes a fixed id when none was given.
			if(this.l()&&appId.Length==0){
				appId="POSAppID";
			}
			processor.hn(appId,applicationName);
			if(this.processor.RD()!=0){
				lastError=this.l()?"Error: "+processor.RD()+" "+processor.Rs(): "Error: "+processor.RD();
				this.processor=null;
				return lastError;
			}
			Log("Connection to QuickBooks opened.");
			ticket=processor.hq(companyFile,connectionMode);
			if(this.processor.RD()!=0){
				lastError=this.l()?"Error: "+processor.RD()+" "+processor.Rs(): "Error: "+processor.RD();
				processor.Rh();
				processor=null;
				return lastError;
			}
			if(delayAfterOpen>0){
				System.Threading.Thread.Sleep(delayAfterOpen);
			}
			Log("Session with company file opened.");
			return "";
		}

		/// <summary>
		/// Does nothing without a ticket. Otherwise ends the session, calls Rh, clears ticket and
		/// both deadlines so GD and GV stop acting, waits delayAfterClose milliseconds, and then
		/// calls Re.
		/// </summary>
		public void Gi(){
			if(ticket.Equals(""))return;
			lastError="";
			processor.oL(ticket);
			Log("Session with company file closed.");
			this.processor.Rh();
			Log("Connection to QuickBooks closed.");
			this.ticket="";
			this.persistentDeadline=0;
			this.connectionDeadline=0;
			if(delayAfterClose>0)System.Threading.Thread.Sleep(delayAfterClose);	
			this.processor.Re();
		}

		private string ProcessLocal(){
			string response="";
			// True when no session existed on entry, so a session opened just for this request is
			// closed at the end unless persistentTimeout is above 0.
			bool closeAfter=this.ticket.Equals("");
			// Re-enters with type 1 and an empty company file to learn which file is open, then
			// restores both fields. Returns "1" only when both paths, with '/' turned into '\',
			// differ; it returns "0" when they match, when the lookup returned an error, or when
			// no file was requested.
			if(interactionType==106){
				if(companyFile.Length>0){
					string requested=companyFile;
					companyFile="";
					interactionType=1;
					string current=ProcessLocal();
					interactionType=106;
					companyFile=requested;
					if(!current.Contains("Error:")){
						requested=requested.Replace('/','\\');
						current=current.Replace('/','\\');
						if(!current.Equals(requested)){
							return "1";
						}
					}
				}
				return "0";
			}
			// Type 1 always runs with an empty company file.
			if(interactionType==1)companyFile="";
			EnsureProcessor();
			if(ticket.Equals("")&&interactionType!=102){
				// A failed open returns GR's error text as the response.
				if(!GR().Equals(""))return lastError;
			}
			Log("Posting data to QuickBooks request processor.");
			switch (interactionType){
				case 0:
					if(IsVerbose())Log(requestData);
					response=this.processor.hP(this.ticket,requestData);
					ResetDeadlines();
					if(closeAfter)if(persistentTimeout>0)closeAfter=false;
					break;
				case 1:
					response=this.processor.oA(this.ticket);
					ResetDeadlines();
					if(closeAfter)if(persistentTimeout>0)closeAfter=false;
					break;
				case 103:
					int major=this.processor.RB();
					int minor=this.processor.Ro();
					if(major==-1||minor==-1){
						response="Unable to determine Request Processor DLL version.";
					}else{
						response=""+major+"."+minor;
					}
					ResetDeadlines();
					if(closeAfter)if(persistentTimeout>0)closeAfter=false;
					break;
				case 104:
					response=this.processor.oT(this.ticket);
					ResetDeadlines();
					if(closeAfter)if(persistentTimeout>0)closeAfter=false;
					break;
				default:
					response="";
					break;

			}
			Log("Response received from QuickBooks request processor.");
			// Any nonzero processor code replaces the response text, whichever branch ran.
			if(this.processor.RD()!=0)response="Error: "+this.processor.RD();
			if(closeAfter)Gi();
			if(IsVerbose())Log(response);
			return response;
		}

		/// <summary>
		/// Builds the request headers from the stored settings, copies settings from an Hx
		/// component onto http, posts requestData to remoteUrl and returns the decoded body; any
		/// exception becomes "Error: -4" with its message saved in h.
		/// </summary>
		private string ProcessRemote(){
			xg http;
			string headers;
			try{
				http=new xg(this,new object());
				try{
					http.hB("*");
				}catch(Jv ){}
				http.wB(this.user);
				http.wz(this.password);
				http.hs((this.timeout!=0)?this.timeout:30);
				if(userAgent!=null&&userAgent.Length>0){
					http.RR(userAgent);
				}
				headers="";
				headers+="X-AcctSyncVersion: 1.0.2\r\n";
				headers+="X-AcctSyncInteractionType: "+interactionType+"\r\n";
				if(this.applicationId!=null&&!this.applicationId.Equals("")){
					headers+="X-AcctSyncApplicationId: "+this.applicationId+"\r\n";
				}
				headers+="X-AcctSyncApplicationName: "+this.applicationName+"\r\n";
				if(this.companyFile!=null&&!this.companyFile.Equals("")){
					headers+="X-AcctSyncCompanyFile: "+this.companyFile+"\r\n";
				}
				headers+="X-AcctSyncConnectionMode: "+this.connectionMode+"\r\n";
				headers+="X-QBXMLVersion: "+this.qbxmlVersion+"\r\n";
				headers+="X-QBPOS: "+(this.l()?"True":"False")+"\r\n";
				if(this.l()){
					headers+="X-QBPOSPractice: "+(this.Y()?"True":"False")+"\r\n";
					headers+="X-QBPOSVersion: "+this.i()+"\r\n";
				}
				if(this.c()>0){
					headers+="X-DelayAfterOpen: "+this.c()+"\r\n";
				}
				// The value comes from rr.Y over the request body; this header has no trailing
				// CRLF, so each later header starts with "\r\n" instead.
				headers+="X-AcctSyncMIC: "+rr.Y(this.requestData);
				if(authFlags!=0)headers+="\r\nX-AcctSyncAuthFlags: "+authFlags;
				headers+="\r\nX-AllowForceClose: "+(X()?"True":"False");
				http.RK(headers);
				if(this.recordToFile!=null&&!this.recordToFile.Equals("")){
					http.i("RecordToFile=\""+this.recordToFile+"\"");
				}
				if(component!=null&&component is Hx){
					http.bg().G((((Hx)component).j));
					http.bg().p((((Hx)component).k));
					http.bg().S((((Hx)component).bcj));
					http.bg().Q((((Hx)component).bck));
					http.bg().E((((Hx)component).bcl));
					http.Ag().hF((((Hx)component).bcm));
					http.Ag().hj((((Hx)component).bcn));
					http.Ag().hk((((Hx)component).bco));
					http.Ag().hU((((Hx)component).bcp));
					http.Ag().hw((((Hx)component).bcq));
					http.Ag().hg((((Hx)component).hP));
					http.hP((((Hx)component).hh));
					http.hy((((Hx)component).bcr));
				}
				http.wP(Jn.GL(requestData));
				http.Rx(0L);
				Log("Posting data to Remote Connector.");
				if(IsVerbose())Log(requestData);
				http.N(this.remoteUrl);
				Log("Response received from Remote Connector.");
				byte[] response=http.AM();
				if(IsVerbose())Log(Jn.GF(response));
				// A trailing CRLF is dropped before decoding, e.g. the bytes 'O','K','\r','\n'
				// decode only the first 2; POS mode decodes with Jn.r/Jn.Ge, and other modes with
				// Jn.y/Jn.GF.
				if (response.Length > 1&&response[response.Length-1]==(byte)'\n'&&response[response.Length-2]==(byte)'\r') {
					if(this.l())return Jn.r(response,0,response.Length-2);
					return Jn.y(response,0,response.Length-2);
				}
				if(this.l()){
					return Jn.Ge(response);
				}
				return Jn.GF(response);
			}catch(Exception ex){
				// When "517 Server Error: " occurs, the message is rebuilt from Jn.v up to its
				// index and Jn.S from just past its end.
				string message=Jv.c(ex);
				string prefix="517 Server Error: ";
				int index=message.IndexOf(prefix);
				if(index!=-1)message=Jn.v(message,0,index)+Jn.S(message,index+prefix.Length);
				h=message;
				return "Error: -4";
			}

		}
		/// <summary>
		/// Plain post of requestData to postUrl, taking its timeout from the component's k field (0
		/// becomes 30); a Jv sets h to jv.Q() plus the response body and returns "Error: -4".
		/// </summary>
		private string PostData(){
			xg http=null;
			try{
				if(IsVerbose()){
					Log("Posting Data.");
					Log(requestData);
				}
				http=new xg(this,new object());
				http.wP(Jn.GL(requestData));
				http.Rx(0L);
				int timeoutValue=((DT)(Hx)component).k;
				http.hs(timeoutValue!=0?timeoutValue:30);
				http.wq("");
				if(this.recordToFile!=null&&!this.recordToFile.Equals("")){
					http.i("RecordToFile=\""+this.recordToFile+"\"");
				}
				if(component!=null&&component is Hx){
					http.bg().G((((Hx)component).j));
					http.bg().p((((Hx)component).k));
					http.bg().S((((Hx)component).bcj));
					http.bg().Q((((Hx)component).bck));
					http.bg().E((((Hx)component).bcl));
					http.Ag().hF((((Hx)component).bcm));
					http.Ag().hj((((Hx)component).bcn));
					http.Ag().hk((((Hx)component).bco));
					http.Ag().hU((((Hx)component).bcp));
					http.Ag().hw((((Hx)component).bcq));
					http.Ag().hg((((Hx)component).hP));
				}
				http.N(this.postUrl);
				if(IsVerbose()){
					Log("Received Response.");
					Log(Jn.GF(http.AM()));
				}
				return Jn.GF(http.AM());
			}catch(Jv jv){
				string body=Jn.GF(http.AM());
				// A body longer than 500 characters is passed through Jn.v before it goes into h.
				if(body.Length>500)body=Jn.v(body,0,500);
				h=jv.Q()+": "+body;
				return "Error: -4";
			}
		}
		#endregion

		#region SSL Events

		public void FireSSLStatus(string message){
		}

		/// <summary>
		/// Sets accept[0] when the certificate matches trustedCert through Jn.y, or whenever
		/// acceptAnyCert is set; otherwise the flag is left as passed in.
		/// </summary>
		public void FireSSLServerAuthentication(byte[] certEncoded,string certSubject,string certIssuer,string status,bool[] accept){
			if(trustedCert!=null){
				if(Jn.y(certEncoded,trustedCert))accept[0]=true;
			}
			if(acceptAnyCert)accept[0]=true;
		}
		#endregion
	}
}
