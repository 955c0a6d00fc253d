/*
 * Performs a WHOIS lookup for a domain on port 43 by default. If no registrar host is set, it
 * first queries the referral server (whois.internic.net by default). After each _vVA call it scans
 * _rGb for a "whois server:" label, or a "refer:" label when that server is whois.iana.org. It
 * then queries the host it found and appends each _rGb read to response. A state flag rejects a
 * second query, and any change to registrar or server, while a query runs.
 */
using System;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Buffers;

namespace TlsHandshake
{
	internal class WhoisQuery : ImapClientBase
	{
		public const int NoServerErrorCode = 125;
		public const int BusyErrorCode = 531;
		private const int DefaultPort = 43;
		private const int StateIdle = 0;
		private const int StateBusy = 1;
		private int state;
		private IBaseEvents events;
		private string registrar = "";
		private string server = "whois.internic.net";
		private Buffers.CommandBuilder response = new Buffers.CommandBuilder();
		
		/// <summary>
		/// Connection events reach the component only if it implements IBaseEvents. A
		/// HandshakeException during port setup is swallowed, so construction does not fail because
		/// of it.
		/// </summary>
		public WhoisQuery(object component, object context) : base(component, context)
		{
			if(component is IBaseEvents) {
				events = (IBaseEvents)component;
			}
			
			try {
				SetPort(DefaultPort);
				_MpE(true);
			} catch (HandshakeException) {
			}
		}
		
		/// <summary>
		/// Port is left unchanged, since only the query fields are restored.
		/// </summary>
		public async override Task ResetAsync()
		{
			state = StateIdle;
			registrar = "";
			server = "whois.internic.net";
			response = new CommandBuilder();
		}
		
		public bool IsIdle()
		{
			return state == StateIdle;
		}
		
		public async Task QueryAsync(string domain)
		{
			// Null and empty domains return before the busy check, so neither throws while a query
			// runs.
			if(domain == null) {
				return;
			}
			if(domain.Length == 0) {
				await _LwB();
				return;
			}
			if(state != StateIdle) {
				throw new HandshakeException(BusyErrorCode, "Busy performing current action.");
			}
			_Ohg();
			state = StateBusy;
			_MpA = domain;
			
			string target = registrar;
			try {
				if(target.Length == 0) {
					_C4b(server);
					await _nye(true, true);
					
					// whois.iana.org gets the bare domain, and other servers get a "domain "
					// prefix.
					if(server.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("whois.iana.org")) {
						await _n9D(ByteArrayUtil._VQG(domain + "\r\n"));
					} else {
						await _n9D(ByteArrayUtil._VQG("domain " + domain + "\r\n"));
					}
					
					// The loop only ends once a label with a non-empty value is found, or when
					// _vVA throws.
					while(true) {
						await _vVA();
						
						int start = -1;
						if (server.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("whois.iana.org")) {
							start = _rGb.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("refer:", StringComparison.Ordinal);
						} else {
							start = _rGb.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("whois server:", StringComparison.Ordinal);
						}
						
						int end = 0;
						// Example: in "Whois Server: whois.example.com" the label match at 0 plus
						// 13 gives 13, and the space there is skipped to 14. The end scan then
						// runs off the text and its swallowed index exception leaves end at 31, so
						// the value reaches the end of _rGb.
						if(start != -1) {
							try {
								// The offset skips the length of whichever label matched.
								start = start + (server.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("whois.iana.org") ? "refer:" : "whois server:").Length;
								for(; (_rGb[start] == ' ') || (_rGb[start] == '\t'); start++);
							} catch (Exception) {
							}
							
							try {
								end = start;
								for(; (_rGb[end] != ' ') && (_rGb[end] != '\t'); end++);
							} catch (Exception) {
							}
							
							target = ByteArrayUtil._6db(_rGb, start, end);
						}
						
						if(target.Length > 0) {
							break;
						}
					}
					
					// The referral connection is closed before the registrar host is contacted.
					await _nye(false, true);
				}
				
				response._uFf(0);
				_C4b(target);
				await _R9e();
				await _n9D(ByteArrayUtil._VQG(domain + "\r\n"));
				
				try {
					while(_lcD()) {
						await _vVA();
						response._ITH(_rGb)._ITH("\r\n");
					}
				} catch (HandshakeException readError) {
					// A read error with code 32000 ends reading quietly, while any other read
					// error propagates.
					if(readError._aWf() != 32000) {
						throw readError;
					}
				}
			} finally {
				// State returns to idle even after a failure. The code-125 throw replaces any
				// exception already in flight.
				try {
					await _nye(false, true);
				} catch (HandshakeException) {
				}
				
				state = StateIdle;
				_I3D();
				if(target.Length == 0) {
					string message = "Can't find registrar server for domain. Please supply in the Server property.";
					throw new HandshakeException(NoServerErrorCode, message);
				}
			}
		}
		
		public string GetResponse()
		{
			return response._DUd();
		}
		
		public string GetRegistrar()
		{
			return registrar;
		}
		public void SetRegistrar(string value)
		{
			if(state != StateIdle) {
				throw new HandshakeException(BusyErrorCode, "Busy performing current action.");
			}
			// Null is stored as an empty string, which makes the next query discover the registrar
			// again.
			registrar = value != null ? value : "";
		}
		
		public string GetServer()
		{
			return server;
		}
		public void SetServer(string value)
		{
			if(state != StateIdle) {
				throw new HandshakeException(BusyErrorCode, "Busy performing current action.");
			}
			server = value != null ? value : "";
		}
		
		public int GetPort()
		{
			return _3db();
		}
		public void SetPort(int value)
		{
			_PKe(value);
		}
		
		public async override Task NotifyConnectedAsync(int statusCode, string description)
		{
			if(events != null) {
				events.FireConnected(statusCode, description);
			}
		}
		public override void NotifyConnectionStatus(string connectionEvent, int statusCode, string description, string detail)
		{
			if(events != null) {
				events.FireConnectionStatus(connectionEvent, statusCode, description);
			}
		}
		
		public async override Task NotifyDisconnectedAsync(int statusCode, string description)
		{
			if(events != null) {
				events.FireDisconnected(statusCode, description);
			}
		}
		public override void NotifyError(int errorCode, string description)
		{
			if(events != null) {
				events.FireError(errorCode, description);
			}
		}
	}
	
}
