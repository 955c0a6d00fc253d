using ipc220B;
using System;
using System.Threading.Tasks;
using System.IO;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace ipc220B {
	
/// <summary>
///  Abstract class for Zip functionality.  Handles archive contents compiling (from files and their attributes), and archive file IO.
/// </summary>
	internal abstract class jCp : jCR 	{


		protected internal  string o = "";	/**< The base directory to use prepended to any entry filenames being zipped or unzipped.*/

		protected internal  jiW gne = new jiW();	/**< A String Collection where the archive entry file and directory names are stored for zipping and unzipping.*/

		protected internal  bool[] gnf = new bool[0];	/**< Array of bool that is index-matched to an entry in the archive and indicates whether or not it should be extracted (true) or ignored (false). */

		protected internal  string J = "";	/**<Filenames that match this FilterMask expression will be excluded from unzipping or zipping operations.*/

		protected internal  int gng = 0;	/**<Flag used to hold the value of the ExcludedAttributes property.*/

		protected internal static 	int gnj = 256;

		private  bool extractFilesOnly = false;	/**<Flag used to hold the value of the ExtractFilesOnly setting.*/

		protected internal bool gni;	/**<Flag used to hold the value of the UseFolderNames property.*/


		protected internal abstract void mF( int index);

		protected internal abstract Task mt( int index);

		public abstract Task Sz();

		public abstract void mA();

		public abstract Task mF();

		public abstract void mt();

		protected internal abstract void mE();

		protected internal abstract Task mi();

		protected internal abstract void mS();


		public jCp( Object owner) : base(owner) {			
			S = true;
			gni = true;
		}

		/// <summary>Public facing Paths accessor</summary>
		/// <returns>the paths</returns>
		public virtual jiW SR()  {
			return gne; 
		}
	
		/// <summary> Open an archive</summary>
		/// <param name="archive">the zip file to open</param>
		public override void mA( string archive)  {
			if (G()) {
				this.e(125,"Component is busy.");
			}
			try {
			 	// Entry values are cleared before the base class opens the new archive.
			 	this.f();
			 	W();
			 	base.mA(archive);
			}
		    catch (System.IO.IOException ex) {
			 	this.mm(ex); 
			}
		}


		/// <summary>
		/// Both values go back to -1 for every entry so that nothing from an earlier archive
		/// carries over when another is opened.
		/// </summary>
		protected internal void f()  {
			for(int i = 0; i < gne.Count; i++) {
				((jCY)gne[i]).r(-1L);
				((jCY)gne[i]).OG(-1L);
			}
		}

		/// <summary> Sets a filter for filenames to exclude from archive processing</summary>
		/// <param name="mask">the filter mask</param>
		public void d( string mask)  {
			if (G()) {
				this.e(125,"Component is busy.");
			}
			J = mask;
		}

		private void SetExcludedAttributes( int attributes)  {
			if (G()) {
				this.e(125,"Component is busy.");
			}
			gng = attributes; 
		}

		private void ParseExcludedAttributes( string value)  {
			int attributes;
			try {
				// A numeric value is tried first; any parse failure falls back to letter flags.
				int parsed = jQX.d(value);
	    		SetExcludedAttributes(parsed);
				return; 
			}
			catch (Exception) {}
			attributes = 0;
			value = value.ToUpper(CultureInfo.InvariantCulture);
	  		// The letters are H=2, S=4, A=32 and R=1, in any case. Unknown letters are ignored.
	  		// For example, "hr" gives 3 and "" gives 0.
	  		if (value.IndexOf('H') != -1) attributes |= 2;
			if (value.IndexOf('S') != -1) attributes |= 4;
			if (value.IndexOf('A') != -1) attributes |= 32;
			if (value.IndexOf('R') != -1) attributes |= 1;
			SetExcludedAttributes(attributes);
		}

		/// <summary>Returns a string of the attribute flags excluded from archiving</summary>
		public string L()  {
			string result = "";
			// The letters are built in the fixed order H, S, A, R, and bits other than these four
			// are dropped. For example, gng 35 gives "HAR".
			if ((gng & 2) == 2) result += "H";
			if ((gng & 4) == 4) result += "S";
			if ((gng & 32) == 32) result += "A";
			if ((gng & 1) == 1) result += "R";
			return result;
		}
 
		public bool p()  {
			return extractFilesOnly;
		}

		public void c( bool value)  {
			extractFilesOnly = value;
		}

		/// <summary>Setter for CaseSensitive property</summary>
		/// <param name="value">T/F to determine if search should be case sensitive.</param>
		public void M( bool value)  {
			this.S = value;
		}

		/// <summary>Setter for UseFolderNames property</summary>
		/// <param name="value">T/F to determine if folder names should be used in zipping operations.</param>
		public void V( bool value)  {
			if (G()) {
				this.e(125,"Component is busy.");
			}
			gni = value;
		}

		public bool T()  {
			return gni;
		}


		/// <summary>Setter for BaseDirectory property</summary>
		/// <param name="directory">Base directory to prepend to any file and directory names being zipped or unzipped.</param>
		public virtual void r( string directory)  {
			o = my(directory);
			// A separator is added only to a non-empty directory that does not already end in a
			// slash. For example, "out" becomes "out" plus gpx, and "" stays "".
			if (!directory.Equals("")) {
				if (!oP(directory)) {
					o += jCR.gpx;
				}
			}
		}

		protected internal override async Task<string> t( jiT setting)  {
			if (setting.G("excludedattributes")) {
				if (setting.O()) {
					return L() ?? "";
				}
				ParseExcludedAttributes(setting.Y());
				return "";
			}
			if (setting.G("GuiAvailable")) {
				if (setting.O()) {
					return E().ToString() ?? "";
				}
				S(setting.I());
				return "";
			}
			if (setting.G("ExtractFilesOnly")) {
				if (setting.O()) {
					return p().ToString() ?? "";
				}
				c(setting.I());
				return "";
			}
			return await base.t(setting);
		}


		protected internal bool G( string target,  string entryName,  jUN source,  long modified,  int attributes,  jUN stream)  {
			bool result=false;
			// Writes go to the disk only when there is a target name, base.J is set and no output
			// stream is given; the target is then prefixed with the base directory o. If a
			// directory of that name already exists, the entry must itself be a directory entry
			// ending in "/", or error 112 is raised. Otherwise only its time is set when gpq is
			// true.
			if (!target.Equals("") && base.J && stream == null) {
				target = o + target;
				mg( target);
				if (Z(target)) {
		          if (!entryName.EndsWith("/",StringComparison.Ordinal)) {
		          	throw new jiv( 112, "Can't write file " + target + ": a directory of that name already exists.");
		          }
					if (gpq)
						new jiR( target).L(modified);
					result = true; 
				} else {
					try	{
						result = k( target, entryName, source, modified, attributes, false, stream); 
					}
					catch (System.IO.IOException ex) {
				 	this.mm(ex);
				 	result = false;
					} 
				}
				return result; 
			}
			try	{
			   result = k( target, entryName, source, modified, attributes, false, stream); 
			}
			catch (System.IO.IOException ex) {
				 	this.mm(ex);
				 	result = false;
			} 
			return result; 
		}

		/// <summary>Asynchronously writes an entry to its target file.</summary>
		/// <param name="target">the target file name</param>
		/// <param name="entryName">the entry name</param>
		/// <param name="source">the entry data</param>
		/// <param name="modified">the file date</param>
		/// <param name="attributes">the file attributes</param>
		/// <param name="stream">the output stream, if any</param>
		protected async internal Task<bool> O(string target, string entryName, jUN source, long modified, int attributes, jUN stream) {
		 	// Same rule as the synchronous overload: when a directory already exists at the
		 	// target, a "/" entry only gets its time set and no data is written.
		 	if (!target.Equals("") && base.J && stream == null) {
		         target = o + target;
		         mg( target);
		         if (Z(target)) {
		           if (!entryName.EndsWith("/",StringComparison.Ordinal)) {
		             throw new jiv( 112, "Can't write file " + target + ": a directory of that name already exists.");
		           }
		           if (gpq)
		             new jiR( target).L(modified);
		           return true; 
		         }
		      }
		      try	{
		      	return await C(target, entryName, source, modified, attributes, false, stream); 
		      }
		      catch (System.IO.IOException ex) {
		           	mm(ex);
		          	return false;
		       }
		}

		/// <summary>Determines whether an entry is excluded from processing</summary>
		/// <param name="index">index of the entry</param>
		protected internal bool N(int index) {
			// An entry with no source path is never excluded. The attribute mask is checked before
			// the name filter. The archive file itself (gqe) is excluded so that it is not added
			// to its own contents.
			if (((jCY)gne[index]).p().Equals("")) {
         		return false; 
	      	} else if ((gng & ((jCY)gne[index]).a()) != 0) {
	         	return true; 
	      	} else {
	       		if (!gqe.Equals("")) {
	            	string entryPath = new jiR( ((jCY)gne[index]).p()).U();
	                 string archivePath = new jiR( gqe).U();
	              	if (entryPath.Equals(archivePath)) {
	                 	return true; 
	              	}
	           	} 
	           	return Q( ((jCY)gne[index]).p(), J, true);    
	      	}
		}

		/// <summary>Checks whether a file or entry can be read for archiving</summary>
		/// <param name="path">the name of the file to find</param>
		/// <param name="index">the index of the file</param>
		protected internal bool G(string path, int index) {
		  	// Entries fed from a stream have no file to check, but they must carry a compressed
		  	// name, or error 124 is raised.
		  	if (((jCY)gne[index]).IY() != null) {
		         if (((jCY)gne[index]).Y().Length == 0) {
		           throw new jiv( 124, "Must specify a compressed name when using the InputStream functionality.");
		         }
		         return false; 
		      } else if (path.Equals("")) {
		         return true; 
		      } else if (new jiR( path).QD()) {
		         return false; 
		      } else {
		         try {
		             if (gpu) {
		                 // The file is opened and closed at once, only to prove it can be read. An
		                 // IOException is reported as error 111 and makes the method return true.
		                 System.IO.FileStream file = new System.IO.FileStream( path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
		                 file.Close();
		             } else {
		                 jUA reader = new jUA( path);
		                 reader.EX();                              
		             }
		          } catch (System.IO.IOException) {
		             d("Could not open file for read.", 111, index, path);
		             return true;
		         }
		         return false;
		    }
		}

		/// <summary>Prepares to compile an archive from the specified files.</summary>
		protected internal bool U()  {
			if (G()) {
			    e(125, "Component is busy.");
			}
			W();
			gqc = 0;
			gqd = 0;
			// gnf only ever grows. A longer array left from an earlier run is reused, and its
			// slots past gne.Count are never read.
			if (gnf.Length < gne.Count) gnf = new bool[gne.Count];  
			for (int  i=0;i<gne.Count;i++) {  
			    // An entry without a compressed name takes the file-name part of its source path.
			    if (((jCY)gne[i]).Y().Equals(""))
			        ((jCY)gne[i]).e(mC(((jCY)gne[i]).p()));
			    bool excluded = N(i);
			    gnf[i] = !excluded;
			    if (!excluded) {
			        if (((jCY)gne[i]).IY() != null)
			            gqd += ((jCY)gne[i]).IY().A.Length;
			        else
			        	gqd += ((jCY)gne[i]).Im();
			    } 
			}
			return true;
		}

		/// <summary>Runs the setup and prepares the entries.</summary>
		protected internal override bool Sk() {
			if (G()) {
			    e(125, "Component is busy.");
			}
			W();
			if (!base.Sk()) {
				return false; 
			}
			return U();
			
		}

		/// <summary>Processes every entry of the archive.</summary>
		/// <param name="filtered">whether only the selected entries are processed</param>
		private void ProcessEntries( bool filtered)  {
			A = 3;
			int i;  
			for(i = 0; i < gne.Count; i++) {
			    if (gpn) {
			        break; //aborted
			    }
			    // A one-element array lets the event s change the decision. In filtered mode it
			    // starts true for unselected entries, so a handler can turn a skip into a process
			    // or the other way round.
			    bool[] skip = new bool[]{filtered?!gnf[i]:false};
			    s(i, skip);
			    if (skip[0]) { //filtered through event
			        continue;
			    }
			
			    // The attribute exclusion is applied again per entry, so it also holds when the
			    // run is not filtered.
			    if ((((jCY)gne[i]).a() & gng) != 0) {
			        continue;
			    }
			    mE(i);
			    try {
			        if (p()) { 
			            ((jCY)gne[i]).x(mC(((jCY)gne[i]).p()));
			        }
			        mF(i);
			    } catch (jiv ex) {
			        // While the error is reported, A is 1 so handlers see the idle state; A is
			        // then put back to 3 and the loop carries on with the next entry.
			        A = 1;
			        d(ex.r(),ex.Q(),i,((jCY)gne[i]).p());
			        A = 3;                
			    }
			    mh(i);
			}
			A = 1;        
		}

		private async Task ProcessEntriesAsync(bool filtered)  {
			A = 3;
			int i;  
			for(i = 0; i < gne.Count; i++) {
				if (gpn) {
					break; 
				}
				bool[] skip = new bool[]{filtered?!gnf[i]:false};
				s(i, skip);
				if (skip[0]) { 
					continue;
				}
				if ((((jCY)gne[i]).a() & gng) != 0) {
					continue;
				}
				mE(i);
				try {
					if (p()) {
						((jCY)gne[i]).x(mC(((jCY)gne[i]).p()));
					}
					await mt(i);
				} catch (jiv ex) {
					A = 1;
					d(ex.r(),ex.Q(),i,((jCY)gne[i]).p());
					A = 3;                
				}
				mh(i);
			}
			A = 1;        
		}

		/// <summary>Initializes the compile process for an individual item.</summary>
		protected internal virtual void mE( int index) {}
		
		/// <summary>Runs an extract or test operation over the archive entries.</summary>
		/// <param name="filtered">whether only the entries matching the mask are processed</param>
		/// <param name="mask">the mask of the entries to process</param>	
		private void RunOperation(bool filtered, string mask)  {
			try {
		    	gpn = false;
		    	if(G()) {
		            e(125, "Component is busy.");
		        }
		        if (A != 1) {
		            mt();
		        }
		        mE();
		        gqc = 0;
		        gqd = 0;
		        if (filtered) {
		            if (gnf.Length < gne.Count) gnf = new bool[gne.Count];  
		       	    for (int  i=0;i<gne.Count;i++) {
		                // An entry is selected only if its name matches the requested mask and
		                // does not match the exclusion filter J. Paths are not resolved here
		                // (false), so names are compared as stored in the archive.
		                gnf[i] = Q( ((jCY)gne[i]).Y(), mask, false) && !Q( ((jCY)gne[i]).Y(), J, false);
		                if (gnf[i])
		                    gqd += ((jCY)gne[i]).Im();                                 
		            }
		        } else {
		            for (int  i=0; i < gne.Count; i++)
		                gqd += ((jCY)gne[i]).Im();
		        }
		        ProcessEntries(filtered);                 
		        mS();
		    } catch (System.Exception ex) {
		        // On any failure the entry list is emptied and the state is reset before the error
		        // is raised, so no half-processed list is left behind.
		        gne.Clear();
		        W();
		        mm(ex);
		  	}
		}

		/// <summary>Asynchronously runs an extract or test operation over the archive entries.</summary>
		/// <param name="filtered">whether only the entries matching the mask are processed</param>
		/// <param name="mask">the mask of the entries to process</param>
		private async Task RunOperationAsync(bool filtered, string mask)  {
			try {
		    	gpn = false;
		    	if(G()) {
		            e(125, "Component is busy.");
		        }
		        if (A != 1) 
		            await mF();
		        await mi();
		        gqc = 0;
		        gqd = 0;
		        if (filtered) {
		            if (gnf.Length < gne.Count) gnf = new bool[gne.Count];  
		       	    for (int  i=0;i<gne.Count;i++) {
		                gnf[i] = Q( ((jCY)gne[i]).Y(), mask, false) && !Q( ((jCY)gne[i]).Y(), J, false);
		                if (gnf[i])
		                    gqd += ((jCY)gne[i]).Im();                                 
		            }
		        } else {
		            for (int  i=0; i < gne.Count; i++)
		                gqd += ((jCY)gne[i]).Im();
		        }
		        await ProcessEntriesAsync(filtered);      
		        mS();
		    } catch (System.Exception ex) {
		        gne.Clear();
		        W();
		        mm(ex);
		  	}
		}
		

		
		/// <summary>Unpacks an archive into the uncompressed form</summary>
		public virtual async Task Q()  {
			await RunOperationAsync(false,"");
		}

		/// <summary>Retrieves all contents in an archive.</summary>
		public virtual void H() {
			RunOperation(false, "" );
		}

		/// <summary>Similar to <see cref="Q()"/>, but processes only the entries matching the given mask.</summary>
		/// <param name="mask">the mask of the entries to process</param>
		public virtual async Task Y( string mask)  {
			await RunOperationAsync(true, mask);
		}


		/// <summary>
		/// Paths already listed in existing, and the archive itself, are skipped. A directory gets
		/// its own entry only when it has a non-empty entry name, and that name is given a trailing
		/// "/". Each new entry is appended last and filled in through gne[Count - 1].
		/// </summary>
		protected internal void n( string path,  string entryName,  jiW existing,  jiR file,  bool isDirectory,  bool recurse)  {
			if (file == null) {
				file = new jiR( path);
				isDirectory = file.QD();
			}
			string fullPath = file.U();
			if (!gqe.Equals("")) {
    			string archivePath = new jiR( gqe).U();
       			if (fullPath.Equals(archivePath)) {
          			return; 
        		}
    		}
			if (existing.Contains(fullPath)) {
				return; 
			}
			if (!isDirectory || entryName.Length > 0) {
				mm(); 
				if (isDirectory && !oP(entryName)) {
					entryName += "/"; 
				}
				((jCY)gne[gne.Count - 1]).e( entryName); 
				((jCY)gne[gne.Count - 1]).x( path ); 
				int attributes = B( file, isDirectory); 
				((jCY)gne[gne.Count - 1]).Y(new jQX(attributes).d()); 
			}
			if (isDirectory & recurse) {
				jiR directory = file.Qm();
				string[] children = directory.QL();
				// A directory that cannot be listed simply adds no children.
				if (children == null) return;
				for (int  i = 0; i < children.Length; i++) {
					// Children use both the file path and the entry name with a separator, so that
					// "a" and "b" give "a" + gpx + "b" without doubling a slash.
					string childPath = WithSeparator(path) + children[i];
					string childName = WithSeparator(entryName) + children[i];
					n( childPath, childName, existing, null, false, recurse);
				}
			}
		}

		protected internal virtual void mm() {
			gne.Add(new jCY()); 
		}

		private static string WithSeparator( string path)  {
			if (path.Length == 0) { 
				return "";
			} else {
				char last = path[path.Length - 1];
				if (last == jCR.gpx || last == '/') return path;
				else return path + jCR.gpx;
			}
		}

	
		protected internal void Fi( string mask,  string directory,  string prefix,  jiW existing)  {
			// An empty directory becomes ".", so the directory[Length-1] access below always has a
			// character to read.
			if (directory.Equals("")) directory = ".";
			jiR folder = new jiR(directory).Qm(); 
			string[] names = folder.QL();
			string path = "";  						
	  		if (names == null) return;
			for (int  i = 0; i < names.Length; i++) {
	        	if (gpn) return;
           		((ac)this).N(0);
				path = directory;
				char last = directory[directory.Length-1];
				if (last != jCR.gpx && last != '/') path += jCR.gpx;
				path += names[i];  							
				jiR file = new jiR(path);				
				bool isDirectory = file.QD();  					
				if (isDirectory) {
					// Folders are visited only when folder names are used. A matching folder gets
					// an entry, but its contents are searched whether or not its own name matches.
					if (gni) {
						if (W( names[i], mask ))
							n( path, prefix + names[i] + "/", existing, file, isDirectory, false);
						Fi( mask, path, prefix + names[i] + "/", existing );
					}
				} else if (W( names[i], mask )) {
					n( path, prefix + names[i], existing, file, isDirectory, false);
				}
			}
		}

		protected internal void M(string file, jiW existing) {
			 // A name without wildcards is added as one path, recursing into it if it is a folder
			 // and gni is set; a wildcard name scans the folder part of the mask.
			 if (!H( file)) n( mJ(file), mC(mJ(file)), existing, null, false, gni);
		  	else Fi( mC(file), mX(file), "", existing);
		}
		
		private jiW CollectEntryPaths()  {
			jiW paths = new jiW();
	   		for(int i = 0; i < gne.Count; i++) 
	       		paths.Add(new jiR(((jCY)gne[i]).p()).U());
	   		return paths;
		}

		/// <summary>Adds Entries to be Zipped.</summary>
		/// <param name="files">filenames to add</param>
		public async Task I( string files)  {
			if (G()) {
				e(125, "Component is busy.");
			}
			try {
				W();
				jiW existing = CollectEntryPaths();
				jUC tokens = new jUC(files, "|");
				// Names are separated by "|" and trimmed. An abort (gpn) stops the loop and the
				// component is then reset.
				while (tokens.wn() && (!gpn)) {
					M(tokens.wq().Trim(), existing);
				}
				if (gpn) {  
					await mw();
				}
				existing = null;
				tokens = null;                
			} catch (IOException ex) {
				mm(ex);
			}        
		}

		/// <summary>Resets the component.</summary>
		public virtual async Task mw() {
			// This does the same reset as mo: mask, base directory, attributes, case and folder
			// settings all go back to their defaults.
			mA("");
			gne.Clear();
			SetExcludedAttributes(0);
			mn(false);
			mq(false);
			d("");
			r("");
			M(true);
			V(true);
			mD("");
			gpn = false;
		}		
		
		/// <summary>Resets the component.</summary>
		public virtual void mo() { 			 
			mA("");
			gne.Clear();
			SetExcludedAttributes(0);
			mn(false);
			mq(false);
			d("");
			r("");
			M(true);
			V(true);
			mD("");
			gpn = false;
		}		

		/// <summary>
		/// The component is reset before the base setting is applied.
		/// </summary>
		public override void i(bool value) {
		      mo();
		      base.i(value);
		}

		/// <summary>
		/// Returns true at the first "|"-separated mask that matches. Empty tokens are skipped, and
		/// so is a mask whose folder cannot be resolved.
		/// </summary>
		protected internal bool Q( string name,  string masks,  bool resolvePaths)  {
			jUC tokens = new jUC(masks, "|");
			while (tokens.wn()) {
				string mask = tokens.wq().Trim();
				if (mask.Length == 0) { 	
					continue; 
				}
              	string maskFile;
		      	if (resolvePaths) {
			 		// Get Original File Name
			 		if (!mX(mask).Equals("")) {
			   			try {
			     			string maskDirectory = new jiR(mX(mask)).U();
			     			if (!oP(maskDirectory)) maskDirectory+=jCR.gpx;
			     			mask = maskDirectory+mC(mask);
			   			} catch (IOException) {
			         		continue;
			   			}
			 		}
			 		// Get Destination directory
			 		if (!mX(name).Equals("")) {
			   			try {
			     			string nameDirectory = new jiR(mX(name)).U();
			     			if (!oP(nameDirectory)) nameDirectory+=jCR.gpx;
			     			name = nameDirectory + mC(name);
			   			} catch (IOException) { 
			         		continue;
			   			}
			 		}
		      	}
		      	if (Y( name, mask )) {
					return true; 
				}
		      		// A mask ending in a slash matches everything under that folder. For example,
		      		// "docs/" matches "docs/a.txt" by comparing its first 5 characters, and a name
		      		// "docs" matches by adding the slash.
		      		if (oP(mask)) {
		         		if (!(mask.Length > name.Length)) {
		            		if (Y( jiU.d( name, 0, mask.Length), mask)) {
		               			return true; 
		            		}
		         		}
		         		else if (!oP(name)) {
		            		if (Y( name + "\\", mask) || Y( name + "/", mask)) {
		               			return true; 
		            		}
						}
		      		}
		      		maskFile = mC(mask);
		      		if (!maskFile.Equals(mask)) {
		      			// A mask with a folder part matches on the same folder, or on a subfolder
		      			// when folder names are used and the mask has wildcards; the file names
		      			// are then compared by wildcard.
		      			if (Y( mX(mask), mX(name)) || (gni && I(mX(name), mX(mask)) && H(mask))) {
			       			string nameFile = mC(name);
							if (nameFile.Length > 0)
				  				if (W( nameFile, maskFile)) return true; 
		      			} 
		      		} else {
		         		if (H(mask) && W( mC(name), mask)) {
		             			return true; 
		         		}
		      		}
			}
			return false;
		}

		/// <summary>Compares two paths, ignoring case unless the search is case sensitive.</summary>
		/// <param name="first">first string</param>
		/// <param name="second">second string</param>
		protected internal bool Y( string first,  string second)  {
			// Both separators are treated alike. Case is ignored unless jCR.gpy is set.
			first = first.Replace(jCR.gpx, '/');
			second = second.Replace(jCR.gpx, '/');
			if (!jCR.gpy) {
				first = first.ToUpper(CultureInfo.InvariantCulture);
				second = second.ToUpper(CultureInfo.InvariantCulture);
			}
		  	return first.Equals(second);
		}

		/// <summary>Checks whether a string starts with another, ignoring case unless the search is case sensitive.</summary>
		/// <param name="value">string to search</param>
		/// <param name="prefix">string to match</param>
		protected internal bool I( string value,  string prefix)  {
			if (!jCR.gpy) {
				value = value.ToUpper(CultureInfo.InvariantCulture);
				prefix = prefix.ToUpper(CultureInfo.InvariantCulture);
			}
		  	return value.StartsWith(prefix,StringComparison.Ordinal);
		}

		/// <summary>Wrapper around jiL.f method.</summary>
		/// <param name="name">base file</param>
		/// <param name="mask">path to compare</param>
		protected internal bool W( string name,  string mask)  {
			if (!jCR.gpy) {
				name = name.ToUpper(CultureInfo.InvariantCulture);
				mask = mask.ToUpper(CultureInfo.InvariantCulture);
			}
		  	return jiL.f(name, mask);
		}

		/// <summary>
		/// "[" counts as a wildcard unless escaped by a backslash. For example, "a[b]" is true and
		/// "a\[b" is false.
		/// </summary>
		protected internal bool H( string value)  {
			for (int  i = 0; i < value.Length; i++) {
				 char c = value[i];
				 if (c == '?' || c == '*') { 
					return true; 
				} else if (c == '[') { 
					if (i == 0 || value[i - 1] != '\\') { 
						return true; 
					}
				} 
			}
			return false; 
		}

		protected internal bool Z( string path)  {
			return new jiR(path).QD();
		}

		/// <summary>
		/// An empty path has no trailing separator. Both "/" and "\" count.
		/// </summary>
		protected internal bool oP( string path)  {
			if (path.Length == 0) return false;
			else {
				char last = path[path.Length - 1];
				return(last == '/' || last == '\\'); 
			}
		}

	    protected internal override bool mv() {
			return true; 
		}


	}
}
