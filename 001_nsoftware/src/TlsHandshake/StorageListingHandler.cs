/*
 * Sets up a listing handler on a generic client base: it supplies new request, response and error
 * objects, and keeps one list each of request headers, query parameters and response headers.
 * Configuration entries for two keys are handled here and all other keys are passed to the base
 * class. Notification overrides forward their arguments to an event sink, which is set only when
 * the constructor's first argument implements IFragmentEvents.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake
{
  internal class StorageListingHandler : S3ClientBase<Credentials, StorageObject, ObjectSummary>
  {
    /// <summary>
    /// Stays null unless the constructor sets it, and each forwarding method checks for null first.
    /// </summary>
    private IFragmentEvents eventSink;
    /// <summary>
    /// Each list is created once per instance, and its getter returns that same object, so entries
    /// added through a getter remain for later calls.
    /// </summary>
    private Common.ObjectList requestHeaders = new Common.ObjectList();
    private Common.ObjectList queryParameters = new Common.ObjectList();
    private Common.ObjectList responseHeaders = new Common.ObjectList();


    /// <summary>
    /// The first argument goes to the base constructor and may also become the event sink.
    /// </summary>
    public StorageListingHandler(object e, object o)
      : base(e, o,
          0)
    {
      if (e is IFragmentEvents)
      {
        eventSink = (IFragmentEvents)e;
      }
      CanChangeProvider = true;
    }

    /// <summary>
    /// Each factory returns a new default-constructed object on every call.
    /// </summary>
    protected internal override Credentials CreateRequest()
    {
      return new Credentials();
    }
    protected internal override StorageObject CreateResponse()
    {
      return new StorageObject();
    }
    protected internal override ObjectSummary CreateError()
    {
      return new ObjectSummary();
    }

    protected internal override Common.ObjectList GetRequestHeaders()
    {
      return requestHeaders;
    }
    protected internal override Common.ObjectList GetQueryParameters()
    {
      return queryParameters;
    }
    protected internal override Common.ObjectList GetResponseHeaders2()
    {
      return responseHeaders;
    }

        /// <summary>
        /// For the two keys handled here, a flag entry returns the current value; any other entry
        /// stores its value and returns an empty string.
        /// </summary>
        protected internal override async System.Threading.Tasks.Task<string> ExecuteRequestAsync(ConfigEntry e)
        {
            // This key reads and writes the value behind GetEncryptionAlgorithm and
            // SetEncryptionAlgorithm.
            if (e.KeyEquals("GoogleProjectId"))
            {
                if (e.IsFlag())
                {
                    return GetEncryptionAlgorithm();
                }
                else
                {
                    SetEncryptionAlgorithm(e.GetValue());
                    return "";
                }
            }
            if (e.KeyEquals("OAuthAuthorization"))
            {
                if (e.IsFlag())
                {
                    return GetDescription();
                }
                else
                {
                    SetDescription(e.GetValue());
                    return "";
                }
            }
            // Unmatched keys go to the base implementation, and its result is returned unchanged.
            return await BaseExecuteRequestAsync(e).ConfigureAwait(false);
        }

    /// <summary>
    /// Each override passes its arguments on unchanged and adds the token from
    /// GetCancellationToken; with no sink, the task completes without doing anything.
    /// </summary>
    public override async System.Threading.Tasks.Task CopyObjectAsync(string projectId, string bucketName, string prefix, string delimiter)
    {
      if (eventSink != null)
        await eventSink.FireBucketList(projectId, bucketName, prefix, delimiter, GetCancellationToken()).ConfigureAwait(false);
    }
    /// <summary>
    /// Unlike the other overrides, this one forwards the caller's cancellation token instead of
    /// GetCancellationToken.
    /// </summary>
    public override async System.Threading.Tasks.Task NotifyFragmentComplete(int fragStart, int fragEnd, bool[] completed, System.Threading.CancellationToken cancellationToken)
    {
      if (eventSink != null)
        await eventSink.FireFragmentComplete(fragStart, fragEnd, completed, cancellationToken).ConfigureAwait(false);
    }
    public override async System.Threading.Tasks.Task HeadObjectAsync(string projectId, string bucketName)
    {
      if (eventSink != null)
        await eventSink.FireMetadataList(projectId, bucketName, GetCancellationToken()).ConfigureAwait(false);
    }
    public override async System.Threading.Tasks.Task PostObjectAsync(string projectId, string bucketName, string prefix, long maxResults, string marker, string delimiter, string versions, string tag, string filter, bool includeDeleted, bool includeHidden)
    {
      if (eventSink != null)
        await eventSink.FireObjectList(projectId, bucketName, prefix, maxResults, marker, delimiter, versions, tag, filter, includeDeleted, includeHidden, GetCancellationToken()).ConfigureAwait(false);
    }
    public override async System.Threading.Tasks.Task InitiateMultipartAsync(int partNumber, string objectName, string uploadId, long partSize, string etag, string checksum, string contentType)
    {
      if (eventSink != null)
        await eventSink.FirePartList(partNumber, objectName, uploadId, partSize, etag, checksum, contentType, GetCancellationToken()).ConfigureAwait(false);
    }
    public override async System.Threading.Tasks.Task CompleteMultipartAsync(string projectId, string bucketName)
    {
      if (eventSink != null)
        await eventSink.FirePrefixList(projectId, bucketName, GetCancellationToken()).ConfigureAwait(false);
    }

    /// <summary>
    /// Wraps the base ExecuteRequestAsync so the override above can await it for unmatched keys;
    /// DebuggerHidden keeps the debugger from stepping into this wrapper.
    /// </summary>
    [System.Diagnostics.DebuggerHidden()]
    private System.Threading.Tasks.Task<string> BaseExecuteRequestAsync(ConfigEntry e)
    {
      return base.ExecuteRequestAsync(e);
    }
  }
}
