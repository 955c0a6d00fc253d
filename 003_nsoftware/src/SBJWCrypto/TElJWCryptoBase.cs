/*
 * Holds the shared state and helpers for JSON web signing and encryption components: a payload
 * byte buffer, a protected and an unprotected JSON header, and comma-separated name lists that
 * decide which header a parameter is written to. The key and key-set factories load keys with a
 * key use taken from the concrete subclass, and they free the half-built object if loading throws.
 * Header getters look a name up in the per-recipient header first, then the protected header, then
 * the unprotected one. Setters send a value to the per-recipient header if the name is listed for
 * it, else to the unprotected header if the value is already there or listed, else to the
 * protected header, deleting copies from the other headers. UpdateHeadersFromKey and
 * UpdateHeadersFromCert copy key-identifying fields into headers with similar routing, and
 * CalcHMACSHA computes HMACs through the configured crypto provider manager.
 */
namespace SBJWCrypto;

using System;

using SBBaseClasses;
using SBCryptoProv;
using SBCustomCertStorage;
using SBHashFunction;
using SBJSON;
using SBRandom;
using SBStringList;
using SBStrUtils;
using SBUtils;
using SBBufferUtils;
using SBX509;

/// <summary>
/// GetKeyUse tests whether the instance is a TElJWSignature or a TElJWEncryption, so the subclass
/// changes which keys the factories and GetKey accept.
/// </summary>
public class TElJWCryptoBase : TSBComponentBase
{
	/// <summary>
	/// Passed to the HMAC key material in CalcHMACSHA; it stays null unless set through the
	/// CryptoProviderManager property.
	/// </summary>
	protected internal TElCustomCryptoProviderManager FCryptoProviderManager;
	/// <summary>
	/// Payload bytes; the string and JSON accessors decode them as UTF-8 on each call, so no
	/// decoded copy is cached.
	/// </summary>
	protected internal byte[] FData;
	/// <summary>
	/// Comma-separated names of key fields to copy into headers; UpdateHeadersFromKey and
	/// UpdateHeadersFromCert read the parsed list, not this string.
	/// </summary>
	protected internal string FKeyHeaderParams;
	protected internal TElStringList FKeyHeaderParamsList;
	protected internal TElJsonObject FProtectedHeader;
	protected internal TElJsonObject FUnprotectedHeader;
	/// <summary>
	/// Names that the setters place in the unprotected header instead of the protected one.
	/// </summary>
	protected internal string FUnprotectedHeaderParams;
	protected internal TElStringList FUnprotectedHeaderParamsList;
	/// <summary>
	/// Names routed to the per-recipient header; the constructor leaves this list empty.
	/// </summary>
	protected internal string FPerRecipientHeaderParams;
	protected internal TElStringList FPerRecipientHeaderParamsList;
	public TElJWCryptoBase()
	{
		this.FKeyHeaderParamsList = new TElStringList();
		// The list must exist before this call because SetKeyHeaderParams fills it; the default
		// means only a key's "kid" field flows into headers.
		this.SetKeyHeaderParams("kid");
		this.FData = SBUtils.__Global.EmptyArray();
		this.FProtectedHeader = new TElJsonObject();
		this.FUnprotectedHeader = new TElJsonObject();
		this.FUnprotectedHeaderParams = SBStrUtils.__Global.EmptyString;
		this.FUnprotectedHeaderParamsList = new TElStringList();
		this.FPerRecipientHeaderParams = SBStrUtils.__Global.EmptyString;
		this.FPerRecipientHeaderParamsList = new TElStringList();
	}

	/// <summary>
	/// Releases the header objects and parameter lists built in the constructor before the base
	/// teardown runs.
	/// </summary>
	public override void Destroy()
	{
		object o;
		o = this.FUnprotectedHeader;
		SBUtils.__Global.FreeAndNil(ref o);
		this.FUnprotectedHeader = (TElJsonObject)o;
		o = this.FPerRecipientHeaderParamsList;
		SBUtils.__Global.FreeAndNil(ref o);
		this.FPerRecipientHeaderParamsList = (TElStringList)o;
		o = this.FUnprotectedHeader;
		SBUtils.__Global.FreeAndNil(ref o);
		this.FUnprotectedHeader = (TElJsonObject)o;
		o = this.FUnprotectedHeaderParamsList;
		SBUtils.__Global.FreeAndNil(ref o);
		this.FUnprotectedHeaderParamsList = (TElStringList)o;
		o = this.FProtectedHeader;
		SBUtils.__Global.FreeAndNil(ref o);
		this.FProtectedHeader = (TElJsonObject)o;
		o = this.FKeyHeaderParamsList;
		SBUtils.__Global.FreeAndNil(ref o);
		this.FKeyHeaderParamsList = (TElStringList)o;
		base.Destroy();
	}

