/*
 * Models one MIME message around a root part, fMainPart, whose header holds the message-level
 * fields that nearly every property here reads or writes. ParseMessage reads the header block from
 * a stream, lets the part class pick a part type for that header, and hands the rest of the stream
 * to the new part. AssembleMessage applies pending receipt requests, picks a charset and lets the
 * root part write itself. The address properties go through GetMailAddressList and
 * SetMailAddressList, which keep parsed address lists in the header beside the plain text fields.
 * Attaching data turns a single-part message into a multipart one by wrapping the old root and
 * swapping headers, so message-level fields stay at the top.
 */
#pragma warning disable 1574, 1723, 1591

using System;
using SBUtils;
using SBConstants;
using System.Runtime.InteropServices;
using SBX509;
using SBPublicKeyCrypto;

namespace SBMIME
{
	/// <summary>
	/// TElMessage is the main and top-level class representing a MIME message. Here you can access the message subject, timestamps, recipients, and so on. To parse, or load an existing message into the instance of this class use <see cref="ParseMessage"/> method. To assemble the message, just call <see cref="AssembleMessage"/> method.
	/// </summary>
	
	[SBTypes.PopulateAsyncMethods(true)]
    public class TElMessage: SBBaseClasses.TSBDisposableBase
    {
        /// <summary>
        /// Root part of the message. Getters return empty or null results and setters do nothing
        /// while this is null, which is the case after Clear(true) or SetMainPart(null).
        /// </summary>
        protected internal TElMessagePart fMainPart;
        /// <summary>
        /// Parse options last passed to ParseMessage; Clear resets them to 0.
        /// </summary>
        protected internal short fOptions;
        protected internal TElHeaderEncoding FHeaderEncoding;
        /// <summary>
        /// Charset used by the short AssembleMessage overload. InitDefaultFields sets iso-8859-1,
        /// ParseMessage replaces it with the charset that header parsing reports, and assembly
        /// falls back to us-ascii when it is empty.
        /// </summary>
        protected internal string FCharset;
        protected internal string FBodyEncoding;
        /// <summary>
        /// Transfer encoding for attachments; InitDefaultFields resets it to base64, while the body
        /// encoding is reset to empty.
        /// </summary>
        protected internal string FAttachEncoding;
        /// <summary>
        /// Bit flags read by ParseMessage: bit 2 turns on AllowLongLines and bit 4 turns on
        /// CombineParameters. Only the bool constructor sets it (to 31, which has both bits on);
        /// the part-based constructor leaves it 0.
        /// </summary>
        protected internal short FExtendedOptions;
        protected internal string FDefaultContentType;
        protected internal string FMIMEPrefix;
        /// <summary>
        /// Size limit handed to GetHeaderFromStream when the header block is read; both
        /// constructors set 32768.
        /// </summary>
        protected internal int FMaxHeaderSize;
        /// <summary>
        /// Receipt requests made while no header existed; AssembleMessage replays them once the
        /// root part has a header.
        /// </summary>
        protected internal bool FRequestDeliveryReceipt;
        protected internal bool FRequestReadReceipt;

        /// <summary>
        /// Optionally replaces the root part with a fresh text/plain part, then resets defaults
        /// through InitDefaultFields.
        /// </summary>
        protected internal void Init(bool bCreateMainPart = true, string XMailer = "")
        {
            if (bCreateMainPart)
            {
                // FreeAndNil takes an object by reference, so the typed field is copied to a
                // local, freed, and the nulled local is copied back; this pattern recurs
                // throughout the class.
                object Obj = fMainPart;
                SBUtils.__Global.FreeAndNil(ref Obj);
                fMainPart = (TElMessagePart)Obj;
                fMainPart = new TElMessagePart(this, null);
                fMainPart.SetContentType("text", true);
                fMainPart.SetContentSubtype("plain", true);
            }

            // Runs after the new part exists so the default header fields land in its header.
            InitDefaultFields(XMailer);
        }

        /// <summary>
        /// Stamps MIME-Version, X-Mailer, Date (current UTC time) and a newly generated Message-ID
        /// into the root header, overwriting any earlier values, when a header exists. The
        /// encoding, charset and receipt settings are reset either way.
        /// </summary>
        protected internal virtual void InitDefaultFields(string XMailer = "")
        {
            if ((fMainPart != null) && (fMainPart.Header != null)) {
                fMainPart.Header.SetField("MIME-Version", "1.0", 0, false);
                SetMailer(XMailer);
                SetDate(DateTime.UtcNow);
                SetMessageID(TElMessage.GenerateMessageID());
            }

            FHeaderEncoding = TElHeaderEncoding.heAutoDetect;
            FCharset = "iso-8859-1";
            FBodyEncoding = "";
            FAttachEncoding = "base64";
            FRequestDeliveryReceipt = false;
            FRequestReadReceipt = false;
        }

        /// <summary>
        /// Returns the first header field with that name (index 0), or null when there is no root
        /// part, no header or no such field.
        /// </summary>
        public TElMessageHeaderField GetHeaderField(string AName)
        {
            TElMessageHeader Header; TElMessageHeaderField Result;
            Header = fMainPart == null ? null : fMainPart.Header;
            Result = Header == null ? null : Header.GetField(AName, 0);
            return Result;
        }

        /// <summary>
        /// Same lookup as GetHeaderField but yields the field's Value, and an empty string rather
        /// than null when anything along the way is missing.
        /// </summary>
        public string GetHeaderFieldValue(string Name)
        {
            TElMessageHeader Header; TElMessageHeaderField HeaderField; string Result;
            Result = "";
            Header = fMainPart == null ? null : fMainPart.Header;
            if (Header != null)
            {
                HeaderField = Header.GetField(Name, 0);
                if (HeaderField != null)
                {
                    Result = HeaderField.Value;
                }
            }

            return Result;
        }

        /// <summary>
        /// Returns the parsed address list stored under Name. When the header has none, an empty
        /// list is created and registered in the header, so addresses the caller adds to it become
        /// part of the message. Null is returned only when there is no root part or header.
        /// </summary>
        protected internal TElMailAddressList GetMailAddressList(string Name)
        {
            TElMessageHeader Header; TElMailAddressList Result = null;
            if (fMainPart == null)
            {
                return Result;
            }

            Header = fMainPart.Header;
            if (Header == null)
            {
                return Result;
            }

            Result = Header.GetMailAddressList(Name, 0);
            if (Result == null)
            {
                Result = new TElMailAddressList();
                // If registering the new list throws, the list is freed before the exception is
                // rethrown, so a half-added list is not left behind.
                try
                {
                    Result.FieldName = Name;
                    Header.AddMailAddressList(Result);
                }
                catch (Exception)
                {
                    object Obj = Result;
                    SBUtils.__Global.FreeAndNil(ref Obj);
                    Result = (TElMailAddressList)Obj;
                    throw;
                }
            }

            return Result;
        }

        /// <summary>
        /// Replaces both the plain field and any parsed list named AName with List, which the
        /// header then holds by reference. List must be non-null because its FieldName is set
        /// before anything else is done with it.
        /// </summary>
        protected internal void SetMailAddressList(string AName, TElMailAddressList List)
        {
            if ((fMainPart == null) || (fMainPart.Header == null))
            {
                return;
            }

            // The plain text field of the same name is removed so the header does not carry both a
            // raw value and the new list under one name.
            fMainPart.Header.DeleteField(AName, 0);
            List.FieldName = AName;
            fMainPart.Header.DeleteMailAddressList(AName, 0);
            fMainPart.Header.AddMailAddressList(List);
        }

        /// <summary>
        /// Gives a new attachment part its content type and disposition. An empty ContentType gives
        /// application/octet-stream. Otherwise the string is split, so "image/png" sets type
        /// "image" and trimmed subtype "png". The file name is then added as the "name" parameter
        /// of Content-Type and the "filename" parameter of Content-Disposition.
        /// </summary>
        protected internal void SetFieldForAttachedData(TElMessagePart MessagePart, string ContentType, string FileName)
        {
            string ct, cst; TElMessageHeaderField RepField, RepDispField;
            if (string.IsNullOrEmpty(ContentType))
            {
                MessagePart.SetContentType("application", true);
                MessagePart.SetContentSubtype("octet-stream", true);
            }
            else
            {
                ct = __Global.GetContentTypePart(ContentType);
                MessagePart.SetContentType(ct, true);
                cst = SBStrUtils.__Global.StringTrim(__Global.GetContentSubTypePart(ContentType));
                MessagePart.SetContentSubtype(cst, true);
                SBUtils.__Global.ReleaseString(ref cst);
            }

            MessagePart.SetContentDisposition("attachment", true);
            RepField = MessagePart.Header.GetField("Content-Type", 0);
            RepField.AddParam("name", FileName);
            MessagePart.SetContentDisposition("attachment", true);
            RepDispField = MessagePart.Header.GetField("Content-Disposition", 0);
            RepDispField.AddParam("filename", FileName);
        }

