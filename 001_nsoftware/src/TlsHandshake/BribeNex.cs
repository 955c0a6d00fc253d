/*
 * Computes UMAC-style message tags and wraps a 64-bit block cipher. UmacTransform derives all of
 * its subkeys from one AES key in Initialize. Update and UpdateSegment then stream the message
 * through a 64-byte NH buffer into 1024-byte chunks, and once the message passes 1024 bytes each
 * chunk's NH output is folded into a per-stream polynomial accumulator. SetNonce closes the
 * message and turns each stream's result into four tag bytes through an inner-product hash. It
 * then XORs in an AES pad chosen by the nonce and resets the hashing state, after which GetTag
 * returns the tag. Cipher64Algorithm fixes key, block and mode settings and hands its width and
 * round values to Cipher64Encryptor and Cipher64Decryptor, which run each block through
 * Cipher64Engine.
 */
using System;

namespace TlsHandshake {

/////////////////////////////////////////////////////////////////////
// Class UmacTransform
/////////////////////////////////////////////////////////////////////

internal class UmacTransform {
  #region Constants
  /// <summary>
  /// Size of an AES block in bytes. The pad, the nonce block and each DeriveKey output block are
  /// all this many bytes.
  /// </summary>
  public const int BlockBytes = 16;
  public const int KeyBytes = 16;
  #endregion
  #region Private fields
  /// <summary>
  /// AES-ECB encryptor keyed with the first 16 bytes of the caller's key. Only DeriveKey uses it,
  /// to expand that key into every subkey.
  /// </summary>
  private System.Security.Cryptography.ICryptoTransform _keyEncryptor;
  /// <summary>
  /// AES-ECB encryptor keyed with the index-0 derived key. It turns _nonceBlock into _pad.
  /// </summary>
  private System.Security.Cryptography.ICryptoTransform _padEncryptor;
  /// <summary>
  /// Encryption of _nonceBlock. Slices of it are XORed into the tag by ApplyPad.
  /// </summary>
  private byte[] _pad;
  /// <summary>
  /// Last block encrypted into _pad, cached so that ApplyPad re-encrypts only when the masked nonce
  /// changes. Initialize encrypts it right after creating it, so the cache and _pad agree from the
  /// start.
  /// </summary>
  private byte[] _nonceBlock;
  /// <summary>
  /// Tag length in bytes: 4, 8, 12 or 16. Most methods branch on it to decide how many streams are
  /// active.
  /// </summary>
  private int _tagLength;
  /// <summary>
  /// Number of parallel hash streams, _tagLength / 4, so 1 to 4. Each stream yields four bytes of
  /// the tag.
  /// </summary>
  private int _streams;
  /// <summary>
  /// Hashing state shared by every private method: NH buffer, accumulators, keys and message
  /// length. ResetState clears the per-message parts after each tag.
  /// </summary>
  private UmacState _state;
  /// <summary>
  /// Tag buffer reused for every message. GetTag hands out this array itself, so a later SetNonce
  /// overwrites what an earlier caller received.
  /// </summary>
  private byte[] _tag;
  #endregion
  #region Constructors
  public UmacTransform() {
  }
  #endregion
  #region Public methods
  /// <summary>
  /// Returns _tag as it stands. Call it only after SetNonce, and copy the result if it must outlive
  /// the next message.
  /// </summary>
  public byte[] GetTag() {
    return _tag;
  }

  /// <summary>
  /// Accepts only 32, 64, 96 or 128 tag bits; anything else throws CryptographicException. key must
  /// hold at least 16 bytes, and only the first 16 are read. Each subkey comes from DeriveKey under
  /// its own index: 0 pad key, 1 NH, 2 polynomial keys, 3 inner-product keys, 4 output transform.
  /// Example: tagBits 64 gives _tagLength 8, _streams 2, a 1040-byte NH key and 128 bytes of
  /// inner-product keys.
  /// </summary>
  public void Initialize(byte[] key, int tagBits) {
    switch (tagBits) {
    case 32:
    case 64:
    case 96:
    case 128:
      _tagLength = tagBits / 8;
      _streams = _tagLength / 4;
      _tag = new byte[_tagLength];
      byte[] aesKey = new byte[BlockBytes];
      Array.Copy(key, 0, aesKey, 0, BlockBytes);
      System.Security.Cryptography.SymmetricAlgorithm aes = new AesCipher();
      aes.Mode = System.Security.Cryptography.CipherMode.ECB;
      aes.KeySize = 128;
      // _keyEncryptor must exist before any DeriveKey call below. The zero IV has no effect in ECB
      // mode.
      _keyEncryptor = aes.CreateEncryptor(aesKey, new byte[KeyBytes]);
      _nonceBlock = new byte[KeyBytes];
      _pad = new byte[KeyBytes];
      // The initial pad is computed for the freshly created nonce block, so _nonceBlock and _pad
      // match before the first SetNonce.
      byte[] padKey = DeriveKey(0, BlockBytes);
      _padEncryptor = aes.CreateEncryptor(padKey, new byte[KeyBytes]);
      try {
        _padEncryptor.TransformBlock(_nonceBlock, 0, _nonceBlock.Length, _pad, 0);
      }
      catch (System.Exception ex) {
        // Wraps any failure of the transform in a CryptographicException that carries only the
        // original message.
        throw new System.Security.Cryptography.CryptographicException(ex.Message);
      }
      // The state is built with the stream count before any of its arrays are filled, since
      // ResetNh needs it in place.
      _state = new UmacState(_streams);
      // The NH key is 1024 bytes plus 16 per extra stream, because stream i reads the same key
      // shifted by 16 * i bytes. Example: 4 streams need 1024 + 48 = 1072 bytes.
      _state.Nh.Key = DeriveKey(1, 1024 + (_streams - 1) * 16);
      ResetNh();
      // (8 * streams + 4) * 8 bytes are derived here, but each stream reads only the 8 bytes at
      // offset 24 * i.
      byte[] polyKeys = DeriveKey(2, (_streams * 8 + 4) * 8);
      byte[] ipKeys;
      byte[] ipTransform;
      for (int i = 0; i < _streams; i = i + 1) {
        _state.PolyKey[i] = new UInt128Value(polyKeys, i * 24, 8);
        // Each key is masked with Mask57 before PolyStep uses it. Each accumulator starts at 1 for
        // every message.
        _state.PolyKey[i] = _state.PolyKey[i].And(Mask57);
        _state.PolyAccumulator[i] = new UInt128Value(((ulong) 1));
      }

      // Each stream owns a 64-byte slice of ipKeys. Its four 8-byte keys are read from the second
      // half of that slice, bytes 64 * j + 32 through 64 * j + 63.
      ipKeys = DeriveKey(3, _streams * 64);
      for (int j = 0; j < _streams; j = j + 1) {
        _state.IpKey[j * 4].Load(ipKeys, (8 * j + 4) * 8);
        _state.IpKey[j * 4 + 1].Load(ipKeys, (8 * j + 4) * 8 + 8);
        _state.IpKey[j * 4 + 2].Load(ipKeys, (8 * j + 4) * 8 + 16);
        _state.IpKey[j * 4 + 3].Load(ipKeys, (8 * j + 4) * 8 + 24);
      }

      // Every inner-product key is reduced below ModulusP36 before IpHash multiplies with it.
      for (int k = 0; k < _streams * 4; k = k + 1) {
        _state.IpKey[k] = _state.IpKey[k].Mod(ModulusP36);
      }

      // Four bytes per stream are derived for the final XOR in FinishLong and FinishShort.
      ipTransform = DeriveKey(4, _streams * 4);
      _state.IpTransform = ipTransform;
      return ;
    }

    throw new System.Security.Cryptography.CryptographicException("Unsupported UMAC Size");
  }

