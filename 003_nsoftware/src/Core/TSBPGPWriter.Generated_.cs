/*
 * Wraps a TElPGPWriter so callers can set input, output, keys and options as properties and then
 * call ClearTextSign, Encrypt, EncryptAndSign or Sign. Each operation first validates the input
 * and output choices. It then opens streams, or lists a folder's files when the input path is an
 * existing directory, and calls PrepareWriter to copy the selected key entries into two native
 * keyrings and choose the encryption type. After the writer runs, temporary files are deleted, and
 * a memory output is copied into OutputData when no output file or stream was given. The writer's
 * passphrase, progress and temporary-stream callbacks are forwarded to an event sink taken from
 * the owner, and ResetState rebuilds the writer and restores defaults.
 */
using System;
using SBPGPKeys;
using SBDiskFSAdapter;
using Pgp;
using SBStringList;
using SBCustomFSAdapter;
using SBPGPStreams;
using SBConstants;
using System.Collections.Generic;
using System.IO;
namespace Core
{
		/// <summary>Use TElPGPWriter to create PGP-encrypted files</summary>
		[TypeInfo("PGPWriter", 516, "")]
		public class PgpFileWriter : ProviderSettings
		{
			/// <summary>
			/// Backing delegate for KeyPassphraseNeeded, changed only through the event accessors
			/// below.
			/// </summary>
			protected internal KeyPassphraseEvent KeyPassphraseHandlers;

			protected internal ProgressEventHandler2 ProgressHandlers;

			/// <summary>
			/// Target of the forwarded passphrase and progress callbacks. It is set in the
			/// constructor only when the owner implements IKeyPassphraseEvents2; while it is null,
			/// both callbacks leave the writer's ref arguments as they came in.
			/// </summary>
			protected internal IKeyPassphraseEvents2 EventSink;

			/// <summary>
			/// The wrapped writer. ResetState replaces it with a new instance, so every option
			/// stored on it (armor, compression, algorithms, passphrases, config values) reverts at
			/// that point.
			/// </summary>
			protected internal TElPGPWriter FPGPWriter;

			/// <summary>
			/// Extra settings object, reset by ResetState, disposed by DisposeManaged and exposed
			/// through CurrentState.
			/// </summary>
			protected internal ExternalCryptoSettings State;

			/// <summary>
			/// Working collection of encrypting key entries. SetEncryptingKeys copies into it, and
			/// PrepareWriter reads from it.
			/// </summary>
			protected internal PgpKeyCollection EncryptingKeyEntries;

			/// <summary>
			/// Value returned by the EncryptingKeys getter: either EncryptingKeyEntries itself or
			/// null after null was assigned.
			/// </summary>
			protected internal PgpKeyCollection EncryptingKeySource;

			protected internal PgpKeyCollection SigningKeyEntries;

			protected internal PgpKeyCollection SigningKeySource;

			/// <summary>
			/// Keyring attached to the writer as its encrypting keys. PrepareWriter clears and
			/// refills it in place on every run, because the writer holds this same instance.
			/// </summary>
			protected internal TElPGPKeyring FNativeEncryptingKeys;

			/// <summary>
			/// Keyring attached to the writer as its signing keys, refilled in place by
			/// PrepareWriter like the encrypting keyring.
			/// </summary>
			protected internal TElPGPKeyring FNativeSigningKeys;

			/// <summary>
			/// Folder for temporary files, "" by default and settable through the TempPath config
			/// value.
			/// </summary>
			protected internal string TempPath;

			/// <summary>
			/// Passphrase prompts allowed per key, 3 by default. A value of 0 lets the passphrase
			/// callback prompt without limit.
			/// </summary>
			protected internal int PasswordAttempts;

			protected internal bool UseTempFiles;

			/// <summary>
			/// Prompts left for the key named in LastKeyId. It is refilled from PasswordAttempts
			/// whenever a different key asks.
			/// </summary>
			protected internal int RemainingPasswordAttempts;

			/// <summary>
			/// Key ID string of the last key that asked for a passphrase. PrepareWriter clears it
			/// so counting restarts on every operation.
			/// </summary>
			protected internal string LastKeyId;

			protected internal string Label2;

			/// <summary>
			/// Set when the input stream was built from InputBytes. HandleTemporaryStream then uses
			/// memory instead of temp files; each operation resets it to false before opening
			/// input.
			/// </summary>
			protected internal bool InputFromMemory;

			/// <summary>
			/// Paths of temp files created for the current operation, deleted when the operation
			/// ends.
			/// </summary>
			protected internal TElStringList FTempFiles;

			protected internal byte[] InputBytes;

			protected internal string InputFilePath;

			protected internal Stream InputStreamSource;

			/// <summary>
			/// Result bytes of the last operation when neither an output file nor an output stream
			/// was set; emptied at the start of every operation.
			/// </summary>
			protected internal byte[] OutputData;

			protected internal string OutputFilePath;

			protected internal Stream OutputStreamTarget;

			[EventInfo("KeyPassphraseNeeded")]
			public event KeyPassphraseEvent KeyPassphraseNeeded
			{
				add
				{
					// Delegate.Combine on a null field yields just the new handler, so the first
					// subscriber needs no special case.
					this.KeyPassphraseHandlers = (KeyPassphraseEvent)Delegate.Combine(this.KeyPassphraseHandlers, value);
				}
				remove
				{
					this.KeyPassphraseHandlers = (KeyPassphraseEvent)Delegate.Remove(this.KeyPassphraseHandlers, value);
				}
			}

			[EventInfo("Progress")]
			public event ProgressEventHandler2 Progress
			{
				add
				{
					this.ProgressHandlers = (ProgressEventHandler2)Delegate.Combine(this.ProgressHandlers, value);
				}
				remove
				{
					this.ProgressHandlers = (ProgressEventHandler2)Delegate.Remove(this.ProgressHandlers, value);
				}
			}

			/// <summary>
			/// Clears the key collections, keyrings, temp-file list and state, then disposes the
			/// old writer and builds a fresh one wired to the two keyrings and the three callbacks.
			/// Because the writer is new, its own options return to its defaults, and the fields
			/// below are reset explicitly. Paths in FTempFiles are dropped from the list by this
			/// clear, not deleted.
			/// </summary>
			internal void ResetState()
			{
				this.EncryptingKeyEntries.Clear();
				this.SigningKeyEntries.Clear();
				this.FNativeEncryptingKeys.Clear();
				this.FNativeSigningKeys.Clear();
				this.FTempFiles.Clear();
				this.State.ResetDefaults();
				if (this.FPGPWriter != null)
				{
					// DisposeAndNull takes a ref object, so the field goes through a local and the
					// result is cast back.
					object obj = this.FPGPWriter;
					ValueUtilities.DisposeAndNull(ref obj);
					this.FPGPWriter = (TElPGPWriter)obj;
				}
				// The writer keeps these keyring references, which is why PrepareWriter fills the
				// keyrings rather than assigning new ones.
				this.FPGPWriter = new TElPGPWriter(null);
				this.FPGPWriter.EncryptingKeys = this.FNativeEncryptingKeys;
				this.FPGPWriter.SigningKeys = this.FNativeSigningKeys;
				this.FPGPWriter.OnKeyPassphrase += this.tsbPGPKeyPassphraseEventCallback;
				this.FPGPWriter.OnProgress += this.HandleProgress;
				this.FPGPWriter.OnTemporaryStream += this.HandleTemporaryStream;
				this.TempPath = "";
				this.Label2 = "";
				// Temp files are on by default; HandleTemporaryStream still uses memory when the
				// input came from InputBytes.
				this.UseTempFiles = true;
				this.PasswordAttempts = 3;
				this.InputBytes = ValueUtilities.EmptyBytes();
				this.InputFilePath = ValueUtilities.Empty();
				this.InputStreamSource = null;
				this.OutputData = ValueUtilities.EmptyBytes();
				this.OutputFilePath = ValueUtilities.Empty();
				this.OutputStreamTarget = null;
			}

