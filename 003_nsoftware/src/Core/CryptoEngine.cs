/*
 * Wraps three encryption engines behind one component: a symmetric cipher engine, an ECIES engine
 * for elliptic-curve keys, and a JSON Web Encryption engine. The component encrypts and decrypts
 * byte arrays, files, streams, and incremental Init/Update/Final sequences. Settings kept in
 * fields (algorithm name, mode, padding, nonce, tag size, associated data, encodings, key and
 * config values) are turned into a live engine by PrepareEngines. PrepareEngines picks the JWE
 * path when either encoding is 3 or 4, the symmetric engine for symmetric key material, and the
 * ECIES engine for EC key material. The one-shot methods release that engine in a finally block,
 * while the Init methods leave it in place for the Update and Final calls that follow. Engine
 * output buffers are sized by calling each engine twice: first to learn the output length, then to
 * fill a buffer of that length.
 */
using System;
using SBJWCrypto;
using SBJSON;


namespace Core {
      
      /// <summary>
      /// Except for the two encoding setters, the public setters only store values and never touch
      /// an engine that already exists. Their values are read the next time PrepareEngines runs, so
      /// a change made between EncryptInit and EncryptFinal does not affect that running operation.
      /// </summary>
      [TypeInfo("SymmetricCrypto", 5381, "")]
      public class CryptoEngine : ProviderSettings {
            
            /// <summary>
            /// Progress sink taken from the owner in the constructor when the owner implements
            /// IProgressEvents; it stays null otherwise, and then OnEngineProgress leaves the
            /// cancel flag untouched.
            /// </summary>
            protected internal IProgressEvents ProgressListener;
            
            /// <summary>
            /// Symmetric engine that PrepareEngines builds for symmetric key material when neither
            /// encoding is 3 or 4. It is null whenever nothing is prepared. The Update and Final
            /// methods test it together with FECIESCrypto to tell whether an Init call came first.
            /// </summary>
            protected internal SBSymmetricCrypto.TElSymmetricCrypto FSymmetricKeyCrypto;
            
            /// <summary>
            /// ECIES engine that PrepareEngines builds in place of FSymmetricKeyCrypto when the key
            /// is EC key material; a single PrepareEngines run never creates both.
            /// </summary>
            protected internal SBECIESCrypto.TElECIESCrypto FECIESCrypto;
            
            /// <summary>
            /// JWE engine, created only when InputEncoding or OutputEncoding is 3 or 4. The encrypt
            /// methods serialize to compact text for encoding 3 and to JSON text for encoding 4.
            /// </summary>
            protected internal TElJWEncryption FJWEncryption;
            
            /// <summary>
            /// JWK built from KeyStore.NativeKey for the JWE path and marked for encryption use;
            /// ReleaseEngines disposes it together with FJWEncryption.
            /// </summary>
            protected internal TElJWKey JweKey;
            
            /// <summary>
            /// Numeric id resolved by ParseAlgorithmName from the algorithm part of AlgorithmName.
            /// PrepareEngines throws "Unsupported key algorithm" for 32767, and the JWE path
            /// accepts only 28677, 28678 and 28679.
            /// </summary>
            protected internal int AlgorithmId;
            
            /// <summary>
            /// Mode actually used for an operation: the mode parsed from AlgorithmName, or FMode
            /// when the name carries none. For example, "AES256-GCM" with FMode left at default
            /// gives GCM, and "AES256" with FMode set to CBC gives CBC.
            /// </summary>
            protected internal SBSymmetricCrypto.TSBSymmetricCryptoMode FCurMode;

            /// <summary>
            /// Input encoding code. The encrypt methods accept only 0 or 1. A value of 2 switches
            /// the symmetric and ECIES engines to Base64 input, and 3 or 4 makes decryption go
            /// through the JWE engine.
            /// </summary>
            protected internal int InputEncoding;

            /// <summary>
            /// Output encoding code. The decrypt methods accept only 0 or 1. A value of 2 switches
            /// the engines to Base64 output, and 3 or 4 makes encryption produce compact or JSON
            /// JWE text.
            /// </summary>
            protected internal int OutputEncoding;

            /// <summary>
            /// Combined algorithm and optional mode, such as "AES256" (the default) or
            /// "AES256-GCM". It is stored unchecked and only parsed by ParseAlgorithmName.
            /// </summary>
            protected internal string AlgorithmName;

            /// <summary>
            /// Passed only to the ECIES engine constructor; its name is read and written through
            /// the hash-algorithm helpers of CryptoHelpers.
            /// </summary>
            protected internal int EncAlgorithmId;

            /// <summary>
            /// Passed to both the symmetric and the ECIES engine constructors; its name is read and
            /// written through the digest-algorithm helpers.
            /// </summary>
            protected internal int HashAlgorithmId;

            /// <summary>
            /// Associated data, authenticated but not encrypted. For symmetric keys it is accepted
            /// only in CCM, GCM or OCB mode, and for EC keys outside JWE it is rejected. On the JWE
            /// path it is handed over as AddAuthData.
            /// </summary>
            protected internal byte[] AssociatedData;
            
            /// <summary>
            /// Mode set through SetSymmetricMode. It keeps the caller's value, while FCurMode holds
            /// the mode that PrepareEngines settles on.
            /// </summary>
            protected internal SBSymmetricCrypto.TSBSymmetricCryptoMode FMode;
            
            /// <summary>
            /// Padding passed to both the symmetric and the ECIES engine; reset to PKCS5.
            /// </summary>
            protected internal SBSymmetricCrypto.TSBSymmetricCipherPadding FPadding;
            
            /// <summary>
            /// Nonce handed to the symmetric engine only; reset to an empty array.
            /// </summary>
            protected internal byte[] Nonce;
            
            /// <summary>
            /// Authentication tag size handed to the symmetric engine; reset to 16 and stored
            /// without a range check.
            /// </summary>
            protected internal int TagSize;
            
            /// <summary>
            /// Payload size handed to the symmetric engine; reset to 0.
            /// </summary>
            protected internal int PayloadSize;

            /// <summary>
            /// The component's own key object, filled from the caller's key by SetKeyHolder and
            /// disposed by SetKeyHolder, ResetSettings and DisposeManaged. PrepareEngines requires
            /// it to be set, and its NativeKey must be symmetric or EC key material.
            /// </summary>
            protected internal CryptoKey2 KeyStore;

            /// <summary>
            /// When true, the JWE engine compresses the plaintext with Deflate; it has no effect on
            /// the symmetric or ECIES paths. Set through the "Compress" config key.
            /// </summary>
            protected internal bool Compress;

            /// <summary>
            /// Copied into the symmetric engine's CTRLittleEndian property; set through the
            /// "CTRLittleEndian" config key.
            /// </summary>
            protected internal bool CtrLittleEndian;

            /// <summary>
            /// Only stored and reported through the "TempPath" config key within this class.
            /// </summary>
            protected internal string TempPath;
            
            /// <summary>
            /// JWE key management algorithm, set from a string through the "KeyAlgorithm" config
            /// key and copied into FJWEncryption by PrepareEngines; it is jwkalUnknown after a
            /// reset.
            /// </summary>
            protected internal TSBJWKeyAlgorithm FKeyAlgorithm;
            
            /// <summary>
            /// Puts every setting back to its default and drops any live engine and the held key.
            /// It is called by the constructor and by ClearState, so a cleared component behaves
            /// like a freshly created one.
            /// </summary>
            internal void ResetSettings() {
                  // Engines are released before the key is disposed, the same order DisposeManaged
                  // uses.
                  ReleaseEngines();
                  // Passing null disposes the current key copy and leaves KeyStore null, so any
                  // later operation fails in PrepareEngines with "No key provided" until a key is
                  // set again.
                  SetKeyHolder(null);
                  InputEncoding = 0;
                  OutputEncoding = 0;
                  // The default name carries no mode part, so the SymmetricMode property decides
                  // the mode unless the name is changed to include one.
                  AlgorithmName = "AES256";
                  EncAlgorithmId = 32767;
                  HashAlgorithmId = 32767;
                  AssociatedData = SBUtils.__Global.EmptyArray();
                  FMode = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault;
                  FPadding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
                  Nonce = SBUtils.__Global.EmptyArray();
                  TagSize = 16;
                  PayloadSize = 0;
                  Compress = false;
                  CtrLittleEndian = false;
                  TempPath = "";
                  FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalUnknown;
            }
            
            /// <summary>
            /// Maps the mode enum, by its ordinal, to the integer mode code that GetBlockSize and
            /// GetDefaultKeySize pass to the crypto provider. Ordinals 1, 2 and 6 keep their
            /// number, 3 and 4 swap, 5 becomes 7 and 7 becomes 8. Any other ordinal, including 0,
            /// becomes 0. For example, an ordinal of 3 hits the third case and returns 4.
            /// </summary>
            protected internal int ConvertSymmetricCryptoMode(SBSymmetricCrypto.TSBSymmetricCryptoMode Value) {
                  int result;
                  SBSymmetricCrypto.TSBSymmetricCryptoMode mode = Value;
                  switch ((int)mode) {
                        case 1 : result = 1;
                        break;
                        
                        case 2 : result = 2;
                        break;
                        
                        case 3 : result = 4;
                        break;
                        
                        case 4 : result = 3;
                        break;
                        
                        case 6 : result = 6;
                        break;
                        
                        case 5 : result = 7;
                        break;
                        
                        case 7 : result = 8;
                        break;
                        
                        default : result = 0;
                        break;
                        
                  }
                  return result;
            }
            
            /// <summary>
            /// Splits AlgorithmName into an algorithm part and a mode part and resolves both
            /// through CryptoHelpers, leaving the results in AlgorithmId and FCurMode. A space
            /// separator is tried before a hyphen, so "AES256 GCM" and "AES256-GCM" both give
            /// "AES256" and "GCM". FMode is not consulted here; PrepareEngines merges it in
            /// afterwards.
            /// </summary>
            protected internal void ParseAlgorithmName() {
                  string algName;
                  string modeName;
                  // Only when both splits fail, meaning the name has neither separator, is the
                  // whole name taken as the algorithm with an empty mode name.
                  if (!SBStrUtils.__Global.StringSplitPV(AlgorithmName, out algName, out modeName, ' ') && !SBStrUtils.__Global.StringSplitPV(AlgorithmName, out algName, out modeName, '-')) {
                        algName = AlgorithmName;
                        modeName = "";
                  }
                  AlgorithmId = CryptoHelpers.GetSymmetricAlgorithmId(algName);
                  FCurMode = CryptoHelpers.GetSymmetricMode(modeName);
            }
            