  public void Update(byte[] data) {
    UpdateSegment(data, 0, data.Length);
  }

  /// <summary>
  /// Splits input into 1024-byte chunks. While the total stays within 1024 bytes everything goes
  /// only into NH, so a short message never reaches the polynomial layer. Past 1024, each chunk is
  /// closed with NhFinal and fed to PolyUpdate as soon as it fills. Whole chunks in the input are
  /// hashed straight from data by NhFullBlock. Example: with 1000 bytes stored and count 100, 24
  /// bytes complete the first chunk, it is closed and folded in, and the other 76 start the next
  /// chunk.
  /// </summary>
  public void UpdateSegment(byte[] data, int offset, int count) {
    if (_state.MessageLength + count <= 1024) {
      NhUpdate(data, offset, count);
      _state.MessageLength = _state.MessageLength + count;
      return ;
    }

    // used is the number of bytes in the open chunk. A length of exactly 1024 means the first
    // chunk is full but was left open by the short-message branch, so it counts as 1024 used,
    // giving fill 0 and closing it now. Larger multiples of 1024 leave used at 0, because those
    // chunks were closed when they filled.
    int used = _state.MessageLength % 1024;
    if (_state.MessageLength == 1024) {
      used = 1024;
    }

    if (used + count >= 1024) {
      if (used != 0) {
        int fill = 1024 - used;
        NhUpdate(data, offset, fill);
        byte[] nhResult = NhFinal();
        _state.MessageLength = _state.MessageLength + fill;
        PolyUpdate(nhResult);
        count = count - fill;
        offset = offset + fill;
      }

      // NhFullBlock works on its own sums and leaves the NH buffer alone. That fits here because
      // the open chunk is empty at this point.
      while (count >= 1024) {
        byte[] blockResult = NhFullBlock(data, offset);
        _state.MessageLength = _state.MessageLength + 1024;
        count = count - 1024;
        offset = offset + 1024;
        PolyUpdate(blockResult);
      }

    }

    // A remainder under 1024 bytes opens a new chunk in NH. This is also the path for input that
    // fills a chunk only partly.
    if (count > 0) {
      NhUpdate(data, offset, count);
      _state.MessageLength = _state.MessageLength + count;
    }

  }

  /// <summary>
  /// Ends the current message, and only an 8-byte nonce is accepted; the length is checked before
  /// any state changes. Finish writes the unpadded tag into _tag and resets for the next message,
  /// then ApplyPad XORs the nonce pad over it. So all data for a message must be supplied before
  /// this call, and the tag is read afterwards with GetTag.
  /// </summary>
  public void SetNonce(byte[] nonce) {
    if (nonce.Length != 8) {
      throw new System.Security.Cryptography.CryptographicException("Unsupported nonce Size");
    }

    Finish();
    ApplyPad(nonce);
  }
  #endregion

  #region Private methods
  /// <summary>
  /// Messages up to 1024 bytes, empty ones included, take the short path: one NhFinal result goes
  /// straight to FinishShort with no polynomial step. Longer messages first close a partial last
  /// chunk. When the length is an exact multiple of 1024, UpdateSegment already folded the last
  /// chunk in, and calling NhFinal again would hash an extra empty chunk.
  /// </summary>
  private void Finish() {
    byte[] nhResult = null;
    if (_state.MessageLength > 1024) {
      if (_state.MessageLength % 1024 != 0) {
        nhResult = NhFinal();
        PolyUpdate(nhResult);
      }
      FinishLong();
    }
    else {
      nhResult = NhFinal();
      FinishShort(nhResult);
    }

    // ResetState runs only after the tag bytes are written, since both finish paths read the
    // accumulators.
    ResetState();
  }

  /// <summary>
  /// Clears NH, zeroes the message length and sets each active polynomial accumulator back to 1.
  /// Keys and the pad cache are kept across messages.
  /// </summary>
  private void ResetState() {
    ResetNh();
    _state.MessageLength = 0;
    _state.PolyAccumulator[0] = new UInt128Value(((ulong) 1));
    if (_tagLength >= 8) {
      _state.PolyAccumulator[1] = new UInt128Value(((ulong) 1));
    }

    if (_tagLength >= 12) {
      _state.PolyAccumulator[2] = new UInt128Value(((ulong) 1));
    }

    if (_tagLength == 16) {
      _state.PolyAccumulator[3] = new UInt128Value(((ulong) 1));
    }

  }

