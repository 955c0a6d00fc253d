/*
 * Holds descriptive data for one character set: name, aliases, category, description, a metaclass
 * handle and a creation callback. The properties read and write their fields directly, while
 * CreateProc is an event whose accessors chain handlers into one delegate.
 */
using System;

namespace SBChSConv {
	//-------------------- TPlCharsetInfo -------------------

	internal class TPlCharsetInfo {
		//fields
		internal string fAliases;
		internal string fCategory;
		internal SBChSConvBase.TCharsetCreateProc fCreateProc;
		internal string fDescription;
		internal SBChSConvBase.TPlCharset.MetaClass fHandle;
		internal string fName;

		public string Aliases { get { return fAliases; } set { fAliases = value; } }

		public string Category { get { return fCategory; } set { fCategory = value; } }

		public event SBChSConvBase.TCharsetCreateProc CreateProc 
		{ 
			// Combine appends the handler; combining onto a null field yields just that handler.
			add 
			{	fCreateProc = System.Delegate.Combine(fCreateProc, value)
					as SBChSConvBase.TCharsetCreateProc; 
			}
			remove
			{
				// Remove drops the last matching handler; removing the only one leaves the field
				// null.
				fCreateProc = System.Delegate.Remove(fCreateProc, value)
					as SBChSConvBase.TCharsetCreateProc; 
			}
		}

		public string Description { get { return fDescription; } set { fDescription = value; } }

		public SBChSConvBase.TPlCharset.MetaClass Handle { get { return fHandle; } set { fHandle = value; } }

		public string Name { get { return fName; } set { fName = value; } }
	}
}
