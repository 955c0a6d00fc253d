/*
 * Builds a self-extracting executable. J copies an extractor program from an embedded resource or
 * a given file to archiveFile, stores the settings in its string resources through the Win32
 * resource update API, and may replace its manifest to request administrator rights. It then
 * reopens the file for appending and runs the base class's archive processing over sourcePath,
 * while K appends each chunk it receives and reports progress to the owning Dkk.
 */
using System;

namespace ipz220c
{
using System;
using System.IO;
using System.Runtime.InteropServices;

sealed class DbS : DDm {
	private string completeMessage = "";
	private string archiveFile = "";
	private string sourcePath = "";
	private string extractToPath = "";
	private string banner = "";
	private string caption = "";
	private string fileToExecute = "";
	private string fileToExecuteParams = "";
	/// <summary>
	/// Empty or "*32bit" selects the embedded ZipExtractor.exe resource and "*64bit" selects
	/// ZipExtractor64.exe; any other value is read as a file path.
	/// </summary>
	private string extractorStub = "";
	private bool installationMode = false;
	private FileStream archiveStream = null;
	private bool requireAdmin = false;
	private bool silentExtraction = false;
	private Dkk owner = null;

	
	/// <summary>
	/// Fails at once when ZN.k() is false, and keeps l as owner only when it is a Dkk, which K uses
	/// for progress.
	/// </summary>
	public DbS(object l, object aa) : base(l, aa) {
		SetCompleteMessage("Extraction Complete.");
		if (!ZN.k())
			throw new Exception("The ZipSFX component is not available on this operating system.");
		if (l is Dkk)
			owner = (Dkk) l;
	}

	public override void Yh(string value) {
		archiveFile = value;
	}

	public string k() {
		return archiveFile;
	}

	public void V(string value) {
		sourcePath = value;
	}

	public string x() {
		return sourcePath;
	}

	public void H(string value) {
		banner = value;
	}

	public string i() {
		return banner;
	}

	public void J(string value) {
		caption = value;
	}

	public string o() {
		return caption;
	}

	public void W(string value) {
		fileToExecute = value;
	}

	public string y() {
		return fileToExecute;
	}

	public void o(string value) {
		this.fileToExecuteParams = value;
	}

	public string m() {
		return this.fileToExecuteParams;
	}

	public override void YR(string value) {
		extractToPath = value;
	}

	public string s() {
		return extractToPath;
	}

	private void SetExtractorStub(string value) {
		extractorStub = value;
	}

	private string GetExtractorStub() {
		return extractorStub;
	}

	private void SetCompleteMessage(string value) {
		completeMessage = value;
	}

	private string GetCompleteMessage() {
		return completeMessage;
	}
	
	/// <summary>
	/// Resets only the complete message and source path and closes any open archive stream; banner,
	/// caption and the other settings keep their values.
	/// </summary>
	public override void YZ() {
		SetCompleteMessage("Extraction Complete.");
		V("");
		if (archiveStream != null)
      		archiveStream.Close();
      	archiveStream = null;
		base.YZ();
	}


	/// <summary>
	/// Under each known name, setting.y() selects a read that returns the current value, with
	/// booleans as "True" or "False"; otherwise the value is stored and "" is returned. Other names
	/// go to the base class.
	/// </summary>
	protected internal override string Yp(Zb setting) {
		if (setting.t("extractorstub")) {
			if (setting.y())
				return GetExtractorStub();
			else {
				SetExtractorStub(setting.Q());
				return "";
			}
		} else if (setting.t("InstallationMode")) {
			if (setting.y())
				return installationMode.ToString() ?? "";
			else {
				installationMode = setting.A();
				return "";
			}
		} else if (setting.t("CompleteMessage")) {
			if (setting.y())
				return GetCompleteMessage();
			else {
				SetCompleteMessage(setting.Q());
				return "";
			}
		} else if (setting.t("RequireAdminPrivs")) {
			if (setting.y())
				return requireAdmin.ToString();
			else {
				requireAdmin = setting.A();
				return "";
			}
		} else if (setting.t("FileToExecuteParams")) {
			if (setting.y())
				return m();
			else {
				o(setting.Q());
				return "";
			}
		} else if (setting.t("SilentExtraction")) {
			if (setting.y()) {
				return silentExtraction.ToString() ?? "";
			} else {
				silentExtraction = setting.A();
				return "";
			}
		}
		else
			return base.Yp(setting);
	}

	public void r() {
		J();
	}