  /// <summary>
  /// For 4- and 8-byte tags one 16-byte pad serves several nonces. The low 2 bits (4-byte tag) or
  /// low bit (8-byte tag) of nonce[7] pick the pad slice and are cleared before encryption.
  /// Example: 4-byte tag with nonce[7] = 0x0D gives index 1, pad bytes 4 to 7, and a block ending
  /// in 0x0C. For 12- and 16-byte tags mask stays 0 and the pad is used from byte 0.
  /// </summary>
  private void ApplyPad(byte[] nonce) {
    int mask = 0;
    if (_tagLength == 4) {
      mask = 3;
    }
    else if (_tagLength == 8) {
      mask = 1;
    }
    else if (_tagLength > 8) {
      mask = 0;
    }

    int index = 0;
    if (mask != 0) {
      index = nonce[7] & mask;
    }

    byte[] tail = new byte[4];
    Array.Copy(nonce, 4, tail, 0, 4);
    tail[3] = Convert.ToByte(tail[3] & ~mask);
    // AES runs only when the masked nonce differs from the cached _nonceBlock; otherwise _pad
    // already holds its encryption.
    if (tail[0] != _nonceBlock[4] || tail[1] != _nonceBlock[5] || tail[2] != _nonceBlock[6] || tail[3] != _nonceBlock[7] || nonce[0] != _nonceBlock[0] || nonce[1] != _nonceBlock[1] || nonce[2] != _nonceBlock[2] || nonce[3] != _nonceBlock[3]) {
      Array.Copy(nonce, 0, _nonceBlock, 0, 4);
      Array.Copy(tail, 0, _nonceBlock, 4, 4);
      try {
        _padEncryptor.TransformBlock(_nonceBlock, 0, _nonceBlock.Length, _pad, 0);
      }
      catch (System.Exception ex) {
        throw new System.Security.Cryptography.CryptographicException(ex.Message);
      }
    }

    // Each branch XORs one tag length's worth of bytes with the slice chosen by index.
    if (_tagLength == 4) {
      _tag[0] = Convert.ToByte(_tag[0] ^ _pad[index * 4]);
      _tag[1] = Convert.ToByte(_tag[1] ^ _pad[index * 4 + 1]);
      _tag[2] = Convert.ToByte(_tag[2] ^ _pad[index * 4 + 2]);
      _tag[3] = Convert.ToByte(_tag[3] ^ _pad[index * 4 + 3]);
    }
    else if (_tagLength == 8) {
      _tag[0] = Convert.ToByte(_tag[0] ^ _pad[index * 8]);
      _tag[1] = Convert.ToByte(_tag[1] ^ _pad[index * 8 + 1]);
      _tag[2] = Convert.ToByte(_tag[2] ^ _pad[index * 8 + 2]);
      _tag[3] = Convert.ToByte(_tag[3] ^ _pad[index * 8 + 3]);
      _tag[4] = Convert.ToByte(_tag[4] ^ _pad[index * 8 + 4]);
      _tag[5] = Convert.ToByte(_tag[5] ^ _pad[index * 8 + 5]);
      _tag[6] = Convert.ToByte(_tag[6] ^ _pad[index * 8 + 6]);
      _tag[7] = Convert.ToByte(_tag[7] ^ _pad[index * 8 + 7]);
    }
    else if (_tagLength == 12 || _tagLength == 16) {
      // The 12- and 16-byte tags share these first twelve bytes; only the 16-byte tag adds the
      // last four.
      _tag[0] = Convert.ToByte(_tag[0] ^ _pad[0]);
      _tag[1] = Convert.ToByte(_tag[1] ^ _pad[1]);
      _tag[2] = Convert.ToByte(_tag[2] ^ _pad[2]);
      _tag[3] = Convert.ToByte(_tag[3] ^ _pad[3]);
      _tag[4] = Convert.ToByte(_tag[4] ^ _pad[4]);
      _tag[5] = Convert.ToByte(_tag[5] ^ _pad[5]);
      _tag[6] = Convert.ToByte(_tag[6] ^ _pad[6]);
      _tag[7] = Convert.ToByte(_tag[7] ^ _pad[7]);
      _tag[8] = Convert.ToByte(_tag[8] ^ _pad[8]);
      _tag[9] = Convert.ToByte(_tag[9] ^ _pad[9]);
      _tag[10] = Convert.ToByte(_tag[10] ^ _pad[10]);
      _tag[11] = Convert.ToByte(_tag[11] ^ _pad[11]);
      if (_tagLength == 16) {
        _tag[12] = Convert.ToByte(_tag[12] ^ _pad[12]);
        _tag[13] = Convert.ToByte(_tag[13] ^ _pad[13]);
        _tag[14] = Convert.ToByte(_tag[14] ^ _pad[14]);
        _tag[15] = Convert.ToByte(_tag[15] ^ _pad[15]);
      }
    }

  }

  /// <summary>
  /// Folds one 8-byte NH word per stream into that stream's accumulator. A word whose top 32 bits
  /// are all ones is not hashed as it is. Two steps are taken instead, first with ModulusP64 − 1
  /// and then with the word minus 59, which lies below ModulusP64.
  /// </summary>
  private void PolyUpdate(byte[] data) {
    UInt128Value marker = new UInt128Value(0xFFFFFFFFul);
    for (int i = 0; i < _streams; i = i + 1) {
      // data holds streams * 8 bytes, with stream i's word at offset 8 * i.
      UInt128Value word = new UInt128Value(data, i * 8);
      if (word.ShiftRight(32).CompareTo(marker) == 0) {
        _state.PolyAccumulator[i] = PolyStep(_state.PolyAccumulator[i], _state.PolyKey[i], ModulusP64.SubtractWord(1));
        _state.PolyAccumulator[i] = PolyStep(_state.PolyAccumulator[i], _state.PolyKey[i], word.SubtractWord(59));
      }
      else {
        _state.PolyAccumulator[i] = PolyStep(_state.PolyAccumulator[i], _state.PolyKey[i], word);
      }
    }

  }

  /// <summary>
  /// Returns accumulator * key + word modulo ModulusP64, reduced only partly. FinishLong does the
  /// last subtraction. Only the low 64 bits of key and accumulator are read, each split into 32-bit
  /// halves. Terms weighted by 2^64 (the high-by-high product and the top half of the cross sum)
  /// are multiplied by 59 instead, since 2^64 ≡ 59 modulo ModulusP64.
  /// </summary>
  private UInt128Value PolyStep(UInt128Value accumulator, UInt128Value key, UInt128Value word) {
    uint keyHigh = ((uint) (key.ToUInt64() >> 32));
    uint keyLow = ((uint) key.ToUInt64());
    uint accHigh = ((uint) (accumulator.ToUInt64() >> 32));
    uint accLow = ((uint) accumulator.ToUInt64());
    UInt128Value cross = (UInt128Value.MultiplyWords(keyHigh, accLow).Add(UInt128Value.MultiplyWords(accHigh, keyLow)));
    uint crossLow = ((uint) cross.ToUInt64());
    uint crossHigh = ((uint) (cross.ToUInt64() >> 32));
    UInt128Value shifted;
    UInt128Value result = UInt128Value.MultiplyWords(keyHigh, accHigh).AddWord(crossHigh).MultiplyWord(59).Add(UInt128Value.MultiplyWords(accLow, keyLow));
    shifted = new UInt128Value(((ulong) crossLow) << 32);
    result = result.Add(shifted);
    // If adding the shifted low cross term wrapped past 64 bits, the sum ends up smaller than the
    // addend. The lost 2^64 is worth 59, so 59 is added back. The same check follows the addition
    // of word.
    if (result.CompareTo(shifted) < 0) {
      result = result.AddWord(59u);
    }

    result = result.Add(word);
    if (result.CompareTo(word) < 0) {
      result = result.AddWord(59u);
    }

    return result;
  }

  /// <summary>
  /// For each stream, one conditional subtraction brings the accumulator below ModulusP64. It is
  /// then hashed with that stream's four inner-product keys, reduced to 32 bits and XORed with the
  /// stream's four IpTransform bytes. The last four bytes of the result fill tag bytes 4i to 4i +
  /// 3.
  /// </summary>
  private void FinishLong() {
    for (int i = 0; i < _streams; i = i + 1) {
      if (_state.PolyAccumulator[i].CompareTo(ModulusP64) >= 0) {
        _state.PolyAccumulator[i] = _state.PolyAccumulator[i].Subtract(ModulusP64);
      }

      UInt128Value hashed = IpHash(_state.IpKey, i * 4, _state.PolyAccumulator[i]);
      byte[] output = IpReduce(hashed).Xor(new UInt128Value(_state.IpTransform, 4 * i, 4)).ToBytes();
      Array.Copy(output, output.Length - 4, _tag, 4 * i, 4);
    }

  }

