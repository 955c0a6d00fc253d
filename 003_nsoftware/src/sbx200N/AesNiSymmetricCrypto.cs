/*
 * Routes each block-mode encrypt and decrypt hook of the built-in symmetric crypto base class ndd
 * to a matching export in the native library SBHWCrypto.dll. Every Internal* override wraps one
 * extern entry point in a new ndi delegate and passes it to the inherited method h, together with
 * the caller's input array, input offset, output array, output offset and size. The overrides
 * touch no buffers themselves and differ only in which export they bind. The nested
 * AesNiSymmetricCryptoClass is a metaclass: one shared instance reports this concrete type and
 * builds new objects through @new overloads that mirror the three constructors. The runtime loads
 * the native library only when one of its exports is first called, so a host without it fails at
 * that call, not at construction.
 */
using SBCryptoProvBuiltInSym;

namespace sbx200N
{
	/// <summary>
	/// Holds no state of its own. Every member either declares a native export, overrides one ndd
	/// hook to forward to h, or supports construction through the base constructors and the
	/// metaclass.
	/// </summary>
	internal sealed class AesNiSymmetricCrypto : ndd
	{
		/// <summary>
		/// All imports share one signature: a context pointer with its size, an integer of flags,
		/// an input pointer with its size, an output pointer, the output size passed as a pointer
		/// rather than a value, and a count. That shared shape is what lets each of them convert to
		/// ndi below. CharSet.Auto has no effect because no parameter is a string. StdCall must
		/// match the export on 32-bit x86, where a mismatch unbalances the stack; x64 ignores it.
		/// </summary>
		[System.Runtime.InteropServices.DllImportAttribute("SBHWCrypto.dll", EntryPoint = "EncryptECB8", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		protected internal static extern void EncryptEcb8Native(System.IntPtr context, int contextSize, int flags, System.IntPtr input, int inputSize, System.IntPtr output, System.IntPtr outputSize, int count);

		[System.Runtime.InteropServices.DllImportAttribute("SBHWCrypto.dll", EntryPoint = "EncryptECB16", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		protected internal static extern void EncryptEcb16Native(System.IntPtr context, int contextSize, int flags, System.IntPtr input, int inputSize, System.IntPtr output, System.IntPtr outputSize, int count);

		[System.Runtime.InteropServices.DllImportAttribute("SBHWCrypto.dll", EntryPoint = "EncryptCBC8", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		protected internal static extern void EncryptCbc8Native(System.IntPtr context, int contextSize, int flags, System.IntPtr input, int inputSize, System.IntPtr output, System.IntPtr outputSize, int count);

		[System.Runtime.InteropServices.DllImportAttribute("SBHWCrypto.dll", EntryPoint = "EncryptCBC16", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		protected internal static extern void EncryptCbc16Native(System.IntPtr context, int contextSize, int flags, System.IntPtr input, int inputSize, System.IntPtr output, System.IntPtr outputSize, int count);

		/// <summary>
		/// The CTR exports use the same signature as ECB and CBC. Only the bound entry-point name
		/// tells them apart from the managed side.
		/// </summary>
		[System.Runtime.InteropServices.DllImportAttribute("SBHWCrypto.dll", EntryPoint = "EncryptCTR8", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		protected internal static extern void EncryptCtr8Native(System.IntPtr context, int contextSize, int flags, System.IntPtr input, int inputSize, System.IntPtr output, System.IntPtr outputSize, int count);

		[System.Runtime.InteropServices.DllImportAttribute("SBHWCrypto.dll", EntryPoint = "EncryptCTR16", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		protected internal static extern void EncryptCtr16Native(System.IntPtr context, int contextSize, int flags, System.IntPtr input, int inputSize, System.IntPtr output, System.IntPtr outputSize, int count);

		[System.Runtime.InteropServices.DllImportAttribute("SBHWCrypto.dll", EntryPoint = "EncryptCFB88", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		protected internal static extern void EncryptCfb88Native(System.IntPtr context, int contextSize, int flags, System.IntPtr input, int inputSize, System.IntPtr output, System.IntPtr outputSize, int count);

		[System.Runtime.InteropServices.DllImportAttribute("SBHWCrypto.dll", EntryPoint = "EncryptCFB816", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		protected internal static extern void EncryptCfb816Native(System.IntPtr context, int contextSize, int flags, System.IntPtr input, int inputSize, System.IntPtr output, System.IntPtr outputSize, int count);

		/// <summary>
		/// GCM and CCM use the identical signature, so any tag, nonce or extra data can only travel
		/// through the context, input or output pointers; the signature offers no other parameter
		/// for them.
		/// </summary>
		[System.Runtime.InteropServices.DllImportAttribute("SBHWCrypto.dll", EntryPoint = "EncryptGCM", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		protected internal static extern void EncryptGcmNative(System.IntPtr context, int contextSize, int flags, System.IntPtr input, int inputSize, System.IntPtr output, System.IntPtr outputSize, int count);

		[System.Runtime.InteropServices.DllImportAttribute("SBHWCrypto.dll", EntryPoint = "EncryptCCM", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		protected internal static extern void EncryptCcmNative(System.IntPtr context, int contextSize, int flags, System.IntPtr input, int inputSize, System.IntPtr output, System.IntPtr outputSize, int count);

		/// <summary>
		/// Decrypt exports reuse the encrypt signature unchanged, so an encrypt delegate and a
		/// decrypt delegate are interchangeable to ndi and h. Binding the wrong one still compiles
		/// and runs the opposite direction, so each override must be kept paired with its export by
		/// name.
		/// </summary>
		[System.Runtime.InteropServices.DllImportAttribute("SBHWCrypto.dll", EntryPoint = "DecryptECB8", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		protected internal static extern void DecryptEcb8Native(System.IntPtr context, int contextSize, int flags, System.IntPtr input, int inputSize, System.IntPtr output, System.IntPtr outputSize, int count);

		[System.Runtime.InteropServices.DllImportAttribute("SBHWCrypto.dll", EntryPoint = "DecryptECB16", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		protected internal static extern void DecryptEcb16Native(System.IntPtr context, int contextSize, int flags, System.IntPtr input, int inputSize, System.IntPtr output, System.IntPtr outputSize, int count);

		[System.Runtime.InteropServices.DllImportAttribute("SBHWCrypto.dll", EntryPoint = "DecryptCBC8", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		protected internal static extern void DecryptCbc8Native(System.IntPtr context, int contextSize, int flags, System.IntPtr input, int inputSize, System.IntPtr output, System.IntPtr outputSize, int count);

		[System.Runtime.InteropServices.DllImportAttribute("SBHWCrypto.dll", EntryPoint = "DecryptCBC16", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		protected internal static extern void DecryptCbc16Native(System.IntPtr context, int contextSize, int flags, System.IntPtr input, int inputSize, System.IntPtr output, System.IntPtr outputSize, int count);

		[System.Runtime.InteropServices.DllImportAttribute("SBHWCrypto.dll", EntryPoint = "DecryptCFB88", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		protected internal static extern void DecryptCfb88Native(System.IntPtr context, int contextSize, int flags, System.IntPtr input, int inputSize, System.IntPtr output, System.IntPtr outputSize, int count);

		[System.Runtime.InteropServices.DllImportAttribute("SBHWCrypto.dll", EntryPoint = "DecryptCFB816", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		protected internal static extern void DecryptCfb816Native(System.IntPtr context, int contextSize, int flags, System.IntPtr input, int inputSize, System.IntPtr output, System.IntPtr outputSize, int count);

		[System.Runtime.InteropServices.DllImportAttribute("SBHWCrypto.dll", EntryPoint = "DecryptGCM", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		protected internal static extern void DecryptGcmNative(System.IntPtr context, int contextSize, int flags, System.IntPtr input, int inputSize, System.IntPtr output, System.IntPtr outputSize, int count);

		[System.Runtime.InteropServices.DllImportAttribute("SBHWCrypto.dll", EntryPoint = "DecryptCCM", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		protected internal static extern void DecryptCcmNative(System.IntPtr context, int contextSize, int flags, System.IntPtr input, int inputSize, System.IntPtr output, System.IntPtr outputSize, int count);

		/// <summary>
		/// Default marshalling reads the return value as a 4-byte Win32 BOOL, so the export must
		/// return a 32-bit integer. Calling this loads SBHWCrypto.dll; if the library cannot be
		/// found, it throws DllNotFoundException rather than returning false.
		/// </summary>
		[System.Runtime.InteropServices.DllImportAttribute("SBHWCrypto.dll", EntryPoint = "IsAESNISupported", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern bool IsAesNiSupported();

		/// <summary>
		/// Pattern for every override below: a fresh ndi delegate is created from the extern method
		/// group on each call, and h receives it with the caller's arguments unchanged. Because
		/// output is passed by ref, h can replace the caller's array reference as well as fill it,
		/// and that replacement reaches the original caller.
		/// </summary>
		protected internal override void InternalEncryptECB8(byte[] input, int inputIndex, ref byte[] output, int outputIndex, int size)
        {
            AesNiSymmetricCrypto self = this;
			self.h(new sbx200N.ndi(EncryptEcb8Native), input, inputIndex, ref output, outputIndex, size);
        }

		protected internal override void InternalEncryptECB16(byte[] input, int inputIndex, ref byte[] output, int outputIndex, int size)
        {
            AesNiSymmetricCrypto self = this;
			self.h(new sbx200N.ndi(EncryptEcb16Native), input, inputIndex, ref output, outputIndex, size);
        }

        protected internal override void InternalEncryptCBC8(byte[] input, int inputIndex, ref byte[] output, int outputIndex, int size)
        {
            AesNiSymmetricCrypto self = this;
			self.h(new sbx200N.ndi(EncryptCbc8Native), input, inputIndex, ref output, outputIndex, size);
        }

        protected internal override void InternalEncryptCBC16(byte[] input, int inputIndex, ref byte[] output, int outputIndex, int size)
        {
            AesNiSymmetricCrypto self = this;
			self.h(new sbx200N.ndi(EncryptCbc16Native), input, inputIndex, ref output, outputIndex, size);
        }

        /// <summary>
        /// CTR encryption binds EncryptCTR8 and, in the next override, EncryptCTR16, following the
        /// same forwarding pattern as ECB and CBC.
        /// </summary>
        protected internal override void InternalEncryptCTR8(byte[] input, int inputIndex, ref byte[] output, int outputIndex, int size)
        {
            AesNiSymmetricCrypto self = this;
			self.h(new sbx200N.ndi(EncryptCtr8Native), input, inputIndex, ref output, outputIndex, size);
        }

        protected internal override void InternalEncryptCTR16(byte[] input, int inputIndex, ref byte[] output, int outputIndex, int size)
        {
            AesNiSymmetricCrypto self = this;
			self.h(new sbx200N.ndi(EncryptCtr16Native), input, inputIndex, ref output, outputIndex, size);
        }

        protected internal override void InternalEncryptCFB88(byte[] input, int inputIndex, ref byte[] output, int outputIndex, int size)
        {
            AesNiSymmetricCrypto self = this;
			self.h(new sbx200N.ndi(EncryptCfb88Native), input, inputIndex, ref output, outputIndex, size);
        }

        protected internal override void InternalEncryptCFB816(byte[] input, int inputIndex, ref byte[] output, int outputIndex, int size)
        {
            AesNiSymmetricCrypto self = this;
			self.h(new sbx200N.ndi(EncryptCfb816Native), input, inputIndex, ref output, outputIndex, size);
        }

        /// <summary>
        /// GCM and CCM are forwarded through h exactly like the other modes; nothing in these
        /// overrides handles tags or lengths separately.
        /// </summary>
        protected internal override void InternalEncryptGCM(byte[] input, int inputIndex, ref byte[] output, int outputIndex, int size)
        {
            AesNiSymmetricCrypto self = this;
			self.h(new sbx200N.ndi(EncryptGcmNative), input, inputIndex, ref output, outputIndex, size);
        }

        protected internal override void InternalEncryptCCM(byte[] input, int inputIndex, ref byte[] output, int outputIndex, int size)
        {
            AesNiSymmetricCrypto self = this;
			self.h(new sbx200N.ndi(EncryptCcmNative), input, inputIndex, ref output, outputIndex, size);
        }

        /// <summary>
        /// Decryption overrides follow the same pattern, each bound to the Decrypt export with the
        /// same mode and suffix. That pairing is the only thing that sets one override apart from
        /// another.
        /// </summary>
        protected internal override void InternalDecryptECB8(byte[] input, int inputIndex, ref byte[] output, int outputIndex, int size)
        {
            AesNiSymmetricCrypto self = this;
			self.h(new sbx200N.ndi(DecryptEcb8Native), input, inputIndex, ref output, outputIndex, size);
        }

        protected internal override void InternalDecryptECB16(byte[] input, int inputIndex, ref byte[] output, int outputIndex, int size)
        {
            AesNiSymmetricCrypto self = this;
			self.h(new sbx200N.ndi(DecryptEcb16Native), input, inputIndex, ref output, outputIndex, size);
        }

        protected internal override void InternalDecryptCBC8(byte[] input, int inputIndex, ref byte[] output, int outputIndex, int size)
        {
            AesNiSymmetricCrypto self = this;
			self.h(new sbx200N.ndi(DecryptCbc8Native), input, inputIndex, ref output, outputIndex, size);
        }

        protected internal override void InternalDecryptCBC16(byte[] input, int inputIndex, ref byte[] output, int outputIndex, int size)
        {
            AesNiSymmetricCrypto self = this;
			self.h(new sbx200N.ndi(DecryptCbc16Native), input, inputIndex, ref output, outputIndex, size);
        }

        protected internal override void InternalDecryptCFB88(byte[] input, int inputIndex, ref byte[] output, int outputIndex, int size)
        {
            AesNiSymmetricCrypto self = this;
			self.h(new sbx200N.ndi(DecryptCfb88Native), input, inputIndex, ref output, outputIndex, size);
        }

        protected internal override void InternalDecryptCFB816(byte[] input, int inputIndex, ref byte[] output, int outputIndex, int size)
        {
            AesNiSymmetricCrypto self = this;
			self.h(new sbx200N.ndi(DecryptCfb816Native), input, inputIndex, ref output, outputIndex, size);
        }

        protected internal override void InternalDecryptGCM(byte[] input, int inputIndex, ref byte[] output, int outputIndex, int size)
        {
            AesNiSymmetricCrypto self = this;
			self.h(new sbx200N.ndi(DecryptGcmNative), input, inputIndex, ref output, outputIndex, size);
        }

        /// <summary>
        /// To add a mode, declare an extern with the shared signature, then override the matching
        /// hook so it wraps that extern in ndi and passes it to h.
        /// </summary>
        protected internal override void InternalDecryptCCM(byte[] input, int inputIndex, ref byte[] output, int outputIndex, int size)
        {
            AesNiSymmetricCrypto self = this;
			self.h(new sbx200N.ndi(DecryptCcmNative), input, inputIndex, ref output, outputIndex, size);
        }
		/// <summary>
		/// Returns the shared singleton instead of creating a new metaclass, so reference
		/// comparisons of metaclasses hold across every instance of this type.
		/// </summary>
		public override SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return AesNiSymmetricCryptoClass.Instance;
		}

		/// <summary>
		/// Passes an algorithm number and mode to the matching ndd constructor. The mode falls back
		/// to cmDefault when it is omitted.
		/// </summary>
		public AesNiSymmetricCrypto(int algorithm, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(algorithm, mode)
		{

		}

		/// <summary>
		/// Identifies the algorithm by its OID bytes instead. The array reference goes to the base
		/// constructor unchanged, so later changes to that array by the caller are visible to
		/// whatever the base keeps.
		/// </summary>
		public AesNiSymmetricCrypto(byte[] algorithmOid, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(algorithmOid, mode)
		{

		}

		/// <summary>
		/// Mode-only overload. The other two overloads require an algorithm argument, so a
		/// parameterless new AesNiSymmetricCrypto() resolves here with cmDefault.
		/// </summary>
		public AesNiSymmetricCrypto(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
		{

		}

		public sealed class AesNiSymmetricCryptoClass : ndd.TU
		{
            /// <summary>
            /// Created once during type initialization. GetInstance and the outer GetMetaClass both
            /// return this same object.
            /// </summary>
            internal static readonly AesNiSymmetricCrypto.AesNiSymmetricCryptoClass Instance = new AesNiSymmetricCrypto.AesNiSymmetricCryptoClass();

			/// <summary>
			/// Public, so further metaclass objects can exist alongside Instance; a reference
			/// comparison against Instance would fail for any of them.
			/// </summary>
			public AesNiSymmetricCryptoClass()
			{

			}
			/// <summary>
			/// Public static accessor that exposes the internal Instance field.
			/// </summary>
			public static AesNiSymmetricCrypto.AesNiSymmetricCryptoClass GetInstance()
			{
				return Instance;
			}

            /// <summary>
            /// Reports AesNiSymmetricCrypto rather than ndd, so type checks made through the
            /// metaclass see the concrete class.
            /// </summary>
            public override System.Type get_ActualType()
			{
				return typeof(AesNiSymmetricCrypto);
			}

			/// <summary>
			/// Factory counterpart of the algorithm-number constructor. The result is typed as
			/// object, so callers must cast it.
			/// </summary>
			public override System.Object @new(int algorithm, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode)
			{
				return new AesNiSymmetricCrypto(algorithm, mode);
			}

			/// <summary>
			/// Factory counterpart of the OID constructor; the byte array is forwarded as the same
			/// reference.
			/// </summary>
			public override System.Object @new(byte[] algorithmOid, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode)
			{
				return new AesNiSymmetricCrypto(algorithmOid, mode);
			}

			public override System.Object @new(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode)
			{
				return new AesNiSymmetricCrypto(mode);
			}
		}
	}
}