			/// <summary>
			/// Appends to FileList the folder-prefixed FullName of every entry of type sftFile
			/// returned by enumerating ASourceFolder with mask "*". A missing folder or a nonzero
			/// enumeration result raises a coded error before anything is added.
			/// </summary>
			protected internal void GetFileList(string ASourceFolder, TElStringList FileList)
			{
				TElDiskFileSystemAdapter telDiskFileSystemAdapter = new TElDiskFileSystemAdapter();
				TElVFSEntryInformationList telVFSEntryInformationList = null;
				try
				{
					if (!telDiskFileSystemAdapter.DirectoryExists(ASourceFolder))
					{
						ValueUtilities.ThrowWithCode(27262977, "The source folder does not exist");
					}
					int enumResult = telDiskFileSystemAdapter.EnumDirectoryEntries(ASourceFolder, new string('*', 1), true, out telVFSEntryInformationList);
					if (enumResult != 0)
					{
						ValueUtilities.ThrowWithCode(enumResult, "Failed to enumerate directory");
					}
					string folderPath = ASourceFolder;
					int folderLength;
					if (folderPath != null)
					{
						folderLength = folderPath.Length;
					}
					else
					{
						folderLength = 0;
					}
					// A separator is appended only when the path ends with neither separator
					// character. For example, "in" becomes "in" plus PathSeparator, so entry
					// "a.txt" yields "in" + separator + "a.txt", while a path already ending in
					// either separator is left as is. An empty path gets no prefix at all.
					if (folderLength > 0 && !SBStrUtils.__Global.StringEndsWith(folderPath, new string(telDiskFileSystemAdapter.PathSeparator, 1)) && !SBStrUtils.__Global.StringEndsWith(folderPath, new string(telDiskFileSystemAdapter.PathSeparator2, 1)))
					{
						folderPath += new string(telDiskFileSystemAdapter.PathSeparator, 1);
					}
					for (int i = 0; i < telVFSEntryInformationList.Count; i++)
					{
						if (telVFSEntryInformationList[i].FileType == TSBFileType.sftFile)
						{
							FileList.Add(folderPath + telVFSEntryInformationList[i].FullName);
						}
					}
				}
				finally
				{
					// Runs on success and after the coded throws above, so neither the adapter nor
					// the entry list outlives the call.
					object obj = telDiskFileSystemAdapter;
					ValueUtilities.DisposeAndNull(ref obj);
					telDiskFileSystemAdapter = (TElDiskFileSystemAdapter)obj;
					object obj2 = telVFSEntryInformationList;
					ValueUtilities.DisposeAndNull(ref obj2);
					telVFSEntryInformationList = (TElVFSEntryInformationList)obj2;
				}
			}

			/// <summary>
			/// Works in two passes for each key kind. First it adds the native keys of qualifying
			/// entries to a keyring and records their long key IDs. Then it walks every key and
			/// subkey in that keyring, enabling those whose ID is recorded and disabling the rest.
			/// Finally the encryption type is chosen: with no encrypting key enabled it is
			/// etPassphrase; otherwise an empty Passphrase gives etPublicKey and a nonempty one,
			/// such as "x", gives etBoth.
			/// </summary>
			protected internal void PrepareWriter()
			{
				PgpFileWriter.KeySelection selection = new PgpFileWriter.KeySelection
				{
					Owner = this
				};
				// Cleared so the first passphrase request of this run refills
				// RemainingPasswordAttempts.
				this.LastKeyId = "";
				this.FNativeEncryptingKeys.Clear();
				this.FNativeSigningKeys.Clear();
				selection.KeyIDs = new TElStringList();
				try
				{
					for (int i = 0; i < this.EncryptingKeyEntries.Count; i++)
					{
						// An entry is skipped unless both of these flags are set. Which native key
						// supplies its public part depends on IsSubkey and IsSecret, as they stand.
						if (this.EncryptingKeyEntries[i].Enabled && this.EncryptingKeyEntries[i].CanEncrypt)
						{
							// For a subkey entry, the main key (secret first, then public) goes
							// into the keyring with all its subkeys. The entry's own LongKeyId
							// then decides, in the second pass, which of those keys stays enabled.
							TElPGPPublicKey publicKey = null;
							if (!this.EncryptingKeyEntries[i].IsSubkey)
							{
								if (this.EncryptingKeyEntries[i].IsSecret)
								{
									publicKey = (this.EncryptingKeyEntries[i].NativeSecretKey as TElPGPSecretKey).PublicKey;
								}
								else
								{
									publicKey = (this.EncryptingKeyEntries[i].NativePublicKey as TElPGPPublicKey);
								}
							}
							else if (this.EncryptingKeyEntries[i].NativeMainSecretKey != null)
							{
								publicKey = this.EncryptingKeyEntries[i].NativeMainSecretKey.PublicKey;
							}
							else if (this.EncryptingKeyEntries[i].NativeMainPublicKey != null)
							{
								publicKey = this.EncryptingKeyEntries[i].NativeMainPublicKey;
							}
							// When no native key could be found, nothing is added and the entry's
							// ID is not recorded.
							if (publicKey != null)
							{
								this.FNativeEncryptingKeys.AddPublicKey(publicKey);
								// Each ID is recorded once. Because ApplyPublicKey removes an ID
								// when it matches, only the first key in keyring order with that
								// ID is enabled, and later ones with the same ID are disabled.
								if (selection.KeyIDs.IndexOf(this.EncryptingKeyEntries[i].LongKeyId) < 0)
								{
									selection.KeyIDs.Add(this.EncryptingKeyEntries[i].LongKeyId);
								}
							}
						}
					}
					// Only this encrypting pass can set KeysChanged; ApplySecretKey never touches
					// it, so signing keys do not affect the encryption type.
					selection.KeysChanged = false;
					// Each main key is applied before its subkeys, in keyring order.
					for (int j = 0; j < this.FNativeEncryptingKeys.PublicCount; j++)
					{
						PgpFileWriter.ApplyPublicKey(ref selection, this.FNativeEncryptingKeys[j]);
						for (int k = 0; k < this.FNativeEncryptingKeys[j].SubkeyCount; k++)
						{
							PgpFileWriter.ApplyPublicKey(ref selection, this.FNativeEncryptingKeys[j][k]);
						}
					}
					// Cleared so IDs left over from the encrypting pass, those no key matched,
					// cannot enable signing keys.
					selection.KeyIDs.Clear();
					for (int l = 0; l < this.SigningKeyEntries.Count; l++)
					{
						// Signing entries are filtered by their native secret key's Enabled flag,
						// unlike encrypting entries, which use the entry's Enabled and CanEncrypt
						// flags.
						if (this.SigningKeyEntries[l].NativeSecretKey != null && this.SigningKeyEntries[l].NativeSecretKey.Enabled)
						{
							// A full secret key is added directly. Any other secret key adds its
							// main secret key instead, and is skipped, with no ID recorded, when
							// it has none.
							if (this.SigningKeyEntries[l].NativeSecretKey is TElPGPSecretKey)
							{
								this.FNativeSigningKeys.AddSecretKey(this.SigningKeyEntries[l].NativeSecretKey as TElPGPSecretKey);
							}
							else
							{
								if (this.SigningKeyEntries[l].NativeMainSecretKey == null)
								{
									continue;
								}
								this.FNativeSigningKeys.AddSecretKey(this.SigningKeyEntries[l].NativeMainSecretKey);
							}
							if (selection.KeyIDs.IndexOf(this.SigningKeyEntries[l].LongKeyId) < 0)
							{
								selection.KeyIDs.Add(this.SigningKeyEntries[l].LongKeyId);
							}
						}
					}
					// Same enable-or-disable pass as for encryption. ApplySecretKey also copies a
					// nonempty passphrase from a matching signing entry onto the enabled key.
					for (int m = 0; m < this.FNativeSigningKeys.SecretCount; m++)
					{
						PgpFileWriter.ApplySecretKey(ref selection, this.FNativeSigningKeys.get_SecretKeys(m));
						for (int n = 0; n < this.FNativeSigningKeys.get_SecretKeys(m).SubkeyCount; n++)
						{
							PgpFileWriter.ApplySecretKey(ref selection, this.FNativeSigningKeys.get_SecretKeys(m)[n]);
						}
					}
				}
				finally
				{
					// Disposes the ID list even if key handling throws. The struct is a local, so
					// setting KeyIDs back only affects this copy.
					object obj = selection.KeyIDs;
					ValueUtilities.DisposeAndNull(ref obj);
					selection.KeyIDs = (TElStringList)obj;
				}
				// Passphrase reads the writer's first passphrase entry, or "" when the writer has
				// none.
				if (selection.KeysChanged)
				{
					if (this.Passphrase == "")
					{
						this.FPGPWriter.EncryptionType = TSBPGPEncryptionType.etPublicKey;
					}
					else
					{
						this.FPGPWriter.EncryptionType = TSBPGPEncryptionType.etBoth;
					}
				}
				else
				{
					this.FPGPWriter.EncryptionType = TSBPGPEncryptionType.etPassphrase;
				}
				// Hands the fully prepared writer to any intercept handlers just before the
				// operation runs.
				this.RaiseIntercept(0, "PGPWriter.AfterPrepareWriter.PGPWriter", this.FPGPWriter);
			}