        /// <summary>
        /// Writes X-Mailer; an empty or null argument falls back to the library's built-in
        /// identification string.
        /// </summary>
        protected internal void SetMailer(string XMailer = "")
        {
            if ((fMainPart == null) || (fMainPart.Header == null)) { return; }

            if (!string.IsNullOrEmpty(XMailer))
            {
                fMainPart.Header.SetField("X-Mailer", XMailer, 0, false);
            }
            else
            {
                fMainPart.Header.SetField("X-Mailer", "SecureBlackbox, version: 24.0.9710.0", 0, false);
            }
        }

        /// <summary>
        /// Charset conversion support is initialised once per process, before any instance can
        /// parse or assemble.
        /// </summary>
        static TElMessage()
        {
            SBChSConvCharsets.__Global.Initialize();
        }

        /// <summary>
        /// Builds a message with fresh default fields, optionally with a new text/plain root part;
        /// without one, the header setters have nothing to write to until a part is supplied.
        /// </summary>
        public TElMessage(bool bCreateMainPart, string XMailer)
        {
            Init(bCreateMainPart, XMailer);
            FDefaultContentType = "text/plain";
            FMaxHeaderSize = 32768;
            // 31 sets the low five bits, so both the long-line bit (2) and the combine-parameters
            // bit (4) are on for messages made this way.
            FExtendedOptions = 31;
        }

        /// <summary>
        /// Adopts AMainPart without copying it. For a non-null part, SetMainPart already runs
        /// Init(false, XMailer), and the Init call below runs again without creating a part, so the
        /// defaults are stamped twice. For null, SetMainPart returns early and Init creates a
        /// text/plain root. FExtendedOptions is not set here and stays 0.
        /// </summary>
        public TElMessage(TElMessagePart AMainPart, string XMailer)
        {
            SetMainPart(AMainPart, false);
            Init(AMainPart == null, XMailer);
            FDefaultContentType = "text/plain";
            FMaxHeaderSize = 32768;
            FMIMEPrefix = string.Empty;
        }

        /// <summary>
        /// Shorthand for a message that starts with a fresh text/plain root part.
        /// </summary>
        public TElMessage(string XMailer) : this(true, XMailer)
        {
        }

        /// <summary>
        /// Builds an ID from the current UTC time: year padded to 4 digits, month, day, hour,
        /// minute and second padded to 2, milliseconds padded to 4 (37 becomes "0037"). That makes
        /// 18 digits, then "@", then two random numbers below 10000, each padded to 4 digits. No
        /// angle brackets are added here; SetMessageID supplies them.
        /// </summary>
        public  static string GenerateMessageID() {
            string Result; ushort y, mo, d, h, mi, s, ms;
            DateTime utc = DateTime.UtcNow;
            SBDateUtils.__Global.DecodeDateTime(utc, out y, out mo, out d, out h, out mi, out s, out ms);
            Result = SBStrUtils.__Global.IntToStrPadLeft(y, 4, '0') + SBStrUtils.__Global.IntToStrPadLeft(mo, 2, '0') + SBStrUtils.__Global.IntToStrPadLeft(d, 2, '0') + SBStrUtils.__Global.IntToStrPadLeft(h, 2, '0') + SBStrUtils.__Global.IntToStrPadLeft(mi, 2, '0') + SBStrUtils.__Global.IntToStrPadLeft(s, 2, '0') + SBStrUtils.__Global.IntToStrPadLeft(ms, 4, '0') + "@" + SBStrUtils.__Global.IntToStrPadLeft(__Global.Random.Next(10000), 4, '0') + SBStrUtils.__Global.IntToStrPadLeft(__Global.Random.Next(10000), 4, '0');
            return Result;
        }

        /// <summary>
        /// Frees the root part and releases the string settings before the base class finishes
        /// destruction.
        /// </summary>
        public override void Destroy()
        {
            object Obj = fMainPart;
            SBUtils.__Global.FreeAndNil(ref Obj);
            fMainPart = (TElMessagePart)Obj;
            SBUtils.__Global.ReleaseString(ref FCharset);
            SBUtils.__Global.ReleaseString(ref FBodyEncoding);
            SBUtils.__Global.ReleaseString(ref FAttachEncoding);
            SBUtils.__Global.ReleaseString(ref FDefaultContentType);
            SBUtils.__Global.ReleaseString(ref FMIMEPrefix);
            base.Destroy();
        }

        /// <summary>
        /// With true, the root part is freed and the message is left without one. With false, the
        /// part is kept, and Init(false, "") stamps a fresh Date and Message-ID and the default
        /// X-Mailer into its existing header. Both paths reset the options and encodings.
        /// </summary>
        public virtual void Clear(bool bClearMainPart = true)
        {
            if (bClearMainPart)
            {
                object Obj = fMainPart;
                SBUtils.__Global.FreeAndNil(ref Obj);
                fMainPart = (TElMessagePart)Obj;
            }

            fOptions = 0;
            Init(false, string.Empty);
        }

        /// <summary>
        /// Copies only the root part's content from Source; both messages must already have a root
        /// part. Charset, encodings and other settings are not copied.
        /// </summary>
        public void Assign(TElMessage Source)
        {
            fMainPart.Assign(Source.fMainPart);
        }

        /// <summary>
        /// Replaces the current content with a message read from Source. The header block is read
        /// and parsed here, and the body is parsed by the part chosen for that header. The part's
        /// parse result is returned. On failure the message is cleared, and either the exception
        /// propagates or 8 is returned, depending on bit 8 of AOptions.
        /// </summary>
        public int ParseMessage(System.IO.Stream Source, string HeaderCharset, string BodyCharset, short AOptions, bool IgnoreHeaderNativeCharset, bool IgnoreBodyNativeCharset, bool bActivatePartHandlers)
        {
            TElMessageHeader Header;
            // The licence is checked before the stream is touched; a key that is set but lacks the
            // package raises EElLicenseError.
            SBUtils.__Global.CheckLicenseKey();
            if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(3))
            {
                throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn\'t enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            }

            if (SBUtils.__Global.GetTimeLen() != 1)
            {
                __Global.TickCounter();
            }

            SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
            // Any previous content is discarded first, so a failed parse never leaves a mix of old
            // and new parts.
            Clear(true);
            fOptions = AOptions;

            Header = new TElMessageHeader();
            try
            {
                // The header parser follows the extended option bits: 2 allows long lines and 4
                // combines parameters.
                Header.AllowLongLines = (2 & FExtendedOptions) == 2;
                Header.CombineParameters = (4 & FExtendedOptions) == 4;
                // The start position is recorded so the number of bytes the header read consumed
                // can be worked out after GetHeaderFromStream advances the stream.
                Header.fStreamPosBegin = (int)Source.Position;
                byte[] headerPart = __Global.GetHeaderFromStream(Source, FMaxHeaderSize);
                string charsetFound;
                try
                {
                    // Holds the bytes consumed since the header started, as an int; FMaxHeaderSize
                    // bounds how much the header read takes.
                    Header.fBodyLen = (int)(Source.Position - Header.fStreamPosBegin);
                    // The caller's HeaderCharset is the starting value; Parse may replace it
                    // through the ref argument with the charset it finds.
                    charsetFound = HeaderCharset;
                    Header.Parse(headerPart, ref charsetFound, IgnoreHeaderNativeCharset);
                }
                finally
                {
                    // The raw header bytes are released whether or not parsing succeeded.
                    SBUtils.__Global.ReleaseString(ref headerPart);
                }

                // Only a non-empty reported charset replaces FCharset, so the default stays when
                // nothing is found.
                if (!string.IsNullOrEmpty(charsetFound))
                {
                    FCharset = charsetFound;
                }

                // The part class chooses the part type for this header, for example a multipart
                // list or a single part, and the new part takes ownership of Header.
                fMainPart = TElMessagePart.MetaClass.Instance.CreatePartForHeader(Header, this, null);
                // Body parsing starts at the current stream position, just past the header, and
                // its result becomes this method's result.
                return fMainPart.Parse(Header, Source, "", HeaderCharset, BodyCharset, AOptions, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, bActivatePartHandlers);
            }
            catch (Exception E)
            {
                // The global handler decides first whether the exception is rethrown unchanged, in
                // which case none of the cleanup below runs.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                {
                    throw;
                }
                // Header is freed here only when it was not adopted by the root part; once
                // adopted, Clear(true) frees it together with the part.
                if ((fMainPart != null) && !object.ReferenceEquals(fMainPart.Header, Header))
                {
                    object Obj = Header;
                    SBUtils.__Global.FreeAndNil(ref Obj);
                    Header = (TElMessageHeader)Obj;
                }
                Clear(true);
                // Bit 8 of AOptions selects rethrowing; without it the caller gets 8 as the result
                // code and an empty message.
                if ((AOptions & 8) != 0)
                {
                    throw;
                }
                else
                {
                    return 8;
                }
            }
        }

