/*
 * Describes one service provider taken from a TElSAMLServiceProviderInfo: contact, entity ID, name
 * ID formats, encryption methods, organization fields, signature state and string forms of
 * certificate SHA-256 hashes. q fills these values from the info object, the constructor starts
 * every string empty, and the SpecialName forwarders read them. OL adds handlers to the J
 * delegate, through which JPX registers for changes.
 */
using System;
using SBConstants;
using SBSAMLCommon;
using SBSAMLCore;
using SBSAMLIdentityProvider;
using SBSAMLMetadata;
using SBSAMLSettings;
using SBSAMLUtils;
using SBBufferUtils;

namespace velsaNo
{
	public class JPz : aw
	{
		/// <summary>
		/// Combined JPa handlers; OL adds to it, and JPX registers its R(object) this way.
		/// </summary>
		protected internal JPa J;

		protected internal string ggy;

		/// <summary>
		/// String form of the encryption certificate's SHA-256 hash, or empty when there is none.
		/// </summary>
		protected internal string k;

		protected internal string ggz;

		protected internal string r;

		protected internal int gha;

		protected internal string N;

		protected internal string d;

		protected internal string e;

		protected internal string y;

		protected internal string W;

		/// <summary>
		/// Signature validity code as produced by JPl.v; the default 1 equals the code for
		/// ssvUnknown.
		/// </summary>
		protected internal int ghb;

		protected internal bool ghc;

		/// <summary>
		/// Hash string of the metadata signing certificate, set only for signed metadata.
		/// </summary>
		protected internal string i;

		/// <summary>
		/// Hash string of the signing certificate, or empty.
		/// </summary>
		protected internal string ghd;

		protected internal string ghe;

		public override aw xV()
		{
			JPz result = new JPz();
			return result;
		}

		public override void ES(aw source)
		{
			if (!(source is JPz))
			{
				aT.c();
			}
		}

		public void uO()
		{
		}

		public string uA()
		{
			return ggy;
		}

		public void L(string value)
		{
			ggy = value;
		}

		public string uV()
		{
			return k;
		}

		public void P(string value)
		{
			k = value;
		}

		public string uC()
		{
			return ggz;
		}

		public void f(string value)
		{
			ggz = value;
		}

		public string uy()
		{
			return this.r;
		}

		public void n(string value)
		{
			this.r = value;
		}

		public int ug()
		{
			return gha;
		}

		public void D(int value)
		{
			gha = value;
		}

		public string um()
		{
			return N;
		}

		public void Y(string value)
		{
			N = value;
		}

		public string uN()
		{
			return d;
		}

		public void c(string value)
		{
			d = value;
		}

		public string uT()
		{
			return this.e;
		}

		public void b(string value)
		{
			this.e = value;
		}

		public string uH()
		{
			return y;
		}

		public void G(string value)
		{
			y = value;
		}

		public string ud()
		{
			return W;
		}

		public void R(string value)
		{
			W = value;
		}

		public int uS()
		{
			return ghb;
		}

		public bool up()
		{
			return ghc;
		}

		public string uW()
		{
			return i;
		}

		public string uQ()
		{
			return ghd;
		}

		public void K(string value)
		{
			ghd = value;
		}

		public string ul()
		{
			return ghe;
		}

		public void a(string value)
		{
			ghe = value;
		}

		public string uF()
		{
			string result = default(string);
			return result;
		}

		public void s(string value)
		{
		}

		/// <summary>
		/// All strings start empty, gha 0, ghb 1 and ghc false.
		/// </summary>
		public JPz()
		{
			ggy = "";
			k = "";
			ggz = "";
			this.r = "";
			gha = 0;
			N = "";
			d = "";
			this.e = "";
			y = "";
			W = "";
			ghb = 1;
			ghc = false;
			i = "";
			ghd = "";
			ghe = "";
		}

		public override void xC()
		{
			base.xC();
		}

		/// <summary>
		/// Fills every field from info. Each certificate is reduced to the string form of its
		/// SHA-256 digest, a missing one gives an empty string, and gha and ghe are reset.
		/// </summary>
		public void q(SBSAMLIdentityProvider.TElSAMLServiceProviderInfo info)
		{
			ggy = info.ContactPerson;
			if (info.EncryptionCertificate != null)
			{
				k = SBBufferUtils.__Global.BinaryToString(SBBufferUtils.__Global.DigestToByteArray256(info.EncryptionCertificate.GetHashSHA256()));
			}
			else
			{
				k = "";
			}
			if (info.SigningCertificate != null)
			{
				ghd = SBBufferUtils.__Global.BinaryToString(SBBufferUtils.__Global.DigestToByteArray256(info.SigningCertificate.GetHashSHA256()));
			}
			else
			{
				ghd = "";
			}
			ggz = info.EncryptionMethods;
			this.r = info.EntityID;
			gha = 0;
			N = info.NameIDFormats;
			d = info.OrganizationDisplayName;
			this.e = info.OrganizationName;
			y = info.OrganizationURL;
			W = info.OrganizationLang;
			ghb = JPl.v(info.SignatureValidationResult);
			ghc = info.Signed;
			// The metadata signer's hash is taken only when info.Signed is true and the
			// certificate exists; otherwise i is empty.
			if (info.Signed ? !(info.MetaSigningCertificate == null) : false)
			{
				i = SBBufferUtils.__Global.BinaryToString(SBBufferUtils.__Global.DigestToByteArray256(info.MetaSigningCertificate.GetHashSHA256()));
			}
			else
			{
				i = "";
			}
			ghe = "";
		}

		/// <summary>
		/// These SpecialName methods forward to the plain getters, and v to D.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public string ui()
		{
			JPz self = this;
			return self.uA();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string uB()
		{
			JPz self = this;
			return self.uV();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string uZ()
		{
			JPz self = this;
			return self.uy();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void v(int value)
		{
			JPz self = this;
			self.D(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string rJ()
		{
			JPz self = this;
			return self.uN();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string rE()
		{
			JPz self = this;
			return self.uT();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string rx()
		{
			JPz self = this;
			return self.uH();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string rk()
		{
			JPz self = this;
			return self.ud();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string ru()
		{
			JPz self = this;
			return self.uQ();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void OL(JPa handler)
		{
			// Delegate.Combine returns handler alone when J is null; adding the same handler twice
			// makes it run twice.
			J = System.Delegate.Combine(J, handler) as JPa;
		}
	}
}
