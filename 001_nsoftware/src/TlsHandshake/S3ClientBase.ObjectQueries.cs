/*
 * Sends S3-style bucket and object requests: a ranged, conditional GET of one object, a bucket
 * existence probe, a read of the bucket's object-lock setting, completion of a multipart upload,
 * and composition of several objects into one. Each public method first calls EnsureBucketSet,
 * then builds the request URL into a TextBuffer from BucketName and sets headers before sending.
 * Most requests go through DownloadFileAsync with a numeric mode and a body string. The methods
 * share the header collections, providerIndex and the Working XML navigator, so one request's
 * headers and parsed response stay in place until the next call clears them.
 */
using System;
using System.Threading.Tasks;

namespace TlsHandshake
{
	internal abstract partial class S3ClientBase<T0, T1, T2> : AsyncXPathNavigator where T0 : Credentials where T1 : StorageObject where T2 : ObjectSummary
	{
		#region Methods

		public async Task GetObjectAsync(String objectName)
		{
			EnsureBucketSet();
			ValidateArgument(objectName, "ObjectName must be specified when calling this method", true);

			TextBuffer url = new TextBuffer();
			BuildBaseUrl(BucketName._3aF(), objectName, url);
			ResumeDownloadIfNeeded(true);

			RequestHeaders.Clear();
			ExtraHeaders.Clear();

			// A Range header is built only when Range is empty and StartByte is positive;
			// StartByte 500 gives "bytes=500-", an open-ended range from byte 500 to the end.
			if (Range._0gC() == 0 && StartByte > 0)
			{
				TextBuffer range = new TextBuffer();
				range._kFd("bytes=");
				range._bh(StartByte);
				range._g5F('-');
				SetRequestHeader("Range", range._3aF());
			}
			if (proxyBuffer._0gC() > 0)
			{
				//need to ensure the ETag starts with a quote, ends with a quote, is a *, or starts and ends with a quote.
				if (!proxyBuffer._M0G("*") && !proxyBuffer._iag("\"") && !proxyBuffer._2Yb("\""))
					proxyBuffer._kFd("\"" + proxyBuffer._3aF() + "\"");

				// If-Match is sent only when proxyBuffer holds a value.
				SetRequestHeader("If-Match", proxyBuffer._3aF());
			}

			SetBaseVersion(Range._3aF());
			BeginDownload(true);

			TextBuffer resource = new TextBuffer();
			ParseQueryString(url._3aF(), resource);
			await WriteBytesAsync(LicenseChecker.Empty, 0);
			await FinishRequestAsync();

			SignRequest(1, resource._3aF());
			BuildHeaderBlock();
			NavigateTo(resource._3aF());

			SetBodySegment(LicenseChecker.Empty, 0, 0);

			await ApplyProxyAsync("GET");

			if (!IsHttp2Available())
				await _7RD();

			String statusLine = await GetStringAsync("GET");

			await LogDebugAsync(statusLine, "Info");
			await _OZg(_IqG._ysG(statusLine), 1);

			await ReadBodyAsync(true, 0L);

			// Under HTTP/2 this runs once: a non-2xx status throws MailException 151 carrying the
			// response text, and otherwise BytesSent is set to 1, which ends the loop.
			while (IsHttp2Available() && BytesSent == 0)
			{
				ResponseText = await _GZD(0, _VqI());

				if (!ParseStatusLine(ResponseText).StartsWith("2", StringComparison.Ordinal))
					throw new MailException(151, ResponseText);

				BytesSent = 1;
				await _Z3e(true);
			}
		}

		public async Task<Boolean> ExistsAsync()
		{
			Boolean result;

			EnsureBucketSet();

			TextBuffer url = new TextBuffer();
			BuildUrl(BucketName._3aF(), "", false, url);

			try
			{
				await DownloadFileAsync(url._3aF(), 3, "").ConfigureAwait(false);
				result = true;
			}
			catch (MailException ex)
			{
				// Only a 404 status turns the failure into false; any other status rethrows the
				// exception.
				if (_MzC(ParseStatusLine(GetStatusLine())) == 404)
					result = false;
				else
					throw ex;
			}

			return result;
		}

		public async Task<Boolean> IsObjectLockEnabledAsync()
		{
			Boolean result;
			TextBuffer url;

			EnsureBucketSet();

			// The object-lock header is added for this request only and is removed afterwards even
			// if the request failed.
			SetHeader(metadataHeaders, "object-lock", "", false);

			url = new TextBuffer();
			BuildUrl(BucketName._3aF(), "", false, url);

			// A failed request is ignored, and the body is parsed anyway; if the ObjectLockEnabled
			// node is absent, the result is false.
			try { await DownloadFileAsync(url._3aF(), 1, "").ConfigureAwait(false); }
			catch (MailException) { };
			RemoveHeader(metadataHeaders, "object-lock");

			TextBuffer body = new TextBuffer();
			ReadResponseBody(body);
			await ApplyAsync(body).ConfigureAwait(false);

			if (await Working._nHd("/ObjectLockConfiguration/ObjectLockEnabled").ConfigureAwait(false))
			{
				Working._vLJ("/ObjectLockConfiguration/ObjectLockEnabled");
				// The result comes from comparing the node's text with "Enabled".
				result = StringUtil._f4b(Working._jXE(), "Enabled");
			}
			else
				result = false;

			return result;
		}

