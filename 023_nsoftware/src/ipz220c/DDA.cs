/*
 * Manages one archive: it loads its entries into base.V, adds, deletes and updates entries, builds
 * a new archive and extracts entries. The archive source is reached through B(), which picks the
 * ecl stream, the ecv file or in-memory archiveBytes and caches the opened stream in
 * archiveStream. Yh() opens a DpQ reader and reads the entry list through LoadEntries. Writes run
 * through DpX with a DpJ, and extraction runs through DpS. The ecd field is set to 1 once entries
 * are loaded and to 2 during writes. CloseReader and YN drop the shared reader or stream, so the
 * next B() reopens the source.
 */
using System;
using System.IO;
using System.Security.Cryptography;

using nsoftware.RalnoLor;
using nsoftware.Async;
using nsoftware.IPWorks;

namespace ipz220c{
	internal sealed class DDA : DVw, DOQ
	{
		private DpQ reader;
		private bool enableFilter = true;
		private bool enableHeaderCompression = true;
		private bool enableHeaderEncryption = false;
		private string tempPath = "";
		/// <summary>
		/// When this array is non-empty and no ecl stream is set, B() opens the archive from it.
		/// Delete and update refuse to run while it is set.
		/// </summary>
		private byte[] archiveBytes = null;
		private int option = 0;
		/// <summary>
		/// Stream cached by B(). CloseReader and YN dispose it and set it to null, so the next B()
		/// reopens the current source.
		/// </summary>
		private DkS archiveStream = null;
		private bool inheritPermissions = false;
		private string password = "";
		/// <summary>
		/// When true, update runs the per-file B(i, ...) check, which can drop a matching file from
		/// the update.
		/// </summary>
		private bool beginFileOnUpdate = true;

		public DDA(object g, object m) : base(m) 
		{ 
			// Any g that is not a DOZ leaves ecn unset.
			if (g is DOZ)
				ecn = (DOZ)g;
		}

		/// <summary>
		/// Copies length bytes from offset, so later changes to the caller's buffer do not reach N.
		/// A non-null buffer with a length of zero or less is replaced by ZN.dve. A null buffer is
		/// passed on as null.
		/// </summary>
		public void IM(byte[] data, int offset, int length)
		{
			if (data != null)
			{
				if (length > 0)
				{
					byte[] copy = new byte[length];
					DGV.e(data, offset, copy, 0, length);
					data = copy;
				}
				else
				{
					data = ZN.dve;
				}
			}
			N(data, length, ecv, ect);
		}

		/// <summary>
		/// Unlike IM, a length of zero or less passes the caller's buffer unchanged. An index out
		/// of range gives an empty file name instead of throwing.
		/// </summary>
		public void P(int index, byte[] data, int offset, int length)
		{
			if (data != null && length > 0)
			{
				byte[] copy = new byte[length];
				DGV.e(data, offset, copy, 0, length);
				data = copy;
			}

			string fileName = "";
			if (index >= 0 && index < base.V.Count)
				fileName = ((DVS)base.V[index]).r();

			N(data, length, fileName, ect);
		}

		public string Q()
		{
			return password;
		}

		public int i()
		{
			return option;
		}

		public void B(int value)
		{
			option = value;
		}

		/// <summary>
		/// Handles one named setting. When setting.y() is true it returns the current value as
		/// text; otherwise it applies the value and returns an empty string. Names not handled here
		/// go to the base.
		/// </summary>
		protected internal override string Yp(Zb setting)
		{
			if (setting.t("EnableFilter"))
			{
				if (setting.y())
					return P().ToString();
				e(setting.A());
			}
			else if (setting.t("writetoprogressevent"))
			{
				if (setting.y())
					return base.m().ToString();
				G(setting.A());
			}
			else if (setting.t("EnableHeaderCompression"))
			{
				if (setting.y())
					return this.L().ToString();
				this.V(setting.A());
			}
			else if (setting.t("EnableHeaderEncryption"))
			{
				if (setting.y())
					return m().ToString();
				x(setting.A());
			}
			else if (setting.t("TempPath"))
			{
				if (setting.y())
					return r() ?? "";
				Q(setting.Q());
			}
			else if (setting.t("Files.CompressionLevel"))
			{
				if (setting.y() && setting.J() < base.V.Count)
					return ((DVS)base.V[setting.J()]).i().ToString() ?? "";
				((DVS)base.V[setting.J()]).e(setting.n());
			}
			else if (setting.t("InheritPermissions"))
			{
				if (setting.y())
					return inheritPermissions.ToString();
				inheritPermissions = setting.A();
			}
			else if (setting.t("IsEncrypted"))
			{
				// A set request here is ignored and returns an empty string.
				if (setting.y())
					return HasEncryptedFiles().ToString();
			}
			else if (setting.t("BeginFileOnUpdate"))
			{
				if (setting.y())
					return beginFileOnUpdate.ToString();
				beginFileOnUpdate = setting.A();
			}
			else
			{
				return base.Yp(setting);
			}
			return "";
		}

