/*
 * Subclass of TB whose default constructor calls hC(0) four times and whose parsing constructor
 * calls z() four times, keeping both layouts aligned. yS writes data after its length masked to
 * one byte, and yr reads that many bytes back.
 */
namespace ipw240P {
  internal sealed class dVQ : TB {
    public dVQ() {
      hC(0);
      hC(0);
      hC(0);
      hC(0);
    }

    public dVQ(byte[] aData) : base(aData) {
      this.z();
      this.z();
      this.z();
      this.z();
    }

    public override int yH() {
      return epd - 16;
    }

    public bool k() {
      return S < epd;
    }

    public override void yS(byte[] aData) {
      t(aData.Length & 0xFF);
      h(aData, 0, aData.Length);
    }

    public override byte[] yr() {
      return hR(base.k() & 0xFF);
    }

    public void s(int aType, byte[] aData) {
      q(aType);
      q(aData.Length);
      h(aData, 0, aData.Length);
    }

    public void k(int aCount) {
      hJ(aCount);
      S += aCount;
    }

  }
}