        /// <summary>
        /// Assembles with the charset, header encoding and body and attachment encodings stored on
        /// the message.
        /// </summary>
        public virtual int AssembleMessage(System.IO.Stream Destination, bool bAssembleSource = false)
        {
            int Result;

            Result = AssembleMessage(Destination, FCharset, FHeaderEncoding, FBodyEncoding, FAttachEncoding, bAssembleSource);
            return Result;
        }

        /// <summary>
        /// Writes the message to Destination through the root part. With no root part, 3 is
        /// returned and nothing is written.
        /// </summary>
        public virtual int AssembleMessage(System.IO.Stream Destination, string ACharset, TElHeaderEncoding HeaderEncoding, string BodyEncoding, string AttachEncoding, bool bAssembleSource = false)
        {
            SBUtils.__Global.CheckLicenseKey();
            if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(3))
            {
                throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn\'t enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            }

            if (SBUtils.__Global.GetTimeLen() != 1)
            {
                __Global.TickCounter();
            }

            SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
            string charset; int Result;
            if (fMainPart == null)
            {
                Result = 3;
            }
            else
            {
                try
                {
                    // Receipt requests made before a header existed are stored only as flags;
                    // applying them now writes the matching Disposition-Notification-To or
                    // Return-Receipt-To field.
                    if (FRequestReadReceipt)
                    {
                        this.SetRequestReadReceipt(true);
                    }

                    if (FRequestDeliveryReceipt)
                    {
                        this.SetRequestDeliveryReceipt(true);
                    }

                    // The charset is chosen in order: the argument, then FCharset, then us-ascii.
                    // For example, ACharset "" with FCharset "utf-8" uses "utf-8", and both empty
                    // gives "us-ascii".
                    if (string.IsNullOrEmpty(ACharset))
                    {
                        if (string.IsNullOrEmpty(FCharset))
                        {
                            charset = "us-ascii";
                        }
                        else
                        {
                            charset = FCharset;
                        }
                    }
                    else
                    {
                        charset = ACharset;
                    }

                    // Time-limited builds overwrite X-Mailer with a notice showing the remaining
                    // days, replacing any mailer the caller set.
                    if (SBUtils.__Global.GetTimeLen() != 1)
                    {
                        this.SetMailer(string.Format("SecureBlackbox (TIME-LIMITED version, expires in {0} days)", SBUtils.__Global.GetRemainingDays()));
                    }

                    Result = fMainPart.Assemble(Destination, charset, HeaderEncoding, BodyEncoding, AttachEncoding, bAssembleSource);
                }
                catch (Exception)
                {
                    // Any assembly failure clears the whole message, root part included, before
                    // rethrowing, so the caller loses the content built so far.
                    Clear(true);
                    throw;
                }
            }

            return Result;
        }

        /// <summary>
        /// Looks for the earliest hop time. Received fields are scanned from the last one back to
        /// index 1, so index 0 is not checked. The first Received field met decides: its text after
        /// the final ';' is parsed as an RFC 822 date and returned on success. If that field has no
        /// ';' or its date does not parse, the scan stops and the Date header is used instead,
        /// which is also the path when there is no Received field.
        /// </summary>
        public DateTime GetMessageSentTime()
        {
            int j; TElMessageHeaderField hf; int p; string rstr;
            DateTime Result = SBDateUtils.__Global.EmptyDateTime();
            if ((fMainPart == null) || (fMainPart.Header == null))
            {
                return Result;
            }

            for (j = fMainPart.Header.FieldsCount - 1; j >= 1; j--)
            {
                hf = fMainPart.Header.GetField(j);
                if (__Global.WideSameText(hf.Name, "Received"))
                {
                    p = SBStrUtils.__Global.WidePosLast(";", hf.Body);
                    if (p < 0)
                    {
                        break;
                    }

                    // Takes the text after the last ';', which in a Received field is the
                    // timestamp part, as in "from a by b; <date>".
                    rstr = SBStrUtils.__Global.StringSubstring(hf.Body, p + 1, hf.Body.Length - p);
                    if (((rstr != null ? rstr.Length : 0) != 0) && SBDateUtils.__Global.ParseRFC822TimeString(rstr, ref Result))
                    {
                        SBUtils.__Global.ReleaseString(ref rstr);
                        return Result;
                    }
                    else
                    {
                        SBUtils.__Global.ReleaseString(ref rstr);
                        break;
                    }
                }
            }

            // The fallback parses the Date header into Result, which starts as EmptyDateTime;
            // GetDate's success flag is ignored here.
            this.GetDate(ref Result);
            return Result;
        }

        /// <summary>
        /// Parses the time from the first Received field in header order, scanning upward from
        /// index 0. Only the first Received field counts: if it has no ';' or its date does not
        /// parse, the result stays EmptyDateTime. There is no fallback to Date.
        /// </summary>
        public DateTime GetMessageReceivedTime()
        {
            int j; TElMessageHeaderField hf; int p; string rstr;
            DateTime Result = SBDateUtils.__Global.EmptyDateTime();
            if ((fMainPart == null) || (fMainPart.Header == null))
            {
                return Result;
            }

            for (j = 0; j < fMainPart.Header.FieldsCount; j++)
            {
                hf = fMainPart.Header.GetField(j);
                if (__Global.WideSameText(hf.Name, "Received"))
                {
                    p = SBStrUtils.__Global.WidePosLast(";", hf.Body);
                    if (p < 0)
                    {
                        return Result;
                    }

                    rstr = SBStrUtils.__Global.StringSubstring(hf.Body, p + 1, hf.Body.Length - p);
                    if ((rstr != null ? rstr.Length : 0) != 0)
                    {
                        SBDateUtils.__Global.ParseRFC822TimeString(rstr, ref Result);
                        SBUtils.__Global.ReleaseString(ref rstr);
                    }

                    return Result;
                }
            }

            return Result;
        }

        /// <summary>
        /// Picks the address a reply should go to. The first Reply-To address wins. Otherwise the
        /// From address is used when From holds exactly one address, then the first Sender address.
        /// As a last resort the first From address is returned even when From has several, or null.
        /// Each header consulted as plain text is converted into a parsed address list in the
        /// header as a side effect.
        /// </summary>
        public TElMailAddress GetReplyToMailAddress()
        {
            TElMessageHeader header; TElMessageHeaderField replyToHeader; TElMailAddressList mal; TElMailAddress mala, malb;
            TElMailAddress Result = null;
            if ((fMainPart == null) || (fMainPart.Header == null))
            {
                return Result;
            }

            header = fMainPart.Header;
            replyToHeader = header.GetField("Reply-To", 0);
            if (replyToHeader != null)
            {
                mal = header.GetMailAddressList("Reply-To", 0);
                if (mal == null)
                {
                    mal = new TElMailAddressList();
                    try
                    {
                        // The body is parsed before the plain field is deleted, so a parse failure
                        // leaves the original Reply-To text in the header.
                        mal.Parse(replyToHeader.Body);
                        header.DeleteField("Reply-To", 0);
                        mal.FieldName = "Reply-To";
                        mala = mal.GetAddressFromAll(0);
                        header.AddMailAddressList(mal);
                    }
                    catch (Exception E)
                    {
                        // Unless the global handler asks for a rethrow, a parse failure is
                        // swallowed: the list is freed and the next header is tried.
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                        {
                            throw;
                        }
                        else
                        {
                            object Obj = mal;
                            SBUtils.__Global.FreeAndNil(ref Obj);
                            mal = (TElMailAddressList)Obj;
                            mala = null;
                        }
                    }
                }
                else
                {
                    mala = mal.GetAddressFromAll(0);
                }

                if (mala != null)
                {
                    Result = mala;
                    return Result;
                }
            }

            // malb keeps the first From address for the final fallback, even when From is not used
            // directly.
            malb = null;
            replyToHeader = header.GetField("From", 0);
            if (replyToHeader != null)
            {
                mal = header.GetMailAddressList("From", 0);
                if (mal == null)
                {
                    mal = new TElMailAddressList();
                    try
                    {
                        mal.Parse(replyToHeader.Body);
                        header.DeleteField("From", 0);
                        mal.FieldName = "From";
                        malb = mal.GetAddressFromAll(0);
                        header.AddMailAddressList(mal);
                    }
                    catch (Exception E)
                    {
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                        {
                            throw;
                        }
                        else
                        {
                            object Obj = mal;
                            SBUtils.__Global.FreeAndNil(ref Obj);
                            mal = (TElMailAddressList)Obj;
                            malb = null;
                        }
                    }
                }
                else
                {
                    malb = mal.GetAddressFromAll(0);
                }
                // From answers directly only when it lists exactly one address; with several,
                // Sender gets priority and From's first address is the last resort.
                if ((mal != null) && (mal.TotalCount == 1) && (malb != null))
                {
                    Result = malb;
                    return Result;
                }
            }

            // Sender is checked only after Reply-To and a single-address From have failed.
            replyToHeader = header.GetField("Sender", 0);
            if (replyToHeader != null)
            {
                mal = header.GetMailAddressList("Sender", 0);
                if (mal == null)
                {
                    mal = new TElMailAddressList();
                    try
                    {
                        mal.Parse(replyToHeader.Body);
                        header.DeleteField("Sender", 0);
                        mal.FieldName = "Sender";
                        mala = mal.GetAddressFromAll(0);
                        header.AddMailAddressList(mal);
                    }
                    catch (Exception E)
                    {
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                        {
                            throw;
                        }
                        else
                        {
                            object Obj = mal;
                            SBUtils.__Global.FreeAndNil(ref Obj);
                            mal = (TElMailAddressList)Obj;
                            mala = null;
                        }
                    }
                }
                else
                {
                    mala = mal.GetAddressFromAll(0);
                }
                if (mala != null)
                {
                    Result = mala;
                    return Result;
                }
            }

            // Either the first of several From addresses or null when From was absent or failed to
            // parse.
            Result = malb;
            return Result;
        }

