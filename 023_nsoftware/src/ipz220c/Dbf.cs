using System;

namespace ipz220c
{
using System.IO;
using System.Security.Cryptography;

// Writes zip archives: local headers, entry data, data descriptors and the central directory.

sealed class Dbf : DOV, DOQ {
	// the traditional encryption header of the current entry.
	internal byte[] I;
	// Zip64 mode allows archives larger than 4GB.
	private bool zip64 = false;
	private string archiveComment = "";
	private DVy aesKeys = null;
	private DbA currentEntry = null;
	private DGp entries = new DGp();
	private ZS crc = new ZS();
	internal long emf = 0; // uncompressed bytes of the current entry.
	internal long emg = 0; // bytes written to the archive so far.
	internal string g = ""; // the file name encoding.
	
	public Dbf(DbX output, DDS options, string encoding) : base(output, options)
	{
		this.g = encoding;
		if (options is DOy) {
			((DOy) options).MI(this);
		}
    }

	// sets the archive comment.
	public void C(string comment) {
		archiveComment = comment;
	}
	

	public void r(bool a) {
		zip64 = a;
	}

	
	// initializes the traditional zip encryption for the current entry.
	private void InitTraditionalEncryption(byte[] password, long crcValue, int dosTime, bool useTime) {
		// The 12-byte header is random apart from its final check bytes, and it is encrypted with
		// the same key stream that is later used for the data.
		this.i = new Dbb(password);
		
		// Setup and write the encryption header fields:
		I = new byte[12];
		using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) {
			rng.GetBytes(I);
		}
		
		// Overwrite the last value of the array with the correct information:
		if (useTime) {
			// With useTime only the last byte carries the check value, taken from the DOS time;
			// otherwise the last two bytes carry the top two bytes of the CRC.
			I[11] = (byte) (dosTime >> 8);
		} else {
			I[10] = (byte) (crcValue >> 16);	
			I[11] = (byte) (crcValue >> 24);	
		}
		
		// We must pre-encrypt the 12-byte verification header.
		for (int pos = 0; pos < 12; pos++) {
			
			// Encrypt the byte and update the encryptor:
			byte b = (byte) (I[pos] ^ this.i.H());
			// The key state is updated with the plain byte, so the bytes have to be processed in
			// order.
			this.i.L(I[pos]);
			
			// Assign the encrypted byte into our array to be written.
			I[pos] = b;
		}
	}


	// adds entries that are already in the archive to the central directory list.
	public void H(DbA[] existing) {
		for (int idx = 0; idx < existing.Length; idx++) {
			entries.Add((object) existing[idx]);
		}
	}

	
	public void W(long a) {
		emg = a;
	}
		

	// determine the bit-flag values.
	private int GetBitFlag(DbA entry) {
		// A flag value already set on the entry, anything but -1, is used unchanged.
		if (entry.gt() != -1) {
			return entry.gt();
		}
		int c = 0;

		if (entry.V()) {
			c |= 1; // bit 0 means encrypted.
		}
		if (e.jY()) {
			c |= 8; // bit 3 means sizes are in the data descriptor.
		}
		
		if (!ZG.tI(g) && (g.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("UTF8") || g.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("UTF-8"))) {
			c |= 1 << 11; // bit 11 means UTF-8 encoding is being used.
		}
		
		// For methods 8 and 9, bits 1 and 2 carry the compression option value k: 1 sets both
		// bits, 2 sets bit 2, and 6 sets bit 1.
		if (entry.t() == 8 || entry.t() == 9) {
			if (entry.k() == 1) {
				c |= 6;
			}
			else if (entry.k() == 2) {
				c |= 4;
			}
			else if (entry.k() == 6) {
				c |= 2;
			}
		}
		
		return c;
	}


	// marks the current position as the restore point.
	public void n() {
		if (e is DbC) {
			((DbC) e).MN("restore");
		}
	}

	
	// unwinds the destination stream back to the restore point.
	public void k() {
		
		currentEntry = null;
		
		if (e is DbC) {
			// Rolling back needs a mark set earlier by n; without one this throws.
			if (!((DbC) e).Ml("restore")) {
				throw new Zy(199, "Unable to restore file.");
			}
			
			// Truncate the output at the restore point and write the central directory.
			((DbC) e).P();
			Mj();
			
		} else {
			throw new Zy(199, "No restore point marked.");
		}
	}
		