            /// <summary>
            /// Builds the engine objects for one operation from the current settings. Earlier
            /// engines are released first, so afterwards exactly one of the JWE pair, the symmetric
            /// engine or the ECIES engine exists. The checks run in a fixed order: algorithm id,
            /// mode conflict, key present, key type. Each failure throws code 1048578 before any
            /// engine is created. Encrypt, EncryptFile, EncryptStream and their decrypt twins
            /// release the engine in finally, while the two Init methods keep it for the Update and
            /// Final calls.
            /// </summary>
            protected internal void PrepareEngines() {
                  ReleaseEngines();
                  ParseAlgorithmName();
                  // 32767 is the id this code treats as an algorithm it cannot use, so an
                  // unrecognized name stops here.
                  if (AlgorithmId == 32767) {
                        ValueUtilities.ThrowWithCode(1048578, "Unsupported key algorithm");
                  }
                  // A conflict exists only when both the name and FMode carry a non-default mode
                  // and they differ. For example, "AES256-GCM" with FMode CBC throws, while the
                  // same name with FMode GCM or default passes.
                  if (FCurMode != SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault && FMode != SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault && FMode != FCurMode) {
                        ValueUtilities.ThrowWithCode(1048578, "The mode in the encryption algorithm differs from that specified in the property");
                  }
                  // When the name has no mode, the SymmetricMode property supplies it; if that is
                  // default too, FCurMode stays cmDefault.
                  if (FCurMode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault) {
                        FCurMode = FMode;
                  }
                  if (KeyStore == null) {
                        ValueUtilities.ThrowWithCode(1048578, "No key provided");
                  }
                  // Only these two key types are accepted. The type of NativeKey later decides
                  // between the symmetric engine and the ECIES engine.
                  if (!(KeyStore.NativeKey is SBSymmetricCrypto.TElSymmetricKeyMaterial) && !(KeyStore.NativeKey is SBPublicKeyCrypto.TElECKeyMaterial)) {
                        ValueUtilities.ThrowWithCode(1048578, "Invalid key type");
                  }
                  // JWE is chosen when either encoding is 3 or 4. Before calling here, the public
                  // methods reject 3 and 4 on the side where they do not apply: input for
                  // encryption, output for decryption.
                  if (InputEncoding == 3 || InputEncoding == 4 || OutputEncoding == 3 || OutputEncoding == 4) {
                        // The JWE path in this class works only with symmetric key material, so an
                        // EC key is refused before the JWE engine is created.
                        if (KeyStore.NativeKey is SBPublicKeyCrypto.TElECKeyMaterial) {
                              ValueUtilities.ThrowWithCode(1048578, "Unsupported key type");
                        }
                        FJWEncryption = new TElJWEncryption();
                        FJWEncryption.KeyAlgorithm = FKeyAlgorithm;
                        object obj;
                        // The algorithm id selects the key length and the mode selects between GCM
                        // and CBC with HMAC, with default counting as CBC. For example, id 28679
                        // with GCM gives A256GCM, with CBC or default gives A256CBC_HS512, and
                        // with any other mode the engine is disposed and the call throws.
                        switch (AlgorithmId) {
                              case 28677 : if (FCurMode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmGCM) {
                                    FJWEncryption.EncAlgorithm = TSBJWEncAlgorithm.jwealA128GCM;
                              }
                              else {
                                    if (FCurMode != SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC && FCurMode != SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault) {
                                          // The half-built JWE engine is disposed and the field
                                          // cleared before throwing, so no JWE engine is left
                                          // behind after the failure.
                                          obj = FJWEncryption;
                                          ValueUtilities.DisposeAndNull(ref obj);
                                          FJWEncryption = (TElJWEncryption) obj;
                                          FJWEncryption = null;
                                          ValueUtilities.ThrowWithCode(1048578, "Unsupported encryption algorithm");
                                          break;
                                          
                                    }
                                    FJWEncryption.EncAlgorithm = TSBJWEncAlgorithm.jwealA128CBC_HS256;
                              }
                              break;
                              
                              case 28678 : if (FCurMode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmGCM) {
                                    FJWEncryption.EncAlgorithm = TSBJWEncAlgorithm.jwealA192GCM;
                              }
                              else {
                                    if (FCurMode != SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC && FCurMode != SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault) {
                                          obj = FJWEncryption;
                                          ValueUtilities.DisposeAndNull(ref obj);
                                          FJWEncryption = (TElJWEncryption) obj;
                                          FJWEncryption = null;
                                          ValueUtilities.ThrowWithCode(1048578, "Unsupported encryption algorithm");
                                          break;
                                          
                                    }
                                    FJWEncryption.EncAlgorithm = TSBJWEncAlgorithm.jwealA192CBC_HS384;
                              }
                              break;
                              
                              case 28679 : if (FCurMode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmGCM) {
                                    FJWEncryption.EncAlgorithm = TSBJWEncAlgorithm.jwealA256GCM;
                              }
                              else {
                                    if (FCurMode != SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC && FCurMode != SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault) {
                                          obj = FJWEncryption;
                                          ValueUtilities.DisposeAndNull(ref obj);
                                          FJWEncryption = (TElJWEncryption) obj;
                                          FJWEncryption = null;
                                          ValueUtilities.ThrowWithCode(1048578, "Unsupported encryption algorithm");
                                          break;
                                          
                                    }
                                    FJWEncryption.EncAlgorithm = TSBJWEncAlgorithm.jwealA256CBC_HS512;
                              }
                              break;
                              
                              // Any other algorithm id has no JWE content encryption counterpart
                              // here, so the engine is discarded and the call throws.
                              default : obj = FJWEncryption;
                              ValueUtilities.DisposeAndNull(ref obj);
                              FJWEncryption = (TElJWEncryption) obj;
                              FJWEncryption = null;
                              ValueUtilities.ThrowWithCode(1048578, "Unsupported encryption algorithm");
                              break;
                              
                        }
                        // Compression is set only on the JWE engine; the symmetric and ECIES paths
                        // ignore the Compress setting.
                        if (Compress) {
                              FJWEncryption.Compression = TSBJWCompression.jwcDeflate;
                        }
                        // The JWK is loaded from the same native key material the other paths use,
                        // and marked for encryption use so the JWE engine can apply it when
                        // encrypting and decrypting.
                        JweKey = new TElJWKey(FJWEncryption);
                        JweKey.LoadFromKeyMaterial(KeyStore.NativeKey);
                        JweKey.KeyUse = TSBJWKeyUse.jwuseEncryption;
                  }
                  else {
                        // Non-JWE path: the key type chooses between the symmetric engine and the
                        // ECIES engine.
                        if (KeyStore.NativeKey is SBSymmetricCrypto.TElSymmetricKeyMaterial) {
                              // Non-empty associated data is allowed only in the three AEAD modes,
                              // since only their code paths feed it to the engine. For example,
                              // associated data with CBC throws here before an engine exists,
                              // while an empty array passes in any mode.
                              if ((AssociatedData != null ? AssociatedData.Length : 0) > 0 && FCurMode != SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCCM && FCurMode != SBSymmetricCrypto.TSBSymmetricCryptoMode.cmGCM && FCurMode != SBSymmetricCrypto.TSBSymmetricCryptoMode.cmOCB) {
                                    ValueUtilities.ThrowWithCode(1048578, "Unsupported mode for not empty associated data");
                              }
                              FSymmetricKeyCrypto = new SBSymmetricCrypto.TElSymmetricCrypto(AlgorithmId, HashAlgorithmId, FCurMode, (SBCryptoProv.TElCustomCryptoProvider) null);
                              // Progress reports from the engine reach OnEngineProgress, which
                              // forwards them to ProgressListener and can pass a cancel request
                              // back.
                              FSymmetricKeyCrypto.OnProgress += new SBTypes.TSBProgressEvent(OnEngineProgress);
                              FSymmetricKeyCrypto.KeyMaterial = KeyStore.NativeKey as SBSymmetricCrypto.TElSymmetricKeyMaterial;
                              FSymmetricKeyCrypto.Padding = FPadding;
                              FSymmetricKeyCrypto.Nonce = Nonce;
                              FSymmetricKeyCrypto.TagSize = TagSize;
                              FSymmetricKeyCrypto.PayloadSize = PayloadSize;
                              FSymmetricKeyCrypto.CTRLittleEndian = CtrLittleEndian;
                              // Only encoding 2 changes the engine's encoding; 0 and 1 leave the
                              // engine's own default in place.
                              if (InputEncoding == 2) {
                                    FSymmetricKeyCrypto.InputEncoding = SBSymmetricCrypto.TSBSymmetricCryptoEncoding.skeBase64;
                              }
                              if (OutputEncoding == 2) {
                                    FSymmetricKeyCrypto.OutputEncoding = SBSymmetricCrypto.TSBSymmetricCryptoEncoding.skeBase64;
                              }
                        }
                        else {
                              // The ECIES engine takes no associated data, so any non-empty value
                              // is refused instead of being silently left out.
                              if ((AssociatedData != null ? AssociatedData.Length : 0) > 0) {
                                    ValueUtilities.ThrowWithCode(1048578, "Unsupported key type for not empty associated data");
                              }
                              // EncAlgorithmId is used only by this constructor; the symmetric
                              // engine does not receive it, nor the nonce, tag size, payload size
                              // or CTR setting.
                              FECIESCrypto = new SBECIESCrypto.TElECIESCrypto(AlgorithmId, EncAlgorithmId, HashAlgorithmId, (SBCryptoProv.TElCustomCryptoProvider) null);
                              FECIESCrypto.OnProgress += new SBTypes.TSBProgressEvent(OnEngineProgress);
                              FECIESCrypto.KeyMaterial = KeyStore.NativeKey as SBPublicKeyCrypto.TElECKeyMaterial;
                              FECIESCrypto.Padding = FPadding;
                              if (InputEncoding == 2) {
                                    FECIESCrypto.InputEncoding = SBSymmetricCrypto.TSBSymmetricCryptoEncoding.skeBase64;
                              }
                              if (OutputEncoding == 2) {
                                    FECIESCrypto.OutputEncoding = SBSymmetricCrypto.TSBSymmetricCryptoEncoding.skeBase64;
                              }
                        }
                  }
            }
            