  /// <summary>
  /// Short messages skip the polynomial layer. Each stream's 8-byte NH result, at offset 8i in
  /// nhResult, goes straight into the inner-product hash with keys 4i to 4i + 3 and transform bytes
  /// 4i to 4i + 3. The steps are unrolled per stream and guarded by tag length, mirroring
  /// FinishLong's loop.
  /// </summary>
  private void FinishShort(byte[] nhResult) {
    UInt128Value hashed;
    UInt128Value word = new UInt128Value();
    word.Load(nhResult, 0);
    hashed = IpHash(_state.IpKey, 0, word);
    byte[] output = IpReduce(hashed).Xor(new UInt128Value(_state.IpTransform, 0, 4)).ToBytes();
    Array.Copy(output, output.Length - 4, _tag, 0, 4);
    if (_tagLength >= 8) {
      word.Load(nhResult, 8);
      hashed = IpHash(_state.IpKey, 4, word);
      output = IpReduce(hashed).Xor(new UInt128Value(_state.IpTransform, 4, 4)).ToBytes();
      Array.Copy(output, output.Length - 4, _tag, 4, 4);
    }

    if (_tagLength >= 12) {
      word.Load(nhResult, 16);
      hashed = IpHash(_state.IpKey, 8, word);
      output = IpReduce(hashed).Xor(new UInt128Value(_state.IpTransform, 8, 4)).ToBytes();
      Array.Copy(output, output.Length - 4, _tag, 8, 4);
    }

    if (_tagLength >= 16) {
      word.Load(nhResult, 24);
      hashed = IpHash(_state.IpKey, 12, word);
      output = IpReduce(hashed).Xor(new UInt128Value(_state.IpTransform, 12, 4)).ToBytes();
      Array.Copy(output, output.Length - 4, _tag, 12, 4);
    }

  }

  /// <summary>
  /// Cuts the first eight bytes of the value's byte form into four 2-byte pieces. Each piece is
  /// multiplied by one of keys[offset] to keys[offset + 3], and the products are summed. offset is
  /// four times the stream number.
  /// </summary>
  private UInt128Value IpHash(UInt128Value[] keys, int offset, UInt128Value value) {
    UInt128Value sum = new UInt128Value(((ulong) 0));
    byte[] bytes = value.ToBytes();
    return sum.Add(keys[offset].Multiply(new UInt128Value(bytes, 0, 2))).Add(keys[offset + 1].Multiply(new UInt128Value(bytes, 2, 2))).Add(keys[offset + 2].Multiply(new UInt128Value(bytes, 4, 2))).Add(keys[offset + 3].Multiply(new UInt128Value(bytes, 6, 2)));
  }

  /// <summary>
  /// Reduces modulo ModulusP36: each unit above bit 36 is worth 5, since 2^36 ≡ 5. So value = high
  /// * 2^36 + low becomes high * 5 + low, followed by a single conditional subtraction. The low 32
  /// bits are returned as the stream's tag word before the transform XOR.
  /// </summary>
  private UInt128Value IpReduce(UInt128Value value) {
    UInt128Value reduced = value.ShiftRight(36).MultiplyWord(5).Add(value.And(Mask36));
    if (reduced.CompareTo(ModulusP36) >= 0) {
      reduced = reduced.Subtract(ModulusP36);
    }

    return reduced.And(new UInt128Value(((ulong) 4294967295u)));
  }

  /// <summary>
  /// Hashes one complete 1024-byte chunk straight from the caller's array into fresh per-stream
  /// sums, with the key offset taken from _state.Nh.BytesHashed. It returns streams * 8 bytes in
  /// the same layout as NhFinal. It neither reads nor changes the NH buffer or accumulators.
  /// </summary>
  private byte[] NhFullBlock(byte[] data, int offset) {
    UInt128Value[] sums = new UInt128Value[_streams];
    byte[] initial = StringUtil.CreateBuffer(8192);
    sums[0] = new UInt128Value(initial, 0);
    if (_tagLength >= 8) {
      sums[1] = new UInt128Value(initial, 0);
    }

    if (_tagLength >= 12) {
      sums[2] = new UInt128Value(initial, 0);
    }

    if (_tagLength >= 16) {
      sums[3] = new UInt128Value(initial, 0);
    }

    byte[] result = new byte[_streams * 8];
    switch(_tagLength){
    case 4:
      Nh32(_state.Nh.Key, _state.Nh.BytesHashed, data, offset, sums, 1024);
      break;
    case 8:
      Nh64(_state.Nh.Key, _state.Nh.BytesHashed, data, offset, sums, 1024);
      break;
    case 12:
      Nh96(_state.Nh.Key, _state.Nh.BytesHashed, data, offset, sums, 1024);
      break;
    case 16:
      Nh128(_state.Nh.Key, _state.Nh.BytesHashed, data, offset, sums, 1024);
      break;
    }
    Array.Copy(sums[0].ToBytes(), 0, result, 0, 8);
    if (_tagLength >= 8) {
      Array.Copy(sums[1].ToBytes(), 0, result, 8, 8);
    }

    if (_tagLength >= 12) {
      Array.Copy(sums[2].ToBytes(), 0, result, 16, 8);
    }

    if (_tagLength >= 16) {
      Array.Copy(sums[3].ToBytes(), 0, result, 24, 8);
    }

    return result;
  }

  /// <summary>
  /// Buffers input into 64-byte blocks for NhBlocks. A partly filled buffer is topped up and hashed
  /// first, then whole multiples of 64 are hashed straight from data (count &amp; -64 rounds down).
  /// Up to 64 leftover bytes stay buffered, so a full buffer can wait for the next call or NhFinal.
  /// Example: 10 buffered and count 200 means 54 fill the buffer, 128 are hashed directly and 18
  /// remain. BytesHashed grows with each hash and sets the next key offset.
  /// </summary>
  private void NhUpdate(byte[] data, int offset, int count) {
    int length;
    int buffered = _state.Nh.BufferLength;
    if (buffered + count >= 64) {
      if (buffered > 0) {
        length = 64 - buffered;
        Array.Copy(data, offset, _state.Nh.Buffer, buffered, length);
        NhBlocks(_state.Nh.Buffer, 0, 64);
        count = count - length;
        offset = offset + length;
        _state.Nh.BytesHashed = _state.Nh.BytesHashed + 64;
      }

      if (count > 64) {
        length = count & -64;
        NhBlocks(data, offset, length);
        count = count - length;
        offset = offset + length;
        _state.Nh.BytesHashed = _state.Nh.BytesHashed + length;
      }

      buffered = 0;
    }

    Array.Copy(data, offset, _state.Nh.Buffer, buffered, count);
    _state.Nh.BufferLength = buffered + count;
  }

