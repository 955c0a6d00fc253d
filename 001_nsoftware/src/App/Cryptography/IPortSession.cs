/*
 * Internal disposable session contract. A session is opened against a host and port with timeout,
 * flags, entry, request, filters and credentials, then named items are fetched, created, found,
 * listed, read, written and encoded. It also exposes a native handle, an item count, a Hashtable
 * and a formatting helper, alongside Close and the Dispose inherited from IDisposable.
 */
using System;
namespace App.Cryptography{
/// <summary>
/// OpenSession takes the same host, port, timeout, flags, entry, request, filters, user, mode and
/// password arguments as Open, plus a trailing options string.
/// </summary>
internal interface IPortSession:IDisposable{void OpenSession(string host ,int port ,int timeout ,int flags ,DataEntry entry ,IPendingRequest request ,Filtering.ObjectList filters ,string
 user ,int mode ,string password ,string options);void Attach(IClientConfig config);void Detach(string name);IPendingRequest GetItem(string name);IPendingRequest CreateItem(string
 name ,byte[] data);IPendingRequest FindItem(string name ,string value);byte[] ReadBytes(string name);DataEntry[] ListItems(string name);nint GetHandle();int GetCount();string
 GetText(string name);bool HasValue(string name);string ReadText(string name);IWritable OpenChannel(string name);string EncodeText(string name ,byte[] data);IRequestable Encode(string name ,byte[]
 data);void WriteBytes(byte[] data ,string name ,string type ,int flags);void Open(string host ,int port ,int timeout ,int flags ,DataEntry entry ,IPendingRequest request ,Filtering.ObjectList
 filters ,string user ,int mode ,string password);void Send(int code ,byte[] data ,string name);void Close();void SetHandle(nint handle);string Format(byte[] data ,int offset ,int count
 ,int flags ,string format);System.Collections.Hashtable GetTable();}}