            /// <summary>
            /// Disposes and clears each of the four engine fields that is set; when all of them are
            /// null it does nothing. It runs at the start of PrepareEngines, in the finally of
            /// every one-shot operation, in ResetSettings and in DisposeManaged.
            /// </summary>
            protected internal void ReleaseEngines() {
                  object obj;
                  if (FSymmetricKeyCrypto != null) {
                        // DisposeAndNull takes an object by reference, so each field goes through
                        // a local object variable and is then set to null explicitly.
                        obj = FSymmetricKeyCrypto;
                        ValueUtilities.DisposeAndNull(ref obj);
                        FSymmetricKeyCrypto = (SBSymmetricCrypto.TElSymmetricCrypto) obj;
                        FSymmetricKeyCrypto = null;
                  }
                  if (FECIESCrypto != null) {
                        obj = FECIESCrypto;
                        ValueUtilities.DisposeAndNull(ref obj);
                        FECIESCrypto = (SBECIESCrypto.TElECIESCrypto) obj;
                        FECIESCrypto = null;
                  }
                  if (JweKey != null) {
                        obj = JweKey;
                        ValueUtilities.DisposeAndNull(ref obj);
                        JweKey = (TElJWKey) obj;
                        JweKey = null;
                  }
                  if (FJWEncryption != null) {
                        obj = FJWEncryption;
                        ValueUtilities.DisposeAndNull(ref obj);
                        FJWEncryption = (TElJWEncryption) obj;
                        FJWEncryption = null;
                  }
            }
            
            /// <summary>
            /// Encrypts from the current position of input to its end with the symmetric engine, in
            /// chunks of at most 16384 bytes. EncryptFile and EncryptStream use it for CCM, GCM and
            /// OCB. The steps must run in this order: set the associated data size for CCM,
            /// initialize, feed the associated data, leave the associated-data phase, encrypt the
            /// chunks, finalize. For example, 40000 remaining bytes are read as 16384, 16384 and
            /// 7232.
            /// </summary>
            protected internal void EncryptStreamChunked(System.IO.Stream input, System.IO.Stream output) {
                  int read;
                  int outLen;
                  long remaining;
                  byte[] buffer = null;
                  byte[] outBuf = null;
                  // CCM needs the associated data length before initialization; the other modes
                  // skip this step.
                  if (FCurMode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCCM) {
                        FSymmetricKeyCrypto.AssociatedDataSize = AssociatedData != null ? AssociatedData.Length : 0;
                  }
                  FSymmetricKeyCrypto.InitializeEncryption();
                  // Associated data is fed through EncryptUpdate while the engine is still in its
                  // associated-data phase. A one-byte buffer with outLen 1 is supplied, and
                  // nothing from this call is written to output.
                  if (AssociatedData != null && AssociatedData.Length > 0) {
                        SBUtils.__Global.SetLength(ref outBuf, 1);
                        outLen = 1;
                        FSymmetricKeyCrypto.EncryptUpdate(AssociatedData, 0, AssociatedData.Length, ref outBuf, 0, ref outLen);
                  }
                  // Setting AssociatedData to false after the associated data has been fed ends
                  // that phase, so the EncryptUpdate calls in the loop handle payload.
                  if ((FCurMode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCCM || FCurMode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmOCB) || FCurMode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmGCM) {
                        FSymmetricKeyCrypto.AssociatedData = false;
                  }
                  // Input must support Length and Position, since the amount left to read is
                  // computed once from them. Each pass then subtracts what Read returned.
                  remaining = input.Length - input.Position;
                  SBUtils.__Global.SetLength(ref buffer, 16384);
                  while (remaining > 0L) {
                        read = input.Read(buffer, 0, (int) (SBUtils.__Global.Min(16384L, remaining)));
                        remaining -= read;
                        // The first EncryptUpdate, made with outLen 0, reports the output size for
                        // this chunk. The buffer is resized to that size and the same chunk is
                        // passed again to obtain the bytes, which relies on the sizing call not
                        // consuming the chunk.
                        outLen = 0;
                        FSymmetricKeyCrypto.EncryptUpdate(buffer, 0, read, ref outBuf, 0, ref outLen);
                        SBUtils.__Global.SetLength(ref outBuf, outLen);
                        FSymmetricKeyCrypto.EncryptUpdate(buffer, 0, read, ref outBuf, 0, ref outLen);
                        output.Write(outBuf, 0, outLen);
                  }
                  // Finalization uses the same two-step sizing on an emptied buffer; any final
                  // bytes the engine returns are written after the last chunk.
                  outLen = 0;
                  SBUtils.__Global.SetLength(ref outBuf, outLen);
                  FSymmetricKeyCrypto.FinalizeEncryption(ref outBuf, 0, ref outLen);
                  SBUtils.__Global.SetLength(ref outBuf, outLen);
                  FSymmetricKeyCrypto.FinalizeEncryption(ref outBuf, 0, ref outLen);
                  if (outLen > 0) {
                        output.Write(outBuf, 0, outLen);
                  }
            }
            
            /// <summary>
            /// Mirror of EncryptStreamChunked for decryption with the same steps in the same order.
            /// Output of each chunk is written as soon as DecryptUpdate returns it, and whatever
            /// FinalizeDecryption returns is written last. For CCM the associated data size is set
            /// before InitializeDecryption, exactly as during encryption.
            /// </summary>
            protected internal void DecryptStreamChunked(System.IO.Stream input, System.IO.Stream output) {
                  int read;
                  int outLen;
                  long remaining;
                  byte[] buffer = null;
                  byte[] outBuf = null;
                  // CCM needs the associated data length before InitializeDecryption, as in
                  // encryption.
                  if (FCurMode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCCM) {
                        FSymmetricKeyCrypto.AssociatedDataSize = AssociatedData != null ? AssociatedData.Length : 0;
                  }
                  FSymmetricKeyCrypto.InitializeDecryption();
                  // The associated data goes through DecryptUpdate during the associated-data
                  // phase into a one-byte scratch buffer that is never written out.
                  if (AssociatedData != null && AssociatedData.Length > 0) {
                        SBUtils.__Global.SetLength(ref outBuf, 1);
                        outLen = 1;
                        FSymmetricKeyCrypto.DecryptUpdate(AssociatedData, 0, AssociatedData.Length, ref outBuf, 0, ref outLen);
                  }
                  // Ends the associated-data phase so the loop's DecryptUpdate calls handle
                  // ciphertext.
                  if ((FCurMode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCCM || FCurMode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmGCM) || FCurMode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmOCB) {
                        FSymmetricKeyCrypto.AssociatedData = false;
                  }
                  remaining = input.Length - input.Position;
                  SBUtils.__Global.SetLength(ref buffer, 16384);
                  while (remaining > 0L) {
                        read = input.Read(buffer, 0, (int) (SBUtils.__Global.Min(16384L, remaining)));
                        remaining -= read;
                        // Same two-step sizing as in encryption: the first call reports the
                        // length, and the second fills a buffer of that length from the same
                        // chunk.
                        outLen = 0;
                        FSymmetricKeyCrypto.DecryptUpdate(buffer, 0, read, ref outBuf, 0, ref outLen);
                        SBUtils.__Global.SetLength(ref outBuf, outLen);
                        FSymmetricKeyCrypto.DecryptUpdate(buffer, 0, read, ref outBuf, 0, ref outLen);
                        output.Write(outBuf, 0, outLen);
                  }
                  // FinalizeDecryption is sized and called the same way; only a non-empty result
                  // is written.
                  outLen = 0;
                  SBUtils.__Global.SetLength(ref outBuf, outLen);
                  FSymmetricKeyCrypto.FinalizeDecryption(ref outBuf, 0, ref outLen);
                  SBUtils.__Global.SetLength(ref outBuf, outLen);
                  FSymmetricKeyCrypto.FinalizeDecryption(ref outBuf, 0, ref outLen);
                  if (outLen > 0) {
                        output.Write(outBuf, 0, outLen);
                  }
            }
            
            /// <summary>
            /// Bridges the engines' progress event to ProgressListener. The cancel flag is packed
            /// into an array so the listener can change it, then unpacked back into the ref
            /// parameter that returns to the engine. Without a listener the engine's flag is
            /// returned as it came.
            /// </summary>
            protected internal void OnEngineProgress(object sender, long total, long current, ref bool cancel) {
                  bool[] packed;
                  if (ProgressListener != null) {
                        packed = ValueUtilities.PackBool(cancel);
                        ProgressListener.FireProgress(total, current, packed);
                        cancel = ValueUtilities.UnpackBool(packed);
                  }
            }
            public int GetInputEncoding() {
                  int result = InputEncoding;

                  return result;
            }
            /// <summary>
            /// Refuses any change while a symmetric or JWE engine exists, with code 1048579; such
            /// an engine can remain after EncryptInit or DecryptInit. The switch on ~value rejects
            /// exactly -1 through -5, since ~(-1) is 0 and ~(-5) is 4. For example, -3 gives case 2
            /// and throws code 1048580, while 2 gives -3 and is stored. All other values are stored
            /// unchanged.
            /// </summary>
            public void SetInputEncoding([Label("CryptoEncodingType")] int value) {
                  if (FSymmetricKeyCrypto != null || FJWEncryption != null) {
                        ValueUtilities.ThrowWithCode(1048579, "Cannot change encoding for initialized function");
                  }
                  switch (~value) {
                        case 0 :
                        case 1 :
                        case 2 :
                        case 3 :
                        case 4 : ValueUtilities.ThrowWithCode(1048580, "Unsupported input encoding");
                        break;
                        
                        default : break;
                        
                  }
                  InputEncoding = value;
            }
            public int GetOutputEncoding() {
                  int result = OutputEncoding;

                  return result;
            }
            
            /// <summary>
            /// Same rules as SetInputEncoding: blocked while a symmetric or JWE engine exists, and
            /// only -1 through -5 rejected through the ~value switch. For example, 4 gives ~4 = -5,
            /// falls to default and is stored.
            /// </summary>
            public void SetOutputEncoding([Label("CryptoEncodingType")] int value) {
                  if (FSymmetricKeyCrypto != null || FJWEncryption != null) {
                        ValueUtilities.ThrowWithCode(1048579, "Cannot change encoding for initialized function");
                  }
                  switch (~value) {
                        case 0 :
                        case 1 :
                        case 2 :
                        case 3 :
                        case 4 : ValueUtilities.ThrowWithCode(1048580, "Unsupported output encoding");
                        break;
                        
                        default : break;
                        
                  }
                  OutputEncoding = value;
            }
            
            public string GetAlgorithmName() {
                  string result = AlgorithmName;

                  return result;
            }
            
            /// <summary>
            /// The name is stored without validation. Parsing and rejection happen later in
            /// PrepareEngines, or in the block size, key size and block cipher queries.
            /// </summary>
            public void SetAlgorithmName(string value) {
                  AlgorithmName = value;
            }
            
            /// <summary>
            /// EncAlgorithmId is converted through the hash-algorithm helpers of CryptoHelpers, not
            /// the symmetric ones.
            /// </summary>
            public string GetEncAlgorithmName() {
                  string result = CryptoHelpers.GetHashAlgorithmName(EncAlgorithmId);

                  return result;
            }
            
