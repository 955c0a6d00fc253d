/*
 * Declares a type editor that adds nothing to Core.TypeEditorBase except a public parameterless
 * constructor.
 */
using System.Runtime.InteropServices;
using System.Drawing.Design;

using Core;

namespace nsoftware.SecureBlackbox{
/// <summary>
/// Keeps this class hidden from COM, even when the assembly itself is COM-visible.
/// </summary>
[System.Runtime.InteropServices.ComVisibleAttribute(false)]
public class AboutSOAPClientTypeEditor : Core.TypeEditorBase { 
	public AboutSOAPClientTypeEditor() : base() { }
}
}
