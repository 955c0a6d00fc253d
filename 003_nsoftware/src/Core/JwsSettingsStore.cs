/*
 * Holds the JWS header settings that JwsHashFunction reads: two header-parameter name strings,
 * plus protected and unprotected headers kept as parsed JSON entities. Headers are set and read as
 * JSON text, parsed on set and written back on get, and InitializeHash reads the parsed entities
 * through the Native properties. The store disposes both entities when they are replaced, when
 * copying, and in DisposeManaged.
 */
namespace Core
{
using Core;
using System;

using SBCryptoProv;
using SBX509;
using SBHashFunction;
using SBJSON;

[ParamInfoAttribute("JWSettings", 5380, "")]
public class JwsSettingsStore: CloneableItem
{


protected internal string keyHeaderParams;

/// <summary>
/// Parsed protected header: a JSON object, a JSON array, or null when none is set.
/// </summary>
protected internal SBJSON.TElJsonEntity FProtectedHeader;

protected internal SBJSON.TElJsonEntity FUnprotectedHeader;

protected internal string unprotectedHeaderParamsText;

// Methods

protected internal void ReleaseHeaders()
{
	// Disposes both parsed headers; CopyFrom calls it before parsing the new ones.
	object a = FProtectedHeader;
	ValueUtilities.DisposeAndNull(ref a);
	FProtectedHeader = (SBJSON.TElJsonEntity)a;
	a = FUnprotectedHeader;
	ValueUtilities.DisposeAndNull(ref a);
	FUnprotectedHeader = (SBJSON.TElJsonEntity)a;
}

public override void CopyFrom(CloneableItem a)
{
	JwsSettingsStore b = this;
	if (!((object)a is JwsSettingsStore))
	{
		ValueUtilities.ThrowInvalidObjectType();
	}
	// Headers are carried over as text and re-parsed, so the copy holds its own JSON entities
	// rather than the source's.
	b.ReleaseHeaders();
	b.SetProtectedHeader(((object)a as JwsSettingsStore).ProtectedHeaderText);
	b.SetUnprotectedHeader(((object)a as JwsSettingsStore).UnprotectedHeaderText);
}

public override CloneableItem NewInstance()
{
	CloneableItem a = new JwsSettingsStore();
	return a;
}

public string GetKeyHeaderParams()
{
	string a = keyHeaderParams;
	return a;
}

public void SetKeyHeaderParams(string a)
{
	keyHeaderParams = a;
}

public string GetProtectedHeader()
{
	string a;
	if (FProtectedHeader != null)
	{
		a = FProtectedHeader.@Write();
	}
	else
	{
		a = "";
	}
	return a;
}

public void SetProtectedHeader(string a)
{
	if (FProtectedHeader != null)
	{
		try
		{
			object b = FProtectedHeader;
			ValueUtilities.DisposeAndNull(ref b);
			FProtectedHeader = (SBJSON.TElJsonEntity)b;
		}
		finally
		{
			FProtectedHeader = null;
		}
	}
	// An empty string leaves no header, and the getter then returns an empty string.
	if (!SBStrUtils.__Global.@StringIsEmpty(a))
	{
		try
		{
			FProtectedHeader = SBJSON.TElJsonEntity.@Read(a);
			// Well-formed JSON that is neither an object nor an array, such as 42, is rejected;
			// the catch turns this and any parse error into the same coded error after disposing
			// the partial result, so a failed set leaves the header null.
			if (!(!((object)FProtectedHeader is SBJSON.TElJsonObject) ? (object)FProtectedHeader is SBJSON.TElJsonArray : true))
			{
				ValueUtilities.ThrowWithCode(1048580, "Invalid JSON value");
			}
		}
		catch (System.Exception)
		{
			object c = FProtectedHeader;
			ValueUtilities.DisposeAndNull(ref c);
			FProtectedHeader = null;
			ValueUtilities.ThrowWithCode(1048580, "Invalid JSON value");
		}
	}
}

public string GetUnprotectedHeader()
{
	string a;
	if (FUnprotectedHeader != null)
	{
		a = FUnprotectedHeader.@Write();
	}
	else
	{
		a = "";
	}
	return a;
}

public void SetUnprotectedHeader(string a)
{
	if (FUnprotectedHeader != null)
	{
		try
		{
			object b = FUnprotectedHeader;
			ValueUtilities.DisposeAndNull(ref b);
			FUnprotectedHeader = (SBJSON.TElJsonEntity)b;
		}
		finally
		{
			FUnprotectedHeader = null;
		}
	}
	if (!SBStrUtils.__Global.@StringIsEmpty(a))
	{
		try
		{
			// Same rules as the protected header: empty clears it, only an object or array is
			// kept, and any failure leaves it null.
			FUnprotectedHeader = SBJSON.TElJsonEntity.@Read(a);
			if (!(!((object)FUnprotectedHeader is SBJSON.TElJsonObject) ? (object)FUnprotectedHeader is SBJSON.TElJsonArray : true))
			{
				ValueUtilities.ThrowWithCode(1048580, "Invalid JSON value");
			}
		}
		catch (System.Exception)
		{
			object c = FUnprotectedHeader;
			ValueUtilities.DisposeAndNull(ref c);
			FUnprotectedHeader = null;
			ValueUtilities.ThrowWithCode(1048580, "Invalid JSON value");
		}
	}
}

public string GetUnprotectedHeaderParams()
{
	string a = unprotectedHeaderParamsText;
	return a;
}

public void SetUnprotectedHeaderParams(string a)
{
	unprotectedHeaderParamsText = a;
}

public JwsSettingsStore()
{
	// The key header parameter list defaults to kid; all header settings start empty.
	keyHeaderParams = "kid";
	FProtectedHeader = null;
	FUnprotectedHeader = null;
	unprotectedHeaderParamsText = "";
}

public override void DisposeManaged()
{
	object a = FProtectedHeader;
	ValueUtilities.DisposeAndNull(ref a);
	FProtectedHeader = (SBJSON.TElJsonEntity)a;
	a = FUnprotectedHeader;
	ValueUtilities.DisposeAndNull(ref a);
	FUnprotectedHeader = (SBJSON.TElJsonEntity)a;
	base.DisposeManaged();
}

public string KeyHeaderParams
{
	get
	{
		return GetKeyHeaderParams();
	}
	set
	{
		SetKeyHeaderParams(value);
	}
}

public string ProtectedHeaderText
{
	get
	{
		return GetProtectedHeader();
	}
	set
	{
		SetProtectedHeader(value);
	}
}

public string UnprotectedHeaderText
{
	get
	{
		return GetUnprotectedHeader();
	}
	set
	{
		SetUnprotectedHeader(value);
	}
}

public string UnprotectedHeaderParams
{
	get
	{
		return GetUnprotectedHeaderParams();
	}
	set
	{
		SetUnprotectedHeaderParams(value);
	}
}

/// <summary>
/// Returns the stored entity itself; JwsHashFunction assigns it to the signer as an object or array
/// header.
/// </summary>
[PropertyInfoAttribute(false)]
public SBJSON.TElJsonEntity NativeProtectedHeader
{
	get
	{
		return FProtectedHeader;
	}
}

[PropertyInfoAttribute(false)]
public SBJSON.TElJsonEntity NativeUnprotectedHeader
{
	get
	{
		return FUnprotectedHeader;
	}
}
}
}