            /// <summary>
            /// The string is resolved to an id right away, so what GetEncAlgorithmName returns is
            /// the helper's name for that id, which need not match the string passed in.
            /// </summary>
            public void SetEncAlgorithmName(string value) {
                  EncAlgorithmId = CryptoHelpers.GetHashAlgorithmId(value);
            }
            
            /// <summary>
            /// HashAlgorithmId is converted through the digest-algorithm helpers, which differ from
            /// the ones used for the ECIES encryption algorithm.
            /// </summary>
            public string GetHashAlgorithmName() {
                  string result = CryptoHelpers.GetDigestAlgorithmName(HashAlgorithmId);

                  return result;
            }
            
            public void SetHashAlgorithmName(string value) {
                  HashAlgorithmId = CryptoHelpers.GetDigestAlgorithmId(value);
            }
            
            public byte[] GetAssociatedData() {
                  byte[] result = AssociatedData;

                  return result;
            }
            
            /// <summary>
            /// Read by PrepareEngines for its mode checks, by the chunked stream helpers and the
            /// Init methods for the associated-data phase, and by the AEAD and JWE calls.
            /// </summary>
            public void SetAssociatedData(byte[] value) {
                  AssociatedData = SBBufferUtils.__Global.CloneArray(value);
            }
            /// <summary>
            /// Reports FMode, the property value, converted by ModeConverter; the mode in
            /// AlgorithmName is not reflected here.
            /// </summary>
            public int GetSymmetricMode() {
                  int result = ModeConverter.GetSymmetricCryptoMode(FMode);

                  return result;
            }
            
            /// <summary>
            /// ModeConverter turns the integer into the enum stored in FMode; PrepareEngines checks
            /// it against the name's mode.
            /// </summary>
            public void SetSymmetricMode([Label("SymmetricCryptoMode")] int value) {
                  FMode = ModeConverter.SetSymmetricCryptoMode(value);
            }
            /// <summary>
            /// Padding round-trips through ModeConverter in both directions, and the enum is handed
            /// to the engines at PrepareEngines.
            /// </summary>
            public int GetPadding() {
                  int result = ModeConverter.GetSymmetricCipherPadding(FPadding);

                  return result;
            }
            
            public void SetPadding([Label("SymmetricCryptoMode")] int value) {
                  FPadding = ModeConverter.SetSymmetricCipherPadding(value);
            }
            public byte[] GetNonce() {
                  byte[] result = Nonce;

                  return result;
            }
            
            /// <summary>
            /// Only the symmetric engine receives the nonce, at the next PrepareEngines; it is
            /// stored without any length check.
            /// </summary>
            public void SetNonce(byte[] value) {
                  Nonce = SBBufferUtils.__Global.CloneArray(value);
            }
            public int GetTagSize() {
                  int result = TagSize;

                  return result;
            }
            
            /// <summary>
            /// Stored as given; the symmetric engine receives it at the next PrepareEngines.
            /// </summary>
            public void SetTagSize(int value) {
                  TagSize = value;
            }
            public int GetPayloadSize() {
                  int result = PayloadSize;

                  return result;
            }
            
            /// <summary>
            /// Stored as given and handed only to the symmetric engine.
            /// </summary>
            public void SetPayloadSize(int value) {
                  PayloadSize = value;
            }
            /// <summary>
            /// When no symmetric or ECIES engine exists, AlgorithmName is parsed again so that
            /// AlgorithmId and FCurMode match the current name; FCurMode then reflects only the
            /// name's mode. The default crypto provider is asked for the block size property of
            /// that algorithm in the mode code from ConvertSymmetricCryptoMode, and the integer is
            /// read from offset 0 of the returned buffer.
            /// </summary>
            public int GetBlockSize() {
                  if (FSymmetricKeyCrypto == null && FECIESCrypto == null) {
                        ParseAlgorithmName();
                  }
                  int result = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(SBCryptoProvManager.__Global.DefaultCryptoProviderManager().DefaultCryptoProvider.GetAlgorithmProperty(AlgorithmId, ConvertSymmetricCryptoMode(FCurMode), (byte[]) (SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE)), 0);

                  return result;
            }
            /// <summary>
            /// Works like GetBlockSize but asks the provider for the default key size property,
            /// using the same re-parsing rule when no engine exists.
            /// </summary>
            public int GetDefaultKeySize() {
                  if (FSymmetricKeyCrypto == null && FECIESCrypto == null) {
                        ParseAlgorithmName();
                  }
                  int result = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(SBCryptoProvManager.__Global.DefaultCryptoProviderManager().DefaultCryptoProvider.GetAlgorithmProperty(AlgorithmId, ConvertSymmetricCryptoMode(FCurMode), (byte[]) (SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE)), 0);

                  return result;
            }
            /// <summary>
            /// Re-parses the name under the same rule as GetBlockSize and returns true only when
            /// the provider reports algorithm class 2 for AlgorithmId; the mode plays no part.
            /// </summary>
            public bool IsBlockCipher() {
                  if (FSymmetricKeyCrypto == null && FECIESCrypto == null) {
                        ParseAlgorithmName();
                  }
                  bool result = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().DefaultCryptoProvider.GetAlgorithmClass(AlgorithmId) == 2;

                  return result;
            }
            /// <summary>
            /// Returns the component's own copy of the key, not the object that was passed to
            /// SetKeyHolder.
            /// </summary>
            public CryptoKey2 GetKeyHolder() {
                  CryptoKey2 result = KeyStore;

                  return result;
            }
            
            /// <summary>
            /// The component never keeps the caller's object: it disposes its current copy and
            /// creates a new CryptoKey2 filled by CopyFrom, so the caller keeps ownership of what
            /// it passed. Passing the object already held does nothing because of the identity
            /// check, and passing null only disposes the current copy.
            /// </summary>
            public void SetKeyHolder(CryptoKey2 value) {
                  object obj;
                  if (value != KeyStore) {
                        if (KeyStore != null) {
                              // The finally clears KeyStore even if disposing the old key throws,
                              // so the field never points at a half-disposed object.
                              try {
                                    obj = KeyStore;
                                    ValueUtilities.DisposeAndNull(ref obj);
                                    KeyStore = (CryptoKey2) obj;
                              }
                              finally {
                                    KeyStore = null;
                              }
                        }
                        // A fresh CryptoKey2 is made for each new key rather than reusing the old
                        // instance.
                        if (StreamUtils.IsNotNull(value)) {
                              KeyStore = new CryptoKey2();
                              KeyStore.CopyFrom(value as CloneableItem);
                        }
                  }
            }
            
            /// <summary>
            /// Handles four config names, compared case-insensitively, and passes any other name to
            /// the base class. For example, "compress" returns the Compress flag formatted by the
            /// descriptor's converter, and "KeyAlgorithm" returns an empty string while no key
            /// algorithm is set.
            /// </summary>
            protected internal override string GetConfig(string name) {
                  string result;
                  if (ValueUtilities.EqualsIgnoreCase(name, "Compress")) {
                        result = GetConverter().FormatBool(Compress);
                  }
                  else {
                        if (ValueUtilities.EqualsIgnoreCase(name, "CTRLittleEndian")) {
                              result = GetConverter().FormatBool(CtrLittleEndian);
                        }
                        else {
                              if (ValueUtilities.EqualsIgnoreCase(name, "TempPath")) {
                                    result = GetConverter().FormatString(TempPath);
                              }
                              else {
                                    if (ValueUtilities.EqualsIgnoreCase(name, "KeyAlgorithm")) {
                                          result = GetConverter().FormatString(GetKeyAlgorithmName());
                                    }
                                    else {
                                          result = base.GetConfig(name);
                                    }
                              }
                        }
                  }
                  return result;
            }
            
            /// <summary>
            /// Mirror of GetConfig for the same four names. A "KeyAlgorithm" value goes through
            /// SetKeyAlgorithm, which throws 1048580 for a name it does not know; other names go to
            /// the base class.
            /// </summary>
            protected internal override void SetConfig(string name, string value) {
                  if (ValueUtilities.EqualsIgnoreCase(name, "Compress")) {
                        Compress = GetConverter().ParseBoolValue(value);
                  }
                  else {
                        if (ValueUtilities.EqualsIgnoreCase(name, "CTRLittleEndian")) {
                              CtrLittleEndian = GetConverter().ParseBoolValue(value);
                        }
                        else {
                              if (ValueUtilities.EqualsIgnoreCase(name, "TempPath")) {
                                    TempPath = GetConverter().FormatRaw(value);
                              }
                              else {
                                    if (ValueUtilities.EqualsIgnoreCase(name, "KeyAlgorithm")) {
                                          SetKeyAlgorithm(GetConverter().FormatRaw(value));
                                    }
                                    else {
                                          base.SetConfig(name, value);
                                    }
                              }
                        }
                  }
            }
            
            /// <summary>
            /// The base class state is cleared first, then ResetSettings restores this class's
            /// settings and drops its engines and key.
            /// </summary>
            protected internal override void ClearState() {
                  base.ClearState();
                  ResetSettings();
            }
            
            /// <summary>
            /// Maps FKeyAlgorithm to its standard JWE "alg" name. Together with SetKeyAlgorithm it
            /// covers the same 17 names, so a name that was set reads back in its canonical
            /// spelling. jwkalUnknown and any value not listed give ValueUtilities.Empty().
            /// </summary>
            protected internal string GetKeyAlgorithmName() {
                  string result;

                  switch (FKeyAlgorithm) {
                        case TSBJWKeyAlgorithm.jwkalDirect : result = "dir";
                        break;
                        
                        case TSBJWKeyAlgorithm.jwkalRSA1_5 : result = "RSA1_5";
                        break;
                        
                        case TSBJWKeyAlgorithm.jwkalRSA_OAEP : result = "RSA-OAEP";
                        break;
                        
                        case TSBJWKeyAlgorithm.jwkalRSA_OAEP_256 : result = "RSA-OAEP-256";
                        break;
                        
                        case TSBJWKeyAlgorithm.jwkalA128KW : result = "A128KW";
                        break;
                        
                        case TSBJWKeyAlgorithm.jwkalA192KW : result = "A192KW";
                        break;
                        
                        case TSBJWKeyAlgorithm.jwkalA256KW : result = "A256KW";
                        break;
                        
                        case TSBJWKeyAlgorithm.jwkalECDH_ES : result = "ECDH-ES";
                        break;
                        
                        case TSBJWKeyAlgorithm.jwkalECDH_ES_A128KW : result = "ECDH-ES+A128KW";
                        break;
                        
                        case TSBJWKeyAlgorithm.jwkalECDH_ES_A192KW : result = "ECDH-ES+A192KW";
                        break;
                        
                        case TSBJWKeyAlgorithm.jwkalECDH_ES_A256KW : result = "ECDH-ES+A256KW";
                        break;
                        
                        case TSBJWKeyAlgorithm.jwkalA128GCMKW : result = "A128GCMKW";
                        break;
                        
                        case TSBJWKeyAlgorithm.jwkalA192GCMKW : result = "A192GCMKW";
                        break;
                        
                        case TSBJWKeyAlgorithm.jwkalA256GCMKW : result = "A256GCMKW";
                        break;
                        
                        case TSBJWKeyAlgorithm.jwkalPBES2_HS256_A128KW : result = "PBES2-HS256+A128KW";
                        break;
                        
                        case TSBJWKeyAlgorithm.jwkalPBES2_HS384_A192KW : result = "PBES2-HS384+A192KW";
                        break;
                        
                        case TSBJWKeyAlgorithm.jwkalPBES2_HS512_A256KW : result = "PBES2-HS512+A256KW";
                        break;
                        
                        default : result = ValueUtilities.Empty();
                        break;
                        
                  }
                  return result;
            }
            