	/// <summary>
	/// Returns an empty key bound to this component; the caller fills it.
	/// </summary>
	public TElJWKey CreateKey()
	{
		TElJWKey Result = new TElJWKey(this);
		return Result;
	}

	public TElJWKey CreateKey(string Value)
	{
		TElJWKey Result = this.CreateKey(Value, "", false);
		return Result;
	}

	public TElJWKey CreateKey(string Value, bool IgnoreKeyUse)
	{
		TElJWKey Result = this.CreateKey(Value, "", IgnoreKeyUse);
		return Result;
	}

	/// <summary>
	/// If LoadFromString throws, the partly loaded key is freed and the exception rethrown, so the
	/// caller gets either a loaded key or the exception.
	/// </summary>
	public TElJWKey CreateKey(string Value, string Password, bool IgnoreKeyUse)
	{
		TElJWKey Result = new TElJWKey(this);
		try
		{
			// Passes the subclass-derived key use and an unknown key type, so the loader works out
			// the type from the input.
			Result.LoadFromString(Value, Password, this.GetKeyUse(IgnoreKeyUse), TSBJWKeyType.jwkUnknown);
		}
		catch (Exception)
		{
			object o;
			o = Result;
			SBUtils.__Global.FreeAndNil(ref o);
			Result = (TElJWKey)o;
			throw;
		}

		return Result;
	}

	public TElJWKey CreateKeyFromJSON(TElJsonObject JSON)
	{
		TElJWKey Result = this.CreateKeyFromJSON(JSON, false);
		return Result;
	}

	/// <summary>
	/// Same free-and-rethrow pattern as the string overload, but for a JSON object that is already
	/// parsed.
	/// </summary>
	public TElJWKey CreateKeyFromJSON(TElJsonObject JSON, bool IgnoreKeyUse)
	{
		TElJWKey Result = new TElJWKey(this);
		try
		{
			Result.LoadFromJSON(JSON, this.GetKeyUse(IgnoreKeyUse), TSBJWKeyType.jwkUnknown);
		}
		catch (Exception)
		{
			object o;
			o = Result;
			SBUtils.__Global.FreeAndNil(ref o);
			Result = (TElJWKey)o;
			throw;
		}

		return Result;
	}

	public TElJWKeySet CreateKeySet()
	{
		TElJWKeySet Result = new TElJWKeySet(this);
		return Result;
	}

	public TElJWKeySet CreateKeySet(string Value)
	{
		TElJWKeySet Result = this.CreateKeySet(Value, "", false);
		return Result;
	}

	public TElJWKeySet CreateKeySet(string Value, bool IgnoreKeyUse)
	{
		TElJWKeySet Result = this.CreateKeySet(Value, "", IgnoreKeyUse);
		return Result;
	}

	/// <summary>
	/// Key-set counterpart of the string key loader, with the same cleanup when loading fails.
	/// </summary>
	public TElJWKeySet CreateKeySet(string Value, string Password, bool IgnoreKeyUse)
	{
		TElJWKeySet Result = new TElJWKeySet(this);
		try
		{
			Result.LoadFromString(Value, Password, this.GetKeyUse(IgnoreKeyUse));
		}
		catch (Exception)
		{
			object o;
			o = Result;
			SBUtils.__Global.FreeAndNil(ref o);
			Result = (TElJWKeySet)o;
			throw;
		}

		return Result;
	}

	public TElJWKeySet CreateKeySetFromJSON(TElJsonObject JSON)
	{
		TElJWKeySet Result = this.CreateKeySetFromJSON(JSON, false);
		return Result;
	}

