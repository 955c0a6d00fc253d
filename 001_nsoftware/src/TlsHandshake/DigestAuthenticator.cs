/*
 * Holds a progress counter that turns a count into a percentage, a set of read, write and TLS
 * options that packs two modes into flags, and an HTTP Digest authenticator. As a client, the
 * authenticator parses a challenge, takes credentials and the request, and builds the header. As a
 * server, it issues a challenge, parses the client's header and verifies it. Both roles share the
 * realm, nonce, opaque, qop and count fields that ComputeResponse reads.
 */
using System;
using System.Runtime.InteropServices;
namespace TlsHandshake
{
internal class ProgressTracker
{
// **********************************************************************
// Progress information
// **********************************************************************
internal long Total;
public void SetTotal(long value)
{
Total = value;
}
public void Reset()
{
Total = 0;
_percent = -1;
}
/// <summary>
/// The last percentage is kept when Total or val is not positive, so after Reset this returns -1.
/// For example, Total 200 and val 50 give 100*50/200 = 25.
/// </summary>
internal int ComputePercent(long val)
{
if ((Total > 0) && (val > 0))
_percent = (int)((100 * val) / Total);
return _percent;
}
private int _percent = -1;
}
internal class ModeOptions
{
public int ReadMode;
public int WriteMode;
public bool Secure = true;
public bool Verbose;
public bool Strict;
public int RetryCount;
public string KeyHash = "6d99fb265eb1c5b3744765fcbc648f3cd8e1bffafdc4c2f99b9d47cf7ff1c24f";
// TLS settings kept for the configuration (ProxyTunnel.GetInfoAsync).
public string excludedCaCerts = "";
public int crlCheck;
public int ocspCheck;
public bool useExtendedMasterSecret;
public bool requireSessionReuse;
public int maxEarlyDataSize;
/// <summary>
/// ReadMode 1 or 2 sets 0x01 or 0x02, and WriteMode 1 or 2 sets 0x04 or 0x08; other values add
/// nothing. So ReadMode 2 with WriteMode 1 yields 0x06.
/// </summary>
public int ToFlags()
{
int rtn = 0;
if (ReadMode == 1)
rtn |= 0x01;
else if (ReadMode == 2)
rtn |= 0x02;
if (WriteMode == 1)
rtn |= 0x04;
else if (WriteMode == 2)
rtn |= 0x08;
return rtn;
}
}
//
// http authentication handling
//
internal class DigestAuthenticator
{
private int _nonceCount;
public void Reset()
{
_realm = "";
_qop = "";
_nonce = "";
_opaque = "";
_algorithm = "MD5";
_cnonce = "";
_nonceCount = 0;
}
public void ResetAll()
{
Reset();
_user = "";
_password = "";
_uri = "";
_method = "";
_body = new byte[0];
}
private string _realm = "";
private string _qop = "";
private string _nonce = "";
private string _opaque = "";
private string _algorithm = "";
private string _cnonce = "";
private string _user = "";
private string _password = "";
private string _uri = "";
private string _method = "";
private byte[] _body = new byte[0];
public DigestAuthenticator()
{
ResetAll();
}
public void SetCredentials(string user, string password)
{
_user = user;
_password = password;
}
public string GetUsername()
{
return _user;
}
public string GetRealm()
{
return _realm;
}
public void SetRequest(string method, string path, byte[] body)
{
_method = method;
_uri = path;
_body = body;
if (_body == null)
_body = new byte[0];
}
public void ParseChallenge(string auth)
{
Reset();
_qop = GetParameter(auth, "qop");
_algorithm = GetParameter(auth, "algorithm");
if (_algorithm.Length == 0)
_algorithm = "MD5";
_realm = GetParameter(auth, "realm");
_nonce = GetParameter(auth, "nonce");
_opaque = GetParameter(auth, "opaque");
// From a comma-separated qop list, only the first "auth" or "auth-int" token is kept. If none
// matches, qop ends up empty and the response omits nc, cnonce and qop.
if (_qop.Length > 0)
{
string [] tokens = StringUtil._Xud(_qop, ",", true);
_qop = "";
for (int i = 0; i < tokens.Length; i++)
{
if (tokens[i].Equals("auth") || tokens[i].Equals("auth-int"))
{
_qop = tokens[i];
break;
}
}
}
#pragma warning disable CA1310
// With a qop, a fresh cnonce is made by hashing the challenge fields joined with the current clock
// value, and the count restarts at 0.
if ((_qop.Length > 0) && !_cnonce.StartsWith("*", StringComparison.Ordinal))
{
_cnonce = _qop + _algorithm + _realm + _nonce + _opaque + Common.Clock._Ech().ToString();
_cnonce = Hash(6, _cnonce);
_nonceCount = 0;
}
#pragma warning restore CA1310
}
public string ComputeResponse()
{
// ID stays -1 and A1 stays empty unless the algorithm starts with MD5. For MD5-sess, A1 becomes
// hash(user:realm:password):nonce:cnonce.
int ID = -1;
string cnonce = _cnonce;
if (cnonce.StartsWith("*", StringComparison.Ordinal))
cnonce = StringUtil._05G(cnonce, 1);
string A1 = "";
if (_algorithm.StartsWith("MD5", StringComparison.Ordinal))
{
ID = 6;
A1 = _user + ":" + _realm + ":" + _password;
if (_algorithm.Equals("MD5-sess"))
A1 = Hash(ID, A1) + ":" + _nonce + ":" + cnonce;
}
string A2 = _method + ":" + _uri;
if (StringUtil._f4b(_qop, "auth-int"))
A2 += ":" + Hash(ID, StringUtil._FXI(_body));
// The result is hash(hash(A1) : nonce : [nc : cnonce : qop :] hash(A2)), and the bracketed part
// appears only when a qop was chosen. nc is read from _nonceCount as it currently stands.
string buf = _nonce + ":";
if (_qop.Length > 0)
{
string count = StringUtil._FXI(StringUtil._k8I(8, StringUtil._VTg(_nonceCount,4)));
buf += count + ":" + cnonce + ":" + _qop + ":";
}
buf += Hash(ID, A2);
string response = Hash(ID,A1);
response = HashPair(ID,response,buf);
return response;
}
public string BuildAuthorization()
{
if (_user.Length == 0 || _nonce.Length == 0)
return "";
Common.TextBuilder rtn = new Common.TextBuilder("Digest username=\"" + _user + "\"");
rtn.AppendString(", realm=\"" + _realm + "\"");
if (_qop.Length > 0)
rtn.AppendString(", qop=\"" + _qop + "\"");
rtn.AppendString(", algorithm=\"" + _algorithm + "\"");
rtn.AppendString(", uri=\"" + _uri + "\"");
rtn.AppendString(", nonce=\"" + _nonce + "\"");
{byte[] nc = StringUtil._k8I(8, StringUtil._VTg(_nonceCount+=1,4));
rtn.AppendString(", nc=" + StringUtil._FXI(nc));}
string cnonce = _cnonce;
if (cnonce.StartsWith("*", StringComparison.Ordinal))
cnonce = StringUtil._05G(cnonce, 1);
rtn.AppendString(", cnonce=\"" + cnonce + "\"");
rtn.AppendString(", response=\"" + ComputeResponse() + "\"");
if (_opaque.Length > 0)
rtn.AppendString(", opaque=\"" + _opaque + "\"");
return rtn.ToText();
}
public string CreateChallenge(string realm, string algorithm)
{
_realm = realm;
_algorithm = algorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
// Twenty random bytes each become the nonce and the opaque value. Both are stored so that
// ParseAuthorization can require the client to echo them back.
byte[] _ = CertificateTools.CryptoRandom.GetBytes(20);
_nonce = StringUtil._NrF(_);
_ = CertificateTools.CryptoRandom.GetBytes(20);
_opaque = StringUtil._NrF(_);
TextBuffer buf = new TextBuffer();
buf._YzG("Digest ");
buf._bzF("realm=\"%s\",", realm);
buf._YzG("qop=\"auth, auth-init\",");
buf._bzF("algorithm=%s,", _algorithm);
buf._bzF("nonce=\"%s\",", _nonce);
buf._bzF("opaque=\"%s\"", _opaque);
return buf._3aF();
}
public string ParseAuthorization(string auth)
{
string payload = "";
string username = "";
string realm = "";
string nonce = "";
string algorithm = "";
string cnonce = "";
string opaque = "";
string qop = "", cnountValue = "";
// Walks name=value pairs, quoted or bare, separated by commas. Names are compared upper-cased, URI
// is read but ignored, and an unknown name throws. A name with nothing after = ends the walk.
while (auth.Length > 0)
{
while (auth[0] == ' ' || auth[0] == '\t')
{
auth = StringUtil._05G(auth, 1);
}
int IDX = auth.IndexOf("=", StringComparison.Ordinal);
if (IDX < 0)
{
break;
}
string name = StringUtil._Cad(auth, 0, IDX).Trim().ToUpper(System.Globalization.CultureInfo.InvariantCulture);
string value = "";
auth = StringUtil._05G(auth, IDX+1).Trim();
if (auth.Length == 0)
{
break;
}
else if (auth[0] == '"')
{
int VIDX = auth.IndexOf("\"", 1, StringComparison.Ordinal);
if (VIDX < 0)
{
break;
}
value = StringUtil._Cad(auth, 1, VIDX).Trim();
auth = StringUtil._05G(auth,VIDX + 1).Trim();
if (auth.StartsWith(",", StringComparison.Ordinal))
{
auth = StringUtil._05G(auth, 1).Trim();
}
}
else
{
int VIDX = auth.IndexOf(",", StringComparison.Ordinal);
if (VIDX < 0)
{
value = auth.Trim();
auth = "";
}
else
{
value = StringUtil._Cad(auth, 0, VIDX).Trim();
auth = StringUtil._05G(auth, VIDX + 1).Trim();
}
}
if (name.Equals("USERNAME"))
{
username = value;
}
else if (name.Equals("REALM"))
{
realm = value;
}
else if (name.Equals("NONCE"))
{
nonce = value;
}
else if (name.Equals("URI"))
{
}
else if (name.Equals("RESPONSE"))
{
payload = value;
}
else if (name.Equals("ALGORITHM"))
{
algorithm = value;
}
else if (name.Equals("CNONCE"))
{
cnonce = value;
}
else if (name.Equals("OPAQUE"))
{
opaque = value;
}
else if (name.Equals("QOP"))
{
qop = value;
}
else if (name.Equals("NC"))
{
cnountValue = value;
}
else
{
throw new MailException(0, "Unsupported auth attribute: " + name);
}
}
// Stored realm, opaque and nonce are taken from the header only when they are empty. After
// CreateChallenge they are already set, so the client must echo them exactly or a MailException is
// thrown.
if (_realm.Length == 0)
_realm = realm;
if (_opaque.Length == 0)
_opaque = opaque;
if (_nonce.Length == 0)
_nonce = nonce;
if (!realm.Equals(_realm))
{
throw new MailException(0, "Invalid auth realm");
}
if (qop.Length > 0 && !StringUtil._f4b(qop,"auth") && !StringUtil._f4b(qop,"auth-init"))
{
throw new MailException(0, "Invalid auth qop");
}
if (!opaque.Equals(_opaque))
{
throw new MailException(0, "Invalid auth opaque");
}
if (!nonce.Equals(_nonce))
{
throw new MailException(0, "Invalid auth nonce");
}
// The count is 0 when _Hch(nc) holds, otherwise it is _5eJ of nc. The client's qop, cnonce,
// algorithm and username are adopted so Verify can recompute the expected response, and the
// returned response value is what Verify compares against.
_nonceCount = StringUtil._Hch(cnountValue) ? 0 : (int)StringUtil._5eJ(cnountValue);
_qop = qop;
_cnonce = cnonce;
_algorithm = algorithm;
_user = username;
return payload;
}
/// <summary>
/// Method and uri are not taken from the header, so SetRequest must supply them before this call.
/// The given password replaces any stored one.
/// </summary>
public bool Verify(string pw, string resp)
{
_password = pw;
return ComputeResponse().Equals(resp);
}
private static string GetParameter(string s, string name)
{
int lo = 0; int hi = -1; int quotes = 0;
lo = s.IndexOf(name + "=", StringComparison.Ordinal);
if (lo == -1)
return "";
lo += name.Length + 1; // Skip the name = portion.
if (s[lo] == '"')
lo += (++quotes); // Skip the open " portion.
// Example with name realm in realm="a,b", x=1: lo skips past realm= and the opening quote. The
// inner comma is ignored while quotes is 1, and the closing quote drops quotes to 0. The next
// comma sets hi, which then steps back over the quote, leaving a,b. With no comma, hi is the end
// of the string, minus one if the value was quoted.
for (int i = lo; hi == -1 && i < s.Length; i++)
{
switch (s[i])
{
case '"':
quotes--;
break;
case ',':
if (quotes == 0)
hi = i;
if (hi > 0 && s[hi - 1] == '"')
hi--;
break;
}
}
if (hi == -1)
hi = (s[lo - 1] == '"') ? s.Length - 1 : s.Length;
return StringUtil._Cad(s, lo, hi);
}
private static string Hash(int ID, string s)
{
byte[] h = StringUtil._1wG(s);
h = StringUtil._k8I(ID,h);
h = StringUtil._k8I(8,h);
return StringUtil._FXI(h);
}
private static string HashPair(int ID, string s, string t)
{
return Hash(ID,s + ":" + t);
}
}
}
