/*
 * Turns XML parser error codes into message text, which is built on the first GetMessage call and
 * kept in errorMessage for later calls.
 */
namespace nsoftware.core
{
    using nsoftware.core.j2cs;

	class XmlParserError:CoreError
    {
        /// <summary>
        /// Passes a null message to the base so that GetMessage builds the text from the code.
        /// </summary>
        internal XmlParserError(int code)
            : base(code, null){
        }
        public override JString GetMessage()
        {
            // Once errorMessage is set, later calls return it without checking the code again.
            if(errorMessage==null)
            switch(errorCode){
                // Code 10201 is changed to 201 after its message is set, so errorCode reads 201
                // afterwards.
                case 10201:errorMessage=JString.FromString("Unbalanced element tag.");errorCode=201; break;
                case 202:errorMessage=JString.FromString("Unknown element prefix (can't find namespace).");break;
                case 203:errorMessage=JString.FromString("Unknown attribute prefix (can't find namespace).");break;
                case 204:errorMessage=JString.FromString("Invalid XML markup.");break;
                case 205:errorMessage=JString.FromString("Invalid end state for parser..");break;
                case 206:errorMessage=JString.FromString("Document contains unbalanced elements.");break;
                case 207:errorMessage=JString.FromString("Invalid XPath.");break;
                case 208:errorMessage=JString.FromString("No such child.");break;
                case 209:errorMessage=JString.FromString("Top element does not match start of path.");break;
                case 210:errorMessage=JString.FromString("DOM tree unavailable (set BuildDOM to true and reparse).");break;
                // Other codes leave the lookup to CoreError, and the value returned is whatever
                // errorMessage holds after that call.
                default:base.GetMessage();break;
            }
            JString message=errorMessage;
            return message;
        }
	}
}