		protected internal override void YN(int index)
		{
		}

		/// <summary>
		/// Stops at the first entry whose z() is true. An empty list gives false.
		/// </summary>
		private bool HasEncryptedFiles()
		{
			for (int i = 0; i < base.V.Count; ++i)
			{
				DDQ file = (DDQ)base.V[i];
				if (file.z())
					return true;
			}
			return false;
		}

		/// <summary>
		/// Uses an exact, case-sensitive comparison of each entry's r(). Add calls it on a separate
		/// instance loaded from the archive to tell whether a name is already archived.
		/// </summary>
		public bool G(string file)
		{
			for (int i = 0; i < base.V.Count; ++i) 
			{
				if(((DVS)base.V[i]).r().Equals(file))
					return true;
			}
			return false;
		}

		/* Archive */
		/* >>> Add */
		public void k()
		{			
			// Add checks that the component is not busy and that ecv names a valid file before it
			// touches the archive.
			if (this.V())
				s(125, "Component is busy.");

			if (!new DGO(ecv).n())
				s(119, "A valid archive filename must be specified.");

			bool success = false;

			try
			{ 
				// This second instance holds the archive's current entries, so G() can compare
				// against them while base.V keeps the pending files.
				DDA ipw = new DDA(ecn, new object());
				ipw.y(base.i());
				ipw.Yh(((DVi)this).C());
				
				if (this.V())
					s(125, "Component is busy.");
				
				if (reader != null)
				{
					this.CloseReader();
					reader = null;
				}

				reader = new DpQ();
				reader.r(B(), Q());
				
				// If the archive already contains the new file(s) we need to remove
				// the old file(s) from the archive then add the file(s)
				ipw.LoadEntries(reader);
				// mustDelete[i] ends true for each pending entry that will be written. deleteArr
				// marks entries in the archive that must be removed first.
				bool[] mustDelete = new bool[base.V.Count];
				bool[] deleteArr = new bool[reader.x()];
				bool mustDeleteArchived = false;
				int numToAdd = 0;
				for (int i = 0; i < base.V.Count; ++i) 
				{
					mustDelete[i] = false;
					// Entries for which P(i) is true are skipped and keep mustDelete false.
					if (this.P(i))
						continue;
	
					DVS file = (DVS)base.V[i];

					// If the file doesn't exist skip it
					if (this.Ip(file.y(), i))
						continue;

					// Check if the file needs to be added and/or deleted
					bool mustAdd = false;
					
					// A name not yet archived is added. An archived name is added again only if
					// n() renames it or sets the found flag; otherwise event 133 reports it as
					// existing.
					if(!ipw.G(file.r())) 
					{
						mustAdd = true;
					} 
					else 
					{
						// Check if we need to update the entry name or compression
						string prevName = file.r();
						
						// Single-element arrays act as in/out parameters: n() may change the name
						// and the flag, and the flag starts from ecp.
						string[] newName = new string[] {prevName};
						bool[] found = new bool[] {this.ecp};
						this.n(newName, found);
						bool changedSettings = !prevName.Equals(newName[0]);
						bool removeOld = found[0];
						if (removeOld || changedSettings)
						{
							// A rename only adds the entry under the new name. When only the flag
							// is set, the first archived entry with the same name is marked for
							// removal.
							if(changedSettings) 
							{
								mustAdd = true;
								file.A(newName[0]);
							}
							else if(removeOld) 
							{
								mustAdd = true;
								for (int j = 0; j < reader.x(); ++j)
								{
									if (prevName.Equals(reader.V(j).T))
									{
										deleteArr[j] = true;
										break;
									}
								}
								mustDeleteArchived = true;
							}
						}
						else
						{
							mustAdd = false;
						}
					}
					
					if (mustAdd)	
					{
						mustDelete[i] = true;
						numToAdd++;
					}
					else
					{
						this.Q("File already exists in the archive.", 133, i, file.r());
					}
				}

				// Both readers are closed so that the updater reopens the archive through B().
				ipw.CloseReader();
				
				this.CloseReader();
				
				DpX updater = new DpX(B(), Q());
				DpJ deleter = new DpJ(ipw);
				deleter.V(deleteArr);
				// Removal runs as a separate pass over the ipw entries. The stream is closed
				// afterwards, so the add pass reopens the archive.
				if (mustDeleteArchived) 
				{
					ecd = 2;
					ect = 0;
					ecu = 0;
					updater.A(deleter, r());
					this.CloseReader();
					ecd = 1;
				}
				
				if (numToAdd > 0) 
				{			
					ecd = 2;
				
					this.CloseReader();
									
					ect = 0;
					ecu = 0;

					updater = new DpX(B(), Q());

					// The add pass uses this instance's list, with ect and ecu reset first.
					deleter = new DpJ(this);
					updater.k(deleter, r());
					
	
					// The loop stops once base.Y is set. A DDG thrown by the updater also ends it.
					for (int j = 0; j < base.V.Count && !base.Y; ++j) 
					{
						if (mustDelete[j]) 
						{
							bool[] addFile = new bool[1];
							 
							DDQ file = (DDQ)base.V[j];
							// m() sets d and f to -1 before PrepareFile refreshes the attributes
							// and time from disk.
							file.m();
							bool preLocked = PrepareFile(file);
							
							// Check if it outside root folder
							if (!this.A(j))
							{
								addFile[0] = true;
								this.o("File has relative path outside the root folder.", 136, j, ((DVS)base.V[j]).r(), true);
							}
							
							this.B(j, addFile);
							
							if (addFile[0])
								continue;

							try
							{
								updater.T(preLocked, j, ((DVS)file).r(), 
									file.n(), file.cn(), file.d(), file.V(), file.i());						
								this.L(j);
							}
							catch (DDG)
							{
								// asynchronous call has been canceled.
								break;
							}
						}
					}
					
					// The updater's P() runs only when the call was not canceled.
					if (!base.Y)
						updater.P();
				}

				this.CloseReader();
				
				success = true;
				
				// After a successful add, the archive is reloaded with Yh unless the call was
				// canceled, and base.Y is cleared for the next call.
				ecd = 0;
				
				if (!base.Y)
					Yh();
				
				base.Y = false;
			}
			catch (IOException IOe)
			{
				this.H(IOe);
			}
			finally
			{
				// On every path ecd ends at 0 unless it is 1. A failed call also closes the reader
				// and the stream.
				if(ecd != 1)
					ecd = 0;
				
				if (!success)
				{
					try 
					{
						this.CloseReader();
					}
					catch (IOException IOe)
					{
						this.H(IOe);
					}
				}
			}
		}

