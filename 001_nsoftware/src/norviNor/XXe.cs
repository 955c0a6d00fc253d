using System;
using System.Threading.Tasks;

namespace norviNor {
  /// <summary>
  /// Short-named contract that inherits ISslClientEvents; methods returning Task must be awaited.
  /// </summary>
  internal interface XXe : ISslClientEvents {
    Task eS(int code,String text);
    void ef(String name,int code,String text);
    Task ey(int code,String text);
    void eD(int code,String text);
    void eM(int code,String text,String detail);
    void BL(long lpOverlapped);
    void Bq(long bytesTransferred);
    /// <summary>
    /// Only data[offset] through data[offset + length - 1] are meaningful.
    /// </summary>
    Task K(long handle,byte[] data,int offset,int length);
    void Bo(long handle);
  }
}
