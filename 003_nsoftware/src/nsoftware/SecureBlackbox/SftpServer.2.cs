/*
 * Event argument types for file read and write requests, as handlers receive them. Connection,
 * handle and offset (plus size for reads) can only be read publicly and are filled through
 * internal fields by code in the same assembly, while OperationStatus is the one value a handler
 * can write back.
 */
namespace nsoftware.SecureBlackbox {
using System;
public class SftpserverReadFileEventArgs:EventArgs 
{
	internal string Charset = null;

	internal long _ConnectionID = 0; public long ConnectionID {get{return _ConnectionID;}}
	internal string _Handle = null; public string Handle {get{return _Handle;}}
	internal long _Offset = 0; public long Offset {get{return _Offset;}}
	internal int _Size = 0; public int Size {get{return _Size;}}

	/// <summary>
	/// Stays 0 unless a handler assigns a value.
	/// </summary>
	public int OperationStatus{ get{return _OperationStatus; } set {_OperationStatus=value;}}
	//propstorage
	internal int _OperationStatus = 0;
	public SftpserverReadFileEventArgs() : base() {}

}
public class SftpserverWriteFileEventArgs:EventArgs 
{
	internal string Charset = null;

	internal long _ConnectionID = 0; public long ConnectionID {get{return _ConnectionID;}}
	internal string _Handle = null; public string Handle {get{return _Handle;}}
	internal long _Offset = 0; public long Offset {get{return _Offset;}}

	public int OperationStatus{ get{return _OperationStatus; } set {_OperationStatus=value;}}
	//propstorage
	internal int _OperationStatus = 0;
	public SftpserverWriteFileEventArgs() : base() {}

}
}