		/// <summary>
		/// When cn() is null, the values come from the file at path y(): Sr gives preLocked, x()
		/// gives the attributes and DGD.jO gives the time. Otherwise the entry's stored values are
		/// written back unchanged. Returns the preLocked result.
		/// </summary>
		private bool PrepareFile (DDQ file)
		{
			bool preLocked = false;
			long fileT = file.V();
			int cm = file.n();				
								
			if (file.cn() == null)
			{
				preLocked = this.Sr(file.y());
				cm = this.x(new DGO(file.y()), preLocked);
				fileT = DGD.jO(new DGO(file.y()).r());
			}
								
			file.u(cm);
			file.n(fileT);
			
			return preLocked;
		}

		/* <<< Add */
		
		/* >>> Delete */
		public void t(string pattern)
		{
			// Delete refuses in-memory archives and loads the archive first when ecd is not 1.
			if (this.V())
				s(125, "Component is busy.");

			if (archiveBytes != null && archiveBytes.Length != 0)
				s(122, "Delete not supported for in-memory archives.");

			try
			{
				if (reader != null)
					this.CloseReader();

				if(ecd != 1)
					Yh();

				DpX upter = new DpX(B(), Q());
				
				ecd = 2;
				
				ect = 0;
				ecu = 0;
				
				// An entry is marked when its name matches pattern and does not match I.
				bool[] isFile = new bool[base.V.Count];
				for (int i = 0; i < base.V.Count; ++i) 
					isFile[i] = this.x(((DVS)base.V[i]).r(), pattern, false) && !this.x(((DVS)base.V[i]).r(), I, false);
				
				DpJ deleter = new DpJ(this);
				deleter.V(isFile);
				upter.A(deleter, r());					
					
				// The finally block leaves ecd at 1 only when this line was reached.
				ecd = 1;
				
				if (!base.Y) 
				{
					this.CloseReader();
					Yh();
				}

				base.Y = false;
				
			}
			catch (IOException IOe)
			{
				this.H(IOe);
			}
			finally
			{
				if (ecd != 1)
					ecd = 0;
			}
		}

