/*
 * Holds the settings of a SAML authentication request as plain fields, covering the name ID
 * policy, scoping, requested authentication context, consumer service indexes and URL, binding,
 * provider name and the ForceAuthn and IsPassive flags. e copies them out of a
 * TElSAMLAuthnRequestElement and o writes them back, also adding the conditions held in a JMs
 * list. Multi-valued parts, namely authn context references and requester IDs, are kept as one
 * string joined with "\r\n" and split again by JPl.R when written. Bit flags in T record which
 * optional booleans were present, and -1 marks unset integer settings, so o can skip elements the
 * request never had.
 */
namespace velsaNo
{
	using System;
	using System.Collections.Generic;
	using SBUtils;
	using SBXMLSAMLCore;
	using SBXMLSAMLProtocol;
	public class JrP : aw
	{
		//+++Protected
		protected internal string fwz;
		/// <summary>
		/// Requested authn context references joined with "\r\n".
		/// </summary>
		protected internal string fxa;
		/// <summary>
		/// SP name qualifier of the name ID policy.
		/// </summary>
		protected internal string Q;
		/// <summary>
		/// Scoping proxy count, where -1 means none and o then adds no Scoping unless requester IDs
		/// exist.
		/// </summary>
		protected internal int S;
		/// <summary>
		/// Comparison converted through JPl.b on read and JPl.c on write.
		/// </summary>
		protected internal int V;
		protected internal string fxb;
		protected internal string fxc;
		protected internal string fxd;
		/// <summary>
		/// ForceAuthn value; whether it is emitted depends on bit 2 of T.
		/// </summary>
		protected internal bool C;
		/// <summary>
		/// IsPassive value, paired with bit 4 of T.
		/// </summary>
		protected internal bool J;
		protected internal int x;
		protected internal string r;
		/// <summary>
		/// Assertion consumer service index; o writes it only when it is 0 or more.
		/// </summary>
		protected internal int fxe;
		protected internal bool W;
		/// <summary>
		/// RefType code from JPl.Y. Zero makes o omit RequestedAuthnContext entirely.
		/// </summary>
		protected internal int fxf;
		/// <summary>
		/// Requester IDs joined with "\r\n".
		/// </summary>
		protected internal string fxg;
		/// <summary>
		/// Presence flags: 1 means UseAllowCreate, 2 means UseForceAuthn and 4 means UseIsPassive.
		/// </summary>
		protected internal int T;
		//---Protected

		//+++Public
		public override aw xV() { return new JrP(); }

		/// <summary>
		/// The -1 integers and zero RefType and flags make a fresh instance write no indexes, no
		/// scoping from the proxy count, no authn context and no Use* flags.
		/// </summary>
		public void f() { fwz = ""; fxa = ""; Q = ""; S = -1; V = -1; fxb = ""; fxc = ""; fxd = ""; C = false; J = false; x = -1; r = ""; fxe = -1; W = false; fxf = 0; fxg = ""; T = 0; }

		/// <summary>
		/// Copies every field through the forwarding getters, so a copy passed to o yields the same
		/// request settings.
		/// </summary>
		public override void ES(aw source) { if (!((source as JrP) != null)) aT.c(); fwz = (source as JrP).kU(); fxa = (source as JrP).kj(); Q = (source as JrP).kM(); S = (source as JrP).kc(); fxb = (source as JrP).kX(); fxc = (source as JrP).kh(); fxd = (source as JrP).kv(); C = (source as JrP).sf(); J = (source as JrP).sk(); fxf = (source as JrP).se(); x = (source as JrP).ss(); r = (source as JrP).sr(); V = (source as JrP).kL(); fxe = (source as JrP).sN(); W = (source as JrP).sd(); fxg = (source as JrP).sy(); T = (source as JrP).sW(); }

