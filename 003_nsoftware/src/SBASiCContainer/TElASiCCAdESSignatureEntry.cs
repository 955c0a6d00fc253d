/*
 * Holds the settings and state for one CAdES signature entry in an ASiC container. These are the
 * signing certificate and its chain, a remote-signing callback with its parameter and on/off flag,
 * the CMS signature, an index and a validity result. Every member is a plain field-backed property
 * with no checks. Validity has no setter, so it stays asvUnknown unless code with internal access
 * assigns FValidity.
 */
using SBBaseClasses;
using SBUtils;
namespace SBASiCContainer
{
	public class TElASiCCAdESSignatureEntry : TSBDisposableBase
	{
		protected internal SBX509.TElX509Certificate FSigningCertificate;

		protected internal SBCustomCertStorage.TElCustomCertStorage FSigningCertificateChain;

		protected internal SBCMS.TSBCMSRemoteSignCallback FRemoteSignCallback;

		protected internal object FRemoteSignParam;

		protected internal bool FRemoteSign;

		protected internal SBCMS.TElCMSSignature FSignature;

		/// <summary>
		/// Not set in the constructor, so it starts at 0, the C# default for int.
		/// </summary>
		protected internal int FSignatureIdx;

		protected internal TSBASiCSignatureValidity FValidity;

		public TElASiCCAdESSignatureEntry()
		{
			this.FSigningCertificate = null;
			this.FSigningCertificateChain = null;
			this.FRemoteSignCallback = null;
			this.FRemoteSignParam = null;
			this.FRemoteSign = false;
			this.FSignature = null;
			this.FValidity = TSBASiCSignatureValidity.asvUnknown;
		}

		/// <summary>
		/// Only calls the base; the certificate, chain and signature referenced here are not
		/// released by this method.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
		}

		public SBX509.TElX509Certificate SigningCertificate
		{
			get
			{
				return this.FSigningCertificate;
			}
			set
			{
				this.FSigningCertificate = value;
			}
		}

		public SBCustomCertStorage.TElCustomCertStorage SigningCertificateChain
		{
			get
			{
				return this.FSigningCertificateChain;
			}
			set
			{
				this.FSigningCertificateChain = value;
			}
		}

		public SBCMS.TSBCMSRemoteSignCallback RemoteSignCallback
		{
			get
			{
				return this.FRemoteSignCallback;
			}
			set
			{
				this.FRemoteSignCallback = value;
			}
		}

		public object RemoteSignParam
		{
			get
			{
				return this.FRemoteSignParam;
			}
			set
			{
				this.FRemoteSignParam = value;
			}
		}

		public bool RemoteSign
		{
			get
			{
				return this.FRemoteSign;
			}
			set
			{
				this.FRemoteSign = value;
			}
		}

		public SBCMS.TElCMSSignature Signature
		{
			get
			{
				return this.FSignature;
			}
			set
			{
				this.FSignature = value;
			}
		}

		public TSBASiCSignatureValidity Validity
		{
			get
			{
				return this.FValidity;
			}
		}
	}
}