		// Updates the archived files matching the pattern.
		public void A(string pattern)
		{
			if (this.V())
				s(125, "Component is busy.");

			if (archiveBytes != null && archiveBytes.Length != 0)
				s(122, "Delete not supported for in-memory archives.");

			// Keep a copy of the current file list
			DGp cpy = new DGp();
			// Clones are taken before Yh reloads base.V, so the pending entries' settings are
			// kept. If Clone fails, the same object is used instead.
			for (int i = 0; i < base.V.Count; i++)
			{
				try 
				{
					cpy.Add(((DVS)base.V[i]).Clone());
				}
				catch (Exception) 
				{
					cpy.Add((DVS)base.V[i]);
				}
					
			}
				
			this.Yh();
		
			try 
			{
				this.CloseReader();
			}
			catch (IOException IOe)
			{
				throw new Zy(IOe);
			}
			
			ecd = 2;
			
			// The array is sized by the reloaded list, and index i pairs each reloaded entry with
			// the copy at the same position.
			bool[] deleted = new bool[base.V.Count];
			DGp oldFileList = base.V;
			base.V = cpy;
			for (int i = 0; i < oldFileList.Count; ++i) 
			{
				DDQ file = (DDQ)oldFileList[i];
				deleted[i] = this.x(((DVS)file).r(), pattern, false) && !x(((DVS)file).r(), I, false);
				if (deleted[i]) 
				{
					DDQ cpyFile = (DDQ)base.V[i];
					cpyFile.m();
					PrepareFile(cpyFile);
					
					// When the per-file check asks to skip an entry, deleted[i] becomes false and
					// that entry is not updated.
					if (this.beginFileOnUpdate)
					{
						bool[] yep = new bool[1];
						// Check if it outside root folder
						if (!this.A(i))
						{
							yep[0] = true;
							this.o("File has relative path outside the root folder.", 136, i, ((DVS)base.V[i]).r(), true);
						}
							
						this.B(i, yep);
						deleted[i] = !yep[0];
					}
				}
			}
			
			// update the archive
			ect = 0;
			ecu = 0;
			
			DpX UPDator = new DpX(this.B(), this.Q());

			DpJ deleter = new DpJ(this);
			// The flags go to deleter.G and the pass runs through UPDator.V, unlike Delete, which
			// uses V and A.
			deleter.G(deleted);
			
			UPDator.V(deleter, this.r());
			
			try 
			{
				this.CloseReader();
			}
			catch (IOException IOe)
			{
				throw new Zy(IOe);
			}
						
			ecd = 1;
			
			if (!base.Y)
				Yh();

			base.Y = false;
		}
		/* <<< Delete */

		public override void Yl()
		{
			// Extracts every entry.
			this.ExtractFiles(false, null);
		}
		
		public override void YT(string pattern)
		{
			// Extracts the entries that match pattern but do not match I.
			this.ExtractFiles(true, pattern);
		}
		
