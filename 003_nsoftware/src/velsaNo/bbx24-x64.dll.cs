/*
 * Builds and rewrites ZIP, self-extracting ZIP, tar (plain, gzip or bzip2 compressed), gzip and
 * bzip2 archives on top of the SecureBlackbox writer classes. CreateNew or one of the Open methods
 * must come first: it builds one writer through CreateArchiveHandler and fills the entries list
 * from the writer's directory. The Add, Update and Remove methods do not touch the writer. They
 * only append Jsz records to entries or change their k and w_ values. Save, SaveStream and
 * SaveBytes then apply the encryption settings and replay the list onto the writer in
 * WriteEntries, compress, and reload entries from the result. While the writer compresses, its
 * events come back into the Handle methods, which forward them to the owner and feed entry data
 * from the shared fileStream and fileData fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using @nsoftware.SecureBlackboxinterfaces;
using sbpas24I;
using SBBufferUtils;
using SBStrUtils;
using SBTarEntities;
using velsaNo;
using SBArcZip;
using System.Security.Cryptography.X509Certificates;
using SBX509;

namespace velsaNo{
	/// <summary>
	/// Writer of compressed archives (ZIP, self-extracting ZIP, Tar, Tar+GZip, Tar+BZip2, GZip and BZip2).
	/// Creates new archives or opens existing ones for updating, and saves them to a file, a stream or a byte array.
	/// </summary>
	[aU("ArchiveWriter", 8706, "")]
	public  class JHJ: za
   {
		/// <summary>
		/// Set only when the owning component is a JHU; every Fire call in this class is guarded by
		/// a null check, so without such an owner no events are raised and the writer's defaults
		/// stand.
		/// </summary>
		protected JHU owner;
		
		/// <summary>
		/// Null while no archive is open; CreateNew and the Open methods refuse to run when it is
		/// set, and kX sets it back to null. Its runtime type follows archiveType: TElZipWriter for
		/// 1 and 7, TElTarWriter for 4 to 6, TElGZipWriter for 2, TElBZip2Writer for 3.
		/// </summary>
		protected SBArcBase.TElBaseArchive archive;
		
		/// <summary>type of the archive being handled</summary>
		protected int archiveType;
		
		/// <summary>protected field. Not intended to be used directly.</summary>
		protected uint compressionLevel;
		
		/// <summary>protected field. Not intended to be used directly.</summary>
		protected uint compressionAlgorithm;
		
		/// <summary>protected field. Not intended to be used directly.</summary>
		protected int encryptionType;
		
		/// <summary>
		/// Read only in ApplyEncryptionSettings, where JsX.K converts it for strong ZIP encryption
		/// and, when encryptionKeyLength is 0, also yields the WinZip AES key size.
		/// </summary>
		protected string encryptionAlgorithm;
		
		/// <summary>
		/// Zero means no explicit length: AES then derives the size from encryptionAlgorithm, and
		/// strong encryption keeps the writer's own KeyLength.
		/// </summary>
		protected uint encryptionKeyLength;
		
		/// <summary>protected field. Not intended to be used directly.</summary>
		protected string password;
		
		/// <summary>
		/// Only stored and returned by kM and qR, and reset to an empty string by ResetState.
		/// </summary>
		protected string reservedString;
		
		/// <summary>
		/// Null after construction, returned by c() and passed to aT.j in xC; no other code here
		/// assigns it.
		/// </summary>
		protected JJP signingKey;
		/// <summary>
		/// Handed to entry.P in WriteEntries, which decides whether an entry marked for update is
		/// rewritten; set through the IgnoreOlderFilesWhenUpdating configuration name and true
		/// after ResetState.
		/// </summary>
		protected bool ignoreOlderFiles;
		
		/// <summary>current file if assigned</summary>
		protected string archiveFileName;
		
		/// <summary>stream for internal operations with file</summary>
		protected System.IO.Stream fileStream;
		
		/// <summary>array with data for internal operations with file</summary>
		protected byte[] fileData;
		
		/// <summary>
		/// Save and SaveStream raise an aY exception whenever this is non-null.
		/// </summary>
		protected JJP signingCertificate;
		/// <summary>
		/// List owned by this instance; qq copies caller lists into it so that
		/// encryptionCertificates either points here or is null.
		/// </summary>
		protected JJN ownEncryptionCertificates;
		
		/// <summary>list of recipients</summary>
		protected JJN encryptionCertificates;
		/// <summary>
		/// Copied to the ZIP writer's Password when the handler is created, and handed back to the
		/// writer from HandleZipPasswordNeeded after the owner's event has had a chance to change
		/// it.
		/// </summary>
		protected string filePassword;
		/// <summary>
		/// Owned list that qg copies into and that HandleZipPrivateKeyNeeded searches for recipient
		/// certificates.
		/// </summary>
		protected JJN ownKeyCertificates;
		
		/// <summary>
		/// Either ownKeyCertificates or null, depending on the last qg call.
		/// </summary>
		protected JJN keyCertificates;
		/// <summary>
		/// Holds the stream built from the byte array in OpenBytes; the writer reads from it, so it
		/// is kept until kX releases it.
		/// </summary>
		protected System.IO.Stream openedStream;
		
		/// <summary>protected field. Not intended to be used directly.</summary>
		protected Jsa entries;
		/// <summary>
		/// Together with useUStar and forceUStar, copied into tar writers only at creation time, so
		/// changes after CreateNew or Open do not reach the current writer.
		/// </summary>
		protected bool usePax;
		
		/// <summary>Stores the UseUStar value.</summary>
		protected bool useUStar;
		
		protected bool forceUStar;
		/// <summary>
		/// Turned by JsX.M into the starting action value offered to the owner in every user-action
		/// handler.
		/// </summary>
		protected bool defaultActionFlag;
		/// <summary>
		/// Stored and reported through the TempPath configuration name only; nothing else here
		/// reads it.
		/// </summary>
		protected string tempPath;
		
		/// <summary>Stores the FilenamesCharset value.</summary>
		protected string filenamesCharset;
		/// <summary>
		/// Returns the component to its defaults. An open archive is closed first, and the signing
		/// certificate and owned certificate lists are emptied. Compression algorithm becomes 8 and
		/// level 6, encryption type and key length 0, and the string settings empty. The tar header
		/// options and the ignore-older flag are back to true, forceUStar to false. The constructor
		/// calls it after creating the lists it clears, and xN calls it after the base reset.
		/// </summary>
		private void ResetState()
		{
		  if(archive!=null)
		  	kX();
		  
		  h(null);
		  qa(null);
		  
		  fileStream=null;
		  ownEncryptionCertificates.Clear();
		  ownKeyCertificates.Clear();
		  
		  archiveType=0;
		  encryptionType=0;
		  compressionAlgorithm=8;
		  compressionLevel=6;
		  encryptionKeyLength=0;
		  archiveFileName="";
		  encryptionAlgorithm="";
		  reservedString="";
		  password="";
		  filePassword="";

		  defaultActionFlag=false;
		  tempPath="";
		  fileData=SBUtils.__Global.EmptyArray();
		  usePax=true;
		  useUStar=true;
		  forceUStar=false;
		  filenamesCharset="";
		  ignoreOlderFiles=true;
		}
		/// <summary>
		/// Creates the writer for a type value and copies the current settings into it. Compression
		/// level and algorithm, filePassword, the tar options and the filename charset are read
		/// only here. Setters called later have no effect until the next CreateNew or Open.
		/// archiveType is zeroed first and set to type only after the switch, so it names the
		/// writer just built.
		/// </summary>
		protected void CreateArchiveHandler(int type)
		{
		    archiveType=0;
		    switch(type)
		    {
		      case 1:
		      //caZip:
		      {
		        archive=new SBArcZip.TElZipWriter(null);
		        (archive as SBArcZip.TElZipWriter).CompressionLevel=compressionLevel;
		        (archive as SBArcZip.TElZipWriter).CompressionAlgorithm=compressionAlgorithm;
		        (archive as SBArcZip.TElZipWriter).Password=filePassword;
		        (archive as SBArcZip.TElZipWriter).OnCompressionStart+=HandleZipCompressionStart;
		        (archive as SBArcZip.TElZipWriter).OnCompressionFinished+=HandleZipCompressionFinished;
		        (archive as SBArcZip.TElZipWriter).OnProgress+=HandleZipProgress;
		        (archive as SBArcZip.TElZipWriter).OnPasswordNeeded+=HandleZipPasswordNeeded;
		        (archive as SBArcZip.TElZipWriter).OnPrivateKeyNeeded+=HandleZipPrivateKeyNeeded;
		        (archive as SBArcZip.TElZipWriter).OnUserActionNeeded+=HandleZipUserActionNeeded;
		        // The charset is assigned only when one was configured, leaving the writer's own
		        // default otherwise.
		        if(!string.IsNullOrEmpty(filenamesCharset))
		        	(archive as SBArcZip.TElZipWriter).FilenamesCharset=filenamesCharset;
		      }
		      break;
		      
		      case 7:
		      //caZipSFX:
		      {
		        // Same as the ZIP case, plus an SFX stub taken from the resource named CONSOLE.
		        archive=new SBArcZip.TElZipWriter(null);
		        (archive as SBArcZip.TElZipWriter).SFXEnabled=true;
		        (archive as SBArcZip.TElZipWriter).StubSource=SBArcZip.TSBZIPStubSource.ssResource;
		        (archive as SBArcZip.TElZipWriter).StubName="CONSOLE";
		        (archive as SBArcZip.TElZipWriter).CompressionLevel=compressionLevel;
		        (archive as SBArcZip.TElZipWriter).CompressionAlgorithm=compressionAlgorithm;
		        (archive as SBArcZip.TElZipWriter).Password=filePassword;
		        (archive as SBArcZip.TElZipWriter).OnCompressionStart+=HandleZipCompressionStart;
		        (archive as SBArcZip.TElZipWriter).OnCompressionFinished+=HandleZipCompressionFinished;
		        (archive as SBArcZip.TElZipWriter).OnProgress+=HandleZipProgress;
		        (archive as SBArcZip.TElZipWriter).OnPasswordNeeded+=HandleZipPasswordNeeded;
		        (archive as SBArcZip.TElZipWriter).OnPrivateKeyNeeded+=HandleZipPrivateKeyNeeded;
		        (archive as SBArcZip.TElZipWriter).OnUserActionNeeded+=HandleZipUserActionNeeded;
		        if(!string.IsNullOrEmpty(filenamesCharset))
		        	(archive as SBArcZip.TElZipWriter).FilenamesCharset=filenamesCharset;
		      }
		      break;
		      
		      case 4:
		      //caTar:
		      {
		        // Cases 4, 5 and 6 build the same TElTarWriter and differ only in
		        // CompressionMethod: none, GZip or BZip2.
		        archive=new SBArcTar.TElTarWriter(null);
		        (archive as SBArcTar.TElTarWriter).CompressionMethod=SBArcTar.TSBTarCompressMethod.cmNone;
		        (archive as SBArcTar.TElTarWriter).CompressionLevel=compressionLevel;
		        (archive as SBArcTar.TElTarWriter).UsePax=usePax;
		        (archive as SBArcTar.TElTarWriter).UseUStar=useUStar;
		        (archive as SBArcTar.TElTarWriter).ForceUStar=forceUStar;
		        (archive as SBArcTar.TElTarWriter).OnCompressionStart+=HandleTarCompressionStart;
		        (archive as SBArcTar.TElTarWriter).OnCompressionFinished+=HandleTarCompressionFinished;
		        (archive as SBArcTar.TElTarWriter).OnProgress+=HandleTarProgress;
		        (archive as SBArcTar.TElTarWriter).OnUserActionNeeded+=HandleTarUserActionNeeded;
		        if(!string.IsNullOrEmpty(filenamesCharset))
		        	(archive as SBArcTar.TElTarWriter).FilenamesCharset=filenamesCharset;
		      }
		      break;
		      
		      case 5:
		      //caTarGzip:
		      {
		        archive=new SBArcTar.TElTarWriter(null);
		        (archive as SBArcTar.TElTarWriter).CompressionMethod=SBArcTar.TSBTarCompressMethod.cmGZip;
		        (archive as SBArcTar.TElTarWriter).CompressionLevel=compressionLevel;
		        (archive as SBArcTar.TElTarWriter).UsePax=usePax;
		        (archive as SBArcTar.TElTarWriter).UseUStar=useUStar;
		        (archive as SBArcTar.TElTarWriter).ForceUStar=forceUStar;
		        (archive as SBArcTar.TElTarWriter).OnCompressionStart+=HandleTarCompressionStart;
		        (archive as SBArcTar.TElTarWriter).OnCompressionFinished+=HandleTarCompressionFinished;
		        (archive as SBArcTar.TElTarWriter).OnProgress+=HandleTarProgress;
		        (archive as SBArcTar.TElTarWriter).OnUserActionNeeded+=HandleTarUserActionNeeded;
		        if(!string.IsNullOrEmpty(filenamesCharset))
		        	(archive as SBArcTar.TElTarWriter).FilenamesCharset=filenamesCharset;
		      }
		      break;
		      
		      case 6:
		      //caTarBzip2:
		      {
		        archive=new SBArcTar.TElTarWriter(null);
		        (archive as SBArcTar.TElTarWriter).CompressionMethod=SBArcTar.TSBTarCompressMethod.cmBZip2;
		        (archive as SBArcTar.TElTarWriter).CompressionLevel=compressionLevel;
		        (archive as SBArcTar.TElTarWriter).UsePax=usePax;
		        (archive as SBArcTar.TElTarWriter).UseUStar=useUStar;
		        (archive as SBArcTar.TElTarWriter).ForceUStar=forceUStar;
		        (archive as SBArcTar.TElTarWriter).OnCompressionStart+=HandleTarCompressionStart;
		        (archive as SBArcTar.TElTarWriter).OnCompressionFinished+=HandleTarCompressionFinished;
		        (archive as SBArcTar.TElTarWriter).OnProgress+=HandleTarProgress;
		        (archive as SBArcTar.TElTarWriter).OnUserActionNeeded+=HandleTarUserActionNeeded;
		        if(!string.IsNullOrEmpty(filenamesCharset))
		        	(archive as SBArcTar.TElTarWriter).FilenamesCharset=filenamesCharset;
		      }
		      break;
		      
		      case 2:
		      //caGzip:
		      {
		        // The gzip and bzip2 writers get no compression start or finished handlers, so
		        // WriteEntries fires BeforeCompressFile and AfterCompressFile itself for these two
		        // types.
		        archive=new SBArcGZip.TElGZipWriter(null);
		        (archive as SBArcGZip.TElGZipWriter).CompressionLevel=compressionLevel;
		        (archive as SBArcGZip.TElGZipWriter).OnProgress+=HandleGZipProgress;
		        (archive as SBArcGZip.TElGZipWriter).OnUserActionNeeded+=HandleGZipUserActionNeeded;
		        if(!string.IsNullOrEmpty(filenamesCharset))
		        	(archive as SBArcGZip.TElGZipWriter).FilenamesCharset=filenamesCharset;
		      }
		      break;
		      
		      case 3:
		      //caBzip2:
		      {
		        // Unlike every other case, no FilenamesCharset is passed to the bzip2 writer.
		        archive=new SBArcBZip2.TElBZip2Writer(null);
		        (archive as SBArcBZip2.TElBZip2Writer).CompressionLevel=compressionLevel;
		        (archive as SBArcBZip2.TElBZip2Writer).OnProgress+=HandleBZip2Progress;
		        (archive as SBArcBZip2.TElBZip2Writer).OnUserActionNeeded+=HandleBZip2UserActionNeeded;
		      }
		      break;
		      
		      default:
		      {
		        // Any other type value reaches aT.Ed with the message shown, and archive keeps
		        // whatever value it had before.
		        aT.Ed(40894467,"Unsupported archive type");
		      }
		      break;
		      
		    }
		  archiveType=type;
		}
		/// <summary>
		/// Rebuilds the entries list from the writer's current directory. It runs after every open
		/// and after every save, so after a save the list again mirrors the archive and all earlier
		/// marks are gone. The Clear call runs with entries.J set to true, and the finally block
		/// puts J back to false even if Clear throws.
		/// </summary>
		protected void LoadEntries()
		{
		  entries.J=true;
		  try
		  {
		    entries.Clear();
		  }
		  finally
		  {
		    entries.J=false;
		  }
		  
		  switch(archiveType)
		  {
		    case 1:
		    case 7:
		    //caZip, caZipSFX:
		    {
		      AddZipEntries((archive as SBArcZip.TElZipWriter).Directory);
		    }
		    break;
		    
		    case 4:
		    case 5:
		    case 6:
		    //caTar, caTarGzip, caTarBzip2:
		    {
		      AddTarEntries((archive as SBArcTar.TElTarWriter).Directory);
		    }
		    break;
		    
		    case 2:
		    //caGzip:
		    {
		      AddGZipEntry(archive as SBArcGZip.TElGZipWriter);
		    }
		    break;
		    
		    case 3:
		    //caBzip2:
		    {
		      // The single bzip2 entry is named after the last path component of the archive file
		      // name.
		      AddBZip2Entry(archive as SBArcBZip2.TElBZip2Writer, archiveFileName);
		    }
		    break;
		  }
		}
		/// <summary>
		/// Makes sure a folder entry exists for folderPath and for each ancestor, working upward.
		/// For docs/img/a.png, AddFile passes docs/img: if that entry is missing it is added, then
		/// the method repeats with the path cut by one component (docs), and stops at an empty
		/// path. Recursion also stops at the first folder already in the list, since its ancestors
		/// were registered with it.
		/// </summary>
		protected void AddFolderEntries(string folderPath)
		{
		  // add all dirs if not registered
		  if(!SBStrUtils.__Global.StringIsEmpty(folderPath))
		  {
		    bool found=false;
		    int count=entries.get_Count();
		    for(int index=0;index<count;index++)
		    {
		      if(SBStrUtils.__Global.StringEquals(entries.ku(index).JS(),folderPath,true))
		      {
		        found=true;
		        break;
		      }
		    }
		    if(!found)
		    {
		      Jsz folder=new Jsz();
		      try
		      {
		        folder.fln=folderPath;
		        folder.k=0;
		        folder.w_=0;
		        folder.flq=true;
		        folder.flx=true;
		        // New folder entries get k and w_ equal to 0 and flq and flx true, the same values
		        // AddEmptyDir and the directory branch of AddFiles use.
		        entries.Add(folder);
		      }
		      finally
		      {
		        object disposed=folder;aT.j(ref disposed);folder=(Jsz)disposed;
		      }
		      // Recursion happens only after a new entry was added, so the depth is bounded by the
		      // number of path components.
		      AddFolderEntries(SBStrUtils.__Global.PathCutLastComponent(folderPath));
		    }
		  }
		}
		/// <summary>
		/// Linear search by JS() path that returns the first match or null. UpdateFile,
		/// UpdateVirtual and UpdateFiles pass slash-normalised paths so that lookups line up with
		/// the names AddFile stores.
		/// </summary>
		protected Jsz FindEntry(string path)
		{
		  Jsz result=null;
		  int count=entries.get_Count();
		  for(int index=0;index<count;index++)
		  {
		    if(SBStrUtils.__Global.StringEquals(entries.ku(index).JS(),path))
		    {
		      result=entries.ku(index);
		      break;
		    }
		  }
		  return result;
		}
		/// <summary>
		/// Depth-first walk of the ZIP directory tree: each entry is added before its children.
		/// Every loaded record gets w_ equal to 1, the value UpdateFiles later treats as an
		/// original entry not yet touched.
		/// </summary>
		protected void AddZipEntries(SBArcZip.TElZipArchiveDirectoryEntry folder)
		{
		  // create paths for entries
		  int count=folder.EntriesCount;
		  for(int index=0;index<count;index++)
		  {
		    Jsz entry=new Jsz();
		    try
		    {
		      entry.e(folder[index]);
		      entry.w_=1;
		      entry.flx=true;
		      entries.Add(entry);
		    }
		    finally
		    {
		      object disposed=entry;aT.j(ref disposed);entry=(Jsz)disposed;
		    }
		    if(folder[index].IsDirectory)
		      AddZipEntries(folder[index]);
		  }
		}
		/// <summary>
		/// Tar counterpart of AddZipEntries, with the same order and the same w_ value of 1.
		/// </summary>
		protected void AddTarEntries(SBArcTar.TElTarArchiveDirectoryEntry folder)
		{
		  // create paths for entries
		  int count=folder.EntriesCount;
		  for(int index=0;index<count;index++)
		  {
		    Jsz entry=new Jsz();
		    try
		    {
		      entry.s(folder[index]);
		      entry.w_=1;
		      entry.flx=true;
		      entries.Add(entry);
		    }
		    finally
		    {
		      object disposed=entry;aT.j(ref disposed);entry=(Jsz)disposed;
		    }
		    if(folder[index].IsDirectory)
		      AddTarEntries(folder[index]);
		  }
		}
		/// <summary>
		/// A gzip archive holds a single member described by the writer's Attributes. Without them
		/// no entry is added and aT.Ed gets the Invalid archive message.
		/// </summary>
		protected void AddGZipEntry(SBArcGZip.TElGZipWriter writer)
		{
		  if(writer.Attributes!=null)
		  {
		    Jsz entry=new Jsz();
		    try
		    {
		      entry.M(writer.Attributes);
		      entry.w_=1;
		      entry.flx=true;
		      entries.Add(entry);
		    }
		    finally
		    {
		      object disposed=entry;aT.j(ref disposed);entry=(Jsz)disposed;
		    }
		  }
		  else
		    aT.Ed(40894477,"Invalid archive");
		}
		protected void AddBZip2Entry(SBArcBZip2.TElBZip2Writer writer,string fileName)
		{
		  Jsz entry=new Jsz();
		  try
		  {
		    entry.L(writer,SBStrUtils.__Global.PathLastComponent(fileName));
		    entry.w_=1;
		    entry.flx=true;
		    entries.Add(entry);
		  }
		  finally
		  {
		    object disposed=entry;aT.j(ref disposed);entry=(Jsz)disposed;
		  }
		}
		// Archive Private routines
		protected void ApplyEncryptionSettings()
		{
		    switch (archiveType)
		    {
		    	case 1:
		    	//caZip:
		    	case 7:
		    	//caZipSFX:
		    	{
		    		switch(encryptionType)
		    		{
		    			//aetNone:
		    			case 0:
		    			case 1:
		    			{
		    				(archive as SBArcZip.TElZipWriter).Encrypt=false;
		    			}
		    			break;
		    			
		    			//aetWeak:
		    			case 2:
		    			{
		    				(archive as SBArcZip.TElZipWriter).Encrypt=true;
		    				(archive as SBArcZip.TElZipWriter).WinZipEncryption=false;
		    				(archive as SBArcZip.TElZipWriter).StrongEncryption=false;
		    				(archive as SBArcZip.TElZipWriter).Password=password;
		    			}
		    			break;
		    			
		    			//aetAES:
		    			case 3:
		    			{
		    				(archive as SBArcZip.TElZipWriter).Encrypt=true;
		    				(archive as SBArcZip.TElZipWriter).WinZipEncryption=true;
		    				(archive as SBArcZip.TElZipWriter).StrongEncryption=false;
		    				// For example, a key length set to 256 is passed straight to
		    				// WinZipAesKeySize. With the length at 0, the size comes from
		    				// encryptionAlgorithm through JsX.K and JsX.R.
		    				if(encryptionKeyLength!=0)
		    					(archive as SBArcZip.TElZipWriter).WinZipAesKeySize=encryptionKeyLength;
		    				else
		    					(archive as SBArcZip.TElZipWriter).WinZipAesKeySize=JsX.R(JsX.K(encryptionAlgorithm));
		    				(archive as SBArcZip.TElZipWriter).Password=password;
		    			}
		    			break;
		    			
		    			//aetStrong:
		    			case 4:
		    			{
		    				(archive as SBArcZip.TElZipWriter).Encrypt=true;
		    				(archive as SBArcZip.TElZipWriter).WinZipEncryption=false;
		    				(archive as SBArcZip.TElZipWriter).StrongEncryption=true;
		    				(archive as SBArcZip.TElZipWriter).StrongEncryptionInfo.EncryptionAlgorithm=JsX.K(encryptionAlgorithm);
		    				// Strong encryption keeps the writer's KeyLength unless a positive
		    				// length was set.
		    				if(encryptionKeyLength>0)
		    					(archive as SBArcZip.TElZipWriter).StrongEncryptionInfo.KeyLength=encryptionKeyLength;
		    				(archive as SBArcZip.TElZipWriter).Password=password;
		    			}
		    			break;
		    			
		    			default:
		    			break;
		    		}
		    	}
		    	break;
		    	
		    	default:
		    	{
		    		// Options are not supported by Tar/Gzip/Bzip2 archives
		    	}
		    	break;
		    }
		}
		/// <summary>
		/// Replays the entries list onto the writer. The archive must be open and entries
		/// non-empty. A copy of the list is sorted with the JHe comparer, and the owner may rewrite
		/// each entry's operation, source path and action in PrepareFile. Original entries (N true)
		/// are then removed or re-added according to w_. New entries are added unless w_ is 3 or 5.
		/// gzip and bzip2 are written to their target here, because their single member is
		/// compressed immediately.
		/// </summary>
		protected void WriteEntries(string fileName,System.IO.Stream stream)
		{
		  if(archive==null)
		    aT.Ed(1048579,"The archive is not opened");
		  
		  if (entries.get_Count()==0)
		    aT.Ed(40894472,"Not set files for archive");
		  
		  System.Collections.ArrayList sorted=new System.Collections.ArrayList();
		  try
		  {
		    // copy to a list sorted by entry type and then by entry name
		    int count=entries.get_Count();
		    for(int index=0;index<count;index++)
		      sorted.Add(entries.ku(index));
		    // Only this copy is sorted; the order of entries itself is left unchanged.
		    sorted.Sort(new JHe());
		    
		    for(int index=0;index<sorted.Count;index++)
		    {
		      Jsz entry=sorted[index] as Jsz;

		      // send user events about current archive item
		      if(owner!=null)
		      {
		        // The operation, source path and action are handed to PrepareFile in arrays and
		        // read back afterwards, so whatever the owner's handler changes is written into
		        // the entry before it is processed.
		        int[] operation=aT.z(entry.k);
		        string[] sourcePath=aT.qF(entry.Ja());
		        int[] action=aT.z(entry.w_);

		        owner.FirePrepareFile(entry.JS(),entry.JT(),operation,sourcePath,action);

		        // Save User actions
		        entry.k=aT.qa(operation);
		        entry.o(aT.qR(sourcePath));
		        entry.w_=aT.qa(action);
		      }

		      if(entry.N) // entry of the original archive
		      {
		        // w_ equal to 3 marks removal; Remove and UpdateFiles set it.
		        if(entry.w_==3) // remove entry
		        {
		          switch(archiveType)
		          {
		            case 1:
		            //caZip:
		            case 7:
		            //caZipSFX:
		            {
		              // A directory is removed only when the writer's directory entry exists and
		              // has no children left, so a folder that still holds files stays in the
		              // archive.
		              if(entry.Jb())
		              {
		                SBArcZip.TElZipArchiveDirectoryEntry zipFolder=(archive as SBArcZip.TElZipWriter).Directory.EntryWithPath(entry.JS());
		                if(zipFolder!=null && zipFolder.EntriesCount==0)
		                  (archive as SBArcZip.TElZipWriter).Remove(entry.JS());
		              }
		              else
		                (archive as SBArcZip.TElZipWriter).Remove(entry.JS());
		            }
		            break;
		            
		            case 4:
		            case 5:
		            case 6:
		            //caTar, caTarGzip, caTarBzip2:
		            {
		              if(entry.Jb())
		              {
		                SBArcTar.TElTarArchiveDirectoryEntry tarFolder=(archive as SBArcTar.TElTarWriter).Directory.EntryWithPath(entry.JS());
		                if(tarFolder!=null && tarFolder.EntriesCount==0)
		                  (archive as SBArcTar.TElTarWriter).Remove(entry.JS());
		              }
		              else
		                (archive as SBArcTar.TElTarWriter).Remove(entry.JS());
		            }
		            break;
		          }
		        }
		        else
		          if(entry.w_==2) // update entry
		          if (!entry.Jb() && entry.P(ignoreOlderFiles))
		          {
		            switch(archiveType)
		            {
		              case 1:
		              //caZip:
		              case 7:
		              //caZipSFX:
		              {
		                (archive as SBArcZip.TElZipWriter).Remove(entry.JS());
		                
		                SBArcZip.TElZipArchiveDirectoryEntry zipFolder;
		                if(SBStrUtils.__Global.StringIsEmpty(entry.Jq()))
		                  zipFolder=(archive as SBArcZip.TElZipWriter).Directory;
		                else
		                  zipFolder=(archive as SBArcZip.TElZipWriter).MakeDir(entry.Jq());
		                
		                SBArcZip.TElZipArchiveDirectoryEntry zipEntry;
		                switch(entry.k)
		                {
		                  case 1:
		                  //aoFromStream:
		                  {
		                    // The member is added from an empty MemoryStream, so it has no
		                    // InputPath; HandleZipCompressionStart finds it in entries by path and
		                    // supplies the real data from fileStream or fileData when compression
		                    // starts.
		                    System.IO.Stream emptyStream=new System.IO.MemoryStream();
		                    try
		                    {
		                      zipEntry=(archive as SBArcZip.TElZipWriter).Add(zipFolder,emptyStream,entry.JI());
		                    }
		                    finally
		                    {
		                      object disposed=emptyStream;aT.j(ref disposed);emptyStream=(System.IO.Stream)disposed;
		                    }
		                  }
		                  break;
		                  
		                  case 2:
		                  //aoVirtual:
		                  {
		                    zipEntry=(archive as SBArcZip.TElZipWriter).Add(zipFolder,SBUtils.__Global.EmptyArray(),0,0,entry.JI());
		                  }
		                  break;
		                  
		                  default:
		                  {
		                    // Members added from a disk path get the last component of the entry
		                    // path as FileName, so the stored name follows the entry path rather
		                    // than the source file's name.
		                    zipEntry=(archive as SBArcZip.TElZipWriter).Add(zipFolder,entry.Ja());
		                    zipEntry.FileName=SBStrUtils.__Global.ZipPathLastComponent(entry.JS());
		                  }
		                  break;
		                }
		                // entry.f records the writer's directory entry on the Jsz record when Add
		                // returned one.
		                if(zipEntry!=null)
		                  entry.f(zipEntry);
		              }
		              break;
		              
		              case 4:
		              case 5:
		              case 6:
		              //caTar, caTarGzip, caTarBzip2:
		              {
		                (archive as SBArcTar.TElTarWriter).Remove(entry.JS());

		                SBArcTar.TElTarArchiveDirectoryEntry tarFolder;
		                if(SBStrUtils.__Global.StringIsEmpty(entry.Jq()))
		                  tarFolder=(archive as SBArcTar.TElTarWriter).Directory;
		                else
		                  tarFolder=(archive as SBArcTar.TElTarWriter).MakeDir(entry.Jq());
		                
		                switch(entry.k)
		                {
		                  case 1:
		                  //aoFromStream:
		                  {
		                    System.IO.Stream emptyStream=new System.IO.MemoryStream();
		                    try
		                    {
		                      (archive as SBArcTar.TElTarWriter).Add(tarFolder,emptyStream,entry.JI(),0,(SBTarEntities.TElUStarTarHeader)null);
		                    }
		                    finally
		                    {
		                      object disposed=emptyStream;aT.j(ref disposed);emptyStream=(System.IO.Stream)disposed;
		                    }
		                  }
		                  break;
		                  
		                  case 2:
		                  //aoVirtual:
		                  {
		                    (archive as SBArcTar.TElTarWriter).Add(tarFolder,SBUtils.__Global.EmptyArray(),0,0,entry.JI(),0,(SBTarEntities.TElUStarTarHeader)null);
		                  }
		                  break;
		                  
		                  default:
		                  {
		                    (archive as SBArcTar.TElTarWriter).Add(tarFolder,entry.Ja(),0,(SBTarEntities.TElUStarTarHeader)null);
		                  }
		                  break;
		                }
		              }
		              break;
		            }
		          }
		      }
		      else // new file
		        if (entry.w_!=5 && entry.w_!=3)
		        {
		        	if(entry.Jb())
		        	{
		        		switch (archiveType)
		        		{
		        			case 1:
		        			//caZip:
		        			case 7:
		        			//caZipSFX:
		        			{
		        				// Folders are created with MakeDir. The modified time is copied
		        				// from flo only when JY() is non-empty, in this branch and the
		        				// others below.
		        				SBArcZip.TElZipArchiveDirectoryEntry zipEntry=(archive as SBArcZip.TElZipWriter).MakeDir(entry.JS());
		        				if(!SBStrUtils.__Global.StringIsEmpty(entry.JY()))
		        					zipEntry.FileDateModified=entry.flo;
		        				if(zipEntry!=null)
		        					entry.f(zipEntry);
		        			}
		        			break;
		        			
		        			case 4:
		        			case 5:
		        			case 6:
		        			//caTar, caTarGzip, caTarBzip2:
		        			{
		        				(archive as SBArcTar.TElTarWriter).MakeDir(entry.JS());
		        			}
		        			break;
		        		}
		        	}
		        	else
		        	{
		        		switch(archiveType)
		        		{
		        			case 1:
		        			//caZip:
		        			case 7:
		        			//caZipSFX:
		        			{
		        				// Files follow the same three source kinds as updates: an empty
		        				// stream or an empty byte array leaves the data to the
		        				// compression-start handler, and any other k reads the disk path
		        				// from Ja().
		        				SBArcZip.TElZipArchiveDirectoryEntry zipFolder;
		        				if(SBStrUtils.__Global.StringIsEmpty(entry.Jq()))
		        					zipFolder=(archive as SBArcZip.TElZipWriter).Directory;
		        				else
		        					zipFolder=(archive as SBArcZip.TElZipWriter).MakeDir(entry.Jq());
		        				
		        				SBArcZip.TElZipArchiveDirectoryEntry zipEntry;
		        				switch(entry.k)
		        				{
		        					case 1:
		        					//aoFromStream:
		        					{
		        						System.IO.Stream emptyStream=new System.IO.MemoryStream();
		        						try
		        						{
		        							zipEntry=(archive as SBArcZip.TElZipWriter).Add(zipFolder,emptyStream,entry.JI());
		        						}
		        						finally
		        						{
		        							object disposed=emptyStream;aT.j(ref disposed);emptyStream=(System.IO.Stream)disposed;
		        						}
		        					}
		        					break;
		        					
		        					case 2:
		        					//aoVirtual:
		        					{
		        						zipEntry=(archive as SBArcZip.TElZipWriter).Add(zipFolder,SBUtils.__Global.EmptyArray(),0,0,entry.JI());
		        					}
		        					break;
		        					
		        					default:
		        					{
		        						zipEntry=(archive as SBArcZip.TElZipWriter).Add(zipFolder,entry.Ja());
		        					}
		        					break;
		        				}
		        				if(!SBStrUtils.__Global.StringIsEmpty(entry.JY()))
		        					zipEntry.FileDateModified=entry.flo;
		        				if(zipEntry!=null)
		        					entry.f(zipEntry);
		        			}
		        			break;
		        			
		        			case 4:
		        			case 5:
		        			case 6:
		        			//caTar, caTarGzip, caTarBzip2:
		        			{
		        				// Tar files are added the same way with no UStar header supplied.
		        				// entry.f is not called for tar members.
		        				SBArcTar.TElTarArchiveDirectoryEntry tarFolder;
		        				if(SBStrUtils.__Global.StringIsEmpty(entry.Jq()))
		        					tarFolder=(archive as SBArcTar.TElTarWriter).Directory;
		        				else
		        					tarFolder=(archive as SBArcTar.TElTarWriter).MakeDir(entry.Jq());
		        				
		        				SBArcTar.TElTarArchiveDirectoryEntry tarEntry;
		        				switch(entry.k)
		        				{
		        					case 1:
		        					//aoFromStream:
		        					{
		        						System.IO.Stream emptyStream=new System.IO.MemoryStream();
		        						try
		        						{
		        							tarEntry=(archive as SBArcTar.TElTarWriter).Add(tarFolder,emptyStream,entry.JI(),0,(SBTarEntities.TElUStarTarHeader)null);
		        						}
		        						finally
		        						{
		        							object disposed=emptyStream;aT.j(ref disposed);emptyStream=(System.IO.Stream)disposed;
		        						}
		        					}
		        					break;

		        					case 2:
		        					//aoVirtual:
		        					{
		        						tarEntry=(archive as SBArcTar.TElTarWriter).Add(tarFolder,SBUtils.__Global.EmptyArray(),0,0,entry.JI(),0,(SBTarEntities.TElUStarTarHeader)null);
		        					}
		        					break;
		        					
		        					default:
		        					{
		        						tarEntry=(archive as SBArcTar.TElTarWriter).Add(tarFolder,entry.Ja(),0,(SBTarEntities.TElUStarTarHeader)null);
		        					}
		        					break;
		        				}
		        				if(!SBStrUtils.__Global.StringIsEmpty(entry.JY()))
		        					tarEntry.FileDateModified=entry.flo;
		        			}
		        			break;
		        			
		        			// gzip and bzip2 hold one member, which is written right away. k equal
		        			// to 1 needs fileStream to be set. k equal to 2 copies fileData into a
		        			// new MemoryStream. Any other k reads the file at Ja(). The target is
		        			// picked as follows: the opened archive file is compressed in place,
		        			// another file name gets Compress(fileName), and an empty name writes
		        			// to stream.
		        			case 2:
		        			//caGzip:
		        			{
		        				if(owner!=null)
		        					owner.FireBeforeCompressFile(entry.JS(),entry.JT(),entry.k);
		        				switch (entry.k)
		        				{
		        					case 1:
		        					//aoFromStream:
		        					{
		        						if(fileStream==null)
		        							aT.Ed(1048577,"No file stream provided");
		        						
		        						(archive as SBArcGZip.TElGZipWriter).Add(fileStream,entry.JS());
		        					}
		        					break;
		        					
		        					case 2:
		        					//aoVirtual:
		        					{
		        						System.IO.Stream dataStream=new System.IO.MemoryStream();
		        						try
		        						{
		        							// The stream is rewound to 0 after writing, because
		        							// the write leaves the position at the end and the
		        							// writer would otherwise read nothing.
		        							SBStreams.__Global.StreamWrite(dataStream,fileData);
		        							SBStreams.__Global.SetStreamPosition(dataStream,0L);
		        							(archive as SBArcGZip.TElGZipWriter).Add(dataStream,entry.JS());
		        						}
		        						finally
		        						{
		        							object disposed=dataStream;aT.j(ref disposed);dataStream=(System.IO.Stream)disposed;
		        						}
		        					}
		        					break;

		        					default:
		        					{
		        						(archive as SBArcGZip.TElGZipWriter).Add(entry.Ja());
		        					}
		        					break;
		        				}
		        				if(!SBStrUtils.__Global.StringIsEmpty(entry.JY()))
		        					(archive as SBArcGZip.TElGZipWriter).Attributes.ModifyTime=entry.flo;
		        				
		        				if(!SBStrUtils.__Global.StringIsEmpty(fileName))
		        				{
		        					// Save passes its file name here. When it equals the file the
		        					// archive was opened from, Compress() without arguments is
		        					// used, so Save itself has no compression left to do for these
		        					// types.
		        					if(SBStrUtils.__Global.StringEquals(fileName,archiveFileName,true))
		        						(archive as SBArcGZip.TElGZipWriter).Compress();
		        					else
		        						(archive as SBArcGZip.TElGZipWriter).Compress(fileName);
		        				}
		        				else
		        					(archive as SBArcGZip.TElGZipWriter).Compress(stream);
		        				
		        				//events
		        				if(owner!=null)
		        					owner.FireAfterCompressFile(entry.JS(),entry.JT(),entry.k);
		        			}
		        			break;
		        			
		        			// Same steps as the gzip case, except the writer's Add takes no entry
		        			// name.
		        			case 3:
		        			//caBzip2:
		        			{
		        				if(owner!=null)
		        					owner.FireBeforeCompressFile(entry.JS(),entry.JT(),entry.k);
		        				switch (entry.k)
		        				{
		        					case 1:
		        					//aoFromStream:
		        					{
		        						if(fileStream==null)
		        							aT.Ed(1048577,"No file stream provided");
		        						
		        						(archive as SBArcBZip2.TElBZip2Writer).Add(fileStream);
		        					}
		        					break;
		        					
		        					case 2:
		        					//aoVirtual:
		        					{
		        						System.IO.Stream dataStream=new System.IO.MemoryStream();
		        						try
		        						{
		        							SBStreams.__Global.StreamWrite(dataStream,fileData);
		        							SBStreams.__Global.SetStreamPosition(dataStream,0L);
		        							(archive as SBArcBZip2.TElBZip2Writer).Add(dataStream);
		        						}
		        						finally
		        						{
		        							object disposed=dataStream;aT.j(ref disposed);dataStream=(System.IO.Stream)disposed;
		        						}
		        					}
		        					break;
		        					
		        					default:
		        					{
		        						(archive as SBArcBZip2.TElBZip2Writer).Add(entry.Ja());
		        					}
		        					break;
		        				}
		        				
		        				if(!SBStrUtils.__Global.StringIsEmpty(fileName))
		        				{
		        					if(SBStrUtils.__Global.StringEquals(fileName,archiveFileName,true))
		        						(archive as SBArcBZip2.TElBZip2Writer).Compress();
		        					else
		        						(archive as SBArcBZip2.TElBZip2Writer).Compress(fileName);
		        				}
		        				else
		        					(archive as SBArcBZip2.TElBZip2Writer).Compress(stream);
		        				//events
		        				if(owner!=null)
		        					owner.FireAfterCompressFile(entry.JS(),entry.JT(),entry.k);
		        			}
		        			break;
		        		}
		        	}
		        }
		    }
		  }
		  finally
		  {
		    // The sorted copy is passed to aT.j whether the loop finishes or throws.
		    object disposed=sorted;aT.j(ref disposed);sorted=(System.Collections.ArrayList)disposed;
		  }
		}
		// Archive events
		protected void HandleZipCompressionStart(object sender,SBArcZip.TElZipArchiveDirectoryEntry entry,ref bool process)
		{
		  if(entry.IsDirectory)
		    return;
		  
		  int operation;
		  if(SBStrUtils.__Global.StringIsEmpty(entry.InputPath))
		  {
		    Jsz item=null;
		    int count=entries.get_Count();
		    for(int index=0;index<count;index++)
		    {
		      if(SBStrUtils.__Global.StringEquals(entries.ku(index).JS(),entry.Path,true))
		      {
		        item=entries.ku(index);
		        break;
		      }
		    }
		    if(item==null)
		    {
		      // Setting process to false tells the writer to skip a member that has no matching
		      // record in entries.
		      process=false;
		      return;
		    }
		    operation=item.k;
		  }
		  else
		    operation=0;
		      
		  if(owner!=null)
		    owner.FireBeforeCompressFile(entry.Path,(long)entry.FileSize,operation);
		  
		  switch(operation)
		  {
		    case 1:
		    //aoFromStream:
		    {
		      if(fileStream==null)
		        aT.Ed(1048578,"Neither output filename nor output stream have been provided");
		      
		      // Every member with k equal to 1 in one save is given the same fileStream object.
		      entry.InputStream=fileStream;
		      entry.FileSize=(ulong)entry.InputStream.Length;
		    }
		    break;
		    
		    case 2:
		    //aoVirtual:
		    {
		      entry.InputData=fileData;
		      entry.FileSize=(ulong)(fileData!=null ? fileData.Length : 0);
		    }
		    break;
		    
		    default:
		    {
		      // Do nothing - Adapter will handle all itself
		    }
		    break;
		  }
		}
		/// <summary>
		/// The operation reported to the owner is inferred from the writer's entry rather than
		/// looked up in entries: an InputPath means 0, an InputStream means 1, anything else means
		/// 2.
		/// </summary>
		protected void HandleZipCompressionFinished(object sender,SBArcZip.TElZipArchiveDirectoryEntry entry)
		{
		  if(entry.IsDirectory)
		    return;
		  
		  if(owner!=null)
		  {
		    int operation;
		    if(!SBStrUtils.__Global.StringIsEmpty(entry.InputPath))
		      operation=0;
		    else
		      if(entry.InputStream!=null)
		      operation=1;
		    else
		      operation=2;
		    
		    owner.FireAfterCompressFile(entry.Path,(long)entry.FileSize,operation);
		  }
		}
		/// <summary>
		/// The cancel flag goes to the owner in a single-element array and is read back, so the
		/// owner's handler can stop the writer.
		/// </summary>
		protected void HandleZipProgress(object sender,long processed,long total,long overallProcessed,long overallTotal,ref bool cancel)
		{
		  if(owner!=null)
		  {
		    bool[] cancelValue=aT.qg(cancel);
		    owner.FireProgress(processed,total,overallProcessed,overallTotal,cancelValue);
		    cancel=aT.qm(cancelValue);
		  }
		}
		/// <summary>
		/// The owner is told which entry needs a password, or an empty path when the object is not
		/// a ZIP directory entry. The writer then gets filePassword as it stands after the event,
		/// so a handler that calls qy during the event supplies the password. The skip flag makes
		/// the same round trip as the cancel flag in the progress handler.
		/// </summary>
		protected void HandleZipPasswordNeeded(object sender,object entry,ref string entryPassword,ref bool skip)
		{
			if(owner!=null)
			{
				string path;
				if(entry is SBArcZip.TElZipArchiveDirectoryEntry)
					path=(entry as SBArcZip.TElZipArchiveDirectoryEntry).Path;
				else
					path="";
				bool[] cancelValue=aT.qg(skip);
				owner.FireDecryptionPasswordNeeded(path,cancelValue);
				entryPassword=filePassword;
				skip=aT.qm(cancelValue);
			}
		}
		
		/// <summary>
		/// For each recipient id, in order, it first checks whether any certificate in
		/// ownKeyCertificates has a matching ZIP identifier and reports the id and the result
		/// through RecipientFound. It then clones the first matching certificate into the writer's
		/// certificate and returns, so recipients after the first match are never reported.
		/// </summary>
		protected void HandleZipPrivateKeyNeeded(object sender,object entry,SBLists.TElByteArrayList recipientIds,SBX509.TElX509Certificate certificate)
		{
		  if(owner!=null)
		  {
		    int recipientCount=recipientIds.Count;
		    for(int recipient=0;recipient<recipientCount;recipient++)
		    {
		      bool known=false;
		      int certificateCount=ownKeyCertificates.get_Count();
		      for(int index=0;index<certificateCount;index++)
		      {
		        if(SBBufferUtils.__Global.CompareMem(ownKeyCertificates.L(index).sT().GetZIPCertIdentifier(),recipientIds[recipient]))
		        {
		          known=true;
		          break;
		        }
		      }
		      
		      // firing events
		      owner.FireRecipientFound(SBBufferUtils.__Global.BinaryToString(recipientIds[recipient]),known);
		      
		      // assign cert
		      certificateCount=ownKeyCertificates.get_Count();
		      // The count is read again after the event, so certificates added to
		      // ownKeyCertificates during RecipientFound are also searched.
		      for(int index=0;index<certificateCount;index++)
		      {
		        if(SBBufferUtils.__Global.CompareMem(ownKeyCertificates.L(index).sT().GetZIPCertIdentifier(),recipientIds[recipient]))
		        {
		          ownKeyCertificates.L(index).sT().Clone(certificate,true);
		          return;
		        }
		      }
		    }
		  }
		}
		
		/// <summary>
		/// The owner starts from the value JsX.M derives from defaultActionFlag and may change it;
		/// the result is converted back with JsX.s. The tar, gzip and bzip2 handlers use JsX.X,
		/// JsX.Y and JsX.I for that conversion.
		/// </summary>
		protected void HandleZipUserActionNeeded(object sender,int actionType,string description,SBArcZip.TElZipArchiveDirectoryEntry entry,string details,ref int userAction)
		{
		  if(owner!=null)
		  {
		    int[] action=aT.z(JsX.M(defaultActionFlag));
		    string path;
		    
	    	if(entry!=null)
	    		path=entry.Path;
	    	else
	    		path="";
		    owner.FireActionNeeded(actionType,path,details,description,action);
		    userAction=JsX.s(aT.qa(action));
		  }
		}
		/// <summary>
		/// Unlike the ZIP handler, every tar member is looked up in entries, and one with no
		/// matching record is skipped by setting process to false. For k equal to 1, the whole of
		/// fileStream is copied into a fresh MemoryStream, which is rewound and sized, so each
		/// member gets its own copy. For k equal to 2, fileData is written into the InputStream
		/// already on the writer's entry; a null array writes nothing and sets size 0. Other k
		/// values leave the member alone.
		/// </summary>
		protected void HandleTarCompressionStart(object sender,SBArcTar.TElTarArchiveDirectoryEntry entry,ref bool process)
		{
		  if(entry.IsDirectory)
		    return;
		  
		  // search file info
		  Jsz item=null;
		  int count=entries.get_Count();
		  for(int index=0;index<count;index++)
		  {
		    if(SBStrUtils.__Global.StringEquals(entries.ku(index).JS(),entry.Path,true))
		    {
		      item=entries.ku(index);
		      break;
		    }
		  }
		  if(item==null)
		  {
		    process=false;
		    return;
		  }
		  
		  if(owner!=null)
		    owner.FireBeforeCompressFile(entry.Path,(long)entry.FileSize,item.k);
		  switch(item.k)
		  {
		    case 1:
		    //aoFromStream:
		    {
		      if(fileStream==null)
		        aT.Ed(1048578,"Neither output filename nor output stream have been provided");
		      
		      entry.InputStream=new System.IO.MemoryStream();
		      SBStreams.__Global.CopyStream(fileStream,entry.InputStream,0L,fileStream.Length,true);
		      entry.InputStream.Position=0;
		      entry.FileSize=(ulong)entry.InputStream.Length;
		    }
		    break;
		    
		    case 2:
		    //aoVirtual:
		    {
		      entry.InputStream.Write(fileData,0,fileData!=null ? fileData.Length : 0);
		      entry.FileSize=(ulong)(fileData!=null ? fileData.Length : 0);
		    }
		    break;
		    
		    // Do nothing - Adapter will handle all itself
		  }
		}
		/// <summary>
		/// The size and operation given to the owner come from the matching Jsz, not from the
		/// writer's entry; members with no matching record raise no event.
		/// </summary>
		protected void HandleTarCompressionFinished(object sender,SBArcTar.TElTarArchiveDirectoryEntry entry)
		{
		  if(entry.IsDirectory)
		    return;
		  
		  if(owner!=null)
		  {
		    int count=entries.get_Count();
		    for(int index=0;index<count;index++)
		    {
		      if(SBStrUtils.__Global.StringEquals(entries.ku(index).JS(),entry.Path,true))
		      {
		        owner.FireAfterCompressFile(entry.Path,entries.ku(index).JT(),entries.ku(index).k);
		        break;
		      }
		    }
		  }
		}
		protected void HandleTarProgress(object sender,long processed,long total,long overallProcessed,long overallTotal,ref bool cancel)
		{
		  if(owner!=null)
		  {
		    bool[] cancelValue=aT.qg(cancel);
		    owner.FireProgress(processed,total,overallProcessed,overallTotal,cancelValue);
		    cancel=aT.qm(cancelValue);
		  }
		}
		protected void HandleTarUserActionNeeded(object sender,int actionType,string description,object entry,string details,ref int userAction)
		{
		  if(owner!=null)
		  {
		    int[] action=aT.z(JsX.M(defaultActionFlag));
		    string path;
		    if(entry is SBArcTar.TElTarArchiveDirectoryEntry)
		      path=(entry as SBArcTar.TElTarArchiveDirectoryEntry).Path;
		    else
		      path="";
		    owner.FireActionNeeded(actionType,path,details,description,action);
		    userAction=JsX.X(aT.qa(action));
		  }
		}
		/// <summary>
		/// A gzip archive holds one member, so the per-file progress is also passed as the overall
		/// progress.
		/// </summary>
		protected void HandleGZipProgress(object sender,long processed,long total,ref bool cancel)
		{
		  if(owner!=null)
		  {
		    bool[] cancelValue=aT.qg(cancel);
		    owner.FireProgress(processed,total,processed,total,cancelValue);
		    cancel=aT.qm(cancelValue);
		  }
		}
		protected void HandleGZipUserActionNeeded(object sender,int actionType,string description,string details,ref int userAction)
		{
		  if(owner!=null)
		  {
		    int[] action=aT.z(JsX.M(defaultActionFlag));
		    owner.FireActionNeeded(actionType,"",details,description,action);
		    userAction=JsX.Y(aT.qa(action));
		  }
		}
		protected void HandleBZip2Progress(object sender,long processed,long total,ref bool cancel)
		{
		  if(owner!=null)
		  {
		    bool[] cancelValue=aT.qg(cancel);
		    owner.FireProgress(processed,total,processed,total,cancelValue);
		    cancel=aT.qm(cancelValue);
		  }
		}
		
		protected void HandleBZip2UserActionNeeded(object sender,int actionType,string description,string details,ref int userAction)
		{
		  if(owner!=null)
		  {
		    int[] action=aT.z(JsX.M(defaultActionFlag));
		    owner.FireActionNeeded(actionType,"",details,description,action);
		    userAction=JsX.I(aT.qa(action));
		  }
		}
		
		/// <summary>                   
		/// The type of archive being handled by the component.
		/// </summary>
		public int P() {
	      // Zero when no archive has been created or opened, and also after a failed
	      // CreateArchiveHandler call.
	      return archiveType;
	    }
		
		public int a() {
	      return (int)compressionLevel;
	    }
		
		/// <summary>
		/// Takes effect only for writers created afterwards, because the level is copied into the
		/// writer in CreateArchiveHandler.
		/// </summary>
		public void b(int level) {
	      compressionLevel=(uint)level;
	    }
		/// <summary>                   
		/// Defines the type of encryption to employ when encrypting the archive.
		/// </summary>
		public int U() {
	      return encryptionType;
	    }
		/// <summary>
		/// Accepts 0 to 4. Any other value reaches aT.Ed before the assignment below.
		/// </summary>
		public void I([ar("ArchiveEncryptionType")]int type) {
	      switch(type)
	      {
	        case 0:
	        case 1:
	        case 2:
	        case 3:
	        case 4:
	        break;
	        
	        default:
	          aT.Ed(40894479,"Unsupported encryption type");
	        break;
	      }
	      encryptionType=type;
	    }
		/// <summary>                   
		/// Stores the cipher algorithm used for encrypting the archive.
		/// </summary>
		public string j() {
	      return encryptionAlgorithm;
	    }
		public void P(string algorithm) {
	      encryptionAlgorithm=algorithm;
	    }
		/// <summary>                   
		/// Password used for encrypting the archive.
		/// </summary>
		/// <remarks>
		///  Only ZIP archives are encrypted with it.
		/// </remarks>
		public string M() {
	      return password;
	    }
		/// <summary>
		/// Applied to ZIP writers for encryption types 2 to 4 in ApplyEncryptionSettings during
		/// Save.
		/// </summary>
		public void X(string value) {
	      password=value;
	    }
		public JJP c() {
	      return signingKey;
	    }
		public void h(JJP key) {
	    }
		/// <summary>                   
		/// Stream that provides the data of entries added from a stream.
		/// </summary>
		public System.IO.Stream L() {
	      return fileStream;
	    }
		/// <summary>
		/// The stream is stored, not copied. It is read at save time by every entry whose k is 1,
		/// so it must still be open and positioned as the writers expect when Save runs.
		/// </summary>
		public void s(System.IO.Stream stream) {
	      fileStream=stream;
	    }
		/// <summary>                   
		/// Contains the contents of the "virtual" file to be assigned to AddVirtual or UpdateVirtual operations.
		/// </summary>
		public byte[] X() {
	      return fileData;
	    }
		/// <summary>
		/// The bytes are copied with CloneArray, so later changes to the caller's array do not
		/// change what is stored at save time.
		/// </summary>
		public void z(byte[] data) {
	      fileData=SBBufferUtils.__Global.CloneArray(data);
	    }
		/// <summary>                   
		/// Certificate for signing the archive.
		/// </summary>
		public JJP h() {
	      return signingCertificate;
	    }
		/// <summary>
		/// The previous certificate is passed to aT.j first. A new JJP is cloned from the argument
		/// only when zq.ka accepts it, so ResetState's call with null leaves no new certificate in
		/// place.
		/// </summary>
		public void qa(JJP certificate) {
	      object disposed=signingCertificate;aT.j(ref disposed);signingCertificate=(JJP)disposed;
	      if(zq.ka(certificate))
	      {
	        signingCertificate=new JJP();
	        certificate.sT().Clone((SBX509.TElX509Certificate)signingCertificate.sT(),true);
	      }
	    }
		/// <summary>                   
		/// List of certificates used for encrypting the archive.
		/// </summary>
		public JJN v() {
	      return encryptionCertificates;
	    }
		/// <summary>
		/// Passing the list already in use changes nothing. Any other accepted list is copied into
		/// the owned list, which becomes current. Otherwise the owned list is cleared and the
		/// property becomes null.
		/// </summary>
		public void qq(JJN certificates) {
	      if((object)certificates!=(object)encryptionCertificates)
		      if(zq.ka(certificates))
		      {
		        ownEncryptionCertificates.Ep((ac)certificates);
		        encryptionCertificates=ownEncryptionCertificates;
		      }
		      else
		      {
		        ownEncryptionCertificates.Clear();
		        encryptionCertificates=null;
		      }
	    }
		/// <summary>                   
		/// Sets the password to use for adding entries to the archives.
		/// </summary>
		public string kf() {
	      return filePassword;
	    }
		public void qy(string value) {
	      filePassword=value;
	    }
		/// <summary>                   
		/// Certificates searched for the recipients of an encrypted archive.
		/// </summary>
		public JJN ks() {
	      return keyCertificates;
	    }
		/// <summary>
		/// Also ignores the owned list itself, which would otherwise be copied into itself when
		/// keyCertificates is null. HandleZipPrivateKeyNeeded reads the owned list.
		/// </summary>
		public void qg(JJN certificates) {
	      if((object)certificates!=(object)keyCertificates)
	        if((object)certificates!=(object)ownKeyCertificates)
	      if(zq.ka(certificates))
	      {
	        ownKeyCertificates.Ep((ac)certificates);
	        keyCertificates=ownKeyCertificates;
	      }
	      else
	      {
	        ownKeyCertificates.Clear();
	        keyCertificates=null;
	      }
	    }
		/// <summary>                   
		/// Indicates whether the archive being handled is a new one.
		/// </summary>
		public bool ke() {
	      // False when no archive is open; otherwise it reports NewArchive from whichever writer
	      // type is held.
	      bool result=false;
	      if(archive!=null)
	      {
	        if(archive is SBArcZip.TElZipWriter)
	          result=(archive as SBArcZip.TElZipWriter).NewArchive;
	        else
	          if(archive is SBArcTar.TElTarWriter)
	          result=(archive as SBArcTar.TElTarWriter).NewArchive;
	        else
	          if(archive is SBArcBZip2.TElBZip2Writer)
	          result=(archive as SBArcBZip2.TElBZip2Writer).NewArchive;
	        else
	          if(archive is SBArcGZip.TElGZipWriter)
	          result=(archive as SBArcGZip.TElGZipWriter).NewArchive;
	      }
	      return result;
	    }
		public bool kP() {
	      bool result=false;
	      if(archive!=null)
	      {
	        if(archive is SBArcZip.TElZipWriter)
	          result=(archive as SBArcZip.TElZipWriter).Opened;
	        else
	          if(archive is SBArcTar.TElTarWriter)
	          result=(archive as SBArcTar.TElTarWriter).Opened;
	        else
	          if(archive is SBArcBZip2.TElBZip2Writer)
	          result=(archive as SBArcBZip2.TElBZip2Writer).Opened;
	        else
	          if(archive is SBArcGZip.TElGZipWriter)
	          result=(archive as SBArcGZip.TElGZipWriter).Opened;
	      }
	      return result;
	    }
		/// <summary>                   
		/// Provides access to the contents of the archive being handled by the component as a collection of entries.
		/// </summary>
		public Jsa ka() {
	      return entries;
	    }
		public int kU() {
	      return (int)compressionAlgorithm;
	    }
		/// <summary>
		/// Only ZIP writers receive the algorithm, and only when they are created.
		/// </summary>
		public void qm(int algorithm) {
	      compressionAlgorithm=(uint)algorithm;
	    }
		public int kj() {
	      return (int)encryptionKeyLength;
	    }
		/// <summary>
		/// Zero leaves the key size to be derived from the algorithm; see ApplyEncryptionSettings.
		/// </summary>
		public void qF(int length) {
	      encryptionKeyLength=(uint)length;
	    }
		public string kM() {
	      return reservedString;
	    }
		public void qR(string value) {
	      reservedString=value;
	    }
		public bool kc() {
	      return defaultActionFlag;
	    }
		public void qW(bool value) {
	      defaultActionFlag=value;
	    }
    
		/// <summary>
		/// Reads the extra configuration values by name and falls back to the base class for any
		/// other name. Values are formatted through the descriptor returned by xT. For
		/// FilenamesCharset, the archive's own value is returned when it is one of the reader types
		/// checked; otherwise the stored string is returned.
		/// </summary>
		protected override string EQ(string name)
		{
			if(aT.EW(name,"EncryptionKeyLength"))
				return xT().xA((long)kj());
			else
				if(aT.EW(name,"UsePax"))
				return xT().xA(usePax);
			else
				if(aT.EW(name,"UseUStar"))
				return xT().xA(useUStar);
			else
				if(aT.EW(name,"ForceUStar"))
				return xT().xA(forceUStar);
			else
				if(aT.EW(name,"TempPath"))
				return xT().xA(tempPath);
			else
				if(aT.EW(name,"FilenamesCharset"))
			{
				if(archive is SBArcZip.TElZipReader)
					return (archive as SBArcZip.TElZipReader).FilenamesCharset;
				else
					if(archive is SBArcTar.TElTarReader)
					return (archive as SBArcTar.TElTarReader).FilenamesCharset;
				else
					if(archive is SBArcGZip.TElGZipReader)
					return (archive as SBArcGZip.TElGZipReader).FilenamesCharset;
				else
					return xT().xA(filenamesCharset);
			}
			else
				if(aT.EW(name,"IgnoreOlderFilesWhenUpdating"))
				return xT().xA(ignoreOlderFiles);
			else
				return base.EQ(name);
		}
		
		/// <summary>
		/// Writes the same configuration names EQ reads, parsing values through xT.
		/// EncryptionKeyLength goes through qF. The tar options and the ignore-older flag are plain
		/// fields and reach a writer only when the next one is created.
		/// </summary>
		protected override void S(string name,string value)
		{
			if(aT.EW(name,"EncryptionKeyLength"))
				qF(xT().K(value));
			else
				if(aT.EW(name,"UsePax"))
				usePax=xT().q(value);
			else
				if(aT.EW(name,"UseUStar"))
				useUStar=xT().q(value);
			else
				if(aT.EW(name,"ForceUStar"))
				forceUStar=xT().q(value);
			else
				if(aT.EW(name,"TempPath"))
				tempPath=xT().L(value);
			else
				if(aT.EW(name,"FilenamesCharset"))
			{
			  // The charset is stored first so that writers created later receive it, and then
			  // applied at once when the current archive is one of the reader types checked.
			  filenamesCharset=xT().L(value);
			  if(archive is SBArcZip.TElZipReader)
			    (archive as SBArcZip.TElZipReader).FilenamesCharset=filenamesCharset;
			  else
			    if(archive is SBArcTar.TElTarReader)
			    (archive as SBArcTar.TElTarReader).FilenamesCharset=filenamesCharset;
			  else
			    if(archive is SBArcGZip.TElGZipReader)
			    (archive as SBArcGZip.TElGZipReader).FilenamesCharset=filenamesCharset;
			}
			else
				if(aT.EW(name,"IgnoreOlderFilesWhenUpdating"))
				ignoreOlderFiles=xT().q(value);
			else
			  base.S(name,value);
		}
		
		/// <summary>
		/// The base reset runs before this class's defaults are restored.
		/// </summary>
		protected override void xN()
		{
		    base.xN();
		    ResetState();
		}
		/// <summary>                   
		/// Initializes a class instance in memory.
		/// </summary>
		/// <remarks>
		/// Initializes an instance of the <strong>ArchiveWriter</strong> class in memory and sets up all default properties.
		/// </remarks>
		public JHJ(object ownerComponent,object context) : base(ownerComponent,context)
		{
		  // The owner is kept only if it is a JHU; any other owner leaves this field null and no
		  // events are raised.
		  if(ownerComponent is JHU)
		    owner=(JHU)ownerComponent;
		  archive=null;
		  openedStream=null;
		  entries=new Jsa();
		  // entries.L is set to false once here; nothing else in this class changes it.
		  entries.L=false;
		  signingKey=null;
		  signingCertificate=null;
		  ownEncryptionCertificates=new JJN();
		  // Both certificate properties start out pointing at the owned lists, which qq and qg
		  // later copy into or clear.
		  encryptionCertificates=ownEncryptionCertificates;
		  ownKeyCertificates=new JJN();
		  keyCertificates=ownKeyCertificates;
		  // ResetState has to run last, because it clears the lists and entries created just
		  // above.
		  ResetState();
		}
		/// <summary>
		/// Closes any open archive before releasing the signing certificate, the owned certificate
		/// lists, signingKey and entries, and calls the base class last.
		/// </summary>
		public override void xC()
		{
		  if(archive!=null)
		  	kX();
		  object disposed=signingCertificate;aT.j(ref disposed);signingCertificate=(JJP)disposed;
		  disposed=ownEncryptionCertificates;aT.j(ref disposed);ownEncryptionCertificates=(JJN)disposed;
		  disposed=ownKeyCertificates;aT.j(ref disposed);ownKeyCertificates=(JJN)disposed;
		  disposed=signingKey;aT.j(ref disposed);signingKey=(JJP)disposed;
		  disposed=entries;aT.j(ref disposed);entries=(Jsa)disposed;
		  base.xC();
		}
		/// <summary>                   
		/// Creates a new archive.
		/// </summary>
		/// <remarks>
		/// This method can be used to embark on the creation of a new archive of the specified type.
		///  
		/// To save new archive call the Save method.
		/// </remarks>
		[ae("CreateNew")]
		public void ql(int newArchiveType)
		{
		    // Only one archive can be open at a time.
		    if(archive!=null)
		      aT.Ed(1048579,"The archive is already open");
		    // CreateArchiveHandler uses the settings that are current at this moment, so
		    // compression, password and tar options must be set before this call.
		    CreateArchiveHandler(newArchiveType);
		    entries.J=true;
		    try
		    {
		      entries.Clear();
		    }
		    finally
		    {
		      entries.J=false;
		    }
		    
		    try
		    {
		      switch(archiveType)
		      {
		        case 1:
		        case 7:
		        //caZip, caZipSFX:
		        {
		          (archive as SBArcZip.TElZipWriter).CreateArchive();
		        }
		        break;
		        
		        case 4:
		        case 5:
		        case 6:
		        //caTar, caTarGzip, caTarBzip2:
		        {
		          (archive as SBArcTar.TElTarWriter).CreateArchive();
		        }
		        break;
		        
		        case 2:
		        //caGzip:
		        {
		          (archive as SBArcGZip.TElGZipWriter).CreateArchive();
		        }
		        break;
		        
		        case 3:
		        //caBzip2:
		        {
		          (archive as SBArcBZip2.TElBZip2Writer).CreateArchive();
		        }
		        break;
		      }
		      // An empty archiveFileName means Save always writes to the name it is given through
		      // Compress(fileName).
		      archiveFileName="";
		    }
		    catch(System.Exception error)
		    {
		      // archive was already assigned by CreateArchiveHandler, so kX can close it before
		      // the error is passed on through zq.Ep.
		      kX();
		      zq.Ep(error,"Failed to create the archive");
		    }
		}
		/// <summary>                   
		/// Opens an archive from a file for modifying or appending contents.
		/// </summary>
		[ae("Open")]
		public void e(int type,string fileName)
		{
		  if(archive!=null)
		    aT.Ed(1048579,"The archive is already open");
		  
		    switch(type)
		    {
		      case 2:
		      //caGzip:
		      case 3:
		      //caBzip2:
		      {
		        aT.Ed(40894473,"This type of archive is not modifying");
		      }
		      break;
		    }
		  if (aT.a(fileName))
		    aT.Ed(1048577,"The filename is not set");
		  
		  if(!System.IO.File.Exists(fileName))
		    aT.Ed(40894465,"The archive file does not exist");
		  CreateArchiveHandler(type);
		  try
		  {
		    archive.Open(fileName,false);
		    archiveFileName=fileName;
		    LoadEntries();
		  }
		  catch (System.Exception error)
		  {
		    kX();
		    zq.Ep(error,"Failed to open the archive");
		  }
		}
		[ae("OpenStream")]
		public void X(int type,System.IO.Stream stream)
		{
		  if(archive!=null)
		    aT.Ed(1048579,"The archive is already open");
		  
		    switch(type)
		    {
		      case 2:
		      //caGzip:
		      case 3:
		      //caBzip2:
		      {
		        aT.Ed(40894473,"This type of archive is not modifying");
		      }
		      break;
		    }
		  if (stream==null)
		    aT.Ed(1048577,"No input stream provided");
		  CreateArchiveHandler(type);
		  try
		  {
		    archive.Open(stream);
		    archiveFileName="";
		    LoadEntries();
		  }
		  catch (System.Exception error)
		  {
		    kX();
		    zq.Ep(error,"Failed to open the archive");
		  }
		}
		[ae("OpenBytes")]
		public void h(int type,byte[] data)
		{
		  if(archive!=null)
		    aT.Ed(1048579,"The archive is already open");
		  
		  switch(type)
		    {
		      case 2:
		      //caGzip:
		      case 3:
		      //caBzip2:
		      {
		        aT.Ed(40894473,"This type of archive is not modifying");
		      }
		      break;
		    }
		  int length;
		  if (data!=null)
		  	length=data.Length;
		  else
		  {
		  	length=0;
		  }
		  if(length==0)
		    aT.Ed(1048577,"No input stream provided");
		  CreateArchiveHandler(type);
		  openedStream=zq.a(data);
		  try
		  {
		    archive.Open(openedStream);
		    archiveFileName="";
		    LoadEntries();
		  }
		  catch (System.Exception error)
		  {
		    kX();
		    zq.Ep(error,"Failed to open the archive");
		  }
		}
		/// <summary>                   
		/// Adds a physical file to the archive.
		/// </summary>
		[ae("AddFile")]
		public int P(string path,string sourceFile)
		{
		  if(archive==null)
		    aT.Ed(1048579,"The archive is not opened");
		  
		  if(!System.IO.File.Exists(sourceFile))
		    aT.Ed(40894465,"The source file does not exist");
		  
		  switch(archiveType)
		  {
		    case 2:
		    //caGzip:
		    case 3:
		    //caBzip2:
		    {
		    if (entries.get_Count()>0)
		      aT.Ed(40894474,"This type of archive can contain only one file");
		    }
		    break;
		    
		    default:
		    {
		      // Do nothing - any archive can contain any number of file
		    }
		    break;
		  }
		  switch(archiveType)
		  {
		    case 2:
		    //caGzip:
		    case 3:
		    //caBzip2:
		    {
		      // Do nothing - single-file archives have no folder entries
		    }
		    break;
		    
		    default:
		    {
		      AddFolderEntries(SBStrUtils.__Global.ZipPathCutLastComponent(path));
		    }
		    break;
		  }
		  Jsz entry=new Jsz();
		  try
		  {
		    entry.fln=SBStrUtils.__Global.ZipPathNormalizeSlashes(path);
		    entry.o(sourceFile);
		    entry.k=0;
		    entry.w_=0;
		    entry.flx=true;
		  }
		  catch (System.Exception)
		  {
		    // The new entry is passed to aT.j only when setting it up fails; otherwise it goes to
		    // entries.h.
		    object disposed=entry;aT.j(ref disposed);entry=(Jsz)disposed;
		    throw;
		  }
		  return entries.h(entry);
		}
		/// <summary>                   
		/// Adds a virtual file to the archive.
		/// </summary>
		[ae("AddVirtual")]
		public int qU(string path)
		{
		  if(archive==null)
		    aT.Ed(1048579,"The archive is not opened");
		  
		  if(aT.a(path))
		    aT.Ed(1048578,"The source filename is empty");
		  
		  switch(archiveType)
		  {
		    case 2:
		    //caGzip:
		    case 3:
		    //caBzip2:
		    {
		    if (entries.get_Count()>0)
		      aT.Ed(40894474,"This type of archive can contain only one file");
		    }
		    break;
		    
		    default:
		    {
		      // Do nothing - any archive can contain any number of file
		    }
		    break;
		  }
		  
		  switch(archiveType)
		  {
		    case 2:
		    //caGzip:
		    case 3:
		    //caBzip2:
		    {
		      // Do nothing - single-file archives have no folder entries
		    }
		    break;
		    
		    default:
		    {
		      AddFolderEntries(SBStrUtils.__Global.ZipPathCutLastComponent(path));
		    }
		    break;
		  }
		  Jsz entry=new Jsz();
		  try
		  {
		    entry.fln=SBStrUtils.__Global.ZipPathNormalizeSlashes(path);
		    entry.k=1;
		    entry.w_=0;
		    entry.flx=true;
		  }
		  catch (System.Exception)
		  {
		    object disposed=entry;aT.j(ref disposed);entry=(Jsz)disposed;
		    throw;
		  }
		  return entries.h(entry);
		}
		/// <summary>                   
		/// Adds files to the archive from a directory on disk, given a wildcard expression to match files.
		/// </summary>
		[ae("AddFiles")]
		public void Q(string path,string sourceMask,bool recursive)
		{
		  string sourceDir=null;
		  string mask;
		  SBCustomFSAdapter.TElVFSEntryInformationList found=default(SBCustomFSAdapter.TElVFSEntryInformationList);
		  
		  if(archive==null)
		    aT.Ed(1048579,"The archive is not opened");
		  
		      switch(archiveType)
		      {
		        case 2:
		        //caGzip:
		        case 3:
		        //caBzip2:
		        {
		        if (entries.get_Count()>0)
		          aT.Ed(40894474,"This type of archive can contain only one file");
		        }
		        break;
		        
		        default:
		        break;
		      }
		  
		  string basePath=SBStrUtils.__Global.ZipTrimLeadingSlash(path);
		  SBDiskFSAdapter.TElDiskFileSystemAdapter adapter=new SBDiskFSAdapter.TElDiskFileSystemAdapter();
		  try
		  {
		    if(SBStrUtils.__Global.StringIndexOf(sourceMask,'*')>=0||SBStrUtils.__Global.StringIndexOf(sourceMask,'?')>=0)
		    {
		      // search inside directory with mask
		      int separator=SBStrUtils.__Global.StringLastIndexOf(sourceMask,zq.f());
		      if(separator>=0)
		      {
		        sourceDir=SBStrUtils.__Global.StringSubstring(sourceMask,0,separator+1);
		        mask=SBStrUtils.__Global.StringSubstring(sourceMask,separator+1);
		      }
		      else
		      {
		        sourceDir="";
		        mask=sourceMask;
		      }
		    }
		    else
		    {
		      switch(archiveType)
		      {
		        case 2:
		        //caGzip:
		        case 3:
		        //caBzip2:
		        break;
		        
		        default:
		        // For multi-file types, naming an existing directory adds a folder entry for it
		        // and moves basePath under that folder's last component, so the directory's
		        // contents keep their own folder in the archive.
		        if(adapter.DirectoryExists(sourceMask))
		        {
		          Jsz folder=new Jsz();
		          try
		          {
		            basePath=SBStrUtils.__Global.ZipPathConcatenate(SBStrUtils.__Global.ZipTrimLeadingSlash(path),SBStrUtils.__Global.PathLastComponent(sourceMask));
		            folder.fln=basePath;
		            folder.o(sourceDir);
		            folder.k=0;
		            folder.w_=0;
		            folder.flq=true;
		            folder.flx=true;
		            entries.Add(folder);
		          }
		          finally
		          {
		            object disposed=folder;aT.j(ref disposed);folder=(Jsz)disposed;
		          }
		        }
		        break;
		      }
		      
		      sourceDir=sourceMask;
		      mask="*";
		    }
		    int result=adapter.EnumDirectoryEntries(sourceDir,mask,recursive,out found);
		    if(result!=0)
		      aT.Ed(result,"Failed to enumerate directory");
		    
		    // For gzip and bzip2, only files are taken and the method returns after the first one.
		    bool singleFile=archiveType==2 || archiveType==3;
		    int count=found.Count;
		    for(int index=0;index<count;index++)
		    {
		      // FileType 1 counts as a file and 2 as a directory; any other type is skipped.
		      // Directories are added only in recursive mode.
		      bool isDirectory=(int)found[index].FileType==2;
		      if((int)found[index].FileType==1
		       || isDirectory && !singleFile)
		      {
		        // without recursion directories are not taken into account
		        if(recursive || !isDirectory)
		        {
		          // With a specific pattern such as *.txt, the folders holding the matches are not
		          // enumerated themselves, so their entries are created from each match's path.
		          if(!(mask=="*" || mask=="*.*") && !singleFile)
		          {
		            // with a mask given, create the folder entries explicitly
		            AddFolderEntries(SBStrUtils.__Global.ZipPathConcatenate(basePath,SBStrUtils.__Global.PathCutLastComponent(found[index].FullName)));
		          }
		          Jsz entry=new Jsz();
		          try
		          {
		            entry.fln=SBStrUtils.__Global.ZipPathConcatenate(basePath,found[index].FullName);
		            entry.o(SBStrUtils.__Global.PathConcatenate(sourceDir,found[index].FullName));
		            entry.k=0;
		            entry.w_=0;
		            entry.flx=true;
		            if(isDirectory)
		              entry.flq=true;
		            entries.Add(entry);
		            // The early return for single-file types still runs this finally block and the
		            // outer one that releases the enumeration list and the adapter.
		            if(singleFile)
		              return;
		          }
		          finally
		          {
		            object disposed=entry;aT.j(ref disposed);entry=(Jsz)disposed;
		          }
		        }
		      }
		    }
		  }
		  finally
		  {
		    object disposed=found;aT.j(ref disposed);found=(SBCustomFSAdapter.TElVFSEntryInformationList)disposed;
		    disposed=adapter;aT.j(ref disposed);adapter=(SBDiskFSAdapter.TElDiskFileSystemAdapter)disposed;
		  }
		}
		/// <summary>                   
		/// Allows adding empty directories to the archive.
		/// </summary>
		[ae("AddEmptyDir")]
		public int qT(string path)
		{
		  if(archive==null)
		    aT.Ed(1048579,"The archive is not opened");
		  
		  if(aT.a(path))
		    aT.Ed(1048578,"The source folder name is empty");
		  
		  switch(archiveType)
		  {
		    case 2:
		    //caGzip:
		    case 3:
		    //caBzip2:
		    {
		      aT.Ed(40894480,"This type of archive cannot contain folders");
		    }
		    break;
		  }
		  switch(archiveType)
		  {
		    case 2:
		    //caGzip:
		    case 3:
		    //caBzip2:
		    {
		      // Do nothing - single-file archives have no folder entries
		    }
		    break;
		    
		    default:
		    {
		      AddFolderEntries(SBStrUtils.__Global.ZipPathCutLastComponent(path));
		    }
		    break;
		  }
		  Jsz folder=new Jsz();
		  try
		  {
		    folder.fln=SBStrUtils.__Global.ZipPathNormalizeSlashes(path);
		    folder.k=0;
		    folder.w_=0;
		    folder.flq=true;
		    folder.flx=true;
		  }
		  catch (System.Exception)
		  {
		    object disposed=folder;aT.j(ref disposed);folder=(Jsz)disposed;
		    throw;
		  }
		  return entries.h(folder);
		}
		/// <summary>                   
		/// Allows updating the individual physical files in the original archive, and mark them to be updated when the archive is rebuilt.
		/// </summary>
		[ae("UpdateFile")]
		public void M(string path,string sourceFile)
		{
		  if(archive==null)
		    aT.Ed(1048579,"The archive is not opened");
		  
		  if(!System.IO.File.Exists(sourceFile))
		    aT.Ed(40894465,"The source file does not exist");
		  
		  switch(archiveType)
		  {
		    case 2:
		    //caGzip:
		    case 3:
		    //caBzip2:
		    {
		      aT.Ed(40894473,"This type of archive is not modifying");
		    }
		    break;
		  }
		  Jsz entry=FindEntry(SBStrUtils.__Global.ZipPathNormalizeSlashes(path));
		  if(entry!=null)
		  {
		    if(!entry.N)
		      aT.Ed(40894476,"Cannot update new file in archive");
		    entry.o(sourceFile);
		    entry.k=0;
		    entry.w_=2;
		  }
		  else
		    aT.Ed(40894475,"The specified file was not found in archive");
		}
		/// <summary>                   
		/// Allows updating the individual "virtual" files in the original archive, and marking them to be updated when the archive is rebuilt.
		/// </summary>
		[ae("UpdateVirtual")]
		public void qe(string path)
		{
		  if(archive==null)
		    aT.Ed(1048579,"The archive is not opened");
		  
		  switch(archiveType)
		  {
		    case 2:
		    //caGzip:
		    case 3:
		    //caBzip2:
		    {
		      aT.Ed(40894473,"This type of archive is not modifying");
		    }
		    break;
		  }
		  Jsz entry=FindEntry(SBStrUtils.__Global.ZipPathNormalizeSlashes(path));
		  if(entry!=null)
		  {
		    if(!entry.N)
		      aT.Ed(40894476,"Cannot update new file in archive");
		    entry.k=1;
		    entry.w_=2;
		  }
		  else
		    aT.Ed(40894475,"The specified file was not found in archive");
		}
		/// <summary>                   
		/// Updates the archive entries from files on disk, optionally adds new files and marks the entries missing on disk to be removed when the archive is rebuilt.
		/// </summary>
		[ae("UpdateFiles")]
		public void N(string path,string sourceMask,bool addNewFiles,bool removeMissingFiles,bool recursive)
		{
		  string sourceDir,mask;
		  SBCustomFSAdapter.TElVFSEntryInformationList found=default(SBCustomFSAdapter.TElVFSEntryInformationList);
		  
		  if(archive==null)
		    aT.Ed(1048579,"The archive is not opened");
		  
		  switch(archiveType)
		  {
		    case 2:
		    //caGzip:
		    case 3:
		    //caBzip2:
		    {
		      aT.Ed(40894473,"This type of archive is not modifying");
		    }
		    break;
		  }
		  // update or add all files found on disk
		  string basePath=SBStrUtils.__Global.ZipTrimLeadingSlash(path);
		  SBDiskFSAdapter.TElDiskFileSystemAdapter adapter=new SBDiskFSAdapter.TElDiskFileSystemAdapter();
		  try
		  {
		    if(SBStrUtils.__Global.StringIndexOf(sourceMask,'*')>=0||SBStrUtils.__Global.StringIndexOf(sourceMask,'?')>=0)
		    {
		      // search inside directory with mask
		      int separator=SBStrUtils.__Global.StringLastIndexOf(sourceMask,zq.f());
		      if(separator>=0)
		      {
		        sourceDir=SBStrUtils.__Global.StringSubstring(sourceMask,0,separator+1);
		        mask=SBStrUtils.__Global.StringSubstring(sourceMask,separator+1);
		      }
		      else
		      {
		        sourceDir="";
		        mask=sourceMask;
		      }
		    }
		    else
		    {
		      switch(archiveType)
		      {
		        case 2:
		        //caGzip:
		        case 3:
		        //caBzip2:
		        break;
		        
		        default:
		        if(adapter.DirectoryExists(sourceMask))
		          basePath=SBStrUtils.__Global.ZipPathConcatenate(SBStrUtils.__Global.ZipTrimLeadingSlash(path),SBStrUtils.__Global.PathLastComponent(sourceMask));
		        break;
		      }
		      
		      sourceDir=sourceMask;
		      mask="*";
		    }
		    int result=adapter.EnumDirectoryEntries(sourceDir,mask,recursive,out found);
		    if(result!=0)
		      aT.Ed(result,"Failed to enumerate directory");
		    
		    int count=found.Count;
		    for(int index=0;index<count;index++)
		    {
		      bool isDirectory=(int)found[index].FileType==2;
		      if((int)found[index].FileType==1
		       || isDirectory)
		      {
		        // without recursion directories are not taken into account
		        if(recursive || !isDirectory)
		        {
		          Jsz entry=FindEntry(SBStrUtils.__Global.ZipPathConcatenate(basePath,found[index].FullName));
		          if(entry!=null)
		          {
		            // Entries added since the archive was opened are left alone; only original
		            // ones take the disk file as their new source.
		            if(entry.N)
		            {
		              entry.o(SBStrUtils.__Global.PathConcatenate(sourceDir,found[index].FullName));
		              entry.k=0;
		              entry.w_=2;
		              entry.flu=found[index].DateModified;
		            }
		          }
		          else
		            if(addNewFiles)
		          {
		            if(!(mask=="*" || mask=="*.*"))
		            {
		              // with a mask given, create the folder entries explicitly
		              AddFolderEntries(SBStrUtils.__Global.ZipPathConcatenate(basePath,SBStrUtils.__Global.PathCutLastComponent(found[index].FullName)));
		            }
		            entry=new Jsz();
		            try
		            {
		              entry.fln=SBStrUtils.__Global.ZipPathConcatenate(basePath,found[index].FullName);
		              entry.o(SBStrUtils.__Global.PathConcatenate(sourceDir,found[index].FullName));
		              entry.k=0;
		              entry.w_=0;
		              entry.flx=true;
		              entries.Add(entry);
		            }
		            finally
		            {
		              object disposed=entry;aT.j(ref disposed);entry=(Jsz)disposed;
		            }
		          }
		        }
		      }
		    }
		  }
		  finally
		  {
		    object disposed=found;aT.j(ref disposed);found=(SBCustomFSAdapter.TElVFSEntryInformationList)disposed;
		    disposed=adapter;aT.j(ref disposed);adapter=(SBDiskFSAdapter.TElDiskFileSystemAdapter)disposed;
		  }
		  // Search for files to be removed
		  if(removeMissingFiles)
		  {
		    entries.J=true;
		    try
		    {
		      int count=entries.get_Count();
		      for(int index=0;index<count;index++)
		      {
		        Jsz entry=entries.ku(index);
		        // only original entries that were not updated from disk
		        if(entry.w_==1)
		        {
		          if(entry.Jb())
		          {
		            // Directories are removed when they are basePath itself (non-recursive) or lie
		            // under basePath followed by a separator (recursive). The mask is not applied
		            // to directories.
		            if(!recursive && SBStrUtils.__Global.StringEquals(entry.JS(),basePath,true)
		             || recursive && SBStrUtils.__Global.StringStartsWith(entry.JS(),SBStrUtils.__Global.ZipPathNormalizeSlashes(basePath+"\\"),true))
		              entry.w_=3;
		          }
		          else
		          {
		            string folder=SBStrUtils.__Global.ZipPathCutLastComponent(entry.JS());
		            // Non-recursive mode removes files whose parent equals basePath, and recursive
		            // mode removes files under basePath; in both modes the names must also match
		            // the mask.
		            if((!recursive && SBStrUtils.__Global.StringEquals(folder,basePath,false)
		             || recursive && SBStrUtils.__Global.StringStartsWith(folder,SBStrUtils.__Global.ZipPathNormalizeSlashes(basePath+"\\"),false))
		             && SBStrUtils.__Global.ZipPathMatchesMask(SBStrUtils.__Global.ZipPathLastComponent(entry.JS()),mask,false))
		              entry.w_=3;
		          }
		        }
		      }
		    }
		    finally
		    {
		      entries.J=false;
		    }
		  }
		}
		/// <summary>                   
		/// Marks the file to be deleted when the archive is rebuilt.
		/// </summary>
		[ae("Remove")]
		public void qC(string mask)
		{
		    if(archive==null)
		      aT.Ed(1048579,"The archive is not opened");
		    
		    if (aT.a(mask))
		      aT.Ed(1048578,"The source filename is empty");
		    
		    int index=0;
		    while(true)
		    {
		      if(!(index<entries.get_Count()))
		        break;
		      if(SBStrUtils.__Global.PathMatchesMask(entries.ku(index).JS(),mask,false))
		      {
		      if (entries.ku(index).JO())
		        entries.RemoveAt(index);
		      else
		      {
		        entries.ku(index).w_=3;
		        index++;
		      }
		      }
		      else
		        index++;
		    }
		}
		[ae("Save")]
		public void qj(string fileName)
		{
		  if(signingCertificate!=null)
		    throw new aY("Archive signing not yet implemented");
		  
		  if (aT.a(fileName))
		    aT.Ed(1048577,"The filename is not set");
		  
		  switch(archiveType)
		  {
		    case 1:
		    //caZip:
		    case 7:
		    //caZipSFX:
		    break;
		    
		    default:
		    {
		      // other archive types cannot be encrypted
		      switch(encryptionType)
		      {
		        case 0:
		        case 1:
		        break;
		        
		        default:
		        aT.Ed(1048577,"Unsupported encryption type");
		        break;
		      }
		    }
		    break;
		  }
		  ApplyEncryptionSettings();
		  WriteEntries(fileName,null);
		  if(SBStrUtils.__Global.StringEquals(fileName,archiveFileName,true))
		  {
		    switch(archiveType)
		    {
		      case 1:
		      //caZip:
		      case 7:
		      //caZipSFX:
		      {
		        (archive as SBArcZip.TElZipWriter).Compress();
		      }
		      break;
		      
		      case 4:
		      case 5:
		      case 6:
		      //caTar, caTarGzip, caTarBzip2:
		      {
		        (archive as SBArcTar.TElTarWriter).Compress();
		      }
		      break;
		      
		      default:
		      {
		        // Do nothing - caGzip and caBzip2 are compressed while writing the entries
		      }
		      break;
		    }
		  }
		  else
		  {
		    switch(archiveType)
		    {
		      case 1:
		      //caZip:
		      case 7:
		      //caZipSFX:
		      {
		        (archive as SBArcZip.TElZipWriter).Compress(fileName);
		      }
		      break;
		      
		      case 4:
		      case 5:
		      case 6:
		      //caTar, caTarGzip, caTarBzip2:
		      {
		        (archive as SBArcTar.TElTarWriter).Compress(fileName);
		      }
		      break;
		    }
		  }
		  LoadEntries();
		}
		[ae("SaveStream")]
		public void qb(System.IO.Stream stream)
		{
		  if(signingCertificate!=null)
		    throw new aY("Archive signing not yet implemented");
		  
		  switch(archiveType)
		  {
		    case 1:
		    //caZip:
		    case 7:
		    //caZipSFX:
		    break;
		    
		    default:
		    {
		      // other archive types cannot be encrypted
		      switch(encryptionType)
		      {
		        case 0:
		        case 1:
		        break;
		        
		        default:
		        aT.Ed(1048577,"Unsupported encryption type");
		        break;
		      }
		    }
		    break;
		  }
		  ApplyEncryptionSettings();
		  WriteEntries("",stream);
		  switch(archiveType)
		  {
		    case 1:
		    //caZip:
		    case 7:
		    //caZipSFX:
		    {
		      (archive as SBArcZip.TElZipWriter).Compress(stream);
		    }
		    break;
		    
		    case 4:
		    case 5:
		    case 6:
		    //caTar, caTarGzip, caTarBzip2:
		    {
		      (archive as SBArcTar.TElTarWriter).Compress(stream);
		    }
		    break;
		  }
		  LoadEntries();
		}
		[ae("SaveBytes")]
		public byte[] kL()
		{
			System.IO.MemoryStream stream=new System.IO.MemoryStream();
			try
			{
				qb(stream);
				return zq.M(stream);
			}
			finally
			{
				object disposed=stream;aT.j(ref disposed);stream=(System.IO.MemoryStream)disposed;
			}
		}
		/// <summary>                   
		/// Closes the current archive freeing memory and other allocated resources.
		/// </summary>
		[ae("Close")]
		public void kX()
		{
		    object disposed;
		    entries.J=true;
		    try
		    {
		      entries.Clear();
		    }
		    finally
		    {
		      entries.J=false;
		    }
		    if(openedStream!=null)
		    {
		      disposed=openedStream;aT.j(ref disposed);openedStream=(System.IO.Stream)disposed;
		      openedStream=null;
		    }
		    
		    // archive handler must be closed before our input stream
		    archive.Close();
		    disposed=archive;aT.j(ref disposed);archive=(SBArcBase.TElBaseArchive)disposed;
		    archive=null;
		}
		/// <summary>
		/// Descriptor for this class. xH reports the type and p constructs an instance for an owner
		/// and context. The single Instance is what xT returns, and EQ and S use it to format and
		/// parse configuration values.
		/// </summary>
		public class He : za.se
		{
			internal static readonly JHJ.He Instance=new JHJ.He();
			public He()
			{
			}
			
			public override System.Type xH() { return typeof(JHJ); }

			public override object p(object ownerComponent,object context) { return new JHJ(ownerComponent,context); }

			public override void xd()
			 { base.xd();
			}
			
			public override void xS()
			 { base.xS();
			}
		}
		public override aN.sd xT() {
			return JHJ.He.Instance;
		}
	}

}