	/// <summary>
	/// Loads a key set from parsed JSON and frees the set before rethrowing if loading fails.
	/// </summary>
	public TElJWKeySet CreateKeySetFromJSON(TElJsonObject JSON, bool IgnoreKeyUse)
	{
		TElJWKeySet Result = new TElJWKeySet(this);
		try
		{
			Result.LoadFromJSON(JSON, this.GetKeyUse(IgnoreKeyUse));
		}
		catch (Exception)
		{
			object o;
			o = Result;
			SBUtils.__Global.FreeAndNil(ref o);
			Result = (TElJWKeySet)o;
			throw;
		}

		return Result;
	}

	/// <summary>
	/// Wraps raw password bytes as an octet-sequence key with the subclass key use; unlike the
	/// loaders, it has no cleanup path.
	/// </summary>
	public TElJWKey CreatePasswordKey(byte[] Password)
	{
		TElJWKey Result = new TElJWKey(this);
		Result.SetOctetSequence(Password, this.GetKeyUse(false));
		return Result;
	}

	/// <summary>
	/// The password is encoded as UTF-8 first, so the 8-character "pässword" becomes 9 key bytes
	/// because "ä" takes two.
	/// </summary>
	public TElJWKey CreatePasswordKey(string Password)
	{
		TElJWKey Result = this.CreatePasswordKey(SBStrUtils.__Global.StrToUTF8(Password));
		return Result;
	}

	protected internal TElCustomCryptoProviderManager GetCPM()
	{
		TElCustomCryptoProviderManager Result = this.FCryptoProviderManager;
		return Result;
	}

	protected internal void SetCryptoProviderManager(TElCustomCryptoProviderManager Value)
	{
		this.FCryptoProviderManager = Value;
	}

	/// <summary>
	/// An explicit Key takes priority over KeySet; an incompatible Key yields null rather than a
	/// fallback to KeySet. For example, a signature component given an encryption-only Key gets
	/// null even when KeySet holds a suitable key.
	/// </summary>
	protected internal TElJWKey GetKey(string KeyID, TSBJWKeyType KeyType, int Bits, int Index, TElJWKey Key, TElJWKeySet KeySet)
	{
		TElJWKey Result;
		if (Key != null)
		{
			if (Key.IsCompatible(this.GetKeyUse(false), KeyType, Bits))
				Result = Key;
			else
				Result = null;
		}
		else
		{
			if (KeySet != null)
				Result = KeySet.GetBetterKey(KeyID, this.GetKeyUse(false), KeyType, Bits, Index);
			else
				Result = null;
		}

		return Result;
	}

	/// <summary>
	/// Returns signature use for TElJWSignature instances and encryption use for TElJWEncryption
	/// instances; IgnoreKeyUse = true, or any other subclass, yields jwuseUnknown, which places no
	/// use restriction on loaded keys.
	/// </summary>
	protected internal TSBJWKeyUse GetKeyUse(bool IgnoreKeyUse)
	{
		TSBJWKeyUse Result;
		if (!IgnoreKeyUse& this is TElJWSignature)
			Result = TSBJWKeyUse.jwuseSignature;
		else
		{
			if (!IgnoreKeyUse& this is TElJWEncryption)
				Result = TSBJWKeyUse.jwuseEncryption;
			else
				Result = TSBJWKeyUse.jwuseUnknown;
		}

		return Result;
	}

	/// <summary>
	/// Allocates Len bytes and fills all of them with random data; a Len of 0 returns an empty
	/// array.
	/// </summary>
	protected internal byte[] GetRandom(int Len)
	{
		byte[] Result = default;
		SBUtils.__Global.SetLength(ref Result, Len);
		SBRandom.__Global.SBRndGenerate(Result, 0, Len);
		return Result;
	}

