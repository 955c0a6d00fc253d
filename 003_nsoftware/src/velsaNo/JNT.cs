/*
 * Generates public-key material on a worker thread. A JNT is built around a key material object
 * and is created suspended, so the caller can set KeySize, and KeySizeQ for DSA, before starting
 * it. Execute then calls the material's InternalGenerate and records the outcome: success in
 * Finished, or the exception message in Error. It then reports back through the material's
 * OnThreadTerminate. The nested VT metaclass lets the threading framework create instances from
 * the type.
 */
using sb240N;
using sb47F;
using sb47d;
using sb487;
using sbx240M;
using sbx480;
using sbx492;
using sbx493;
using sbx85E;
using sbx9a7;
using sbxAAA;
using sbxAD3;
using sbxADD;
using sbxAFD;
using sbxAFF;
using sbxAd9;
using sbxB18;
using sbxB35;
using sbxB38;
using sbxB4C;
using sbxB9F;
using sbxC82;
using sbxCB9;
using sbxCBB;
using sbxD92;
using sbxE3A;
using sbxE9C;
using sbxE9E;
using sbxEE5;
using sbxF11;
using sbxF9A;
using sbxFEB;
using sbxIAA;
using sbxIC7;
using sbxICD;
using sbxIF3;
using sbxIF5;
using sbxIF6;
using sbxIF9;
using sbxIFB;
using sbxIFD;
using sbxIFE;
using sbxIFG;
using sbxIFH;
using sbxIFI;
using sbxII5;
using sbxII6;
using sbxJB9;
using sbxJD1;
using sbxJDE;
using syspublickeycrypto;
using sysrandom;
using sysutils;
using sysx493;
using sysx494;
using sysx496;
using sysx497;
using sysx4B8;
using sysx4FE;
using sysx526;
using sysx53D;
using sysx54B;
using sysx56D;
using sysx578;
using sysx581;
using sysx59C;
using sysx5A9;
using sysx5DC;
using sysx664;
using sysxAAA;
using sysxAB3;
using sysxACA;
using sysxACB;
using sysxACE;
using sysxAD8;
using sysxAE9;
using sysxB1A;
using sysxB1C;
using sysxB37;
using sysxB39;
using sysxB49;
using sysxB4B;
using sysxB92;
using sysxB95;
using sysxBA8;
using sysxC15;
using sysxD3B;
using sysxD3D;
using sysxD40;
using sysxD48;
using sysxE12;
using sysxE85;
using sysxECC;
using sysxED7;
using sysxEEE;
using sysxF22;
using sysxF27;
using sysxF43;
using sysxF54;
using sysxF67;
using sysxF6F;
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace velsaNo
{
	internal sealed class JNT : SBThreading.TElThread
	{
		internal bool finished;

		internal int keySize;

		/// <summary>
		/// Second size, used only with DSA key material; zero means the single-size
		/// InternalGenerate overload runs even for DSA.
		/// </summary>
		internal int keySizeQ;

		internal SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial;

		internal string error;

		/// <summary>
		/// Sets cancel from Terminated, so an operation that reports through this callback stops
		/// once termination of the thread has been requested.
		/// </summary>
		internal void DoProgress(long total, long processed, object data, ref bool cancel)
		{
			cancel = this.Terminated;
		}

		protected override void Execute()
		{
			// Cleared first so Finished reads false while generation runs and after a failure.
			this.finished = false;
			try
			{
				// Both conditions must hold. For example, KeySize 2048 with KeySizeQ 256 on DSA
				// material takes the two-size path, while KeySizeQ 0 falls through to the
				// one-argument overload.
				if ((this.keyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial && this.keySizeQ != 0))
				{
					((SBPublicKeyCrypto.TElDSAKeyMaterial)this.keyMaterial).InternalGenerate(this.keySize, this.keySizeQ);
				}
				else
				{
					this.keyMaterial.InternalGenerate(this.keySize);
				}
				this.finished = true;
			}
			catch (System.Exception ex)
			{
				// When the default handler returns true, the exception is rethrown and
				// OnThreadTerminate below is skipped; otherwise the message is kept for Error and
				// finished stays false.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
				{
					throw;
				}
				this.error = ex.Message;
			}
			// Runs after success and after a swallowed failure, so the owning material can read
			// Finished and Error.
			this.keyMaterial.OnThreadTerminate(this);
		}

		public JNT(bool createSuspended) : base(createSuspended)
		{
			this.finished = false;
			this.keySize = 0;
			this.keySizeQ = 0;
			this.error = "";
			this.keyMaterial = null;
		}

		/// <summary>
		/// Chains to the suspended constructor so KeySize and KeySizeQ can be set before the thread
		/// starts.
		/// </summary>
		public JNT(SBPublicKeyCrypto.TElPublicKeyMaterial material) : this(true)
		{
			this.keyMaterial = material;
		}

		public bool Finished
		{
			get { return this.finished; }
		}

		public int KeySize
		{
			set { this.keySize = value; }
		}

		public int KeySizeQ
		{
			set { this.keySizeQ = value; }
		}

		public string Error
		{
			get { return this.error; }
		}

		public override SBThreading.TElThread.MetaClass GetMetaClass()
		{
			return JNT.VT.Instance;
		}

		public sealed class VT : SBThreading.TElThread.MetaClass
		{
			internal static readonly JNT.VT Instance;

			public VT()
			{
			}

			public override System.Type get_ActualType()
			{
				return typeof(JNT);
			}

			static VT()
			{
				JNT.VT.Instance = new JNT.VT();
			}

			/// <summary>
			/// Factory used through the metaclass; it takes the bool constructor, which leaves
			/// keyMaterial null until it is assigned.
			/// </summary>
			public override object @new(bool createSuspended)
			{
				return new JNT(createSuspended);
			}
		}
	}
}
