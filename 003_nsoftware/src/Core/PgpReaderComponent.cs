/*
 * Decrypts and verifies OpenPGP data from a file, a stream or a byte array, and checks detached
 * signatures, all through one wrapped PGP reader object. Callers set keys, inputs and outputs
 * through setters and then call DecryptAndVerify or VerifyDetached. Each of these validates the
 * inputs, opens the source, has PrepareReader load the keys into native keyrings, runs the reader,
 * and finally deletes any temporary files. While the reader runs, it calls back into this class
 * for passphrases, temporary and output streams, and to report signatures, progress and extracted
 * files; most callbacks forward to the owner when it implements IDecryptionEvents2. The
 * constructor and ClearState rebuild the reader through ResetReader.
 */
using System;

#nullable disable
namespace Core
{
  /// <summary>
  /// Owns one TElPGPReader at a time, plus the key stores, native keyrings, signature list and temp
  /// file list the reader works with. The constructor creates all of them and DisposeManaged
  /// disposes them.
  /// </summary>
  [TypeInfoAttribute("PGPReader", 517, "")]
  public class PgpReaderComponent : ProviderSettings
  {
    /// <summary>
    /// Delegate fields that back the public events declared below; the event accessors combine
    /// subscribers into these fields and remove them again.
    /// </summary>
    protected internal DecryptionInfoEventHandler EncryptionInfoHandler;
    protected internal FileSkipEvent FileExtractionStartHandler;
    protected internal FileTimestampEvent FileExtractionFinishHandler;
    protected internal KeyPassphraseEvent KeyPassphraseNeededHandler;
    protected internal PassphraseEvent PassphraseNeededHandler;
    protected internal ProgressEventHandler2 ProgressHandler;
    protected internal PgpSignatureEvent SignedHandler;
    protected internal TarFileEvent MultipleFilesFoundHandler;
    /// <summary>
    /// Set in the constructor only when the owner implements IDecryptionEvents2. While it is null,
    /// the forwarding callbacks return without touching their ref arguments.
    /// </summary>
    protected internal IDecryptionEvents2 Listener;
    protected internal Pgp.TElPGPReader FPGPReader;
    protected internal ExternalCryptoSettings SessionState2;
    /// <summary>
    /// Each Store holds the component's own copy of the keys. Each Source is what the getter
    /// returns: either the Store itself or null after null was assigned.
    /// </summary>
    protected internal PgpKeyCollection DecryptingKeyStore;
    protected internal PgpKeyCollection DecryptingKeySource;
    protected internal PgpKeyCollection VerifyingKeyStore;
    protected internal PgpKeyCollection VerifyingKeySource;
    /// <summary>
    /// Handed to the reader by reference in ResetReader and refilled from the stores by
    /// PrepareReader before every operation.
    /// </summary>
    protected internal SBPGPKeys.TElPGPKeyring FNativeDecryptingKeys;
    protected internal SBPGPKeys.TElPGPKeyring FNativeVerifyingKeys;
    protected internal NativeSignatureList SignatureResults2;
    protected internal string TempPath;
    /// <summary>
    /// Upper bound on passphrase prompts per key or per message; 0 disables the limit. Exposed as
    /// the "PasswordAttempts" config.
    /// </summary>
    protected internal int PassphraseAttempts;
    protected internal bool UseTempFiles;
    /// <summary>
    /// Key ID of the key last asked about, so that the per-key attempt counter restarts when the
    /// reader moves on to a different key.
    /// </summary>
    protected internal string LastKeyId;
    protected internal int KeyPassphraseAttemptsLeft;
    protected internal int PassphraseAttemptsLeft;
    protected internal string OpaqueSetting;
    /// <summary>
    /// When true, CreateTempStream hands out memory streams instead of temp files. It is set for
    /// byte and stream input, and always for detached verification.
    /// </summary>
    protected internal bool StreamInputActive;
    /// <summary>
    /// Paths of temp files created during an operation; DeleteTempFiles removes them afterwards.
    /// </summary>
    protected internal SBStringList.TElStringList FTempFiles;
    protected internal byte[] DataBytes;
    protected internal string DataFileName;
    protected internal System.IO.Stream DataStream;
    protected internal byte[] InputBytes;
    protected internal string InputFileName;
    protected internal System.IO.Stream InputStream;
    protected internal byte[] OutputBytes;
    protected internal string OutputFileName;
    protected internal System.IO.Stream OutputStream;
    /// <summary>
    /// Non-null only while an extracted file is being written to memory;
    /// FileExtractionFinishCallback copies its content into OutputBytes.
    /// </summary>
    protected internal System.IO.MemoryStream OutputMemoryStream;