	/// <summary>
	/// The lookup order is per-recipient, then protected, then unprotected, so a name in both the
	/// per-recipient and the protected header takes its per-recipient value. ProtectedHeader is
	/// dereferenced without a null check, so callers must pass one.
	/// </summary>
	protected internal int GetIntValueFromHeaders(TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader, bool MustExists, string ValueName, int DefValue)
	{
		int Result;
		if (PerRecipientHeader != null && PerRecipientHeader.ValueExists(ValueName))
			Result = (int)PerRecipientHeader.GetIntegerValue(ValueName);
		else
		{
			if (ProtectedHeader.ValueExists(ValueName))
				Result = (int)ProtectedHeader.GetIntegerValue(ValueName);
			else
			{
				if (UnprotectedHeader != null && UnprotectedHeader.ValueExists(ValueName))
					Result = (int)UnprotectedHeader.GetIntegerValue(ValueName);
				else
				{
					// A missing value throws only when MustExists is set; otherwise DefValue is
					// returned.
					if (!MustExists)
						Result = DefValue;
					else
					{
						throw new EElJWCryptoError(string.Format("Required value \"{0}\" not found in headers", ValueName));
					}
				}
			}
		}

		return Result;
	}

	/// <summary>
	/// Same precedence and missing-value rules as the integer lookup, for booleans.
	/// </summary>
	protected internal bool GetBooleanValueFromHeaders(TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader, bool MustExists, string ValueName, bool DefValue)
	{
		bool Result;
		if (PerRecipientHeader != null && PerRecipientHeader.ValueExists(ValueName))
			Result = PerRecipientHeader.GetBooleanValue(ValueName);
		else
		{
			if (ProtectedHeader.ValueExists(ValueName))
				Result = ProtectedHeader.GetBooleanValue(ValueName);
			else
			{
				if (UnprotectedHeader != null && UnprotectedHeader.ValueExists(ValueName))
					Result = UnprotectedHeader.GetBooleanValue(ValueName);
				else
				{
					if (!MustExists)
						Result = DefValue;
					else
					{
						throw new EElJWCryptoError(string.Format("Required value \"{0}\" not found in headers", ValueName));
					}
				}
			}
		}

		return Result;
	}

	/// <summary>
	/// Same precedence; a missing optional object returns null, since this overload has no default
	/// parameter.
	/// </summary>
	protected internal TElJsonObject GetObjectValueFromHeaders(TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader, bool MustExists, string ValueName)
	{
		TElJsonObject Result;
		if (PerRecipientHeader != null && PerRecipientHeader.ValueExists(ValueName))
			Result = PerRecipientHeader.GetObject(ValueName);
		else
		{
			if (ProtectedHeader.ValueExists(ValueName))
				Result = ProtectedHeader.GetObject(ValueName);
			else
			{
				if (UnprotectedHeader != null && UnprotectedHeader.ValueExists(ValueName))
					Result = UnprotectedHeader.GetObject(ValueName);
				else
				{
					if (!MustExists)
						Result = null;
					else
					{
						throw new EElJWCryptoError(string.Format("Required value \"{0}\" not found in headers", ValueName));
					}
				}
			}
		}

		return Result;
	}

	/// <summary>
	/// Same precedence, for strings; with MustExists false and no match, DefValue is returned
	/// unchanged.
	/// </summary>
	protected internal string GetStringValueFromHeaders(TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader, bool MustExists, string ValueName, string DefValue)
	{
		string Result;
		if (PerRecipientHeader != null && PerRecipientHeader.ValueExists(ValueName))
			Result = PerRecipientHeader.GetStringValue(ValueName);
		else
		{
			if (ProtectedHeader.ValueExists(ValueName))
				Result = ProtectedHeader.GetStringValue(ValueName);
			else
			{
				if (UnprotectedHeader != null && UnprotectedHeader.ValueExists(ValueName))
					Result = UnprotectedHeader.GetStringValue(ValueName);
				else
				{
					if (!MustExists)
						Result = DefValue;
					else
					{
						throw new EElJWCryptoError(string.Format("Required value \"{0}\" not found in headers", ValueName));
					}
				}
			}
		}

		return Result;
	}

