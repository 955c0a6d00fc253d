using System;
using System.Security.Cryptography;
using System.Text;

namespace ibe160C
{
    /// <summary>
    /// Overrides Af's key parameter, XML and algorithm-name members. It keeps separate fields for
    /// an ECDSA key and an EdDSA pair, and the curve id decides which set each call uses.
    /// </summary>
    internal sealed class Al : Af
    {
        /// <summary>
        /// Maps an OID to a curve id by testing it with Pb.fq against ib, F, ie, P and ij in that
        /// order, giving 0 to 4. Any other OID, hy included, yields -1, and b maps -1 back to -1.
        /// </summary>
        public static int S(string oid)
        {
            if (Pb.fq(oid, ib))
            {
                return 0;
            }
            if (Pb.fq(oid, F))
            {
                return 1;
            }
            if (Pb.fq(oid, ie))
            {
                return 2;
            }
            if (Pb.fq(oid, P))
            {
                return 3;
            }
            if (Pb.fq(oid, ij))
            {
                return 4;
            }
            return -1;
        }

        /// <summary>
        /// Inverse of S: turns a curve id back into the OID field that S maps to it. Ids outside 0
        /// to 4 reach the final return.
        /// </summary>
        public static string N(int curveId)
        {
            if (curveId == 0)
            {
                return ib;
            }
            if (curveId == 1)
            {
                return F;
            }
            if (curveId == 2)
            {
                return ie;
            }
            if (curveId == 3)
            {
                return P;
            }
            if (curveId == 4)
            {
                return ij;
            }
            return "";
        }

        /// <summary>
        /// Byte size per curve id: 32, 48 and 66 for the ECDSA ids 0 to 2, and 32 and 57 for the
        /// EdDSA ids 3 and 4. The same size fixes each field of a CNG key blob, each half that
        /// DerToRaw builds, and the r part that VerifySoftware cuts from a raw signature. Unknown
        /// ids give -1.
        /// </summary>
        public static int b(int curveId)
        {
            if (curveId == 0)
            {
                return 32;
            }
            if (curveId == 1)
            {
                return 48;
            }
            if (curveId == 2)
            {
                return 66;
            }
            if (curveId == 3)
            {
                return 32;
            }
            if (curveId == 4)
            {
                return 57;
            }
            return -1;
        }

        /// <summary>
        /// Splits a point written as tag byte 4 followed by x and y into the caller's x and y
        /// arrays, which must already be long enough. One leading zero byte is skipped before the
        /// tag is read, and any other tag, such as a compressed point, throws. For a 65-byte point
        /// with no leading zero, length is (65 - 1) / 2 = 32, so x gets bytes 1 to 32 and y gets
        /// bytes 33 to 64.
        /// </summary>
        public static void U(byte[] point, ref byte[] x, ref byte[] y)
        {
            int offset = 0;
            if (point[0] == 0)
            {
                offset = offset + 1;
            }
            if (point[offset] == 4)
            {
                int length = (point.Length - 1) / 2;
                Array.Copy(point, offset + 1, x, 0, length);
                Array.Copy(point, offset + 1 + length, y, 0, length);
                return;
            }
            throw new PA("Unsupported compressed point.");
        }

        public Al()
        {
            this.curve = 0;
            this.useCng = true;
        }

        /// <summary>
        /// Chooses the backend for ECDSA key generation, signing and verification. f and V throw
        /// while this is true, so EdDSA callers must pass false first.
        /// </summary>
        public void l(bool value)
        {
            this.useCng = value;
        }

        /// <summary>
        /// True keeps signatures as r followed by s. False makes SignCng and SignSoftware
        /// DER-encode them, and it also changes how SignSoftware prepares the hash value.
        /// </summary>
        public void i(bool value)
        {
            this.rawSignature = value;
        }

        public void m(int value)
        {
            this.curve = value;
        }

        /// <summary>
        /// When true, W and k hand their input straight to f and V on EdDSA curves, and f and V
        /// pick the AE calls that take the true flag.
        /// </summary>
        public void H(bool value)
        {
            this.edPreHashed = value;
        }

        /// <summary>
        /// Returns the current key. EdDSA ids 3 and 4 are handled entirely by j. For ECDSA ids a
        /// key is created only while publicX is null, through CNG or through GenerateKey, and later
        /// calls reuse it. The result carries the curve id and both coordinates, and it carries the
        /// private scalar only when includePrivate is true.
        /// </summary>
        public override Av I(bool includePrivate)
        {
            if (this.curve != 3 && (this.curve != 4))
            {
                if (this.publicX == null)
                {
                    if (this.useCng)
                    {
                        GenerateCngKey();
                    }
                    else
                    {
                        // The software path fills a fresh object through GenerateKey and copies
                        // out its coordinates, scalar and curve data. GenerateCngKey instead sets
                        // the coordinate and scalar fields itself through q.
                        Av generated = new Av();
                        generated.F = this.curve;
                        GenerateKey(generated);
                        publicX = generated.o;
                        publicY = generated.j;
                        privateKey = generated.p;
                        curveParameters = generated.I;
                    }
                }
                Av parameters = new Av();
                parameters.F = this.curve;
                parameters.o = this.publicX;
                parameters.j = this.publicY;
                if (includePrivate)
                {
                    parameters.p = this.privateKey;
                }
                return parameters;
            }
            Av result = j(includePrivate);
            return result;
        }

        /// <summary>
        /// Loads a key. EdDSA ids go to r. For ECDSA, o and j must both be non-null and must not
        /// give 0 from new EA(1, ...).m(), or the call throws. Arrays are copied into new ones, so
        /// later edits to the caller's arrays do not reach this object. When p is null, the private
        /// scalar held before is left in place.
        /// </summary>
        public override void Y(Av parameters)
        {
            if (parameters.F == 3 || parameters.F == 4)
            {
                r(parameters);
                return;
            }
            if (parameters.o == null || new EA(1, parameters.o).m() == 0 || parameters.j == null || new EA(1, parameters.j).m() == 0)
            {
                throw new CryptographicException("Specified ECC parameters are invalid.");
            }
            this.publicX = new byte[parameters.o.Length];
            System.Array.Copy(parameters.o, 0, this.publicX, 0, this.publicX.Length);
            this.publicY = new byte[parameters.j.Length];
            System.Array.Copy(parameters.j, 0, this.publicY, 0, this.publicY.Length);
            if (parameters.p != null)
            {
                this.privateKey = new byte[parameters.p.Length];
                System.Array.Copy(parameters.p, 0, this.privateKey, 0, this.privateKey.Length);
            }
            this.curve = parameters.F;
            this.curveParameters = parameters.I;
        }