	// writes the extractor, sets its resources and appends the archive.
	public void J() {
		// This check runs before any file is touched: installation mode needs a target directory
		// and a file to run other than ".", or else it throws Zy 155.
		if (installationMode) {
			if ((extractToPath.Length == 0) || (fileToExecute.Length == 0) || (fileToExecute.Equals("."))) {
				throw new Zy(155,
					"ExtractToPath and FileToExecute must be set when using InstallationMode.");
			}
		}

		LogDetail("Reading Extractor from resource");

		Stream extractorFile = null;
		Stream tempStream = null;

		// Read Extractor from assembly resource
		byte[] buf = new byte[2048];
		int resultLength = 0;
		if (extractorStub.Equals("") || extractorStub.Equals("*32bit")) {
		    // Code page 932 is the Japanese Shift-JIS page, which selects the Japanese build of
		    // the embedded extractor.
		    if (System.Text.Encoding.Default.CodePage == 932) {
		    	LogResource("Resource name is \"nsoftware.RalnoLor.ZipExtractor.exe.Japanese\"");
		    	tempStream = OpenResource("nsoftware.RalnoLor.ZipExtractor.exe.Japanese");
		    } else {
		    	LogResource("Resource name is \"nsoftware.RalnoLor.ZipExtractor.exe\"");
		    	tempStream = OpenResource("nsoftware.RalnoLor.ZipExtractor.exe");
		    }
		} else if (extractorStub.Equals("*64bit")) {
		    if (System.Text.Encoding.Default.CodePage == 932) {
		    	LogResource("Resource name is \"nsoftware.RalnoLor.ZipExtractor64.exe.Japanese\"");
		        tempStream = OpenResource("nsoftware.RalnoLor.ZipExtractor64.exe.Japanese");
		    } else {
		        LogResource("Resource name is \"nsoftware.RalnoLor.ZipExtractor64.exe\"");
		        tempStream = OpenResource("nsoftware.RalnoLor.ZipExtractor64.exe");
		    }
		} else {
			LogDetail("Reading Extractor from \"" + extractorStub + "\"");
		    tempStream = OpenExtractorFile(extractorStub);
		}
		
		LogStep("Writing Extractor to file \"" + archiveFile + "\"");
		// File.Create replaces any existing archiveFile.
		extractorFile = CreateOutputFile(archiveFile);

		// Write the extractor to the output file
		while ((resultLength = tempStream.Read(buf, 0, buf.Length)) > 0)
			extractorFile.Write(buf, 0, resultLength);
		
		tempStream.Close();
		extractorFile.Flush();
		extractorFile.Close();
		
		LogDetail("Extractor is written");

		// Add UI Resources
		LogStep("Updating resource of Extractor");

		// Set when any step below throws, so EndUpdateResource discards every queued resource
		// change and the copied extractor stays as written.
		bool fDiscard = false;
		IntPtr hupdate = IntPtr.Zero;
		try {
			hupdate = BeginUpdateResource(archiveFile, false);
			if (hupdate == (IntPtr) 0) {
				// Cannot get a handle for the file, no point in trying so just return an error
				string tmp = string.Format("Cannot update SFX resources.");
				throw new Zy(152, tmp);
			}

			// Each string goes to type "ZIP" under its own ID; UpdateStringResource skips empty
			// values, so an empty setting leaves the extractor's own resource in place.
			UpdateStringResource(hupdate, "ZIP", 2000, "");
			
			LogDetail("Banner is \"" + banner + "\"");
			UpdateStringResource(hupdate, "ZIP", 2001, banner);
			
			LogDetail("Caption is \"" + caption + "\"");
			UpdateStringResource(hupdate, "ZIP", 2002, caption);
		
			LogDetail("Target Directory is \"" + extractToPath + "\"");
			UpdateStringResource(hupdate, "ZIP", 2003, extractToPath);
			
			LogDetail("File to Execute is \"" + fileToExecute + "\"");
			UpdateStringResource(hupdate, "ZIP", 2004, fileToExecute);

			LogDetail("File Param is \"" + this.fileToExecuteParams + "\"");
		    UpdateStringResource(hupdate, "ZIP", 2007, this.fileToExecuteParams);

			LogDetail("SilentExtraction is \"" + silentExtraction.ToString() + "\"");
			// Flags are written as "1" or "0", so unlike the strings they are never skipped.
			UpdateStringResource(hupdate, "ZIP", 2008, silentExtraction ? "1" : "0");
			
			LogDetail("Complete Message is \"" + completeMessage + "\"");
			UpdateStringResource(hupdate, "ZIP", 2005, completeMessage);
			
			if (installationMode) {
				LogDetail("Using installation mode");
				UpdateStringResource(hupdate, "ZIP", 2006, "1");
			} else {
				LogDetail("Use not installation mode");
				UpdateStringResource(hupdate, "ZIP", 2006, "0");
			}


			// Extractor exe manifest must be overwritten to request elevation of privilege
			if (requireAdmin) { // If the user requires admin privileges.
				LogDetail("m_RequireAdminPrivs is true");
				// Resource type 24 with name 1 is the Win32 application manifest slot, and
				// requireAdministrator makes Windows ask for elevation when the extractor starts.
				string manifest = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\r\n" +
					"<assembly xmlns=\"urn:schemas-microsoft-com:asm.v1\" manifestVersion=\"1.0\">\r\n" +
					"   <trustInfo xmlns=\"urn:schemas-microsoft-com:asm.v3\">\r\n" +
					"      <security>\r\n" +
					"         <requestedPrivileges>\r\n" +
					"            <requestedExecutionLevel\r\n" +
					"               level=\"requireAdministrator\"\r\n" +
					"               uiAccess=\"False\"/>\r\n" +
					"         </requestedPrivileges>\r\n" +
					"      </security>\r\n" +
					"   </trustInfo>\r\n" +
					"</assembly>";
				
				LogDetail("Updating manifest");
				byte[] btManifest = ZG.f(manifest);
				if (!UpdateResource(hupdate, 24u, 1u, 0, btManifest, (uint) btManifest.Length)) {
					LogStep("Error update manifest");
					throw new Zy(152, "Cannot update manifest.");
				}
			}
			
		} catch {
			fDiscard = true;
			throw;
		} finally {
			EndUpdateResource(hupdate, fDiscard);
			LogStep("Resource is updated");
		}
		
		LogStep("Starting to process source files");
		try {
			// Append mode positions writes after the extractor, so the archive data follows the
			// executable in the same file.
			archiveStream = new FileStream(archiveFile, FileMode.Append, FileAccess.Write);
			G(true);
			// x() is sourcePath, so a source path of C:\data yields the pattern C:\data\*.
			this.SS(Path.Combine(x(), "*"));
			
			// Append the archive after the extractor
			base.Yh("");
			o(archiveStream.Length);
			ol(true);

			YK();
		} finally {
			if (archiveStream != null)
				archiveStream.Close();
			archiveStream = null;
		}
		LogStep("Finished source files processing");
	}


