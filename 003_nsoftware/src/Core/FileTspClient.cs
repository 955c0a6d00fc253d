using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using SBBaseClasses;
using SBTSPCommon;
using SBTSPClient;
using SBHTTPTSPClient;
using SBHTTPSClient;

namespace Core
{
    public partial class FileTspClient : SBTSPClient.TElFileTSPClient
    {
        /// <summary>
        /// Created on the first network attempt and kept for later calls; its error event is hooked
        /// once, at creation, so repeat calls do not stack handlers.
        /// </summary>
        internal SBHTTPTSPClient.TElHTTPTSPClient FHTTPTSPClient;
        /// <summary>
        /// Shared by the HTTPClient property and Timestamp, so settings made through the property
        /// apply to network timestamp requests.
        /// </summary>
        internal SBHTTPSClient.TElHTTPSClient FHTTPClient;
        internal string TspUrl;
        /// <summary>
        /// Checked only after an attempt has run, so zero or negative values still allow one
        /// attempt.
        /// </summary>
        internal int AttemptLimit;
        internal NotifyEvent BeforeAttemptHandler;

        /// <summary>
        /// Creates the HTTP client on first use, so callers can configure it before any timestamp
        /// request.
        /// </summary>
        internal SBHTTPSClient.TElHTTPSClient GetHTTPClient()
        {
            if (!StreamUtils.IsNotNull(FHTTPClient))
                FHTTPClient = new SBHTTPSClient.TElHTTPSClient(null);
            SBHTTPSClient.TElHTTPSClient RetVal = FHTTPClient;
            return RetVal;
        }

        /// <summary>
        /// Relays errors raised by the inner HTTP-TSP client to this component's own error
        /// reporting, so subscribers here also see network failures.
        /// </summary>
        internal void ForwardTspError(Object Sender, int Error, int ErrorClass, int FailureInfo, string Line)
        {
            FileTspClient client = this;
            client.DoTSPError(Error, ErrorClass, FailureInfo, Line);
        }

        /// <summary>
        /// Both constructors set the same defaults: one attempt, an empty URL, no helper clients
        /// yet and hash algorithm id 28932.
        /// </summary>
        public FileTspClient(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner)
        {
            FileTspClient client = this;
            AttemptLimit = 1;
            TspUrl = "";
            FHTTPClient = null;
            FHTTPTSPClient = null;
            client.HashAlgorithm = 28932;
        }

        public FileTspClient() : base()
        {
            FileTspClient client = this;
            AttemptLimit = 1;
            TspUrl = "";
            FHTTPClient = null;
            FHTTPTSPClient = null;
            client.HashAlgorithm = 28932;
        }

        /// <summary>
        /// Disposes and clears both lazily created clients before the base teardown runs.
        /// </summary>
        public override void Destroy()
        {
            TspUrl = "";
            Object temp = FHTTPTSPClient;
            ValueUtilities.DisposeAndNull(ref temp);
            FHTTPTSPClient = (SBHTTPTSPClient.TElHTTPTSPClient) temp;
            temp = FHTTPClient;
            ValueUtilities.DisposeAndNull(ref temp);
            FHTTPClient = (SBHTTPSClient.TElHTTPSClient) temp;
            base.Destroy();
        }

        /// <summary>
        /// The status part is added only when status is non-empty; for example, serverResult 2 and
        /// failureInfo 25 yield "Server Result: Rejection, Failure Info: System Failure".
        /// </summary>
        public static string FormatResultMessage(int resultCode, int serverResult, int failureInfo, string status)
        {
            string RetVal;
            if (ValueUtilities.IsNullOrEmptyString(status))
            {
                RetVal = String.Format("Result Code: 0x{0}, Server Result: {1}, Failure Info: {2}", ValueUtilities.ToHexString(resultCode, 5), DescribeGrant(serverResult), DescribeFailureInfo(failureInfo));
            }
            else
            {
                RetVal = String.Format("Result Code: 0x{0}, Server Result: {1}, Failure Info: {2}, Status: {3}", ValueUtilities.ToHexString(resultCode, 5), DescribeGrant(serverResult), DescribeFailureInfo(failureInfo), status);
            }

            return RetVal;
        }

        public bool IsNetworkUrl()
        {
            bool RetVal = !SBStrUtils.__Global.StringStartsWith(TspUrl, "virtual://", true);
            return RetVal;
        }
            
        /// <summary>
        /// Codes outside 0–6 map to "Unknown".
        /// </summary>
        internal static string DescribeGrant(int grant)
        {
            string RetVal;
            switch (grant)
            {
                case 0:
                    RetVal = "Granted";
                    break;
                case 1:
                    RetVal = "Granted With Modifications";
                    break;
                case 2:
                    RetVal = "Rejection";
                    break;
                case 3:
                    RetVal = "Waiting";
                    break;
                case 4:
                    RetVal = "Revocation Warning";
                    break;
                case 5:
                    RetVal = "Revocation Notification";
                    break;
                case 6:
                    RetVal = "Key Update Warning";
                    break;
                default:
                    RetVal = "Unknown";
                    break;
            }
    
            return RetVal;
        }
        