    /// <summary>
    /// Rebuilds the reader from scratch and restores the defaults. Any options stored on the old
    /// reader (passphrases, memory strategy, packet-length flags) fall back to the new reader's
    /// defaults. The stores and keyrings must already exist, which the constructor ensures before
    /// calling this.
    /// </summary>
    internal void ResetReader()
    {
      this.DecryptingKeyStore.Clear();
      this.VerifyingKeyStore.Clear();
      this.FNativeDecryptingKeys.Clear();
      this.FNativeVerifyingKeys.Clear();
      this.SignatureResults2.Clear();
      this.FTempFiles.Clear();
      this.SessionState2.ResetDefaults();
      if (this.FPGPReader != null)
      {
        // Disposed through a local object reference because DisposeAndNull takes a ref object; the
        // result is written back to the field.
        object reader = (object) this.FPGPReader;
        ValueUtilities.DisposeAndNull(ref reader);
        this.FPGPReader = (Pgp.TElPGPReader) reader;
      }
      // The new reader shares the two keyrings by reference, so PrepareReader fills what the
      // reader actually uses without reassigning them.
      this.FPGPReader = new Pgp.TElPGPReader((SBBaseClasses.Component) null);
      this.FPGPReader.DecryptingKeys = this.FNativeDecryptingKeys;
      this.FPGPReader.VerifyingKeys = this.FNativeVerifyingKeys;
      // Routes every reader notification to this class's callbacks; the reader was just created,
      // so no handler is registered twice.
      this.FPGPReader.OnSignatures += new SBPGPStreams.TSBPGPSignaturesEvent(this.tsbPGPSignaturesEventCallback);
      this.FPGPReader.OnEncrypted += new Pgp.TSBPGPEncryptedEvent(this.EncryptionInfoCallback);
      this.FPGPReader.OnFileExtractionFinish += new Pgp.TSBPGPFileExtractionFinishEvent(this.FileExtractionFinishCallback);
      this.FPGPReader.OnKeyPassphrase += new SBPGPStreams.TSBPGPKeyPassphraseEvent(this.tsbPGPKeyPassphraseEventCallback);
      this.FPGPReader.OnPassphrase += new SBPGPStreams.TSBPGPPassphraseEvent(this.PassphraseCallback);
      this.FPGPReader.OnProgress += new Pgp.TSBPGPProgressEvent(this.ProgressCallback);
      this.FPGPReader.OnSigned += new Pgp.TSBPGPSignedEvent(this.tsbPGPSignedEventCallback);
      this.FPGPReader.OnMultipleFilesFound += new Pgp.TSBPGPMultipleFilesFoundEvent(this.MultipleFilesFoundCallback);
      this.FPGPReader.OnTemporaryStream += new SBPGPStreams.TSBPGPTemporaryStreamEvent(this.TemporaryStreamCallback);
      this.FPGPReader.OnCreateOutputStream += new Pgp.TSBPGPCreateOutputStreamEvent(this.CreateOutputStreamCallback);
      this.TempPath = "";
      // Default of three prompts per key or message before the callbacks answer with cancel.
      this.PassphraseAttempts = 3;
      this.OpaqueSetting = "";
      this.UseTempFiles = true;
      this.InputBytes = ValueUtilities.EmptyBytes();
      this.InputFileName = ValueUtilities.Empty();
      this.InputStream = (System.IO.Stream) null;
      this.OutputBytes = ValueUtilities.EmptyBytes();
      this.OutputFileName = ValueUtilities.Empty();
      this.OutputStream = (System.IO.Stream) null;
      this.OutputMemoryStream = (System.IO.MemoryStream) null;
    }

    /// <summary>
    /// Runs right before each reader operation. It resets the passphrase counters and rebuilds both
    /// native keyrings from the stores, so keys changed since the last call take effect. For
    /// decryption, a full secret key is preferred over the entry's main secret key. For
    /// verification the order is public key, main public key, secret key, then main secret key, and
    /// the first available one is added.
    /// </summary>
    protected internal void PrepareReader()
    {
      this.LastKeyId = "";
      this.PassphraseAttemptsLeft = this.PassphraseAttempts;
      this.FNativeDecryptingKeys.Clear();
      this.FNativeVerifyingKeys.Clear();
      for (int index1 = 0; index1 <= this.DecryptingKeyStore.Count - 1; ++index1)
      {
        if (this.DecryptingKeyStore[index1].NativeSecretKey is SBPGPKeys.TElPGPSecretKey)
          this.FNativeDecryptingKeys.AddSecretKey(this.DecryptingKeyStore[index1].NativeSecretKey as SBPGPKeys.TElPGPSecretKey);
        else if (this.DecryptingKeyStore[index1].NativeMainSecretKey != null)
          this.FNativeDecryptingKeys.AddSecretKey(this.DecryptingKeyStore[index1].NativeMainSecretKey);
      }
      // After loading, every secret key and each of its subkeys receives a stored passphrase from
      // a store entry with the same key ID, so the reader need not prompt for them.
      for (int index3 = 0; index3 <= this.FNativeDecryptingKeys.SecretCount - 1; ++index3)
      {
        this.CopyMatchingPassphrase(this.FNativeDecryptingKeys.get_SecretKeys(index3));
        for (int index4 = 0; index4 <= this.FNativeDecryptingKeys.get_SecretKeys(index3).SubkeyCount - 1; ++index4)
          this.CopyMatchingPassphrase(this.FNativeDecryptingKeys.get_SecretKeys(index3)[index4]);
      }
      for (int index5 = 0; index5 <= this.VerifyingKeyStore.Count - 1; ++index5)
      {
        if (this.VerifyingKeyStore[index5].NativePublicKey is SBPGPKeys.TElPGPPublicKey)
          this.FNativeVerifyingKeys.AddPublicKey(this.VerifyingKeyStore[index5].NativePublicKey as SBPGPKeys.TElPGPPublicKey);
        else if (this.VerifyingKeyStore[index5].NativeMainPublicKey != null)
          this.FNativeVerifyingKeys.AddPublicKey(this.VerifyingKeyStore[index5].NativeMainPublicKey);
        else if (this.VerifyingKeyStore[index5].NativeSecretKey is SBPGPKeys.TElPGPSecretKey)
          this.FNativeVerifyingKeys.AddSecretKey(this.VerifyingKeyStore[index5].NativeSecretKey as SBPGPKeys.TElPGPSecretKey);
        else if (this.VerifyingKeyStore[index5].NativeMainSecretKey != null)
          this.FNativeVerifyingKeys.AddSecretKey(this.VerifyingKeyStore[index5].NativeMainSecretKey);
      }
      // Passes the prepared reader to RaiseIntercept under a fixed tag once the keys are in place
      // and before it starts reading.
      this.RaiseIntercept(0, "PGPReader.AfterPrepareReader.PGPReader", this.FPGPReader);
    }

