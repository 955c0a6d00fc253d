/*
 * Carries an error code and description as event data, which handlers read through get-only
 * properties.
 */
using System;

namespace nsoftware.SecureBlackbox {
    public class AuthenticodesignerAsyncCompletedEventArgs : EventArgs {
		/// <summary>
		/// Internal, so only code in this assembly sets these values.
		/// </summary>
		internal int _ErrorCode;
        internal string _Description;
       
         public int ErrorCode {
            get { return _ErrorCode; }            
        }
       
        public string Description {
            get { return _Description; }            
        }
        
    }

}
