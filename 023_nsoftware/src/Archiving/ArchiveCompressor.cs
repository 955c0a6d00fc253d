/*
 * Compresses data into an archive target and writes entries through a shared encoder in `n`.
 * `RunCommandAsync` reads or sets two named options and passes any other option to the base class.
 * `CheckBusyAndWaitAsync` runs `CompressAsync`, which reads the source in chunks into a
 * `StreamEncoder` and writes either to `bar` or to a file named by `bbe`. `RunCompressionAsync`
 * must first open `n` through `InitializeAndFlushAsync` and then write one entry through
 * `WriteEntryAsync`. Shared fields `bak`, `bam`, `bla` and `blb` carry state between these calls.
 */
using System;
using System.IO;
using System.Globalization;
using System.Threading.Tasks;

namespace Archiving {
	internal sealed partial class ArchiveCompressor : IStateGuard , IByteSink
	{
		/// <summary>
		/// When `f.e()` is true the option's current value is returned as text; otherwise `f.p()`
		/// is stored and an empty string is returned. The first option is read through `Mq()` and
		/// written through `FF`, not through a field.
		/// </summary>
		protected internal override async Task<string> RunCommandAsync(OptionRequest f)
		{
			string results;
			if (f.u("writetoprogressevent"))
			{
				if (f.e())
				{
					results = this.Mq().ToString() ?? "";
				}
				else
				{
					this.FF(f.p());
					results = "";
				}
			}
			else if (f.u("MergeExtractedData"))
			{
				if (f.e())
				{
					results = this.y.ToString() ?? "";
				}
				else
				{
					this.y = f.p();
					results = "";
				}
			}
			else
			{
				results = await base.RunCommandAsync(f);
			}
			return results;
		}

		public override void OnFileNameChanged(string f)
		{
			base.OnFileNameChanged(f);
			// Dropping `n` here makes the next `OpenEncoder` call build the encoder against the
			// new target.
			this.CloseStream();
		}

		public override async Task SetStreamAsync(StreamWrapper f)
		{
			((IStateGuard)this).N = f;
			// Resets `n` so that `OpenEncoder` builds on the new `N`.
			this.CloseStream();
		}

		public override async Task SetSourceAsync(StreamWrapper f)
		{
			// `CompressAsync` writes into `bar` when it is set and closes it afterwards only if
			// `bao` is true.
			this.bar = f;
		}

		public async Task CheckBusyAndWaitAsync()
		{
			if (((IStateGuard)this).M())
			{
				((IStateGuard)this).M(125, "Component is busy.");
			}
			// `bam` is cleared before the run because the read loop in `CompressAsync` stops as
			// soon as it is true.
			this.bam = false;
			try
			{
				await CompressAsync(false);
			}
			catch (System.Exception fs)
			{
				throw new ArchiveException(fs);
			}
		}

		public async Task RunCompressionAsync()
		{
			if (((IStateGuard)this).M())
			{
				((IStateGuard)this).M(125, "Component is busy.");
			}
			this.bam = false;
			// Order matters: this opens `n`, which `WriteEntryAsync` then reads through `n.c()`.
			// `bak` ends at 0, replacing the 1 set in that method's finally block.
			await InitializeAndFlushAsync();
			await WriteEntryAsync();
			this.bak = 0;
		}

		protected internal override void CloseStream()
		{
			// `n` is nulled in finally even if `BN` throws, so a failed close is not attempted
			// again.
			if (n != null)
			{
				try
				{
					n.BN();
				}
				catch (Exception ee)
				{
					throw new ArchiveException(ee);
				}
				finally
				{
					n = null;
				}
			}
		}

