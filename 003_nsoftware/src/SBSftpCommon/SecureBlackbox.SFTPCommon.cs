/*
 * Models several SFTP extension records, each a subclass of TSBSftpExtendedAttribute that keeps an
 * extension type name in FExtType and its raw bytes in FExtData. LoadFromBuffer compares the type
 * with a known constant and decodes FExtData into typed fields. It returns false when the type
 * differs or the data is too short. SaveToBuffer works the other way: it sets FExtType and
 * rebuilds FExtData from the fields, and the properties expose those fields in between. Multi-byte
 * integers are written big-endian, and list names and vendor strings carry a 4-byte length prefix.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace SBSftpCommon
{
	/// <summary>
	/// Carries a capability record in two wire layouts chosen by FVersion: 1 for the
	/// SSH_EXT_SUPPORTED form and 2 for SSH_EXT_SUPPORTED2. A value of 0 means nothing has been
	/// loaded or set.
	/// </summary>
	public class TElSftpSupportedExtension : TSBSftpExtendedAttribute
	{
		/// <summary>
		/// Converted to and from its 32-bit wire form by UInt32ToAttributes and AttributesToUInt32;
		/// FillDefault sets it to -1, which in int has every bit on.
		/// </summary>
		internal int FSupportedAttributes;

		internal uint FSupportedAttribBits;

		/// <summary>
		/// Access modes and open modes are kept apart here but travel in one 32-bit word.
		/// LoadFromBuffer extracts both from the same value and SaveToBuffer ORs them back
		/// together.
		/// </summary>
		internal int FSupportedAccessModes;

		internal int FSupportedOpenModes;

		internal uint FSupportedAccessMask;

		internal uint FMaxReadSize;

		internal SBStringList.TElStringList FSupportedAttrExtensions;

		internal SBStringList.TElStringList FSupportedExtensions;

		/// <summary>
		/// Bit n is set when block-mode combination n is supported, with n in 0..15 taken from the
		/// low four bits of a mode. It is carried only in the version 2 layout.
		/// </summary>
		internal ushort FSupportedOpenBlockVector;

		internal ushort FSupportedBlockVector;

		internal int FVersion;

		public TElSftpSupportedExtension() : base()
		{
			TElSftpSupportedExtension ext = this;
			// Both lists must exist before Clear runs, since Clear empties them.
			this.FSupportedAttrExtensions = new SBStringList.TElStringList();
			this.FSupportedExtensions = new SBStringList.TElStringList();
			ext.Clear();
		}

		public override void Destroy()
		{
			// FreeAndNil takes an object reference, so each list passes through a local and the
			// result is written back to its field.
			object list = this.FSupportedAttrExtensions;
			SBUtils.__Global.FreeAndNil(ref list);
			this.FSupportedAttrExtensions = (SBStringList.TElStringList)list;
			list = this.FSupportedExtensions;
			SBUtils.__Global.FreeAndNil(ref list);
			this.FSupportedExtensions = (SBStringList.TElStringList)list;
			base.Destroy();
		}

		public override void Assign(TSBSftpExtendedAttribute Source)
		{
			// The base part is copied before the type check, so for a source of the wrong class
			// the exception comes after base fields may already have changed.
			base.Assign(Source);
			if (!(Source is TElSftpSupportedExtension))
			{
				throw new EElSFTPError("Invalid parameter");
			}
			// Emptying both lists first makes the copy loops below replace the names rather than
			// append to existing ones.
			this.Clear();
			this.FSupportedAttributes = ((TElSftpSupportedExtension)Source).FSupportedAttributes;
			this.FSupportedAttribBits = ((TElSftpSupportedExtension)Source).FSupportedAttribBits;
			this.FSupportedAccessModes = ((TElSftpSupportedExtension)Source).FSupportedAccessModes;
			this.FSupportedOpenModes = ((TElSftpSupportedExtension)Source).FSupportedOpenModes;
			this.FSupportedAccessMask = ((TElSftpSupportedExtension)Source).FSupportedAccessMask;
			this.FMaxReadSize = ((TElSftpSupportedExtension)Source).FMaxReadSize;
			this.FSupportedOpenBlockVector = ((TElSftpSupportedExtension)Source).FSupportedOpenBlockVector;
			this.FSupportedBlockVector = ((TElSftpSupportedExtension)Source).FSupportedBlockVector;
			this.FVersion = ((TElSftpSupportedExtension)Source).FVersion;
			int i;
			// Runs i from 0 to Count-1 and is skipped entirely when the source list is empty; last
			// is incremented so the do-while stops after the final index.
			int last = ((TElSftpSupportedExtension)Source).FSupportedAttrExtensions.Count - 1;
			i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					this.FSupportedAttrExtensions.Add(((TElSftpSupportedExtension)Source).FSupportedAttrExtensions[i]);
					i++;
				}
				while (i != last);
			}
			last = ((TElSftpSupportedExtension)Source).FSupportedExtensions.Count - 1;
			i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					this.FSupportedExtensions.Add(((TElSftpSupportedExtension)Source).FSupportedExtensions[i]);
					i++;
				}
				while (i != last);
			}
		}

		/// <summary>
		/// Resets every scalar to 0 and empties both lists. Because FVersion becomes 0, a following
		/// SaveToBuffer emits an empty type and empty data.
		/// </summary>
		public void Clear()
		{
			this.FVersion = 0;
			this.FSupportedAttribBits = 0;
			this.FSupportedAccessMask = 0;
			this.FMaxReadSize = 0;
			this.FSupportedBlockVector = 0;
			this.FSupportedOpenBlockVector = 0;
			this.FSupportedAccessModes = 0;
			this.FSupportedAttributes = 0;
			this.FSupportedOpenModes = 0;
			this.FSupportedAttrExtensions.Clear();
			this.FSupportedExtensions.Clear();
		}

		/// <summary>
		/// Starts from Clear, so FVersion stays 0 and Version must be set to 1 or 2 before
		/// SaveToBuffer writes anything. Both block vectors get 65535, all sixteen bits, so every
		/// mode tests as supported.
		/// </summary>
		public void FillDefault()
		{
			TElSftpSupportedExtension ext = this;
			ext.Clear();
			this.FSupportedAttributes = -1;
			this.FSupportedAccessModes = 15;
			this.FSupportedOpenModes = 2047;
			// Names are added as strings built from the byte constants; the attribute-extension
			// list stays empty.
			this.FSupportedExtensions.Add(SBUtils.__Global.StringOfBytes(__Global.SSH_EXT_NEWLINE));
			this.FSupportedExtensions.Add(SBUtils.__Global.StringOfBytes(__Global.SSH_EXT_NEWLINE_VANDYKE));
			this.FSupportedExtensions.Add(SBUtils.__Global.StringOfBytes(__Global.SSH_EXT_VERSION_SELECT));
			this.FSupportedExtensions.Add(SBUtils.__Global.StringOfBytes(__Global.SSH_EXT_FILENAME_TRANSLATION_CONTROL));
			this.FSupportedExtensions.Add(SBUtils.__Global.StringOfBytes(__Global.SSH_EXT_TEXTSEEK));
			this.FSupportedExtensions.Add(SBUtils.__Global.StringOfBytes(__Global.SSH_EXT_VENDOR_ID));
			this.FSupportedExtensions.Add(SBUtils.__Global.StringOfBytes(__Global.SSH_EXT_CHECK_FILE));
			this.FSupportedExtensions.Add(SBUtils.__Global.StringOfBytes(__Global.SSH_EXT_SPACE_AVAILABLE));
			this.FSupportedExtensions.Add(SBUtils.__Global.StringOfBytes(__Global.SSH_EXT_HOME_DIRECTORY));
			this.FSupportedExtensions.Add(SBUtils.__Global.StringOfBytes(__Global.SSH_EXT_COPY_FILE));
			this.FSupportedExtensions.Add(SBUtils.__Global.StringOfBytes(__Global.SSH_EXT_COPY_DATA));
			this.FSupportedExtensions.Add(SBUtils.__Global.StringOfBytes(__Global.SSH_EXT_GET_TEMP_FOLDER));
			this.FSupportedExtensions.Add(SBUtils.__Global.StringOfBytes(__Global.SSH_EXT_MAKE_TEMP_FOLDER));
			this.FSupportedExtensions.Add(SBUtils.__Global.StringOfBytes(__Global.SSH_EXT_STATVFS));
			this.FSupportedAttribBits = 4095;
			this.FSupportedAccessMask = 2032127;
			this.FSupportedOpenBlockVector = 65535;
			this.FSupportedBlockVector = 65535;
		}

		/// <summary>
		/// Returns true only after a complete decode. For an unrecognised type the record is left
		/// cleared and false is returned.
		/// </summary>
		public override bool LoadFromBuffer()
		{
			TElSftpSupportedExtension ext = this;
			bool result = false;
			ext.Clear();
			int pos = 0;
			// Null data counts as length 0 and then fails the size checks below.
			byte[] data = this.FExtData;
			int dataLen;
			if (data != null)
			{
				dataLen = data.Length;
			}
			else
			{
				dataLen = 0;
			}
			int len = dataLen;
			uint value;
			uint index;
			uint count;
			Exception error;
			if (SBBufferUtils.__Global.CompareContent(this.FExtType, __Global.SSH_EXT_SUPPORTED))
			{
				// The five fixed 32-bit fields take 20 bytes, so a record must hold at least
				// the fixed header.
				if (len < 20)
				{
					return result;
				}
				try
				{
					// Each ReadLength reads a 4-byte value at pos, bounded by len; pos is advanced
					// separately after each read.
					value = SBSSHUtils.__Global.ReadLength(this.FExtData, pos, len);
					this.FSupportedAttributes = __Global.UInt32ToAttributes(value);
					pos = pos + 4;
					this.FSupportedAttribBits = SBSSHUtils.__Global.ReadLength(this.FExtData, pos, len);
					pos = pos + 4;
					value = SBSSHUtils.__Global.ReadLength(this.FExtData, pos, len);
					this.FSupportedOpenModes = __Global.UInt32ToFileOpenModes(value);
					this.FSupportedAccessModes = __Global.UInt32ToFileOpenAccess(value);
					pos = pos + 4;
					this.FSupportedAccessMask = SBSSHUtils.__Global.ReadLength(this.FExtData, pos, len);
					pos = pos + 4;
					this.FMaxReadSize = SBSSHUtils.__Global.ReadLength(this.FExtData, pos, len);
					pos = pos + 4;
					// In version 1, everything after the fixed header is a run of length-prefixed
					// names up to the end of the data. Each name is read, then its length is read
					// again to skip past it. A name "abc" takes 4 + 3 = 7 bytes, so pos moves on
					// by 7.
					while (pos < len)
					{
						this.FSupportedExtensions.Add(SBSSHUtils.__Global.ReadString(this.FExtData, pos, len));
						value = SBSSHUtils.__Global.ReadLength(this.FExtData, pos, len);
						pos = pos + (int)(value + 4);
					}
					this.FVersion = 1;
					result = true;
				}
				catch (Exception ex)
				{
					// DefaultExceptionHandler decides the outcome: true rethrows, false swallows
					// the error, clears the partly filled record and returns false.
					error = ex;
					if (SBBaseClasses.__Global.DefaultExceptionHandler(error, ""))
					{
						throw;
					}
					else
					{
						ext.Clear();
					}
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(this.FExtType, __Global.SSH_EXT_SUPPORTED2))
			{
				// Version 2 needs at least 32 bytes: five 4-byte fields (20), two 2-byte block
				// vectors (4) and two 4-byte list counts (8). That is the size of a record whose
				// lists are both empty.
				if (len < 32)
				{
					return result;
				}
				try
				{
					value = SBSSHUtils.__Global.ReadLength(this.FExtData, pos, len);
					this.FSupportedAttributes = __Global.UInt32ToAttributes(value);
					pos = pos + 4;
					this.FSupportedAttribBits = SBSSHUtils.__Global.ReadLength(this.FExtData, pos, len);
					pos = pos + 4;
					value = SBSSHUtils.__Global.ReadLength(this.FExtData, pos, len);
					this.FSupportedOpenModes = __Global.UInt32ToFileOpenModes(value);
					this.FSupportedAccessModes = __Global.UInt32ToFileOpenAccess(value);
					pos = pos + 4;
					this.FSupportedAccessMask = SBSSHUtils.__Global.ReadLength(this.FExtData, pos, len);
					pos = pos + 4;
					this.FMaxReadSize = SBSSHUtils.__Global.ReadLength(this.FExtData, pos, len);
					pos = pos + 4;
					// The block vectors are 16-bit, so pos advances by 2 here instead of 4.
					this.FSupportedOpenBlockVector = SBSSHUtils.__Global.ReadUINT16(this.FExtData, pos, len);
					pos = pos + 2;
					this.FSupportedBlockVector = SBSSHUtils.__Global.ReadUINT16(this.FExtData, pos, len);
					pos = pos + 2;
					// Unlike version 1, each list here is preceded by an explicit 32-bit count.
					// The index runs from 1 to count, and a count of 0 skips the loop.
					count = SBSSHUtils.__Global.ReadLength(this.FExtData, pos, len);
					pos = pos + 4;
					uint limit = count;
					index = 1;
					if (index <= limit)
					{
						limit++;
						do
						{
							this.FSupportedAttrExtensions.Add(SBSSHUtils.__Global.ReadString(this.FExtData, pos, len));
							value = SBSSHUtils.__Global.ReadLength(this.FExtData, pos, len);
							pos = pos + (int)(value + 4);
							index++;
						}
						while (index != limit);
					}
					// The second count, for the extension names, follows the last
					// attribute-extension name.
					count = SBSSHUtils.__Global.ReadLength(this.FExtData, pos, len);
					pos = pos + 4;
					limit = count;
					index = 1;
					if (index <= limit)
					{
						limit++;
						do
						{
							this.FSupportedExtensions.Add(SBSSHUtils.__Global.ReadString(this.FExtData, pos, len));
							value = SBSSHUtils.__Global.ReadLength(this.FExtData, pos, len);
							pos = pos + (int)(value + 4);
							index++;
						}
						while (index != limit);
					}
					// The version is recorded only once both lists have been read, so SaveToBuffer
					// later writes the same layout.
					this.FVersion = 2;
					result = true;
				}
				catch (Exception ex)
				{
					error = ex;
					if (SBBaseClasses.__Global.DefaultExceptionHandler(error, ""))
					{
						throw;
					}
					else
					{
						ext.Clear();
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Rebuilds FExtType and FExtData from the fields in the layout picked by FVersion. The
		/// fixed header is assembled from parts first, then each name is appended one concatenation
		/// at a time.
		/// </summary>
		public override void SaveToBuffer()
		{
			int i;
			uint modes;
			byte[][] parts = new byte[8][];
			int last;
			if (this.FVersion == 1)
			{
				// Reverses the split made in LoadFromBuffer: both mode sets share this single
				// word.
				modes = __Global.FileOpenModesToUInt32(this.FSupportedOpenModes) | __Global.FileOpenAccessToUInt32(this.FSupportedAccessModes);
				this.FExtType = __Global.SSH_EXT_SUPPORTED;
				parts[0] = SBBufferUtils.__Global.GetByteArrayFromDWordBE(__Global.AttributesToUInt32(this.FSupportedAttributes));
				parts[1] = SBBufferUtils.__Global.GetByteArrayFromDWordBE(this.FSupportedAttribBits);
				parts[2] = SBBufferUtils.__Global.GetByteArrayFromDWordBE(modes);
				parts[3] = SBBufferUtils.__Global.GetByteArrayFromDWordBE(this.FSupportedAccessMask);
				parts[4] = SBBufferUtils.__Global.GetByteArrayFromDWordBE(this.FMaxReadSize);
				this.FExtData = SBBufferUtils.__Global.SBConcatArrays(parts[0], parts[1], parts[2], parts[3], parts[4]);
				last = 4;
				i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						// The header parts are released once they have been concatenated into
						// FExtData.
						SBUtils.__Global.ReleaseArray(ref parts[i]);
						i++;
					}
					while (i != last);
				}
				last = this.FSupportedExtensions.Count - 1;
				i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						// parts[0] holds the previous FExtData, which is released only after the
						// longer buffer with one more length-prefixed name has replaced it.
						parts[0] = this.FExtData;
						parts[1] = SBUtils.__Global.BytesOfString(this.FSupportedExtensions[i]);
						parts[2] = SBSSHUtils.__Global.WriteString(parts[1], false);
						this.FExtData = SBBufferUtils.__Global.SBConcatArrays(parts[0], parts[2]);
						SBUtils.__Global.ReleaseArray(ref parts[0]);
						SBUtils.__Global.ReleaseArray(ref parts[1]);
						SBUtils.__Global.ReleaseArray(ref parts[2]);
						i++;
					}
					while (i != last);
				}
			}
			else if (this.FVersion == 2)
			{
				modes = __Global.FileOpenModesToUInt32(this.FSupportedOpenModes) | __Global.FileOpenAccessToUInt32(this.FSupportedAccessModes);
				this.FExtType = __Global.SSH_EXT_SUPPORTED2;
				parts[0] = SBBufferUtils.__Global.GetByteArrayFromDWordBE(__Global.AttributesToUInt32(this.FSupportedAttributes));
				parts[1] = SBBufferUtils.__Global.GetByteArrayFromDWordBE(this.FSupportedAttribBits);
				parts[2] = SBBufferUtils.__Global.GetByteArrayFromDWordBE(modes);
				parts[3] = SBBufferUtils.__Global.GetByteArrayFromDWordBE(this.FSupportedAccessMask);
				parts[4] = SBBufferUtils.__Global.GetByteArrayFromDWordBE(this.FMaxReadSize);
				parts[5] = SBBufferUtils.__Global.GetByteArrayFromWordBE(this.FSupportedOpenBlockVector);
				parts[6] = SBBufferUtils.__Global.GetByteArrayFromWordBE(this.FSupportedBlockVector);
				// The attribute-extension count is written ahead of those names; the extension
				// count is appended separately after them.
				parts[7] = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)this.FSupportedAttrExtensions.Count);
				this.FExtData = SBBufferUtils.__Global.SBConcatMultipleArrays(new byte[][]
				{
					parts[0],
					parts[1],
					parts[2],
					parts[3],
					parts[4],
					parts[5],
					parts[6],
					parts[7]
				});
				last = 7;
				i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						SBUtils.__Global.ReleaseArray(ref parts[i]);
						i++;
					}
					while (i != last);
				}
				last = this.FSupportedAttrExtensions.Count - 1;
				i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						parts[0] = this.FExtData;
						parts[1] = SBUtils.__Global.BytesOfString(this.FSupportedAttrExtensions[i]);
						parts[2] = SBSSHUtils.__Global.WriteString(parts[1], false);
						this.FExtData = SBBufferUtils.__Global.SBConcatArrays(parts[0], parts[2]);
						SBUtils.__Global.ReleaseArray(ref parts[0]);
						SBUtils.__Global.ReleaseArray(ref parts[1]);
						SBUtils.__Global.ReleaseArray(ref parts[2]);
						i++;
					}
					while (i != last);
				}
				parts[0] = this.FExtData;
				// This count goes between the two name lists, matching the order LoadFromBuffer
				// reads them in.
				parts[1] = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)this.FSupportedExtensions.Count);
				this.FExtData = SBBufferUtils.__Global.SBConcatArrays(parts[0], parts[1]);
				SBUtils.__Global.ReleaseArray(ref parts[0]);
				SBUtils.__Global.ReleaseArray(ref parts[1]);
				last = this.FSupportedExtensions.Count - 1;
				i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						parts[0] = this.FExtData;
						parts[1] = SBUtils.__Global.BytesOfString(this.FSupportedExtensions[i]);
						parts[2] = SBSSHUtils.__Global.WriteString(parts[1], false);
						this.FExtData = SBBufferUtils.__Global.SBConcatArrays(parts[0], parts[2]);
						SBUtils.__Global.ReleaseArray(ref parts[0]);
						SBUtils.__Global.ReleaseArray(ref parts[1]);
						SBUtils.__Global.ReleaseArray(ref parts[2]);
						i++;
					}
					while (i != last);
				}
			}
			else
			{
				// Any version other than 1 or 2 leaves an empty type and empty data.
				SBUtils.__Global.SetLength(ref this.FExtType, 0);
				SBUtils.__Global.SetLength(ref this.FExtData, 0);
			}
		}

		/// <summary>
		/// Copies the low four bits of Mode into a bit index 0..15 and tests that bit of
		/// FSupportedOpenBlockVector; higher bits of Mode are ignored. For Mode 5 (1 and 4) the
		/// index is 5, so bit value 32 in the vector decides the answer.
		/// </summary>
		public bool IsSupportedOpenBlockMode(int Mode)
		{
			ushort bits = 0;
			if ((Mode & 1) != 0)
			{
				bits |= 1;
			}
			if ((Mode & 2) != 0)
			{
				bits |= 2;
			}
			if ((Mode & 4) != 0)
			{
				bits |= 4;
			}
			if ((Mode & 8) != 0)
			{
				bits |= 8;
			}
			bool result;
			if ((int)(this.FSupportedOpenBlockVector & 1 << (int)(bits & 31)) != 0)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Uses the same mapping as IsSupportedOpenBlockMode and sets or clears only that one bit;
		/// Mode 0 affects bit 0, value 1.
		/// </summary>
		public void SetSupportedOpenBlockMode(int Mode, bool Supported)
		{
			ushort bits = 0;
			if ((Mode & 1) != 0)
			{
				bits |= 1;
			}
			if ((Mode & 2) != 0)
			{
				bits |= 2;
			}
			if ((Mode & 4) != 0)
			{
				bits |= 4;
			}
			if ((Mode & 8) != 0)
			{
				bits |= 8;
			}
			if (Supported)
			{
				this.FSupportedOpenBlockVector = (ushort)(this.FSupportedOpenBlockVector | 1 << (int)(bits & 31));
			}
			else
			{
				this.FSupportedOpenBlockVector = (ushort)(this.FSupportedOpenBlockVector & ~(1 << (int)(bits & 31)));
			}
		}

		/// <summary>
		/// Same mapping as IsSupportedOpenBlockMode, but tested against FSupportedBlockVector.
		/// </summary>
		public bool IsSupportedBlockMode(int Mode)
		{
			ushort bits = 0;
			if ((Mode & 1) != 0)
			{
				bits |= 1;
			}
			if ((Mode & 2) != 0)
			{
				bits |= 2;
			}
			if ((Mode & 4) != 0)
			{
				bits |= 4;
			}
			if ((Mode & 8) != 0)
			{
				bits |= 8;
			}
			bool result;
			if ((int)(this.FSupportedBlockVector & 1 << (int)(bits & 31)) != 0)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Same mapping, setting or clearing one bit of FSupportedBlockVector.
		/// </summary>
		public void SetSupportedBlockMode(int Mode, bool Supported)
		{
			ushort bits = 0;
			if ((Mode & 1) != 0)
			{
				bits |= 1;
			}
			if ((Mode & 2) != 0)
			{
				bits |= 2;
			}
			if ((Mode & 4) != 0)
			{
				bits |= 4;
			}
			if ((Mode & 8) != 0)
			{
				bits |= 8;
			}
			if (Supported)
			{
				this.FSupportedBlockVector = (ushort)(this.FSupportedBlockVector | 1 << (int)(bits & 31));
			}
			else
			{
				this.FSupportedBlockVector = (ushort)(this.FSupportedBlockVector & ~(1 << (int)(bits & 31)));
			}
		}

		public bool IsSupportedExtension(string ExtName)
		{
			// Finds the name by IndexOf in the list; the comparison rules are those of
			// TElStringList.
			bool result = !(this.FSupportedExtensions.IndexOf(ExtName) == -1);
			return result;
		}

		/// <summary>
		/// Adds a name only when it is absent and removes only the first match, so repeated calls
		/// do not build duplicates.
		/// </summary>
		public void SetSupportedExtension(string ExtName, bool Support)
		{
			int index = this.FSupportedExtensions.IndexOf(ExtName);
			if (!Support && index > -1)
			{
				this.FSupportedExtensions.RemoveAt(index);
			}
			if (Support && index == -1)
			{
				this.FSupportedExtensions.Add(ExtName);
			}
		}

		public bool IsSupportedAttrExtension(string ExtName)
		{
			bool result = !(this.FSupportedAttrExtensions.IndexOf(ExtName) == -1);
			return result;
		}

		/// <summary>
		/// Same add-or-remove rule as SetSupportedExtension, applied to the attribute-extension
		/// list.
		/// </summary>
		public void SetSupportedAttrExtension(string ExtName, bool Support)
		{
			int index = this.FSupportedAttrExtensions.IndexOf(ExtName);
			if (!Support && index > -1)
			{
				this.FSupportedAttrExtensions.RemoveAt(index);
			}
			if (Support && index == -1)
			{
				this.FSupportedAttrExtensions.Add(ExtName);
			}
		}

		public int SupportedAttributes
		{
			get
			{
				return this.FSupportedAttributes;
			}
			set
			{
				this.FSupportedAttributes = value;
			}
		}

		public uint SupportedAttribBits
		{
			get
			{
				return this.FSupportedAttribBits;
			}
			set
			{
				this.FSupportedAttribBits = value;
			}
		}

		public int SupportedOpenModes
		{
			get
			{
				return this.FSupportedOpenModes;
			}
			set
			{
				this.FSupportedOpenModes = value;
			}
		}

		public int SupportedAccessModes
		{
			get
			{
				return this.FSupportedAccessModes;
			}
			set
			{
				this.FSupportedAccessModes = value;
			}
		}

		public uint SupportedAccessMask
		{
			get
			{
				return this.FSupportedAccessMask;
			}
			set
			{
				this.FSupportedAccessMask = value;
			}
		}

		public uint MaxReadSize
		{
			get
			{
				return this.FMaxReadSize;
			}
			set
			{
				this.FMaxReadSize = value;
			}
		}

		/// <summary>
		/// Getter only: callers edit the live list, which Clear, Assign and LoadFromBuffer also
		/// empty.
		/// </summary>
		public SBStringList.TElStringList SupportedAttrExtensions
		{
			get
			{
				return this.FSupportedAttrExtensions;
			}
		}

		public SBStringList.TElStringList SupportedExtensions
		{
			get
			{
				return this.FSupportedExtensions;
			}
		}

		/// <summary>
		/// Selects the layout SaveToBuffer writes. The value is not checked, and anything other
		/// than 1 or 2 gives empty output.
		/// </summary>
		public int Version
		{
			get
			{
				return this.FVersion;
			}
			set
			{
				this.FVersion = value;
			}
		}
	}

	/// <summary>
	/// Holds a list of protocol version numbers both as comma-separated text and as a bit set in
	/// which version n is bit 1 &lt;&lt; n. For example, versions 3 and 4 give 8 | 16 = 24.
	/// </summary>
	public class TElSftpVersionsExtension : TSBSftpExtendedAttribute
	{
		internal short FVersions;

		/// <summary>
		/// LoadFromBuffer stores the received text unchanged, while SaveToBuffer rebuilds it from
		/// FVersions.
		/// </summary>
		internal string FVersionsStr;

		public override void Assign(TSBSftpExtendedAttribute Source)
		{
			base.Assign(Source);
			if (!(Source is TElSftpVersionsExtension))
			{
				throw new EElSFTPError("Invalid parameter");
			}
			this.FVersions = ((TElSftpVersionsExtension)Source).FVersions;
			this.FVersionsStr = ((TElSftpVersionsExtension)Source).FVersionsStr;
		}

		/// <summary>
		/// Returns true whenever the type matches, even for empty data. Items other than a single
		/// digit 1 to 6 do not change FVersions but remain in FVersionsStr.
		/// </summary>
		public override bool LoadFromBuffer()
		{
			bool result = false;
			if (SBBufferUtils.__Global.CompareContent(this.FExtType, __Global.SSH_EXT_VERSIONS))
			{
				this.FVersionsStr = SBUtils.__Global.StringOfBytes(this.FExtData);
				this.FVersions = 0;
				string[] items = SBStrUtils.__Global.StringSplit(this.FVersionsStr, ',');
				if (items != null)
				{
					for (int i = 0; i < items.Length; i++)
					{
						// Comparisons are exact, so an item with surrounding spaces such as " 3"
						// sets no bit.
						if (items[i] == new string('1', 1))
						{
							this.FVersions = (short)(this.FVersions | 2);
						}
						else if (items[i] == new string('2', 1))
						{
							this.FVersions = (short)(this.FVersions | 4);
						}
						else if (items[i] == new string('3', 1))
						{
							this.FVersions = (short)(this.FVersions | 8);
						}
						else if (items[i] == new string('4', 1))
						{
							this.FVersions = (short)(this.FVersions | 16);
						}
						else if (items[i] == new string('5', 1))
						{
							this.FVersions = (short)(this.FVersions | 32);
						}
						else if (items[i] == new string('6', 1))
						{
							this.FVersions = (short)(this.FVersions | 64);
						}
					}
				}
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Writes each set version in ascending order followed by a comma, then drops the final
		/// character. With FVersions 10 (bits 2 and 8) the text grows to "1,3," and is sent as
		/// "1,3". Bit value 1 and bits above 64 are never written.
		/// </summary>
		public override void SaveToBuffer()
		{
			this.FExtType = __Global.SSH_EXT_VERSIONS;
			this.FVersionsStr = "";
			if ((2 & this.FVersions) != 0)
			{
				this.FVersionsStr = this.FVersionsStr + new string('1', 1) + new string(',', 1);
			}
			if ((4 & this.FVersions) != 0)
			{
				this.FVersionsStr = this.FVersionsStr + new string('2', 1) + new string(',', 1);
			}
			if ((8 & this.FVersions) != 0)
			{
				this.FVersionsStr = this.FVersionsStr + new string('3', 1) + new string(',', 1);
			}
			if ((16 & this.FVersions) != 0)
			{
				this.FVersionsStr = this.FVersionsStr + new string('4', 1) + new string(',', 1);
			}
			if ((32 & this.FVersions) != 0)
			{
				this.FVersionsStr = this.FVersionsStr + new string('5', 1) + new string(',', 1);
			}
			if ((64 & this.FVersions) != 0)
			{
				this.FVersionsStr = this.FVersionsStr + new string('6', 1) + new string(',', 1);
			}
			string current = this.FVersionsStr;
			int currentLen;
			if (current != null)
			{
				currentLen = current.Length;
			}
			else
			{
				currentLen = 0;
			}
			// With no recognised bits the text stays empty and the trimming is skipped, so the
			// data is empty.
			if (currentLen > 0)
			{
				TElSftpVersionsExtension ext = this;
				string source = this.FVersionsStr;
				int start = 0;
				string trimmed = this.FVersionsStr;
				int trimmedLen;
				if (trimmed != null)
				{
					trimmedLen = trimmed.Length;
				}
				else
				{
					trimmedLen = 0;
				}
				ext.FVersionsStr = SBStrUtils.__Global.StringSubstring(source, start, trimmedLen - 1);
			}
			this.FExtData = SBUtils.__Global.BytesOfString(this.FVersionsStr);
		}

		public short Versions
		{
			get
			{
				return this.FVersions;
			}
			set
			{
				this.FVersions = value;
			}
		}

		public string VersionsStr
		{
			get
			{
				return this.FVersionsStr;
			}
		}
	}

	/// <summary>
	/// Carries a character set name as the whole extension data, with no length prefix.
	/// </summary>
	public class TElSftpFilenameCharsetExtension : TSBSftpExtendedAttribute
	{
		internal string FCharset;

		public override void Assign(TSBSftpExtendedAttribute Source)
		{
			base.Assign(Source);
			if (!(Source is TElSftpFilenameCharsetExtension))
			{
				throw new EElSFTPError("Invalid parameter");
			}
			this.FCharset = ((TElSftpFilenameCharsetExtension)Source).FCharset;
		}

		public override bool LoadFromBuffer()
		{
			bool result = false;
			if (SBBufferUtils.__Global.CompareContent(this.FExtType, __Global.SSH_EXT_FILENAME_CHARSET))
			{
				// The full data is taken as the name, so an empty buffer gives an empty charset.
				this.FCharset = SBUtils.__Global.StringOfBytes(this.FExtData);
				result = true;
			}
			return result;
		}

		public override void SaveToBuffer()
		{
			this.FExtType = __Global.SSH_EXT_FILENAME_CHARSET;
			this.FExtData = SBUtils.__Global.BytesOfString(this.FCharset);
		}

		public string Charset
		{
			get
			{
				return this.FCharset;
			}
			set
			{
				this.FCharset = value;
			}
		}
	}

	/// <summary>
	/// Carries a single boolean flag as the extension data.
	/// </summary>
	public class TElSftpFilenameTranslationExtension : TSBSftpExtendedAttribute
	{
		internal bool FDoTranslate;

		public override void Assign(TSBSftpExtendedAttribute Source)
		{
			base.Assign(Source);
			if (!(Source is TElSftpFilenameTranslationExtension))
			{
				throw new EElSFTPError("Invalid parameter");
			}
			this.FDoTranslate = ((TElSftpFilenameTranslationExtension)Source).FDoTranslate;
		}

		public override bool LoadFromBuffer()
		{
			bool result = false;
			bool hasData;
			if (SBBufferUtils.__Global.CompareContent(this.FExtType, __Global.SSH_EXT_FILENAME_TRANSLATION_CONTROL))
			{
				byte[] data = this.FExtData;
				int dataLen;
				if (data != null)
				{
					dataLen = data.Length;
				}
				else
				{
					dataLen = 0;
				}
				hasData = dataLen > 0;
			}
			else
			{
				hasData = false;
			}
			// Decoding needs the matching type and at least one byte; otherwise DoTranslate keeps
			// its old value and false is returned.
			if (hasData)
			{
				TElSftpFilenameTranslationExtension ext = this;
				byte[] buffer = this.FExtData;
				int start = 0;
				byte[] lenSource = this.FExtData;
				int len;
				if (lenSource != null)
				{
					len = lenSource.Length;
				}
				else
				{
					len = 0;
				}
				// The flag is read from the first byte of the data.
				ext.FDoTranslate = SBSSHUtils.__Global.ReadBoolean(buffer, start, len);
				result = true;
			}
			return result;
		}

		public override void SaveToBuffer()
		{
			this.FExtType = __Global.SSH_EXT_FILENAME_TRANSLATION_CONTROL;
			this.FExtData = SBSSHUtils.__Global.WriteBoolean(this.FDoTranslate);
		}

		public bool DoTranslate
		{
			get
			{
				return this.FDoTranslate;
			}
			set
			{
				this.FDoTranslate = value;
			}
		}
	}

	/// <summary>
	/// Encodes three length-prefixed strings followed by a 64-bit build number. The text is
	/// converted using the base attribute's UTF-8 and custom encoding settings.
	/// </summary>
	public class TElSftpVendorIDExtension : TSBSftpExtendedAttribute
	{
		internal string FVendorName;

		internal string FProductName;

		internal string FProductVersion;

		internal long FBuildNumber;

		public override void Destroy()
		{
			base.Destroy();
			SBUtils.__Global.ReleaseString(ref this.FVendorName);
			SBUtils.__Global.ReleaseString(ref this.FProductName);
			SBUtils.__Global.ReleaseString(ref this.FProductVersion);
		}

		public override void Assign(TSBSftpExtendedAttribute Source)
		{
			base.Assign(Source);
			if (!(Source is TElSftpVendorIDExtension))
			{
				throw new EElSFTPError("Invalid parameter");
			}
			this.FVendorName = ((TElSftpVendorIDExtension)Source).FVendorName;
			this.FProductName = ((TElSftpVendorIDExtension)Source).FProductName;
			this.FProductVersion = ((TElSftpVendorIDExtension)Source).FProductVersion;
			this.FBuildNumber = ((TElSftpVendorIDExtension)Source).FBuildNumber;
		}

		public override bool LoadFromBuffer()
		{
			int pos, step, len;
			bool result = false;
			if (!SBBufferUtils.__Global.CompareContent(this.FExtType, __Global.SSH_EXT_VENDOR_ID))
			{
				return result;
			}
			pos = 0;
			byte[] data = this.FExtData;
			int dataLen;
			if (data != null)
			{
				dataLen = data.Length;
			}
			else
			{
				dataLen = 0;
			}
			len = dataLen;
			// 20 bytes is the smallest valid record: three empty strings (3 × 4 bytes of length)
			// plus the 8-byte build number.
			if (len < 20)
			{
				return result;
			}
			try
			{
				// ReadBuffer returns the bytes of the string at pos. The length is then read again
				// to advance pos past the 4-byte prefix and the bytes.
				this.FVendorName = SBSSHCommon.__Global.SSHDecodeString(SBSSHUtils.__Global.ReadBuffer(this.FExtData, pos, len), this.FUseUTF8, this.FCustomEncoding, this.FRemoteEncodingToLocal);
				step = (int)(SBSSHUtils.__Global.ReadLength(this.FExtData, pos, len) + 4);
				pos = pos + step;
				this.FProductName = SBSSHCommon.__Global.SSHDecodeString(SBSSHUtils.__Global.ReadBuffer(this.FExtData, pos, len), this.FUseUTF8, this.FCustomEncoding, this.FRemoteEncodingToLocal);
				step = (int)(SBSSHUtils.__Global.ReadLength(this.FExtData, pos, len) + 4);
				pos = pos + step;
				this.FProductVersion = SBSSHCommon.__Global.SSHDecodeString(SBSSHUtils.__Global.ReadBuffer(this.FExtData, pos, len), this.FUseUTF8, this.FCustomEncoding, this.FRemoteEncodingToLocal);
				step = (int)(SBSSHUtils.__Global.ReadLength(this.FExtData, pos, len) + 4);
				pos = pos + step;
				this.FBuildNumber = SBSSHUtils.__Global.ReadUINT64(this.FExtData, pos, len);
				result = true;
			}
			catch (Exception exception)
			{
				// Fields are not cleared on this path, so after a swallowed error the values
				// decoded before the failure remain and false is returned.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(exception, ""))
				{
					throw;
				}
			}
			return result;
		}

		public override void SaveToBuffer()
		{
			byte[][] parts = new byte[7][];
			this.FExtType = __Global.SSH_EXT_VENDOR_ID;
			// Each string is first converted to bytes with the encoding settings, then wrapped
			// with its length prefix by WriteString.
			parts[0] = SBSSHCommon.__Global.SSHEncodeString(this.FVendorName, this.FUseUTF8, this.FCustomEncoding, this.FRemoteEncodingFromLocal);
			parts[1] = SBSSHUtils.__Global.WriteString(parts[0], false);
			parts[2] = SBSSHCommon.__Global.SSHEncodeString(this.FProductName, this.FUseUTF8, this.FCustomEncoding, this.FRemoteEncodingFromLocal);
			parts[3] = SBSSHUtils.__Global.WriteString(parts[2], false);
			parts[4] = SBSSHCommon.__Global.SSHEncodeString(this.FProductVersion, this.FUseUTF8, this.FCustomEncoding, this.FRemoteEncodingFromLocal);
			parts[5] = SBSSHUtils.__Global.WriteString(parts[4], false);
			// The build number goes last as eight big-endian bytes, matching ReadUINT64 in
			// LoadFromBuffer.
			parts[6] = SBBufferUtils.__Global.GetByteArrayFromInt64BE(this.FBuildNumber);
			this.FExtData = SBBufferUtils.__Global.SBConcatArrays(parts[1], parts[3], parts[5], parts[6]);
			int i;
			int last = 6;
			i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					SBUtils.__Global.ReleaseArray(ref parts[i]);
					i++;
				}
				while (i != last);
			}
		}

		public string VendorName
		{
			get
			{
				return this.FVendorName;
			}
			set
			{
				this.FVendorName = value;
			}
		}

		public string ProductName
		{
			get
			{
				return this.FProductName;
			}
			set
			{
				this.FProductName = value;
			}
		}

		public string ProductVersion
		{
			get
			{
				return this.FProductVersion;
			}
			set
			{
				this.FProductVersion = value;
			}
		}

		public long BuildNumber
		{
			get
			{
				return this.FBuildNumber;
			}
			set
			{
				this.FBuildNumber = value;
			}
		}

		/// <summary>
		/// Returns the shared class-reference object for this type.
		/// </summary>
		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		public class MetaClass
		{
			public static readonly MetaClass Instance;

			static MetaClass()
			{
				Instance = new MetaClass();
			}

			protected internal MetaClass()
			{
			}

			public virtual Type ActualType()
			{
				return typeof(TElSftpVendorIDExtension);
			}

			public static implicit operator Type(MetaClass aInst)
			{
				return aInst.ActualType();
			}

			public virtual object @new()
			{
				return new TElSftpVendorIDExtension();
			}
		}
	}
}
