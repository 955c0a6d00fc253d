/*
 * Keeps the message texts for the SAML error codes and registers them with the library's error
 * registry.
 */
namespace Core {
    using SBSAMLServiceProvider;
    using SBUtils;

    internal class SamlErrorTable {
        /// <summary>
        /// Holds fifteen entries, one for each code from 0x01D00001 to 0x01D0000F in the same
        /// order. Codes 0x01D00008 to 0x01D0000B have empty text.
        /// </summary>
        public static readonly string[] ErrorMessages = new string[] { /*0x01D00001*/ "Invalid binding name", /*0x01D00002*/ "Invalid SAML binding type",
            /*0x01D00003*/ "Base directory not set", /*0x01D00004*/ "Invalid parameter", /*0x01D00005*/ "Invalid input data",
            /*0x01D00006*/ "Data is not loaded", /*0x01D00007*/ "New document is not created", /*0x01D00008*/ "",
            /*0x01D00009*/ "",
            /*0x01D0000A*/ "", /*0x01D0000B*/ "", /*0x01D0000C*/
            "Endpoint of unsupported type encountered or cannot find appropriate IdP service",
            /*0x01D0000D*/
            "Multiple endpoints of the same kind are not supported", /*0x01D0000E*/
            "Failed to process the request", /*0x01D0000F*/ "Session not found"};

        /// <summary>
        /// Registers the array for the range 0x01D00001 to 0x01D0000F, so the array length has to
        /// stay equal to the fifteen codes in that range.
        /// </summary>
        public static void RegisterErrors() {
            // Registering the error messages         
            SBErrors.__Global.RegisterErrors(ErrorMessages, 0x01D00001, 0x01D0000F);
        }
    }
}
