/*
 * Decrypts PKCS#7/CMS data in three formats: EnvelopedData and AuthEnvelopedData, using a
 * certificate with a private key taken from CertStorage, and EncryptedData, using a content key
 * the caller passes in. Each Decrypt call first resets the per-message outputs and parses the
 * message. For the enveloped formats it then records the recipient identifiers (raising OnCertIDs)
 * and the originator certificates, CRLs and attributes. Next it loops over
 * FindRecipientCertificate, DecryptKey and ImportEncryptedSymmetricKey until a key is recovered,
 * and finally hands the content to DecryptContent. Results are integer codes with 0 for success,
 * and UsedCertificate is set only after a success. Offset-based overloads wrap the array overloads
 * by copying through temporary buffers, and two static helpers parse cipher and
 * authenticated-encryption parameters.
 */
using System;

using SBCRLStorage;
using SBCustomCertStorage;
using SBPKCS7;
using SBPKCS7Utils;
using SBRandom;
using SBSymmetricCrypto;
using SBUtils;
using SBX509;
using SBLists;
using SBASN1;
using SBASN1Tree;

namespace SBMessages
{
    /// <summary>
    ///  The message decryption component. This component supports the processing of the following message formats: 
    /// EnvelopedData, AuthEnvelopedData, and EncryptedData.
    ///
    ///</summary>
    [SBTypes.PopulateAsyncMethods(true)]
    public partial class TElMessageDecryptor : SBMessages.TElMessageProcessor
    {
        /// <summary>
        /// Storage searched for recipient certificates. Only a reference is kept, and Destroy drops
        /// it without freeing it.
        /// </summary>
        internal SBCustomCertStorage.TElCustomCertStorage FCertStorage;

        internal int FAlgorithm;

        internal int FBitsInKey;

        /// <summary>
        /// Set to -1 at the start of every decryption call and assigned only on success. Locally it
        /// is a position in CertStorage; with RemoteDecryption on it is a recipient position.
        /// </summary>
        internal int FUsedCertificate;

        /// <summary>
        /// Holds TElPKCS7Issuer objects built by ExtractRecipientIDs. They are freed in
        /// ClearCertIDs, so references obtained through CertIDs become invalid at the next
        /// decryption call or at Destroy.
        /// </summary>
        internal SBLists.ArrayList FCertIDs;

        /// <summary>
        /// Raised at the end of ExtractRecipientIDs with the live FCertIDs list, before any
        /// certificate lookup happens.
        /// </summary>
        internal TSBCertIDsEvent FOnCertIDs;

        /// <summary>
        /// Only bit 0 is read in this class, and only by the certificate-based byte-array Decrypt.
        /// </summary>
        internal short FDecryptionOptions;

        /// <summary>
        /// Filled by ExtractOtherInfo and cleared at the start of every Decrypt overload, so it
        /// only ever reflects the last message processed.
        /// </summary>
        internal SBCustomCertStorage.TElMemoryCertStorage FOriginatorCertificates;

        internal SBCRLStorage.TElMemoryCRLStorage FOriginatorCRLs;

        /// <summary>
        /// Receives AuthEnvelopedData authenticated attributes; after an EnvelopedData message it
        /// stays empty because Decrypt resets its Count to 0 first.
        /// </summary>
        internal SBPKCS7Utils.TElPKCS7Attributes FAuthAttributes;

        /// <summary>
        /// Shared by UnprotectedAttributes and UbribemexatedAttributes.
        /// </summary>
        internal SBPKCS7Utils.TElPKCS7Attributes FUnprotectedAttributes;

        /// <summary>
        /// Frees every issuer in FCertIDs and then empties the list. It uses the loop idiom found
        /// throughout this class: last = Count - 1, and if the list is not empty, last is raised to
        /// Count and the do-while runs i from 0 until it equals Count. An empty list skips the body
        /// entirely; with 3 entries, indices 0, 1 and 2 are visited.
        /// </summary>
        protected internal void ClearCertIDs()
        {
            int i, last;
            last = this.FCertIDs.Count - 1;
            i = 0;
            if (i <= last)
            {
                last++;
				do
                {
                    (this.FCertIDs[i] as TElPKCS7Issuer).Free();
                    i++;
				} while (!(i == last));
            }

            // Clearing after the frees leaves no entry pointing at a freed object.
            this.FCertIDs.Clear();
        }

