/*
 * Carries the same two members, error and notification, as IAlertReporter.
 */
using System.ComponentModel;

namespace CadesSigning
{
    public interface IErrorBroadcaster
    {

        void FireError(int ErrorCode, string Description);

        void FireNotification(string EventID, string EventParam);
    }

};
