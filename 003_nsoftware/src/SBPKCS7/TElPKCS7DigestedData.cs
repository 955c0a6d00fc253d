/*
 * Holds the parts of a PKCS#7 digested-data structure: a version number, the digest algorithm and
 * its parameters, the content and the digest, all but the version as byte arrays. Each array
 * property stores what SBBufferUtils CloneArray returns for the assigned value, and the getters
 * hand back the stored field. Nothing here checks the values or computes a digest.
 */
using System;
using SBPKCS7;
using SBConstants;
using SBUtils;
using SBBufferUtils;
using SBASN1Tree;
using SBASN1;
using SBCustomCertStorage;
using SBMIME;
using SBRandom;
using SBX509;
using SBRSA;
using SBDSA;
using SBMath;

namespace SBPKCS7
{
	public class TElPKCS7DigestedData : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Any int is accepted; nothing here limits the version's range.
		/// </summary>
		internal int FVersion;
		internal byte[] FDigestAlgorithm;
		internal byte[] FDigestAlgorithmParams;
		internal byte[] FContent;
		internal byte[] FDigest;

		/// <summary>
		/// The public DigestAlgorithm setter calls this; the other three Set methods below work the
		/// same way for their own fields.
		/// </summary>
		internal void SetDigestAlgorithm(byte[] V)
		{
			FDigestAlgorithm = SBBufferUtils.__Global.CloneArray( V );
		}
		
		internal void SetDigestAlgorithmParams(byte[] V)
		{
			FDigestAlgorithmParams = SBBufferUtils.__Global.CloneArray( V );
		}
		
		internal void SetContent(byte[] V)
		{
			FContent = SBBufferUtils.__Global.CloneArray( V );
		}
		
		internal void SetDigest(byte[] V)
		{
			FDigest = SBBufferUtils.__Global.CloneArray( V );
		}
		
		/// <summary>
		/// Releases all four byte-array fields before handing off to base.Destroy; FVersion is left
		/// as it was.
		/// </summary>
		public override void  Destroy()
		{
			SBUtils.__Global.ReleaseArrays( ref FDigestAlgorithm,  ref FDigestAlgorithmParams,  ref FContent,  ref FDigest);
			base.Destroy();
		}

	// property DigestAlgorithm
		public byte[] DigestAlgorithm
		{
			get
			{
				// Returns the stored field itself, so a caller that changes the returned array
				// changes this object's value too.
				return FDigestAlgorithm;
			}
			set
			{
				SetDigestAlgorithm(value);
			}
		}

	// property DigestAlgorithmParams
		public byte[] DigestAlgorithmParams
		{
			get
			{
				return FDigestAlgorithmParams;
			}
			set
			{
				SetDigestAlgorithmParams(value);
			}
		}

	// property Content
		public byte[] Content
		{
			get
			{
				return FContent;
			}
			set
			{
				SetContent(value);
			}
		}

	// property Digest
		public byte[] Digest
		{
			get
			{
				return FDigest;
			}
			set
			{
				SetDigest(value);
			}
		}

	// property Version
		public int Version
		{
			get
			{
				return FVersion;
			}
			set
			{
				FVersion = value;
			}
		}

		/// <summary>
		/// The constructor sets nothing, so the arrays start as null and Version starts at zero
		/// until a property is assigned.
		/// </summary>
		public TElPKCS7DigestedData()
		{
		}
	}
}
