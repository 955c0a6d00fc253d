/*
 * Converts data for output in three ways: text becomes bytes in which runs of characters outside a
 * direct set are encoded between marker bytes, source bytes are shifted and escaped into
 * fixed-length lines (optionally split into numbered parts), and a keyed digest of the source is
 * written under an HMAC name parsed from O. Methods reading this.Source consume it as they go and
 * write results to this.Output. Trackers passed in are fed each raw byte value.
 */
using System;
using System.Threading.Tasks;

namespace XmlEncryption
{
	internal sealed partial class ArmorStream : BaseEncoder
	{
		/// <summary>
		/// With text given, returns the encoded string; with null text, decodes all of Source
		/// through Encoding2 and writes to Output instead, leaving builder empty. Each character is
		/// split into high and low bytes; characters not sent directly collect in pending and are
		/// flushed as one marked segment before the next direct character.
		/// </summary>
		private async Task<string> EncodeTextAsync(string text)
		{
			string value;
			bool fromSource = false;
			ByteBuffer4 raw;
			ByteBuffer4 builder;
			raw = new ByteBuffer4();
			builder = new ByteBuffer4();
			if (text != null)
			{
				value = text;
			}
			else
			{
				int read;
				byte[] buffer = new byte[1000];
				while ((read = await this.Source.Vu(buffer)) != -1)
				{
					this.Flush();
					raw.f(buffer, 0, read);
				}
				value = this.Encoding2.I(raw.n());
				fromSource = true;
				buffer = null;
			}
			if (value == null)
			{
				return builder.v();
			}
			// markers[0] opens a segment and markers[1] closes it: '+' and '-', or '&' and '-'
			// when useAltCharset is set. A literal opening character is written as the pair, so
			// '+' becomes "+-".
			byte[] markers = new byte[]
			{
				43,
				45
			};
			if (this.useAltCharset)
			{
				markers[0] = 38;
			}
			byte[] pair = new byte[2];
			ByteBuffer4 pending = new ByteBuffer4();
			for (int index = 0; index < value.Length; index++)
			{
				pair[0] = (byte)(value[index] >> 8);
				pair[1] = (byte)value[index];
				// Any character above 0xFF has a nonzero high byte and is never sent directly.
				if (pair[0] != 0)
				{
					pending.Q(pair);
				}
				else if (pair[1] == markers[0])
				{
					if (fromSource)
					{
						this.Output.Vq(await this.ReadAllBytes(pending, markers));
						this.Output.Vq(markers);
					}
					else
					{
						builder.Q(await this.ReadAllBytes(pending, markers));
						builder.Q(markers);
					}
				}
				else if (this.useAltCharset)
				{
					// In the alternate set every printable ASCII byte from space to '~' is direct.
					if (pair[1] >= 32 && pair[1] <= 126)
					{
						if (fromSource)
						{
							this.Output.Vq(await this.ReadAllBytes(pending, markers));
							this.Output.Vq((int)pair[1]);
						}
						else
						{
							builder.Q(await this.ReadAllBytes(pending, markers));
							builder.r(pair[1] & 255);
						}
					}
					else
					{
						pending.Q(pair);
					}
				}
				else if ((pair[1] >= 39 && pair[1] <= 41) || (pair[1] >= 44 && pair[1] <= 58) || pair[1] == 63 || (pair[1] >= 65 && pair[1] <= 90) || (pair[1] >= 97 && pair[1] <= 122))
				{
					// Default direct set: quote and parentheses, ',' through ':', '?', and ASCII
					// letters.
					if (fromSource)
					{
						this.Output.Vq(await this.ReadAllBytes(pending, markers));
						this.Output.Vq((int)pair[1]);
					}
					else
					{
						builder.Q(await this.ReadAllBytes(pending, markers));
						builder.r(pair[1] & 255);
					}
				}
				else if (pair[1] == 32 || pair[1] == 9 || pair[1] == 13 || pair[1] == 10)
				{
					if (fromSource)
					{
						this.Output.Vq(await this.ReadAllBytes(pending, markers));
						this.Output.Vq((int)pair[1]);
					}
					else
					{
						builder.Q(await this.ReadAllBytes(pending, markers));
						builder.r(pair[1] & 255);
					}
				}
				else
				{
					// Other ASCII characters, such as '!' or '#', are queued as two bytes with a
					// zero high byte, like wide characters.
					pending.Q(pair);
				}
			}
			// Flushes a run left pending at the end, since no direct character followed it.
			if (fromSource)
			{
				this.Output.Vq(await this.ReadAllBytes(pending, markers));
			}
			else
			{
				builder.Q(await this.ReadAllBytes(pending, markers));
			}
			return builder.v();
		}

