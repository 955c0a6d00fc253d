namespace CertificateTools{
// The names SMPP (the component) and SmppClient's own body call, mapped onto SmppClient/TcpClientControl
// members that hold the values (as AuthConfig.ComponentNames.cs maps them for the mail clients).
internal partial class SmppClient{
	private string productName, buildNumber;
	public void SetProductName(string value){ productName = value; }
	public void SetBuildNumber(string value){ buildNumber = value; }
	public string GetMessageExpiration(){ return GetValidityPeriod(); }
	public void SetMessageExpiration(string value){ SetValidityPeriod(value); }
	public string GetScheduledDelivery(){ return GetScheduleDeliveryTime(); }
	public void SetScheduledDelivery(string value){ SetScheduleDeliveryTime(value); }
	public void SetSmppServer(string host){ SetServerHost(host); }
	public bool GetSslEnabled(){ return IsSslEnabled(); }
	public Certificate2 GetSslServerCert(){ return GetServerCertificate(); }
	public Certificate2 GetSslAcceptServerCert(){ return GetExpectedServerCertificate(); }
	public void SetSslAcceptServerCert(Certificate2 value){ SetExpectedServerCertificate(value); }
	public Certificate2 GetSslCert(){ return GetSslCertificate(); }
	public void SetSslCert(Certificate2 value){ SetSslCertificate(value); }
	// The lock the waits and wake-ups use, the MaskSensitive setting, the error an event handler left.
	protected internal object syncLock{ get{ return SyncRoot; } }
	bool ShouldMaskPasswords(){ return GetMaskSensitiveData(); }
	NativeException lastException{ get{ return PendingException; } }
	// SmppClient (a refused PDU, a CIMD error) and SMPP (an event handler's exception) report through OnError: the
	// error goes to the call waiting for a response, which throws it; OnError(null) clears it.
	public override void OnError(System.Exception error){
		SetPendingException(error == null ? null : error as NativeException ?? new NativeException(error));
	}
	void CheckPendingError(){ CheckPendingException(); }
	// A PDU goes out whole (the mode is the caller's kind of data).
	void SendBytes(byte[] data, int mode){ SendBytes(data); }
}
}
