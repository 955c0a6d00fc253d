/*
 * Read-only record of nine values: a name, a session id, a domain, a user name, a user name alias,
 * a send timestamp, a sender host name, an IP address string and an image path. The parameterless
 * constructor sets every string to "" and the timestamp to 0. The full constructor stores its
 * arguments unchecked. Clone makes a shallow member copy.
 */
using euQ = AeadCipher.CloneableBase;
using System;
using ipw240P;

namespace ipw240P {
internal sealed class Myd : euQ {
    public Myd(
        String name,
        String ssid,
        String sdomain,
        String suser,
        String susernas,
        long sendTimestamp,
        String ssenderHostName,
        String sip,
        String imagePath
    ) {
        this.name=name;
        this.ssid=ssid;
        this.sdomain=sdomain;
        this.suser=suser;
        this.susernas=susernas;
        this.sendTimestamp=sendTimestamp;
        this.ssenderHostName=ssenderHostName;
        this.sip=sip;
        this.imagePath=imagePath;
    }

public Myd(){
        name="";
        ssid="";
        sdomain="";
        suser="";
        susernas="";
        sendTimestamp=0;
        ssenderHostName="";
        sip="";
        imagePath="";
}
        private String name;
        private String ssid;
        private String sdomain;
        private String suser;
        private String susernas;
        private long sendTimestamp;
        private String ssenderHostName;
        private String sip;
        private String imagePath;


    /// <summary>
    /// The messenger id returned here is the name constructor argument.
    /// </summary>
    public String GetMessengerId(){
            return name;
    }

    public String GetSessionId(){
            return ssid;
    }

    public String GetDomain(){
            return sdomain;
    }

    public String GetUserName(){
            return suser;
    }

    public String GetUserNameAlias(){
            return susernas;
    }

    public long GetSendTimestamp(){
            return sendTimestamp;
    }

    public String GetSenderHostName(){
            return ssenderHostName;
    }

    /// <summary>
    /// The address is the sip argument, kept as a string and not parsed.
    /// </summary>
    public String GetIPAddress(){
            return sip;
    }

    public String GetImagePath(){
            return imagePath;
    }

    public override object Clone() {
        return MemberwiseClone();
    }
}
}
