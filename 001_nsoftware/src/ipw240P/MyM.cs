/*
 * Read-only record of nine values: image path, send timestamp, session id, message type, user
 * name, sender host name, messenger id, domain and user name alias. The parameterless constructor
 * sets every string to "" and the timestamp to 0, so its getters never return null. The full
 * constructor stores its arguments as given, nulls included. Clone makes a shallow member copy.
 */
using euQ = AeadCipher.CloneableBase;
using System;
using ipw240P;

namespace ipw240P {
internal sealed class MyM : euQ {
    /// <summary>
    /// Each argument goes to the field of the same name, with no checks or trimming.
    /// </summary>
    public MyM(
        String imagePath,
        long sendTimestamp,
        String session,
        String messageType,
        String userName,
        String senderHostName,
        String messenger,
        String domain,
        String userNameAlias
    ) {
        this.imagePath=imagePath;
        this.sendTimestamp=sendTimestamp;
        this.session=session;
        this.messageType=messageType;
        this.userName=userName;
        this.senderHostName=senderHostName;
        this.messenger=messenger;
        this.domain=domain;
        this.userNameAlias=userNameAlias;
    }

public MyM(){
        imagePath="";
        sendTimestamp=0;
        session="";
        messageType="";
        userName="";
        senderHostName="";
        messenger="";
        domain="";
        userNameAlias="";
}
    private String imagePath;
    private long sendTimestamp;
    private String session;
    private String messageType;
    private String userName;
    private String senderHostName;
    private String messenger;
    private String domain;
    private String userNameAlias;


    public String GetImagePath(){
            return imagePath;
    }

    public long GetSendTimestamp(){
            return sendTimestamp;
    }

    public String GetSessionId(){
            return session;
    }

    public String GetMessageType(){
            return messageType;
    }

    public String GetUserName(){
            return userName;
    }

    public String GetSenderHostName(){
            return senderHostName;
    }

    public String GetMessengerId(){
            return messenger;
    }

    public String GetDomain(){
            return domain;
    }

    public String GetUserNameAlias(){
            return userNameAlias;
    }


    /// <summary>
    /// No setter exists, so the copy and the original cannot diverge.
    /// </summary>
    public override object Clone() {
        return MemberwiseClone();
    }
}
}
