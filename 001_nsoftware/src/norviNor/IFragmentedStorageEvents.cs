/*
 * Adds fragment and part callbacks to the storage events. ISslClientEvents is reached through all
 * three bases, but its members are implemented only once.
 */
using System;

namespace norviNor {
  internal interface IFragmentedStorageEvents : IStorageEvents, IRestTransferEvents, ISslClientEvents {
    void FireFragmentComplete(int responseCode,int uid,bool[] keep);
    void FirePartList(int id,String description,String disposition,long size,String name,String type,String cID);
  }
}
