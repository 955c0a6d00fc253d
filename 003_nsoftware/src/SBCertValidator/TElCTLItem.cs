/*
 * Holds one trust-list entry: the hash identifying a certificate, the raw attribute OID/value
 * pairs in FProps, and two values taken from them. TElCTL fills FHash and FProps, then calls
 * ExtractKnownProps, which sets KeyID and SubjectMD5Hash. The item owns FProps and any FCert and
 * frees them in Destroy.
 */
using System.Runtime.CompilerServices;
using SBASN1;
using SBASN1Tree;
using SBX509;
using SBCertValidator;
using SBConstants;
using SBCustomCertStorage;
using SBRDN;
using SBUtils;
using SBStrUtils;
using SBPKCS7Utils;
using SBBaseClasses;
using SBLists;
using SBBufferUtils;
using SBDateUtils;
using SBMessages;
using SBStreams;
namespace SBCertValidator
{
	public class TElCTLItem : TSBDisposableBase
	{
		protected internal byte[] FHash;
		/// <summary>
		/// Used here as a list of attribute OIDs with their byte values, read through get_OIDs and
		/// the indexer.
		/// </summary>
		protected internal TElRelativeDistinguishedName FProps;
		protected internal TElX509Certificate FCert;
		protected internal byte[] FKeyID;
		protected internal byte[] FSubjectMD5Hash;
		/// <summary>
		/// Resets both fields to empty first, so an attribute that is absent yields an empty array.
		/// If the same OID appears twice, the later value wins.
		/// </summary>
		protected internal void ExtractKnownProps()
		{
			FSubjectMD5Hash = SBUtils.__Global.EmptyArray();
			FKeyID = SBUtils.__Global.EmptyArray();
			int i;
			int stop;
			stop = FProps.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					if (SBBufferUtils.__Global.CompareContent(FProps.get_OIDs(i), SBConstants.__Global.SB_OID_CERT_KEY_IDENTIFIER_PROP_ID))
					{
						FKeyID = FProps[i];
					}
					else if (SBBufferUtils.__Global.CompareContent(FProps.get_OIDs(i), SBConstants.__Global.SB_OID_CERT_SUBJECT_NAME_MD5_HASH_PROP_ID))
					{
						FSubjectMD5Hash = FProps[i];
					}
					i++;
				} while (i != stop);
			}
		}

		public TElCTLItem()
		{
			FHash = SBUtils.__Global.EmptyArray();
			FCert = null;
			FProps = new TElRelativeDistinguishedName();
			FSubjectMD5Hash = SBUtils.__Global.EmptyArray();
			FKeyID = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Frees FProps unconditionally and FCert only when it was set.
		/// </summary>
		public override void Destroy()
		{
			object v;
			v = FProps;
			SBUtils.__Global.FreeAndNil(ref v);
			FProps = (TElRelativeDistinguishedName)v;
			if (SBUtils.__Global.IsAlive(FCert))
			{
				v = FCert;
				SBUtils.__Global.FreeAndNil(ref v);
				FCert = (TElX509Certificate)v;
			}
			base.Destroy();
		}

		public byte[] Hash
		{
			get
			{
				return FHash;
			}
			set
			{
				FHash = value;
			}
		}

		public TElRelativeDistinguishedName Props
		{
			get
			{
				return FProps;
			}
		}

		public TElX509Certificate Cert
		{
			get
			{
				return FCert;
			}
		}

		public byte[] KeyID
		{
			get
			{
				return FKeyID;
			}
		}

		public byte[] SubjectMD5Hash
		{
			get
			{
				return FSubjectMD5Hash;
			}
		}

	}
}
