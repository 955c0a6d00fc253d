/*
 * Parses and writes a ZIP entry's extra-field block as a list of typed field objects.
 * TElZipEntityExtensions owns the list. LoadFromBuffer splits a raw block into type/length/body
 * records, creates each object through TElZipEntityExtension.CreateByType and passes it its body.
 * SaveToBuffer and Save write the records back in list order. The typed accessors find fields by
 * type code through ExtensionByType, and AddExtension keeps every type except 0x0015 to a single
 * entry.
 */
using System;
using SBUtils;
using SBZipUtils;
using SBConstants;
using SBLists;
using SBBaseClasses;

namespace SBZipEntities {

    using USHORT = System.UInt16;
    using UINT = System.UInt32;

    /// <summary>
    /// Owns every field object in FExtensions. RemoveExtension, ClearExtensions and Destroy free
    /// them, so callers must not free a field they got from the indexer.
    /// </summary>
    public class TElZipEntityExtensions : TSBDisposableBase {
		protected internal ArrayList FExtensions;
		/// <summary>
		/// When true, LoadFromBuffer reads a 6-byte record header (2-byte type, 4-byte length)
		/// instead of the 4-byte one.
		/// </summary>
		protected internal bool FSize32Bit;
		protected internal TElZipEntity FOwner;
        /// <summary>
        /// Adds 4 header bytes per field to each body. For example, bodies of 8 and 12 bytes give
        /// 8+4+12+4 = 28.
        /// </summary>
        protected internal int GetBodySize() {
		int Result = 0;
		for (int i = 0; i <= ExtensionCount - 1; i++)
			Result = Result + this[i].BodySize + 4 /* size of the extension header */;

		return Result;
	}

        protected internal int GetExtensionCount() {
		int Result = FExtensions.Count;
		return Result;
	}

        /// <summary>
        /// Returns null instead of throwing for an out-of-range index, so the indexer can be probed
        /// safely past the end.
        /// </summary>
        protected internal TElZipEntityExtension GetExtensions(int Index) {
		TElZipEntityExtension Result;
		if ((Index < 0) || (Index >= FExtensions.Count))
			Result = null;
		else
			Result = FExtensions[Index] as TElZipEntityExtension;

		return Result;
	}

        protected internal TElZipEntityZip64InfoExtension GetZip64Info() {
		TElZipEntityZip64InfoExtension Result = ExtensionByType(0x0001, 0) as TElZipEntityZip64InfoExtension;
		return Result;
	}

        protected internal TElZipEntityStrongEncryptionExtension GetStrongEncryptionHeader() {
		TElZipEntityStrongEncryptionExtension Result = ExtensionByType(0x0017, 0) as TElZipEntityStrongEncryptionExtension;
		return Result;
	}

        protected internal TElZipEntityWinZipAESExtension GetWinZipAesInfo() {
		TElZipEntityWinZipAESExtension Result = ExtensionByType(0x9901, 0) as TElZipEntityWinZipAESExtension;
		return Result;
	}

        protected internal TElZipEntityCertificateStoreExtension GetCertificateStore() {
		TElZipEntityCertificateStoreExtension Result = ExtensionByType(0x0014, 0) as TElZipEntityCertificateStoreExtension;
		return Result;
	}

        protected internal TElZipEntityCentralDirSignatureExtension GetCentralDirectorySignature() {
		TElZipEntityCentralDirSignatureExtension Result = ExtensionByType(0x0016, 0) as TElZipEntityCentralDirSignatureExtension;
		return Result;
	}

        protected internal TElZipEntityExtendedTimestampExtension GetExtendedTimestamp() {
		TElZipEntityExtendedTimestampExtension Result = ExtensionByType(0x5455, 0) as TElZipEntityExtendedTimestampExtension;
		return Result;
	}

        protected internal TElZipEntityUIDAndGIDExtension GetUIDAndGID() {
		TElZipEntityUIDAndGIDExtension Result = ExtensionByType(0x7875, 0) as TElZipEntityUIDAndGIDExtension;
		return Result;
	}

        protected internal TElZipEntityUnix1Extension GetUnix1() {
		TElZipEntityUnix1Extension Result = ExtensionByType(0x5855, 0) as TElZipEntityUnix1Extension;
		return Result;
	}

        protected internal TElZipEntityUnix2Extension GetUnix2() {
		TElZipEntityUnix2Extension Result = ExtensionByType(0x7855, 0) as TElZipEntityUnix2Extension;
		return Result;
	}

