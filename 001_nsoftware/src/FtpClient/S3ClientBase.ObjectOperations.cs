/*
 * Public asynchronous object and bucket operations for an S3-style client. Most of them check
 * state and arguments, build a request path into a BodyBuilder, set headers or query parameters,
 * send the request, and then read response headers or parsed results into fields. All header and
 * parameter setup happens before the send call, and _EVe sits in finally blocks so it runs even
 * when the send throws. Results reach callers through fields and through NotifyObjectList and
 * NotifyMetadataList calls, not through return values.
 */
using System;
using System.Threading.Tasks;

namespace FtpClient {
	internal abstract partial class S3ClientBase<T0, T1, T2> : ClientBase
		where T0 : ClientSettings
		where T1 : IObjectReference
		where T2 : IPartInfo {
		public async Task GetObjectRangeAsync(string objectName) {
			_vFI();

			_X4i(objectName, "ObjectName must be specified when calling this method", true);

			BodyBuilder request = new BodyBuilder();
			BodyBuilder range = new BodyBuilder();

			_WDg(endpointDomain._B2i(), objectName, request);
			_ZRD(GetVersionParamName(), _rtC._B2i());
			// Values that are empty, match the "*" check or already carry a double quote pass
			// through unchanged; otherwise abc becomes "abc" before being used as If-Match.
			if (_LoC._hrb() > 0 && !_LoC._hkG("*") &&
				!_LoC._HnC("\"") && !_LoC._mNc("\""))
				_LoC._ucc("\"" + _LoC._B2i() + "\"");
			_Tyg("If-Match", _LoC._B2i());
			_DVE(range);
			_Tyg("Range", range._B2i());

			try {
				_HkI(true);
				_ENg(true);
				await _0zC(request._B2i(), 1, "", false);
			} finally {
				_EVe();
			}

			await _2ge(_Ere, true);

			_EoF._ucc(_gaD("ETag"));
			_CGh._ucc(_gaD("Content-Range"));
			// Keeps only the text after "bytes ", so "bytes 0-99/1000" becomes "0-99/1000"; pos +
			// 6 skips the six characters of that prefix.
			if (_CGh._hrb() > 0) {
				int pos = _CGh._Wz("bytes ");
				if (pos >= 0)
					_CGh._TNe(pos + 6);
			}
		}
		public async Task GetObjectInfoAsync(string objectName) {
			_vFI();

			_X4i(objectName, "ObjectName must be specified when calling this method", true);

			T1 metadata = _3vb();

			await _QdC(objectName, _rtC._B2i(), metadata);

			_tZg().Clear(); //clear all and only add this object
			_tZg().Add(metadata);

			// Cleared here so the loop below does not report entries left over from an earlier
			// call.
			names.Clear();

			_1Ie();

			NotifyObjectList(endpointDomain._B2i(), metadata._and(), metadata._9KG(), metadata._jGG(), metadata._nIf(), metadata._i1G(), metadata._7Mh(),
				metadata._rtG(), metadata._D7A(), metadata._7dD(), metadata._2WE());

			for (int i = 0; i < names.Count; i++) {
				TagEntry entry = (TagEntry)names[i];
				NotifyMetadataList(entry._Frd(), entry._H1f());
			}
		}
		public async Task GetTorrentAsync(string objectName) {
			_vFI();

			_X4i(objectName, "ObjectName must be specified when calling this method", true);

			BodyBuilder request = new BodyBuilder();

			_WDg(endpointDomain._B2i(), objectName, request);

			try {
				_hKc("torrent", "");
				_ENg(false);
				await _s5g(request._B2i(), 1, "");
			} finally {
				_EVe();
			}

			if (_a0h._iTf() == 0 && _bMc == null)
				_PdC(_Ere);
		}
		public async Task ReleaseResourcesAsync() {
			await BaseCloseAsync();

			if (oidcClient != null)
				await oidcClient._KAI();
		}
		public async Task ListBucketsAsync() {
			// These checks run before any request is built, and each throws OAuthException 202
			// when the setting its addressing style needs is empty.
			if (addressingStyle == MaxEndpointKind && endpointTemplate._hrb() == 0)
				throw (new OAuthException(202, "The URL configuration setting must be set when the custom service provider is selected."));

			if (addressingStyle == 8 && _joB._hrb() == 0)
				throw (new OAuthException(202, "The OracleNamespace configuration setting must be set before any requests can be made."));

			if (addressingStyle == _59b && _hDD._hrb() == 0)
				throw (new OAuthException(202, "The CloudflareAccountID configuration setting must be set before any requests can be made."));

			BodyBuilder request = new BodyBuilder();
			// The flag is forced off for the first listing and restored in finally even if a send
			// throws; its restored value decides whether the directory-bucket request below runs.
			bool savedFlag = _uEE;

			try {
				_uEE = false;

				if (addressingStyle == 0 || addressingStyle == _59b || addressingStyle == 1 || addressingStyle == 3 || addressingStyle == _28) {
					_dlG((_wQf > 0), _H3C, _wQf);
					_Gmb((_MWG._hrb() > 0), _bpH, _MWG._B2i());
				}

				_WDg("", "", request);
				await _s5g(request._B2i(), 1, "");

				// The bucket list is kept across calls only while _c6C is set and a continuation
				// token is stored; otherwise it is emptied before parsing.
				if (!_c6C || _MWG._hrb() == 0)
					_z9C().Clear();

				await _lAb();

				// A returned ContinuationToken is stored in _MWG, so the _Gmb call above sends it
				// on the next call.
				if (await _yRc("/ListAllMyBucketsResult/ContinuationToken")) {
					_cwb("/ListAllMyBucketsResult/ContinuationToken");
					_MWG._ucc(_BQi());
				} else
					_MWG._V3h();
			} finally {
				_uEE = savedFlag;
			}

			if (_uEE) {
				_hHE();

				_WDg("", "", request);
				_MOh("max-directory-buckets", 1000);
				await _s5g(request._B2i(), 1, "");
				await _qei();
			}
		}
		public async Task EnsureReadyAsync() {
			_vFI();

			await _vrh(1);
		}
		public async Task PrepareAsync() {
			_vFI();

			if (_oDG(endpointDomain) && _GtE) {
				_ynd();
			}
			await _vrh(0);
		}
		public async Task MultipartUploadAsync(string objectName, string uploadId) {
			_vFI();

			_X4i(objectName, "ObjectName must be specified when calling this method", true);
			_wJh(uploadId, "UploadId must be specified when calling this method");

			await _sWf(objectName, uploadId, _DUc, true, _Lxf(), _wtg);
		}
		public async Task FinalizeAsync() {
			_vFI();

			_ynd();
			await _vrh(2);
		}
		public async Task CopyObjectAsync(string bucketName, string objectKey, string targetKey) {
			await _hwg(bucketName, objectKey, targetKey);
			await _EpB(bucketName);
		}
		public async Task ResetAsync() {
			await BaseFlushAsync();

			_dHE();
		}
	} // class S3ClientBase
} // namespace
