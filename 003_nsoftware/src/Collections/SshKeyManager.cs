/*
 * Manages one SSH key held in an SshKeyHolder, plus an optional certificate and crypto key that
 * can be copied into or out of it. Keys enter through the LoadKeyFrom* methods, GenerateKey,
 * ImportCertificate, ImportKeyMaterial or SetKeyHolder, which create the holder on demand. Keys
 * leave through the ExportKey* methods, which switch the key format only for the call and restore
 * it afterwards. Certificate and KeyMaterial are either null or point at the manager-owned
 * NewCertificate and NewKeyMaterial copy targets. Failed loads, generations and key-material
 * imports free the holder through CollectionHelper.FreeAndNil before rethrowing. Named settings
 * pass through GetParameter and SetParameter and are encoded by the singleton
 * KeyManagerDescriptor.
 */
using System;

namespace Collections
{
    [ManagerInfo("SSHKeyManager", 1538, "")]
    public class SshKeyManager : ManagerBase
    {
        /// <summary>
        /// The current key holder. It is null until a load, generation, import or SetKeyHolder
        /// creates it. The exports and the string-parameter accessors check it before use.
        /// </summary>
        protected internal SshKeyHolder Key;
        /// <summary>
        /// Manager-owned copy target, created in the constructor and ResetToNew and freed in
        /// Release. It is the only non-null value Certificate is given by SetCertificate and
        /// AssignCertificate.
        /// </summary>
        protected internal CertificateHolder NewCertificate;
        protected internal CertificateHolder Certificate;
        /// <summary>
        /// Manager-owned copy target for key material. KeyMaterial is set only to this object or to
        /// null.
        /// </summary>
        protected internal CryptoKey NewKeyMaterial;
        protected internal CryptoKey KeyMaterial;
        /// <summary>
        /// Reachable only through the "TempPath" parameter; ClearKeys and ResetToNew reset it to an
        /// empty string.
        /// </summary>
        protected internal string TempPath;
        protected internal IStatusEvents2 LoadState;

        /// <summary>
        /// Frees the key holder and clears the certificate and key material references through
        /// their setters. NewCertificate and NewKeyMaterial are left alive as copy targets for
        /// later assignments.
        /// </summary>
        internal void ClearKeys()
        {
            var self = this;
            if (self.Key != null)
            {
                object temp = self.Key;
                CollectionHelper.FreeAndNil(ref temp);
                self.Key = (SshKeyHolder)temp;
                // FreeAndNil writes its reference back into Key, and Key is then set to null
                // explicitly, so the manager keeps no reference to the freed holder.
                self.Key = null;
            }
            self.SetCertificate(null);
            self.SetKeyMaterial(null);
            self.TempPath = "";
        }

        public SshKeyHolder GetKeyHolder()
        {
            var self = this;
            var result = self.Key;
            return result;
        }

        /// <summary>
        /// A null value frees the current holder. A non-null value is passed to Assign on the
        /// manager's own holder, which is created first if missing, so the caller's instance is
        /// never stored in Key.
        /// </summary>
        public void SetKeyHolder(SshKeyHolder value)
        {
            var self = this;
            if (value == null)
            {
                if (self.Key != null)
                {
                    object temp = self.Key;
                    CollectionHelper.FreeAndNil(ref temp);
                    self.Key = (SshKeyHolder)temp;
                }
            }
            else
            {
                if (self.Key == null)
                {
                    self.Key = new SshKeyHolder();
                }
                self.Key.Assign((CryptoKeyBase)value);
            }
        }

        public CertificateHolder GetCertificate()
        {
            var self = this;
            var result = self.Certificate;
            return result;
        }

        /// <summary>
        /// Passing the reference already held does nothing. An assigned value goes to
        /// NewCertificate.Assign, and Certificate then points at NewCertificate rather than at the
        /// caller's object. Any other value clears Certificate while NewCertificate stays alive.
        /// </summary>
        public void SetCertificate(CertificateHolder value)
        {
            var self = this;
            if ((object)value != (object)self.Certificate)
            {
                if (ErrorLogger.IsAssigned(value))
                {
                    self.NewCertificate.Assign((CryptoKeyBase)value);
                    self.Certificate = self.NewCertificate;
                }
                else
                {
                    self.Certificate = null;
                }
            }
        }

