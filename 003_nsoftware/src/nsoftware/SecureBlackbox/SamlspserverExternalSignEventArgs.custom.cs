/*
 * Carries a signing request for a connection. The operation ID, hash algorithm name, parameters
 * and data to sign are read-only. SignedData is the only settable property and is null until
 * assigned.
 */
using System;

namespace nsoftware.SecureBlackbox
{
    public class SamlspserverExternalSignEventArgs : EventArgs {

internal string Charset = null;

internal long _ConnectionID = 0;
public long ConnectionID
{
    get { return _ConnectionID; }
}
internal string _OperationId = null;
public string OperationId
{
    get { return _OperationId; }
}
internal string _HashAlgorithm = null;
public string HashAlgorithm
{
    get { return _HashAlgorithm; }
}
internal string _Pars = null;
public string Pars
{
    get { return _Pars; }
}
internal string _Data = null;
public string Data
{
    get { return _Data; }
}
internal string _SignedData = null;
public string SignedData
{
    get { return _SignedData; }
    set { _SignedData = value; }
}

}
}