	/// <summary>
	/// The per-recipient list is consulted only when a per-recipient header is given. With
	/// UnprotectedHeaderParams = "kid", setting "kid" writes it to the unprotected header and
	/// removes it from the protected one.
	/// </summary>
	protected internal void SetIntValueInHeaders(TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader, string ValueName, int Value)
	{
		if (PerRecipientHeader != null && this.FPerRecipientHeaderParamsList.IndexOf(ValueName) >= 0)
		{
			PerRecipientHeader.SetIntegerValue(ValueName, Value);
			ProtectedHeader.DeleteValue(ValueName);
			if (UnprotectedHeader != null)
				UnprotectedHeader.DeleteValue(ValueName);
		}
		else
		{
			// A value already in the unprotected header stays there even when its name is not
			// listed, so updates do not move it into the protected header.
			if (UnprotectedHeader != null && (UnprotectedHeader.ValueExists(ValueName) || this.FUnprotectedHeaderParamsList.IndexOf(ValueName) >= 0))
			{
				UnprotectedHeader.SetIntegerValue(ValueName, Value);
				ProtectedHeader.DeleteValue(ValueName);
			}
			else
			{
				// Fallback: every name not routed elsewhere goes to the protected header.
				if (ProtectedHeader != null)
					ProtectedHeader.SetIntegerValue(ValueName, Value);
			}
		}
	}

	protected internal void SetBooleanValueInHeaders(TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader, string ValueName, bool Value)
	{
		if (PerRecipientHeader != null && this.FPerRecipientHeaderParamsList.IndexOf(ValueName) >= 0)
		{
			PerRecipientHeader.SetBooleanValue(ValueName, Value);
			ProtectedHeader.DeleteValue(ValueName);
			if (UnprotectedHeader != null)
				UnprotectedHeader.DeleteValue(ValueName);
		}
		else
		{
			if (UnprotectedHeader != null && (UnprotectedHeader.ValueExists(ValueName) || this.FUnprotectedHeaderParamsList.IndexOf(ValueName) >= 0))
			{
				UnprotectedHeader.SetBooleanValue(ValueName, Value);
				ProtectedHeader.DeleteValue(ValueName);
			}
			else
			{
				if (ProtectedHeader != null)
					ProtectedHeader.SetBooleanValue(ValueName, Value);
			}
		}
	}

	/// <summary>
	/// Same routing as the scalar setters, but the protected header is null-checked before each
	/// deletion.
	/// </summary>
	protected internal void SetObjectValueInHeaders(TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader, string ValueName, TElJsonObject Value)
	{
		if (PerRecipientHeader != null && this.FPerRecipientHeaderParamsList.IndexOf(ValueName) >= 0)
		{
			PerRecipientHeader.SetObject(ValueName, Value);
			if (ProtectedHeader != null)
				ProtectedHeader.DeleteValue(ValueName);
			if (UnprotectedHeader != null)
				UnprotectedHeader.DeleteValue(ValueName);
		}
		else
		{
			if (UnprotectedHeader != null && (UnprotectedHeader.ValueExists(ValueName) || this.FUnprotectedHeaderParamsList.IndexOf(ValueName) >= 0))
			{
				UnprotectedHeader.SetObject(ValueName, Value);
				if (ProtectedHeader != null)
					ProtectedHeader.DeleteValue(ValueName);
			}
			else
			{
				if (ProtectedHeader != null)
					ProtectedHeader.SetObject(ValueName, Value);
			}
		}
	}

	/// <summary>
	/// Array variant of the same routing; UpdateHeadersFromCert uses it for "x5c".
	/// </summary>
	protected internal void SetArrayValueInHeaders(TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader, string ValueName, TElJsonArray Value)
	{
		if (PerRecipientHeader != null && this.FPerRecipientHeaderParamsList.IndexOf(ValueName) >= 0)
		{
			PerRecipientHeader.SetArray(ValueName, Value);
			if (ProtectedHeader != null)
				ProtectedHeader.DeleteValue(ValueName);
			if (UnprotectedHeader != null)
				UnprotectedHeader.DeleteValue(ValueName);
		}
		else
		{
			if (UnprotectedHeader != null && (UnprotectedHeader.ValueExists(ValueName) || this.FUnprotectedHeaderParamsList.IndexOf(ValueName) >= 0))
			{
				UnprotectedHeader.SetArray(ValueName, Value);
				if (ProtectedHeader != null)
					ProtectedHeader.DeleteValue(ValueName);
			}
			else
			{
				if (ProtectedHeader != null)
					ProtectedHeader.SetArray(ValueName, Value);
			}
		}
	}