        /// <summary>
        /// Sets the first field with that name; with no root part or header the call does nothing
        /// and gives no signal.
        /// </summary>
        public void _SetCustomHeader(string HeaderName, string HeaderValue)
        {
            if ((fMainPart == null) || (fMainPart.Header == null))
            {
                return;
            }
            fMainPart.Header.SetField(HeaderName, HeaderValue, 0, false);
        }

        public string GetCustomHeader(string HeaderName)
        {
            string Result = this.GetHeaderFieldValue(HeaderName);
            return Result;
        }

        /// <summary>
        /// IndexerName gives this indexer the CLR name CustomHeaders, which languages without C#
        /// indexer syntax see as a named property.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName(@"CustomHeaders")]
        public string this[string HeaderName]
        {
            get
            {
                return GetCustomHeader(HeaderName);
            }
            set
            {
                _SetCustomHeader(HeaderName, value);
            }
        }

        /// <summary>
        /// Same write as the indexer setter but returns the field, or null when there is no header,
        /// so the caller can add parameters to it.
        /// </summary>
        public TElMessageHeaderField SetCustomHeader(string HeaderName, string HeaderValue)
        {
            TElMessageHeaderField Result;
            if ((fMainPart == null) || (fMainPart.Header == null))
            {
                Result = null;
            }
            else
            {
                Result = fMainPart.Header.SetField(HeaderName, HeaderValue, 0, false);
            }

            return Result;
        }

        internal void _SetMessageID(string AMessageID)
        {
            this.SetMessageID(AMessageID);
        }

        /// <summary>
        /// The stored value goes through DeleteParentheses and DeleteWhitespaces before it is
        /// returned; SetMessageID adds '&lt;' and '&gt;' around an ID that IsInParentheses says
        /// lacks them.
        /// </summary>
        internal string GetMessageID()
        {
            string Result = this.GetHeaderFieldValue("Message-ID");
            __Global.DeleteParentheses(ref Result);
            __Global.DeleteWhitespaces(ref Result);
            return Result;
        }

        public string MessageID
        {
            get
            {
                return GetMessageID();
            }

            set
            {
                _SetMessageID(value);
            }
        }

        /// <summary>
        /// Stores the ID in angle brackets: "abc@host" is written as "&lt;abc@host&gt;", while a
        /// value that IsInParentheses accepts is written unchanged. Returns null when there is no
        /// header.
        /// </summary>
        public TElMessageHeaderField SetMessageID(string AMessageID)
        {
            TElMessageHeaderField Result;
            if ((fMainPart == null) || (fMainPart.Header == null))
            {
                Result = null;
            }
            else
            {
                if (__Global.IsInParentheses(AMessageID))
                {
                    Result = fMainPart.Header.SetField("Message-ID", AMessageID, 0, false);
                }
                else
                {
                    Result = fMainPart.Header.SetField("Message-ID", "<" + AMessageID + ">", 0, false);
                }
            }

            return Result;
        }

        /// <summary>
        /// Same normalisation as GetMessageID, applied to Resent-Message-ID.
        /// </summary>
        internal string GetResentMessageID()
        {
            string Result = this.GetHeaderFieldValue("Resent-Message-ID");
            __Global.DeleteParentheses(ref Result);
            __Global.DeleteWhitespaces(ref Result);
            return Result;
        }

        public string ResentMessageID
        {
            get
            {
                return GetResentMessageID();
            }
        }

        /// <summary>
        /// Same bracket handling as SetMessageID, for Resent-Message-ID.
        /// </summary>
        public TElMessageHeaderField SetResentMessageID(string AMessageID)
        {
            TElMessageHeaderField Result;
            if ((fMainPart == null) || (fMainPart.Header == null))
            {
                Result = null;
            }
            else
            {
                if (__Global.IsInParentheses(AMessageID))
                {
                    Result = fMainPart.Header.SetField("Resent-Message-ID", AMessageID, 0, false);
                }
                else
                {
                    Result = fMainPart.Header.SetField("Resent-Message-ID", "<" + AMessageID + ">", 0, false);
                }
            }

            return Result;
        }

        /// <summary>
        /// In-Reply-To is returned as stored, with no bracket or whitespace processing.
        /// </summary>
        internal string GetInReplyTo()
        {
            string Result = this.GetHeaderFieldValue("In-Reply-To");
            return Result;
        }

        public string InReplyTo
        {
            get
            {
                return GetInReplyTo();
            }
        }

        public TElMessageHeaderField SetInReplyTo(string AInReplyTo)
        {
            TElMessageHeaderField Result;
            if ((fMainPart == null) || (fMainPart.Header == null))
            {
                Result = null;
            }
            else
            {
                Result = fMainPart.Header.SetField("In-Reply-To", AInReplyTo, 0, false);
            }

            return Result;
        }

        /// <summary>
        /// Rebuilds the References header as space-separated bracketed IDs. The value is split on
        /// '&lt;'. A single piece is returned as is, with the '&lt;' that the split removed put
        /// back when the piece ends in '&gt;'; a value with no brackets comes back unchanged. With
        /// several pieces, each is trimmed, has its final character (the closing '&gt;') cut, has
        /// its whitespace removed and is wrapped again.
        /// </summary>
        internal string GetReferences() {
            int j; string s; string[] Strings;

            string Result = SBStrUtils.__Global.EmptyString;
            s = this.GetHeaderFieldValue("References");
            if (string.IsNullOrEmpty(s))
            {
                return Result;
            }

            Strings = SBStrUtils.__Global.StringSplit(s, '<', true);
            if ((Strings == null ? 0 : Strings.Length) == 1)
            {
                if (SBStrUtils.__Global.StringEndsWith(Strings[0], ">"))
                {
                    Result = "<" + Strings[0];
                }
                else
                {
                    Result = Strings[0];
                }
                return Result;
            }

            if (Strings != null)
            {
                for (j = 0; j < Strings.Length; j++)
                {
                    s = SBStrUtils.__Global.StringTrim(Strings[j]);
                    s = SBStrUtils.__Global.StringSubstring(s, 0, s.Length - 1);
                    __Global.DeleteWhitespaces(ref s);
                    Strings[j] = "<" + s + ">";
                }
            }

            // Pieces are joined with single spaces. For example, pieces "a@x> " and "b@y>" become
            // "<a@x>" and "<b@y>", giving "<a@x> <b@y>".
            if (Strings != null)
            {
                for (j = 0; j < Strings.Length; j++)
                {
                    if (string.IsNullOrEmpty(Result))
                    {
                        Result = Strings[j];
                    }
                    else
                    {
                        Result = Result + " " + Strings[j];
                    }
                }
            }

            return Result;
        }

        public string References
        {
            get
            {
                return GetReferences();
            }
        }

        /// <summary>
        /// Stores the caller's text verbatim; no normalisation is applied when writing.
        /// </summary>
        public TElMessageHeaderField SetReferences(string AReferences)
        {
            TElMessageHeaderField Result;
            if ((fMainPart == null) || (fMainPart.Header == null))
            {
                Result = null;
            }
            else
            {
                Result = fMainPart.Header.SetField("References", AReferences, 0, false);
            }

            return Result;
        }

