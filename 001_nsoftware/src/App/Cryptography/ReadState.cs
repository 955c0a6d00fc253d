/*
 * Mutable read progress: completion flag, offset and length, and header and payload byte buffers.
 */
namespace App.Cryptography{
internal struct ReadState{public bool IsComplete;public int Offset;public int Length;public byte[] Header;public byte[] Payload;}}
