/*
 * Keeps certificate entries (hdI items) in a typed list and searches it three ways: for a
 * certificate's issuer, for an identical certificate, or for the certificate named by a PKCS#7
 * issuer record. Fx and Fs give the YE base a fresh list and a fresh item. Q casts the base's
 * items to hdI, and Rx checks that the source is an hdJ before the base copy. Each search walks
 * indices 0 to Count-1 in order and returns the first hit, or -1.
 */
using System.Collections;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using sbms = sbx240G.hhS;
using SBX509;
using SBUtils;
namespace sbx240G
{
	[YG("CertificateList", "Certificate")]
	public class hdJ : YE, IList
	{
		override public YE Fx()
		{
			return new hdJ();
		}
		override public Yb Fs()
		{
			return new hdI();
		}
		public hdI Q(int index)
		{
			return (hdI)base.Q(index);
		}
		/// <summary>
		/// Returns the index of the first entry that meets three tests: IsIssuerCertificate accepts
		/// it as the issuer of certificate, it is not the certificate itself, and it passes
		/// ValidateWithCA when validate is set. Returns -1 if none does. A self-signed certificate
		/// gets -1 at once, except when validate is set and its own Validate fails; then the list
		/// is still searched.
		/// </summary>
		public int h(SBX509.TElX509Certificate certificate, bool strictMatch, bool validate)
		{
			int result = -1;
			if (certificate == null)
			{
				return result;
			}
			if (certificate.SelfSigned && (validate ? certificate.Validate() : true))
			{
				return result;
			}
			int last = this.get_Count() - 1;
			int index = 0;
			// last is raised to Count so the do-while stops after index Count-1. For example,
			// Count 3 visits 0, 1 and 2, while an empty list gives last -1, skips the loop and
			// returns -1.
			if (index <= last)
			{
				last++;
				do
				{
					hdI item = Q(index);
					if (item != null && item.Xy() != null && SBCustomCertStorage.__Global.IsIssuerCertificate(certificate, item.Xy(), strictMatch))
					{
						// SameCertificate excludes the certificate itself, so a copy of it in the
						// list is never reported as its own issuer.
						if ((!(certificate.SameCertificate(item.Xy()))) && (validate ? certificate.ValidateWithCA(item.Xy()) : true))
						{
							result = index;
							break;
						}
					}
					index++;
				}
				while (index != last);
			}
			return result;
		}
		/// <summary>
		/// Returns the first index whose certificate SameCertificate matches, or -1 for a null
		/// argument or no match.
		/// </summary>
		public int c(SBX509.TElX509Certificate certificate)
		{
			int result = -1;
			if (certificate == null)
			{
				return result;
			}
			int last = this.get_Count() - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (certificate.SameCertificate(Q(index).Xy()))
					{
						result = index;
						break;
					}
					index++;
				}
				while (index != last);
			}
			return result;
		}
		public hdJ()
		{
		}
		override public void Ft()
		{
			base.Ft();
		}
		override public void Rx(YE source)
		{
			if (!(source is hdJ))
			{
				YF.i();
			}
			base.Rx(source);
		}
		/// <summary>
		/// issuer.IssuerType picks the match rule: issuer name plus serial number for
		/// itIssuerAndSerialNumber, otherwise the subject key identifier.
		/// </summary>
		public int T(SBPKCS7Utils.TElPKCS7Issuer issuer)
		{
			int result = -1;
			int last = this.get_Count() - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					SBX509.TElX509Certificate certificate = Q(index).Xy();
					if (issuer.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerialNumber)
					{
						if (SBRDN.__Global.CompareRDN(issuer.Issuer, certificate.IssuerRDN))
						{
							if (SBBufferUtils.__Global.CompareContent(certificate.SerialNumber, issuer.SerialNumber))
							{
								result = index;
								break;
							}
						}
					}
					else
					{
						// Only certificates whose Extensions.Included mask has the bit of value 2
						// set are compared by SubjectKeyIdentifier; the others are skipped.
						if ((certificate.Extensions.Included & 2) == 2)
						{
							if (SBBufferUtils.__Global.CompareContent(issuer.SubjectKeyIdentifier, certificate.Extensions.SubjectKeyIdentifier.KeyIdentifier))
							{
								result = index;
								break;
							}
						}
					}
					index++;
				}
				while (index != last);
			}
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public hdI B(int index)
		{
			return Q(index);
		}
	}
}
