/*
 * Declares the key-lookup callback for decryption; it sees the previous result and may replace
 * KeyData through ref.
 */
namespace SBXMLEnc
{
    public delegate bool TSBXMLDecryptKeyDataEvent(object Sender, SBXMLCore.TElXMLDOMElement EncryptedData, TElXMLDecryptor Decryptor, int PrevResult, ref SBXMLSec.TElXMLKeyInfoData KeyData);
}
