/*
 * Callback given the prepared SAML binding XML, which the handler can rewrite through the ref XML
 * argument.
 */
using System;
using System.Buffers.Binary;
using SBUtils;
using SBMIME;
using SBXMLSAMLCore;
using SBXMLDefs;
using SBConstants;
using System.Security.Cryptography.X509Certificates;
using System.Net.Sockets;

namespace SBXMLSAMLBind
{
	public delegate void TSBSAMLBindingXMLPreparedEvent(Object Sender, bool Request, string OperationType, ref string XML);
}
