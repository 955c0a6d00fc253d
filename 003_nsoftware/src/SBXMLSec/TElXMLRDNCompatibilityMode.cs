/*
 * Declares the RDN compatibility enum and three XML formatting and reference callbacks. Their ref
 * string or bool parameters carry the handler's answer back.
 */
using System;

namespace SBXMLSec {
public enum TElXMLRDNCompatibilityMode : int {
	RFC = 0,
	DotNET = 1,
	Custom = 2,
}

	public delegate void TSBXMLFormatElementEvent(Object Sender, SBXMLCore.TElXMLDOMElement Element, Int32 Level, String Path,
	  ref String StartTagWhitespace, ref String EndTagWhitespace);
	public delegate void TSBXMLFormatTextEvent(Object Sender, ref String Text, Int16 TextType, Int32 Level, String Path);
	public delegate void TSBXMLReferenceProcessDataEvent(Object Sender, SBHashFunction.TElHashFunction HashFunc, Int16 CanonicalizationMethod,
	  ref bool DataProcessed);
}