	// writes the local header of a zip entry.
	public void L(DbA entry) {
		if (entries == null) {
			throw new Zy(199, "Can't put another zip entry -- stream was finished!");
		}
		int method;
        
		// For stored entries the compressed size equals the size.
		if ((method = entry.t()) == 0) {
			// Stored entries are not compressed, so the compressed size is set to the plain size
			// before the header is written.
			entry.A(entry.d());
		}
	    // An entry that is still open is finished first, so that its size gets added to emg before
	    // the new offset is read.
	    if (currentEntry != null) {
	        H();
	    }
		
		// Set the entry offset.
		entry.yO(emg);
		
		entry.d(method);
		
		// Start writing the entry.
		s(0x04034b50); // local file header sig.
		u(entry.gn()); // version needed to extract.
		u(GetBitFlag(entry)); // bit flag.
		u(entry.u()); // compression method.
		s(entry.gd()); // DOS time.
		// The position of the CRC and size fields is marked so A can patch them later when the
		// output can seek.
		e.MN("descriptor");
		s(0); // need to fill in CRC32 later, if appropriate.
		s(0); // fill in Zip32 compressed size, if appropriate.
		s(0); // fill in Zip32 uncompressed size, if appropriate.
		
		byte[] c = EncodeString(entry.L()); // name.
		if (entry.Q()) {
			entry.gA();
		}
		
		int m = entry.gw().Length; // extra field.
		// 20 bytes are reserved for the Zip64 extra field: a 4-byte header plus two 8-byte sizes.
		int p = entry.r() ? 20 : 0;
		
		u(c.Length); // name length.
		u(m + p); // extra field length.
		e.Ig(c, 0, c.Length);
		if (entry.r()) {
			
			// reserve the Zip64 extra field, filled in later.
			e.MN("zip64header");
			s(0); // extra field header ID and size.
			this.V(0); // uncompressed size.
			this.V(0); // compressed size.

		}
		e.Ig(entry.gw(), 0, m);

		// Fill in the setup for the entry data to be written
		emf = 0;
		currentEntry = entry;
		
		// Reset the CRC.
		crc.Q();
		switch (method) {
		case 8: // compressed method.
        case 98: // ppmd compressed method.
		case 12: // bzip2
			efx.MM(); break;
		}
		
		// Setup encryption if required.
		if (entry.V()) {
			if (entry.Q()) {
				if (aesKeys == null) {
					aesKeys = new DVy();
					aesKeys.r(!entry.gr());
				}
				if (entry.gg() != null && entry.gg().Length > 0) {
					aesKeys.B = entry.gg();
					aesKeys.r(true);
				}
				e = new Dbu(e, entry.i(), entry.gL(), aesKeys);
				// With AES the traditional cipher is cleared; the wrapping stream does the
				// encryption.
				i = null;
			} else {
				InitTraditionalEncryption(entry.gL(), entry.n(), entry.gd(), entry.A());
				e.Ig(I, 0, I.Length);
			}
		} else {
			i = null;
		}
	}

	
    // finishes the current entry.
    public void H() {
    	if (currentEntry == null) {
    		throw new Zy(199, "current entry is null");
    	}
    	
		// Make sure the compressor has finished for compressed entries.
		if ((currentEntry.t() == 8) || (currentEntry.t() == 98 || currentEntry.t() == 12)) {
			base.Mj();
		}
		
		// The compressed size.
		long compressedSize = ((currentEntry.t() == 8) || (currentEntry.t() == 98 || currentEntry.t() == 12)) ? efx.o() : emf;
		if (currentEntry.gL().Length > 0 && currentEntry.V()) {
			if (!currentEntry.Q()) {
				if (currentEntry.A()) {
					currentEntry.s(crc.Yg());
				}
				// The 12-byte traditional header is part of the compressed size.
				compressedSize += I.Length;
			}
			else
			{
				Dbu aes = (Dbu)e;
				e = aes.jj();
				compressedSize += aes.jM();
				// AES entries store a CRC of 0 here.
				currentEntry.s(0);
			}
		} else {
			currentEntry.s(crc.Yg());
		}
		currentEntry.k(emf); // uncompressed.
		currentEntry.A(compressedSize); // compressed.
		
		// increment size accumulator.
		emg += compressedSize;
		
		// add to the size accumulator the size of the current local entry header.
		emg += 30 + EncodeString(currentEntry.L()).Length + currentEntry.gw().Length + ((currentEntry.r() ? 20 : 0));

        // write the data descriptor or patch the local header.
        A();

		entries.Add((object) currentEntry);
		currentEntry = null;
	}


