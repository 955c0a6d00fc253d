/*
 * Defines an exception type whose only constructor forwards to System.Exception's parameterless
 * one.
 */
namespace nsoftware.core
{
    using System;
    
    internal class ibq42db : System.Exception
    {
        public ibq42db() : 
                base()
        {
        }
    }
}