        /// <summary>
        /// Returns the EdDSA key and fills in whatever is missing. With only a private key, the
        /// public key comes from AE.b. With neither, a new pair of 32 or 57 bytes is filled by AE.b
        /// or AE.S according to the curve. A pair already held is returned unchanged, and other
        /// curve ids throw.
        /// </summary>
        public Av j(bool includePrivate)
        {
            bool isEd25519 = 3 == this.curve;
            if (this.curve != 3 && (this.curve != 4))
            {
                throw new CryptographicException("Invalid Curve.");
            }

            if (this.edPublicKey == null && this.edPrivateKey != null)
            {
                this.edPublicKey = AE.b(this.edPrivateKey);
            }
            else
            {
                if (this.edPublicKey == null && this.edPrivateKey == null)
                {
                    if (isEd25519)
                    {
                        this.edPublicKey = new byte[32];
                        this.edPrivateKey = new byte[32];
                        AE.b(this.edPublicKey, this.edPrivateKey);
                    }
                    else
                    {
                        this.edPublicKey = new byte[57];
                        this.edPrivateKey = new byte[57];
                        AE.S(this.edPublicKey, this.edPrivateKey);
                    }
                }
            }
            Av parameters = new Av();
            parameters.F = this.curve;
            parameters.B = this.edPublicKey;
            if (includePrivate)
                parameters.E = this.edPrivateKey;
            return parameters;
        }

        /// <summary>
        /// Loads an EdDSA pair once AE.O accepts it under the validateKey setting, storing the
        /// arrays as given rather than copies. A missing public key is derived from the private
        /// one. The curve id then follows from the public key length: 32 bytes gives 3, and any
        /// other length gives 4.
        /// </summary>
        public void r(Av parameters)
        {
            if (false == AE.O(parameters.B, parameters.E, validateKey))
            {
                throw new CryptographicException("Specified EdDSA parameters are invalid.");
            }

            this.edPrivateKey = parameters.E;
            this.edPublicKey = parameters.B;
            if (this.edPrivateKey != null && this.edPublicKey == null)
            {
                this.edPublicKey = AE.b(this.edPrivateKey);
            }

            this.curve = this.edPublicKey.Length == 32 ? 3 : 4;
        }

        /// <summary>
        /// Signs whole data. EdDSA signs it directly through f, while ECDSA hashes it with vh and
        /// signs the digest through W, so W's format rules apply.
        /// </summary>
        public byte[] d(byte[] data)
        {
            if (this.IsEdDsa())
            {
                return this.f(data);
            }

            HashAlgorithm hashAlgorithm = new vh();
            return W(hashAlgorithm.ComputeHash(data));
        }

        /// <summary>
        /// Counterpart of d. EdDSA checks the data directly through V, while ECDSA hashes it with
        /// vh and checks the digest with k, so signing must have used the same vh.
        /// </summary>
        public bool t(byte[] data, byte[] signature)
        {
            if (this.IsEdDsa())
            {
                return V(data, signature);
            }

            HashAlgorithm hashAlgorithm = new vh();
            return k(hashAlgorithm.ComputeHash(data), signature);
        }

        /// <summary>
        /// Signs a digest. With edPreHashed set on an EdDSA curve, the input goes to f. Otherwise
        /// the ECDSA checks run in order (hash, both coordinates, private scalar), and useCng picks
        /// SignCng or SignSoftware.
        /// </summary>
        public byte[] W(byte[] hash)
        {
            if (this.edPreHashed && this.IsEdDsa())
            {
                return this.f(hash);
            }
            if (hash == null)
            {
                throw new ArgumentNullException("rgbHash");
            }
            if (this.publicX == null || this.publicY == null)
            {
                throw new CryptographicException("ECC parameters not set.");
            }
            if (this.privateKey == null)
            {
                throw new CryptographicException("Cannot sign without a private key.");
            }
            if (useCng)
            {
                return SignCng(hash);
            }
            return SignSoftware(hash);
        }

        /// <summary>
        /// Verifies a digest. It routes like W but needs no private scalar. Bad arguments or a
        /// missing key throw, while a signature that does not match returns false.
        /// </summary>
        public bool k(byte[] hash, byte[] signature)
        {
            if (this.edPreHashed && this.IsEdDsa())
            {
                return V(hash, signature);
            }
            if (hash == null)
            {
                throw new ArgumentNullException("rgbHash");
            }
            if (signature == null)
            {
                throw new ArgumentNullException("rgbSignature");
            }
            if (this.publicX == null || this.publicY == null)
            {
                throw new CryptographicException("ECC parameters not set.");
            }
            if (useCng)
            {
                return VerifyCng(hash, signature);
            }
            return VerifySoftware(hash, signature);
        }

        /// <summary>
        /// Reads a key blob made of 8 header bytes followed by equal-sized fields: x, y and, when
        /// blob[3] is even, the private scalar. An even blob[3] with 104 bytes gives (104 - 8) / 3
        /// = 32 bytes per field. An odd blob[3] with 72 bytes gives (72 - 8) / 2 = 32. Field sizes
        /// under 32 throw, and with an odd blob[3] privateKey keeps its old value.
        /// </summary>
        public void q(byte[] blob)
        {
            int parts = ((blob[3] % 2 == 0) ? 3 : 2);
            int length = (blob.Length - 8) / parts;
            if (length < 32)
            {
                throw new PA("Invalid CNGKey");
            }
            this.publicX = new byte[length];
            this.publicY = new byte[length];
            int sourceIndex = 8;
            Array.Copy(blob, sourceIndex, this.publicX, 0, this.publicX.Length);
            sourceIndex += length;
            Array.Copy(blob, sourceIndex, this.publicY, 0, this.publicY.Length);
            if (parts == 3)
            {
                this.privateKey = new byte[length];
                sourceIndex += length;
                Array.Copy(blob, sourceIndex, this.privateKey, 0, this.privateKey.Length);
            }
        }

        /// <summary>
        /// Builds the blob for NCryptImportKey. It writes EC, then S for signing or K for key
        /// exchange, then a digit for curve and content (odd for public, even for private), then
        /// the size from b through Pb.fa. After that come x, y and, if requested, the secret, each
        /// passed through Av.w at that size. Only ids 0 to 2 are accepted; others throw with code
        /// 702.
        /// </summary>
        private byte[] BuildKeyBlob(byte[] x, byte[] y, byte[] secret, bool includePrivate, bool keyExchange)
        {
            KI blob = new KI();
            blob.hg("EC");
            blob.hg(keyExchange ? 'K' : 'S');
            int size = b(this.curve);
            if (this.curve == 0)
            {
                blob.hg(includePrivate ? "2" : "1");
            }
            else if (this.curve == 1)
            {
                blob.hg(includePrivate ? "4" : "3");
            }
            else
            {
                if (this.curve != 2)
                {
                    throw new PA(702, "Not supported curve.");
                }
                blob.hg(includePrivate ? "6" : "5");
            }
            blob.hg(Pb.fa(size, 4));
            blob.hg(Av.w(x, size));
            blob.hg(Av.w(y, size));
            if (includePrivate)
            {
                blob.hg(Av.w(secret, size));
            }
            return blob.K();
        }