		/// <summary>
		/// Builds an archive from the entries whose ebu flag is set, through the Dpw that m()
		/// returns. It returns early when Yc() is false.
		/// </summary>
		public override void YK()
		{
			Dpw cF = null;
			
			try
			{
				if (!Yc())
					return;
				
				ecd = 2;
				
				Dpt dpk = new Dpt(this);
				
				cF = m((DNO)dpk);
				
				cF.V();
				
				for (int i = 0; i < base.V.Count; ++i) 
				{
					if (ebu[i] && !base.Y) 
						this.AddFileToPackage(i, cF, (DNO)dpk);
				}
				
				if (!base.Y)
					cF.Q();
				
				// The packager is disposed only when eck is null or ecg is set.
				if (eck == null || ecg)
					cF.i();
			}
			catch (Exception exception)
			{
				try 
				{ 
					// only need to dispose of internally created streams.
					if ((eck == null || ecg) && cF != null)
						cF.i();
				}
				catch (Exception) { }
				
				ecd = 0;
				
				// An IOException goes to H and a Zy is rethrown. Any other exception is wrapped as
				// error 700 with its type name.
				if (exception is IOException)
				{
					this.H((IOException)exception);
				}
				else if (exception is Zy)
				{
					throw (Zy)exception;
				}
				else
				{
					String name = exception.GetType().Name;
					String description = "Unknown exception type (" + name + "): " + Zy.i(exception);
					throw new Zy(700, description);
				}
			}
			
			ecd = 0;
			// On cancel, B() is called on a DGO for ecv with errors ignored, and then YZ resets
			// state.
			if (base.Y) 
			{
				try 
				{
					new DGO(ecv).B();
				}
				catch (Exception) 
				{
				}
				this.YZ();
			}
		}

		/// <summary>
		/// Sets ecd to 1, reads the archive directory into base.V and closes the stream through YN.
		/// On any failure the list is cleared before H handles the error.
		/// </summary>
		public override void Yh()
		{
			if (this.V())
				s(125, "Component is busy.");

			ecd = 1;

			try
			{
				if (reader != null)
					this.CloseReader();

				reader = new DpQ();
				reader.r(B(), Q());
				this.LoadEntries(reader);
				this.YN();
			}
			catch (Exception ex)
			{
				base.V.Clear();
				((DVi)this).e();
				this.H(ex);
			}
		}
	
		/// <summary>
		/// Makes sure a reader exists before extraction. A new reader first disposes any open
		/// stream; an existing reader is rebound to B().
		/// </summary>
		protected internal override void YR() 
		{
		    if (reader == null) 
		    {
		      	if(this.archiveStream != null)
		      	{
		       		this.archiveStream.d();
		       		this.archiveStream = null;
		      	}

		      	reader = new DpQ();
		      	reader.r(this.B(), this.Q());
		    } 
		    else 
		    {
		      	reader.e(this.B());
		    }
		}
	
		/// <summary>
		/// Rewinds and disposes the stream, then calls reader.u(). The reader must be non-null
		/// here.
		/// </summary>
		protected internal override void YN() 
		{
		    if(this.archiveStream != null)
		    {
		      	this.archiveStream.H(0);
		      	this.archiveStream.d();
		      	this.archiveStream = null;
		    }
		    reader.u();
		}

		protected internal override void MI()
		{
			if (reader != null)
				this.CloseReader();
		}
	
		public override void YZ()
		{
			base.YZ();
			// Also clears the password.
			L("");
		}
		
		/// <summary>
		/// Source order is the ecl stream, then the ecv file when archiveBytes is null or empty,
		/// then archiveBytes. An empty ecv raises error 119, and an IOException is wrapped in Zy.
		/// </summary>
		public DkS B()
		{
			if (this.archiveStream != null) 
			{
				return this.archiveStream;
			} 
			else 
			{
				try 
				{
					if (ecl != null)
					{
						this.archiveStream = new DkS(ecl);
					} 
					else if (archiveBytes == null || archiveBytes.Length == 0) 
					{
						if (ecv.Equals(""))
							this.s(119, "A valid archive filename must be specified.");
							
						this.archiveStream = new DkS(ecv, "r"); 
					} 
					else 
					{
						this.archiveStream = new DkS(archiveBytes);
					}
					
					this.archiveStream.H(0);
				}
				catch (IOException IOe)
				{
					throw new Zy(IOe);
				}
				
				return this.archiveStream;
			}
		}