            /// <summary>
            /// Matches the 17 names case-insensitively, so "a256kw" sets jwkalA256KW and
            /// GetKeyAlgorithmName then returns "A256KW". An empty string resets the value to
            /// jwkalUnknown. Any other string throws 1048580 and leaves FKeyAlgorithm as it was.
            /// </summary>
            protected internal void SetKeyAlgorithm(string value) {
                  if (SBStrUtils.__Global.StringIsEmpty(value)) {
                        FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalUnknown;
                  }
                  else {
                        if (ValueUtilities.EqualsIgnoreCase(value, "dir")) {
                              FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalDirect;
                        }
                        else {
                              if (ValueUtilities.EqualsIgnoreCase(value, "RSA1_5")) {
                                    FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalRSA1_5;
                              }
                              else {
                                    if (ValueUtilities.EqualsIgnoreCase(value, "RSA-OAEP")) {
                                          FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalRSA_OAEP;
                                    }
                                    else {
                                          if (ValueUtilities.EqualsIgnoreCase(value, "RSA-OAEP-256")) {
                                                FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalRSA_OAEP_256;
                                          }
                                          else {
                                                if (ValueUtilities.EqualsIgnoreCase(value, "A128KW")) {
                                                      FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalA128KW;
                                                }
                                                else {
                                                      if (ValueUtilities.EqualsIgnoreCase(value, "A192KW")) {
                                                            FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalA192KW;
                                                      }
                                                      else {
                                                            if (ValueUtilities.EqualsIgnoreCase(value, "A256KW")) {
                                                                  FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalA256KW;
                                                            }
                                                            else {
                                                                  if (ValueUtilities.EqualsIgnoreCase(value, "ECDH-ES")) {
                                                                        FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalECDH_ES;
                                                                  }
                                                                  else {
                                                                        if (ValueUtilities.EqualsIgnoreCase(value, "ECDH-ES+A128KW")) {
                                                                              FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalECDH_ES_A128KW;
                                                                        }
                                                                        else {
                                                                              if (ValueUtilities.EqualsIgnoreCase(value, "ECDH-ES+A192KW")) {
                                                                                    FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalECDH_ES_A192KW;
                                                                              }
                                                                              else {
                                                                                    if (ValueUtilities.EqualsIgnoreCase(value, "ECDH-ES+A256KW")) {
                                                                                          FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalECDH_ES_A256KW;
                                                                                    }
                                                                                    else {
                                                                                          if (ValueUtilities.EqualsIgnoreCase(value, "A128GCMKW")) {
                                                                                                FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalA128GCMKW;
                                                                                          }
                                                                                          else {
                                                                                                if (ValueUtilities.EqualsIgnoreCase(value, "A192GCMKW")) {
                                                                                                      FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalA192GCMKW;
                                                                                                }
                                                                                                else {
                                                                                                      if (ValueUtilities.EqualsIgnoreCase(value, "A256GCMKW")) {
                                                                                                            FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalA256GCMKW;
                                                                                                      }
                                                                                                      else {
                                                                                                            if (ValueUtilities.EqualsIgnoreCase(value, "PBES2-HS256+A128KW")) {
                                                                                                                  FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalPBES2_HS256_A128KW;
                                                                                                            }
                                                                                                            else {
                                                                                                                  if (ValueUtilities.EqualsIgnoreCase(value, "PBES2-HS384+A192KW")) {
                                                                                                                        FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalPBES2_HS384_A192KW;
                                                                                                                  }
                                                                                                                  else {
                                                                                                                        if (ValueUtilities.EqualsIgnoreCase(value, "PBES2-HS512+A256KW")) {
                                                                                                                              FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalPBES2_HS512_A256KW;
                                                                                                                        }
                                                                                                                        else {
                                                                                                                              ValueUtilities.ThrowWithCode(1048580, "Unsupported key algorithm");
                                                                                                                        }
                                                                                                                  }
                                                                                                            }
                                                                                                      }
                                                                                                }
                                                                                          }
                                                                                    }
                                                                              }
                                                                        }
                                                                  }
                                                            }
                                                      }
                                                }
                                          }
                                    }
                              }
                        }
                  }
            }
            /// <summary>
            /// The owner doubles as the progress sink when it implements IProgressEvents. The
            /// engine and key fields are cleared before ResetSettings runs, because ResetSettings
            /// reads them through ReleaseEngines and SetKeyHolder. RetrieverRegistrar's
            /// EnsureInitialized is called after the settings are in place.
            /// </summary>
            public CryptoEngine(object owner, object options) : base(owner, options) {
                  if (owner is IProgressEvents) {
                        ProgressListener = owner as IProgressEvents;
                  }
                  FSymmetricKeyCrypto = null;
                  FJWEncryption = null;
                  JweKey = null;
                  FECIESCrypto = null;
                  KeyStore = null;
                  ResetSettings();
                  RetrieverRegistrar.GetInstance().EnsureInitialized();
            }
            /// <summary>
            /// Engines are released before the held key is disposed, and the base class disposes
            /// last, after this class has let go of everything it owns.
            /// </summary>
            public override void DisposeManaged() {
                  ReleaseEngines();
                  object obj = KeyStore;
                  ValueUtilities.DisposeAndNull(ref obj);
                  KeyStore = (CryptoKey2) obj;
                  base.DisposeManaged();
            }
            
            /// <summary>
            /// Registration goes through the descriptor singleton, which RegisterInstance receives
            /// as its converter argument.
            /// </summary>
            public static void RegisterComponent() {
                  RegisterInstance(CryptoEngine.Descriptor2.Instance67);
            }
            
            public static void UnregisterComponent() {
                  UnregisterInstance(CryptoEngine.Descriptor2.Instance67);
            }
            
            // The Encrypt method performs symmetric- or asymmetric encryption on the provided data using the parameters and keys specified in the component properties and the key material object.
            [MethodInfo("Encrypt")]
            public byte[] Encrypt(byte[] data) {
                  int outLen;
                  TElJsonObject json;
                  string text;
                  byte[] outBuf = null;
                  // Only input encodings 0 and 1 are accepted here. Base64 and JWE input are
                  // refused, while output encodings 2, 3 and 4 remain possible.
                  if (InputEncoding != 1 && InputEncoding != 0) {
                        ValueUtilities.ThrowWithCode(1048578, "Unsupported input encoding");
                  }
                  // Whether encryption succeeds or throws, the finally below releases what
                  // PrepareEngines built, so no engine remains after Encrypt.
                  PrepareEngines();
                  try {
                        // JWE path: associated data and plaintext go to the JWE engine, and the
                        // compact string or JSON text it produces is returned as UTF-8 bytes.
                        if (OutputEncoding == 3 || OutputEncoding == 4) {
                              FJWEncryption.AddAuthData = AssociatedData;
                              FJWEncryption.Plaintext = SBBufferUtils.__Global.CloneArray(data);
                              if (OutputEncoding == 3) {
                                    text = FJWEncryption.EncryptToCompact(JweKey);
                              }
                              else {
                                    json = FJWEncryption.EncryptToJSON(JweKey);
                                    try {
                                          text = json.Text;
                                    }
                                    finally {
                                          // The JSON object is disposed once its text has been
                                          // read, even if reading the text throws.
                                          object obj = json;
                                          ValueUtilities.DisposeAndNull(ref obj);
                                          json = (TElJsonObject) obj;
                                    }
                              }
                              return SBStrUtils.__Global.StrToUTF8(text);
                        }
                        else {
                              if (FSymmetricKeyCrypto != null) {
                                    // CCM, OCB and GCM use EncryptAEAD, which takes the associated
                                    // data and the plaintext in one call; other modes use plain
                                    // Encrypt. The engine's Mode equals FCurMode set by
                                    // PrepareEngines.
                                    if ((FSymmetricKeyCrypto.Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCCM || FSymmetricKeyCrypto.Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmOCB) || FSymmetricKeyCrypto.Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmGCM) {
                                          outLen = 0;
                                          // First call with outLen 0 reports the needed size, the
                                          // buffer is resized, and the second call fills it. A
                                          // null data array is passed as length 0.
                                          FSymmetricKeyCrypto.EncryptAEAD(AssociatedData, 0, AssociatedData != null ? AssociatedData.Length : 0, data, 0, data != null ? data.Length : 0, ref outBuf, 0, ref outLen);
                                          SBUtils.__Global.SetLength(ref outBuf, outLen);
                                          FSymmetricKeyCrypto.EncryptAEAD(AssociatedData, 0, AssociatedData != null ? AssociatedData.Length : 0, data, 0, data != null ? data.Length : 0, ref outBuf, 0, ref outLen);
                                          // The returned array holds exactly outLen bytes, copied
                                          // from the start of the engine buffer.
                                          return SBBufferUtils.__Global.CloneArray(outBuf, 0, outLen);
                                    }
                                    else {
                                          outLen = 0;
                                          FSymmetricKeyCrypto.Encrypt(data, 0, data != null ? data.Length : 0, ref outBuf, 0, ref outLen);
                                          SBUtils.__Global.SetLength(ref outBuf, outLen);
                                          FSymmetricKeyCrypto.Encrypt(data, 0, data != null ? data.Length : 0, ref outBuf, 0, ref outLen);
                                          return SBBufferUtils.__Global.CloneArray(outBuf, 0, outLen);
                                    }
                              }
                              else {
                                    // An EC key leaves FSymmetricKeyCrypto null, so the ECIES
                                    // engine encrypts with the same two-call sizing.
                                    outLen = 0;
                                    FECIESCrypto.Encrypt(data, 0, data != null ? data.Length : 0, ref outBuf, 0, ref outLen);
                                    SBUtils.__Global.SetLength(ref outBuf, outLen);
                                    FECIESCrypto.Encrypt(data, 0, data != null ? data.Length : 0, ref outBuf, 0, ref outLen);
                                    return SBBufferUtils.__Global.CloneArray(outBuf, 0, outLen);
                              }
                        }
                  }
                  finally {
                        ReleaseEngines();
                  }
            }

