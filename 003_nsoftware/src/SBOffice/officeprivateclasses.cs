/*
 * Reads and writes several fixed binary records through the stream helpers inherited from
 * TElOfficeBinaryObject. TElOfficePowerPointPersistDirectoryAtom owns a list of
 * TElOfficePowerPointPersistDirectoryEntry objects, each a run of consecutive persist ids with one
 * 32-bit offset per id, and maps ids to offsets in both directions. TElOfficeWordFIB writes a
 * TElOfficeWordFIBBase record, two raw arrays, a TElOfficeWordFIBRgFcLcb blob and a third raw
 * array in that order, each array preceded by its element count. TElOfficeDataSpaceVersionInfo
 * checks and writes a fixed feature identifier and version values. Owning objects free what they
 * hold in Destroy, so entries handed to the atom belong to it.
 */
namespace SBOffice
{
   using System;
   using SBOfficeBinaryCore;
   using SBUtils;
   using System.IO;
   using SBOfficeCommon;
   using SBBufferUtils;
   using System.Collections;
   using SBConstants;

   /* TElOfficePowerPointPersistDirectoryAtom */
   internal class TElOfficePowerPointPersistDirectoryAtom : TElOfficeBinaryObject
   {
      /// <summary>
      /// Holds TElOfficePowerPointPersistDirectoryEntry objects owned by this atom; Clear, Delete
      /// and Destroy free them.
      /// </summary>
      private ArrayList FEntries;

      /* TElOfficePowerPointPersistDirectoryAtom.GetCount */
      internal int GetCount()
      {
         int Result = FEntries.Count;
         return Result;
      }

      /* TElOfficePowerPointPersistDirectoryAtom.GetEntry */
      internal TElOfficePowerPointPersistDirectoryEntry GetEntry(int Index)
      {
         TElOfficePowerPointPersistDirectoryEntry Result;
         // Count is the property below, which reads FEntries.Count, so valid indexes are 0 to
         // Count - 1; an empty list rejects every index.
         if ((Index >= 0) && (Index < Count))
         {
            Result = FEntries[Index] as TElOfficePowerPointPersistDirectoryEntry;
         }
         else
         {
            throw new EElOfficeError((int)TSBOfficeError.IndexOutOfBounds, "Index out of bounds ({0})", Index);
         }
         return Result;
      }

      public TElOfficePowerPointPersistDirectoryAtom()
         :
         base()
      {
         FEntries = new ArrayList();
      }

      /* TElOfficePowerPointPersistDirectoryAtom.Destroy */
      public override void Destroy()
      {
         Clear();
         /* FREE & NIL */
         object TempObj = FEntries;
         SBUtils.__Global.FreeAndNil(ref TempObj);
         FEntries = (ArrayList)TempObj;
         /* FREE & NIL */
         base.Destroy();
      }

      public override void LoadFromStream(Stream Stream)
      {
         // A record size of 0 makes the loop below run no times, so this overload reads nothing
         // and leaves the list as it is.
         LoadFromStream(Stream, 0);
      }

      /* TElOfficePowerPointPersistDirectoryAtom.LoadFromStream */
      public void LoadFromStream(Stream Stream, uint RecordSize)
      {
         if (Stream == null)
            throw new EElOfficeReadError((int)TSBOfficeError.NoStream, "No Stream Available");

         TElOfficePowerPointPersistDirectoryEntry E;
         // Rem counts the record bytes not yet consumed; it is signed so an entry that reads past
         // the record end shows up as a negative value.
         long Rem = (long)RecordSize;
         long SP;
         while (Rem > 0)
         {
            E = new TElOfficePowerPointPersistDirectoryEntry();
            try
            {
               SP = Stream.Position;
               E.LoadFromStream(Stream);
               // Each entry's size is measured from the stream position rather than computed, so a
               // header claiming 3 offsets consumes 4 + 12 = 16 bytes of Rem.
               Rem -= Stream.Position - SP;
               // Overrunning the record is an error, and the overrunning entry is not added.
               if (Rem < 0)
                  throw new EElOfficeReadError((int)TSBOfficeError.InvalidPersistDirectoryEntry, "Invalid PersistDirectoryEntry");
               FEntries.Add(E);
            }
            catch (Exception E_)
            {
               // When the handler returns true the error propagates; otherwise the unfinished
               // entry is freed, not added, and the loop continues with Rem as last updated.
               if (SBBaseClasses.__Global.DefaultExceptionHandler(E_, ""))
               {
                  throw;
               }
               /* FREE & NIL */
               object TempObj = E;
               SBUtils.__Global.FreeAndNil(ref TempObj);
               E = (TElOfficePowerPointPersistDirectoryEntry)TempObj;
               /* FREE & NIL */
            }
         }
      }

