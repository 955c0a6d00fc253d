/*
 * Combines three interfaces and adds GetSession, which returns a BigIntValue.
 */
namespace CertificateTools {
    internal interface IDataConnection : IRecordFactoryProvider, AsymmetricKeyHandle, IByteSource {
        BigIntValue GetSession();
    }
}
