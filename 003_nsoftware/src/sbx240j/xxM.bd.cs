/*
 * Holds the settings of an XML signing component: canonicalization method, AdES signature level,
 * XAdES version, HMAC flag, key name, element IDs, claimed role and three AdES lists. Typed
 * properties and a name-keyed path reach the same fields. mA tells whether a name is handled, mB
 * reads it as text and T writes it, each passing names it does not know to the base class. mT
 * copies another instance's settings, FA restores the constructor defaults, and FT hands the owned
 * objects to Lf.W before the base runs.
 */
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Net.Security;


using SBConstants;

using SBTypes;

namespace sbx240j
{
	public class xxM : uf
	{
		protected internal SBXMLCore.TElXMLDOMDocument ewd;
		protected internal short P;
		protected internal string g;
		protected internal bool ewe;
		protected internal string m;
		protected internal string F;
		protected internal string y;
		protected internal string x;
		protected internal string ewf;
		protected internal int l;
		protected internal int ewg;
		protected internal bool ewh;
		protected internal string D;
		protected internal string v;
		protected internal SBXMLAdES.TElXMLDataObjectFormatList ewi;
		protected internal SBXMLAdES.TElXMLCommitmentTypeIndicationList ewj;
		protected internal string L;
		protected internal string Q;
		protected internal string r;
		protected internal string ewk;
		protected internal string I;
		protected internal SBXMLAdES.TElXMLQualifyingPropertiesReferenceList ewl;
		protected internal xSW ewm;
		/// <summary>
		/// Creates the DOM document on first use and keeps it in ewd, so it exists only after the
		/// first call, such as T setting a commitment-type entry.
		/// </summary>
		protected internal SBXMLCore.TElXMLDOMDocument d()
		{
			if (ewd == null)
				ewd = new SBXMLCore.TElXMLDOMDocument();
			return ewd;
		}
		
		[Lh("XMLCanonicalizationMethod")]
		public int ae_
		{
			get
			{
				return U();
			}
			set
			{
				q(value);
			}
		}
		
		/// <summary>
		/// P keeps the method in its stored short form; xyx.d turns it into the public number and
		/// xyx.M in q turns it back, so both sides see the same encoding.
		/// </summary>
		public int U()
		{
			return xyx.d(P);
		}
		
		public void q([Lh("XMLCanonicalizationMethod")] int method)
		{
			P = xyx.M(method);
		}
		
		[Lh("AdESSignatureLevels")]
		public int N
		{
			get
			{
				return K();
			}
			set
			{
				R(value);
			}
		}
		
		public int K()
		{
			return ewg;
		}
		
		/// <summary>
		/// Only 0 through 28 are kept. For example R(29) goes to Lf.G with code 1048580 and leaves
		/// ewg as it was.
		/// </summary>
		public void R(int level)
		{
			if ((level >= 0) & (level <= 28))
				ewg = level;
			else
				Lf.G(1048580, "Unsupported level");
		}
		
		[Lh("XAdESVersionEnum")]
		public int af_
		{
			get
			{
				return C();
			}
			set
			{
				C(value);
			}
		}
		
		public int C()
		{
			return l;
		}
		
		/// <summary>
		/// Setting the current version again returns at once. Otherwise ewh follows the version:
		/// C(4) sets it true and any other value sets it false.
		/// </summary>
		public void C(int version)
		{
			if (l == version)
				return ;
			
			l = version;
			if (version == 4)
				ewh = true;
			else
				ewh = false;
		}
		
