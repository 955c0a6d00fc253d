using System;
using SBHTTPSCommon;

namespace Core
{
    /// <summary>
    /// Plain holder for response data; fields are public, unchecked and may be null.
    /// </summary>
    public class CustomResponseHandle
    {
	    public TSBHTTPMethod HttpMethod;
	    public Byte[] Body;
	    public String ContentType;
	    public bool IsEncrypted;
	    public String RequestUri;
	    public String Cookie;
	    // Written from its caller: the SAML SP host's custom-resource state (the resource it serves, the
	    // session, the bytes read but not yet handed out, the end of the resource).
	    public String Url;
	    public String SessionId;
	    public String ResourceName;
	    public Byte[] PendingData;
	    public bool Finished;
    }
}
