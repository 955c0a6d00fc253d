/*
 * Runs object-level requests for an S3-style storage client: downloading an object, checking
 * whether the endpoint resource exists, reading its object-lock setting, completing a multipart
 * upload, and composing several objects into one. Each method starts with _vFI(), builds a
 * resource path in a BodyBuilder from endpointDomain, sets request headers, and then sends the
 * request. Most requests go through _s5g with a numeric selector, and their outcomes are read back
 * from the shared XML reader _fCh. Instance state such as requestHeaders, addressingStyle and the
 * disposed flag is shared across these calls.
 */
using System.Threading.Tasks;
namespace FtpClient
{
    using System.Text.RegularExpressions;

    internal abstract partial class S3ClientBase<T0, T1, T2> : ClientBase where T0 : ClientSettings where T1 : IObjectReference where T2 : IPartInfo
    {
        /// <summary>
        /// Prepares headers and the query string, then sends a GET. The response body is handed on
        /// through _2QD, and the status is read in the loop below.
        /// </summary>
        protected virtual async System.Threading.Tasks.Task GetObjectAsync(string objectName)
        {
            _vFI();
            _X4i(objectName, "ObjectName must be specified when calling this method", true);
            BodyBuilder resource = new BodyBuilder();
            _WDg(endpointDomain._B2i(), objectName, resource);
            _HkI(true);
            _umB.Clear();
            _YKD.Clear();
            // The Range header is added only when _iyg is empty and _2di is positive. For example,
            // _2di = 500 gives "bytes=500-", an open-ended range from offset 500.
            if (_iyg._hrb() == 0 && _2di > 0)
            {
                BodyBuilder rangeValue = new BodyBuilder();
                rangeValue._ucc("bytes=");
                rangeValue._Tvd(_2di);
                rangeValue._WbD('-');
                _Nri("Range", rangeValue._B2i());
            }
            if (_LoC._hrb() > 0)
            {
                // A value of "*", or one that already starts or ends with a double quote, is sent
                // unchanged. Any other value is wrapped in double quotes before it becomes the
                // If-Match header.
                if (!_LoC._hkG("*") && !(_LoC._HnC("\"") || _LoC._mNc("\""))) _LoC._ucc("\"" + _LoC._B2i() + "\"");
                _Nri("If-Match", _LoC._B2i());
            }
            BaseSetRegion(_iyg._B2i());
            _ENg(true);
            BodyBuilder queryString = new BodyBuilder();
            ParseQueryString(resource._B2i(), queryString);
            ComputeContentHash(Defaults._fJg, 0);
            await FinalizeRequestAsync();
            ExecuteRequest(1, queryString._B2i());
            BuildHeaderBlock();
            _5UE(queryString._B2i());
            _Es(Defaults._fJg, 0, 0);
            await _WiE("GET");
            if (!_QjC())
            {
                await _AGD();
            }
            string response = await _48c("GET");
            _4kF(response, "Info");
            await _2QD(_4sf._eJE(response), 1);
            await _wrh(true, 0);
            // Setting _xdf to 1 after a successful status stops this loop.
            while(_QjC() && _xdf == 0)
            {
                string status = await _xfe(0, _1ZE());
                _NEA = status;
                // A status whose _K6f form does not begin with "2" is treated as a failure. It
                // raises OAuthException 151 carrying the raw status text.
                if (!_K6f(_NEA).StartsWith("2", System.StringComparison.Ordinal))
                {
                    throw new OAuthException(151, _NEA);
                }
                _xdf = 1;
                await _oIG(true);
            }
        }

        /// <summary>
        /// Returns false only when the failed request reports status 404. Any other OAuthException
        /// is thrown again.
        /// </summary>
        protected virtual async System.Threading.Tasks.Task<bool> ExistsAsync()
        {
            _vFI();
            BodyBuilder resource = new BodyBuilder();
            _7TC(endpointDomain._B2i(), "", false, resource);
            try
            {
                await _s5g(resource._B2i(), 3, "");
                return true;
            }
            catch (OAuthException ex)
            {
                if (_KUf(_K6f(_4Te())) == 404)
                {
                    return false;
                }
                else throw ex;
            }
        }

        protected virtual async System.Threading.Tasks.Task<bool> GetBoolResultAsync()
        {
            return await _7ub();
        }

        protected virtual async System.Threading.Tasks.Task<bool> GetObjectLockEnabledAsync()
        {
            BodyBuilder resource = default(BodyBuilder);
            _vFI();
            resource = new BodyBuilder();
            // The "object-lock" header is added for this request only and is removed by _2ag
            // afterwards. An OAuthException from the request is ignored, so the response body is
            // still parsed.
            _0Bi(requestHeaders, "object-lock", "", false);
            _7TC(endpointDomain._B2i(), "", false, resource);
            try
            {
                await _s5g(resource._B2i(), 1, "");
            }
            catch(OAuthException)
            {}
            _2ag(requestHeaders, "object-lock");
            BodyBuilder responseBody = new BodyBuilder();
            _FLd(responseBody);
            await _An(responseBody);
            // Returns true only when ObjectLockEnabled exists and equals "Enabled", ignoring case.
            // A missing element gives false.
            if (await _fCh._fah("/ObjectLockConfiguration/ObjectLockEnabled"))
            {
                _fCh._5gF("/ObjectLockConfiguration/ObjectLockEnabled");
                return StringUtil.EqualsIgnoreCase(_fCh._z9G(), "Enabled");
            }
            else return false;
        }

