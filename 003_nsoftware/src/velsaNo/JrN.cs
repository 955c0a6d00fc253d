/*
 * Carries the six parts of a SAML identifier as strings: value, name qualifier, SP name qualifier,
 * format, SP-provided ID and ID type. K fills them from a SAML ID element, decrypting an encrypted
 * ID first with the given security handler, and q writes them back onto an element. ToString turns
 * the set fields into "Key=value;" pairs, b builds that text from six arguments, and R reads one
 * named key back out of it. Most other members are getter and setter pairs over the fields, plus
 * wrappers that forward to those pairs.
 */
namespace velsaNo
{
	using SBUtils;
	using SBXMLSAMLCore;
	public class JrN : aw
	{
		//+++Protected
		protected internal string fxh;
		/// <summary>
		/// SP name qualifier, read and written through e and q(string).
		/// </summary>
		protected internal string F;
		/// <summary>
		/// SP-provided ID, written as SPProvidedID.
		/// </summary>
		protected internal string g;
		/// <summary>
		/// Identifier value, emitted first in ToString under the key Value.
		/// </summary>
		protected internal string fxi;
		protected internal string fxj;
		/// <summary>
		/// XML local name of the element that K was given, emitted as IDType.
		/// </summary>
		protected internal string A;
		//---Protected

		//+++Public
		public override aw xV() { return new JrN(); }

		/// <summary>
		/// Resets all six fields. The constructor and K both call it, so fields that a BaseID
		/// element does not supply keep no values from an earlier load.
		/// </summary>
		public void f() { fxi = aT.e(); fxj = aT.e(); F = aT.e(); fxh = aT.e(); g = aT.e(); A = aT.e(); }

		/// <summary>
		/// Copies all six fields from another JrN through its forwarding getters: c gives format, L
		/// the SP name qualifier, X the SP-provided ID, h the value, v the name qualifier and kf
		/// the ID type.
		/// </summary>
		public override void ES(aw source) { if (!((source as JrN) != null)) aT.c(); fxh = (source as JrN).c(); F = (source as JrN).L(); g = (source as JrN).X(); fxi = (source as JrN).h(); fxj = (source as JrN).v(); A = (source as JrN).kf(); }

		/// <summary>
		/// A is taken from the element passed in, before any decryption, so an encrypted ID records
		/// the wrapper's local name rather than the inner one. After Decrypt, id is replaced by the
		/// decrypted inner ID. A BaseID then supplies only the two qualifiers, while a NameID or
		/// Issuer supplies all five remaining fields.
		/// </summary>
		public void K(TElSAMLID id, TElSAMLSecurityHandler handler) { if (!((id as TElSAMLID) != null)) aT.c(); f(); A = id.XMLElement.LocalName; if ((id as TElSAMLEncryptedIDElement) != null) { (id as TElSAMLEncryptedIDElement).EncryptedElement.Handler = handler; (id as TElSAMLEncryptedIDElement).Decrypt(); id = (id as TElSAMLEncryptedIDElement).ID; } if ((id as TElSAMLBaseIDElement) != null) { fxj = (id as TElSAMLBaseIDElement).NameQualifier; F = (id as TElSAMLBaseIDElement).SPNameQualifier; } else if ((id as TElSAMLNameIDElement) != null || (id as TElSAMLIssuerElement) != null) { fxi = (id as TElSAMLNameIDElement).Value; fxj = (id as TElSAMLNameIDElement).NameQualifier; F = (id as TElSAMLNameIDElement).SPNameQualifier; fxh = (id as TElSAMLNameIDElement).Format; g = (id as TElSAMLNameIDElement).SPProvidedID; } else aT.c(); }

		/// <summary>
		/// Mirrors K in the other direction but does no encryption and never writes A. A BaseID
		/// target receives only the qualifiers, so its value, format and SP-provided ID are not
		/// stored.
		/// </summary>
		public void q(TElSAMLID id, TElSAMLSecurityHandler handler) { if ((id as TElSAMLBaseIDElement) != null) { (id as TElSAMLBaseIDElement).NameQualifier = fxj; (id as TElSAMLBaseIDElement).SPNameQualifier = F; } else if ((id as TElSAMLNameIDElement) != null || (id as TElSAMLIssuerElement) != null) { (id as TElSAMLNameIDElement).Value = fxi; (id as TElSAMLNameIDElement).NameQualifier = fxj; (id as TElSAMLNameIDElement).SPNameQualifier = F; (id as TElSAMLNameIDElement).Format = fxh; (id as TElSAMLNameIDElement).SPProvidedID = g; } else aT.c(); }

		/// <summary>
		/// Keys are appended in a fixed order: Value, NameQualifier, SPNameQualifier, Format,
		/// SPProvidedID, IDType. Fields that aT.a reports true for are skipped. For example, with
		/// only value "bob" and format "f" set, the text is "Value=bob;Format=f;" before the final
		/// step cuts it to length minus one.
		/// </summary>
		public override string ToString() { string result = aT.e(); if (!aT.a(fxi)) result += "Value=" + fxi + ";"; if (!aT.a(fxj)) result += "NameQualifier=" + fxj + ";"; if (!aT.a(F)) result += "SPNameQualifier=" + F + ";"; if (!aT.a(fxh)) result += "Format=" + fxh + ";"; if (!aT.a(g)) result += "SPProvidedID=" + g + ";"; if (!aT.a(A)) result += "IDType=" + A + ";"; if (SBStrUtils.__Global.StringEndsWith(result, ";")) result = aT.p(result, aT.f(), (result != null ? result.Length : 0) - 1); return result; }

