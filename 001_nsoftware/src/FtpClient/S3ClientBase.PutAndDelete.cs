/*
 * Builds S3 requests for bucket versioning, single-request puts and multipart uploads on shared
 * client state. _OSH holds the upload ID, _kef the next part number and _2di the bytes sent so
 * far. UploadObjectAsync starts an upload when _OSH is empty, sends any remaining data and
 * completes it; UpdateHashAsync sends one part and advances both counters; DeleteAsync clears that
 * state and aborts the upload. Every request method except DeleteAsync calls ResetState in a
 * finally block, so the state is cleared even when a request fails.
 */
namespace FtpClient{
    using System;
    using System.Threading.Tasks;

    internal abstract partial class S3ClientBase<T0, T1, T2> : ClientBase where T0 : ClientSettings where T1 : IObjectReference where T2 : IPartInfo {

        // Turns versioning of the bucket on or off.
        internal async Task PutVersioningAsync ( bool enabled ) {
            _vFI();
            _meA(_Nwc);
            _ynd();

            BodyBuilder url = new BodyBuilder();
            BodyBuilder body = new BodyBuilder();
            _7TC(endpointDomain._B2i(), "", false, url);

            _hKc(_JeF, "");

            // S3 has no disabled versioning status, so false maps to Suspended.
            body._Sef("<VersioningConfiguration xmlns=\"http://s3.amazonaws.com/doc/2006-03-01/\"><Status>%s</Status></VersioningConfiguration>", new object[]{ enabled ? "Enabled" : "Suspended" });
            await _s5g(url._B2i(), 5, body._B2i());
        }


        // Uploads an object in parts: starts the upload if needed, sends the data and completes it.
        internal async Task UploadObjectAsync ( string key ,long partSize ) {
            BodyBuilder buffer = new BodyBuilder();
            bool partWritten = false;

            try {
                disposed = true;
                _UWd();

                // An empty ID starts a new upload at part 1; an existing one continues with the
                // current part number and byte count.
                if (_OSH._hrb() <= 0) {
                    _OSH._ucc(await _8td(key));
                    _kef = 1;
                }

                // Data is sent only while fewer bytes than partSize have gone out: with 10 MB sent
                // and partSize 25 MB it is sent, but with 25 MB sent the upload goes straight to
                // completion.
                if (_2di < partSize) {
                    if ((partSize > 0L || _YHg != null) && (_9Vg() || _nBf())) {
                        _nQA(buffer);
                        await _Dsb(buffer._B2i(), true, _Ere, _YHg);
                        partWritten = true;
                        // partSize becomes the buffered length, so the next call sends the size
                        // actually read.
                        partSize = _rNF(buffer._B2i());
                    }

                    _Ai._ucc(key);
                    await _rCf(partSize, _Ere, buffer._B2i());
                }

                await _EbA(key, _OSH._B2i());
                // Clearing the counters and ID after completion makes the next call start a fresh
                // upload.
                _2di = 0L;
                _kef = 0;
                _OSH._V3h();
            }
            finally {
                disposed = false;
                _Ai._V3h();
                if (partWritten) {
                    // The buffer is passed to _eUF only when _Dsb filled it.
                    _eUF(buffer._B2i());
                }
                ResetState();
            }
        }


        // Uploads an object in a single request.
        internal async Task PutObjectAsync ( bool includeMd5 ,string key ,int length ) {
            _NRi();
            BodyBuilder buffer = new BodyBuilder();
            bool bodyRead = false;

            // The size comes from _axE and is replaced by the buffered length whenever the body is
            // buffered.
            long size = _axE(_Ere);
            if ((size > 0L || _YHg != null) && (_9Vg() || _nBf())) {
                _nQA(buffer);
                await _Dsb(buffer._B2i(), true, _Ere, _YHg);
                bodyRead = true;
                size = _rNF(buffer._B2i());
            }

            try {
                _H4A(size);

                if (includeMd5) {
                    BodyBuilder md5 = new BodyBuilder();
                    _cfd("md5", buffer._B2i(), null, true, md5);
                    _Nri("Content-MD5", md5._B2i());
                }
                // A SHA-256 hash goes into contentHash on every call, while Content-MD5 is added
                // only on request.
                _cfd("sha256", buffer._B2i(), null, false, contentHash);

                if (await _RI(buffer._B2i())) {
                    await WriteChunkAsync(key, length, _Ere._bnF(), _Ere._E4A(), true);
                }
                else {
                    await _s5g(key, length, "");
                }
            }
            finally {
                _NbG();
                if (bodyRead) {
                    _eUF(buffer._B2i());
                }
                disposed = false;
                ResetState();
            }
        }


        // Cancels a started multipart upload.
        internal async Task DeleteAsync ( string key ) {
            BodyBuilder uploadId = new BodyBuilder();

            try {
                // The ID is copied before the shared state is cleared, so the abort request still
                // has it and the state stays cleared even if that request fails.
                if (_OSH._hrb() > 0) {
                    uploadId._zIE(_OSH);
                    _OSH._V3h();
                    _kef = 0;
                    _2di = 0L;
                    _vzh._Sy();

                    await _eWe(key, uploadId._B2i());
                }
            }
            catch (OAuthException) {
            }
        }


        // Sends one part of a multipart upload and records its ETag.
        internal async Task UpdateHashAsync ( DigestContext part ) {
            try {
                BodyBuilder url = new BodyBuilder();
                _WDg(endpointDomain._B2i(), _Ai._B2i(), url);

                _MOh(_HAg, _kef);
                _hKc(UploadIdParamName, _OSH._B2i());

                if (_I6g) {
                    BodyBuilder md5 = new BodyBuilder();
                    _cfd("md5", "", part, true, md5);
                    _Nri("Content-MD5", md5._B2i());
                }
                _cfd("sha256", "", part, false, contentHash);

                await WriteChunkAsync(url._B2i(), 5, part._zOC(), part._E4A(), true);

                // The entry is the part number, a semicolon and the ETag response header after
                // _wEH with the quote character; only two addressing styles add it to _vzh.
                _P7 = string.Concat(_kef.ToString(), ";", StringUtil._wEH(_gaD("ETag"), new char[]{ '"' }));
                if (addressingStyle == _59b || addressingStyle == _Nwc) {
                    _vzh._0cH(_P7);
                }

                // The counters advance only after the write succeeds, so a failed part keeps its
                // number for the next attempt.
                _2di = _2di + part._E4A();
                _kef = _kef + 1;
            }
            finally {
                ResetState();
            }
        }
    }
}
