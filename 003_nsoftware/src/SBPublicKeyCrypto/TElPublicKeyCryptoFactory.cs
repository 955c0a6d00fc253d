/*
 * Builds public-key objects of two kinds: key material objects, and algorithm objects. Key
 * material is chosen by algorithm identifier, by an existing crypto key, or by trying to parse
 * encoded bytes as each supported key type in turn. Algorithm objects come from scanning an
 * ordered list of registered metaclasses for the first one that supports a given OID or
 * identifier. The constructor fills that list with the default metaclasses before any lookup can
 * run, and RegisterClass appends more later. The provider and manager stored at construction are
 * passed to the objects built from identifiers.
 */
using System;
using System.IO;

using SBTypes;
using SBBaseClasses;
using SBLists;
using SBCryptoProv;

namespace SBPublicKeyCrypto
{
    /// <summary>
    /// Factory that keeps the metaclass registry and the provider settings shared by every creation
    /// method below.
    /// </summary>
    [PopulateAsyncMethods(true)]
    public class TElPublicKeyCryptoFactory : TSBDisposableBase
    {
        /// <summary>
        /// Identifiers compared in the CreateKeyInstance switches; the int and key overloads first
        /// pass their identifier through NormalizeAlgorithmConstant, while the buffer overload with
        /// Curve compares its Alg argument as given.
        /// </summary>
        private const int AlgorithmRSA = 29697;
        private const int AlgorithmDSA = 29698;
        private const int AlgorithmElGamal = 29699;
        private const int AlgorithmGOST94 = 29700;
        private const int AlgorithmECDSA = 29701;
        private const int AlgorithmECDH = 29702;
        private const int AlgorithmDH = 29703;
        private const int AlgorithmGOST2001 = 29706;
        private const int AlgorithmEdDSA = 29707;
        private const int AlgorithmMLDSA = 29708;
        private const int AlgorithmMLKEM = 29709;

        /// <summary>
        /// Ordered registry of metaclasses; the scans below take the lowest index that matches, so
        /// order decides which class wins when two support the same algorithm.
        /// </summary>
        internal ArrayList FRegisteredClasses;
        /// <summary>
        /// Either field may be null: the one-argument constructor defaults the provider to null and
        /// never assigns the manager.
        /// </summary>
        internal TElCustomCryptoProvider FCryptoProvider;
        internal TElCustomCryptoProviderManager FCryptoProviderManager;

        /// <summary>
        /// Fixes the default lookup priority: RSA first, then DSA, DH, ElGamal, ECDSA, EdDSA, the
        /// two GOST classes, ML-DSA and ML-KEM.
        /// </summary>
        internal void RegisterDefaultClasses()
        {

            RegisterClass(TElRSAPublicKeyCrypto.MetaClass.Instance);
            RegisterClass(TElDSAPublicKeyCrypto.MetaClass.Instance);
            RegisterClass(TElDHPublicKeyCrypto.MetaClass.Instance);
            RegisterClass(TElElGamalPublicKeyCrypto.MetaClass.Instance);
            RegisterClass(TElECDSAPublicKeyCrypto.MetaClass.Instance);
            RegisterClass(TElEdDSAPublicKeyCrypto.MetaClass.Instance);
            RegisterClass(TElGOST94PublicKeyCrypto.MetaClass.Instance);
            RegisterClass(TElGOST2001PublicKeyCrypto.MetaClass.Instance);
            RegisterClass(TElMLDSAPublicKeyCrypto.MetaClass.Instance);
            RegisterClass(TElMLKEMPublicKeyCrypto.MetaClass.Instance);
        }

        /// <summary>
        /// The as cast yields null for an entry that is not a metaclass, and an index outside
        /// 0..Count-1 makes the ArrayList throw.
        /// </summary>
        internal TElPublicKeyCrypto.MetaClass GetRegisteredClass(int Index)
        {
            return FRegisteredClasses[Index] as TElPublicKeyCrypto.MetaClass;
        }

        internal int GetRegisteredClassCount()
        {
            return FRegisteredClasses.Count;
        }
        /// <summary>
        /// Creates and fills the registry before storing the provider, so a new factory can resolve
        /// the default algorithms at once; the manager stays null here.
        /// </summary>
        public TElPublicKeyCryptoFactory(TElCustomCryptoProvider CryptoProvider = null) : base()
        {
            FRegisteredClasses = new ArrayList();
            RegisterDefaultClasses();
            FCryptoProvider = CryptoProvider;
        }

