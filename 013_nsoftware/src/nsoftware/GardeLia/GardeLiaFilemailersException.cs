using System;
using System.Runtime.Serialization;

namespace nsoftware.GardeLia
{
    /// <summary>
    /// The mail-sending failure that the SelveLix console (025) catches around its test e-mail.
    /// </summary>
    [Serializable()]
    public class GardeLiaFilemailersException : GardeLiaException
    {
        public GardeLiaFilemailersException() { }
        public GardeLiaFilemailersException(string msg) : base(msg) { }
        public GardeLiaFilemailersException(string msg, Exception e) : base(msg, e) { }
        protected GardeLiaFilemailersException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
