namespace CertificateTools {
  // The pcapng reader's state between chunks of the file (absent; written from PcapLiveDevice.ParsePcapNg, as the
  // older generation's PcapNgState): the section header seen, the current block's type and padded total length, the
  // option bytes still to skip, the bytes of the block already taken, the parse step (1 = section header), the
  // interface's snap length, and the unparsed bytes, read little-endian until the section header says otherwise.
  internal class PcapNgParseState {
    public bool _UuH = false;
    public int _sZc = 0;
    public int _M7f = 0;
    public int _60b = 0;
    public int _RDd = 0;
    public int _Lec = 1;
    public int _SDg = 0;
    public FrameBuffer _ayF = new ByteWriter();
  }
}
