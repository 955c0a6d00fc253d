/*
 * Value holder pairing an IntPair bound with a width and height.
 */
namespace TlsHandshake{
internal struct ChannelInfo{public IntPair Bound;public int Width;public int Height;}}