            // The method can be used to encrypt the content of a file using the selected encryption algorithm.
            [MethodInfo("EncryptFile")]
            public void EncryptFile(string sourceFile, string destFile) {
                  // All arguments are checked before any engine is prepared: encoding first, then
                  // both file names (code 1048577), then the source file's existence (code
                  // 42991618).
                  if (InputEncoding != 1 && InputEncoding != 0) {
                        ValueUtilities.ThrowWithCode(1048578, "Unsupported input encoding");
                  }
                  if (ValueUtilities.IsNullOrEmptyString(sourceFile)) {
                        ValueUtilities.ThrowWithCode(1048577, "The source filename is empty");
                  }
                  if (ValueUtilities.IsNullOrEmptyString(destFile)) {
                        ValueUtilities.ThrowWithCode(1048577, "The destination filename is not set");
                  }
                  if (!System.IO.File.Exists(sourceFile)) {
                        ValueUtilities.ThrowWithCode(42991618, "The source file does not exist");
                  }
                  PrepareEngines();
                  try {
                        string text;
                        System.IO.Stream source;
                        System.IO.Stream target;
                        System.IO.Stream jsonSource;
                        System.IO.Stream jsonTarget;
                        if (OutputEncoding == 3 || OutputEncoding == 4) {
                              // JWE path: the whole source file is read into memory, and the
                              // destination is created before encryption starts.
                              jsonSource = StreamUtils.OpenReadStream(sourceFile);
                              jsonTarget = StreamUtils.CreateWriteStream(destFile);
                              try {
                                    FJWEncryption.AddAuthData = AssociatedData;
                                    // Plaintext is everything from the stream's current position,
                                    // which for a newly opened file means the whole file.
                                    FJWEncryption.Plaintext = SBStreams.__Global.StreamReadAllFromCurrentPosition(jsonSource);
                                    if (OutputEncoding == 3) {
                                          text = FJWEncryption.EncryptToCompact(JweKey);
                                    }
                                    else {
                                          TElJsonObject json = FJWEncryption.EncryptToJSON(JweKey);
                                          try {
                                                text = json.Text;
                                          }
                                          finally {
                                                object obj = json;
                                                ValueUtilities.DisposeAndNull(ref obj);
                                                json = (TElJsonObject) obj;
                                          }
                                    }
                                    // The serialized JWE text is written to the destination as
                                    // UTF-8.
                                    SBStreams.__Global.StreamWrite(jsonTarget, SBStrUtils.__Global.StrToUTF8(text));
                              }
                              finally {
                                    // Both file streams are disposed whether encryption succeeds
                                    // or throws.
                                    object obj = jsonSource;
                                    ValueUtilities.DisposeAndNull(ref obj);
                                    jsonSource = (System.IO.Stream) obj;
                                    obj = jsonTarget;
                                    ValueUtilities.DisposeAndNull(ref obj);
                                    jsonTarget = (System.IO.Stream) obj;
                              }
                        }
                        else {
                              // Non-JWE path: the AEAD modes go through EncryptStreamChunked so
                              // that associated data is fed in, and the other modes use the
                              // engine's own stream encryption.
                              source = StreamUtils.OpenReadStream(sourceFile);
                              target = StreamUtils.CreateWriteStream(destFile);
                              try {
                                    if (FSymmetricKeyCrypto != null) {
                                          if ((FSymmetricKeyCrypto.Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCCM || FSymmetricKeyCrypto.Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmOCB) || FSymmetricKeyCrypto.Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmGCM) {
                                                EncryptStreamChunked(source, target);
                                          }
                                          else {
                                                FSymmetricKeyCrypto.Encrypt(source, target);
                                          }
                                    }
                                    else {
                                          FECIESCrypto.Encrypt(source, target);
                                    }
                              }
                              finally {
                                    // Source and destination streams are disposed here even if the
                                    // engine throws; engines are released by the outer finally.
                                    object obj = source;
                                    ValueUtilities.DisposeAndNull(ref obj);
                                    source = (System.IO.Stream) obj;
                                    obj = target;
                                    ValueUtilities.DisposeAndNull(ref obj);
                                    target = (System.IO.Stream) obj;
                              }
                        }
                  }
                  finally {
                        ReleaseEngines();
                  }
            }

            // This method can be used to encrypt the data in the input stream and save the huge results to the provided output stream.
            [MethodInfo("EncryptStream")]
            public void EncryptStream(System.IO.Stream input, System.IO.Stream output) {
                  // Encoding and both stream arguments are checked before PrepareEngines runs.
                  if (InputEncoding != 1 && InputEncoding != 0) {
                        ValueUtilities.ThrowWithCode(1048578, "Unsupported input encoding");
                  }
                  if (input == null) {
                        ValueUtilities.ThrowWithCode(1048577, "No input stream provided");
                  }
                  if (output == null) {
                        ValueUtilities.ThrowWithCode(1048577, "No output stream provided");
                  }
                  PrepareEngines();
                  try {
                        if (OutputEncoding == 3 || OutputEncoding == 4) {
                              FJWEncryption.AddAuthData = AssociatedData;
                              // Plaintext is read from the input's current position to its end,
                              // all in memory, before the JWE engine runs.
                              FJWEncryption.Plaintext = SBStreams.__Global.StreamReadAllFromCurrentPosition(input);
                              string text;
                              if (OutputEncoding == 3) {
                                    text = FJWEncryption.EncryptToCompact(JweKey);
                              }
                              else {
                                    TElJsonObject json = FJWEncryption.EncryptToJSON(JweKey);
                                    try {
                                          text = json.Text;
                                    }
                                    finally {
                                          object obj = json;
                                          ValueUtilities.DisposeAndNull(ref obj);
                                          json = (TElJsonObject) obj;
                                    }
                              }
                              // The compact or JSON text is written to output as UTF-8 bytes.
                              SBStreams.__Global.StreamWrite(output, SBStrUtils.__Global.StrToUTF8(text));
                        }
                        else {
                              // Same engine choice as EncryptFile: AEAD modes go through the
                              // chunked helper, which needs a stream with Length and Position.
                              if (FSymmetricKeyCrypto != null) {
                                    if ((FSymmetricKeyCrypto.Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCCM || FSymmetricKeyCrypto.Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmOCB) || FSymmetricKeyCrypto.Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmGCM) {
                                          EncryptStreamChunked(input, output);
                                    }
                                    else {
                                          FSymmetricKeyCrypto.Encrypt(input, output);
                                    }
                              }
                              else {
                                    FECIESCrypto.Encrypt(input, output);
                              }
                        }
                  }
                  finally {
                        ReleaseEngines();
                  }
            }

            // The EncryptInit, EncryptUpdate, and EncryptFinal methods can be used to encrypt a huge amount of data on the go. When the algorithm is configured and the key is set with the component properties, the parameters and cryptographic key material should be initialized with EncryptInit. Then, a huge amount of data can be encrypted with EncryptUpdate. Each call to EncryptUpdate will produce some output data. When all the data is encrypted, the remaining data should be encrypted and the component should be finalized using EncryptFinal.
            [MethodInfo("EncryptInit")]
            public void EncryptInit() {
                  int outLen;
                  byte[] outBuf = null;
                  // Same encoding rule as Encrypt. JWE output is refused as well, since there is
                  // no incremental JWE path.
                  if (InputEncoding != 1 && InputEncoding != 0) {
                        ValueUtilities.ThrowWithCode(1048578, "Unsupported input encoding");
                  }
                  if (OutputEncoding == 3 || OutputEncoding == 4) {
                        ValueUtilities.ThrowWithCode(1048578, "Partial encrypting is not yet implemented for JSON encoding");
                  }
                  // Unlike the one-shot methods, the engine built here is not released; it stays
                  // for EncryptUpdate and EncryptFinal.
                  PrepareEngines();
                  if (FSymmetricKeyCrypto != null) {
                        // Same preamble as EncryptStreamChunked: set the CCM associated data size,
                        // initialize, feed the associated data, then leave the associated-data
                        // phase. EncryptUpdate therefore receives only payload.
                        if (FCurMode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCCM) {
                              FSymmetricKeyCrypto.AssociatedDataSize = AssociatedData != null ? AssociatedData.Length : 0;
                        }
                        FSymmetricKeyCrypto.InitializeEncryption();
                        if (AssociatedData != null && AssociatedData.Length > 0) {
                              SBUtils.__Global.SetLength(ref outBuf, 1);
                              outLen = 1;
                              FSymmetricKeyCrypto.EncryptUpdate(AssociatedData, 0, AssociatedData.Length, ref outBuf, 0, ref outLen);
                        }
                        if ((FCurMode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCCM || FCurMode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmOCB) || FCurMode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmGCM) {
                              FSymmetricKeyCrypto.AssociatedData = false;
                        }
                  }
                  else {
                        // The ECIES engine needs no associated-data steps; PrepareEngines has
                        // already refused non-empty associated data for EC keys.
                        FECIESCrypto.InitializeEncryption();
                  }
            }

            // Performs encryption of the input data (p. 2).
            [MethodInfo("EncryptUpdate")]
            public byte[] EncryptUpdate(byte[] data) {
                  byte[] outBuf = null;
                  // Fails with 1048578 unless an Init call has left a symmetric or ECIES engine in
                  // place.
                  if (FSymmetricKeyCrypto == null && FECIESCrypto == null) {
                        ValueUtilities.ThrowWithCode(1048578, "Encryption is not initialized");
                  }
                  int outLen;
                  byte[] result;
                  if (FSymmetricKeyCrypto != null) {
                        outLen = 0;
                        // Two-call sizing as in Encrypt: the first call reports the output length
                        // for this piece, and the second writes it. A null data array is treated
                        // as length 0.
                        FSymmetricKeyCrypto.EncryptUpdate(data, 0, data != null ? data.Length : 0, ref outBuf, 0, ref outLen);
                        SBUtils.__Global.SetLength(ref outBuf, outLen);
                        FSymmetricKeyCrypto.EncryptUpdate(data, 0, data != null ? data.Length : 0, ref outBuf, 0, ref outLen);
                        result = SBBufferUtils.__Global.CloneArray(outBuf, 0, outLen);
                  }
                  else {
                        outLen = 0;
                        FECIESCrypto.EncryptUpdate(data, 0, data != null ? data.Length : 0, ref outBuf, 0, ref outLen);
                        SBUtils.__Global.SetLength(ref outBuf, outLen);
                        FECIESCrypto.EncryptUpdate(data, 0, data != null ? data.Length : 0, ref outBuf, 0, ref outLen);
                        result = SBBufferUtils.__Global.CloneArray(outBuf, 0, outLen);
                  }
                  return result;
            }

