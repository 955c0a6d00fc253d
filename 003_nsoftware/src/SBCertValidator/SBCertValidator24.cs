/*
 * Defines a list that owns per-certificate chain validation results, the result record itself, and
 * a constants class of signature validity codes, validation option flags, status and failure
 * codes, and source ranks. Callers add results through Add, which can return an existing matching
 * entry instead of storing a duplicate. Remove, Clear and Destroy dispose the result objects they
 * drop, so a result read from the list must not be used after it leaves it. ChooseBestPKISource
 * merges two source ranks, treating zero as no source at all.
 */
using System;
using System.Collections;
using SBUtils;
using SBConstants;
using SBTypes;

namespace SBCertValidator
{
    using System.Runtime.CompilerServices;

public class TElX509ChainEntryValidationResultList : SBBaseClasses.TSBDisposableBase
{
   /// <summary>
   /// Holds only TElX509ChainEntryValidationResult objects, and the list owns them: Remove, Clear
   /// and Destroy each dispose the entries they drop.
   /// </summary>
   protected internal SBLists.ArrayList FList;
   
   /// <summary>
   /// Backs the indexer and does no range check of its own, so Index goes straight to the
   /// underlying list.
   /// </summary>
   protected internal TElX509ChainEntryValidationResult GetValidationResult(int Index)
   {
      TElX509ChainEntryValidationResult result;
      result = ((TElX509ChainEntryValidationResult) FList[Index]);
      return result;
   }
   
   protected internal int GetCount()
   {
      int result;
      result = FList.Count;
      return result;
   }
   
  public TElX509ChainEntryValidationResultList() : base()
   {
      FList = new SBLists.ArrayList();
   }
   
   /// <summary>
   /// Clear runs first so every owned result is disposed before the list object itself is freed;
   /// the temporary Object exists because the ref parameter needs a variable of that type, and the
   /// cast writes back whatever FreeAndNil leaves in it.
   /// </summary>
   public override void Destroy()
   {
      Object tmpObject;
      Clear();
      tmpObject = FList;
      SBUtils.__Global.FreeAndNil(ref tmpObject);
      FList = ((SBLists.ArrayList) (tmpObject));
      base.Destroy();
   }
   
   /// <summary>
   /// Returns the index of the stored result: with CheckPresence set, the first entry matching on
   /// certificate, moment, validity, reason, DoContinue and Trusted is returned unchanged;
   /// otherwise a new entry is appended. Example: three entries with a match at index 1 gives 1 and
   /// the count stays 3, while no match gives 3 and the count becomes 4.
   /// </summary>
   public int Add(SBX509.TElX509Certificate Certificate, DateTime ValidityMoment, SBX509.TSBCertificateValidity Validity, int Reason, bool Trusted, bool DoContinue, bool CheckPresence)
   {
      int i;
      int result = -1;
      if (CheckPresence)
      {
         i = 0;
         // A do-while body always runs once, so this guard is what keeps an empty list from being
         // indexed at 0; the loop then visits i = 0 to Count - 1.
         if (i <= (Count - 1))
         {
            do 
            {
               // The IsAlive test comes first, so an entry whose certificate is not alive is never
               // matched and SameCertificate is never called on it; all seven conditions must hold
               // for a match.
               if ((SBUtils.__Global.IsAlive(this[i].Certificate) && this[i].Certificate.SameCertificate(Certificate) && SBDateUtils.__Global.DateTimeEquals(this[i].ValidityMoment, ValidityMoment) && this[i].Validity == Validity && this[i].Reason == Reason && this[i].DoContinue == DoContinue && this[i].Trusted == Trusted) )
               {
                  result = i;
                  break;
               }
               i++;
            }
            while (i != (Count - 1) + 1);
         }
      }
      // The result is still -1 when CheckPresence is false or when the scan found no matching
      // entry.
      if (result == -1)
      {
         // The new entry keeps a reference to the certificate; its Destroy frees only its
         // validation stack and not the certificate.
         result = FList.Add(new TElX509ChainEntryValidationResult(Certificate, ValidityMoment, Validity, Reason, Trusted, DoContinue));
      }
      return result;
   }
   
   /// <summary>
   /// The entry is disposed before it is taken out, and every later entry moves down one index.
   /// </summary>
   public void  Remove(int Index)
   {
      ((TElX509ChainEntryValidationResult) FList[Index]).Dispose();
      FList.RemoveAt(Index);
   }
   
   /// <summary>
   /// The loop bound is reread each pass, but the list does not shrink until FList.Clear, so every
   /// entry is disposed exactly once.
   /// </summary>
   public void  Clear()
   {
      int i;
      i = 0;
      if (i <= (FList.Count - 1))
      {
         do 
         {
            ((TElX509ChainEntryValidationResult) FList[i]).Dispose();
            i++;
         }
         while (i != (FList.Count - 1) + 1);
      }
      FList.Clear();
   }
   
