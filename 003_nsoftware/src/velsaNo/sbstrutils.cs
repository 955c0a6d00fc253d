/*
 * Converts async state text between a collection and a run of concatenated single states, in JSON
 * or XML, and loads one chosen state (Jfi). It also wraps the library's certificate, private key,
 * CRL, OCSP response and certificate request loaders, which return codes, so that failures go to
 * aT.Ed (Jfr), and copies certificates, CRLs and OCSP responses between library storages and the
 * JJN, JJc and JJq lists (JfM). Jfi.L first normalizes through P, so several states joined back to
 * back become one collection, then picks the state whose request carries the given document ID;
 * Jfi.I performs the reverse split as plain text edits. The JJP loaders in Jfr try a certificate
 * first and fall back to a certificate request, calling entry.q with 0, 1 or 2 along the way. Jfk
 * holds two pairs of parallel name and number tables, one for elliptic curves and one for
 * algorithms.
 */
using System;
using System.Collections;
using System.IO;

namespace velsaNo
{

    public class Jfi
    {
        internal static byte[] V;

        /// <summary>
        /// Splits a state collection into concatenated single states, the reverse of P; text
        /// without the collection marker comes back unchanged. Markers are searched in a lowercased
        /// copy so their letter case doesn't matter, and the indexes found there are applied to the
        /// original text.
        /// </summary>
        public static String I(String text, bool isJson)
        {
            int statePos;
            String lowered = SBStrUtils.__Global.StringToLower(text);
            String result;

            if ( isJson )
            {
                // Given
                // {"SecureBlackboxAsyncStateCollection":{...,"States":{"SecureBlackboxAsyncState":[{"Type":"A","D":{}},{"Type":"B","D":{}}]}}},
                // the first match is the key opening the States array; removing through one
                // character past it also drops the '['. After re-adding the wrapper key the text
                // is {"SecureBlackboxAsyncState":{"Type":"A","D":{}},{"Type":"B","D":{}}]}}}.
                if ( SBStrUtils.__Global.StringIndexOf(lowered, "\"secureblackboxasyncstatecollection\"" ) > -1 )
                {
                    statePos = SBStrUtils.__Global.StringIndexOf(lowered, "{\"secureblackboxasyncstate\":" );

                    result = SBStrUtils.__Global.StringRemove(text, 0, statePos + 1 + "{\"secureblackboxasyncstate\":".Length);
                    result = "{\"SecureBlackboxAsyncState\":" + result;

                    // The boundary between array elements becomes a closed wrapper plus a new one,
                    // so the example turns into
                    // ...{"Type":"A","D":{}}}{"SecureBlackboxAsyncState":{"Type":"B",...; the
                    // split depends on each element ending in }} right before ,{"Type".
                    result = SBStrUtils.__Global.StringReplace(result, "}},{\"Type\"", "}}}{\"SecureBlackboxAsyncState\":{\"Type\"" );
                    // Also catches a lowercase type key, which is written back as "Type".
                    result = SBStrUtils.__Global.StringReplace(result, "}},{\"type\"", "}}}{\"SecureBlackboxAsyncState\":{\"Type\"" );
                    // The closers of the array, States, collection and outer object collapse into
                    // one } that closes the last wrapper, ending the example as
                    // {"SecureBlackboxAsyncState":{"Type":"B","D":{}}}.
                    result = SBStrUtils.__Global.StringReplace(result, "]}}}", "}" );
                }
                else
                    result = text;
            }
            else
            {
                // Removes from the collection opening tag up to the first state opening tag, which
                // in P's output spans the Type, UserData and States opening elements; anything
                // before the collection tag is kept.
                int collectionPos = SBStrUtils.__Global.StringIndexOf(lowered, "<secureblackboxasyncstatecollection>" );
                if ( collectionPos > -1 )
                {
                    statePos = SBStrUtils.__Global.StringIndexOf(lowered, "<secureblackboxasyncstate>" );
                    result = SBStrUtils.__Global.StringRemove(text, collectionPos, statePos - collectionPos);
                    // The lowercased copy is rebuilt because the removal shifted positions, so
                    // indexes from the old copy would land in the wrong place.
                    lowered = SBStrUtils.__Global.StringToLower(result);

                    statePos = SBStrUtils.__Global.StringIndexOf(lowered, "</states>" );
                    // Everything from the start of the closing States tag onward is dropped.
                    result = SBStrUtils.__Global.StringRemove(result, statePos);
                }
                else
                    result = text;
            }
            return result;
        }