			/// <summary>
			/// Swallows any exception from deletion, so cleanup in a finally block cannot replace
			/// the operation's own error.
			/// </summary>
			protected internal void TryDeleteTempFiles()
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
			/// The list is cleared only after the loop finishes; if a delete throws, every recorded
			/// path stays in the list.
			/// </summary>
			protected internal void DeleteTempFiles()
			{
				for (int i = 0; i < this.FTempFiles.Count; i++)
				{
					ValueUtilities.TryDeleteFile(this.FTempFiles[i]);
				}
				this.FTempFiles.Clear();
			}

			/// <summary>
			/// Requires at least one source: a file path, a stream, or nonempty InputBytes. For
			/// example, path "", stream null and a zero-length byte array raise the first error. A
			/// path and a stream together raise the second error, while InputBytes alongside either
			/// is allowed, because OpenInputStream prefers the path and then the stream.
			/// </summary>
			protected internal void ValidateInput()
			{
				if (ValueUtilities.IsNullOrEmptyString(this.InputFilePath) && this.InputStreamSource == null)
				{
					byte[] inputBytes = this.InputBytes;
					int inputLength;
					if (inputBytes == null)
					{
						inputLength = 0;
					}
					else
					{
						inputLength = inputBytes.Length;
					}
					if (inputLength == 0)
					{
						ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");
					}
				}
				if (!ValueUtilities.IsNullOrEmptyString(this.InputFilePath) && this.InputStreamSource != null)
				{
					ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");
				}
			}

			/// <summary>
			/// Only setting both targets is rejected. Setting neither sends the result to memory
			/// and then to OutputData.
			/// </summary>
			protected internal void ValidateOutput()
			{
				if (!ValueUtilities.IsNullOrEmptyString(this.OutputFilePath) && this.OutputStreamTarget != null)
				{
					ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");
				}
			}

			/// <summary>
			/// Same enumeration and prefixing as GetFileList, but over InputFilePath into a new
			/// list that the caller owns and must dispose. If anything throws, the list is disposed
			/// before the exception is passed to RethrowIfError.
			/// </summary>
			protected internal TElStringList ListFiles()
			{
				TElStringList fileList = new TElStringList();
				object obj;
				try
				{
					TElDiskFileSystemAdapter telDiskFileSystemAdapter = new TElDiskFileSystemAdapter();
					TElVFSEntryInformationList telVFSEntryInformationList = null;
					try
					{
						if (!telDiskFileSystemAdapter.DirectoryExists(this.InputFilePath))
						{
							ValueUtilities.ThrowWithCode(27262977, "The source folder does not exist");
						}
						int enumResult = telDiskFileSystemAdapter.EnumDirectoryEntries(this.InputFilePath, new string('*', 1), true, out telVFSEntryInformationList);
						if (enumResult != 0)
						{
							ValueUtilities.ThrowWithCode(enumResult, "Failed to enumerate directory");
						}
						string folderPath = this.InputFilePath;
						int folderLength;
						if (folderPath != null)
						{
							folderLength = folderPath.Length;
						}
						else
						{
							folderLength = 0;
						}
						if (folderLength > 0 && !SBStrUtils.__Global.StringEndsWith(folderPath, new string(telDiskFileSystemAdapter.PathSeparator, 1)) && !SBStrUtils.__Global.StringEndsWith(folderPath, new string(telDiskFileSystemAdapter.PathSeparator2, 1)))
						{
							folderPath += new string(telDiskFileSystemAdapter.PathSeparator, 1);
						}
						for (int i = 0; i < telVFSEntryInformationList.Count; i++)
						{
							if (telVFSEntryInformationList[i].FileType == TSBFileType.sftFile)
							{
								fileList.Add(folderPath + telVFSEntryInformationList[i].FullName);
							}
						}
					}
					finally
					{
						obj = telDiskFileSystemAdapter;
						ValueUtilities.DisposeAndNull(ref obj);
						telDiskFileSystemAdapter = (TElDiskFileSystemAdapter)obj;
						obj = telVFSEntryInformationList;
						ValueUtilities.DisposeAndNull(ref obj);
						telVFSEntryInformationList = (TElVFSEntryInformationList)obj;
					}
				}
				catch (Exception ex)
				{
					obj = fileList;
					ValueUtilities.DisposeAndNull(ref obj);
					fileList = (TElStringList)obj;
					StreamUtils.RethrowIfError(ex);
				}
				return fileList;
			}

			/// <summary>
			/// Preference order is file path, then the caller's stream, then a memory stream over
			/// InputBytes. Only the memory case sets InputFromMemory. The caller's stream is
			/// returned as is, and ReleaseInputStream leaves it open.
			/// </summary>
			protected internal Stream OpenInputStream()
			{
				if (!ValueUtilities.IsNullOrEmptyString(this.InputFilePath))
				{
					// A path naming a directory also fails this check, which is how ClearTextSign,
					// the one operation without a folder branch, treats folder input.
					if (!File.Exists(this.InputFilePath))
					{
						ValueUtilities.ThrowWithCode(28311553, "The input file does not exist");
					}
					return StreamUtils.OpenReadStream(this.InputFilePath);
				}
				Stream stream;
				if (this.InputStreamSource == null)
				{
					stream = StreamUtils.CreateMemoryStream(this.InputBytes);
					this.InputFromMemory = true;
				}
				else
				{
					stream = this.InputStreamSource;
				}
				return stream;
			}

			/// <summary>
			/// Same preference as the input: file, then the caller's stream, then a new
			/// MemoryStream. The operations read the memory stream into OutputData, and
			/// ReleaseOutputStream disposes it.
			/// </summary>
			protected internal Stream OpenOutputStream()
			{
				Stream result;
				if (!ValueUtilities.IsNullOrEmptyString(this.OutputFilePath))
				{
					result = StreamUtils.CreateWriteStream(this.OutputFilePath);
				}
				else
				{
					if (this.OutputStreamTarget == null)
					{
						result = new MemoryStream();
					}
					else
					{
						result = this.OutputStreamTarget;
					}
				}
				return result;
			}

