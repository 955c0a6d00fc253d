/*
 * Builds a Windows self-extracting executable at fsName in two phases. First, h() copies an
 * extractor program to fsName; the program comes from an embedded resource or from a file path
 * given by extractorStub. It then stores the configured strings as "ZIP" resources in that file
 * through the kernel32 resource-update calls. Second, it opens the same file for appending and
 * calls inherited members, and every buffer passed to r() in that phase is written after the stub.
 * All setters and be() must run before h() or f().
 */
namespace nsoftware.core
{
	using System;
	using nsoftware.async;
	using System.IO;

	internal class ipz82a1 : ipz82ci
	{
		/// <summary>
		/// Win32 resource updating: BeginUpdateResource returns a handle, UpdateResource stages
		/// data under it, and EndUpdateResource commits the data, or drops it when its second
		/// argument is true.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		private static extern IntPtr BeginUpdateResource(System.String param1, bool param2);
		[System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		private static extern bool EndUpdateResource(IntPtr param1, bool param2);
		[System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		private static extern bool UpdateResource(IntPtr param1, System.String param2, int param3, int param4, byte[] param5, int param6);
		private string completeMessage = ipz82b3.d;
		private string fsName = ipz82b3.d;
		private string extractPath = ipz82b3.d;
		private string extractorType = ipz82b3.d;
		private string extractorFilename = ipz82b3.d;
		private string extractorLoaderFilename = ipz82b3.d;
		private string extractorLoaderKey = ipz82b3.d;
		/// <summary>
		/// A value equal to ipz82b3.d or "*32bit" picks the embedded 32-bit stub, "*64bit" picks
		/// the 64-bit one, and anything else is opened as a file path; it can be set only through
		/// be() with the key "extractorstub".
		/// </summary>
		private string extractorStub = ipz82b3.d;
		/// <summary>
		/// Open only during the append phase of h(), and r() writes nothing while it is null.
		/// </summary>
		private System.IO.FileStream archiveStream = null;
		private ipz82u progressListener = null;

		/// <summary>
		/// Progress is reported only when the owner object also implements ipz82u; otherwise
		/// progressListener stays null and r() skips the callback.
		/// </summary>
		public ipz82a1(object obj, object context) : base(obj, context) 
		{
			setCompleteMessage("Extraction Complete.");
			if(obj is ipz82u)
				progressListener = (ipz82u)obj;
		}
		
		public override void ad(String value)	//setFSName
		{
			fsName = value;
		}

		public String q()	//getFSName
		{
			return fsName;
		}

		public void n(String value)	//setExtractPath
		{
			extractPath = value;
		}

		public String c()	//getExtractPath
		{
			return extractPath;
		}

		public void m(String value)	//setExtractorFilename
		{
			extractorFilename = value;
		}

		public String g()	//getExtractorFilename
		{
			return extractorFilename;
		}

		public void l(String value)	//setExtractorLoaderFilename
		{
			extractorLoaderFilename = value;
		}

		public String e()	//getExtractorLoaderFilename
		{
			return extractorLoaderFilename;
		}

		public void k(String value)	//setExtractorLoaderKey
		{
			extractorLoaderKey = value;
		}

		public String d()	//getExtractorLoaderKey
		{
			return extractorLoaderKey;
		}

		public override void q(String value)	//setExtractorType
		{
			extractorType = value;
		}

		public String k()	//getExtractorType
		{
			return extractorType;
		}


		private void setExtractorStub(String value)
		{
			extractorStub = value;
		}

		private String getExtractorStub()
		{
			return extractorStub;
		}

		private void setCompleteMessage(String value)
		{
			completeMessage = value;
		}

		private String getCompleteMessage()
		{
			return completeMessage;
		}

		/// <summary>
		/// Resets the message to its default and sets extractPath to "" rather than ipz82b3.d, then
		/// closes any archive stream still open before the base reset runs.
		/// </summary>
		public override void af()	//clear
		{
			setCompleteMessage("Extraction Complete.");
			n("");
			if(archiveStream != null)
				archiveStream.Close();
			archiveStream = null;
			
			base.af();
		}

		/// <summary>
		/// For the keys "extractorstub" and "CompleteMessage", strErrInfo.b() decides between
		/// returning the stored value and storing strErrInfo.f(); storing returns "", and all other
		/// keys go to base.be.
		/// </summary>
		protected internal override String be(ipz82c3 strErrInfo)	//setKeyValue
		{
			if(strErrInfo.a("extractorstub"))	{
				if(strErrInfo.b())
					return getExtractorStub();
				setExtractorStub(strErrInfo.f());
			}
			else if(strErrInfo.a("CompleteMessage")) {
				if(strErrInfo.b())
					return getCompleteMessage();
				else
					setCompleteMessage(strErrInfo.f());
			} else
				return base.be(strErrInfo);
			return "";
		}

		public void f()	//processArchive
		{
			h();
		}

		public void h()	//_runStub
		{
			Stream extractorSrc	= null;
			Stream fsDest 		= null;

			byte[] buffer 		= new byte[2048];
			int nCount			= 0;

			// load the extractor into our archive
			if(extractorStub.Equals(ipz82b3.d) || extractorStub.Equals("*32bit")) {
				if(System.Text.Encoding.Default.CodePage == 932)
					extractorSrc	= readStream("nsoftware.RalnoLor.ZipExtractor.exe.Japanese");
				else
					extractorSrc	= readStream("nsoftware.RalnoLor.ZipExtractor.exe");
			} else if(extractorStub.Equals("*64bit")) {
				if(System.Text.Encoding.Default.CodePage == 932)
					extractorSrc	= readStream("nsoftware.RalnoLor.ZipExtractor64.exe.Japanese");
				else
					extractorSrc	= readStream("nsoftware.RalnoLor.ZipExtractor64.exe");
			} else
				extractorSrc = openStream(extractorStub);

			// File.Create truncates an existing file, so any earlier content at fsName is replaced
			// by the stub.
			fsDest = openDest(fsName);

			// Copies in 2048-byte chunks until Read returns 0 at end of stream; nCount writes only
			// the bytes actually read, for example 1000 on a short final chunk.
			while((nCount = extractorSrc.Read(buffer, 0, buffer.Length)) > 0) {
				fsDest.Write(buffer, 0, nCount);
			}

			// Both streams are closed before BeginUpdateResource so that the output file is no
			// longer held open by this process.
			extractorSrc.Close();
			fsDest.Flush();
			fsDest.Close();

			// retrieve handle to output file
			bool discarded = false;
			IntPtr hUpdate = IntPtr.Zero;
			try {
				hUpdate = BeginUpdateResource(fsName, false);
				if(hUpdate == IntPtr.Zero) {
					String msg = String.Format("Cannot update SFX resources.");
					throw new ipz82b(152, msg);	//E_CANTUPDATE
				}

				//the stub reads the resources from the file and obtains the following info
				updateResource(hUpdate, "ZIP", 2000, "");	//IDI_ZIPINFO
				updateResource(hUpdate, "ZIP", 2001, extractorFilename);	//IDI_ARCHIVE
				updateResource(hUpdate, "ZIP", 2002, extractorLoaderFilename);	//IDI_EXTRACTOR
				updateResource(hUpdate, "ZIP", 2003, extractorType);	//IDI_EXTRACTORTYPE
				updateResource(hUpdate, "ZIP", 2004, extractorLoaderKey);	//IDI_SECURITYPHRASE
				updateResource(hUpdate, "ZIP", 2005, completeMessage);	//IDI_COMPLETEMSG
			} catch {
				discarded = true;
				throw;
			} finally {
				EndUpdateResource(hUpdate, discarded);
			}

			// append zip archive to file
			try {
				// FileMode.Append starts writing at the current end of the file, so archive bytes
				// land right after the stub and its resources.
				archiveStream = new FileStream(fsName, FileMode.Append, FileAccess.Write);

				i(true);
				// Path.Combine joins the extract path and a "*" entry, so an extract path of
				// "C:\\out" yields "C:\\out\\*", and "" yields just "*".
				z(Path.Combine(c(), "*"));
				base.ad("");

				a(archiveStream.Length);
				b(true);
				a8();
			} finally {
				// Nulling the field in finally makes later r() calls skip writing, even when the
				// append phase throws.
				if(archiveStream != null)
					archiveStream.Close();

				archiveStream = null;
			}
		}

		/// <summary>
		/// Only IOException is wrapped as error 305; other exceptions from File.OpenRead propagate
		/// unchanged.
		/// </summary>
		private static Stream openStream(String name)
		{
			try {
				return File.OpenRead(name);
			} catch (IOException ioe) {
				throw new ipz82b(305, ioe.Message);	//E_CANTREAD
			}
		}

		private static Stream openDest(String name)
		{
			try {
				return File.Create(name);
			} catch (IOException ioe) {
				throw new ipz82b(306, ioe.Message);	//E_CANTWRITE
			}
		}

		// Reads a file from the embedded resources
		private Stream readStream(String resourceName)
		{
			Stream stream = null;

			System.Reflection.Assembly myAssembly = GetType().Assembly;

			stream = myAssembly.GetManifestResourceStream(resourceName);
			
			if(stream == null) {
				String msg = String.Format("Cannot find resource \"{0}\".", resourceName);
				throw new ipz82b(151, msg);
			}

			return stream;
		}

		/// <summary>
		/// Adds a terminating NUL and encodes with the system default ANSI code page; for example,
		/// "abc" becomes 4 bytes, the last being 0.
		/// </summary>
		private void updateResource(IntPtr hUpdate, String resType, int resId, String data)
		{
			if(data.Length > 0)
				updateResource(hUpdate, resType, resId, System.Text.Encoding.Default.GetBytes(data + "\0"));
		}

		/// <summary>
		/// Language 0 is the neutral language, and a false return from UpdateResource becomes error
		/// 152, naming the resource type.
		/// </summary>
		private void updateResource(IntPtr hUpdate, String resType, int resId, byte[] data)
		{
			if(!UpdateResource(hUpdate, resType, resId, 0, data, data.Length)) {
				String msg = String.Format("Cannot update SFX resource \"{0}\".", resType);
				throw new ipz82b(152, msg);
			}
		}
		
		/// <summary>
		/// Writes the whole buffer only while al() is true and the stream is open; an IOException
		/// is passed to b() instead of being thrown here, and the listener is called whether or not
		/// a write happened.
		/// </summary>
		protected internal override void r(byte[] buffer, String fileName, long bytesWritten, int bytesRemaining)	//writeArchive
		{
			if(al() && archiveStream != null && buffer != null) {
				try {
					archiveStream.Write(buffer, 0, buffer.Length);
				} catch (IOException) {
					b(new ipz82b(112, "Error writing archive to disk."));	//E_WRITEFAILED
				}
			}
			
			if(progressListener != null)
				progressListener.a(fileName, bytesWritten, bytesRemaining);
		}
	}
}