      public override void SaveToStream(Stream Stream)
      {
         if (Stream == null)
            throw new EElOfficeWriteError((int)TSBOfficeError.NoStream, "No Stream Available");

         // Entries are written in list order with no record header, so the written size is the sum
         // of the entry sizes.
         for (int i = 0; i <= FEntries.Count - 1; i++)
         {
            (FEntries[i] as TElOfficePowerPointPersistDirectoryEntry).SaveToStream(Stream);
         }
      }

      /* TElOfficePowerPointPersistDirectoryAtom.Clear */
      public void Clear()
      {
         for (int i = 0; i <= FEntries.Count - 1; i++)
         {
            (FEntries[i] as TElOfficePowerPointPersistDirectoryEntry).Free();
            // Slots are nulled after freeing so no freed entry is left reachable before the list
            // is emptied.
            FEntries[i] = null;
         }
         FEntries.Clear();
      }

      /* TElOfficePowerPointPersistDirectoryAtom.Add */
      public int Add(TElOfficePowerPointPersistDirectoryEntry AEntry)
      {
         int Result;
         // A null entry is not stored and -1 is returned instead of an index; a stored entry
         // becomes owned by the atom.
         if (AEntry != null)
            Result = FEntries.Add(AEntry);
         else
            Result = -1;
         return Result;
      }

      public void Insert(int Index, TElOfficePowerPointPersistDirectoryEntry AEntry)
      {
         // Null entries are ignored; an Index outside 0..Count is rejected by ArrayList.Insert
         // with ArgumentOutOfRangeException.
         if (AEntry != null)
            FEntries.Insert(Index, AEntry);
      }

      /* TElOfficePowerPointPersistDirectoryAtom.Delete */
      public void Delete(int Index)
      {
         if ((Index >= 0) && (Index < Count))
         {
            (FEntries[Index] as TElOfficePowerPointPersistDirectoryEntry).Free();
            FEntries.RemoveAt(Index);
         }
         else
         {
            throw new EElOfficeError((int)TSBOfficeError.IndexOutOfBounds, "Index out of bounds ({0})", Index);
         }
      }

