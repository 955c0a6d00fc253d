/*
 * Extends IObjectLoadEvents with external signing and timestamp requests, both answered through
 * writable arrays.
 */
namespace App.Events
{
    public interface ISignedObjectEvents : IObjectLoadEvents
    {
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
    }
}
