/*
 * Extends an X.509 certificate with a list of validation results that the certificate owns.
 * AddResult merges a result into an existing entry with equal parameters, or appends it. The
 * lookup methods read entries by index or by time window, and RemoveResult and Destroy free the
 * entries they drop.
 */
using System;
using SBX509;
using SBCertValidator;

namespace sbx240k
{
	[SBTypes.PopulateAsyncMethods(false)]
	internal sealed class ValidatedCertificate : TElX509Certificate
	{
		/// <summary>
		/// Holds TElX509CertificateValidationResult entries. RemoveResult and Destroy free the
		/// entries they take out.
		/// </summary>
		protected internal System.Collections.ArrayList FResults;
		protected internal int GetResultCountInternal() => this.FResults.Count;
		/// <summary>
		/// Returns null for an index outside the list or for an entry of another type.
		/// </summary>
		protected internal SBCertValidator.TElX509CertificateValidationResult GetResultInternal(int index)
		{
			if (index >= 0 && index < this.FResults.Count)
				return this.FResults[index] as SBCertValidator.TElX509CertificateValidationResult;
			else
				return null;
		}
		/// <summary>
		/// The owner argument isn't used here; only the empty results list is created.
		/// </summary>
		public ValidatedCertificate(SBBaseClasses.TSBComponentBase owner) => this.FResults = new System.Collections.ArrayList();
		public ValidatedCertificate() : this(null)
		{
		}
		/// <summary>
		/// Frees every entry first, then the list itself, and only then runs the base teardown.
		/// </summary>
		public override void Destroy()
		{
			int count = this.FResults.Count;
			for (int index = 0; index < count; index++)
			{
				object result = this.FResults[index] as SBCertValidator.TElX509CertificateValidationResult;
				SBUtils.__Global.FreeAndNil(ref result);
			}
			object list = this.FResults;
			SBUtils.__Global.FreeAndNil(ref list);
			this.FResults = (System.Collections.ArrayList)list;
			base.Destroy();
		}
		/// <summary>
		/// If an entry with equal parameters exists, its Validity, Reason and LastValidatedTime are
		/// overwritten from result and -1 is returned; result is then not stored and remains the
		/// caller's. Otherwise result is appended and its new index is returned.
		/// </summary>
		public int AddResult(SBCertValidator.TElX509CertificateValidationResult result)
		{
			int count = this.FResults.Count;
			for (int index = 0; index < count; index++)
			{
				if (result.EqualParams(this.FResults[index] as SBCertValidator.TElX509CertificateValidationResult))
				{
					this.GetResult(index).Validity = result.Validity;
					this.GetResult(index).Reason = result.Reason;
					this.GetResult(index).LastValidatedTime = result.LastValidatedTime;
					return -1;
				}
			}
			return this.FResults.Add(result);
		}
		public void RemoveResult(int index)
		{
			if (index >= 0 && index < this.FResults.Count)
			{
				SBCertValidator.TElX509CertificateValidationResult result = this.FResults[index] as SBCertValidator.TElX509CertificateValidationResult;
				this.FResults.RemoveAt(index);
				object item = result;
				SBUtils.__Global.FreeAndNil(ref item);
			}
		}
		/// <summary>
		/// Returns the first entry whose LastValidatedTime is set and satisfies LastValidatedTime
		/// &lt;= moment &lt; LastValidatedTime + lifetimeMillis. For example, a lifetime of 60000
		/// accepts moments from the validation time up to, but not including, 60 seconds later.
		/// </summary>
		public SBCertValidator.TElX509CertificateValidationResult FindValidResult(System.DateTime moment, int lifetimeMillis)
		{
			int count = this.FResults.Count;
			for (int index = 0; index < count; index++)
			{
				if (!SBDateUtils.__Global.IsEmptyDateTime(this.GetResult(index).LastValidatedTime) && !(SBDateUtils.__Global.DateTimeCompare(moment, this.GetResult(index).LastValidatedTime) < 0) && SBDateUtils.__Global.DateTimeCompare(moment, SBDateUtils.__Global.DateTimeAddMillis(this.GetResult(index).LastValidatedTime, lifetimeMillis)) < 0)
				{
					return this.GetResult(index);
				}
			}
			return null;
		}
		/// <summary>
		/// Looks only at the first entry, so at least one result must exist, since GetResult(0)
		/// returns null on an empty list. It returns true when that entry is cvInvalid, was
		/// validated before moment and has bit 2 set in Reason.
		/// </summary>
		public bool IsRevokedBefore(System.DateTime moment)
		{
			return this.GetResult(0).Validity == TSBCertificateValidity.cvInvalid && SBDateUtils.__Global.DateTimeCompare(this.GetResult(0).LastValidatedTime, moment) < 0 && (this.GetResult(0).Reason & 2) != 0;
		}
		public bool IsSingleBadDataResult()
		{
			// The count test runs first, so GetResult(0) is read only when exactly one entry
			// exists.
			return this.GetResultCount() == 1 && this.GetResult(0).Validity == TSBCertificateValidity.cvInvalid && (this.GetResult(0).Reason & 1) != 0;
		}
		public SBCertValidator.TElX509CertificateValidationResult GetResult(int index)
		{
			return this.GetResultInternal(index);
		}
		public int GetResultCount()
		{
			return this.GetResultCountInternal();
		}
		public override MetaClass GetMetaClass() => ValidatedCertificateMetaClass.Instance;
		public sealed class ValidatedCertificateMetaClass : TElX509Certificate.MetaClass
		{
			internal static readonly ValidatedCertificateMetaClass Instance;
			public ValidatedCertificateMetaClass()
			{
			}
			public override Type ActualType() => typeof(ValidatedCertificate);
			static ValidatedCertificateMetaClass() => Instance = new ValidatedCertificateMetaClass();
		}
	}
}