        protected internal TElZipEntityNTFSExtension GetNTFS() {
		TElZipEntityNTFSExtension Result = ExtensionByType(0x000A, 0) as TElZipEntityNTFSExtension;
		return Result;
	}

        /// <summary>
        /// Counts only type 0x0015 entries. These are the only entries AddExtension allows to
        /// repeat, so this is the valid range for GetSignatures.
        /// </summary>
        protected internal int GetSignatureCount() {
		int Result = 0;
		for (int i = 0; i < FExtensions.Count; i++) {
			if (this[i].ExtensionType == 0x0015)
				Result++;
		}

		return Result;
	}

        protected internal TElZipEntitySignatureExtension GetSignatures(int Index) {
		TElZipEntitySignatureExtension Result = ExtensionByType(0x0015, Index) as TElZipEntitySignatureExtension;
		return Result;
	}

        public TElZipEntityExtensions() {
		FOwner = null;
		FExtensions = new ArrayList();
		FSize32Bit = false;
	}

        public override void Destroy() {
		// The children are freed before the list itself is released; freeing only the list would
		// leave the field objects undisposed.
		ClearExtensions();
		object _2 = FExtensions;
		SBUtils.__Global.FreeAndNil(ref _2);
		FExtensions = (ArrayList) _2;
		FOwner = null;
		base.Destroy();
	}

        public virtual void Assign(TElZipEntityExtensions Source) {
		// A null Source also fails this test and raises EElZipError.
		if (!(Source is TElZipEntityExtensions))
			throw new EElZipError((string)("Invalid type cast"));

		// Each source field is rebuilt as a new object of the same type, which then copies itself
		// from the source. If Source holds a repeated non-signature type, both copies are applied
		// to the one entry AddExtension returns.
		ClearExtensions();
		for (int i = 0; i <= Source.ExtensionCount - 1; i++) {
			int j = AddExtension(Source[i].ExtensionType);
			this[j].Assign(Source[i]);
		}

		FSize32Bit = Source.Size32Bit;
	}

        public virtual void AssignTo(TElZipEntityExtensions Dest) {
		Dest.Assign(this);
	}

        /// <summary>
        /// Any previously held fields are freed first. Parsing stops quietly at the first record
        /// whose declared length exceeds the bytes left, and any trailing bytes shorter than a
        /// header are ignored.
        /// </summary>
        public void LoadFromBuffer(byte[] Buffer, int Index, int Size) {
		ClearExtensions();
		int len;
		UINT ET;
		UINT EL;
		if (!FSize32Bit) {
			while (Size >= 4) {
				ET = SBZipUtils.__Global.BufferToUINT16(Buffer, Index);
				EL = SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 2);
				// Example: with Size 10 and EL 6, the record uses all 10 bytes and the loop ends.
				// With EL 7 it breaks and adds nothing.
				if (EL > Size - 4)
					break;

				len = AddExtension(ET);
				this[len].LoadFromBuffer(Buffer, Index + 4, (int) (EL));
				Index += 4 + (int) (EL);
				Size -= 4 + (int) (EL);
			}
		}
		else {
			while (Size >= 6) {
				ET = SBZipUtils.__Global.BufferToUINT16(Buffer, Index);
				EL = SBZipUtils.__Global.BufferToUINT32(Buffer, Index + 2);
				// Size is at least 6 here, so the subtraction cannot go negative. EL is then no
				// larger than Size-6, so the int casts below cannot overflow.
				if (EL >  (UINT) (Size - 6))
					break;

				len = AddExtension(ET);
				this[len].LoadFromBuffer(Buffer, Index + 6, (int) (EL));
				Index += 6 + (int) (EL);
				Size -= 6 + (int) (EL);
			}
		}
	}

