/*
 * Event data that describes an object by id, type and state and lets a handler set a Remove flag.
 */
using System;

namespace nsoftware.SecureBlackbox {
 public class KmipserverDestroyActionEventArgs : EventArgs {
  internal string Charset = null;
  internal long _ConnectionId = 0;  
  internal string _UniqueIdentifier = null;  
  internal int _ObjectType = 0;  
  internal int _ObjectState = 0;  
  internal bool _Remove = false;  

	public long ConnectionId {
	  get {
		return _ConnectionId;
	  }
	} 

	public string UniqueIdentifier {
	  get {
		return _UniqueIdentifier;
	  }
	} 

	public int ObjectType {
	  get {
		return _ObjectType;
	  }
	} 

	public int ObjectState {
	  get {
		return _ObjectState;
	  }
	} 

	/// <summary>
	/// Remove starts false and is the only writable member; ObjectType and ObjectState are raw ints
	/// with no mapping given here.
	/// </summary>
	public bool Remove {
	  get {
		return _Remove;
	  }
	  set {
		_Remove = value;
	  }
	} 

 }
}