        /// <summary>
        /// Maps ids 0 to 2 to the CNG ECDSA algorithm names for P-256, P-384 and P-521.
        /// GenerateCngKey passes the result to NCryptCreatePersistedKey.
        /// </summary>
        private string GetCngAlgorithm()
        {
            if (this.curve == 0)
            {
                return CurveP256;
            }
            if (this.curve == 1)
            {
                return CurveP384;
            }
            if (this.curve == 2)
            {
                return CurveP521;
            }
            return "";
        }

        /// <summary>
        /// Opens the software key storage provider only while the handle is still zero, so an open
        /// handle is reused. Callers own the handle and release it with FreeHandle.
        /// </summary>
        private void OpenProvider(ref System.IntPtr provider)
        {
            uint status = 0u;
            if (!provider.Equals(default(System.IntPtr)))
            {
                return;
            }
            status = Al.NCryptOpenStorageProvider(out provider, KeyStorageProvider, 0);
            if (0u != status)
            {
                this.CheckStatus(status);
            }
        }

        /// <summary>
        /// Turns a non-zero NCrypt status into a PA exception. Three known statuses get fixed
        /// messages, with two sharing the buffer message, and any other value is reported in
        /// hexadecimal. Status 0 returns without effect.
        /// </summary>
        private void CheckStatus(uint status)
        {
            if (0u == status)
            {
                return;
            }
            if (status == 2148073510u)
            {
                throw new PA("Inner Error: The supplied handle is invalid.");
            }
            if (status == 2148073512u || status == 2148073513u)
            {
                throw new PA("Inner Error: The buffer supplied to a function was too small.");
            }
            if (status == 2148073511u)
            {
                throw new PA("Inner Error: The parameter is incorrect.");
            }
            throw new PA("Inner Error: 0x" + System.Convert.ToString(status, 16));
        }

        /// <summary>
        /// Imports the held key as a private signing blob and signs in two calls. The first
        /// NCryptSignHash call passes no buffer and only reports the length needed; the second
        /// fills a buffer of that length. Handles are freed in finally even when CheckStatus
        /// throws.
        /// </summary>
        private byte[] SignCng(byte[] hash)
        {
            byte[] signature = null;
            System.IntPtr provider = System.IntPtr.Zero;
            System.IntPtr key = System.IntPtr.Zero;
            ImportCngKey(this.publicX, this.publicY, this.privateKey, true, false, ref key, ref provider);
            uint status = 0u;
            int length = 0;
            try
            {
                status = Al.NCryptSignHash(key, default(System.IntPtr), hash, hash.Length, null, 0, out length, 0);
                if (0u != status)
                {
                    CheckStatus(status);
                }
                signature = new byte[length];
                status = Al.NCryptSignHash(key, default(System.IntPtr), hash, hash.Length, signature, signature.Length, out length, 0);
                if (0u != status)
                {
                    CheckStatus(status);
                }
                // CNG yields r and s concatenated, so DER conversion happens only when raw output
                // is off.
                if (!this.rawSignature)
                {
                    signature = RawToDer(signature);
                }
            }
            finally
            {
                FreeHandle(ref provider);
                FreeHandle(ref key);
            }
            return signature;
        }

        /// <summary>
        /// Converts a DER signature to r followed by s first, because that is the form
        /// NCryptVerifySignature takes; DerToRaw returns non-DER input unchanged. Only the public
        /// blob is imported. Any non-zero status, errors included, returns false instead of
        /// throwing.
        /// </summary>
        private bool VerifyCng(byte[] hash, byte[] signature)
        {
            signature = DerToRaw(signature, this.curve);
            System.IntPtr provider = System.IntPtr.Zero;
            System.IntPtr key = System.IntPtr.Zero;
            try
            {
                ImportCngKey(this.publicX, this.publicY, this.privateKey, false, false, ref key, ref provider);
                uint status = Al.NCryptVerifySignature(key, default(System.IntPtr), hash, hash.Length, signature, signature.Length, 0);
                return 0u == status;
            }
            finally
            {
                FreeHandle(ref provider);
                FreeHandle(ref key);
            }
        }

        /// <summary>
        /// Creates an unnamed CNG key for the current curve, sets its export policy, finalizes it,
        /// then exports it as a private blob and parses that with q into publicX, publicY and
        /// privateKey. The property has to be set before NCryptFinalizeKey, because CNG fixes key
        /// properties at finalization and the export depends on that policy.
        /// </summary>
        private void GenerateCngKey()
        {
            uint status = 0u;
            System.IntPtr provider = System.IntPtr.Zero;
            System.IntPtr key = System.IntPtr.Zero;
            try
            {
                this.OpenProvider(ref provider);
                status = Al.NCryptCreatePersistedKey(provider, out key, this.GetCngAlgorithm(), null, 0, 0);
                if (0u != status)
                {
                    this.CheckStatus(status);
                }
                byte[] bytes = System.BitConverter.GetBytes(ExportPolicy);
                status = Al.NCryptSetProperty(key, ExportPolicyProperty, bytes, bytes.Length, 2147483648u);
                if (0u != status)
                {
                    this.CheckStatus(status);
                }
                status = Al.NCryptFinalizeKey(key, 0);
                if (0u != status)
                {
                    this.CheckStatus(status);
                }
                else
                {
                    int length = 0;
                    // As with signing, the first export call passes no buffer to learn the blob
                    // length, and the second fills a buffer of that size.
                    status = Al.NCryptExportKey(key, default(System.IntPtr), PrivateBlobType, default(System.IntPtr), null, 0, out length, 0);
                    if (0u != status)
                    {
                        this.CheckStatus(status);
                    }
                    byte[] array = new byte[length];
                    status = Al.NCryptExportKey(key, default(System.IntPtr), PrivateBlobType, default(System.IntPtr), array, array.Length, out length, 0);
                    if (0u != status)
                    {
                        this.CheckStatus(status);
                    }
                    this.q(array);
                }
            }
            finally
            {
                FreeHandle(ref provider);
                FreeHandle(ref key);
            }
        }

