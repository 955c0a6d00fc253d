/*
 * Declares three members: one takes a buffer slice, one returns bytes and one returns a long.
 */
namespace norviNor {
  internal interface Vwr {
    void Be(byte[] buffer,int pos,int length);
    byte[] uT();
    long uJ();
  }
}