		public async Task InitializeAndFlushAsync()
		{
			if (((IStateGuard)this).M())
			{
				((IStateGuard)this).M(125, "Component is busy.");
			}
			if (((IStateGuard)this).N == null && bbe.Equals(""))
			{
				((IStateGuard)this).M(119, "A valid archive filename must be specified.");
			}
			// `blb` records that `n` was opened and `y()` awaited; it stays set until
			// `WriteEntryAsync` clears it.
			if (!this.blb)
			{
				try
				{
					OpenEncoder();
					try
					{
						await n.y();
					}
					catch (Exception e)
					{
						throw new ArchiveException(e);
					}
					this.blb = true;
				}
				catch (ArchiveException x)
				{
					if (n != null)
					{
						// The encoder is closed only when it was built over the file `bbe`; a
						// supplied `N` stream is left open, but `n` is dropped either way.
						if (((IStateGuard)this).N == null)
						{
							try
							{
								n.BN();
							}
							catch (Exception e)
							{
								throw new ArchiveException(e);
							}
						}
						n = null;
					}
					throw x;
				}
			}
		}

		public void WriteBytes(byte[] f, int j, int l)
		{
			// `j` is not used; the count `l` is passed to `M` with `bbe` and the running total
			// `bbc`.
			M(f, l, bbe, bbc);
		}

		private async Task CompressAsync(bool f)
		{
			this.bbc = 0L;
			EntryStream archiveStream = this.bld;
			StreamWrapper localFileStream = this.bar;
			StreamEncoder bzipVolume = null;
			long catalogStreamLen = 0;
			if (archiveStream != null)
			{
				// A preset source `bld` supplies its own length through `BU()`; otherwise the
				// length comes from the file `U`.
				catalogStreamLen = archiveStream.BU();
			}
			try
			{
				try
				{
					bool[] cancel = new bool[1];
					// If `q` sets `cancel[0]`, the method returns before opening anything, and
					// finally still sets `bak` to 1.
					this.q(0, cancel);
					if (cancel[0])
					{
						return;
					}
					this.ValidateTarget(f);
					if (archiveStream == null)
					{
						archiveStream = new EntryStream(this.U);
						catalogStreamLen = new ArchiveFile(this.U).mF();
					}
					this.bbd = catalogStreamLen;
					this.bak = 2;
					if (localFileStream == null)
					{
						localFileStream = bbe.Equals("") ? null : new ArchiveWriteStream(bbe, f);
					}
					// The encoder gets `this` as its sink only when `bbb` is true; otherwise
					// progress is reported once per chunk with a null buffer.
					bzipVolume = new StreamEncoder(localFileStream, this.bbb ? this : null, catalogStreamLen, a);
					byte[] buffer = new byte[IStateGuard.baw];
					int inlen;
					while ((inlen = await archiveStream.d(buffer, 0, IStateGuard.baw)) > 0 && !(this.bam))
					{
						this.bbc = this.bbc + inlen;
						if (!(this.bbb))
						{
							this.M((byte[])null, 0, this.bbe, this.bbc);
						}
						await bzipVolume.L(buffer, 0, inlen);
						await Nw(0);
					}
					archiveStream.BN();
					await bzipVolume.Ja();
					// Output is closed when it was created here (`bar` null) or when `bao` asks
					// for it.
					if (this.bar == null || this.bao)
					{
						if (localFileStream != null)
						{
							localFileStream.BN();
						}
					}
					// When the run was stopped and `ban` is set, the output file `bbe` is passed
					// to `mP`.
					if (((this.bam) && (this.ban)))
					{
						new ArchiveFile(bbe).mP();
						this.bam = false;
					}
					this.FI(0);
					await Nw(0);
				}
				catch (Exception ee)
				{
					// Cleanup errors are swallowed so that the original exception `ee` still
					// reaches `X`.
					try
					{
						if (archiveStream != null)
						{
							archiveStream.BN();
						}
						if (localFileStream != null)
						{
							localFileStream.BN();
						}
						if (bzipVolume != null)
						{
							await bzipVolume.Ja();
						}
					}
					catch (Exception)
					{
					}
					this.X(ee);
				}
			}
			finally
			{
				this.bak = 1;
			}
		}