	/// <summary>
	/// Only IOException, including a missing file, becomes Zy 305; other exceptions, such as access
	/// denial, pass through unchanged.
	/// </summary>
	private static Stream OpenExtractorFile(string path) {
		try {
			return System.IO.File.OpenRead(path);
		} catch (System.IO.IOException ex) {
			throw new Zy(305, ex.Message);
		}
	}
	
	
	private static Stream CreateOutputFile(string path) {
		try {
			return System.IO.File.Create(path);
		} catch (System.IO.IOException ex) {
			throw new Zy(306, ex.Message);
		}
	}


	/// <summary>
	/// GetManifestResourceStream returns null for an unknown name, and that is turned into Zy 151
	/// naming the resource.
	/// </summary>
	private Stream OpenResource(string name) {
		System.Reflection.Assembly a = GetType().Assembly;
		Stream b = a.GetManifestResourceStream(name);
		if (b == null) {
			string tmp = string.Format("Cannot find resource \"{0}\".", name);
			throw new Zy(151, tmp);
		}
		return b;
	}


	// replaces a resource by string
	private void UpdateStringResource(IntPtr handle, string type, int id, string value) {
		// A NUL terminator is appended and the text is encoded with the system default code page,
		// so "Setup" becomes 6 bytes under a single-byte page; empty values write nothing.
		if (value.Length > 0)
			UpdateBinaryResource(handle, type, id, System.Text.Encoding.Default.GetBytes(value + "\0"));
	}
	

	// replaces a resource by byte array
	private void UpdateBinaryResource(IntPtr handle, string type, int id, byte[] data) {
		// UpdateResource returning false becomes Zy 152, whose message names the type rather than
		// the ID.
		if (!UpdateResource(handle, type, id, 0, data, data.Length)) {
			string tmp = string.Format("Cannot update SFX resource \"{0}\".", type);
			throw new Zy(152, tmp);
		}
	}


	private void LogStep(string message) {
	}


	private void LogDetail(string message) {
	}

	
	private void LogResource(string message) {
	}
	
	
	/// <summary>
	/// Appends data only while ((DVi)this).m() holds, the archive stream is open and data is not
	/// null; a write IOException goes to m as Zy 112 instead of being thrown, and progress fires
	/// whenever an owner is set.
	/// </summary>
	protected internal override void K(byte[] data, string fileName, long bytes, int percent) {
		if (((DVi) this).m() && archiveStream != null && data != null) {
		    try {
		        archiveStream.Write(data, 0, data.Length);
		    } catch (System.IO.IOException) {
		        m(new Zy(112, "Error writing archive to disk."));
		    }
		}

		// Fire events
		if (owner != null)
			owner.FireProgress(fileName, bytes, percent);
	}
	
	
	[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
	private static extern IntPtr BeginUpdateResource(string p, bool A);


	[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
	private static extern bool EndUpdateResource(IntPtr h, bool A);


	[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
	private static extern bool UpdateResource(IntPtr h, string a, int b, int c, byte[] d, int a0);
	
	
	/// <summary>
	/// This overload takes a numeric type and name and is used for the manifest, with language 0 as
	/// in the string overload.
	/// </summary>
	[DllImport("kernel32.dll", SetLastError = true)]
    static extern bool UpdateResource(
            IntPtr hUpdate, uint lpType, uint lpName, ushort wLanguage, byte[] lpData, uint cbData);
}
}