    /// <summary>
    /// Cleanup errors are swallowed so that, inside a finally block, they cannot replace an
    /// exception thrown by the reader.
    /// </summary>
    protected internal void SafeCleanup()
    {
      try
      {
        this.DeleteTempFiles();
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// The list is cleared after the delete attempts whatever their outcome, so a later operation
    /// never tries those paths again.
    /// </summary>
    protected internal void DeleteTempFiles()
    {
      for (int index1 = 0; index1 <= this.FTempFiles.Count - 1; ++index1)
      {
        ValueUtilities.TryDeleteFile(this.FTempFiles[index1]);
      }
      this.FTempFiles.Clear();
    }

    /// <summary>
    /// Replaces the previous results with one PgpSignatureCore per reported signature, reading its
    /// validity from the entry of Validities at the same index. A null array leaves the list empty.
    /// If one conversion throws, that object is disposed and the exception propagates, and the
    /// entries appended before it stay in the list.
    /// </summary>
    protected internal void tsbPGPSignaturesEventCallback(
      object Sender,
      SBPGPKeys.TElPGPSignature[] Signatures,
      SBPGPStreams.TSBPGPSignatureValidity[] Validities)
    {
      this.SignatureResults2.Clear();
      if (Signatures == null)
        return;
      for (int index = 0; index < Signatures.Length; ++index)
      {
        PgpSignatureCore signature = new PgpSignatureCore();
        try
        {
          signature.AssignSignature(Signatures[index], "", true);
          signature.ValidityState = PgpAlgorithmMapper.GetSignatureValidity(Validities[index]);
        }
        catch (Exception)
        {
          object signatureObject = (object) signature;
          ValueUtilities.DisposeAndNull(ref signatureObject);
          signature = (PgpSignatureCore) signatureObject;
          throw;
        }
        this.SignatureResults2.AppendReference(signature);
      }
    }

    protected internal void EncryptionInfoCallback(
      object sender,
      byte[][] keyIds,
      short protectionMode,
      bool passphraseUsed)
    {
      // Key IDs are joined with ";" in the order given; for two IDs the result is "id1;id2". An
      // empty or null array yields "".
      if (this.Listener == null)
        return;
      string keyid;
      if (keyIds != null && keyIds.Length > 0)
      {
        keyid = SBPGPUtils.__Global.KeyID2Str(keyIds[0], true);
        for (int index = 1; index < keyIds.Length; ++index)
        {
          string keyID = SBPGPUtils.__Global.KeyID2Str(keyIds[index], true);
          keyid = keyid + ";" + keyID;
        }
      }
      else
        keyid = "";
      this.Listener.FireEncryptionInfo(keyid, protectionMode, passphraseUsed);
    }

    /// <summary>
    /// The in-memory output is captured before the listener check, so OutputBytes is filled even
    /// without a listener. Clearing the field makes the next file start with a fresh memory stream.
    /// </summary>
    protected internal void FileExtractionFinishCallback(
      object sender,
      string fileName,
      DateTime timestamp)
    {
      if (this.OutputMemoryStream != null)
      {
        this.OutputBytes = StreamUtils.ReadAllBytes(this.OutputMemoryStream);
        this.OutputMemoryStream = (System.IO.MemoryStream) null;
      }
      if (this.Listener == null)
        return;
      this.Listener.FireFileExtractionFinish(fileName, ValueUtilities.FormatDateTime(timestamp));
    }

    /// <summary>
    /// Limits prompts per key. With PassphraseAttempts = 3, the first request for a new key ID
    /// resets the counter to 3, and the first three requests each decrement it and ask the
    /// listener. A fourth request for the same key finds 0 and answers Cancel = true without
    /// asking. With PassphraseAttempts = 0 the condition always passes and the counter just goes
    /// negative.
    /// </summary>
    protected internal void tsbPGPKeyPassphraseEventCallback(
      object Sender,
      SBPGPKeys.TElPGPCustomSecretKey Key,
      ref string Passphrase,
      ref bool Cancel)
    {
      if (this.Listener == null)
        return;
      string text = SBPGPUtils.__Global.KeyID2Str(Key.KeyID(), true);
      if (!SBStrUtils.__Global.StringEquals(this.LastKeyId, text, true))
      {
        this.LastKeyId = text;
        this.KeyPassphraseAttemptsLeft = this.PassphraseAttempts;
      }
      if (this.PassphraseAttempts == 0 || this.KeyPassphraseAttemptsLeft > 0)
      {
        --this.KeyPassphraseAttemptsLeft;
        string keyName;
        // The display name is the first user ID of the key's public key, or of the parent key's
        // public key for a subkey; it is "" when none is available.
        if (Key is SBPGPKeys.TElPGPSecretKey && (Key as SBPGPKeys.TElPGPSecretKey).PublicKey != null && (Key as SBPGPKeys.TElPGPSecretKey).PublicKey.UserIDCount > 0)
          keyName = (Key as SBPGPKeys.TElPGPSecretKey).PublicKey.get_UserIDs(0).Name;
        else if (Key is SBPGPKeys.TElPGPSecretSubkey && (Key as SBPGPKeys.TElPGPSecretSubkey).Supkey != null && (Key as SBPGPKeys.TElPGPSecretSubkey).Supkey.PublicKey != null && (Key as SBPGPKeys.TElPGPSecretSubkey).Supkey.PublicKey.UserIDCount > 0)
          keyName = (Key as SBPGPKeys.TElPGPSecretSubkey).Supkey.PublicKey.get_UserIDs(0).Name;
        else
          keyName = "";
        // The ref values travel through one-element arrays so the listener can change them; the
        // results are written back to the reader's ref arguments.
        string[] strArray = ValueUtilities.PackString(Passphrase);
        bool[] flagArray = ValueUtilities.PackBool(Cancel);
        this.Listener.FireKeyPassphraseNeeded(text, keyName, Key is SBPGPKeys.TElPGPSecretKey, strArray, flagArray);
        Passphrase = ValueUtilities.UnpackString(strArray);
        Cancel = ValueUtilities.UnpackBool(flagArray);
      }
      else
        Cancel = true;
    }

    /// <summary>
    /// Same attempt limit as for key passphrases, but one counter covers the whole message;
    /// PrepareReader refills it before each operation.
    /// </summary>
    protected internal void PassphraseCallback(object sender, ref string passphrase, ref bool cancel)
    {
      if (this.Listener == null)
        return;
      if (this.PassphraseAttempts == 0 || this.PassphraseAttemptsLeft > 0)
      {
        --this.PassphraseAttemptsLeft;
        string[] strArray = ValueUtilities.PackString(passphrase);
        bool[] flagArray = ValueUtilities.PackBool(cancel);
        this.Listener.FirePassphraseNeeded(strArray, flagArray);
        passphrase = ValueUtilities.UnpackString(strArray);
        cancel = ValueUtilities.UnpackBool(flagArray);
      }
      else
        cancel = true;
    }

    protected internal void ProgressCallback(object sender, long processed, long total, ref bool cancel)
    {
      if (this.Listener == null)
        return;
      // The listener can cancel processing by setting the packed flag; the unpacked value is
      // returned to the reader.
      bool[] flagArray = ValueUtilities.PackBool(cancel);
      this.Listener.FireProgress(processed, total, flagArray);
      cancel = ValueUtilities.UnpackBool(flagArray);
    }

    protected internal void tsbPGPSignedEventCallback(
      object Sender,
      byte[][] KeyIDs,
      SBPGPUtils.TSBPGPSignatureType SignatureType)
    {
      if (this.Listener == null)
        return;
      // Key IDs are joined with ";" just as in EncryptionInfoCallback, and the signature type is
      // mapped through PgpAlgorithmMapper before firing.
      string keyid;
      if (KeyIDs != null && KeyIDs.Length > 0)
      {
        keyid = SBPGPUtils.__Global.KeyID2Str(KeyIDs[0], true);
        for (int index = 1; index < KeyIDs.Length; ++index)
        {
          string keyID = SBPGPUtils.__Global.KeyID2Str(KeyIDs[index], true);
          keyid = keyid + ";" + keyID;
        }
      }
      else
        keyid = "";
      this.Listener.FireSigned(keyid, PgpAlgorithmMapper.GetSignatureType(SignatureType));
    }

    protected internal void MultipleFilesFoundCallback(object sender, string tarFileName, ref bool proceed)
    {
      if (this.Listener == null)
        return;
      // The listener's answer decides whether the reader proceeds; with no listener, proceed keeps
      // the reader's value.
      bool[] flagArray = ValueUtilities.PackBool(proceed);
      this.Listener.FireMultipleFilesFound(tarFileName, flagArray);
      proceed = ValueUtilities.UnpackBool(flagArray);
    }

    /// <summary>
    /// Picks the first free name in TempPath: the base name plus ".tmp", then the base name
    /// followed by 1, 2, and so on. If the first two names exist, for example, the suffix 2 is
    /// used. The path is recorded in FTempFiles before the stream is opened, so DeleteTempFiles can
    /// remove it later.
    /// </summary>
    protected internal System.IO.Stream CreateTempStream()
    {
      if (this.StreamInputActive || !this.UseTempFiles)
        return (System.IO.Stream) new System.IO.MemoryStream();
      string str1 = SBStrUtils.__Global.PathConcatenate(this.TempPath, "secureblackbox.tmp");
      int num = 0;
      while (System.IO.File.Exists(str1))
      {
        ++num;
        string str2 = "secureblackbox" + ValueUtilities.IntToString(num);
        str1 = SBStrUtils.__Global.PathConcatenate(this.TempPath, str2 + ".tmp");
      }
      this.FTempFiles.Add(str1);
      return StreamUtils.CreateReadWriteStream(str1);
    }

    protected internal void TemporaryStreamCallback(
      object sender,
      ref System.IO.Stream stream,
      ref bool freeOnFinish)
    {
      // The reader is told to free the stream; only temp files recorded in FTempFiles are deleted
      // afterwards by DeleteTempFiles.
      stream = this.CreateTempStream();
      freeOnFinish = true;
    }

    /// <summary>
    /// Chooses where each extracted file goes, in this order. If the listener sets the flag, no
    /// stream is returned. Otherwise the caller's OutputStream is used and the reader does not free
    /// it. Next, a new file at OutputFileName is created, which the reader frees. Last, a new
    /// memory stream is used. Because OutputBytes is reset at every file start, after several files
    /// it holds only the last one written to memory.
    /// </summary>
    protected internal void CreateOutputStreamCallback(
      object sender,
      string fileName,
      DateTime timestamp,
      ref System.IO.Stream stream,
      ref bool freeOnFinish)
    {
      this.OutputBytes = ValueUtilities.EmptyBytes();
      bool[] flagArray = ValueUtilities.PackBool(false);
      if (this.Listener != null)
        this.Listener.FireFileExtractionStart(fileName, ValueUtilities.FormatDateTime(timestamp), flagArray);
      if (flagArray[0])
      {
        stream = (System.IO.Stream) null;
        freeOnFinish = false;
      }
      else if (this.OutputStream != null)
      {
        stream = this.OutputStream;
        freeOnFinish = false;
      }
      else if (!ValueUtilities.IsNullOrEmptyString(this.OutputFileName))
      {
        stream = StreamUtils.CreateWriteStream(this.OutputFileName);
        freeOnFinish = true;
      }
      else
      {
        this.OutputMemoryStream = new System.IO.MemoryStream();
        stream = (System.IO.Stream) this.OutputMemoryStream;
        freeOnFinish = true;
      }
    }

    public PgpKeyCollection GetDecryptingKeys()
    {
      return this.DecryptingKeySource;
    }

    /// <summary>
    /// Assigning the current source again is a no-op. A non-null collection is copied into the
    /// internal store, so later changes to the caller's object have no effect, and the getter then
    /// returns the store rather than the argument. Null empties the store and makes the getter
    /// return null.
    /// </summary>
    public void SetDecryptingKeys(PgpKeyCollection value)
    {
      if (value == this.DecryptingKeySource)
        return;
      if (StreamUtils.IsNotNull(value))
      {
        this.DecryptingKeyStore.CopyFrom((ObjectCollection) value);
        this.DecryptingKeySource = this.DecryptingKeyStore;
      }
      else
      {
        this.DecryptingKeyStore.Clear();
        this.DecryptingKeySource = (PgpKeyCollection) null;
      }
    }

    public PgpKeyCollection GetVerifyingKeys()
    {
      return this.VerifyingKeySource;
    }

    /// <summary>
    /// Mirrors SetDecryptingKeys for the verification keys: contents are copied into
    /// VerifyingKeyStore and null clears it.
    /// </summary>
    public void SetVerifyingKeys(PgpKeyCollection value)
    {
      if (value == this.VerifyingKeySource)
        return;
      if (StreamUtils.IsNotNull(value))
      {
        this.VerifyingKeyStore.CopyFrom((ObjectCollection) value);
        this.VerifyingKeySource = this.VerifyingKeyStore;
      }
      else
      {
        this.VerifyingKeyStore.Clear();
        this.VerifyingKeySource = (PgpKeyCollection) null;
      }
    }

    public string GetKeyPassphrase()
    {
      return this.FPGPReader.KeyPassphrase;
    }

    /// <summary>
    /// Stored on the reader itself, so ResetReader (and therefore ClearState) discards it.
    /// </summary>
    public void SetKeyPassphrase(string value)
    {
      this.FPGPReader.KeyPassphrase = value;
    }

    public string GetPassphrase()
    {
      return this.FPGPReader.Passphrase;
    }

    public void SetPassphrase(string value)
    {
      this.FPGPReader.Passphrase = value;
    }

    public long ReadProcessedLength()
    {
      return this.FPGPReader.ProcessedLength;
    }

    public bool CheckProtected() => this.FPGPReader.Protection != SBPGPConstants.TSBPGPProtectionType.ptNone;

    /// <summary>
    /// Any nonzero compression algorithm ID counts as compressed.
    /// </summary>
    public bool CheckCompressed() => this.FPGPReader.CompressionAlgorithm != (byte) 0;

    public NativeSignatureList GetSignatureResults() => this.SignatureResults2;

    /// <summary>
    /// true selects the reader's greedy memory strategy and false its default one; this is the
    /// setter behind the "UseGreedyMemoryConsumption" config.
    /// </summary>
    public void SetMemoryStrategy(bool value)
    {
      if (value)
        this.FPGPReader.MemoryConsumptionStrategy = Pgp.TSBPGPMemoryConsumptionStrategy.mcsGreedy;
      else
        this.FPGPReader.MemoryConsumptionStrategy = Pgp.TSBPGPMemoryConsumptionStrategy.mcsDefault;
    }

    public ExternalCryptoSettings GetSessionState() => this.SessionState2;

    public byte[] GetEmptyBytes() => ValueUtilities.EmptyBytes();

    public void SetUnusedBytes(byte[] value)
    {
    }

    public string GetOpaqueSetting() => this.OpaqueSetting;

    public void SetOpaqueSetting(string value) => this.OpaqueSetting = value;

    public byte[] GetDataBytes() => this.DataBytes;

    /// <summary>
    /// Stores a clone made by CloneBytes; the input-bytes setter does the same.
    /// </summary>
    public void SetDataBytes(byte[] value) => this.DataBytes = ValueUtilities.CloneBytes(value);

    public string GetDataFileName() => this.DataFileName;

    public void SetDataFileName(string value) => this.DataFileName = value;

    public System.IO.Stream GetDataStream() => this.DataStream;

    public void SetDataStream(System.IO.Stream value) => this.DataStream = value;

    public byte[] GetInputBytes() => this.InputBytes;

    public void SetInputBytes(byte[] value) => this.InputBytes = ValueUtilities.CloneBytes(value);

    public string GetInputFileName() => this.InputFileName;

    public void SetInputFileName(string value) => this.InputFileName = value;

    public System.IO.Stream GetInputStream() => this.InputStream;

    public void SetInputStream(System.IO.Stream value) => this.InputStream = value;

    public byte[] GetOutputBytes() => this.OutputBytes;

    public string GetOutputFileName() => this.OutputFileName;

    public void SetOutputFileName(string value) => this.OutputFileName = value;

    public System.IO.Stream GetOutputStream() => this.OutputStream;

    public void SetOutputStream(System.IO.Stream value) => this.OutputStream = value;

    /// <summary>
    /// Config names are compared case-insensitively. "PasswordAttempts" maps to the
    /// PassphraseAttempts field, and any unrecognized name falls through to the base class.
    /// </summary>
    protected internal override string GetConfig(string name)
    {
      string str;
      if (ValueUtilities.EqualsIgnoreCase(name, "UseGreedyMemoryConsumption"))
        str = this.GetConverter().FormatBool(this.FPGPReader.MemoryConsumptionStrategy == Pgp.TSBPGPMemoryConsumptionStrategy.mcsGreedy);
      else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreDataPacketLengths"))
        str = this.GetConverter().FormatBool(this.FPGPReader.IgnoreDataPacketLengths);
      else if (ValueUtilities.EqualsIgnoreCase(name, "UndefInputLength"))
        str = this.GetConverter().FormatBool(this.FPGPReader.UndefInputLength);
      else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
        str = this.GetConverter().FormatString(this.TempPath);
      else if (ValueUtilities.EqualsIgnoreCase(name, "PasswordAttempts"))
        str = this.GetConverter().FormatLong(this.PassphraseAttempts);
      else if (ValueUtilities.EqualsIgnoreCase(name, "UseTempFiles"))
        str = this.GetConverter().FormatBool(this.UseTempFiles);
      else
        str = base.GetConfig(name);
      return str;
    }

    /// <summary>
    /// Values are parsed through the converter returned by GetConverter. The first three settings
    /// live on the reader and are lost when ResetReader replaces it; TempPath, PasswordAttempts and
    /// UseTempFiles are reset to their defaults there explicitly.
    /// </summary>
    protected internal override void SetConfig(string name, string value)
    {
      if (ValueUtilities.EqualsIgnoreCase(name, "UseGreedyMemoryConsumption"))
        this.SetMemoryStrategy(this.GetConverter().ParseBoolValue(value));
      else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreDataPacketLengths"))
        this.FPGPReader.IgnoreDataPacketLengths = this.GetConverter().ParseBoolValue(value);
      else if (ValueUtilities.EqualsIgnoreCase(name, "UndefInputLength"))
        this.FPGPReader.UndefInputLength = this.GetConverter().ParseBoolValue(value);
      else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
        this.TempPath = this.GetConverter().FormatRaw(value);
      else if (ValueUtilities.EqualsIgnoreCase(name, "PasswordAttempts"))
        this.PassphraseAttempts = this.GetConverter().ParseIntValue(value);
      else if (ValueUtilities.EqualsIgnoreCase(name, "UseTempFiles"))
        this.UseTempFiles = this.GetConverter().ParseBoolValue(value);
      else
        base.SetConfig(name, value);
    }

    /// <summary>
    /// Clears the base state first, then rebuilds the reader and restores this class's defaults.
    /// </summary>
    protected internal override void ClearState()
    {
      base.ClearState();
      this.ResetReader();
    }

    /// <summary>
    /// The stores, keyrings, signature list, settings and temp list are created before ResetReader
    /// runs, because it clears all of them. FPGPReader starts as null, so ResetReader creates the
    /// reader without disposing a previous one.
    /// </summary>
    public PgpReaderComponent(object owner, object context)
      : base(owner, context)
    {
      if (owner is IDecryptionEvents2)
        this.Listener = (IDecryptionEvents2) owner;
      this.DecryptingKeyStore = new PgpKeyCollection();
      this.VerifyingKeyStore = new PgpKeyCollection();
      this.DecryptingKeySource = this.DecryptingKeyStore;
      this.VerifyingKeySource = this.VerifyingKeyStore;
      this.FNativeDecryptingKeys = new SBPGPKeys.TElPGPKeyring((SBBaseClasses.Component) null);
      this.FNativeVerifyingKeys = new SBPGPKeys.TElPGPKeyring((SBBaseClasses.Component) null);
      this.FPGPReader = (Pgp.TElPGPReader) null;
      this.SignatureResults2 = new NativeSignatureList();
      this.SessionState2 = new ExternalCryptoSettings();
      this.FTempFiles = new SBStringList.TElStringList();
      this.ResetReader();
    }

    /// <summary>
    /// Disposes only objects this class created. Streams supplied by the caller stay open, and the
    /// reader is disposed after the temp list but before the keyrings it references.
    /// </summary>
    public override void DisposeManaged()
    {
      object a1 = (object) this.FTempFiles;
      ValueUtilities.DisposeAndNull(ref a1);
      this.FTempFiles = (SBStringList.TElStringList) a1;
      object a2 = (object) this.FPGPReader;
      ValueUtilities.DisposeAndNull(ref a2);
      this.FPGPReader = (Pgp.TElPGPReader) a2;
      object a3 = (object) this.DecryptingKeyStore;
      ValueUtilities.DisposeAndNull(ref a3);
      this.DecryptingKeyStore = (PgpKeyCollection) a3;
      object a4 = (object) this.VerifyingKeyStore;
      ValueUtilities.DisposeAndNull(ref a4);
      this.VerifyingKeyStore = (PgpKeyCollection) a4;
      object a5 = (object) this.FNativeDecryptingKeys;
      ValueUtilities.DisposeAndNull(ref a5);
      this.FNativeDecryptingKeys = (SBPGPKeys.TElPGPKeyring) a5;
      object a6 = (object) this.FNativeVerifyingKeys;
      ValueUtilities.DisposeAndNull(ref a6);
      this.FNativeVerifyingKeys = (SBPGPKeys.TElPGPKeyring) a6;
      object a7 = (object) this.SignatureResults2;
      ValueUtilities.DisposeAndNull(ref a7);
      this.SignatureResults2 = (NativeSignatureList) a7;
      object a8 = (object) this.SessionState2;
      ValueUtilities.DisposeAndNull(ref a8);
      this.SessionState2 = (ExternalCryptoSettings) a8;
      base.DisposeManaged();
    }

    public static void RegisterFactory() => PgpReaderComponent.RegisterFactoryInstance(PgpReaderComponent.PgpReaderFactory.Instance94);

    public static void UnregisterFactory() => PgpReaderComponent.UnregisterFactoryInstance(PgpReaderComponent.PgpReaderFactory.Instance94);

    /// <summary>
    /// Checks the inputs, then decrypts and verifies. The input needs a file name, a stream or
    /// non-empty bytes; a file name together with a stream is rejected, a named file must exist,
    /// and an output file name together with an output stream is rejected. When a file name is set
    /// it takes precedence over InputBytes.
    /// </summary>
    [MethodInfoAttribute("DecryptAndVerify")]
    public void DecryptAndVerify()
    {
      if (ValueUtilities.IsNullOrEmptyString(this.InputFileName) && this.InputStream == null)
      {
        int length = this.InputBytes == null ? 0 : this.InputBytes.Length;
        if (length == 0)
          ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");
      }
      if (!ValueUtilities.IsNullOrEmptyString(this.InputFileName) && this.InputStream != null)
        ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");
      if (!ValueUtilities.IsNullOrEmptyString(this.InputFileName) && !System.IO.File.Exists(this.InputFileName))
        ValueUtilities.ThrowWithCode(28311553, "The input file does not exist");
      if (!ValueUtilities.IsNullOrEmptyString(this.OutputFileName) && this.OutputStream != null)
        ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");
      // OutputBytes is cleared up front, so a failed run never leaves the previous result behind.
      this.OutputBytes = ValueUtilities.EmptyBytes();
      this.StreamInputActive = false;
      System.IO.Stream source = (System.IO.Stream) null;
      // File input leaves StreamInputActive false, so temp data may go to disk; byte or stream
      // input sets it, so temp data stays in memory.
      if (!ValueUtilities.IsNullOrEmptyString(this.InputFileName))
        source = StreamUtils.OpenReadStream(this.InputFileName);
      else if (this.InputStream == null)
      {
        source = StreamUtils.CreateMemoryStream(this.InputBytes);
        this.StreamInputActive = true;
      }
      else
      {
        source = this.InputStream;
        this.StreamInputActive = true;
      }
      // The outer finally closes any stream opened here even if PrepareReader throws. The inner
      // one removes temp files whether or not the reader succeeds.
      try
      {
        this.PrepareReader();
        try
        {
          this.FPGPReader.DecryptAndVerify(source, 0L);
        }
        finally
        {
          this.SafeCleanup();
        }
      }
      finally
      {
        // The caller's InputStream is never disposed; only streams created from the file name or
        // from the bytes are.
        if (source != null && source != this.InputStream)
        {
          object obj = (object) source;
          ValueUtilities.DisposeAndNull(ref obj);
          source = (System.IO.Stream) obj;
        }
      }
    }

    /// <summary>
    /// Checks the signature input and the data input with the same rules as DecryptAndVerify, then
    /// verifies the signature against the data. Output settings are not consulted, and temp data
    /// always stays in memory.
    /// </summary>
    [MethodInfoAttribute("VerifyDetached")]
    public void VerifyDetached()
    {
      if (ValueUtilities.IsNullOrEmptyString(this.InputFileName) && this.InputStream == null)
      {
        int length = this.InputBytes == null ? 0 : this.InputBytes.Length;
        if (length == 0)
          ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");
      }
      if (!ValueUtilities.IsNullOrEmptyString(this.InputFileName) && this.InputStream != null)
        ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");
      if (!ValueUtilities.IsNullOrEmptyString(this.InputFileName) && !System.IO.File.Exists(this.InputFileName))
        ValueUtilities.ThrowWithCode(28311553, "The input file does not exist");
      if (ValueUtilities.IsNullOrEmptyString(this.DataFileName) && this.DataStream == null)
      {
        int length = this.DataBytes == null ? 0 : this.DataBytes.Length;
        if (length == 0)
          ValueUtilities.ThrowWithCode(1048578, "Neither data filename nor a data stream have been provided");
      }
      if (!ValueUtilities.IsNullOrEmptyString(this.DataFileName) && this.DataStream != null)
        ValueUtilities.ThrowWithCode(1048578, "Either data filename or data stream should be specified, but not both");
      if (!ValueUtilities.IsNullOrEmptyString(this.DataFileName) && !System.IO.File.Exists(this.DataFileName))
        ValueUtilities.ThrowWithCode(28311554, "Data file does not exist");
      // Each input comes from a file name, then a memory copy of the bytes when no stream is set,
      // then the caller's stream. The nested try blocks close the data stream first and the
      // signature stream last.
      System.IO.Stream stream1 = (System.IO.Stream) null;
      System.IO.Stream source = (System.IO.Stream) null;
      if (!ValueUtilities.IsNullOrEmptyString(this.InputFileName))
        stream1 = StreamUtils.OpenReadStream(this.InputFileName);
      else if (this.InputStream == null)
        stream1 = StreamUtils.CreateMemoryStream(this.InputBytes);
      else
        stream1 = this.InputStream;
      try
      {
        if (!ValueUtilities.IsNullOrEmptyString(this.DataFileName))
          source = StreamUtils.OpenReadStream(this.DataFileName);
        else if (this.DataStream == null)
          source = StreamUtils.CreateMemoryStream(this.DataBytes);
        else
          source = this.DataStream;
        try
        {
          this.StreamInputActive = true;
          this.PrepareReader();
          try
          {
            this.FPGPReader.VerifyDetached(stream1, source, 0L, 0L);
          }
          catch (Exception ex)
          {
            // Unlike DecryptAndVerify, exceptions from the reader go through RethrowIfError rather
            // than propagating directly.
            StreamUtils.RethrowIfError(ex);
          }
          finally
          {
            this.SafeCleanup();
          }
        }
        finally
        {
          if (source != null && source != this.DataStream)
          {
            object obj = (object) source;
            ValueUtilities.DisposeAndNull(ref obj);
            source = (System.IO.Stream) obj;
          }
        }
      }
      finally
      {
        if (stream1 != null && stream1 != this.InputStream)
        {
          object obj = (object) stream1;
          ValueUtilities.DisposeAndNull(ref obj);
          stream1 = (System.IO.Stream) obj;
        }
      }
    }

    /// <summary>
    /// Each public property below delegates to the matching Get/Set method above.
    /// </summary>
    public PgpKeyCollection DecryptingKeys
    {
      get
      {
        return this.GetDecryptingKeys();
      }
      set
      {
        this.SetDecryptingKeys(value);
      }
    }

    public PgpKeyCollection VerifyingKeys
    {
      get
      {
        return this.GetVerifyingKeys();
      }
      set
      {
        this.SetVerifyingKeys(value);
      }
    }

    public string KeyPassphrase
    {
      get
      {
        return this.GetKeyPassphrase();
      }
      set
      {
        this.SetKeyPassphrase(value);
      }
    }

    public string Passphrase
    {
      get
      {
        return this.GetPassphrase();
      }
      set
      {
        this.SetPassphrase(value);
      }
    }

    public long ProcessedLength
    {
      get
      {
        return this.ReadProcessedLength();
      }
    }

    public bool IsProtected
    {
      get
      {
        return this.CheckProtected();
      }
    }

    public bool IsCompressed
    {
      get
      {
        return this.CheckCompressed();
      }
    }

    public NativeSignatureList SignatureResults
    {
      get
      {
        return this.GetSignatureResults();
      }
    }

    public ExternalCryptoSettings SessionState
    {
      get
      {
        return this.GetSessionState();
      }
    }

    public string OpaqueSetting2
    {
      get
      {
        return this.GetOpaqueSetting();
      }
      set
      {
        this.SetOpaqueSetting(value);
      }
    }

    /// <summary>
    /// Each event accessor below combines or removes the subscriber on its handler field using
    /// Delegate.Combine and Delegate.Remove; removing a handler that is not subscribed leaves the
    /// field unchanged.
    /// </summary>
    [EventInfoAttribute("EncryptionInfo")]
    public event DecryptionInfoEventHandler EncryptionInfo
    {
      add
      {
        this.EncryptionInfoHandler = (DecryptionInfoEventHandler) Delegate.Combine((Delegate) this.EncryptionInfoHandler, (Delegate) value);
      }
      remove
      {
        this.EncryptionInfoHandler = (DecryptionInfoEventHandler) Delegate.Remove((Delegate) this.EncryptionInfoHandler, (Delegate) value);
      }
    }

    [EventInfoAttribute("FileExtractionStart")]
    public event FileSkipEvent FileExtractionStart
    {
      add
      {
        this.FileExtractionStartHandler = (FileSkipEvent) Delegate.Combine((Delegate) this.FileExtractionStartHandler, (Delegate) value);
      }
      remove
      {
        this.FileExtractionStartHandler = (FileSkipEvent) Delegate.Remove((Delegate) this.FileExtractionStartHandler, (Delegate) value);
      }
    }

    [EventInfoAttribute("FileExtractionFinish")]
    public event FileTimestampEvent FileExtractionFinish
    {
      add
      {
        this.FileExtractionFinishHandler = (FileTimestampEvent) Delegate.Combine((Delegate) this.FileExtractionFinishHandler, (Delegate) value);
      }
      remove
      {
        this.FileExtractionFinishHandler = (FileTimestampEvent) Delegate.Remove((Delegate) this.FileExtractionFinishHandler, (Delegate) value);
      }
    }

    [EventInfoAttribute("KeyPassphraseNeeded")]
    public event KeyPassphraseEvent KeyPassphraseNeeded
    {
      add
      {
        this.KeyPassphraseNeededHandler = (KeyPassphraseEvent) Delegate.Combine((Delegate) this.KeyPassphraseNeededHandler, (Delegate) value);
      }
      remove
      {
        this.KeyPassphraseNeededHandler = (KeyPassphraseEvent) Delegate.Remove((Delegate) this.KeyPassphraseNeededHandler, (Delegate) value);
      }
    }

    [EventInfoAttribute("PassphraseNeeded")]
    public event PassphraseEvent PassphraseNeeded
    {
      add
      {
        this.PassphraseNeededHandler = (PassphraseEvent) Delegate.Combine((Delegate) this.PassphraseNeededHandler, (Delegate) value);
      }
      remove
      {
        this.PassphraseNeededHandler = (PassphraseEvent) Delegate.Remove((Delegate) this.PassphraseNeededHandler, (Delegate) value);
      }
    }

    [EventInfoAttribute("Progress")]
    public event ProgressEventHandler2 Progress
    {
      add
      {
        this.ProgressHandler = (ProgressEventHandler2) Delegate.Combine((Delegate) this.ProgressHandler, (Delegate) value);
      }
      remove
      {
        this.ProgressHandler = (ProgressEventHandler2) Delegate.Remove((Delegate) this.ProgressHandler, (Delegate) value);
      }
    }

    [EventInfoAttribute("Signed")]
    public event PgpSignatureEvent Signed
    {
      add
      {
        this.SignedHandler = (PgpSignatureEvent) Delegate.Combine((Delegate) this.SignedHandler, (Delegate) value);
      }
      remove
      {
        this.SignedHandler = (PgpSignatureEvent) Delegate.Remove((Delegate) this.SignedHandler, (Delegate) value);
      }
    }

    [EventInfoAttribute("MultipleFilesFound")]
    public event TarFileEvent MultipleFilesFound
    {
      add
      {
        this.MultipleFilesFoundHandler = (TarFileEvent) Delegate.Combine((Delegate) this.MultipleFilesFoundHandler, (Delegate) value);
      }
      remove
      {
        this.MultipleFilesFoundHandler = (TarFileEvent) Delegate.Remove((Delegate) this.MultipleFilesFoundHandler, (Delegate) value);
      }
    }

    /// <summary>
    /// The factory singleton doubles as this component's value converter for config parsing and
    /// formatting.
    /// </summary>
    public override ComponentBase.ValueConverter GetConverter() => PgpReaderComponent.PgpReaderFactory.Instance94;

    /// <summary>
    /// The converter argument is not used; both static helpers act on
    /// ProviderSettings.ProviderFactory.Instance.
    /// </summary>
    public static void RegisterFactoryInstance(ComponentBase.ValueConverter converter) => ProviderSettings.ProviderFactory.Instance.Open2();

    public static void UnregisterFactoryInstance(ComponentBase.ValueConverter converter) => ProviderSettings.ProviderFactory.Instance.Close2();

    /// <summary>
    /// Finds the first store entry whose NativeSecretKey has the same key ID and a non-empty
    /// passphrase, and copies that passphrase onto the native key. Entries without a secret key, or
    /// with an empty passphrase, are skipped, and when nothing matches the key keeps its current
    /// passphrase.
    /// </summary>
    internal void CopyMatchingPassphrase(SBPGPKeys.TElPGPCustomSecretKey NativeKey)
    {
      byte[] keyId = NativeKey.KeyID();
      for (int index1 = 0; index1 <= this.DecryptingKeyStore.Count - 1; ++index1)
      {
        if (this.DecryptingKeyStore[index1].NativeSecretKey != null)
        {
          byte[] keyid = this.DecryptingKeyStore[index1].NativeSecretKey.KeyID();
          bool matches;
          if (SBPGPUtils.__Global.CompareKeyID(keyid, keyId))
          {
            string passphrase = this.DecryptingKeyStore[index1].NativeSecretKey.Passphrase;
            int num = passphrase == null ? 0 : passphrase.Length;
            matches = num > 0;
          }
          else
            matches = false;
          if (matches)
          {
            NativeKey.Passphrase = this.DecryptingKeyStore[index1].NativeSecretKey.Passphrase;
            break;
          }
        }
      }
    }

    /// <summary>
    /// Creates PgpReaderComponent instances. Its single Instance94 is built in the static
    /// constructor, and Open2 and Close2 route to the outer class's registration helpers.
    /// </summary>
    public class PgpReaderFactory : ProviderSettings.ProviderFactory
    {
      public static readonly PgpReaderComponent.PgpReaderFactory Instance94;

      protected internal PgpReaderFactory()
      {
      }

      static PgpReaderFactory() => PgpReaderComponent.PgpReaderFactory.Instance94 = new PgpReaderComponent.PgpReaderFactory();

      public override Type GetComponentType() => typeof (PgpReaderComponent);

      public override object CreateComponent(object owner, object context) => (object) new PgpReaderComponent(owner, context);

      public override void Open2() => PgpReaderComponent.RegisterFactoryInstance(this);

      public override void Close2() => PgpReaderComponent.UnregisterFactoryInstance(this);
    }
  }
}