        /// <summary>
        /// Returns the certificate to use, plus (through the ref arguments) the recipient and the
        /// position reached, or null when nothing matches. Locally it scans recipients in order
        /// and, for each one, storage certificates from CertIndex upward, accepting only
        /// certificates that hold a private key. The Decrypt loops step CertIndex past a failed
        /// certificate and call again to resume. In remote mode CertIndex is a recipient position
        /// instead.
        /// </summary>
        protected internal SBX509.TElX509Certificate FindRecipientCertificate(SBPKCS7.TElPKCS7Message Msg, ref SBPKCS7.TElPKCS7Recipient Recipient, ref int CertIndex)
        {
            int i, j, k, lastRecipient, lastCert, lastKey;
            bool isFound;
            SBX509.TElX509Certificate result = null;
            if (!this.FRemoteDecryption)
            {
#region Local decryption				
                /* Iterate through recipients. If we found one for which we have corresponding
                   certificate, we can decrypt the message. */
                if (Msg.ContentType == TSBPKCS7ContentType.ctEnvelopedData)
                {
                    lastRecipient = Msg.EnvelopedData.RecipientCount - 1;
                    i = 0;
                    if (i <= lastRecipient)
                    {
                        lastRecipient++;
						do
                        {
                            /* Iterate through input certificates. Compare every certificate
                            against every recipient. If we found that required certificate storage does
                            not contain suitable certificate, we should try all other certs of the current
                            recipient. If we ran out of recipients, we should try other recipients */
                            lastCert = this.FCertStorage.Count - 1;
                            // Every recipient's scan starts at CertIndex rather than 0, so storage
                            // entries below CertIndex are not looked at again for later recipients
                            // in this call.
                            j = CertIndex;
                            if (j <= lastCert)
                            {
                                lastCert++;
								do
                                {
                                    /* We can only use certificates which are capable of
                                       key encipherment, that involves presence of a secret key
                                       inside the certificate */
                                    if (this.FCertStorage[j].PrivateKeyExists)
                                    {
                                        // isFound is reset for each certificate. Recipient types
                                        // other than key transport and key agreement never set it,
                                        // so they are passed over.
                                        isFound = false;

                                        /* First, try recipient infos, they are the simplest case */
                                        if (Msg.EnvelopedData[i].RecipientType == TSBPKCS7RecipientType.rtKeyTransportRecipient
                                            && __Global.CertCorrespondsToIssuer(this.FCertStorage[j], Msg.EnvelopedData[i].Issuer))
                                        {
                                            isFound = true;
                                        }
                                        else if (Msg.EnvelopedData[i].RecipientType == TSBPKCS7RecipientType.rtKeyAgreementRecipient)
                                        {
                                            // A key agreement recipient carries a list of
                                            // encrypted keys, each with its own recipient
                                            // identifier; any one naming this certificate is
                                            // enough, and the loop stops at the first hit.
                                            lastKey = Msg.EnvelopedData[i].RecipientEncryptedKeys.Count - 1;
                                            k = 0;
                                            if (k <= lastKey)
                                            {
                                                lastKey++;
												do
                                                {
                                                    if (__Global.CertCorrespondsToIssuer(this.FCertStorage[j], (Msg.EnvelopedData[i].RecipientEncryptedKeys[k] as TElPKCS7RecipientEncryptedKey).Recipient))
                                                    {
                                                        isFound = true;
                                                        break;
                                                    }

                                                    k++;
												} while (!(k == lastKey));
                                            }

                                        }

                                        if (isFound)
                                        {
                                            // CertIndex is set to the matching storage position so
                                            // the caller can report it or step past it. Example:
                                            // storage [A without key, B, C] with the recipient
                                            // matching C; j runs 0, 1, 2 and C is returned with
                                            // CertIndex 2.
                                            result = this.FCertStorage[j];
                                            Recipient = Msg.EnvelopedData[i];
                                            CertIndex = j;
                                            return result;
                                        }

                                    }

                                    j++;
								} while (!(j == lastCert));
                            }

                            i++;
						} while (!(i == lastRecipient));
                    }

                }

                // AuthEnvelopedData recipients are matched only through their Issuer; there is no
                // key agreement branch here.
                if (Msg.ContentType == TSBPKCS7ContentType.ctAuthEnvelopedData)
                {
                    lastRecipient = Msg.AuthEnvelopedData.RecipientCount - 1;
                    i = 0;
                    if (i <= lastRecipient)
                    {
                        lastRecipient++;
						do
                        {
                            /* Iterate through input certificates. Compare every certificate
                            against every recipient. If we found that required certificate storage does
                            not contain suitable certificate, we should try all other certs of the current
                            recipient. If we ran out of recipients, we should try other recipients */
                            lastCert = this.FCertStorage.Count - 1;
                            j = CertIndex;
                            if (j <= lastCert)
                            {
                                lastCert++;
								do
                                {
                                    /* We can only use certificates which are capable of
                                       key encipherment, that involves presence of a secret key
                                       inside the certificate */
                                    if (this.FCertStorage[j].PrivateKeyExists && __Global.CertCorrespondsToIssuer(this.FCertStorage[j], Msg.AuthEnvelopedData[i].Issuer))
                                    {
                                        result = this.FCertStorage[j];
                                        Recipient = Msg.AuthEnvelopedData[i];
                                        CertIndex = j;
                                        return result;
                                    }

                                    j++;
								} while (!(j == lastCert));
                            }

                            i++;
						} while (!(i == lastRecipient));
                    }

                }

#endregion
            }
            else
            {
#region Remote decryption				
                // Remote mode: CertIndex selects the recipient directly. Once it passes the last
                // recipient it becomes -1 and null is returned, which is how the stream Decrypt
                // loop learns that every recipient was tried.
                if (Msg.ContentType == TSBPKCS7ContentType.ctEnvelopedData)
                {
                    if (CertIndex >= Msg.EnvelopedData.RecipientCount)
                    {
                        CertIndex = -1;
                        return result;
                    }

                    // Recipient is set before the storage search, so it comes back even when the
                    // result is null. No private key is required in this path.
                    Recipient = Msg.EnvelopedData[CertIndex];

                    lastCert = this.FCertStorage.Count - 1;
                    j = 0;
                    if (j <= lastCert)
                    {
                        lastCert++;
						do
                        {						
                            if (__Global.CertCorrespondsToIssuer(this.FCertStorage[j], Recipient.Issuer))
                            {
                                result = this.FCertStorage[j];
                                return result;
                            }

                            j++;
						} while (!(j == lastCert));
                    }

                }

                if (Msg.ContentType == TSBPKCS7ContentType.ctAuthEnvelopedData)
                {
                    if (CertIndex >= Msg.AuthEnvelopedData.RecipientCount)
                    {
                        CertIndex = -1;
                        return result;
                    }

                    Recipient = Msg.AuthEnvelopedData[CertIndex];

                    lastCert = this.FCertStorage.Count - 1;
                    j = 0;
                    if (j <= lastCert)
                    {
                        lastCert++;
						do
                        {						
                            if (__Global.CertCorrespondsToIssuer(this.FCertStorage[j], Recipient.Issuer))
                            {
                                result = this.FCertStorage[j];
                                return result;
                            }

                            j++;
						} while (!(j == lastCert));
                    }

                }

#endregion
            }

            // Reached when no pair matched; in the local path CertIndex keeps the value it came in
            // with.
            return result;
        }

