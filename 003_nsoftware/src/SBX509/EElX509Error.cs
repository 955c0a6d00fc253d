namespace SBX509
{
    using System;
    using SBBaseClasses;
    /// <summary>
    /// Error type for X.509 operations; every constructor passes its arguments unchanged to the
    /// matching base constructor.
    /// </summary>
    public class EElX509Error : SBBaseClasses.ESecureBlackboxError
    {
        public EElX509Error(string AMessage) : 
            base(AMessage)
        {
        }

        public EElX509Error(int AErrorCode, string AMessage) : 
            base(AErrorCode, AMessage)
        {
        }

        public EElX509Error(int AErrorCode, int ASupplErrorCode, string AMessage) : 
            base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EElX509Error(int AErrorCode, string AMessage, System.Exception InnerException) : 
            base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElX509Error(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : 
            base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        public EElX509Error(int AErrorCode, string AMessageFormat, string Param1) : 
            base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElX509Error(int AErrorCode, string AMessageFormat, int Param1) : 
            base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElX509Error(int AErrorCode, string AMessageFormat, string Param1, int Param2) : 
            base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElX509Error(int AErrorCode, string AMessageFormat, int Param1, string Param2) : 
            base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElX509Error(int AErrorCode, string AMessageFormat, int Param1, int Param2) : 
            base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElX509Error(int AErrorCode, string AMessageFormat, string Param1, string Param2) : 
            base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElX509Error(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : 
            base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElX509Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : 
            base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElX509Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : 
            base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElX509Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
            base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElX509Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
            base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElX509Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
            base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElX509Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
            base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElX509Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
            base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    } /*EElX509Error*/
}
