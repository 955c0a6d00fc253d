/*
 * Implements the bucket and object operations of a generic S3-style client: creating and deleting
 * buckets and objects, batch deletes, bucket access and policy, bucket location lookup, and
 * presigned GET URLs. Each public method follows the same pattern. It runs shared checks, builds a
 * request URL in a BodyBuilder from endpointDomain and an optional object name, and sets headers
 * or query parameters. Several of these choices depend on addressingStyle. It then hands the URL,
 * a numeric request code and a body to a shared send routine. Results are read back through the
 * shared `_e4b` buffer or response parsers.
 */
using System;
using System.Threading.Tasks;

namespace FtpClient
{
   internal abstract partial class S3ClientBase<T0, T1, T2> : ClientBase
      where T0 : ClientSettings
      where T1 : IObjectReference
      where T2 : IPartInfo
   {
      /// <summary>
      /// Creates the bucket. The request body is filled only in the branch that matches
      /// addressingStyle and the current region and endpoint state. Otherwise it stays empty.
      /// </summary>
      public async Task PutBucketAsync()
      {
         _vFI();
         _hHE();
         BodyBuilder url = new BodyBuilder();
         BodyBuilder body = new BodyBuilder();
         _7TC(endpointDomain._B2i(), "", false, url);
         if (addressingStyle != _59b) { _MID(); }
         if (addressingStyle == 7)
         {
            // This branch combines the region with `_8We` when `_8We` is not empty. It does
            // nothing in that case when `_8We` is empty.
            if (_8We._hrb() > 0)
            {
               _e4b._ucc(region._B2i());
               int index = _e4b._ZXG('.');
               if (index >= 0) { _e4b._TNe(index + 1); }
               _e4b._WbD('-');
               _e4b._Xud(_8We._B2i());
               body._Sef(_eaI, new object[] { _e4b._B2i() });
            }
         }
         else if (addressingStyle != 1 && region._hrb() > 0 && ! region._hkG(_yyG()))
         {
            body._Sef(_eaI, new object[] { region._B2i() });
         }
         else if (_lbb())
         {
            body._Sef(_yMc, new object[] { _OzE(endpointDomain) });
         }
         await _s5g(url._B2i(), 5, body._B2i());
      }

      public async Task CreateObjectAsync(string ObjectName)
      {
         _vFI(); _X4i(ObjectName, "ObjectName must be specified when calling this method", true);
         // When `_Aid` is not -1, an upload whose computed size is larger than `_Aid` goes through
         // `_YSG` instead. The early return then skips the single request below.
         if (_Aid != -1L)
         {
            _NRi();
            long size = _axE(_Ere);
            if (size > _Aid)
            {
               await _YSG(ObjectName, size);
               return;
            }
         }
         BodyBuilder url = new BodyBuilder(); _WDg(endpointDomain._B2i(), ObjectName, url); BaseSetHost(_dUb._B2i());
         _IHD();
         if (_Sdg && addressingStyle != 4 && addressingStyle != _59b) { _MID(); }
         if (_8We._hrb() > 0 && addressingStyle != 7) { _Nri(_Nub, _8We._B2i()); }
         if (! _z3d && addressingStyle == 0) { _Nri(_ixH, "*"); }
         await _0rf(url._B2i(), 5, _I6g);
         // The ETag header of the response is stored in `_EoF` after the upload succeeds.
         _EoF._ucc(_gaD("ETag"));
      }

      public async Task DeleteBucketAsync()
      {
         _vFI(); _hHE();
         BodyBuilder url = new BodyBuilder(); _7TC(endpointDomain._B2i(), "", false, url);
         // The force_delete parameter is sent only for addressingStyle 3 when `_23i` is set.
         if (addressingStyle == 3 && _23i) { _hKc("force_delete", "true"); }
         await _s5g(url._B2i(), 6, "");
      }

      public async Task DeleteObjectAsync(string ObjectName)
      {
         _vFI(); _X4i(ObjectName, "ObjectName must be specified when calling this method", true);
         BodyBuilder url = new BodyBuilder(); _WDg(endpointDomain._B2i(), ObjectName, url);
         // Adds the version parameter, using the name given by GetVersionParamName, with the value
         // from `_rtC`.
         _ZRD(GetVersionParamName(), _rtC._B2i());
         await _s5g(url._B2i(), 6, "");
      }

      public async Task DeleteObjectsAsync(string[] Keys)
      {
         _vFI();
         // The request is capped at 1000 keys. For example, 1000 keys are sent, while 1001 throw
         // error 202 before any request is built.
         if (Keys.Length > 1000) { throw new OAuthException(202, "The number of objects to be deleted cannot exceed 1000"); }
         try
         {
            _0Bi(requestHeaders, "delete", "", false);
            BodyBuilder RequestBody = new BodyBuilder(); _WDg(endpointDomain._B2i(), "", RequestBody);
            _Tyg(_3aI, _GHE._B2i());
            BaseSetHost(_dUb._B2i());
            _aWc();
            // Builds a Delete document with one Object/Key element per key, followed by Quiet set
            // to true.
            await _D7G._TuG("Delete", "");
            for (int Index = 0; Index < Keys.Length; Index++)
            {
               await _D7G._TuG("Object", "");
               await _D7G._5AH("Key", "", Keys[Index]);
               await _D7G._8Nf();
            }
            await _D7G._5AH("Quiet", "", "true");
            await _D7G._8Nf();
            await _D7G._yYf();
            _4kF(string.Concat("DeleteObjects request data: ", _D7G._wmd()), "RequestBody");
            DigestContext digest = new DigestContext(); digest._Rm(_D7G._wmd());
            // The body digest goes into a header. It uses SHA-256 when Defaults._OaD is set, and
            // otherwise MD5 in Content-MD5.
            if (Defaults._OaD) { _cfd("sha256", "", digest, true, _e4b); _Nri(_MVi, _e4b._B2i()); }
            else { _cfd("md5", "", digest, true, _e4b); _Nri("Content-MD5", _e4b._B2i()); }
            await _s5g(RequestBody._B2i(), 2, _D7G._wmd());
         }
         finally
         {
            // Undoes the "delete" setup from the start of the try block, whether or not the send
            // succeeds.
            _2ag(requestHeaders, "delete");
         }
         if (_mJB())
         {
            // A Error element under DeleteResult in the response is raised as an exception with
            // code 0.
            if (await _fCh._fah("/DeleteResult/Error")) { _fCh._5gF("/DeleteResult/Error"); throw new OAuthException(0, _fCh._Vxb()); }
         }
      }

      /// <summary>
      /// Both this method and SetBucketPolicyAsync call `_Scg`. Only the flag differs: false here,
      /// true for the policy.
      /// </summary>
      public async Task SetBucketAccessAsync()
      {
         await _Scg(false);
      }

      public async Task SetBucketPolicyAsync()
      {
         await _Scg(true);
      }

      public async Task<string> GetBucketLocationAsync()
      {
         // For addressingStyle equal to `_59b`, "auto" is returned without any request.
         if (addressingStyle == _59b) { return "auto"; }
         _vFI(); _ynd();
         if (addressingStyle != 7)
         {
            BodyBuilder url = new BodyBuilder(); _WDg(endpointDomain._B2i(), "", url); _hKc(_uLh, "");
            await _s5g(url._B2i(), 1, "");
            // addressingStyle 5 reads the LocationConstraint from a different response path than
            // the other styles.
            _cwb(addressingStyle != 5 ? "/LocationConstraint" : "/CreateBucketConfiguration/LocationConstraint");
            _e4b._ucc(_BQi()); _e4b._ECb();
            // For style 0 an empty location means DefaultRegionName. For style 9 an empty location
            // throws NoSuchBucket, and otherwise the configured region is returned instead of the
            // response value.
            if (addressingStyle == 0 && _e4b._hrb() == 0) { _e4b._ucc(DefaultRegionName); }
            if (addressingStyle == 9)
            {
               if (_e4b._hrb() == 0) { throw new OAuthException(600, "NoSuchBucket: The specified bucket does not exist."); }
               _e4b._ucc(region._B2i());
            }
            return _e4b._B2i();
         }
         _hKc("extended", "");
         BodyBuilder listUrl = new BodyBuilder(); _WDg("", "", listUrl);
         await _s5g(listUrl._B2i(), 1, "");
         _cwb("/ListAllMyBucketsResult/Buckets");
         // Bucket entries are addressed by 1-based index. The loop runs from 1 to count inclusive.
         for (int count = _oiG(), i = 1; i <= count; i++)
         {
            _Qxi("/ListAllMyBucketsResult/Buckets", i, "/Name");
            if (endpointDomain._hkG(_BQi()))
            {
               _Qxi("/ListAllMyBucketsResult/Buckets", i, "/LocationConstraint");
               _e4b._ucc(_BQi()); int hyphen = _e4b._ZXG('-'); if (hyphen >= 0) { _e4b._nZc(0, hyphen); }
               return _e4b._B2i();
            }
         }
         // Reached when no listed bucket matches endpointDomain.
         throw new OAuthException(600, "NoSuchBucket: The specified bucket does not exist.");
      }

      public async Task<string> PresignGetObjectAsync(string ObjectName, int VersionId)
      {
         _meA(2); _meA(8);
         _vFI(); _X4i(ObjectName, "ObjectName must be specified when calling this method", true);
         _e4b._V3h(); BodyBuilder url = new BodyBuilder(); _WDg(endpointDomain._B2i(), ObjectName, url);
         try
         {
            BodyBuilder host = new BodyBuilder();
            _ZRD(GetVersionParamName(), _rtC._B2i()); _ZRD("response-cache-control", _MKi._B2i());
            _ZRD("response-content-disposition", _2GE._B2i()); _ZRD("response-content-encoding", _xTB._B2i());
            _ZRD("response-content-language", _4ED._B2i()); _ZRD("response-content-type", _eXH._B2i());
            // Each response-* parameter is passed with its configured value before the URL is
            // signed.
            _ZRD("response-expires", _T3h._B2i()); CopyHeaders(true); ResolveRegion(url._B2i(), host); _GxF();
            signer._qYD(VersionId);
            // Signs as a GET with "UNSIGNED-PAYLOAD", so no body hash is computed. The presigned
            // URL is written into `_e4b`.
            signer._N4F(true, "GET", host._B2i(), url._B2i(), _YKD, _umB, "UNSIGNED-PAYLOAD", _e4b);
            ParseQueryString(url._B2i(), _e4b);
         }
         finally
         {
            // ResetState runs even if signing throws, so the request state set up here does not
            // carry over to the next call.
            ResetState();
         }
         return _e4b._B2i();
      }
   }
}