        public CryptoKey GetKeyMaterial()
        {
            var self = this;
            var result = self.KeyMaterial;
            return result;
        }

        /// <summary>
        /// Same rules as SetCertificate: an assigned value is passed to NewKeyMaterial.Assign and
        /// KeyMaterial points at NewKeyMaterial; anything else clears the reference.
        /// </summary>
        public void SetKeyMaterial(CryptoKey value)
        {
            var self = this;
            if ((object)value != (object)self.KeyMaterial)
            {
                if (ErrorLogger.IsAssigned(value))
                {
                    self.NewKeyMaterial.Assign((CryptoKeyBase)value);
                    self.KeyMaterial = self.NewKeyMaterial;
                }
                else
                {
                    self.KeyMaterial = null;
                }
            }
        }

        /// <summary>
        /// Handles three parameter names and defers every other name to the base class, with values
        /// encoded by this manager's descriptor. "HashAlgorithm" with no key returns null and does
        /// not fall through to the base.
        /// </summary>
        protected internal override string GetParameter(string name)
        {
            var self = this;
            string result = default;
            if (CollectionHelper.SameText(name, "TempPath"))
            {
                result = self.GetDescriptor().EncodeString(self.TempPath);
            }
            else if (CollectionHelper.SameText(name, "DuplicatePublicKeyInOpenSSHEdDSA"))
            {
                // The flag lives in SBSSHKeyStorage global state, so reading or writing it through
                // any manager sees and changes the one shared value.
                result = self.GetDescriptor().EncodeBool(SBSSHKeyStorage.__Global.G_DuplicatePublicKeyInOpenSSHEdDSA);
            }
            else if (CollectionHelper.SameText(name, "HashAlgorithm"))
            {
                if (self.Key != null)
                {
                    result = self.GetDescriptor().EncodeString(HashAlgorithmMapper.GetName(self.Key.NativeKey.HashAlgorithm));
                }
            }
            else
            {
                result = base.GetParameter(name);
            }

            return result;
        }

        /// <summary>
        /// Mirrors GetParameter. Setting "HashAlgorithm" while no key is loaded is ignored, because
        /// the value is stored on the holder's native key.
        /// </summary>
        protected internal override void SetParameter(string name, string value)
        {
            var self = this;
            if (CollectionHelper.SameText(name, "TempPath"))
            {
                self.TempPath = self.GetDescriptor().DecodeString(value);
            }
            else if (CollectionHelper.SameText(name, "DuplicatePublicKeyInOpenSSHEdDSA"))
            {
                SBSSHKeyStorage.__Global.G_DuplicatePublicKeyInOpenSSHEdDSA = self.GetDescriptor().DecodeBool(value);
            }
            else if (CollectionHelper.SameText(name, "HashAlgorithm"))
            {
                if (self.Key != null)
                {
                    self.Key.NativeKey.HashAlgorithm = HashAlgorithmMapper.GetAlgorithm(self.GetDescriptor().DecodeString(value));
                }
            }
            else
            {
                base.SetParameter(name, value);
            }
        }

        /// <summary>
        /// Resets the base state first, then drops the key, the certificate and key material
        /// references, and TempPath.
        /// </summary>
        protected internal override void Reset()
        {
            var self = this;
            base.Reset();
            self.ClearKeys();
        }

        /// <summary>
        /// Creates the copy targets before ClearKeys runs. They stay owned by this manager until
        /// Release frees them or ResetToNew replaces them.
        /// </summary>
        public SshKeyManager(object owner, object context) : base(owner, context)
        {
            var self = this;
            self.NewCertificate = new CertificateHolder();
            self.Certificate = null;
            self.NewKeyMaterial = new CryptoKey();
            self.KeyMaterial = null;
            self.Key = null;
            self.ClearKeys();
        }

        /// <summary>
        /// Frees the key holder and both copy targets before the base release. Certificate and
        /// KeyMaterial need no separate freeing because they can only point at those copy targets.
        /// </summary>
        public override void Release()
        {
            var self = this;
            object temp = self.Key;
            CollectionHelper.FreeAndNil(ref temp);
            self.Key = (SshKeyHolder)temp;

            temp = self.NewKeyMaterial;
            CollectionHelper.FreeAndNil(ref temp);
            self.NewKeyMaterial = (CryptoKey)temp;

            temp = self.NewCertificate;
            CollectionHelper.FreeAndNil(ref temp);
            self.NewCertificate = (CertificateHolder)temp;

            base.Release();
        }

