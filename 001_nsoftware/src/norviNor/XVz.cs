/*
 * Adds seven callbacks to the three inherited from ISslServerEvents, and each of the seven takes a
 * host or address string first.
 */
using System;

namespace norviNor {
  /// <summary>
  /// Short-named secure-channel contract that extends ISslServerEvents.
  /// </summary>
  internal interface XVz : ISslServerEvents {
    /// <summary>
    /// Several arrays travel together in this call, and the signature does not keep their lengths
    /// equal.
    /// </summary>
    void x(String host,String certEncoded,String certSubject,String certIssuer,String[] certStore,String certStorePassword,String clientAuth,int[] ciphersuiteIds,String[] lookupHosts,String[] certSubjects,int[] certStoreTypes);
    void g(String hostName);
    void l(String address,int port,String message);
    void D(String host,byte[] certEncoded,int certEncodedL);
    /// <summary>
    /// cancel is shared by reference, so a handler's write to an element is visible to the caller.
    /// </summary>
    void H(String host,int bytes,bool[] cancel);
    void U(String originatingAddress,int port,String data);
    void P(String host,int resultCode,String description,String clientID);
  }
}
