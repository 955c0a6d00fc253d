/*
 * Builds a time-stamp query from caller data, sends it as an application/timestamp-query body
 * through a transport that subclasses supply, and decodes the reply. Settings live in private
 * fields that Reset returns to their defaults. RequestTimestampAsync runs the steps in order: it
 * builds the query, awaits SendRequestAsync, then parses the reply and keeps it in the response
 * field.
 */
using System;

namespace zalveZo {
  internal abstract class TimestampRequester : Cpd 
  {
    /// <summary>
    /// Restores every setting to the same values as the field initializers and drops any earlier
    /// reply, so an instance can be reused.
    /// </summary>
    public virtual void Reset()
    {
      serverUrl = "http://time.certum.pl/";
      hashAlgorithm = "sha256";
      data = null;
      dataHash = null;
      policy = "";
      nonce = 0L;
      requestCertificate = true;
      response = null;
    }
    
    private const int StatusGranted = 0;
    private const int StatusGrantedWithMods = 1;
    private const int StatusRejection = 2;
    private const int StatusWaiting = 3;
    private const int StatusRevocationWarning = 4;
    private const int StatusRevocationNotification = 5;
    /// <summary>
    /// A precomputed hash takes precedence over raw data, which is then ignored; data is hashed
    /// with hashAlgorithm only when no non-empty hash was given.
    /// </summary>
    private byte[] BuildRequest()
    {
      lA request = new lA();
      request.x.X.f = CEJ.F(hashAlgorithm);
      if (dataHash != null && dataHash.Length != 0)
      {
        request.x.q = dataHash;
      }
      else
      {
        // With neither a hash nor data there is nothing to stamp, so this fails with code 202.
        if (data == null)
          throw new CpJ(202, "Input data can not be empty.");
        request.x.q = YW.V(hashAlgorithm, data);
      }
      if (!CpX.kB(policy))
      {
        request.dmy = policy;
      }
      // A nonce of zero is treated as "no nonce" and left out of the request.
      if (nonce != 0L)
      {
        request.dmz = nonce;
      }
      request.dna = requestCertificate;
      lF writer = new lF();
      request.p(writer);
      return writer.St();
    }
    /// <summary>
    /// Only status 2 or a reply without a token is treated as failure; other statuses, such as 1,
    /// are accepted.
    /// </summary>
    private void ParseResponse(byte[] reply)
    {
      response = new lb();
      lg reader = new lg(reply);
      response.y(reader);
      int status = response.W.V;
      if (status == 2 || response.dmx == null)
      {
        // For example, status 2 with texts "a" and "b" gives "Time-Stamp token is not available.
        // Status code: 2. Status message: a, b".
        string message = "Time-Stamp token is not available. Status code: " + status.ToString() + ".";
        if (response.W.W != null)
        {
          message += " Status message: ";
          for (int count = response.W.W.Count, index = 0; index < count; index++)
          {
            if (index > 0)
              message += ", ";
            message += response.W.W[index];
          }
        }
        throw new CpJ(message);
      }
    }
    public async System.Threading.Tasks.Task RequestTimestampAsync()
    {
      // Cleared first, so a failed build or send leaves no reply from an earlier call.
      response = null;
      byte[] bytesToSend = BuildRequest();
      byte[] reply = await this.SendRequestAsync(serverUrl, QueryContentType, bytesToSend);
      ParseResponse(reply);
    }
    /// <summary>
    /// Subclasses post body to url with the given content type and return the raw reply bytes.
    /// </summary>
    public abstract System.Threading.Tasks.Task<byte[]> SendRequestAsync(string url, string contentType, byte[] body);
    private string serverUrl = "http://time.certum.pl/";
    private string hashAlgorithm = "sha256";
    private byte[] data = null;
    private byte[] dataHash = null;
    private string policy = "";
    private long nonce = 0L;
    private bool requestCertificate = true;
    private lb response = null;
    protected TimestampRequester () {}
    private static readonly string QueryContentType = "application/timestamp-query";
    private static readonly string ReplyContentType = "application/timestamp-reply";
  }
}