		/// <summary>
		/// The nested ternaries form a short-circuit OR. The name is handled when the base accepts
		/// it, when it equals one of the listed names, or when xyx.UP, xyx.Ug or xyx.UB accepts it.
		/// </summary>
		protected internal override bool mA(string name)
		{
			return !(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!(!base.mA(name) ? Lf.b(name, "UseHMACSigning") : true) ? Lf.b(name, "HMACSigningUsed") : true) ? Lf.b(name, "KeyName") : true) ? Lf.b(name, "InclusiveNamespacesPrefixList") : true) ? Lf.b(name, "SignatureID") : true) ? Lf.b(name, "SignedInfoID") : true) ? Lf.b(name, "SignatureValueID") : true) ? Lf.b(name, "KeyInfoID") : true) ? Lf.b(name, "SignedPropertiesReferenceID") : true) ? Lf.b(name, "SignedPropertiesID") : true) ? Lf.b(name, "SignedSignaturePropertiesID") : true) ? Lf.b(name, "QualifyingPropertiesID") : true) ? Lf.b(name, "QualifyingPropertiesObjectID") : true) ? Lf.b(name, "ClaimedRoleText") : true) ? Lf.b(name, "ClaimedRolesXML") : true) ? xyx.UP(name) : true) ? xyx.Ug(name) : true) ? xyx.UB(name) : true;
		}
		
		/// <summary>
		/// The order of the checks matches mA and T. "UseHMACSigning" and "HMACSigningUsed" both
		/// read ewe, and names the three xyx predicates match are looked up in the matching list.
		/// </summary>
		protected internal override string mB(string name)
		{
			if (!Lf.b(name, "UseHMACSigning") ? Lf.b(name, "HMACSigningUsed") : true)
				return LJ.kC.e().FQ(ewe);
			else if (Lf.b(name, "KeyName"))
				return LJ.kC.e().FQ(m);
			else if (Lf.b(name, "InclusiveNamespacesPrefixList"))
				return LJ.kC.e().FQ(g);
			else if (Lf.b(name, "SignatureID"))
				return LJ.kC.e().FQ(F);
			else if (Lf.b(name, "SignedInfoID"))
				return LJ.kC.e().FQ(y);
			else if (Lf.b(name, "SignatureValueID"))
				return LJ.kC.e().FQ(x);
			else if (Lf.b(name, "KeyInfoID"))
				return LJ.kC.e().FQ(ewf);
			else if (Lf.b(name, "SignedPropertiesReferenceID"))
				return LJ.kC.e().FQ(L);
			else if (Lf.b(name, "SignedPropertiesID"))
				return LJ.kC.e().FQ(Q);
			else if (Lf.b(name, "SignedSignaturePropertiesID"))
				return LJ.kC.e().FQ(r);
			else if (Lf.b(name, "QualifyingPropertiesID"))
				return LJ.kC.e().FQ(ewk);
			else if (Lf.b(name, "QualifyingPropertiesObjectID"))
				return LJ.kC.e().FQ(I);
			else if (Lf.b(name, "ClaimedRoleText"))
				return LJ.kC.e().FQ(D);
			else if (Lf.b(name, "ClaimedRolesXML"))
				return LJ.kC.e().FQ(v);
			else if (xyx.UP(name))
				return LJ.kC.e().FQ(xyx.q(ewi, name));
			else if (xyx.Ug(name))
				return LJ.kC.e().FQ(xyx.t(ewj, name));
			else if (xyx.UB(name))
				return LJ.kC.e().FQ(xyx.R(ewl, name));
			else
				return base.mB(name);
		}
		
		/// <summary>
		/// Each value goes through LJ.kC.e() before it is stored: U for the boolean, d for the
		/// strings. Commitment-type entries also receive the document from d(), which creates it if
		/// needed. Names not matched here go to base.T.
		/// </summary>
		protected internal override void T(string name, string value)
		{
			xxM self = this;
			if (!Lf.b(name, "UseHMACSigning") ? Lf.b(name, "HMACSigningUsed") : true)
				ewe = LJ.kC.e().U(value);
			else if (Lf.b(name, "KeyName"))
				m = LJ.kC.e().d(value);
			else if (Lf.b(name, "InclusiveNamespacesPrefixList"))
				g = LJ.kC.e().d(value);
			else if (Lf.b(name, "SignatureID"))
				F = LJ.kC.e().d(value);
			else if (Lf.b(name, "SignedInfoID"))
				y = LJ.kC.e().d(value);
			else if (Lf.b(name, "SignatureValueID"))
				x = LJ.kC.e().d(value);
			else if (Lf.b(name, "KeyInfoID"))
				ewf = LJ.kC.e().d(value);
			else if (Lf.b(name, "SignedPropertiesReferenceID"))
				L = LJ.kC.e().d(value);
			else if (Lf.b(name, "SignedPropertiesID"))
				Q = LJ.kC.e().d(value);
			else if (Lf.b(name, "SignedSignaturePropertiesID"))
				r = LJ.kC.e().d(value);
			else if (Lf.b(name, "QualifyingPropertiesID"))
				ewk = LJ.kC.e().d(value);
			else if (Lf.b(name, "QualifyingPropertiesObjectID"))
				I = LJ.kC.e().d(value);
			else if (Lf.b(name, "ClaimedRoleText"))
				D = LJ.kC.e().d(value);
			else if (Lf.b(name, "ClaimedRolesXML"))
				v = LJ.kC.e().d(value);
			else if (xyx.UP(name))
				xyx.q(ewi, name, LJ.kC.e().d(value));
			else if (xyx.Ug(name))
				xyx.p(ewj, self.d(), name, LJ.kC.e().d(value));
			else if (xyx.UB(name))
				xyx.Y(ewl, name, LJ.kC.e().d(value));
			else
				base.T(name, value);
		}
		
		/// <summary>
		/// Fields are copied before base.mT runs, and the three lists are filled with Assign rather
		/// than shared. ewd and ewm are not copied, so each instance keeps its own.
		/// </summary>
		public override void mT(Lt source)
		{
			if (!(source is xxM))
				Lf.W();
			xxM other = (source as xxM);
			P = other.P;
			g = other.g;
			ewe = other.ewe;
			m = other.m;
			F = other.F;
			y = other.y;
			x = other.x;
			ewf = other.ewf;
			ewg = other.ewg;
			l = other.l;
			ewh = other.ewh;
			L = other.L;
			Q = other.Q;
			r = other.r;
			ewk = other.ewk;
			I = other.I;
			D = other.D;
			v = other.v;
			ewi.Assign(other.ewi);
			ewj.Assign(other.ewj);
			ewl.Assign(other.ewl);
			// Runs last, after this class's fields and lists are copied.
			base.mT(source);
		}

        /// <summary>
        /// ewd starts as null so the document is built only when d() first needs it. l is set
        /// directly to 3, not through C, which is consistent because ewh must be false for any
        /// version other than 4.
        /// </summary>
        public xxM ()
        {
            this.ewd = null;
            this.P = 1;
            this.g = Lf.p();
            this.ewe = false;
            this.m = "";
            this.F = "";
            this.y = "";
            this.x = "";
            this.ewf = "";
            this.ewg = 2;
            this.l = 3;
            this.ewh = false;
            this.L = "";
            this.Q = "";
            this.r = "";
            this.ewk = "";
            this.I = "";
            this.D = "";
            this.v = "";
            this.ewi = new SBXMLAdES.TElXMLDataObjectFormatList();
            this.ewj = new SBXMLAdES.TElXMLCommitmentTypeIndicationList();
            this.ewl = new SBXMLAdES.TElXMLQualifyingPropertiesReferenceList();
            this.ewm = new xSW();
        }
		/// <summary>
		/// Each owned object is passed by reference to Lf.W, and whatever it leaves is stored back
		/// into the field. Only then does base.FT run.
		/// </summary>
		public override void FT()
		{
			object item = ewi;
			Lf.W(ref item);
			ewi = (SBXMLAdES.TElXMLDataObjectFormatList)item;
			item = ewj;
			Lf.W(ref item);
			ewj = (SBXMLAdES.TElXMLCommitmentTypeIndicationList)item;
			item = ewl;
			Lf.W(ref item);
			ewl = (SBXMLAdES.TElXMLQualifyingPropertiesReferenceList)item;
			item = ewd;
			Lf.W(ref item);
			ewd = (SBXMLCore.TElXMLDOMDocument)item;
			item = ewm;
			Lf.W(ref item);
			ewm = (xSW)item;
			base.FT();
		}
		
		/// <summary>
		/// The base reset runs first, then the same defaults as the constructor. The lists are
		/// cleared and kept, not replaced, and ewd and ewm are not touched.
		/// </summary>
		public override void FA()
		{
			base.FA();
			P = 1;
			g = Lf.p();
			ewe = false;
			m = "";
			F = "";
			y = "";
			x = "";
			ewf = "";
			ewg = 2;
			l = 3;
			ewh = false;
			L = "";
			Q = "";
			r = "";
			ewk = "";
			I = "";
			D = "";
			v = "";
			ewi.Clear();
			ewj.Clear();
			ewl.Clear();
		}

        /// <summary>
        /// Reads and writes x, the field that the name "SignatureValueID" also reaches.
        /// </summary>
        public string i() => this.x;
        public void p(string value) => this.x = value;
    }
}