	// writes the data descriptor, or fills in the local header when the output can seek back.
	public void A() {

        // Ml seeks back to the mark and returns false when the output cannot seek, in which case a
        // data descriptor is written instead.
        bool patching = e.Ml("descriptor");
        long compressedSize = currentEntry.e();

		emf = currentEntry.d();

	    if (currentEntry.A() || !patching) {
	        if (patching) {
	            e.jv(); // restore position.
	        }
	        s(0x08074b50); // data descriptor signature.
	        s((int) currentEntry.n()); // write the CRC check.
	    	if (zip64) {
	    		this.V(compressedSize); // compressed length.
	    		this.V(emf); // uncompressed length.
	    	} else {
				s((int) compressedSize); // compressed length.
				s((int) emf); // uncompressed length.
	    	}
	    	// The descriptor takes 16 bytes, or 24 with 8-byte sizes.
	    	emg += 16;
	    	if (zip64) {
	    		emg += 8;
	    	}
    	    e.jI();
			currentEntry.yh(zip64 ? 24 : 16);

    	} else if (patching) {
			
			s((int) currentEntry.n()); // write the CRC check.

			if (!currentEntry.r()) {
		    	s((int) compressedSize); // compressed length.
				s((int) emf); // uncompressed length.

			} else {

			    // the sizes go into the Zip64 extra field.
				s(-1); // compressed length.
				s(-1); // uncompressed length.

				// move to the local header Zip64 fields.
    	    	e.jv();
    	    	e.Ml("zip64header");
				u(1); // Id.
				u(16); // Length.
				
				this.V(emf); // uncompressed length
				this.V(compressedSize); // compressed length.
			}
			
			// restore position.
	    	e.jv();
		}
	}
    

    public override void Ib(byte[] buffer, int offset, int count) {
    	if (currentEntry == null) {
    		throw new Zy(199, "current entry is null");
    	}
    	// The CRC is taken over plain data, and for encrypted entries only when the entry's A flag
    	// is set.
    	if ((currentEntry.gL().Length == 0) || currentEntry.A()) {
    		// update the CRC of the plain data.
			crc.IY(buffer, offset, count);
    	}
    	
		if (currentEntry.t() == 0) { // STORED.
            if (currentEntry.y()) {
            	// Encrypt buffer contents in place:
                for (int pos = offset; pos < (offset + count); pos++) {
                    byte encrypted = (byte) (buffer[pos] ^ this.i.H());
                    this.i.L((byte) buffer[pos]);
                    buffer[pos] = encrypted;
                }
            }
			e.Ig(buffer, offset, count);
		} else if (currentEntry.t() == 12) { // it's bzip2
			this.WriteBzip2(buffer, offset, count);
		} else {
			base.Ib(buffer, offset, count);
		}

		emf += count;
	}


	private void WriteBzip2(byte[] buffer, int offset, int count) {
		while (count > 0) {
			// bzip2 input is fed in chunks of at most 1000 bytes, and each chunk is flushed
			// through the compressor.
			int chunk = count < 1000 ? count : 1000;
			efx.x(buffer, offset, chunk);
			efx.IF(null, 0, 0);
			offset += chunk;
			count -= chunk;
		}
	}


	public void IM(byte[] buffer, int offset, int count) {
		try {
			// Errors from the listener are swallowed so they cannot stop the archive being
			// written.
			Q(buffer, count);
		} catch (System.Exception) {
		}
	}
	

	// encodes a string with the archive's encoding.
	private byte[] EncodeString(string a) {
		try {
			if (g.Equals("")) {
				return ZG.e(a);
			}
			return ZG.m(a, g);
		}
		catch (Zy) {
			throw new System.IO.IOException("Invalid encoding " + g + ".");
		}
	}


	// checks size.
 	private void CheckZip64(DbA entry) {
        if (!entry.r()) {
            throw new System.IO.IOException("Expected to be writing Zip64 format archive.");
        }
        if (!zip64) {
            throw new System.IO.IOException("Expected to be writing Zip64 format archive.");	
        }
	}


	// the Zip64 end of central directory record and locator.
	public void IX(int entryCount, int centralSize) {
		// write the Zip64 end of central directory record.

		s(0x06064b50); // Zip64 signature.
		V(44); // size of zip64 end of central directory (minus 12 to the field.) 
		u(45); // version made by.
		u(45); // version needed to extract.
		V(0); // number of this disk and of the disk with the start of the central directory.
		V(entryCount); // number of entries on this disk.
		V(entryCount); // total number of entries in the central directory.
		V(centralSize); // size of the central directory.
		V((long) emg); // offset of start of central directory with respect to the starting disk number.

		// write the Zip64 end of central directory locator.
		s(0x07064b50); // Zip64 signature.
		s(0); // number of the disk with the start of the zip64 end of central directory.
		V(emg + centralSize); // relative offset of the zip64 end of the central directory record.
		s(1); // total number of disks.
	}
    
