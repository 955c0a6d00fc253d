/*
 * Reads a ZIP archive's central directory asynchronously and rewrites the archive through a
 * temporary file. F drops chosen entries and R replaces chosen ones. Parsing in c finds the
 * end-of-central-directory record from the tail, follows it to the Zip64 records when needed, and
 * builds one dTr per central record into nng, keeping nnh as the directory offset and f as the
 * count. Both rewrite methods copy local data first, then rebuild the central records with fresh
 * offsets and patch the end records. They then move the temp file over M and call c again, so nng,
 * nnh and f describe the new file.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace ipw240P
{
	internal partial class dTy
	{
		/// <summary>
		/// Reads exactly length bytes and decodes them as UTF-8 when the entry flag asks for it.
		/// Otherwise it uses the encoding named in U, or dxa.sy when U is empty.
		/// </summary>
		internal async Task<string> u(int length, bool utf8)
		{
			byte[] buffer = new byte[length];
			await Q.J(buffer, 0, buffer.Length);
			if (utf8) {
				return dxa.sp(buffer);
			}
			else if (U.Equals(""))
				return dxa.sy(buffer);
			else
				return dxa.sh(buffer, U);
		}

		internal async Task c()
		{
			// The search starts 22 bytes from the end, the size of an end record with no comment,
			// and walks back one byte per try. 65557 is 22 plus the largest 16-bit comment length,
			// so a record farther back than that cannot be the one sought.
			long position = Q.X() - 22L;
			do {
				if (position < 0L || (Q.X() - position) > 65557L) {
					throw new dxQ(101, "The central directory was not found.");
				}
				Q.CH(position--);
			} while (V() != 101010256);
			// endOffset marks the start of the matched record. Later reads take the entry count at
			// +10, the directory offset at +16 and the comment length at +20, and the 16-bit value
			// right after the signature must be 0.
			long endOffset = Q.V() - 4L;
			if (m() != 0) {
				throw new dxQ(101, "Archives spanning multiple disks are not supported.");
			}
			Q.CH(endOffset + 10L);
			f = m();
			Q.CH(endOffset + 16L);
			nnh = V() & 4294967295L;
			// An all-ones 32-bit offset or 16-bit count means the real values are in the Zip64
			// records, so CI overwrites f and nnh from there.
			if (nnh == 4294967295L || f == 65535) {
				nne = true;
				CI(endOffset);
			}
			Q.CH(endOffset + 20L);
			int commentLength = m();
			if (commentLength > 0) {
				j = await u(commentLength, false);
			}
			Q.CH(nnh);
			nng = new dTr[f];
			// recovered allows one retry. If no central header signature is found at nnh, CZ scans
			// backward from position for one and parsing restarts there without advancing index; a
			// second mismatch throws.
			bool recovered = false;
			int index = 0;
			while (index < f) {
				long headerOffset = Q.V();
				if (V() != 33639248 ) {
					if ( !recovered) {
						recovered = true;
						long found = CZ(position);
						if (found >= 0L) {
							nnh = found;
							Q.CH(nnh);
							continue;
						}
					}
					throw new dxQ(101, "Wrong central directory signature.");
				}
				// Fields are read at fixed offsets from headerOffset. The two discarded 16-bit
				// values lie between the comment length and the 32-bit attributes, and the local
				// header offset is read at +42.
				Q.CH(headerOffset + 6L);
				int versionNeeded = m();
				Q.CH(headerOffset + 8L);
				int flags = m();
				bool encrypted = (flags & 1) == 1;
				bool utf8 = (flags & 2048) == 2048;
				int method = m();
				int dosTime = V();
				int crc = V();
				long compressedSize = V() & 4294967295L;
				long size = V() & 4294967295L;
				int nameLength = m();
				int extraLength = m();
				int entryCommentLength = m();
				m();
				m();
				int attributes = V();
				Q.CH(headerOffset + 42L);
				long localOffset = V() & 4294967295L;
				// Any 32-bit field holding all-ones turns on nne, so this entry's extra data, and
				// that of every later entry, is searched for the Zip64 field.
				if ((localOffset == 4294967295L || compressedSize == 4294967295L)
					|| size == 4294967295L) {
					nne = true;
				}
				// A zero local offset is expected only for the first entry. For later entries, or
				// after recovery, TU scans for the index-th local header and uses its position,
				// and reading then resumes at current.
				if (localOffset == 0 && (recovered || index > 0)) {
					long current = Q.V();
					long scanned = TU(index);
					if (scanned >= 0L) {
						localOffset = scanned;
					}
					Q.CH(current);
				}
				String name = await u(nameLength, utf8);
				dTr entry = new dTr(name);
				// Method 99 is not recorded as a method. The entry is marked with gf(true)
				// instead, and field 39169 is taken from its extra data below.
				if (method != 99) {
					entry.Y(method);
				}
				else {
					entry.gf(true);
				}
				entry.s(crc & 4294967295L);
				entry.o(size);
				entry.A(compressedSize);
				entry.gt(dosTime);
				entry.z(encrypted);
				entry.gN(flags);
				entry.gm(versionNeeded);
				entry.gX(attributes);
				entry.gE(index);
				entry.gH(localOffset);
				// gB keeps the whole extra block, and ReadZip64Extra may then strip the Zip64
				// field and fill in the all-ones values. The searches for fields 23 and 39169 run
				// on the original bytes, so they still see every field.
				if (extraLength > 0) {
					byte[] extra = new byte[extraLength];
					await Q.J(extra, 0, extraLength);
					entry.gB(extra);
					if (nne) {
						ReadZip64Extra(entry);
					}
					bool hasStrongEncryption = (flags & 64) != 0;
					if (hasStrongEncryption) {
						byte[] encryptionField = FindExtraField(extra, 23, false);
						if (encryptionField != null && encryptionField.Length != 0) {
							entry.gV(encryptionField);
						}
					}
					if (entry.Y()) {
						byte[] aesField = FindExtraField(extra, 39169, false);
						entry.gr(aesField);
						// nnf is created once, on the first entry that needs it, and shared by
						// every later entry.
						if (nnf == null) {
							nnf = new dyS();
						}
					}
					ReadUnicodePath(entry);
				}
				if (entryCommentLength > 0) {
					entry.gD(await u(entryCommentLength, utf8));
				}
				nng[index] = entry;
				index++;
			}
		}

		/// <summary>
		/// Copies count bytes in 2000-byte chunks through one reused buffer; for example, 4500 goes
		/// as 2000, 2000, 500. A negative count means copy to the end: count only moves further
		/// below zero, so the loop stops on a short read. A short read also ends a positive copy
		/// early. Cancellation is checked before every chunk and returns silently, so callers must
		/// check it again.
		/// </summary>
		private async Task CopyAsync(dTB source, dSx target, long count, dkF progress)
		{
			if (copyBuffer == null) {
				copyBuffer = new byte[2000];
			}
			while (count != 0L) {
				if (progress != null) {
					if (((dPu)progress).R()) {
						return;
					}
					await progress.jr(0);
				}
				int chunk = count > 2000L || count < 0L ? 2000 : (int)count;
				int read = await source.J(copyBuffer, 0, chunk);
				await target.Bj(copyBuffer, 0, read);
				count = read == chunk ? count - chunk : 0L;
			}
		}
		public async Task F(bool[] remove , dkF progress)
		{
			if ( !Q.b()) {
				throw new System.IO.IOException("Delete is not currently supported for in-memory archives.");
			}
			// Deletion needs a file-backed archive, since an in-memory one has no file M to
			// replace. The new archive is built in a temp file and replaces M only when it is
			// complete.
			dxL tempFile = dxL.b("ipwz", "tmp", GetTempDirectory(progress));
			dSx output = new dSx(tempFile);
			Q.CH(0L);
			long[] offsets = new long[nng.Length];
			long dataSize = 0L;
			int kept = 0;
			// Each entry's local span runs from its offset to the next entry's offset, and the
			// last one ends at nnh. For example, offsets 0 and 120 with nnh 300 give spans of 120
			// and 180 bytes.
			for (int i = 0; i < nng.Length; i++) {
				long size;
				if (i == nng.Length - 1) {
					size = nnh - nng[i].Ql();
				}
				else {
					size = nng[i + 1].Ql() - nng[i].Ql();
				}
				if (progress.F()) {
					// remove[i] is passed in a one-element array so that P can change the decision
					// for this entry.
					bool[] flag = new bool[]{remove[i]};
					progress.P(i, flag);
					remove[i] = flag[0];
				}
				if ( !remove[i]) {
					kept++;
					await CopyAsync(Q, output, size, progress);
					// On cancellation the partial output is closed and tempFile.c() is called
					// before returning; M has not been touched at this point.
					if ( ((dPu)progress).R()) {
						output.yD();
						tempFile.c();
						return;
					}
					offsets[i] = dataSize;
					dataSize += size;
				}
				else {
					long remaining = size;
					// Removed spans are skipped in steps because Cx takes an int. A span of
					// 2,500,000,000 bytes is skipped as two steps of 1,000,000,000 and then
					// 500,000,000.
					int step = 1000000000;
					while (remaining > step) {
						Q.Cx(step);
						remaining -= step;
					}
					Q.Cx((int)remaining);
				}
				if (progress.F()) {
					progress.u(i);
				}
			}
			int directorySize = 0;
			for (int i = 0; i < nng.Length ; i++) {
				// For each old central record, the name, extra and comment lengths are read at
				// +28, +30 and +32 before processing returns to recordOffset.
				long recordOffset = Q.V();
				Q.CH(recordOffset + 28L);
				int nameLength = m();
				Q.CH(recordOffset + 32L);
				int commentLength = m();
				Q.CH(recordOffset + 30L);
				int extraLength = m();
				Q.CH(recordOffset);
				if (remove[i]) {
					Q.Cx(46);
					Q.Cx(nameLength + commentLength + extraLength);
				}
				else {
					// Each value above 4294967294 adds 8 bytes to a new Zip64 extra field, plus 4
					// for the field header. A large compressed size together with a large offset
					// gives 8+8+4 = 20.
					int zip64Size = 0;
					if (nng[i].s() > 4294967294L)
						zip64Size += 8;
					if (nng[i].X() > 4294967294L)
						zip64Size += 8;
					if (offsets[i] > 4294967294L)
						zip64Size += 8;
					if (zip64Size > 0)
						zip64Size += 4;
					// The first 30 bytes are copied unchanged and the old extra length is
					// replaced. Ten more bytes are copied, then the old local offset is replaced
					// by the entry's position in the output, or by all-ones when the position
					// needs the Zip64 field.
					await CopyAsync(Q, output, 30L, null);
					WriteLittleEndian(output, zip64Size + (nng[i].Qe()).Length, 2);
					Q.Cx(2);
					await CopyAsync(Q, output, 10L, null);
					if (offsets[i] > 4294967294L)
						WriteLittleEndian(output, -1L, 4);
					else
						WriteLittleEndian(output, offsets[i], 4);
					Q.Cx(4);
					await CopyAsync(Q, output, nameLength, null);
					if (zip64Size > 0) {
						WriteLittleEndian(output, 1, 2);
						WriteLittleEndian(output, zip64Size - 4, 2);
						if (nng[i].X() > 4294967294L)
							WriteLittleEndian(output, nng[i].X(), 8);
						if (nng[i].s() > 4294967294L)
							WriteLittleEndian(output, nng[i].s(), 8);
						if (offsets[i] > 4294967294L)
							WriteLittleEndian(output, offsets[i], 8);
					}
					// The entry's own extra bytes from Qe() follow the optional Zip64 field. The
					// old extra bytes are skipped and the comment is copied, so the record keeps
					// the name, extra, comment order.
					output.yC(nng[i].Qe());
					Q.Cx(extraLength);
					await CopyAsync(Q, output, commentLength, null);
					directorySize += 46 + nameLength + commentLength + (nng[i].Qe()).Length + zip64Size;
				}
			}
			// After the last central record the source holds either the Zip64 end record or the
			// ordinary one. Finding the Zip64 record also turns on nne.
			int signature = V();
			if (signature == 101075792) {
				nne = true;
			}
			if (nne) {
				// The Zip64 end record is copied around its two counts, the directory size and the
				// directory offset. Because data now starts at 0, the directory offset equals
				// dataSize, and the Zip64 end record begins at dataSize + directorySize, which is
				// the value written into the locator.
				n(signature, output);
				await CopyAsync(Q, output, 20, null);
				WriteLittleEndian(output, kept, 8);
				WriteLittleEndian(output, kept, 8);
				WriteLittleEndian(output, directorySize, 8);
				WriteLittleEndian(output, dataSize, 8);
				Q.Cx(32);
				await CopyAsync(Q, output, 8, null);
				WriteLittleEndian(output, dataSize + directorySize, 8);
				Q.Cx(8);
				await CopyAsync(Q, output, 4, null);
				signature = V();
			}
			n(signature, output);
			await CopyAsync(Q, output, 4, null);
			// The 16-bit counts saturate, so 70000 kept entries are written as 65535.
			int totalEntries = kept;
			if (totalEntries > 65534)
				totalEntries = 65535;
			for (int pass = 0; pass < 2; pass++)
				WriteLittleEndian(output, totalEntries, 2);
			WriteLittleEndian(output, directorySize, 4);
			if (nne)
				WriteLittleEndian(output, -1L, 4);
			else
				WriteLittleEndian(output, dataSize, 4);
			Q.Cx(12);
			// A count of -1 copies everything that remains after the end record's fixed fields,
			// which includes the comment length and the comment.
			await CopyAsync(Q, output, (-1L), null);
			output.yD();
			Q.m();
			// progress.m() selects copy-then-delete. Without it, archive.c() must succeed first or
			// an IOException is thrown. Afterwards Q is reopened on the new file and c rebuilds
			// nng, nnh and f.
			bool copyFile = progress.m();
			dxL archive = new dxL(M);
			if ( !copyFile && !archive.c()) {
				throw new System.IO.IOException("Unable to overwrite file " + M + ".");
			}
			MoveTempFile(tempFile, archive, copyFile);
			Q = new dTB(archive, "r");
			await c();
		}
		/// <summary>
		/// Works like F, except that each entry with its update flag set is written afresh through
		/// a dTc writer instead of being copied. The central records are rebuilt from nng rather
		/// than copied. No entry is dropped, so count ends equal to the entry count.
		/// </summary>
		public async Task R(bool[] update , dSJ entries, dkF progress)
		{
			if ( !Q.b()) {
				throw new System.IO.IOException("Delete is not currently supported for in-memory archives.");
			}
			dxL tempFile = dxL.b("ipwz", "tmp", GetTempDirectory(progress));
			dSx output = new dSx(tempFile);
			Q.CH(0L);
			long[] offsets = new long[nng.Length];
			long dataSize = 0L;
			int count = 0;
			for (int i = 0; i < nng.Length; i++) {
				long size;
				if (i == nng.Length - 1) {
					size = nnh - nng[i].Ql();
				}
				else {
					size = nng[i + 1].Ql() - nng[i].Ql();
				}
				if ( !update[i]) {
					count++;
					await CopyAsync(Q, output, size, progress);
					if ( ((dPu)progress).R()) {
						output.yD();
						tempFile.c();
						return;
					}
					offsets[i] = dataSize;
					dataSize += size;
					continue;
				}
				count++;
				long remaining = size;
				int step = 100000000;
				while (remaining > step) {
					Q.Cx(step);
					remaining -= step;
				}
				Q.Cx((int)remaining);
				dTc writer = new dTc((dSy)output, progress.n(), U);
				writer.CO(false);
				// writer.CS(true) is set when progress.n() exceeds 4200000000 or when Ev() lists
				// 65534 or more entries.
				if (((dPu)progress).n() > 4200000000L)
					writer.CS(true);
				if (!(progress.Ev().Count < 65534))
					writer.CS(true);
				bool renamed = false;
				// With an unchanged name, a clone of the old entry takes the new info and Cv
				// writes its header. The old compressed bytes are then copied from header + 30 +
				// name length + extra length, and q finishes the entry. With a new name,
				// progress.L produces the entry through the writer.
				if ( !((dPH)entries[i]).e().Equals(nng[i].J())) {
					renamed = true;
				}
				dTr entry = null;
				if ( !renamed) {
					dkQ info = (dkQ) entries[i];
					entry = (dTr) nng[i].CQ();
					CopyEntryInfo(info, entry);
					long headerOffset = nng[i].Ql();
					long compressedSize = nng[i].s();
					Q.CH(headerOffset + 26);
					long dataOffset = headerOffset + 30 + m() + m();
					await writer.Cv(entry);
					Q.CH(dataOffset);
					await CopyAsync(Q, output, compressedSize, progress);
					Q.CH(headerOffset + size);
					await writer.q();
				}
				else {
					entry = await progress.L(((dPH)entries[i]).s(), ((dPH)entries[i]).e(), ((dPH)entries[i]).g(), ((dPH)entries[i]).i(), ((dPH)entries[i]).tb(), dxI.i(((dPH)entries.V(i)).m()), writer, ((dPH)entries[i]).tt(), ((dPH)entries[i]).ti(), ((dPH)entries[i]).Y(), ((dPH)entries[i]).R(), ((dPH)entries[i]).h(), ((dPH)entries[i]).ts());
					if (entry != null) ((dPH)progress.Ev()[i]).t(entry.l());
				}
				if ( ((dPu) progress).R() == false) {
					// The replacement dTr takes the old entry's place in nng, so the directory
					// pass below writes its values.
					nng[i] = entry;
					offsets[i] = dataSize;
					dataSize += entry.s();
					dataSize += 30 + EncodeString(nng[i].J()).Length + nng[i].Qe().Length + ((nng[i].g()) ? 20 : 0);
					dataSize += entry.Ql();
					dataSize += entry.QY();
				}
				else {
					output.yD();
					tempFile.c();
					return;
				}
			}
			int directorySize = 0;
			for (int i = 0; i < nng.Length ; i++) {
				dTr entry = nng[i];
				int zip64Size = 0;
				int method = entry.V();
				// Each central record is written field by field. A compressed size, size or offset
				// above 4294967294 is written as all-ones and carried in the Zip64 field instead.
				n(33639248, output);
				c(entry.Qi(), output);
				c(entry.Qi(), output);
				c(GetGeneralFlags(entry), output);
				c((short) method, output);
				n(entry.Qk(), output);
				n((int)entry.l(), output);
				long compressedSize = entry.s();
				if (compressedSize > 4294967294L) {
					n(-1, output);
					zip64Size += 8;
				}
				else {
					n((int) compressedSize, output);
				}
				long size = entry.X();
				if (size > 4294967294L) {
					n(-1, output);
					zip64Size += 8;
				}
				else {
					n((int) size, output);
				}
				if (offsets[i] > 4294967294L) {
					zip64Size += 8;
				}
				if (zip64Size > 0) {
					zip64Size += 4;
				}
				byte[] name = EncodeString(entry.J());
				c(name.Length, output);
				byte[] extra = entry.Qe();
				c(extra.Length + zip64Size, output);
				byte[] comment = EncodeString(entry.Qs());
				c(comment.Length, output);
				c(0, output);
				c(entry.QX() ? 1 : 0, output);
				// A name ending in "/" must have attribute bit 16 set, or the rewrite stops with
				// an IOException.
				if (entry.J().EndsWith("/", System.StringComparison.Ordinal) && ((entry.QP() & 16) == 0)) {
					throw new System.IO.IOException("Mismatch in directory attribute.");
				}
				n(entry.QP(), output);
				if (offsets[i] > 4294967294L) {
					n(-1, output);
				}
				else {
					n((int) offsets[i], output);
				}
				await output.Bj(name, 0, name.Length);

				// The old central record is walked without being copied, so that the source ends
				// up positioned at whatever follows the directory.
				long recordOffset = Q.V();
				Q.CH(recordOffset + 28L);
				int oldNameLength = m();
				Q.CH(recordOffset + 32L);
				int oldCommentLength = m();
				Q.CH(recordOffset + 30L);
				int oldExtraLength = m();
				Q.CH(recordOffset + 42L);
				Q.Cx(4);
				Q.Cx(oldNameLength);
				if (zip64Size > 0) {
					WriteLittleEndian(output, 1, 2);
					WriteLittleEndian(output, zip64Size - 4, 2);
					if (nng[i].X() > 4294967294L)
						WriteLittleEndian(output, nng[i].X(), 8);
					if (nng[i].s() > 4294967294L) {
						WriteLittleEndian(output, nng[i].s(), 8);
					}
					if (offsets[i] > 4294967294L)
						WriteLittleEndian(output, offsets[i], 8);
				}
				output.yC(nng[i].Qe());
				Q.Cx(oldExtraLength);
				Q.Cx(oldCommentLength);
				output.yC(comment);
				directorySize += 46 + name.Length + comment.Length + nng[i].Qe().Length + zip64Size;
			}
			// Unlike F, nne is not re-derived from the source here. The 24 bytes copied are the
			// signature and the fields before the counts.
			if (nne) {
				await CopyAsync(Q, output, 24, null);
				WriteLittleEndian(output, count, 8);
				WriteLittleEndian(output, count, 8);
				WriteLittleEndian(output, directorySize, 8);
				WriteLittleEndian(output, dataSize, 8);
				Q.Cx(32);
				await CopyAsync(Q, output, 8, null);
				WriteLittleEndian(output, dataSize + directorySize, 8);
				Q.Cx(8);

				await CopyAsync(Q, output, 4, null);
			}
			// These 8 bytes are the end record signature and its two 16-bit disk numbers.
			await CopyAsync(Q, output, 8, null);
			int totalEntries = count;
			if (totalEntries > 65534)
				totalEntries = 65535;
			for (int pass = 0; pass < 2 ; pass++)
				WriteLittleEndian(output, totalEntries, 2);
			WriteLittleEndian(output, directorySize, 4);
			if (nne)
				WriteLittleEndian(output, -1L, 4);
			else
				WriteLittleEndian(output, dataSize, 4);
			Q.Cx(12);

			await CopyAsync(Q, output, (-1L), null);
			output.yD();
			Q.m();
			dxL archive = new dxL(M);
			bool copyFile = progress.m();
			if ( !copyFile && !archive.c()) {
				throw new System.IO.IOException("Unable to overwrite file " + M + ".");
			}
			MoveTempFile(tempFile, archive, copyFile);
			Q = new dTB(archive, "r");
			await c();
		}

		/// <summary>
		/// Reopens a file-backed archive after o. The directory is parsed again only if new
		/// dxL(M).q() differs from the value o recorded. If parsing fails, Q is closed before the
		/// exception is rethrown.
		/// </summary>
		public async Task z()
		{
			if ( !Q.b()) return;
			detached = false;
			dxL file = new dxL(M);
			Q = new dTB(file, "r");
			if (lastModified == new dxL(M).q()) return;
			nng = null;
			try {
				await c();
			}
			catch (IOException ex) {
				Q.m();
				throw ex;
			}
		}
	}
}
