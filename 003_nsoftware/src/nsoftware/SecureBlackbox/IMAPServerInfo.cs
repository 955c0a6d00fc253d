/*
 * Gives a read-only public view of an ImapServerData object. Each property forwards to the
 * matching getter and turns Core.SecureBlackboxErrorBase into SecureBlackboxException. Clone wraps
 * a new object obtained from CloneObject, and Dispose releases the wrapped object.
 */
using System;
using System.ComponentModel;
using Core;

namespace nsoftware.SecureBlackbox { 

public class IMAPServerInfo : ICloneable, IDisposable, Core.IDesignerProperties
{
	private ImapServerData obj;

	internal IMAPServerInfo(ImapServerData obj)
	{
		this.obj = obj;
	}

	internal ImapServerData Unwrap()
	{
		return obj;
	}

	[DefaultValue("")]
	public string Capabilities
	{
		get {
			try {
				return obj.GetCapabilities();
			}
			catch(Core.SecureBlackboxErrorBase error) {throw new SecureBlackboxException(error);}
		}
	}

	[DefaultValue(0)]
	public long Features
	{
		get {
			try {
				return obj.GetFeatures();
			}
			catch(Core.SecureBlackboxErrorBase error) {throw new SecureBlackboxException(error);}
		}
	}

	[DefaultValue("")]
	public string SupportedAuths
	{
		get {
			try {
				return obj.GetSupportedAuths();
			}
			catch(Core.SecureBlackboxErrorBase error) {throw new SecureBlackboxException(error);}
		}
	}

	/// <summary>
	/// After Dispose the field is null, so later property reads throw NullReferenceException, which
	/// the catch blocks do not translate.
	/// </summary>
	public void Dispose()
	{
		if ((obj != null) && (obj != null))
			((IDisposable) obj).Dispose();
		obj = null;
	}

	public object Clone()
	{
		return new IMAPServerInfo((ImapServerData) obj.CloneObject());
	}

    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public string [] GetDescriptiveProps()
    {
		// Falls back to an empty array when the wrapped object is not IDesignerProperties.
		if ((object) obj is Core.IDesignerProperties) {
			return ((Core.IDesignerProperties)(object) obj).GetDescriptiveProps();
		}
		return new string[]{};            
    }

    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
        return (object) obj is Core.IDesignerProperties ? ((Core.IDesignerProperties)(object) obj).GetShouldSerialize() : false;
    }

}

}