        /// <summary>
        /// Chains to the other constructor, which registers the defaults with a null provider; both
        /// fields are then overwritten with the given arguments.
        /// </summary>
        public TElPublicKeyCryptoFactory(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : this()
        {
            FCryptoProviderManager = Manager;
            FCryptoProvider = CryptoProvider;
        }

        /// <summary>
        /// Frees the registry before the base teardown; the updated reference is copied back into
        /// the field through the temporary variable that FreeAndNil needs for its ref parameter.
        /// </summary>
        public override void Destroy()
        {
            object tmpRef_FRegisteredClasses = FRegisteredClasses;
            SBUtils.__Global.FreeAndNil(ref tmpRef_FRegisteredClasses);
            FRegisteredClasses = (ArrayList)tmpRef_FRegisteredClasses;
            base.Destroy();
        }

        /// <summary>
        /// Detects the key type by trial. It tries RSA, then DSA, then EC, and returns the first
        /// instance whose private or public form loads from Buffer[Index..Index+Size). For example,
        /// an EC key fails both RSA loads and both DSA loads, and is then read by the third block.
        /// </summary>
        public TElPublicKeyMaterial CreateKeyInstance(byte[] Buffer, int Index, int Size, string Password = "")
        {
            TElPublicKeyMaterial result = new TElRSAKeyMaterial();
            try
            {
                ((TElRSAKeyMaterial)result).Passphrase = Password;
                try
                {
                    // The private form is tried first because it may hold the public part as well;
                    // only its failure falls back to LoadPublic on the same bytes.
                    result.LoadSecret(Buffer, Index, Size);
                }
                catch (Exception ex)
                {
                    // When the handler returns true the exception leaves the whole method, which
                    // stops the remaining key types from being tried.
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
                        throw;
                    result.LoadPublic(Buffer, Index, Size);
                }
                return result;
            }
            catch (Exception ex)
            {
                // Reached when setting the passphrase or LoadPublic also failed; the instance is
                // freed and control moves on to the next key type.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
                    throw;
                object tmpRef_Result = result;
                SBUtils.__Global.FreeAndNil(ref tmpRef_Result);
                result = (TElPublicKeyMaterial)tmpRef_Result;
            }

            result = new TElDSAKeyMaterial();
            try
            {
                ((TElDSAKeyMaterial)result).Passphrase = Password;
                try
                {
                    result.LoadSecret(Buffer, Index, Size);
                }
                catch (Exception ex)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
                        throw;
                    result.LoadPublic(Buffer, Index, Size);
                }
                return result;
            }
            catch (Exception ex)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
                    throw;
                object tmpRef_Result1 = result;
                SBUtils.__Global.FreeAndNil(ref tmpRef_Result1);
                result = (TElPublicKeyMaterial)tmpRef_Result1;
            }

