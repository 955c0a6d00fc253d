/*
 * Five classes derived from Yb hold parts of SAML messages as plain fields and move them between
 * those fields and the SBXMLSAML element objects. The parts are a name-ID mapping request, an IDP
 * entry, a subject confirmation, a settings holder (hwL) and an authentication request. Each class
 * follows one pattern: Fa returns a fresh default instance, and Rt copies another instance of the
 * same class through its getters. A read method fills fields from an element, and a write method
 * builds or updates the element from the fields. Ft passes any nested hwz objects through YF.Y
 * before calling the base Ft. Lists such as requester IDs are held as single CRLF-joined strings.
 */
using System;
using System.Security;

namespace sbx240G
{
	/// <summary>
	/// Holds a name-ID mapping request: the nested identifier g plus the NameIDPolicy values Format
	/// (fpj), SPNameQualifier (fpk), UseAllowCreate (fpl) and AllowCreate (fpm).
	/// </summary>
	public class hwE : Yb
	{
		protected internal string fpj;

		protected internal string fpk;

		protected internal bool fpl;

		protected internal bool fpm;

		protected internal hwz g;

		public override Yb Fa()
		{
			return new hwE();
		}

		/// <summary>
		/// Resets the instance: clears g through g.Y(), sets both policy strings to empty and both
		/// flags to false. The constructor calls it.
		/// </summary>
		public void v()
		{
			g.Y();
			fpj = "";
			fpk = "";
			fpl = false;
			fpm = false;
		}

		/// <summary>
		/// Copies from another hwE. g copies through its own Rt, so this instance keeps its own hwz
		/// object. The scalar fields are read through the source's alias getters h, B, n and P.
		/// </summary>
		public override void Rt(Yb source)
		{
			if (!(source is hwE))
			{
				YF.i();
			}
			g.Rt((source as hwE).g);
			fpj = (source as hwE).h();
			fpk = (source as hwE).B();
			fpl = (source as hwE).n();
			fpm = (source as hwE).P();
		}

		/// <summary>
		/// Loads from a parsed request. NameID goes into g using the security handler. The policy
		/// values are read directly from request.NameIDPolicy, so that element must be non-null
		/// here.
		/// </summary>
		public void i(SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement request, SBXMLSAMLCore.TElSAMLSecurityHandler handler)
		{
			if (!(request is SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement))
			{
				YF.i();
			}
			g.e(request.NameID, handler);
			fpj = request.NameIDPolicy.Format;
			fpm = request.NameIDPolicy.AllowCreate;
			fpl = request.NameIDPolicy.UseAllowCreate;
			fpk = request.NameIDPolicy.SPNameQualifier;
		}

		/// <summary>
		/// Writes into a request, always replacing NameID and NameIDPolicy with fresh elements
		/// rather than updating existing ones; g fills the new NameID. AllowCreate takes fpm while
		/// UseAllowCreate takes fpl.
		/// </summary>
		public void e(SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement request, SBXMLSAMLCore.TElSAMLSecurityHandler handler)
		{
			request.NameID = new SBXMLSAMLCore.TElSAMLNameIDElement();
			g.k(request.NameID, handler);
			request.NameIDPolicy = new SBXMLSAMLProtocol.TElSAMLNameIDPolicyElement();
			request.NameIDPolicy.Format = fpj;
			request.NameIDPolicy.AllowCreate = fpm;
			request.NameIDPolicy.UseAllowCreate = fpl;
			request.NameIDPolicy.SPNameQualifier = fpk;
		}

		public string X()
		{
			return fpj;
		}

		public void Y(string value)
		{
			fpj = value;
		}

		/// <summary>
		/// The identifier is exposed as text. This getter returns g.ToString(), while the setter A
		/// does not store the string; it hands the text and g to hIc.Xt.f().S.
		/// </summary>
		public string e()
		{
			return g.ToString();
		}

		public void A(string value)
		{
			hIc.Xt.f().S(value, g);
		}

		public string L()
		{
			return fpk;
		}

		public void W(string value)
		{
			fpk = value;
		}

		public bool d()
		{
			return fpl;
		}

		public void i(bool value)
		{
			fpl = value;
		}

		public bool U()
		{
			return fpm;
		}

		public void L(bool value)
		{
			fpm = value;
		}