        /// <summary>
        /// Rebuilds FCertIDs with one TElPKCS7FakedIssuer per recipient, copying the serial number
        /// and every issuer name part. OID and value arrays are cloned; tags and groups are copied
        /// as values.
        /// </summary>
        protected internal void ExtractRecipientIDs(SBPKCS7.TElPKCS7Message Msg)
        {
            this.ClearCertIDs();
            int i, j;
            SBPKCS7Utils.TElPKCS7Issuer ID;
            int lastRecipient, lastPart;
            if (Msg.ContentType == TSBPKCS7ContentType.ctEnvelopedData)
            {
                lastRecipient = Msg.EnvelopedData.RecipientCount - 1;
                i = 0;
                if (i <= lastRecipient)
                {
                    lastRecipient++;
					do
                    {
                        // An ID is added for every recipient, including types not handled below
                        // and key agreement recipients without encrypted keys, so positions in
                        // CertIDs line up with recipient positions. Such entries get no serial or
                        // issuer parts here.
                        ID = new TElPKCS7FakedIssuer();
                        if (Msg.EnvelopedData[i].RecipientType == TSBPKCS7RecipientType.rtKeyTransportRecipient)
                        {
                            ID.SerialNumber = Msg.EnvelopedData[i].Issuer.SerialNumber;
                            ID.Issuer.Count = Msg.EnvelopedData[i].Issuer.Issuer.Count;
                            lastPart = Msg.EnvelopedData[i].Issuer.Issuer.Count - 1;
                            j = 0;
                            if (j <= lastPart)
                            {
                                lastPart++;
								do
                                {
                                    ID.Issuer.set_OIDs(j , SBBufferUtils.__Global.CloneArray(Msg.EnvelopedData[i].Issuer.Issuer.get_OIDs(j)));
                                    ID.Issuer[j] = SBBufferUtils.__Global.CloneArray(Msg.EnvelopedData[i].Issuer.Issuer[j]);
                                    ID.Issuer.set_Tags(j , Msg.EnvelopedData[i].Issuer.Issuer.get_Tags(j));
                                    ID.Issuer.set_Groups(j , Msg.EnvelopedData[i].Issuer.Issuer.get_Groups(j));
                                    j++;
								} while (!(j == lastPart));
                            }

                        }
                        else if (Msg.EnvelopedData[i].RecipientType == TSBPKCS7RecipientType.rtKeyAgreementRecipient && Msg.EnvelopedData[i].RecipientEncryptedKeys.Count > 0)
                        {
                            // Only the first encrypted key of a key agreement recipient is
                            // reported, even when several are present.
                            ID.SerialNumber = (Msg.EnvelopedData[i].RecipientEncryptedKeys[0] as TElPKCS7RecipientEncryptedKey).Recipient.SerialNumber;
                            ID.Issuer.Count = (Msg.EnvelopedData[i].RecipientEncryptedKeys[0] as TElPKCS7RecipientEncryptedKey).Recipient.Issuer.Count;
                            lastPart = (Msg.EnvelopedData[i].RecipientEncryptedKeys[0] as TElPKCS7RecipientEncryptedKey).Recipient.Issuer.Count - 1;
                            j = 0;
                            if (j <= lastPart)
                            {
                                lastPart++;
								do
                                {
                                    ID.Issuer.set_OIDs(j , SBBufferUtils.__Global.CloneArray((Msg.EnvelopedData[i].RecipientEncryptedKeys[0] as TElPKCS7RecipientEncryptedKey).Recipient.Issuer.get_OIDs(j)));
                                    ID.Issuer[j] = SBBufferUtils.__Global.CloneArray((Msg.EnvelopedData[i].RecipientEncryptedKeys[0] as TElPKCS7RecipientEncryptedKey).Recipient.Issuer[j]);
                                    ID.Issuer.set_Tags(j , (Msg.EnvelopedData[i].RecipientEncryptedKeys[0] as TElPKCS7RecipientEncryptedKey).Recipient.Issuer.get_Tags(j));
                                    ID.Issuer.set_Groups(j , (Msg.EnvelopedData[i].RecipientEncryptedKeys[0] as TElPKCS7RecipientEncryptedKey).Recipient.Issuer.get_Groups(j));
                                    j++;
								} while (!(j == lastPart));
                            }

                        }

                        this.FCertIDs.Add(ID);
                        i++;
					} while (!(i == lastRecipient));
                }

            }

            if (Msg.ContentType == TSBPKCS7ContentType.ctAuthEnvelopedData)
            {
                lastRecipient = Msg.AuthEnvelopedData.RecipientCount - 1;
                i = 0;
                if (i <= lastRecipient)
                {
                    lastRecipient++;
					do
                    {
                        ID = new TElPKCS7FakedIssuer();
                        ID.SerialNumber = Msg.AuthEnvelopedData[i].Issuer.SerialNumber;
                        ID.Issuer.Count = Msg.AuthEnvelopedData[i].Issuer.Issuer.Count;
                        lastPart = Msg.AuthEnvelopedData[i].Issuer.Issuer.Count - 1;
                        j = 0;
                        if (j <= lastPart)
                        {
                            lastPart++;
							do
                            {
                                ID.Issuer.set_OIDs(j , SBBufferUtils.__Global.CloneArray(Msg.AuthEnvelopedData[i].Issuer.Issuer.get_OIDs(j)));
                                ID.Issuer[j] = SBBufferUtils.__Global.CloneArray(Msg.AuthEnvelopedData[i].Issuer.Issuer[j]);
                                ID.Issuer.set_Tags(j , Msg.AuthEnvelopedData[i].Issuer.Issuer.get_Tags(j));
                                ID.Issuer.set_Groups(j , Msg.AuthEnvelopedData[i].Issuer.Issuer.get_Groups(j));
                                j++;
							} while (!(j == lastPart));
                        }

                        this.FCertIDs.Add(ID);
                        i++;
					} while (!(i == lastRecipient));
                }

            }

            // The handler receives the list itself, not a copy, and its entries are freed at the
            // next ClearCertIDs.
            if (this.FOnCertIDs != null)
                this.FOnCertIDs(this, this.FCertIDs);
        }

        /// <summary>
        /// Appends rather than replaces, so the Decrypt methods clear the targets first.
        /// EnvelopedData unprotected attributes and AuthEnvelopedData ubribemexated attributes
        /// land in the same object.
        /// </summary>
        protected internal void ExtractOtherInfo(SBPKCS7.TElPKCS7Message Msg)
        {
            // Gathers originator certificates, CRLs and attributes from EnvelopedData or
            // AuthEnvelopedData; any other content type leaves every target untouched.
            int i, lastCert, lastCrl;
            if (Msg.ContentType == TSBPKCS7ContentType.ctEnvelopedData)
            {
                lastCert = Msg.EnvelopedData.OriginatorCertificates.Count - 1;
                i = 0;
                if (i <= lastCert)
                {
                    lastCert++;
					do
                    {
                        this.FOriginatorCertificates.Add(Msg.EnvelopedData.OriginatorCertificates[i], true);
                        i++;
					} while (!(i == lastCert));
                }

                lastCrl = Msg.EnvelopedData.OriginatorCRLs.Count - 1;
                i = 0;
                if (i <= lastCrl)
                {
                    lastCrl++;
					do
                    {
                        this.FOriginatorCRLs.Add(Msg.EnvelopedData.OriginatorCRLs[i]);
                        i++;
					} while (!(i == lastCrl));
                }

                Msg.EnvelopedData.UnprotectedAttributes.Copy(this.FUnprotectedAttributes);
            }

            if (Msg.ContentType == TSBPKCS7ContentType.ctAuthEnvelopedData)
            {
                lastCert = Msg.AuthEnvelopedData.OriginatorCertificates.Count - 1;
                i = 0;
                if (i <= lastCert)
                {
                    lastCert++;
					do
                    {
                        this.FOriginatorCertificates.Add(Msg.AuthEnvelopedData.OriginatorCertificates[i], true);
                        i++;
					} while (!(i == lastCert));
                }

                lastCrl = Msg.AuthEnvelopedData.OriginatorCRLs.Count - 1;
                i = 0;
                if (i <= lastCrl)
                {
                    lastCrl++;
					do
                    {
                        this.FOriginatorCRLs.Add(Msg.AuthEnvelopedData.OriginatorCRLs[i]);
                        i++;
					} while (!(i == lastCrl));
                }

                // Only AuthEnvelopedData supplies authenticated attributes; EnvelopedData
                // contributes unprotected attributes alone.
                Msg.AuthEnvelopedData.AuthenticatedAttributes.Copy(this.FAuthAttributes);
                Msg.AuthEnvelopedData.UbribemexatedAttributes.Copy(this.FUnprotectedAttributes);
            }

        }

