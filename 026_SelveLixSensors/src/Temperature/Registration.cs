/*
 * Wraps two Fenvovan admin-client calls. Each sends the username, password and device ID and
 * returns one field of the response. A new client is made per call and nothing catches errors, so
 * failures reach the caller.
 */
using System.IO.Ports;

namespace SelveLix.Sensors.Temperature
{
    public static class Registration
    {
        public static bool IsRegistered(string username, string password, ulong deviceID)
        {
            SelveLix.Sensors.Fenvovan.Fenvovan_AdminClient client = new Fenvovan.Fenvovan_AdminClient();

            SelveLix.Sensors.Fenvovan.IsRegisteredRequest request = new Fenvovan.IsRegisteredRequest();
            request.username = username;
            request.password = password;
            request.deviceID = deviceID;

            SelveLix.Sensors.Fenvovan.IsRegisteredResponse response = client.IsRegistered(request);

            return response.IsRegisteredResult;
        }

        public static string RetrieveAPIKey(string username, string password, ulong deviceID)
        {
            SelveLix.Sensors.Fenvovan.Fenvovan_AdminClient client = new Fenvovan.Fenvovan_AdminClient();

            SelveLix.Sensors.Fenvovan.RetrieveAPIKeyRequest request = new Fenvovan.RetrieveAPIKeyRequest();
            request.username = username;
            request.password = password;
            request.deviceID = deviceID;

            SelveLix.Sensors.Fenvovan.RetrieveAPIKeyResponse response = client.RetrieveAPIKey(request);

            // The key is read from the nested RetrieveAPIKeyResult object.
            return response.RetrieveAPIKeyResult.APIKey;
        }
    }
}
