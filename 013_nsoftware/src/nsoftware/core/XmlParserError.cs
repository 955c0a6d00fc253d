/*
 * Turns XML parser error codes into message text, building the text on the first GetMessage call
 * and keeping it in errorMessage for later calls.
 */
namespace nsoftware.core {
    using nsoftware.core.j2cs;
    using System.Resources;
    class XmlParserError:ComponentError {
        /// <summary>
        /// The message is passed as null so that GetMessage fills it in from the code when first
        /// asked.
        /// </summary>
        internal XmlParserError(int value0) : base(value0, (JString)null) {
        }
        public override JString GetMessage() {
            // Once a message is set, the switch is skipped and the stored text is returned.
            if (errorMessage == null) {
                switch (errorCode) {
                    // Code 10201 also rewrites errorCode to 201: after the first call, a 10201
                    // error reports code 201 with "Unbalanced element tag."
                    case 10201 : 
                        errorMessage = JString.FromString("Unbalanced element tag.");
                        errorCode = 201;
                        break;
                    case 202 : 
                        errorMessage = JString.FromString("Unknown element prefix (can't find namespace).");
                        break;
                    case 203 : 
                        errorMessage = JString.FromString("Unknown attribute prefix (can't find namespace).");
                        break;
                    case 204 : 
                        errorMessage = JString.FromString("Invalid XML markup.");
                        break;
                    case 205 : 
                        errorMessage = JString.FromString("Invalid end state for parser..");
                        break;
                    case 206 : 
                        errorMessage = JString.FromString("Document contains unbalanced elements.");
                        break;
                    case 207 : 
                        errorMessage = JString.FromString("Invalid XPath.");
                        break;
                    case 208 : 
                        errorMessage = JString.FromString("No such child.");
                        break;
                    case 209 : 
                        errorMessage = JString.FromString("Top element does not match start of path.");
                        break;
                    case 210 : 
                        errorMessage = JString.FromString("DOM tree unavailable (set BuildDOM to true and reparse).");
                        break;
                    default : 
                        // The base result is discarded, so for codes outside 202–210 this returns
                        // whatever errorMessage holds after the base call.
                        base.GetMessage();
                        break;
                }
            }
            return errorMessage;
        }
    }
}