			/// <summary>
			/// Disposes only streams this class opened; the caller's InputStreamSource is left open
			/// for the caller, and null is ignored.
			/// </summary>
			protected internal void ReleaseInputStream(ref Stream a)
			{
				if (a == null || a == this.InputStreamSource)
				{
					return;
				}
				object obj = a;
				ValueUtilities.DisposeAndNull(ref obj);
				a = (Stream)obj;
			}

			/// <summary>
			/// Same rule for output: the caller's OutputStreamTarget is never disposed here.
			/// </summary>
			protected internal void ReleaseOutputStream(ref Stream a)
			{
				if (a == null || a == this.OutputStreamTarget)
				{
					return;
				}
				object obj = a;
				ValueUtilities.DisposeAndNull(ref obj);
				a = (Stream)obj;
			}

			/// <summary>
			/// Counts prompts per key. A key ID different from LastKeyId refills the counter, and
			/// each prompt decrements it. With PasswordAttempts 3, the same key is prompted with
			/// the counter at 3, 2 and 1, and the fourth request sets Cancel. With 0, the first
			/// condition always holds, so prompting never stops and the counter goes negative.
			/// </summary>
			protected internal void tsbPGPKeyPassphraseEventCallback(object Sender, TElPGPCustomSecretKey Key, ref string Passphrase, ref bool Cancel)
			{
				if (this.EventSink != null)
				{
					string keyId = SBPGPUtils.__Global.KeyID2Str(Key.KeyID(), true);
					if (!SBStrUtils.__Global.StringEquals(this.LastKeyId, keyId, true))
					{
						this.LastKeyId = keyId;
						this.RemainingPasswordAttempts = this.PasswordAttempts;
					}
					if (this.PasswordAttempts == 0 || this.RemainingPasswordAttempts > 0)
					{
						this.RemainingPasswordAttempts--;
						string userName;
						// The user name comes from the first user ID of the key's public key, or
						// of its main key for a subkey, and is "" when there is none.
						if (Key is TElPGPSecretKey && (Key as TElPGPSecretKey).PublicKey != null && (Key as TElPGPSecretKey).PublicKey.UserIDCount > 0)
						{
							userName = (Key as TElPGPSecretKey).PublicKey.get_UserIDs(0).Name;
						}
						else if (Key is TElPGPSecretSubkey && (Key as TElPGPSecretSubkey).Supkey != null && (Key as TElPGPSecretSubkey).Supkey.PublicKey != null && (Key as TElPGPSecretSubkey).Supkey.PublicKey.UserIDCount > 0)
						{
							userName = (Key as TElPGPSecretSubkey).Supkey.PublicKey.get_UserIDs(0).Name;
						}
						else
						{
							userName = "";
						}
						// Passphrase and Cancel are packed so the sink can change them, then
						// unpacked back into the writer's ref arguments after the call.
						string[] passphraseBox = ValueUtilities.PackString(Passphrase);
						bool[] cancelBox = ValueUtilities.PackBool(Cancel);
						// The third argument tells the sink whether a main secret key, rather than
						// a subkey, is asking.
						this.EventSink.FireKeyPassphraseNeeded(keyId, userName, Key is TElPGPSecretKey, passphraseBox, cancelBox);
						Passphrase = ValueUtilities.UnpackString(passphraseBox);
						Cancel = ValueUtilities.UnpackBool(cancelBox);
						return;
					}
					Cancel = true;
				}
			}

			/// <summary>
			/// Passes progress to the sink. An abort flag set by the handler flows back to the
			/// writer through the ref argument.
			/// </summary>
			protected internal void HandleProgress(object sender, long fileSize, long currentOffset, ref bool Abort)
			{
				if (this.EventSink != null)
				{
					bool[] abortBox = ValueUtilities.PackBool(Abort);
					this.EventSink.FireProgress(fileSize, currentOffset, abortBox);
					Abort = ValueUtilities.UnpackBool(abortBox);
				}
			}

			/// <summary>
			/// Supplies the writer's scratch stream. A temp file under TempPath is used only when
			/// the input was not built from InputBytes and UseTempFiles is on; otherwise a
			/// MemoryStream is used. Handled is set in both cases.
			/// </summary>
			protected internal void HandleTemporaryStream(object sender, ref Stream Stream, ref bool Handled)
			{
				if (!this.InputFromMemory && this.UseTempFiles)
				{
					string tempFileName = SBStrUtils.__Global.PathConcatenate(this.TempPath, "zalreno.tmp");
					int index = 0;
					// The first free name is chosen by probing: zalreno.tmp, then zalreno1.tmp,
					// zalreno2.tmp, and so on, all under TempPath.
					while (File.Exists(tempFileName))
					{
						index++;
						tempFileName = SBStrUtils.__Global.PathConcatenate(this.TempPath, "zalreno" + ValueUtilities.IntToString(index) + ".tmp");
					}
					// The path is recorded before the stream is opened, so cleanup still tries it
					// if opening fails.
					this.FTempFiles.Add(tempFileName);
					Stream = StreamUtils.CreateReadWriteStream(tempFileName);
				}
				else
				{
					Stream = new MemoryStream();
				}
				Handled = true;
			}

			public bool GetArmor()
			{
				return this.FPGPWriter.Armor;
			}

			public void SetArmor(bool value)
			{
				this.FPGPWriter.Armor = value;
			}

			public bool GetCompress()
			{
				return this.FPGPWriter.Compress;
			}

			public void SetCompress(bool value)
			{
				this.FPGPWriter.Compress = value;
			}

			/// <summary>
			/// Converts the writer's numeric algorithm ID to its name through PgpAlgorithmMapper;
			/// the setter maps a name back to an ID.
			/// </summary>
			public string GetCompressionAlgorithm()
			{
				return PgpAlgorithmMapper.GetCompressionAlgorithmName(this.FPGPWriter.CompressionAlgorithm);
			}

			public void SetCompressionAlgorithm(string value)
			{
				this.FPGPWriter.CompressionAlgorithm = PgpAlgorithmMapper.GetCompressionAlgorithmId(value);
			}

			public int GetCompressionLevel()
			{
				return this.FPGPWriter.CompressionLevel;
			}

			public void SetCompressionLevel(int value)
			{
				this.FPGPWriter.CompressionLevel = value;
			}

			public string GetArmorBoundary()
			{
				return this.FPGPWriter.ArmorBoundary;
			}

			public void SetArmorBoundary(string value)
			{
				this.FPGPWriter.ArmorBoundary = value;
			}

			public string GetArmorHeaders()
			{
				return this.FPGPWriter.ArmorHeaders.Text;
			}

			public void SetArmorHeaders(string value)
			{
				this.FPGPWriter.ArmorHeaders.Text = value;
			}

			public string GetFilename()
			{
				return this.FPGPWriter.Filename;
			}

			public void SetFilename(string value)
			{
				this.FPGPWriter.Filename = value;
			}

			/// <summary>
			/// Returns the internal collection, or null, not the collection the caller assigned.
			/// </summary>
			public PgpKeyCollection GetEncryptingKeys()
			{
				return this.EncryptingKeySource;
			}