		private async Task WriteEntryAsync()
		{
			if (((IStateGuard)this).N == null && this.bbe.Equals(""))
			{
				((IStateGuard)this).M(119, "A valid archive stream or filename must be specified.");
			}
			string savedName = this.U;
			string entryName = this.BuildEntryName();
			this.U = entryName;
			try
			{
				try
				{
					this.bbc = 0L;
					this.OpenEncoder();
					this.bbd = this.n.c();
					this.bak = 3;
					bool[] skip = new bool[1];
					string previousName = this.U;
					this.q(this.bla, skip);
					// If `q` changed `U`, the entry name is rebuilt from the new value.
					if (!ArchiveHelpers.u(this.U, previousName)) entryName = this.BuildEntryName();
					bool skipped = skip[0];
					if (skipped)
					{
						// A skipped entry still consumes the encoder's input.
						this.DrainStream();
					}
					else
					{
						var entryTime = TimeConverter.u(DateTime.Now.Ticks);
						bool written = await this.c(entryName, entryName, (StreamWrapper)this.n, entryTime, 0, this.bla != 0 && this.y, (StreamWrapper)null);
						if (!written)
						{
							this.DrainStream();
						}
					}
					if (!this.bam && !skipped)
					{
						this.FI(this.bla);
						await this.Nw(0);
					}
					// `bla` rises even for skipped entries, and it feeds the numeric prefix in
					// `BuildEntryName`.
					this.bla = this.bla + 1;
				}
				catch (Exception ee)
				{
					try
					{
						if (this.n != null) this.n.BN();
						this.n = null;
					}
					catch (Exception)
					{
					}
					this.X(ee);
				}
			}
			finally
			{
				this.U = savedName;
				this.bak = 1;
				// Clearing `blb` makes the next `InitializeAndFlushAsync` call await `n.y()`
				// again.
				this.blb = false;
			}
		}

		private void ValidateTarget(bool f)
		{
			if (!bbe.Equals(""))
			{
				// When `f` is false, `D` may rewrite `bbe` through the one-element array.
				if (!f)
				{
					string[] names = new string[1];
					names[0] = bbe;
					D(names, 0, false);
					bbe = names[0];
				}
				string targetPath = new ArchiveFile(bbe).EY();
				string sourcePath = bld == null ? new ArchiveFile(this.U).EY() : "";
				if (targetPath.Equals(sourcePath))
				{
					((IStateGuard)this).M(112, "File cannot be compressed to itself.");
				}
			}
		}

		private void DrainStream()
		{
			if (n != null)
			{
				while (n.Bg() != -1)
				{
				}
			}
		}

		private void OpenEncoder()
		{
			if (n == null)
			{
				try
				{
					// `base.N` takes precedence over the file name; if neither is available, `n`
					// stays null.
					if (base.N != null)
					{
						n = new EncoderStream(base.N, a);
						n.M(Y);
					}
					else if (bbe.Length > 0)
					{
						n = new EncoderStream(new EntryStream(bbe), a);
					}
				}
				catch (IOException ioe)
				{
					try
					{
						if (n != null)
						{
							n.BN();
						}
					}
					catch (Exception)
					{
					}
					throw new ArchiveException((Exception)ioe);
				}
				// These counters are reset only when a new encoder is created.
				bla = 0;
				blb = false;
			}
		}

		private string BuildEntryName()
		{
			if ((((this.blc.Length == 0) && (this.U.Length == 0)))) return "";
			string res = "";
			if ((this.blc.Length > 0))
			{
				this.FP(this.blc);
				res = this.blc;
			}
			string pathS = this.FB(this.U);
			if (((this.blc.Length == 0) && (this.U.Length > 0)))
			{
				res = res + this.U;
			}
			else
			{
				bool _nopath = ((pathS.Length == 0) && (this.U.Length > 0));
				// Example: with `bla` 2, `y` false and `FX` giving "data.bz2", the suffix is cut
				// to "data" and the result is `blc` + "2_data".
				string _fname = FX(_nopath ? this.U : bbe);
				if ((_fname.ToLower(CultureInfo.InvariantCulture).EndsWith(".bz2", StringComparison.Ordinal)))
				{
					_fname = ArchiveHelpers.G(_fname, 0, _fname.Length - 4);
				}
				if ((this.bla > 0 && (!(_nopath) && (!(this.y)))))
				{
					res = res + this.bla.ToString() + "_";
				}
				res = res + _fname;
			}
			// A name that is still empty falls back to "noname".
			if ((res.Length == 0)) res = "noname";
			return res;
		}
	}
}