            // Finalizes, finishes the successive encryption process, and returns the remaining encrypted data (p. 3).
            [MethodInfo("EncryptFinal")]
            public byte[] EncryptFinal() {
                  byte[] outBuf = null;
                  // Fails with 1048578 when no engine is present.
                  if (FSymmetricKeyCrypto == null && FECIESCrypto == null) {
                        ValueUtilities.ThrowWithCode(1048578, "Encryption is not initialized");
                  }
                  int outLen;
                  byte[] result;
                  if (FSymmetricKeyCrypto != null) {
                        outLen = 0;
                        // The buffer is emptied before the sizing call, as in the chunked helper.
                        SBUtils.__Global.SetLength(ref outBuf, outLen);
                        FSymmetricKeyCrypto.FinalizeEncryption(ref outBuf, 0, ref outLen);
                        SBUtils.__Global.SetLength(ref outBuf, outLen);
                        FSymmetricKeyCrypto.FinalizeEncryption(ref outBuf, 0, ref outLen);
                        // The engine is not released here; it stays until the next PrepareEngines,
                        // ResetSettings or DisposeManaged. While FSymmetricKeyCrypto is still set,
                        // SetInputEncoding and SetOutputEncoding throw 1048579.
                        result = SBBufferUtils.__Global.CloneArray(outBuf, 0, outLen);
                  }
                  else {
                        outLen = 0;
                        SBUtils.__Global.SetLength(ref outBuf, outLen);
                        FECIESCrypto.FinalizeEncryption(ref outBuf, 0, ref outLen);
                        SBUtils.__Global.SetLength(ref outBuf, outLen);
                        FECIESCrypto.FinalizeEncryption(ref outBuf, 0, ref outLen);
                        result = SBBufferUtils.__Global.CloneArray(outBuf, 0, outLen);
                  }
                  return result;
            }

            // The Decrypt method performs symmetric- or asymmetric decryption on the provided data using the parameters and keys specified in the component properties and the key material object.
            [MethodInfo("Decrypt")]
            public byte[] Decrypt(byte[] data) {
                  int index;
                  byte[] outBuf = null;
                  // Only output encodings 0 and 1 are accepted, while input encodings 2, 3 and 4
                  // remain possible.
                  if (OutputEncoding != 1 && OutputEncoding != 0) {
                        ValueUtilities.ThrowWithCode(1048578, "Unsupported output encoding");
                  }
                  PrepareEngines();
                  int outLen;
                  string text;
                  byte[] result;
                  try {
                        // JWE path: the data is read as UTF-8 text and handed to TryDecrypt with
                        // the JWK.
                        if (InputEncoding == 3 || InputEncoding == 4) {
                              text = SBStrUtils.__Global.UTF8ToStr(SBBufferUtils.__Global.CloneArray(data));
                              // On success the plaintext is returned. On failure the result is
                              // first set to an empty array, then the first entry in Results that
                              // is not jwdrSuccess is thrown with code 42991619 and the text from
                              // ModeConverter.DecryptionResult. For example, Results of [success,
                              // failure] throws for index 1. If every entry is a success, or there
                              // are none, the empty array is returned.
                              if (FJWEncryption.TryDecrypt(text, JweKey)) {
                                    result = FJWEncryption.Plaintext;
                              }
                              else {
                                    result = ValueUtilities.EmptyBytes();
                                    TSBJWDecryptionResult[] results = FJWEncryption.Results;
                                    int count = results != null ? results.Length : 0;
                                    for (index = 0; index < count; index++) {
                                          if (FJWEncryption.Results[index] != TSBJWDecryptionResult.jwdrSuccess) {
                                                ValueUtilities.ThrowWithCode(42991619, ModeConverter.DecryptionResult(FJWEncryption.Results[index]));
                                                break;
                                          }
                                    }
                              }
                        }
                        else {
                              if (FSymmetricKeyCrypto != null) {
                                    // AEAD modes use DecryptAEAD with the associated data, and
                                    // other modes use plain Decrypt; both use the two-call sizing.
                                    if ((FSymmetricKeyCrypto.Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCCM || FSymmetricKeyCrypto.Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmOCB) || FSymmetricKeyCrypto.Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmGCM) {
                                          outLen = 0;
                                          FSymmetricKeyCrypto.DecryptAEAD(AssociatedData, 0, AssociatedData != null ? AssociatedData.Length : 0, data, 0, data != null ? data.Length : 0, ref outBuf, 0, ref outLen);
                                          SBUtils.__Global.SetLength(ref outBuf, outLen);
                                          FSymmetricKeyCrypto.DecryptAEAD(AssociatedData, 0, AssociatedData != null ? AssociatedData.Length : 0, data, 0, data != null ? data.Length : 0, ref outBuf, 0, ref outLen);
                                          result = SBBufferUtils.__Global.CloneArray(outBuf, 0, outLen);
                                    }
                                    else {
                                          outLen = 0;
                                          FSymmetricKeyCrypto.Decrypt(data, 0, data != null ? data.Length : 0, ref outBuf, 0, ref outLen);
                                          SBUtils.__Global.SetLength(ref outBuf, outLen);
                                          FSymmetricKeyCrypto.Decrypt(data, 0, data != null ? data.Length : 0, ref outBuf, 0, ref outLen);
                                          result = SBBufferUtils.__Global.CloneArray(outBuf, 0, outLen);
                                    }
                              }
                              else {
                                    // The ECIES engine decrypts with the same two-call sizing when
                                    // the key is EC material.
                                    outLen = 0;
                                    FECIESCrypto.Decrypt(data, 0, data != null ? data.Length : 0, ref outBuf, 0, ref outLen);
                                    SBUtils.__Global.SetLength(ref outBuf, outLen);
                                    FECIESCrypto.Decrypt(data, 0, data != null ? data.Length : 0, ref outBuf, 0, ref outLen);
                                    result = SBBufferUtils.__Global.CloneArray(outBuf, 0, outLen);
                              }
                        }
                  }
                  finally {
                        // Engines are released whether decryption succeeds or throws.
                        ReleaseEngines();
                  }
                  return result;
            }

            // The method decrypts the content of a file and saves to another file.
            [MethodInfo("DecryptFile")]
            public void DecryptFile(string sourceFile, string destFile) {
                  // Same checks and order as EncryptFile, with the encoding check applied to the
                  // output side.
                  if (OutputEncoding != 1 && OutputEncoding != 0) {
                        ValueUtilities.ThrowWithCode(1048578, "Unsupported output encoding");
                  }
                  if (ValueUtilities.IsNullOrEmptyString(sourceFile)) {
                        ValueUtilities.ThrowWithCode(1048577, "The source filename is empty");
                  }
                  if (ValueUtilities.IsNullOrEmptyString(destFile)) {
                        ValueUtilities.ThrowWithCode(1048577, "The destination filename is not set");
                  }
                  if (!System.IO.File.Exists(sourceFile)) {
                        ValueUtilities.ThrowWithCode(42991618, "The source file does not exist");
                  }
                  PrepareEngines();
                  try {
                        int index;
                        string text;
                        System.IO.Stream source;
                        System.IO.Stream target;
                        System.IO.Stream jsonSource;
                        System.IO.Stream jsonTarget;
                        if (InputEncoding == 3 || InputEncoding == 4) {
                              // JWE path: the whole source file is read and decoded as UTF-8.
                              // Plaintext is written to the destination only when TryDecrypt
                              // succeeds.
                              jsonSource = StreamUtils.OpenReadStream(sourceFile);
                              jsonTarget = StreamUtils.CreateWriteStream(destFile);
                              try {
                                    text = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAllFromCurrentPosition(jsonSource));
                                    if (FJWEncryption.TryDecrypt(text, JweKey)) {
                                          SBStreams.__Global.StreamWrite(jsonTarget, FJWEncryption.Plaintext);
                                    }
                                    else {
                                          // On failure the first non-success entry in Results is
                                          // thrown with code 42991619. If no entry fails, the call
                                          // returns without writing anything, leaving the created
                                          // destination file empty.
                                          TSBJWDecryptionResult[] results = FJWEncryption.Results;
                                          int count = results != null ? results.Length : 0;
                                          for (index = 0; index < count; index++) {
                                                if (FJWEncryption.Results[index] != TSBJWDecryptionResult.jwdrSuccess) {
                                                      ValueUtilities.ThrowWithCode(42991619, ModeConverter.DecryptionResult(FJWEncryption.Results[index]));
                                                      break;
                                                }
                                          }
                                    }
                              }
                              finally {
                                    // Both JWE file streams are disposed whether decryption
                                    // succeeds or throws.
                                    object obj = jsonSource;
                                    ValueUtilities.DisposeAndNull(ref obj);
                                    jsonSource = (System.IO.Stream) obj;
                                    obj = jsonTarget;
                                    ValueUtilities.DisposeAndNull(ref obj);
                                    jsonTarget = (System.IO.Stream) obj;
                              }
                        }
                        else {
                              // Non-JWE path: AEAD modes go through DecryptStreamChunked, and
                              // other modes use the engines' stream decryption.
                              source = StreamUtils.OpenReadStream(sourceFile);
                              target = StreamUtils.CreateWriteStream(destFile);
                              try {
                                    if (FSymmetricKeyCrypto != null) {
                                          if ((FSymmetricKeyCrypto.Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCCM || FSymmetricKeyCrypto.Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmOCB) || FSymmetricKeyCrypto.Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmGCM) {
                                                DecryptStreamChunked(source, target);
                                          }
                                          else {
                                                FSymmetricKeyCrypto.Decrypt(source, target, 0);
                                          }
                                    }
                                    else {
                                          FECIESCrypto.Decrypt(source, target, 0);
                                    }
                              }
                              finally {
                                    // Source and destination are disposed in this finally, and
                                    // engines are released by the outer one.
                                    object obj = source;
                                    ValueUtilities.DisposeAndNull(ref obj);
                                    source = (System.IO.Stream) obj;
                                    obj = target;
                                    ValueUtilities.DisposeAndNull(ref obj);
                                    target = (System.IO.Stream) obj;
                              }
                        }
                  }
                  finally {
                        ReleaseEngines();
                  }
            }

