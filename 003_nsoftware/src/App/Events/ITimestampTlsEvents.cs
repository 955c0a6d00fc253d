/*
 * Error and notification callbacks, plus timestamp requests answered through TimestampResponse and
 * SuppressDefault, and TLS certificate checks answered through Accept.
 */
namespace App.Events
{
    public interface ITimestampTlsEvents
    {
        void FireError(int ErrorCode, string Description);
        void FireNotification(string EventID, string EventParam);
        void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
        void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);
    }
}
