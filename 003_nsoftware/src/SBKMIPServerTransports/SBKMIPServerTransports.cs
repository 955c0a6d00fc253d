
/*
 * Declares transport error and request-received callbacks, and exposes two distinct short
 * constants, 0 and 1, through __Global.
 */
namespace SBKMIPServerTransports
{
    public delegate void TSBKMIPErrorEvent(long ConnectionId, string Mes);
    public delegate void TSBRequestReceived(long ConnectionId, string ContentType, byte[] RequestData, TKMIPResponseData Response);

    public static class __Global
    {
        public const short hcaGZip = 0;
        public const short hcaDeflate = 1;

    }
    
}
