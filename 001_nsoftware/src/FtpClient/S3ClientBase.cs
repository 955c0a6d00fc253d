/*
 * Builds request URLs and signer settings for an S3-compatible storage client that can target
 * several service providers, each identified by an integer code kept in addressingStyle. Each
 * Task-returning method only fills a struct state machine with this client and its arguments,
 * starts it through an AsyncTaskMethodBuilder and returns the builder's Task, so the request work
 * runs inside those machines. The synchronous helpers settle provider-specific details such as
 * default region, host prefix and suffix, bucket placement, excluded subresources and signer
 * options. BuildBaseEndpoint and AppendObjectUrl combine these details into URLs.
 * SetServiceProvider resets the shared per-provider state those helpers read.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace FtpClient
{
	internal abstract partial class S3ClientBase <T0, T1, T2> : ClientBase where T0 : ClientSettings where T1 : IObjectReference where T2 : IPartInfo
	{
		/// <summary>
		/// The machine starts as a zeroed struct with State -1, meaning not yet started; Start runs
		/// it synchronously up to its first incomplete await, and the returned Task completes or
		/// faults when the machine finishes.
		/// </summary>
		public Task InitializeAsync()
		{
			DeleteBucketStateMachine machine = default;
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Client = this;
			machine.State = -1;
			machine.Builder.Start<DeleteBucketStateMachine>(ref machine);
			return machine.Builder.Task;
		}
		/// <summary>
		/// No argument checks happen here: objectName is stored as given, null included, and any
		/// validation is left to the machine.
		/// </summary>
		public Task CheckBucketAsync ( string objectName )
		{
			DeleteObjectStateMachine machine = default;
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Client = this;
			machine.ObjectName = objectName;
			machine.State = -1;
			machine.Builder.Start<DeleteObjectStateMachine>(ref machine);
			return machine.Builder.Task;
		}
		/// <summary>
		/// True only for provider codes 0, 6, 7 and 8; each GetServiceProvider call just reads
		/// addressingStyle, so the repeated calls have no side effects.
		/// </summary>
		public bool IsCompletedState ()
		{
			bool result = (this.GetServiceProvider () == 0) ||
				(this.GetServiceProvider () == 6) ||
				(this.GetServiceProvider () == 7) ||
				(this.GetServiceProvider () == 8);
			return result;
		}
		/// <summary>
		/// The keys array is stored by reference, so changes the caller makes before the machine
		/// reads it are visible to the machine.
		/// </summary>
		public Task DeleteObjectsAsync ( string [] keys )
		{
			DeleteObjectsStateMachine machine = default;
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Client = this;
			machine.Keys = keys;
			machine.State = -1;
			machine.Builder.Start<DeleteObjectsStateMachine>(ref machine);
			return machine.Builder.Task;
		}
		/// <summary>
		/// The string result is whatever the machine sets through the generic builder when it
		/// completes.
		/// </summary>
		public Task <string> ReadContentAsync()
		{
			GetBucketLocationStateMachine machine = default;
			machine.Builder = AsyncTaskMethodBuilder<string>.Create();
			machine.Client = this;
			machine.State = -1;
			machine.Builder.Start<GetBucketLocationStateMachine>(ref machine);
			return machine.Builder.Task;
		}
		public Task <string> ReadPageAsync ( string objectName, int versionId )
		{
			PresignGetObjectStateMachine machine = default;
			machine.Builder = AsyncTaskMethodBuilder<string>.Create();
			machine.Client = this;
			machine.ObjectName = objectName;
			machine.VersionId = versionId;
			machine.State = -1;
			machine.Builder.Start<PresignGetObjectStateMachine>(ref machine);
			return machine.Builder.Task;
		}
		/// <summary>
		/// Produces a presigned GET URL without sending anything. Provider codes 2 and 8 are
		/// rejected first, then a bucket and an object name are required, so these failures throw
		/// before scratchText or the signer are touched. The object URL is built, response-*
		/// override parameters and the version parameter are added from the client's text fields,
		/// and the signer signs with the given expiry. The signed query is then merged into
		/// scratchText, whose text is returned.
		/// </summary>
		public string PresignGetUrl ( string objectName, int expiresIn )
		{
			this.ThrowIfUnsupportedProvider(2);
			this.ThrowIfUnsupportedProvider(8);
			this.EnsureBucketSet();
			this.RequireValue(objectName, "ObjectName must be specified when calling this method", true);
			// scratchText is shared client state: Sign writes into it and the method returns its
			// text, so overlapping calls on one client would overwrite each other's result.
			scratchText.Clear();
			BodyBuilder url = new BodyBuilder ();
			this.BuildRequestUrl(endpointDomain.GetText(), objectName, url);
			try
			{
				BodyBuilder query = new BodyBuilder ();
				// Each response-* parameter asks the service to override that header on the
				// presigned download; the values come from the client text fields paired here.
				this.AddQueryParam(this.GetVersionParamName(), requestTagText.GetText());
				this.AddQueryParam("response-cache-control", headerNamesText.GetText());
				this.AddQueryParam("response-content-disposition", encryptionKeyText.GetText());
				this.AddQueryParam("response-content-encoding", customerKeyText.GetText());
				this.AddQueryParam("response-content-language", keyMd5Text.GetText());
				this.AddQueryParam("response-content-type", metadataText.GetText());
				this.AddQueryParam("response-expires", websiteRedirectText.GetText());
				this.CopyHeaders(true);
				this.ResolveRegion(url.GetText(), query);
				// ConfigureSigner starts with signer.Reset(), so SetExpires has to come after it
				// rather than before.
				this.ConfigureSigner();
				signer.SetExpires(expiresIn);
				// "UNSIGNED-PAYLOAD" is the S3 signing marker used when the body hash is not part
				// of the signature, as with presigned URLs.
				signer.Sign(true, "GET", query.GetText(), url.GetText(), signingHeaders, signingParams, "UNSIGNED-PAYLOAD", scratchText);
				this.ParseQueryString(url.GetText(), scratchText);
			}
			finally
			{
				// Runs even when URL building or signing throws, so per-request state does not
				// leak into the next call.
				this.ResetState();
			}
			return scratchText.GetText();
		}
		public Task GetObjectTagsAsync ( string objectName )
		{
			GetRangeStateMachine machine = default;
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Client = this;
			machine.ObjectName = objectName;
			machine.State = -1;
			machine.Builder.Start<GetRangeStateMachine>(ref machine);
			return machine.Builder.Task;
		}
		public Task GetObjectAclAsync ( string objectName )
		{
			SetObjectMetadataStateMachine machine = default;
			machine.builder = AsyncTaskMethodBuilder.Create();
			machine.owner = this;
			machine.objectName = objectName;
			machine.state = -1;
			machine.builder.Start<SetObjectMetadataStateMachine>(ref machine);
			return machine.builder.Task;
		}
		public Task HeadObjectAsync ( string objectName )
		{
			GetTorrentStateMachine machine = default;
			machine.builder = AsyncTaskMethodBuilder.Create();
			machine.owner = this;
			machine.objectName = objectName;
			machine.state = -1;
			machine.builder.Start<GetTorrentStateMachine>(ref machine);
			return machine.builder.Task;
		}
		public Task ListBucketsAsync ()
		{
			ListBucketsStateMachine2 machine = default;
			machine.builder = AsyncTaskMethodBuilder.Create();
			machine.owner = this;
			machine.state = -1;
			machine.builder.Start<ListBucketsStateMachine2>(ref machine);
			return machine.builder.Task;
		}
		public Task ListObjectsAsync ()
		{
			EnsureReadyStateMachine machine = default;
			machine.builder = AsyncTaskMethodBuilder.Create();
			machine.owner = this;
			machine.state = -1;
			machine.builder.Start<EnsureReadyStateMachine>(ref machine);
			return machine.builder.Task;
		}
		public Task ListMultipartUploadsAsync ()
		{
			PrepareStateMachine machine = default;
			machine.builder = AsyncTaskMethodBuilder.Create();
			machine.owner = this;
			machine.state = -1;
			machine.builder.Start<PrepareStateMachine>(ref machine);
			return machine.builder.Task;
		}
		public Task CopyObjectAsync ( string objectName, string uploadId )
		{
			MultipartUploadStateMachine machine = default;
			machine.builder = AsyncTaskMethodBuilder.Create();
			machine.owner = this;
			machine.objectName = objectName;
			machine.uploadId = uploadId;
			machine.state = -1;
			machine.builder.Start<MultipartUploadStateMachine>(ref machine);
			return machine.builder.Task;
		}
		public Task GetBucketPolicyAsync ()
		{
			FinalizeStateMachine2 machine = default;
			machine.builder = AsyncTaskMethodBuilder.Create();
			machine.owner = this;
			machine.state = -1;
			machine.builder.Start<FinalizeStateMachine2>(ref machine);
			return machine.builder.Task;
		}
		public Task PutObjectAsync ( string verb, string objectName, string rangeHeader )
		{
			SendObjectRequestStateMachine machine = default;
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Verb = verb;
			machine.ObjectName = objectName;
			machine.RangeHeader = rangeHeader;
			machine.State = -1;
			machine.Builder.Start<SendObjectRequestStateMachine>(ref machine);
			return machine.Builder.Task;
		}
		public Task<string> GetObjectVersionAsync ( string objectName )
		{
			InitiateUploadStateMachine machine = default;
			machine.Builder = AsyncTaskMethodBuilder<string>.Create();
			machine.Owner = this;
			machine.ObjectName = objectName;
			machine.State = -1;
			machine.Builder.Start<InitiateUploadStateMachine>(ref machine);
			return machine.Builder.Task;
		}
		public Task GetBucketVersioningAsync ()
		{
			ProbeRequestStateMachine machine = default;
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.State = -1;
			machine.Builder.Start<ProbeRequestStateMachine>(ref machine);
			return machine.Builder.Task;
		}
		public Task DeleteObjectAsync ( string objectName )
		{
			DeleteObjectStateMachine2 machine = default;
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.ObjectName = objectName;
			machine.State = -1;
			machine.Builder.Start<DeleteObjectStateMachine2>(ref machine);
			return machine.Builder.Task;
		}
		public Task UploadPartAsync ( string objectName, int partNumber, string uploadId )
		{
			UploadPartStateMachine machine = default;
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.ObjectName = objectName;
			machine.PartNumber = partNumber;
			machine.UploadId = uploadId;
			machine.State = -1;
			machine.Builder.Start<UploadPartStateMachine>(ref machine);
			return machine.Builder.Task;
		}
		/// <summary>
		/// addressingStyle holds the provider code; the rest of this class switches on it directly.
		/// </summary>
		public int GetServiceProvider ()
		{
			int result = this.addressingStyle;
			return result;
		}
		public void SetServiceProvider ( int provider )
		{
			// Changing the provider is allowed only while IsVirtualHost is true; otherwise this
			// throws ErrorUnsupported. Setting the current value again returns early and keeps all
			// existing state.
			if ( !this.IsVirtualHost )
			{
				throw new OAuthException (ErrorUnsupported, "The S3 service provider cannot be changed from its current value.");
			}
			if ( provider == this.addressingStyle )
			{
				return;
			}
			// Valid values are 0 to ProviderCount - 1, plus MaxEndpointKind for a custom endpoint.
			if ( ( provider < 0 ) ||
				( ( provider >= ProviderCount ) && ( provider != MaxEndpointKind ) ) )
			{
				throw new OAuthException (202, "Invalid service provider.");
			}
			// A real switch clears the resume position, transferred length and several cached
			// texts, so nothing from the previous provider carries over. It then recomputes
			// UseAccelerate, the excluded subresource list and the location for the new code.
			this.addressingStyle = provider;
			this.resumableStatePos = 0;
			this.transferredLength = 0;
			this.resumableStateText.Clear();
			this.aclText.Clear();
			this.checksumText.Clear();
			this.securityTokenText.Clear();
			this.LastErrorText.Clear();
			this.clientTokenText.Clear();
			// Becomes true exactly for codes 6, 1, 2, 5 and 13, per UsesVirtualHostAddressing.
			this.UseAccelerate = this.UsesVirtualHostAddressing();
			this.LoadAllowedOperations();
			this.AllowRedirects = true;
			// GetDefaultRegion reads the already updated addressingStyle; for example, switching
			// to code 4 sets the location to us-west-000.
			this.SetLocation(this.GetDefaultRegion());
		}
		/**	*	Selects the service provider whose host matches the URL, otherwise the custom provider with this URL. */
		public void SetEndpoint2 ( string url )
		{
			BodyBuilder text = new BodyBuilder ();
			text.Assign(url);
			text.ToLowerCase();
			text.Trim();
			if ( text.EndsWith("/") )
			{
				text.KeepRange(0, ( text.Length() - 1 ));
			}
			// The first code in 0 to ProviderCount - 1 whose host suffix ends the normalized text
			// wins; SetServiceProvider may still throw when IsVirtualHost is false.
			for ( int provider = 0; ( provider < ProviderCount ); provider++ )
			{
				if ( text.EndsWith(this.GetHostSuffix(provider)) )
				{
					this.SetServiceProvider(provider);
					return;
				}
			}
			// If no suffix matches, the custom code is selected first and the original url is
			// stored afterwards, not the lower-cased copy.
			this.SetServiceProvider(MaxEndpointKind);
			this.SetEndpoint(url);
		}
		/**	*	The default region when another region is not specified. Defaults to nyc3 for DigitalOcean. */
		private string GetDefaultRegion ()
		{
			// Codes 2 and 7 share "us". Unlisted codes other than the custom one fall back to
			// DefaultRegionName.
			switch ( this.addressingStyle )
			{
				case 6:
					{
						return "oss-cn-beijing";
					}
				case 4:
					{
						return "us-west-000";
					}
				case 10:
					{
						return "auto";
					}
				case 1:
					{
						return "nyc3";
					}
				case 2:
				case 7:
					{
						return "us";
					}
				case 5:
					{
						return "cn-north-1";
					}
				case 8:
					{
						return "us-ashburn-1";
					}
				case 13:
					{
						return "ap-beijing";
					}
				default:
					{
						// The custom code has no default region, so BuildBaseEndpoint gets an
						// empty region segment from this fallback.
						if ( this.addressingStyle == MaxEndpointKind )
						{
							return "";
						}
					}
					break;
			}
			return this.DefaultRegionName;
		}
		public static string GetProviderName ( int provider )
		{
			{
				// Static mapping used for error messages such as ThrowIfUnsupportedProvider's.
				// Unmatched codes, including 0 and negative values, get the final label.
				int value = provider;
				if ( value == 6 )
				{
					return "Alibaba";
				}
				else if ( value == 4 )
				{
					return "BackblazeB2";
				}
				else if ( value == 10 )
				{
					return "CloudflareR2";
				}
				else if ( value == 1 )
				{
					return "DigitalOcean";
				}
				else if ( value == 2 )
				{
					return "GoogleStorage";
				}
				else if ( value == 5 )
				{
					return "Huawei";
				}
				else if ( value == 7 )
				{
					return "IBM";
				}
				else if ( value == 9 )
				{
					return "Linode";
				}
				else if ( value == 8 )
				{
					return "Oracle";
				}
				else if ( value == 11 )
				{
					return "SeagateLyveCloud";
				}
				else if ( value == 12 )
				{
					return "OortDSS";
				}
				else if ( value == 13 )
				{
					return "Tencent";
				}
				else if ( value == MaxEndpointKind )
				{
					return "Custom";
				}
				else
				{
					return "AmazonS3";
				}
			}
		}
		/**	*	For some implementations, we need to know an end point for the base URL */
		private string GetHostSuffix ( int provider )
		{
			// Most suffixes begin with a dot, so BuildBaseEndpoint can append them straight after
			// the region. Codes 2 and 12 return a whole host without a leading dot, and
			// SetEndpoint2's EndsWith test then also matches that bare host.
			switch ( provider )
			{
				case 6:
					{
						return ".aliyuncs.com";
					}
				case 4:
					{
						return ".backblazeb2.com";
					}
				case 10:
					{
						return ".cloudflarestorage.com";
					}
				case 1:
					{
						return ".digitaloceanspaces.com";
					}
				case 2:
					{
						return "storage.googleapis.com";
					}
				case 5:
					{
						return ".myhuaweicloud.com";
					}
				case 7:
					{
						return ".cloud-object-storage.appdomain.cloud";
					}
				case 9:
					{
						return ".linodeobjects.com";
					}
				case 8:
					{
						return ".oraclecloud.com";
					}
				case 11:
					{
						return ".lyvecloud.seagate.com";
					}
				case 3:
					{
						return ".wasabisys.com";
					}
				case 12:
					{
						return "s3-standard.oortech.com";
					}
				case 13:
					{
						return ".myqcloud.com";
					}
				default:
					{
						// The custom code has no fixed suffix. Any other unlisted code, 0
						// included, reaches the fallback suffix below.
						if ( provider == MaxEndpointKind )
						{
							return "";
						}
					}
					break;
			}
			return ".amazonaws.com";
		}
		/**	*	For some implementations, we need to include an additional segment on the service provider URL for service */
		private string GetHostPrefix ()
		{
			switch ( this.addressingStyle )
			{
				case 0:
				case 3:
				case 4:
				case 7:
				case 11:
					{
						return "s3.";
					}
				case 10:
					{
						return ".r2";
					}
				case 5:
					{
						return "obs.";
					}
				case 8:
					{
						return ".compat.objectstorage.";
					}
				case 13:
					{
						return "cos.";
					}
				default:
					{
						return "";
					}
			}
		}
		private bool UsesPathStyleAddressing ()
		{
			bool result = (this.addressingStyle == 1) ||
				(this.addressingStyle == 4) ||
				(this.addressingStyle == 10) ||
				(this.addressingStyle == 8) ||
				(this.addressingStyle == 11) ||
				(this.addressingStyle == 12);
			return result;
		}
		private bool UsesVirtualHostAddressing ()
		{
			// Used only to set UseAccelerate when the provider changes.
			bool result = (this.addressingStyle == 6) ||
				(this.addressingStyle == 1) ||
				(this.addressingStyle == 2) ||
				(this.addressingStyle == 5) ||
				(this.addressingStyle == 13);
			return result;
		}
		/**	*	Check to see if a method is supported for the specified service provider */
		private void ThrowIfUnsupportedProvider ( int provider )
		{
			// Compares the current provider with the given code and throws for a match. The
			// message is formatted into scratchText, so any earlier scratchText content is
			// overwritten.
			if ( this.addressingStyle == provider )
			{
				this.scratchText.Format("This method is not supported by the %s provider.", new object [] { S3ClientBase <T0, T1, T2>.GetProviderName(provider ) });
				throw new OAuthException (ErrorUnsupported, this.scratchText.GetText());
			}
		}
		private void ThrowIfDirectoryBucket ()
		{
			// endpointDomain holds the bucket name here, as EnsureBucketSet also assumes.
			if ( this.IsDirectoryBucket(this.endpointDomain) )
			{
				throw new OAuthException (ErrorUnsupported, "This method is not supported by directory buckets");
			}
		}
		private void ResetExpressSession ()
		{
			// Afterwards hasStarted equals isTransferComplete, so UsesExpressSession reduces to
			// isTransferComplete alone.
			this.hasStarted = this.isTransferComplete;
		}
		/**	*	Is this a directory bucket name? */
		private bool IsDirectoryBucket ( BodyBuilder bucket )
		{
			// Null-safe: a null bucket is not a directory bucket. For example, "logs--zone1--x-s3"
			// is one.
			bool result = (bucket != null) && bucket.EndsWith("--x-s3");
			return result;
		}
		/**	*	Check to see if directory or express only storage class should be used. */
		private bool UsesExpressSession ()
		{
			// Requires isTransferComplete, and then either hasStarted or a directory-bucket name
			// in endpointDomain.
			bool result = this.isTransferComplete &&
				(this.hasStarted ||
				this.IsDirectoryBucket(this.endpointDomain)
				);
			return result;
		}
		/**	*	Directory bucket suffix value without the . */
		private string GetExpressZoneId ( BodyBuilder bucket )
		{
			// Takes the text between the first "--" and "--x-s3". For "data--use1-az4--x-s3",
			// start is 4 + 2 = 6 and end is 14. The only caller here checks IsDirectoryBucket
			// first, so "--x-s3" is always present.
			int start = ( bucket.IndexOf("--") + 2 );
			int end = bucket.IndexOf("--x-s3");
			return StringUtil.Between(bucket.GetText(), start, end);
		}
		private bool UsesDnsBucketName ()
		{
			bool result;
			// True means AppendObjectUrl puts the bucket into the host name instead of the path.
			// It is false whenever hasStarted; otherwise it needs AllowRetry or code 6, and it is
			// never true for codes 8 and 12.
			if ( this.hasStarted )
			{
				return false;
			}
			if ( ( this.AllowRetry || this.addressingStyle == 6 ) &&
				this.addressingStyle != 8 && this.addressingStyle != 12 )
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		private void ApplyChecksumHeader ()
		{
			// retryCount selects a canned ACL header: 1 to 5 map to the named ACLs and 0 to
			// PrivateAcl. Negative values, values of 6 or more, and express sessions send no ACL
			// header.
			if ( ( this.retryCount < 0 ) ||
				( this.retryCount >= 6 ) ||
				this.UsesExpressSession() )
			{
				return;
			}
			{
				int value = this.retryCount;
				if ( value == 1 )
				{
					this.SetRequestHeader(this.AmzAclHeader, this.PublicReadAcl);
				}
				else if ( value == 2 )
				{
					this.SetRequestHeader(this.AmzAclHeader, this.PublicReadWriteAcl);
				}
				else if ( value == 3 )
				{
					this.SetRequestHeader(this.AmzAclHeader, this.AuthenticatedReadAcl);
				}
				else if ( value == 4 )
				{
					this.SetRequestHeader(this.AmzAclHeader, this.BucketOwnerReadAcl);
				}
				else if ( value == 5 )
				{
					this.SetRequestHeader(this.AmzAclHeader, this.BucketOwnerFullControlAcl);
				}
				else
				{
					this.SetRequestHeader(this.AmzAclHeader, this.PrivateAcl);
				}
			}
		}
		/**	*	Set S3 Server Encryption Headers */
		private void ApplyEncryptionHeaders ()
		{
			// A non-empty versionIdText is sent as the ContentDispositionHeader value, user
			// metadata follows, and the AES256 server-side encryption header is added only when
			// UseDualStack is set and the code is 0.
			if ( this.versionIdText.Length() > 0 )
			{
				this.SetRequestHeader(this.ContentDispositionHeader, this.versionIdText.GetText());
			}
			this.ApplyUserMetadata();
			if ( this.UseDualStack && ( this.addressingStyle == 0 ) )
			{
				this.SetRequestHeader(this.AmzServerSideEncryptionHeader, "AES256");
			}
		}
		/**	*	Set S3 Object Metadata Headers */
		private void ApplyUserMetadata ()
		{
			// One builder is reused for every entry; Assign resets it each time, so an entry named
			// "owner" becomes exactly "x-amz-meta-owner" and names do not pile up.
			BodyBuilder name = new BodyBuilder ();
			
			foreach ( CustomHeaderEntry entry in this.customHeaders )
			{
				name.Assign("x-amz-meta-");
				name.Append(entry.GetName());
				this.SetRequestHeader(name.GetText(), entry.GetValue());
			}
		}
		protected internal void BuildRequestUrl ( string bucket, string objectName, BodyBuilder target )
		{
			// UseCustomDomain becomes AppendObjectUrl's useAccelerate flag.
			this.AppendObjectUrl(bucket, objectName, UseCustomDomain, target);
		}
		private void AppendObjectUrl ( string bucket, string objectName, bool useAccelerate, BodyBuilder target )
		{
			// Provider prerequisites are checked before target is written: the custom code needs
			// endpointTemplate, code 8 needs copySourceText and code 10 needs objectKeyText, as
			// the messages name them.
			if ( ( this.addressingStyle == MaxEndpointKind ) &&
				( this.endpointTemplate.Length() == 0 ) )
			{
				throw new OAuthException (202, "The URL configuration setting must be set when the custom service provider is selected.");
			}
			if ( ( this.addressingStyle == 8 ) &&
				( this.copySourceText.Length() == 0 ) )
			{
				throw new OAuthException (202, "The OracleNamespace configuration setting must be set before any requests can be made.");
			}
			if ( ( this.addressingStyle == 10 ) &&
				( this.objectKeyText.Length() == 0 ) )
			{
				throw new OAuthException (202, "The CloudflareAccountID configuration setting must be set before any requests can be made.");
			}
			BodyBuilder endpoint = new BodyBuilder ();
			endpoint.Assign(this.BuildBaseEndpoint());
			// A blank bucket yields a service-level URL with no trailing slash or object part;
			// code 13 uses a fixed host without a scheme.
			if ( StringUtil.IsBlank(bucket) )
			{
				if ( this.addressingStyle == 13 )
				{
					target.Assign("service.cos.myqcloud.com");
				}
				else
				{
					target.Assign(endpoint.GetText());
				}
			}
			else
			{
				if ( this.UsesDnsBucketName() )
				{
					BodyBuilder host = new BodyBuilder ();
					int schemeEnd = ( endpoint.IndexOf("://") + 3 );
					host.Append(bucket);
					host.AppendChar('.');
					// The accelerate host is used only for code 0, with the flag set and the
					// bucket equal to the configured endpointDomain. It replaces the whole
					// regional host, and the bucket part is lower-cased first.
					if ( ( this.addressingStyle == 0 ) &&
						useAccelerate &&
						( this.endpointDomain.Length() > 0 ) &&
						this.endpointDomain.IsSameAs(bucket) )
					{
						host.ToLowerCase();
						host.Append(this.AccelerateHostSuffix);
					}
					else
					{
						host.Append(endpoint.SubstringFrom(schemeEnd));
					}
					endpoint.KeepRange(0, schemeEnd);
					endpoint.Append(host.GetText());
				}
				else
				{
					if ( endpoint.EndsWith("/") == false )
					{
						endpoint.AppendChar('/');
					}
					endpoint.AppendUrlEncoded(bucket);
				}
				// The URL always ends in "/" before the object name, so the object key is appended
				// without a separator check.
				if ( endpoint.EndsWith("/") == false )
				{
					endpoint.AppendChar('/');
				}
				target.Assign(endpoint.GetText());
				if ( this.LengthOf(objectName) > 0 )
				{
					// For codes 5, 13 and 1, or when useRequesterPays is false, encoded slashes
					// are turned back into "/", so a key "a/b" keeps its slash. The other branch
					// keeps AppendUrlEncoded's output unchanged.
					if ( ( this.addressingStyle == 5 ) || ( this.addressingStyle == 13 ) ||
						( this.addressingStyle == 1 ) || this.useRequesterPays == false )
					{
						BodyBuilder encoded = new BodyBuilder ();
						encoded.AppendUrlEncoded(objectName);
						encoded.Replace("%2F", "/");
						target.AppendContent(encoded.GetContent());
					}
					else
					{
						target.AppendUrlEncoded(objectName);
					}
				}
			}
		}
		/**	*	Create the URL endpoint */
		private string BuildBaseEndpoint ()
		{
			BodyBuilder result = new BodyBuilder ();
			// A configured endpointTemplate takes priority over the provider pattern.
			if ( this.endpointTemplate.Length() > 0 )
			{
				int start = 0;
				// With IsVirtualHost, any scheme in the template is dropped and replaced by https
				// or http according to AllowRedirects. A template without "://" is kept whole
				// after the new scheme.
				if ( this.IsVirtualHost )
				{
					start = this.endpointTemplate.IndexOf("://");
					if ( start >= 0 )
					{
						start += 3;
					}
					else
					{
						start = 0;
					}
					result.Assign(this.AllowRedirects ? "https://" : "http://");
				}
				result.Append(this.endpointTemplate.SubstringFrom(start));
				// The region placeholder is replaced with the current region, which may be empty;
				// one trailing slash is then removed.
				result.Replace(this.RegionPlaceholder, this.region.GetText());
				result.Trim();
				if ( result.EndsWith("/") )
				{
					result.KeepRange(0, ( result.Length() - 1 ));
				}
				return result.GetText();
			}
			string regionText = "";
			if ( this.region.Length() > 0 )
			{
				regionText = this.region.GetText();
			}
			else
			{
				regionText = this.GetDefaultRegion();
			}
			// Codes 2, 10 and 12 never put a region segment in the host, even when a region is
			// set.
			if ( ( this.addressingStyle == 2 ) || ( this.addressingStyle == 10 ) ||
				( this.addressingStyle == 12 ) )
			{
				regionText = "";
			}
			string prefix = this.GetHostPrefix();
			// Express sessions replace the provider prefix with "s3express-control." when
			// hasStarted, or otherwise with the zone-specific prefix taken from the directory
			// bucket name.
			if ( this.UsesExpressSession() )
			{
				if ( this.hasStarted )
				{
					prefix = "s3express-control.";
				}
				else if ( this.IsDirectoryBucket(this.endpointDomain) )
				{
					prefix = "s3express-" + this.GetExpressZoneId(this.endpointDomain) + ".";
				}
			}
			result.Format("http%s://%s%s%s%s%s", new object [] { this.AllowRedirects ? "s" : "", this.addressingStyle == 8 ? this.copySourceText.GetText() : "", this.addressingStyle == 10 ? this.objectKeyText.GetText() : "", prefix, regionText, this.GetHostSuffix(this.addressingStyle) });
			// Tests the configured region only, not the default fallback, so ".cn" is appended
			// only when a cn- region was set explicitly.
			if ( ( this.addressingStyle == 0 ) && this.region.StartsWith("cn-") )
			{
				result.Append(".cn");
			}
			result.Trim();
			if ( result.EndsWith("/") )
			{
				result.KeepRange(0, ( result.Length() - 1 ));
			}
			return result.GetText();
		}
		private Task SetObjectLockAsync ( string bucketName, string key, T1 metadata )
		{
			PutMetadataStateMachine machine = default;
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.BucketName = bucketName;
			machine.Key = key;
			machine.Metadata = metadata;
			machine.State = -1;
			machine.Builder.Start<PutMetadataStateMachine>(ref machine);
			return machine.Builder.Task;
		}
		private void SendSignedRequest ( string verb, string url, DigestContext digest, bool hasBody, BodyBuilder response )
		{
			// ContentHash and a fixed false flag are added here, so callers only choose the verb,
			// URL, digest and whether a body is sent.
			this.SendRequest(verb, url, digest, ContentHash, false, hasBody, response);
		}
		private void ConfigureSigner ()
		{
			// Reset comes first so no setting from an earlier request survives. The service is
			// "s3express" for express sessions, path encoding is on for codes 1 and 2, the
			// checksum is off only for code 2, and the byte count comes from bytesUploaded.
			this.signer.Reset();
			string service = this.UsesExpressSession() ? "s3express" : ServiceName;
			this.signer.SetCredentials(this.GetAccessKey(), this.UploadUrl(), service);
			this.signer.SetPathEncoding(( this.addressingStyle == 1 ) || ( this.addressingStyle == 2 ));
			this.signer.SetIncludeChecksum(! ( this.addressingStyle == 2 ));
			this.signer.SetByteCount(this.bytesUploaded);
		}
		private void LoadAllowedOperations ()
		{
			// Rebuilt from scratch on each provider change. Three common subresources are always
			// listed, with extras for codes 7, 8, 3 and 5/6/13; other codes add nothing.
			this.excludedKeys.Clear();
			this.excludedKeys.Add(this.AclSubresource);
			this.excludedKeys.Add(this.VersionsSubresource);
			this.excludedKeys.Add(this.VersioningSubresource);
			switch (this.addressingStyle)
			{
				case 7:
					{
						this.excludedKeys.Add("extended");
						break;
					}
				case 8:
					{
						this.excludedKeys.Add("delete");
						this.excludedKeys.Add(this.LocationSubresource);
						this.excludedKeys.Add("restore");
						this.excludedKeys.Add("tagging");
						this.excludedKeys.Add(this.UploadsSubresource);
						break;
					}
				case 3:
					{
						this.excludedKeys.Add("append");
						this.excludedKeys.Add("compliance");
						this.excludedKeys.Add("compose");
						break;
					}
				case 5:
				case 6:
				case 13:
					{
						this.excludedKeys.Add(this.LocationSubresource);
						break;
					}
			}
		}
		private bool IsIpv4Address ( string host )
		{
			LineReader reader = new LineReader ();
			reader.SetKeepEmpty(false);
			reader.Begin(host, ".");
			if ( ! ( reader.MoveNext() ) )
			{
				return false;
			}
			string part = reader.Current();
			if ( !( this.IsDigitsOnly(part) ) ||
				( this.LengthOf(part) > 3 ) )
			{
				return false;
			}
			if ( ! ( reader.MoveNext() ) )
			{
				return false;
			}
			part = reader.Current();
			if ( !( this.IsDigitsOnly(part) ) ||
				( this.LengthOf(part) > 3 ) )
			{
				return false;
			}
			if ( ! ( reader.MoveNext() ) )
			{
				return false;
			}
			part = reader.Current();
			if ( !( this.IsDigitsOnly(part) ) ||
				( this.LengthOf(part) > 3 ) )
			{
				return false;
			}
			if ( ! ( reader.MoveNext() ) )
			{
				return false;
			}
			part = reader.Current();
			if ( !( this.IsDigitsOnly(part) ) ||
				( this.LengthOf(part) > 3 ) )
			{
				return false;
			}
			if ( reader.MoveNext() )
			{
				return false;
			}
			return true;
		}
		private bool IsDigitsOnly ( string text )
		{
			// Empty text is not digits-only. Only '0' to '9' count, so signs, spaces and other
			// digit characters fail.
			if ( this.LengthOf(text) == 0 )
			{
				return false;
			}
			for ( int i = 0; ( i < this.LengthOf(text) ); i++ )
			{
				char c = text[i];
				if ( ( c < '0' ) || ( c > '9' ) )
				{
					return false;
				}
			}
			return true;
		}
		private Task DeleteBucketAsync ( int listVariant )
		{
			ListObjectsPage machine = default;
			machine.builder = AsyncTaskMethodBuilder.Create();
			machine.owner = this;
			machine.listVariant = listVariant;
			machine.state = -1;
			machine.builder.Start<ListObjectsPage>(ref machine);
			return machine.builder.Task;
		}
		private Task ExecuteRequestAsync ( string bucketName, string uploadId, int maxParts, bool includeFullMetadata, CredentialTypes.ObjectList queryParams, BodyBuilder partMarker )
		{
			ListPartsPage machine = default;
			machine.builder = AsyncTaskMethodBuilder.Create();
			machine.owner = this;
			machine.bucketName = bucketName;
			machine.uploadId = uploadId;
			machine.maxParts = maxParts;
			machine.includeFullMetadata = includeFullMetadata;
			machine.queryParams = queryParams;
			// queryParams and partMarker are handed over as references, so the machine works on
			// the caller's objects.
			machine.partMarker = partMarker;
			machine.state = -1;
			machine.builder.Start<ListPartsPage>(ref machine);
			return machine.builder.Task;
		}
		private Task GetObjectLegalHoldAsync ( string objectKey )
		{
			PendingRequest machine = default;
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.ObjectKey = objectKey;
			machine.State = -1;
			machine.Builder.Start<PendingRequest>(ref machine);
			return machine.Builder.Task;
		}
		/**	*	Reset S3 HttpResponse values */
		private void ResetState2 ()
		{
			// Clears values taken from the previous response: the two counters become 0, the
			// string fields become empty, and destinationText and the signer's response data are
			// cleared.
			this.LastModifiedTicks = 0L;
			this.maxPartSize = 0L;
			this.clientId = "";
			this.clientSecret = "";
			this.deviceCode = "";
			this.accessToken = "";
			this.redirectUri = "";
			this.accessTokenResult = "";
			this.refreshToken = "";
			this.destinationText.Clear();
			this.signer.ClearResponse();
		}
		private Task CloseAsync ()
		{
			SendRequestStateMachine machine = default;
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.State = -1;
			machine.Builder.Start<SendRequestStateMachine>(ref machine);
			return machine.Builder.Task;
		}
		public Task UploadPartCopyAsync ( int metadataVersion, long cacheUntil, long tokenTtlSeconds, SecuritySettings proxy, HttpHandler handlerConfig, BodyBuilder tokenBuilder, long [] tokenExpiryMs, BodyBuilder accessKeyBuilder, BodyBuilder secretKeyBuilder, BodyBuilder sessionTokenBuilder, long [] expiresAtMs )
		{
			// Unlike the other launchers, no client is stored in this machine. The builders and
			// long arrays are references that the machine can fill for the caller.
			FetchInstanceCredentialsStateMachine machine = default;
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.MetadataVersion = metadataVersion;
			machine.CacheUntil = cacheUntil;
			machine.TokenTtlSeconds = tokenTtlSeconds;
			machine.Proxy = proxy;
			machine.HandlerConfig = handlerConfig;
			machine.TokenBuilder = tokenBuilder;
			machine.TokenExpiryMs = tokenExpiryMs;
			machine.AccessKeyBuilder = accessKeyBuilder;
			machine.SecretKeyBuilder = secretKeyBuilder;
			machine.SessionTokenBuilder = sessionTokenBuilder;
			machine.ExpiresAtMs = expiresAtMs;
			machine.State = -1;
			machine.Builder.Start<FetchInstanceCredentialsStateMachine>(ref machine);
			return machine.Builder.Task;
		}
		public Task AbortMultipartUploadAsync ()
		{
			FetchContainerCredentialsStateMachine machine = default;
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.State = -1;
			machine.Builder.Start<FetchContainerCredentialsStateMachine>(ref machine);
			return machine.Builder.Task;
		}
		public Task CompleteMultipartUploadAsync ()
		{
			AssumeRoleStateMachine machine = default;
			machine.builder = AsyncTaskMethodBuilder.Create();
			machine.client = this;
			machine.state = -1;
			machine.builder.Start<AssumeRoleStateMachine>(ref machine);
			return machine.builder.Task;
		}
		public Task CreateMultipartUploadAsync ()
		{
			AssumeRoleWithSamlStateMachine machine = default;
			machine.builder = AsyncTaskMethodBuilder.Create();
			machine.client = this;
			machine.state = -1;
			machine.builder.Start<AssumeRoleWithSamlStateMachine>(ref machine);
			return machine.builder.Task;
		}
		public Task GetBucketLocationAsync ()
		{
			EmptyStateMachine machine = default;
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.State = -1;
			machine.Builder.Start<EmptyStateMachine>(ref machine);
			return machine.Builder.Task;
		}
		public Task SetBucketTagsAsync ( string clientName )
		{
			RegisterClientStateMachine machine = default;
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.ClientName = clientName;
			machine.State = -1;
			machine.Builder.Start<RegisterClientStateMachine>(ref machine);
			return machine.Builder.Task;
		}
		public Task GetBucketLifecycleAsync ()
		{
			CreateTokenMachine machine = default;
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.State = -1;
			machine.Builder.Start<CreateTokenMachine>(ref machine);
			return machine.Builder.Task;
		}
		public Task GetBucketCorsAsync ()
		{
			FetchRoleCredentialsMachine machine = default;
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.State = -1;
			machine.Builder.Start<FetchRoleCredentialsMachine>(ref machine);
			return machine.Builder.Task;
		}
		private Task GetBucketEncryptionAsync ()
		{
			ListBucketsStateMachine machine = default;
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.State = -1;
			machine.Builder.Start<ListBucketsStateMachine>(ref machine);
			return machine.Builder.Task;
		}
		private Task GetBucketLoggingAsync ()
		{
			ListDirectoryBucketsStateMachine machine = default;
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.State = -1;
			machine.Builder.Start<ListDirectoryBucketsStateMachine>(ref machine);
			return machine.Builder.Task;
		}
		private Task PutObjectWithMetadataAsync ( string bucketName, string endpoint, string regionName, T0 target )
		{
			LoadBucketInfoStateMachine machine = default;
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.BucketName = bucketName;
			machine.Endpoint = endpoint;
			machine.Region = regionName;
			machine.Target = target;
			machine.State = -1;
			machine.Builder.Start<LoadBucketInfoStateMachine>(ref machine);
			return machine.Builder.Task;
		}
		private void CollectUserMetadata ()
		{
			// Copies response headers whose names begin with "x-amz-meta-" or "x-goog-meta-" (11
			// and 12 characters) into the custom headers under their full prefixed names.
			CredentialTypes.ObjectList headers = this.GetResponseHeaders();
			for ( int i = 0; ( i < headers.Count ); i++ )
			{
				HeaderEntry header = (HeaderEntry)headers[i];
				string name = header.GetName();
				if ( ( this.CompareStart("x-amz-meta-", name, 11) == 0 ) ||
					( this.CompareStart("x-goog-meta-", name, 12) == 0 ) )
				{
					this.AddCustomHeader(name, header.GetValue());
				}
			}
		}
		private Task DeleteObjectVersionAsync ( string prefix, bool includePrefixes )
		{
			ObjectListReader machine = default;
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Prefix = prefix;
			machine.IncludePrefixes = includePrefixes;
			machine.State = -1;
			machine.Builder.Start<ObjectListReader>(ref machine);
			return machine.Builder.Task;
		}
		private Task PutObjectStreamAsync ( string key, T1 target )
		{
			KeyValueStateMachine machine = default;
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Key = key;
			machine.Target = target;
			machine.State = -1;
			machine.Builder.Start<KeyValueStateMachine>(ref machine);
			return machine.Builder.Task;
		}
		private void ApplyObjectHeaders ( string name, string versionId, T1 target )
		{
			// The delete marker is true only when the header equals "true" ignoring case. The
			// storage class header name depends on code 2, a non-empty versionId argument takes
			// priority over the response header, and an empty storage class is stored as
			// "STANDARD".
			target.SetDeleteMarker(this.CompareIgnoreCase("true", this.GetResponseHeader("x-amz-delete-marker")) == 0);
			target.SetETag(this.GetResponseHeader(this.ETagHeader));
			target.SetLastModified(this.GetResponseHeader(this.LastModifiedHeader));
			target.SetName(name);
			target.SetSize(this.ParseSize(this.GetResponseHeader(this.ContentLengthHeader)));
			target.SetStorageClass(this.GetResponseHeader(this.addressingStyle != 2 ? this.AmzStorageClassHeader : "x-goog-storage-class"));
			target.SetVersionId(this.LengthOf(versionId) == 0 ? this.GetResponseHeader(this.AmzVersionIdHeader) : versionId);
			if ( this.LengthOf(target.GetStorageClass()) == 0 )
			{
				target.SetStorageClass("STANDARD");
			}
		}
		private Task ListObjectVersionsAsync ( CredentialTypes.ObjectList parts, bool logEnabled )
		{
			ListPartsReader machine = default;
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Parts = parts;
			machine.LogEnabled = logEnabled;
			machine.State = -1;
			machine.Builder.Start<ListPartsReader>(ref machine);
			return machine.Builder.Task;
		}
		private Task PostObjectAsync ( string key, string partTag, string partHash, string partStamp, T2 part )
		{
			PartReader machine = default;
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Key = key;
			machine.PartTag = partTag;
			machine.PartHash = partHash;
			machine.PartStamp = partStamp;
			machine.Part = part;
			machine.State = -1;
			machine.Builder.Start<PartReader>(ref machine);
			return machine.Builder.Task;
		}
		private Task SetObjectRetentionAsync ( string key, long partSize )
		{
			UploadObjectStateMachine machine = default;
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Key = key;
			machine.PartSize = partSize;
			machine.State = -1;
			machine.Builder.Start<UploadObjectStateMachine>(ref machine);
			return machine.Builder.Task;
		}
		protected internal Task GetPartsAsync ( string key, int length, bool includeMd5 )
		{
			PutObjectStateMachine machine = default;
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Key = key;
			machine.Length = length;
			// includeMd5 is set through a lower-case field, unlike the machine's other fields.
			machine.includeMd5 = includeMd5;
			machine.State = -1;
			machine.Builder.Start<PutObjectStateMachine>(ref machine);
			return machine.Builder.Task;
		}
		protected internal void EnsureBucketSet ()
		{
			// endpointDomain holds the bucket name; an empty one throws ErrorBucketRequired before
			// any URL is built, which PresignGetUrl relies on by calling this before building its
			// URL.
			if ( this.endpointDomain.Length() == 0 )
			{
				throw new OAuthException (ErrorBucketRequired, "Bucket must be set before attempting this action.");
			}
		}
	}
}
