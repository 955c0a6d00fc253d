/*
 * Caches a trusted list: each item mirrors a parent manager item, writes a one-line text record of
 * its hash, list type, next-update time and location, and stores or reloads the raw XML. Init must
 * attach the parent before Update or LoadObject run, because they read and write the parent's
 * hash, URL, XML document, parsed list, log and state. Update pulls the parent's values in, and
 * SaveInfo and LoadInfo turn them into a record line and back. LoadObject checks bytes against the
 * stored hash, parses them into the parent and advances the parent's state. FormatErrorMessage
 * builds the log text for parse failures.
 */
using System;

namespace SBTrustedList
{
    internal class TElTSLCacheItem : SBPKICommon.TElPKICacheItem
    {
        /// <summary>
        /// Set only through Init. Update and LoadObject dereference it without a null check.
        /// </summary>
        internal TElTSLManagerItem FParent;
        /// <summary>
        /// LoadObject compares this byte for byte with the digest of the loaded data. LoadInfo
        /// fills it from 64 hex characters, which is 32 bytes.
        /// </summary>
        internal byte[]            FHash;         // T_SHA256 -binary !
        internal System.DateTime   FNextUpdate;
        /// <summary>
        /// Empty means a custom list. Otherwise it holds one of the three labels Update assigns, or
        /// whatever text LoadInfo read.
        /// </summary>
        internal string            FTSLType;
        internal string            FLocation;
        /// <summary>
        /// LoadObject sets this at its start and clears it only when it completes, so any early
        /// return or exception leaves it set.
        /// </summary>
        internal bool              FInvalidObject;

        protected internal override string GetFilename()
        {
            string retval = null;
            // Needs at least 16 bytes, and only the first 16 go into the name, lowercased and
            // followed by .tsl. A shorter hash gives an empty name.
            if ( SBUtils.__Global.ArraySize(FHash) >= 16 )
                retval = SBStrUtils.__Global.StringToLower(SBBufferUtils.__Global.BinaryToString(FHash, 0, 16)) + ".tsl";
            else
                retval = SBStrUtils.__Global.EmptyStr();
            return retval;
        }

        public TElTSLCacheItem() : base()
        {
            FParent = null;
            FHash = new byte[] {};
            FNextUpdate = SBDateUtils.__Global.EmptyDateTime();
            FTSLType = SBStrUtils.__Global.EmptyStr();
            FLocation = SBStrUtils.__Global.EmptyStr();
            FCachedTime = SBDateUtils.__Global.EmptyDateTime();
            FInvalidObject = false;
        }

        public override void Destroy()
        {
            FParent = null;
            SBUtils.__Global.ReleaseArray(ref FHash);
            SBUtils.__Global.ReleaseString(ref FLocation);
            base.Destroy();
        }

        public void Init(TElTSLManagerItem ATSLItem)
        {
            FParent = ATSLItem;
        }

        public void Update(bool Pivot)
        {
            // Shares the parent's array reference rather than copying it.
            FHash = FParent.FHash;
            FLocation = FParent.URL;
            // The pivot flag wins over the list's own type URI. With no parsed list, or an
            // unrecognized URI, the type is empty, which IsCustom reports as custom.
            if ( Pivot )
                FTSLType = "EUlistofthelists-pivot";
            else if ( FParent.TSL != null && FParent.TSL.SchemeInformation.TSLType == "http://uri.etsi.org/TrstSvc/TrustedList/TSLType/EUlistofthelists" )
                FTSLType = "EUlistofthelists";
            else if ( FParent.TSL != null && FParent.TSL.SchemeInformation.TSLType == "http://uri.etsi.org/TrstSvc/TrustedList/TSLType/EUgeneric" )
                FTSLType = "EUgeneric";
            else
                FTSLType = SBStrUtils.__Global.EmptyStr();
            if (FParent.TSL != null)
                FNextUpdate = (System.DateTime) FParent.TSL.SchemeInformation.NextUpdate;
            else
                FNextUpdate = SBDateUtils.__Global.EmptyDateTime();
        }

        /// <summary>
        /// True once this item has its own hash, for example from a record line. IsObjectLoaded
        /// checks the parent's hash instead, which LoadObject sets only after the digest matches.
        /// </summary>
        public bool IsInfoLoaded()
        {
            return ( SBUtils.__Global.ArraySize(FHash) > 0 );
        }
        public override bool IsObjectLoaded()
        {
            return ( FParent != null && SBUtils.__Global.ArraySize(FParent.FHash) > 0 );
        }