		/// <summary>
		/// Encodes pending bytes with k between the two markers and clears pending so the next run
		/// starts empty; with nothing pending it returns Constants.ajx and no markers.
		/// </summary>
		private async Task<byte[]> ReadAllBytes(ByteBuffer4 pending, byte[] markers)
		{
			byte[] result;
			if (pending != null && pending.k() > 0)
			{
				ByteSource source;
				MemoryOutputStream output;
				source = new ByteSource(pending.n());
				output = new MemoryOutputStream();
				output.Vq((int)markers[0]);
				await this.k(source, output, false, false, false);
				output.Vq((int)markers[1]);
				byte[] encoded = output.c();
				// Scans the whole output, markers included, but neither marker is '/', so only
				// encoder output changes.
				if (this.useAltCharset)
				{
					for (int index = 0; index < encoded.Length; index++)
					{
						if (encoded[index] == 47)
						{
							encoded[index] = 44;
						}
					}
				}
				pending.Y();
				result = encoded;
			}
			else
			{
				result = Constants.ajx;
			}
			return result;
		}

		/// <summary>
		/// Seeds the engine with seed and HashKey, feeds Source in 32768-byte blocks until a read
		/// returns zero or less, finishes with an empty final block and returns the result.
		/// </summary>
		public async Task<byte[]> GetKeyAsync(string seed)
		{
			byte[] buffer = new byte[32768];
			int read = 0;
			Argon2Engine engine;
			engine = new Argon2Engine();
			engine.w(seed, this.HashKey);
			while ((read = await this.Source.S(buffer, 0, buffer.Length)) > 0)
			{
				engine.n(buffer, 0, read, false);
			}
			engine.u(new byte[0], true);
			return engine.nn();
		}

		public async Task WriteHmacKeyAsync()
		{
			try
			{
				// First part names the hash; for "SHA" the second gives its size; an optional next
				// part is an output length in bits, at lengthIndex: 1 for "SHA1-80", 2 for
				// "SHA-256-128".
				string[] parts = StringUtils.J(this.O, "-", true);
				int lengthIndex = 1;
				string algorithmName = null;
				if (StringUtils.si("SHA1", parts[0]))
				{
					algorithmName = "HMACSHA1";
				}
				else if (StringUtils.si("MD5", parts[0]))
				{
					algorithmName = "HMACMD5";
				}
				else if (StringUtils.si("RIPEMD160", parts[0]))
				{
					algorithmName = "HMACRIPEMD160";
				}
				else if (StringUtils.si("SHA", parts[0]) && parts.Length >= 2)
				{
					lengthIndex = 2;
					if (StringUtils.si("224", parts[1]))
					{
						algorithmName = "HMACSHA224";
					}
					else if (StringUtils.si("256", parts[1]))
					{
						algorithmName = "HMACSHA256";
					}
					else if (StringUtils.si("384", parts[1]))
					{
						algorithmName = "HMACSHA384";
					}
					else if (StringUtils.si("512", parts[1]))
					{
						algorithmName = "HMACSHA512";
					}
				}
				if (algorithmName == null)
				{
					throw new ArchiveException(19, "HMAC algorithm \"" + parts[0] + "\" is not supported.");
				}
				byte[] key = await this.GetKeyAsync(algorithmName);
				int length = key.Length;
				if (parts.Length > lengthIndex)
				{
					// Truncates but never lengthens: "SHA-256-128" writes at most 128/8 = 16
					// bytes.
					length = Math.Min(length, int.Parse(parts[lengthIndex]) / 8);
				}
				await this.Output.BR(key, 0, length);
				parts = null;
				algorithmName = null;
				key = null;
			}
			catch (Exception ex)
			{
				// Every failure, including the unsupported name and a non-numeric length, is
				// rewrapped with code 19.
				throw new ArchiveException(19, ArchiveException.k(ex));
			}
		}

