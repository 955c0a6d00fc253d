/*
 * SMTP client exception, marked Serializable, whose constructors hand their arguments to
 * SecureBlackboxException; the one taking SecureBlackboxErrorBase is internal, so only this
 * assembly can use it.
 */
using System;

namespace nsoftware.SecureBlackbox
{
using Core;

[Serializable]
public class SecureBlackboxSMTPClientException : SecureBlackboxException
{    
	public SecureBlackboxSMTPClientException() 
	{ }

    public SecureBlackboxSMTPClientException(string msg) : base(msg)
    { }

    public SecureBlackboxSMTPClientException(string msg, System.Exception e) : base(msg, e)
    { }

    internal SecureBlackboxSMTPClientException( SecureBlackboxErrorBase e) :  base(e)
    { }


}
}
