/*
 * Keeps one entry per CTL URL, created lazily by FindCTLEntry and owned by the manager until
 * ClearEntries or Destroy frees it. FindCACertificate walks the given CTL URLs in order, gets or
 * creates each entry and asks it for a CA certificate, stopping at the first one that succeeds.
 */
using System;
using System.Collections;
using SBUtils;
using SBConstants;
using SBTypes;

namespace SBCertValidator
{
    using System.Runtime.CompilerServices;

public class TElCTLManager : SBBaseClasses.TSBDisposableBase
{
   protected internal SBLists.ArrayList FEntries;
   
   /// <summary>
   /// Finds the first entry whose CtlURL matches by StringEquals; if none matches and
   /// CreateIfNotExists is set, it creates one owned by this manager and appends it, and otherwise
   /// it returns null.
   /// </summary>
   protected internal TElCTLManagerEntry FindCTLEntry(String Ctl, bool CreateIfNotExists)
   {
      TElCTLManagerEntry result = null;
      int i = 0;
      if (i <= (FEntries.Count - 1))
      {
         do 
         {
            if (SBStrUtils.__Global.StringEquals(((TElCTLManagerEntry) FEntries[i]).CtlURL, Ctl))
            {
               result = ((TElCTLManagerEntry) FEntries[i]);
               break;
            }
            i++;
         }
         while (i != (FEntries.Count - 1) + 1);
      }
      
      // A new entry is created only when the search found nothing and creation was asked for.
      if (SBUtils.__Global.IsAlive(result) ? false : CreateIfNotExists )
      {
         result = new TElCTLManagerEntry();
         result.Owner = this ;
         result.CtlURL = Ctl;
         FEntries.Add(result);
      }
      return result;
   }
   
  public TElCTLManager() : base()
   {
      FEntries = new SBLists.ArrayList();
   }
   
   public override void Destroy()
   {
      Object tmpObject;
      ClearEntries();
      tmpObject = FEntries;
      SBUtils.__Global.FreeAndNil(ref tmpObject);
      FEntries = ((SBLists.ArrayList) (tmpObject));
      base.Destroy();
   }
   /// <summary>
   /// [ADVANCED]
   /// Clears all CTL entries.
   /// </summary>
   /// <remarks>
   /// [ADVANCED]
   /// Clears all CTL entries.
   /// 
   /// When the manager is destroyed, all CTL entries in it are deleted automatically.
   /// The function is designed to flush all entries manually at an arbitrary moment.
   /// </remarks>
   public void  ClearEntries()
   {
      TElCTLManagerEntry Entry;
      int i = 0;
      if (i <= (FEntries.Count - 1))
      {
         do 
         {
            Entry = ((TElCTLManagerEntry) FEntries[i]);
            // The slot is set to null before the entry is freed, so the list never holds a freed
            // entry while the loop runs.
            FEntries[i] = null;
            {
               Object tmpObject;
               tmpObject = Entry;
               SBUtils.__Global.FreeAndNil(ref tmpObject);
               Entry = ((TElCTLManagerEntry) (tmpObject));
            }
            i++;
         }
         while (i != (FEntries.Count - 1) + 1);
      }
      FEntries.Clear();
   }
   
   /// <summary>
   /// Returns false for an empty CTL list. Every URL visited gets an entry even when its search
   /// fails, so entries build up until ClearEntries runs.
   /// </summary>
   public bool FindCACertificate(SBStringList.TElStringList CTLs, SBX509.TElX509Certificate Cert, SBLists.ArrayList List, TElX509CertificateValidator Validator, SBCustomCertStorage.TElMemoryCertStorage PinnedTrusted)
   {
      int i;
      TElCTLManagerEntry Entry;
      bool result = false;
      i = 0;
      if (i <= (CTLs.Count - 1))
      {
         do 
         {
            // Creation is requested here, so Entry is never null on the next line.
            Entry = FindCTLEntry(CTLs[i], true );
            result = Entry.FindCACertificate(Cert, List, Validator, PinnedTrusted);
            if (result)
               break;
            i++;
         }
         while (i != (CTLs.Count - 1) + 1);
      }
      return result;
   }
}
}