        /// <summary>
        /// Both static helpers route through ClearWith or ReleaseWith with the singleton
        /// descriptor.
        /// </summary>
        public static void ClearAll()
        {
            ClearWith(SshKeyManager.KeyManagerDescriptor.Instance);
        }

        public static void ReleaseAll()
        {
            ReleaseWith(SshKeyManager.KeyManagerDescriptor.Instance);
        }

        /// <summary>
        /// Unlike ClearKeys, this frees and recreates both copy targets. KeyMaterial is left
        /// pointing at the fresh empty NewKeyMaterial rather than null, while Certificate stays
        /// null.
        /// </summary>
        public void ResetToNew()
        {
            var self = this;
            object temp = self.Key;
            CollectionHelper.FreeAndNil(ref temp);
            self.Key = (SshKeyHolder)temp;

            temp = self.NewKeyMaterial;
            CollectionHelper.FreeAndNil(ref temp);
            self.NewKeyMaterial = (CryptoKey)temp;

            temp = self.NewCertificate;
            CollectionHelper.FreeAndNil(ref temp);
            self.NewCertificate = (CertificateHolder)temp;

            // NewCertificate is recreated empty so a later SetCertificate or AssignCertificate
            // has a copy target.
            self.NewCertificate = new CertificateHolder();
            self.Certificate = null;
            self.NewKeyMaterial = new CryptoKey();
            self.KeyMaterial = self.NewKeyMaterial;
            self.TempPath = "";
        }

        /// <summary>
        /// A keyFormat of -1 keeps the holder's current format. Any other value is converted by
        /// SetFlatKeyFormat and applies only to this call; the saved format is restored in finally
        /// even if the export raises. PreserveLoadedKeyParams is set to true and stays set
        /// afterwards.
        /// </summary>
        public byte[] ExportKey(int keyFormat, bool isPrivate, string passphrase)
        {
            var self = this;
            if (self.Key == null)
            {
                CollectionHelper.RaiseError(1048578, "No key provided");
            }

            int errorCode;
            int size;
            SBSSHKeyStorage.TSBSSHKeyFormat savedFormat = self.Key.FKey.KeyFormat;
            if (keyFormat != -1)
            {
                self.Key.FKey.KeyFormat = KeyFormatHelper.SetFlatKeyFormat(keyFormat);
            }

            self.Key.FKey.PreserveLoadedKeyParams = true;
            byte[] buffer = default;

            try
            {
                if (isPrivate)
                {
                    if (!self.Key.IsPrivate)
                    {
                        CollectionHelper.RaiseError(34603009, "No SSH private key");
                    }

                    // The first save runs with size 0 as a sizing pass. Its return code is
                    // ignored; only the size it writes back is used to resize the buffer before
                    // the second save, whose code is checked.
                    size = 0;
                    self.Key.FKey.SavePrivateKey(ref buffer, ref size, passphrase);
                    buffer = CollectionHelper.TruncateBytes(buffer, size);
                    errorCode = self.Key.FKey.SavePrivateKey(ref buffer, ref size, passphrase);
                    if (errorCode != 0)
                    {
                        CollectionHelper.RaiseErrorFormat(34603009, "Failed to export ssh key: {0}", new object[] { errorCode });
                    }

                    // Trims the buffer to the size reported by the second save, so the returned
                    // array holds exactly the bytes it wrote.
                    buffer = CollectionHelper.TruncateBytes(buffer, size);
                }
                else
                {
                    if (!self.Key.IsPublic)
                    {
                        CollectionHelper.RaiseError(34603009, "No SSH public key");
                    }

                    size = 0;
                    // Public keys use the same two-pass sizing and are written with CRLF line
                    // endings.
                    self.Key.FKey.SavePublicKey(ref buffer, ref size, SBTypes.TSBEOLMarker.emCRLF);
                    buffer = CollectionHelper.TruncateBytes(buffer, size);
                    errorCode = self.Key.FKey.SavePublicKey(ref buffer, ref size, SBTypes.TSBEOLMarker.emCRLF);
                    if (errorCode != 0)
                    {
                        CollectionHelper.RaiseErrorFormat(34603009, "Failed to export ssh key: {0}", new object[] { errorCode });
                    }

                    buffer = CollectionHelper.TruncateBytes(buffer, size);
                }
            }
            finally
            {
                self.Key.FKey.KeyFormat = savedFormat;
            }

            return buffer;
        }

