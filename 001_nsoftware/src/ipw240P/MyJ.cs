/*
 * Holds a session id, a domain and a user name. All three are empty by default and fixed after
 * construction, and Clone makes a shallow member copy.
 */
using euQ = AeadCipher.CloneableBase;
using System;
using ipw240P;

namespace ipw240P
{
    internal sealed class MyJ : euQ
    {

	public MyJ() {
		ssid="";
		sdomain="";
		suser="";
	}

	public MyJ(String ssid,String sdomain,String suser) {
	    this.ssid=ssid;
	    this.sdomain=sdomain;
	    this.suser=suser;
	}

        private String ssid;
        private String sdomain;
        private String suser;

	public String GetSessionId() {return ssid;}
	public String GetDomain() {return sdomain;}
	public String GetUserName() {return suser;}

	/// <summary>
	/// The copy shares the same string instances.
	/// </summary>
	public override object Clone() {
		return MemberwiseClone();
	}

    }
}
