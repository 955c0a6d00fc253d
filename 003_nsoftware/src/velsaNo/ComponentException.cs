/*
 * Defines two sealed exceptions that forward an error code, message and optional details unchanged
 * to ESecureBlackboxError constructors, adding no state of their own.
 */
using System;
using System.Security.Permissions;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;


namespace velsaNo
{
	internal sealed class ComponentException : SBBaseClasses.ESecureBlackboxError
	{
		public ComponentException(int code, String message):
			base(code, message)
		{
		}

        public ComponentException(int code, String message, String details) : base(code, message, details)
        {
        }
	}

    /// <summary>
    /// Has no details overload, unlike ComponentException.
    /// </summary>
    internal sealed class ComponentSimpleException : SBBaseClasses.ESecureBlackboxError
    {
        public ComponentSimpleException(int code, String message) : 
            base(code, message)
        {
        }
    }
}
