/*
 * Defines an exception type derived from EElTSLError that adds no state or behaviour of its own.
 * Every constructor passes its arguments unchanged to the matching base constructor. Code that
 * catches EElTSLError therefore also catches this type, and its message, codes and inner exception
 * are whatever the base builds from those arguments.
 */
using System;

namespace SBTrustedListCore
{
    // XML parsing
    public class EElTSLXMLError : EElTSLError
    {
        /// <summary>
        /// Message-only form. The other constructors add an error code, a supplementary code, an
        /// inner exception, a flag, or one to four format parameters.
        /// </summary>
        public EElTSLXMLError( string AMessage ) : base(AMessage)
        {
        }

        public EElTSLXMLError( int AErrorCode, string AMessage ) : base(AErrorCode, AMessage)
        {
        }

        public EElTSLXMLError( int AErrorCode, int ASupplErrorCode, string AMessage ) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        /// <summary>
        /// Passes the causing exception through to the base together with the code and message.
        /// </summary>
        public EElTSLXMLError( int AErrorCode, string AMessage,  Exception InnerException ) : base(AErrorCode, AMessage, InnerException)
        {
        }

        /// <summary>
        /// The flag goes to the base as given, and this class does not read it.
        /// </summary>
        public EElTSLXMLError( int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage ) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        /// <summary>
        /// Format overloads take the message as a format string and hand the parameters to the base
        /// in the order given. Which types sit in which positions depends on the overload the
        /// caller picks.
        /// </summary>
        public EElTSLXMLError( int AErrorCode, string AMessageFormat, string Param1 ) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElTSLXMLError( int AErrorCode, string AMessageFormat, int Param1 ) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElTSLXMLError( int AErrorCode, string AMessageFormat, string Param1, int Param2 ) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElTSLXMLError( int AErrorCode, string AMessageFormat, int Param1, string Param2 ) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElTSLXMLError( int AErrorCode, string AMessageFormat, int Param1, int Param2 ) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElTSLXMLError( int AErrorCode, string AMessageFormat, string Param1, string Param2 ) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElTSLXMLError( int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3 ) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElTSLXMLError( int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3 ) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElTSLXMLError( int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4 ) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        /// <summary>
        /// These are the same format forms, with a supplementary error code placed between the main
        /// code and the format string.
        /// </summary>
        public EElTSLXMLError( int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1 ) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElTSLXMLError( int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1 ) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElTSLXMLError( int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2 ) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElTSLXMLError( int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2 ) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElTSLXMLError( int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2 ) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }
}
