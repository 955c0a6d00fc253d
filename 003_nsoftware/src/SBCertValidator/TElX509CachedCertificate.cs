/*
 * Extends an X509 certificate with a list of stored validation results, so earlier validation
 * outcomes can be looked up again. Results are added or merged through AddValidationResult, read
 * through the ValidationResults indexer, and matched against a moment in time by
 * FindResultByValidityMoment. IsRevoked and IsPermanentlyInvalid judge the certificate only from
 * the first stored result. The list owns its results: RemoveValidationResult and Destroy free
 * them, so callers must not keep using a result after it is removed.
 */
using System;
namespace SBCertValidator
{
    using SBTypes;
    [PopulateAsyncMethods(false)]
	public class TElX509CachedCertificate: SBX509.TElX509Certificate
	{
		/// <summary>
		/// Holds TElX509CertificateValidationResult objects in insertion order; index 0 is the one
		/// the revocation and permanent-invalidity checks read.
		/// </summary>
		protected internal SBLists.ArrayList FValidationResults;
		
		protected internal int GetValidationResultCount()
		{
			int Result;
			Result = FValidationResults.Count;
			return Result;
		}
		
		/// <summary>
		/// Returns null for any index outside 0..Count-1 rather than throwing, so the indexer does
		/// the same.
		/// </summary>
		protected internal TElX509CertificateValidationResult GetValidationResult(int Index)
		{
			TElX509CertificateValidationResult Result;
			if (Index >= 0 && Index < FValidationResults.Count)
				Result = FValidationResults[Index] as TElX509CertificateValidationResult;
			else
				Result = null;
			return Result;
		}
		
		public TElX509CachedCertificate(SBBaseClasses.TSBComponentBase AOwner) : base()
		{
			FValidationResults = new SBLists.ArrayList();
		}
		
		public TElX509CachedCertificate() : this(null)
		{
		}
		
		/// <summary>
		/// Frees every stored result first, then the list itself, then the base certificate.
		/// </summary>
		public override void Destroy()
		{
			TElX509CertificateValidationResult item;
			int i;
			object o;
			for (i = 0; i <= FValidationResults.Count - 1; i++)
			{
				item = FValidationResults[i] as TElX509CertificateValidationResult;
				o = item;
				SBUtils.__Global.FreeAndNil(ref o);
				item = (TElX509CertificateValidationResult) o;
			}
			o = FValidationResults;
			SBUtils.__Global.FreeAndNil(ref o);
			FValidationResults = (SBLists.ArrayList) o;
			base.Destroy();
		}
		
		/// <summary>
		/// When a stored result has equal parameters, only its Validity, Reason and
		/// LastValidatedTime are overwritten, Res itself is not stored, and -1 is returned.
		/// Otherwise Res is appended and its new index is returned.
		/// </summary>
		public int AddValidationResult(TElX509CertificateValidationResult Res)
		{
			int Result;
			int i;
			Result = -1;
			for (i = 0; i <= FValidationResults.Count - 1; i++)
			{
				if (Res.EqualParams(FValidationResults[i] as TElX509CertificateValidationResult))
				{
					this[i].Validity = Res.Validity;
					this[i].Reason = Res.Reason;
					this[i].LastValidatedTime = Res.LastValidatedTime;
					return Result;
				}
			}
			Result = FValidationResults.Add(Res);
			return Result;
		}
		
		/// <summary>
		/// Out-of-range indexes are ignored; a valid one is unlinked from the list before the
		/// result object is freed.
		/// </summary>
		public void RemoveValidationResult(int Index)
		{
			TElX509CertificateValidationResult f;
			object o;
			if (Index >= 0 && Index < FValidationResults.Count)
			{
				f = FValidationResults[Index] as TElX509CertificateValidationResult;
				FValidationResults.RemoveAt(Index);
				o = f;
				SBUtils.__Global.FreeAndNil(ref o);
				f = (TElX509CertificateValidationResult) o;
			}
		}
		
		/// <summary>
		/// Picks the first result whose window [LastValidatedTime, LastValidatedTime +
		/// CacheValidityTime ms) contains ValidityMoment; results with an empty time never match.
		/// Example: validated at 10:00:00 with 60000 ms matches 10:00:00 up to but not including
		/// 10:01:00.
		/// </summary>
		public TElX509CertificateValidationResult FindResultByValidityMoment(System.DateTime ValidityMoment, int CacheValidityTime)
		{
			int i;
			TElX509CertificateValidationResult Result = default(TElX509CertificateValidationResult);
			Result = null;
			for (i = 0; i <= FValidationResults.Count - 1; i++)
			{
				if ((!SBDateUtils.__Global.IsEmptyDateTime(this[i].LastValidatedTime)) && SBDateUtils.__Global.DateTimeCompare(ValidityMoment, this[i].LastValidatedTime) >= 0 && SBDateUtils.__Global.DateTimeCompare(ValidityMoment, SBDateUtils.__Global.DateTimeAddMillis(this[i].LastValidatedTime, CacheValidityTime)) < 0)
				{
					Result = this[i];
					break;
				}
			}
			return Result;
		}
		
		/// <summary>
		/// Needs at least one stored result, since the indexer returns null on an empty list. True
		/// only when result 0 is invalid, was validated strictly before ValidityMoment, and has bit
		/// 2 set in Reason.
		/// </summary>
		public bool IsRevoked(System.DateTime ValidityMoment)
		{
			bool Result;
			Result = (this[0].Validity == SBX509.TSBCertificateValidity.cvInvalid && SBDateUtils.__Global.DateTimeCompare(this[0].LastValidatedTime, ValidityMoment) < 0 && (this[0].Reason & 2) != 0);
			return Result;
		}
		
		/// <summary>
		/// True only when exactly one result is stored, it is invalid, and its Reason has bit 1 or
		/// bit 16 set.
		/// </summary>
		public bool IsPermanentlyInvalid()
		{
			bool Result;
			Result = (ValidationResultCount == 1 && this[0].Validity == SBX509.TSBCertificateValidity.cvInvalid && ((this[0].Reason & 1) != 0 || (this[0].Reason & 16) != 0));
			return Result;
		}
		
		[System.Runtime.CompilerServices.IndexerName("ValidationResults")]
		public TElX509CertificateValidationResult this[int Index]
		{
			get
			{
				return this.GetValidationResult(Index);
			}
		}
		public int ValidationResultCount
		{
			get
			{
				return this.GetValidationResultCount();
			}
		}
		
		public override SBX509.TElX509Certificate.MetaClass GetMetaClass()
		{
			return TElX509CachedCertificate.MetaClass.Instance;
		}
		/// <summary>
		/// Singleton factory that lets metaclass-based code create this subclass in place of a
		/// plain certificate.
		/// </summary>
		public new class MetaClass: SBX509.TElX509Certificate.MetaClass
		{
			protected internal MetaClass() : base()
			{
			}
			
			public static readonly MetaClass Instance;
			static MetaClass()
			{
				Instance = new TElX509CachedCertificate.MetaClass();
			}
			
			public override Type ActualType()
			{
				Type Result = default(Type);
				Result = typeof(SBCertValidator.TElX509CachedCertificate);
				return Result;
			}
			
			public object CreateWithOwner(SBBaseClasses.TSBComponentBase AOwner)
			{
				object Result;
				Result = new TElX509CachedCertificate(AOwner);
				return Result;
			}
			
			public object Create()
			{
				object Result;
				Result = new TElX509CachedCertificate();
				return Result;
			}
		}
	}
}
