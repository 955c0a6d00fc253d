/*
 * Converts text and binary streams into text-safe forms: UTF-7-style text, truncated HMAC digests
 * and yEnc blocks. The UTF-7 path reads either the given string or the whole input stream, sends
 * printable characters through directly, and gathers the rest into a run that EncodeShiftedAsync
 * Base64-wraps between marker bytes. The flushed field switches both the opening marker and the
 * Base64 alphabet. WriteHmacAsync parses the label into an algorithm and an optional bit length,
 * then hashes the input with the scratch key. The yEnc writer splits the input into numbered parts
 * when it exceeds yEncPartSize, sharing one total CRC across all parts.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Security.Cryptography;

namespace FtpClient {
	sealed partial class BinaryTextCodec : ITimeoutProvider {
		/// <summary>
		/// With a null text the whole input stream is decoded with textEncoding and written to
		/// output, leaving the returned string empty; otherwise the result is returned and output
		/// is untouched.
		/// </summary>
		internal async Task<string> EncodeUtf7Async(string text) {
			ByteBuffer raw = new ByteBuffer();
			ByteBuffer result = new ByteBuffer();
			string source;
			bool toOutput;
			if (text == null) {
				byte[] buffer = new byte[1000];
				int count;
				while ((count = await input.ReadBlockAsync(buffer)) != -1) {
					UpdateProgress();
					raw.Append(buffer, 0, count);
				}
				source = textEncoding.GetString(raw.ToArray());
				toOutput = true;
			} else {
				source = text;
				toOutput = false;
			}
			if (source == null) return result.ToText();
			byte[] markers = {43, 45};
			if (flushed)
				markers[0] = 38;
			var pair = new byte[2];
			var shifted = new ByteBuffer();
			for (int i = 0; i < source.Length; i++) {
				// Each UTF-16 unit is split into high and low bytes; for example U+20AC gives pair
				// {0x20, 0xAC} and is always shifted, because only units with a zero high byte can
				// be written directly.
				pair[0] = (byte)(source[i] >> 8);
				pair[1] = (byte)(source[i]);
				if (pair[0] != 0) { shifted.Append(pair); continue; }
				// A literal opening marker closes any pending run, then is written as the opening
				// marker immediately followed by the closing marker.
				if (pair[1] == markers[0]) {
					if (toOutput) {
						output.Write(await EncodeShiftedAsync(shifted, markers));
						output.Write(markers);
					} else {
						result.Append(await EncodeShiftedAsync(shifted, markers));
						result.Append(markers);
					}
					continue;
				}
				if (flushed) {
					if (pair[1] >= 32 && pair[1] <= 126) {
						if (toOutput) {
							output.Write(await EncodeShiftedAsync(shifted, markers));
							output.Write((int)pair[1]);
						} else {
							result.Append(await EncodeShiftedAsync(shifted, markers));
							result.AppendChar((ushort)(pair[1] & 255));
						}
						continue;
					}
					shifted.Append(pair);
					continue;
				} else
					if ((pair[1] >= 39 && pair[1] <= 41) || (pair[1] >= 44 && pair[1] <= 58) || pair[1] == 63 || (pair[1] >= 65 && pair[1] <= 90) || (pair[1] >= 97 && pair[1] <= 122)) {
						if (toOutput) {
							output.Write(await EncodeShiftedAsync(shifted, markers));
							output.Write((int)pair[1]);
						} else {
							result.Append(await EncodeShiftedAsync(shifted, markers));
							result.AppendChar((ushort)(pair[1] & 255));
						}
						continue;
					}
				if (pair[1] == 32 || pair[1] == 9 || pair[1] == 13 || pair[1] == 10) {
					if (toOutput) {
						output.Write(await EncodeShiftedAsync(shifted, markers));
						output.Write((int)pair[1]);
					} else {
						result.Append(await EncodeShiftedAsync(shifted, markers));
						result.AppendChar((ushort)(pair[1] & 255));
					}
					continue;
				}
				shifted.Append(pair);
			}
			if (toOutput)
				output.Write(await EncodeShiftedAsync(shifted, markers));
			else
				result.Append(await EncodeShiftedAsync(shifted, markers));
			return result.ToText();
		}

		/// <summary>
		/// Returns an empty array for an empty run, so callers can write the result
		/// unconditionally; clearing the run afterwards keeps characters from being encoded twice.
		/// </summary>
		async Task<byte[]> EncodeShiftedAsync(ByteBuffer shifted, byte[] markers) {
			if (shifted == null || shifted.GetLength() <= 0)
				return ILicenseGate.EmptyBytes;
			ByteArraySource reader = new ByteArraySource(shifted.ToArray());
			ByteWriter sink = new ByteWriter();
			sink.Write((int)markers[0]);
			await EncodeBase64CoreAsync((StreamAdapter)reader, (StreamAdapter)sink, false, false, false);
			sink.Write((int)markers[1]);
			byte[] encoded = sink.ToArray();
			// In flushed mode the Base64 '/' becomes ',', matching the different opening marker
			// chosen by the caller.
			if (flushed) {
				for (int i = 0; i < encoded.Length; i++) {
					if (encoded[i] == '/')
						encoded[i] = (byte)',';
				}
			}
			shifted.Clear();
			return encoded;
		}

		internal async Task WriteHmacAsync() {
			try
			{
				// A label such as "SHA-256-128" yields parts {"SHA","256","128"}, key index 2 and
				// output min(32, 128/8) = 16 bytes; "SHA1-80" keeps 10 of 20 bytes.
				string[] parts = ByteSlicer.Split(label, "-", true);
				int keyPartIndex = 1; string algorithmName = null; byte[] hashInput;
				if (ByteSlicer.EqualsIgnoreCase("SHA1", parts[0]))
					algorithmName = "HMACSHA1";
				else if (ByteSlicer.EqualsIgnoreCase("MD5", parts[0]))
					algorithmName = "HMACMD5";
				else if (ByteSlicer.EqualsIgnoreCase("RIPEMD160", parts[0]))
					algorithmName = "HMACRIPEMD160";
				else if (ByteSlicer.EqualsIgnoreCase("SHA", parts[0]) && parts.Length >= 2) {
					keyPartIndex = 2;
					if (ByteSlicer.EqualsIgnoreCase("224", parts[1]))
						algorithmName = "HMACSHA224";
					else if (ByteSlicer.EqualsIgnoreCase("256", parts[1]))
						algorithmName = "HMACSHA256";
					else if (ByteSlicer.EqualsIgnoreCase("384", parts[1]))
						algorithmName = "HMACSHA384";
					else if (ByteSlicer.EqualsIgnoreCase("512", parts[1]))
						algorithmName = "HMACSHA512";
				}
				if (algorithmName == null)
					throw new EngineException(19, "HMAC algorithm \"" + parts[0] + "\" is not supported.");
				hashInput = await ComputeHmacAsync(algorithmName);
				var hmac = hashInput;
				hashInput = null;
				var length = hmac.Length;
				if (parts.Length > keyPartIndex) {
					length = Math.Min(length, int.Parse(parts[keyPartIndex]) / 8);
				}
				await output.WriteBlockAsync(hmac, 0, length);
			}
			catch (Exception ex)
			{
				// Every failure, including the unsupported-algorithm error, a bad length number
				// and a missing part, is rewrapped with code 19.
				throw new EngineException(19, EngineException.DescribeError(ex));
			}
		}

		/// <summary>
		/// The key comes from scratch, and the digest covers all remaining bytes of input.
		/// </summary>
		internal async Task<byte[]> ComputeHmacAsync(string algorithmName) {
			var hmac = HashFactory.Create(algorithmName);
			HashFactory.SetKey(hmac, scratch);
			var result = await HashUtil.ComputeAsync(hmac, (Stream)input);
			return result;
		}

		internal async Task WriteYEncAsync() {
			string trailer, footer;
			try {
				long size = input.GetLength();
				Crc32Table totalCrc = crcMode == 0 ? null : new Crc32Table();
				// For example size 2500 with part size 1000 gives parts 1 to 3 of lengths 1000,
				// 1000 and 500; only the last trailer receives totalCrc. A part size of zero or
				// less forces the single block, whose header uses part number 0.
				if (size > yEncPartSize && yEncPartSize > 0) {
					long offset = 0, length;
					for (int i = 1; offset < size; i++) {
						var partCrc = new Crc32Table();
						output.Write(textEncoding.GetBytes(BuildYEncHeader(i, yEncLineSize, size, fileName) + "\r\n"));
						length = offset + yEncPartSize > size ? size - offset : yEncPartSize;
						output.Write(textEncoding.GetBytes(BuildYEncPartLine(offset, length) + "\r\n"));
						await EncodeYEncAsync(length, partCrc, totalCrc);
						trailer = BuildYEncPartTrailer(i, length, partCrc, (offset + length) == size ? totalCrc : null) + "\r\n";
						output.Write(textEncoding.GetBytes(trailer));
						offset += length;
					}
				} else {
					output.Write(textEncoding.GetBytes(BuildYEncHeader(0, yEncLineSize, size, fileName) + "\r\n"));
					await EncodeYEncAsync(size, null, totalCrc);
					footer = BuildYEncTrailer(size, totalCrc);
					output.Write(textEncoding.GetBytes(footer));
				}
			} catch (Exception ex) {
				throw new EngineException(ex);
			}
		}

		async Task EncodeYEncAsync(long remaining, Crc32Table partCrc, Crc32Table totalCrc) {
			// One extra byte lets an escape pair land when count is one below the line size, since
			// the check that ends the line comes after both bytes are stored.
			byte[] line = new byte[yEncLineSize+1];
			int count = 0, value;
			byte encoded;
			while(remaining-->0) {
				value = input.ReadNextByte();
				UpdateProgress();
				// A stream shorter than the expected length aborts the encoding, and the caller
				// rewraps this error.
				if (value==-1)
					throw new Exception();
				if(partCrc!=null)
					partCrc.Update(value);
				if(totalCrc!=null)
					totalCrc.Update(value);
				// The byte cast wraps modulo 256, so 214 becomes 0 and is then escaped.
				encoded = (byte)(value+42);
				if(encoded==0||encoded==10||encoded==13||encoded=='=') {
					line[count++] = (byte)'=';
					line[count++] = (byte)(encoded+64);
				} else
					line[count++] = encoded;
				if(count>=yEncLineSize) {
					await output.WriteBlockAsync(line, 0, count);
					output.Write(ILicenseGate.LineBreak);
					count = 0;
				}
			}
			if(count>0) {
				await output.WriteBlockAsync(line, 0, count);
				output.Write(ILicenseGate.LineBreak);
			}
		}

		/// <summary>
		/// partCrc must be non-null, while totalCrc is optional; an escape byte 61 consumes the
		/// following byte, which is reduced by 64 before the shared 42 offset is removed.
		/// </summary>
		internal async Task DecodeYEncLineAsync(byte[] bytes, int count, Crc32Table partCrc, Crc32Table totalCrc) {
			for (int i = 0; i < count; i++) {
				int value = bytes[i] != 61 ? bytes[i] : bytes[++i] - 64;
				try {
					value -= 42;
					output.Write(value);
					partCrc.Update(value);
					if (totalCrc != null)
						totalCrc.Update(value);
				} catch (Exception ex) {
					throw new EngineException(ex);
				}
			}
		}
	}
}