	/// <summary>
	/// String variant; UpdateHeadersFromCert uses it to place the thumbprint parameters.
	/// </summary>
	protected internal void SetStringValueInHeaders(TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader, string ValueName, string Value)
	{
		if (PerRecipientHeader != null && this.FPerRecipientHeaderParamsList.IndexOf(ValueName) >= 0)
		{
			PerRecipientHeader.SetStringValue(ValueName, Value);
			if (ProtectedHeader != null)
				ProtectedHeader.DeleteValue(ValueName);
			if (UnprotectedHeader != null)
				UnprotectedHeader.DeleteValue(ValueName);
		}
		else
		{
			if (UnprotectedHeader != null && (UnprotectedHeader.ValueExists(ValueName) || this.FUnprotectedHeaderParamsList.IndexOf(ValueName) >= 0))
			{
				UnprotectedHeader.SetStringValue(ValueName, Value);
				if (ProtectedHeader != null)
					ProtectedHeader.DeleteValue(ValueName);
			}
			else
			{
				if (ProtectedHeader != null)
					ProtectedHeader.SetStringValue(ValueName, Value);
			}
		}
	}

	protected internal byte[] GetData()
	{
		byte[] Result = this.FData;
		return Result;
	}

	protected internal TElJsonObject GetDataAsJSON()
	{
		// Parses the payload bytes into a JSON object on each call; the result is not cached.
		TElJsonObject Result = __Global.GetJSONObject(TElJsonEntity.Read(this.FData), true);
		return Result;
	}

	protected internal string GetDataAsString()
	{
		string Result = SBStrUtils.__Global.UTF8ToStr(this.FData);
		return Result;
	}

	protected internal void SetData(byte[] Value)
	{
		this.FData = Value;
	}

	/// <summary>
	/// Serializes the JSON and stores its UTF-8 bytes, so later changes to Value do not reach the
	/// payload.
	/// </summary>
	protected internal void SetDataAsJSON(TElJsonObject Value)
	{
		this.FData = SBStrUtils.__Global.StrToUTF8(Value.Write());
	}

	protected internal void SetDataAsString(string Value)
	{
		this.FData = SBStrUtils.__Global.StrToUTF8(Value);
	}

	/// <summary>
	/// The string is validated first, so an invalid value throws before the string or the parsed
	/// list is changed.
	/// </summary>
	protected internal void SetKeyHeaderParams(string Value)
	{
		CheckHeaderParams(Value);
		this.FKeyHeaderParams = Value;
		SetParamsList(this.FKeyHeaderParamsList, Value);
	}

	protected internal void SetProtectedHeader(TElJsonObject Value)
	{
		// Assign copies the content into the owned header object, so the caller keeps ownership of
		// Value.
		this.FProtectedHeader.Assign(Value);
	}

	protected internal void SetUnprotectedHeader(TElJsonObject Value)
	{
		this.FUnprotectedHeader.Assign(Value);
	}

	protected internal void SetUnprotectedHeaderParams(string Value)
	{
		CheckHeaderParams(Value);
		this.FUnprotectedHeaderParams = Value;
		SetParamsList(this.FUnprotectedHeaderParamsList, Value);
	}

	/// <summary>
	/// Splits on commas, keeping empty tokens, and rejects any name that contains whitespace, a
	/// colon, brackets or braces. "kid,x5t" and "kid,,x5t" pass, because an empty token has no
	/// characters to reject, while "kid, x5t" throws because of the space.
	/// </summary>
	protected internal static void CheckHeaderParams(string HeaderParams)
	{
		int I;
		string Param = default;
		TElStringTokenizer ParamsTokenizer = new TElStringTokenizer();
		try
		{
			ParamsTokenizer.SourceString = HeaderParams;
			ParamsTokenizer.Delimiters = new string(',', 1);
			ParamsTokenizer.ReturnEmptyTokens = true;
			while (ParamsTokenizer.GetNext(ref Param))
			{
				I = 0;
				while (I < (Param != null ? Param.Length : 0))
				{
					if (SBStrUtils.__Global.StringIndexOf("\t\n\r ,:[]{}", Param[I]) >= 0)
					{
						throw new EElJWCryptoError("Invalid header params");
					}

					I++;
				}
			}
		}
		finally
		{
			// The tokenizer is freed in finally, so it is released even when validation throws.
			object o;
			o = ParamsTokenizer;
			SBUtils.__Global.FreeAndNil(ref o);
			ParamsTokenizer = (TElStringTokenizer)o;
		}
	}