        internal string GetKeywords()
        {
            string Result = this.GetHeaderFieldValue("Keywords");
            return Result;
        }

        public string Keywords
        {
            get
            {
                return GetKeywords();
            }
        }

        public TElMessageHeaderField SetKeywords(string AKeywords)
        {
            TElMessageHeaderField Result;
            if ((fMainPart == null) || (fMainPart.Header == null))
            {
                Result = null;
            }
            else
            {
                Result = fMainPart.Header.SetField("Keywords", AKeywords, 0, false);
            }

            return Result;
        }

        internal string GetSubject()
        {
            string Result = this.GetHeaderFieldValue("Subject");
            return Result;
        }

        public string Subject
        {
            get
            {
                return GetSubject();
            }
        }

        public TElMessageHeaderField SetSubject(string ASubject)
        {
            TElMessageHeaderField Result;
            if ((fMainPart == null) || (fMainPart.Header == null))
            {
                Result = null;
            }
            else
            {
                Result = fMainPart.Header.SetField("Subject", ASubject, 0, false);
            }

            return Result;
        }

        internal string GetComments()
        {
            string Result = this.GetHeaderFieldValue("Comments");
            return Result;
        }

        public string Comments
        {
            get
            {
                return GetComments();
            }
        }

        public TElMessageHeaderField SetComments(string AComments)
        {
            TElMessageHeaderField Result;
            if ((fMainPart == null) || (fMainPart.Header == null))
            {
                Result = null;
            }
            else
            {
                Result = fMainPart.Header.SetField("Comments", AComments, 0, false);
            }

            return Result;
        }

        /// <summary>
        /// Returns whether the Date header parsed as an RFC 822 date; DateTime is only meaningful
        /// when true. A missing header gives an empty string to parse.
        /// </summary>
        public bool GetDate(ref DateTime DateTime)
        {
            bool Result = SBDateUtils.__Global.ParseRFC822TimeString(this.GetHeaderFieldValue("Date"), ref DateTime);
            return Result;
        }

        /// <summary>
        /// The value is formatted as an RFC 822 date by a routine that takes universal time, so
        /// ADateTime should be in UTC, as InitDefaultFields supplies.
        /// </summary>
        public TElMessageHeaderField SetDate(DateTime ADateTime)
        {
            TElMessageHeaderField Result;
            if ((fMainPart == null) || (fMainPart.Header == null))
            {
                Result = null;
            }
            else
            {
                Result = fMainPart.Header.SetField("Date", SBDateUtils.__Global.UniversalDateTimeToRFC822DateTimeString(ADateTime), 0, false);
            }

            return Result;
        }

        /// <summary>
        /// Same parsing as GetDate, applied to Resent-Date.
        /// </summary>
        public bool GetResentDate(ref DateTime DateTime)
        {
            bool Result = SBDateUtils.__Global.ParseRFC822TimeString(this.GetHeaderFieldValue("Resent-Date"), ref DateTime);
            return Result;
        }

        public TElMessageHeaderField SetResentDate(DateTime DateTime)
        {
            TElMessageHeaderField Result;
            if ((fMainPart == null) || (fMainPart.Header == null))
            {
                Result = null;
            }
            else
            {
                Result = fMainPart.Header.SetField("Resent-Date", SBDateUtils.__Global.UniversalDateTimeToRFC822DateTimeString(DateTime), 0, false);
            }

            return Result;
        }

        /// <summary>
        /// The field name is written "Return-path" here and in SetReturnPath; only parentheses
        /// handling is applied, with no whitespace removal.
        /// </summary>
        internal string GetReturnPath() {
            string Result = this.GetHeaderFieldValue("Return-path");
            __Global.DeleteParentheses(ref Result);
            return Result;
        }

        public string ReturnPath
        {
            get
            {
                return GetReturnPath();
            }
        }

        /// <summary>
        /// Same bracket wrapping as SetMessageID: "a@b" is stored as "&lt;a@b&gt;".
        /// </summary>
        public TElMessageHeaderField SetReturnPath(string AReturnPath)
        {
            TElMessageHeaderField Result;
            if ((fMainPart == null) || (fMainPart.Header == null))
            {
                Result = null;
            }
            else
            {
                if (__Global.IsInParentheses(AReturnPath))
                {
                    Result = fMainPart.Header.SetField("Return-path", AReturnPath, 0, false);
                }
                else
                {
                    Result = fMainPart.Header.SetField("Return-path", "<" + AReturnPath + ">", 0, false);
                }
            }

            return Result;
        }

        /// <summary>
        /// As with every address-list getter below, reading creates and registers an empty list
        /// when the header has none, so reading a property adds that (empty) field to the header.
        /// </summary>
        internal TElMailAddressList GetReplyTo()
        {
            TElMailAddressList Result = this.GetMailAddressList("Reply-To");
            return Result;
        }

        /// <summary>
        /// As with every address-list setter below, the list object itself is placed in the header,
        /// replacing any plain field or list of that name; it is not copied.
        /// </summary>
        internal void SetReplyTo(TElMailAddressList Addresses)
        {
            this.SetMailAddressList("Reply-To", Addresses);
        }

        public TElMailAddressList ReplyTo
        {
            get
            {
                return GetReplyTo();
            }

            set
            {
                SetReplyTo(value);
            }
        }

        internal TElMailAddressList GetResentReplyTo()
        {
            TElMailAddressList Result = this.GetMailAddressList("Resent-Reply-To");
            return Result;
        }

        internal void SetResentReplyTo(TElMailAddressList Addresses)
        {
            this.SetMailAddressList("Resent-Reply-To", Addresses);
        }

        public TElMailAddressList ResentReplyTo
        {
            get
            {
                return GetResentReplyTo();
            }

            set
            {
                SetResentReplyTo(value);
            }
        }

        /// <summary>
        /// The sender lists read here are also used by the receipt setters and
        /// GetReplyToMailAddress.
        /// </summary>
        internal TElMailAddressList GetFrom()
        {
            TElMailAddressList Result = this.GetMailAddressList("From");
            return Result;
        }

        internal void SetFrom(TElMailAddressList Addresses)
        {
            this.SetMailAddressList("From", Addresses);
        }

        public TElMailAddressList From
        {
            get
            {
                return GetFrom();
            }

            set
            {
                SetFrom(value);
            }
        }

        internal TElMailAddressList GetResentFrom()
        {
            TElMailAddressList Result = this.GetMailAddressList("Resent-From");
            return Result;
        }

        internal void SetResentFrom(TElMailAddressList Addresses)
        {
            this.SetMailAddressList("Resent-From", Addresses);
        }

        public TElMailAddressList ResentFrom
        {
            get
            {
                return GetResentFrom();
            }

            set
            {
                SetResentFrom(value);
            }
        }

        internal TElMailAddressList GetSender()
        {
            TElMailAddressList Result = this.GetMailAddressList("Sender");
            return Result;
        }

        internal void SetSender(TElMailAddressList Addresses)
        {
            this.SetMailAddressList("Sender", Addresses);
        }

        public TElMailAddressList Sender
        {
            get
            {
                return GetSender();
            }

            set
            {
                SetSender(value);
            }
        }

        internal TElMailAddressList GetResentSender()
        {
            TElMailAddressList Result = this.GetMailAddressList("Resent-Sender");
            return Result;
        }

        internal void SetResentSender(TElMailAddressList Addresses)
        {
            this.SetMailAddressList("Resent-Sender", Addresses);
        }

        public TElMailAddressList ResentSender
        {
            get
            {
                return GetResentSender();
            }

            set
            {
                SetResentSender(value);
            }
        }

        internal TElMailAddressList GetTo()
        {
            TElMailAddressList Result = this.GetMailAddressList("To");
            return Result;
        }

        internal void SetTo(TElMailAddressList Addresses)
        {
            this.SetMailAddressList("To", Addresses);
        }

        public TElMailAddressList To
        {
            get
            {
                return GetTo();
            }

            set
            {
                SetTo(value);
            }
        }

        internal TElMailAddressList GetResentTo()
        {
            TElMailAddressList Result = this.GetMailAddressList("Resent-To");
            return Result;
        }

        internal void SetResentTo(TElMailAddressList Addresses)
        {
            this.SetMailAddressList("Resent-To", Addresses);
        }

        public TElMailAddressList ResentTo
        {
            get
            {
                return GetResentTo();
            }

            set
            {
                SetResentTo(value);
            }
        }

        internal TElMailAddressList GetCC()
        {
            TElMailAddressList Result = this.GetMailAddressList("CC");
            return Result;
        }

