/*
 * Event data for laying out a text node: the handler gets its type code, nesting level and path as
 * read-only values.
 */
using System;

namespace nsoftware.SecureBlackbox {
    public class XmlsignerFormatTextEventArgs : EventArgs {
        internal string Charset=null;
        internal string _Text=null;
        internal int _TextType=0;
        internal int _Level=0;
        internal string _Path=null;

        /// <summary>
        /// Text is the only writable property, so a handler can replace the text through it.
        /// </summary>
        public string Text {
            get { return _Text; }
            set { _Text = value; }
        }

        public int TextType {
            get { return _TextType; }
        }

        public int Level {
            get { return _Level; }
        }

        public string Path {
            get { return _Path; }
        }
    }
} // SecureBlackbox