    public override void Mj() {
		if (entries == null) {
			return;
		}
		
		if (currentEntry != null) {
			H();
		}
		byte[] tmp = EncodeString(this.archiveComment);

		int centralSize = 0;
	    for (int idx = 0; idx < entries.Count; idx++) {
			DbA entry = (DbA) entries[idx];
			int zip64Size = 0;
			int method = entry.u();
			s(0x02014b50); // central file header sig.
	        u(entry.gn()); // version made by.
	        u(entry.gn()); // version needed to extract.
	        u(GetBitFlag(entry)); // bit flag.
	        u((short) method); // compression method.
	        s(entry.gd()); // DOS time.
	
	        s((int) entry.n()); // CRC check.
	
	        long compressedSize = entry.e();
	        // Values above 0xFFFFFFFE go into the Zip64 extra field; CheckZip64 throws unless both
	        // the entry and the archive are in Zip64 mode.
	        if (compressedSize > 0xFFFFFFFEL) {
	        	CheckZip64(entry);
	            s(-1);
	            zip64Size += 8;
	        }
	        else {
	        	s((int) compressedSize);
	        }
	
	        long size = entry.d();
	        if (size > 0xFFFFFFFEL) {
	        	CheckZip64(entry);
	            s(-1);
	            zip64Size += 8;
	        }
	        else {
	        	s((int) size);
	        }

	 		long offset = entry.gk();
	        if (offset > 0xFFFFFFFEL) {
	        	CheckZip64(entry);
	            zip64Size += 8;
	        }

	        // add the extra field header.
	        if (zip64Size > 0) {
	            // The Zip64 extra field has a 4-byte header (ID and size) added once.
	            zip64Size += 4;
	        }

			// handle filename, comment, and extra fields.
	        byte[] name = EncodeString(entry.L()); // File name.
	        u(name.Length);
	
	        byte[] extra = entry.gw();
	        u(extra.Length + zip64Size);
	
			byte[] fileComment = EncodeString(entry.gJ()); // the file comment.
			u(fileComment.Length);
	        
	        u(0); // disk nr.
	        u(entry.gb() ? 1 : 0); // Internal attributes.
			
			// external file attributes; directories must carry the directory attribute.
			if (entry.L().EndsWith("/", System.StringComparison.Ordinal)) {
				if ((entry.gu() & 16) == 0) {
					throw new System.IO.IOException("Mismatch in directory attribute.");
				}
			}
			s(entry.gu());
			
			//  relative offset of local header.
			if (offset > 0xFFFFFFFEL) {
	            s(-1);
	        }
	        else {
	        	s((int) offset);
	        }
	        
			// the values.
	        e.Ig(name, 0, name.Length); // write the name
	
			if (zip64Size > 0) {
	            // The Zip64 values must follow this fixed order: uncompressed size, compressed
	            // size, offset.
	            u(1); //the signature bytes 0x0001.
	            u(zip64Size - 4); // the header bytes don't count in the size.

				// the uncompressed size.
				if (size > 0xFFFFFFFEL) {
					this.V(size);
				}
				
				// the compressed size.
				if (compressedSize > 0xFFFFFFFEL) {
					this.V(compressedSize);
				}
	            
				// the offset in the header
				if (offset > 0xFFFFFFFEL) {
					this.V(offset);
				}
			}
			
			e.Ig(extra, 0, extra.Length); // write the extra field
			e.Ig(fileComment, 0, fileComment.Length); // write the comment
			
			// A central header is 46 fixed bytes plus its variable fields.
			centralSize += 46 + name.Length + zip64Size + extra.Length + fileComment.Length;
	    }
	    
		if (zip64) {
			IX(entries.Count, centralSize);
		}

		// write the end of central directory record signature and end of central directory record
		s(0x06054b50); // end of central directory record.
	
	    u(0); // disk nr.
	    u(0); // disk with directory start.
	
		// At 65534 entries or more the count becomes 0xFFFF, which tells readers to use the Zip64
		// record.
		int entryCount = (entries.Count >= 65534) ? -1 : entries.Count;

	    u((short) entryCount); // nr of central dir on disk.
		u((short) entryCount); // total nr of central dir.

		s(centralSize); // size of central dir.
	
		// Above 4200000000 the offset becomes 0xFFFFFFFF; this threshold is lower than 0xFFFFFFFE.
		int centralOffset = (emg > 4200000000L) ? -1 : (int) emg;
		s(centralOffset); // offset of central dir in file.
	
	    u(tmp.Length); // length of ZIP file comment, then the comment.
		e.Ig(tmp, 0, tmp.Length); // write the zip file comment
		
		e.jI();
		// A null entries list marks the archive as finished; later calls to Mj return early and L
		// throws.
		entries = null;
    }

    
    public override void MF() {
		try {
			Mj();
		}
		finally {
			e.jq();
		}
    }
}
}
