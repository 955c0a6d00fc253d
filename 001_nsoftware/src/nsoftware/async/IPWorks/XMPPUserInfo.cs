/*
 * Wraps a TlsHandshake.NameValuePair2 as a public field/value pair for XMPP user information.
 * Property reads and writes go straight to the wrapped object. Any TlsHandshake.MailException
 * raised there is rethrown as an IPWorksException built from it. The collections in this package
 * reach the raw pair through Unwrap, so a wrapper and its collection work on the same underlying
 * object.
 */
using System;
using System.ComponentModel;

namespace nsoftware.@async.IPWorks
{
    public class XMPPUserInfo :  System.ICloneable, System.IDisposable, TlsHandshake.IDescriptor
    {
        private TlsHandshake.NameValuePair2 obj;

        public XMPPUserInfo()
        {
            obj = new TlsHandshake.NameValuePair2();
        }
        public XMPPUserInfo( String field,  String value)
        {
            obj = new TlsHandshake.NameValuePair2(field, value);
        }
        /// <summary>
        /// Shares the given pair without copying it, so edits through this wrapper change the
        /// stored pair.
        /// </summary>
        internal XMPPUserInfo(TlsHandshake.NameValuePair2 obj)
        {
            this.obj = obj;
        }
        internal TlsHandshake.NameValuePair2 Unwrap()
        {
            return obj;
        }



		[ DefaultValue("") ]









public String Field
{
    get
    {
        try
        {
            return obj.GetName8();
        }
        catch (TlsHandshake.MailException ex)
        {
            throw new IPWorksException(ex);
        }
    }
    set
    {
        try
        {
            obj.SetName(value);
        }
        catch (TlsHandshake.MailException ex)
        {
            throw new IPWorksException(ex);
        }

    }
} 

		[ DefaultValue("") ]









public String Value
{
    get
    {
        try
        {
            return obj.GetValue();
        }
        catch (TlsHandshake.MailException ex)
        {
            throw new IPWorksException(ex);
        }
    }
    set
    {
        try
        {
            obj.SetValue(value);
        }
        catch (TlsHandshake.MailException ex)
        {
            throw new IPWorksException(ex);
        }

    }
} 



        
public void Dispose()
{
    // The inner pair is disposed only when it implements IDisposable. It is then dropped, which
    // leaves later property access and Clone with nothing to work on.
    if (!(obj == null || !(obj is System.IDisposable)))
    {
        ((System.IDisposable)obj).Dispose();
    }
    obj = null;
}

public Object Clone()
{
    // Wraps a clone of the inner pair rather than the same object.
    return new XMPPUserInfo((TlsHandshake.NameValuePair2)obj.Clone()); 
}
        
[EditorBrowsable(EditorBrowsableState.Never)]
public String[] GetDescriptiveProps()
{
    // Falls back to an empty array, and GetShouldSerialize to false, when the inner pair does not
    // implement IDescriptor.
    if (obj is TlsHandshake.IDescriptor)
    {
        return ((TlsHandshake.IDescriptor)obj).GetDescriptiveProps();
    }
    else
    {
        return new String[0];
    }
}

[EditorBrowsable(EditorBrowsableState.Never)]
public Boolean GetShouldSerialize()
{
    if (obj is TlsHandshake.IDescriptor)
    {
        return ((TlsHandshake.IDescriptor)obj).GetShouldSerialize();
    }
    else
    {
        return false;
    }
}


    }
}