		/// <summary>
		/// T is rebuilt from zero, so flags from an earlier load do not carry over. For example, a
		/// request with UseAllowCreate and UseIsPassive set gives T = 1 | 4 = 5. Lists are joined
		/// with no trailing separator, so requester IDs "a" and "b" become "a\r\nb". When
		/// NameIDPolicy is absent, its three fields are cleared.
		/// </summary>
		public void e(JMs conditions, TElSAMLAuthnRequestElement request) { if (!((request as TElSAMLAuthnRequestElement) != null)) aT.c(); T = 0; C = request.ForceAuthn; if (request.UseForceAuthn) T |= 2; J = request.IsPassive; if (request.UseIsPassive) T |= 4; fxb = request.ProtocolBinding; fxe = request.AssertionConsumerServiceIndex; fxd = request.AssertionConsumerServiceURL; x = request.AttributeConsumingServiceIndex; r = request.ProviderName; if (request.NameIDPolicy != null) { fwz = request.NameIDPolicy.Format; W = request.NameIDPolicy.AllowCreate; if (request.NameIDPolicy.UseAllowCreate) T |= 1; Q = request.NameIDPolicy.SPNameQualifier; } else { fwz = ""; W = false; Q = ""; } int last, index; if (request.Scoping != null) { S = request.Scoping.ProxyCount; fxc = request.Scoping.IDPList.GetComplete; fxg = ""; last = request.Scoping.RequesterIDs.Count - 1; for (index = 0; index <= last; index++) { fxg += request.Scoping.RequesterIDs[index]; if (index != request.Scoping.RequesterIDs.Count - 1) fxg += "\r\n"; } } fxa = ""; if (request.RequestedAuthnContext != null) { last = request.RequestedAuthnContext.List.Count - 1; for (index = 0; index <= last; index++) { fxa += request.RequestedAuthnContext.List[index]; if (index != request.RequestedAuthnContext.List.Count - 1) fxa += "\r\n"; } fxf = JPl.Y(request.RequestedAuthnContext.RefType); V = JPl.b(request.RequestedAuthnContext.Comparison); } }

		/// <summary>
		/// Index fields are written only when they are 0 or more. Existing NameIDPolicy, Scoping,
		/// Conditions and RequestedAuthnContext objects are reused, and their lists are cleared
		/// before refilling, so repeated calls do not duplicate entries. A new Scoping always gets
		/// a new IDPList, because GetComplete is set on it next. Conditions whose a() is 3 or 4 set
		/// NotBefore or NotOnOrAfter from U(), and every other condition is added through f().
		/// </summary>
		public void o(JMs conditions, TElSAMLAuthnRequestElement request) { request.ForceAuthn = C; request.UseForceAuthn = (T & 2) == 2; request.IsPassive = J; request.UseIsPassive = (T & 4) == 4; request.ProtocolBinding = fxb; request.AssertionConsumerServiceURL = fxd; request.ProviderName = r; if (fxe >= 0) request.AssertionConsumerServiceIndex = fxe; if (x >= 0) request.AttributeConsumingServiceIndex = x; if ((!aT.a(fwz) || !aT.a(Q)) || (T & 1) == 1) { if (request.NameIDPolicy == null) request.NameIDPolicy = new TElSAMLNameIDPolicyElement(); request.NameIDPolicy.Format = fwz; request.NameIDPolicy.AllowCreate = W; request.NameIDPolicy.UseAllowCreate = (T & 1) == 1; request.NameIDPolicy.SPNameQualifier = Q; } string[] values = JPl.R(fxg); if (S >= 0 || (values != null ? values.Length : 0) > 0) { if (request.Scoping == null) { request.Scoping = new TElSAMLScopingElement(); request.Scoping.IDPList = new TElSAMLIDPListElement(); } request.Scoping.ProxyCount = S; request.Scoping.IDPList.GetComplete = fxc; request.Scoping.RequesterIDs.Clear(); int index; for (index = 0; index <= (values != null ? values.Length : 0) - 1; index++) request.Scoping.RequesterIDs.Add(values[index]); } if (conditions.get_Count() > 0) { if (request.Conditions == null) request.Conditions = new TElSAMLConditionsElement(); int index; for (index = 0; index <= conditions.get_Count() - 1; index++) { if (conditions.a(index).a() == 3) request.Conditions.NotBefore = aT.e(conditions.a(index).U()); else if (conditions.a(index).a() == 4) request.Conditions.NotOnOrAfter = aT.e(conditions.a(index).U()); else request.Conditions.AddCondition(conditions.a(index).f()); } } values = JPl.R(fxa); if (fxf != 0 && (values != null ? values.Length : 0) > 0) { if (request.RequestedAuthnContext == null) request.RequestedAuthnContext = new TElSAMLRequestedAuthnContextElement(); request.RequestedAuthnContext.List.Clear(); int index; for (index = 0; index <= (values != null ? values.Length : 0) - 1; index++) request.RequestedAuthnContext.List.Add(values[index]); request.RequestedAuthnContext.RefType = JPl.D(fxf); request.RequestedAuthnContext.Comparison = JPl.c(V); } }