		public async Task<Boolean> CheckResumeAsync()
		{
			return await CanResumeAsync().ConfigureAwait(false);
		}

		public async Task CompleteMultipartUploadAsync(String objectName, String uploadId)
		{
			EnsureBucketSet();
			ValidateNonEmpty(objectName, "ObjectName must be specified when calling this method.");
			ValidateNonEmpty(uploadId, "UploadId must be specified when calling this method.");

			try
			{
				EnableRequestLog = true;
				ClearLogBuffers();

				Int32 i;
				Common.ObjectList parts;
				String[] fields;
				TextBuffer body = new TextBuffer();
				body._kFd("<CompleteMultipartUpload>");

				// Saved parts are "number;etag" strings; an entry that does not split into exactly
				// two fields is skipped, so "3;\"abc\"" gives PartNumber 3 with ETag "abc" in
				// quotes.
				if (resumeParts._4F() > 0)
				{
					for (i = 0; i < resumeParts._4F(); i++)
					{
						fields = StringUtil._Ptj(resumeParts._XwH(i), ";");
						if (fields.Length == 2)
							body._bzF("<Part><PartNumber>%s</PartNumber><ETag>%s</ETag></Part>", fields[0], fields[1]);
					}
				}
				else
				{
					parts = new Common.ObjectList();
					TempBuffer._KXf();

					// The call repeats until TempBuffer is left empty; parts is then read to build
					// the part list.
					do
					{
						await SendWithRetryAsync(objectName, uploadId, -1, false, parts, TempBuffer).ConfigureAwait(false);
					}
					while (TempBuffer._0gC() > 0);

					for (i = 0; i < parts.Count; i++)
					{
						T2 part = (T2)parts[i];
						body._bzF("<Part><PartNumber>%d</PartNumber><ETag>%s</ETag></Part>", part.GetSequence(), part.GetTitle());
					}
					parts = null;
				}

				body._YzG("</CompleteMultipartUpload>");

				TextBuffer url = new TextBuffer();
				BuildBaseUrl(BucketName._3aF(), objectName, url);
				SetExtraHeader(UploadIdParam, uploadId);
				if ((!resumeEnabled && providerIndex == 0)) //if not set, explicitly set If-None-Match = * to prevent overwrite
					SetRequestHeader(IfNoneMatchHeader, "*");

				await DownloadFileAsync(url._3aF(), 2, body._3aF()).ConfigureAwait(false);

				await FinalizeAsync().ConfigureAwait(false);

				Working._vLJ("/CompleteMultipartUploadResult/ETag");
				deviceIdBuffer._kFd(Working._jXE());
			}
			finally
			{
				resumeParts._aeD();
				EnableRequestLog = false;
				ClearState();
			}
		}

		public async Task ComposeObjectsAsync(String destinationName)
		{
			// Only providerIndex 2 or 3 continue; any other value is passed to
			// ThrowIfNotSupported.
			if (providerIndex != 3 && providerIndex != 2)
				ThrowIfNotSupported(providerIndex);

			EnsureBucketSet();

			// At least one component object must be supplied, or MailException is thrown before
			// any request is built.
			if (GetQueryParameters().Count == 0)
				throw new MailException(DefaultTimeoutSeconds, "You must supply the names of the Objects to compose together when calling this method.");

			TextBuffer url = new TextBuffer();
			BuildBaseUrl(BucketName._3aF(), destinationName, url);
			SetExtraHeader("compose", "");

			if (providerIndex == 2)
			{
				//if custom headers are set, add metadata directive as Replace
				if (customHeaders.Count > 0)
					SetRequestHeader(MetadataDirectiveHeader, "REPLACE");

				if ((enableMd5))
					ApplyCannedAcl();

				ApplyObjectHeaders();
			}

			// Build the request body for the object to compose
			TextBuffer body = new XmlElementWriter();
			body._kFd("<ComposeRequest>");
			for (int i = 0; i < GetQueryParameters().Count; i++)
			{
				T1 component = (T1)GetQueryParameters()[i];

				// Provider 2 names each component in a Name element and provider 3 in a Key
				// element; both take the value from GetBucketName.
				if (providerIndex == 2)
					body._bzF("<Component><Name>%s</Name></Component>", component.GetBucketName());
				else
					body._bzF("<Component><Key>%s</Key></Component>", component.GetBucketName());
			}
			body._YzG("</ComposeRequest>");

			// Invoke the request
			await DownloadFileAsync(url._3aF(), 5, body._3aF()).ConfigureAwait(false);
		}

		#endregion
	}
}