			/// <summary>
			/// A non-null value has its entries copied into the internal collection, so later
			/// changes to the caller's collection are not seen. Assigning the internal collection
			/// back does nothing. Null clears the entries and makes the getter return null until a
			/// non-null collection is assigned; ResetState does not restore it.
			/// </summary>
			public void SetEncryptingKeys(PgpKeyCollection value)
			{
				if (value == this.EncryptingKeySource)
				{
					return;
				}
				if (StreamUtils.IsNotNull(value))
				{
					this.EncryptingKeyEntries.CopyFrom((ObjectCollection)value);
					this.EncryptingKeySource = this.EncryptingKeyEntries;
					return;
				}
				this.EncryptingKeyEntries.Clear();
				this.EncryptingKeySource = null;
			}

			public PgpKeyCollection GetSigningKeys()
			{
				return this.SigningKeySource;
			}

			/// <summary>
			/// Same copy, no-op and null rules as SetEncryptingKeys, applied to the signing
			/// collection.
			/// </summary>
			public void SetSigningKeys(PgpKeyCollection value)
			{
				if (value == this.SigningKeySource)
				{
					return;
				}
				if (StreamUtils.IsNotNull(value))
				{
					this.SigningKeyEntries.CopyFrom((ObjectCollection)value);
					this.SigningKeySource = this.SigningKeyEntries;
					return;
				}
				this.SigningKeyEntries.Clear();
				this.SigningKeySource = null;
			}

			public string GetHashAlgorithm()
			{
				return PgpAlgorithmMapper.GetHashAlgorithmName(this.FPGPWriter.HashAlgorithm);
			}

			public void SetHashAlgorithm(string value)
			{
				this.FPGPWriter.HashAlgorithm = PgpAlgorithmMapper.GetHashAlgorithmId(value);
			}

			/// <summary>
			/// Only the writer's first passphrase is exposed, and "" is returned when its list is
			/// empty.
			/// </summary>
			public string GetPassphrase()
			{
				string result;
				if (this.FPGPWriter.Passphrases.Count > 0)
				{
					result = this.FPGPWriter.Passphrases[0];
				}
				else
				{
					result = "";
				}
				return result;
			}

			/// <summary>
			/// Replaces entry 0 or adds it to an empty list. For example, setting "a" and then "b"
			/// leaves ["b"]. Setting "" keeps an entry, and PrepareWriter treats that as no
			/// passphrase.
			/// </summary>
			public void SetPassphrase(string value)
			{
				if (this.FPGPWriter.Passphrases.Count > 0)
				{
					this.FPGPWriter.Passphrases[0] = value;
					return;
				}
				this.FPGPWriter.Passphrases.Add(value);
			}

			/// <summary>
			/// The writer's protection value is exchanged as an int through PgpAlgorithmMapper in
			/// both directions.
			/// </summary>
			public int GetProtectionType()
			{
				return PgpAlgorithmMapper.GetProtectionType(this.FPGPWriter.Protection);
			}

			public void SetProtectionType([Label("PGPProtectionType")] int value)
			{
				this.FPGPWriter.Protection = PgpAlgorithmMapper.SetProtectionType(value);
			}

			public string GetSymmetricKeyAlgorithm()
			{
				return PgpAlgorithmMapper.GetSymmetricAlgorithmName(this.FPGPWriter.SymmetricKeyAlgorithm);
			}

			public void SetSymmetricKeyAlgorithm(string value)
			{
				this.FPGPWriter.SymmetricKeyAlgorithm = PgpAlgorithmMapper.GetSymmetricAlgorithmId(value);
			}

			public bool GetInputIsText()
			{
				return this.FPGPWriter.InputIsText;
			}

			public void SetInputIsText(bool value)
			{
				this.FPGPWriter.InputIsText = value;
			}

			/// <summary>
			/// The writer's timestamp is exposed as text through FormatDateTime and set from text
			/// through ParseDateTime.
			/// </summary>
			public string GetTimestamp()
			{
				return ValueUtilities.FormatDateTime(this.FPGPWriter.Timestamp);
			}

			public void SetTimestamp(string value)
			{
				this.FPGPWriter.Timestamp = ValueUtilities.ParseDateTime(value);
			}

			public string GetLabel()
			{
				return this.Label2;
			}

			/// <summary>
			/// Kept on this object only; ResetState sets it back to "".
			/// </summary>
			public void SetLabel(string value)
			{
				this.Label2 = value;
			}

			public byte[] GetInputData()
			{
				return this.InputBytes;
			}

			/// <summary>
			/// Stored through CloneBytes, while the getter returns the stored array.
			/// </summary>
			public void SetInputData(byte[] value)
			{
				this.InputBytes = ValueUtilities.CloneBytes(value);
			}

			public string GetInputFileName()
			{
				return this.InputFilePath;
			}

			public void SetInputFileName(string value)
			{
				this.InputFilePath = value;
			}

			public Stream GetInputStream()
			{
				return this.InputStreamSource;
			}

			public void SetInputStream(Stream value)
			{
				this.InputStreamSource = value;
			}

			/// <summary>
			/// Filled only by an operation whose output went to memory.
			/// </summary>
			public byte[] GetOutputBytes()
			{
				return this.OutputData;
			}

			public string GetOutputFileName()
			{
				return this.OutputFilePath;
			}

			public void SetOutputFileName(string value)
			{
				this.OutputFilePath = value;
			}

			public Stream GetOutputStream()
			{
				return this.OutputStreamTarget;
			}

			public void SetOutputStream(Stream value)
			{
				this.OutputStreamTarget = value;
			}

			public ExternalCryptoSettings GetState()
			{
				return this.State;
			}

			/// <summary>
			/// Handles nine names, compared through EqualsIgnoreCase. The first six read writer
			/// options and the last three read fields of this class; any other name goes to the
			/// base. Values are formatted with the converter from GetConverter.
			/// </summary>
			protected internal override string GetConfig(string propName)
			{
				string result;
				if (ValueUtilities.EqualsIgnoreCase(propName, "SignBufferingMethod"))
				{
					result = this.GetConverter().FormatLong(PgpAlgorithmMapper.GetSignBufferingMethod(this.FPGPWriter.SignBufferingMethod));
				}
				else if (ValueUtilities.EqualsIgnoreCase(propName, "UseOldPackets"))
				{
					result = this.GetConverter().FormatBool(this.FPGPWriter.UseOldPackets);
				}
				else if (ValueUtilities.EqualsIgnoreCase(propName, "UseNewFeatures"))
				{
					result = this.GetConverter().FormatBool(this.FPGPWriter.UseNewFeatures);
				}
				else if (ValueUtilities.EqualsIgnoreCase(propName, "TextCompatibilityMode"))
				{
					result = this.GetConverter().FormatBool(this.FPGPWriter.TextCompatibilityMode);
				}
				else if (ValueUtilities.EqualsIgnoreCase(propName, "UndefInputLength"))
				{
					result = this.GetConverter().FormatBool(this.FPGPWriter.UndefInputLength);
				}
				else if (ValueUtilities.EqualsIgnoreCase(propName, "PreserveFilePaths"))
				{
					result = this.GetConverter().FormatBool(this.FPGPWriter.PreserveFilePaths);
				}
				else if (ValueUtilities.EqualsIgnoreCase(propName, "TempPath"))
				{
					result = this.GetConverter().FormatString(this.TempPath);
				}
				else if (ValueUtilities.EqualsIgnoreCase(propName, "PasswordAttempts"))
				{
					result = this.GetConverter().FormatLong(this.PasswordAttempts);
				}
				else if (ValueUtilities.EqualsIgnoreCase(propName, "UseTempFiles"))
				{
					result = this.GetConverter().FormatBool(this.UseTempFiles);
				}
				else
				{
					result = base.GetConfig(propName);
				}
				return result;
			}

