using System;
using SBConstants;
using SBUtils;
using SBTypes;
using SBLists;
using SBBaseClasses;
using SBRDN;

namespace SBX509
{
	/// <summary>
	/// Represents a set of X.509 certificates, ordered from the certificate of the subject to the certificate of the root CA.
	/// </summary>
	[PopulateAsyncMethods(true)]
	public class TElX509CertificateChain : TSBControlBase
	{
		#region Auxiliary Declarations
		/// <summary>
		/// Holds the chain's own clones. Index 0 is the subject certificate and each following
		/// entry is expected to be its issuer.
		/// </summary>
		protected internal ArrayList FCertificates;
	
		protected internal int GetCount()
		{
			int result = FCertificates.Count;
			return result;
		}

		/// <summary>
		/// The chain stores a clone and owns it, so the caller keeps ownership of the certificate
		/// it passed in. FChain links the clone back to this chain.
		/// </summary>
		protected internal void DoAdd(TElX509Certificate Certificate)
		{
			TElX509Certificate Cloned;
			Cloned = new TElX509Certificate(null);
			Certificate.Clone(Cloned, true);
			Cloned.FChain = this;
			FCertificates.Add(Cloned);
		}

		/// <summary>
		/// An empty chain is never complete. Only the last certificate is checked for being
		/// self-signed; the links are not re-checked here.
		/// </summary>
		protected internal bool GetComplete()
		{
			bool result = false;

			result = (Count > 0) && (this[Count - 1].SelfSigned);
			return result;
		}
		#endregion

		#region Constructors and Destructors
		/// <summary>
		/// Creates a TElX509CertificateChain instance.
		/// </summary>

		public TElX509CertificateChain(TSBComponentBase AOwner) : base()
		{
			FCertificates = new ArrayList();
		}

		public TElX509CertificateChain(): this(null)
		{
		}

