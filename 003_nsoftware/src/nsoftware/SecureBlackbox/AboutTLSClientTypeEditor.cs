/*
 * Declares a COM-invisible type editor with no members of its own, inheriting everything from
 * TypeEditorBase.
 */
using Core;

namespace nsoftware.SecureBlackbox
{

using global::Core;
using global::System;
using global::System.Runtime.InteropServices;
[ComVisible(false)]
#pragma warning disable 108
public class AboutTLSClientTypeEditor: TypeEditorBase
{
}
#pragma warning restore 108
} // END SecureBlackbox/AboutTLSClientTypeEditor.cs