        /// <summary>
        /// Uses the same format save-and-restore as ExportKey. The saver writes fileName directly,
        /// so no sizing pass or buffer is involved.
        /// </summary>
        public void ExportKeyToFile(string fileName, int keyFormat, bool isPrivate, string passphrase)
        {
            var self = this;
            if (self.Key == null)
            {
                CollectionHelper.RaiseError(1048578, "No key provided");
            }

            int errorCode;
            SBSSHKeyStorage.TSBSSHKeyFormat savedFormat = self.Key.FKey.KeyFormat;
            if (keyFormat != -1)
            {
                self.Key.FKey.KeyFormat = KeyFormatHelper.SetFlatKeyFormat(keyFormat);
            }

            self.Key.FKey.PreserveLoadedKeyParams = true;

            try
            {
                if (isPrivate)
                {
                    if (self.Key.IsPrivate)
                    {
                        errorCode = self.Key.FKey.SavePrivateKey(fileName, passphrase);
                        if (errorCode != 0)
                        {
                            CollectionHelper.RaiseErrorFormat(34603009, "Failed to export ssh key: {0}", new object[] { errorCode });
                        }
                    }
                    else
                    {
                        CollectionHelper.RaiseError(34603009, "No SSH private key");
                    }
                }
                else if (self.Key.IsPublic)
                {
                    errorCode = self.Key.FKey.SavePublicKey(fileName, SBTypes.TSBEOLMarker.emCRLF);
                    if (errorCode != 0)
                    {
                        CollectionHelper.RaiseErrorFormat(34603009, "Failed to export ssh key: {0}", new object[] { errorCode });
                    }
                }
                else
                {
                    CollectionHelper.RaiseError(34603009, "No SSH public key");
                }
            }
            finally
            {
                self.Key.FKey.KeyFormat = savedFormat;
            }
        }

        /// <summary>
        /// Uses the same format handling as ExportKey, but writes the key straight into the
        /// caller's stream.
        /// </summary>
        public void ExportKeyToStream(System.IO.Stream stream, int keyFormat, bool isPrivate, string passphrase)
        {
            var self = this;
            if (self.Key == null)
            {
                CollectionHelper.RaiseError(1048578, "No key provided");
            }

            System.IO.Stream target;
            int errorCode;
            SBSSHKeyStorage.TSBSSHKeyFormat savedFormat = self.Key.FKey.KeyFormat;
            if (keyFormat != -1)
            {
                self.Key.FKey.KeyFormat = KeyFormatHelper.SetFlatKeyFormat(keyFormat);
            }

            self.Key.FKey.PreserveLoadedKeyParams = true;

            try
            {
                if (isPrivate)
                {
                    if (!self.Key.IsPrivate)
                    {
                        CollectionHelper.RaiseError(34603009, "No SSH private key");
                    }

                    target = stream;
                    errorCode = self.Key.FKey.SavePrivateKey(target, passphrase);
                    if (errorCode != 0)
                    {
                        CollectionHelper.RaiseErrorFormat(34603009, "Failed to export ssh key: {0}", new object[] { errorCode });
                    }
                }
                else
                {
                    if (!self.Key.IsPublic)
                    {
                        CollectionHelper.RaiseError(34603009, "No SSH public key");
                    }

                    target = stream;
                    errorCode = self.Key.FKey.SavePublicKey(target, SBTypes.TSBEOLMarker.emCRLF);
                    if (errorCode != 0)
                    {
                        CollectionHelper.RaiseErrorFormat(34603009, "Failed to export ssh key: {0}", new object[] { errorCode });
                    }
                }
            }
            finally
            {
                self.Key.FKey.KeyFormat = savedFormat;
            }
        }