        /// <summary>
        /// Merges two or more concatenated states into one collection with Type
        /// StateCollection.Generic and empty UserData. Text that is already a collection, or holds
        /// a single state, comes back unchanged, which is why L only sees a collection when there
        /// were several states or the caller passed one.
        /// </summary>
        public static String P(String text, bool isJson)
        {
            int pos;
            String lowered = SBStrUtils.__Global.StringToLower(text);
            String rest, result;

            if ( isJson )
            {
                // Searched in the original text, since braces have no case; a "}{" pair means at
                // least two objects sit back to back.
                pos = SBStrUtils.__Global.StringIndexOf(text, "}{" );
                if ( ( SBStrUtils.__Global.StringIndexOf(lowered, "\"secureblackboxasyncstatecollection\"" ) == -1) && (pos > -1) )
                {
                    rest = text;
                    result = "{\"SecureBlackboxAsyncStateCollection\":{\"Type\":\"StateCollection.Generic\",\"UserData\":\"\",\"States\":{\"SecureBlackboxAsyncState\":[";

                    // Each object is taken to begin with the 28-character prefix
                    // {"SecureBlackboxAsyncState":, in any letter case. The substring starts after
                    // it and runs pos - 28 characters, leaving out the '}' at pos that closes the
                    // wrapper. For
                    // {"SecureBlackboxAsyncState":{"a":1}}{"SecureBlackboxAsyncState":{"b":2}},
                    // pos is 35 and the 7 characters {"a":1} are taken.
                    do
                    {
                        result = result + SBStrUtils.__Global.StringSubstring(rest, 0 + "{\"secureblackboxasyncstate\":".Length, pos + 1 - "{\"secureblackboxasyncstate\":".Length - 1) + ",";

                        // Removes everything through the wrapper's '}' at pos, so rest starts at
                        // the next object's '{'.
                        rest = SBStrUtils.__Global.StringRemove(rest, 0, pos + 1);
                        pos = SBStrUtils.__Global.StringIndexOf(rest, "}{" );
                    } while ( pos != -1 );

                    // The last object has no "}{" after it and is copied from offset 28 to its
                    // end, which still includes its closing wrapper brace.
                    result = result + SBStrUtils.__Global.StringSubstring(rest, 0 + "{\"secureblackboxasyncstate\":".Length );

                    // Dropping that trailing brace leaves ...[{"a":1},{"b":2}, and "]}}}" then
                    // closes the array, States, the collection and the outer object.
                    result = SBStrUtils.__Global.StringRemove(result, result.Length - 1 );
                    result = result + "]}}}";
                }
                else
                    result = text;
            }
            else
            {
                pos = SBStrUtils.__Global.StringIndexOf(lowered, "<secureblackboxasyncstate>" );
                // pos is the first state tag; searching again from pos + 1 requires a second state
                // tag. With no state tag at all, pos is -1 and the search from 0 also finds
                // nothing, so the text is returned as is.
                if ( ( SBStrUtils.__Global.StringIndexOf(lowered, "<secureblackboxasyncstatecollection>" ) == -1) && (SBStrUtils.__Global.StringIndexOf(lowered, "<secureblackboxasyncstate>", pos + 1) > -1) )
                {
                    result = text;

                    // An XML declaration may only stand at the very start of a document, so any
                    // that the concatenated states carry are removed before wrapping. Each pass
                    // cuts from "<?xml " through the first "?>", two characters past its index.
                    int declStart = SBStrUtils.__Global.StringIndexOf(result, "<?xml " );
                    pos = SBStrUtils.__Global.StringIndexOf(result, "?>" );
                    while ( (declStart > -1) && (pos > -1) )
                    {
                        result = SBStrUtils.__Global.StringRemove(result, declStart, pos - declStart + 2);
                        declStart = SBStrUtils.__Global.StringIndexOf(result, "<?xml " );
                        pos = SBStrUtils.__Global.StringIndexOf(result, "?>" );
                    }

                    result = "<SecureBlackboxAsyncStateCollection><Type>StateCollection.Generic</Type><UserData></UserData><States>" + result + "</States></SecureBlackboxAsyncStateCollection>";
                }
                else
                    result = text;
            }
            return result;
        }