        /// <summary>
        /// Builds a blob from the given coordinates and scalar and imports it, opening the provider
        /// if needed. Any handle already in key is freed first, so reusing a handle variable does
        /// not leave an old key open. includePrivate chooses both the blob type and whether
        /// BuildKeyBlob writes the scalar, which keeps the two in step.
        /// </summary>
        private void ImportCngKey(byte[] x, byte[] y, byte[] secret, bool includePrivate, bool keyExchange, ref System.IntPtr key, ref System.IntPtr provider)
        {
            byte[] pbInput = this.BuildKeyBlob(x, y, secret, includePrivate, keyExchange);
            this.OpenProvider(ref provider);
            this.FreeHandle(ref key);
            string pszBlobType = (includePrivate ? PrivateBlobType : PublicBlobType);
            uint status = Al.NCryptImportKey(provider, default(System.IntPtr), pszBlobType, default(System.IntPtr), out key, pbInput, pbInput.Length, 0);
            if (status != 0u)
            {
                this.CheckStatus(status);
            }
        }

        /// <summary>
        /// Frees a non-zero handle and then zeroes it, so a second call on the same variable does
        /// nothing. That lets finally blocks free handles that were never opened.
        /// </summary>
        private void FreeHandle(ref System.IntPtr handle)
        {
            if (!handle.Equals(default(System.IntPtr)))
            {
                Al.NCryptFreeObject(handle);
                handle = default(System.IntPtr);
            }
        }

        /// <summary>
        /// P/Invoke declarations for the NCrypt calls above, with strings marshalled as UTF-16
        /// through CharSet.Unicode. Each returns a status that callers pass to CheckStatus or, in
        /// VerifyCng, compare with 0.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ncrypt.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern uint NCryptOpenStorageProvider(out System.IntPtr provider, string providerName, int flags);

