/*
 * Connects and logs in through a fixed staged sequence, and wraps single calls to send raw data,
 * set presence, log in, toggle the connection and read or write settings by name. The login path
 * opens the transport, upgrades to TLS either at once or after the XML streams open, then
 * authenticates, optionally compresses, binds a resource, starts a session, retrieves the roster
 * and finally announces availability. The settings state read by that path (krw, krq, krs, krv, d)
 * is the same state ConfigAsync writes.
 */
using System;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace zalveZo {
	internal sealed partial class CbS : rl, CAE {
		#region Connect
		private async Task ConnectAndLoginAsync()
		{
		try {
			this.Fv();
			this.cli = 0;
			// Implicit TLS applies when sr() is 1, or when it is 0 and the port is not 5222; for
			// example sr() 0 with port 5223 gives implicit TLS.
			bool useImplicitSsl = (this.sr() == 1) || (this.sr() == 0 && !(Bp() == 5222));

			mf(2, "Connecting to server.");
			this.kuy = useImplicitSsl ? 1 : 0;
			await this.y(true, true);
	
			int sslMode = this.sr();
			if (sslMode == 1 || (sslMode == 0 && Bp() != 5222))
				await Bs();
	
			mf(2, "Opening XML streams.");
			await this.FC();
	
			// This is the complement of the implicit case: sr() 2, or sr() 0 on port 5222,
			// upgrades the already opened stream instead.
			sslMode = this.sr();
			if (sslMode == 2 || (sslMode == 0 && Bp() == 5222)) {
				// When the server does not offer the upgrade, the login stops with error 606
				// rather than continuing unencrypted.
				if (this.S) {
					await this.FW();
				} else {
					throw new CpJ(606, "User requires SSL, but the server does not support it.");
				}
			}
			await this.Fu();
	
			// Compression is negotiated only when it is enabled and kta holds at least one entry.
			if ((this.krw && this.kta.Count > 0))
				await this.Fp();
		
			if ((this.krq)) {
				mf(2, "Binding resource.");
				await this.FG();
			}
	
			if ((this.krs)) {
				mf(2, "Initiating IM session.");
				await this.Fn();
			}
	
			if (this.krv)
				await this.FM();
	
			mf(2, "Setting status to 'available'.");
			await this.CX(true);

			mf(2, "Login complete.");
		} finally {
			// Runs on success and on any exception thrown by the steps above.
			M();
		}
		}
		#endregion
		#region SendRaw
		private async Task SendRawAsync(string data)
		{
			await this.a(this.ksu, data);
		}
		#endregion
		#region Presence
		private async Task SetPresenceAsync(bool available)
		{
			// Nothing is sent when kd() is false or presence is being ignored.
			if (this.kd() && (!(this.d))) {
				if (available) {
					await this.JY("<presence/>");
					await this.a(this.ksu, this.O);
				} else if (this.E) {
					await this.JY("<presence type='unavailable'/>");
				}
			}
			// The flag is updated even when no stanza was sent.
			this.E = available;
		}
		#endregion
		#region ProcessItem
		private async Task ProcessItemAsync(int index)
		{
			await this.n(index);
		}
		#endregion
		#region Forward
		private async Task ForwardAsync(string text)
		{
			await this.CC(text);
		}
		#endregion
		#region SendItem
		private async Task SendItemAsync(CbI item)
		{
			await this.R(item.R(), item.l(), item.e());
		}
		#endregion
		#region Login
		private async Task LoginAsync(string user, string password)
		{
			// Waits until kva is free and releases it at once, so login waits for any current
			// holder without holding the semaphore itself.
			await this.kva.WaitAsync();
			this.kva.Release();
			this.krx.i = "";
			this.K(user);
			this.l(password);
			this.qt();
	
			try {
				await this.FF();
			} catch (CpJ ex) {
				await this.kv();
				throw ex;
			}
		}
		#endregion
		#region SendToEntry
		private async Task SendToEntryAsync(int index)
		{
			await this.s(this.Cg(index).R(), "", "");
		}
		#endregion
		#region RepeatLogin
		private async Task RepeatLoginAsync()
		{
			await this.D(this.u(), this.l());
		}
		#endregion
		#region Connected
		private async Task SetConnectedAsync(bool connect)
		{
			// True always calls FF(); false calls JW(false) only while kd() is true.
			if (connect)
				await this.FF();
			else if ((this.kd()))
				await this.JW(false);
		}
		#endregion
		#region Config
		private async Task<string> ConfigAsync(Chn setting)
		{
			string f;
	
			// In each branch y() selects reading, which fills f, while writing stores the value
			// and returns an empty string; MessageXML, MessageDeliveryReceiptId and
			// MessageDelayTimestamp ignore writes.
			if (setting.Uj("MessageXML"))
			{
				if (setting.y()) {
					f = this.vB();
				} else {
					return "";
				}
			}
			else if (setting.Uj("ParseHTML"))
			{
				if (setting.y()) {
					f = this.ktw.ToString();
				} else {
					this.ktw = setting.s();
					return "";
				}
			}
			else if (setting.Uj("AuthorizationIdentity"))
			{
				if (setting.y()) {
					f = this.D();
				} else {
					this.J(setting.n());
					return "";
				}
			}
			else if (setting.Uj("DefaultAuthMethods"))
			{
				if (setting.y()) {
					f = this.vF();
				} else {
					this.CK(setting.n());
					return "";
				}
			}
			else if (setting.Uj("IgnorePresence"))
			{
				if (setting.y()) {
					f = this.d.ToString();
				} else {
					this.d = setting.s();
					return "";
				}
			}
			else if (setting.Uj("RetrieveRoster"))
			{
				if (setting.y()) {
					f = this.krv.ToString();
				} else {
					this.krv = setting.s();
					return "";
				}
			}
			else if (setting.Uj("UseCompression"))
			{
				if (setting.y()) {
					f = this.krw.ToString();
				} else {
					this.krw = setting.s();
					return "";
				}
			}
			else if (setting.Uj("SendSubscriptionResponse"))
			{
				if (setting.y()) {
					f = this.kuj.ToString();
				} else {
					this.kuj = setting.s();
					return "";
				}
			}
			else if (setting.Uj("FireAsMessage"))
			{
				if (setting.y()) {
					f = (this.ktx.Length > 0) ?
						(CpX.Z(this.ktx, 1, (this.ktx.Length - 1))) :
						(this.ktx);
				} else {
					// The value is stored with a comma at each end, so "a,b" becomes ",a,b,".
					this.ktx = "," + setting.n() + ",";
					return "";
				}
			}
			else if (setting.Uj("FacebookAccessToken") || setting.Uj("AccessToken"))
			{
				if (setting.y()) {
					f = this.kum;
				} else {
					this.kum = setting.n();
					return "";
				}
			}
			else if (setting.Uj("FacebookAppId") || setting.Uj("ClientId"))
			{
				if (setting.y()) {
					f = this.kun;
				} else {
					this.kun = setting.n();
					return "";
				}
			}
			else if (setting.Uj("EscapeNameAndGroup"))
			{
				if (setting.y()) {
					f = this.kuo.ToString();
				} else {
					this.kuo = setting.s();
					return "";
				}
			}
			else if (setting.Uj("Overwrite"))
			{
				if (setting.y()) {
					f = this.kut.ToString();
				} else {
					this.kut = setting.s();
					return "";
				}
			}
			else if (setting.Uj("BlockSize"))
			{
				if (setting.y()) {
					f = this.kuv.ToString();
				} else {
					this.kuv = setting.o();
					return "";
				}
			}
			else if (setting.Uj("EnableMessageDeliveryReceipts"))
			{
				if (setting.y()) {
					f = this.kuw.ToString();
				} else {
					this.kuw = setting.s();
					return "";
				}
			}
			else if (setting.Uj("MessageDeliveryReceiptId"))
			{
				if (setting.y()) {
					f = this.kux;
				} else {
					return "";
				}
			}
			else if (setting.Uj("MessageId"))
			{
				if (setting.y()) {
					f = this.kud.ToString();
				} else {
					this.kud = setting.o();
					return "";
				}
			}
			else if (setting.Uj("MessageDelayTimestamp"))
			{
				if (setting.y()) {
					f = this.vR();
				} else {
					return "";
				}
			}
			else
			{
				// Any setting name not matched above is passed on to Jr.
				f = await this.Jr(setting);
			}
			
			return f;
		}
		#endregion
	}
}
