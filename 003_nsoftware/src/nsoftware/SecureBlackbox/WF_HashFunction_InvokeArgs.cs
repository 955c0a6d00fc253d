using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox
{

/// <summary> This class represents the event arg for the SupercoreIntercept event. </summary>
public class HashFunctionSupercoreInterceptEventArgs : EventArgs
{
	/// <summary>
	/// These fields are filled in by HashFunction before the handler runs, and the handler can only
	/// read them.
	/// </summary>
	internal string _charset;
	internal int _opId;
	internal string _id;
	internal object _obj;

	/// The operation Id. 
public int OpId
{
	get { return _opId; }
}

	/// The long object Id. 
public string Id
{
	get { return _id; }
}

	/// The object being passed. 
public Object Obj
{
	get { return _obj; }
}

	/// Character set for string parameters, only for the properties that have a string value. 
public string Charset
{
	// This is the one settable member, so a handler can change the character set used for string
	// parameters.
	set { _charset = value; }
	get { return _charset; }
}

public HashFunctionSupercoreInterceptEventArgs() {}
}
/// <summary> This class represents the event arg for the Error event. </summary>
public class HashFunctionErrorEventArgs : EventArgs
{
	internal string Charset;
	internal int _ErrorCode;
	internal string _Description;

	/// An error code. 
public int ErrorCode
{
	get { return _ErrorCode; }
}

	/// A description of the error. 
public string Description
{
	get { return _Description; }
}

public HashFunctionErrorEventArgs() {}
}
public class HashFunctionNotificationEventArgs : EventArgs
{
	internal string Charset;
	internal string _EventID;
	internal string _EventParam;

public string EventID
{
	get { return _EventID; }
}

public string EventParam
{
	get { return _EventParam; }
}

public HashFunctionNotificationEventArgs() {}
}
/// <summary>
/// On success ErrorCode stays 0 and Description stays null, because only a failed operation fills
/// them in.
/// </summary>
public class HashFunctionAsyncCompletedEventArgs : EventArgs
{
	internal int _ErrorCode;
	internal string _Description;

public int ErrorCode
{
	get { return _ErrorCode; }
}

public string Description
{
	get { return _Description; }
}

public HashFunctionAsyncCompletedEventArgs() {}
}
}