      /* TElOfficePowerPointPersistDirectoryAtom.AddPersistId */
      public void AddPersistId(uint PersistId, uint Offset)
      {
         TElOfficePowerPointPersistDirectoryEntry E;
         uint[] offsetsbackup = null;
         int l;

         // Case 1: the id already falls inside a run, so its offset is overwritten in place
         // through the array returned by the PersistOffsets getter; e.g. a run starting at 5 with
         // 3 offsets covers 5..7, and id 6 writes slot 1.
         for (int i = 0; i <= FEntries.Count - 1; i++)
         {
            E = FEntries[i] as TElOfficePowerPointPersistDirectoryEntry;
            if ((E.PersistId <= PersistId) && ((E.PersistOffsets == null ? 0 : E.PersistOffsets.Length) + E.PersistId > PersistId))
            {
               E.PersistOffsets[PersistId - E.PersistId] = Offset;
               return;
            }
         }

         for (int i = 0; i <= FEntries.Count - 1; i++)
         {
            E = FEntries[i] as TElOfficePowerPointPersistDirectoryEntry;
            // Case 2: a run starts right after the id, so the run is grown at the front; a run at
            // 5 with [a, b] and id 4 becomes a run at 4 with [x, a, b].
            if (E.PersistId == PersistId + 1)
            {
               offsetsbackup = E.PersistOffsets;

               l = (offsetsbackup == null ? 0 : offsetsbackup.Length);
               SBUtils.__Global.SetLength(ref offsetsbackup, l + 1);
               SBBufferUtils.__Global.SBMove(offsetsbackup, 0, offsetsbackup, 1, (int)(l*4));
               offsetsbackup[0] = Offset;
               E.PersistId = PersistId;
               E.PersistOffsets = offsetsbackup;
               return;
            }

            // Case 3: the id is the one just past a run's end; a run at 5 with [a, b] and id 7
            // becomes [a, b, y]. Within this loop each entry is checked for case 2 before case 3,
            // and the first match wins.
            if ((E.PersistOffsets == null ? 0 : E.PersistOffsets.Length) + E.PersistId == PersistId)
            {
               offsetsbackup = E.PersistOffsets;
               l = (offsetsbackup == null ? 0 : offsetsbackup.Length);
               SBUtils.__Global.SetLength(ref offsetsbackup, l + 1);
               offsetsbackup[l] = Offset;
               E.PersistOffsets = offsetsbackup;
               return;
            }
         }

         // Otherwise the id starts a new one-offset run appended to the end of the list.
         E = new TElOfficePowerPointPersistDirectoryEntry();
         E.PersistId = PersistId;
         SBUtils.__Global.SetLength(ref offsetsbackup, 1);
         offsetsbackup[0] = Offset;
         E.PersistOffsets = offsetsbackup;
         Add(E);
      }

      /* TElOfficePowerPointPersistDirectoryAtom.GetOffsetById */
      public uint GetOffsetById(uint PersistId)
      {
         TElOfficePowerPointPersistDirectoryEntry E;
         // UInt32.MaxValue is returned when no run covers the id, including on an empty list.
         uint Result = UInt32.MaxValue;
         // The scan does not stop at a match, so if several runs cover the id the last one in the
         // list decides.
         for (int i = 0; i <= FEntries.Count - 1; i++)
         {
            E = FEntries[i] as TElOfficePowerPointPersistDirectoryEntry;
            if ((E.PersistId <= PersistId) && ((E.PersistOffsets == null ? 0 : E.PersistOffsets.Length) + E.PersistId > PersistId))
            {
               Result = E.PersistOffsets[PersistId - E.PersistId];
            }
         }
         return Result;
      }

      /* TElOfficePowerPointPersistDirectoryAtom.Count */
      public int Count
      {
         get
         {
            return GetCount();
         }
      }

      /* TElOfficePowerPointPersistDirectoryAtom.Entries */
      [System.Runtime.CompilerServices.IndexerName("Entries")]
      public TElOfficePowerPointPersistDirectoryEntry this[int Index]
      {
         get
         {
            return GetEntry(Index);
         }
      }
   }

   /* TElOfficePowerPointPersistDirectoryEntry */
   internal partial class TElOfficePowerPointPersistDirectoryEntry : TElOfficeBinaryObject
   {
      /// <summary>
      /// The id of the first offset in the run; offset i belongs to id FPersistId + i.
      /// </summary>
      private uint FPersistId;
      private uint[] FPersistOffsets;

      /* TElOfficePowerPointPersistDirectoryEntry.SetPersistOffsets */
      internal void SetPersistOffsets(uint[] Value)
      {
         // The setter stores a copy, so later changes to the caller's array do not reach the
         // entry, while the getter hands out the stored array itself.
         FPersistOffsets = Value == null ? null : (uint[])Value.Clone();
      }

      public TElOfficePowerPointPersistDirectoryEntry()
         :
         base()
      {
         SBUtils.__Global.SetLength(ref FPersistOffsets, 0);
         FPersistId = 0;
      }

      public override void Destroy()
      {
         SBUtils.__Global.ReleaseArray(ref FPersistOffsets);
         base.Destroy();
      }

