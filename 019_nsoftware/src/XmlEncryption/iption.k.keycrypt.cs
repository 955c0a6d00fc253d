/*
 * Protects and unprotects a byte payload with Windows data protection, either through the classic
 * CryptProtectData/CryptUnprotectData calls or, when a protection descriptor is used, through the
 * NCrypt descriptor functions in one-shot or streaming form. Input comes from a caller stream, a
 * file path or an in-memory byte array. Output goes to a caller stream, a file or a memory stream
 * whose contents are copied into the output bytes; PrepareStreams chooses these and CloseStreams
 * releases them. ProcessAsync drives each run: it either reads everything into memory for a
 * one-shot call or feeds 256 KiB chunks to a native stream whose callback, WriteOutputChunk,
 * writes results and reports progress. Settings live in instance fields that ResetState restores,
 * and a few can also be read or written by name through ProcessSettingAsync.
 */
using System;

using nsoftware.Sys.Internal.Public;
using static nsoftware.Sys.Internal.Public.WinSSL;

using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace XmlEncryption
{
	internal sealed class DataProtector : Constants
	{
		/// <summary>
		/// Classic DPAPI entry point in crypt32; ProtectData fills every blob and the prompt struct
		/// before calling it.
		/// </summary>
		[DllImport("crypt32",EntryPoint="CryptProtectData",CharSet=CharSet.Auto)]
		private static extern Boolean CryptProtectData(ref DataProtector.DataBlob dataIn, string description, ref DataProtector.DataBlob entropy, IntPtr reserved, 
			ref DataProtector.PromptStruct prompt, Int32 flags, ref DataProtector.DataBlob dataOut); 

		/// <summary>
		/// Prompt settings passed by reference to the crypt32 calls; size must hold the marshalled
		/// size of this struct, which ProtectData and UnprotectData set with Marshal.SizeOf.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public  struct PromptStruct
		{
			public Int32 size; 
			public Int32 flags; 
			public IntPtr reserved; 
			public string dataDescription;
		}

		/// <summary>
		/// Length and pointer pair exchanged with crypt32; the callers allocate data with
		/// AllocHGlobal for inputs, and the output pointer is freed with FreeHLocal.
		/// </summary>
		public struct DataBlob
		{
			public Int32 length;
			public IntPtr data;
		}

		[DllImport("crypt32",EntryPoint="CryptUnprotectData",CharSet=CharSet.Auto)]
		private static extern Boolean CryptUnprotectData(ref DataProtector.DataBlob dataIn, ref StringBuilder description, ref DataProtector.DataBlob entropy, IntPtr reserved, 
			ref DataProtector.PromptStruct prompt, Int32 flags, ref DataProtector.DataBlob dataOut); 

		/// <summary>
		/// Held as 0 or 1 by SetStreamFlag, and passed as the prompt flag to the classic calls,
		/// where any positive value fills in the prompt.
		/// </summary>
		private Int32 streamFlag;
		private Int32 protectionFlags;
		/// <summary>
		/// Set from the input stream in PrepareStreams; -1 means the size could not be read, and
		/// AddBytesProcessed then reports a percent of -1.
		/// </summary>
		private long totalBytes;
		private long bytesProcessed;
		private bool overwrite;
		private bool closeInputStream;
		private bool closeOutputStream;
		private bool useDescriptor;
		private bool useStreamMode;
		private bool escapeDescriptor;
		private bool encodeOutput;
		/// <summary>
		/// Set at the start of ProcessAsync; PrepareStreams reads it to demand a descriptor, and
		/// WriteOutputChunk reads it to decide whether to encode each chunk.
		/// </summary>
		private bool protecting;

		private ByteBuffer3 descriptorText = new ByteBuffer3();
		private ByteBuffer3 descriptorData = new ByteBuffer3();
		private ByteBuffer3 dataDescription = new ByteBuffer3();
		private ByteBuffer3 inputBytes = new ByteBuffer3();
		private ByteBuffer3 outputBytes = new ByteBuffer3();
		private ByteBuffer3 inputPath = new ByteBuffer3();
		private ByteBuffer3 outputPath = new ByteBuffer3();

		private ByteStream inputStream = null;
		private ByteStream outputStream = null;

		private ProtectorEvents events = null;

		/// <summary>
		/// Decide whether CloseStreams closes and drops a stream: always true for streams created
		/// here, and for caller streams they copy the close settings.
		/// </summary>
		private bool ownsInputStream = false;
		private bool ownsOutputStream = false;

		private ByteBuffer3 protectionDescriptor = new ByteBuffer3();
		private ByteBuffer3 escapedDescriptor = new ByteBuffer3();

		/// <summary>
		/// Callback handed to the native stream through OpenStream; ResetState binds it to
		/// WriteOutputChunk, and keeping it in a field holds a reference to the delegate while
		/// native code can still call it.
		/// </summary>
		private event PFNCryptStreamOutputCallbackDelegate streamOutput;

		public DataProtector(Object owner, Object parent) : base(parent)
		{
			// Events are kept only when the owner implements ProtectorEvents; otherwise FireError
			// and RaiseProgress do nothing.
			if (owner is ProtectorEvents)
			{
				events = (ProtectorEvents)owner;
			}
			// These settings are set only here and by ProcessSettingAsync, so ResetState leaves
			// them as they were, apart from escapeDescriptor, which it sets back to true.
			closeInputStream = true;
			closeOutputStream = true;
			useStreamMode = false;
			escapeDescriptor = true;
			ResetState();
		}

		public byte[] GetInputBytes()
		{
			return inputBytes.xg();
		}

		public void SetInputBytes(byte[] value)
		{
			inputBytes.o(value);
		}

		public byte[] GetOutputBytes()
		{
			return outputBytes.xg();
		}

		public string GetInputPath()
		{
			return inputPath.xw();
		}

		public void SetInputPath(string value)
		{
			inputPath.v(value);
		}

		public string GetOutputPath()
		{
			return outputPath.xw();
		}

		public void SetOutputPath(string value)
		{
			outputPath.v(value);
		}

		public void SetDescriptorText(string value)
		{
			descriptorText.v(value);
		}

		public string GetDescriptorText()
		{
			return descriptorText.xw();
		}

		public void SetDescriptorData(string value)
		{
			descriptorData.v(value);
		}

		public string GetDescriptorData()
		{
			return descriptorData.xw();
		}

		public void SetDataDescription(string value)
		{
			dataDescription.v(value);
		}

		public string GetDataDescription()
		{
			return dataDescription.xw();
		}

		public void SetProtectionFlags(int value)
		{
			protectionFlags = value;
		}

		public Int32 GetProtectionFlags()
		{
			return protectionFlags;
		}

		public void SetStreamFlag(bool value)
		{
			streamFlag = ((value) ? 1 : 0);
		}

		public bool GetStreamFlag()
		{
			return streamFlag == 0 ? false : true;
		}

		public bool GetOverwrite()
		{
			return overwrite;
		}

		public void SetOverwrite(bool value)
		{
			overwrite = value;
		}

		public bool GetUseDescriptor()
		{
			return useDescriptor;
		}

		public void SetUseDescriptor(bool value)
		{
			useDescriptor = value;
		}

		public bool GetEncodeOutput()
		{
			return encodeOutput;
		}

		public void SetEncodeOutput(bool value)
		{
			encodeOutput = value;
		}

		public string GetProtectionDescriptorText()
		{
			return protectionDescriptor.xw();
		}

		public void SetProtectionDescriptorText(string value)
		{
			protectionDescriptor.v(value);
			// Clearing the cached escaped form makes GetEscapedDescriptor rebuild it from the new
			// text.
			escapedDescriptor.xF();
		}

		/// <summary>
		/// With the EscapeDescriptor setting off, the raw descriptor text is returned. Otherwise
		/// the escaped text is cached in escapedDescriptor and rebuilt from protectionDescriptor
		/// only when escapedDescriptor.xu() is zero.
		/// </summary>
		public string GetEscapedDescriptor()
		{
			if (!escapeDescriptor)
			{
				return protectionDescriptor.xw();
			}
			else
			{
				if (escapedDescriptor.xu() == 0)
				{
					escapedDescriptor.v(EscapeDescriptor(protectionDescriptor.xw()));
				}
				return escapedDescriptor.xw();
			}
		}

		public async Task ProtectAsync()
		{
			await ProcessAsync(true);
		}

		public async Task UnprotectAsync()
		{
			await ProcessAsync(false);
		}

		public async Task ResetAsync()
		{
			ResetState();
		}

		/// <summary>
		/// The stream is only stored; on a run, PrepareStreams keeps it instead of opening a file
		/// or byte source, and closes it afterwards only if CloseInputStreamAfterProcessing is
		/// true.
		/// </summary>
		public async Task SetInputStreamAsync(ByteStream stream)
		{
			inputStream = stream;
		}

		public async Task SetOutputStreamAsync(ByteStream stream)
		{
			outputStream = stream;
		}

		/// <summary>
		/// Handles named settings. For each recognised name, request.b() decides whether the
		/// current value is returned as text or a new value is stored from request.c() or
		/// request.o(). Storing returns an empty string, and unknown names go to the base class.
		/// </summary>
		protected internal async override Task<string> ProcessSettingAsync(PropertyRequest request)
		{
			
			if (request.p("CloseInputStreamAfterProcessing"))
			{
				if (request.b())
				{
					return ((closeInputStream)).ToString() ?? "";
				}
				else
				{
					closeInputStream = request.c();
				}
			}
			else if (request.p("CloseOutputStreamAfterProcessing"))
			{
				if (request.b())
				{
					return ((closeOutputStream)).ToString() ?? "";
				}
				else
				{
					closeOutputStream = request.c();
				}
			}
			else if (request.p("ProtectionFlags"))
			{
				if (request.b())
				{
					return (GetProtectionFlags()).ToString() ?? "";
				}
				else
				{
					SetProtectionFlags(request.o());
				}
			}
			else if (request.p("UseStreamMode"))
			{
				if (request.b())
				{
					return ((useStreamMode)).ToString() ?? "";
				}
				else
				{
					useStreamMode = request.c();
				}
			}
			else if (request.p("EscapeDescriptor"))
			{
				if (request.b())
				{
					return (escapeDescriptor).ToString() ?? "";
				}
				else
				{
					escapeDescriptor = request.c();
				}
			}
			else
			{
				string result;
				result = await base.ProcessSettingAsync(request);
				return result;
			}
			return "";
		}

		/// <summary>
		/// Restores defaults for one run's worth of settings and buffers, then closes owned
		/// streams. A caller stream that is not owned stays assigned.
		/// </summary>
		protected internal void ResetState()
		{
			protectionFlags = 0;
			streamFlag = 0;
			totalBytes = 0;
			bytesProcessed = 0;
			overwrite = false;
			useDescriptor = false;
			encodeOutput = false;
			escapeDescriptor = true;

			// Rebinds the native output callback so OpenStream always hands WriteOutputChunk to
			// the native stream.
			streamOutput = WriteOutputChunk;

			descriptorText.xF();
			descriptorData.xF();
			dataDescription.xF();
			inputBytes.xF();
			outputBytes.xF();
			inputPath.xF();
			outputPath.xF();

			protectionDescriptor.xF();
			escapedDescriptor.xF();

			CloseStreams();
		}

		/// <summary>
		/// Checks preconditions, then picks the input and output streams. It throws 111 when an
		/// output file exists and Overwrite is off, and 105 when a descriptor run that protects has
		/// no descriptor.
		/// </summary>
		private void PrepareStreams()
		{
			totalBytes = 0;
			bytesProcessed = 0;

			// The existence check only applies when the output goes to a file path, because a
			// caller output stream takes priority over the path.
			if (outputStream == null && outputPath.xu() > 0 && !overwrite && BufferCipher.d(outputPath.xw()))
			{
				throw new ArchiveException(111, "OutputFile already exists and Overwrite is False.");
			}


			if (useDescriptor && protecting && !(protectionDescriptor.xu() > 0))
			{
                throw new ArchiveException(105, "ProtectionDescriptor must be specified.");
			}

			// The input is chosen in this order: caller stream, then file path, then the in-memory
			// input bytes.
			ownsInputStream = ownsOutputStream = false;
			if (inputStream == null)
			{
				ownsInputStream = true;
				if (inputPath.xu() > 0)
				{
					try
					{
						inputStream = new FileInputStream(inputPath.xw());
					}
					catch (System.IO.FileNotFoundException ex)
					{
						throw new ArchiveException(305, "An I/O exception has occurred: " + ArchiveException.k(ex));
					}
				}
				else
				{
					inputStream = new ByteSource(inputBytes.xg());
				}
			}
			else
			{
				ownsInputStream = closeInputStream;
			}
			try
			{
					// Any failure to read the size is tolerated; progress then runs with
					// totalBytes of -1 and no percentage.
					totalBytes = inputStream.Vq();
			}
			catch (System.Exception)
			{
					totalBytes = -1;
			}
			if (outputStream == null)
			{
				ownsOutputStream = true;
				if (outputPath.xu() > 0)
				{
					try
					{
						outputStream = new ArchiveOutputStream(outputPath.xw());
					}
					catch (System.IO.FileNotFoundException ex)
					{
						// The input stream may already be open here, so it is closed before the
						// failure is rethrown.
						CloseStreams();
						throw new ArchiveException(306, "An I/O exception has occurred: " + ArchiveException.k(ex));
					}
					catch (System.Exception)
					{
						CloseStreams();
						throw;
					}
				}
				else
				{
					// With neither stream nor path, output is collected in memory and copied to
					// outputBytes by CloseStreams.
					outputStream = new MemoryOutputStream();
				}
			}
			else
			{
				ownsOutputStream = closeOutputStream;
			}

		}

		/// <summary>
		/// Closes only the streams this instance owns and sets them to null, so the next
		/// PrepareStreams starts fresh. Memory output is copied into outputBytes before the close,
		/// and an IOException becomes error 304.
		/// </summary>
		private void CloseStreams()
		{
			try
			{
				if (ownsInputStream && inputStream != null)
				{
					inputStream.VF();
					inputStream = null;
				}
				if (ownsOutputStream && outputStream != null)
				{
					if (outputStream is MemoryOutputStream)
					{
						outputBytes.o(((MemoryOutputStream)outputStream).c());
					}
					outputStream.VF();
					outputStream = null;
				}
			}
			catch (System.IO.IOException)
			{
				throw new ArchiveException(304, "Error writing data.");
			}
		}

		/// <summary>
		/// Runs one protect or unprotect pass over the whole input. The native streaming path is
		/// used only when both useDescriptor and UseStreamMode are on. Every other case buffers the
		/// entire input in memory first. Owned streams are closed in the finally blocks even on
		/// failure.
		/// </summary>
		private async Task ProcessAsync(Boolean protect)
		{
			byte[] buffer;
			ByteBuffer3 collected;
			int read;
			ByteBuffer3 encoded;
			// Read buffer of 256 KiB, reused for each chunk and on the buffered path overwritten
			// with the result.
			buffer = new byte[262144];
			collected = new ByteBuffer3();
			read = 0;
			encoded = new ByteBuffer3();

			protecting = protect;
			PrepareStreams();

			if (useDescriptor && useStreamMode)
			{

				IntPtr stream;

				stream = IntPtr.Zero;
				try
				{
					// Output from the native stream arrives through WriteOutputChunk as updates
					// are fed in, not as a return value here.
					stream = OpenStream(protect);
					if (!protect && encodeOutput)
					{
						// Encoded input is collected and decoded whole before it reaches the
						// native stream, as in plain mode.
						while ((read = await inputStream.Vu(buffer)) > 0)
						{
							collected.Y(buffer, read);
						}
						BufferCipher.k(collected.xg(), 0, collected.xu(), encoded);
						UpdateStream(protect, encoded.xg(), encoded.xu(), true, stream);
					}
					else
					do
					{
						read = await inputStream.Vu(buffer);
						// The loop always ends with one extra call where read is 0, passing ajx
						// with length 0 and final true, so the native stream is told the input has
						// ended. For example, a 300 KiB input gives updates of 256 KiB, 44 KiB,
						// then the final empty one.
						UpdateStream(protect, (read > 0) ? buffer : ajx, (read > 0) ? read : 0, (read <= 0), stream);
					}
					while (read > 0);
				}
				catch (System.IO.IOException ex)
				{
					throw new ArchiveException(104, "An I/O exception has occurred: " + ArchiveException.k(ex));
				}
				finally
				{
					// The native stream handle is closed before the managed streams that its
					// callback writes to.
					CloseStream(stream);
					CloseStreams();
				}
			}
			else
			{
				try
				{
					while ((read = await inputStream.Vu(buffer)) > 0)
					{
						collected.Y(buffer, read);
					}

					// ProcessAsync passes descriptorText as the entropy, descriptorData as the
					// description, streamFlag as the prompt flag and dataDescription as the prompt
					// text.
					if (protect)
					{
						buffer = ProtectData(collected, descriptorText, descriptorData, streamFlag, dataDescription, protectionFlags);

						// When EncodeOutput is on, protection applies BufferCipher.Y to the
						// protected bytes, and unprotection applies BufferCipher.k to the input
						// before removing protection.
						if (encodeOutput)
						{
							BufferCipher.Y(buffer, buffer.Length, encoded);
							buffer = encoded.xg();
						}

						await outputStream.BR(buffer, 0, buffer.Length);
					}
					else 
					{
						if (encodeOutput)
						{
							BufferCipher.k(collected.xg(), 0, collected.xu(), encoded);
						}
						// With a descriptor, the recovered descriptor string is written into
						// protectionDescriptor. Without one, the stored data description
						// overwrites descriptorData.
						outputStream.Vq(UnprotectData((encodeOutput) ? encoded : collected, descriptorText, useDescriptor ? protectionDescriptor : descriptorData, streamFlag, dataDescription, protectionFlags));
					}
				}
				catch (System.IO.IOException ex)
				{
					throw new ArchiveException(104, "An I/O exception has occurred: " + ArchiveException.k(ex));
				}
				finally
				{
					CloseStreams();
				}
			}
		}

		/// <summary>
		/// Feeds one chunk to the native stream. The protect argument is not used, and any non-zero
		/// result becomes error 109 with the last system error in hex.
		/// </summary>
		private void UpdateStream(Boolean protect, byte[] data, Int32 length, Boolean final, IntPtr stream)
		{
			UInt32 result;


			result = NCryptStreamUpdate(stream, data, (UInt32)length, final);
			if (result != 0)
				throw new ArchiveException(109, "Cannot update stream (Error 0x" + NSSystem.GetLastError().ToString("X") + ").");
		}
		/// <summary>
		/// Native stream output callback. It copies the native bytes into a managed array, applies
		/// BufferCipher.Y only while protecting with EncodeOutput on, and writes the result to
		/// outputStream. Progress counts the native length, not the encoded length. Returning 0
		/// reports success to the caller.
		/// </summary>
		public UInt32 WriteOutputChunk(IntPtr context, IntPtr data, UInt32 length, bool final)
		{
			byte[] chunk;


			chunk = new byte[length];
			// A null data pointer leaves the chunk as zero bytes of the given length.
			if (data != IntPtr.Zero)
                Marshal.Copy(data, chunk, 0, chunk.Length);

			if (encodeOutput && protecting)
			{
				ByteBuffer3 encoded;

				encoded = new ByteBuffer3();
				BufferCipher.Y(chunk, chunk.Length, encoded);
				outputStream.A(encoded.xg(), 0, encoded.xu());
			}
			else
			{
				outputStream.A(chunk, 0, chunk.Length);
			}
			AddBytesProcessed(length);
			return 0;
		}

		/// <summary>
		/// Opens the native stream, attaching streamOutput as its output callback with a zero
		/// context, so the callback works from this instance's fields. Protection needs a
		/// descriptor handle built from the escaped descriptor text. Unprotection takes no
		/// descriptor argument.
		/// </summary>
		private IntPtr OpenStream(Boolean protect)
		{
			NCRYPT_PROTECT_STREAM_INFO info;
			IntPtr stream;
			UInt32 result;
			IntPtr descriptor;

			info = new NCRYPT_PROTECT_STREAM_INFO();
			info.pfnStreamOutput = streamOutput;
			info.pvCallbackCtxt = IntPtr.Zero;

			stream = IntPtr.Zero;
			descriptor = IntPtr.Zero;

			if (protect)
			{
				try
				{
					result = NCryptCreateProtectionDescriptor(GetEscapedDescriptor(), 0, out descriptor);
					if (result != 0)
						throw new ArchiveException(109, "Cannot create Descriptor handle (Error 0x" + NSSystem.GetLastError().ToString("X") + ").");

					result = NCryptStreamOpenToProtect(descriptor, 0, IntPtr.Zero, ref info, ref stream);
					if (result != 0)
						throw new ArchiveException(109, "Cannot open NCryptStream to protect (Error 0x" + NSSystem.GetLastError().ToString("X") + ").");
				}
				finally
				{
					// The descriptor handle is released as soon as the open call returns, whether
					// or not the open succeeded.
					if (descriptor != IntPtr.Zero) NCryptCloseProtectionDescriptor(descriptor);
				}
			}
			else
			{
				result = NCryptStreamOpenToUnprotect(ref info, 0, IntPtr.Zero, out stream);
				if (result != 0)
					throw new ArchiveException(109, "Cannot open NCryptStream to unProtect (Error 0x" + NSSystem.GetLastError().ToString("X") + ").");
			}
			return stream;
		}

		private void CloseStream(IntPtr stream)
		{
			if (stream != IntPtr.Zero) NCryptStreamClose(stream);
		}

		/// <summary>
		/// One-shot descriptor protection. It builds a descriptor handle from the escaped
		/// descriptor text, protects the whole buffer, copies the native result into a managed
		/// array and frees both native resources in the finally block. Failures raise error 109.
		/// </summary>
		private byte[] ProtectSecret(ByteBuffer3 data, ByteBuffer3 descriptorValue)
		{
			IntPtr descriptor;
			IntPtr output;

			descriptor = IntPtr.Zero;
			output = IntPtr.Zero;

			try
			{
				UInt32 outputLength;
				UInt32 result;
				result = NCryptCreateProtectionDescriptor(GetEscapedDescriptor(), 0, out descriptor);
				if (result != 0)
					throw new ArchiveException(109, "Cannot create descriptor handle (Error 0x" + NSSystem.GetLastError().ToString("X") + ").");

				result = NCryptProtectSecret(descriptor, 0, data.xg(), (UInt32)data.xu(), IntPtr.Zero, IntPtr.Zero, out output, out outputLength);
				if (result != 0)
					throw new ArchiveException(109, "Cannot protect data (Error 0x" + NSSystem.GetLastError().ToString("X") + ").");

				byte[] protectedData;

				protectedData = new byte[outputLength];
				Marshal.Copy(output, protectedData, 0, protectedData.Length);

				return protectedData;

			}
			finally
			{
				if (descriptor != IntPtr.Zero)
				{
					NCryptCloseProtectionDescriptor(descriptor);
				}
				if (output != IntPtr.Zero)
				{
					NSSystem.FreeHLocal(ref output);
				}
			}
		}

		/// <summary>
		/// One-shot descriptor unprotection. The descriptor handle comes back from the unprotect
		/// call itself, and its string form is written into descriptorValue before the plain bytes
		/// are copied out. Failures raise error 110, and native resources are freed in the finally
		/// block.
		/// </summary>
		private byte[] UnprotectSecret(ByteBuffer3 data, ByteBuffer3 descriptorValue)
		{
			IntPtr descriptor;
			IntPtr output;

			descriptor = IntPtr.Zero;
			output = IntPtr.Zero;

			try
			{
				string descriptorString;
				UInt32 outputLength;
				UInt32 result;
				result = NCryptUnprotectSecret(out descriptor, 0, data.xg(), (UInt32)data.xu(), IntPtr.Zero, IntPtr.Zero, out output, out outputLength);
				if (result != 0)
					throw new ArchiveException(110, "Cannot unprotect data (Error 0x" + NSSystem.GetLastError().ToString("X") + ").");

				result = NCryptGetProtectionDescriptorInfo(descriptor, IntPtr.Zero, 1, out descriptorString);
				if (result != 0)
					throw new ArchiveException(110, "Cannot get data desc string (Error 0x" + NSSystem.GetLastError().ToString("X") + ").");

				descriptorValue.v(descriptorString);
				byte[] plainData;
				plainData = new byte[outputLength];
				Marshal.Copy(output, plainData, 0, plainData.Length);
				return plainData;
			}
			finally
			{
				if (descriptor != IntPtr.Zero)
				{
					NCryptCloseProtectionDescriptor(descriptor);
				}
				if (output != IntPtr.Zero)
				{
					NSSystem.FreeHLocal(ref output);
				}
			}
		}

		/// <summary>
		/// Classic DPAPI protection, or ProtectSecret when useDescriptor is on. Data and entropy
		/// are copied into unmanaged memory that the finally block frees; the output is released
		/// with FreeHLocal. A false return from CryptProtectData raises error 109.
		/// </summary>
		private byte[] ProtectData(ByteBuffer3 data, ByteBuffer3 entropy, ByteBuffer3 description, Int32 promptFlag, ByteBuffer3 prompt, Int32 flags)
		{
			if (useDescriptor) return ProtectSecret(data, description); DataProtector.DataBlob input; input = new DataProtector.DataBlob(); 

			DataProtector.DataBlob output; output = new DataProtector.DataBlob(); 

			DataProtector.DataBlob entropyBlob; entropyBlob = new DataProtector.DataBlob(); 
			DataProtector.PromptStruct promptStruct; promptStruct = new DataProtector.PromptStruct(); 
			try
			{
				input.data = Marshal.AllocHGlobal(data.xu());
				Marshal.Copy(data.xg(), 0, input.data, data.xu());
				input.length = data.xu();

				entropyBlob.data = Marshal.AllocHGlobal(entropy.xu());
				Marshal.Copy(entropy.xg(), 0, entropyBlob.data, entropy.xu());
				entropyBlob.length = entropy.xu();

				promptStruct.size = Marshal.SizeOf(typeof(DataProtector.PromptStruct));
				// The prompt text and flags are filled in only when the stream flag is set;
				// otherwise the prompt struct carries just its size.
				if (promptFlag > 0)
				{
					promptStruct.flags = 3;
					promptStruct.dataDescription = prompt.xw();
				}

				if (!(CryptProtectData(ref input, description.xw(), ref entropyBlob, IntPtr.Zero, ref promptStruct, flags, ref output)))
				{
                    throw new ArchiveException(109, "Cannot protect data (Error 0x" + NSSystem.GetLastError().ToString("X") + ").");
				}

				// This is a comparison with the instance field protectionFlags, not the flags
				// parameter; on a match ajx is returned in place of the protected bytes.
				if (protectionFlags == 8)
				{
					return ajx;
				}
				else
				{
					byte[] protectedData;
					protectedData = new byte[output.length];
					Marshal.Copy(output.data, protectedData, 0, output.length);
					return protectedData;
				}
			}
			finally
			{
				if (input.data != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(input.data);
				}
				if (entropyBlob.data != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(entropyBlob.data);
				}
				NSSystem.FreeHLocal(ref output.data);
			}
		}

		/// <summary>
		/// Classic DPAPI unprotection, or UnprotectSecret when useDescriptor is on. It mirrors
		/// ProtectData's memory handling, always fills the prompt struct, raises error 110 on
		/// failure, and writes the returned description text into the description buffer.
		/// </summary>
		private byte[] UnprotectData(ByteBuffer3 data, ByteBuffer3 entropy, ByteBuffer3 description, Int32 promptFlag, ByteBuffer3 prompt, Int32 flags)
		{
			if (useDescriptor) return UnprotectSecret(data, description); DataProtector.DataBlob input; input = new DataProtector.DataBlob(); 

			DataProtector.DataBlob output; output = new DataProtector.DataBlob(); 

			DataProtector.DataBlob entropyBlob; entropyBlob = new DataProtector.DataBlob(); 
			DataProtector.PromptStruct promptStruct; promptStruct = new DataProtector.PromptStruct(); 

			StringBuilder descriptionOut = null;
	
			try
			{
				input.data = Marshal.AllocHGlobal(data.xu());
				Marshal.Copy(data.xg(), 0, input.data, data.xu());
				input.length = data.xu();

				entropyBlob.data = Marshal.AllocHGlobal(entropy.xu());
				Marshal.Copy(entropy.xg(), 0, entropyBlob.data, entropy.xu());
				entropyBlob.length = entropy.xu();

				promptStruct.size = Marshal.SizeOf(typeof(DataProtector.PromptStruct));
				promptStruct.flags = 1;
				promptStruct.dataDescription = prompt.xw();

				if (!(CryptUnprotectData(ref input, ref descriptionOut, ref entropyBlob, IntPtr.Zero, ref promptStruct, flags, ref output)))
				{
                    throw new ArchiveException(110, "Cannot unprotect data (Error 0x" + NSSystem.GetLastError().ToString("X") + ").");
				}
				description.v(descriptionOut.ToString());

				byte[] plainData;
				plainData = new byte[output.length];
				Marshal.Copy(output.data, plainData, 0, output.length);
				return plainData;
			}
			finally
			{
				if (input.data != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(input.data);
				}
				if (entropyBlob.data != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(entropyBlob.data);
				}
				NSSystem.FreeHLocal(ref output.data);
			}
		}

		/// <summary>
		/// Adds to the running count and raises progress. Counts of zero or less are ignored.
		/// Percent is bytesProcessed*100/totalBytes, capped at 100, or -1 when the total is
		/// unknown; for example, 250 of 1000 bytes gives 25.
		/// </summary>
		public void AddBytesProcessed(long count)
		{
			if (!(count > 0))
			{
				return;
			}
			bytesProcessed += count;

			int percent;
			percent = -1;
			if (totalBytes > 0)
			{
				percent = (int)((bytesProcessed * 100 / totalBytes));
				if (percent > 100)
				{
					percent = 100;
				}
			}
			RaiseProgress(bytesProcessed, percent);
		}

		public override void FireError(Int32 code, string description)
		{
			if (events != null)
			{
				events.FireError(code, description);
			}
		}

		/// <summary>
		/// Puts a backslash before each backslash, double quote, comma, less-than, greater-than and
		/// hash character, so "a,b" becomes "a\,b". Other characters are copied unchanged.
		/// </summary>
		public static string EscapeDescriptor(string value)
		{
			StringBuilder result;
			result = new StringBuilder();

			for (int index = 0;index < value.Length;index++)
			{
				char current;
				current = value[index];
				switch (current)
				{
					case '\\':
					case '"':
					case ',':
					case '<':
					case '>':
					case '#':
						result.Append('\\');
						break;
				}
				result.Append(current);
			}
			return result.ToString();
		}

		public void RaiseProgress(long bytes, int percent)
		{
			if (events != null)
			{
				events.FireProgress(bytes, percent);
			}
		}
	}
}
