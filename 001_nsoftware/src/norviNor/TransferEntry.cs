/*
 * Carries one transfer entry's name, status code, content length and last-write flag, set by a
 * constructor and read through getters; Clone copies it.
 */
using VPc = AeadCipher.CloneableBase;
using System;
namespace norviNor{
internal sealed class TransferEntry:VPc{
private string name;
private long statusCode;
private long contentLength;
private bool lastWrite;
public TransferEntry(String entryName, long entryStatusCode, long entryContentLength, bool entryLastWrite){name=entryName;statusCode=entryStatusCode;contentLength=entryContentLength;lastWrite=entryLastWrite;}
/// <summary>
/// Empty name, zero status and length, and false flag.
/// </summary>
public TransferEntry(){name="";statusCode=0;contentLength=0;lastWrite=false;}
public String GetName(){return name;}
public long GetStatusCode(){return statusCode;}
public long GetContentLength(){return contentLength;}
public bool IsLastWrite(){return lastWrite;}
/// <summary>
/// Shallow copy: the new object shares the same name string reference.
/// </summary>
public override Object Clone(){return MemberwiseClone();}
}

}