	/// <summary>
	/// The list is cleared first, so it always reflects only the latest parameter string.
	/// </summary>
	protected internal static void SetParamsList(TElStringList ParamsList, string Params)
	{
		ParamsList.Clear();
		TElStringTokenizer ParamsTokenizer = new TElStringTokenizer();
		try
		{
			ParamsTokenizer.SourceString = Params;
			ParamsTokenizer.Delimiters = new string(',', 1);
			ParamsTokenizer.GetAll(ParamsList);
		}
		finally
		{
			object o;
			o = ParamsTokenizer;
			SBUtils.__Global.FreeAndNil(ref o);
			ParamsTokenizer = (TElStringTokenizer)o;
		}
	}

	/// <summary>
	/// Serializes the key and copies each field whose name is in the key parameter list. Unlike the
	/// setters, the per-recipient header is also chosen when it already holds the name. Each value
	/// is cloned, so freeing KeyDetails in the finally block does not touch the headers.
	/// </summary>
	protected internal void UpdateHeadersFromKey(TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader, TElJWKey Key)
	{
		int I;
		string Temp;
		// Does nothing when there is no key or the key parameter list is empty.
		if (Key != null && this.FKeyHeaderParamsList.Count > 0)
		{
			TElJsonObject KeyDetails = Key.SaveToJSON(false, false);
			try
			{
				for (I = 0; I <= KeyDetails.Count - 1; I++)
				{
					Temp = KeyDetails.NameAtIndex(I);
					if (this.FKeyHeaderParamsList.IndexOf(Temp) >= 0)
					{
						TElJsonEntity JsonCopy = KeyDetails.ValueAtIndex(I).Clone();
						if (PerRecipientHeader != null && (PerRecipientHeader.ValueExists(Temp) || this.FPerRecipientHeaderParamsList.IndexOf(Temp) >= 0))
						{
							PerRecipientHeader.SetValue(Temp, JsonCopy);
							if (UnprotectedHeader != null)
								UnprotectedHeader.DeleteValue(Temp);
							if (ProtectedHeader != null)
								ProtectedHeader.DeleteValue(Temp);
						}
						else
						{
							if (UnprotectedHeader != null && (UnprotectedHeader.ValueExists(Temp) || this.FUnprotectedHeaderParamsList.IndexOf(Temp) >= 0))
							{
								UnprotectedHeader.SetValue(Temp, JsonCopy);
								if (ProtectedHeader != null)
									ProtectedHeader.DeleteValue(Temp);
							}
							else
							{
								if (ProtectedHeader != null)
									ProtectedHeader.SetValue(Temp, JsonCopy);
							}
						}
					}
				}
			}
			finally
			{
				object o;
				o = KeyDetails;
				SBUtils.__Global.FreeAndNil(ref o);
				KeyDetails = (TElJsonObject)o;
			}
		}
	}