		/// <summary>
		/// g is assigned before v() runs because v() calls g.Y() and needs the object to exist.
		/// </summary>
		public hwE()
		{
			hwE self = this;
			g = new hwz();
			self.v();
		}

		/// <summary>
		/// Passes g through YF.Y by reference and stores back whatever reference it leaves, then
		/// calls base.Ft(), so the nested object is handled before the base class.
		/// </summary>
		public override void Ft()
		{
			object obj = (object)g;
			YF.Y(ref obj);
			g = (hwz)obj;
			base.Ft();
		}

		/// <summary>
		/// h, B, n and P are aliases for X, L, d and U; Rt reads the source through them.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public string h()
		{
			hwE self = this;
			return self.X();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string B()
		{
			hwE self = this;
			return self.L();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool n()
		{
			hwE self = this;
			return self.d();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool P()
		{
			hwE self = this;
			return self.U();
		}
	}
	/// <summary>
	/// Holds an IDP entry's ProviderID (fpn), Loc (fpo) and Name (N), all starting as empty
	/// strings. With no nested objects, Ft only calls the base.
	/// </summary>
	public class hwF : Yb
	{
		protected internal string fpn;

		protected internal string fpo;

		protected internal string N;

		public override Yb Fa()
		{
			return new hwF();
		}

		/// <summary>
		/// Copies the three strings from another hwF through its alias getters B, M and o.
		/// </summary>
		public override void Rt(Yb source)
		{
			if (!(source is hwF))
			{
				YF.i();
			}
			fpn = (source as hwF).B();
			fpo = (source as hwF).M();
			N = (source as hwF).o();
		}

		/// <summary>
		/// Takes the three attributes as they are, so a null attribute becomes a null field; A
		/// writes them back unchanged.
		/// </summary>
		public void Y(SBXMLSAMLProtocol.TElSAMLIDPEntryElement entry)
		{
			if (!(entry is SBXMLSAMLProtocol.TElSAMLIDPEntryElement))
			{
				YF.i();
			}
			fpn = entry.ProviderID;
			fpo = entry.Loc;
			N = entry.Name;
		}

		public void A(SBXMLSAMLProtocol.TElSAMLIDPEntryElement entry)
		{
			entry.ProviderID = fpn;
			entry.Loc = fpo;
			entry.Name = N;
		}

		public string Q()
		{
			return fpn;
		}

		public void W(string value)
		{
			fpn = value;
		}

		public string c()
		{
			return fpo;
		}

		public void i(string value)
		{
			fpo = value;
		}

		public string T()
		{
			return N;
		}

		public void L(string value)
		{
			N = value;
		}

		public hwF()
		{
			fpn = "";
			fpo = "";
			N = "";
		}

		public override void Ft()
		{
			base.Ft();
		}

		/// <summary>
		/// B/e, M/g and o/c are alias getter and setter pairs over Q/W, c/i and T/L.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public string B()
		{
			hwF self = this;
			return self.Q();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void e(string value)
		{
			hwF self = this;
			self.W(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string M()
		{
			hwF self = this;
			return self.c();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void g(string value)
		{
			hwF self = this;
			self.i(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string o()
		{
			hwF self = this;
			return self.T();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void c(string value)
		{
			hwF self = this;
			self.L(value);
		}
	}
	/// <summary>
	/// Holds a subject confirmation: Method (fpq) and the nested identifier fps. The
	/// confirmation-data values Recipient (J), InResponseTo (fpp), AType (s), Address (fpr),
	/// NotBefore (N) and NotOnOrAfter (Y) are all held as strings.
	/// </summary>
	public class hwV : Yb
	{
		protected internal string Y;

		protected internal string fpp;

		protected internal string N;

		protected internal string J;

		protected internal string fpq;

		protected internal string s;

		protected internal string fpr;

		protected internal hwz fps;

		public override Yb Fa()
		{
			return new hwV();
		}

		/// <summary>
		/// Copies fps through its own Rt and the seven strings through the source's alias getters.
		/// </summary>
		public override void Rt(Yb source)
		{
			if (!(source is hwV))
			{
				YF.i();
			}
			fps.Rt((source as hwV).fps);
			Y = (source as hwV).d();
			fpp = (source as hwV).v();
			N = (source as hwV).r();
			J = (source as hwV).B();
			fpq = (source as hwV).j();
			s = (source as hwV).Z();
			fpr = (source as hwV).Xq();
		}

		/// <summary>
		/// Reads a parsed confirmation. Method is read every time, the identifier only when ID is
		/// non-null, and the six data values only when SubjectConfirmationData is non-null;
		/// otherwise those fields keep their current values. The two times pass through YF.X to
		/// become strings.
		/// </summary>
		public void j(SBXMLSAMLCore.TElSAMLSubjectConfirmationElement confirmation, SBXMLSAMLCore.TElSAMLSecurityHandler handler)
		{
			if (!(confirmation is SBXMLSAMLCore.TElSAMLSubjectConfirmationElement))
			{
				YF.i();
			}
			fpq = confirmation._Method;
			if (confirmation.ID != null)
			{
				fps.e(confirmation.ID, handler);
			}
			if (confirmation.SubjectConfirmationData != null)
			{
			J = confirmation.SubjectConfirmationData.Recipient;
			fpp = confirmation.SubjectConfirmationData.InResponseTo;
			s = confirmation.SubjectConfirmationData.AType;
			fpr = confirmation.SubjectConfirmationData.Address;
			N = YF.X(confirmation.SubjectConfirmationData.NotBefore);
			Y = YF.X(confirmation.SubjectConfirmationData.NotOnOrAfter);
			}
		}

		/// <summary>
		/// Clears the confirmation, then writes the fields into it. An empty or null Method throws
		/// YL after the clear, so the element is left cleared.
		/// </summary>
		public void S(SBXMLSAMLCore.TElSAMLSubjectConfirmationElement confirmation, SBXMLSAMLCore.TElSAMLSecurityHandler handler)
		{
			confirmation.Clear();
			string method = fpq;
			int methodLength;
			if (method != null)
			{
				methodLength = method.Length;
			}
			else
			{
				methodLength = 0;
			}
			if (methodLength > 0)
			{
				confirmation._Method = fpq;
			}
			else
			{
				throw new YL(1048580, "Invalid value : SubjectConfirmation.Method");
			}
			// Skipped when fps.c() is true; otherwise one of two identifier element types is built
			// and fps fills it.
			if (!fps.c())
			{
				// A BaseID element is chosen only when T() and X() of fps both fail the YF.f test
				// and d(), h(), o() and f() all pass it. Every other combination gets a NameID
				// element.
				if ((!(!YF.f(fps.T()) && !YF.f(fps.X()) && YF.f(fps.d()) && YF.f(fps.h()) && YF.f(fps.o())) ? false : YF.f(fps.f())))
				{
					confirmation.ID = new SBXMLSAMLCore.TElSAMLBaseIDElement();
				}
				else
				{
					confirmation.ID = new SBXMLSAMLCore.TElSAMLNameIDElement();
				}
				fps.k(confirmation.ID, handler);
			}
			// The condition reduces to: create the data element if any one of J, fpp, s, fpr, N or
			// Y fails YF.f. If all six pass, no SubjectConfirmationData is written.
			if (!(!(!(!(YF.f(J) ? !YF.f(fpp) : true) ? !YF.f(s) : true) ? !YF.f(fpr) : true) ? !YF.f(N) : true) ? !YF.f(Y) : true)
			{
				confirmation.SubjectConfirmationData = new SBXMLSAMLCore.TElSAMLSubjectConfirmationDataElement();
				confirmation.SubjectConfirmationData.Recipient = J;
				confirmation.SubjectConfirmationData.InResponseTo = fpp;
				confirmation.SubjectConfirmationData.AType = s;
				confirmation.SubjectConfirmationData.Address = fpr;
				// The four plain strings are copied as they are. Each time string is converted
				// through YF.g only when it is non-empty, so an empty or null time leaves that
				// attribute at the new element's default.
				string notBefore = N;
				int notBeforeLength;
				if (notBefore != null)
				{
					notBeforeLength = notBefore.Length;
				}
				else
				{
					notBeforeLength = 0;
				}
				if (notBeforeLength > 0)
				{
					confirmation.SubjectConfirmationData.NotBefore = YF.g(N);
				}
				string notOnOrAfter = Y;
				int notOnOrAfterLength;
				if (notOnOrAfter != null)
				{
					notOnOrAfterLength = notOnOrAfter.Length;
				}
				else
				{
					notOnOrAfterLength = 0;
				}
				if (notOnOrAfterLength > 0)
				{
					confirmation.SubjectConfirmationData.NotOnOrAfter = YF.g(Y);
				}
			}
		}

		/// <summary>
		/// Exposes fps as text the same way hwE does: ToString for reading, hIc.Xt.f().S for
		/// setting.
		/// </summary>
		public string X()
		{
			return fps.ToString();
		}

		public void L(string value)
		{
			hIc.Xt.f().S(value, fps);
		}

		public string o()
		{
			return Y;
		}

		public void M(string value)
		{
			Y = value;
		}

		public string i()
		{
			return fpp;
		}

		public void j(string value)
		{
			fpp = value;
		}

		public string L()
		{
			return N;
		}

		public void o(string value)
		{
			N = value;
		}

		public string U()
		{
			return J;
		}

		public void k(string value)
		{
			J = value;
		}

		public string W()
		{
			return fpq;
		}

		public void e(string value)
		{
			fpq = value;
		}

		public string T()
		{
			return s;
		}

		public void Q(string value)
		{
			s = value;
		}

		public string A()
		{
			return fpr;
		}

		public void X(string value)
		{
			fpr = value;
		}

		public string g()
		{
			return "";
		}

		public void n(string value)
		{
		}

		/// <summary>
		/// All strings start empty and fps gets a fresh hwz, so Rt and j can call into fps
		/// immediately.
		/// </summary>
		public hwV()
		{
			Y = "";
			fpp = "";
			N = "";
			J = "";
			fpq = "";
			s = "";
			fpr = "";
			fps = new hwz();
		}

		/// <summary>
		/// Passes fps through YF.Y by reference and stores back the result before base.Ft().
		/// </summary>
		public override void Ft()
		{
			object obj = (object)fps;
			YF.Y(ref obj);
			fps = (hwz)obj;
			base.Ft();
		}

		/// <summary>
		/// The SpecialName methods below forward to the plain getters and setters. Rt depends on
		/// the getter aliases d, v, r, B, j, Z and Xq.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void v(string value)
		{
			hwV self = this;
			self.L(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string d()
		{
			hwV self = this;
			return self.o();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void f(string value)
		{
			hwV self = this;
			self.M(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string v()
		{
			hwV self = this;
			return self.i();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void A(string value)
		{
			hwV self = this;
			self.j(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string r()
		{
			hwV self = this;
			return self.L();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void h(string value)
		{
			hwV self = this;
			self.o(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string B()
		{
			hwV self = this;
			return self.U();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Z(string value)
		{
			hwV self = this;
			self.k(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string j()
		{
			hwV self = this;
			return self.W();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void LG(string value)
		{
			hwV self = this;
			self.e(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Z()
		{
			hwV self = this;
			return self.T();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void LL(string value)
		{
			hwV self = this;
			self.Q(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void LM(string value)
		{
			hwV self = this;
			self.n(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Xq()
		{
			hwV self = this;
			return self.A();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void LC(string value)
		{
			hwV self = this;
			self.X(value);
		}
	}
	/// <summary>
	/// Holds version and settings values: strings, ints, a flag and two nested identifiers N and
	/// fpx. Only storage, copying and cleanup appear here, with no element mapping.
	/// </summary>
	public class hwL : Yb
	{
		protected internal string C;

		protected internal string s;

		protected internal bool e;

		protected internal int fpt;

		protected internal string fpu;

		protected internal string fpv;

		protected internal string P;

		protected internal string O;

		protected internal int fpw;

		protected internal hwz N;

		protected internal hwz fpx;

		protected internal int fpy;

		public override Yb Fa()
		{
			return new hwL();
		}

		/// <summary>
		/// Resets to defaults: C becomes "2.0", fpt 2, fpy -1, fpw 0, e false, and the strings
		/// empty. Both hwz objects are cleared through Y(), which is why the constructor creates N
		/// and fpx before calling f.
		/// </summary>
		public void f()
		{
			C = "2.0";
			e = false;
			fpu = "";
			P = "";
			O = "";
			s = "";
			fpv = "";
			fpw = 0;
			fpy = -1;
			fpx.Y();
			N.Y();
			fpt = 2;
		}

		/// <summary>
		/// Reads C, e, fpu, P, O, s, fpv and fpw through the source's getter aliases, and copies
		/// both nested identifiers through their own Rt.
		/// </summary>
		public override void Rt(Yb source)
		{
			if (!(source is hwL))
			{
				YF.i();
			}
			C = (source as hwL).Cf();
			e = (source as hwL).B();
			fpu = (source as hwL).CE();
			P = (source as hwL).CQ();
			O = (source as hwL).n();
			s = (source as hwL).CC();
			fpv = (source as hwL).CA();
			fpx.Rt((source as hwL).fpx);
			N.Rt((source as hwL).N);
			fpw = (source as hwL).CO();
		}

		public string A()
		{
			return C;
		}

		public void A(string value)
		{
			C = value;
		}

		public string Q()
		{
			return s;
		}

		public void d(string value)
		{
			s = value;
		}

		public bool X()
		{
			return e;
		}

		public void L(bool value)
		{
			e = value;
		}

		public int g()
		{
			return fpt;
		}

		public void j(int value)
		{
			fpt = value;
		}

		public string Y()
		{
			return fpu;
		}

		public void B(string value)
		{
			fpu = value;
		}

		public string S()
		{
			return fpv;
		}

		public void Y(string value)
		{
			fpv = value;
		}

		public string k()
		{
			return P;
		}

		public void U(string value)
		{
			P = value;
		}

		public string i()
		{
			return O;
		}

		public void T(string value)
		{
			O = value;
		}

		public int M()
		{
			return fpw;
		}

		public void dA(int value)
		{
			fpw = value;
		}

		/// <summary>
		/// j/dd and h/dK expose N and fpx as text. The getters use ToString, and the setters hand
		/// the text and the target object to hId.Xk.f().S.
		/// </summary>
		public string j()
		{
			return N.ToString();
		}

		public void dd(string value)
		{
			hId.Xk.f().S(value, N);
		}

		public string h()
		{
			return fpx.ToString();
		}

		public void dK(string value)
		{
			hId.Xk.f().S(value, fpx);
		}

		public int L()
		{
			return fpy;
		}

		public void dm(int value)
		{
			fpy = value;
		}

		public hwL()
		{
			hwL self = this;
			N = new hwz();
			fpx = new hwz();
			self.f();
		}

		/// <summary>
		/// Passes N and then fpx through YF.Y by reference, storing back each result, before
		/// base.Ft().
		/// </summary>
		public override void Ft()
		{
			object obj = (object)N;
			YF.Y(ref obj);
			N = (hwz)obj;
			obj = (object)fpx;
			YF.Y(ref obj);
			fpx = (hwz)obj;
			base.Ft();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool B()
		{
			hwL self = this;
			return self.X();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void dL(bool value)
		{
			hwL self = this;
			self.L(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int v()
		{
			hwL self = this;
			return self.g();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void ds(int value)
		{
			hwL self = this;
			self.j(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string n()
		{
			hwL self = this;
			return self.i();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void dO(string value)
		{
			hwL self = this;
			self.T(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Cf()
		{
			hwL self = this;
			return self.A();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void dR(string value)
		{
			hwL self = this;
			self.A(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string CC()
		{
			hwL self = this;
			return self.Q();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void dq(string value)
		{
			hwL self = this;
			self.d(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string CE()
		{
			hwL self = this;
			return self.Y();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void dI(string value)
		{
			hwL self = this;
			self.B(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int CO()
		{
			hwL self = this;
			return self.M();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void dj(int value)
		{
			hwL self = this;
			self.dA(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string CA()
		{
			hwL self = this;
			return self.S();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void dG(string value)
		{
			hwL self = this;
			self.Y(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string CQ()
		{
			hwL self = this;
			return self.k();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void dN(string value)
		{
			hwL self = this;
			self.U(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int CX()
		{
			hwL self = this;
			return self.L();
		}

		/// <summary>
		/// CD and Cg return the live N and fpx objects, so changes made through them affect this
		/// instance.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public hwz CD()
		{
			return N;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public hwz Cg()
		{
			return fpx;
		}
	}
	/// <summary>
	/// Holds an authentication request: NameIDPolicy values, ForceAuthn/IsPassive flags, binding,
	/// consumer indexes and URL, provider name, scoping and requested-context values. fqg records
	/// which optional Use flags were explicitly present.
	/// </summary>
	public class hwY : Yb
	{
		protected internal string E;

		protected internal string fpz;

		protected internal string s;

		protected internal int G;

		protected internal int fqa;

		protected internal string R;

		protected internal string fqb;

		protected internal string x;

		protected internal bool F;

		protected internal bool J;

		protected internal int fqc;

		protected internal string fqd;

		protected internal int C;

		protected internal bool fqe;

		protected internal int u;

		protected internal string fqf;

		/// <summary>
		/// Bit flags in fqg: 1 for UseAllowCreate, 2 for UseForceAuthn, 4 for UseIsPassive.
		/// </summary>
		protected internal int fqg;

		public override Yb Fa()
		{
			return new hwY();
		}

		/// <summary>
		/// Resets every field. G, fqa, fqc and C start at -1, and for C, fqc and G a negative value
		/// makes A leave that part out. u and fqg start at 0, so A writes no requested context and
		/// no Use flag.
		/// </summary>
		public void r()
		{
			E = "";
			fpz = "";
			s = "";
			G = -1;
			fqa = -1;
			R = "";
			fqb = "";
			x = "";
			F = false;
			J = false;
			fqc = -1;
			fqd = "";
			C = -1;
			fqe = false;
			u = 0;
			fqf = "";
			fqg = 0;
		}

		/// <summary>
		/// Copies all seventeen fields from another hwY through its H-prefixed alias getters.
		/// </summary>
		public override void Rt(Yb source)
		{
			if (!(source is hwY))
			{
				YF.i();
			}
			E = (source as hwY).HM();
			fpz = (source as hwY).HE();
			s = (source as hwY).HQ();
			G = (source as hwY).HG();
			R = (source as hwY).HJ();
			fqb = (source as hwY).HU();
			x = (source as hwY).HF();
			F = (source as hwY).Hn();
			J = (source as hwY).Hw();
			u = (source as hwY).Hv();
			fqc = (source as hwY).Hp();
			fqd = (source as hwY).Ha();
			fqa = (source as hwY).HL();
			C = (source as hwY).Hs();
			fqe = (source as hwY).Hc();
			fqf = (source as hwY).Ho();
			fqg = (source as hwY).Hk();
		}

		/// <summary>
		/// Loads from a parsed request, rebuilding fqg from zero so only the Use flags set on this
		/// request remain. For example, UseForceAuthn and UseAllowCreate give 2 | 1 = 3.
		/// </summary>
		public void Y(hIx conditions, SBXMLSAMLProtocol.TElSAMLAuthnRequestElement request)
		{
			if (!(request is SBXMLSAMLProtocol.TElSAMLAuthnRequestElement))
			{
				YF.i();
			}
			fqg = 0;
			F = request.ForceAuthn;
			if (request.UseForceAuthn)
			{
				fqg |= 2;
			}
			J = request.IsPassive;
			if (request.UseIsPassive)
			{
				fqg |= 4;
			}
			R = request.ProtocolBinding;
			C = request.AssertionConsumerServiceIndex;
			x = request.AssertionConsumerServiceURL;
			fqc = request.AttributeConsumingServiceIndex;
			fqd = request.ProviderName;
			// Without a NameIDPolicy the three policy fields are reset rather than kept from
			// before.
			if (request.NameIDPolicy != null)
			{
				E = request.NameIDPolicy.Format;
				fqe = request.NameIDPolicy.AllowCreate;
				if (request.NameIDPolicy.UseAllowCreate)
				{
					fqg |= 1;
				}
				s = request.NameIDPolicy.SPNameQualifier;
			}
			else
			{
				E = "";
				fqe = false;
				s = "";
			}
			int last;
			int index;
			// RequesterIDs are joined with CRLF between items and none after the last:
			// ["a","b","c"] gives "a\r\nb\r\nc". The loop bumps last to Count, so it runs index
			// 0..Count-1 and skips entirely when the list is empty.
			if (request.Scoping != null)
			{
				G = request.Scoping.ProxyCount;
				fqb = request.Scoping.IDPList.GetComplete;
				fqf = "";
				last = request.Scoping.RequesterIDs.Count - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						fqf += request.Scoping.RequesterIDs[index];
						if (index != request.Scoping.RequesterIDs.Count - 1)
						{
							fqf += "\r\n";
						}
						index++;
					}
					while (index != last);
				}
			}
			fpz = "";
			// Context references are joined the same way. RefType and Comparison are mapped
			// through hJh.e and hJh.c into the ints u and fqa.
			if (request.RequestedAuthnContext != null)
			{
				last = request.RequestedAuthnContext.List.Count - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						fpz += request.RequestedAuthnContext.List[index];
						if (index != request.RequestedAuthnContext.List.Count - 1)
						{
							fpz += "\r\n";
						}
						index++;
					}
					while (index != last);
				}
				u = hJh.e(request.RequestedAuthnContext.RefType);
				fqa = hJh.c(request.RequestedAuthnContext.Comparison);
			}
		}

		/// <summary>
		/// Writes the fields into a request. Existing NameIDPolicy, Scoping, Conditions and
		/// RequestedAuthnContext elements are reused, and new ones are created only when absent.
		/// </summary>
		public void A(hIx conditions, SBXMLSAMLProtocol.TElSAMLAuthnRequestElement request)
		{
			request.ForceAuthn = F;
			request.UseForceAuthn = (fqg & 2) == 2;
			request.IsPassive = J;
			request.UseIsPassive = (fqg & 4) == 4;
			request.ProtocolBinding = R;
			request.AssertionConsumerServiceURL = x;
			request.ProviderName = fqd;
			// Negative indexes, such as the -1 defaults, leave the request's attributes as they
			// were; 0 and above are written.
			if (C >= 0)
			{
				request.AssertionConsumerServiceIndex = C;
			}
			if (fqc >= 0)
			{
				request.AttributeConsumingServiceIndex = fqc;
			}
			// The condition reduces to: write the policy if E or s fails the YF.f test, or bit 1
			// of fqg is set.
			if (!(YF.f(E) ? !YF.f(s) : true) ? (fqg & 1) == 1 : true)
			{
				if (request.NameIDPolicy == null)
				{
					request.NameIDPolicy = new SBXMLSAMLProtocol.TElSAMLNameIDPolicyElement();
				}
				request.NameIDPolicy.Format = E;
				request.NameIDPolicy.AllowCreate = fqe;
				request.NameIDPolicy.UseAllowCreate = (fqg & 1) == 1;
				request.NameIDPolicy.SPNameQualifier = s;
			}
			// The array from hJh.T(fqf) serves as the requester IDs; a null result counts as zero
			// items.
			string[] lines = hJh.T(fqf);
			bool hasScoping;
			// Scoping is written when G >= 0 or at least one requester ID exists. For example, G =
			// -1 with no IDs writes nothing, while G = -1 with two IDs still writes Scoping with
			// ProxyCount -1.
			if (G >= 0)
			{
				hasScoping = true;
			}
			else
			{
				string[] requesterIds = lines;
				int requesterCount;
				if (lines != null)
				{
					requesterCount = ((System.Array)requesterIds).Length;
				}
				else
				{
					requesterCount = 0;
				}
				hasScoping = requesterCount > 0;
			}
			int last;
			int index;
			if (hasScoping)
			{
				if (request.Scoping == null)
				{
					request.Scoping = new SBXMLSAMLProtocol.TElSAMLScopingElement();
					request.Scoping.IDPList = new SBXMLSAMLProtocol.TElSAMLIDPListElement();
				}
				request.Scoping.ProxyCount = G;
				request.Scoping.IDPList.GetComplete = fqb;
				// RequesterIDs is cleared before refilling, so calling A again on the same request
				// does not duplicate entries.
				request.Scoping.RequesterIDs.Clear();
				string[] requesterItems;
				if (lines != null)
				{
					requesterItems = lines;
				}
				else
				{
					requesterItems = new string[0];
				}
				last = ((System.Array)requesterItems).Length - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						request.Scoping.RequesterIDs.Add(lines[index]);
						index++;
					}
					while (index != last);
				}
			}
			// Each condition entry is routed by its r() value. 3 sets Conditions.NotBefore and 4
			// sets NotOnOrAfter from o() through YF.g; anything else is added via AddCondition
			// with d().
			if (conditions.get_Count() > 0)
			{
				if (request.Conditions == null)
				{
					request.Conditions = new SBXMLSAMLCore.TElSAMLConditionsElement();
				}
				last = conditions.get_Count() - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						if (conditions.o(index).r() == 3)
						{
							request.Conditions.NotBefore = YF.g(conditions.o(index).o());
						}
						else if (conditions.o(index).r() == 4)
						{
							request.Conditions.NotOnOrAfter = YF.g(conditions.o(index).o());
						}
						else
						{
							request.Conditions.AddCondition(conditions.o(index).d());
						}
						index++;
					}
					while (index != last);
				}
			}
			lines = hJh.T(fpz);
			bool hasContext;
			// The requested context is written only when u is non-zero and hJh.T(fpz) yields at
			// least one item. Its List is cleared and refilled, then u and fqa are mapped back
			// through hJh.L and hJh.g.
			if (u != 0)
			{
				string[] contextRefs = lines;
				int contextCount;
				if (lines != null)
				{
					contextCount = ((System.Array)contextRefs).Length;
				}
				else
				{
					contextCount = 0;
				}
				hasContext = contextCount > 0;
			}
			else
			{
				hasContext = false;
			}
			if (hasContext)
			{
				if (request.RequestedAuthnContext == null)
				{
					request.RequestedAuthnContext = new SBXMLSAMLProtocol.TElSAMLRequestedAuthnContextElement();
				}
				request.RequestedAuthnContext.List.Clear();
				string[] contextItems;
				if (lines != null)
				{
					contextItems = lines;
				}
				else
				{
					contextItems = new string[0];
				}
				last = ((System.Array)contextItems).Length - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						request.RequestedAuthnContext.List.Add(lines[index]);
						index++;
					}
					while (index != last);
				}
				request.RequestedAuthnContext.RefType = hJh.L(u);
				request.RequestedAuthnContext.Comparison = hJh.g(fqa);
			}
		}

		public string M()
		{
			return E;
		}

		public void f(string value)
		{
			E = value;
		}

		public string Q()
		{
			return fpz;
		}

		public void A(string value)
		{
			fpz = value;
		}

		public string L()
		{
			return s;
		}

		public void Q(string value)
		{
			s = value;
		}

		public int U()
		{
			return G;
		}

		public void X(int value)
		{
			G = value;
		}

		public int n()
		{
			return fqa;
		}

		public void g(int value)
		{
			fqa = value;
		}

		public string c()
		{
			return R;
		}

		public void Y(string value)
		{
			R = value;
		}

		public string v()
		{
			return fqb;
		}

		public void S(string value)
		{
			fqb = value;
		}

		public string o()
		{
			return x;
		}

		public void k(string value)
		{
			x = value;
		}

		public bool k()
		{
			return F;
		}

		public void i(bool value)
		{
			F = value;
		}

		public bool X()
		{
			return J;
		}

		public void M(bool value)
		{
			J = value;
		}

		public int i()
		{
			return fqc;
		}

		public void j(int value)
		{
			fqc = value;
		}

		public string Y()
		{
			return fqd;
		}

		public void h(string value)
		{
			fqd = value;
		}

		public int Z()
		{
			return C;
		}

		public void L(int value)
		{
			C = value;
		}

		public bool Ht()
		{
			return fqe;
		}

		public void B(bool value)
		{
			fqe = value;
		}

		public int HH()
		{
			return u;
		}

		public void v(int value)
		{
			u = value;
		}

		public string Hb()
		{
			return fqf;
		}

		public void n(string value)
		{
			fqf = value;
		}

		public int Hr()
		{
			return fqg;
		}

		public void Cf(int value)
		{
			fqg = value;
		}

		/// <summary>
		/// Calls r() so each field starts at the reset defaults.
		/// </summary>
		public hwY()
		{
			hwY self = this;
			self.r();
		}

		public override void Ft()
		{
			base.Ft();
		}

		/// <summary>
		/// The H-prefixed SpecialName methods are getter aliases that Rt uses to read each field
		/// from the source.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public string HM()
		{
			hwY self = this;
			return self.M();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string HE()
		{
			hwY self = this;
			return self.Q();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string HQ()
		{
			hwY self = this;
			return self.L();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int HG()
		{
			hwY self = this;
			return self.U();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int HL()
		{
			hwY self = this;
			return self.n();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string HJ()
		{
			hwY self = this;
			return self.c();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string HU()
		{
			hwY self = this;
			return self.v();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string HF()
		{
			hwY self = this;
			return self.o();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool Hn()
		{
			hwY self = this;
			return self.k();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool Hw()
		{
			hwY self = this;
			return self.X();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int Hp()
		{
			hwY self = this;
			return self.i();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Ha()
		{
			hwY self = this;
			return self.Y();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int Hs()
		{
			hwY self = this;
			return self.Z();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool Hc()
		{
			hwY self = this;
			return self.Ht();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int Hv()
		{
			hwY self = this;
			return self.HH();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Ho()
		{
			hwY self = this;
			return self.Hb();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int Hk()
		{
			hwY self = this;
			return self.Hr();
		}
	}
}