  /// <summary>
  /// Zero-pads the buffer to a multiple of 32 and hashes it, but counts only the real bytes in
  /// BytesHashed. Example: 10 bytes become 32, and 40 become 64. An empty chunk still hashes one
  /// 32-byte zero block. Each stream's result is its accumulator plus the bit length (8192 for 1024
  /// bytes), written as 8 bytes per stream. The NH state is then cleared for the next chunk.
  /// </summary>
  private byte[] NhFinal() {
    int padded, bitLength;
    byte[] result = new byte[_streams * 8];
    if (_state.Nh.BufferLength != 0) {
      // Adding 31 and clearing the low five bits with & -32 rounds up to the next multiple of 32.
      padded = _state.Nh.BufferLength + 31 & -32;
      for (int i = _state.Nh.BufferLength; i < padded; i = i + 1) {
        _state.Nh.Buffer[i] = 0;
      }

      NhBlocks(_state.Nh.Buffer, 0, padded);
      _state.Nh.BytesHashed = _state.Nh.BytesHashed + _state.Nh.BufferLength;
    }
    else if (_state.Nh.BytesHashed == 0) {
      padded = 32;
      for (int j = 0; j < padded; j = j + 1) {
        _state.Nh.Buffer[j] = 0;
      }

      NhBlocks(_state.Nh.Buffer, 0, padded);
    }

    // The bit length comes from the bytes hashed, so padding zeros are not counted.
    bitLength = _state.Nh.BytesHashed << 3;
    Array.Copy(_state.Nh.Accumulators[0].AddWord(((uint) bitLength)).ToBytes(), 0, result, 0, 8);
    if (_tagLength >= 8) {
      Array.Copy(_state.Nh.Accumulators[1].AddWord(((uint) bitLength)).ToBytes(), 0, result, 8, 8);
    }

    if (_tagLength >= 12) {
      Array.Copy(_state.Nh.Accumulators[2].AddWord(((uint) bitLength)).ToBytes(), 0, result, 16, 8);
    }

    if (_tagLength >= 16) {
      Array.Copy(_state.Nh.Accumulators[3].AddWord(((uint) bitLength)).ToBytes(), 0, result, 24, 8);
    }

    ResetNh();
    return result;
  }

  /// <summary>
  /// Only active streams' accumulators are cleared. BytesHashed doubles as the NH key offset, so
  /// resetting it restarts the key at byte 0 for each chunk.
  /// </summary>
  private void ResetNh() {
    _state.Nh.BytesHashed = 0;
    _state.Nh.BufferLength = 0;
    _state.Nh.Accumulators[0].Clear();
    if (_tagLength >= 8) {
      _state.Nh.Accumulators[1].Clear();
    }

    if (_tagLength >= 12) {
      _state.Nh.Accumulators[2].Clear();
    }

    if (_tagLength >= 16) {
      _state.Nh.Accumulators[3].Clear();
    }

  }

  /// <summary>
  /// Picks the NH kernel for the stream count. Each kernel starts the key at BytesHashed, so the
  /// key position follows the byte position within the chunk.
  /// </summary>
  private void NhBlocks(byte[] data, int offset, int length) {
    switch(_tagLength){
    case 4:
      Nh32(_state.Nh.Key, _state.Nh.BytesHashed, data, offset, _state.Nh.Accumulators, length);
      break;
    case 8:
      Nh64(_state.Nh.Key, _state.Nh.BytesHashed, data, offset, _state.Nh.Accumulators, length);
      break;
    case 12:
      Nh96(_state.Nh.Key, _state.Nh.BytesHashed, data, offset, _state.Nh.Accumulators, length);
      break;
    case 16:
      Nh128(_state.Nh.Key, _state.Nh.BytesHashed, data, offset, _state.Nh.Accumulators, length);
      break;
    }
  }

  /// <summary>
  /// One-stream NH kernel. In each 32-byte step, message words are read little-endian and key words
  /// big-endian, and word i is paired with word i + 4. The products of the paired sums are added to
  /// the accumulator. The do-while runs at least once, so a length under 32 still hashes one step,
  /// and any remainder past a multiple of 32 is not read.
  /// </summary>
  private void Nh32(byte[] key, int keyOffset, byte[] data, int dataOffset, UInt128Value[] sums, int length) {
    UInt128Value sum = sums[0];
    int iterations = length / 32;
    uint m0, m1, m2, m3, m4, m5, m6, m7, k0, k1, k2, k3, k4, k5, k6, k7;
    int remaining;
    do {
      m0 = ReadUInt32LittleEndian(data, dataOffset);
      m1 = ReadUInt32LittleEndian(data, dataOffset + 4);
      m2 = ReadUInt32LittleEndian(data, dataOffset + 8);
      m3 = ReadUInt32LittleEndian(data, dataOffset + 12);
      m4 = ReadUInt32LittleEndian(data, dataOffset + 16);
      m5 = ReadUInt32LittleEndian(data, dataOffset + 20);
      m6 = ReadUInt32LittleEndian(data, dataOffset + 24);
      m7 = ReadUInt32LittleEndian(data, dataOffset + 28);
      k0 = ReadUInt32BigEndian(key, keyOffset);
      k1 = ReadUInt32BigEndian(key, keyOffset + 4);
      k2 = ReadUInt32BigEndian(key, keyOffset + 8);
      k3 = ReadUInt32BigEndian(key, keyOffset + 12);
      k4 = ReadUInt32BigEndian(key, keyOffset + 16);
      k5 = ReadUInt32BigEndian(key, keyOffset + 20);
      k6 = ReadUInt32BigEndian(key, keyOffset + 24);
      k7 = ReadUInt32BigEndian(key, keyOffset + 28);
      // The uint additions such as k0 + m0 wrap modulo 2^32. Only the 64-bit products go into the
      // wider sum.
      sum = sum.Add(UInt128Value.MultiplyWords(k0 + m0, k4 + m4));
      sum = sum.Add(UInt128Value.MultiplyWords(k1 + m1, k5 + m5));
      sum = sum.Add(UInt128Value.MultiplyWords(k2 + m2, k6 + m6));
      sum = sum.Add(UInt128Value.MultiplyWords(k3 + m3, k7 + m7));
      dataOffset = dataOffset + 32;
      keyOffset = keyOffset + 32;
      remaining = iterations - 1;
      iterations = remaining;
    }
    while (remaining != 0);
    sums[0] = sum;
  }