   /// <summary>
   /// IndexerName sets the name the indexer is given for other .NET languages; the indexer is
   /// read-only, so entries change only through Add, Remove and Clear.
   /// </summary>
   [System.Runtime.CompilerServices.IndexerName("ValidationResults")]
   public TElX509ChainEntryValidationResult this[int Index] 
   {
      get
      {
         return GetValidationResult(Index);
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

/// <summary>
/// Each field is set once in the constructor and only read afterwards; the one mutable part is the
/// contents of the validation stack list.
/// </summary>
public class TElX509ChainEntryValidationResult : SBBaseClasses.TSBDisposableBase
{
   protected internal SBX509.TElX509Certificate FCertificate;
   
   protected internal DateTime FValidityMoment;
   
   protected internal SBX509.TSBCertificateValidity FValidity;
   
   protected internal int FReason;
   
   protected internal bool FTrusted;
   
   protected internal bool FDoContinue;
   
   /// <summary>
   /// Created empty for every result and freed in Destroy; nothing in this class adds items to it.
   /// </summary>
   protected internal SBLists.ArrayList FValidationStack;
   
   public TElX509ChainEntryValidationResult(SBX509.TElX509Certificate ACertificate, DateTime AValidityMoment, SBX509.TSBCertificateValidity AValidity, int AReason, bool ATrusted, bool ADoContinue) : base()
   {
      FCertificate = ACertificate;
      FValidityMoment = AValidityMoment;
      FValidity = AValidity;
      FReason = AReason;
      FTrusted = ATrusted;
      FDoContinue = ADoContinue;
      FValidationStack = new SBLists.ArrayList();
   }
   
   /// <summary>
   /// Frees only the validation stack; FCertificate is left as is.
   /// </summary>
   public override void Destroy()
   {
      Object tmpObject;
      tmpObject = FValidationStack;
      SBUtils.__Global.FreeAndNil(ref tmpObject);
      FValidationStack = ((SBLists.ArrayList) (tmpObject));
      base.Destroy();
   }
   
   public SBX509.TElX509Certificate Certificate
   {
      get
      {
         return FCertificate;
      }
   }
   
   public DateTime ValidityMoment
   {
      get
      {
         return FValidityMoment;
      }
   }
   /// <summary>
   /// Contains the certificate validity as seen during the validation.
   /// </summary>
   /// <remarks>
   /// Contains the certificate validity as seen during the validation.
   /// </remarks>
   public SBX509.TSBCertificateValidity Validity
   {
      get
      {
         return FValidity;
      }
   }
   
   /// <summary>
   /// The reason code is stored exactly as passed to the constructor; no check or conversion is
   /// done here.
   /// </summary>
   public int Reason
   {
      get
      {
         return FReason;
      }
   }
   
   public bool Trusted
   {
      get
      {
         return FTrusted;
      }
   }
   
   public bool DoContinue
   {
      get
      {
         return FDoContinue;
      }
   }
   
   /// <summary>
   /// Returns the live list, not a copy, so callers can change its contents, and the reference is
   /// no longer usable once the result is destroyed.
   /// </summary>
   public SBLists.ArrayList ValidationStack
   {
      get
      {
         return FValidationStack;
      }
   }
}
}

namespace SBPKICommon
{
    using System.Runtime.CompilerServices;


public class __Global
{
   public const TSBCMSSignatureValidity csvValid = TSBCMSSignatureValidity.csvValid;
   
   public const TSBCMSSignatureValidity csvInvalid = TSBCMSSignatureValidity.csvInvalid;
   
   public const TSBCMSSignatureValidity csvSignerNotFound = TSBCMSSignatureValidity.csvSignerNotFound;
   
   public const TSBCMSSignatureValidity csvGeneralFailure = TSBCMSSignatureValidity.csvGeneralFailure;
   
   public const TSBCMSAdvancedSignatureValidity casvValid = TSBCMSAdvancedSignatureValidity.casvValid;
   
   public const TSBCMSAdvancedSignatureValidity casvSignatureCorrupted = TSBCMSAdvancedSignatureValidity.casvSignatureCorrupted;
   
   public const TSBCMSAdvancedSignatureValidity casvSignerNotFound = TSBCMSAdvancedSignatureValidity.casvSignerNotFound;
   
   public const TSBCMSAdvancedSignatureValidity casvIncompleteChain = TSBCMSAdvancedSignatureValidity.casvIncompleteChain;
   
   public const TSBCMSAdvancedSignatureValidity casvBadCountersignature = TSBCMSAdvancedSignatureValidity.casvBadCountersignature;
   
   public const TSBCMSAdvancedSignatureValidity casvBadTimestamp = TSBCMSAdvancedSignatureValidity.casvBadTimestamp;
   
   public const TSBCMSAdvancedSignatureValidity casvCertificateExpired = TSBCMSAdvancedSignatureValidity.casvCertificateExpired;
   
   public const TSBCMSAdvancedSignatureValidity casvCertificateRevoked = TSBCMSAdvancedSignatureValidity.casvCertificateRevoked;
   
   public const TSBCMSAdvancedSignatureValidity casvCertificateCorrupted = TSBCMSAdvancedSignatureValidity.casvCertificateCorrupted;
   
   public const TSBCMSAdvancedSignatureValidity casvUntrustedCA = TSBCMSAdvancedSignatureValidity.casvUntrustedCA;
   
   public const TSBCMSAdvancedSignatureValidity casvRevInfoNotFound = TSBCMSAdvancedSignatureValidity.casvRevInfoNotFound;
   
   public const TSBCMSAdvancedSignatureValidity casvTimestampInfoNotFound = TSBCMSAdvancedSignatureValidity.casvTimestampInfoNotFound;
   
   public const TSBCMSAdvancedSignatureValidity casvFailure = TSBCMSAdvancedSignatureValidity.casvFailure;
   
   public const TSBCMSAdvancedSignatureValidity casvCertificateMalformed = TSBCMSAdvancedSignatureValidity.casvCertificateMalformed;
   
   public const TSBCMSAdvancedSignatureValidity casvUnknown = TSBCMSAdvancedSignatureValidity.casvUnknown;
   
   public const TSBCMSAdvancedSignatureValidity casvChainValidationFailed = TSBCMSAdvancedSignatureValidity.casvChainValidationFailed;
   
   /// <summary>
   /// These options are single bits and can be combined with bitwise OR; for example
   /// cvoValidateChains | cvoValidateTimes gives 0x0006.
   /// </summary>
   public const short cvoRecursiveValidation = 0x0001;
   
   public const short cvoValidateChains = 0x0002;
   
   public const short cvoValidateTimes = 0x00000004;
   
   public const short cvoCheckRevocationStatus = 0x00000008;
   
   public const short cvoRequireTimestamps = 0x00000010;
   
   public const short cvoIgnoreLocalTimestamps = 0x00000020;
   
   public const short cvoValidateTrusts = 0x00000040;
   
   /// <summary>
   /// These codes run from 0 to 6 as consecutive values, so unlike the cvo bits above they are not
   /// combined by OR.
   /// </summary>
   public const short psGranted = (short) 0x00;
   
   public const short psGrantedWithMods = (short) 0x01;
   
   public const short psRejection = (short) 0x02;
   
   public const short psWaiting = (short) 0x03;
   
   public const short psRevocationWarning = (short) 0x04;
   
   public const short psRevocationNotification = (short) 0x05;
   
   public const short psKeyUpdateWarning = (short) 0x06;
   
   /// <summary>
   /// Consecutive values from 0 to 9; as with the ps codes, each is a separate value rather than a
   /// bit.
   /// </summary>
   public const short pfiBadAlg = (short) 0x00;
   
   public const short pfiBadMessageCheck = (short) 0x01;
   
   public const short pfiBadRequest = (short) 0x02;
   
   public const short pfiBadTime = (short) 0x03;
   
   public const short pfiBadCertId = (short) 0x04;
   
   public const short pfiBadDataFormat = (short) 0x05;
   
   public const short pfiWrongAuthority = (short) 0x06;
   
   public const short pfiIncorrectData = (short) 0x07;
   
   public const short pfiMissingTimeStamp = (short) 0x08;
   
   public const short pfiBadPOP = (short) 0x09;
   
   /// <summary>
   /// Ranks from 0 to 5; pksUnknown is 0, which ChooseBestPKISource treats as having no source.
   /// </summary>
   public const short pksUnknown = (short) 0;
   
   public const short pksSignature = (short) 1;
   
   public const short pksDocument = (short) 2;
   
   public const short pksUser = (short) 3;
   
   public const short pksLocal = (short) 4;
   
   public const short pksOnline = (short) 5;
   
   public const char PKI_CACHE_FIELD_SEPARATOR = ';';
   
   
   /// <summary>
   /// A zero rank always loses to a nonzero one; between two nonzero ranks the smaller wins.
   /// Examples: (0, 3) gives 3, (4, 2) gives 2, and (0, 0) gives 0, so pksSignature (1) is
   /// preferred over pksOnline (5).
   /// </summary>
   public static int ChooseBestPKISource(int Source1, int Source2)
   {
      int result;
      if (Source1 == 0)
         result = Source2;
      else
      if (Source2 == 0)
         result = Source1;
      else
      if (Source1 <= Source2)
         result = Source1;
      else
         result = Source2;
      return result;
   }
}
}
