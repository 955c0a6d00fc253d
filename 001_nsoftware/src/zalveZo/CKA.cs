/*
 * Builds and parses pW records: four leading fields written as zero and read and discarded on
 * parse, then byte strings with a one-byte length prefix.
 */
namespace zalveZo {
internal sealed class CKA : pW {

 public CKA() {
  qW(0);
  qW(0);
  qW(0);
  qW(0);
 }

 public CKA(byte[] data) : base(data)  {
  M();
  M();
  M();
  M();
 }

 public override int SC() {
  return t - 16;
 }

 public bool y() {
  return base.X < t;
 }

 public override void Sx(byte[] data) {
  // Only the low 8 bits of the length go out ahead of the data, the count SA reads back.
  qb(data.Length & 255);
  R(data, 0, data.Length);
 }

 public override byte[] SA() {
  return qD(Q() & 255);
 }

 public void X(int type, byte[] value) {
  qP(type);
  qP(value.Length);
  R(value, 0, value.Length);
 }

 public void s(int count) {
  qo(count);
  base.X = base.X + count;
 }

}
// class
} // ns