		public void e(bool b)
		{
			enableFilter = b;
		}

		public bool P()
		{
			return enableFilter;
		}

		public bool L()
		{
			return enableHeaderCompression;
		}

		public void V(bool b)
		{
			enableHeaderCompression = b;
		}

		public bool m()
		{
			return enableHeaderEncryption;
		}

		public void x(bool b)
		{
			enableHeaderEncryption = b;
		}

		public string r()
		{
			return tempPath;
		}

		public void Q(string l) 
		{ 
			tempPath = l; 
		}

		public void L(string g) 
		{
		    // A null password is stored as an empty string.
		    password = (g == null) ? "" : g;
		}

		/// <summary>
		/// The output target is the eck stream if it is set, otherwise ecv opened read-write,
		/// otherwise a Dpw created without a target.
		/// </summary>
		public Dpw m(DNO dsk)
		{
			DGO file = ecv.Equals("") ? null : new DGO(ecv);
			Dpw aPackager = null;

			if (eck != null) 
			{
				aPackager = new Dpw(eck, dsk, r());
			} 
			else if (file != null) 
			{
				try
				{
					aPackager = new Dpw(new DGS(file, "rw"), dsk, r());
				}
				catch (IOException IOe)
				{
					throw new Zy(IOe);
				}
			} 
			else 
			{
				aPackager = new Dpw(dsk, r());
			}

			return aPackager;
		}

		public override void MO(int l) 
		{ 
			ecr = l; 
		}

		/// <summary>
		/// A FileNotFoundException is wrapped in Zy.
		/// </summary>
		public DGX NY(int index) 
		{
			DDQ dde = (DDQ)base.V[index];
			try
			{
			    return new DGX(dde.y());
			}
			catch (FileNotFoundException FNFe)
			{
				throw new Zy(FNFe);
			}
  		}

		public override DGp Ya() 
		{ 
			return base.V; 
		}

		protected internal override void YT() 
		{ 
			base.V.Add(new DDQ()); 
		}

		public override void Yh(string g) 
		{ 
			base.Yh(g); 
			// Setting a file name clears archiveBytes, so B() falls back to the file.
			archiveBytes = null; 
		}

		/// <summary>
		/// Rebuilds base.V in the reader's order, so index i matches reader entry i. A B value of 0
		/// leaves the entry's default time.
		/// </summary>
		private void LoadEntries(DpQ dfn)
		{
			base.V.Clear();
	
			int filesFound = dfn.x();
	
			for (int i = 0; i < filesFound; ++i) 
			{
				DNS df = dfn.V(i);
	
				YT();
	
				DDQ a = (DDQ)base.V[i];
			  	if (df.B != 0)
			  	{
				  	a.n(DGD.jO(df.B));
			  	}
			  	
				// Each U+00A0 in a name becomes U+00E1, both in the name and in the value from J.
				a.A(((DVi)this).r(df.T).Replace('\u00A0','á'));
				a.Q(this.J(df.T).Replace('\u00A0','á'));
				
				a.d(df.o);
				a.f(df.a);
				a.u(df.ekp);
				a.i(this.password);
				a.gr(df.V);
				a.V(df.l);
			}
		}

		/// <summary>
		/// Resets both bases, then stores the array and clears ecv, so B() opens the bytes when no
		/// ecl stream is set.
		/// </summary>
		public void o(byte[] cs) 
		{
			if (this.V()) s(125, "Component is busy.");

			try 
			{ 
				base.e(); 
				((DVi)this).e(); 
	  
				this.archiveBytes = cs; 
				ecv = ""; 
  			}
  			catch (IOException ioe) 
  			{ 
  				this.H(ioe); 
  			}
		}
		
