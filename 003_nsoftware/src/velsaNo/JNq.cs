/*
 * Runs one public-key operation of a TElPublicKeyCrypto object on a worker thread. The caller
 * builds it around the crypto object, sets the operation, the mode and any streams and counts, and
 * then starts it. Execute picks encrypt, decrypt, sign, detached sign, verify or detached verify,
 * and calls either the parameterless internal method or the stream overload. It then records the
 * verification result, Finished or the error message. Finally it reports back through the crypto
 * object's OnThreadTerminate. The nested Vq metaclass lets the threading framework create
 * instances from the type.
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
using System.IO;
using System.Windows.Forms;

namespace velsaNo
{
	internal sealed class JNq : SBThreading.TElThread
	{
		internal bool finished;

		internal SBPublicKeyCrypto.TElPublicKeyCrypto crypto;

		internal SBPublicKeyCrypto.TSBPublicKeyOperation operation;

		internal System.IO.Stream inStream;

		internal System.IO.Stream outStream;

		/// <summary>
		/// Second input for a streamed detached verification; no other operation reads it.
		/// </summary>
		internal System.IO.Stream detachedStream;

		/// <summary>
		/// Count passed with inStream to every streamed operation.
		/// </summary>
		internal int inCount;

		internal int detachedCount;

		internal SBPublicKeyCrypto.TSBPublicKeyVerificationResult verificationResult;

		/// <summary>
		/// Chooses between the parameterless Internal* calls and the overloads that take the
		/// streams and counts set on this thread.
		/// </summary>
		internal bool streamingMode;

		internal string error;

		internal void DoProgress(long total, long processed, object data, ref bool cancel)
		{
			cancel = this.Terminated;
		}

		protected override void Execute()
		{
			this.finished = false;
			// Both fields are reset so a reused thread reports only this run.
			this.error = "";
			try
			{
				if (!this.streamingMode)
				{
					if (this.operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoEncrypt)
					{
						this.crypto.InternalEncrypt();
					}
					else
					{
						if (this.operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoDecrypt)
						{
							this.crypto.InternalDecrypt();
						}
						else
						{
							if (this.operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSign)
							{
								this.crypto.InternalSign();
							}
							else
							{
								if (this.operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSignDetached)
								{
									this.crypto.InternalSignDetached();
								}
								else
								{
									if (this.operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerify)
									{
										// Only the two verify operations set verificationResult;
										// for the others it keeps its previous value.
										this.verificationResult = this.crypto.InternalVerify();
									}
									else
									{
										if (this.operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerifyDetached)
										{
											this.verificationResult = this.crypto.InternalVerifyDetached();
										}
									}
								}
							}
						}
					}
				}
				else
				{
					// Every streamed call passes inStream, outStream and inCount, except detached
					// verify. That one takes inStream and detachedStream with both counts and no
					// output stream.
					if (this.operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoEncrypt)
					{
						this.crypto.InternalEncrypt(this.inStream, this.outStream, this.inCount);
					}
					else
					{
						if (this.operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoDecrypt)
						{
							this.crypto.InternalDecrypt(this.inStream, this.outStream, this.inCount);
						}
						else
						{
							if (this.operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSign)
							{
								this.crypto.InternalSign(this.inStream, this.outStream, this.inCount);
							}
							else
							{
								if (this.operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSignDetached)
								{
									this.crypto.InternalSignDetached(this.inStream, this.outStream, this.inCount);
								}
								else
								{
									if (this.operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerify)
									{
										this.verificationResult = this.crypto.InternalVerify(this.inStream, this.outStream, this.inCount);
									}
									else
									{
										if (this.operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerifyDetached)
										{
											this.verificationResult = this.crypto.InternalVerifyDetached(this.inStream, this.detachedStream, this.inCount, this.detachedCount);
										}
									}
								}
							}
						}
					}
				}
				// Also reached when the operation matches none of the six values, in which case
				// nothing ran.
				this.finished = true;
			}
			catch (System.Exception ex)
			{
				// A true result from the default handler rethrows and skips OnThreadTerminate;
				// otherwise the message is kept for Error and finished stays false.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
				{
					throw;
				}
				this.error = ex.Message;
			}
			// Called after success and after a swallowed failure, not after a rethrow.
			this.crypto.OnThreadTerminate(this);
		}

		public JNq(bool createSuspended) : base(createSuspended)
		{
			this.crypto = null;
			this.inStream = null;
			this.outStream = null;
			this.detachedStream = null;
			this.streamingMode = false;
			this.finished = false;
			this.error = "";
		}

		/// <summary>
		/// Created suspended; the caller sets Operation, StreamingMode, the streams and the counts
		/// before starting.
		/// </summary>
		public JNq(SBPublicKeyCrypto.TElPublicKeyCrypto owner) : this(true)
		{
			this.crypto = owner;
		}

		public System.IO.Stream InStream
		{
			set { this.inStream = value; }
		}

		public System.IO.Stream OutStream
		{
			set { this.outStream = value; }
		}

		public System.IO.Stream DetachedStream
		{
			set { this.detachedStream = value; }
		}

		public int InCount
		{
			set { this.inCount = value; }
		}

		public int DetachedCount
		{
			set { this.detachedCount = value; }
		}

		public SBPublicKeyCrypto.TSBPublicKeyOperation Operation
		{
			set { this.operation = value; }
		}

		public SBPublicKeyCrypto.TSBPublicKeyVerificationResult VerificationResult
		{
			get { return this.verificationResult; }
		}

		public bool StreamingMode
		{
			set { this.streamingMode = value; }
		}

		public string Error
		{
			get { return this.error; }
		}

		public bool Finished
		{
			get { return this.finished; }
		}

		public override SBThreading.TElThread.MetaClass GetMetaClass()
		{
			return JNq.Vq.Instance;
		}

		public sealed class Vq : SBThreading.TElThread.MetaClass
		{
			internal static readonly JNq.Vq Instance;

			public Vq()
			{
			}

			public override System.Type get_ActualType()
			{
				return typeof(JNq);
			}

			static Vq()
			{
				JNq.Vq.Instance = new JNq.Vq();
			}

			public override object @new(bool createSuspended)
			{
				return new JNq(createSuspended);
			}
		}
	}
}