        /// <summary>
        /// Two-step protocol: if Size is smaller than BodySize, nothing is written, Size is set to
        /// the required length and false is returned, so the caller can allocate and call again.
        /// Records are always written with a 2-byte type and 2-byte length, matching the 4 bytes
        /// BodySize counts.
        /// </summary>
        public bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size) {
		bool Result;
		int Need = BodySize;
		if (Size < Need) {
			Result = false;
			Size = Need;
			return Result;
		}

		int bsl;
		for (int i = 0; i <= ExtensionCount - 1; i++) {
			bsl = this[i].BodySize;
			SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index, this[i].ExtensionType);
			SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 2, (uint) (bsl));
			// The field may shrink bsl through the ref parameter. The index then advances by the
			// length it actually wrote, though the header already holds its declared BodySize.
			if (!this[i].SaveToBuffer(ref Buffer, Index + 4, ref bsl))
				throw new EElZipError((string)("Internal error"));

			Index += 4 + bsl;
		}

		Size = Need;
		Result = true;
		return Result;
	}

        /// <summary>
        /// Requests exactly BodySize bytes, so the size check in SaveToBuffer passes. A false
        /// result is therefore treated as a fatal error.
        /// </summary>
        public byte[] Save() {
		int Size = BodySize;
		byte[] Result = new byte[0];
		SBUtils.__Global.SetLength(ref Result, Size);
		if (!SaveToBuffer(ref Result, 0, ref Size))
			throw new EElZipFatalError((string)("Internal error"));

		return Result;
	}

        /// <summary>
        /// Types other than signature fields (0x0015) are unique in this list. If such a type is
        /// already present, its existing index is returned and no new field is created, so loading
        /// a buffer that repeats that type feeds both bodies to the same object. Signature fields
        /// always get a new entry.
        /// </summary>
        public int AddExtension(uint ExtensionType) {
		int Result;
		for (int i = 0; i < ExtensionCount; i++) {
			if ((this[i].ExtensionType == ExtensionType) && (ExtensionType != 0x0015)) {
				Result = i;
				return Result;
			}
		}

		TElZipEntityExtension ext = TElZipEntityExtension.CreateByType(ExtensionType);
		ext.Owner = this;
		Result = FExtensions.Add(ext);
		return Result;
	}

        /// <summary>
        /// Index is zero-based among fields of the given type only. Example: with type 0x0015 at
        /// list positions 1 and 4, Index 1 returns position 4. Returns null when fewer matches
        /// exist.
        /// </summary>
        public TElZipEntityExtension ExtensionByType(uint ExtensionType, int Index) {
		TElZipEntityExtension Result;
		for (int i = 0; i <= ExtensionCount - 1; i++) {
			if (this[i].ExtensionType == ExtensionType) {
				if (Index == 0) {
					Result = this[i];
					return Result;
				}

				Index--;
			}
		}

		Result = null;
		return Result;
	}

        /// <summary>
        /// An index outside the list makes the ArrayList indexer throw before anything is freed.
        /// </summary>
        public void RemoveExtension(int Index) {
		TElZipEntityExtension FObj = FExtensions[Index] as TElZipEntityExtension;
		 object _2 = FObj;
		SBUtils.__Global.FreeAndNil(ref _2);
		 FObj = (TElZipEntityExtension) _2;
		FExtensions.RemoveAt(Index);
	}

        /// <summary>
        /// Index -1 removes every field of the type. Index n removes only the n-th match, and any
        /// other negative Index removes nothing.
        /// </summary>
        public void RemoveExtensionByType(uint ExtensionType, int Index) {
		int i = 0;
		while (i < ExtensionCount) {
			if (this[i].ExtensionType == ExtensionType) {
				if ((Index == 0) || (Index == -1)) {
					// i is not advanced after a removal because the following entries shift down
					// into position i.
					RemoveExtension(i);
					if (Index == 0)
						break;
				}
				else {
					Index--;
					i++;
				}
			}
			else {
				i++;
			}
		}
	}

        /// <summary>
        /// Used by LoadFromBuffer, Assign and Destroy so the old field objects are freed before the
        /// list is reused or released.
        /// </summary>
        public void ClearExtensions() {
		for (int i = 0; i <= ExtensionCount - 1; i++)
			((TElZipEntityExtension) FExtensions[i]).Free();

		FExtensions.Clear();
	}

        public bool Size32Bit {
          get {
            return FSize32Bit;
          }
          set {
            FSize32Bit = value;
          }
        }

        public TElZipEntity Owner {
          get {
            return FOwner;
          }
          set {
            FOwner = value;
          }
        }

        public int ExtensionCount {
          get {
            return GetExtensionCount();
          }
        }

        [System.Runtime.CompilerServices.IndexerName("Extensions")]
        public TElZipEntityExtension this[int Index] {
          get {
            return GetExtensions(Index);
          }
        }

        public int BodySize {
          get {
            return GetBodySize();
          }
        }

        public TElZipEntityZip64InfoExtension Zip64Info {
          get {
            return GetZip64Info();
          }
        }

        public TElZipEntityStrongEncryptionExtension StrongEncryptionHeader {
          get {
            return GetStrongEncryptionHeader();
          }
        }

        public TElZipEntityWinZipAESExtension WinZipAesInfo {
          get {
            return GetWinZipAesInfo();
          }
        }

        public TElZipEntityCertificateStoreExtension CertificateStore {
          get {
            return GetCertificateStore();
          }
        }

        public TElZipEntityCentralDirSignatureExtension CentralDirectorySignature {
          get {
            return GetCentralDirectorySignature();
          }
        }

        public TElZipEntityExtendedTimestampExtension ExtendedTimestamp {
          get {
            return GetExtendedTimestamp();
          }
        }

        public TElZipEntityUIDAndGIDExtension UIDAndGID {
          get {
            return GetUIDAndGID();
          }
        }

        public TElZipEntityUnix1Extension Unix1 {
          get {
            return GetUnix1();
          }
        }

        public TElZipEntityUnix2Extension Unix2 {
          get {
            return GetUnix2();
          }
        }

        public TElZipEntityNTFSExtension NTFS {
          get {
            return GetNTFS();
          }
        }

        public int SignatureCount {
          get {
            return GetSignatureCount();
          }
        }

        public TElZipEntitySignatureExtension get_Signatures(int Index) {
          return GetSignatures(Index);
        }
    }

    /// <summary>
    /// Base for one extra-field record. Subclasses supply the body size, parsing and writing, and
    /// the base returns neutral values.
    /// </summary>
    public class TElZipEntityExtension : TSBDisposableBase {
		protected internal UINT FExtensionType;
		protected internal TElZipEntityExtensions FOwner;
        protected internal virtual int GetBodySize() {
		int Result = 0;
		return Result;
	}

        protected internal virtual uint GetExtensionType() {
		uint Result = FExtensionType;
		return Result;
	}

        /// <summary>
        /// Does nothing here, so setting ExtensionType on a class that does not override this
        /// leaves FExtensionType at 0.
        /// </summary>
        protected internal virtual void SetExtensionType(uint Value) {
	}

        public TElZipEntityExtension() {
		FExtensionType = 0;
		FOwner = null;
	}

        public override void Destroy() {
		FOwner = null;
		base.Destroy();
	}

        /// <summary>
        /// Maps a type code to its field class. Unknown codes become a custom field that keeps the
        /// code itself, so LoadFromBuffer can hold any record type.
        /// </summary>
        public static TElZipEntityExtension CreateByType(uint ExtensionType) {
		TElZipEntityExtension Result;
		switch (ExtensionType) {
			case 0x9901: Result = new TElZipEntityWinZipAESExtension(); break;
			case 0x0001: Result = new TElZipEntityZip64InfoExtension(); break;
			case 0x0017: Result = new TElZipEntityStrongEncryptionExtension(); break;
            case 0x0014: Result = new TElZipEntityCertificateStoreExtension(); break;
            case 0x0015: Result = new TElZipEntitySignatureExtension(); break;
            case 0x0016: Result = new TElZipEntityCentralDirSignatureExtension(); break;
			case 0x5855: Result = new TElZipEntityUnix1Extension(); break;
            case 0x7855: Result = new TElZipEntityUnix2Extension(); break;
            case 0x5455: Result = new TElZipEntityExtendedTimestampExtension(); break;
            case 0x7875: Result = new TElZipEntityUIDAndGIDExtension(); break;
            case 0x7075: Result = new TElZipEntityUTF8FileNameExtension(); break;
			
            case 0x000A: Result = new TElZipEntityNTFSExtension(); break;
			
			default:

				Result = new TElZipEntityCustomExtension();
				((TElZipEntityCustomExtension) Result).ExtensionType = ExtensionType;
				break;
		}

		return Result;
	}

        /// <summary>
        /// Only checks the argument type; subclasses copy their own data.
        /// </summary>
        public virtual void Assign(TElZipEntityExtension Source) {
		if (!(Source is TElZipEntityExtension))
			throw new EElZipError((string)("Invalid type cast"));
	}

        public virtual void AssignTo(TElZipEntityExtension Dest) {
		Dest.Assign(this);
	}

        public virtual void LoadFromBuffer(byte[] Buffer, int Index, int Size) {
	}

        /// <summary>
        /// Reports failure with Size 0, so a field class that does not override this makes the
        /// collection's SaveToBuffer throw.
        /// </summary>
        public virtual bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size) {
		Size = 0;
		bool Result = false;
		return Result;
	}

        public int BodySize {
          get {
            return GetBodySize();
          }
        }

        public uint ExtensionType {
          get {
            return GetExtensionType();
          }
          set {
            SetExtensionType(value);
          }
        }

        public TElZipEntityExtensions Owner {
          get {
            return FOwner;
          }
          set {
            FOwner = value;
          }
        }
    }

}