	/// <summary>
	/// Writes "x5t" as the base64url SHA-1 thumbprint, "x5t#S256" as the base64url SHA-256
	/// thumbprint, and "x5c" as standard Base64 certificate bytes, each only if listed in the key
	/// parameter list.
	/// </summary>
	protected internal void UpdateHeadersFromCert(TElJsonObject ProtectedHeader, TElJsonObject UnprotectedHeader, TElJsonObject PerRecipientHeader, TElX509Certificate Cert, TElCustomCertStorage Chain)
	{
		TElJsonArray Array;
		byte[] B = default;
		if (Cert != null && this.FKeyHeaderParamsList.Count > 0)
		{
			if (this.FKeyHeaderParamsList.IndexOf("x5t") >= 0)
				this.SetStringValueInHeaders(ProtectedHeader, UnprotectedHeader, PerRecipientHeader, "x5t", __Global.Base64UrlEncodeBytes(SBBufferUtils.__Global.DigestToByteArray160(Cert.GetHashSHA1())));
			if (this.FKeyHeaderParamsList.IndexOf("x5t#S256") >= 0)
				this.SetStringValueInHeaders(ProtectedHeader, UnprotectedHeader, PerRecipientHeader, "x5t#S256", __Global.Base64UrlEncodeBytes(SBBufferUtils.__Global.DigestToByteArray256(Cert.GetHashSHA256())));
			if (this.FKeyHeaderParamsList.IndexOf("x5c") >= 0)
			{
				Array = new TElJsonArray();
				try
				{
					B = Cert.CertificateBinary;
					// The certificate passed in always comes first in the "x5c" array; chain
					// entries follow in storage order.
					Array.Append(Convert.ToBase64String(B));
					if (Chain != null)
					{
						// Chain entries are appended without deduplication, so a chain that also
						// contains Cert puts it in the array twice.
						for (int stop = Chain.Count - 1, i = 0; i <= stop; i++)
						{
							B = Chain[i].CertificateBinary;
							Array.Append(Convert.ToBase64String(B));
						}
					}

					this.SetArrayValueInHeaders(ProtectedHeader, UnprotectedHeader, PerRecipientHeader, "x5c", Array);
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref B);
					object o;
					o = Array;
					SBUtils.__Global.FreeAndNil(ref o);
					Array = (TElJsonArray)o;
				}
			}
		}
	}

	/// <summary>
	/// Binds the key to HMAC key material tied to the provider manager, hashes the whole input with
	/// one Update, and frees both objects in nested finally blocks even when hashing throws.
	/// </summary>
	protected internal byte[] CalcHMACSHA(int HashAlgID, byte[] Key, byte[] HashInput)
	{
		TElHashFunction HMAC;
		TElHMACKeyMaterial KM = new TElHMACKeyMaterial(this.GetCPM(), null);
		byte[] Result;
		object o;
		try
		{
			KM.Key = Key;
			HMAC = new TElHashFunction(HashAlgID, KM);
			try
			{
				HMAC.Update(HashInput);
				Result = HMAC.Finish();
			}
			finally
			{
				o = HMAC;
				SBUtils.__Global.FreeAndNil(ref o);
				HMAC = (TElHashFunction)o;
			}
		}
		finally
		{
			o = KM;
			SBUtils.__Global.FreeAndNil(ref o);
			KM = (TElHMACKeyMaterial)o;
		}

		return Result;
	}

	public void GetToken(TElJWToken Token)
	{
	}

	/// <summary>
	/// The claims become the UTF-8 JSON payload. The token header goes into either the protected or
	/// the unprotected header, and the other header is cleared so no parameter is left in both.
	/// </summary>
	public void SetToken(TElJWToken Token, bool ProtectHeader)
	{
		this.SetDataAsJSON(Token.Claims);
		if (ProtectHeader)
		{
			this.SetProtectedHeader(Token.Header);
			this.FUnprotectedHeader.Clear();
		}
		else
		{
			this.SetUnprotectedHeader(Token.Header);
			this.FProtectedHeader.Clear();
		}
	}

	/// <summary>
	/// The setter goes through SetCryptoProviderManager, the single assignment point for the
	/// manager.
	/// </summary>
	public TElCustomCryptoProviderManager CryptoProviderManager
	{
		get
		{
			return this.FCryptoProviderManager;
		}

		set
		{
			this.SetCryptoProviderManager(value);
		}
	}

	/// <summary>
	/// Assigning validates the string and rebuilds the parsed list; an invalid value throws.
	/// </summary>
	public string KeyHeaderParams
	{
		get
		{
			return this.FKeyHeaderParams;
		}

		set
		{
			this.SetKeyHeaderParams(value);
		}
	}

	/// <summary>
	/// The getter returns the live owned object, so edits apply directly, while the setter copies
	/// the content in.
	/// </summary>
	public TElJsonObject ProtectedHeader
	{
		get
		{
			return this.FProtectedHeader;
		}

		set
		{
			this.SetProtectedHeader(value);
		}
	}

	public TElJsonObject UnprotectedHeader
	{
		get
		{
			return this.FUnprotectedHeader;
		}

		set
		{
			this.SetUnprotectedHeader(value);
		}
	}

	/// <summary>
	/// Assigning validates the names and rebuilds the list the setters use to route parameters into
	/// the unprotected header.
	/// </summary>
	public string UnprotectedHeaderParams
	{
		get
		{
			return this.FUnprotectedHeaderParams;
		}

		set
		{
			this.SetUnprotectedHeaderParams(value);
		}
	}
}
