/*
 * Holds one FTP directory listing entry as a settings item: file name, directory path, size, a
 * file-type code, modification time as text, a format code and permission text. Each value is a
 * public field with a Get/Set method pair, and the public properties read and write through those
 * methods. The full constructor turns the type and format arguments into fixed codes and turns the
 * timestamp into text. CopyFrom copies the seven fields from another entry.
 */
using System;

using System.IO;

namespace CadesSigning {
[ElementInfoAttribute("FTPListEntry", 1026, "")]
public class FtpListEntry:SettingsItem{

public string FileName;
public string DirectoryPath;
public long FileSize;
public int FileTypeCode;
public string ModifiedText;
public int FormatCode;
public string PermissionText;
public string GetModifiedText(){
string result = 
this.ModifiedText;
return result;
}


public void SetModifiedText(string value){
this.ModifiedText = value;
}


public int GetFileTypeCode(){
int result = 
this.FileTypeCode;
return result;
}


public void SetFileTypeCode([ElementNameAttribute("FtpFileType")]int value){
this.FileTypeCode = value;
}


public string GetFileName(){
string result = 
this.FileName;
return result;
}


public void SetFileName(string value){
this.FileName = value;
}


public string GetDirectoryPath(){
string result = 
this.DirectoryPath;
return result;
}


public void SetDirectoryPath(string value){
this.DirectoryPath = value;
}


public long GetFileSize(){
long result = 
this.FileSize;
return result;
}


public void SetFileSize(long value){
this.FileSize = value;
}


public int GetFormatCode(){
int result = 
this.FormatCode;
return result;
}


public void SetFormatCode([ElementNameAttribute("FtpFileFormat")]int value){
this.FormatCode = value;
}


public string GetPermissionText(){
string result = 
this.PermissionText;
return result;
}


public void SetPermissionText(string value){
this.PermissionText = value;
}

//Multiple constructor methods

public FtpListEntry(){
// String fields start empty instead of null, while FileSize and both codes keep the default of 0.
FileName = "";
DirectoryPath = "";
ModifiedText = "";
PermissionText = "";
}

/// <summary>
/// Chains to the parameterless constructor first, then overwrites every field with the given
/// values.
/// </summary>
public FtpListEntry(	string fileName
	,
	string directoryPath
	,
	long fileSize
	,
	short fileType
	,
	System.DateTime modified
	,
	short fileFormat
	,
	string permissions):this(){
FileName = 
fileName;
DirectoryPath = 
directoryPath;
FileSize = 
fileSize;
short code = 
fileType;
// Type values 1 to 6 are kept as they are, and any other value becomes 0; for example, 9 or -1
// gives FileTypeCode 0.
switch(code){
case 1:
FileTypeCode = 
1;
break;
case 2:
FileTypeCode = 
2;
break;
case 3:
FileTypeCode = 
3;
break;
case 4:
FileTypeCode = 
4;
break;
case 5:
FileTypeCode = 
5;
break;
case 6:
FileTypeCode = 
6;
break;
default:
FileTypeCode = 
0;
break;
}
// The DateTime is kept only as the text that ErrorUtils.FormatDateTime returns, so Modified gives
// back a string.
ModifiedText = 
ErrorUtils.FormatDateTime(
modified);
code = 
fileFormat;
// Format values 1 to 3 are kept, and any other value becomes 0; for example, 4 gives FormatCode 0.
switch(code){
case 1:
FormatCode = 
1;
break;
case 2:
FormatCode = 
2;
break;
case 3:
FormatCode = 
3;
break;
default:
FormatCode = 
0;
break;
}
PermissionText = 
permissions;
}
///<summary>
///cleans memory
///</summary>
public override void Reset(){
// Only the base reset runs here, and this override does not clear any field declared in this
// class.
base.Reset();
}
///<summary>
///assigns another FtpListEntry object to this one
///</summary>
public override void CopyFrom(SettingsItem source){
// Any source that is not an FtpListEntry is passed to ErrorUtils.RaiseInvalidType before any field
// is copied.
if (!(source is FtpListEntry)) {
ErrorUtils.RaiseInvalidType();
}
// Assigns the fields directly instead of through the Set methods.
FileName = ((source as FtpListEntry).FileName);
DirectoryPath = ((source as FtpListEntry).DirectoryPath);
FileSize = ((source as FtpListEntry).FileSize);
FileTypeCode = ((source as FtpListEntry).FileTypeCode);
ModifiedText = ((source as FtpListEntry).ModifiedText);
FormatCode = ((source as FtpListEntry).FormatCode);
PermissionText = ((source as FtpListEntry).PermissionText);
}



/// <summary>
/// The properties route through the Get/Set methods, so any change to those methods changes the
/// properties too.
/// </summary>
public string Name {
get {
FtpListEntry entry = this;
return entry.GetFileName();
}
set{
FtpListEntry entry = this;
entry.SetFileName(value);
}
}


public string Path {
get {
FtpListEntry entry = this;
return entry.GetDirectoryPath();
}
set{
FtpListEntry entry = this;
entry.SetDirectoryPath(value);
}
}


public long Size {
get {
FtpListEntry entry = this;
return entry.GetFileSize();
}
set{
FtpListEntry entry = this;
entry.SetFileSize(value);
}
}



/// <summary>
/// Unlike the constructor, this setter stores any int without mapping it into 0 to 6.
/// </summary>
[ElementNameAttribute("FtpFileType")]
public int FileType {
get {
FtpListEntry entry = this;
return entry.GetFileTypeCode();
}
set{
FtpListEntry entry = this;
entry.SetFileTypeCode(value);
}
}


public string Modified {
get {
FtpListEntry entry = this;
return entry.GetModifiedText();
}
set{
FtpListEntry entry = this;
entry.SetModifiedText(value);
}
}



/// <summary>
/// The setter does not limit the value to 0 to 3 the way the constructor does.
/// </summary>
[ElementNameAttribute("FtpFileFormat")]
public int Format {
get {
FtpListEntry entry = this;
return entry.GetFormatCode();
}
set{
FtpListEntry entry = this;
entry.SetFormatCode(value);
}
}


public string Permissions {
get {
FtpListEntry entry = this;
return entry.GetPermissionText();
}
set{
FtpListEntry entry = this;
entry.SetPermissionText(value);
}
}

}

}
