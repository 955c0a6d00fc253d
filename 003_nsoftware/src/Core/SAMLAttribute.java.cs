/*
 * Holds one SAML attribute as plain strings plus a statement index, and moves it to and from
 * SBXMLSAMLCore attribute elements. AssignNative decrypts an encrypted source with the given
 * handler, copies its names and flattens every value into one CRLF-separated text. ExportNative
 * splits that text back into lines and adds one value per line to a destination element. The
 * public properties go through the Get/Set pairs, and CopyFrom works on the same five fields.
 */
using System;

namespace Core
{
	public class NativeSamlAttribute : CloneableItem {
		/// <summary>
		/// Starts at -1 from the constructor; neither AssignNative nor ExportNative reads or sets
		/// it.
		/// </summary>
		protected internal int StatementIndexValue;
		protected internal string FriendlyNameValue;
		protected internal string ValuesText;
		protected internal string NameFormatValue;
		protected internal string NameText;

		public override CloneableItem NewInstance() { CloneableItem O = new NativeSamlAttribute(); return O; }

		public override void CopyFrom(CloneableItem O) { 
		// A source of another CloneableItem type is rejected before any field changes.
		if (!(O is NativeSamlAttribute)) ValueUtilities.ThrowInvalidObjectType();
		StatementIndexValue = (((NativeSamlAttribute)O).StatementIndex);
		FriendlyNameValue = (((NativeSamlAttribute)O).FriendlyName);
		ValuesText = (((NativeSamlAttribute)O).Values);
		NameFormatValue = (((NativeSamlAttribute)O).NameFormat);
		NameText = (((NativeSamlAttribute)O).Name);
		}

		public void AssignNative(SBXMLSAMLCore.TElSAMLAttributeElement Source, SBXMLSAMLCore.TElSAMLSecurityHandler Handler) {
			// Source is declared as TElSAMLAttributeElement, so this check fails only when it is
			// null.
			if (!(Source is SBXMLSAMLCore.TElSAMLAttributeElement)) ValueUtilities.ThrowInvalidObjectType();
			// The handler is attached before Decrypt is called, and decryption runs before any
			// name or value is read below.
			if (Source is SBXMLSAMLCore.TElSAMLEncryptedAttributeElement) {
				((SBXMLSAMLCore.TElSAMLEncryptedAttributeElement)Source).EncryptedElement.Handler = Handler;
				((SBXMLSAMLCore.TElSAMLEncryptedAttributeElement)Source).Decrypt();
			}
			FriendlyNameValue = Source.FriendlyName;
			NameFormatValue = Source.NameFormat;
			NameText = Source.Name;
			// Values are rebuilt from scratch, so any text left by an earlier call or setter is
			// dropped.
			ValuesText = ValueUtilities.Empty();
			int i;
			SBXMLSAMLCore.TElSAMLAttributeValue attrValue;
			int count = Source.ValueCount;
			for (i = 0; i < count; i++) {
				attrValue = Source[i];
				// CRLF goes between entries and not after the last one. For example, two values
				// give "ContentType=a;Value=x\r\nContentType=b;Value=y". A content type that itself
				// holds ';' will not read back the same way through ExportNative.
				ValuesText += "ContentType=" + attrValue.ContentType + ";Value=" + attrValue.Value + ((i < (Source.ValueCount - 1)) ? "\r\n" : "");
			}

		}


		// Splits "key=value" at the first '=' only, so a value holding '=' (padded base64) stays whole.
		private static string[] SplitAtFirstEquals(string S) {
			int E = ValueUtilities.IndexOfOrdinal(S, "=");
			// No '=' gives null, which ExportNative treats as an unparsed field.
			if (E < ValueUtilities.Zero()) return null;
			string[] P = ValueUtilities.ResizeStrings(null, 2);
			P[0] = ValueUtilities.SubstringSafe(S, ValueUtilities.Zero(), E - ValueUtilities.Zero());
			P[1] = ValueUtilities.SubstringFrom(S, E + 1);
			return P;
		}

