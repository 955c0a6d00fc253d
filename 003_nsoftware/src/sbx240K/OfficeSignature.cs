/*
 * Holds the settings of an office document signature and of one signed part, and reads or writes
 * them by property name. dXC keeps a signature type code limited to 0..5, three flags, an expiry
 * time, a TElOfficeXMLSignatureInfoV1 record, an identifier, a part name, a line index and a dXH
 * object. Yq, Yw and r handle the same seventeen property names in the same order and pass any
 * other name to the base class, so the three lists must stay in step. dXe is a list that creates
 * dXC items, and dXs resets itself to defaults and then loads digest method, path and related data
 * from one of three signed-entry types.
 */
namespace sbx240K
{
    using System;
    using DateTime = System.DateTime;

    using SBOfficeXMLCore;
    using SBOfficeSecurity;

	[ap("OfficeSignature", 4353, "")]
	public class dXC : vr
	{

		protected internal override bool Yq(string p)
		{
			// Each nested ternary of the form !(previous) ? test : true is equivalent to previous
			// || test. The result is therefore true when base.Yq accepts p or any of the seventeen
			// tests succeeds, and no later test runs after the first success.
			return !(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!base.Yq(p) ? Qe.d(p, "SignatureInfoIncluded") : true) ? Qe.d(p, "SignatureInfoText") : true) ? Qe.d(p, "SignatureInfoComments") : true) ? Qe.d(p, "SignatureInfoDelegateSuggestedSigner") : true) ? Qe.d(p, "SignatureInfoDelegateSuggestedSigner2") : true) ? Qe.d(p, "SignatureInfoDelegateSuggestedSignerEmail") : true) ? Qe.d(p, "SignatureInfoImage") : true) ? Qe.d(p, "SignatureInfoValidLnImage") : true) ? Qe.d(p, "SignatureInfoInvalidLnImage") : true) ? Qe.d(p, "SignatureInfoSignatureType") : true) ? Qe.d(p, "SignatureInfoAddress1") : true) ? Qe.d(p, "SignatureInfoAddress2") : true) ? Qe.d(p, "SignatureId") : true) ? Qe.d(p, "SignaturePartName") : true) ? Qe.d(p, "SignatureLineIndex") : true) ? Qe.d(p, "SignTime") : true) ? Qe.d(p, "ExpireTime") : true;
		}

		protected internal override string Yw(string p)
		{
			// Names are tested in the same order as in Yq. For SignTime, the cast to vp selects
			// the v member declared in vp rather than this class's bool field v, which hides it.
			if (Qe.d(p, "SignatureInfoIncluded"))
				return QH.Xe.d().vo(fyd.Included);
			else if (Qe.d(p, "SignatureInfoText"))
				return QH.Xe.d().vo(fyd.SignatureText);
			else if (Qe.d(p, "SignatureInfoComments"))
				return QH.Xe.d().vo(fyd.SignatureComments);
			else if (Qe.d(p, "SignatureInfoDelegateSuggestedSigner"))
				return QH.Xe.d().vo(fyd.DelegateSuggestedSigner);
			else if (Qe.d(p, "SignatureInfoDelegateSuggestedSigner2"))
				return QH.Xe.d().vo(fyd.DelegateSuggestedSigner2);
			else if (Qe.d(p, "SignatureInfoDelegateSuggestedSignerEmail"))
				return QH.Xe.d().vo(fyd.DelegateSuggestedSignerEmail);
			else if (Qe.d(p, "SignatureInfoImage"))
				return QH.Xe.d().vo(fyd.SignatureImage);
			else if (Qe.d(p, "SignatureInfoValidLnImage"))
				return QH.Xe.d().vo(fyd.ValidSignatureLnImage);
			else if (Qe.d(p, "SignatureInfoInvalidLnImage"))
				return QH.Xe.d().vo(fyd.InvalidSignatureLnImage);
			else if (Qe.d(p, "SignatureInfoSignatureType"))
				return QH.Xe.d().vo(fyd.SignatureType);
			else if (Qe.d(p, "SignatureInfoAddress1"))
				return QH.Xe.d().vo(fyd.SignatureInfoV2.Address1);
			else if (Qe.d(p, "SignatureInfoAddress2"))
				return QH.Xe.d().vo(fyd.SignatureInfoV2.Address2);
			else if (Qe.d(p, "SignatureId"))
				return QH.Xe.d().vo(o);
			else if (Qe.d(p, "SignaturePartName"))
				return QH.Xe.d().vo(fye);
			else if (Qe.d(p, "SignatureLineIndex"))
				return QH.Xe.d().vo(fyf);
			else if (Qe.d(p, "SignTime"))
				return QH.Xe.d().vo(Qe.M(((vp)this).v));
			else if (Qe.d(p, "ExpireTime"))
				return QH.Xe.d().vo(Qe.M(q));
			else
				return base.Yw(p);
		}

		/// <summary>
		/// Mirrors Yw name for name. A name with no branch here reaches base.r, so adding a
		/// property means adding a branch to Yq, Yw and r together.
		/// </summary>
		protected internal override void r(string p, string u)
		{
			if (Qe.d(p, "SignatureInfoIncluded"))
				fyd.Included = QH.Xe.d().V(u);
			else if (Qe.d(p, "SignatureInfoText"))
				fyd.SignatureText = QH.Xe.d().E(u);
			else if (Qe.d(p, "SignatureInfoComments"))
				fyd.SignatureComments = QH.Xe.d().E(u);
			else if (Qe.d(p, "SignatureInfoDelegateSuggestedSigner"))
				fyd.DelegateSuggestedSigner = QH.Xe.d().E(u);
			else if (Qe.d(p, "SignatureInfoDelegateSuggestedSigner2"))
				fyd.DelegateSuggestedSigner2 = QH.Xe.d().E(u);
			else if (Qe.d(p, "SignatureInfoDelegateSuggestedSignerEmail"))
				fyd.DelegateSuggestedSignerEmail = QH.Xe.d().E(u);
			else if (Qe.d(p, "SignatureInfoImage"))
				fyd.SignatureImage = QH.Xe.d().A(u);
			else if (Qe.d(p, "SignatureInfoValidLnImage"))
				fyd.ValidSignatureLnImage = QH.Xe.d().A(u);
			else if (Qe.d(p, "SignatureInfoInvalidLnImage"))
				fyd.InvalidSignatureLnImage = QH.Xe.d().A(u);
			else if (Qe.d(p, "SignatureInfoSignatureType"))
				fyd.SignatureType = QH.Xe.d().W(u);
			else if (Qe.d(p, "SignatureInfoAddress1"))
				fyd.SignatureInfoV2.Address1 = QH.Xe.d().E(u);
			else if (Qe.d(p, "SignatureInfoAddress2"))
				fyd.SignatureInfoV2.Address2 = QH.Xe.d().E(u);
			else if (Qe.d(p, "SignatureId"))
				o = QH.Xe.d().E(u);
			else if (Qe.d(p, "SignaturePartName"))
				fye = QH.Xe.d().E(u);
			else if (Qe.d(p, "SignatureLineIndex"))
				fyf = QH.Xe.d().W(u);
			else if (Qe.d(p, "SignTime"))
				((vp)this).v = Qe.N(QH.Xe.d().E(u));
			else if (Qe.d(p, "ExpireTime"))
				q = Qe.N(QH.Xe.d().E(u));
			else
				base.r(p, u);
		}

		/// <summary>
		/// fyd and Y are cleared in place rather than replaced. Included is set back to true after
		/// Clear, o returns to "#auto" and fyf returns to -1.
		/// </summary>
		public override void vH()
		{
			base.vH();
			l = 0;
			v = false;
			j = false;
			x = false;
			q = SBDateUtils.__Global.EmptyDateTime();
			fyd.Clear();
			fyd.Included = true;
			o = "#auto";
			fye = "";
			fyf = -1;
			Y.Clear();
		}

		public override Qm vS()
		{
			return new dXC();
		}

		/// <summary>
		/// A non-dXC argument goes to Qe.Q() before any cast. fyd and Y remain this object's own
		/// instances and receive p's data through Assign and Ya. The other fields are assigned
		/// directly, and base.YB runs last.
		/// </summary>
		public override void YB(Qm p)
		{
			if (!(p is dXC))
				Qe.Q();
			l = (p as dXC).l;
			v = (p as dXC).v;
			j = (p as dXC).j;
			x = (p as dXC).x;
			q = (p as dXC).q;
			fyd.Assign((p as dXC).fyd);
			o = (p as dXC).o;
			fye = (p as dXC).fye;
			fyf = (p as dXC).fyf;
			Y.Ya((p as dXC).Y);
			base.YB(p);
		}

		public int W()
		{
			return l;
		}

		/// <summary>
		/// Any value outside 0..5 is stored as 0. For example, E(3) stores 3, while E(7) and E(-1)
		/// both store 0.
		/// </summary>
		public void E(int p)
		{
			if (p >= 0 && p <= 5)
				l = p;
			else
				l = 0;
		}

		public bool J()
		{
			return v;
		}

		public void V(bool p)
		{
			v = p;
		}

		public bool b()
		{
			return j;
		}

		public void A(bool p)
		{
			j = p;
		}

		public bool T()
		{
			return x;
		}

		public void O(bool p)
		{
			x = p;
		}

		public string L()
		{
			return fyd.SignatureText;
		}

		public void y(string p)
		{
			fyd.SignatureText = p;
		}

		public string h()
		{
			return fyd.SignatureComments;
		}

		public void W(string p)
		{
			fyd.SignatureComments = p;
		}

		public string N()
		{
			return Qe.M(q);
		}

		/// <summary>
		/// Creates the fyd and Y instances that vH, YB and vo later work on. The other defaults
		/// match those set in vH, except that v starts as true here.
		/// </summary>
		public dXC()
		{
			l = 0;
			v = true;
			j = false;
			x = false;
			q = SBDateUtils.__Global.EmptyDateTime();
			fyd = new TElOfficeXMLSignatureInfoV1();
			fyd.Included = true;
			o = "#auto";
			fye = "";
			fyf = -1;
			Y = new dXH();
		}

		/// <summary>
		/// Passes fyd and Y by reference through Qe.G and stores whatever comes back, cast to the
		/// field types, before base.vo runs.
		/// </summary>
		public override void vo()
		{
			object p = fyd;
			Qe.G(ref p);
			fyd = (TElOfficeXMLSignatureInfoV1)p;
			p = Y;
			Qe.G(ref p);
			Y = (dXH)p;
			base.vo();
		}

		protected internal int l;
		protected internal bool v;
		protected internal bool j;
		protected internal bool x;
		protected internal DateTime q;
		protected internal TElOfficeXMLSignatureInfoV1 fyd;
		protected internal string o;
		protected internal string fye;
		protected internal int fyf;
		protected internal dXH Y;

		/// <summary>
		/// Reads and writes through W and E, so the 0..5 limit also applies through this property.
		/// </summary>
		[az("OfficeSignatureType")]
		public int C
		{
			get
			{
				dXC p = this;
				return p.W();
			}

			set
			{
				dXC p = this;
				p.E(value);
			}
		}

		/// <summary>
		/// These SpecialName methods expose v, j and x through the paired calls J/V, b/A and T/O.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool E()
		{
			dXC p = this;
			return p.J();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void T(bool p)
		{
			dXC u = this;
			u.V(p);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool X()
		{
			dXC p = this;
			return p.b();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void b(bool p)
		{
			dXC u = this;
			u.A(p);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool Q()
		{
			dXC p = this;
			return p.T();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void c(bool p)
		{
			dXC u = this;
			u.O(p);
		}
	}

	[aO("OfficeSignatureList", "OfficeSignature")]
	public class dXe : vu, System.Collections.IList
	{

		public override QC vn()
		{
			return new dXe();
		}

		public override Qm vU()
		{
			return new dXC();
		}

		/// <summary>
		/// The cast throws InvalidCastException if the stored item is not a dXC.
		/// </summary>
		public dXC d(int b)
		{
			dXe f = this;
			return (dXC)f.Q(b);
		}

		public dXe()
		{
		}

		public override void vo()
		{
			base.vo();
		}

		/// <summary>
		/// Only another dXe is accepted; any other argument goes to Qe.Q() before base.Ya.
		/// </summary>
		public override void Ya(QC b)
		{
			if (!(b is dXe))
				Qe.Q();
			base.Ya(b);
		}
	}

	[ap("OfficeSignedPart", 4354, "")]
	public class dXs : Qm
	{

		public void gU(TElOfficeOpenXMLSignedPart c)
		{
			dXs f = this;
			f.W();
			I = c.CanonicalizationMethod;
			L = c.DigestMethod;
			n = c.URI;
			fyh = c.ContentType;
			Y = c.IsRelationshipPart;
		}

		public void gm(TElOfficeBinarySignedEntry c)
		{
			dXs f = this;
			f.W();
			L = c.DigestMethod;
			n = c.Path;
			fyh = c.ContentType;
		}

		public void ge(TElOpenOfficeSignedEntry c)
		{
			dXs f = this;
			f.W();
			L = c.DigestMethod;
			n = c.Path;
		}

		/// <summary>
		/// fyg is not reset here, and none of the three loaders sets it; only YB copies it.
		/// </summary>
		public void W()
		{
			I = 0;
			L = 3;
			n = "";
			fyh = "";
			Y = false;
			E = 1;
		}

		public override Qm vS()
		{
			return new dXs();
		}

		public override void YB(Qm c)
		{
			if (!(c is dXs))
				Qe.Q();
			I = (c as dXs).I;
			L = (c as dXs).L;
			fyg = (c as dXs).fyg;
			n = (c as dXs).n;
			fyh = (c as dXs).fyh;
			Y = (c as dXs).Y;
			E = (c as dXs).E;
		}

		public int F()
		{
			switch (I)
			{
				case 0: return 0;
				case 1: return 1;
				case 2: return 2;
				case 3: return 3;
				case 4: return 4;
				case 5: return 5;
				case 6: return 6;
				case 7: return 7;
				default: return 0;
			}
		}

		/// <summary>
		/// L is converted by DigestMethodToHashAlgorithm first, and that result is then passed to
		/// dda.Ly.
		/// </summary>
		public string X()
		{
			return dda.Ly(SBXMLSec.__Global.DigestMethodToHashAlgorithm(L));
		}

		public string M()
		{
			return n;
		}

		public string N()
		{
			return fyh;
		}

		public bool G()
		{
			return Y;
		}

		public int b()
		{
			return E;
		}

		public dXs()
		{
			dXs c = this;
			c.W();
		}

		public override void vo()
		{
			base.vo();
		}

		public short I;
		public short L;
		public byte[] fyg;
		public string n;
		public string fyh;
		public bool Y;
		public int E;

		[az("XMLCanonicalizationMethod")]
		public int t_ => F();

		[az("SignatureValidity")]
		public int y => E;
	}
}
