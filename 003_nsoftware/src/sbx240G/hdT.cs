/*
 * Wraps a TElOCSPResponse in f and exposes it as string and number values: responder identity,
 * production time, signature algorithm, response count and raw bytes. epk keeps a name for the
 * response, set to the file name when loading from a file, and C overrides the algorithm name. The
 * three loading constructors fill f through hhq, and Ft passes f to YF.Y before the base teardown.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SBUtils;
using sbms = sbx240G.hhS;
using SBOCSPClient;
namespace sbx240G
{
	[Yq("OCSPResponse", 264, "")]
	public class hdT : Yb
	{
		protected internal TElOCSPResponse f;
		protected internal string epk;
		protected internal string C;
		override public Yb Fa()
		{
			return new hdT();
		}
		/// <summary>
		/// Copies the source's response into f through Assign and takes its epk.
		/// </summary>
		override public void Rt(Yb source)
		{
			if (!(source is hdT))
			{
				YF.i();
			}
			f.Assign(((hdT)source).f);
			epk = ((hdT)source).epk;
		}
		/// <summary>
		/// SaveBasic runs twice. The first call, with a null buffer and size 0, leaves the needed
		/// length in size. The second writes into the buffer YF.S returned for that size, and the
		/// final YF.S call uses the size the second call reports.
		/// </summary>
		public byte[] bJ()
		{
			int size = 0;
			byte[] buffer = null;
			f.SaveBasic(ref buffer, 0, ref size);
			buffer = YF.S(buffer, size);
			f.SaveBasic(ref buffer, 0, ref size);
			return YF.S(buffer, size);
		}
		public int bz()
		{
			return f.ResponseCount;
		}
		/// <summary>
		/// Prefers the responder name. If the name has no entries, returns "SHA1KeyHash:" plus
		/// BinaryToString of a non-empty key hash, and otherwise an empty string.
		/// </summary>
		public string IK()
		{
			if (f.ResponderID.Name.Count > 0)
			{
				return sbms.A(f.ResponderID.Name);
			}
			else
			{
				if (f.ResponderID.SHA1KeyHash != null && f.ResponderID.SHA1KeyHash.Length > 0)
				{
					return "SHA1KeyHash:" + SBBufferUtils.__Global.BinaryToString(f.ResponderID.SHA1KeyHash, 0, f.ResponderID.SHA1KeyHash.Length);
				}
				else
				{
					return "";
				}
			}
		}
		public string IR()
		{
			return f.ResponderID.Name.SaveToDNString();
		}
		public string IF()
		{
			return YF.X(f.ProducedAt);
		}
		public void Y(string value)
		{
			f.ProducedAt = YF.g(value);
		}
		/// <summary>
		/// A null or empty C falls back to the name sbms.AB gives for f.SignatureAlgorithm. Only
		/// the parameterless constructor sets C to empty; the loading ones leave it null, hence the
		/// null check.
		/// </summary>
		public string Ib()
		{
			string name = C;
			if (name != null)
			{
				if (name.Length > 0)
				{
					return C;
				}
			}
			return sbms.AB(f.SignatureAlgorithm);
		}
		public void A(string value)
		{
			C = value;
		}
		public string II()
		{
			return epk;
		}
		public void W(string value)
		{
			epk = value;
		}
		/// <summary>
		/// Returns 0 when f is null, otherwise sbms.Ac of f.Source; Ip forwards here.
		/// </summary>
		public int IE()
		{
			if (f != null)
			{
				return sbms.Ac(f.Source);
			}
			else
			{
				return 0;
			}
		}
		public string IO()
		{
			return C;
		}
		public hdT()
		{
			f = new TElOCSPResponse();
			C = "";
		}
		[Yw("", true)]
		public hdT(byte[] data, int offset, int count)
		{
			f = new TElOCSPResponse();
			hhq.X(f, data, offset, count);
		}
		/// <summary>
		/// Also records fileName in epk, which II and IG return.
		/// </summary>
		[Yw("", true)]
		public hdT(string fileName)
		{
			f = new TElOCSPResponse();
			hhq.Q(f, fileName);
			epk = fileName;
		}
		[Yw("", true)]
		public hdT(System.IO.Stream stream)
		{
			f = new TElOCSPResponse();
			hhq.X(f, stream);
			epk = this.IG();
		}
		override public void Ft()
		{
			object item = f;
			YF.Y(ref item);
			f = (TElOCSPResponse)item;
			base.Ft();
		}
		[Yr(false)]
		public TElOCSPResponse aa_
		{
			get
			{
				return f;
			}
		}
		[System.Runtime.CompilerServices.SpecialName]
		public string IG()
		{
			return II();
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int Ip()
		{
			return IE();
		}
	}
}