        protected virtual async System.Threading.Tasks.Task CompleteMultipartUploadAsync(string objectName, string uploadId)
        {
            _vFI();
            _wJh(objectName, "ObjectName must be specified when calling this method.");
            _wJh(uploadId, "UploadId must be specified when calling this method.");
            try
            {
                // The disposed flag stays true for the whole operation. The finally block resets
                // it, clears _vzh and calls ResetState, even when the request fails.
                disposed = true;
                _UWd();
                BodyBuilder requestBody = new BodyBuilder();
                requestBody._ucc("<CompleteMultipartUpload>");
                // Entries in _vzh are split on ";" and must yield exactly two fields, part number
                // then ETag. For example, "3;abc" becomes PartNumber 3 with ETag abc. Entries that
                // split differently are skipped.
                if (_vzh._31c() > 0)
                {
                    int i;
                    string[] parts;
                    for (i = 0; i < _vzh._31c(); i++)
                    {
                        parts = StringUtil._XEG(_vzh._pBF(i), ";");
                        if (parts.Length == 2) requestBody._d2d("<Part><PartNumber>%s</PartNumber><ETag>%s</ETag></Part>", new object[] { parts[0], parts[1] });
                    }
                } else
                {
                    // With no stored entries, the parts are listed from the server instead. _e4b
                    // is cleared first and _sWf is called repeatedly until _e4b comes back empty,
                    // which gathers every page into partList.
                    FtpLogging.ObjectList partList = new FtpLogging.ObjectList();
                    _e4b._V3h();
                    do
                    {
                        await _sWf(objectName, uploadId, -1, false, partList, _e4b);
                    }
                    while (_e4b._hrb() > 0);
                    int k;
                    for (k = 0; k < partList.Count; k++)
                    {
                        T2 part = (T2)(partList[k]);
                        requestBody._d2d("<Part><PartNumber>%d</PartNumber><ETag>%s</ETag></Part>", new object[] { part._NvF(), part._ZEB() });
                    }
                    partList = null;
                }
                requestBody._Xud("</CompleteMultipartUpload>");
                BodyBuilder resource = new BodyBuilder();
                _WDg(endpointDomain._B2i(), objectName, resource);
                _hKc(UploadIdParamName, uploadId);
                // The _ixH header is set to "*" only when _z3d is false and addressingStyle is 0.
                if (_z3d == false && addressingStyle == 0) _Nri(_ixH, "*");
                await _s5g(resource._B2i(), 2, requestBody._B2i());
                await CloseStreamAsync();
                // The resulting ETag is read from the response XML and written into _EoF.
                _fCh._5gF("/CompleteMultipartUploadResult/ETag");
                _EoF._ucc(_fCh._z9G());
            }
            finally
            {
                _vzh._Sy();
                disposed = false;
                ResetState();
            }
        }

        protected virtual async System.Threading.Tasks.Task ComposeObjectsAsync(string destinationName)
        {
            // Any addressingStyle other than 2 or 3 is passed to _meA before the request is built.
            if (addressingStyle != 2 && addressingStyle != 3) _meA(addressingStyle);
            _vFI();
            // An empty source list fails with _mKh before any request is sent.
            if (_tZg().Count == 0)
            {
                throw new OAuthException(_mKh, "You must supply the names of the Objects to compose together when calling this method.");
            }
            BodyBuilder resource = new BodyBuilder();
            BodyBuilder requestBody = new XmlRequestBuilder();
            _WDg(endpointDomain._B2i(), destinationName, resource);
            _hKc("compose", "");
            if (addressingStyle == 2)
            {
                // Style 2 adds the _4Ef header "REPLACE" only when names is non-empty, and it may
                // also call _MID and _IHD.
                if (names.Count > 0) _Nri(_4Ef, "REPLACE");
                if (_Sdg) _MID();
                _IHD();
            }
            requestBody._ucc("<ComposeRequest>");
            int i;
            for (i = 0; i < _tZg().Count; i++)
            {
                T1 source = (T1)(_tZg()[i]);
                // Style 2 names each source in a Name element, while every other style uses a Key
                // element.
                if (addressingStyle == 2)
                {
                    requestBody._d2d("<Component><Name>%s</Name></Component>", new object[] { source._and() });
                }
                else
                {
                    requestBody._d2d("<Component><Key>%s</Key></Component>", new object[] { source._and() });
                }
            }
            requestBody._Xud("</ComposeRequest>");
            await _s5g(resource._B2i(), 5, requestBody._B2i());
        }
    }
}
