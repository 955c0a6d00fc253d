using System;
using System.Collections;
using SBUtils;
using SBConstants;
using SBTypes;

namespace SBCertValidator
{
    using System.Runtime.CompilerServices;


public class Unit : __Global
{
}


public class EElValidationFailedInternalError : SBBaseClasses.ESecureBlackboxError
{
   
   public  EElValidationFailedInternalError(string AMessage) : base(AMessage)
   {
   }
   
   public  EElValidationFailedInternalError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
   {
   }
   
   public  EElValidationFailedInternalError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
   {
   }
   
   public  EElValidationFailedInternalError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
   {
   }
   
   public  EElValidationFailedInternalError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
   {
   }
   
   public  EElValidationFailedInternalError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
   {
   }
   
   public  EElValidationFailedInternalError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
   {
   }
   
   public  EElValidationFailedInternalError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
   {
   }
   
   public  EElValidationFailedInternalError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
   {
   }
   
   public  EElValidationFailedInternalError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
   {
   }
   
   public  EElValidationFailedInternalError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
   {
   }
   
   public  EElValidationFailedInternalError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
   {
   }
   
   public  EElValidationFailedInternalError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
   {
   }
   
   public  EElValidationFailedInternalError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
   {
   }
   
   public  EElValidationFailedInternalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
   {
   }
   
   public  EElValidationFailedInternalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
   {
   }
   
   public  EElValidationFailedInternalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
   {
   }
   
   public  EElValidationFailedInternalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
   {
   }
   
   public  EElValidationFailedInternalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
   {
   }
}
/// <summary>
/// Holds CA certificates with trust flags and certified times. Entries are owned and disposed on
/// Remove, Clear and Destroy.
/// </summary>
public class TElX509CACertificateList : SBBaseClasses.TSBDisposableBase
{
   protected internal SBLists.ArrayList FEntries;
   
   protected internal TElX509CACertificateListEntry GetEntry(int Index)
   {
      TElX509CACertificateListEntry result;
      result = ((TElX509CACertificateListEntry) FEntries[Index]);
      return result;
   }
   
   protected internal int GetCount()
   {
      int result;
      result = FEntries.Count;
      return result;
   }
   
  public TElX509CACertificateList() : base()
   {
      FEntries = new SBLists.ArrayList();
   }
   
   public override void Destroy()
   {
      Object tmpObject;
      Clear();
      tmpObject = FEntries;
      SBUtils.__Global.FreeAndNil(ref tmpObject);
      FEntries = ((SBLists.ArrayList) (tmpObject));
      base.Destroy();
   }
   