      /* TElOfficePowerPointPersistDirectoryEntry.LoadFromStream */
      public override void LoadFromStream(Stream Stream)
      {
         Byte[] Buf = null;
         if (Stream == null)
            throw new EElOfficeReadError((int)TSBOfficeError.NoStream, "No Stream Available");
         FPersistId = ReadUInt32(Stream);
         // The 32-bit header packs the offset count in its top 12 bits and the starting id in the
         // low 20 bits; header 0x00300005 gives count 3 and id 5.
         UInt16 Count = (UInt16)(FPersistId >> 20);
         FPersistId = FPersistId & 0xFFFFF;
         SBUtils.__Global.SetLength(ref FPersistOffsets, Count);
         // The buffer holds 4 bytes per offset, so a count of 3 reads 12 bytes.
         SBUtils.__Global.SetLength(ref Buf, (FPersistOffsets == null ? 0 : FPersistOffsets.Length) * 4);
         try
         {
            // A short read is an error rather than leaving offsets partly filled from the stream.
            if (Stream.Read(Buf, 0, (Buf == null ? 0 : Buf.Length)) != (Buf == null ? 0 : Buf.Length))
               throw new EElOfficeReadError((int)TSBOfficeError.FailedToReadValue, "Failed to read value");
            // The raw bytes are copied into the offsets array.
            SBBufferUtils.__Global.SBMove(Buf, 0, FPersistOffsets, 0, (Buf == null ? 0 : Buf.Length));
         }
         finally
         {
            SBUtils.__Global.ReleaseArray(ref Buf);
         }
      }

      /* TElOfficePowerPointPersistDirectoryEntry.PersistId */
      public uint PersistId
      {
         get
         {
            return FPersistId;
         }
         set
         {
            FPersistId = value;
         }
      }

      /* TElOfficePowerPointPersistDirectoryEntry.PersistOffsets */
      public uint[] PersistOffsets
      {
         get
         {
            return FPersistOffsets;
         }
         set
         {
            SetPersistOffsets(value);
         }
      }
   }

   /* TElOfficeWordFIB */
   internal partial class TElOfficeWordFIB : TElOfficeBinaryObject
   {
      /// <summary>
      /// Fields are kept in their stream order; the three byte arrays are raw bytes whose element
      /// counts are derived from their lengths when saved.
      /// </summary>
      private TElOfficeWordFIBBase FFIBBase;
      private Byte[] FFIBRgW;
      private Byte[] FFIBRgLw;
      private TElOfficeWordFIBRgFcLcb FFIBRgFcLcb;
      private Byte[] FFIBRgCswNew;

      public TElOfficeWordFIB()
         :
         base()
      {
         FFIBBase = new TElOfficeWordFIBBase();
         FFIBRgFcLcb = new TElOfficeWordFIBRgFcLcb();
         SBUtils.__Global.SetLength(ref FFIBRgW, 0);
         SBUtils.__Global.SetLength(ref FFIBRgLw, 0);
         SBUtils.__Global.SetLength(ref FFIBRgCswNew, 0);
      }

      public override void Destroy()
      {
         /* FREE & NIL */
         object TempObj = FFIBBase;
         SBUtils.__Global.FreeAndNil(ref TempObj);
         FFIBBase = (TElOfficeWordFIBBase)TempObj;
         /* FREE & NIL */

         /* FREE & NIL */
         TempObj = FFIBRgFcLcb;
         SBUtils.__Global.FreeAndNil(ref TempObj);
         FFIBRgFcLcb = (TElOfficeWordFIBRgFcLcb)TempObj;
         /* FREE & NIL */

         SBUtils.__Global.ReleaseArray(ref FFIBRgW);
         SBUtils.__Global.ReleaseArray(ref FFIBRgLw);
         SBUtils.__Global.ReleaseArray(ref FFIBRgCswNew);
         base.Destroy();
      }

