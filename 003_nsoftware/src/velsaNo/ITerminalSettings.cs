/*
 * Declares nine argument-less methods returning int, string, bool or byte array, and nine void
 * methods that each take one value of those types.
 */
namespace velsaNo {
  public interface ITerminalSettings {
    int kT();
    void xm(int value);
    int kH();
    void xN(int value);
    int kd();
    void xT(int value);
    int kS();
    void xH(int value);
    string kp();
    void xd(string value);
    string kW();
    void xS(string value);
    string kQ();
    void xp(string value);
    bool kl();
    void xW(bool value);
    byte[] kF();
    void xQ(byte[] value);
  }
}
