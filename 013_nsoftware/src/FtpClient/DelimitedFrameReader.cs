using System;

namespace FtpClient
{
	/// <summary>
	/// A class to help us extract one line at a time from a binary stream.
	/// </summary>
	internal sealed class DelimitedFrameReader
	{
		public byte[] Delimiter = ILicenseGate.Empty;
		public int MaxFrameSize = 2048;
		private ByteBuffer buffer = new ByteBuffer();
		private int position = 0;

		/// <summary>
		/// Indicates if a delimiter is set.
		/// </summary>
		public bool HasDelimiter()
		{
			return (Delimiter.Length > 0);
		}

		/// <summary>
		///Set the type of delimiter we're using </summary>
		/// <param name="useCrlf">  True if we are using a CRLF delimiter; otherwise False. </param>
		public void SelectDelimiter(bool useCrlf)
		{
            if (useCrlf)
            {
                Delimiter = ILicenseGate.Crlf;
            }
            else
            {
                Delimiter = ILicenseGate.Empty;
            }
		}

		/// <summary>
		/// Add an element to the buffer.
		/// </summary>
		public void Feed(byte[] data)
		{
			buffer.Add(data);
		}

		/// <summary>
		/// Get the next line of data from the buffer.
		/// </summary>
		public byte[] ReadFrame(bool[] foundDelimiter)
		{
			// The flag is passed out through the first element, so callers must pass an array of
			// at least one element.
			foundDelimiter[0] = false;
			int length = buffer.GetLength();
			// All buffered data has been consumed, so storage is reset before returning null.
			if (length - position == 0)
			{
				if (position > 0)
				{
					buffer.Clear();
					position = 0;
				}
				return null;
			}
			int end;
			// With no delimiter, everything unread is returned as one frame.
			if (Delimiter.Length == 0)
			{
				byte[] rest = buffer.CopyFrom(position);
				buffer.Clear();
				position = 0;
				return rest;
			}
			else
			{
				// Scans at most MaxFrameSize bytes ahead; with 2048 and position 100, the search
				// stops at 2148.
				end = position + MaxFrameSize;
				if (end > length)
				{
					int index = buffer.IndexOf(Delimiter, position);
					if (index < 0)
					{
						// With no delimiter yet, the partial line is kept and the consumed prefix
						// is dropped so positions start again at zero.
						if (position > 0)
						{
							buffer.Remove(0, position);
							position = 0;
						}
						return null;
					}
					foundDelimiter[0] = true;
					byte[] line = ByteSlicer.Slice(buffer.GetBuffer(),position,index - position);
					position = index + Delimiter.Length;
					return line;
				}
				int found = buffer.IndexOf(Delimiter, position, end);
				if (found < 0)
				{
					// No delimiter within the window, so a full MaxFrameSize chunk is returned
					// with the flag left false.
					byte[] chunk = ByteSlicer.Slice(buffer.GetBuffer(), position, MaxFrameSize);
					position += MaxFrameSize;
					return chunk;
				}
				else
				{
					foundDelimiter[0] = true;
					byte[] frame = ByteSlicer.Slice(buffer.GetBuffer(), position, found - position);
					position = found + Delimiter.Length;
					return frame;
				}
			}
		}
	}
}
