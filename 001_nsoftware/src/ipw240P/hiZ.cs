using System;
using System.Threading.Tasks;

namespace ipw240p {
  internal sealed class hiZ {
    internal byte[] l = new byte[0x10000];
    internal int pwy = 0;
    internal int C = 0;

    public void c() {
      int consumed = pwy >> 3;
      C -= consumed;
      Array.Copy(l, consumed, l, 0, C);
      pwy &= 7;
    }

    public bool I(int bits) {
      int limit = (C - (C % bits)) << 3;
      return (pwy >= limit);
    }

    public int D(hap stream) {
      c();
      int read = stream.i(l, C, (l.Length - C) - 1);
      if (read > 0) {
        C += read;
      }
      return read;
    }

    public async Task<int> A(hap stream) {
      int result;
      c();
      int read = await stream.l(l, C, (l.Length - C) - 1);
      if (read > 0) {
        C += read;
        result = read;
      } else {
        result = read;
      }
      return result;
    }

    public int p() {
      int remaining = C - (pwy >> 3);
      return ((remaining << 3) - (pwy & 7));
    }

    public int M(int bits) {
      int offset = pwy >> 3;
      // Three bytes from the current byte cover a 16-bit code at any bit offset from 0 to 7. The
      // offset is shifted off and the result masked to bits.
      int code = (int) ((((((l[offset] & 0xff) | ((l[offset + 1] & 0xff) << 8)) | ((l[offset + 2] & 0xff) << 0x10))) >> (pwy & 7)) & ~((long) (-1 << bits)));
      pwy += bits;
      return code;
    }

    public void E(int bits) {
      int block = bits << 3;
      int last = pwy - 1;
      // Rounds pwy up to a multiple of bits*8. With 9 bits the block is 72, so 100 becomes 144,
      // and 0 stays 0.
      pwy = (last + block) - ((last + block) % block);
    }
  }
}
