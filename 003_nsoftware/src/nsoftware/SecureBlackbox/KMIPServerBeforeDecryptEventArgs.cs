/*
 * Lets a handler see an upcoming decrypt on one object. ConnectionId and ObjectId are read-only.
 * CorrelationValue and the int Action can be set by the handler, and both start at null and zero
 * from the constructor.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerBeforeDecryptEventArgs : EventArgs
{
	internal string Charset;

    internal long _ConnectionId;

    internal string _ObjectId;

    internal string _CorrelationValue;

    internal int _Action;

    public long ConnectionId
    {
        get { return _ConnectionId; }
    }

    public string ObjectId
    {
        get { return _ObjectId; }
    }

    public string CorrelationValue
    {
        get { return _CorrelationValue; }
        set { _CorrelationValue = value; }
    }

    public int Action
    {
        get { return _Action; }
        set { _Action = value; }
    }

    public KMIPServerBeforeDecryptEventArgs()
    {
        return;
    }
}}
