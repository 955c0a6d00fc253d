/*
 * Declares the XPath custom-function callback, which receives the function name and may replace
 * the ArrayList through ref.
 */
using System;
namespace SBXMLPath
{
    public delegate void TSBXPathCustomFunctionEvent(object Sender, String FunctionName, ref SBLists.ArrayList List);
}
