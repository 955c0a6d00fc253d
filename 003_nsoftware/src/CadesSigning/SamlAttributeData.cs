/*
 * Holds one SAML attribute as a name, a name format, a friendly name and a text block of values,
 * and converts it to and from native attribute elements. AssignNative reads a native element,
 * decrypting it first when it is encrypted, and turns its values into one line per value.
 * ExportNative parses those lines back and adds one native value per line to the destination.
 * CopyFrom copies all five fields between instances, including Position.
 */
using System;
using SBXMLSAMLCore;

namespace CadesSigning
{
	/// <summary>
	/// This class represents a SAML attribute element.
	/// </summary>
	public class SamlAttributeData : SettingsItem
	{
		/// <summary>
		/// Starts at -1 and changes only through its setter or CopyFrom; neither native conversion
		/// reads or writes it.
		/// </summary>
		protected internal int PositionValue;
		protected internal string FriendlyNameValue;
		/// <summary>
		/// Holds one line per value in the form ContentType=...;Value=... ending in CR LF, so
		/// content type text with value abc gives "ContentType=text;Value=abc\r\n".
		/// </summary>
		protected internal string ValuesValue;
		protected internal string NameFormatValue;
		protected internal string NameValue;

		public override SettingsItem CreateEmpty()
		{
			SettingsItem Result;
			Result = new SamlAttributeData();
			return Result;
		}

		/// <summary>
		/// Copies the record.
		/// </summary>
		/// <param name="Source">The record to copy from.</param>
		public override void CopyFrom(SettingsItem Source)
		{
			if (!(Source is SamlAttributeData))
				ErrorUtils._OIc();
			PositionValue = ((SamlAttributeData)Source).Position;
			FriendlyNameValue = ((SamlAttributeData)Source).FriendlyName;
			ValuesValue = ((SamlAttributeData)Source).Values;
			NameFormatValue = ((SamlAttributeData)Source).NameFormat;
			NameValue = ((SamlAttributeData)Source).Name;
		}

		/// <summary>
		/// Copies data from the native TElSAMLAttributeElement object.
		/// </summary>
		public void AssignNative(TElSAMLAttributeElement Source, TElSAMLSecurityHandler Handler)
		{
			if (!(Source is TElSAMLAttributeElement))
				ErrorUtils._OIc();
			// An encrypted attribute is given the caller's handler and decrypted in place before
			// its name and values are read.
			if (Source is TElSAMLEncryptedAttributeElement)
			{
				(Source as TElSAMLEncryptedAttributeElement).EncryptedElement.Handler = Handler;
				(Source as TElSAMLEncryptedAttributeElement).Decrypt();
			}
			FriendlyNameValue = Source.FriendlyName;
			NameFormatValue = Source.NameFormat;
			NameValue = Source.Name;
			ValuesValue = ErrorUtils._MbC();
			int I;
			TElSAMLAttributeValue AttrValue;
			for (I = 0; I <= (Source.ValueCount - 1); I++)
			{
				AttrValue = Source[I];
				// Appends one line per native value, in source order, in the format ExportNative
				// expects.
				ValuesValue = ValuesValue + "ContentType=" + AttrValue.ContentType + ";Value=" + AttrValue.Value + "\r\n";
			}
		}

		/// <summary>
		/// Copies data to the native TElSAMLAttributeElement object.
		/// </summary>
		public void ExportNative(TElSAMLAttributeElement Dest, TElSAMLSecurityHandler Handler)
		{
			// The name fields are written before any value parsing, so they stay set on Dest even
			// when a later line fails.
			Dest.FriendlyName = FriendlyNameValue;
			Dest.NameFormat = NameFormatValue;
			Dest.Name = NameValue;
			int Idx;
			int I;
			string[] T;
			string[] V;
			string[] VA;
			T = BindingConverter._bO(ValuesValue);
			if (!(T == null))
			{
				for (Idx = 0; Idx < T.Length; Idx++)
				{
					// The native value is added before its line is parsed, so a malformed line
					// must remove it again in the catch.
					I = Dest.AddValue();
					try
					{
						// The line must split into exactly two ';' pieces, and each piece into
						// exactly two '=' parts. Keys match contenttype or value
						// case-insensitively, so either order works, as in
						// "value=abc;ContentType=text".
						V = ErrorUtils._Epc(T[Idx], ';', true);
						if ((V == null ? 0 : V.Length) != 2)
							throw new BlackboxException(0x100004, "Invalid value");
						VA = ErrorUtils._Epc(V[0], '=', true);
						if ((VA == null ? 0 : VA.Length) != 2)
							throw new BlackboxException(0x100004, "Invalid value");
						if (SBStrUtils.__Global.StringEquals("contenttype", SBStrUtils.__Global.StringToLower(VA[0])))
							Dest[I].ContentType = VA[1];
						else if (SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(VA[0])))
							Dest[I].Value = VA[1];
						else
							throw new BlackboxException(0x100004, "Invalid value");
						VA = ErrorUtils._Epc(V[1], '=', true);
						if ((VA == null ? 0 : VA.Length) != 2)
							throw new BlackboxException(0x100004, "Invalid value");
						if (SBStrUtils.__Global.StringEquals("contenttype", SBStrUtils.__Global.StringToLower(VA[0])))
							Dest[I].ContentType = VA[1];
						else if (SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(VA[0])))
							Dest[I].Value = VA[1];
						else
							throw new BlackboxException(0x100004, "Invalid value");
					}
					catch(Exception)
					{
						// Removes only the value for the failing line and rethrows; values added
						// for earlier lines stay in Dest.
						Dest.RemoveValue(I);
						throw;
					}
				}
			}
		}

		public int GetPosition()
		{
			int Result;
			Result = PositionValue;
			return Result;
		}

		public void SetPosition(int Value)
		{
			PositionValue = Value;
		}

		public string GetFriendlyName()
		{
			string Result;
			Result = FriendlyNameValue;
			return Result;
		}

		public void SetFriendlyName(string Value)
		{
			FriendlyNameValue = Value;
		}

		public string GetValues()
		{
			string Result;
			Result = ValuesValue;
			return Result;
		}

		public void SetValues(string Value)
		{
			ValuesValue = Value;
		}

		public string GetNameFormat()
		{
			string Result;
			Result = NameFormatValue;
			return Result;
		}

		public void SetNameFormat(string Value)
		{
			NameFormatValue = Value;
		}

		public string GetName()
		{
			string Result;
			Result = NameValue;
			return Result;
		}

		public void SetName(string Value)
		{
			NameValue = Value;
		}

		/// <summary>
		/// The default constructor.
		/// </summary>
		public SamlAttributeData()
		{
			PositionValue = -1;
			FriendlyNameValue = "";
			ValuesValue = "";
			NameFormatValue = "";
			NameValue = "";
		}

		public override void ReleaseResources() { base.ReleaseResources(); } 

		public int Position { get { return GetPosition(); } set { SetPosition(value); } } 
		public string FriendlyName { get { return GetFriendlyName(); } set { SetFriendlyName(value); } } 
		public string Values { get { return GetValues(); } set { SetValues(value); } } 
		public string NameFormat { get { return GetNameFormat(); } set { SetNameFormat(value); } } 
		public string Name { get { return GetName(); } set { SetName(value); } } 
	}
}