		/// <summary>
		/// Writes exactly remaining source bytes as lines. Each byte becomes value + 42 modulo 256;
		/// if that is 0, LF, CR or '=', it is written as '=' then result + 64. For example 214
		/// gives 256, cast to 0, so 61, 64 is written.
		/// </summary>
		internal async Task WriteEncodedAsync(long remaining, Tracker partTracker, Tracker totalTracker)
		{
			// The extra slot lets an escape pair begun at lineLength - 1 fit before the flush.
			byte[] line = new byte[this.lineLength + 1];
			int count = 0;
			byte encoded;
			while (remaining > 0L)
			{
				int value = this.Source.Vg();
				this.Flush();
				if (value == -1)
				{
					throw new Exception();
				}
				if (partTracker != null)
				{
					partTracker.H(value);
				}
				if (totalTracker != null)
				{
					totalTracker.H(value);
				}
				encoded = (byte)(value + 42);
				if (encoded == 0 || encoded == 10 || encoded == 13 || encoded == 61)
				{
					line[count++] = 61;
					line[count++] = (byte)(encoded + 64);
				}
				else
				{
					line[count++] = encoded;
				}
				if (count >= this.lineLength)
				{
					await this.Output.BR(line, 0, count);
					this.Output.Vq(Constants.s);
					count = 0;
				}
				remaining--;
			}
			if (count > 0)
			{
				await this.Output.BR(line, 0, count);
				this.Output.Vq(Constants.s);
			}
		}

		internal async Task WriteChunkedAsync()
		{
			try
			{
				long totalLength = this.Source.Vq();
				Tracker totalTracker;
				// totalTracker exists only when trackEnabled is nonzero; otherwise null is passed
				// on.
				if (this.trackEnabled == 0)
				{
					totalTracker = null;
				}
				else
				{
					totalTracker = new Tracker();
				}
				if (totalLength > this.chunkLimit && this.chunkLimit > 0L)
				{
					long offset = 0L;
					for (int part = 1; offset < totalLength; part++)
					{
						Tracker partTracker = new Tracker();
						this.Output.Vq(this.Encoding2.b(this.P(part, this.lineLength, totalLength, this.C) + "\r\n"));
						// Parts are chunkLimit bytes except the last: length 250 with limit 100
						// gives offsets 0, 100, 200 and sizes 100, 100, 50.
						long size = (offset + this.chunkLimit > totalLength) ? (totalLength - offset) : this.chunkLimit;
						this.Output.Vq(this.Encoding2.b(this.Q(offset, size) + "\r\n"));
						await this.WriteEncodedAsync(size, partTracker, totalTracker);
						// Only the final part's trailer gets totalTracker, which has then seen
						// every byte.
						string trailer = this.Y(part, size, partTracker, (offset + size == totalLength) ? totalTracker : null) + "\r\n";
						this.Output.Vq(this.Encoding2.b(trailer));
						offset += size;
					}
				}
				else
				{
					this.Output.Vq(this.Encoding2.b(this.P(0, this.lineLength, totalLength, this.C) + "\r\n"));
					await this.WriteEncodedAsync(totalLength, null, totalTracker);
					string trailer = this.A(totalLength, totalTracker);
					this.Output.Vq(this.Encoding2.b(trailer));
					trailer = null;
				}
				totalTracker = null;
			}
			catch (Exception ex)
			{
				throw new ArchiveException(ex);
			}
		}

		/// <summary>
		/// Reverses WriteEncodedAsync over the first length bytes: an '=' consumes the next byte,
		/// reduced by 64, then 42 is subtracted, so 61, 125 gives 19. partTracker must be non-null;
		/// a null one fails inside the try as ArchiveException.
		/// </summary>
		internal async Task DecodeBlockAsync(byte[] data, int length, Tracker partTracker, Tracker totalTracker)
		{
			for (int index = 0; index < length; index++)
			{
				int value = (data[index] == 61) ? data[++index] - 64 : (int)data[index];
				try
				{
					value -= 42;
					this.Output.Vq(value);
					partTracker.H(value);
					if (totalTracker != null)
					{
						totalTracker.H(value);
					}
				}
				catch (Exception ex)
				{
					throw new ArchiveException(ex);
				}
			}
		}
	}
}