		/// <summary>
		/// Returns false for anything that is not a JrN. Otherwise every field must match, so two
		/// instances that differ only in ID type are unequal.
		/// </summary>
		public bool I(object other) { bool equal = false; if (!((other as JrN) != null)) return equal; return SBStrUtils.__Global.StringEquals(fxi, (other as JrN).h()) && SBStrUtils.__Global.StringEquals(fxj, (other as JrN).fxj) && SBStrUtils.__Global.StringEquals(F, (other as JrN).L()) && SBStrUtils.__Global.StringEquals(fxh, (other as JrN).c()) && SBStrUtils.__Global.StringEquals(g, (other as JrN).X()) && SBStrUtils.__Global.StringEquals(A, (other as JrN).kf()); }

		/// <summary>
		/// The pairs that follow map s/P to format, e/q to SP name qualifier, P()/X to SP-provided
		/// ID, a/L to value, U/j to name qualifier, and j()/n to ID type.
		/// </summary>
		public string s() { return fxh; }

		public void P(string value) { fxh = value; }

		public string e() { return F; }

		public void q(string value) { F = value; }

		public string P() { return g; }

		public void X(string value) { g = value; }

		public string a() { return fxi; }

		public void L(string value) { fxi = value; }

		public string U() { return fxj; }

		public void j(string value) { fxj = value; }

		public string j() { return A; }

		public void n(string value) { A = value; }
		//---Public

		//+++Constructor
		public JrN() : base() { f(); }
		//---Constructor

		public override void xC()
		{
			base.xC();
		}

		//+++Method
		public bool M() { return aT.a(fxi) && aT.a(fxj) && aT.a(F) && aT.a(fxh) && aT.a(g) && aT.a(A); }

		/// <summary>
		/// The argument order differs from the serialization order: idType is set through G, format
		/// through M and value through e. The output still follows ToString's fixed key order. The
		/// temporary instance is passed to aT.j in finally, whether or not serialization throws.
		/// </summary>
		public static string b(string value, string idType, string format, string nameQualifier, string spNameQualifier, string spProvidedId) { JrN id = new JrN(); try { id.e(value); id.G(idType); id.M(format); id.h(nameQualifier); id.t(spNameQualifier); id.U(spProvidedId); return id.ToString(); } finally { object boxed = id; aT.j(ref boxed); id = (JrN)boxed; } }

		/// <summary>
		/// Any name outside the six keys, compared without case, throws aY 1048580 before the text
		/// is read. The first matching part wins. A part without '=' answers only a request for
		/// Value, and the returned text is everything after the first '='. For example,
		/// "Format=a=b" asked for "format" yields "a=b".
		/// </summary>
		public static string R(string text, string name) { string result = aT.e(); if (!SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Format") && !SBStrUtils.__Global.StringEqualsIgnoreCase(name, "NameQualifier") && !SBStrUtils.__Global.StringEqualsIgnoreCase(name, "IDType") && !SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SPNameQualifier") && !SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SPProvidedID") && !SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Value")) throw new aY(1048580, "Invalid property name"); string[] parts = aT.H(text, ';', true); if ((parts != null ? parts.Length : 0) == 0) return result; int index; for (index = 0; index <= (parts != null ? parts.Length : 0) - 1; index++) { string[] pair = aT.H(parts[index], '=', true); if ((pair != null ? pair.Length : 0) < 2) { if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Value")) { result = parts[index]; break; } } else { if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, pair[0])) { result = parts[index].Substring(parts[index].IndexOf('=') + 1); break; } } } return result; }
		//---Method

		//+++Properities
		[System.Runtime.CompilerServices.SpecialName]
		public string c() { return s(); }

		/// <summary>
		/// Each wrapper from here on forwards one level down. M reaches fxh through P, t reaches F
		/// through q, U reaches g through X, e reaches fxi through L, h reaches fxj through j, and
		/// G reaches A through n.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void M(string value) { P(value); }

		[System.Runtime.CompilerServices.SpecialName]
		public string L() { return e(); }

		[System.Runtime.CompilerServices.SpecialName]
		public void t(string value) { q(value); }

		[System.Runtime.CompilerServices.SpecialName]
		public string X() { return P(); }

		[System.Runtime.CompilerServices.SpecialName]
		public void U(string value) { X(value); }

		[System.Runtime.CompilerServices.SpecialName]
		public string h() { return a(); }

		[System.Runtime.CompilerServices.SpecialName]
		public void e(string value) { L(value); }

		[System.Runtime.CompilerServices.SpecialName]
		public string v() { return U(); }

		[System.Runtime.CompilerServices.SpecialName]
		public void h(string value) { j(value); }

		[System.Runtime.CompilerServices.SpecialName]
		public string kf() { return j(); }

		[System.Runtime.CompilerServices.SpecialName]
		public void G(string value) { n(value); }
		//---Properities
	}
}