			/// <summary>
			/// All nine values revert on ResetState: the writer options because the writer is
			/// recreated, and the three fields because ResetState sets them.
			/// </summary>
			protected internal override void SetConfig(string propName, string value)
			{
				if (ValueUtilities.EqualsIgnoreCase(propName, "SignBufferingMethod"))
				{
					this.FPGPWriter.SignBufferingMethod = PgpAlgorithmMapper.SetSignBufferingMethod(this.GetConverter().ParseIntValue(value));
					return;
				}
				if (ValueUtilities.EqualsIgnoreCase(propName, "UseOldPackets"))
				{
					this.FPGPWriter.UseOldPackets = this.GetConverter().ParseBoolValue(value);
					return;
				}
				if (ValueUtilities.EqualsIgnoreCase(propName, "UseNewFeatures"))
				{
					this.FPGPWriter.UseNewFeatures = this.GetConverter().ParseBoolValue(value);
					return;
				}
				if (ValueUtilities.EqualsIgnoreCase(propName, "TextCompatibilityMode"))
				{
					this.FPGPWriter.TextCompatibilityMode = this.GetConverter().ParseBoolValue(value);
					return;
				}
				if (ValueUtilities.EqualsIgnoreCase(propName, "UndefInputLength"))
				{
					this.FPGPWriter.UndefInputLength = this.GetConverter().ParseBoolValue(value);
					return;
				}
				if (ValueUtilities.EqualsIgnoreCase(propName, "PreserveFilePaths"))
				{
					this.FPGPWriter.PreserveFilePaths = this.GetConverter().ParseBoolValue(value);
					return;
				}
				if (ValueUtilities.EqualsIgnoreCase(propName, "TempPath"))
				{
					// TempPath goes through FormatRaw rather than a parse method.
					this.TempPath = this.GetConverter().FormatRaw(value);
					return;
				}
				if (ValueUtilities.EqualsIgnoreCase(propName, "PasswordAttempts"))
				{
					this.PasswordAttempts = this.GetConverter().ParseIntValue(value);
					return;
				}
				if (ValueUtilities.EqualsIgnoreCase(propName, "UseTempFiles"))
				{
					this.UseTempFiles = this.GetConverter().ParseBoolValue(value);
					return;
				}
				base.SetConfig(propName, value);
			}

			/// <summary>
			/// The base state is cleared first, then this class's writer, keys and defaults are
			/// rebuilt.
			/// </summary>
			protected internal override void ClearState()
			{
				base.ClearState();
				this.ResetState();
			}

			/// <summary>Initializes an instance of the component.</summary>
			public PgpFileWriter(object AOwner, object AParent) : base(AOwner, AParent)
			{
				// The sink comes only from the owner; without it, callbacks forward nothing.
				if (AOwner is IKeyPassphraseEvents2)
				{
					this.EventSink = (IKeyPassphraseEvents2)AOwner;
				}
				// The collections and keyrings must exist before ResetState, which clears them.
				// FPGPWriter starts null so ResetState skips disposing a writer.
				this.EncryptingKeyEntries = new PgpKeyCollection();
				this.SigningKeyEntries = new PgpKeyCollection();
				this.EncryptingKeySource = this.EncryptingKeyEntries;
				this.SigningKeySource = this.SigningKeyEntries;
				this.FNativeEncryptingKeys = new TElPGPKeyring(null);
				this.FNativeSigningKeys = new TElPGPKeyring(null);
				this.State = new ExternalCryptoSettings();
				this.FTempFiles = new TElStringList();
				this.FPGPWriter = null;
				this.ResetState();
			}

			/// <summary>
			/// Disposes each owned object, nulls the field and then lets the base finish. Streams
			/// supplied by the caller are not touched.
			/// </summary>
			public override void DisposeManaged()
			{
				object obj = this.FTempFiles;
				ValueUtilities.DisposeAndNull(ref obj);
				this.FTempFiles = (TElStringList)obj;
				obj = this.FPGPWriter;
				ValueUtilities.DisposeAndNull(ref obj);
				this.FPGPWriter = (TElPGPWriter)obj;
				obj = this.EncryptingKeyEntries;
				ValueUtilities.DisposeAndNull(ref obj);
				this.EncryptingKeyEntries = (PgpKeyCollection)obj;
				obj = this.SigningKeyEntries;
				ValueUtilities.DisposeAndNull(ref obj);
				this.SigningKeyEntries = (PgpKeyCollection)obj;
				obj = this.FNativeEncryptingKeys;
				ValueUtilities.DisposeAndNull(ref obj);
				this.FNativeEncryptingKeys = (TElPGPKeyring)obj;
				obj = this.FNativeSigningKeys;
				ValueUtilities.DisposeAndNull(ref obj);
				this.FNativeSigningKeys = (TElPGPKeyring)obj;
				obj = this.State;
				ValueUtilities.DisposeAndNull(ref obj);
				this.State = (ExternalCryptoSettings)obj;
				base.DisposeManaged();
			}

			/// <summary>
			/// Registers the shared factory instance, which is also the converter returned by
			/// GetConverter.
			/// </summary>
			public static void RegisterWriter()
			{
				PgpFileWriter.RegisterFactory(PgpFileWriter.PgpFileWriterFactory.Instance98);
			}

			public static void UnregisterWriter()
			{
				PgpFileWriter.UnregisterFactory(PgpFileWriter.PgpFileWriterFactory.Instance98);
			}

			/// <summary>Prepares a cleartext-signed message.</summary>
			[MethodInfo("ClearTextSign")]
			public void ClearTextSign()
			{
				// OutputData and InputFromMemory are reset, input and output are validated, and
				// input is opened before the outer try, so a failure there needs no cleanup. The
				// inner finally deletes temp files before the catch wraps any failure with a
				// message. On success, a memory output is copied to OutputData, then the outer
				// finally releases both streams, leaving caller streams open.
				this.OutputData = ValueUtilities.EmptyBytes();
				this.InputFromMemory = false;
				Stream inputStream = null;
				Stream outputStream = null;
				this.ValidateInput();
				this.ValidateOutput();
				inputStream = this.OpenInputStream();
				try
				{
					outputStream = this.OpenOutputStream();
					try
					{
						this.PrepareWriter();
						try
						{
							this.FPGPWriter.ClearTextSign(inputStream, outputStream, 0L);
						}
						finally
						{
							this.TryDeleteTempFiles();
						}
					}
					catch (Exception ex)
					{
						StreamUtils.ThrowWithMessage(ex, "Failed to sign data");
					}
					// True only when OpenOutputStream created its own MemoryStream.
					if (ValueUtilities.IsNullOrEmptyString(this.OutputFilePath) && this.OutputStreamTarget == null)
					{
						this.OutputData = StreamUtils.ReadAllBytes(outputStream);
					}
				}
				finally
				{
					this.ReleaseOutputStream(ref outputStream);
					this.ReleaseInputStream(ref inputStream);
				}
			}

