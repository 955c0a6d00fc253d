/*
 * Adds to ml one external signing call keyed by a long clientId.
 */
namespace talvilin
{

public interface IhR : ml
{
   void FireExternalSign(long clientId, string keyId, string algorithm, string additionalInfo, string algorithmOID, string[] data);
}
}
