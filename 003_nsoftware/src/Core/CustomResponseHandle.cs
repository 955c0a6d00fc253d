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
    }
}