			/// <summary>Encrypts a file (message).</summary>
			[MethodInfo("Encrypt")]
			public void Encrypt()
			{
				// Same flow as ClearTextSign, except that an InputFilePath naming an existing
				// directory is listed and passed to EncryptFiles under the archive name
				// "files.tar" instead of being opened as a stream.
				this.OutputData = ValueUtilities.EmptyBytes();
				this.InputFromMemory = false;
				Stream inputStream = null;
				Stream outputStream = null;
				TElStringList fileList = null;
				this.ValidateInput();
				this.ValidateOutput();
				// The directory check follows ValidateInput, so a folder path combined with an
				// input stream is still rejected.
				if (!ValueUtilities.IsNullOrEmptyString(this.InputFilePath) && Directory.Exists(this.InputFilePath))
				{
					fileList = this.ListFiles();
				}
				else
				{
					inputStream = this.OpenInputStream();
				}
				try
				{
					outputStream = this.OpenOutputStream();
					try
					{
						this.PrepareWriter();
						try
						{
							if (fileList == null)
							{
								this.FPGPWriter.Encrypt(inputStream, outputStream, 0L);
							}
							else
							{
								this.FPGPWriter.EncryptFiles(fileList, null, "files.tar", outputStream);
							}
						}
						finally
						{
							this.TryDeleteTempFiles();
						}
					}
					catch (Exception ex)
					{
						StreamUtils.ThrowWithMessage(ex, "Failed to encrypt data");
					}
					if (ValueUtilities.IsNullOrEmptyString(this.OutputFilePath) && this.OutputStreamTarget == null)
					{
						this.OutputData = StreamUtils.ReadAllBytes(outputStream);
					}
				}
				finally
				{
					this.ReleaseOutputStream(ref outputStream);
					// Exactly one of fileList and inputStream was set above, so only that one is
					// released.
					if (fileList != null)
					{
						object obj = fileList;
						ValueUtilities.DisposeAndNull(ref obj);
						fileList = (TElStringList)obj;
					}
					else
					{
						this.ReleaseInputStream(ref inputStream);
					}
				}
			}

			/// <summary>Encrypts and signs a file (message).</summary>
			[MethodInfo("EncryptAndSign")]
			public void EncryptAndSign()
			{
				// Same flow as Encrypt, using the encrypt-and-sign calls. PrepareWriter fills both
				// keyrings; a signing key gets its passphrase from a matching entry, or else the
				// writer can ask through the passphrase callback.
				this.OutputData = ValueUtilities.EmptyBytes();
				this.InputFromMemory = false;
				Stream inputStream = null;
				Stream outputStream = null;
				TElStringList fileList = null;
				this.ValidateInput();
				this.ValidateOutput();
				if (!ValueUtilities.IsNullOrEmptyString(this.InputFilePath) && Directory.Exists(this.InputFilePath))
				{
					fileList = this.ListFiles();
				}
				else
				{
					inputStream = this.OpenInputStream();
				}
				try
				{
					outputStream = this.OpenOutputStream();
					try
					{
						this.PrepareWriter();
						try
						{
							if (fileList == null)
							{
								this.FPGPWriter.EncryptAndSign(inputStream, outputStream, 0L);
							}
							else
							{
								this.FPGPWriter.EncryptAndSignFiles(fileList, null, "files.tar", outputStream);
							}
						}
						finally
						{
							this.TryDeleteTempFiles();
						}
					}
					catch (Exception ex)
					{
						StreamUtils.ThrowWithMessage(ex, "Failed to encrypt and sign data");
					}
					if (ValueUtilities.IsNullOrEmptyString(this.OutputFilePath) && this.OutputStreamTarget == null)
					{
						this.OutputData = StreamUtils.ReadAllBytes(outputStream);
					}
				}
				finally
				{
					this.ReleaseOutputStream(ref outputStream);
					if (fileList != null)
					{
						object obj = fileList;
						ValueUtilities.DisposeAndNull(ref obj);
						fileList = (TElStringList)obj;
					}
					else
					{
						this.ReleaseInputStream(ref inputStream);
					}
				}
			}

			/// <summary>Signs a file (message).</summary>
			[MethodInfo("Sign")]
			public void Sign(bool detachedSign)
			{
				// detachedSign reaches only the single-stream call; folder input goes to SignFiles
				// without it.
				this.OutputData = ValueUtilities.EmptyBytes();
				this.InputFromMemory = false;
				Stream inputStream = null;
				Stream outputStream = null;
				TElStringList fileList = null;
				this.ValidateInput();
				this.ValidateOutput();
				if (!ValueUtilities.IsNullOrEmptyString(this.InputFilePath) && Directory.Exists(this.InputFilePath))
				{
					fileList = this.ListFiles();
				}
				else
				{
					inputStream = this.OpenInputStream();
				}
				try
				{
					outputStream = this.OpenOutputStream();
					try
					{
						this.PrepareWriter();
						try
						{
							if (fileList == null)
							{
								this.FPGPWriter.Sign(inputStream, outputStream, detachedSign, 0L);
							}
							else
							{
								this.FPGPWriter.SignFiles(fileList, null, "files.tar", outputStream);
							}
						}
						finally
						{
							this.TryDeleteTempFiles();
						}
					}
					catch (Exception ex)
					{
						StreamUtils.ThrowWithMessage(ex, "Failed to sign data");
					}
					if (ValueUtilities.IsNullOrEmptyString(this.OutputFilePath) && this.OutputStreamTarget == null)
					{
						this.OutputData = StreamUtils.ReadAllBytes(outputStream);
					}
				}
				finally
				{
					this.ReleaseOutputStream(ref outputStream);
					if (fileList != null)
					{
						object obj = fileList;
						ValueUtilities.DisposeAndNull(ref obj);
						fileList = (TElStringList)obj;
					}
					else
					{
						this.ReleaseInputStream(ref inputStream);
					}
				}
			}

			/// <summary>
			///  Whether the document is armored.
			/// </summary>
			public bool Armor
			{
				get
				{
					return this.GetArmor();
				}
				set
				{
					this.SetArmor(value);
				}
			}

			/// <summary>
			///  Whether the message will be compressed.
			/// </summary>
			public bool Compress
			{
				get
				{
					return this.GetCompress();
				}
				set
				{
					this.SetCompress(value);
				}
			}

			/// <summary>
			///  Name of the compression algorithm.
			/// </summary>
			public string CompressionAlgorithm
			{
				get
				{
					return this.GetCompressionAlgorithm();
				}
				set
				{
					this.SetCompressionAlgorithm(value);
				}
			}

			/// <summary>
			///  Level of compression to be used.
			/// </summary>
			public int CompressionLevel
			{
				get
				{
					return this.GetCompressionLevel();
				}
				set
				{
					this.SetCompressionLevel(value);
				}
			}

			/// <summary>
			///  Text (boundary) of the ASCII-armored blocks.
			/// </summary>
			public string ArmorBoundary
			{
				get
				{
					return this.GetArmorBoundary();
				}
				set
				{
					this.SetArmorBoundary(value);
				}
			}

			/// <summary>
			///  The container for the ArmorHeaders of this writer.
			/// </summary>
			public string ArmorHeaders
			{
				get
				{
					return this.GetArmorHeaders();
				}
				set
				{
					this.SetArmorHeaders(value);
				}
			}

			/// <summary>
			///  The Filename property contains the filename to be used in the embedded filename field.
			/// </summary>
			public string Filename
			{
				get
				{
					return this.GetFilename();
				}
				set
				{
					this.SetFilename(value);
				}
			}

			/// <summary>
			///  Defines a list of public keyrings to use for encryption.
			/// </summary>
			public PgpKeyCollection EncryptingKeys
			{
				get
				{
					return this.GetEncryptingKeys();
				}
				set
				{
					this.SetEncryptingKeys(value);
				}
			}

			/// <summary>
			/// Defines a list of secret keyrings to use for signing.
			/// </summary>
			public PgpKeyCollection SigningKeys
			{
				get
				{
					return this.GetSigningKeys();
				}
				set
				{
					this.SetSigningKeys(value);
				}
			}

			/// <summary>
			///  Name of the signature hash algorithm.
			/// </summary>
			public string HashAlgorithm
			{
				get
				{
					return this.GetHashAlgorithm();
				}
				set
				{
					this.SetHashAlgorithm(value);
				}
			}

			/// <summary>
			/// Passphrase protecting the encryption result.
			/// </summary>
			public string Passphrase
			{
				// Reads and writes only the writer's first passphrase entry.
				get
				{
					return this.GetPassphrase();
				}
				set
				{
					this.SetPassphrase(value);
				}
			}

