/*
 * Carries details about one element to the handlers of a formatting event. The element's level,
 * path and whether it has child elements are read-only. The handler can set the whitespace strings
 * for the element's start and end tags.
 */
using System;

namespace nsoftware.SecureBlackbox
{
    public class SoapquicksignerFormatElementEventArgs : System.EventArgs
    {
        public  string StartTagWhitespace
        {
            get
            {
                return _StartTagWhitespace;
            }
            // The setter stores whatever the handler supplies, unchecked, in an internal field
            // that code in the same assembly can read.
            set
            {
                _StartTagWhitespace = value;
            }
        }

        public  string EndTagWhitespace
        {
            get
            {
                return _EndTagWhitespace;
            }
            set
            {
                _EndTagWhitespace = value;
            }
        }

        public  int Level
        {
            get
            {
                return _Level;
            }
        }

        public  string Path
        {
            get
            {
                return _Path;
            }
        }

        public  bool HasChildElements
        {
            get
            {
                return _HasChildElements;
            }
        }

        internal string Charset = null;
        /// <summary>
        /// Both whitespace fields stay null unless something assigns them.
        /// </summary>
        internal string _StartTagWhitespace = null;
        internal string _EndTagWhitespace = null;
        internal int _Level = 0;
        internal string _Path = null;
        internal bool _HasChildElements = false;


        public SoapquicksignerFormatElementEventArgs()
        {

        }
    }
}
