/*
 * Declares two empty types that carry only ai names, a SOAPSignature item and a SOAPSignatureList
 * whose items are SOAPSignature objects. SOAPSignature adds a signature type, an actor and two
 * token ids to Gi. The token ids are reachable only through the config names handled in EH, Ed and
 * d.
 */
using System.Collections;
namespace velsaNo
{
	[ai("SOAPSignatureType")]
	public class SOAPSignatureType
	{
		public SOAPSignatureType()
		{
		}
	}

	[ai("WSSEmbedCertificateMethod")]
	public class WSSEmbedCertificateMethod
	{
		public WSSEmbedCertificateMethod()
		{
		}
	}

	[aJ("SOAPSignature", 926, "")]
	public class SOAPSignature : Gi
	{
		protected internal int signatureType;
		protected internal string actor;
		protected internal string binarySecurityTokenId;
		protected internal string securityTokenReferenceId;
		/// <summary>
		/// Reports the two token id names as known, in addition to the names the base class knows.
		/// </summary>
		protected internal override bool EH(string name)
		{
			return base.EH(name) || aT.EW(name, "BinarySecurityTokenID") || aT.EW(name, "SecurityTokenReferenceID");
		}

		protected internal override string Ed(string name)
		{
			if (aT.EW(name, "BinarySecurityTokenID"))
				return aN.sd.R().xA(binarySecurityTokenId);
			if (aT.EW(name, "SecurityTokenReferenceID"))
				return aN.sd.R().xA(securityTokenReferenceId);
			return base.Ed(name);
		}

		protected internal override void d(string name, string value)
		{
			if (aT.EW(name, "BinarySecurityTokenID"))
				binarySecurityTokenId = aN.sd.R().L(value);
			else if (aT.EW(name, "SecurityTokenReferenceID"))
				securityTokenReferenceId = aN.sd.R().L(value);
			else
				base.d(name, value);
		}

		/// <summary>
		/// After the base reset, restores the same defaults the constructor sets.
		/// </summary>
		public override void xA()
		{
			base.xA();
			K = 3;
			signatureType = 0;
			actor = "";
			binarySecurityTokenId = "";
			securityTokenReferenceId = "";
		}

		public override aw xV()
		{
			return new SOAPSignature();
		}

		/// <summary>
		/// A source of another type triggers aT.c before the cast. The four fields are copied
		/// before the base copy runs.
		/// </summary>
		public override void ES(aw source)
		{
			if (!(source is SOAPSignature))
				aT.c();
			signatureType = (source as SOAPSignature).signatureType;
			actor = (source as SOAPSignature).actor;
			binarySecurityTokenId = (source as SOAPSignature).binarySecurityTokenId;
			securityTokenReferenceId = (source as SOAPSignature).securityTokenReferenceId;
			base.ES(source);
		}

		public int GetSignatureType()
		{
			return signatureType;
		}

		/// <summary>
		/// Setting the current value changes nothing. 1 sets K to 3 and 2 sets K to 1. Any other
		/// value stores 0 and leaves K as it was.
		/// </summary>
		public void SetSignatureType([ar("SOAPSignatureType")] int value)
		{
			if (signatureType == value)
				return;
			if (value == 1)
			{
				K = 3;
				signatureType = value;
			}
			else if (value == 2)
			{
				K = 1;
				signatureType = value;
			}
			else
				signatureType = 0;
		}

		public string GetActor()
		{
			return actor;
		}

		public void SetActor(string value)
		{
			actor = value;
		}

		public SOAPSignature()
		{
			K = 3;
			signatureType = 0;
			actor = "";
			binarySecurityTokenId = "";
			securityTokenReferenceId = "";
		}

		public override void xC()
		{
			base.xC();
		}

		[ar("SOAPSignatureType")]
		public int SignatureType
		{
			get
			{
				return GetSignatureType();
			}

			set
			{
				SetSignatureType(value);
			}
		}

		/// <summary>
		/// Actor has only a setter here, so reading goes through GetActor.
		/// </summary>
		public string Actor
		{
			set
			{
				SetActor(value);
			}
		}
	}

	[ad("SOAPSignatureList", "SOAPSignature")]
	public class SOAPSignatureList : Gr, IList
	{
		public override ac xy()
		{
			return new SOAPSignatureList();
		}

		public override aw xg()
		{
			return new SOAPSignature();
		}

		public SOAPSignature GetSignature(int index)
		{
			return (SOAPSignature)c(index);
		}

		public SOAPSignatureList()
		{
		}

		public override void xC()
		{
			base.xC();
		}

		/// <summary>
		/// Only another SOAPSignatureList is accepted as the source; any other type triggers aT.c
		/// first.
		/// </summary>
		public override void Ep(ac source)
		{
			if (!(source is SOAPSignatureList))
				aT.c();
			base.Ep(source);
		}
	}
}
