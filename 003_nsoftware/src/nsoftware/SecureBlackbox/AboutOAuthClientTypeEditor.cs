/*
 * Designer type editor for the OAuth client, with a parameterless constructor.
 */
using Core;
namespace nsoftware.SecureBlackbox { 
	[System.Runtime.InteropServices.ComVisible(false)] 
	public  class  AboutOAuthClientTypeEditor : Core.TypeEditorBase { 
		public AboutOAuthClientTypeEditor() : base() {  }  
 	} 
}
