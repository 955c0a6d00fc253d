/*
 * Aliases CertificateTools.NativeException as Xal. Four members return Task and must be awaited,
 * and J yields an int.
 */
using Xal = CertificateTools.NativeException;
using System.Threading.Tasks;
using System.Net.Sockets;

namespace norviNor {
  internal interface XXh {
    Task<int> J(byte[] buffer,int offset,int count);
    Task H(byte[] buffer,int offset,int count,int flags,int snapshot);
    void aD(byte[] val);
    void aK(Xal val);
    Task fB();
    void aq(bool val);
    Task fG();
  }
}
