/*
 * Carries an SNPP error code and optional message, and supplies fixed English text for codes 321
 * to 324 when no message is set.
 */
namespace nsoftware.core
{
    using System.Net.Sockets;
    using nsoftware.core.j2cs;
    
    internal class SnppError : ips62ep
    {
        internal SnppError(int code) : 
            base(code, null)
        {
        }
        
        internal SnppError(int code, ips62t message) : 
            base(code, message)
        {
        }
        
        public override ips62t cc()
        {
            // A message given to the constructor, or text set by an earlier call, is kept and
            // never replaced here.
            if (ej == null)
            {
                switch (ei)
                {
                    case 321:
                        ej = ips62t.a("SNPP protocol error.");
                        break;
                    case 324:
                        ej = ips62t.a("Please specify a pagerId.");
                        break;
                    case 323:
                        ej = ips62t.a("Busy performing current action.");
                        break;
                    case 322:
                        ej = ips62t.a("Error communicating with server.");
                        break;
                    // Other codes go to the base cc; ej is returned afterwards, so callers get
                    // whatever text ej then holds.
                    default:
                        base.cc();
                        break;
                }
            }
            ips62t d;
            d = ej;
            return d;
        }
    }
}