        [System.Runtime.InteropServices.DllImport("ncrypt.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern uint NCryptCreatePersistedKey(System.IntPtr provider, out System.IntPtr key, string algorithm, string keyName, int legacyKeySpec, int flags);

        [System.Runtime.InteropServices.DllImport("ncrypt.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern uint NCryptSetProperty(System.IntPtr handle, string property, byte[] input, int inputLength, uint flags);

        [System.Runtime.InteropServices.DllImport("ncrypt.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern uint NCryptFinalizeKey(System.IntPtr key, int flags);

        [System.Runtime.InteropServices.DllImport("ncrypt.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern uint NCryptExportKey(System.IntPtr key, System.IntPtr exportKey, string blobType, System.IntPtr parameterList, byte[] output, int outputLength, out int resultLength, int flags);

        [System.Runtime.InteropServices.DllImport("ncrypt.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern uint NCryptSignHash(System.IntPtr key, System.IntPtr paddingInfo, byte[] hash, int hashLength, byte[] signature, int signatureLength, out int resultLength, int flags);

        [System.Runtime.InteropServices.DllImport("ncrypt.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern uint NCryptVerifySignature(System.IntPtr key, System.IntPtr paddingInfo, byte[] hash, int hashLength, byte[] signature, int signatureLength, int flags);

        [System.Runtime.InteropServices.DllImport("ncrypt.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern uint NCryptImportKey(System.IntPtr provider, System.IntPtr importKey, string blobType, System.IntPtr parameterList, out System.IntPtr key, byte[] data, int dataLength, int flags);

        [System.Runtime.InteropServices.DllImport("ncrypt.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern uint NCryptFreeObject(System.IntPtr handle);

        public override void FromXmlString(string xmlString)
        {
        }

        public override string ToXmlString(bool includePrivateParameters)
        {
            return "";
        }

        /// <summary>
        /// Reports ECDsa for every curve id, the EdDSA ids included.
        /// </summary>
        public override string SignatureAlgorithm
        {
            get
            {
                return "ECDsa";
            }
        }
        public override string KeyExchangeAlgorithm
        {
            get
            {
                return null;
            }
        }
        ~Al()
        {
        }
        protected override void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Replaces curveParameters with Au.b for the current curve id. The software sign and
        /// verify paths call it first, so curve data stored by Y or GenerateKey is overwritten by
        /// this lookup.
        /// </summary>
        private void LoadCurve()
        {
            this.curveParameters = Au.b(this.curve);
        }

        /// <summary>
        /// Throws unless curve data is present and its T() check passes. With validateKey set, O
        /// must also accept the held scalar and point.
        /// </summary>
        private void CheckKey()
        {
            if (this.curveParameters == null || false == this.curveParameters.T())
                throw new CryptographicException("Invalid curve parameters");
            if (this.validateKey)
            {
                if (false == O(curveParameters, this.privateKey, this.publicX, this.publicY))
                {
                    throw new CryptographicException("The key is invalid");
                }
            }
        }

        /// <summary>
        /// Creates a software key for the curve in parameters. It loads the curve constants into fg
        /// values and draws a secret. It then computes the public point from the generator with
        /// AJ.I or AJ.V, chosen by the field type k. The secret and both coordinates are written
        /// back into parameters at their byte lengths.
        /// </summary>
        private static void GenerateKey(Av parameters)
        {
            Au curveData = parameters.b();
            fg gx = new fg();
            fg gy = new fg();
            fg curveA = new fg();
            fg curveB = new fg();
            fg order = new fg();
            fg prime = new fg();
            fg secret = new fg();
            fg x = new fg();
            fg y = new fg();
            fg seed = new fg();
            fg.g(curveData.o, 0, curveData.o.Length, prime);
            fg.g(curveData.X, 0, curveData.X.Length, order);
            Au.T(curveData.g, prime, ref gx);
            Au.T(curveData.v, prime, ref gy);
            Au.T(curveData.j, prime, ref curveA);
            Au.T(curveData.E, prime, ref curveB);
            int secretLength;
            bool flag;
            // Each pass draws a seed sized from order and derives secret from it with order. The
            // loop repeats while fg.H(secret) holds.
            do
            {
                fg.T(seed, order.yl);
                fg.H(seed, order, ref secret);
                flag = fg.H(secret);
            }
            while (flag);
            // Adding 7 and shifting right by 3 rounds a bit count up to whole bytes: if Au.r gives
            // 521, the secret is written as 66 bytes.
            secretLength = (Au.r(curveData.X) + 7 >> 3);
            flag = (curveData.k == 24577);
            int coordinateLength;
            if (flag)
            {
                coordinateLength = (Au.r(curveData.o) + 7 >> 3);
                AJ.I(gx, gy, prime, curveA, secret, curveData.qo, ref x, ref y);
            }
            else
            {
                flag = (curveData.k == 24578);
                if (!flag)
                {
                    throw new CryptographicException("Unsupported field");
                }
                // This branch adds 6 instead of 7, so a count one above a multiple of 8 gets no
                // extra byte. For example, 233 gives (233 + 6) >> 3 = 29 here, against 30 in the
                // other branch.
                coordinateLength = (Au.r(curveData.o) + 7 - 1 >> 3);
                AJ.V(gx, gy, curveA, curveB, prime, secret, curveData.qo, ref x, ref y);
            }
            parameters.p = AJ.R(secret, secretLength);
            parameters.o = AJ.R(x, coordinateLength);
            parameters.j = AJ.R(y, coordinateLength);
        }

        /// <summary>
        /// Software ECDSA signing with the held private scalar. Curve data is reloaded, every
        /// component must be non-empty, and CheckKey runs before any arithmetic. A nonce loop then
        /// produces r, and the closing steps combine nonce, secret, r and the hash value into s.
        /// Both parts are written at one shared byte length.
        /// </summary>
        private byte[] SignSoftware(byte[] hash)
        {
            this.LoadCurve();
            byte[] orderBytes = this.curveParameters.X;
            byte[] primeBytes = this.curveParameters.o;
            byte[] secretBytes = this.privateKey;
            byte[] aBytes = this.curveParameters.j;
            byte[] bBytes = this.curveParameters.E;
            byte[] gxBytes = this.curveParameters.g;
            byte[] gyBytes = this.curveParameters.v;
            int curveParam = this.curveParameters.qo;
            int fieldType = this.curveParameters.k;
            if (orderBytes == null || orderBytes.Length == 0 || (primeBytes == null || primeBytes.Length == 0) || (secretBytes == null || secretBytes.Length == 0) || (aBytes == null || aBytes.Length == 0) || (bBytes == null || bBytes.Length == 0) || (gxBytes == null || gxBytes.Length == 0) || (gyBytes == null || gyBytes.Length == 0))
            {
                throw new CryptographicException("Bad key material.");
            }
            this.CheckKey();
            fg hashValue = new fg();
            fg gx = new fg();
            fg gy = new fg();
            fg curveA = new fg();
            fg curveB = new fg();
            fg order = new fg();
            fg prime = new fg();
            fg secret = new fg();
            fg r = new fg();
            fg s = new fg();
            fg rx = new fg();
            fg temp = new fg();
            fg nonce = new fg();
            fg nonceInverse = new fg();
            fg scratch = new fg();
            fg.g(primeBytes, 0, primeBytes.Length, prime);
            fg.g(orderBytes, 0, orderBytes.Length, order);
            Au.T(gxBytes, prime, ref gx);
            Au.T(gyBytes, prime, ref gy);
            Au.T(aBytes, prime, ref curveA);
            Au.T(bBytes, prime, ref curveB);
            // Byte length for both signature halves, and the basis of the nonce draw size: (bits +
            // 7) >> 3, so 256 gives 32 and 521 gives 66.
            int length = fg.T(order) + 7 >> 3;
            fg.g(hash, 0, hash.Length, hashValue);
            fg.g(secretBytes, 0, secretBytes.Length, secret);
            // With DER output and reduceHash set, the hash value is reduced with order. Otherwise
            // the bit surplus of the hash over fg.T(order) goes to fg.x. A 64-byte hash against
            // 256 gives 512 - 256 = 256, while a 32-byte hash gives 0 and is left alone.
            if (!this.rawSignature && this.reduceHash)
            {
                if (fg.H(hashValue, order))
                {
                    fg.H(hashValue, order, ref scratch);
                    fg.F(ref hashValue, scratch);
                }
            }
            else
            {
                int shift = (hash.Length << 3) - fg.T(order);
                if (shift > 0)
                {
                    fg.x(hashValue, shift);
                }
            }
            bool flag;
            // Each pass draws a nonce of (length + 3) >> 2 units, so 66 bytes give 17. The nonce
            // is replaced by fg.O(scratch, 1u) or by scratch according to fg.H(scratch), then
            // passed with the generator to AJ.I or AJ.V. A fresh nonce is drawn while fg.H(r)
            // holds.
            do
            {
                fg.T(nonce, length + 3 >> 2);
                fg.H(nonce, order, ref scratch);
                flag = fg.H(scratch);
                if (flag)
                    fg.O(scratch, 1u, nonce);
                else
                    fg.F(ref nonce, scratch);
                flag = (fieldType == 24577);
                if (flag)
                {
                    AJ.I(gx, gy, prime, curveA, nonce, curveParam, ref rx, ref temp);
                }
                else
                {
                    flag = (fieldType == 24578);
                    if (!flag)
                    {
                        throw new CryptographicException("Unsupported field");
                    }
                    AJ.V(gx, gy, curveA, curveB, prime, nonce, curveParam, ref rx, ref temp);
                }
                fg.H(rx, order, ref r);
            }
            while (fg.H(r));
            // Builds s from the nonce, order, secret, r and the hash value. rx and temp are reused
            // as scratch here, so the point value from the loop is no longer held.
            fg.b(nonce, order, ref scratch, ref nonceInverse);
            fg.g(secret, r, ref temp);
            fg.x(temp, hashValue, rx);
            fg.g(rx, nonceInverse, ref temp);
            fg.H(temp, order, ref s);
            byte[] rBytes = AJ.R(r, length);
            byte[] sBytes = AJ.R(s, length);
            byte[] result;
            // The raw form is r then s, each exactly length bytes, which lets RawToDer and raw
            // verifiers split it at the midpoint.
            if (this.rawSignature)
            {
                byte[] array = new byte[rBytes.Length + sBytes.Length];
                Array.Copy(rBytes, 0, array, 0, rBytes.Length);
                Array.Copy(sBytes, 0, array, rBytes.Length, sBytes.Length);
                result = array;
            }
            else
            {
                result = Im.i(rBytes, sBytes);
            }
            return result;
        }

        /// <summary>
        /// Software ECDSA verification against the held public point. A signature that Im.Y does
        /// not parse as DER is treated as raw: the first b(curve) bytes are r and the rest are s,
        /// so a 96-byte signature on id 1 splits 48 and 48. A raw signature that leaves no bytes
        /// for s returns false.
        /// </summary>
        private bool VerifySoftware(byte[] hash, byte[] signature)
        {
            this.LoadCurve();
            this.CheckKey();
            Il parts = new Il();
            bool isDer = Im.Y(signature, parts);
            if (!isDer)
            {
                int size = b(this.curve);
                parts.t = new byte[size];
                Array.Copy(signature, 0, parts.t, 0, size);
                int rest = signature.Length - size;
                if (rest <= 0)
                {
                    return false;
                }
                parts.Q = new byte[rest];
                Array.Copy(signature, size, parts.Q, 0, rest);
            }
            byte[] orderBytes = this.curveParameters.X;
            byte[] primeBytes = this.curveParameters.o;
            byte[] aBytes = this.curveParameters.j;
            byte[] bBytes = this.curveParameters.E;
            byte[] gxBytes = this.curveParameters.g;
            byte[] gyBytes = this.curveParameters.v;
            byte[] qxBytes = this.publicX;
            byte[] qyBytes = this.publicY;
            int curveParam = this.curveParameters.qo;
            int fieldType = this.curveParameters.k;
            if (orderBytes == null || orderBytes.Length == 0 || (primeBytes == null || primeBytes.Length == 0) || (aBytes == null || aBytes.Length == 0) || (bBytes == null || bBytes.Length == 0) || (gxBytes == null || gxBytes.Length == 0) || (gyBytes == null || gyBytes.Length == 0) || (qxBytes == null || qxBytes.Length == 0) || (qyBytes == null || qyBytes.Length == 0))
            {
                throw new CryptographicException("Bad key material.");
            }
            fg hashValue = new fg();
            fg gx = new fg();
            fg gy = new fg();
            fg curveA = new fg();
            fg curveB = new fg();
            fg order = new fg();
            fg prime = new fg();
            fg qx = new fg();
            fg qy = new fg();
            fg r = new fg();
            fg s = new fg();
            fg sInverse = new fg();
            fg p1x = new fg();
            fg p1y = new fg();
            fg p2x = new fg();
            fg p2y = new fg();
            fg u1 = new fg();
            fg u2 = new fg();
            fg scratch = new fg();
            fg.g(primeBytes, 0, primeBytes.Length, prime);
            fg.g(orderBytes, 0, orderBytes.Length, order);
            Au.T(gxBytes, prime, ref gx);
            Au.T(gyBytes, prime, ref gy);
            Au.T(aBytes, prime, ref curveA);
            Au.T(bBytes, prime, ref curveB);
            int length = fg.T(prime) + 7 >> 3;
            // Public coordinates longer than the prime's byte length are rejected before they are
            // loaded.
            if (qxBytes.Length > length || qyBytes.Length > length)
                return false;
            Au.T(qxBytes, prime, ref qx);
            Au.T(qyBytes, prime, ref qy);
            fg.g(hash, 0, hash.Length, hashValue);
            fg.g(parts.t, 0, parts.t.Length, r);
            fg.g(parts.Q, 0, parts.Q.Length, s);
            // Hash preparation mirrors SignSoftware but depends on the signature's form. Raw
            // signatures with reduceHash set take the reduction with order, and every other case
            // takes the fg.x adjustment. Signer and verifier must make the same choice for a
            // signature to match.
            if (!isDer && this.reduceHash)
            {
                if (fg.H(hashValue, order))
                {
                    fg.H(hashValue, order, ref scratch);
                    fg.F(ref hashValue, scratch);
                }
            }
            else
            {
                int shift = (hash.Length << 3) - fg.T(order);
                if (shift > 0)
                {
                    fg.x(hashValue, shift);
                }
            }
            // r and s are range-checked against order and tested with fg.H before s is used. Any
            // failure returns false rather than throwing.
            if (fg.H(r, order) || fg.H(s, order) || fg.H(r) || fg.H(s))
                return false;
            // sInverse comes from s and order. It is combined with the hash value to give u1 and
            // with r to give u2, each reduced by order. The two point results are then merged into
            // gx and gy, overwriting the generator coordinates.
            fg.b(s, order, ref scratch, ref sInverse);
            fg.g(sInverse, hashValue, ref scratch);
            fg.H(scratch, order, ref u1);
            fg.g(sInverse, r, ref scratch);
            fg.H(scratch, order, ref u2);
            if (fieldType == 24577)
            {
                AJ.I(gx, gy, prime, curveA, u1, curveParam, ref p1x, ref p1y);
                AJ.I(qx, qy, prime, curveA, u2, curveParam, ref p2x, ref p2y);
                AJ.I(p1x, p1y, p2x, p2y, prime, curveA, curveParam, ref gx, ref gy);
            }
            else
            {
                if (fieldType != 24578)
                {
                    throw new CryptographicException("Unsupported field");
                }
                AJ.V(gx, gy, curveA, curveB, prime, u1, curveParam, ref p1x, ref p1y);
                AJ.V(qx, qy, curveA, curveB, prime, u2, curveParam, ref p2x, ref p2y);
                AJ.j(p1x, p1y, p2x, p2y, curveA, prime, curveParam, ref gx, ref gy);
            }
            // A gx whose yl is 0 fails. Otherwise the signature holds only when gx reduced by
            // order equals r under fg.d.
            if (gx.yl == 0)
                return false;
            fg.H(gx, order, ref scratch);
            return fg.d(scratch, r);
        }

        /// <summary>
        /// Passes the public point in publicKey and the scalar to AJ.I or AJ.V, according to the
        /// key's field type, and returns only the resulting x. With useCofactor set and pq above 1,
        /// fg.x is applied pq - 1 more times with a copy of the scalar, so pq = 4 runs the loop
        /// three times. No point or range checks run here.
        /// </summary>
        public static byte[] J(byte[] scalar, Av publicKey, bool useCofactor)
        {
            Au curveData = publicKey.b();
            byte[] xBytes = publicKey.o;
            byte[] yBytes = publicKey.j;
            byte[] scalarBytes = scalar;
            byte[] orderBytes = curveData.X;
            byte[] primeBytes = curveData.o;
            byte[] aBytes = curveData.j;
            byte[] bBytes = curveData.E;
            int curveParam = curveData.qo;
            int fieldType = curveData.k;
            fg x = new fg();
            fg y = new fg();
            fg curveA = new fg();
            fg curveB = new fg();
            fg order = new fg();
            fg prime = new fg();
            fg multiplier = new fg();
            fg resultX = new fg();
            fg resultY = new fg();
            fg.g(xBytes, 0, xBytes.Length, x);
            fg.g(yBytes, 0, yBytes.Length, y);
            fg.g(orderBytes, 0, orderBytes.Length, order);
            fg.g(scalarBytes, 0, scalarBytes.Length, multiplier);
            fg.g(primeBytes, 0, primeBytes.Length, prime);
            fg.g(aBytes, 0, aBytes.Length, curveA);
            fg.g(bBytes, 0, bBytes.Length, curveB);
            if (useCofactor && curveData.pq > 1)
            {
                fg factor = new fg();
                fg.F(ref factor, multiplier);
                for (int i = 1; i < curveData.pq; i++)
                {
                    fg.x(multiplier, factor, multiplier);
                }
            }
            if (fieldType == 24577)
            {
                AJ.I(x, y, prime, curveA, multiplier, curveParam, ref resultX, ref resultY);
            }
            else
            {
                if (fieldType != 24578)
                {
                    throw new CryptographicException("Unsupported field");
                }
                AJ.V(x, y, curveA, curveB, prime, multiplier, curveParam, ref resultX, ref resultY);
            }
            int num = resultX.yl * 4;
            byte[] array = AJ.R(resultX, num);
            // Only (S() + 7) >> 3 bytes are kept, taken from the end of the array, so leading
            // bytes are dropped. A 36-byte array with a target of 32 loses its first 4.
            int num2 = curveData.S();
            num2 = (num2 + 7 >> 3);
            if (array.Length > num2)
            {
                byte[] array2 = new byte[num2];
                Array.Copy(array, array.Length - num2, array2, 0, num2);
                return array2;
            }
            return array;
        }

        /// <summary>
        /// EdDSA signing with the held pair, which must be present with both keys of equal length.
        /// A 32-byte pair gives a 64-byte signature and a 57-byte pair a 114-byte one; other
        /// lengths throw. edPreHashed selects the AE calls with the true flag. For 32-byte keys a
        /// null or empty context selects AE.M over the context form AE.G, while 57-byte keys always
        /// pass edContext.
        /// </summary>
        public byte[] f(byte[] data)
        {
            if (this.useCng)
            {
                throw new CryptographicException("EdDSA is not available in CNG.");
            }
            if (this.edPrivateKey == null || this.edPublicKey == null || this.edPrivateKey.Length != this.edPublicKey.Length)
            {
                throw new CryptographicException("Bad key material.");
            }
            byte[] array;
            if (this.edPrivateKey.Length == 32)
            {
                array = new byte[64];
                if (this.edPreHashed)
                {
                    AE.U(data, 0, data.Length, true, this.edContext, this.edPublicKey, this.edPrivateKey, array);
                }
                else
                {
                    if (this.edContext == null || this.edContext.Length == 0)
                    {
                        AE.M(data, 0, data.Length, this.edPublicKey, this.edPrivateKey, array);
                    }
                    else
                    {
                        AE.G(data, 0, data.Length, this.edContext, this.edPublicKey, this.edPrivateKey, array);
                    }
                }
                return array;
            }
            if (this.edPrivateKey.Length == 57)
            {
                array = new byte[114];
                if (this.edPreHashed)
                {
                    AE.o(data, 0, data.Length, true, this.edContext, this.edPublicKey, this.edPrivateKey, array);
                }
                else
                {
                    AE.y(data, 0, data.Length, this.edContext, this.edPublicKey, this.edPrivateKey, array);
                }
                return array;
            }
            throw new CryptographicException("Bad key material.");
        }

        /// <summary>
        /// EdDSA verification. A mismatch between curve id, public key length (32 for id 3, 57 for
        /// id 4) and signature length (64 or 114) returns false, and only useCng being true throws.
        /// The AE routine is then chosen as in f, by edPreHashed and, for 32-byte keys, by whether
        /// a context is set.
        /// </summary>
        public bool V(byte[] data, byte[] signature)
        {
            if (this.useCng)
            {
                throw new CryptographicException("EdDSA is not available in CNG.");
            }
            if (this.curve == 3)
            {
                if (this.edPublicKey == null || this.edPublicKey.Length != 32)
                {
                    return false;
                }
            }
            else
            {
                if (this.curve != 4)
                {
                    return false;
                }
                if (this.edPublicKey == null || this.edPublicKey.Length != 57)
                {
                    return false;
                }
            }
            if (this.edPublicKey.Length == 32)
            {
                if (signature.Length != 64)
                {
                    return false;
                }
                if (this.edPreHashed)
                {
                    return AE.k(data, 0, data.Length, true, this.edContext, this.edPublicKey, signature);
                }
                if (this.edContext == null || this.edContext.Length == 0)
                {
                    return AE.M(data, 0, data.Length, this.edPublicKey, signature);
                }
                return AE.E(data, 0, data.Length, this.edContext, this.edPublicKey, signature);
            }
            else
            {
                if (this.edPublicKey.Length != 57)
                {
                    return false;
                }
                if (signature.Length != 114)
                {
                    return false;
                }
                if (this.edPreHashed)
                {
                    return AE.l(data, 0, data.Length, true, this.edContext, this.edPublicKey, signature);
                }
                return AE.v(data, 0, data.Length, this.edContext, this.edPublicKey, signature);
            }
        }

        /// <summary>
        /// Ids 3 and 4 are the EdDSA curves. d, t, W and k route on this test.
        /// </summary>
        private bool IsEdDsa()
        {
            return this.curve == 4 || this.curve == 3;
        }

        /// <summary>
        /// Input that Im.Y does not parse is returned unchanged, as if already raw. Parsed r and s
        /// are each passed through Av.w with b(curveId), which is 32 for id 0, and joined r then s.
        /// </summary>
        protected static byte[] DerToRaw(byte[] signature, int curveId)
        {
            Il parts = new Il();
            bool flag = Im.Y(signature, parts);
            byte[] result;
            if (!flag)
            {
                result = signature;
            }
            else
            {
                int num = Al.b(curveId);
                parts.t = Av.w(parts.t, num);
                parts.Q = Av.w(parts.Q, num);
                byte[] array = new byte[parts.t.Length + parts.Q.Length];
                Array.Copy(parts.t, 0, array, 0, parts.t.Length);
                Array.Copy(parts.Q, 0, array, parts.t.Length, parts.Q.Length);
                result = array;
            }
            return result;
        }

        /// <summary>
        /// Splits a raw signature at its midpoint, first half r and second half s, and encodes them
        /// with Im.i, so a 64-byte input gives two 32-byte halves. This depends on both halves
        /// sharing one length, as SignCng and SignSoftware write them.
        /// </summary>
        protected static byte[] RawToDer(byte[] signature)
        {
            byte[] array = new byte[signature.Length / 2];
            byte[] array2 = new byte[array.Length];
            Array.Copy(signature, 0, array, 0, array.Length);
            Array.Copy(signature, array.Length, array2, 0, array2.Length);
            return Im.i(array, array2);
        }

        /// <summary>
        /// Checks key material against curve data, and needs at least a secret or a full point,
        /// else returns false. A full point must pass the AJ.C or AJ.b test against the prime and
        /// the AJ.o or AJ.J test with the curve constants, chosen by field type k. A secret must
        /// satisfy fg.H(order, secretValue). When both are given, the point must equal the one
        /// computed from the generator and the secret. A secret with only one coordinate skips the
        /// point checks.
        /// </summary>
        public static bool O(Au curveData, byte[] secret, byte[] pointX, byte[] pointY)
        {
            int xLength = (pointX == null) ? 0 : pointX.Length;
            int yLength = (pointY == null) ? 0 : pointY.Length;
            int secretLength = (secret == null) ? 0 : secret.Length;
            if (secretLength == 0 && (xLength == 0 || yLength == 0))
            {
                return false;
            }
            fg curveA = new fg();
            fg curveB = new fg();
            fg gx = new fg();
            fg prime = new fg();
            fg gy = new fg();
            fg secretValue = new fg();
            fg x = new fg();
            fg order = new fg();
            fg px = new fg();
            fg py = new fg();
            fg y = new fg();
            fg.g(curveData.o, 0, curveData.o.Length, prime);
            fg.g(curveData.X, 0, curveData.X.Length, order);
            Au.T(curveData.j, prime, ref curveA);
            Au.T(curveData.E, prime, ref curveB);
            Au.T(curveData.g, prime, ref gx);
            Au.T(curveData.v, prime, ref gy);
            if (xLength > 0)
            {
                Au.T(pointX, prime, ref x);
            }
            if (yLength > 0)
            {
                Au.T(pointY, prime, ref y);
            }
            if (secretLength > 0)
            {
                fg.g(secret, 0, secret.Length, secretValue);
            }
            bool valid = false;
            if (xLength > 0 && yLength > 0)
            {
                bool flag = curveData.k == 24577;
                if (flag)
                {
                    valid = (AJ.C(x, prime, prime) == -1 && AJ.C(y, prime, prime) == -1);
                }
                else
                {
                    valid = (AJ.b(x, prime, prime) == -1 && AJ.b(y, prime, prime) == -1);
                }
                if (!valid)
                {
                    return false;
                }
                flag = (curveData.k == 24577);
                if (flag)
                {
                    valid = AJ.o(x, y, curveA, curveB, prime, curveData.qo);
                }
                else
                {
                    valid = AJ.J(x, y, curveA, curveB, prime, curveData.qo);
                }
                if (!valid)
                {
                    return false;
                }
            }
            if (secretLength > 0)
            {
                valid = fg.H(order, secretValue);
                if (!valid)
                {
                    return false;
                }
                if (xLength > 0 && yLength > 0)
                {
                    bool flag = curveData.k == 24577;
                    if (flag)
                    {
                        AJ.I(gx, gy, prime, curveA, secretValue, curveData.qo, ref px, ref py);
                        valid = (AJ.C(x, px, prime) == 0 && AJ.C(y, py, prime) == 0);
                    }
                    else
                    {
                        AJ.V(gx, gy, curveA, curveB, prime, secretValue, curveData.qo, ref px, ref py);
                        valid = (AJ.b(x, px, prime) == 0 && AJ.b(y, py, prime) == 0);
                    }
                }
            }
            return valid;
        }

        /// <summary>
        /// The same EdDSA test as IsEdDsa, applied to a parameter object's curve id instead of this
        /// instance's.
        /// </summary>
        public static bool Sy(Av parameters)
        {
            return parameters.F == 4 || parameters.F == 3;
        }

        public static string hy = "1.2.840.10045.2.1";

        /// <summary>
        /// ib, F, ie, P and ij are the OIDs for curve ids 0 to 4, in the order S tests them.
        /// </summary>
        public static string ib = "1.2.840.10045.3.1.7";

        public static string F = "1.3.132.0.34";

        public static string ie = "1.3.132.0.35";

        public static string P = "1.3.6.1.4.1.11591.15.1";

        public static string ij = "1.3.6.1.4.1.11591.15.2";

        public static string c = "HASH";

        public static string L = "HMAC";

        public static string iy = "TLS_PRF";

        public static string E = "SP800_56A_CONCAT";

        private byte[] privateKey = null;

        private byte[] publicX = null;

        private byte[] publicY = null;

        /// <summary>
        /// Curve data for the software path, which LoadCurve replaces before each software sign or
        /// verify.
        /// </summary>
        private Au curveParameters = null;

        /// <summary>
        /// Signatures default to r followed by s; i(false) switches them to DER.
        /// </summary>
        private bool rawSignature = true;

        private bool validateKey = false;

        private bool reduceHash = false;

        public static int jx = 0;

        public static int la = 1;

        public static int lc = 2;

        public static int li = 3;

        public static int lj = 4;

        public static int lk = 5;

        public static int lo = 8;

        public static int lp = 9;

        public static int R = 10;

        public static int ls = 11;

        public static int ly = 12;

        /// <summary>
        /// Curve id from 0 to 4, numbered as in S. It stays 0 until m, Y or r sets another.
        /// </summary>
        private int curve = 0;

        /// <summary>
        /// True by default, so ECDSA goes through ncrypt.dll unless l(false) is called; EdDSA
        /// requires false.
        /// </summary>
        private bool useCng = true;

        private static string CurveP256 = "ECDSA_P256";

        private static string CurveP384 = "ECDSA_P384";

        private static string CurveP521 = "ECDSA_P521";

        /// <summary>
        /// Provider name passed to NCryptOpenStorageProvider by OpenProvider.
        /// </summary>
        private static string KeyStorageProvider = "Microsoft Software Key Storage Provider";

        private static string ExportPolicyProperty = "Export Policy";

        /// <summary>
        /// Blob type names for NCryptImportKey and NCryptExportKey. The private type is used both
        /// for export in GenerateCngKey and for the import before signing.
        /// </summary>
        private static string PrivateBlobType = "ECCPRIVATEBLOB";

        private static string PublicBlobType = "ECCPUBLICBLOB";

        private static int ExportPolicy = 2;

        private static byte[] EmptyBytes = new byte[0];

        /// <summary>
        /// EdDSA pair of 32 or 57 bytes each. j fills missing parts, r loads them, and f needs both
        /// present with equal length.
        /// </summary>
        private byte[] edPrivateKey = null;

        private byte[] edPublicKey = null;

        private bool edPreHashed = false;

        /// <summary>
        /// EdDSA context bytes. While this is empty, 32-byte keys take the AE.M calls that take no
        /// context.
        /// </summary>
        private byte[] edContext = EmptyBytes;
    }
}
