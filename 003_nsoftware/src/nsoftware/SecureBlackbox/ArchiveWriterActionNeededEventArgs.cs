/*
 * Event arguments filled through internal fields; handlers read the path, destination and
 * description, and answer through Action.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class ArchiveWriterActionNeededEventArgs : EventArgs {
		internal string Charset;
		internal int _WhatFor;
		internal string _EntryPath;
		internal string _DestPath;
		internal string _Description;
		internal int _Action;

		public int WhatFor {
			get { return	_WhatFor; }
		}

		public string EntryPath {
			get { return	_EntryPath; }
		}

		public string DestPath {
			get { return	_DestPath; }
		}

		public string Description {
			get { return	_Description; }
		}

		/// <summary>
		/// Action is the only settable property, so the handler's choice comes back through it.
		/// </summary>
		public int Action {
			get { return	_Action; }
			set { _Action = value; }
		}

	}
}