   /// <summary>
   /// [ADVANCED]
   /// Adds a certificate to the CA list.
   /// </summary>
   /// <param name="Certificate">Specifies the certificate to add to the CA list.</param>
   /// <param name="Trusted">Indicates whether the certificate is trusted by the application.</param>
   /// <param name="CheckIfExists">Controls whether the new certificate should be checked against the already existing ones.</param>
   /// <returns>Returns the position of the entry for the certificate.</returns>
   /// <remarks>
   /// [ADVANCED]
   /// Adds a certificate to the CA list.
   /// </remarks>
   public int Add(SBX509.TElX509Certificate Certificate, bool Trusted, bool CheckIfExists)
   {
      // An empty certified time and source 0 add no information, so on a duplicate they leave the
      // stored values unchanged.
      int result = Add(Certificate, Trusted, SBDateUtils.__Global.EmptyDateTime(), (short) 0, CheckIfExists);
      return result;
   }
   /// <summary>
   /// [ADVANCED]
   /// Adds a certificate to the CA list.
   /// </summary>
   /// <param name="Certificate">Specifies the certificate to add to the CA list.</param>
   /// <param name="Trusted">Indicates whether the certificate is trusted by the application.</param>
   /// <param name="CertifiedTime">Specifies the certified time of the certificate.</param>
   /// <param name="Source">
   /// Indicates the certificate source.
   /// </param>
   /// <param name="CheckIfExists">Controls whether the new certificate should be checked against the already existing ones.</param>
   /// <returns>Returns the position of the entry for the certificate.</returns>
   /// <remarks>
   /// [ADVANCED]
   /// Adds a certificate to the CA list.
   /// </remarks>
   public int Add(SBX509.TElX509Certificate Certificate, bool Trusted, DateTime CertifiedTime, short Source, bool CheckIfExists)
   {
      int i;
      int result = -1;
      // The incoming certificate's Source is improved in place before the search, so the merge
      // below compares the already combined value.
      if (SBUtils.__Global.IsAlive(Certificate))
         Certificate.Source = SBPKICommon.__Global.ChooseBestPKISource(Certificate.Source, Source);
      if (CheckIfExists)
      {
         i = 0;
         if (i <= (Count - 1))
         {
            do 
            {
               // Every stored entry is assumed to hold a certificate; a null one would throw here.
               if (this[i].Certificate.SameCertificate(Certificate))
               {
                  result = i;
                  // Trust is only ever raised when merging, never cleared.
                  if (Trusted)
                     this[i].FTrusted = true;
                  // Keeps the earliest known certified time. An empty incoming time is ignored; an
                  // empty stored time is replaced by any real one.
                  if (!SBDateUtils.__Global.IsEmptyDateTime(CertifiedTime) && (SBDateUtils.__Global.IsEmptyDateTime(this[i].FCertifiedTime) || SBDateUtils.__Global.DateTimeBefore(CertifiedTime, this[i].FCertifiedTime)) )
                     this[i].FCertifiedTime = CertifiedTime;
                  this[i].Certificate.Source = SBPKICommon.__Global.ChooseBestPKISource(this[i].Certificate.Source, Certificate.Source);
                  break;
               }
               i++;
            }
            while (i != (Count - 1) + 1);
         }
      }
      // Appends a new entry when the certificate is absent or when CheckIfExists was false, so
      // duplicates are possible without the check.
      if (result < 0)
         result = FEntries.Add(new TElX509CACertificateListEntry(Certificate, Trusted, CertifiedTime));
      return result;
   }
   
   public void  Remove(int Index)
   {
      ((TElX509CACertificateListEntry) FEntries[Index]).Dispose();
      FEntries.RemoveAt(Index);
   }
   
   public void  Clear()
   {
      int i;
      i = 0;
      if (i <= (Count - 1))
      {
         do 
         {
            this[i].Dispose();
            i++;
         }
         while (i != (Count - 1) + 1);
      }
      FEntries.Clear();
   }
   
   [System.Runtime.CompilerServices.IndexerName("Entries")]
   public TElX509CACertificateListEntry this[int Index] 
   {
      get
      {
         return GetEntry(Index);
      }
   }
   
   public int Count
   {
      get
      {
         return GetCount();
      }
   }
}
}

namespace SBCertValidator
{
    using System.Runtime.CompilerServices;

/// <summary>
/// Holds the certificate by reference. Disposing the entry does not free the certificate.
/// </summary>
public class TElX509CACertificateListEntry : SBBaseClasses.TSBDisposableBase
{
   protected internal SBX509.TElX509Certificate FCertificate;
   
   protected internal bool FTrusted;
   
   protected internal DateTime FCertifiedTime;
   
   public TElX509CACertificateListEntry(SBX509.TElX509Certificate ACertificate, bool ATrusted, DateTime ACertifiedTime) : base()
   {
      FCertificate = ACertificate;
      FTrusted = ATrusted;
      FCertifiedTime = ACertifiedTime;
   }
   /// <summary>
   /// [ADVANCED]
   /// Contains the certifcate.
   /// </summary>
   /// <remarks>
   /// [ADVANCED]
   /// Contains the certifcate.
   /// </remarks>
   public SBX509.TElX509Certificate Certificate
   {
      get
      {
         return FCertificate;
      }
   }
   /// <summary>
   /// [ADVANCED]
   /// Indicates whether the certificate is trusted by the application.
   /// </summary>
   /// <remarks>
   /// [ADVANCED]
   /// Indicates whether the certificate is trusted by the application.
   /// </remarks>
   public bool Trusted
   {
      get
      {
         return FTrusted;
      }
   }
   
   public DateTime CertifiedTime
   {
      get
      {
         return FCertifiedTime;
      }
   }
}
}
