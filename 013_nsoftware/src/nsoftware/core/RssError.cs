/*
 * Gives RSS errors their default text from the error code, and fills it in only when GetMessage is
 * first called.
 */
using nsoftware.core.j2cs;

namespace nsoftware.core
{
    internal class RssError: ErrorBase
    {

        /// <summary>
        /// With no message given, GetMessage later picks the text from the code.
        /// </summary>
        internal RssError(int code): base(code, (JString)null) { }

        internal RssError(int code, JString message): base(code, message) { }

        public override JString GetMessage()
        {
            // A message passed to the constructor always wins, and text set here stays in the
            // field for later calls.
            if (message == null)
            {
                switch (code)
                {

                   case 230:
                     message = JString.FromString("Invalid RSS version.");
                     break;

                   case 231:
                     message = JString.FromString("Array size cannot be negative.");
                     break;

                   case 232:
                     message = JString.FromString("Invalid array index.");
                     break;

                   case 233:
                     message = JString.FromString("Invalid property name ().");
                     break;

                   case 234:
                     message = JString.FromString("Required field () missing.");
                     break;

                    // Codes outside 230–234 go to the base class, and its return value is dropped,
                    // so the result is whatever the field holds after that call.
                    default:
                        base.GetMessage();
                        break;

                }
            }
            JString e = message;
            return e;
        }
    }
}