        /// <summary>
        /// Parses state text into a single async state. After P, text holding two or more states
        /// becomes a collection, and documentId then selects one of them; a lone state is loaded
        /// directly and documentId is not used.
        /// </summary>
        public static SBDC.TElDCAsyncState L(String state, String documentId, bool isJson)
        {
            String normalized = P(state, isJson );
            bool isCollection = false;
            // The bare marker, with no quotes or angle brackets, matches both the JSON key and the
            // XML tag.
            if ( SBStrUtils.__Global.StringIndexOf(SBStrUtils.__Global.StringToLower(normalized), "secureblackboxasyncstatecollection") > -1)
            {
                isCollection = true;
            }
            using ( MemoryStream stream = new MemoryStream() )
            {
                // The UTF-8 bytes are written and Position is reset to 0 so LoadFromStream reads
                // from the start; null data writes zero bytes.
                byte[] data = SBStrUtils.__Global.StrToUTF8(normalized);
                stream.Write(data, 0, ((data) != null) ? ((data).Length) : 0);
                stream.Position = 0;

                SBDC.TElDCAsyncState result = null;

                if ( isCollection )
                {
                    // The empty ID case goes to aT.Ed with code 28311578 before any parsing is
                    // done.
                    if ( SBStrUtils.__Global.StringIsEmpty(documentId) )
                        aT.Ed( 28311578, "Async document ID is empty" );

                    // Created before the try so the finally block has an object to pass to aT.j on
                    // success and on failure alike.
                    SBDC.TElDCAsyncStateCollection states = new SBDC.TElDCAsyncStateCollection(true);
                    try
                    {
                        if ( isJson )
                            states.LoadFromStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
                        else
                            states.LoadFromStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());

                        result = null;
                        // Looks in each state for a message of the operation response type whose
                        // OriginalMessage is an operation request, and compares that request's
                        // DocumentID with documentId; the first match ends the loop.
                        for ( int last = states.Count - 1, index = 0; index <= last; index++ )
                        {
                            SBDC.TElDCBaseMessage response = states[index].FindMessageByType(SBDC.TElDCOperationResponseMessage.MetaClass.Instance);
                            if ( response != null && response.OriginalMessage is SBDC.TElDCOperationRequestMessage )
                            {
                                SBDC.TElDCOperationRequestMessage request = response.OriginalMessage as SBDC.TElDCOperationRequestMessage;
                                if ( SBStrUtils.__Global.StringEquals(request.DocumentID, documentId ) )
                                {
                                    // A clone is returned, so the result is a separate object from
                                    // the collection item handed to aT.j in the finally block.
                                    result = states[index].Clone();
                                    break;
                                }
                            }
                        }

                        // No state matched the ID, and this goes to aT.Ed with code 28311579.
                        if (result == null)
                            aT.Ed( 28311579, "Invalid async document ID" );
                    }
                    finally
                    {
                        object obj = states;
                        aT.j(ref obj);
                    }
                }
                else
                {
                    result = new SBDC.TElDCAsyncState();

                    if ( isJson )
                        result.LoadFromStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
                    else
                        result.LoadFromStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
                }
                return result;
            }
        }
    }

    /// <summary>
    /// Each loader calls a library method that returns an integer code and passes any nonzero code,
    /// with a message, to aT.Ed; the key loaders use the same password as the certificate.
    /// </summary>
    internal sealed class Jfr
    {
        public static void L(SBX509.TElX509Certificate certificate, String fileName, String password)
        {
            int errorCode = certificate.LoadFromFileAuto(fileName, password);
            if (errorCode != 0)
                aT.Ed(errorCode, "Failed to load the certificate");
        }

        public static void f(SBX509.TElX509Certificate certificate, byte[] buffer, int offset, int count, String password)
        {
            int errorCode = certificate.LoadFromBufferAuto(buffer, offset, count, password);
            if (errorCode != 0)
                aT.Ed(errorCode, "Failed to load the certificate");
        }

        /// <summary>
        /// The certificate is loaded first; the private key is read only when keyCount is above 0,
        /// so a zero count loads the certificate alone.
        /// </summary>
        public static void x(SBX509.TElX509Certificate certificate, byte[] buffer, int offset, int count, byte[] keyBuffer, int keyOffset, int keyCount, String password)
        {
            int errorCode = certificate.LoadFromBufferAuto(buffer, offset, count, password);
            if (errorCode != 0)
                aT.Ed(errorCode, "Failed to load the certificate");

            if (keyCount > 0)
            {
                errorCode = certificate.LoadKeyFromBufferAuto(keyBuffer, keyOffset, keyCount, password);
                if (errorCode != 0)
                    aT.Ed(errorCode, "Failed to load the private key");
            }
        }

        /// <summary>
        /// The key file is read only when keyFileName is non-null and non-empty.
        /// </summary>
        public static void U(SBX509.TElX509Certificate certificate, String fileName, String keyFileName, String password)
        {
            int errorCode = certificate.LoadFromFileAuto(fileName, password);
            if (errorCode != 0)
                aT.Ed(errorCode, "Failed to load the certificate");

            if ((keyFileName != null ? (keyFileName).Length : 0) > 0)
            {
                errorCode = certificate.LoadKeyFromFileAuto(keyFileName, password);
                if (errorCode != 0)
                    aT.Ed(errorCode, "Failed to load the private key");
            }
        }

        public static void S(SBX509.TElX509Certificate certificate, Stream stream, String password)
        {
            int errorCode = certificate.LoadFromStreamAuto(stream, password, 0);
            if (errorCode != 0)
                aT.Ed(errorCode, "Failed to load the certificate");
        }

        /// <summary>
        /// The key is read only when keyStream is non-null.
        /// </summary>
        public static void f(SBX509.TElX509Certificate certificate, Stream stream, Stream keyStream, String password)
        {
            int errorCode = certificate.LoadFromStreamAuto(stream, password, 0);
            if (errorCode != 0)
                aT.Ed(errorCode, "Failed to load the certificate");

            if (keyStream != null)
            {
                errorCode = certificate.LoadKeyFromStreamAuto(keyStream, password, 0);
                if (errorCode != 0)
                    aT.Ed(errorCode, "Failed to load the private key");
            }
        }

        /// <summary>
        /// Calls entry.q(0), then tries the file as a certificate into entry.exw and calls
        /// entry.q(1) on success. On failure it tries the same file as a certificate request into
        /// entry.exx, calling entry.q(2) if that works, and swallows any error from that attempt.
        /// </summary>
        public static void q(JJP entry, String fileName, String password)
        {
            entry.q(0);
            try
            {
                L(entry.exw, fileName, password);

                entry.q(1);
            }
            catch (Exception)
            {
                try
                {
                    b(entry.exx, fileName);

                    entry.q(2);

                }
                catch (Exception)
                {
                }
                // When entry.e() returns 0, the bare throw rethrows the original certificate
                // exception with its stack trace intact; otherwise the method returns normally
                // after the fallback.
                if (entry.e() == 0)
                    throw;
            }
        }

        /// <summary>
        /// Stream variant of q: one Read call takes at most 16384 bytes, and both the certificate
        /// attempt and the request fallback parse those same byteCount bytes, so the stream never
        /// needs to be rewound.
        /// </summary>
        public static void I(JJP entry, Stream stream, String password)
        {
            int byteCount = 0;
            byte[] buffer = null;

            buffer = aT.El(buffer, 16384);
            byteCount = stream.Read(buffer, 0, 16384);

            entry.q(0);
            try
            {
                f(entry.exw, buffer, 0, byteCount, password);

                entry.q(1);
            }
            catch (Exception)
            {
                try
                {
                    s(entry.exx, buffer, 0, byteCount);

                    entry.q(2);
                }
                catch (Exception)
                {
                }
                if (entry.e() == 0)
                    throw;
            }
        }

        /// <summary>
        /// Same certificate-then-request sequence as q, over the caller's buffer range.
        /// </summary>
        public static void s(JJP entry, byte[] buffer, int offset, int count, String password)
        {
            entry.q(0);
            try
            {
                f(entry.exw, buffer, offset, count, password);

                entry.q(1);
            }
            catch (Exception)
            {
                try
                {
                    s(entry.exx, buffer, offset, count);

                    entry.q(2);
                }
                catch (Exception)
                {
                }
                if (entry.e() == 0)
                    throw;
            }
        }

        /// <summary>
        /// A file name containing "://" goes to aT.U() and nothing is loaded here.
        /// </summary>
        public static void L(SBCRL.TElCertificateRevocationList crl, String fileName)
        {
            if (!(SBStrUtils.__Global.StringIndexOf(fileName, "://") < 0))
                aT.U();
            else
            {
                bool loaded = false;

                using (Stream stream = aT.qW(fileName))
                {
                    // The first attempt uses LoadFromStream; a return of 0 counts as success.
                    if (crl.LoadFromStream(stream, 0) == 0 )
                    {
                        loaded = true;
                    }
                }

                if (!loaded)
                {
                    // A second stream comes from aT.qW because the first was disposed by its using
                    // block; the PEM attempt passes an empty password.
                    using (Stream stream = aT.qW(fileName))
                    {
                        if (crl.LoadFromStreamPEM(stream, "", 0) == 0)
                        {
                            loaded = true;
                        }
                    }

                    // Reached only when both attempts returned nonzero.
                    if ( !loaded )
                        aT.Ed(28311564, "Unsupported CRL format" );
                }
            }
        }

        public static void d(SBCRL.TElCertificateRevocationList crl, byte[] buffer, int offset, int count)
        {
            // Format 1 loads the original buffer range, format 2 loads the aG.X result as PEM, and
            // any other value assigns a nonzero code so it takes the failure path. Any nonzero
            // code, including one returned by the library, is replaced by 28311564 and its
            // message.
            int format = SBCRL.TElCertificateRevocationList.DetectCRLFileFormat(aG.X(buffer, offset, count) );

            int errorCode;
            if ( format == 1 )
                errorCode = crl.LoadFromBuffer(buffer, offset, count);
            else if ( format == 2 )
                errorCode = crl.LoadFromBufferPEM(aG.X(buffer, offset, count), "" );
            else
                errorCode = 8705;

            if ( errorCode != 0 )
                aT.Ed(28311564, "Unsupported CRL format" );
        }

        public static void q(SBCRL.TElCertificateRevocationList crl, System.IO.Stream stream)
        {
            // Same format dispatch as the buffer variant, reading from the caller's stream.
            int format = SBCRL.TElCertificateRevocationList.DetectCRLFileFormat(stream);

            int errorCode;
            if ( format == 1 )
                errorCode = crl.LoadFromStream(stream, 0);
            else if ( format == 2 )
                errorCode = crl.LoadFromStreamPEM(stream, "", 0);
            else
                errorCode = 8705;

            if ( errorCode != 0 )
                aT.Ed(28311564, "Unsupported CRL format" );
        }

        /// <summary>
        /// A file name containing "://" goes to aT.U(); otherwise the whole stream is read into a
        /// buffer sized from stream.Length with a single Read call, and the buffer is parsed by e.
        /// </summary>
        public static void I(SBOCSPClient.TElOCSPResponse response, String fileName)
        {
            byte[] data = null;

            if (!(SBStrUtils.__Global.StringIndexOf(fileName, "://") < 0))
                aT.U();
            else
            {
                using (Stream stream = aT.qW(fileName))
                {
                    data = aT.El(data, (int)stream.Length);
                    stream.Read(data, 0, (data != null) ? data.Length : 0);
                }

                e(response, data, 0, (data != null) ? data.Length : 0);
            }
        }

        /// <summary>
        /// Every OCSP response loader in this class ends here.
        /// </summary>
        public static void e(SBOCSPClient.TElOCSPResponse response, byte[] buffer, int offset, int count)
        {
            response.Load(buffer, offset, count);
        }

        /// <summary>
        /// The buffer is sized from stream.Length, cast to int, and filled with one Read call from
        /// the stream's current position.
        /// </summary>
        public static void Y(SBOCSPClient.TElOCSPResponse response, Stream stream)
        {
            byte[] data = null;

            data = aT.El(data, (int)stream.Length);
            stream.Read(data, 0, (data != null) ? data.Length : 0);

            e(response, data, 0, (data != null) ? data.Length : 0);
        }

        public static void b(SBPKCS10.TElCertificateRequest request, string fileName)
        {
            // The format is detected from the file name before the stream is opened through zq.f.
            // Format 1 uses LoadFromStream, format 2 uses LoadFromStreamPEM, and any other value
            // goes to aT.Ed with 28311573 while the using block still disposes the stream.
            int format = SBPKCS10.TElCertificateRequest.DetectCertReqFileFormat(fileName);

            using ( Stream stream = zq.f(fileName) )
            {
                switch (format)
                {
                    case 1:
                        request.LoadFromStream( stream, 0);
                        break;

                    case 2:
                        request.LoadFromStreamPEM(stream, 0);
                        break;

                    default:
                        aT.Ed(28311573, "Unsupported certificate or certificate request format");
                        break;
                }
            }
        }

        /// <summary>
        /// Any exception from the plain load triggers a PEM attempt over the same bytes; an
        /// exception from the PEM attempt reaches the caller, where the JJP loader s swallows it.
        /// </summary>
        public static void s(SBPKCS10.TElCertificateRequest request, byte[] buffer, int offset, int count)
        {
            try
            {
                request.LoadFromBuffer( aG.X(buffer, offset, count) );
            }
            catch (Exception)
            {
                request.LoadFromBufferPEM( aG.X(buffer, offset, count) );
            }
        }

        /// <summary>
        /// Stream variant of the certificate request loader, with the same format 1 and 2 dispatch.
        /// </summary>
        public static void K(SBPKCS10.TElCertificateRequest request, System.IO.Stream stream)
        {
            int format = SBPKCS10.TElCertificateRequest.DetectCertReqFileFormat(stream);

            switch (format)
            {
                case 1:
                    request.LoadFromStream( stream, 0);
                    break;

                case 2:
                    request.LoadFromStreamPEM(stream, 0);
                    break;

                default:
                    aT.Ed(28311573, "Unsupported certificate or certificate request format");
                    break;
            }
        }

        /// <summary>
        /// Loads only a private key into an existing certificate; the file and stream variants
        /// below follow the same rule for nonzero codes.
        /// </summary>
        public static void N(SBX509.TElX509Certificate certificate, byte[] keyBuffer, int keyOffset, int keyCount, String password)
        {
            int errorCode = certificate.LoadKeyFromBufferAuto(keyBuffer, keyOffset, keyCount, password);
            if (errorCode != 0)
                aT.Ed(errorCode, "Failed to load the private key");
        }

        public static void Y(SBX509.TElX509Certificate certificate, String keyFileName, String password)
        {
            int errorCode = certificate.LoadKeyFromFileAuto(keyFileName, password);
            if (errorCode != 0)
                aT.Ed(errorCode, "Failed to load the private key");
        }

        public static void T(SBX509.TElX509Certificate certificate, Stream keyStream, String password)
        {
            int errorCode = certificate.LoadKeyFromStreamAuto(keyStream, password, 0);
            if (errorCode != 0)
                aT.Ed(errorCode, "Failed to load the private key");
        }
    }

    /// <summary>
    /// Copies certificates, CRLs and OCSP responses between library storages and list objects, with
    /// optional clearing and duplicate skipping.
    /// </summary>
    public class JfM
    {

        public static void U(SBX509.TElX509Certificate value, JJN items, bool clear, bool withPrivateKey, bool skipDuplicates)
        {
            // Clearing comes first, so the list is emptied even when value is rejected just below.
            if ( clear )
                items.Clear();

            // A certificate that fails zq.ka or has CertificateSize 0 is not added.
            if (!zq.ka(value) || value.CertificateSize == 0 )
                return;

            if ( skipDuplicates )
            {
                for (int last = items.get_Count() - 1, index = 0; index <= last; index++)
                {
                    // An entry counts as a duplicate when it is the same certificate and, if
                    // withPrivateKey is true and value has a key, that entry also has a key. For
                    // example, with withPrivateKey true, a keyed value whose match in the list
                    // lacks a key is still added.
                    if ( value.SameCertificate(items.L(index).sT()) && (withPrivateKey ? ( value.PrivateKeyExists ? items.L(index).sT().PrivateKeyExists : true ) : true) )
                        return;
                }
            }

            JJP entry = new JJP();

            // If entry.o fails, the entry is passed to aT.j and the exception is rethrown, so
            // items.h is never called with it.
            try
            {
                entry.o(value, withPrivateKey);
            }
            catch (Exception)
            {
                object obj = entry;
                aT.j(ref obj);
                throw;
            }
            items.h(entry);
        }

        /// <summary>
        /// Copies with withPrivateKey true and no duplicate skipping.
        /// </summary>
        public static void f(JJN items, SBCustomCertStorage.TElCustomCertStorage storage, bool clear)
        {
            f(items, storage, clear, true, false);
        }

        /// <summary>
        /// Forwards with the same fixed settings as the three-argument f.
        /// </summary>
        public static void H(JJN items, SBCustomCertStorage.TElCustomCertStorage storage, bool clear, bool option)
        {
            f(items, storage, clear, true, false);
        }

        /// <summary>
        /// List-to-storage copy; clear empties the storage, not the list. Entries that fail zq.ka
        /// or have CertificateSize 0 or less are skipped, and duplicates are judged with the same
        /// key rule as U.
        /// </summary>
        public static void f(JJN items, SBCustomCertStorage.TElCustomCertStorage storage, bool clear, bool withPrivateKey, bool skipDuplicates)
        {
            if ( clear )
                storage.Clear();

            if ( !zq.ka(items) )
                return;

            for (int last = items.get_Count() - 1, index = 0; index <= last; index++)
            {
                SBX509Ex.TElX509CertificateEx certificate = items.L(index).sT();

                if ( !zq.ka(certificate) || certificate.CertificateSize <= 0 )
                    continue;

                if ( skipDuplicates )
                {
                    bool found = false;

                    for (int storageLast = storage.Count - 1, storageIndex = 0; storageIndex <= storageLast; storageIndex++)
                    {
                        SBX509.TElX509Certificate stored = storage[storageIndex];
                        if ( certificate.SameCertificate(stored) && (withPrivateKey ? ( certificate.PrivateKeyExists ? stored.PrivateKeyExists : true ) : true) )
                        {
                            found = true;
                            break;
                        }
                    }

                    if ( found )
                        continue;
                }

                storage.Add(certificate, withPrivateKey);
            }
        }

        public static void s(SBCustomCertStorage.TElCustomCertStorage storage, JJN items, bool clear)
        {
            d(storage, items, clear, true, false);
        }

        /// <summary>
        /// Storage-to-list copy; clear empties the list. Certificates with CertificateSize 0 are
        /// skipped, duplicates follow the key rule used in U, and a failed entry.o goes to aT.j and
        /// is rethrown before items.h.
        /// </summary>
        public static void d(SBCustomCertStorage.TElCustomCertStorage storage, JJN items, bool clear, bool withPrivateKey, bool skipDuplicates)
        {
            if ( clear )
                items.Clear();

            if ( !zq.ka(storage) )
                return;

            for (int last = storage.Count - 1, index = 0; index <= last; index++)
            {
                SBX509.TElX509Certificate certificate = storage[index];
                if ( certificate.CertificateSize == 0 )
                    continue;

                if ( skipDuplicates )
                {
                    bool found = false;

                    for (int itemLast = items.get_Count() - 1, itemIndex = 0; itemIndex <= itemLast; itemIndex++)
                    {
                        if (certificate.SameCertificate(items.L(itemIndex).sT()) && (withPrivateKey ? (certificate.PrivateKeyExists ? items.L(itemIndex).sT().PrivateKeyExists : true) : true))
                        {
                            found = true;
                            break;
                        }
                    }

                    if ( found )
                        continue;
                }

                JJP entry = new JJP();
                try
                {
                    entry.o(certificate, withPrivateKey);
                }
                catch (Exception)
                {
                    object obj = entry;
                    aT.j(ref obj);
                    throw;
                }

                items.h(entry);

            }
        }

        /// <summary>
        /// Adds each element of certificate.Chain, or the certificate alone when Chain is null,
        /// through U without a private key and without duplicate checks.
        /// </summary>
        public static void d(SBX509.TElX509Certificate certificate, JJN items, bool clear)
        {
            if ( clear )
                items.Clear();

            if ( !zq.ka(certificate) )
                return;

            if ( certificate.Chain == null )
                JfM.U(certificate, items, false, false, false);
            else
            {
                for (int last = certificate.Chain.Count - 1, index = 0; index <= last; index++)
                {
                    JfM.U(certificate.Chain[index], items, false, false, false);
                }
            }
        }

        /// <summary>
        /// Appends each list entry's t_ to the CRL storage, after clearing the storage when clear
        /// is true.
        /// </summary>
        public static void e(JJc items, SBCRLStorage.TElCustomCRLStorage storage, bool clear)
        {
            if ( clear )
                storage.Clear();

            if ( !zq.ka(items) )
                return;

            for (int last = items.get_Count() - 1, index = 0; index <= last; index++)
            {
                storage.Add(items.I(index).t_);
            }
        }

        /// <summary>
        /// Storage-to-list CRL copy, judging duplicates with crl.Equals against each entry's t_.
        /// </summary>
        public static void d(SBCRLStorage.TElCustomCRLStorage storage, JJc items, bool clear, bool skipDuplicates = false)
        {
            if ( clear )
                items.Clear();

            if ( !zq.ka(storage) )
                return;

            for (int last = storage.Count - 1, index = 0; index <= last; index++)
            {
                SBCRL.TElAbstractCRL crl = storage[index];

                if ( skipDuplicates )
                {
                    bool found = false;

                    for ( int itemLast = items.get_Count() - 1, itemIndex = 0; itemIndex <= itemLast; itemIndex++ )
                    {
                        if ( crl.Equals(items.L(itemIndex).t_) )
                        {
                            found = true;
                            break;
                        }
                    }

                    if ( found )
                        continue;
                }

                // The cast of entry.t_ and the Assign both sit inside the try, so an exception
                // from either sends the entry to aT.j and rethrows before items.h.
                JJw entry = new JJw();
                try
                {
                    ((SBCRL.TElCertificateRevocationList)entry.t_).Assign(crl);
                }
                catch (Exception)
                {
                    object obj = entry;
                    aT.j(ref obj);
                    throw;
                }

                items.h(entry);
            }
        }

        /// <summary>
        /// Appends each list entry's U to the OCSP storage, after clearing the storage when clear
        /// is true.
        /// </summary>
        public static void W(JJq items, SBOCSPStorage.TElOCSPResponseStorage storage, bool clear)
        {
            if ( clear )
                storage.Clear();

            if ( !zq.ka(items) )
                return;

            for (int last = items.get_Count() - 1, index = 0; index <= last; index++)
            {
                storage.Add( items.e(index).U );
            }
        }

        /// <summary>
        /// Copies from the ArrayList into the JJq object named storage, which is the one cleared.
        /// Each element must be a TElOCSPResponse, since the cast throws otherwise.
        /// </summary>
        public static void S(ArrayList items, JJq storage, bool clear, bool skipDuplicates = false)
        {
            if ( clear )
                storage.Clear();

            if ( !zq.ka(items) )
                return;

            for (int last = items.Count - 1, index = 0; index <= last; index++)
            {
                SBOCSPClient.TElOCSPResponse response = (SBOCSPClient.TElOCSPResponse)items[index];

                if ( skipDuplicates )
                {
                    bool found = false;
                    for ( int storageLast = storage.get_Count() - 1, storageIndex = 0; storageIndex <= storageLast; storageIndex++ )
                    {
                        // Duplicates are judged with EqualsTo against each existing entry's U.
                        if ( response.EqualsTo(storage.f(storageIndex).U) )
                        {
                            found = true;
                            break;
                        }
                    }

                    if ( found )
                        continue;
                }

                // A new entry receives a copy through Assign and is only added after that
                // succeeds; on failure it goes to aT.j and the exception is rethrown.
                JJT entry = new JJT();
                try
                {
                    entry.U.Assign(response);
                }
                catch (Exception)
                {
                    object obj = entry;
                    aT.j(ref obj);
                    throw;
                }

                storage.h(entry);

            }
        }
    }

    public class Jfk
    {
        /// <summary>
        /// Parallel to S, 97 entries each: a curve name and its number share an index. Aliases
        /// share numbers, so SECP192R1, PRIME192V1 and NISTP192 at positions 8, 33 and 60 all hold
        /// 25097.
        /// </summary>
        public static readonly int[] J = new int[] { 25089, 25090, 25091, 25092, 25093, 25094, 25095, 25096, 25097, 25098,
            25099, 25100, 25101, 25102, 25103, 25104, 25105, 25106, 25107, 25108, 25109, 25110, 25111, 25112, 25113, 25114,
            25115, 25116, 25117, 25118, 25119, 25120, 25121, 25097, 25122, 25123, 25124, 25125, 25126, 25101, 25127, 25128,
            25129, 25130, 25131, 25132, 25133, 25134, 25135, 25136, 25137, 25138, 25139, 25140, 25141, 25142, 25143, 25144,
            25145, 25146, 25097, 25099, 25101, 25102, 25103, 25110, 25114, 25117, 25119, 25121, 25108, 25113, 25116, 25118,
            25120, 25147, 25148, 25149, 25150, 25151, 25152, 25153, 25154, 25155, 25156, 25157, 25158, 25159, 25160, 25161,
            25162, 25163, 25164, 25165, 25166, 25167, 25168 };

        public static readonly String[] S = new String[] { "SECP112R1", "SECP112R2", "SECP128R1", "SECP128R2", "SECP160K1", "SECP160R1", "SECP160R2",
            "SECP192K1", "SECP192R1", "SECP224K1", "SECP224R1", "SECP256K1", "SECP256R1", "SECP384R1", "SECP521R1", "SECT113R1", "SECT113R2", "SECT131R1", "SECT131R2", "SECT163K1",
            "SECT163R1", "SECT163R2", "SECT193R1", "SECT193R2", "SECT233K1", "SECT233R1", "SECT239K1", "SECT283K1", "SECT283R1", "SECT409K1", "SECT409R1", "SECT571K1", "SECT571R1",
            "PRIME192V1", "PRIME192V2", "PRIME192V3", "PRIME239V1", "PRIME239V2", "PRIME239V3", "PRIME256V1", "C2PNB163V1", "C2PNB163V2", "C2PNB163V3", "C2PNB176W1", "C2TNB191V1",
            "C2TNB191V2", "C2TNB191V3", "C2ONB191V4", "C2ONB191V5", "C2PNB208W1", "C2TNB239V1", "C2TNB239V2", "C2TNB239V3", "C2ONB239V4", "C2ONB239V5", "C2PNB272W1", "C2PNB304W1",
            "C2TNB359V1", "C2PNB368W1", "C2TNB431R1", "NISTP192", "NISTP224", "NISTP256", "NISTP384", "NISTP521", "NISTB163", "NISTB233", "NISTB283", "NISTB409", "NISTB571",
            "NISTK163", "NISTK233", "NISTK283", "NISTK409", "NISTK571", "GOSTCPTEST", "GOSTCPA", "GOSTCPB", "GOSTCPC", "GOSTCPXCHA", "GOSTCPXCHB", "BRAINPOOLP160R1",
            "BRAINPOOLP160T1", "BRAINPOOLP192R1", "BRAINPOOLP192T1", "BRAINPOOLP224R1", "BRAINPOOLP224T1", "BRAINPOOLP256R1", "BRAINPOOLP256T1", "BRAINPOOLP320R1",
            "BRAINPOOLP320T1", "BRAINPOOLP384R1", "BRAINPOOLP384T1", "BRAINPOOLP512R1", "BRAINPOOLP512T1", "CURVE25519", "CURVE448" };

        /// <summary>
        /// Parallel to fah, 91 entries each. The numbers are not consecutive, and the short names
        /// at the end reuse earlier ones: "rsa" shares 0 with rsaEncryption, while "ecdsa" and "ec"
        /// share 18 with ecdsa-with-SHA256.
        /// </summary>
        public static readonly int[] fag = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19,
            20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 58, 59,
            60, 61, 62, 63, 64, 65, 66, 67, 68, 69, 70, 71, 72, 73, 74, 75, 76, 77, 78, 79, 80, 81, 82, 83, 84, 85, 86, 87,
            88, 89, 90, 91, 92, 93, 96, 97, 98, 99, 100, 101, 0, 18, 18 };
        public static readonly String[] fah = new String[] { "rsaEncryption", "md2withRSAEncryption", "md5withRSAEncryption", "sha1withRSAEncryption",
            "id-dsa", "id-dsa-with-sha1", "dhpublicnumber", "sha224WithRSAEncryption", "sha256WithRSAEncryption", "sha384WithRSAEncryption",
            "sha512WithRSAEncryption", "id-RSASSA-PSS", "id-RSAES-OAEP", "ripemd160withRSA", "elGamal", "ecdsa-with-SHA1",
            "ecdsa-recommended", "ecdsa-with-SHA224", "ecdsa-with-SHA256", "ecdsa-with-SHA384", "ecdsa-with-SHA512",
            "id-ecPublicKey", "ecdsa-specified", "id-GostR3410-94", "id-GostR3410-2001", "id-GostR3411-94-with-GostR3410-94",
            "id-GostR3411-94-with-GostR3410-2001", "ecdsa-plain-SHA1", "ecdsa-plain-SHA224", "ecdsa-plain-SHA256",
            "ecdsa-plain-SHA384", "ecdsa-plain-SHA512", "ecdsa-plain-RIPEMD160", "whirlpoolWithRSAEncryption",
            "id-dsa-with-sha224", "id-dsa-with-sha256", "id-rsassa-pkcs1-v1_5-with-sha3-224", "id-rsassa-pkcs1-v1_5-with-sha3-256", "id-rsassa-pkcs1-v1_5-with-sha3-384",
            "id-rsassa-pkcs1-v1_5-with-sha3-512", "id-ecdsa-with-sha3-224", "id-ecdsa-with-sha3-256", "id-ecdsa-with-sha3-384",
            "id-ecdsa-with-sha3-512", "id-ecdsa-plain-with-sha3-224", "id-ecdsa-plain-with-sha3-256", "id-ecdsa-plain-with-sha3-384",
            "id-ecdsa-plain-with-sha3-512", "id-dsa-with-sha3-224", "id-dsa-with-sha3-256", "id-rsassa-pkcs1-v1_5-with-blake2s128",
            "id-rsassa-pkcs1-v1_5-with-blake2s160", "id-rsassa-pkcs1-v1_5-with-blake2s224", "id-rsassa-pkcs1-v1_5-with-blake2s256", "id-rsassa-pkcs1-v1_5-with-blake2b160",
            "id-rsassa-pkcs1-v1_5-with-blake2b256", "id-rsassa-pkcs1-v1_5-with-blake2b384", "id-rsassa-pkcs1-v1_5-with-blake2b512", "id-ecdsa-with-blake2s128",
            "id-ecdsa-with-blake2s160", "id-ecdsa-with-blake2s224", "id-ecdsa-with-blake2s256", "id-ecdsa-with-blake2b160",
            "id-ecdsa-with-blake2b256", "id-ecdsa-with-blake2b384", "id-ecdsa-with-blake2b512", "id-ecdsa-plain-with-blake2s128",
            "id-ecdsa-plain-with-blake2s160", "id-ecdsa-plain-with-blake2s224", "id-ecdsa-plain-with-blake2s256", "id-ecdsa-plain-with-blake2b160",
            "id-ecdsa-plain-with-blake2b256", "id-ecdsa-plain-with-blake2b384", "id-ecdsa-plain-with-blake2b512", "id-dsa-with-blake2s224",
            "id-dsa-with-blake2s256", "id-Ed25519", "id-Ed448", "id-Ed25519ph", "id-Ed448ph", "id-EdDSA",
            "id-EdDSA-sig", "id-ml-dsa-44", "id-ml-dsa-65", "id-ml-dsa-87", "id-hash-ml-dsa-44-with-sha512",
            "id-hash-ml-dsa-65-with-sha512", "id-hash-ml-dsa-87-with-sha512", "rsa", "ecdsa", "ec" };

    }
    internal sealed class JfP
    {
        public static Jfd L = null;
    }

    public class JfN
    {
        public String L;
        public String J;
        public String S;
        public byte[] b;
    }
}
