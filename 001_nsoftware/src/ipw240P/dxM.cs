/*
 * Compresses data into a header-prefixed stream. The first X call writes a two-byte header. Each
 * input block then updates a running checksum and is fed to the deflater in slices of at most 1000
 * bytes. Output is drained through one shared 4096-byte buffer into a new dxo per call. P and q
 * flush what the deflater holds without ending the stream. F and n end it: they flush, call the
 * deflater's P, drain until k reports true and append the checksum bytes. The async and sync paths
 * share the same buffer, deflater and checksum state.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Net.Sockets;
namespace ipw240P {
internal sealed class dxM { private byte[] buffer = null; private dky deflater = null; private bool headerWritten = false; private dyT checksum = new dyT();
 public dxM() { this.buffer = new byte[4096]; this.deflater = new dWT(); }  private int ReadOutput(dxo output) {
  // Returns the drained byte count. A 0 tells callers the deflater had nothing ready.
  int read = this.deflater.yK(this.buffer, 0, this.buffer.Length);
  if (read > 0) {
  output.Y(this.buffer, 0, read); } return read; } private static byte[] ZlibHeader = {0x78, unchecked((byte) 0x9C)};  private void WriteHeader(dxo output) { output.Y(ZlibHeader, 0, 2); } async System.Threading.Tasks.Task<int> ReadOutputAsync(dxo output) { int read = await this.deflater.yL(this.buffer, 0, this.buffer.Length); if (read > 0) {
  output.Y(this.buffer, 0, read); } return read; } private void WriteChecksum(dxo output) { byte[] sum = checksum.pQ();
  output.Y(sum, 0, sum.Length); } public async System.Threading.Tasks.Task<byte[]> e(byte[] data) { byte[] result = await this.X(data, 0, data.Length); return result; }  public async System.Threading.Tasks.Task<byte[]> F() { dxo output = new dxo();
  // The header is written here only when no X call came first, so an output with no data still
  // starts with it.
  if (!headerWritten) { WriteHeader(output); }  output.e(await this.P());
  this.deflater.P();
  while (!this.deflater.k()) { await this.ReadOutputAsync(output); }  WriteChecksum(output); return output.Dj();
  } public async System.Threading.Tasks.Task<byte[]> X(byte[] data, int offset, int count) {
  dxo output = new dxo();
  // The checksum covers the whole raw input before it is split. For 2500 bytes, the loop below
  // feeds slices of 1000, 1000 and 500, draining after each until the deflater's X returns true.
  if (!headerWritten) { WriteHeader(output); headerWritten = true; }  checksum.jv(data, offset, count);
  while (count > 0) { int chunk = (count < 1000 ? count : 1000); this.deflater.Y (data, offset, chunk);  while (!this.deflater.X()) { int read = await this.ReadOutputAsync(output);
   // A zero-byte read while the deflater still reports pending output means no progress, so the
   // method throws instead of spinning.
   if (!(read > 0)) { if (!this.deflater.X()) { throw new System.IO.IOException("Failed to deflate input."); }  }  }  offset += chunk;
   count -= chunk;
   }
  return output.Dj();
   }
  public byte[] n() { dxo output = new dxo(); if (!headerWritten) { WriteHeader(output); }  output.e(q()); this.deflater.P(); while (!this.deflater.k()) { this.ReadOutput(output); }  WriteChecksum(output); return output.Dj(); } public async System.Threading.Tasks.Task<byte[]> P() {
  dxo output = new dxo();
  this.deflater.n();
  while (!this.deflater.q()) {
  int read = await this.ReadOutputAsync(output);
  if (!(read > 0)) { if (!this.deflater.q()) {
   // After the drain loop reports done, the deflater's X hands over what is left, up to one
   // buffer's worth.
   throw new dxQ(199, "Unable to deflate all input."); }  }  }  int remaining = this.deflater.X(this.buffer, 0, this.buffer.Length);
  output.Y(this.buffer, 0, remaining);
  return output.Dj(); } public byte[] q() { dxo output = new dxo();
  this.deflater.n();
  while (!this.deflater.q()) {
  if (!(this.ReadOutput(output) > 0)) {
  if (!this.deflater.q()) {
   throw new dxQ(199, "Unable to deflate all input."); }
  } }  int remaining = this.deflater.X(this.buffer, 0, this.buffer.Length);
  output.Y(this.buffer, 0, remaining);
  return output.Dj(); }
 } }
