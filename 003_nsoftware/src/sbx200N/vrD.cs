/*
 * Generates a key for a TElPublicKeyMaterial on a worker thread. The caller sets bits and, for
 * DSA, qBits through pu and pY, starts the thread, and afterwards reads success from A() and any
 * error text from K(). Execute reports back to the key material through OnThreadTerminate unless
 * the exception handler rethrows.
 */
using System;

using SBArrayUtils;
using SBConstants;
using SBStrUtils;
using SBUtils;

namespace sbx200N
{
	internal sealed class vrD : SBThreading.TElThread
	{
		internal bool succeeded;
		internal int bits;
		internal int qBits;
		internal SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial;
		internal string errorMessage;
		internal void HandleProgress(long total, long processed, object data, ref bool cancel)
		{
			vrD self = this; cancel = self.Terminated;
		}
		
		protected override void Execute()
		{
			this.succeeded = false;
			try
			{
				// The two-size DSA call is used only when the material is DSA and qBits is
				// non-zero. Any other material, or DSA with qBits 0, gets the single-size call;
				// DSA with bits 2048 and qBits 0, for example, takes the else branch.
				if ((this.keyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial) && (qBits != 0))
					(this.keyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).InternalGenerate(bits, qBits);
				else
					this.keyMaterial.InternalGenerate(bits);
				this.succeeded = true;
			}
			catch (System.Exception ex)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, "")) 
					throw;
				this.errorMessage = ex.Message;
			}
			this.keyMaterial.OnThreadTerminate(this);
		}
		
		public vrD(bool createSuspended) : base(createSuspended)
		{
			this.succeeded = false;
			bits = 0;
			qBits = 0;
			this.errorMessage = "";
			this.keyMaterial = null;
		}
		
		/// <summary>
		/// Created suspended through this(true), so pu and pY can run before the thread starts.
		/// </summary>
		public vrD(SBPublicKeyCrypto.TElPublicKeyMaterial material) : this(true)
		{
			this.keyMaterial = material;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool A()
		{
			return this.succeeded;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void pu(int value)
		{
			bits = value;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void pY(int value)
		{
			qBits = value;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string K()
		{
			return this.errorMessage;
		}
		

		public override MetaClass GetMetaClass()
		{
			return vrD.XX.Instance;
		}
	    
		public sealed  class XX : SBThreading.TElThread.MetaClass
		{
			internal static readonly vrD.XX Instance;
			
			public XX() {}

			public override System.Type get_ActualType()
			{
				return typeof(vrD);
			}
			
			static XX()
			{
				Instance = new vrD.XX();
			}
			
			public override System.Object @new(bool createSuspended)
			{
				return new vrD(createSuspended);
			}
		}
	}
}