		/// <summary>
		/// Each line must be two fields split at the first ';', and each field a key and value
		/// split at the first '='. The key must be 'contenttype' or 'value', and either field may
		/// come first. For example, 'Value=abc;ContentType=xs:int' gives Value abc and ContentType
		/// xs:int. A line such as 'hello' or 'a;b' is stored whole with ContentType xs:string.
		/// </summary>
		public void ExportNative(SBXMLSAMLCore.TElSAMLAttributeElement Dest, SBXMLSAMLCore.TElSAMLSecurityHandler Handler) { 
			int I, J, K;
			string[] Lines; string[] SplitArr = null;
			Dest.FriendlyName = FriendlyNameValue;
			Dest.NameFormat = NameFormatValue;
			Dest.Name = NameText;
			Lines = SamlBindingConverters.SplitLines(ValuesText);
			// A null result from SplitLines adds no values, but the names set above stay.
			if (Lines != null) {
				for (I = 0; I < Lines.Length; I++) {
					J = Dest.AddValue();
					try {
						bool parsed = true;
						K = (ValueUtilities.IndexOfOrdinal(Lines[I], ((new string(';', 1)))));
						if (K >= ValueUtilities.Zero()) {
							SplitArr = ValueUtilities.ResizeStrings(SplitArr, 2);
							SplitArr[0] = ValueUtilities.SubstringSafe(Lines[I], ValueUtilities.Zero(), K - ValueUtilities.Zero());
							// The second field keeps everything after the first ';', so
							// 'ContentType=t;Value=a;b' yields Value 'a;b'.
							SplitArr[1] = ValueUtilities.SubstringFrom(Lines[I], K + 1);
						} else { parsed = false; }
						if (parsed) { 
							string[] Pair = SplitAtFirstEquals(SplitArr[0]);
							if ((Pair != null ? Pair.Length : 0) == 2) {
								// The key is lowercased before the compare, so 'ContentType' and
								// 'CONTENTTYPE' both match.
								if (SBStrUtils.__Global.StringEquals("contenttype", SBStrUtils.__Global.StringToLower(Pair[0]))) {
									Dest[J].ContentType = Pair[1];
								}
								else if (SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(Pair[0]))) {
									Dest[J].Value = Pair[1];
								}
								else { parsed = false; }
							}
							else { parsed = false; }
							if (parsed) { 
								Pair = SplitAtFirstEquals(SplitArr[1]);
								if ((Pair != null ? Pair.Length : 0) == 2) {
									if (SBStrUtils.__Global.StringEquals("contenttype", SBStrUtils.__Global.StringToLower(Pair[0]))) {
										Dest[J].ContentType = Pair[1];
									}
									else if (SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(Pair[0]))) {
										Dest[J].Value = Pair[1];
									}
									else { parsed = false; }
								}
								else { parsed = false; }
							}
						}
						// The fallback overwrites whatever the first field already set, so a
						// half-valid line is kept whole as text.
						if (!parsed) {
							Dest[J].ContentType = "xs:string";
							Dest[J].Value = Lines[I];
						}
					} catch (System.Exception) { 
						Dest.RemoveValue(J);
						throw;
					}
				}
			}
		}


		// propget StatementIndex

		public int GetStatementIndex() {
			int result = StatementIndexValue;
			return result;
		}

		// propset StatementIndex

		public void SetStatementIndex(int Value) {
			StatementIndexValue = (Value);
		}

		// propget FriendlyName

		public string GetFriendlyName() {
			string result = (FriendlyNameValue);
			return result;
		}

		// propset FriendlyName

		public void SetFriendlyName(string Value) {
			FriendlyNameValue = (Value);
		}

		// propget Values

		public string GetValues() {
			string result = (ValuesText);
			return result;
		}

		// propset Values

		public void SetValues(string Value) {
			ValuesText = (Value);
		}

		// propget NameFormat

		public string GetNameFormat() {
			string result = (NameFormatValue);
			return result;
		}

		// propset NameFormat

		public void SetNameFormat(string Value) {
			NameFormatValue = (Value);
		}

		// propget Name

		public string GetName() {
			string result = (NameText);
			return result;
		}

		// propset Name
		public void SetName(string Value) {
			NameText = (Value);
		}



		public NativeSamlAttribute() {
			StatementIndexValue = -1;
			FriendlyNameValue = "";
			ValuesText = "";
			NameFormatValue = "";
			NameText = "";
		}

		public override void DisposeManaged() { base.DisposeManaged(); }

		public int StatementIndex { get { return GetStatementIndex();} set {SetStatementIndex(value);} }
		public string FriendlyName { get { return GetFriendlyName();} set {SetFriendlyName(value);} }
		public string Values { get { return GetValues();} set {SetValues(value);} }
		public string NameFormat { get { return GetNameFormat();} set {SetNameFormat(value);} }
		public string Name { get { return GetName();} set {SetName(value);} }
	}
}
