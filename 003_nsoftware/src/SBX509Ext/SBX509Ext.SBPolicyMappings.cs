using System;
using SBUtils;
using SBBufferUtils;
namespace SBX509Ext
{
	/// <summary>
    /// A policy mapping extension.
    /// </summary>
    public class TElPolicyMapping : System.IDisposable, SBBaseClasses.IElDisposalTarget
	{
		#pragma warning disable 1591

		protected internal byte[] FIssuerDomainPolicy;
		protected internal byte[] FSubjectDomainPolicy;
		

		/// <summary>
		/// Stores a copy of the buffer, so later changes to the caller's array do not alter the
		/// mapping.
		/// </summary>
		protected internal void SetIssuerDomainPolicy(byte[] V)
		{
			FIssuerDomainPolicy = SBBufferUtils.__Global.CloneArray(V);
		}

		protected internal void SetSubjectDomainPolicy(byte[] V)
		{
			FSubjectDomainPolicy = SBBufferUtils.__Global.CloneArray(V);
		}
		
		protected internal SBBaseClasses.TElDisposalHelper FDisposalHelper;
		#pragma warning restore 1591
		
		public TElPolicyMapping() : base()
		{
			FDisposalHelper = new SBBaseClasses.TElDisposalHelper();

		}

		/// <summary>
        /// Releases the data held by the object.
        /// </summary>
        public virtual void Destroy()
		{
			// Both policy buffers are released together; after this the properties should not be
			// relied on.
			SBUtils.__Global.ReleaseArrays(ref FIssuerDomainPolicy, ref FSubjectDomainPolicy);
			
		}

		public void Dispose()
		{
			FDisposalHelper.DisposeOfMe(this, true);
		}
		
		/// <summary>
        /// The content of the IssuerDomainPolicy element.
        /// </summary>
        public byte[] IssuerDomainPolicy
		{
			get
			{
				// Returns the stored array itself, so writing into it changes the mapping without
				// going through the setter.
				return FIssuerDomainPolicy;
			}
			set
			{
				this.SetIssuerDomainPolicy(value);
			}
		}

		/// <summary>
        /// The content of the SubjectDomainPolicy element.
        /// </summary>
        public byte[] SubjectDomainPolicy
		{
			get
			{
				return FSubjectDomainPolicy;
			}
			set
			{
				this.SetSubjectDomainPolicy(value);
			}
		}

	}
}