			/// <summary>
			/// Protection type of the PGP document.
			/// </summary>
			[Label("PGPProtectionType")]
			public int ProtectionType
			{
				get
				{
					return this.GetProtectionType();
				}
				set
				{
					this.SetProtectionType(value);
				}
			}

			/// <summary>
			///  Name of the symmetric key algorithm.
			/// </summary>
			public string SymmetricKeyAlgorithm
			{
				get
				{
					return this.GetSymmetricKeyAlgorithm();
				}
				set
				{
					this.SetSymmetricKeyAlgorithm(value);
				}
			}

			/// <summary>
			/// Specifies whether the passed in pre-signed data should be considered text data.
			/// </summary>
			public bool InputIsText
			{
				get
				{
					return this.GetInputIsText();
				}
				set
				{
					this.SetInputIsText(value);
				}
			}

			/// <summary>
			///  The timestamp to be used when creating literal data packets.
			/// </summary>
			public string Timestamp
			{
				get
				{
					return this.GetTimestamp();
				}
				set
				{
					this.SetTimestamp(value);
				}
			}

			/// <summary>
			/// Returns the settings object that ResetState resets; it is read-only here.
			/// </summary>
			public ExternalCryptoSettings CurrentState
			{
				get
				{
					return this.GetState();
				}
			}

			public string Label
			{
				get
				{
					return this.GetLabel();
				}
				set
				{
					this.SetLabel(value);
				}
			}

			/// <summary>
			///  Defines a buffer for a message to be processed.
			/// </summary>
			public byte[] InputData
			{
				get
				{
					return this.GetInputData();
				}
				set
				{
					this.SetInputData(value);
				}
			}

			/// <summary>
			///  Filename of the file to be processed.
			/// </summary>
			/// <remarks>
			///  Specifies the resource to be processed (file or a folder).
			/// </remarks>
			public string InputFileName
			{
				get
				{
					return this.GetInputFileName();
				}
				set
				{
					this.SetInputFileName(value);
				}
			}

			/// <summary>
			///  A stream to read the message from.
			/// </summary>
			public Stream InputStream
			{
				get
				{
					return this.GetInputStream();
				}
				set
				{
					this.SetInputStream(value);
				}
			}

			/// <summary>
			///  Contains the output data.
			/// </summary>
			public byte[] OutputBytes
			{
				// Empty until an operation writes its result to memory.
				get
				{
					return this.GetOutputBytes();
				}
			}

			/// <summary>
			///  Specify the filename to put data to.
			/// </summary>
			public string OutputFileName
			{
				get
				{
					return this.GetOutputFileName();
				}
				set
				{
					this.SetOutputFileName(value);
				}
			}

			/// <summary>
			///  A stream to write the message to.
			/// </summary>
			public Stream OutputStream
			{
				get
				{
					return this.GetOutputStream();
				}
				set
				{
					this.SetOutputStream(value);
				}
			}

			/// <summary>
			/// The converter is the factory singleton created in the factory's static constructor.
			/// </summary>
			public override ComponentBase.ValueConverter GetConverter()
			{
				return PgpFileWriter.PgpFileWriterFactory.Instance98;
			}

			public static void RegisterFactory(ComponentBase.ValueConverter factory)
			{
				ProviderSettings.ProviderFactory.Instance.Open2();
			}

			public static void UnregisterFactory(ComponentBase.ValueConverter factory)
			{
				ProviderSettings.ProviderFactory.Instance.Close2();
			}

			/// <summary>
			/// Enables the key only when its ID is still in KeyIDs, removing the ID so it matches
			/// once, and sets KeysChanged. For example, with KeyIDs ["A1"], key "A1" is enabled,
			/// the list empties and KeysChanged becomes true, while subkey "B2" is disabled. The
			/// selection is passed by ref because it is a struct whose changes must reach the
			/// caller.
			/// </summary>
			internal static void ApplyPublicKey(ref PgpFileWriter.KeySelection selection, TElPGPCustomPublicKey PublicKey)
			{
				string keyId = SBPGPUtils.__Global.KeyID2Str(PublicKey.KeyID(), true);
				int index = selection.KeyIDs.IndexOf(keyId);
				if (index >= 0)
				{
					PublicKey.Enabled = true;
					selection.KeyIDs.RemoveAt(index);
					selection.KeysChanged = true;
					return;
				}
				PublicKey.Enabled = false;
			}

			/// <summary>
			/// Applies the same enable-and-remove rule but never sets KeysChanged. On a match, it
			/// searches the signing entries for an enabled native key with the same key ID and
			/// copies the first nonempty passphrase found. Without one, the key's passphrase is
			/// left unchanged.
			/// </summary>
			internal static void ApplySecretKey(ref PgpFileWriter.KeySelection selection, TElPGPCustomSecretKey SecretKey)
			{
				byte[] entryKeyId = new byte[8];
				string keyId = SBPGPUtils.__Global.KeyID2Str(SecretKey.KeyID(), true);
				int index = selection.KeyIDs.IndexOf(keyId);
				if (index >= 0)
				{
					SecretKey.Enabled = true;
					selection.KeyIDs.RemoveAt(index);
					for (int i = 0; i < selection.Owner.SigningKeyEntries.Count; i++)
					{
						if (selection.Owner.SigningKeyEntries[i].NativeSecretKey != null && selection.Owner.SigningKeyEntries[i].NativeSecretKey.Enabled)
						{
							entryKeyId = selection.Owner.SigningKeyEntries[i].NativeSecretKey.KeyID();
							if (SBPGPUtils.__Global.CompareKeyID(entryKeyId, SecretKey.KeyID()))
							{
								string passphrase = selection.Owner.SigningKeyEntries[i].NativeSecretKey.Passphrase;
								int passphraseLength;
								if (passphrase == null)
								{
									passphraseLength = 0;
								}
								else
								{
									passphraseLength = passphrase.Length;
								}
								// Entries with an empty passphrase are passed over, and the search
								// continues with later entries.
								if (passphraseLength > 0)
								{
									SecretKey.Passphrase = selection.Owner.SigningKeyEntries[i].NativeSecretKey.Passphrase;
									return;
								}
							}
						}
					}
					return;
				}
				SecretKey.Enabled = false;
			}

			/// <summary>
			/// Factory that creates PgpFileWriter instances and also serves as its value converter
			/// through a single shared instance.
			/// </summary>
			public class PgpFileWriterFactory : ProviderSettings.ProviderFactory
			{
				/// <summary>
				/// The static constructor runs before Instance98 is first read, so RegisterWriter
				/// and GetConverter see the instance.
				/// </summary>
				static PgpFileWriterFactory()
				{
					PgpFileWriter.PgpFileWriterFactory.Instance98 = new PgpFileWriter.PgpFileWriterFactory();
				}

				protected internal PgpFileWriterFactory()
				{
				}

				public override Type GetComponentType()
				{
					return typeof(PgpFileWriter);
				}

				public override object CreateComponent(object a, object b)
				{
					return new PgpFileWriter(a, b);
				}

				public override void Open2()
				{
					PgpFileWriter.RegisterFactory(this);
				}

				public override void Close2()
				{
					PgpFileWriter.UnregisterFactory(this);
				}

				public static readonly PgpFileWriter.PgpFileWriterFactory Instance98;
			}

			/// <summary>
			/// State shared by PrepareWriter and the two Apply methods: the IDs still waiting to
			/// match, whether any encrypting key was enabled, and the owner, used to find signing
			/// entries' passphrases.
			/// </summary>
			internal struct KeySelection
			{
				public TElStringList KeyIDs;

				public bool KeysChanged;

				public PgpFileWriter Owner;
			}
		}
}