      /* TElOfficeWordFIB.SaveToStream */
      public override void SaveToStream(Stream Stream)
      {
         if (Stream == null)
            throw new EElOfficeWriteError((int)TSBOfficeError.NoStream, "No Stream Available");

         FFIBBase.SaveToStream(Stream);
         // The count written is in 16-bit words, so a 28-byte array is announced as 14; bytes
         // beyond a whole word are still written but not counted.
         GetBytes16(Stream, (UInt16)((FFIBRgW == null ? 0 : FFIBRgW.Length) >> 1));
         Stream.Write(FFIBRgW, 0, (FFIBRgW == null ? 0 : FFIBRgW.Length));
         // This count is in 32-bit values, so a 16-byte array is announced as 4.
         GetBytes16(Stream, (UInt16)((FFIBRgLw == null ? 0 : FFIBRgLw.Length) >> 2));
         Stream.Write(FFIBRgLw, 0, (FFIBRgLw == null ? 0 : FFIBRgLw.Length));
         FFIBRgFcLcb.SaveToStream(Stream);
         GetBytes16(Stream, (UInt16)((FFIBRgCswNew == null ? 0 : FFIBRgCswNew.Length) >> 1));
         Stream.Write(FFIBRgCswNew, 0, (FFIBRgCswNew == null ? 0 : FFIBRgCswNew.Length));
      }

      /* TElOfficeWordFIB.FIBBase */
      public TElOfficeWordFIBBase FIBBase
      {
         get
         {
            return FFIBBase;
         }
      }

      /* TElOfficeWordFIB.FIBRgFcLcb */
      public TElOfficeWordFIBRgFcLcb FIBRgFcLcb
      {
         get
         {
            return FFIBRgFcLcb;
         }
      }
   }

   /* TElOfficeWordFIBBase */
   internal class TElOfficeWordFIBBase : TElOfficeBinaryObject
   {
      /// <summary>
      /// Every field, including the unused and reserved ones without properties, is kept so that
      /// saving writes back exactly what was loaded.
      /// </summary>
      private UInt16 FIdent;
      private UInt16 FFIB;
      private UInt16 FUnused;
      private UInt16 FLID;
      private UInt16 FNext;
      private UInt16 FFlags;
      private UInt16 FFibBack;
      private uint FKey;
      private Byte FEnvr;
      private Byte FFlags2;
      private uint FReserved3;
      private uint FReserved5;
      private uint FReserved6;

      /* TElOfficeWordFIBBase.LoadFromStream */
      public override void LoadFromStream(Stream Stream)
      {
         if (Stream == null)
            throw new EElOfficeReadError((int)TSBOfficeError.NoStream, "No Stream Available");
         // The read order and sizes here (seven 16-bit values, a 32-bit value, two bytes, three
         // 32-bit values, 32 bytes in all) must match SaveToStream for a round trip.
         FIdent = ReadUInt16(Stream);
         FFIB = ReadUInt16(Stream);
         FUnused = ReadUInt16(Stream);
         FLID = ReadUInt16(Stream);
         FNext = ReadUInt16(Stream);
         FFlags = ReadUInt16(Stream);
         FFibBack = ReadUInt16(Stream);
         FKey = ReadUInt32(Stream);
         FEnvr = ReadUInt8(Stream);
         FFlags2 = ReadUInt8(Stream);
         FReserved3 = ReadUInt32(Stream);
         FReserved5 = ReadUInt32(Stream);
         FReserved6 = ReadUInt32(Stream);
      }

      /* TElOfficeWordFIBBase.SaveToStream */
      public override void SaveToStream(Stream Stream)
      {
         if (Stream == null)
            throw new EElOfficeWriteError((int)TSBOfficeError.NoStream, "No Stream Available");
         GetBytes16(Stream, FIdent);
         GetBytes16(Stream, FFIB);
         GetBytes16(Stream, FUnused);
         GetBytes16(Stream, FLID);
         GetBytes16(Stream, FNext);
         GetBytes16(Stream, FFlags);
         GetBytes16(Stream, FFibBack);
         GetBytes32(Stream, FKey);
         GetBytes8(Stream, FEnvr);
         GetBytes8(Stream, FFlags2);
         GetBytes32(Stream, FReserved3);
         GetBytes32(Stream, FReserved5);
         GetBytes32(Stream, FReserved6);
      }