        internal void SetCC(TElMailAddressList Addresses)
        {
            this.SetMailAddressList("CC", Addresses);
        }

        public TElMailAddressList CC
        {
            get
            {
                return GetCC();
            }

            set
            {
                SetCC(value);
            }
        }

        internal TElMailAddressList GetResentCC()
        {
            TElMailAddressList Result = this.GetMailAddressList("Resent-CC");
            return Result;
        }

        internal void SetResentCC(TElMailAddressList Addresses)
        {
            this.SetMailAddressList("Resent-CC", Addresses);
        }

        public TElMailAddressList ResentCC
        {
            get
            {
                return GetResentCC();
            }

            set
            {
                SetResentCC(value);
            }
        }

        internal TElMailAddressList GetBCC()
        {
            TElMailAddressList Result = this.GetMailAddressList("BCC");
            return Result;
        }

        internal void SetBCC(TElMailAddressList Addresses)
        {
            this.SetMailAddressList("BCC", Addresses);
        }

        public TElMailAddressList BCC
        {
            get
            {
                return GetBCC();
            }

            set
            {
                SetBCC(value);
            }
        }

        internal TElMailAddressList GetResentBCC()
        {
            TElMailAddressList Result = this.GetMailAddressList("Resent-BCC");
            return Result;
        }

        internal void SetResentBCC(TElMailAddressList Addresses)
        {
            this.SetMailAddressList("Resent-BCC", Addresses);
        }

        public TElMailAddressList ResentBCC
        {
            get
            {
                return GetResentBCC();
            }

            set
            {
                SetResentBCC(value);
            }
        }

        /// <summary>
        /// Returns the live root part, not a copy; changes to it change the message.
        /// </summary>
        public TElMessagePart MainPart
        {
            get
            {
                return fMainPart;
            }
        }

        /// <summary>
        /// Replaces the root part. The old part's X-Mailer is saved and the old part is freed. A
        /// null argument leaves the message with no root part and returns null. Otherwise a clone
        /// or the caller's own instance becomes the root, ownership links are rewritten, and
        /// Init(false, MailerID) stamps a new Date and Message-ID while carrying the old X-Mailer
        /// over.
        /// </summary>
        public TElMessagePart SetMainPart(TElMessagePart AMainPart, bool bMakeCopy)
        {
            string MailerID; TElMessagePart Result = null;
            MailerID = SBStrUtils.__Global.EmptyString;
            if (fMainPart != null)
            {
                // Read before the old part is freed, because that part's header is the only place
                // the current mailer string lives.
                MailerID = this.get_HeaderFieldValues("X-Mailer");
            }

            object Obj = fMainPart;
            SBUtils.__Global.FreeAndNil(ref Obj);
            fMainPart = (TElMessagePart)Obj;
            if (AMainPart == null)
            {
                return Result;
            }

            if (bMakeCopy)
            {
                // With bMakeCopy false the caller's part is adopted directly and later freed with
                // this message.
                fMainPart = AMainPart.Clone();
            }
            else
            {
                fMainPart = AMainPart;
            }

            // The back-reference to this message is set on the root part and, through
            // SetPartOwners, on every nested part, so parts built elsewhere report this message as
            // their owner.
            fMainPart.fMessage = this;

            if (fMainPart.PartsCount > 0)
            {
                SetPartOwners(fMainPart);
            }
            // The adopted part becomes a root, so any parent it had elsewhere is dropped.
            fMainPart.fParent = null;

            Init(false, MailerID);
            Result = fMainPart;
            SBUtils.__Global.ReleaseString(ref MailerID);
            return Result;
        }

        /// <summary>
        /// For a multipart root, the part's own attachment count is used. A single-part root counts
        /// as 1 when it is itself an attachment and 0 otherwise.
        /// </summary>
        internal int GetAttachmentsCount()
        {
            int Result = 0;
            TElMessagePart MainPart = this.MainPart;
            if (MainPart == null)
            {
                return Result;
            }

            if (MainPart.IsMultipart())
            {
                Result = MainPart.AttachmentsCount;
            }
            else
            {
                if (MainPart.IsAttachment())
                {
                    Result = 1;
                }
            }

            return Result;
        }

        public int AttachmentsCount
        {
            get
            {
                return GetAttachmentsCount();
            }
        }

