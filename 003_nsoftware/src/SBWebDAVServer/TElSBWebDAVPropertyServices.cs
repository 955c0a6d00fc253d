/*
 * Declares handler signatures for reading, writing and removing WebDAV properties identified by
 * URL, namespace and name; each handler reports its outcome through the ref Success flag.
 */
using System;
using System.Buffers.Binary;

using SBConstants;
using SBRandom;
using SBUtils;
using SBX509;
using SBSocket;
using SBASN1Tree;
using SBCustomCertStorage;
using SBMIME;
using SBXMLDefs;

namespace SBWebDAVServer
{
    /// <summary>
    /// A read handler hands back the property text through the ref Value argument.
    /// </summary>
    public delegate void TSBWebDAVPropertyReadValueEvent(Object Sender, string URL, string NS, string Name, int Action, ref string Value, SBXMLCore.TElXMLDOMElement Element, ref bool Success);
    /// <summary>
    /// Same shape as the read handler, plus an extra Param object.
    /// </summary>
    public delegate void TSBWebDAVPropertyReadExValueEvent(Object Sender, string URL, string NS, string Name, int Action, ref string Value, SBXMLCore.TElXMLDOMElement Element, Object Param, ref bool Success);
    public delegate void TSBWebDAVPropertyWriteValueEvent(Object Sender, string URL, string NS, string Name, int Action, string Value, ref bool Success);
    public delegate void TSBWebDAVPropertyRemoveEvent(Object Sender, string URL, string NS, string Name, int Action, ref bool Success);
}
