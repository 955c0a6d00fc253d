/*
 * Async writers for named JSON string, number and boolean values that skip empty values unless
 * told otherwise, plus a byte loader and a helper that groups file attributes and times into a
 * "metadata" object. WriteMetadataAsync builds on the name, object and number writers, and
 * WriteTimesAsync delegates to it.
 */
using System;
using System.Threading.Tasks;

namespace ipw240P
{
	internal sealed class AsyncJSON : cr
	{
		public async Task WriteStringValueAsync(string value, bool writeEmpty)
		{
			if (value.Length > 0 || writeEmpty)
			{
				await n(value, 2);
			}
		}

		public async Task WriteStringAsync(string name, string value)
		{
			await WriteStringAsync(name, value, false);
		}

		public async Task WriteStringAsync(string name, string value, bool writeEmpty)
		{
			// The name is written only together with its value, so a skipped empty value leaves no
			// name behind.
			if (value.Length > 0 || writeEmpty)
			{
				await LW(name);
				await n(value, 2);
			}
		}

		public async Task WriteBoolAsync(string name, string value)
		{
			// Unlike the other writers, this one has no empty check, so an empty value is still
			// written.
			await LW(name);
			await n(value, 4);
		}

		public async Task WriteNumberAsync(string name, string value)
		{
			if (value.Length > 0)
			{
				await LW(name);
				await n(value, 3);
			}
		}

		public string GetValue(string path)
		{
			t(path);
			return fX();
		}

		public async Task WriteNameAsync(string name)
		{
			await LW(name);
		}

		public async Task ResetAsync()
		{
			await fD();
		}

		public async Task StartObjectAsync()
		{
			await fI();
		}

		public async Task EndObjectAsync()
		{
			await fW();
		}

		public async Task StartArrayAsync()
		{
			await fR();
		}

		public async Task EndArrayAsync()
		{
			await fT();
		}

		public async Task LoadAsync(byte[] data)
		{
			var decoded = bgh.c(data);
			await fD();
			R(true);
			LR(3);
			// Empty decoded input stops after the reset, with nothing parsed.
			if (decoded.Length > 0)
			{
				m(decoded);
				await fO();
				t("/json");
			}
		}

		public async Task WriteMetadataAsync(int attributes, string creationTime, string modificationTime, string lastAccessTime)
		{
			// When all four are zero or empty, no metadata object is written at all.
			if (attributes == 0 && creationTime.Length <= 0 && modificationTime.Length <= 0 && lastAccessTime.Length <= 0)
			{
				return;
			}

			await LW("metadata");
			await StartObjectAsync();
			// Zero becomes an empty string so the field is left out; attributes 0 with
			// creationTime "5" writes only creationTime.
			await WriteNumberAsync("attributes", attributes != 0 ? attributes.ToString() : "");
			await WriteNumberAsync("creationTime", creationTime);
			await WriteNumberAsync("modificationTime", modificationTime);
			await WriteNumberAsync("lastAccessTime", lastAccessTime);
			await EndObjectAsync();
		}

		public async Task WriteTimesAsync(string creationTime, string modificationTime, string lastAccessTime)
		{
			await WriteMetadataAsync(0, creationTime, modificationTime, lastAccessTime);
		}
	}
}
