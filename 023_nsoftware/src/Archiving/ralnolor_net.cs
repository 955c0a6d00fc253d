/*
 * Declares the internal contracts the archive code is built against: cipher, RSA, DSA, hash and
 * signature operations, byte buffers and streams, archive writers, and callback sinks for
 * progress, errors, passwords and file operations, plus the WrapFunc delegate. No interface here
 * has a body, so all behavior comes from the types that implement them. The public TARFile and
 * ZIPFile types test their engines against IDescriptiveProps, and their list types hand WrapFunc
 * instances to enumerators. Several interfaces extend others, so an implementer must also supply
 * the base members, including those of .NET's ICryptoTransform and IDisposable.
 */
#pragma warning disable CA1405 // Type has generic ThreadStatic instances.

#pragma warning disable CS1584 // XML comment has syntactically incorrect cref attribute
#pragma warning disable CS1658 // XML comment has syntactically incorrect cref attribute or using tag
#pragma warning disable CS1734 // XML comment has a param tag, but there is no parameter by that name
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member

using System;
using System.IO;
using System.Security.Cryptography;

// ################################################################################

namespace Archiving
{
  #region Crypto Interfaces

  /// <summary>
  /// Configure takes the algorithm, key, IV, direction, .NET CipherMode and PaddingMode in a single
  /// call, next to both streaming and single-block encrypt and decrypt members.
  /// </summary>
  internal interface ICipher
  {
     void Configure(string algorithm, byte[] key, byte[] iv, bool encrypt, CipherMode mode, PaddingMode padding, string options);
     byte[] Encrypt(byte[] data, int offset, int length, bool final);
     byte[] Decrypt(byte[] data, int offset, int length, bool final);
     void FinishBlock(byte[] data, int offset, byte[] output, bool encrypt);
     byte[] EncryptBlock(byte[] data, int offset, int length, bool final);
     byte[] DecryptBlock(byte[] data, int offset, int length, bool final);
  }

  /// <summary>
  /// Key material crosses this contract as the .NET RSAParameters structure for both import and
  /// export; sign and verify take the hash name, a PSS switch, an MGF hash name and a salt length
  /// as separate arguments rather than as one padding object.
  /// </summary>
  internal interface IRsaKeys
  {
     void ImportKey(RSAParameters parameters);
     void ClearKey();
     RSAParameters ExportKey();
     RSAParameters ExportKeyPart(int part);
     byte[] EncryptPkcs(byte[] data, bool useOaep, byte[] label, string hashAlgorithm, string mgfHashAlgorithm);
     byte[] DecryptPkcs(byte[] data, bool useOaep, byte[] label, string hashAlgorithm, string mgfHashAlgorithm);
     byte[] SignData(byte[] hash, string hashAlgorithm, bool usePss, string mgfHashAlgorithm, int saltLength, bool hashed);
     bool VerifyData(byte[] hash, byte[] signature, string hashAlgorithm, bool usePss, string mgfHashAlgorithm, int saltLength, bool hashed);
  }

  /// <summary>
  /// Mirrors IRsaKeys for DSA and uses DSAParameters for import and export; the signing call takes
  /// an extra int format argument that verification does not.
  /// </summary>
  internal interface IDsaKeys
  {
     void ImportKey(DSAParameters parameters);
     void ClearKey();
     DSAParameters ExportKey();
     DSAParameters ExportKeyPart(int part);
     byte[] SignData(byte[] hash, string hashAlgorithm, int format);
     bool VerifyData(byte[] hash, byte[] signature, string hashAlgorithm);
  }

  /// <summary>
  /// Clone returns another IHashState, so a running hash can be forked through the interface
  /// without knowing the implementing type.
  /// </summary>
  internal interface IHashState
  {
     void Open(string algorithm);
     void Write(byte[] data, int offset, int length, bool final);
     void Close();
     byte[] GetHash();
     IHashState Clone();
  }

  internal interface ISignatureWriter
  {
     void WriteEntry(string name, byte[] data);
     void WriteBlock(byte[] data, int offset, int length, bool final);
     void EndEntry();
     byte[] ReadEntryBytes();
  }

  internal interface IPublicKeyCipher
  {
     void SetKey(CipherKey key);
     void ResetKey();
     CipherKey GetKey();
     CipherKey GenerateKey(int size);
     void SetKeySize(int size);
     byte[] Encrypt(byte[] data);
     bool VerifySignature(byte[] data, byte[] signature);
     byte[] Sign(byte[] data, bool hashed, byte[] extra);
     bool VerifyMac(byte[] data, byte[] mac, bool hashed, byte[] extra);
     byte[] WrapKey(CipherKey key, int size, byte[] data, byte[] info, byte[] extra);
     byte[] UnwrapKey(CipherKey key, string algorithm, byte[] data, byte[] info, byte[] partyA, byte[] partyB, byte[] extra);
  }

  /// <summary>
  /// Adds a get and a set for a tag byte array to the standard ICryptoTransform, so callers that
  /// hold the transform through this interface can read or supply that value alongside the block
  /// calls.
  /// </summary>
  internal interface ICryptoTransformEx : ICryptoTransform, IDisposable
  {
     byte[] GetTag();
     void SetTag(byte[] tag);
  }

  #endregion

  #region Utility Interfaces

  internal interface IDescriptiveInfo
  {
     string[] GetDescriptiveProps();
     bool GetShouldSerialize();
  }

  /// <summary>
  /// TARFile and ZIPFile implement this and forward both members to their engine, falling back to
  /// an empty array and false when the engine does not implement it.
  /// </summary>
  internal interface IDescriptiveProps
  {
     string[] GetDescriptiveProps();
     bool GetShouldSerialize();
  }