        public override bool IsInvalidObject()
        {
            return FInvalidObject;
        }

        public bool IsCustom()
        {
            return SBStrUtils.__Global.StringIsEmpty(FTSLType);
        }

        public bool IsEULOTL()
        {
            return SBStrUtils.__Global.StringEquals(FTSLType, "EUlistofthelists", true);
        }

        public bool IsPivot()
        {
            return SBStrUtils.__Global.StringEquals(FTSLType, "EUlistofthelists-pivot", true);
        }

        /// <summary>
        /// Parses a line in the form SaveInfo writes, tsl;&lt;64
        /// hex&gt;;&lt;type&gt;;&lt;time&gt;;&lt;location&gt;. It returns false on a wrong prefix,
        /// a missing separator or a hash field that is not exactly 64 characters. Fields assigned
        /// before a failure keep their new values. The location is everything after the fourth
        /// separator, so it may itself contain semicolons.
        /// </summary>
        public override bool LoadInfo(string Line)
        {
            string S;
            int Idx;
            string Str;
            bool retval = false;
            if ( ! SBStrUtils.__Global.StringStartsWith(Line, "tsl;") )
                return retval;
            S = SBStrUtils.__Global.StringSubstring(Line, 4);
            Idx = SBStrUtils.__Global.StringIndexOf(S, ';');
            if ( Idx < 0 )
                return retval;
            Str = SBStrUtils.__Global.StringSubstring(S, 0, Idx - 0);
            S = SBStrUtils.__Global.StringSubstring(S, Idx + 1);
            if ( ( Str != null ? Str.Length : 0 ) != 64 )
                return retval;
            FHash = SBEncoding.__Global.Base16DecodeString(Str);
            Idx = SBStrUtils.__Global.StringIndexOf(S, ';');
            if ( Idx < 0 )
                return retval;
            Str = SBStrUtils.__Global.StringSubstring(S, 0, Idx - 0);
            S = SBStrUtils.__Global.StringSubstring(S, Idx + 1);
            FTSLType = Str;
            Idx = SBStrUtils.__Global.StringIndexOf(S, ';');
            if ( Idx < 0 )
                return retval;
            Str = SBStrUtils.__Global.StringSubstring(S, 0, Idx - 0);
            S = SBStrUtils.__Global.StringSubstring(S, Idx + 1);
            FNextUpdate = SBDateUtils.__Global.GeneralizedTimeToDateTime(Str);
            FLocation = S;
            retval = true;
            return retval;
        }

        public override void LoadObject(byte[] Buf)
        {
            // Starts out marked invalid. The hash mismatch and the handled parse failures all
            // return early and leave the item marked that way.
            FInvalidObject = true;
            System.IO.MemoryStream Strm = new System.IO.MemoryStream();
            try
            {
                SBHashFunction.TElHashFunction Hash = new SBHashFunction.TElHashFunction(28932, (SBCryptoProv.TElCustomCryptoProvider) null);
                try
                {
                    Hash.Update(Buf);
                    // A digest mismatch rejects the bytes before anything in the parent changes.
                    if ( ! SBBufferUtils.__Global.CompareContent(Hash.Finish(), FHash) )
                        return;
                    // The parent gets its own copy of the hash before parsing, so IsObjectLoaded
                    // turns true even if parsing then fails.
                    FParent.FHash = SBBufferUtils.__Global.CloneArray(FHash);
                    try
                    {
                        SBStreams.__Global.StreamWrite(Strm, Buf);
                        // Rewinds the stream so the XML loader reads from the start.
                        SBStreams.__Global.StreamSetPosition(Strm, 0L);
                        FParent.XMLDocument.LoadFromStream(Strm);
                    }
                    catch (System.Exception E)
                    {
                        FParent.RetrieveLog.Add(TElTSLCacheItem.FormatErrorMessage(E, "Failed to parse XML document"));
                        // The handler's result decides between rethrowing and a quiet return. In
                        // either case the failure is already logged.
                        if ( SBBaseClasses.__Global.DefaultExceptionHandler(E, "TElTSLCacheItem.LoadObject:XMLDocument.LoadFromStream") )
                            throw;
                        else
                            return;
                    }
                    if ( SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone )
                        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SBStrUtils.__Global.EmptyStr(), "XMLSecurity", "SBTrustedList", "TElTSLCacheItem", "LoadObject", "XML document parsed successfully");
                    FParent.RetrieveLog.Add("XML document parsed successfully");
                    // Intermediate state: the XML is in memory but the list is not yet built, and
                    // the state stays here if the next step fails.
                    FParent.State = TElTSLManagerItemState.tlmPreParsed;
                    try
                    {
                        FParent.TSL.LoadFromXML(FParent.XMLDocument);
                    }
                    catch (System.Exception E)
                    {
                        FParent.RetrieveLog.Add(TElTSLCacheItem.FormatErrorMessage(E, "Failed to parse TrustedList"));
                        if ( SBBaseClasses.__Global.DefaultExceptionHandler(E, "TElTSLCacheItem.LoadObject:FParent.TSL.LoadFromXML") )
                            throw;
                        else
                            return;
                    }
                    FParent.RetrieveLog.Add("TrustedList parsed successfully");
                    FParent.State = TElTSLManagerItemState.tlmObjectLoaded;
                }
                finally
                {
                    object TempRefParam_ = Hash;
                    SBUtils.__Global.FreeAndNil(ref TempRefParam_);
                    Hash = (SBHashFunction.TElHashFunction) TempRefParam_;
                }
            }
            finally
            {
                object TempRefParam_2 = Strm;
                SBUtils.__Global.FreeAndNil(ref TempRefParam_2);
                Strm = (System.IO.MemoryStream) TempRefParam_2;
            }
            FInvalidObject = false;
        }