      /* TElOfficeWordFIBBase.Ident */
      public UInt16 Ident
      {
         get
         {
            return FIdent;
         }
         set
         {
            FIdent = value;
         }
      }

      /* TElOfficeWordFIBBase.FIB */
      public UInt16 FIB
      {
         get
         {
            return FFIB;
         }
         set
         {
            FFIB = value;
         }
      }

      /* TElOfficeWordFIBBase.LID */
      public UInt16 LID
      {
         get
         {
            return FLID;
         }
         set
         {
            FLID = value;
         }
      }

      /* TElOfficeWordFIBBase.Next */
      public UInt16 Next
      {
         get
         {
            return FNext;
         }
         set
         {
            FNext = value;
         }
      }

      /* TElOfficeWordFIBBase.Flags */
      public UInt16 Flags
      {
         get
         {
            return FFlags;
         }
         set
         {
            FFlags = value;
         }
      }

      /* TElOfficeWordFIBBase.FibBack */
      public UInt16 FibBack
      {
         get
         {
            return FFibBack;
         }
         set
         {
            FFibBack = value;
         }
      }

      /* TElOfficeWordFIBBase.Key */
      public uint Key
      {
         get
         {
            return FKey;
         }
         set
         {
            FKey = value;
         }
      }

      /* TElOfficeWordFIBBase.Flags2 */
      public byte Flags2
      {
         get
         {
            return FFlags2;
         }
         set
         {
            FFlags2 = value;
         }
      }
   }

   /* TElOfficeWordFIBRgFcLcb */
   internal partial class TElOfficeWordFIBRgFcLcb : TElOfficeBinaryObject
   {
      /// <summary>
      /// Raw bytes of the offset/length table, stored as 8-byte pairs whose first 4 bytes are the
      /// value ChangeOffsets adjusts.
      /// </summary>
      private Byte[] FBlob;

      /* TElOfficeWordFIBRgFcLcb.SetBlob */
      internal void SetBlob(Byte[] Value)
      {
         // The setter stores a copy; the getter returns the stored array itself.
         FBlob = SBBufferUtils.__Global.CloneArray(Value);
      }

      public TElOfficeWordFIBRgFcLcb()
         :
         base()
      {
         SBUtils.__Global.SetLength(ref FBlob, 0);
      }

      public override void Destroy()
      {
         SBUtils.__Global.ReleaseArray(ref FBlob);
         base.Destroy();
      }

      /* TElOfficeWordFIBRgFcLcb.SaveToStream */
      public override void SaveToStream(Stream Stream)
      {
         if (Stream == null)
            throw new EElOfficeWriteError((int)TSBOfficeError.NoStream, "No Stream Available");
         // The count written is the number of whole 8-byte pairs, so a 744-byte blob is announced
         // as 93.
         GetBytes16(Stream, (UInt16)((FBlob == null ? 0 : FBlob.Length) >> 3));
         Stream.Write(FBlob, 0, (FBlob == null ? 0 : FBlob.Length));
      }

