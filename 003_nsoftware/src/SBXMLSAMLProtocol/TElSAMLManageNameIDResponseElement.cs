namespace SBXMLSAMLProtocol
{
    /// <summary>
    /// Represents the ManageNameIDResponse element.
    /// </summary>
    /// <remarks>
    /// ManageNameIDResponse is used to respond to the manage name ID request <see cref="SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement">TElSAMLManageNameIDRequestElement</see> and is a simple <see cref="SBXMLSAMLProtocol.TElSAMLStatusResponseType">TElSAMLStatusResponseType</see>.
    /// </remarks>
    public class TElSAMLManageNameIDResponseElement : TElSAMLStatusResponseType
    {
        public TElSAMLManageNameIDResponseElement() : base()
        {
            // Sets the element name written and expected in XML; everything else comes from the
            // status response base.
            FElementName = "ManageNameIDResponse";
        }

        /// <summary>
        /// Destroys an instance of this class.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
