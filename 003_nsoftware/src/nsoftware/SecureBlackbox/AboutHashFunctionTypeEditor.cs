/*
 * Declares a COM-invisible type editor that adds no members to TypeEditorBase.
 */
using System.Runtime.InteropServices;

using Core; 

#pragma warning disable 1591

namespace nsoftware.SecureBlackbox 
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutHashFunctionTypeEditor : TypeEditorBase
	{
	} // class AboutHashFunctionTypeEditor
} // namespace nsoftware.SecureBlackbox