		public string s() { return fwz; }

		public void L(string value) { fwz = value; }

		public string e() { return fxa; }

		public void P(string value) { fxa = value; }

		public string P() { return Q; }

		public void f(string value) { Q = value; }

		/// <summary>
		/// Proxy count getter; the pairs below it each read or set exactly one field.
		/// </summary>
		public int a() { return S; }

		public void n(int value) { S = value; }

		public int U() { return V; }

		public void D(int value) { V = value; }

		public string j() { return fxb; }

		public void Y(string value) { fxb = value; }

		public string M() { return fxc; }

		public void c(string value) { fxc = value; }

		public string c() { return fxd; }

		public void b(string value) { fxd = value; }

		public bool L() { return C; }

		public void G(bool value) { C = value; }

		public bool X() { return J; }

		public void R(bool value) { J = value; }

		public int h() { return x; }

		public void K(int value) { x = value; }

		public string v() { return r; }

		public void a(string value) { r = value; }

		public int kf() { return fxe; }

		public void s(int value) { fxe = value; }

		public bool ks() { return W; }

		public void q(bool value) { W = value; }

		public int ke() { return fxf; }

		public void v(int value) { fxf = value; }

		public string kP() { return fxg; }

		public void OL(string value) { fxg = value; }

		/// <summary>
		/// Returns the raw presence bits; OO replaces all of them at once rather than setting
		/// single bits.
		/// </summary>
		public int ka() { return T; }

		public void OO(int value) { T = value; }
		//---Public

		//+++Constructor
		public JrP() : base() { f(); }
		//---Constructor

		public override void xC()
		{
			base.xC();
		}

		//+++Method
		[System.Runtime.CompilerServices.SpecialName]
		public string kU() { return s(); }

		/// <summary>
		/// The SpecialName wrappers from here on each forward to one plain getter. ES relies on
		/// them to read the source instance.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public string kj() { return e(); }

		[System.Runtime.CompilerServices.SpecialName]
		public string kM() { return P(); }

		[System.Runtime.CompilerServices.SpecialName]
		public int kc() { return a(); }

		[System.Runtime.CompilerServices.SpecialName]
		public int kL() { return U(); }

		[System.Runtime.CompilerServices.SpecialName]
		public string kX() { return j(); }

		[System.Runtime.CompilerServices.SpecialName]
		public string kh() { return M(); }

		[System.Runtime.CompilerServices.SpecialName]
		public string kv() { return c(); }

		[System.Runtime.CompilerServices.SpecialName]
		public bool sf() { return L(); }

		[System.Runtime.CompilerServices.SpecialName]
		public bool sk() { return X(); }

		[System.Runtime.CompilerServices.SpecialName]
		public int ss() { return h(); }

		[System.Runtime.CompilerServices.SpecialName]
		public string sr() { return v(); }

		[System.Runtime.CompilerServices.SpecialName]
		public int sN() { return kf(); }

		[System.Runtime.CompilerServices.SpecialName]
		public bool sd() { return ks(); }

		[System.Runtime.CompilerServices.SpecialName]
		public int se() { return ke(); }

		[System.Runtime.CompilerServices.SpecialName]
		public string sy() { return kP(); }

		/// <summary>
		/// sW exposes T through ka, so ES copies the flag bits along with the booleans they
		/// qualify.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int sW() { return ka(); }
		//---Method
	}
}