  /// <summary>
  /// ZIPFileList and TARFileList pass their static Wrap methods as this; those return a public
  /// wrapper unchanged and put a new wrapper around a raw engine.
  /// </summary>
  internal delegate object WrapFunc(object o);

  internal interface IByteSource
  {
     void Write(byte[] data, int offset, int length);
     byte[] ReadAll();
     long GetLength();
  }

  internal interface IStateMachine
  {
     void SetStream(Stream stream);
     void Reset();
     void Begin();
     byte NextByte(int index);
     uint Mix(int index, uint left, uint right);
     uint GetState();
  }

  /// <summary>
  /// Derives from IStateMachine, so an implementer supplies the stream, reset, byte and mixing
  /// members as well as the setup, compute and seed members declared here.
  /// </summary>
  internal interface IRandomSource : IStateMachine
  {
     void Setup(uint a, uint b, uint c, uint d);
     uint Compute(uint[] values);
     void Seed(uint seed);
  }

  internal interface IBufferReader
  {
     void WriteBuffer(byte[] data, int offset, int length);
     byte[] ReadBuffer();
     long GetLength();
  }

  /// <summary>
  /// GetStream exposes the underlying stream as ArchiveStream2, the same type that IInputStream
  /// returns and that the ZIPFile stream properties cast to and from.
  /// </summary>
  internal interface IOutputStream
  {
     void Write(byte[] buffer, int offset, int count);
     void Close();
     long GetPosition();
     void SetLength(long length);
     ArchiveStream2 GetStream();
     int GetMode();
     long GetSize();
     void Flush();
  }

  internal interface ISeekable
  {
     long GetOffset(int index);
  }

  internal interface IBufferWriter
  {
     void Reset();
     int ReadBlock(byte[] buffer, int offset, bool final);
     byte[] ReadAll();
     void Append(byte[] data);
  }

  internal interface IInputStream
  {
     int Read(byte[] buffer, int offset, int count);
     long GetSize();
     void Close();
     long GetPosition();
     ArchiveStream2 GetStream();
  }

  internal interface IArchiveWriter
  {
     void SetMode(int mode);
     void SetFlag(bool flag);
     void WriteHeader(ArchiveHeader header);
     void Begin();
     void SetCompress(bool compress);
     void WriteData(byte[] data, int offset, int length);
     void SetLevel(int level);
     void Finish();
     void Skip();
     void SetName(string name);
     void SetTime(long time);
  }

  internal interface IByteWriter
  {
     void WriteChunk(byte[] data, int offset, int length);
  }

  internal interface ITimestampSetter
  {
     void SetTimestamp(long time, int kind);
  }

  internal interface ITimestampWriter
  {
     void SetAccessTime(long time, int kind);
  }

  #endregion

  #region Handler Interfaces

  /// <summary>
  /// The bool[] and string[] parameters here and in the sinks below are arrays, which are reference
  /// types, so a handler can store into an element and the caller that passed the array sees that
  /// value after the call returns.
  /// </summary>
  internal interface IProgressNotifier
  {
    void FireError(string description, int code, int Id, string bytesProcessed, bool[] cancel);
    void FireProgress(string progressType, long progress, int Id);
  }

  internal interface IArchiveEvents
  {
    void FireProgress(byte[] progressPath, string progressType, long progress, int Id);
    void FireOverwrite(string[] targetPath, bool[] fileExists);
    void FireError(string description, int code, int Id, string bytesProcessed, bool[] cancel);
    void FireBeginFile(int Id, bool[] skip);
    void FireEndFile(int Id);
  }

  internal interface IDataEvents
  {
    void FireCompressedData(byte[] data);
    void FireDecompressedData(byte[] data);
    void FireError(int errorCode,string description);
  }

  /// <summary>
  /// Extends IProgressListener, so a password sink must implement that interface's members too.
  /// </summary>
  internal interface IPasswordEvents : IProgressListener
  {
    void FirePassword(int archiveEntryID, string[] password);
  }

  internal interface IErrorEvents
  {
    void RaiseError(int code, string description);
    void RaiseCode(int code);
  }

  internal interface IFileEvents
  {
    void RaiseOpen(string path);
    void RaiseClose(string path);
    void RaiseCopy(string source, string target, string mode, bool overwrite);
    void RaiseRemove(string path);
    void RaiseStatus(int code, string description);
    void RaiseListing(string path, string[] entries);
    void RaiseMkdir(string path);
    void RaiseRmdir(string path);
    void RaiseChmod(string path);
    void RaiseRename(string source, string target);
    void RaiseMove(string source, string target, string mode, bool overwrite);
    void RaiseLink(string source, string target);
  }

  internal interface IErrorEvents2
  {
    void RaiseErrorInfo(int code, string description);
    void RaiseStatus(int code);
  }

  internal interface IEventSink
  {
    void RaiseOpenEvent(string path);
    void RaiseCloseEvent(string path);
    void RaiseFileEvent(string source, string target, string mode, bool overwrite);
    void RaiseDeleteEvent(string path);
    void RaiseErrorEvent(int code, string description);
    void RaiseListEvent(string path, string[] entries);
    void RaiseMkdirEvent(string path);
    void RaiseRmdirEvent(string path);
    void RaiseSkipEvent(string path);
    void RaiseRenameEvent(string source, string target);
    void RaiseDetailEvent(string source, string target, string mode, bool overwrite);
    void RaiseLinkEvent(string source, string target);
  }

  #endregion
}
