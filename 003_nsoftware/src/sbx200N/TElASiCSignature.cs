/*
 * Captures the details of one ASiC container signature in a reusable object, and keeps a list type
 * that holds such objects. U first resets every field through K and then fills the signature kind,
 * the contents, the signature file name and the distinct names of the signed files. x, y and B
 * each call U first and then add CAdES signer identifiers, XAdES key info or timestamp serial and
 * time. The validity integers keep their K defaults until another object writes them; nHO's XAdES
 * validation writes q, ett, l and etu. Hk copies another instance field by field, and nHW creates
 * and returns items of this type.
 */
#pragma warning restore 1591

using System;
using SBUtils;
namespace sbx200N
{
	[sz("ASiCSignature", 8195, "")]
	public class nHK : fA
	{
		/// <summary>
		/// Signature kind code: 1 signature, 2 timestamp, 3 generic, and 0 for any other type; e()
		/// returns it unchanged.
		/// </summary>
		public int o;
		public byte[] etp;
		public string k;
		/// <summary>
		/// Distinct names of the files a signature covers. The constructor creates it before
		/// calling K, because K clears it. B() joins it into one string.
		/// </summary>
		public SBStringList.TElStringList b;
		public string etq;
		public byte[] i;
		public byte[] etr;
		/// <summary>
		/// Time taken from a timestamp's TSPInfo. Until then it keeps the fc.S() value set by K;
		/// m() returns it through fc.L.
		/// </summary>
		public System.DateTime M;
		/// <summary>
		/// K defaults for the integers: ets 1, q 3, ett 0, etu 0; l starts empty.
		/// </summary>
		public int ets;
		public int q;
		public int ett;
		public string l;
		public int etu;

		/// <summary>
		/// Calling K first lets an instance be reused without keeping values from an earlier
		/// signature. Names come from the manifest when there is one; otherwise fileName alone is
		/// added, and only if it is not empty.
		/// </summary>
		public void U(SBASiCContainer.TElASiCSignature signature, string fileName)
		{
			nHK self = this;
			self.K();
			switch ((int)signature.SignatureType)
			{
				case (int)SBPKCS7Utils.TSBPKCS7SignatureType.stSignature:
				{
					o = 1;
					break;
				}
				case (int)SBPKCS7Utils.TSBPKCS7SignatureType.stTimestamp:
				{
					o = 2;
					break;
				}
				case (int)SBPKCS7Utils.TSBPKCS7SignatureType.stGeneric:
				{
					o = 3;
					break;
				}
				default:
				{
					o = 0;
					break;
				}
			}
			etp = SBUtils.__Global.CloneArray(signature.Contents);
			k = signature.FileName;
			if (signature.Manifest != null)
			{
				int count = signature.Manifest.ReferenceCount;
				for (int index = 0; index < count; index++)
				{
					// References without an entry are skipped, and the IndexOf check keeps
					// duplicates out, so two references to "a.xml" add it once.
					if ((signature.Manifest[index].Entry != null) && (this.b.IndexOf(signature.Manifest[index].Entry.FileName) < 0))
						this.b.Add(signature.Manifest[index].Entry.FileName);
				}
			}
			else if ((!SBStrUtils.__Global.StringIsEmpty(fileName)) && (this.b.IndexOf(fileName) < 0))
				this.b.Add(fileName);
		}

		/// <summary>
		/// Signer identifiers are filled only when the entry has both a CMS signature and a signer;
		/// otherwise they keep the empty values from K.
		/// </summary>
		public void x(SBASiCContainer.TElASiCCAdESSignature signature, SBASiCContainer.TElASiCCAdESSignatureEntry entry, string fileName)
		{
			nHK self = this;
			self.U((SBASiCContainer.TElASiCSignature)(signature), fileName);
			if ((entry.Signature != null) && (entry.Signature.Signer != null))
			{
				etq = entry.Signature.Signer.Issuer.SaveToDNString();
				this.i = SBUtils.__Global.CloneArray(entry.Signature.Signer.SerialNumber);
				etr = SBUtils.__Global.CloneArray(entry.Signature.Signer.SubjectKeyIdentifier);
			}
		}

		/// <summary>
		/// Adds the XAdES references' file names to those U collected, again without duplicates,
		/// then reads issuer and serial or SKI from the signature's X509 key info.
		/// </summary>
		public void y(SBASiCContainer.TElASiCXAdESSignature signature, SBASiCContainer.TElASiCXAdESSignatureEntry entry, string fileName)
		{
			nHK self = this;
			self.U((SBASiCContainer.TElASiCSignature)(signature), fileName);
			int count = entry.ReferenceCount;
			for (int index = 0; index < count; index++)
			{
				if ((entry[index].Entry != null) && (this.b.IndexOf(entry[index].Entry.FileName) < 0))
					this.b.Add(entry[index].Entry.FileName);
			}
			if (((entry.Verifier != null) && (entry.Verifier.Signature != null)) && (entry.Verifier.Signature.KeyInfo != null))
			{
				count = entry.Verifier.Signature.KeyInfo.Count;
				for (int index = 0; index < count; index++)
				{
					if (entry.Verifier.Signature.KeyInfo[index] is SBXMLSec.TElXMLKeyInfoX509Data)
					{
						SBXMLSec.TElXMLKeyInfoX509Data x509Data = entry.Verifier.Signature.KeyInfo[index] as SBXMLSec.TElXMLKeyInfoX509Data;
						if (x509Data.IssuerSerialCount > 0)
						{
							etq = x509Data[0].SaveToDNString();
							this.i = SBUtils.__Global.CloneArray(x509Data.get_SerialNumbers(0));
						}
						if (x509Data.SKICount > 0)
							etr = SBUtils.__Global.CloneArray(x509Data.get_SKIs(0));
						// Only the first X509Data element is used, even when it carries neither an
						// issuer serial nor an SKI.
						break;
					}
				}
			}
		}