        /// <summary>
        /// Tries the data first as a private key, and on a non-zero code or any exception as a
        /// public key. A failed public attempt, including the RaiseError inside its own try, is
        /// caught: the holder is freed and the error is rethrown wrapped as "Failed to load key". A
        /// null array is passed with length 0.
        /// </summary>
        public void LoadKeyFromBytes(byte[] data, string passphrase)
        {
            var self = this;
            int errorCode;
            bool loaded = false;

            if (self.Key == null)
            {
                self.Key = new SshKeyHolder();
            }

            try
            {
                // Exceptions from the private attempt are discarded, because the public attempt
                // below runs next and reports the failure.
                errorCode = self.Key.FKey.LoadPrivateKey(data,
                (data != null) ? ((Array)data).Length : 0, passphrase);
                if (errorCode == 0)
                {
                    loaded = true;
                }
            }
            catch (Exception)
            {
            }

            if (!loaded)
            {
                try
                {
                    errorCode = self.Key.FKey.LoadPublicKey(data,
                    (data != null) ? ((Array)data).Length : 0);
                    if (errorCode != 0)
                    {
                        CollectionHelper.RaiseError(errorCode, "Failed to load key");
                    }
                }
                catch (Exception ex)
                {
                    object temp = self.Key;
                    CollectionHelper.FreeAndNil(ref temp);
                    self.Key = (SshKeyHolder)temp;
                    ErrorLogger.RaiseWrapped(ex, "Failed to load key");
                }
            }
        }

        /// <summary>
        /// Follows the same private-then-public order and failure handling as LoadKeyFromBytes, but
        /// reads from a file name.
        /// </summary>
        public void LoadKeyFromFile(string fileName, string passphrase)
        {
            var self = this;
            int errorCode;
            bool loaded = false;

            if (self.Key == null)
            {
                self.Key = new SshKeyHolder();
            }

            try
            {
                errorCode = self.Key.FKey.LoadPrivateKey(fileName, passphrase);
                if (errorCode == 0)
                {
                    loaded = true;
                }
            }
            catch (Exception)
            {
            }

            if (!loaded)
            {
                try
                {
                    errorCode = self.Key.FKey.LoadPublicKey(fileName);
                    if (errorCode != 0)
                    {
                        CollectionHelper.RaiseError(errorCode, "Failed to load key");
                    }
                }
                catch (Exception ex)
                {
                    object temp = self.Key;
                    CollectionHelper.FreeAndNil(ref temp);
                    self.Key = (SshKeyHolder)temp;
                    ErrorLogger.RaiseWrapped(ex, "Failed to load key");
                }
            }
        }

        /// <summary>
        /// Follows the same private-then-public order as LoadKeyFromBytes. The stream is rewound to
        /// position 0 before each attempt, so the public attempt reads from the start even after
        /// the private reader has consumed bytes. The caller's starting position is ignored.
        /// </summary>
        public void LoadKeyFromStream(System.IO.Stream stream, string passphrase)
        {
            var self = this;
            int errorCode;
            bool loaded = false;

            if (self.Key == null)
            {
                self.Key = new SshKeyHolder();
            }

            var source = stream;
            try
            {
                SBStreams.__Global.SetStreamPosition(source, 0L);
                errorCode = self.Key.FKey.LoadPrivateKey(source, passphrase);
                if (errorCode == 0)
                {
                    loaded = true;
                }
            }
            catch (Exception)
            {
            }

            if (!loaded)
            {
                try
                {
                    SBStreams.__Global.SetStreamPosition(source, 0L);
                    errorCode = self.Key.FKey.LoadPublicKey(source);
                    if (errorCode != 0)
                    {
                        CollectionHelper.RaiseError(errorCode, "Failed to load key");
                    }
                }
                catch (Exception ex)
                {
                    object temp = self.Key;
                    CollectionHelper.FreeAndNil(ref temp);
                    self.Key = (SshKeyHolder)temp;
                    ErrorLogger.RaiseWrapped(ex, "Failed to load key");
                }
            }
        }

        /// <summary>
        /// Requires a key that carries a certificate. That certificate is passed to
        /// NewCertificate.AssignCert with false as the second argument, and Certificate then refers
        /// to NewCertificate.
        /// </summary>
        public void AssignCertificate()
        {
            var self = this;
            if (self.Key == null)
            {
                CollectionHelper.RaiseError(1048578, "No key provided");
            }

            if (self.Key.NativeKey.Certificate == null)
            {
                CollectionHelper.RaiseError(1048578, "No key certificate has been provided");
            }

            self.NewCertificate.AssignCert(self.Key.NativeKey.Certificate, false);
            self.Certificate = self.NewCertificate;
        }