		/// <summary>
		/// Releases allocated resources.
		/// </summary>
		public override void Destroy()
		{
			object Item;
			// Each certificate is freed from the end and removed before the list itself is freed,
			// so the list never holds a freed entry.
			while (FCertificates.Count > 0)
			{
				Item = FCertificates[FCertificates.Count - 1] as TElX509Certificate;
				SBUtils.__Global.FreeAndNil(ref Item);
				FCertificates.RemoveAt(FCertificates.Count - 1);
			}
			Item = FCertificates;
			SBUtils.__Global.FreeAndNil(ref Item);
			FCertificates = (ArrayList)Item;
			base.Destroy();
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Adds a certificate to the chain.
		/// </summary>
		/// <param name="Certificate"> The certificate to add. Must not be nil. </param>
		public bool Add(TElX509Certificate Certificate)
		{
			TElX509Certificate K;
			bool result = false;
			if (!Convert.ToBoolean(SBUtils.__Global.IsAlive(Certificate)))
				return result;
			if (FCertificates.Count > 0)
			{
				K = (FCertificates[FCertificates.Count - 1] as TElX509Certificate);
				result = SBRDN.__Global.CompareRDN(K.IssuerRDN, Certificate.SubjectRDN);
				if (!(result))
					return result;
			}
			DoAdd(Certificate);
			result = true;
			return result;
		}
		
		/// <summary>
		/// When Force is true, both the liveness check and the link check are skipped, and the
		/// certificate is always appended.
		/// </summary>
		public bool Add(TElX509Certificate Certificate, bool Force)
		{
			TElX509Certificate K;
			bool result = false;

			if (!Force)
			{
				if (!Convert.ToBoolean(SBUtils.__Global.IsAlive(Certificate)))
					return result;
				if (FCertificates.Count > 0)
				{
					K = (FCertificates[FCertificates.Count - 1] as TElX509Certificate);
					result = SBRDN.__Global.CompareRDN(K.IssuerRDN, Certificate.SubjectRDN);
					if (!(result))
						return result;
				}
			}
			DoAdd(Certificate);
			result = true;
			return result;
		}

		/// <summary>
		/// Validates the certificate chain using the dates and signatures.
		/// </summary>
		/// <param name="Reason"> Contains the reason of certificate chain invalidity, if any. </param>
		/// <param name="ValidityMoment"> Determines a UTC date and time to use to validate certificates' dates. Pass an empty date to use current time instead. </param>
		public TSBCertificateValidity Validate(ref int Reason, DateTime ValidityMoment)
		{
			TSBCertificateValidity result = Validate(ref Reason, false, ValidityMoment);
			return result;
		}

		/// <summary>
		/// Validates the certificate chain using the dates and signatures.
		/// </summary>
		/// <param name="Reason"> Contains the reason of certificate chain invalidity, if any. </param>
		/// <param name="CheckCACertDates"> Determines if dates in issuer certs should be checked against ValidityMoment. </param>
		/// <param name="ValidityMoment"> Determines a UTC date and time to use to validate certificates' dates. Pass an empty date to use current time instead. </param>
		public TSBCertificateValidity Validate(ref int Reason, bool CheckCACertDates,
			DateTime ValidityMoment)
		{
			int I;
			int cnt;
			TElX509Certificate Cert;
			TElX509Certificate IssCert;
			DateTime ValidityMomentUtc;
			TSBCertificateValidity result = TSBCertificateValidity.cvOk;

			// Reason starts with bit 32 set. Bit 32 is cleared once a date failure, a signature
			// check or a self-signed last certificate decides the result. It stays set only for an
			// empty chain, or for a single certificate that is not self-signed; both of these
			// return cvOk.
			Reason = 32;
			ValidityMomentUtc = ValidityMoment;
			if (SBDateUtils.__Global.IsEmptyDateTime(ValidityMoment))
				ValidityMomentUtc = SBDateUtils.__Global.DateTimeUtcNow();
			cnt = FCertificates.Count - 1;
			I = 0;
			if (I <= cnt)
			{
				do
				{
					Cert = (FCertificates[I] as TElX509Certificate);
					// Dates are checked only for the subject certificate, unless CheckCACertDates
					// is true. Bit 4 means not yet valid and bit 8 means expired; both can be set
					// together.
					if (CheckCACertDates || (I == 0))
					{
						if (SBDateUtils.__Global.DateTimeAfter(Cert.ValidFrom, ValidityMomentUtc))
						{
							Reason = Reason | 4;
							result = TSBCertificateValidity.cvInvalid;
						}
						if (SBDateUtils.__Global.DateTimeBefore(Cert.ValidTo, ValidityMomentUtc))
						{
							Reason = Reason | 8;
							result = TSBCertificateValidity.cvInvalid;
						}
					}
					// A date failure returns before any signature check, so bit 16 is never set
					// together with bit 4 or 8.
					if (result == TSBCertificateValidity.cvInvalid)
					{
						Reason = Reason & ~32;
						return result;
					}
					if (I < (FCertificates.Count - 1))
					{
						// Each certificate is verified against the next one in the list. The first
						// failure sets bit 16 and stops the loop.
						IssCert = (FCertificates[I + 1] as TElX509Certificate);
						if (Cert.ValidateWithCA(IssCert))
						{
							Reason = Reason & ~16;
							Reason = Reason & ~32;
							result = TSBCertificateValidity.cvOk;
						}
						else
						{
							Reason = Reason | 16;
							Reason = Reason & ~32;
							result = TSBCertificateValidity.cvInvalid;
							return result;
						}
					}
					else
					{
						// A last certificate that is not self-signed leaves the result from the
						// previous link. For example, leaf, intermediate and a self-signed root
						// that all pass give cvSelfSigned with Reason 0.
						if (Cert.SelfSigned)
						{
							if (result != TSBCertificateValidity.cvInvalid)
								result = TSBCertificateValidity.cvSelfSigned;

							Reason = Reason & ~32;
							// The self-signed certificate's own signature is checked. A failure
							// turns the result into cvInvalid and sets bit 16.
							if (!(Cert.Validate()))
							{
								result = TSBCertificateValidity.cvInvalid;
								Reason = Reason | 16;
							}
						}
					}
					I++;
				} while (I <= cnt);
			}

			return result;
		}

		/// <summary>
		/// Provides access to individual certificates in the chain.
		/// </summary>
		/// <param name="Index"> the index of the desired certificate in the certificate chain. </param>

		public TElX509Certificate GetCertificate(int Index) {
			// An Index outside 0..Count-1 makes ArrayList throw ArgumentOutOfRangeException.
			TElX509Certificate result = null;
			result = (FCertificates[Index] as TElX509Certificate);
			return result;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Provides access to individual certificates in the chain.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Certificates")]
		public TElX509Certificate this[int Index]
		{
			get { return GetCertificate(Index); }
		}

		/// <summary>
		/// Returns True, if the chain is complete, i.e. contains the self-signed certificate as the last one.
		/// </summary>
		public bool Complete
		{
			get { return GetComplete(); }
		}

		/// <summary>
		/// Contains the number of certificates in the chain.
		/// </summary>
		public int Count
		{
			get { return GetCount(); }
		}
		#endregion
	}
}
