/*
 * Event data for laying out one element: handlers see its nesting level, its path and whether it
 * has child elements. They may replace the whitespace written at its start and end tags.
 */
using System;

namespace nsoftware.SecureBlackbox {
    public class XmlsignerFormatElementEventArgs : EventArgs {
        internal string Charset=null;
        internal string _StartTagWhitespace=null;
        internal string _EndTagWhitespace=null;
        internal int _Level=0;
        internal string _Path=null;
        internal bool _HasChildElements=false;

        /// <summary>
        /// The two whitespace properties are the only writable ones; this class adds no default
        /// when a handler sets null.
        /// </summary>
        public string StartTagWhitespace {
            get { return _StartTagWhitespace; }
            set { _StartTagWhitespace = value; }
        }

        public string EndTagWhitespace {
            get { return _EndTagWhitespace; }
            set { _EndTagWhitespace = value; }
        }

        public int Level {
            get { return _Level; }
        }

        public string Path {
            get { return _Path; }
        }

        public bool HasChildElements {
            get { return _HasChildElements; }
        }
    }
} // SecureBlackbox