      /* TElOfficeWordFIBRgFcLcb.ChangeOffsets */
      public void ChangeOffsets(int Shift)
      {
         // Blobs shorter than 744 bytes are left unchanged.
         if ((FBlob == null ? 0 : FBlob.Length) < 744)
            return;
         // The 32-bit value at byte 8 is shifted unconditionally, even when zero or negative.
         int Value = SBOfficeBinaryCore.__Global.BufferToInt32(FBlob, 8);
         Value += Shift;
         SBOfficeBinaryCore.__Global.Int32ToBuffer(ref FBlob, 8, Value);
         int Ptr = 16;
         // The walk starts at byte 16 and ends once Ptr reaches the last 8 bytes of the blob or
         // passes 1312.
         while (Ptr < Blob.Length - 8)
         {
            Value = SBOfficeBinaryCore.__Global.BufferToInt32(FBlob, Ptr);
            // Only positive values are shifted, so zero and negative entries keep their value.
            if (Value > 0)
            {
               Value += Shift;
               SBOfficeBinaryCore.__Global.Int32ToBuffer(ref FBlob, Ptr, Value);
            }
            Ptr += 8;
            // After the step, the listed positions skip one extra pair; e.g. after the pair at 48,
            // Ptr becomes 56 and then 64, so the pair at 56 is never changed.
            if ((Ptr == 56) || (Ptr == 112) || (Ptr == 160) || (Ptr == 360) ||
               (Ptr == 392) || (Ptr == 552) || (Ptr == 696) || (Ptr == 864) ||
               (Ptr == 1048) || (Ptr == 1160))
               Ptr += 8;
            else if ((Ptr == 200) || (Ptr == 272) || (Ptr == 304))
               Ptr += 16;
            else if (Ptr >= 1312)
               break;
         }
      }

      /* TElOfficeWordFIBRgFcLcb.Blob */
      public Byte[] Blob
      {
         get
         {
            return FBlob;
         }
         set
         {
            SetBlob(value);
         }
      }
   }

   /* TElOfficeDataSpaceVersionInfo */
   internal class TElOfficeDataSpaceVersionInfo : TElOfficeBinaryObject
   {
      private string FFeatureIdentifier;

      public TElOfficeDataSpaceVersionInfo()
         :
         base()
      {
         // New objects start with the only identifier LoadFromStream accepts, so a fresh object
         // saves data it can read back.
         FFeatureIdentifier = "Microsoft.Container.DataSpaces";
      }

      public override void Destroy()
      {
         SBUtils.__Global.ReleaseString(ref FFeatureIdentifier);
         base.Destroy();
      }

      /* TElOfficeDataSpaceVersionInfo.LoadFromStream */
      public override void LoadFromStream(Stream Stream)
      {
         if (Stream == null)
            throw new EElOfficeReadError((int)TSBOfficeError.NoStream, "No Stream Available");
         FFeatureIdentifier = this.ReadUnicodeString(Stream);
         // Any other identifier is rejected before the versions are read.
         if (FFeatureIdentifier != "Microsoft.Container.DataSpaces")
            throw new EElOfficeReadError((int)TSBOfficeError.InvalidDataSpacesFeatureIdentifier, "Invalid DataSpaces feature identifier");
         TSBOfficeVersion Ver = this.ReadVersion(Stream);
         // Only reader version 1.0 is accepted.
         if ((Ver.Major != 1) || (Ver.Minor != 0))
            throw new EElOfficeReadError((int)TSBOfficeError.InvalidDataSpacesReaderVersion, "Invalid DataSpaces reader version");
         // The remaining two versions are read only to move past them; their values are not
         // checked or kept.
         Ver = this.ReadVersion(Stream);        
         Ver = this.ReadVersion(Stream);        
      }

      /* TElOfficeDataSpaceVersionInfo.SaveToStream */
      public override void SaveToStream(Stream Stream)
      {
         if (Stream == null)
            throw new EElOfficeWriteError((int)TSBOfficeError.NoStream, "No Stream Available");
         // The identifier is written as stored, so a value set through FeatureIdentifier other
         // than the default produces data that LoadFromStream rejects.
         this.WriteUnicodeString(Stream, FFeatureIdentifier);
         TSBOfficeVersion Ver = new TSBOfficeVersion();
         Ver.Major = 1;
         Ver.Minor = 0;
         // Version 1.0 is written for all three versions, whatever was read.
         this.WriteVersion(Stream, Ver);
         this.WriteVersion(Stream, Ver);
         this.WriteVersion(Stream, Ver);
      }

      /* TElOfficeDataSpaceVersionInfo.FeatureIdentifier */
      public string FeatureIdentifier
      {
         get
         {
            return FFeatureIdentifier;
         }
         set
         {
            // No check is made here; the identifier is only checked on load.
            FFeatureIdentifier = value;
         }
      }
   }
}