		/// <summary>
		/// For a timestamp, the field that holds the signer serial elsewhere holds the TSPInfo
		/// serial instead, and M holds the timestamp time.
		/// </summary>
		public void B(SBASiCContainer.TElASiCTimestamp timestamp, string fileName)
		{
			nHK self = this;
			self.U((SBASiCContainer.TElASiCSignature)(timestamp), fileName);
			if (timestamp.TSPInfo != null)
			{
				this.i = SBUtils.__Global.CloneArray(timestamp.TSPInfo.SerialNumber);
				M = timestamp.TSPInfo.Time;
			}
		}

		public override fA Mk()
		{
			return new nHK();
		}

		/// <summary>
		/// Copies every field from the source; b is refilled through Assign, so this object keeps
		/// its own list instance.
		/// </summary>
		public override void Hk(fA source)
		{
			if (!(source is nHK))
				fc.n();
			o = ((source as nHK)).o;
			etp = SBUtils.__Global.CloneArray(((source as nHK)).etp);
			k = ((source as nHK)).k;
			this.b.Assign(((source as nHK)).b);
			etq = ((source as nHK)).etq;
			this.i = SBUtils.__Global.CloneArray(((source as nHK)).i);
			etr = SBUtils.__Global.CloneArray(((source as nHK)).etr);
			M = ((source as nHK)).M;
			ets = ((source as nHK)).ets;
			this.l = ((source as nHK)).l;
			q = ((source as nHK)).q;
			ett = ((source as nHK)).ett;
			etu = ((source as nHK)).etu;
		}

		public int e()
		{
			switch (o)
			{
				case 1:
				{
					return 1;
				}
				case 2:
				{
					return 2;
				}
				case 3:
				{
					return 3;
				}
				default:
				{
					return 0;
				}
			}
		}

		public byte[] f()
		{
			return etp;
		}

		public string G()
		{
			return k;
		}

		/// <summary>
		/// Joins the names with ";", for example ["a.txt", "b.xml"] gives "a.txt;b.xml"; an empty
		/// list gives "".
		/// </summary>
		public string B()
		{
			string result;
			if (this.b.Count > 0)
			{
				result = this.b[0];
				int count = this.b.Count;
				for (int index = 1; index < count; index++)
					result = result + ";" + this.b[index];
			}
			else
				result = "";
			return result;
		}

		public string D()
		{
			return etq;
		}

		public byte[] h()
		{
			return this.i;
		}

		public byte[] x()
		{
			return etr;
		}

		public string m()
		{
			return fc.L(M);
		}

		public int t()
		{
			return ett;
		}

		public int R()
		{
			return q;
		}

		public int Q()
		{
			return ets;
		}

		public string U()
		{
			return this.l;
		}

		public int w()
		{
			return etu;
		}

		/// <summary>
		/// b must exist before K runs, since K calls Clear on it.
		/// </summary>
		public nHK()
		{
			nHK self = this;
			this.b = new SBStringList.TElStringList();
			self.K();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string p()
		{
			nHK self = this;
			return self.D();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public byte[] fe()
		{
			nHK self = this;
			return self.h();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public byte[] ff()
		{
			nHK self = this;
			return self.x();
		}

		/// <summary>
		/// The three attributed properties read etu, ets and q through w(), Q() and R().
		/// </summary>
		[fO("QualifiedStatus")]
		public int C
		{
			get
			{
				nHK self = this;
				return self.w();
			}
		}

		[fO("SignatureValidity")]
		public int E
		{
			get
			{
				nHK self = this;
				return self.Q();
			}
		}

		[fO("ChainValidity")]
		public int ChainValidity
		{
			get
			{
				nHK self = this;
				return self.R();
			}
		}

		/// <summary>
		/// Passes the name list to fc.Q before base.MP runs.
		/// </summary>
		public override void MP()
		{
			object list = this.b;
			fc.Q(ref list);
			this.b = (SBStringList.TElStringList)(list);
			base.MP();
		}

		/// <summary>
		/// Resets the object to its empty state; both the constructor and U depend on it.
		/// </summary>
		public void K()
		{
			o = 0;
			etp = SBUtils.__Global.EmptyArray();
			k = "";
			this.b.Clear();
			etq = "";
			this.i = SBUtils.__Global.EmptyArray();
			etr = SBUtils.__Global.EmptyArray();
			M = fc.S();
			ets = 1;
			this.l = "";
			q = 3;
			ett = 0;
			etu = 0;
		}
	}

	/// <summary>
	/// Represents a list of ASiCSignature objects.
	/// </summary>
	[fn("ASiCSignatureList", "ASiCSignature")]
	public class nHW : fr, System.Collections.IList
	{
		/// <summary>
		/// List factory: MX creates nHK items and e(index) casts the item at that index back to
		/// nHK.
		/// </summary>
		public override fr Mo()
		{
			return new nHW();
		}

		public override fA MX()
		{
			return new nHK();
		}

		public nHK e(int index)
		{
			nHW self = this;
			return (nHK)(self.p(index));
		}

		public nHW()
		{
		}

		public override void MP()
		{
			base.MP();
		}

		/// <summary>
		/// Sources that are not nHW go to fc.n() before base.Ho copies.
		/// </summary>
		public override void Ho(fr source)
		{
			if (!(source is nHW))
				fc.n();
			base.Ho(source);
		}
	}
}
