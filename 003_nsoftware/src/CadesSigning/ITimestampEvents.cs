/*
 * Declares error, notification, TLS checks and a timestamp request hook whose arrays return a
 * response and a SuppressDefault choice.
 */
using System.ComponentModel;

namespace CadesSigning
{
    public interface ITimestampEvents
    {

        void FireError(int ErrorCode, string Description);

        void FireNotification(string EventID, string EventParam);

        void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);

        void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);
    }

};