        /// <summary>
        /// Values without a name are shown as "0x" followed by their hex form, so 3 yields "0x"
        /// plus the hex of 3.
        /// </summary>
        internal static string DescribeFailureInfo(int failureInfo)
        {
            string RetVal;
            switch (failureInfo)
            {
                case 0:
                    RetVal = "Bad Algorithm";
                    break;
                case 2:
                    RetVal = "Bad Request";
                    break;
                case 5:
                    RetVal = "Bad Data Format";
                    break;
                case 14:
                    RetVal = "Time Not Available";
                    break;
                case 15:
                    RetVal = "Unaccepted Policy";
                    break;
                case 16:
                    RetVal = "Unaccepted Extension";
                    break;
                case 17:
                    RetVal = "Additional Info Not Available";
                    break;
                case 25:
                    RetVal = "System Failure";
                    break;
                default:
                    RetVal = "0x" + ValueUtilities.ToHexString(failureInfo, 5);
                    break;
            }
    
            return RetVal;
        }
        
        /// <summary>
        /// The hash algorithm comes from the first usable source in this order: hashName,
        /// fallbackHashName, then hashAlgorithm unless it is 0 or 32767, and otherwise 28932.
        /// </summary>
        public void Configure(string url, string hashName, string fallbackHashName, int hashAlgorithm)
        {
            FileTspClient client = this;
            TspUrl = url;
            if (!ValueUtilities.IsNullOrEmptyString(hashName))
                client.HashAlgorithm = CryptoHelpers.GetHashAlgorithmId(hashName);
            else if (!ValueUtilities.IsNullOrEmptyString(fallbackHashName))
                client.HashAlgorithm = CryptoHelpers.GetHashAlgorithmId(fallbackHashName);
            else if ((0 != hashAlgorithm) && (32767 != hashAlgorithm))
                client.HashAlgorithm = hashAlgorithm;
            else
                client.HashAlgorithm = 28932;
            // A virtual URL is set up at once here; Timestamp sets it up again, with false, on
            // each attempt.
            if (SBStrUtils.__Global.StringStartsWith(TspUrl, "virtual://", true))
                CommonHelpers.SetupVirtualTSPClient(this, TspUrl, true);
        }
        
        /// <summary>
        /// Each pass resets the outputs to a failure state, so a failed attempt never leaves a
        /// previous attempt's reply behind. With MaxAttempts 3 and two failures followed by a
        /// success, the server is called three times and 0 is returned.
        /// </summary>
        public override int Timestamp(byte[] hashedData, ref int serverResult, ref int failureInfo, ref byte[] replyCms)
        {
            FileTspClient client = this;
            int attempt = 0;           int RetVal;
            while (true)
            {
                attempt = attempt+1;

                // Runs before the URL check, so the handler fires even when the attempt is
                // rejected at once.
                if (BeforeAttemptHandler != null)
                    BeforeAttemptHandler(this);

                RetVal = 81924;
                serverResult = 2;
                failureInfo = 25;
                replyCms = SBUtils.__Global.EmptyArray();
                // A missing URL or a zero hash algorithm returns 83971 at once, with no further
                // attempts.
                if ((ValueUtilities.IsNullOrEmptyString(TspUrl)) || (client.HashAlgorithm == 0))
                {
                    RetVal = 83971;
                    client.DoTSPError(RetVal, serverResult, failureInfo, "");
                    return RetVal;
                }

                try
                {
                    if (client.IsNetworkUrl())
                    {
                        if (!StreamUtils.IsNotNull(FHTTPClient))
                            FHTTPClient = new SBHTTPSClient.TElHTTPSClient(null);
                        if (!StreamUtils.IsNotNull(FHTTPTSPClient))
                        {
                            FHTTPTSPClient = new SBHTTPTSPClient.TElHTTPTSPClient(null);
                            FHTTPTSPClient.OnTSPError += ForwardTspError;
                        }
                        // The request settings are copied onto the reused client on every attempt,
                        // so changes to URL, hash or policy between calls take effect.
                        FHTTPTSPClient.HTTPClient = FHTTPClient;
                        FHTTPTSPClient.HashAlgorithm = client.HashAlgorithm;
                        FHTTPTSPClient.ReqPolicy = client.ReqPolicy;
                        FHTTPTSPClient.URL = TspUrl;
                        RetVal = FHTTPTSPClient.Timestamp(hashedData, ref serverResult, ref failureInfo, ref replyCms);
                    }
                    else
                    {
                        CommonHelpers.SetupVirtualTSPClient(this, TspUrl, false);
                        RetVal = base.Timestamp(hashedData, ref serverResult, ref failureInfo, ref replyCms);
                    }
                }
                catch (Exception E)
                {
                    // Exceptions the default handler marks for rethrow end the loop. Other
                    // exceptions are reported, and the attempt counts as failed with RetVal still
                    // 81924.
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                        throw;
                    client.DoTSPError(81924, serverResult, failureInfo, E.Message);
                }

                // Retries stop on a zero result or when the attempt count reaches the limit.
                if ((RetVal == 0) || (AttemptLimit <= attempt))
                {
                    break;
                }
            }
            return RetVal;
        }

        public SBHTTPSClient.TElHTTPSClient HTTPClient
        {
            get
            {
                FileTspClient client = this;
                return client.GetHTTPClient();
            }
        }
        
        public string Url
        {
            get
            {
                return TspUrl;
            }
            set
            {
                TspUrl = value;
            }
        }
        
        public int MaxAttempts
        {
            get
            {
                return AttemptLimit;
            }
            set
            {
                AttemptLimit = value;
            }
        }

        public event NotifyEvent BeforeAttempt
        {
            add
            {
                BeforeAttemptHandler = Delegate.Combine(BeforeAttemptHandler, value) as NotifyEvent;
            }
            remove
            {
                BeforeAttemptHandler = Delegate.Remove(BeforeAttemptHandler, value) as NotifyEvent;
            }
        }
    }
}
