/*
 * Compresses bytes through kxh and writes the result to r, with a synchronous and an async version
 * of each step. Input is fed to kxh in slices of at most 1000 bytes, and each slice is drained
 * into one shared 4096-byte buffer until kxh.i() reports true. When u is set, output bytes are
 * XORed with u.m() before writing. The b, i and N helpers write little-endian integers straight to
 * r.
 */
using System;
using System.IO;
using System.Threading.Tasks;
namespace norviNor {
internal class Xsh {
protected internal Xlk u = null;
/// <summary>
/// Reused by every drain, so overlapping calls on one instance overwrite each other's output.
/// </summary>
private byte[] buffer = null;
protected internal Xsb kxh = null;
protected internal XaV r = null;
public Xsh(XaV output,Xsb compressor) {
r = output;
buffer = new byte[4096];
kxh = compressor;
}
public Xsh(XaV output)	:this(output,new Xwe()){
}
public XaV R() {
return r;
}
public void x(int level) {
// Only an Xwe compressor receives the level; for other Xsb types this method does nothing.
if (kxh is Xwe) {
((Xwe)kxh).g(level);
}
}
private int DeflateChunk() {
int count = kxh.fK(buffer, 0, buffer.Length);
P(buffer, count);
return count;
}
private async Task<int> DeflateChunkAsync() {
int count = await kxh.fq(buffer, 0, buffer.Length);
int result = count;
await h(buffer, result);
return result;
}
public void P(byte[] data, int count) {
if (u != null) {
for (int index = 0; index < count; index++) {
byte value = (byte)(data[index] ^ u.m());
// u.i gets the byte before masking.
u.i(data[index]);
data[index] = value;
}
}
if (count > 0) {
r.fz(data, 0, count);
}
}
public async Task h(byte[] data, int count) {
if (u != null) {
for (int index = 0; index < count; index++) {
byte value = (byte)(data[index] ^ u.m());
u.i(data[index]);
data[index] = value;
}
}
if (count > 0) {
await r.Mr(data, 0, count);
}
}
public virtual void fo(byte[] data, int offset, int length) {
while (length > 0) {
int chunk = length < 1000 ? length : 1000;
kxh.Y(data, offset, chunk);
while (!kxh.i()) {
// Zero bytes produced while kxh.i() is still false means no progress, so this throws instead of
// looping forever.
if ((DeflateChunk() <= 0) && !kxh.i()) {
throw new System.IO.IOException("Failed to deflate input.");
}
}
offset += chunk;
length -= chunk;
}
}
public virtual async Task fL(byte[] data, int offset, int length) {
while (length > 0) {
int chunk = length < 1000 ? length : 1000;
kxh.Y(data, offset, chunk);
while (!kxh.i()) {
int produced = await DeflateChunkAsync();
if ((produced <= 0) && !kxh.i()) {
throw new System.IO.IOException("Failed to deflate input.");
}
}
offset += chunk;
length -= chunk;
}
}
public virtual void na() {
kxh.F();
while (!kxh.x()) {
DeflateChunk();
}
r.nu();
}
public virtual async Task nf() {
kxh.F();
while (!kxh.x()) {
await DeflateChunkAsync();
}
await r.np();
}
public virtual void P() {
kxh.w();
while (!kxh.d()) {
if ((DeflateChunk() <= 0) && !kxh.d()) {
throw new Xal(199, "Unable to deflate all input.");
}
}
// Bytes left after kxh.d() turns true are fetched with U and written before r.nu().
int remaining = kxh.U(buffer, 0, buffer.Length);
if (remaining > 0) {
r.fz(buffer, 0, remaining);
}
r.nu();
}
public virtual async Task h() {
kxh.w();
while (!kxh.d()) {
int produced = await DeflateChunkAsync();
if ((produced <= 0) && !kxh.d()) {
throw new Xal(199, "Unable to deflate all input.");
}
}
int remaining = kxh.U(buffer, 0, buffer.Length);
if (remaining > 0) {
await r.Mr(buffer, 0, remaining);
}
await r.np();
}
public virtual async Task nM() {
r.nX();
}
protected internal void b(int value) {
r.IK((byte)value);
r.IK((byte)(value >> 8));
}
protected internal void i(int value) {
// Low 16 bits first: 0x12345678 is written as 78 56 34 12.
b(value);
b(value >> 16);
}
protected internal void N(long value) {
i((int)value);
i((int)(value >> 32));
}
}
}