        /// <summary>
        /// Prefers the key's own key material and falls back to the key material of the key's
        /// certificate. Raises only when neither is present.
        /// </summary>
        public void AssignKeyMaterial()
        {
            var self = this;
            if (self.Key == null)
            {
                CollectionHelper.RaiseError(1048578, "No key provided");
            }

            if (self.Key.NativeKey.KeyMaterial != null)
            {
                self.NewKeyMaterial.AssignKey((SBCustomCrypto.TElKeyMaterial)self.Key.NativeKey.KeyMaterial);
                self.KeyMaterial = self.NewKeyMaterial;
            }
            else if (self.Key.NativeKey.Certificate != null &&
                   self.Key.NativeKey.Certificate.KeyMaterial != null)
            {
                self.NewKeyMaterial.AssignKey((SBCustomCrypto.TElKeyMaterial)self.Key.NativeKey.Certificate.KeyMaterial);
                self.KeyMaterial = self.NewKeyMaterial;
            }
            else
            {
                CollectionHelper.RaiseError(1048578, "No key crypto key has been provided");
            }
        }

        /// <summary>
        /// Maps the algorithm name to an id, and 65535 is rejected before any holder is created.
        /// Generation reuses an existing holder, so a failed generation frees even a previously
        /// loaded key. Every generation exception frees the holder and is rethrown wrapped as
        /// "Failed to generate key".
        /// </summary>
        public void GenerateKey(string algorithm, string curve, string scheme, int bits)
        {
            var self = this;
            int algorithmId = KeyFormatHelper.GetAlgorithmId(algorithm);
            if (algorithmId == 65535)
            {
                CollectionHelper.RaiseError(1048577, "Unsupported key algorithm: " + algorithm);
            }

            if (self.Key == null)
            {
                self.Key = new SshKeyHolder();
            }

            int curveId = KeyFormatHelper.GetCurveId(curve);
            Exception error;
            object temp;

            switch (algorithmId)
            {
                // Ids 0 and 1 use only the bit length; the curve argument is ignored.
                case 0:
                case 1:
                {
                    try
                    {
                        self.Key.FKey.Generate(algorithmId, bits);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                        temp = self.Key;
                        CollectionHelper.FreeAndNil(ref temp);
                        self.Key = (SshKeyHolder)temp;
                        ErrorLogger.RaiseWrapped(error, "Failed to generate key");
                    }

                    break;
                }

                // A curveId of 32767 with a non-empty curve name is rejected as unsupported. With
                // an empty name it selects bit-length generation, and any other curveId generates
                // on that curve.
                case 2:
                {
                    if (!SBStrUtils.__Global.StringIsEmpty(curve) &&
                    curveId == 32767)
                    {
                        CollectionHelper.RaiseError(1048577, "Unsupported curve");
                    }

                    try
                    {
                        if (curveId == 32767)
                        {
                            self.Key.FKey.Generate(algorithmId, bits);
                        }
                        else
                        {
                            self.Key.FKey.GenerateEC(curveId);
                        }
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                        temp = self.Key;
                        CollectionHelper.FreeAndNil(ref temp);
                        self.Key = (SshKeyHolder)temp;
                        ErrorLogger.RaiseWrapped(error, "Failed to generate key");
                    }

                    break;
                }

                // Requires a curve name, and accepts only curve ids 12 and 13.
                case 3:
                {
                    if (SBStrUtils.__Global.StringIsEmpty(curve))
                    {
                        CollectionHelper.RaiseError(1048577, "Curve is not set");
                    }

                    if (curveId != 12 &&
                    curveId != 13)
                    {
                        CollectionHelper.RaiseError(1048577, "Unsupported curve");
                    }

                    try
                    {
                        self.Key.FKey.GenerateEdDSA(curveId);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                        temp = self.Key;
                        CollectionHelper.FreeAndNil(ref temp);
                        self.Key = (SshKeyHolder)temp;
                        ErrorLogger.RaiseWrapped(error, "Failed to generate key");
                    }

                    break;
                }

                // curveId is reused here to hold the parameter set. The exact names ML-DSA-44,
                // ML-DSA-65 and ML-DSA-87 pick 44, 65 or 87. Any other name asks
                // TElMLDSAKeyMaterial for a set matching a non-zero bits, then falls back to 65;
                // for example, such a name with bits 0 ends at 65.
                case 4:
                {
                    if (CollectionHelper.SameText(algorithm, "ML-DSA-44"))
                    {
                        curveId = 44;
                    }
                    else if (CollectionHelper.SameText(algorithm, "ML-DSA-65"))
                    {
                        curveId = 65;
                    }
                    else if (CollectionHelper.SameText(algorithm, "ML-DSA-87"))
                    {
                        curveId = 87;
                    }
                    else
                    {
                        curveId = 0;
                    }

                    if (curveId == 0)
                    {
                        if (bits != 0)
                        {
                            curveId = SBPublicKeyCrypto.TElMLDSAKeyMaterial.MetaClass.Instance.GetParamSetByKeyBits(bits);
                        }

                        if (curveId == 0)
                        {
                            curveId = 65;
                        }
                    }

                    try
                    {
                        self.Key.FKey.GenerateMLDSA(curveId);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                        temp = self.Key;
                        CollectionHelper.FreeAndNil(ref temp);
                        self.Key = (SshKeyHolder)temp;
                        ErrorLogger.RaiseWrapped(error, "Failed to generate key");
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Binary parameters are not supported in either direction; both binary accessors raise the
        /// same error.
        /// </summary>
        public byte[] GetBinaryParameter(string paramName)
        {
            CollectionHelper.RaiseError(1048580, "Unsupported key parameter");
            byte[] result = default;
            return result;
        }

        /// <summary>
        /// Requires a key. Only "Headers" is recognised, compared through StringEquals with true as
        /// its third argument, and the holder's header text is encoded by the descriptor.
        /// </summary>
        public string GetStringParameter(string paramName)
        {
            var self = this;
            if (self.Key == null)
            {
                CollectionHelper.RaiseError(1048578, "No key provided");
            }

            string result = default;
            if (SBStrUtils.__Global.StringEquals(paramName, "Headers", true))
            {
                result = self.GetDescriptor().EncodeString(self.Key.FKey.Headers.Text);
            }
            else
            {
                CollectionHelper.RaiseError(1048580, "Unsupported key parameter");
            }

            return result;
        }

        public void SetBinaryParameter(string paramName, byte[] value)
        {
            CollectionHelper.RaiseError(1048580, "Unsupported key parameter");
        }

        /// <summary>
        /// Decodes the value and replaces the holder's header text. Any other name raises
        /// "Unsupported key parameter".
        /// </summary>
        public void SetStringParameter(string paramName, string value)
        {
            var self = this;
            if (self.Key == null)
            {
                CollectionHelper.RaiseError(1048578, "No key provided");
            }

            if (SBStrUtils.__Global.StringEquals(paramName, "Headers", true))
            {
                self.Key.FKey.Headers.Text = self.GetDescriptor().DecodeString(value);
            }
            else
            {
                CollectionHelper.RaiseError(1048580, "Unsupported key parameter");
            }
        }

        /// <summary>
        /// Requires a certificate whose NativeCertificate is set, and creates the holder if needed.
        /// Errors from Import are not caught here, so the holder is kept if the import fails.
        /// </summary>
        public void ImportCertificate()
        {
            var self = this;
            if (self.Certificate == null ||
            self.Certificate.NativeCertificate == null)
            {
                CollectionHelper.RaiseError(1048578, "No certificate provided");
            }

            if (self.Key == null)
            {
                self.Key = new SshKeyHolder();
            }

            self.Key.FKey.Import(self.Certificate.NativeCertificate);
        }

        /// <summary>
        /// Round-trips the key material into the holder. KeyImporter exports KeyMaterial as bytes
        /// with format 3 and an empty passphrase, and those bytes are then loaded as a private or
        /// public key. A keyKind of 2 means private and 1 means public; private wins when both are
        /// true.
        /// </summary>
        public void ImportKeyMaterial()
        {
            var self = this;
            if (self.KeyMaterial != null &&
            self.KeyMaterial.NativeKey != null)
            {
                int keyKind = 0;
                if (self.KeyMaterial.IsPrivate)
                {
                    keyKind = 2;
                }
                else if (self.KeyMaterial.IsPublic)
                {
                    keyKind = 1;
                }
                else
                {
                    CollectionHelper.RaiseError(1048578, "Invalid key type");
                }

                if (self.Key == null)
                {
                    self.Key = new SshKeyHolder();
                }

                byte[] buffer;
                KeyImporter importer = new KeyImporter(null, null);
                int errorCode;
                object temp;

                try
                {
                    importer.Key = self.KeyMaterial;
                    buffer = importer.Export(3, keyKind, "");
                    try
                    {
                        if (self.KeyMaterial.IsPrivate)
                        {
                            errorCode = self.Key.FKey.LoadPrivateKey(buffer,
                            (buffer != null) ? ((Array)buffer).Length : 0, "");
                        }
                        else
                        {
                            errorCode = self.Key.FKey.LoadPublicKey(buffer,
                            (buffer != null) ? ((Array)buffer).Length : 0);
                        }
                    }
                    catch (Exception ex)
                    {
                        // errorCode must be definitely assigned for the check after the catch. The
                        // exception path therefore sets it to -1, frees the holder and rethrows
                        // the error wrapped.
                        errorCode = -1;
                        temp = self.Key;
                        CollectionHelper.FreeAndNil(ref temp);
                        self.Key = (SshKeyHolder)temp;
                        ErrorLogger.RaiseWrapped(ex, "Failed to import key");
                    }

                    // A non-zero code from a load that did not throw is reported as "Invalid key",
                    // and in that case the holder is kept.
                    if (errorCode != 0)
                    {
                        CollectionHelper.RaiseError(1048578, "Invalid key");
                    }
                }
                finally
                {
                    // The importer is freed in finally whether the export or the load succeeded or
                    // failed.
                    temp = importer;
                    CollectionHelper.FreeAndNil(ref temp);
                    importer = (KeyImporter)temp;
                }
            }
            else
            {
                CollectionHelper.RaiseError(1048578, "No key provided");
            }
        }

        /// <summary>
        /// The properties only call the getter/setter pairs. Assigning KeyHolder therefore copies
        /// into the manager's own holder rather than storing the given instance.
        /// </summary>
        public SshKeyHolder KeyHolder
        {
            get
            {
                var self = this;
                return self.GetKeyHolder();
            }

            set
            {
                var self = this;
                self.SetKeyHolder(value);
            }
        }

        public CertificateHolder CertificateRef
        {
            get
            {
                var self = this;
                return self.GetCertificate();
            }

            set
            {
                var self = this;
                self.SetCertificate(value);
            }
        }

        public CryptoKey KeyMaterialRef
        {
            get
            {
                var self = this;
                return self.GetKeyMaterial();
            }

            set
            {
                var self = this;
                self.SetKeyMaterial(value);
            }
        }

        /// <summary>
        /// Returns the singleton descriptor, which also encodes and decodes every parameter value
        /// in this class.
        /// </summary>
        public override Framework.ManagerType GetDescriptor()
        {
            return SshKeyManager.KeyManagerDescriptor.Instance;
        }

        /// <summary>
        /// Both helpers ignore managerType and call ClearManager or ReleaseManager on
        /// ManagerBase.DescriptorBase.Default.
        /// </summary>
        public static void ClearWith(Framework.ManagerType managerType)
        {
            ManagerBase.DescriptorBase.Default.ClearManager();
        }

        public static void ReleaseWith(Framework.ManagerType managerType)
        {
            ManagerBase.DescriptorBase.Default.ReleaseManager();
        }

        /// <summary>
        /// The singleton descriptor is built once in the static constructor. CreateManager
        /// constructs managers with the given owner and context, and ClearManager and
        /// ReleaseManager route back through the static ClearWith and ReleaseWith.
        /// </summary>
        public class KeyManagerDescriptor : ManagerBase.DescriptorBase
        {
            public static readonly KeyManagerDescriptor Instance;

            protected internal KeyManagerDescriptor() : base()
            { }

            static KeyManagerDescriptor()
            {
                Instance = new SshKeyManager.KeyManagerDescriptor();
            }

            public override Type GetManagedType()
            {
                return typeof(SshKeyManager);
            }

            public override object CreateManager(object owner, object context)
            {
                return new SshKeyManager(owner, context);
            }

            public override void ClearManager()
            {
                SshKeyManager.ClearWith(this);
            }

            public override void ReleaseManager()
            {
                SshKeyManager.ReleaseWith(this);
            }
        }
    }
}