        public override string SaveInfo()
        {
            string retval = null;
            // && binds tighter than ||. Nothing is written when the hash is empty, or when a
            // parent exists and its state is none of the four listed. With no parent, only the
            // hash matters.
            if ( SBUtils.__Global.ArraySize(FHash) == 0 || ( FParent != null ) && ( FParent.State != TElTSLManagerItemState.tlmObjectLoaded ) && ( FParent.State != TElTSLManagerItemState.tlmOnline ) && ( FParent.State != TElTSLManagerItemState.tlmFileChanged ) && ( FParent.State != TElTSLManagerItemState.tlmLOTLPivot ) )
            {
                retval = SBStrUtils.__Global.EmptyStr();
                return retval;
            }
            // Uses the same field order that LoadInfo reads back.
            retval = "tsl;" + SBBufferUtils.__Global.BinaryToString(FHash) + ";" + FTSLType + ";" + SBDateUtils.__Global.DateTimeToGeneralizedTime(FNextUpdate) + ";" + FLocation;
            return retval;
        }

        public override byte[] SaveObject()
        {
            // Serializes the parent's current XML document, not the bytes originally loaded.
            // Returns an empty array when no object is loaded.
            if ( IsObjectLoaded() )
            {
                System.IO.MemoryStream Strm = new System.IO.MemoryStream();
                try
                {
                    FParent.XMLDocument.SaveToStream(Strm, 1);
                    return SBStreams.__Global.StreamReadAll(Strm);
                }
                finally
                {
                    object TempRefParam_ = Strm;
                    SBUtils.__Global.FreeAndNil(ref TempRefParam_);
                    Strm = (System.IO.MemoryStream) TempRefParam_;
                }
            }
            else
                return new byte[] {};
        }

        public byte[] Hash
        {
            get
            {
                return FHash;
            }
        }

        public System.DateTime NextUpdate
        {
            get
            {
                return FNextUpdate;
            }
        }

        public string Location
        {
            get
            {
                return FLocation;
            }
        }

        /// <summary>
        /// Example: an ESecureBlackboxError with code 5 and message bad gives "Failed to parse XML
        /// document, error code: 5, message: bad". Any other exception gives the ", error message:
        /// " form without a code.
        /// </summary>
        internal static string FormatErrorMessage(System.Exception E, string Msg)
        {
            string retval = null;
            if ( E is SBBaseClasses.ESecureBlackboxError )
                retval = Msg + ", error code: " + SBStrUtils.__Global.IntToStr(((SBBaseClasses.ESecureBlackboxError) E).ErrorCode) + ", message: " + E.Message;
            else
                retval = Msg + ", error message: " + E.Message;
            return retval;
        }
    }
}