  /// <summary>
  /// Two-stream kernel: stream 1 uses the same pairing with the key shifted by four words, 16
  /// bytes. k0 to k3 are read once before the loop; k4 to k11 are loaded in every step.
  /// </summary>
  private void Nh64(byte[] key, int keyOffset, byte[] data, int dataOffset, UInt128Value[] sums, int length) {
    UInt128Value sum0 = sums[0];
    UInt128Value sum1 = sums[1];
    int iterations = length / 32;
    uint m0, m1, m2, m3, m4, m5, m6, m7;
    uint k0 = ReadUInt32BigEndian(key, keyOffset);
    uint k1 = ReadUInt32BigEndian(key, keyOffset + 4);
    uint k2 = ReadUInt32BigEndian(key, keyOffset + 8);
    uint k3 = ReadUInt32BigEndian(key, keyOffset + 12);
    uint k4, k5, k6, k7, k8, k9, k10, k11;
    int remaining;
    do {
      m0 = ReadUInt32LittleEndian(data, dataOffset);
      m1 = ReadUInt32LittleEndian(data, dataOffset + 4);
      m2 = ReadUInt32LittleEndian(data, dataOffset + 8);
      m3 = ReadUInt32LittleEndian(data, dataOffset + 12);
      m4 = ReadUInt32LittleEndian(data, dataOffset + 16);
      m5 = ReadUInt32LittleEndian(data, dataOffset + 20);
      m6 = ReadUInt32LittleEndian(data, dataOffset + 24);
      m7 = ReadUInt32LittleEndian(data, dataOffset + 28);
      k4 = ReadUInt32BigEndian(key, keyOffset + 16);
      k5 = ReadUInt32BigEndian(key, keyOffset + 20);
      k6 = ReadUInt32BigEndian(key, keyOffset + 24);
      k7 = ReadUInt32BigEndian(key, keyOffset + 28);
      k8 = ReadUInt32BigEndian(key, keyOffset + 32);
      k9 = ReadUInt32BigEndian(key, keyOffset + 36);
      k10 = ReadUInt32BigEndian(key, keyOffset + 40);
      k11 = ReadUInt32BigEndian(key, keyOffset + 44);
      sum0 = sum0.Add(UInt128Value.MultiplyWords(k0 + m0, k4 + m4));
      sum1 = sum1.Add(UInt128Value.MultiplyWords(k4 + m0, k8 + m4));
      sum0 = sum0.Add(UInt128Value.MultiplyWords(k1 + m1, k5 + m5));
      sum1 = sum1.Add(UInt128Value.MultiplyWords(k5 + m1, k9 + m5));
      sum0 = sum0.Add(UInt128Value.MultiplyWords(k2 + m2, k6 + m6));
      sum1 = sum1.Add(UInt128Value.MultiplyWords(k6 + m2, k10 + m6));
      sum0 = sum0.Add(UInt128Value.MultiplyWords(k3 + m3, k7 + m7));
      sum1 = sum1.Add(UInt128Value.MultiplyWords(k7 + m3, k11 + m7));
      // After the 32-byte advance the old k8 to k11 sit at the new offsets 0 to 12, so they become
      // the next k0 to k3 without being reread.
      k0 = k8;
      k1 = k9;
      k2 = k10;
      k3 = k11;
      dataOffset = dataOffset + 32;
      keyOffset = keyOffset + 32;
      remaining = iterations - 1;
      iterations = remaining;
    }
    while (remaining != 0);
    sums[0] = sum0;
    sums[1] = sum1;
  }

  /// <summary>
  /// Three-stream kernel on the same scheme, with a third 16-byte key shift. Eight key words carry
  /// over each step and eight new ones, k8 to k15, are read.
  /// </summary>
  private void Nh96(byte[] key, int keyOffset, byte[] data, int dataOffset, UInt128Value[] sums, int length) {
    UInt128Value sum0 = sums[0];
    UInt128Value sum1 = sums[1];
    UInt128Value sum2 = sums[2];
    int iterations = length / 32;
    uint m0, m1, m2, m3, m4, m5, m6, m7;
    uint k0 = ReadUInt32BigEndian(key, keyOffset);
    uint k1 = ReadUInt32BigEndian(key, keyOffset + 4);
    uint k2 = ReadUInt32BigEndian(key, keyOffset + 8);
    uint k3 = ReadUInt32BigEndian(key, keyOffset + 12);
    uint k4 = ReadUInt32BigEndian(key, keyOffset + 16);
    uint k5 = ReadUInt32BigEndian(key, keyOffset + 20);
    uint k6 = ReadUInt32BigEndian(key, keyOffset + 24);
    uint k7 = ReadUInt32BigEndian(key, keyOffset + 28);
    uint k8, k9, k10, k11, k12, k13, k14, k15;
    int remaining;
    do {
      m0 = ReadUInt32LittleEndian(data, dataOffset);
      m1 = ReadUInt32LittleEndian(data, dataOffset + 4);
      m2 = ReadUInt32LittleEndian(data, dataOffset + 8);
      m3 = ReadUInt32LittleEndian(data, dataOffset + 12);
      m4 = ReadUInt32LittleEndian(data, dataOffset + 16);
      m5 = ReadUInt32LittleEndian(data, dataOffset + 20);
      m6 = ReadUInt32LittleEndian(data, dataOffset + 24);
      m7 = ReadUInt32LittleEndian(data, dataOffset + 28);
      k8 = ReadUInt32BigEndian(key, keyOffset + 32);
      k9 = ReadUInt32BigEndian(key, keyOffset + 36);
      k10 = ReadUInt32BigEndian(key, keyOffset + 40);
      k11 = ReadUInt32BigEndian(key, keyOffset + 44);
      k12 = ReadUInt32BigEndian(key, keyOffset + 48);
      k13 = ReadUInt32BigEndian(key, keyOffset + 52);
      k14 = ReadUInt32BigEndian(key, keyOffset + 56);
      k15 = ReadUInt32BigEndian(key, keyOffset + 60);
      sum0 = sum0.Add(UInt128Value.MultiplyWords(k0 + m0, k4 + m4));
      sum1 = sum1.Add(UInt128Value.MultiplyWords(k4 + m0, k8 + m4));
      sum2 = sum2.Add(UInt128Value.MultiplyWords(k8 + m0, k12 + m4));
      sum0 = sum0.Add(UInt128Value.MultiplyWords(k1 + m1, k5 + m5));
      sum1 = sum1.Add(UInt128Value.MultiplyWords(k5 + m1, k9 + m5));
      sum2 = sum2.Add(UInt128Value.MultiplyWords(k9 + m1, k13 + m5));
      sum0 = sum0.Add(UInt128Value.MultiplyWords(k2 + m2, k6 + m6));
      sum1 = sum1.Add(UInt128Value.MultiplyWords(k6 + m2, k10 + m6));
      sum2 = sum2.Add(UInt128Value.MultiplyWords(k10 + m2, k14 + m6));
      sum0 = sum0.Add(UInt128Value.MultiplyWords(k3 + m3, k7 + m7));
      sum1 = sum1.Add(UInt128Value.MultiplyWords(k7 + m3, k11 + m7));
      sum2 = sum2.Add(UInt128Value.MultiplyWords(k11 + m3, k15 + m7));
      k0 = k8;
      k1 = k9;
      k2 = k10;
      k3 = k11;
      k4 = k12;
      k5 = k13;
      k6 = k14;
      k7 = k15;
      dataOffset = dataOffset + 32;
      keyOffset = keyOffset + 32;
      remaining = iterations - 1;
      iterations = remaining;
    }
    while (remaining != 0);
    sums[0] = sum0;
    sums[1] = sum1;
    sums[2] = sum2;
  }