        /// <summary>
        /// Forwards progress to OnProgress with this component as sender. Cancel is always
        /// overwritten, with the handler's answer or with false when no handler is attached, so a
        /// value already in Cancel on entry is dropped.
        /// </summary>
        protected internal void DecryptProgressFunc(object Sender, long Total, long Current, ref bool Cancel)
        {
            bool newcancel;
            newcancel = false;
            if (this.FOnProgress != null)
                this.FOnProgress(this, Total, Current, ref newcancel);
            Cancel = newcancel;
        }

        protected internal void SetCertStorage(SBCustomCertStorage.TElCustomCertStorage Value)
        {
            this.FCertStorage = Value;
        }

        protected internal int GetCertIDCount()
        {
            int result = this.FCertIDs.Count;
            return result;
        }

        protected internal int GetUsedCertificate()
        {
            int result = this.FUsedCertificate;
            return result;
        }

        public SBPKCS7Utils.TElPKCS7Issuer GetCertIDs(int Index)
        {
            SBPKCS7Utils.TElPKCS7Issuer result;
            // Any index outside 0..Count-1, negative ones included, yields null instead of an
            // exception.
            if (Index >= 0 && Index < this.FCertIDs.Count)
                result = this.FCertIDs[Index] as TElPKCS7Issuer;
            else
                result = null;
            return result;
        }

        public TElMessageDecryptor(SBBaseClasses.TSBComponentBase AOwner) : base()
        {
            // Every container created below is owned by the decryptor and freed in Destroy. Remote
            // decryption starts switched off.
            this.FAlgorithm = 65535;
            this.FCertIDs = new SBLists.ArrayList();
            this.FDisposed = false;
            this.FErrorInfo = "";
            this.FDecryptionOptions = (short)0;
            this.FOriginatorCertificates = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
            this.FOriginatorCRLs = new SBCRLStorage.TElMemoryCRLStorage();
            this.FAuthAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
            this.FUnprotectedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
            this.FRemoteDecryption = false;
        }

        public TElMessageDecryptor() : this(null)
        {
        }

        public override void Destroy()
        {
            object obj;
            
			// ClearCertIDs must run before FreeAndNil on the list so the issuers inside it are
			// freed too. FCertStorage is only set to null, never freed.
			this.ClearCertIDs();
            obj = this.FCertIDs;
            SBUtils.__Global.FreeAndNil(ref obj);
            this.FCertIDs = (SBLists.ArrayList)obj;
            obj = this.FOriginatorCertificates;
            SBUtils.__Global.FreeAndNil(ref obj);
            this.FOriginatorCertificates = (SBCustomCertStorage.TElMemoryCertStorage)obj;
            obj = this.FOriginatorCRLs;
            SBUtils.__Global.FreeAndNil(ref obj);
            this.FOriginatorCRLs = (SBCRLStorage.TElMemoryCRLStorage)obj;
            obj = this.FAuthAttributes;
            SBUtils.__Global.FreeAndNil(ref obj);
            this.FAuthAttributes = (SBPKCS7Utils.TElPKCS7Attributes)obj;
            obj = this.FUnprotectedAttributes;
            SBUtils.__Global.FreeAndNil(ref obj);
            this.FUnprotectedAttributes = (SBPKCS7Utils.TElPKCS7Attributes)obj;
            this.FCertStorage = null;
            base.Destroy();
        }