		/// <summary>
		/// Loads the entries if needed and selects them. Entries with d() of 0 are collected as
		/// directories and created first; the rest are extracted through reader.e.
		/// </summary>
		private void ExtractFiles(bool specific, string pattern)
		{
			try
			{
				base.Y = false;
				
				if (this.V())
					s(125, "Component is busy.");

				if (ecd != 1)
					Yh();

				YR();
				
				ect = 0;
				ecu = 0;
				
				DpS unarchiv = new DpS(this);
				DkZ directoryIdx = new DkZ();
				if (specific) 
				{
					for (int i = 0; i < base.V.Count; ++i) 
					{
						DDQ file = (DDQ)base.V[i];
						bool doption = this.x(((DVS)file).r(), pattern, false) && !this.x(((DVS)file).r(), I, false);
	
						unarchiv.Ig(i, doption);
						if (doption && file.d() == 0) 
						{
							directoryIdx.x(i);
						}
					}
		      	} 
		      	else 
		      	{
					unarchiv.o();
					for (int i = 0; i < base.V.Count; ++i) 
					{
						DDQ file = (DDQ)base.V[i];
						if (file.d() == 0) 
						{
							directoryIdx.x(i);
						}
					}
		    	}
	
				// A nonzero mask Q excludes every entry whose n() shares a bit with it. For
				// example, Q = 2 and n() = 3 give 3 & 2 = 2, so that entry is skipped.
				if (base.Q != 0)
				{
					for (int i = 0; i < base.V.Count; ++i) 
					{
						DDQ file = (DDQ)base.V[i];
						bool attributeEnabled = (file.n() & base.Q) == 0;
						if (!attributeEnabled) 
						{
							unarchiv.Ig(i, false);
						}
					}
		    	}
	
				unarchiv.Q();
				
				try
				{
					if (!directoryIdx.n())
					{
						for (int i = 0; i < directoryIdx.k(); ++i) 
						{
							if (base.Y)
								break;
	
							// When C() is true, directory entries with bit 16 set in n() are not
							// created here.
							if(this.C())
							{
								// don't extract directories as top level entries if recursing directories.
								if((((DDQ)base.V[directoryIdx.t(i)]).n() & 16) == 16)
									continue;
							}
	
							reader.L(unarchiv, directoryIdx.t(i));
						}
					}
					
					reader.e((DND)unarchiv, r(), this.B());
				}
				catch(DDG) {}
				YN();
			}
			catch (Exception ex)
			{
				base.V.Clear();
				((DVi)this).e();
				H(ex);
			}
		}
		
		/// <summary>
		/// addFile[0] set to true means skip. It starts from Ip's result, the root check can set
		/// it, and B(index, addFile) has the final say.
		/// </summary>
		private void AddFileToPackage(int index, Dpw packager, DNO dsk)
    	{
			DDQ dde = (DDQ)base.V[index];

		  	// If we are the "preparer" of the stream the file should be locked.
		  	bool preLocked = this.PrepareFile(dde);
		  	bool[] addFile = new bool[]{this.Ip(dde.y(), index)};
		  	// Check if it outside root folder
		  	if (!this.A(index))
		  	{
			  	addFile[0] = true;
			  	this.o("File has relative path outside the root folder.", 136, index, ((DVS)base.V[index]).r(), true);
		  	}
							
		  	this.B(index, addFile);
		  	
		  	if (addFile[0])
			  	 return;
			try
			{
				DNS atmf = packager.i(dsk, preLocked, index, 
					((DVS)dde).r(), dde.n(),
			    	dde.cn(), dde.d(), dde.V());
			    // Results from the packager are copied back to the entry only when the call was
			    // not canceled.
			    if (!base.Y) 
			    { 
			    	dde.V(atmf.l); 
					dde.d(atmf.o); 
					dde.f(atmf.a); 
					dde.gr(atmf.V); 
					this.L(index); 
			    }
			}
			catch (DDG)
			{
				// asynchronous call has been canceled.
			}
    	}
    	
		/// <summary>
		/// Drops the reader without calling it and disposes the stream, so the next B() reopens the
		/// source.
		/// </summary>
		private void CloseReader() 
		{ 
			reader = null;
			
			if(this.archiveStream != null)
			{
				this.archiveStream.d();
				this.archiveStream = null;
			}
		}
	}
}