        /// <summary>
        /// For a multipart root, the indexed attachment is returned. For a single part, Index is
        /// ignored: the root itself is returned when it is an attachment, else null.
        /// </summary>
        public TElMessagePart GetAttachment(int Index)
        {
            TElMessagePart Result = this.MainPart;
            if (Result == null)
            {
                return Result;
            }

            if (Result.IsMultipart())
            {
                Result = Result.get_Attachments(Index);
            }
            else if (!Result.IsAttachment())
            {
                Result = null;
            }

            return Result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public TElMessagePart get_Attachments(int Index)
        {
            return this.GetAttachment(Index);
        }

        /// <summary>
        /// True when a read receipt is pending in the flag, or when the header has a
        /// Disposition-Notification-To entry either as a parsed list or as a plain field.
        /// </summary>
        internal bool GetRequestReadReceipt()
        {
            bool Result;
            if (FRequestReadReceipt)
            {
                Result = true;
            }
            else if ((fMainPart == null) || (fMainPart.Header == null))
            {
                Result = false;
            }
            else
            {
                Result = fMainPart.Header.GetMailAddressList("Disposition-Notification-To", 0) != null || fMainPart.Header.GetField("Disposition-Notification-To", 0) != null;
            }

            return Result;
        }

        /// <summary>
        /// Without a header, only the flag is stored, and AssembleMessage replays it later.
        /// Otherwise, for true, the first Sender address is used, else the first From address, and
        /// Disposition-Notification-To is set to exactly that one address. When no address is
        /// found, or for false, the entry is removed and the flag takes Value, so a true request
        /// with no sender yet stays pending for assembly.
        /// </summary>
        internal void SetRequestReadReceipt(bool Value)
        {
            string ReceiptTo; TElMailAddressList ReceiptToList;
            if ((fMainPart == null) || (fMainPart.Header == null))
            {
                FRequestReadReceipt = Value;
            }
            else
            {
                ReceiptTo = SBStrUtils.__Global.EmptyString;
                if (Value)
                {
                    // Reading Sender and From goes through GetMailAddressList, which registers
                    // empty lists in the header when they are missing.
                    if ((Sender != null) && (Sender.Count != 0))
                    {
                        ReceiptTo = Sender.GetAddress(0).Address;
                    }
                    else if ((From != null) && (From.Count > 0))
                    {
                        ReceiptTo = From.GetAddress(0).Address;
                    }
                }

                ReceiptToList = fMainPart.Header.GetMailAddressList("Disposition-Notification-To", 0);
                // Removes the parsed list when there is one, else the plain field of that name.
                if (string.IsNullOrEmpty(ReceiptTo))
                {
                    if (ReceiptToList != null)
                    {
                        fMainPart.Header.DeleteMailAddressList("Disposition-Notification-To", 0);
                    }
                    else
                    {
                        fMainPart.Header.DeleteField("Disposition-Notification-To", 0);
                    }

                    FRequestReadReceipt = Value;
                }
                else
                {
                    if (ReceiptToList == null)
                    {
                        ReceiptToList = new TElMailAddressList();
                        ReceiptToList.FieldName = "Disposition-Notification-To";
                        fMainPart.Header.AddMailAddressList(ReceiptToList);
                    }

                    // Any earlier recipients are cleared so the field ends up holding exactly the
                    // one sender address.
                    ReceiptToList.Clear();
                    ReceiptToList.AddAddress(SBStrUtils.__Global.EmptyString, ReceiptTo);
                }
            }
        }

        public bool RequestReadReceipt
        {
            get
            {
                return GetRequestReadReceipt();
            }
            set
            {
                SetRequestReadReceipt(value);
            }
        }

        /// <summary>
        /// Delivery-receipt counterpart of GetRequestReadReceipt, keyed on Return-Receipt-To.
        /// </summary>
        internal bool GetRequestDeliveryReceipt()
        {
            bool Result;
            if (FRequestDeliveryReceipt)
            {
                Result = true;
            }
            else if ((fMainPart == null) || (fMainPart.Header == null))
            {
                Result = false;
            }
            else
            {
                Result = fMainPart.Header.GetMailAddressList("Return-Receipt-To", 0) != null || fMainPart.Header.GetField("Return-Receipt-To", 0) != null;
            }

            return Result;
        }

        /// <summary>
        /// Same logic as SetRequestReadReceipt, writing Return-Receipt-To and the delivery flag
        /// instead.
        /// </summary>
        internal void SetRequestDeliveryReceipt(bool Value)
        {
            string ReceiptTo; TElMailAddressList ReceiptToList;
            if ((fMainPart == null) || (fMainPart.Header == null))
            {
                FRequestDeliveryReceipt = Value;
            }
            else
            {
                ReceiptTo = SBStrUtils.__Global.EmptyString;
                if (Value)
                {
                    if ((Sender != null) && (Sender.Count != 0))
                    {
                        ReceiptTo = Sender.GetAddress(0).Address;
                    }
                    else if ((From != null) && (From.Count > 0))
                    {
                        ReceiptTo = From.GetAddress(0).Address;
                    }
                }

                ReceiptToList = fMainPart.Header.GetMailAddressList("Return-Receipt-To", 0);
                if (string.IsNullOrEmpty(ReceiptTo))
                {
                    if (ReceiptToList != null)
                    {
                        fMainPart.Header.DeleteMailAddressList("Return-Receipt-To", 0);
                    }
                    else
                    {
                        fMainPart.Header.DeleteField("Return-Receipt-To", 0);
                    }

                    FRequestDeliveryReceipt = Value;
                }
                else
                {
                    if (ReceiptToList == null)
                    {
                        ReceiptToList = new TElMailAddressList();
                        ReceiptToList.FieldName = "Return-Receipt-To";
                        fMainPart.Header.AddMailAddressList(ReceiptToList);
                    }

                    ReceiptToList.Clear();
                    ReceiptToList.AddAddress(SBStrUtils.__Global.EmptyString, ReceiptTo);
                }
            }
        }

        public bool RequestDeliveryReceipt
        {
            get
            {
                return GetRequestDeliveryReceipt();
            }
            set
            {
                SetRequestDeliveryReceipt(value);
            }
        }

        /// <summary>
        /// Reads the first token of X-Priority, the text before the first space, so "2 (High)"
        /// gives "2" and mpHigh. Tokens 1, 2, 4 and 5 map to a level; "3", anything else, or a
        /// missing field gives mpNormal.
        /// </summary>
        internal TElMIMEMessagePriority GetPriority()
        {
            int k; TElMessageHeaderField MsgHdrField; string s;
            TElMIMEMessagePriority Result = TElMIMEMessagePriority.mpNormal;
            if ((fMainPart == null) || (fMainPart.Header == null))
            {
                return Result;
            }

            MsgHdrField = fMainPart.Header.GetField("X-Priority", 0);
            if (MsgHdrField == null)
            {
                return Result;
            }
            s = MsgHdrField.Value;

            k = SBStrUtils.__Global.StringIndexOf(s, ' ');
            if (k >= 0)
            {
                s = SBStrUtils.__Global.StringSubstring(s, 0, k);
            }

            if (SBStrUtils.__Global.StringEquals(s, "1"))
            {
                Result = TElMIMEMessagePriority.mpHighest;
            }
            else if (SBStrUtils.__Global.StringEquals(s, "2"))
            {
                Result = TElMIMEMessagePriority.mpHigh;
            }
            else if (SBStrUtils.__Global.StringEquals(s, "4"))
            {
                Result = TElMIMEMessagePriority.mpLow;
            }
            else if (SBStrUtils.__Global.StringEquals(s, "5"))
            {
                Result = TElMIMEMessagePriority.mpLowest;
            }

            return Result;
        }

        /// <summary>
        /// Writes X-Priority as a number with a label; the trailing comments give each enum
        /// member's ordinal. A value outside these five members writes nothing.
        /// </summary>
        internal void SetPriority(TElMIMEMessagePriority Value)
        {
            if ((fMainPart == null) || (fMainPart.Header == null))
            {
                return;
            }
            switch (Value)
            {
                case TElMIMEMessagePriority.mpLowest: // 0
                    fMainPart.Header.SetField("X-Priority", "5 (Lowest)", 0, false);
                    break;

                case TElMIMEMessagePriority.mpLow: // 1
                    fMainPart.Header.SetField("X-Priority", "4 (Low)", 0, false);
                    break;

                case TElMIMEMessagePriority.mpNormal: // 2
                    fMainPart.Header.SetField("X-Priority", "3 (Normal)", 0, false);
                    break;

                case TElMIMEMessagePriority.mpHigh: // 3
                    fMainPart.Header.SetField("X-Priority", "2 (High)", 0, false);
                    break;

                case TElMIMEMessagePriority.mpHighest: // 4
                    fMainPart.Header.SetField("X-Priority", "1 (Highest)", 0, false);
                    break;
            }
        }

        public TElMIMEMessagePriority Priority
        {
            get
            {
                return GetPriority();
            }
            set
            {
                SetPriority(value);
            }
        }

        /// <summary>
        /// The AttachData method attaches the specified data as a new attachment to the existing message part.
        /// </summary>
        
        /// <param name="ContentType">content type of the part</param>
        
        /// <param name="FileName">attached data name</param>
        
        /// <param name="Stream">stream with data</param>
        
        /// <param name="DataSize">size of the data to attach</param>
        
        /// <param name="bMakeCopy">if true, the data will be copied to an internal buffer; otherwise, it is assumed that the data remains valid for the next assembling operation.</param>
        public TElMessagePart AttachData(string ContentType, string FileName, System.IO.Stream Stream, int DataSize = 2147483647, bool bMakeCopy = false)
        {
            // Adds stream data as a new attachment. A multipart root takes the data directly. Any
            // other root is wrapped in a new multipart part, and the method calls itself once more
            // to attach to that new root. Returns the new part, or null when the multipart did not
            // gain a part.
            TElMessagePart MainPart; TElMultiPartList _MainPart, MultiPartMessagePart;
            int PartsCount; TElMessageHeader Header; TElMessageHeaderField MainPartContentType, AttachedDataContentType;
            TElMessagePart Result = null;
            MainPart = this.MainPart;
            if ((MainPart != null) && MainPart.IsMultipart())
            {
                _MainPart = MainPart as TElMultiPartList;
                PartsCount = _MainPart.GetPartsCount();
                // The part count taken before SetData shows whether the call appended a part; the
                // new part's index equals the old count, so with 2 parts before, the new part is
                // at index 2.
                MainPart.SetData(Stream, DataSize, bMakeCopy);
                if (_MainPart.GetPartsCount() != PartsCount)
                {
                    Result = _MainPart.GetPart(PartsCount);
                    SetFieldForAttachedData(Result, ContentType, FileName);
                }
            }
            else
            {
                MultiPartMessagePart = new TElMultiPartList(this, null);
                if (MainPart != null)
                {
                    // The old root becomes the first child of the new multipart, so its body stays
                    // in the message.
                    MultiPartMessagePart.AddPart(MainPart, false, -1);
                }
                fMainPart = MultiPartMessagePart;
                if (MainPart != null)
                {
                    // Headers are swapped so the message-level fields move to the new root and the
                    // old part gets the multipart's fresh header. The Content-Type fields are then
                    // swapped back, so the root keeps the multipart type and the child keeps its
                    // original body type.
                    Header = MainPart.fHeader;
                    MainPart.fHeader = MultiPartMessagePart.fHeader;
                    MultiPartMessagePart.fHeader = Header;
                    MainPartContentType = MultiPartMessagePart.fHeader.GetField("Content-Type", 0);
                    AttachedDataContentType = MainPart.fHeader.GetField("Content-Type", 0);
                    MultiPartMessagePart.fHeader.SetField(AttachedDataContentType);
                    MainPart.fHeader.SetField(MainPartContentType);
                }
                else
                {
                    // With no previous root there are no message fields to move, so the defaults
                    // are stamped into the new multipart's header.
                    InitDefaultFields();
                }
                // The root is multipart now, so this second call takes the first branch and adds
                // the attachment.
                Result = this.AttachData(ContentType, FileName, Stream, DataSize, bMakeCopy);
            }

            return Result;
        }

        /// <summary>
        /// The AttachData method attaches the specified data as a new attachment to the existing message part.
        /// </summary>
        
        /// <param name="ContentType">content type of the part</param>
        
        /// <param name="FileName">attached data name</param>
        
        /// <param name="wsData">string that contains data</param>        
        public TElMessagePart AttachData(string ContentType, string FileName, string wsData)
        {
            // String-data version of the same wrap-then-attach logic as the stream overload.
            TElMessagePart MainPart; TElMultiPartList _MainPart, MultiPartMessagePart;
            int PartsCount; TElMessageHeader Header; TElMessageHeaderField MainPartContentType, AttachedDataContentType;
            TElMessagePart Result = null;
            MainPart = this.MainPart;
            if ((MainPart != null) && MainPart.IsMultipart())
            {
                _MainPart = MainPart as TElMultiPartList;
                PartsCount = _MainPart.GetPartsCount();
                MainPart.SetData(wsData);
                if (_MainPart.GetPartsCount() != PartsCount)
                {
                    Result = _MainPart.GetPart(PartsCount);
                    SetFieldForAttachedData(Result, ContentType, FileName);
                }
            }
            else
            {
                MultiPartMessagePart = new TElMultiPartList(this, null);
                // The new multipart becomes the root before the old part is added, so if AddPart
                // throws, the message is left with an empty multipart root.
                fMainPart = MultiPartMessagePart;
                if (MainPart != null)
                {
                    TElMessagePart OldMainPart = MainPart;
                    try
                    {
                        fMainPart.AddPart(MainPart, false, -1);
                        // Nulling MainPart on success makes the finally block free the old part
                        // only when AddPart failed; OldMainPart keeps the reference for the header
                        // swap.
                        MainPart = null;
                    }
                    finally
                    {
                        object Obj = MainPart;
                        SBUtils.__Global.FreeAndNil(ref Obj);
                        MainPart = (TElMessagePart)Obj;
                    }

                    // Same header swap as the stream overload: message fields go to the root, and
                    // each part then keeps its own Content-Type.
                    Header = OldMainPart.fHeader;
                    OldMainPart.fHeader = fMainPart.fHeader;
                    MultiPartMessagePart.fHeader = Header;
                    MainPartContentType = fMainPart.fHeader.GetField("Content-Type", 0);
                    AttachedDataContentType = OldMainPart.fHeader.GetField("Content-Type", 0);
                    fMainPart.fHeader.SetField(AttachedDataContentType);
                    OldMainPart.fHeader.SetField(MainPartContentType);
                }
                else
                {
                    InitDefaultFields();
                }

                Result = this.AttachData(ContentType, FileName, wsData);
            }

            return Result;
        }

        /// <summary>
        /// Byte-array version of the same wrap-then-attach logic, attaching Count bytes of Buffer
        /// from Offset.
        /// </summary>
        public TElMessagePart AttachData(string ContentType, string FileName, byte[] Buffer, int Offset, int Count)
        {
            TElMessagePart MainPart; TElMultiPartList MultiPartMessagePart;
            int PartsCount; TElMessageHeader Header;
            string MainPartContentType, AttachedDataContentType;
            TElMessagePart Result = null;
            MainPart = this.MainPart;
            if ((MainPart != null) && MainPart.IsMultipart())
            {
                MultiPartMessagePart = MainPart as TElMultiPartList;
                PartsCount = MultiPartMessagePart.GetPartsCount();
                MainPart.SetData(Buffer, Offset, Count);
                if (MultiPartMessagePart.GetPartsCount() != PartsCount)
                {
                    Result = MultiPartMessagePart.GetPart(PartsCount);
                    this.SetFieldForAttachedData(Result, ContentType, FileName);
                }
            }
            else
            {
                fMainPart = new TElMultiPartList(this, null);
                if (MainPart != null)
                {
                    TElMessagePart OldMainPart = MainPart;
                    try
                    {
                        fMainPart.AddPart(MainPart, false, -1);
                        MainPart = null;
                    }
                    finally
                    {
                        object Obj = MainPart;
                        SBUtils.__Global.FreeAndNil(ref Obj);
                        MainPart = (TElMessagePart)Obj;
                    }

                    Header = OldMainPart.fHeader;
                    OldMainPart.fHeader = fMainPart.fHeader;
                    fMainPart.fHeader = Header;
                    // This overload swaps Content-Type by value rather than by field object. After
                    // the header swap, the root header still holds the old body's type and the
                    // child holds the multipart type, and the two SetField calls put each back on
                    // its own part.
                    AttachedDataContentType = fMainPart.fHeader.GetField("Content-Type", 0).Value;
                    MainPartContentType = OldMainPart.fHeader.GetField("Content-Type", 0).Value;
                    fMainPart.fHeader.SetField("Content-Type", MainPartContentType, 0, false);
                    OldMainPart.fHeader.SetField("Content-Type", AttachedDataContentType, 0, false);
                }
                else
                {
                    InitDefaultFields();
                }

                Result = this.AttachData(ContentType, FileName, Buffer, Offset, Count);
            }

            return Result;
        }

        /// <summary>
        /// Attaches a file's contents under its bare file name, with the directory removed by
        /// SBExtractFileName. Returns null without attaching when FileName is empty or the file is
        /// empty. The whole file is read into one buffer whose length is the stream size cast to
        /// int.
        /// </summary>
        public TElMessagePart AttachFile(string ContentType, string FileName)
        {
            System.IO.FileStream ts; int TotalLen; byte[] TempBuf = null; TElMessagePart Result = null;
            if (string.IsNullOrEmpty(FileName))
            {
                return Result;
            }

            ts = new System.IO.FileStream(FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
            try
            {
                TotalLen = (int)SBStreams.__Global.StreamSize(ts);
                if (TotalLen == 0)
                {
                    return Result;
                }

                SBUtils.__Global.SetLength(ref TempBuf, TotalLen);
                try
                {
                    ts.Read(TempBuf, 0, TotalLen);
                    // The byte-array overload does the wrapping and attachment; the temporary
                    // buffer is released right after it returns.
                    Result = this.AttachData(ContentType, SBStrUtils.__Global.SBExtractFileName(FileName), TempBuf, 0, TotalLen);
                }
                finally
                {
                    SBUtils.__Global.ReleaseArray(ref TempBuf);
                }
            }
            finally
            {
                // The file stream is freed on every path, including the early return for an empty
                // file.
                object Obj = ts;
                SBUtils.__Global.FreeAndNil(ref Obj);
                ts = (System.IO.FileStream)Obj;
            }

            return Result;
        }

        /// <summary>
        /// SpecialName marks this as an accessor-style method; it is the same lookup as
        /// GetHeaderFieldValue.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string get_HeaderFieldValues(string HeaderFieldName)
        {
            return this.GetHeaderFieldValue(HeaderFieldName);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public TElMessageHeaderField get_HeaderFields(string HeaderFieldName)
        {
            return this.GetHeaderField(HeaderFieldName);
        }

        /// <summary>
        /// Encoding used for attachments by the short AssembleMessage overload; InitDefaultFields
        /// resets it to base64.
        /// </summary>
        public string AttachEncoding
        {
            get
            {
                return FAttachEncoding;
            }

            set
            {
                FAttachEncoding = value;
            }
        }

        /// <summary>
        /// Body encoding used by the short AssembleMessage overload; InitDefaultFields resets it to
        /// empty.
        /// </summary>
        public string BodyEncoding
        {
            get
            {
                return FBodyEncoding;
            }
            set
            {
                FBodyEncoding = value;
            }
        }

        /// <summary>
        /// Read by the short AssembleMessage overload and replaced by ParseMessage when header
        /// parsing reports a charset.
        /// </summary>
        public string Charset
        {
            get
            {
                return FCharset;
            }
            set
            {
                FCharset = value;
            }
        }

        /// <summary>
        /// Header encoding used by the short AssembleMessage overload; InitDefaultFields resets it
        /// to heAutoDetect.
        /// </summary>
        public TElHeaderEncoding HeaderEncoding
        {
            get
            {
                return FHeaderEncoding;
            }

            set
            {
                FHeaderEncoding = value;
            }
        }

        /// <summary>
        /// Bit 2 allows long header lines and bit 4 combines parameters during ParseMessage;
        /// setting it affects only parses that follow.
        /// </summary>
        public short ExtendedOptions
        {
            get
            {
                return FExtendedOptions;
            }
            set
            {
                FExtendedOptions = value;
            }
        }

        /// <summary>
        /// The part-based constructor sets this to empty; the bool constructor leaves it null.
        /// </summary>
        public string MIMEPrefix
        {
            get
            {
                return FMIMEPrefix;
            }

            set
            {
                FMIMEPrefix = value;
            }
        }

        public string DefaultContentType
        {
            get
            {
                return FDefaultContentType;
            }

            set
            {
                FDefaultContentType = value;
            }
        }

        /// <summary>
        /// Limit passed to GetHeaderFromStream when ParseMessage reads the header block.
        /// </summary>
        public int MaxHeaderSize
        {
            get
            {
                return FMaxHeaderSize;
            }

            set
            {
                FMaxHeaderSize = value;
            }
        }

        /// <summary>
        /// Walks the part tree depth-first and points every descendant of mp at this message; mp
        /// itself is set by the caller, and parent links are left as they are.
        /// </summary>
        internal void SetPartOwners(TElMessagePart mp)
        {
            TElMessagePart en; int i;
            int stop = mp.PartsCount;
            for (i = 0; i < stop; i++)
            {
                en = mp.GetPart(i);
                en.fMessage = this;
                if (en.PartsCount > 0)
                {
                    SetPartOwners(en);
                }
            }
        }
    }
}