        /// <summary>
        /// Decrypts EnvelopedData or AuthEnvelopedData from InBuffer into OutBuffer, returning 0 or
        /// an error code. OutSize is the capacity on entry; when it is too small, the call writes
        /// the needed size into it and returns 8196 so the caller can grow the buffer and retry.
        /// Every failure path after parsing begins frees the message before returning.
        /// </summary>
        public int Decrypt(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
        {
            int result = 0;
            SBPKCS7.TElPKCS7Message Msg = null;
            SBX509.TElX509Certificate Cert;
            SBPKCS7.TElPKCS7Recipient Recipient = null;
            SBPKCS7.TElPKCS7EncryptedContent Content;
            byte[] Key = null;
            byte[] Mac, Attributes;
            int CertIndex;
            SBSymmetricCrypto.TElSymmetricKeyMaterial SymmetricKey = null;
            bool result1, hr;
            SBUtils.__Global.CheckLicenseKey();
            if (0x1 - SBUtils.__Global.GetTimeLen() != 0)
                __Global.TickCounter();
            // Remote mode without an OnRemoteDecrypt handler fails with 8238 before any parsing or
            // resetting.
            if (this.FRemoteDecryption && this.FOnRemoteDecrypt == null)
            {
                return 8238;
            }

            SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
            Msg = new SBPKCS7.TElPKCS7Message();
            // Per-call state is reset before parsing, so a failed call never leaves an earlier
            // message's results visible.
            this.FUsedCertificate = -1;
            CertIndex = -1;
            Cert = null;
            Recipient = null;
            SymmetricKey = null;
            this.FErrorInfo = "";

            /* Clear optional message attributes avoiding rubbish */
            this.FOriginatorCertificates.Clear();
            this.FOriginatorCRLs.Clear();
            this.FAuthAttributes.Count = 0;
            this.FUnprotectedAttributes.Count = 0;

            /* When bit 0 of DecryptionOptions is set, the message has no outer ContentInfo
            and is read as EnvelopedData */
            if ((0x1 & this.DecryptionOptions) == 0x1)
            {
                Msg.NoOuterContentInfo = true;
                Msg.ContentType = TSBPKCS7ContentType.ctEnvelopedData;
            }

            /* Load message to memory and decrypt it */
            result = Msg.LoadFromBuffer(InBuffer);
            // Load errors are remapped: 7715 becomes 8231, and every other nonzero result becomes
            // 8198.
            if (result != 0)
            {
                FreeAndNilObj(ref Msg);
                if (result == 7715)
                    result = 8231;
                else
                    result = 8198;
                return result;
            }

            if (Msg.ContentType != TSBPKCS7ContentType.ctEnvelopedData && Msg.ContentType != TSBPKCS7ContentType.ctAuthEnvelopedData)
            {
                result = 8193;
                FreeAndNilObj(ref Msg);
                return result;
            }

            Attributes = SBUtils.__Global.EmptyArray();
            // For AuthEnvelopedData, the MAC and (when any authenticated attributes exist) their
            // plain encoding go to DecryptContent with the content. EnvelopedData passes empty
            // arrays for both.
            if (Msg.ContentType == TSBPKCS7ContentType.ctAuthEnvelopedData)
            {
                Content = Msg.AuthEnvelopedData.AuthEncryptedContent;
                Mac = Msg.AuthEnvelopedData.Mac;
                if (Msg.AuthEnvelopedData.AuthenticatedAttributes.Count > 0)
                    Attributes = Msg.AuthEnvelopedData.AuthenticatedAttributesPlain;
            }
            else
            {
                Content = Msg.EnvelopedData.EncryptedContent;
                Mac = SBUtils.__Global.EmptyArray();
            }

            // The whole encoded message length is used as the first size bound. With a 1000-byte
            // InBuffer and OutSize 500, OutSize becomes 1000 and 8196 is returned before any key
            // work.
            if (OutSize < ((System.Array)InBuffer).Length)
            {
                OutSize = ((System.Array)InBuffer).Length;
                result = 8196;
                FreeAndNilObj(ref Msg);
                return result;
            }

            // Extraction happens before the storage check, so CertIDs and the originator data are
            // filled even when 8194 follows. It also means an OnCertIDs handler can still assign
            // CertStorage in time.
            this.ExtractRecipientIDs(Msg);
            this.ExtractOtherInfo(Msg);
            if (!SBUtils.__Global.IsAlive(this.FCertStorage))
            {
                result = 8194;
                FreeAndNilObj(ref Msg);
                return result;
            }

            // Each pass asks FindRecipientCertificate for the next candidate starting at
            // CertIndex. If both key paths fail, CertIndex moves one past the certificate just
            // tried. The continue jumps to the while test, which ends the loop once CertIndex
            // reaches the storage count.
            CertIndex = 0;
            hr = false;
            do
            {
                Cert = this.FindRecipientCertificate(Msg, ref Recipient, ref CertIndex);
                // A null certificate returns 8194 even after earlier candidates failed, so 8195
                // appears only when the last failed certificate was the final storage entry.
                // Example: storage of 3 where only entry 1 matches and fails; CertIndex becomes 2,
                // the next search finds nothing, and 8194 is returned.
                if (Cert == null)
                {
                    result = 8194;
                    FreeAndNilObj(ref Msg);
                    return result;
                }

                // A second size check against the actual encrypted content length; a null content
                // array counts as length 0. It runs on every pass.
                int ContentLength = (Content.EncryptedContent != null) ? ((System.Array)Content.EncryptedContent).Length : 0;
                if (OutSize < ContentLength)
                {
                    OutSize = ContentLength;
                    result = 8196;
                    FreeAndNilObj(ref Msg);
                    return result;
                }

                // ImportEncryptedSymmetricKey, which fills SymmetricKey instead of Key, is tried
                // only when DecryptKey fails for this certificate.
                if (!this.DecryptKey(Cert, Recipient, ref Key))
                {
                    result1 = this.ImportEncryptedSymmetricKey(Cert, Recipient, Content, ref SymmetricKey);
                    if (!result1)
                    {
                        CertIndex++;
                        continue;
                    }
                    else
                    {
                        hr = true;
                    }
                }
                else
                {
                    hr = true;
                }

            } while (!(hr || CertIndex >= this.FCertStorage.Count));
            if (!hr)
            {
                result = 8195;
                FreeAndNilObj(ref Msg);
                return result;
            }

            // A null stream is passed, so the result comes back through the by-reference OutBuffer
            // and OutSize. SymmetricKey is freed whether or not decryption succeeded.
            result1 = this.DecryptContent(Content, Attributes, Key, SymmetricKey, Mac, ref OutBuffer, ref OutSize, null);
            if (SymmetricKey != null)
                FreeAndNilObj(ref SymmetricKey);
            if (!result1)
            {
                result = 8197;
                FreeAndNilObj(ref Msg);
                return result;
            }

            FreeAndNilObj(ref Msg);
            // The only place UsedCertificate is set; every failure leaves it at -1.
            this.FUsedCertificate = CertIndex;
            return 0;
        }


        /// <summary>
        /// Copies InSize bytes from InStartIndex into a temporary array and decrypts into a
        /// temporary buffer of OutSize bytes. Only on success are the OutSize bytes produced copied
        /// into OutBuffer at OutStartIndex. On 8196, OutSize carries the required size back. The
        /// temporaries are released in finally, also when an exception escapes.
        /// </summary>
        public int Decrypt(byte[] InBuffer, int InStartIndex, int InSize, byte[] OutBuffer, int OutStartIndex, ref int OutSize)
        {
            int result = 0;
            byte[] OutBufferRef = null;
            byte[] InBufferRef = SBBufferUtils.__Global.CloneArray(InBuffer, InStartIndex, InSize);
            try 
            {
            SBUtils.__Global.SetLength(ref OutBufferRef, OutSize);
            result = this.Decrypt(InBufferRef, ref OutBufferRef, ref OutSize);
            if (result == 0)
            {
                SBBufferUtils.__Global.SBMove(OutBufferRef, 0, OutBuffer, OutStartIndex, OutSize);
            }
            
            }
            finally
            {
                SBUtils.__Global.ReleaseArrays(ref InBufferRef, ref OutBufferRef);
            }
            return result;
        }

        /// <summary>
        /// Decrypts EncryptedData with a caller-supplied content key. No certificate search
        /// happens, and CertIDs is emptied rather than filled. Unlike the certificate-based
        /// byte-array overload, there is no remote-handler check and DecryptionOptions is not
        /// applied.
        /// </summary>
        public int Decrypt(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, byte[] Key)
        {
            int result = 0;
            SBPKCS7.TElPKCS7Message Msg = null;
            byte[] CEK = null;
            int KeyLength;
            SBUtils.__Global.CheckLicenseKey();
            if (0x1 - SBUtils.__Global.GetTimeLen() != 0)
                __Global.TickCounter();
            KeyLength = (Key != null) ? ((System.Array)Key).Length : 0;

            SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
            Msg = new SBPKCS7.TElPKCS7Message();
            this.FUsedCertificate = -1;
            this.FErrorInfo = "";

            /* Clear optional message attributes avoiding rubbish */
            this.FOriginatorCertificates.Clear();
            this.FOriginatorCRLs.Clear();
            this.FAuthAttributes.Count = 0;
            this.FUnprotectedAttributes.Count = 0;

            /* Load message to memory and decrypt it */
            result = Msg.LoadFromBuffer(InBuffer);
            if (result != 0)
            {
                FreeAndNilObj(ref Msg);
                if (result == 7715)
                    result = 8231;
                else
                    result = 8198;
                return result;
            }

            // Only EncryptedData is accepted here; the enveloped formats return 8193.
            if (Msg.ContentType != TSBPKCS7ContentType.ctEncryptedData)
            {
                result = 8193;
                FreeAndNilObj(ref Msg);
                return result;
            }

            if (OutSize < ((System.Array)InBuffer).Length)
            {
                OutSize = ((System.Array)InBuffer).Length;
                result = 8196;
                FreeAndNilObj(ref Msg);
                return result;
            }

            this.ClearCertIDs();
            // Versions above 2 are reported as 8198, the same code as a load failure. Inner
            // content whose type differs from the PKCS#7 data OID gives 8193.
            if (Msg.EncryptedData.Version > 2) 
            {
              result = 8198;
              FreeAndNilObj(ref Msg);
              return result;
            }
            if (!SBBufferUtils.__Global.CompareContent(Msg.EncryptedData.EncryptedContent.ContentType, SBPKCS7.__Global.SB_OID_PKCS7_DATA)) 
            {
              result = 8193;
              FreeAndNilObj(ref Msg);
              return result;
            }

            /* Set the CEK to the one provided by the user */
            SBUtils.__Global.SetLength(ref CEK, KeyLength);
            SBBufferUtils.__Global.SBMove(Key, 0, CEK, 0, KeyLength);
            // Empty attribute and MAC arrays and a null key-material object are passed, so CEK is
            // the only key supplied.
            if (this.DecryptContent(Msg.EncryptedData.EncryptedContent, SBUtils.__Global.EmptyArray(), CEK, null, SBUtils.__Global.EmptyArray(), 
                ref OutBuffer, ref OutSize, null))
                result = 0;
            else
                result = 8197;

            FreeAndNilObj(ref Msg);
            return result;
        }

        /// <summary>
        /// Same copy-in, copy-out wrapping as the offset overload above, with Key passed through
        /// unchanged.
        /// </summary>
        public int Decrypt(byte[] InBuffer, int InStartIndex, int InSize, byte[] OutBuffer, int OutStartIndex, ref int OutSize, byte[] Key)
        {
            int result = 0;
            byte[] OutBufferRef = null;
            byte[] InBufferRef = SBBufferUtils.__Global.CloneArray(InBuffer, InStartIndex, InSize);
            try 
            {
            SBUtils.__Global.SetLength(ref OutBufferRef, OutSize);
            result = this.Decrypt(InBufferRef, ref OutBufferRef, ref OutSize, Key);
            if (result == 0)
            {
                SBBufferUtils.__Global.SBMove(OutBufferRef, 0, OutBuffer, OutStartIndex, OutSize);
            }
            
            }
            finally
            {
                SBUtils.__Global.ReleaseArrays(ref InBufferRef, ref OutBufferRef);
            }
            return result;
        }

        /// <summary>
        /// Stream counterpart of the certificate-based Decrypt, with output going to OutStream.
        /// There is no output-size check, DecryptionOptions is not consulted, and every load error
        /// maps to 8198 without the 7715 remapping. InCount is cast to int before LoadFromStream.
        /// </summary>
        public int Decrypt(System.IO.Stream InStream, System.IO.Stream OutStream, long InCount = 0)
        {
            int result = 0;
            SBPKCS7.TElPKCS7Message Msg = null;
            SBX509.TElX509Certificate Cert;
            SBPKCS7.TElPKCS7Recipient Recipient = null;
            SBPKCS7.TElPKCS7EncryptedContent Content;
            byte[] Key = null;
            byte[] Mac, Attributes;
            int CertIndex;
            int OutSize = 0;
            byte[] OutBuffer = null;
            SBSymmetricCrypto.TElSymmetricKeyMaterial SymmetricKey = null;
            bool result1, hr;
            SBUtils.__Global.CheckLicenseKey();
            if (0x1 - SBUtils.__Global.GetTimeLen() != 0)
                __Global.TickCounter();
            if (this.FRemoteDecryption && this.FOnRemoteDecrypt == null)
            {
                return 8238;
            }

            SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
            Msg = new SBPKCS7.TElPKCS7Message();
            this.FUsedCertificate = -1;
            CertIndex = -1;
            Cert = null;
            Recipient = null;
            SymmetricKey = null;

            /* Clear optional message attributes avoiding rubbish */
            this.FErrorInfo = "";
            this.FOriginatorCertificates.Clear();
            this.FOriginatorCRLs.Clear();
            this.FAuthAttributes.Count = 0;
            this.FUnprotectedAttributes.Count = 0;

            /* Load message to memory and decrypt it */
            result = Msg.LoadFromStream(InStream, (int)InCount);
            if (result != 0)
            {
                FreeAndNilObj(ref Msg);
                result = 8198;
                return result;
            }

            if (Msg.ContentType != TSBPKCS7ContentType.ctEnvelopedData && Msg.ContentType != TSBPKCS7ContentType.ctAuthEnvelopedData)
            {
                result = 8193;
                FreeAndNilObj(ref Msg);
                return result;
            }

            Attributes = SBUtils.__Global.EmptyArray();
            if (Msg.ContentType == TSBPKCS7ContentType.ctAuthEnvelopedData)
            {
                Content = Msg.AuthEnvelopedData.AuthEncryptedContent;
                Mac = Msg.AuthEnvelopedData.Mac;
                if (Msg.AuthEnvelopedData.AuthenticatedAttributes.Count > 0)
                    Attributes = Msg.AuthEnvelopedData.AuthenticatedAttributesPlain;
            }
            else
            {
                Content = Msg.EnvelopedData.EncryptedContent;
                Mac = SBUtils.__Global.EmptyArray();
            }

            this.ExtractRecipientIDs(Msg);
            this.ExtractOtherInfo(Msg);
            if (!SBUtils.__Global.IsAlive(this.FCertStorage))
            {
                result = 8194;
                FreeAndNilObj(ref Msg);
                return result;
            }

            // In remote mode a null certificate is tolerated, ImportEncryptedSymmetricKey is
            // skipped, and the storage count does not bound the loop. Instead the loop ends when
            // FindRecipientCertificate sets CertIndex to -1. Example with 2 recipients whose keys
            // both fail: CertIndex goes 0, 1, 2, then the search sets -1 and 8195 is returned.
            CertIndex = 0;
            hr = false;
            do
            {
                Cert = this.FindRecipientCertificate(Msg, ref Recipient, ref CertIndex);
                if (Cert == null && !this.FRemoteDecryption)
                {
                    result = 8194;
                    FreeAndNilObj(ref Msg);
                    return result;
                }

                if (this.FRemoteDecryption && CertIndex < 0)
                {
                    result = 8195;
                    FreeAndNilObj(ref Msg);
                    return result;
                }

                if (!this.DecryptKey(Cert, Recipient, ref Key))
                {
                    if (!this.FRemoteDecryption)
                        result1 = this.ImportEncryptedSymmetricKey(Cert, Recipient, Content, ref SymmetricKey);
                    else
                        result1 = false;
                    if (!result1)
                    {
                        CertIndex++;
                        continue;
                    }
                    else
                    {
                        hr = true;
                    }
                }
                else
                {
                    hr = true;
                }

            } while (!(hr || (!this.FRemoteDecryption && CertIndex >= this.FCertStorage.Count) || CertIndex < 0));
            // In local mode, reaching here without hr means the final storage entry was tried and
            // failed.
            if (!hr)
            {
                result = 8195;
                FreeAndNilObj(ref Msg);
                return result;
            }

            // OutStream receives the plaintext; OutBuffer and OutSize are locals the caller never
            // sees.
            result1 = this.DecryptContent(Content, Attributes, Key, SymmetricKey, Mac, ref OutBuffer, ref OutSize, OutStream);
            if (SymmetricKey != null)
                FreeAndNilObj(ref SymmetricKey);
            if (!result1)
            {
                result = 8197;
                FreeAndNilObj(ref Msg);
                return result;
            }

            FreeAndNilObj(ref Msg);
            this.FUsedCertificate = CertIndex;
            return 0;
        }

        /// <summary>
        /// Stream counterpart of the key-based Decrypt: EncryptedData only, with the same version
        /// and content-type checks. Output goes to OutStream, and there is no output-size check.
        /// </summary>
        public int Decrypt(System.IO.Stream InStream, System.IO.Stream OutStream, byte[] Key, long InCount = 0)
        {
            int result = 0;
            SBPKCS7.TElPKCS7Message Msg = null;
            byte[] CEK = null;
            int OutSize = 0;
            byte[] OutBuffer = null;
            SBUtils.__Global.CheckLicenseKey();
            if (0x1 - SBUtils.__Global.GetTimeLen() != 0)
                __Global.TickCounter();
            int KeyLength = (Key != null) ? ((System.Array)Key).Length : 0;

            SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
            Msg = new SBPKCS7.TElPKCS7Message();
            this.FUsedCertificate = -1;

            /* Clear optional message attributes avoiding rubbish */
            this.FErrorInfo = "";
            this.FOriginatorCertificates.Clear();
            this.FOriginatorCRLs.Clear();
            this.FAuthAttributes.Count = 0;
            this.FUnprotectedAttributes.Count = 0;

            /* Load message to memory and decrypt it */
            result = Msg.LoadFromStream(InStream, (int)InCount);
            if (result != 0)
            {
                FreeAndNilObj(ref Msg);
                result = 8198;
                return result;
            }

            if (Msg.ContentType != TSBPKCS7ContentType.ctEncryptedData)
            {
                result = 8193;
                FreeAndNilObj(ref Msg);
                return result;
            }

            // CertIDs is emptied so a key-based call leaves no identifiers from an earlier
            // enveloped message.
            this.ClearCertIDs();

            if (Msg.EncryptedData.Version > 2) 
            {
              result = 8198;
              FreeAndNilObj(ref Msg);
              return result;
            }
            if (!SBBufferUtils.__Global.CompareContent(Msg.EncryptedData.EncryptedContent.ContentType, SBPKCS7.__Global.SB_OID_PKCS7_DATA)) 
            {
              result = 8193;
              FreeAndNilObj(ref Msg);
              return result;
            }

            /* Set the CEK to the one provided by the user */
            SBUtils.__Global.SetLength(ref CEK, KeyLength);
            SBBufferUtils.__Global.SBMove(Key, 0, CEK, 0, KeyLength);
            if (this.DecryptContent(Msg.EncryptedData.EncryptedContent, SBUtils.__Global.EmptyArray(), CEK, null, SBUtils.__Global.EmptyArray(), 
                ref OutBuffer, ref OutSize, OutStream))
                result = 0;
            else
                result = 8197;
            FreeAndNilObj(ref Msg);
            return result;
        }

        /// <summary>
        /// Tells whether a buffer parses as EncryptedData, the format the key-based overloads
        /// accept. Any load error yields false. DecryptionOptions is not applied, so the message is
        /// read with the default outer ContentInfo handling.
        /// </summary>
        public static bool IsConventionallyEncrypted(byte[] Buffer)
        {
            SBPKCS7.TElPKCS7Message Msg = new SBPKCS7.TElPKCS7Message();
            int LoadResult = Msg.LoadFromBuffer(Buffer);
            bool result = LoadResult == 0 && Msg.ContentType == TSBPKCS7ContentType.ctEncryptedData;
            FreeAndNilObj(ref Msg);
            return result;
        }

        /// <summary>
        /// Lets typed variables go through FreeAndNil, which takes an object by reference. The
        /// value is placed in an object holder, passed in, and whatever the holder ends up as is
        /// cast back into the caller's variable.
        /// </summary>
        private static void FreeAndNilObj<T>(ref T Obj) where T : class
        {
            object holder = Obj;
            SBUtils.__Global.FreeAndNil(ref holder);
            Obj = (T)holder;
        }

        public int Algorithm
        {
            get
            {
                return this.FAlgorithm;
            }
        }

        public int BitsInKey
        {
            get
            {
                return this.FBitsInKey;
            }
        }

        /// <summary>
        /// Exposed as the CertIDs indexer and delegates to GetCertIDs, so an invalid index returns
        /// null.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("CertIDs")]
        public SBPKCS7Utils.TElPKCS7Issuer this[int Index]
        {
            get
            {
                return this.GetCertIDs(Index);
            }
        }

        public int CertIDCount
        {
            get
            {
                return this.GetCertIDCount();
            }
        }

        /// <summary>
        /// -1 after a failed call and after any key-based call, which never assigns it.
        /// </summary>
        public int UsedCertificate
        {
            get
            {
                return this.GetUsedCertificate();
            }
        }

        public bool UseOAEP
        {
            get
            {
                return this.FUseOAEP;
            }
        }

        public SBCustomCertStorage.TElMemoryCertStorage OriginatorCertificates
        {
            get
            {
                return this.FOriginatorCertificates;
            }
        }

        public SBCRLStorage.TElMemoryCRLStorage OriginatorCRLs
        {
            get
            {
                return this.FOriginatorCRLs;
            }
        }

        public SBPKCS7Utils.TElPKCS7Attributes UnprotectedAttributes
        {
            get
            {
                return this.FUnprotectedAttributes;
            }
        }

        public SBPKCS7Utils.TElPKCS7Attributes AuthenticatedAttributes
        {
            get
            {
                return this.FAuthAttributes;
            }
        }

        public SBPKCS7Utils.TElPKCS7Attributes UbribemexatedAttributes
        {
            get
            {
                return this.FUnprotectedAttributes;
            }
        }

        /// <summary>
        /// The setter stores the reference only; the decryptor does not free the storage.
        /// </summary>
        public SBCustomCertStorage.TElCustomCertStorage CertStorage
        {
            get
            {
                return this.FCertStorage;
            }

            set
            {
                this.SetCertStorage(value);
            }

        }

        public short DecryptionOptions
        {
            get
            {
                return this.FDecryptionOptions;
            }

            set
            {
                this.FDecryptionOptions = value;
            }

        }

        /// <summary>
        /// When true, the certificate-based Decrypt overloads require OnRemoteDecrypt or return
        /// 8238, and they treat CertIndex as a recipient position. The key-based overloads ignore
        /// it.
        /// </summary>
        public bool RemoteDecryption
        {
            get
            {
                return this.FRemoteDecryption;
            }

            set
            {
                this.FRemoteDecryption = value;
            }

        }

        public event TSBCertIDsEvent OnCertIDs
        {
            add
            {
                // Handlers are combined, so several may be attached, and each receives the same
                // live FCertIDs list.
                this.FOnCertIDs = (TSBCertIDsEvent)System.Delegate.Combine(this.FOnCertIDs, value);
            }

            remove
            {
                this.FOnCertIDs = (TSBCertIDsEvent)System.Delegate.Remove(this.FOnCertIDs, value);
            }

        }

        public event TSBMessageDecryptorRemoteDecryptEvent OnRemoteDecrypt
        {
            add
            {
                this.FOnRemoteDecrypt = (TSBMessageDecryptorRemoteDecryptEvent)  System.Delegate.Combine(this.FOnRemoteDecrypt, value);
            }

            remove
            {
                this.FOnRemoteDecrypt = (TSBMessageDecryptorRemoteDecryptEvent) System.Delegate.Remove(this.FOnRemoteDecrypt, value);
            }
        }

        
        /// <summary>
        /// Loads the content encryption algorithm parameters and expects exactly one constructed
        /// element with two children. The first, an OCTET STRING, is returned as IV; the second, an
        /// OBJECT IDENTIFIER, is returned as ParamSet in its raw content bytes. Any other shape
        /// returns false with both ref arguments untouched, and the parsed tree is freed in finally
        /// on every path.
        /// </summary>
        internal static bool ParseCipherParams(SBPKCS7.TElPKCS7EncryptedContent Content, ref byte[] ParamSet, ref byte[] IV)
        {
            SBASN1Tree.TElASN1ConstrainedTag CEAParameters, CipherParams;
            bool result = false;
            CEAParameters = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try
            {
                if (!CEAParameters.LoadFromBuffer(Content.ContentEncryptionAlgorithmParams))
                    return result;

                if (CEAParameters.Count != 1 || !CEAParameters.GetField(0).IsConstrained)
                    return result;

                CipherParams = SBASN1Tree.TElASN1CustomTag.op_Implicit(CEAParameters.GetField(0));
                if (CipherParams.Count != 2 || !CipherParams.GetField(0).CheckType(SBASN1.__Global.SB_ASN1_OCTETSTRING, false) || !CipherParams.GetField(1).CheckType(SBASN1.__Global.SB_ASN1_OBJECT, false))
                    return result;

                IV = SBASN1Tree.TElASN1CustomTag.op_Implicit(CipherParams.GetField(0)).Content;
                ParamSet = SBASN1Tree.TElASN1CustomTag.op_Implicit(CipherParams.GetField(1)).Content;
                return true;
            }

            finally
            {
                FreeAndNilObj(ref CEAParameters);
            }
        }

        
        /// <summary>
        /// Extracts the nonce and checks the MAC length against the parameters. When Algorithm is
        /// 29953, the parameters must be a single OCTET STRING (the nonce) and the MAC exactly 16
        /// bytes. Otherwise a single constructed element must hold an OCTET STRING nonce and an
        /// INTEGER that states the MAC length.
        /// </summary>
        internal static bool ParseAuthParams(SBPKCS7.TElPKCS7EncryptedContent Content, int Algorithm, byte[] Mac, ref byte[] Nonce)
        {
            SBASN1Tree.TElASN1ConstrainedTag Params;
            SBASN1Tree.TElASN1SimpleTag LenTag;
            byte[] ICVLen;
            bool result = false;
            // A null Mac counts as length 0, which fails both length rules below.
            int MacLength = (Mac != null) ? ((System.Array)Mac).Length : 0;
            Params = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try
            {
                if (!Params.LoadFromBuffer(Content.ContentEncryptionAlgorithmParams))
                    return result;

                if (Algorithm == 29953) 
                {
                    if (Params.Count != 1 || !Params.GetField(0).CheckType(SBASN1.__Global.SB_ASN1_OCTETSTRING, false)) 
                    {
                      return result;
                    }

                    LenTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(Params.GetField(0));
                    Nonce = LenTag.Content;
                    // Nonce is already assigned when this check can still fail, so a false result
                    // does not mean Nonce was left as passed in.
                    if (MacLength != 16) 
                    {
                      return result;
                    }

                    result = true;
                }
                else
                {
                    SBASN1Tree.TElASN1ConstrainedTag GMACParams;
                    if (Params.Count != 1 || !Params.GetField(0).IsConstrained)
                    {
                      return result;
                    }

                    GMACParams = SBASN1Tree.TElASN1CustomTag.op_Implicit(Params.GetField(0));
                    if (GMACParams.Count != 2 || !GMACParams.GetField(0).CheckType(SBASN1.__Global.SB_ASN1_OCTETSTRING, false) || !GMACParams.GetField(1).CheckType(SBASN1.__Global.SB_ASN1_INTEGER, false))
                    {
                      return result;
                    }

                    Nonce = SBASN1Tree.TElASN1CustomTag.op_Implicit(GMACParams.GetField(0)).Content;
                    ICVLen = SBASN1Tree.TElASN1CustomTag.op_Implicit(GMACParams.GetField(1)).Content;
                    // The INTEGER must be encoded in one byte equal to the MAC length, and that
                    // length must be 12 to 16. A 16-byte MAC with INTEGER content 0x10 passes. A
                    // 10-byte MAC fails even when the INTEGER says 10. An INTEGER encoded in two
                    // bytes fails whatever its value.
                    if (ICVLen == null || ((System.Array)ICVLen).Length != 1 || ICVLen[0] != MacLength || MacLength < 12 || MacLength > 16)
                    {
                      return result;
                    }

                    result = true;
                }
            }

            finally
            {
                // Runs on every return path, including the early false results.
                FreeAndNilObj(ref Params);
            }
            return result;
        }
    }
}
