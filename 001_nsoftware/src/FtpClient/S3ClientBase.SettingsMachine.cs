/*
 * Turns named settings into reads and writes on an S3ClientBase instance, and sends two kinds of
 * server-side copy request, all as async state machines nested in the class.
 * StringResultStateMachine tests the name in Source against a long chain of names; each match
 * either turns an owner field or getter into a string result or stores a value taken from Source
 * into the owner, and any name left over goes to BaseExecuteAsync. CopyObjectStateMachine2 and
 * CopyPartStateMachine check their inputs, build a request path and a copy-source value in
 * BodyBuilders, add headers through _Nri and send the request with _s5g. Each machine keeps its
 * pending awaiter and a State number between MoveNext calls, so it can pick up after an await.
 * While running, State is -1, and it is set to -2 once the task has finished or failed.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FtpClient {

#pragma warning disable CS1591

internal abstract partial class S3ClientBase<T0, T1, T2> : ClientBase where T0 : ClientSettings where T1 : IObjectReference where T2 : IPartInfo {
  private partial struct StringResultStateMachine : IAsyncStateMachine {
    /// <summary>
    /// Any State that matches no numbered case starts the dispatch from the top. States 0 to 4
    /// resume at one of the five await points below. Each resume case clears its stored awaiter and
    /// sets State to -1 before GetResult, so a faulted task rethrows into the catch with the
    /// machine already marked as running.
    /// </summary>
    void IAsyncStateMachine.MoveNext() {
      S3ClientBase<T0, T1, T2> owner = Owner;
      // result is a local, so it starts as an empty string on every entry, resumes included. A
      // write branch, and a PartInfo or Prefix lookup whose index is out of range, therefore
      // completes with "".
      string result = "";
      try {
        switch (State) {
          case 0: {
            // Resumes after the UploadAsync started by an AWSProfile write. No value is produced,
            // so the task completes with the empty result.
            TaskAwaiter awaiter = voidAwaiter;
            voidAwaiter = default(TaskAwaiter);
            State = -1;
            awaiter.GetResult();
            break;
          }
          case 1: {
            // Resumes after signer._s6g has filled the reader field, which survives the await
            // because it is a field and not a local. The profile names are then joined into the
            // result.
            TaskAwaiter awaiter = voidAwaiter;
            voidAwaiter = default(TaskAwaiter);
            State = -1;
            awaiter.GetResult();
            result = JoinProfileNames();
            break;
          }
          case 2: {
            // Resumes after IsValidAsync from an EnableTransferAcceleration read and maps the bool
            // onto "True" or "False".
            TaskAwaiter<bool> awaiter = boolAwaiter;
            boolAwaiter = default(TaskAwaiter<bool>);
            State = -1;
            result = awaiter.GetResult() ? "True" : "False";
            break;
          }
          case 3: {
            // Resumes after SetVerificationAsync from an EnableTransferAcceleration write, leaving
            // the result empty.
            TaskAwaiter awaiter = voidAwaiter;
            voidAwaiter = default(TaskAwaiter);
            State = -1;
            awaiter.GetResult();
            break;
          }
          case 4: {
            // Resumes after the BaseExecuteAsync fallback and passes its string through unchanged.
            TaskAwaiter<string> awaiter = stringAwaiter;
            stringAwaiter = default(TaskAwaiter<string>);
            State = -1;
            result = awaiter.GetResult();
            break;
          }
          default:
            // Only the first branch whose name Source._I0d accepts runs. Inside a paired branch,
            // Source._odf() chooses between filling result from the owner and assigning the owner
            // from a value pulled from Source with _hvi, _irB, _TOg, _n2c or _KzC.
            if (Source._I0d("AWSProfile")) {
              if (Source._odf()) {
                result = owner.GetSecretAccessKey();
              } else {
                // If UploadAsync has not finished, State 0 and the stored awaiter hand this struct
                // to Builder, and the method returns. Builder calls MoveNext again when the task
                // completes, and that call lands in case 0.
                TaskAwaiter awaiter = owner.UploadAsync(Source._hvi()).GetAwaiter();
                if (!awaiter.IsCompleted) {
                  State = 0;
                  voidAwaiter = awaiter;
                  Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                  return;
                }
                awaiter.GetResult();
              }
            } else if (Source._I0d("AWSProfileDir")) {
              if (Source._odf()) {
                result = owner.sourceBucketText._B2i();
              } else {
                owner.SetSourceBucket(Source._hvi());
              }
            } else if (Source._I0d("ListAWSProfiles")) {
              // Each ListAWSProfiles request gets a fresh ParameterList, so no names from an
              // earlier call remain in the joined text.
              reader = new ParameterList();
              TaskAwaiter awaiter = owner.signer._s6g(Source._KzC(), reader).GetAwaiter();
              if (!awaiter.IsCompleted) {
                State = 1;
                voidAwaiter = awaiter;
                Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                return;
              }
              awaiter.GetResult();
              result = JoinProfileNames();
            } else if (Source._I0d("AutoDetectSigningRegion")) {
              if (Source._odf()) {
                result = owner.userRegionSet ? "True" : "False";
              } else {
                owner.userRegionSet = Source._irB();
              }
            } else if (Source._I0d("CloudflareAccountID")) {
              if (Source._odf()) {
                result = owner.GetObjectKey();
              } else {
                owner.SetObjectKey(Source._hvi());
              }
            } else if (Source._I0d("ContentDisposition")) {
              if (Source._odf()) {
                result = owner.GetVersionId();
              } else {
                owner.SetVersionId(Source._hvi());
              }
            } else if (Source._I0d("ContentRange") && Source._odf()) {
              result = owner.delimiterText._B2i();
            } else if (Source._I0d("ContentType")) {
              if (Source._odf()) {
                result = owner.GetPrefix();
              } else {
                owner.SetPrefix(Source._hvi());
              }
            } else if (Source._I0d("CopyPartRange")) {
              if (Source._odf()) {
                // The ?? "" turns a null from _B2i into an empty string, which none of the other
                // _B2i reads in this chain do.
                result = owner.markerText._B2i() ?? "";
              } else {
                owner.markerText._ucc(Source._hvi());
              }
            } else if (Source._I0d("CustomHTTPMethod")) {
              if (Source._odf()) {
                result = owner.ContinuationText._B2i();
              } else {
                owner.ContinuationText._ucc(Source._hvi());
              }
            } else if (Source._I0d("EnableTransferAcceleration")) {
              if (Source._odf()) {
                // A read of this setting is awaited through IsValidAsync. If it is still pending,
                // State 2 makes the next MoveNext resume in case 2.
                TaskAwaiter<bool> awaiter = owner.IsValidAsync().GetAwaiter();
                if (!awaiter.IsCompleted) {
                  State = 2;
                  boolAwaiter = awaiter;
                  Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                  return;
                }
                result = awaiter.GetResult() ? "True" : "False";
              } else {
                // A write is awaited through SetVerificationAsync. A pending task resumes in case
                // 3, and a failure surfaces through GetResult into the catch.
                TaskAwaiter awaiter = owner.SetVerificationAsync(Source._irB()).GetAwaiter();
                if (!awaiter.IsCompleted) {
                  State = 3;
                  voidAwaiter = awaiter;
                  Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                  return;
                }
                awaiter.GetResult();
              }
            } else if (Source._I0d("EnforceBucketNameRestrictions")) {
              if (Source._odf()) {
                result = owner.validateBucketNames ? "True" : "False";
              } else {
                owner.validateBucketNames = Source._irB();
              }
            } else if (Source._I0d("ETag") && Source._odf()) {
              result = owner.uploadIdText._B2i();
            } else if (Source._I0d("ForceDeleteNonEmptyBuckets")) {
              if (Source._odf()) {
                result = owner.ReuseConnections.ToString();
              } else {
                owner.ReuseConnections = Source._irB();
              }
            } else if (Source._I0d("FragmentSize")) {
              if (Source._odf()) {
                result = owner.GetFragmentSize().ToString();
              } else {
                owner.SetFragmentSize(Source._TOg());
              }
            } else if (Source._I0d("IfMatch")) {
              if (Source._odf()) {
                result = owner.signatureText._B2i();
              } else {
                owner.signatureText._ucc(Source._hvi());
              }
            } else if (Source._I0d("OverwriteRemote")) {
              if (Source._odf()) {
                result = owner.needsReset ? "True" : "False";
              } else {
                owner.needsReset = Source._irB();
              }
            } else if (Source._I0d("IncludeContentMD5")) {
              if (Source._odf()) {
                result = owner.isCompleted ? "True" : "False";
              } else {
                owner.isCompleted = Source._irB();
              }
            } else if (Source._I0d("IncludeObjectMD5")) {
              if (Source._odf()) {
                result = owner.SkipChecksum ? "True" : "False";
              } else {
                owner.SkipChecksum = Source._irB();
              }
            } else if (Source._I0d("IncludePartMD5")) {
              if (Source._odf()) {
                result = owner.isPaused ? "True" : "False";
              } else {
                owner.isPaused = Source._irB();
              }
            } else if (Source._I0d("LastCanonicalRequest") && Source._odf()) {
              result = owner.signer._2jA();
            } else if (Source._I0d("LastPartInfo") && Source._odf()) {
              // Returns CustomUserAgent, which CopyPartStateMachine sets to the part number, a
              // semicolon and the processed ETag after each successful part copy.
              result = owner.CustomUserAgent;
            } else if (Source._I0d("LastStringToSign") && Source._odf()) {
              result = owner.signer._TaA();
            } else if (Source._I0d("MaxObjects")) {
              if (Source._odf()) {
                result = owner.currentPartIndex.ToString();
              } else {
                owner.currentPartIndex = Source._TOg();
              }
            } else if (Source._I0d("MaxParts")) {
              if (Source._odf()) {
                result = owner.nextPartIndex.ToString();
              } else {
                owner.nextPartIndex = Source._TOg();
              }
            } else if (Source._I0d("MaxBuckets")) {
              if (Source._odf()) {
                result = owner.currentFragment.ToString();
              } else {
                owner.currentFragment = Source._TOg();
              }
            } else if (Source._I0d("BucketMarker")) {
              if (Source._odf()) {
                result = owner.checksumText._B2i();
              } else {
                owner.checksumText._ucc(Source._hvi());
              }
            } else if (Source._I0d("BucketRegion") && Source._odf()) {
              // The index from Source._hpC() must lie in 0 up to Count minus 1 of
              // GetPendingRequests; anything else throws OAuthException 605. With three pending
              // requests, for example, only 0, 1 and 2 pass, and 3 or -1 throw.
              int index = Source._hpC();
              if (index < 0 || index >= owner.GetPendingRequests().Count) {
                throw new OAuthException(605, "Invalid index.");
              }
              // The element is cast to T0 before GetEndpoint is called. If the element is not a
              // T0, the cast throws, and that exception completes the task as faulted through the
              // catch below.
              result = ((T0)owner.GetPendingRequests()[index]).GetEndpoint();
            } else if (Source._I0d("OracleNamespace")) {
              if (Source._odf()) {
                result = owner.GetCopySource();
              } else {
                owner.SetCopySource(Source._hvi());
              }
            } else if (Source._I0d("PartInfoCount")) {
              if (Source._odf()) {
                // This is the same list CopyPartStateMachine appends to for ProviderCloudflare and ProviderOortech.
                result = owner.PartList._31c().ToString();
              } else {
                // A write passes the int from Source._TOg() to PartList._W5f rather than assigning
                // a count directly.
                owner.PartList._W5f(Source._TOg());
              }
            } else if (Source._I0d("PartInfo")) {
              // Unlike BucketRegion, an index outside the list is ignored without an exception for
              // both reading and writing. With two entries, index 2 leaves PartList unchanged and
              // the result empty.
              int index = Source._hpC();
              if (index >= 0 && index < owner.PartList._31c()) {
                if (Source._odf()) {
                  result = owner.PartList._pBF(index);
                } else {
                  // A write replaces the entry at that index with the string from Source._KzC().
                  owner.PartList._NmB(index, Source._KzC());
                }
              }
            } else if (Source._I0d("PrefixCount") && Source._odf()) {
              result = owner.partTracker._31c().ToString();
            } else if (Source._I0d("Prefix") && Source._odf()) {
              // Prefix has no write path. Out-of-range indexes return the empty result instead of
              // throwing.
              int index = Source._hpC();
              if (index >= 0 && index < owner.partTracker._31c()) {
                result = owner.partTracker._pBF(index);
              }
            } else if (Source._I0d("ProductToken")) {
              if (Source._odf()) {
                result = owner.rangeText._B2i();
              } else {
                owner.rangeText._ucc(Source._hvi());
              }
            } else if (Source._I0d("Region")) {
              if (Source._odf()) {
                result = owner.GetLocation();
              } else {
                owner.SetLocation(Source._hvi());
              }
            } else if (Source._I0d("ResponseCacheControl")) {
              if (Source._odf()) {
                result = owner.headerNamesText._B2i();
              } else {
                owner.headerNamesText._ucc(Source._hvi());
              }
            } else if (Source._I0d("ResponseContentDisposition")) {
              if (Source._odf()) {
                result = owner.encryptionKeyText._B2i();
              } else {
                owner.encryptionKeyText._ucc(Source._hvi());
              }
            } else if (Source._I0d("ResponseContentEncoding")) {
              if (Source._odf()) {
                result = owner.customerKeyText._B2i();
              } else {
                owner.customerKeyText._ucc(Source._hvi());
              }
            } else if (Source._I0d("ResponseContentLanguage")) {
              if (Source._odf()) {
                result = owner.keyMd5Text._B2i();
              } else {
                owner.keyMd5Text._ucc(Source._hvi());
              }
            } else if (Source._I0d("ResponseContentType")) {
              if (Source._odf()) {
                result = owner.metadataText._B2i();
              } else {
                owner.metadataText._ucc(Source._hvi());
              }
            } else if (Source._I0d("ResponseExpires")) {
              if (Source._odf()) {
                result = owner.websiteRedirectText._B2i();
              } else {
                owner.websiteRedirectText._ucc(Source._hvi());
              }
            } else if (Source._I0d("ResumableUploadState")) {
              if (Source._odf()) {
                // Reading yields the text from ResumableState, and writing passes a string back to
                // RestoreResumableState, so the two calls form a save-and-restore pair.
                result = owner.ResumableState();
              } else {
                owner.RestoreResumableState(Source._hvi());
              }
            } else if (Source._I0d("SendObjectACLs")) {
              if (Source._odf()) {
                result = owner.useFragmentUpload ? "True" : "False";
              } else {
                owner.useFragmentUpload = Source._irB();
              }
            } else if (Source._I0d("SessionToken")) {
              if (Source._odf()) {
                result = owner.destinationText._B2i();
              } else {
                owner.destinationText._ucc(Source._hvi());
              }
            } else if (Source._I0d("SignatureVersion")) {
              if (Source._odf()) {
                result = owner.signatureVersion._B2i();
              } else {
                owner.signatureVersion._ucc(Source._hvi());
              }
            } else if (Source._I0d("SignCustomRequest")) {
              if (Source._odf()) {
                result = owner.UseMultipartUpload ? "True" : "False";
              } else {
                owner.UseMultipartUpload = Source._irB();
              }
            } else if (Source._I0d("SigningTime")) {
              if (Source._odf()) {
                result = owner.bytesUploaded.ToString();
              } else {
                // This branch and SimpleUploadLimit and IMDSv2SessionTokenDuration take their
                // values from Source._n2c() and hold them as long, where the other numeric
                // settings use int values from _TOg().
                owner.bytesUploaded = Source._n2c();
              }
            } else if (Source._I0d("SimpleUploadLimit")) {
              if (Source._odf()) {
                long limit = owner.GetSimpleUploadLimit();
                result = limit.ToString();
              } else {
                owner.SetSimpleUploadLimit(Source._n2c());
              }
            } else if (Source._I0d("StorageClass")) {
              if (Source._odf()) {
                result = owner.LastErrorText._B2i();
              } else {
                // A value whose first character is an ASCII digit from 0 to 9 is rejected with
                // OAuthException 202 before anything is stored. An empty value passes this check,
                // and Source._hvi() is called again for each test and for the store.
                if (Source._hvi().Length > 0 && Source._hvi()[0] >= '0' && Source._hvi()[0] <= '9') {
                  throw new OAuthException(202, "Invalid StorageClass value, must be set to a StorageClass name");
                }
                // When addressingStyle is 7, the trimmed value is kept in lower case, and
                // otherwise in upper case. Both use the invariant culture, so the stored text does
                // not depend on the machine's locale. For example, " standard_ia " becomes
                // "STANDARD_IA" for any other style.
                if (owner.addressingStyle == 7) {
                  owner.LastErrorText._ucc(Source._hvi().Trim().ToLower(CultureInfo.InvariantCulture));
                } else {
                  owner.LastErrorText._ucc(Source._hvi().Trim().ToUpper(CultureInfo.InvariantCulture));
                }
              }
            } else if (Source._I0d("StorePrefixList")) {
              if (Source._odf()) {
                result = owner.GetAllowOverwrite() ? "True" : "False";
              } else {
                owner.SetAllowOverwrite(Source._irB());
              }
            } else if (Source._I0d("URL") || Source._I0d("ServiceProviderURL")) {
              if (Source._odf()) {
                result = owner.GetEndpoint();
              } else {
                owner.SetEndpoint(Source._hvi());
              }
            } else if (Source._I0d("UseEC2RoleCreds") || Source._I0d("UseEC2RoleCredentials")) {
              if (Source._odf()) {
                result = owner.verifyChecksums ? "True" : "False";
              } else {
                owner.verifyChecksums = Source._irB();
              }
            } else if (Source._I0d("UseECSRoleCreds") || Source._I0d("UseECSRoleCredentials")) {
              if (Source._odf()) {
                result = owner.useVirtualHost ? "True" : "False";
              } else {
                owner.useVirtualHost = Source._irB();
              }
            } else if (Source._I0d("UseAnonymousAuthentication")) {
              if (Source._odf()) {
                result = owner.skipRequest ? "True" : "False";
              } else {
                owner.skipRequest = Source._irB();
              }
            } else if (Source._I0d("UseFirewallForEC2CredsRetrieval")) {
              if (Source._odf()) {
                result = owner.isRetrying ? "True" : "False";
              } else {
                owner.isRetrying = Source._irB();
              }
            } else if (Source._I0d("IMDSVersion")) {
              if (Source._odf()) {
                result = owner.maxRetryAttempts.ToString();
              } else {
                owner.maxRetryAttempts = Source._TOg();
              }
            } else if (Source._I0d("IMDSv2SessionTokenDuration")) {
              if (Source._odf()) {
                result = owner.urlExpirySeconds.ToString();
              } else {
                owner.urlExpirySeconds = Source._n2c();
              }
            } else if (Source._I0d("UseLegacyListObjectsAPI")) {
              if (Source._odf()) {
                result = owner.UseAccelerate ? "True" : "False";
              } else {
                owner.UseAccelerate = Source._irB();
              }
            } else if (Source._I0d("UseServerSideEncryption")) {
              if (Source._odf()) {
                result = owner.GetUseDualStack() ? "True" : "False";
              } else {
                owner.SetUseDualStack(Source._irB());
              }
            } else if (Source._I0d("UserToken")) {
              if (Source._odf()) {
                result = owner.lastModifiedText._B2i();
              } else {
                owner.lastModifiedText._ucc(Source._hvi());
              }
            } else if (Source._I0d("UseTransferAcceleration")) {
              if (Source._odf()) {
                result = owner.UseCustomDomain ? "True" : "False";
              } else {
                owner.SetUseCustomDomain(Source._irB());
              }
            } else if (Source._I0d("UseVirtualHosting")) {
              if (Source._odf()) {
                result = owner.GetAllowRetry() ? "True" : "False";
              } else {
                owner.SetAllowRetry(Source._irB());
              }
            } else if (Source._I0d("EncodeSlashInObjectName")) {
              if (Source._odf()) {
                result = owner.useRequesterPays ? "True" : "False";
              } else {
                owner.useRequesterPays = Source._irB();
              }
            } else if (Source._I0d("AccessPolicyBody")) {
              if (Source._odf()) {
                result = owner.secretKeyText._B2i();
              } else {
                owner.secretKeyText._ucc(Source._hvi());
              }
            } else if (Source._I0d("AssumeRoleARN")) {
              if (Source._odf()) {
                result = owner.keyPrefixText._B2i();
              } else {
                owner.keyPrefixText._ucc(Source._hvi());
              }
            } else if (Source._I0d("AssumeRoleSessionName")) {
              if (Source._odf()) {
                result = owner.deleteMarkerText._B2i();
              } else {
                owner.deleteMarkerText._ucc(Source._hvi());
              }
            } else if (Source._I0d("AssumeRoleDuration")) {
              if (Source._odf()) {
                result = owner.logLevel.ToString();
              } else {
                owner.logLevel = Source._TOg();
              }
            } else if (Source._I0d("AssumeRolePrincipalARN")) {
              if (Source._odf()) {
                result = owner.contentType;
              } else {
                // From here the branches store the raw string from Source._KzC() in plain fields
                // and return it as is, without a _B2i wrapper. A field that holds null completes
                // the task with null rather than "".
                owner.contentType = Source._KzC();
              }
            } else if (Source._I0d("AssumeRoleSAMLAssertion")) {
              if (Source._odf()) {
                result = owner.contentEncoding;
              } else {
                owner.contentEncoding = Source._KzC();
              }
            } else if (Source._I0d("ADFSSTSEndpoint")) {
              if (Source._odf()) {
                result = owner.cacheControl;
              } else {
                owner.cacheControl = Source._KzC();
              }
            } else if (Source._I0d("ADFSRelyingParty")) {
              if (Source._odf()) {
                result = owner.contentLanguage;
              } else {
                owner.contentLanguage = Source._KzC();
              }
            } else if (Source._I0d("ADFSAuthScheme")) {
              if (Source._odf()) {
                result = owner.maxConcurrentStreams.ToString();
              } else {
                owner.maxConcurrentStreams = Source._TOg();
              }
            } else if (Source._I0d("ADFSUser")) {
              if (Source._odf()) {
                result = owner.userAgent;
              } else {
                owner.userAgent = Source._KzC();
              }
            } else if (Source._I0d("ADFSPassword")) {
              if (Source._odf()) {
                result = owner.region2;
              } else {
                owner.region2 = Source._KzC();
              }
            } else if (Source._I0d("UseDirectoryBuckets")) {
              if (Source._odf()) {
                // bool.ToString gives "True" or "False", the same strings the other boolean
                // branches build with the conditional operator.
                result = owner.isTransferComplete.ToString();
              } else {
                owner.isTransferComplete = Source._irB();
              }
            } else {
              // Any name the chain did not claim, including a write to a read-only name, goes to
              // BaseExecuteAsync. Its string becomes the result, either here or after resuming in
              // case 4.
              TaskAwaiter<string> awaiter = owner.BaseExecuteAsync(Source).GetAwaiter();
              if (!awaiter.IsCompleted) {
                State = 4;
                stringAwaiter = awaiter;
                Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                return;
              }
              result = awaiter.GetResult();
            }
            break;
        }
      } catch (Exception exception) {
        // Every failure, including the OAuthException values thrown above, faults the returned
        // task through Builder instead of escaping MoveNext. State -2 marks the machine as done.
        State = -2;
        Builder.SetException(exception);
        return;
      }
      State = -2;
      // The success path reaches this point only when no await left early, so result holds
      // whatever the chosen branch produced.
      Builder.SetResult(result);
    }

    /// <summary>
    /// reader holds entries in pairs at even and odd positions. For each pair whose even entry is
    /// empty, the odd entry is appended with a CRLF. Entries "", "default", "x", "skip", "", "dev"
    /// give "default\r\ndev\r\n", and an empty reader gives "".
    /// </summary>
    string JoinProfileNames() {
      string text = "";
      for (int i = 0; i < reader._31c(); i += 2) {
        if (reader._pBF(i).Length == 0) {
          text = string.Concat(text, reader._pBF(i + 1), "\r\n");
        }
      }
      return text;
    }

    /// <summary>
    /// Forwards to Builder, which keeps the boxed copy of this struct so later resumes run on that
    /// copy.
    /// </summary>
    [DebuggerHidden]
    void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
      => Builder.SetStateMachine(stateMachine);
  }

  /// <summary>
  /// Copies SourceObject from the bucket in endpointDomain to DestObjectName in DestBucket with one
  /// request, then awaits CloseStreamAsync. There are two await points, at State 0 after the
  /// request and State 1 after the close, and both share pendingAwaiter because each is a plain
  /// TaskAwaiter.
  /// </summary>
  [StructLayout(LayoutKind.Auto)]
  private struct CopyObjectStateMachine2 : IAsyncStateMachine {
    public int State;
    public AsyncTaskMethodBuilder Builder;
    public S3ClientBase<T0, T1, T2> Owner;
    public string DestObjectName;
    public string DestBucket;
    public string SourceObject;
    private TaskAwaiter pendingAwaiter;

    void IAsyncStateMachine.MoveNext() {
      S3ClientBase<T0, T1, T2> owner = Owner;
      try {
        TaskAwaiter awaiter;
        // State 1 resumes after CloseStreamAsync and jumps straight to the final GetResult. State
        // 0 resumes after the copy request and continues at the GetResult that comes before
        // CloseStreamAsync.
        if (State == 1) {
          awaiter = pendingAwaiter;
          pendingAwaiter = default(TaskAwaiter);
          State = -1;
        } else {
          if (State == 0) {
            awaiter = pendingAwaiter;
            pendingAwaiter = default(TaskAwaiter);
            State = -1;
          } else {
            // The checks run before any builder or header is touched, so a missing bucket or
            // DestObjectName throws without leaving headers behind.
            owner.EnsureBucketSet();
            owner._X4i(DestObjectName, "DestObjectName must be specified when calling this method.", true);
            // When owner._rCb(DestBucket) is 0, DestBucket is replaced with endpointDomain's text.
            // That is also the bucket placed in the copy source below, so the copy stays within
            // one bucket.
            if (owner._rCb(DestBucket) == 0) {
              DestBucket = owner.endpointDomain._B2i();
            }
            BodyBuilder requestPath = new BodyBuilder();
            BodyBuilder copySource = new BodyBuilder();
            owner.BuildRequestUrl(DestBucket, DestObjectName, requestPath);
            // copySource is built as "/", then endpointDomain's text, then '/', then SourceObject,
            // with _8Kb appending the two names.
            copySource._ucc("/");
            copySource._8Kb(owner.endpointDomain._B2i());
            copySource._WbD('/');
            copySource._8Kb(SourceObject);
            // When requestTagText._hrb() is above 0, its text travels with the copy source. For
            // every addressingStyle other than 2, it is appended after ?versionId=. For style 2,
            // it goes into the x-goog-copy-source-generation header instead, and copySource is
            // left as is.
            if (owner.requestTagText._hrb() > 0) {
              if (owner.addressingStyle != 2) {
                copySource._Xud("?versionId=");
                copySource._8Kb(owner.requestTagText._B2i());
              } else {
                owner._Nri("x-goog-copy-source-generation", owner.requestTagText._B2i());
              }
            }
            // The checksum header is applied only when useFragmentUpload is set and
            // addressingStyle is neither 4 nor ProviderCloudflare.
            if (owner.useFragmentUpload && owner.addressingStyle != 4 && owner.addressingStyle != ProviderCloudflare) {
              owner.ApplyChecksumHeader();
            }
            // The copy-source header is added after the version suffix, so the header carries it.
            owner._Nri(AmzCopySourceHeader, copySource._B2i());
            // LastErrorText, the field the StorageClass setting stores, is sent as the storage
            // class header when it is non-empty, except for addressingStyle 7.
            if (owner.LastErrorText._hrb() > 0 && owner.addressingStyle != 7) {
              owner._Nri(AmzStorageClassHeader, owner.LastErrorText._B2i());
            }
            // With custom headers present, the REPLACE metadata directive is sent and
            // ApplyUserMetadata adds the metadata. Without them, no directive header is sent.
            if (owner.customHeaders.Count > 0) {
              owner._Nri(AmzMetadataDirectiveHeader, "REPLACE");
              owner.ApplyUserMetadata();
            }
            // The AES256 server-side encryption header is added only when UseDualStack is set and
            // addressingStyle is 0.
            if (owner.UseDualStack && owner.addressingStyle == 0) {
              owner._Nri(AmzServerSideEncryptionHeader, "AES256");
            }
            // The request is sent with _s5g using the built path, 5 and an empty string. A pending
            // task parks the machine in State 0.
            awaiter = owner._s5g(requestPath._B2i(), 5, "").GetAwaiter();
            if (!awaiter.IsCompleted) {
              State = 0;
              pendingAwaiter = awaiter;
              Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
              return;
            }
          }
          // GetResult rethrows a failed copy request, so CloseStreamAsync is never started in that
          // case.
          awaiter.GetResult();
          // The second await reuses the same awaiter local and field, and resumes in State 1 if it
          // is still pending.
          awaiter = owner.CloseStreamAsync().GetAwaiter();
          if (!awaiter.IsCompleted) {
            State = 1;
            pendingAwaiter = awaiter;
            Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
            return;
          }
        }
        awaiter.GetResult();
      } catch (Exception exception) {
        State = -2;
        Builder.SetException(exception);
        return;
      }
      State = -2;
      Builder.SetResult();
    }

    [DebuggerHidden]
    void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
      => Builder.SetStateMachine(stateMachine);
  }

  /// <summary>
  /// Copies SourceObjectName, optionally restricted to a byte range, into part PartNumber of the
  /// multipart upload DestUploadId in DestBucket. It then records the part's ETag in
  /// CustomUserAgent and, for some providers, in PartList. There is one await point, so any State
  /// other than 0 starts from the top.
  /// </summary>
  [StructLayout(LayoutKind.Auto)]
  private struct CopyPartStateMachine : IAsyncStateMachine {
    public int State;
    public AsyncTaskMethodBuilder Builder;
    public S3ClientBase<T0, T1, T2> Owner;
    public string SourceObjectName;
    public string DestBucket;
    public string DestObjectName;
    public string DestUploadId;
    public int PartNumber;
    private TaskAwaiter pendingAwaiter;

    void IAsyncStateMachine.MoveNext() {
      S3ClientBase<T0, T1, T2> owner = Owner;
      try {
        TaskAwaiter awaiter;
        if (State != 0) {
          // The provider check and the argument checks run in this order, and the first one that
          // fails throws before the request is built.
          owner.ThrowIfUnsupportedProvider(2);
          owner.EnsureBucketSet();
          owner._X4i(SourceObjectName, "SrcObjectName must be specified when calling this method.", true);
          owner._X4i(DestBucket, "DestBucket must be specified when calling this method.", true);
          owner._X4i(DestObjectName, "DestObjectName must be specified when calling this method.", true);
          // DestUploadId is checked with _wJh, while the other three names go through _X4i.
          owner._wJh(DestUploadId, "DestUploadId must be specified when calling this method.");
          BodyBuilder requestPath = new BodyBuilder();
          BodyBuilder copySource = new BodyBuilder();
          owner.BuildRequestUrl(DestBucket, DestObjectName, requestPath);
          // The part number and the upload id go into the request as parameters next to the path
          // that BuildRequestUrl filled in.
          owner._MOh(PartNumberParam, PartNumber);
          owner._hKc(UploadIdParamName, DestUploadId);
          copySource._ucc("/");
          copySource._8Kb(owner.endpointDomain._B2i());
          copySource._WbD('/');
          copySource._8Kb(SourceObjectName);
          // The copy-source header takes copySource's text at this point. The same builder is then
          // reused for the range: _ucc, the call the settings code uses to store a new value,
          // restarts it with "bytes=", and markerText, which the CopyPartRange setting writes, is
          // appended. A CopyPartRange of "0-99" thus gives a range built from bytes= and 0-99.
          owner._Nri(AmzCopySourceHeader, copySource._B2i());
          if (owner.markerText._hrb() > 0) {
            copySource._ucc("bytes=");
            copySource._Xud(owner.markerText._B2i());
            owner._Nri(AmzCopySourceRangeHeader, copySource._B2i());
          }
          // Only the REPLACE directive is set here; unlike CopyObjectStateMachine2,
          // ApplyUserMetadata is not called.
          if (owner.customHeaders.Count > 0) {
            owner._Nri(AmzMetadataDirectiveHeader, "REPLACE");
          }
          awaiter = owner._s5g(requestPath._B2i(), 5, "").GetAwaiter();
          if (!awaiter.IsCompleted) {
            State = 0;
            pendingAwaiter = awaiter;
            Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
            return;
          }
        } else {
          awaiter = pendingAwaiter;
          pendingAwaiter = default(TaskAwaiter);
          State = -1;
        }
        // GetResult rethrows a failed request, so nothing below runs and CustomUserAgent keeps its
        // previous value.
        awaiter.GetResult();
        // _cwb is called with the response path /CopyPartResult/ETag ahead of the _BQi read on the
        // next line.
        owner._cwb("/CopyPartResult/ETag");
        // The stored text is the part number, a semicolon, and the result of StringUtil._wEH on
        // _BQi() with a double-quote char array, so part 3 gives text starting with "3;".
        // LastPartInfo returns this value.
        owner.CustomUserAgent = string.Concat(PartNumber.ToString(), ";", StringUtil._wEH(owner._BQi(), new char[] { '"' }));
        // Only ProviderCloudflare and ProviderOortech also keep the pair in PartList, where PartInfoCount and
        // PartInfo can read it.
        if (owner.addressingStyle == ProviderCloudflare || owner.addressingStyle == ProviderOortech) {
          owner.PartList._0cH(owner.CustomUserAgent);
        }
      } catch (Exception exception) {
        State = -2;
        Builder.SetException(exception);
        return;
      }
      State = -2;
      Builder.SetResult();
    }

    [DebuggerHidden]
    void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
      => Builder.SetStateMachine(stateMachine);
  }

  [StructLayout(LayoutKind.Auto)]
  private partial struct PutBucketStateMachine : IAsyncStateMachine {
    /// <summary>
    /// State 0 marks a pending await, as in the machines above.
    /// </summary>
    public int State;
    public AsyncTaskMethodBuilder Builder;
    /// <summary>
    /// The S3ClientBase instance this machine works on, held under the name Client where the other
    /// machines use Owner.
    /// </summary>
    public S3ClientBase<T0, T1, T2> Client;
    private TaskAwaiter Awaiter;
  }
}

#pragma warning restore CS1591
}