  /// <summary>
  /// Four-stream kernel. Stream 3 reaches k19, 80 bytes past the step's key offset, so the last
  /// step of a chunk (offset 992) ends at byte 1072, the NH key length derived in Initialize.
  /// </summary>
  private void Nh128(byte[] key, int keyOffset, byte[] data, int dataOffset, UInt128Value[] sums, int length) {
    UInt128Value sum0 = sums[0];
    UInt128Value sum1 = sums[1];
    UInt128Value sum2 = sums[2];
    UInt128Value sum3 = sums[3];
    int iterations = length / 32;
    uint m0, m1, m2, m3, m4, m5, m6, m7;
    uint k0 = ReadUInt32BigEndian(key, keyOffset);
    uint k1 = ReadUInt32BigEndian(key, keyOffset + 4);
    uint k2 = ReadUInt32BigEndian(key, keyOffset + 8);
    uint k3 = ReadUInt32BigEndian(key, keyOffset + 12);
    uint k4 = ReadUInt32BigEndian(key, keyOffset + 16);
    uint k5 = ReadUInt32BigEndian(key, keyOffset + 20);
    uint k6 = ReadUInt32BigEndian(key, keyOffset + 24);
    uint k7 = ReadUInt32BigEndian(key, keyOffset + 28);
    uint k8, k9, k10, k11, k12, k13, k14, k15, k16, k17, k18, k19;
    int remaining;
    do {
      m0 = ReadUInt32LittleEndian(data, dataOffset);
      m1 = ReadUInt32LittleEndian(data, dataOffset + 4);
      m2 = ReadUInt32LittleEndian(data, dataOffset + 8);
      m3 = ReadUInt32LittleEndian(data, dataOffset + 12);
      m4 = ReadUInt32LittleEndian(data, dataOffset + 16);
      m5 = ReadUInt32LittleEndian(data, dataOffset + 20);
      m6 = ReadUInt32LittleEndian(data, dataOffset + 24);
      m7 = ReadUInt32LittleEndian(data, dataOffset + 28);
      k8 = ReadUInt32BigEndian(key, keyOffset + 32);
      k9 = ReadUInt32BigEndian(key, keyOffset + 36);
      k10 = ReadUInt32BigEndian(key, keyOffset + 40);
      k11 = ReadUInt32BigEndian(key, keyOffset + 44);
      k12 = ReadUInt32BigEndian(key, keyOffset + 48);
      k13 = ReadUInt32BigEndian(key, keyOffset + 52);
      k14 = ReadUInt32BigEndian(key, keyOffset + 56);
      k15 = ReadUInt32BigEndian(key, keyOffset + 60);
      k16 = ReadUInt32BigEndian(key, keyOffset + 64);
      k17 = ReadUInt32BigEndian(key, keyOffset + 68);
      k18 = ReadUInt32BigEndian(key, keyOffset + 72);
      k19 = ReadUInt32BigEndian(key, keyOffset + 76);
      sum0 = sum0.Add(UInt128Value.MultiplyWords(k0 + m0, k4 + m4));
      sum1 = sum1.Add(UInt128Value.MultiplyWords(k4 + m0, k8 + m4));
      sum2 = sum2.Add(UInt128Value.MultiplyWords(k8 + m0, k12 + m4));
      sum3 = sum3.Add(UInt128Value.MultiplyWords(k12 + m0, k16 + m4));
      sum0 = sum0.Add(UInt128Value.MultiplyWords(k1 + m1, k5 + m5));
      sum1 = sum1.Add(UInt128Value.MultiplyWords(k5 + m1, k9 + m5));
      sum2 = sum2.Add(UInt128Value.MultiplyWords(k9 + m1, k13 + m5));
      sum3 = sum3.Add(UInt128Value.MultiplyWords(k13 + m1, k17 + m5));
      sum0 = sum0.Add(UInt128Value.MultiplyWords(k2 + m2, k6 + m6));
      sum1 = sum1.Add(UInt128Value.MultiplyWords(k6 + m2, k10 + m6));
      sum2 = sum2.Add(UInt128Value.MultiplyWords(k10 + m2, k14 + m6));
      sum3 = sum3.Add(UInt128Value.MultiplyWords(k14 + m2, k18 + m6));
      sum0 = sum0.Add(UInt128Value.MultiplyWords(k3 + m3, k7 + m7));
      sum1 = sum1.Add(UInt128Value.MultiplyWords(k7 + m3, k11 + m7));
      sum2 = sum2.Add(UInt128Value.MultiplyWords(k11 + m3, k15 + m7));
      sum3 = sum3.Add(UInt128Value.MultiplyWords(k15 + m3, k19 + m7));
      k0 = k8;
      k1 = k9;
      k2 = k10;
      k3 = k11;
      k4 = k12;
      k5 = k13;
      k6 = k14;
      k7 = k15;
      dataOffset = dataOffset + 32;
      keyOffset = keyOffset + 32;
      remaining = iterations - 1;
      iterations = remaining;
    }
    while (remaining != 0);
    sums[0] = sum0;
    sums[1] = sum1;
    sums[2] = sum2;
    sums[3] = sum3;
  }

  /// <summary>
  /// Reads four bytes as a big-endian 32-bit value. Each mask keeps exactly one byte lane.
  /// </summary>
  private static uint ReadUInt32BigEndian(byte[] data, int offset) {
    return ((uint) data[offset] << 24 & 4278190080u) | ((uint) data[offset + 1] << 16 & 16711680u) | ((uint) data[offset + 2] << 8 & 65280u) | (data[offset + 3] & 255u);
  }

  /// <summary>
  /// Little-endian counterpart: data[offset] is the low byte.
  /// </summary>
  private static uint ReadUInt32LittleEndian(byte[] data, int offset) {
    return ((uint) data[offset + 3] << 24 & 4278190080u) | ((uint) data[offset + 2] << 16 & 16711680u) | ((uint) data[offset + 1] << 8 & 65280u) | (data[offset] & 255u);
  }