            // This method can be used to decrypt the data in the input stream and save the huge results to the provided output stream.
            [MethodInfo("DecryptStream")]
            public void DecryptStream(System.IO.Stream input, System.IO.Stream output) {
                  // Checks the output encoding and both stream arguments before any engine is
                  // prepared.
                  if (OutputEncoding != 1 && OutputEncoding != 0) {
                        ValueUtilities.ThrowWithCode(1048578, "Unsupported input encoding");
                  }
                  if (input == null) {
                        ValueUtilities.ThrowWithCode(1048577, "No input stream provided");
                  }
                  if (output == null) {
                        ValueUtilities.ThrowWithCode(1048577, "No output stream provided");
                  }
                  PrepareEngines();
                  try {
                        if (InputEncoding == 3 || InputEncoding == 4) {
                              // Associated data is handed to the JWE engine as AddAuthData before
                              // decryption.
                              FJWEncryption.AddAuthData = AssociatedData;
                              int index;
                              // The input is read from its current position to its end and decoded
                              // as UTF-8 text.
                              string text = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAllFromCurrentPosition(input));
                              if (FJWEncryption.TryDecrypt(text, JweKey)) {
                                    SBStreams.__Global.StreamWrite(output, FJWEncryption.Plaintext);
                              }
                              else {
                                    // Same failure scan as Decrypt: the first result that is not
                                    // jwdrSuccess is thrown with code 42991619.
                                    TSBJWDecryptionResult[] results = FJWEncryption.Results;
                                    int count = results != null ? results.Length : 0;
                                    for (index = 0; index < count; index++) {
                                          if (FJWEncryption.Results[index] != TSBJWDecryptionResult.jwdrSuccess) {
                                                ValueUtilities.ThrowWithCode(42991619, ModeConverter.DecryptionResult(FJWEncryption.Results[index]));
                                                break;
                                          }
                                    }
                              }
                        }
                        else {
                              // AEAD modes need the chunked helper, which reads input.Length and
                              // input.Position; other modes use the engine's own stream
                              // decryption.
                              if (FSymmetricKeyCrypto != null) {
                                    if ((FSymmetricKeyCrypto.Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCCM || FSymmetricKeyCrypto.Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmOCB) || FSymmetricKeyCrypto.Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmGCM) {
                                          DecryptStreamChunked(input, output);
                                    }
                                    else {
                                          FSymmetricKeyCrypto.Decrypt(input, output, 0);
                                    }
                              }
                              else {
                                    FECIESCrypto.Decrypt(input, output, 0);
                              }
                        }
                  }
                  finally {
                        ReleaseEngines();
                  }
            }

            // The DecryptInit, DecryptUpdate, and DecryptFinal methods can be used to decrypt a huge amount of data on the go. When the algorithm is configured and the key is set with the component properties, the parameters and cryptographic key material should be initialized with DecryptInit. Then, a huge amount of data can be decrypted with DecryptUpdate. Each call to DecryptUpdate will produce some output data. When all the data is decrypted, the remaining data should be decrypted and the component should be finalized using DecryptFinal.
            [MethodInfo("DecryptInit")]
            public void DecryptInit() {
                  int outLen;
                  byte[] outBuf = null;
                  // Same encoding rules as Decrypt; JWE input is refused because there is no
                  // incremental JWE path.
                  if (OutputEncoding != 1 && OutputEncoding != 0) {
                        ValueUtilities.ThrowWithCode(1048578, "Unsupported output encoding");
                  }
                  if (InputEncoding == 3 || InputEncoding == 4) {
                        ValueUtilities.ThrowWithCode(1048578, "Partial decrypting is not yet implemented for JSON encoding");
                  }
                  // The engine built here stays in place for DecryptUpdate and DecryptFinal.
                  PrepareEngines();
                  if (FSymmetricKeyCrypto != null) {
                        // The same associated-data preamble as in DecryptStreamChunked runs here,
                        // so DecryptUpdate receives only ciphertext.
                        if (FCurMode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCCM) {
                              FSymmetricKeyCrypto.AssociatedDataSize = AssociatedData != null ? AssociatedData.Length : 0;
                        }
                        FSymmetricKeyCrypto.InitializeDecryption();
                        if (AssociatedData != null && AssociatedData.Length > 0) {
                              SBUtils.__Global.SetLength(ref outBuf, 1);
                              outLen = 1;
                              FSymmetricKeyCrypto.DecryptUpdate(AssociatedData, 0, AssociatedData.Length, ref outBuf, 0, ref outLen);
                        }
                        if ((FCurMode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCCM || FCurMode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmGCM) || FCurMode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmOCB) {
                              FSymmetricKeyCrypto.AssociatedData = false;
                        }
                  }
                  else {
                        // The ECIES engine only needs initialization; no associated data reaches
                        // this point for EC keys.
                        FECIESCrypto.InitializeDecryption();
                  }
            }

            // Performs decryption of the input data (p. 2).
            [MethodInfo("DecryptUpdate")]
            public byte[] DecryptUpdate(byte[] data) {
                  byte[] outBuf = null;
                  // Fails with 1048578 unless DecryptInit or EncryptInit has left an engine in
                  // place.
                  if (FSymmetricKeyCrypto == null && FECIESCrypto == null) {
                        ValueUtilities.ThrowWithCode(1048578, "Decryption is not initialized");
                  }
                  int outLen;
                  byte[] result;
                  if (FSymmetricKeyCrypto != null) {
                        outLen = 0;
                        // Two-call sizing: the first call reports the output length, and the
                        // second writes the plaintext for this piece.
                        FSymmetricKeyCrypto.DecryptUpdate(data, 0, data != null ? data.Length : 0, ref outBuf, 0, ref outLen);
                        SBUtils.__Global.SetLength(ref outBuf, outLen);
                        FSymmetricKeyCrypto.DecryptUpdate(data, 0, data != null ? data.Length : 0, ref outBuf, 0, ref outLen);
                        result = SBBufferUtils.__Global.CloneArray(outBuf, 0, outLen);
                  }
                  else {
                        outLen = 0;
                        FECIESCrypto.DecryptUpdate(data, 0, data != null ? data.Length : 0, ref outBuf, 0, ref outLen);
                        SBUtils.__Global.SetLength(ref outBuf, outLen);
                        FECIESCrypto.DecryptUpdate(data, 0, data != null ? data.Length : 0, ref outBuf, 0, ref outLen);
                        result = SBBufferUtils.__Global.CloneArray(outBuf, 0, outLen);
                  }
                  return result;
            }

            // Finalizes, finishes the successive decryption process, and returns the remaining decrypted data (p. 3).
            [MethodInfo("DecryptFinal")]
            public byte[] DecryptFinal() {
                  byte[] outBuf = null;
                  // Fails with 1048578 when no engine is present.
                  if (FSymmetricKeyCrypto == null && FECIESCrypto == null) {
                        ValueUtilities.ThrowWithCode(1048578, "Decryption is not initialized");
                  }
                  int outLen;
                  byte[] result;
                  if (FSymmetricKeyCrypto != null) {
                        outLen = 0;
                        // The emptied buffer is sized by the first FinalizeDecryption call and
                        // filled by the second. The engine stays allocated afterwards, as after
                        // EncryptFinal.
                        SBUtils.__Global.SetLength(ref outBuf, outLen);
                        FSymmetricKeyCrypto.FinalizeDecryption(ref outBuf, 0, ref outLen);
                        SBUtils.__Global.SetLength(ref outBuf, outLen);
                        FSymmetricKeyCrypto.FinalizeDecryption(ref outBuf, 0, ref outLen);
                        result = SBBufferUtils.__Global.CloneArray(outBuf, 0, outLen);
                  }
                  else {
                        outLen = 0;
                        SBUtils.__Global.SetLength(ref outBuf, outLen);
                        FECIESCrypto.FinalizeDecryption(ref outBuf, 0, ref outLen);
                        SBUtils.__Global.SetLength(ref outBuf, outLen);
                        FECIESCrypto.FinalizeDecryption(ref outBuf, 0, ref outLen);
                        result = SBBufferUtils.__Global.CloneArray(outBuf, 0, outLen);
                  }
                  return result;
            }
            /// <summary>
            /// Assigning stores a new copy through SetKeyHolder, and reading returns that copy, so
            /// the key read back is a different object from the one assigned.
            /// </summary>
            public CryptoKey2 Key {
                  get {
                        return GetKeyHolder();
                  }
                  set {
                        SetKeyHolder(value);
                  }
            }
            
            /// <summary>
            /// The descriptor singleton serves as the value converter that GetConfig and SetConfig
            /// use to format and parse config values.
            /// </summary>
            public override ComponentBase.ValueConverter GetConverter() {
                  return CryptoEngine.Descriptor2.Instance67;
            }
            
            /// <summary>
            /// The converter argument is not read; the call opens the shared ProviderFactory
            /// instance.
            /// </summary>
            public static void RegisterInstance(ComponentBase.ValueConverter converter) {
                  ProviderSettings.ProviderFactory.Instance.Open2();
            }
            
            /// <summary>
            /// Closes the shared ProviderFactory instance; the converter argument is not read.
            /// </summary>
            public static void UnregisterInstance(ComponentBase.ValueConverter converter) {
                  ProviderSettings.ProviderFactory.Instance.Close2();
            }
            /// <summary>
            /// Factory and converter for CryptoEngine. The static constructor creates its one
            /// shared instance, and Open2 and Close2 forward to CryptoEngine's static register
            /// methods.
            /// </summary>
            public class Descriptor2 : ProviderSettings.ProviderFactory {
                  
                  /// <summary>
                  /// Shared instance used both as the registration argument and as the converter
                  /// returned by GetConverter.
                  /// </summary>
                  public static readonly CryptoEngine.Descriptor2 Instance67;
                  protected internal Descriptor2() {
                  }

                  static Descriptor2() {
                        Instance67 = new CryptoEngine.Descriptor2();
                  }
                  
                  public override System.Type GetComponentType() {
                        return typeof(CryptoEngine);
                  }
                  
                  /// <summary>
                  /// Each call makes a new CryptoEngine. If the owner implements IProgressEvents,
                  /// it receives that engine's progress reports.
                  /// </summary>
                  public override object CreateComponent(object owner, object options) {
                        return new CryptoEngine(owner, options);
                  }
                  
                  /// <summary>
                  /// Forwards to CryptoEngine.RegisterInstance, which in turn calls Open2 on
                  /// ProviderFactory.Instance.
                  /// </summary>
                  public override void Open2() {
                        CryptoEngine.RegisterInstance(this);
                  }
                  
                  /// <summary>
                  /// Forwards to CryptoEngine.UnregisterInstance, which calls Close2 on
                  /// ProviderFactory.Instance.
                  /// </summary>
                  public override void Close2() {
                        CryptoEngine.UnregisterInstance(this);
                  }
            }
      }
}
