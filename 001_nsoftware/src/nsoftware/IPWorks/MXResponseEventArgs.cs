using System;
using System.ComponentModel;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
			/// <summary>
			/// Carries one mail-exchange answer per event. Every field is internal and set before
			/// the handler runs, so handlers can only read them, and Charset stays internal.
			/// </summary>
			public class MXResponseEventArgs : System.EventArgs {
			internal string Charset;
/*
* The local RequestId that was supplied in the associated Request event.
*/
			internal int _RequestId;
			
			public int RequestId {
				get {
					
					return _RequestId;
				}
			}
/*
* The domain for which a mail exchange server was requested.
*/
			internal string _Domain;
			
			public string Domain {
				get {
					
					return _Domain;
				}
			}
/*
* The fully-qualified domain name (FQDN) of the named mailserver.
*/
			internal string _MailServer;
			
			public string MailServer {
				get {
					
					return _MailServer;
				}
			}
/*
* This is the preference (priority) level for the indicated mailserver, an element of an MX RR that is used in mail delivery.
*/
			internal int _Precedence;
			
			public int Precedence {
				get {
					
					return _Precedence;
				}
			}
/*
* Specifies the number of seconds this record will be cached by servers.
*/
			internal int _TimeToLive;
			
			public int TimeToLive {
				get {
					
					return _TimeToLive;
				}
			}
			/// <summary>
			/// StatusCode and Description have no setter either. Their values come only from the
			/// code raising the event.
			/// </summary>
			internal int _StatusCode;
			
			public int StatusCode {
				get {
					
					return _StatusCode;
				}
			}
			internal string _Description;
			
			public string Description {
				get {
					
					return _Description;
				}
			}
/*
* This is an indication of whether the responding name server is an authority for the data that was queried for (true), or not (false).
*/
			internal bool _Authoritative;
			
			public bool Authoritative {
				get {
					
					return _Authoritative;
				}
			}
		}
}