  /// <summary>
  /// Counter-mode expansion under _keyEncryptor. The 16-byte input block holds index in byte 7 and
  /// a counter starting at 1 in byte 15, and each encryption adds 16 bytes of output. A final
  /// partial block is cut to what is still needed. Example: length 24 uses counter 1 for bytes 0 to
  /// 15 and counter 2 for bytes 16 to 23. Distinct indexes keep the subkeys of different roles on
  /// different input blocks.
  /// </summary>
  private byte[] DeriveKey(int index, int length) {
    ByteBuffer output = new ByteBuffer();
    int counter = 1;
    byte[] input = new byte[KeyBytes];
    byte[] block = new byte[KeyBytes];
    input[7] = Convert.ToByte(index);
    input[15] = Convert.ToByte(counter);
    while (length >= KeyBytes) {
      try {
        _keyEncryptor.TransformBlock(input, 0, KeyBytes, block, 0);
      }
      catch (System.Exception ex) {
        throw new System.Security.Cryptography.CryptographicException(ex.Message);
      }
      output.AppendRange(block, 0, KeyBytes);
      // The counter increases before the next block, and a final partial block uses the already
      // increased value.
      input[15] = Convert.ToByte(counter = counter + 1);
      length = length - KeyBytes;
    }

    if (length > 0) {
      try {
        _keyEncryptor.TransformBlock(input, 0, KeyBytes, block, 0);
      }
      catch (System.Exception ex) {
        throw new System.Security.Cryptography.CryptographicException(ex.Message);
      }
      output.AppendRange(block, 0, length);
    }

    return output.ToArray();
  }
  #endregion
  #region Special objects
  /// <summary>
  /// ModulusP36 is 2^36 − 5. IpReduce and the inner-product keys use it.
  /// </summary>
  public static UInt128Value ModulusP36 = new UInt128Value(((ulong) 68719476731L));
  /// <summary>
  /// ModulusP64 is 2^64 − 59; the constant 59 in PolyStep and PolyUpdate follows from it.
  /// </summary>
  public static UInt128Value ModulusP64 = new UInt128Value(((ulong) 18446744073709551557L));
  /// <summary>
  /// Keeps the low 36 bits in IpReduce.
  /// </summary>
  public static UInt128Value Mask36 = new UInt128Value(((ulong) 68719476735L));
  /// <summary>
  /// Applied to each polynomial key in Initialize.
  /// </summary>
  public static UInt128Value Mask57 = new UInt128Value(((ulong) 144115183814443007L));
  #endregion
}

/////////////////////////////////////////////////////////////////////
// Class Cipher64Algorithm
/////////////////////////////////////////////////////////////////////

internal class Cipher64Algorithm : BlockCipherBase {
  #region Constants
  public const int DefaultWidth = 0;
  public const int DefaultRounds = 1;
  #endregion
  #region Private fields
  /// <summary>
  /// Width value passed to each transform. It starts at 64 and can be changed with SetWidthBits
  /// before transforms are created.
  /// </summary>
  private int _widthBits;
  /// <summary>
  /// Round value passed to each transform. It stays 0 unless SetRoundBits is called.
  /// </summary>
  private int _roundBits;
  #endregion
  #region Constructors
  /// <summary>
  /// Allows only 128-bit keys and 64-bit blocks, and defaults to CBC mode with no padding.
  /// </summary>
  public Cipher64Algorithm() {
    LegalKeySizesValue = new System.Security.Cryptography.KeySizes[] {
        new System.Security.Cryptography.KeySizes(128, 128, 0)
      };
    LegalBlockSizesValue = new System.Security.Cryptography.KeySizes[] {
        new System.Security.Cryptography.KeySizes(64, 64, 0)
      };
    _widthBits = 64;
    BlockSizeValue = 64;
    FeedbackSizeValue = 64;
    KeySizeValue = 128;
    ModeValue = System.Security.Cryptography.CipherMode.CBC;
    PaddingValue = System.Security.Cryptography.PaddingMode.None;
  }
  #endregion
  #region Overriden methods
  public override void GenerateKey() {
    // Key length comes from KeySizeValue, 16 bytes by default, and SecureRandomSource supplies the
    // bytes.
    SetKey(SecureRandomSource.GenerateRandomBytes(KeySizeValue / 8));
  }

  public override void GenerateRandomIV() {
    // The IV length comes from BlockSizeValue, so it is 8 bytes.
    SetIV(SecureRandomSource.GenerateRandomBytes(BlockSizeValue / 8));
  }

  /// <summary>
  /// Reaches only transforms created after the call, since the value is handed to each transform
  /// when it is made.
  /// </summary>
  public void SetWidthBits(int bits) {
    _widthBits = bits;
  }

  public void SetRoundBits(int bits) {
    _roundBits = bits;
  }
  #endregion

  #region BlockCipherBase implementation
  /// <summary>
  /// Both factories pass the current mode, padding, width, rounds and feedback size. Later changes
  /// to the algorithm do not reach transforms already created.
  /// </summary>
  public override System.Security.Cryptography.ICryptoTransform CreateDecryptorCore(byte[] key, byte[] iv) {
    return new Cipher64Decryptor(key, iv, ModeValue, PaddingValue, _widthBits, _roundBits, FeedbackSizeValue);
  }

  public override System.Security.Cryptography.ICryptoTransform CreateEncryptorCore(byte[] key, byte[] iv) {
    return new Cipher64Encryptor(key, iv, ModeValue, PaddingValue, _widthBits, _roundBits, FeedbackSizeValue);
  }
  #endregion
}

/////////////////////////////////////////////////////////////////////
// Class Cipher64Encryptor
/////////////////////////////////////////////////////////////////////

internal class Cipher64Encryptor : CngBlockEncryptorBase {
  #region Private fields
  /// <summary>
  /// Round value received from Cipher64Algorithm.
  /// </summary>
  private int _roundBits;
  /// <summary>
  /// Four 32-bit key words, filled by Cipher64Engine.LoadKey from the key bytes.
  /// </summary>
  private uint[] _keyWords = new uint[4];
  /// <summary>
  /// 32 is only an initializer; the constructor always replaces it.
  /// </summary>
  private int _widthBits = 32;
  #endregion

  #region CngBlockEncryptorBase implementation
  protected override void EncryptCurrentBlock() {
    // Hands the base class's current Block to Cipher64Engine together with the stored key words,
    // width and rounds.
    Cipher64Engine.EncryptBlock(Block, _keyWords, _widthBits, _roundBits);
  }
  #endregion
  #region Constructors
  internal Cipher64Encryptor(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, int widthBits, int roundBits, int feedbackSize) 
              : base(iv, 8, 8, mode, padding, feedbackSize) {
    // Key words are loaded once here and reused for every block. Both byte-swap flags of the base
    // are also set here.
    Cipher64Engine.LoadKey(key, _keyWords);
    _widthBits = widthBits;
    _roundBits = roundBits;
    SwapInputBytes = true;
    SwapOutputBytes = true;
  }
  #endregion
}

/////////////////////////////////////////////////////////////////////
// Class Cipher64Decryptor
/////////////////////////////////////////////////////////////////////

internal class Cipher64Decryptor : CngBlockDecryptorBase {
  #region Private fields
  private int _roundBits;
  private uint[] _keyWords = new uint[4];
  private int _widthBits = 32;
  #endregion

  #region CngBlockDecryptorBase implementation
  protected override void DecryptCurrentBlock() {
    // CFB and OFB use only the forward cipher in both directions, so decryption in those modes
    // still calls EncryptBlock. Other modes use DecryptBlock.
    if (CipherModeValue == System.Security.Cryptography.CipherMode.CFB || CipherModeValue == System.Security.Cryptography.CipherMode.OFB) {
      Cipher64Engine.EncryptBlock(Block, _keyWords, _widthBits, _roundBits);
    }
    else {
      Cipher64Engine.DecryptBlock(Block, _keyWords, _widthBits, _roundBits);
    }
  }
  #endregion
  #region Constructors
  internal Cipher64Decryptor(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, int widthBits, int roundBits, int feedbackSize) 
              : base(iv, 8, 8, mode, padding, feedbackSize) {
    // Same setup as Cipher64Encryptor, so both directions work with identical key words and
    // parameters.
    Cipher64Engine.LoadKey(key, _keyWords);
    _widthBits = widthBits;
    _roundBits = roundBits;
    SwapInputBytes = true;
    SwapOutputBytes = true;
  }
  #endregion
}

}