            // EC material takes no passphrase, so only the two load attempts run for this type.
            result = new TElECKeyMaterial();
            try
            {
                try
                {
                    result.LoadSecret(Buffer, Index, Size);
                }
                catch (Exception ex)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
                        throw;
                    result.LoadPublic(Buffer, Index, Size);
                }
                return result;
            }
            catch (Exception ex)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
                    throw;
                object tmpRef_Result2 = result;
                SBUtils.__Global.FreeAndNil(ref tmpRef_Result2);
                result = (TElPublicKeyMaterial)tmpRef_Result2;
            }

            // Null means none of the three types could read the bytes.
            return null;
        }

        /// <summary>
        /// Reads the key bytes into a temporary buffer and delegates to the byte-array overload;
        /// Count limits how many bytes are read from the current position.
        /// </summary>
        public TElPublicKeyMaterial CreateKeyInstance(Stream Stream, string Password="", int Count = 0)
        {
            byte[] Buffer = null;

            // A Count of 0 means all bytes remaining in the stream, cast to int.
            if (Count == 0)
                Count = (int)SBStreams.__Global.StreamBytesRemaining(Stream);

            SBUtils.__Global.SetLength(ref Buffer, Count);

            // Count is replaced by the number actually read, so a short stream parses only the
            // bytes it delivered, not a zero-padded tail.
            Count = SBStreams.__Global.StreamReadAvailable(Stream, Buffer, 0, Count);

            TElPublicKeyMaterial result = CreateKeyInstance(Buffer, 0, Count, Password);

            // The buffer is released after parsing; the key object has already done its loading by
            // this point.
            SBUtils.__Global.ReleaseArray(ref Buffer);

            return result;
        }

        public TElPublicKeyMaterial CreateKeyInstance(int Alg)
        {
            // Normalization maps variant identifiers onto the canonical constants before the
            // switch, so equivalent values select the same key class.
            Alg = SBConstants.__Global.NormalizeAlgorithmConstant(Alg);
            TElPublicKeyMaterial result;
            switch (Alg)
            {
                case AlgorithmRSA:
                    {
                        result = new TElRSAKeyMaterial(FCryptoProviderManager, FCryptoProvider);
                    } break;
                case AlgorithmDSA:
                    {
                        result = new TElDSAKeyMaterial(FCryptoProviderManager, FCryptoProvider);
                    } break;
                case AlgorithmDH:
                    {
                        result = new TElDHKeyMaterial(FCryptoProviderManager, FCryptoProvider);
                    } break;
                case AlgorithmElGamal:
                    {
                        result = new TElElGamalKeyMaterial(FCryptoProviderManager, FCryptoProvider);
                    } break;
                // Both elliptic-curve identifiers share one EC key material class.
                case AlgorithmECDSA:
                case AlgorithmECDH:
                    {
                        result = new TElECKeyMaterial(FCryptoProviderManager, FCryptoProvider);
                    } break;
                case AlgorithmEdDSA:
                    {
                        result = new TElEdDSAKeyMaterial(FCryptoProviderManager, FCryptoProvider);
                    } break;
                case AlgorithmGOST94:
                    {
                        result = new TElGOST94KeyMaterial(FCryptoProviderManager, FCryptoProvider);
                    } break;
                case AlgorithmGOST2001:
                    {
                        result = new TElGOST2001KeyMaterial(FCryptoProvider);
                    } break;
                case AlgorithmMLDSA:
                    {
                        result = new TElMLDSAKeyMaterial(FCryptoProviderManager, FCryptoProvider);
                    } break;
                case AlgorithmMLKEM:
                    {
                        result = new TElMLKEMKeyMaterial(FCryptoProviderManager, FCryptoProvider);
                    } break;
                // An unknown identifier gives null rather than an exception, so callers must check
                // the result.
                default:
                    result = null;
                    break;
            }
            return result;
        }

        public TElPublicKeyMaterial CreateKeyInstance(TElCustomCryptoKey Key)
        {
            // The key's own algorithm chooses the wrapper class; a null Key throws here when
            // Algorithm is read.
            int Alg = SBConstants.__Global.NormalizeAlgorithmConstant(Key.Algorithm);
            switch (Alg)
            {
                case AlgorithmRSA:
                    {
                        return new TElRSAKeyMaterial(Key, FCryptoProvider);
                    }
                case AlgorithmDSA:
                    {
                        return new TElDSAKeyMaterial(Key, FCryptoProvider);
                    }
                case AlgorithmDH:
                    {
                        return new TElDHKeyMaterial(Key, FCryptoProvider);
                    }
                case AlgorithmElGamal:
                    {
                        return new TElElGamalKeyMaterial(Key, FCryptoProvider);
                    }
                case AlgorithmECDSA:
                case AlgorithmECDH:
                    {
                        return new TElECKeyMaterial(Key, FCryptoProvider);
                    }
                case AlgorithmEdDSA:
                    {
                        return new TElEdDSAKeyMaterial(Key, FCryptoProvider);
                    }
                case AlgorithmGOST94:
                    {
                        return new TElGOST94KeyMaterial(Key, FCryptoProvider);
                    }
                case AlgorithmGOST2001:
                    {
                        return new TElGOST2001KeyMaterial(Key, FCryptoProvider);
                    }
                case AlgorithmMLDSA:
                    {
                        return new TElMLDSAKeyMaterial(Key, FCryptoProvider);
                    }
                case AlgorithmMLKEM:
                    {
                        return new TElMLKEMKeyMaterial(Key, FCryptoProvider);
                    }
                default:
                    return null;
            }
        }

        /// <summary>
        /// Parses a key whose type the caller already knows, so no trial across types is made. Only
        /// RSA, DSA and the two EC identifiers are handled; any other Alg leaves result null.
        /// </summary>
        public TElPublicKeyMaterial CreateKeyInstance(int Alg, int Curve, byte[] Buffer, int Index, int Size, string Password = "")
        {
            TElPublicKeyMaterial result = null;
            // Alg is not normalized in this overload, so callers must pass the exact constant
            // values.
            switch (Alg)
            {
              case AlgorithmRSA:
                  {
                      result = new TElRSAKeyMaterial();
                      try
                      {
                          ((TElRSAKeyMaterial)result).Passphrase = Password;
                          try
                          {
                              result.LoadSecret(Buffer, Index, Size);
                          }
                          catch (Exception ex)
                          {
                              if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
                                  throw;
                              result.LoadPublic(Buffer, Index, Size);
                          }
                      }
                      catch (Exception ex)
                      {
                          if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
                              throw;
                          object tmpRef_Result = result;
                          SBUtils.__Global.FreeAndNil(ref tmpRef_Result);
                          result = (TElPublicKeyMaterial)tmpRef_Result;
                      }
                  } break;
              case AlgorithmDSA:
                  {
                      result = new TElDSAKeyMaterial();
                      try
                      {
                          ((TElDSAKeyMaterial)result).Passphrase = Password;
                          try
                          {
                              result.LoadSecret(Buffer, Index, Size);
                          }
                          catch (Exception ex)
                          {
                              if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
                                  throw;
                              result.LoadPublic(Buffer, Index, Size);
                          }
                      }
                      catch (Exception ex)
                      {
                          if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
                              throw;
                          object tmpRef_Result1 = result;
                          SBUtils.__Global.FreeAndNil(ref tmpRef_Result1);
                          result = (TElPublicKeyMaterial)tmpRef_Result1;
                      }
                  } break;
              case AlgorithmECDSA:
              case AlgorithmECDH:
                  {
                      result = new TElECKeyMaterial();
                      try
                      {
                          // A Curve of 0 leaves the EC material's own curve setting untouched; any
                          // other value is applied before loading.
                          if (Curve != 0)
                              ((TElECKeyMaterial)result).Curve = Curve;
                          try
                          {
                              result.LoadSecret(Buffer, Index, Size);
                          }
                          catch (Exception ex)
                          {
                              if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
                                  throw;
                              result.LoadPublic(Buffer, Index, Size);
                          }
                      }
                      catch (Exception ex)
                      {
                          if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
                              throw;
                          object tmpRef_Result2 = result;
                          SBUtils.__Global.FreeAndNil(ref tmpRef_Result2);
                          result = (TElPublicKeyMaterial)tmpRef_Result2;
                      }
                  } break;
            }
            // Holds the loaded instance, or null for an identifier the switch does not handle.
            return result;
        }

        /// <summary>
        /// Appends without checking for duplicates, so a class added here ranks after every default
        /// class already in the registry.
        /// </summary>
        public void RegisterClass(TElPublicKeyCrypto.MetaClass Cls)
        {
            FRegisteredClasses.Add(Cls);
        }

        /// <summary>
        /// Linear scan over the registry that creates an object from the first metaclass accepting
        /// the OID and passes it the factory's manager and provider; null when nothing matches.
        /// </summary>
        public TElPublicKeyCrypto CreateInstance(byte[] OID)
        {
            TElPublicKeyCrypto result = null;
            // stopValue is Count - 1, so an empty registry gives stopValue -1 and the loop body
            // never runs.
            for (int i = 0, stopValue = FRegisteredClasses.Count - 1; i <= stopValue; i++)
            {
                TElPublicKeyCrypto.MetaClass cls = FRegisteredClasses[i] as TElPublicKeyCrypto.MetaClass;
                if (cls.IsAlgorithmSupported(OID))
                {
                    result = cls.Create(OID, FCryptoProviderManager, FCryptoProvider) as TElPublicKeyCrypto;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Same scan as the OID overload, keyed by integer identifier; with the default order, an
        /// identifier accepted by both DSA and DH metaclasses would be created by DSA at index 1.
        /// </summary>
        public TElPublicKeyCrypto CreateInstance(int Alg)
        {
            TElPublicKeyCrypto result = null;
            for (int i = 0, stopValue = FRegisteredClasses.Count - 1; i <= stopValue; i++)
            {
                TElPublicKeyCrypto.MetaClass cls = FRegisteredClasses[i] as TElPublicKeyCrypto.MetaClass;
                if (cls.IsAlgorithmSupported(Alg))
                {
                    result = cls.Create(Alg, FCryptoProviderManager, FCryptoProvider) as TElPublicKeyCrypto;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Reports whether any registered metaclass accepts the OID, without creating an instance.
        /// </summary>
        public bool IsAlgorithmSupported(byte[] OID)
        {
            bool result = false;
            for (int i = 0, stopValue = FRegisteredClasses.Count - 1; i <= stopValue; i++)
            {
                TElPublicKeyCrypto.MetaClass cls = FRegisteredClasses[i] as TElPublicKeyCrypto.MetaClass;
                if (cls.IsAlgorithmSupported(OID))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Integer-identifier counterpart of the OID check, stopping at the first match.
        /// </summary>
        public bool IsAlgorithmSupported(int Alg)
        {
            bool result = false;
            for (int i = 0, stopValue = FRegisteredClasses.Count - 1; i <= stopValue; i++)
            {
                TElPublicKeyCrypto.MetaClass cls = FRegisteredClasses[i] as TElPublicKeyCrypto.MetaClass;
                if (cls.IsAlgorithmSupported(Alg))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }


        /// <summary>
        /// IndexerName gives the indexer the name RegisteredClasses for languages that call it as a
        /// named property.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("RegisteredClasses")]
        public TElPublicKeyCrypto.MetaClass this[int Index] => GetRegisteredClass(Index);

        
        /// <summary>
        /// Current registry size, including any classes appended after the defaults.
        /// </summary>
        public int RegisteredClassCount => GetRegisteredClassCount();
    }

}
