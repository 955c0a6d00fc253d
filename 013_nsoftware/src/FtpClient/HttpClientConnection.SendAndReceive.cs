/*
 * Sends a request through the object held in cvp, streams any request body, and then reads the
 * response. SendRequestAsync joins the header name/value pairs returned by cvp.P into text, sends
 * the headers, and sends body parts in a fixed order. It then pumps xI until cts reaches 4.
 * UploadStreamAsync and UploadBytesAsync copy a StreamAdapter in buffered blocks through two
 * different write paths. ReceiveResponseAsync steps the shared state in cts through status-line
 * parsing and draining, checks ctt for incomplete data, and calls JO(1) when cun is empty.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace FtpClient
{
    /// <summary>
    /// Represents an Http service.
    /// </summary>
    internal partial class HttpClientConnection : FileAttachable
    {
        #region Private Methods
        /// <summary>
        /// Failures anywhere in the first try block call cvp.o() and are rethrown wrapped in
        /// EngineException. After that, the stream-closing steps run, and the finally block
        /// balances the JU(0) call made earlier.
        /// </summary>
        internal async Task SendRequestAsync(string Path, bool IncludeBodyLength)
        {
            cwh.Clear();
            cvz.F();
            if (!ax())  //this is the first request.
            {
                M(Path);
            }
            else
            {
                tE("Already Connected. Sending Request: " + Path + " (HTTP " + cuy + ") to " + HE());
            }

            // A non-empty uo replaces the caller's Path for every later use in this method,
            // including cvp.P and Kt.
            if (uo.Length > 0) Path = uo;

            // When DQ() is true, error 166 is raised before cvp.V() or any header work runs.
            if (DQ())
            {
                throw new EngineException(166, "Plaintext URLs are not supported over HTTP/3.");
            }
            if (!ax())
            {
                await cvp.V();
                VV("Remote Host IP: " + cvp.i(), "Info");
            }

            bool hasBody = false;
            long streamId = -1L;
            try
            {
                long bodyLength = 0;
                // A body length is computed only when IncludeBodyLength and C() both hold. It is
                // the sum of r() and the length of cvt; for example, r() returning 1000 with 24
                // bytes in cvt gives 1024. Otherwise it stays 0.
                if (IncludeBodyLength && C())
                {
                    bodyLength = ((FileAttachable)this).r() + cvt.Length;
                }

                // cwj chooses whether cug or cui is passed as the third argument.
                ObjectList requestHeaders = await cvp.P(u, Path, cwj ? cug : cui);
                streamId = cvp.g();
                byte[] responseBody = await Kt(Path);
                cvw = responseBody;
                responseBody = null;
                string headerText = "";

                for (int headerIndex = 0; headerIndex < requestHeaders.Count; headerIndex += 2)
                {
                    headerText = string.Concat(new string[]
                    {
                        headerText,
                        (string)requestHeaders[headerIndex],
                        ": ",
                        (string)requestHeaders[headerIndex + 1],
                        "\r\n"
                    });
                }
                cvw = aln.X(headerText);

                VV("Sending Headers", "Info");
                // At a cwp level of 3 or higher, the header text is passed through KC before it is
                // logged. The text is then dropped once the request is sent.
                if (cwp >= 3)
                {
                    headerText = KC(headerText);
                    VV(headerText, "RequestHeaders");
                }
                // A body exists when bodyLength is positive, or when cua is set and dsj is
                // present, even if the length is 0. cvp.X receives !hasBody, which is true only
                // for a request with no body.
                hasBody = (bodyLength > 0L || (cua && dsj != null));
                await cvp.X(streamId, requestHeaders, !hasBody);
                if (hasBody)
                {
                    Vc("Upload Size: " + bodyLength.ToString(), "Info");
                    // The upload size goes into dsq[0].S and dsp is reset to 0 before any body
                    // bytes are written.
                    dsq[0].S = bodyLength;
                    dsp = 0L;
                    // JU(0) runs here for a body when cun is empty or cud is set. For a request
                    // without a body, it runs only when cud is set.
                    if (cun.Length == 0 || cud)
                    {
                        JU(0);
                    }

                    // cvt is written first, then dsj or dsk. This is the same order in which
                    // bodyLength added them.
                    if (cvt.Length > 0)
                    {
                        Vc("Preparing PostData", "Info");
                        await cvp.A(streamId, new ByteArraySource(cvt), true);
                    }

                    // dsj takes priority over dsk. When axo is true, dsj is cleared after the
                    // send, so a later request will not pick it up again.
                    if (dsj != null)
                    {
                        await cvp.A(streamId, dsj, axo);
                        if (axo) dsj = null;
                    }
                    else if (dsk != null && dsk.Length > 0)
                    {
                        // An IOException while sending dsk becomes error 151 with an AttachedFile
                        // message. Other exceptions fall to the outer catch.
                        try
                        {
                            await cvp.A(streamId, new UploadStream(new ByteArrayStream(dsk)), true);
                        }
                        catch (IOException ioError)
                        {
                            EngineException httpsException = new EngineException(ioError, 151, "Cannot open AttachedFile: " + EngineException.j(ioError));
                            throw httpsException;
                        }
                    }

                }
                else
                {
                    if (cud) JU(0);
                }
                Vc("Request Sent", "Info");

                // The response side is driven here. xv(true) is called, then xI repeats until cts
                // is 4 or ax() is false.
                await xv(true);
                while (ax() && cts != 4)
                {
                    await xI();
                }
                requestHeaders = null;
                headerText = null;
            }
            catch (Exception failure)
            {
                cvp.o();
                throw new EngineException(failure);
            }

            try
            {
                // cvp.T runs only when cvp.g() produced a non-negative stream id. cvp.j() runs
                // only when ctx is false.
                if (streamId >= 0L) await cvp.T(streamId);

                if (!ctx) await cvp.j();

                K();
            }
            finally
            {
                // && binds tighter than ||, so the condition reads (hasBody && cun is empty) ||
                // cud. This matches exactly the cases in which JU(0) ran above.
                if (hasBody && cun.Length == 0 || cud) JO(0);
            }
        }

        /// <summary>
        /// With cua set, each block is written through S and framed: first the text
        /// ByteSlicer.cA(bytesRead) plus CRLF, then after the block ILicenseGate.Q through H. The
        /// buffer holds cwl bytes when cua is set and cwl is positive; otherwise it holds 8192.
        /// </summary>
        internal async Task UploadStreamAsync(StreamAdapter Body, string FileName, bool CloseStream)
        {
            try
            {
                try
                {
                    byte[] buffer;
                    int bytesRead;
                    bytesRead = 0;
                    buffer = null;
                    if (cua && cwl > 0)
                    {
                        buffer = new byte[cwl];
                    }
                    else
                    {
                        buffer = new byte[8192];
                    }

                    Vc("Sending Body", "Info");
                    // The loop ends as soon as Body.i returns 0 or less. A zero-length Body
                    // therefore writes nothing after the "Sending Body" log.
                    while ((bytesRead = await Body.i(buffer, 0, buffer.Length)) > 0)
                    {
                        if (cua)
                        {
                            if (cwp >= 3)
                            {
                                VV(ByteSlicer.cA(bytesRead) + "\r\n", "RequestBody");
                            }
                            await ((FileAttachable)this).X(ByteSlicer.cA(bytesRead) + "\r\n", 1);
                        }
                        if (cwp >= 3)
                        {
                            VV(ByteSlicer.cc(buffer, 0, bytesRead), "RequestBody");
                        }
                        await ((DataTransferBase)this).S(buffer, 0, bytesRead, 2);
                        if (cua)
                        {
                            if (cwp >= 3)
                            {
                                VV("\r\n", "RequestBody");
                            }
                            await H(ILicenseGate.Q, 1);
                        }
                    }
                    buffer = null;
                }
                catch (Exception failure)
                {
                    // Any failure, including read errors from Body, is rethrown as error 151
                    // naming FileName.
                    string errorMessage = "Cannot upload " + FileName + ": " + EngineException.j(failure);
                    throw new EngineException(failure, 151, errorMessage);
                }
            }
            finally
            {
                // Closing happens even on failure. An IOException from bt() is swallowed so it
                // cannot replace the exception already propagating.
                if (CloseStream)
                {
                    try
                    {
                        Body.bt();
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Shares the read loop of UploadStreamAsync, but the buffer size comes from cvo.X() and
        /// every block is written unframed through cvo.W.
        /// </summary>
        internal async Task UploadBytesAsync(StreamAdapter Content, string Name, bool Dispose2)
        {
            try
            {
                try
                {
                    byte[] chunk;
                    int chunkSize;

                    Vc("Sending Body", "Info");

                    chunkSize = 0;
                    chunk = null;
                    chunk = new byte[cvo.X()];
                    while ((chunkSize = await Content.i(chunk, 0, chunk.Length)) > 0)
                    {
                        if (cwp >= 3)
                        {
                            VV(ByteSlicer.cr(ByteSlicer.F(8, chunk, 0, chunkSize, true)), "RequestBody");
                        }
                        await cvo.W(chunk, 0, chunkSize, false);
                    }
                    chunk = null;
                }
                catch (Exception failure)
                {
                    string errorMessage = "Cannot upload " + Name + ": " + EngineException.j(failure);
                    throw new EngineException(failure, 151, errorMessage);
                }
            }
            finally
            {
                if (Dispose2)
                {
                    try
                    {
                        Content.bt();
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// aws.af(true) here is paired with aws.af(false) in the finally block.
        /// </summary>
        internal async Task ReceiveResponseAsync(Exception Error = null)
        {
            try
            {
                aws.af(true);
                cts = 0;
                await B(true, 0L);

                // Each status line is parsed while cts stays 0. After a successful parse, cts is
                // set to 1 and pumped, so if pumping returns cts to 0, another status line is
                // read.
                while (ax() && cts == 0)
                {
                    Vc("Response Received", "Info");
                    string statusLine = await u(0, DV());
                    cux = statusLine;
                    statusLine = null;

                    Exception caughtError = null;
                    bool parseFailed = false;
                    try
                    {
                        // A status code that int.Parse cannot read after trimming lands in the
                        // catch block and takes the protocol-error path below.
                        string statusCode = KY(cux);
                        string reasonPhrase = KV(cux);
                        c(iU(), int.Parse(statusCode.Trim()), reasonPhrase);
                        Vc("Status Line: " + cux, "Info");
                        statusCode = null;
                        reasonPhrase = null;
                    }
                    catch (Exception ex)
                    {
                        caughtError = ex;
                        parseFailed = true;
                    }

                    // On a parse failure, cts becomes 2 and the raw line plus CRLF is re-encoded
                    // and passed to s. The remaining data is pumped while cts stays 2, and then
                    // error 163 is raised quoting azj.
                    if (parseFailed)
                    {
                        Exception parseError = caughtError;
                        cts = 2;
                        ctu = 1;
                        sa(false);
                        await s(ByteSlicer.cB(cux + "\r\n", DV()), false);
                        jB(ILicenseGate.D);
                        await xv(true);
                        while (ax() && cts == 2)
                        {
                            await xI();
                        }
                        throw new EngineException(163, "Http protocol error. Cannot parse response code in \"" + azj + "\".");
                    }

                    caughtError = null;
                    cux = azj;
                    cvz.F();
                    cwh.Clear();
                    cts = 1;
                    await xv(true);
                    while (ax() && cts == 1)
                    {
                        await xI();
                    }
                }

                // A stored alo is thrown only when the caller passed no Error.
                if (Error == null && alo != null)
                {
                    throw alo;
                }

                // Pumping continues until cts is 3, or until cts is 2 while ctr is 3. These are
                // the two states accepted as complete below.
                while (ax())
                {
                    if (cts == 3 || (ctr == 3 && cts == 2))
                    {
                        break;
                    }
                    await xI();
                }

                // When neither complete state was reached, a ctt of 2 or 3 raises error 164. A ctt
                // of 1 with b still positive raises error 165.
                if (cts != 3 && (ctr != 3 || cts != 2))
                {
                    if (ctt == 3 || ctt == 2)
                    {
                        throw new EngineException(164, "Connection was closed before all chunked data was received. Chunked data is incomplete.");
                    }
                    if (ctt == 1 && b > 0L)
                    {
                        throw new EngineException(165, "Connection was closed before all data was received. Http response data is incomplete.");
                    }
                }

                Vc("Transfer Complete", "Info");
                tE("Response: " + cux + ", " + ctv.ToString() + " Bytes Transferred");
                // The caller's Error is rethrown, wrapped, only when ByteSlicer.qm accepts the
                // final status line in cux.
                if (Error != null && ByteSlicer.qm(cux))
                {
                    throw new EngineException(Error);
                }
                K();
            }
            finally
            {
                await xv(false);
                aws.af(false);
                // httpCode stays -1 when cux cannot be parsed, so the 401/407 check below is
                // skipped.
                int httpCode = -1;
                try
                {
                    httpCode = int.Parse(KY(cux).Trim());
                }
                catch (Exception)
                {
                }
                if ((httpCode == 401 || httpCode == 407) && cun.Length == 0)
                {
                    JO(1);
                }
            }

            // This is reached only when no exception left the try block, and it runs for every
            // status code.
            if (cun.Length == 0)
            {
                JO(1);
            }
        }
        #endregion
    }
}
