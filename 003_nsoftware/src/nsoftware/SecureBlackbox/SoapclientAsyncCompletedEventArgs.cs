/*
 * Carries an error code and a text description as read-only event data. Code in the same assembly
 * fills the internal fields, and the public properties only return them.
 */
using System;

namespace nsoftware.SecureBlackbox
{
    /// <include file='docs/SoapclientAsyncCompletedEventArgs.xml' path='docs/members[@name="SoapclientAsyncCompletedEventArgs"]/SoapclientAsyncCompletedEventArgs/*'/>
    public class SoapclientAsyncCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Stays zero unless set, because the parameterless constructor assigns nothing.
        /// </summary>
        internal int _ErrorCode;
        /// <include file='docs/SoapclientAsyncCompletedEventArgs.xml' path='docs/members[@name="SoapclientAsyncCompletedEventArgs"]/ErrorCode/*'/>
        public int ErrorCode
        {
            get 
			{ 
				return _ErrorCode; 
			}
        }

        /// <summary>
        /// Stays null unless set through this internal field.
        /// </summary>
        internal string _Description;
        /// <include file='docs/SoapclientAsyncCompletedEventArgs.xml' path='docs/members[@name="SoapclientAsyncCompletedEventArgs"]/Description/*'/>
        public string Description
        {
            get 
			{ 
				return _Description; 
			}
        }


        /// <include file='docs/SoapclientAsyncCompletedEventArgs.xml' path='docs/members[@name="SoapclientAsyncCompletedEventArgs"]/SoapclientAsyncCompletedEventArgs/*'/>
        public SoapclientAsyncCompletedEventArgs()
        {
        }
    }
}
