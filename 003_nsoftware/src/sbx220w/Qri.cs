/*
 * Wraps an SBIMAPClient connection behind a setting-driven mail component. K builds and opens the
 * client, upgrades to TLS when the server disables login and explicit mode is set, then logs in; b
 * tears the connection down. Mailbox commands (select, examine, create, rename, delete, list) keep
 * a cache of mailboxes in erb and the current mailbox in eqy, and message commands fill a cache of
 * fetched messages in erc. Library log, progress, idle, error and TLS events are relayed to the
 * owning QrL in eqx. eqz guards eqy and erd guards erc together with X; most operations first call
 * V() to require a live client and often R() to require a current mailbox.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SBIMAPClient;

namespace sbx220w
{
    public class Qri : QOT
    {
        /// <summary>
        /// Values compared against eix.V in the setup switch and in K; Default picks implicit TLS
        /// only when the port is 993.
        /// </summary>
        private const int TlsModeDefault = 0;
        private const int TlsModeNone = 1;
        private const int TlsModeExplicit = 2;
        private const int TlsModeImplicit = 3;

        /// <summary>
        /// StatusAll is used wherever the total, recent, unseen, next UID and UIDValidity values
        /// are read back; StatusUnseen is used where only UnseenMessages is read.
        /// </summary>
        private const int StatusAll = 31;
        private const int StatusUnseen = 2;

        /// <summary>
        /// Bit masks tested against the flags that QrE.K() returns, and passed through QsK.Vu to
        /// Store and Append.
        /// </summary>
        private const int MessageFlagDeleted = 2;
        private const int MessageFlagRecent = 16;
        private const int MessageFlagSeen = 32;

        /// <summary>
        /// Owner cast to QrL when the constructor's owner is one, otherwise null; every event relay
        /// checks it before firing.
        /// </summary>
        protected QrL eqx;
        /// <summary>
        /// Set to true only after a fetch through i(0,0) with an empty m. While it is true, appends
        /// add the new message to erc and expunges lower eqy's counts.
        /// </summary>
        protected bool X;
        /// <summary>
        /// Current mailbox: replaced by select and examine, cleared by n(). Changes to it are made
        /// while eqz is held.
        /// </summary>
        protected Qrs eqy;
        protected SBThreading.TElCriticalSection eqz;
        /// <summary>
        /// era holds the command line being logged, and G says whether the next sent line starts a
        /// new command; the log handler S uses both to pair replies with commands.
        /// </summary>
        protected string era;
        protected bool G;
        /// <summary>
        /// Cached mailbox entries: E fills the whole list and R keeps single names up to date.
        /// </summary>
        protected Qrp erb;
        /// <summary>
        /// B holds the extra header names from OtherHeaders, or {"*"}; D holds the FETCH item list
        /// built by C and used by every message fetch.
        /// </summary>
        protected string[] B;
        protected string D;
        /// <summary>
        /// Message given through GP or parsed by GI; PA appends it.
        /// </summary>
        protected QwD F;
        /// <summary>
        /// Cached fetched messages; erd guards this list together with X.
        /// </summary>
        protected Qrb erc;
        protected SBThreading.TElCriticalSection erd;
        /// <summary>
        /// Password, written into the client at login and by GA.
        /// </summary>
        protected string ere;
        /// <summary>
        /// erf.S() is called during connect setup and disconnect, and erf.S(erm) after open, after
        /// the TLS upgrade and after login.
        /// </summary>
        protected Qrv erf;
        /// <summary>
        /// User name, written into the client at login and by Gn.
        /// </summary>
        protected string erg;
        /// <summary>
        /// Comma list of authentication mechanisms, checked by Y and applied to the client by i().
        /// </summary>
        protected string r;
        /// <summary>
        /// Idle settings, copied into the client at setup and also pushed into a live client when
        /// changed through z.
        /// </summary>
        protected bool erh;
        protected int eri;
        /// <summary>
        /// ListCriteria value, handed to QsK.q by i(low, high).
        /// </summary>
        protected string m;
        /// <summary>
        /// Line length, SelectInbox flag, sending buffer size and TempPath. A non-empty TempPath
        /// makes PA and GI go through a temporary file instead of memory.
        /// </summary>
        protected int erj;
        protected bool erk;
        protected int A;
        protected string erl;
        /// <summary>
        /// The live client. It is null before the first connect, and V() turns that state into an
        /// error.
        /// </summary>
        protected SBIMAPClient.TElIMAPClient erm;

		/// <summary>
		/// Called right after Open in K. When eiv.n_ is 3 it copies the web tunnel's response
		/// headers and body out; then QQU.V is called with the client and ejc.
		/// </summary>
		protected void f()
		{
		    if (eiv.n_ == 3)
		    {
    			eiv.Lm( erm.WebTunnelResponseHeaders.Text );
    			eiv.Lu( erm.WebTunnelResponseBody );
		    }

		    QQU.V(erm, ejc);
		}

		
		/// <summary>
		/// Maps the comma list r onto client login priorities, with earlier entries getting higher
		/// numbers. With r = "PLAIN,DIGEST-MD5,CRAM-MD5,NTLM", count is 4: PLAIN gets 4, DIGEST-MD5
		/// 3, CRAM-MD5 2 and NTLM 1, and SASLLoginPriority takes 3 from the first non-PLAIN entry.
		/// If PLAIN is absent from r, PlainLoginPriority stays at the zero set below.
		/// </summary>
		protected void i()
		{
			if (erm == null)
				return;
				
			erm.PlainLoginPriority = 0;
			erm.SASLLoginPriority = 0;

		    erm.ClearSASLMechanisms();

		    // A null split result counts as an empty list, so both priorities stay zero and no
		    // SASL mechanism is enabled.
		    string[] mechanisms = SBStrUtils.__Global.StringSplit( this.r, ',' );
		    int count = ( mechanisms == null ) ? 0 : mechanisms.Length;

		    for ( int i = 0, ubound = count-1; i <= ubound; ++i )
		    {
		        string mechanism = mechanisms[i];

			    if ( SBStrUtils.__Global.StringEquals( mechanism, "PLAIN" ) )
			        erm.PlainLoginPriority = count - i;
			    else
			    {
			        // Only the first SASL mechanism sets the overall SASL priority, which is
			        // therefore the highest mechanism priority.
			        if ( erm.SASLLoginPriority == 0 )
			            erm.SASLLoginPriority = count - i;

			        erm[mechanism] = true;
			        erm.set_SASLMechanismPriorities( mechanism, (count - i) );
			    }
		    }
	    }
		
		/// <summary>
		/// Prepares a fresh, unopened client for K. It drops F and the current mailbox, resets
		/// command tracking and both caches, then creates the client and copies the idle, address,
		/// line-length, port and buffer settings into it. local1.K(erm) runs before the event
		/// handlers are attached and local1.O(erm) after the connection settings are set.
		/// </summary>
		protected void V( string address, int port )
		{
           Qri local1 = this;

			object oldMessage = this.F;
			zE.J(ref oldMessage);
			F = (QwD) oldMessage;	
			
			local1.n();
			
			erf.S();
						
			era = zE.f();
			G = true;
			erb.Clear();
			erc.Clear();
			X = false;
			
			erm = new SBIMAPClient.TElIMAPClient();
			
			erm.IdleAuto = erh;
			erm.IdleTimeout = eri;

			local1.K(erm);
			
			erm.OnError += new SBUtils.TSBErrorEvent(M);
			erm.OnIdle += new SBIMAPClient.TSBIMAPIdleEvent(J);
			erm.OnLog += new SBIMAPClient.TSBIMAPLogEvent(S);
			erm.OnProgress += new SBTypes.TSBProgressEvent(y);

			erm.Address = address;
			erm.AutoCAPA = SBIMAPClient.TSBIMAPAutoCAPAMode.capaBoth;
			erm.MaxLineLength = erj;
			erm.Port = port;
			erm.SendingBufferSize = A;
			
			local1.O(erm);
			
			// Default uses implicit TLS only on 993, the standard IMAPS port, and plain text
			// elsewhere. Explicit prepares the client for an in-session upgrade, which K performs
			// only when the server disables login.
			switch ( eix.V ) 
			{
				case TlsModeDefault:
					if ( port == 993 )
					{
						erm.UseSSL = true;
						erm.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
					}
					else
						erm.UseSSL = false;
					break;

				case TlsModeNone:
					erm.UseSSL = false;
					break;

				case TlsModeExplicit:
					erm.UseSSL = true;
					erm.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
					break;

				case TlsModeImplicit:
					erm.UseSSL = true;
					erm.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
                    break;
			}

			
			// Authentication priorities are applied once the new client exists, because i()
			// returns without doing anything while erm is null.
			local1.i();
			
            base.n();   
		}
		
		
		/// <summary>
		/// Guard run before any use of erm: with no client it hands 0x100003 and a message to zE.R.
		/// </summary>
		protected void V()
		{
			if (erm == null)
				zE.R(0x100003, "The client is not connected");
		}
		
		
		/// <summary>
		/// Same guard for the current mailbox. Callers run V() first, so the client check comes
		/// before this one.
		/// </summary>
		protected void R()
		{
			if ( eqy == null )
				zE.R(0x100003, "No current mailbox");
		}
		
		
		/// <summary>
		/// Forgets the current mailbox and the message cache. Each lock is taken and released on
		/// its own rather than nested; GS, Gq and GG call this while already holding eqz.
		/// </summary>
		protected void n()
		{
			eqz.Acquire();
			try
			{
		        object current = this.eqy;
                zE.J(ref current);
                eqy = (Qrs) current;	
			}
			finally
			{
				eqz.Release();
			}
			
			erd.Acquire();
			try
			{
				erc.Clear();
				X = false;
			}
			finally
			{
				erd.Release();
			}
		}
		
		/// <summary>
		/// Runs a server search and returns the matching IDs joined by single spaces. It returns an
		/// empty string when the response is null or has no items. Empty criteria become the IMAP
		/// key ALL. For IDs 3, 7 and 9 the result is "3 7 9". zi exceptions are rethrown unchanged,
		/// and other exceptions go to Qys.Pm. kA reaches this method through the "search"
		/// operation.
		/// </summary>
		protected string S( string criteria )
		{
			var self = this;
			self.V();
			self.R();
			
			string result = zE.f();

			try
			{
				string query;
			    if (zE.l(criteria))
			        query = "ALL";
            	else
			        query = criteria;

				using ( SBIMAPClient.TElIMAPFetchResponse response = erm.Search( true, query ) )
				{
					if (response != null ? response.Count == 0 : true)
						return result;
					
					var builder = new System.Text.StringBuilder();

					int ubound = response.Count-1;
					for (int i = 0; i <= ubound; ++i)
					{
						if (builder.Length > 0)
							builder.Append( ' ' );

						builder.Append( response[i].ID );
					}
					
					result = builder.ToString();
				}
			}
			catch (zi)
			{
				throw;
			}
			catch (Exception ex)
			{
				Qys.Pm(ex);
			}
			
			return result;
		}
		
		/// <summary>
		/// Linear lookups that return the first matching position or -1. H matches by E() in erb, b
		/// matches by Name in a library list, and K matches n() against a uid in erc.
		/// </summary>
		protected int H( string name )
		{
			for (int i = 0, ubound = erb.get_Count()-1; i <= ubound; ++i)
			    if (SBStrUtils.__Global.StringEquals( erb.R( i ).E(), name ))
			        return i;
			return -1;
		}
		
		protected int b( SBIMAPClient.TElIMAPMailBoxesList list, string name )
		{
			for (int i = 0, ubound = list.Count-1; i <= ubound; ++i)
			    if (SBStrUtils.__Global.StringEquals( list.Get( i ).Name, name ))
			        return i;
			return -1;
		}
		
		protected int K( int uid )
		{
			for (int i = 0, ubound = erc.get_Count()-1; i <= ubound; ++i)
			    if (erc.Lc( i ).n() == uid)
			        return i;
			return -1;
		}

		/// <summary>
		/// Fetches one message by uid with the D item list and adds it to erc while holding erd.
		/// Appends call this when X is set, so erc keeps every message. An empty response adds
		/// nothing.
		/// </summary>
		protected void n( int uid )
		{
			try
			{
				using ( SBIMAPClient.TElIMAPFetchResponse response = erm.Fetch( uid, uid, true, D ) )
				{
					if (response.Count == 0)
						return;

					QrE message = new QrE();
					try
					{
						message.S(response.Get(0), B);
						
						erd.Acquire();
						try
						{
						    erc.Add( message );
						}
						finally
						{
							erd.Release();
						}
					}
					finally
					{
						object disposed = message;
						zE.J(ref disposed);
						message = (QrE) disposed;
					}
				}
			}
			catch (zi)
			{
				throw;
			}
			catch ( Exception ex )
			{
				Qys.Pm(ex);
			}
			
		}

		/// <summary>
		/// Brings the erb entry for one name in line with the server, using a LIST for that exact
		/// name. If the name is found on both sides, the cached entry is refreshed from the list
		/// item. If it is found only on the server, a new QrH is filled and added. If it is found
		/// only in the cache, the entry is removed. If LIST throws, erb is left unchanged and the
		/// exception is dropped.
		/// </summary>
		protected void R( string name )
		{
			var self = this;
			SBIMAPClient.TElIMAPMailBoxesList list = new SBIMAPClient.TElIMAPMailBoxesList();
			try
			{
			    
       		    try 
       		    {
				    erm.List( "", name, list );
       		    }
       		    catch(Exception) 
       		    {
       		        return;
       		    }
			    
				int listIndex = self.b( list, name );
				int index = self.H( name );
				
				if ((listIndex >= 0) && (index >= 0))
				    erb.R( index ).Q( list.Get( listIndex ) );
			    else if (listIndex >= 0)
			    {
			        QrH mailbox = new QrH();
			        try
			        {
						mailbox.Q( list.Get( listIndex ) );
						erb.Add( mailbox );
			        }
			        finally
			        {
						object disposed = mailbox;
						zE.J(ref disposed);
						mailbox = (QrH) disposed;
			        }
			    }
			    else if (index >= 0)
			    {
			    	erb.RemoveAt( index );
			    }
			}
			finally
			{
				object disposed = list;
                zE.J(ref disposed);
                list = (SBIMAPClient.TElIMAPMailBoxesList) disposed;		
			}
		}
		
        /// <summary>
        /// Refreshes every level of a hierarchical name through R. The separator comes from the
        /// first cached mailbox's p() value, so an empty erb or an empty p() stops the walk. For
        /// each count from 1 to the number of parts, zE.f(parts, separator, count) gives the name
        /// handed to R. Create and a rename target use forward order; delete and a rename source
        /// use reverse order, so deeper names are handled before their parents.
        /// </summary>
        protected void l(string path, bool reverse)
		{
    		var self = this;
			
			if ( erb.get_Count() == 0 )
				return;
			
			string name = erb.R( 0 ).p();
            
            if (zE.l(name))
                return;
    		
    		char separator = name[zE.S()];
    		
    		string[] parts = zE.o( path, separator, false );

			int bound;
			int index;

    		if ( !reverse )
    		{
			    for ( index = 0, bound = (parts == null) ? 0 : parts.Length;
			          index < bound; ++index )
			    {
				    name = zE.f( parts, separator, (index + 1) );
				    self.R( name ); 
				}
			}
			else
			{
				bound = 0;
				for (index = ((parts == null) ? 0 : parts.Length)-1; index >= bound; --index)
				{
				    name = zE.f( parts, separator, (index + 1) );
		    		self.R( name );
		    	}
	    	}
		}

		
		/// <summary>
		/// Disconnect shared by Lu (fast) and O (not fast); it returns at once when there is no
		/// client. erf and erb are reset and the mailbox state is dropped before Close. The finally
		/// resets command tracking, runs base.Q() and hands erm to zE.J even when Close throws.
		/// </summary>
		protected void b(bool fast)
		{
		    var self = this;
		    
            if ( erm == null )
				return;
			
			erf.S();
			erb.Clear();
			
			self.n();
			
			try 
			{
				eja.Clear();
				erm.Close(fast);
			}
			catch(Exception ex) 
			{			
	            Qys.Pm(ex);
			}
			finally
			{
				era = zE.f();
				G = false;

				base.Q();

                object client = erm;
                zE.J(ref client);
                erm = (SBIMAPClient.TElIMAPClient) client;		
			}
		}
		
		/// <summary>
		/// Rebuilds erc from a search followed by a fetch: QsK.q builds the search condition from
		/// m, low and high, and the fetch uses D. erd is held for the whole pass, so other code
		/// that takes erd waits for the full list. The public wrappers pass (0,0), (2,0), (16,32),
		/// (16,0) and (0,32).
		/// </summary>
		protected void i( int low, int high )
		{
		    var self = this;
			
			self.V();
			self.R();
			
			string condition = QsK.q( this.m, low, high );
			
			erd.Acquire();
			try
			{
				erc.Clear();
				X = false;

				try
				{
					using (SBIMAPClient.TElIMAPFetchResponse searchResult = erm.Search( true, condition ))
					{
						if ( searchResult != null ? searchResult.Count == 0 : true )
						    return;

                        using (SBIMAPClient.TElIMAPFetchResponse fetchResult = erm.Fetch( searchResult, D ))
                        {
						    int ubound, index; 
						    for ( index = 0, ubound = fetchResult.Count-1; index <= ubound; ++index )
						    {
							    QrE message = new QrE();
							    try
							    {
								    message.S(fetchResult.Get(index), B);
							
								    erc.Add( message );
							    }
							    finally
							    {
								    object disposed = message;
								    zE.J(ref disposed);
								    message = (QrE) disposed;
							    }
						    }
    
						    // When the search matches nothing, the early return above skips this
						    // line, so X stays false.
						    X = ( low == 0 ) && ( high == 0 ) && zE.l(this.m);
                        }
					}
				}
				catch (zi)
				{
					throw;
				}
				catch (Exception ex)
				{
					Qys.Pm(ex);
				}
			}
			finally
			{
				erd.Release();
			}
		}
		
		/// <summary>
		/// Renames INBOX. Under IMAP, renaming INBOX moves its messages to the new name and leaves
		/// INBOX in place. So when INBOX is current, its status is read again, and if eqy.f() is
		/// then zero the message cache is dropped. Afterwards erb is refreshed for each level of
		/// the new name; the INBOX entry itself is not touched.
		/// </summary>
		protected void t( string newName )
		{
			var self = this;
			
			self.V();
			
			try
			{
				erm.RenameBox( "INBOX", newName );
				
				eqz.Acquire();
				try
				{
					if ( eqy != null && SBStrUtils.__Global.StringEqualsIgnoreCase( eqy.E(), "INBOX" ) )
					{
						erm.Check();
						
						using ( SBIMAPClient.TElIMAPMailBoxState state = erm.StatusBox( eqy.E(), StatusAll ) )
						{
							eqy.Q(state);
						}
						
						if (eqy.f() == 0)
						{
							erd.Acquire();
							try
							{
								erc.Clear();
								X = false;
							}
							finally
							{
								erd.Release();
							}
						}
					}
				}
				finally
				{
					eqz.Release();
				}
			}
			catch (zi)
			{
				throw;
			}
			catch (Exception ex)
			{
				Qys.Pm(ex);
			}
			
			self.l( newName, false );
		}
		
		/// <summary>
		/// Renames any other mailbox. If it is the current one, eqy takes the new name before the
		/// status is read under that name. Afterwards the old name's levels are refreshed deepest
		/// first, so the old cached entries drop out, and then the new name's levels are added.
		/// </summary>
		protected void U(string oldName, string newName)
		{
			
			var self = this;
			
			self.V();
			
			try
			{
				
				erm.RenameBox( oldName, newName );
				
				eqz.Acquire();
				try
				{
					if ( eqy != null && SBStrUtils.__Global.StringEquals( eqy.E(), oldName ) )
					{
						erm.Check();
						
						eqy.n( newName );

						using ( SBIMAPClient.TElIMAPMailBoxState state = erm.StatusBox( newName, StatusAll ) )
						{
							eqy.Q(state);
						}
					}
				}
				finally
				{
					eqz.Release();
				}
			}
			catch (zi)
			{
				throw;
			}
			catch (Exception ex)
			{
				Qys.Pm(ex);
			}
			
			self.l( oldName, true );
			self.l( newName, false );
		}
		
		/// <summary>
		/// True when a client exists and its Capabilities contain STARTTLS. K uses this to decide
		/// whether a server that disables login can be upgraded.
		/// </summary>
		protected bool g()
		{
		    return ! ((erm == null) || (erm.Capabilities.IndexOf( "STARTTLS" ) < 0));
		}
		
		
		protected override void v( string element,  string address,  string status,  string data,  string[] values )
		{
		}

		/// <summary>
		/// TLS callbacks from the base class are passed unchanged to eqx. The bool arrays go
		/// through as they are, so whatever a handler writes into them reaches the caller.
		/// </summary>
		protected override void P( string serverHost,  string serverIP,  bool[] accept )
		{
			if ( eqx != null ) 
			    eqx.FireTLSCertValidate( serverHost, serverIP, accept);
		}
		
		
		protected override void kk( string host,  string caNames )
		{
			if ( eqx != null ) 
			    eqx.FireTLSCertNeeded( host, caNames );
		}
		
		
		protected override void kL( string host,  string hint )
		{
			if ( eqx != null ) 
			    eqx.FireTLSPSK( host, hint );
		}
		
		
		protected override void kI( string host, bool[] abort )
		{
			if ( eqx != null ) 
			    eqx.FireTLSHandshake( host, abort );
		}
		
		protected override void T( string host,  string version,  string ciphersuite,  byte[] connectionId, bool[] abort )
		{
			if ( eqx != null ) 
			    eqx.FireTLSEstablished( host, version, ciphersuite, connectionId, abort);
		}
		
		
		protected override void ky( string host )
		{
			if ( eqx != null ) 
			    eqx.FireTLSShutdown( host );
		}

		/// <summary>
		/// Certificate status is sent as a notification named TLSExtensions.CertificateStatus. Its
		/// parameter joins status and details with a semicolon: status "A" and details "B" give
		/// "A;B".
		/// </summary>
		protected override void kD( string status, string details ) 
		{
			if ( eqx != null ) 
			    eqx.FireNotification("TLSExtensions.CertificateStatus", status + ";" + details);
		}
		/// <summary>
		/// General notification relay; the idle handler also uses it for MessageDeleted,
		/// MessageUpdated and MessageAdded.
		/// </summary>
		protected override void kB(string eventId, string eventParam)
		{
			if ( eqx != null ) 
			    eqx.FireNotification( eventId, eventParam );
		}
		
		/// <summary>
		/// Byte counters registered with ejc in the constructor; they report 0 while there is no
		/// client.
		/// </summary>
		protected long W( object sender )
		{
			return  erm == null ? 0 : 
		             erm.TotalBytesSent;
		}
		
		
		protected long d( object sender )
		{
			return  erm == null ? 0 : 
		             erm.TotalBytesReceived;
		}

		
		/// <summary>
		/// Progress relay. cancel is wrapped into an array for the handler and read back
		/// afterwards, so a handler can set it to stop the transfer.
		/// </summary>
		protected void y(object sender, long total, long current, ref bool cancel)
		{
			if (eqx == null)
				return;
				
			bool[] abort = zE.GP(cancel);
			eqx.FireProgress( total, current, abort);
			cancel = zE.GQ(abort);
		}
		
		/// <summary>
		/// Only the library's error code is forwarded: the message text is empty, and the fatal and
		/// remote flags are dropped.
		/// </summary>
		protected void M( object sender,  int errorCode,  bool fatal,  bool remote )
		{
			if ( eqx != null ) 
			    eqx.FireError( errorCode, "" );
		}
		
		/// <summary>
		/// Groups logged lines into commands and replies. A sent line while G is true starts a
		/// command and is kept in era; later sent lines count as its data. Received lines beginning
		/// with * or + are untagged or continuation data in IMAP. A line beginning with the last
		/// tag completes the command, which clears era and sets G again. For example, "a1 SELECT
		/// INBOX", then "* 3 EXISTS", then "a1 OK" fire Command, ReplyData and Reply.
		/// </summary>
		protected void S( object sender,  SBIMAPClient.TSBIMAPLogDirection direction, string line )
		{
			if ( eqx == null ) 
				return;
			
			if ( ((int)direction) == ((int)TSBIMAPLogDirection.ldSent) ) 
			{
				if ( G )
				{
					era = line;
					G = false;
					eqx.FireCommand( line );
				}
				else
					eqx.FireCommandData( era, line );
			}
			else {
				if ( SBStrUtils.__Global.StringStartsWith( line, "*" ) || SBStrUtils.__Global.StringStartsWith( line, "+" ) )
					eqx.FireCommandReplyData( era, line );
				else {
					if ( SBStrUtils.__Global.StringStartsWith( line, erm.LastTag ) )
					{
						eqx.FireCommandReply( era, line );
						G = true;
						era = zE.f();
					}
					else
						eqx.FireCommandReplyData( era, line );
				}
			}
		}
		
		/// <summary>
		/// Handles an IDLE update and acts on only one kind per call: expunges first, then flag
		/// changes, then a larger total. Only the first item of each list is used. For an expunge,
		/// the cached message whose U() matches is removed and every other message gets l(UID). For
		/// a change, the first match is updated with b(). Events fire after erd is released, and
		/// only when a cached message matched.
		/// </summary>
		protected void J(object sender, SBIMAPClient.TElIMAPIdleUpdate update)
		{
			if ( update.ExpungedMessages.Count != 0 )
			{
				long UID = -1;
				int number = -1;
				
				erd.Acquire();
				try
				{
					UID = update.ExpungedMessages[0].ID;
					
					int i = 0;
					while (i < erc.get_Count())
					{
						QrE message = erc.Lq( i );
						if ( message.U() == UID )
						{
							number = message.n();
							erc.RemoveAt( i );
						}
						else
						{
							message.l( UID );
							++i;
						}
					}
				}
				finally
				{
					erd.Release();
				}
				
				if (number >= 0)
				    kB("MessageDeleted", zE.Gi(number));
				
				return;
			}
			
			if ( update.ChangedMessages.Count != 0 )
			{
				long UID = -1;
				int number = -1;
				
				erd.Acquire();
				try
				{
					UID = update.ChangedMessages[0].ID;
					
					for (int i = 0; i < erc.get_Count(); i++)
					{
						QrE message = erc.Lq( i );
						if ( message.U() == UID )
						{
							number = message.n();
							message.b( update.ChangedMessages[0] );
							break;
						}
					}
				}
				finally
				{
					erd.Release();
				}
				
				if (number >= 0)
				    kB("MessageUpdated", zE.Gi(number));

				return;
			}

			bool Changed = false;
			
			// A MessageAdded event fires only when the server's total exceeds eqy.f(); a lower
			// total is not reported here.
			long N = update.MailBoxState.TotalMessages;
			eqz.Acquire();
			try
			{
				if (eqy.f() < N)
				{
					eqy.Z((int)N);
					Changed = true;
				}
			}
			finally
			{
				eqz.Release();
			}

			if (Changed)
				kB( "MessageAdded", zE.Gv(N) );
		}
		
		/// <summary>
		/// Validates an Authentications value and returns it in normalised form. Each entry is
		/// trimmed and blank entries are skipped. Every non-PLAIN name is tried with
		/// CreateSASLClient; when that returns null, zE.S receives 0x100001 and the name. The probe
		/// client is then handed to zE.J. Accepted names are uppercased and joined by commas, so "
		/// plain , cram-md5" becomes "PLAIN,CRAM-MD5". Input with no usable entry goes to zE.R.
		/// </summary>
		protected string Y( string methods )
		{
			string method = SBStrUtils.__Global.StringTrim(methods);
			
			if (zE.l(method))
				zE.R(0x100001, "No authentication method(s) specified");
				
			string[] items = SBStrUtils.__Global.StringSplit( method, ',', true );
			
			int index = 0;
			
			string result = zE.f();

			for (int ubound = ((items == null) ? 0 : items.Length)-1; index <= ubound; ++index)
			{
			    method = SBStrUtils.__Global.StringTrim(items[index]);
				
			    if (zE.l(method))
					continue;
					
				if ( !SBStrUtils.__Global.StringEqualsIgnoreCase( method, "PLAIN" ) )
				{
					SBSASL.TElSASLClient client = SBSASL.__Global.CreateSASLClient(method);
					if (client == null)
						zE.S(0x100001, "The following authentication method is not supported: {0}", new object[] {method});
					object disposed = client;
                    zE.J(ref disposed);
                    client = (SBSASL.TElSASLClient) disposed;
				}
				
				if (zE.l(result))
					result = SBStrUtils.__Global.StringToUpper( method );
				else
					result = result + "," + SBStrUtils.__Global.StringToUpper( method );
			}
			
			if (zE.l(result))
				zE.R(0x100001, "No authentication method(s) specified");
			
			return result;
		}

		
		/// <summary>
		/// Builds D, the FETCH item list, and B, the extra header names; BODY.PEEK reads headers
		/// without setting the IMAP \Seen flag. Empty input asks for FROM TO DATE SUBJECT
		/// X-PRIORITY and clears B. "*" asks for the whole HEADER section with B = {"*"}. Any other
		/// input is split on commas, and each name is trimmed and uppercased. Names for which
		/// QsK.g(defaults, name) holds are skipped, and the rest follow the five defaults.
		/// </summary>
		protected void C( string headers )
		{
			string text;
			if (zE.l(headers))
			{
                B = null;
                
                text = string.Format("HEADER.FIELDS ({0})", new object[] {"FROM TO DATE SUBJECT X-PRIORITY"});
                D = (string.Format("UID RFC822.SIZE INTERNALDATE FLAGS BODY.PEEK[{0}]", new object[] {text}));
			}
			else if (headers == "*")
			{
                B = new string[] {"*"};
                D = (string.Format("UID RFC822.SIZE INTERNALDATE FLAGS BODY.PEEK[{0}]", new object[] {"HEADER"}));
			}
			else
			{
				B = null;
				
				string[] names = SBStrUtils.__Global.StringSplit( headers, ',', true );

				string[] defaults = SBStrUtils.__Global.StringSplit( "FROM TO DATE SUBJECT X-PRIORITY", ' ', true );
				
				int index = 0;
				for (int ubound = ((names == null) ? 0 : names.Length)-1; index <= ubound; ++index)
				{
					text = SBStrUtils.__Global.StringToUpper( SBStrUtils.__Global.StringTrim(names[index]) ) ;
					
					if ( QsK.g( defaults, text ) )
						continue;
						
					int count = ((B == null) ? 0 : B.Length);
					B = zE.l( B, count+1 );
					B[count] = text;
				}

				// When zE.l(text) holds, the field list is the five defaults alone; otherwise the
				// joined names follow them after a space.
				text = zE.Y( B, ' ' );
				
				if (zE.l(text))
					text = "FROM TO DATE SUBJECT X-PRIORITY";
				else
					text = "FROM TO DATE SUBJECT X-PRIORITY " + text;

				text = string.Format("HEADER.FIELDS ({0})", new object[] {text});
				D = (string.Format("UID RFC822.SIZE INTERNALDATE FLAGS BODY.PEEK[{0}]", new object[] {text}));
			}
		}
		
		
		/// <summary>
		/// Reads a MessageHeader setting. zE.S(setting) must give exactly two parts. The first
		/// part, after skipping 13 characters (the length of "MessageHeader") offset by zE.S(),
		/// names the header. The second part is a zero-based index into erc. A non-numeric index
		/// becomes -1, and any index outside erc gives the empty result.
		/// </summary>
		protected string V( string setting )
		{
			string result = zE.f();
			
			if (erc == null)
			    return result;
				
			string[] parts = zE.S( setting );
				
			if (( (parts == null) ? 0 : parts.Length ) != 2)
				return result;

			erd.Acquire();
			try
			{
				string header = SBStrUtils.__Global.StringSubstring( parts[0], (13 + zE.S()), 1000 );
				
				int index = SBStrUtils.__Global.StrToIntDef(parts[1], -1);
				
				if (index < 0 || index >= erc.get_Count())
			        return result;
			    
				var message = erc.E(index) as QrE;
				
				result = Ly().LB( message.i(header) );
			}
			finally
			{
				erd.Release();
			}

            return result;
		}
		
		/// <summary>
		/// OtherHeaders value: B joined with commas, or the empty result when B is null or has no
		/// entries.
		/// </summary>
		protected string C()
		{
			if ( ( B == null ) || ( B.Length == 0)  )
				return zE.f();
				
			return Ly().LB( zE.Y( B, ',' ) );
		}
		
		/// <summary>
		/// Setting getter. Names are matched with zE.K, MessageHeader settings are matched by
		/// prefix, and anything else goes to the base class.
		/// </summary>
		protected override string km( string setting )
		{
		    var self = this;
			
			if ( zE.K( setting, "Authentications" ) )
				return r;

			if ( zE.K( setting, "IdleAuto" ) )
				return Ly().LB( erh );
			
			if ( zE.K( setting, "IdleTimeout" ) )
				return Ly().LB( (long) eri );
			
			if ( zE.K( setting, "ListCriteria" ) )
				return Ly().LB( m );
			
			if ( zE.K( setting, "MaxLineLength" ) )
				return Ly().LB( (long) erj );
			
			if ( zE.K( setting, "OtherHeaders" ) )
				return self.C();
			
			if ( zE.K( setting, "SelectInbox" ) )
				return Ly().LB( erk );
			
			if ( zE.K( setting, "SendingBufferSize" ) )
				return Ly().LB( (long) A );
			
			if ( zE.K( setting, "TempPath" ) )
				return Ly().LB( erl );
			
			if ( SBStrUtils.__Global.StringStartsWith( setting, "MessageHeader", true ) )
				return self.V( setting );

            return base.km(setting);
		}
		
		/// <summary>
		/// Setting setter. Authentications passes through Y before it replaces r, and OtherHeaders
		/// rebuilds D and B through C. IdleAuto and IdleTimeout are also written to a live client.
		/// The remaining values are only stored for later connects, fetches and appends.
		/// </summary>
		protected override void z( string setting, string value )
		{
            Qri self = this;
			if ( zE.K( setting, "Authentications" ) )
				r = self.Y( value );
			else if (zE.K( setting, "IdleAuto" ))
			{
				bool idleAuto = Ly().S(value);

				if ( erh != idleAuto )
				{
					erh = idleAuto;
					
					if (erm != null)
						erm.IdleAuto = idleAuto;					
				}
			}			
			else if (zE.K( setting, "IdleTimeout" ))
			{
				int idleTimeout = Ly().M(value);
				
				if ( eri != idleTimeout )
				{
					eri = idleTimeout;

					if (erm != null)
						erm.IdleTimeout = idleTimeout;					
				}
			}			
			else if (zE.K( setting, "ListCriteria" ))
				m = Ly().R(value);
			else if (zE.K( setting, "MaxLineLength" ))
				erj = Ly().M(value);
			else if (zE.K( setting, "OtherHeaders" ))
				self.C( value );
			else if (zE.K( setting, "SelectInbox" ))
				erk = Ly().S(value);
			else if (zE.K( setting, "SendingBufferSize" ))
				A = Ly().M(value);
			else if (zE.K( setting, "TempPath" ))
				erl = Ly().R(value);
			else
				base.z( setting, value );
		}

		/// <summary>
		/// Sets defaults: idle off with timeout 0x6cc (1740), line length 10000, sending buffer
		/// 65536, SelectInbox on, and the four-mechanism authentication list. W and d are
		/// registered with ejc as byte counters. C("") fills D, so fetches work before OtherHeaders
		/// is ever set.
		/// </summary>
		public Qri( object owner, object parent ) : base( owner, parent )
		{
			var self = this;

       		if (owner is QrL)
				eqx = (QrL) owner;

			erm = null;
			X = false;
			
			eqy = null;
			eqz = new SBThreading.TElCriticalSection();
			
			era = zE.f();
			G = true;
			erb = new Qrp();

            F = null;
			erc = new Qrb();
			erd = new SBThreading.TElCriticalSection();
			
			ere = zE.f();
			
			erf = new Qrv();

			erg = zE.f();
			r = "PLAIN,DIGEST-MD5,CRAM-MD5,NTLM";
    		erh = false;
    		
    		eri = 0x6cc;
    		
			erj = 0x2710;
			erk = true;
			A = 0x10000;
			erl = zE.f();
			
			ejc.nn( new QQw(W) );
			ejc.nO( new QQw(d) );
			
			self.C( "" );
		}

		/// <summary>
		/// Disposal. It closes any connection with a fast close, then releases the locks, caches
		/// and message in the finally, so they are released even when closing throws; base.Lu()
		/// runs last.
		/// </summary>
		public override void Lu()
		{
		    Qri self = this;
		    
			try
			{
				self.b(true);
			}
			finally
			{
				// n() runs before eqz and erd are handed to zE.J, because it takes both locks.
				self.n();
				
                object disposed = eqz;
                zE.J(ref disposed);
                eqz = (SBThreading.TElCriticalSection) disposed;		
				
                disposed = erf;
                zE.J(ref disposed);
                erf = (Qrv) disposed;		
				
                disposed = erb;
                zE.J(ref disposed);
                erb = (Qrp) disposed;		
				
                disposed = erc;
                zE.J(ref disposed);
                erc = (Qrb) disposed;		
				
                disposed = erd;
                zE.J(ref disposed);
                erd = (SBThreading.TElCriticalSection) disposed;		
				
                disposed = F;
                zE.J(ref disposed);
                F = (QwD) disposed;		

				base.Lu();
			}
		}
		
		/// <summary>
		/// Closes the current mailbox and forgets it. When no mailbox is current it does nothing,
		/// not even the client check.
		/// </summary>
		public void Q()
		{
			var self = this;

			if ( eqy == null )
				return;
				
			self.V();
			
			try
			{
				erm.CloseBox();
				
				self.n();
			} 
			catch (Exception ex)
			{
				Qys.Pm(ex);
			}
		}
		
		/// <summary>
		/// Connects and logs in. V(address, port) creates the client, which is then opened. When
		/// the server disables login, an upgrade happens only if STARTTLS is offered and the mode
		/// is explicit; otherwise the method returns before login. Login runs only once the client
		/// no longer reports LoginDisabled. The l(0, ...) calls mark each stage with the client:
		/// before connect, after connect, after TLS and after login.
		/// </summary>
		public void K( string address, int port )
		{
			var self = this;
			
			if ( zE.l(address) )
				zE.R(0x100001, "No address specified");

			if ( erm != null )
				zE.R(0x100003, "The component is already connected");

			self.V( address, port );
			
			self.l(0, "IMAPClient.BeforeConnect.Client", erm);
      		
			try
			{
				erm.Open();
			}
			catch (Exception ex)
			{
				Qys.Pm(ex);
			}
			
			self.f();
			
			// erf.S(erm) follows each stage that changes the connection: open, TLS upgrade and
			// login.
			erf.S(erm);
			self.l(0, "IMAPClient.AfterConnect.Client", erm);
			
			// Without STARTTLS there is no way to log in here, so the connection stays open but
			// unauthenticated.
			if (erm.LoginDisabled)
			{
				if (!self.g())
					return;
				
				if (eix.V == TlsModeExplicit)
				{
					erm.EstablishSSLSession();
                	QQU.V(erm, ejc);
                	erf.S(erm);
                	self.l(0, "IMAPClient.SSLEstablished.Client", erm);
				}
			}
				
      		if (!erm.LoginDisabled)
      		{
    			if ( eqx != null ) 
       				eqx.FireBeforeAuth();

				try
				{
	   				erm.Username = erg;

	   				// A password starting with "oauth:" is used as an OAuth token: only XOAUTH2 is
	   				// enabled, PLAIN is switched off, and the text after that six-character prefix
	   				// becomes the password.
	   				if (!SBStrUtils.__Global.StringStartsWith( ere, "oauth:", true ))
	   					erm.Password = ere;
	   				else
	   				{
			        	erm.PlainLoginPriority = 0;
	                	erm.SASLLoginPriority = 10;
                   		erm.ClearSASLMechanisms();
		    	    	erm["XOAUTH2"] = true;
			 	    	erm.set_SASLMechanismPriorities("XOAUTH2", 100);

			 	    	erm.Password =  SBStrUtils.__Global.StringSubstring(ere, zE.S() + 6);
		   			}

      		    	erm.Login();
				}
				catch (Exception ex)
				{
					Qys.Pm(ex);
				}

    		    erf.S(erm);
    		    self.l(0, "IMAPClient.AfterLogin.Client", erm);
      		}
    	}
    	
		/// <summary>
		/// Copies the single message uid..uid into mailbox without asking for a copy result.
		/// </summary>
		public void d( int uid, string mailbox )
		{
			var self = this;

			self.V();
			self.R();
			
			try
			{
				erm.Copy( uid, uid, true, mailbox, (SBIMAPClient.TElIMAPCopyResult) null );
			}
			catch (Exception ex)
			{
				Qys.Pm(ex);
			}
		}
		
		/// <summary>
		/// Creates a mailbox, then refreshes erb for each level of its name, parents first.
		/// </summary>
		public void GL( string name )
		{
			var self = this;
			
			self.V();
			
			try
			{
   				erm.CreateBox(name);
			}
			catch(Exception ex) 
			{
                Qys.Pm(ex);
			}
			
			self.l(name, false);
		}

		/// <summary>
		/// Deletes a mailbox. If it is the current one, it is closed and forgotten first. erb is
		/// then refreshed deepest level first, so the removed entry drops out of the cache.
		/// </summary>
		public void GG( string name )
		{
			var self = this;

			self.V();

			eqz.Acquire();
			try
			{
		        if ( eqy != null && SBStrUtils.__Global.StringEquals( eqy.E(), name ) )
				{
					erm.CloseBox();
					self.n();
				}
			}
			finally
			{
				eqz.Release();
			}
			
			try 
			{
				erm.DeleteBox(name);
			}
			catch(Exception ex) 
			{
                Qys.Pm(ex);
			}
			
			self.l(name, true);
		}

		/// <summary>
		/// Regular (not fast) disconnect through b.
		/// </summary>
		public void O()
		{
			var self = this;

			self.b(false);
		}
		
		/// <summary>
		/// Named operations: "search" returns S(parameters), and any other name goes to the base
		/// class.
		/// </summary>
		public override string kA( string operation, string parameters ) 
		{
		    var self = this;
		    
			if ( zE.K( operation, "search" ) )
				return self.S( parameters );

			return base.kA(operation, parameters);
		}

		/// <summary>
		/// Opens a mailbox read-only with IMAP EXAMINE. eqy is rebuilt from the client's
		/// MailBoxState, and a separate STATUS call then supplies the unseen count.
		/// </summary>
		public void GS( string name )
		{
			var self = this;
			
			self.V();
			
			try
			{
				erm.ExamineBox(name);
				
				eqz.Acquire();
				try
				{
					self.n();
					
					// n() has already cleared the old mailbox and the message cache, so the new
					// Qrs starts with no cached messages.
					eqy = new Qrs( name );
					
					eqy.l( erm.MailBoxState );
				
					using ( SBIMAPClient.TElIMAPMailBoxState state = erm.StatusBox( name, StatusUnseen ) )
					{
						eqy.GG( state.UnseenMessages );
					}
				}
				finally
				{
					eqz.Release();
				}
			}
			catch (Exception ex)
			{
                Qys.Pm(ex);
			}
		}
		
		/// <summary>
		/// Reads a full STATUS for any mailbox and only reports it through FireMailboxStatus; eqy
		/// is not changed.
		/// </summary>
		public void GH( string name ) 
		{
			var self = this;
			
			self.V();

			try
			{
				using ( SBIMAPClient.TElIMAPMailBoxState state = erm.StatusBox( name, StatusAll ) )
				{
					if ( eqx != null ) 
						eqx.FireMailboxStatus( name, state.TotalMessages, state.RecentMessages, state.UnseenMessages, state.NextUID, state.UIDValidity );
				}
			}
			catch (Exception ex)
			{
                Qys.Pm(ex);
			}
		}
		
		/// <summary>
		/// Fetches with (0,0); with an empty m, this is the call that sets X.
		/// </summary>
		public void a()
		{
			var self = this;
			self.i( 0, 0 );
		}
		
		/// <summary>
		/// Passes 2, the Deleted bit value, as low to i.
		/// </summary>
		public void x()
		{
			var self = this;
			
			self.i( 2, 0 );
		}

		/// <summary>
		/// Rebuilds erb from a LIST of every mailbox (pattern *). erb is cleared before the client
		/// check, so it is emptied even when V() finds no client.
		/// </summary>
		public void E()
		{
			var self = this;

			erb.Clear();
			
			self.V();
				
			var list = new SBIMAPClient.TElIMAPMailBoxesList();
			try
			{
				try
				{
					erm.List( "", "*", list );
				}
				catch (Exception ex)
				{
	                Qys.Pm(ex);
				}
				
				int ubound = list.Count-1;
				for (int i = 0; i <= ubound; ++i)
				{
					QrH mailbox = new QrH();
					try
					{
						mailbox.Q( list.Get(i) );
						erb.Add( mailbox );
					}
					finally
					{
						object disposed = mailbox;
						zE.J(ref disposed);
						mailbox = (QrH) disposed;
					}
				}
			}
			finally
			{
				object disposed = list;
				zE.J(ref disposed);
				list = (SBIMAPClient.TElIMAPMailBoxesList) disposed;
			}
		}
		
		/// <summary>
		/// Passes the Recent value 16 as low and the Seen value 32 as high to i.
		/// </summary>
		public void @if() 
		{
			var self = this;
			
			self.i( 16, 32 );
		}

		/// <summary>
		/// Passes the Recent value 16 as low to i.
		/// </summary>
		public void ii() 
		{
			var self = this;
			
			self.i( 16, 0 );
		}

		/// <summary>
		/// Passes the Seen value 32 as high to i.
		/// </summary>
		public void iP() 
		{
			var self = this;
			
			self.i( 0, 32 );
		}

		/// <summary>
		/// Marks uid Deleted; the message stays on the server until iR expunges it.
		/// </summary>
		public void Go( int uid ) 
		{
			var self = this;
			
			self.d( uid, MessageFlagDeleted, 0 );
		}
		
		/// <summary>
		/// Marks uid Seen; d also adjusts the unseen count when the message is cached.
		/// </summary>
		public void GK( int uid ) 
		{
			var self = this;
			
			self.d( uid, MessageFlagSeen, 0 );
		}
		
		/// <summary>
		/// Sends a NOOP to the server.
		/// </summary>
		public void iV()
		{
		    var self = this;

			self.V();

			try
			{
				erm.Noop();
			}
			catch (Exception ex)
			{
                Qys.Pm(ex);
			}
		}

		/// <summary>
		/// Appends raw message bytes to the current mailbox, with the internal date when one is
		/// given. eqz is held for the whole append, so the count updates below work on a stable
		/// eqy.
		/// </summary>
		public void o( byte[] data, int flags, string date )
		{
		    Qri self = this;
			
			self.V();
			self.R();
			
			eqz.Acquire();
			try
			{
				var result = new SBIMAPClient.TElIMAPAppendResult();
				System.IO.Stream stream;
				object disposed;
				try
				{
					try
					{
						stream = Qys.U(data);
						try
						{
							if (zE.l(date))
								erm.Append(eqy.E(), QsK.Vu(flags), stream, result );
							else
								erm.Append(eqy.E(), QsK.Vu(flags), zE.i(date), stream, result );
						}
						finally
						{
							disposed = stream;
							zE.J(ref disposed);
							stream = (System.IO.Stream) disposed;		
						}
					}
					catch (zi)
					{
						throw;
					}
					catch (Exception ex)
					{
						Qys.Pm(ex);
					}
					// Uses the setters that ih fills with total, recent and unseen: total and
					// recent go up by one each.
					eqy.Z(eqy.f() + 1);
					eqy.d(eqy.O() + 1);
					// A flag set without the Seen bit, including no flags at all, counts the new
					// message as unseen.
					if ((flags & MessageFlagSeen) == 0)
						eqy.GG( eqy.Z() + 1 );
					// Only a non-zero UIDValidity from the append result replaces the stored
					// value.
					if (result.UIDValidity != 0)
						eqy.GX(result.UIDValidity);
					// When X says erc mirrors the mailbox and the server returned exactly one UID,
					// that message is fetched into erc so the cache stays complete.
					if (X && (result.UIDs.UID) && result.UIDs.Count == 1)
					    self.n(result.UIDs.Get(0).ID);
				}
				finally
				{
					disposed = result;
					zE.J(ref disposed);
					result = (SBIMAPClient.TElIMAPAppendResult) disposed;		
				}
			}
			finally
			{
				eqz.Release();
			}
		}
		
        /// <summary>
        /// Same steps as o, but the message is read from the stream opened by Qys.V(fileName); an
        /// empty fileName goes to zE.R first.
        /// </summary>
        public void a( string fileName, int flags, string date )
		{
		    Qri self = this;
			
			if (zE.l(fileName))
				zE.R(0x100001, "The filename is not set");

			self.V();
			self.R();
			

			eqz.Acquire();
			try
			{
				var result = new SBIMAPClient.TElIMAPAppendResult();
				System.IO.Stream stream;
				object disposed;
				try
				{
					try
					{
						stream = Qys.V(fileName);
						try
						{
							if (zE.l(date))
								erm.Append(eqy.E(), QsK.Vu(flags), stream, result);
							else
								erm.Append(eqy.E(), QsK.Vu(flags), zE.i(date), stream, result);
						}
						finally
						{
							disposed = stream;
							zE.J(ref disposed);
							stream = (System.IO.Stream) disposed;		
						}
					}
					catch (zi)
					{
						throw;
					}
					catch (Exception ex)
					{
						Qys.Pm(ex);
					}
					eqy.Z(eqy.f() + 1);
					eqy.d(eqy.O() + 1);
					if ((flags & MessageFlagSeen) == 0)
						eqy.GG( eqy.Z() + 1 );
					if (result.UIDValidity != 0)
					    eqy.GX(result.UIDValidity);

					if (X && (result.UIDs.UID) && result.UIDs.Count == 1)
					    self.n(result.UIDs.Get(0).ID);
				}
				finally
				{
					disposed = result;
					zE.J(ref disposed);
					result = (SBIMAPClient.TElIMAPAppendResult) disposed;		
				}
			}
			finally
			{
				eqz.Release();
			}
		}
		
		/// <summary>
		/// Appends the message held in F. With TempPath set, QrO writes F to a GUID-named file
		/// under erl, a(...) appends it, and the file name is handed to zE.GB in a finally. Without
		/// TempPath, F is written into memory and appended through f(...).
		/// </summary>
		public void PA( int flags, string date )
		{
			var self = this;

            if (F == null)
                zE.R(0x100002, "No mail message has been provided");

			self.V();
			self.R();

			string fileName;
            try
            {
                if (!zE.l(erl))
                {
                    fileName = SBStrUtils.__Global.PathConcatenate(erl, SBUtils.__Global.GenerateGUID());
                    try
                    {
						var writer = new QrO(null, null);
						try
						{
                            writer.Cm(F);
                            writer.S(fileName);
                        } finally {
							object disposed = writer;
							zE.J(ref disposed);
							writer = (QrO) disposed;
						}
                        self.a(fileName, flags, date);
                    }
                    finally
                    {
                        zE.GB(fileName);
                    }
                }
                else
                {
                    System.IO.Stream stream = new System.IO.MemoryStream();
                    try
                    {
						var writer = new QrO(null, null);
						try
						{
                            writer.Cm(F);
                            writer.R(stream);
                        } finally {
							object disposed = writer;
							zE.J(ref disposed);
							writer = (QrO) disposed;
						}
                        // Rewinds so Append reads the message from its first byte, not from the
                        // end where the writer stopped.
                        SBStreams.__Global.StreamRewind(stream);

						self.f(stream, flags, date);
                    }
                    finally
                    {
                    	object disposed = stream;
                    	zE.J(ref disposed);
                    	stream = (System.IO.Stream) disposed;		
                    }
                }
            }
            catch (zi)
            {
                throw;
            }
            catch (Exception ex)
            {
                Qys.Pm(ex);
            }
		}
		
		/// <summary>
		/// Appends from a caller's stream. Unlike o and a, every exception from Append, zi
		/// included, goes to Qys.Pm.
		/// </summary>
		public void f(System.IO.Stream stream, int flags, string date)
		{
		    var self = this;
            
            if (stream == null)
                zE.R(0x100001, "No input stream provided");


			self.V();
			self.R();
			

			eqz.Acquire();
			try
			{
				var result = new SBIMAPClient.TElIMAPAppendResult();
				try
				{
					try
					{
						if (zE.l(date))
							erm.Append(eqy.E(), QsK.Vu(flags), stream, result);
						else
							erm.Append(eqy.E(), QsK.Vu(flags), zE.i(date), stream, result);
					}
					catch (Exception ex)
					{
						Qys.Pm(ex);
					}
						
					eqy.Z(eqy.f() + 1);
					eqy.d(eqy.O() + 1);
					
					if ((flags & MessageFlagSeen) == 0)
						eqy.GG( eqy.Z() + 1 );
						
					if (result.UIDValidity != 0)
					    eqy.GX(result.UIDValidity);
					    
					if (X && ( result.UIDs.UID ) && result.UIDs.Count == 1)
					    self.n(result.UIDs.Get(0).ID);
				}
				finally
				{
					object disposed = result;
					zE.J(ref disposed);
					result = (SBIMAPClient.TElIMAPAppendResult) disposed;
				}
			}
			finally
			{
				eqz.Release();
			}
		}
		
		/// <summary>
		/// Expunges, then removes Deleted messages from erc; if erc is empty after the server call,
		/// nothing more is done. Example: cached flags 18 (Deleted+Recent), 32 (Seen) and 2
		/// (Deleted) remove two messages, one recent and two unseen, and the Seen one stays. eqy's
		/// counts drop by 2, 1 and 2, but only when X says erc mirrors the mailbox.
		/// </summary>
		public void iR()
		{
		    var self = this;
		    

			self.V();
			self.R();
			
			erd.Acquire();
			try
			{
				try
				{
					erm.Expunge(null);
					
					if ( erc.get_Count() == 0 )
						return;

					int i = 0;
					int RemovedMessages = 0;
					int RecentMessages = 0;
					int UnseenMessages = 0;
					while (i < erc.get_Count())
					{
						QrE message = erc.Lc(i);
						if ((message.K() & MessageFlagDeleted) == 0)
							i++;
						else
						{
							++RemovedMessages;
							if ((message.K() & MessageFlagRecent) != 0)
								++RecentMessages;
							if ((message.K() & MessageFlagSeen) == 0)
								++UnseenMessages;
							erc.RemoveAt(i);
						}
					}
					
					if (X)
					{
						eqz.Acquire();
						try
						{
							eqy.Z(eqy.f() - RemovedMessages);
							eqy.d(eqy.O() - RecentMessages);
							eqy.GG(eqy.Z() - UnseenMessages);
						}
						finally
						{
							eqz.Release();
						}
					}
			    }
				catch (zi)
				{
					throw;
				}
				catch (Exception ex)
				{
					Qys.Pm(ex);
				}
			}
			finally
			{
				erd.Release();
			}
		}

		/// <summary>
		/// Downloads a full message into memory and returns its bytes. result starts as null and is
		/// set only after FetchMessage returns.
		/// </summary>
		public byte[] GX( int uid )
		{
			var self = this;

			self.V();
			self.R();

			System.IO.Stream stream;
			byte[] result = default(byte[]);

			try
			{
				stream = new System.IO.MemoryStream();
				try
				{
					erm.FetchMessage( uid, true, stream );
					result = Qys.K( stream );
				}
				finally
				{
					object disposed = stream;
                    zE.J(ref disposed);
                    stream = (System.IO.Stream) disposed;		
				}
			}
			catch (zi)
			{
				throw;
			}
			catch (Exception ex)
			{
                Qys.Pm(ex);
			}

            return result;
		}
		
		/// <summary>
		/// Downloads a full message into the stream that Qys.b(fileName) opens; the stream is
		/// handed to zE.J whether or not the fetch succeeds.
		/// </summary>
		public void PP( int uid, string fileName )
		{
			var self = this;

			self.V();
			self.R();

			try
			{
				System.IO.Stream stream = Qys.b(fileName);
				try
				{
					erm.FetchMessage( uid, true, stream );
				}
				finally
				{
					object disposed = stream;
                    zE.J(ref disposed);
                    stream = (System.IO.Stream) disposed;		
				}
			}
			catch (zi)
			{
				throw;
			}
			catch (Exception ex)
			{
                Qys.Pm(ex);
			}
		}
		
		/// <summary>
		/// Downloads uid and parses it into F. F is released first; the message then goes through a
		/// temporary file under erl, or a memory stream when TempPath is empty. Qrf parses it, and
		/// GP stores the parsed message.
		/// </summary>
		public void GI( int uid )
		{
			var self = this;

			object disposed = F;
            zE.J(ref disposed);
            F = (QwD) disposed;

			self.V();
			self.R();

			string fileName;
			Qrf reader;
			if (!zE.l(erl))
			{
				fileName = SBStrUtils.__Global.PathConcatenate(erl, SBUtils.__Global.GenerateGUID());
				try
				{
					self.PP( uid, fileName );
					reader = new Qrf(null, null);
					try
					{
						reader.PN( fileName );
						self.GP( reader.Gn() );
					} finally {
						disposed = reader;
                        zE.J(ref disposed);
                        reader = (Qrf) disposed;		
					}
				}
				finally
				{
					zE.GB( fileName );	
				}
			}
			else
			{
				System.IO.Stream stream = new System.IO.MemoryStream();
				try
				{
					self.PV( uid, stream );
					// Rewinds so Qrf parses from the start of what PV wrote.
					SBStreams.__Global.StreamRewind(stream);

					reader = new Qrf(null, null);
					try
					{
						reader.PT( stream );
						self.GP( reader.Gn() );
					} finally {
						disposed = reader;
                        zE.J(ref disposed);
                        reader = (Qrf) disposed;		
					}
				}
				finally
				{
					disposed = stream;
                    zE.J(ref disposed);
                    stream = (System.IO.Stream) disposed;		
				}
			}
		}
		
		/// <summary>
		/// Writes a full message into a caller's stream, starting wherever that stream currently
		/// is.
		/// </summary>
		public void PV( int uid, System.IO.Stream stream )
		{
		    var self = this;
			
			self.V();
			self.R();

			try
			{
				erm.FetchMessage( uid, true, stream );
			}
			catch (Exception ex)
			{
                Qys.Pm(ex);
			}
		}
		
		/// <summary>
		/// Refreshes eqy from a full STATUS of the current mailbox, overwriting total, recent,
		/// unseen, next UID and UIDValidity.
		/// </summary>
		public void ih()
		{
		    var self = this;

			self.V();
			self.R();

			try
			{
				eqz.Acquire();
				try
				{
					using ( SBIMAPClient.TElIMAPMailBoxState state = erm.StatusBox(eqy.E(), StatusAll ) )
					{
						eqy.Z( state.TotalMessages );
						eqy.d( state.RecentMessages );
						eqy.GG( state.UnseenMessages );
						eqy.S( state.NextUID );
						eqy.GX( state.UIDValidity );
					}
				}
				finally
				{
					eqz.Release();
				}
			}
			catch (Exception ex)
			{
                Qys.Pm(ex);
			}
		}
		
		/// <summary>
		/// INBOX in any letter case goes to t, because renaming it follows special IMAP rules;
		/// other names go to U.
		/// </summary>
		public void Pq(string name, string newName)
		{
		    var self = this;

			if ( SBStrUtils.__Global.StringEqualsIgnoreCase( name, "INBOX" ) )
				self.t( newName );
			else
                self.U( name, newName);
		}
		
		/// <summary>
		/// Opens a mailbox read-write with IMAP SELECT, resetting eqy the same way as GS.
		/// </summary>
		public void Gq( string name )
		{
		    var self = this;

			self.V();
			
			try
			{
				erm.SelectBox(name);
				
				eqz.Acquire();
				try
				{
					self.n();
					
					eqy = new Qrs( name );
					
					eqy.l( erm.MailBoxState );
				
					// STATUS with StatusUnseen supplies the unseen count separately after SELECT.
					using ( SBIMAPClient.TElIMAPMailBoxState state = erm.StatusBox( name, StatusUnseen ) )
					{
						eqy.GG( state.UnseenMessages );
					}
				}
				finally
				{
					eqz.Release();
				}
			}
			catch (Exception ex)
			{
                Qys.Pm(ex);
			}
		}
		
		/// <summary>
		/// Changes flags on one message with STORE, removals first and additions second. The shared
		/// response is cleared before each call, so it ends up holding the last answer. When erc
		/// holds the message and the response has exactly one item, the cached flags are replaced
		/// by the server's FLAGS, and eqy's recent and unseen counts follow the transitions.
		/// </summary>
		public void d( int uid, int setFlags, int clearFlags )
		{
			var self = this;
			
			self.V();
			self.R();

			using ( var response = new SBIMAPClient.TElIMAPFetchResponse(true) )
			{
			    if (clearFlags != 0)
			{
    			response.Clear();
    			erm.Store( uid, uid, true, SBIMAPClient.TSBIMAPStoreFlagsOperation.imapRemoveFlags, QsK.Vu( clearFlags ), false, response );
			}
			
			if (setFlags != 0)
			{
    			response.Clear();
    			erm.Store( uid, uid, true, SBIMAPClient.TSBIMAPStoreFlagsOperation.imapAddFlags, QsK.Vu( setFlags ), false, response );
			}
			
			erd.Acquire();
			try
			{
    			// If both masks are zero, no STORE runs, the response stays empty and nothing is
    			// updated.
    			if ((erc.get_Count() > 0) && (response.Count == 1))
    			{
    				int index = self.K( uid );
    				
    				if (index >= 0)
			        {
			            QrE message = erc.Lc( index );
                        bool wasRecent = ( message.K() & MessageFlagRecent ) != 0;
                        bool wasSeen = ( message.K() & MessageFlagSeen ) != 0;

			            SBIMAPClient.TElIMAPFetchResponseItem item = response.Get(0).GetByName( "FLAGS" );
			            if (item != null)
			            {
			                message.K(QsK.VK(item.Flags));
			                  
							eqz.Acquire();
							try
							{
			                // Example: a cached message without Seen that gains it through GK has
			                // wasSeen false and Seen now set, so the unseen count drops by one.
			                // Losing Recent lowers the recent count in the same way.
			                if ( wasRecent && ( message.K() & MessageFlagRecent ) == 0)
			                    eqy.d(eqy.O()- 1);
        			        if (!wasRecent && (( message.K() & MessageFlagRecent) != 0))
 						        eqy.d(eqy.O()+1);
			                if ( wasSeen && ( message.K() & MessageFlagSeen ) == 0)
			                    eqy.GG(eqy.Z() + 1);
			                if (!wasSeen && (( message.K() & MessageFlagSeen ) != 0))
 						        eqy.GG(eqy.Z() - 1);
 						    }
 						    finally
 						    {
 						        eqz.Release();
 						    }
			            }
			        }
    			}
			}
			finally
			{
				erd.Release();
			}
			}
		}
		public Qrs ik()
		{
			return eqy;
		}
		public Qrp @in()
		{
			return erb;
		}
		public QwD ig()
		{
			return F;
		}
		public Qrb iy()
		{
			return erc;
		}
		public string iT()
		{
			return ere;
		}
		public Qrv im()
		{
			return erf;
		}
		public string iB()
		{
			return erg;
		}
		/// <summary>
		/// Sets F from message. The same object is ignored, and null hands F to zE.J. Anything else
		/// is passed to F.ko, with F created first when it is null.
		/// </summary>
		public void GP( QwD message )
		{
            if (message == F)
                return;

            if (message == null)
            {
				object disposed = F;
                zE.J(ref disposed);
                F = (QwD) disposed;		
            }
            else
            {
                if (F == null)
                    F = new QwD();
                F.ko(message);
            }
		}
		/// <summary>
		/// A password set here reaches a live client at once; the "oauth:" prefix is only
		/// interpreted at login in K.
		/// </summary>
		public void GA( string password )
		{
			ere = password;
			
			if (erm != null)
				erm.Password = password;
		}
		/// <summary>
		/// A user name set here reaches a live client at once as well as the next login.
		/// </summary>
		public void Gn( string userName )
		{
			erg = userName;

			if (erm != null)
				erm.Username = userName;
		}
		/// <summary>
		/// Returns the shared wa instance.
		/// </summary>
		public override zp.GL Ly() { return wa.O; }
	    
	    /// <summary>
	    /// Factory type: Lr reports Qri as the type it produces, and kF builds one for the given
	    /// owner and parent. O is the single instance, made by the static constructor.
	    /// </summary>
	    public class wa : QOT.Gz
	    {
	        internal static readonly wa O;
	        
	        public wa() {}
	        
	        public override System.Type Lr()
	        {
	            return typeof(Qri);
	        }

		    static wa()
		    {
		        O = new wa();
		    }

	        public override object kF(object owner, object parent)
	        {
	            return new Qri(owner, parent);
	        }
	    }
    }
}
