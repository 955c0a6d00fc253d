/*
 * Declares data holders for WebDAV. WebDAVFileOperationInfo has no members beyond its constructor
 * and carries only its DB attribute. WebDAVListEntryInfo keeps thirteen values that describe one
 * file or folder entry: several paths, a name, a folder flag, dates, content type, size, local and
 * remote presence, and an ETag. Dates are kept as strings with no parsing, and each getter and
 * setter reads or writes its field directly with no checks.
 */
namespace sbx200N {
[DB("WebDAVFileOperation")]
public class WebDAVFileOperationInfo
{
    public WebDAVFileOperationInfo() { }
}

[ff("WebDAVListEntry", 2050, "")]
public class WebDAVListEntryInfo: Dy
{
    string serverPath;
    string localPath;
    string relativePath;
    string name;
    string alternatePath;
    bool isFolder;
    string creationDate;
    string contentType;
    string lastModified;
    /// <summary>
    /// Held as long, so sizes beyond int's range of about 2.1 billion fit.
    /// </summary>
    long fileSize;
    bool localFileExists;
    bool remoteFileExists;
    string etag;
    
    public string GetServerPath() => serverPath;
    public string GetLocalPath() => localPath;
    public string GetRelativePath() => relativePath;
    public string GetName() => name;
    public string GetAlternatePath() => alternatePath;
    public bool GetIsFolder() => isFolder;
    public string GetCreationDate() => creationDate;
    public string GetContentType() => contentType;
    public string GetLastModified() => lastModified;
    public long GetFileSize() => fileSize;
    public bool GetLocalFileExists() => localFileExists;
    public bool GetRemoteFileExists() => remoteFileExists;
    public string GetETag() => etag;
    
    public void SetServerPath(string value) { serverPath = value; }
    public void SetLocalPath(string value) { localPath = value; }
    public void SetRelativePath(string value) { relativePath = value; }
    public void SetName(string value) { name = value; }
    public void SetAlternatePath(string value) { alternatePath = value; }
    public void SetIsFolder(bool value) { isFolder = value; }
    public void SetCreationDate(string value) { creationDate = value; }
    public void SetContentType(string value) { contentType = value; }
    public void SetLastModified(string value) { lastModified = value; }
    public void SetFileSize(long value) { fileSize = value; }
    public void SetLocalFileExists(bool value) { localFileExists = value; }
    public void SetRemoteFileExists(bool value) { remoteFileExists = value; }
    public void SetETag(string value) { etag = value; }
    
    /// <summary>
    /// Only the string fields are set here; isFolder, fileSize, localFileExists and
    /// remoteFileExists keep the C# defaults of false, 0, false and false.
    /// </summary>
    public WebDAVListEntryInfo()
    {
        serverPath = "";
        localPath = "";
        relativePath = "";
        name = "";
        alternatePath = "";
        creationDate = "";
        contentType = "";
        lastModified = "";
        etag = "";
    }
    
    /// <summary>
    /// Copies every argument as given, so null strings can be stored here, although the default
    /// constructor gives each string field a non-null value.
    /// </summary>
    public WebDAVListEntryInfo(string server_path, string local_path,
        string relative_path, string name, string alternate_path,
        bool is_folder, string creation_date, string content_type,
        string last_modified, long file_size, bool local_file_exists,
        bool remote_file_exists, string etag)
    {
        serverPath = server_path;
        localPath = local_path;
        relativePath = relative_path;
        this.name = name;
        alternatePath = alternate_path;
        isFolder = is_folder;
        creationDate = creation_date;
        contentType = content_type;
        lastModified = last_modified;
        fileSize = file_size;
        localFileExists = local_file_exists;
        remoteFileExists = remote_file_exists;
        this.etag = etag;
    }
    
    public override void oh() => base.oh();
}
}
