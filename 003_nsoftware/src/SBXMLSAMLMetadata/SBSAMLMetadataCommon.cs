using SBUtils;
using SBXMLUtils;
using SBXMLDefs;
using SBConstants;

namespace SBXMLSAMLMetadata
{
  /// <summary>
  /// The TElSAMLOrganizationNameElement class definition
  /// </summary>
  public class TElSAMLOrganizationNameElement : TElSAMLLocalizedNameType
  {
    /// <summary>
    /// Class constructor
    /// </summary>
    public TElSAMLOrganizationNameElement()
      : base()
    {
      // Sets the XML local name this element is written and read under in metadata. The base
      // localized-name type carries the language and value.
      FElementName = "OrganizationName";
    }

    /// <summary>
    /// Class destructor
    /// </summary>
    public override void Destroy()
    {
      base.Destroy();
    }
  } // TElSAMLOrganizationNameElement

  /// <summary>
  /// The TElSAMLOrganizationDisplayNameElement class definition
  /// </summary>
  public class TElSAMLOrganizationDisplayNameElement : TElSAMLLocalizedNameType
  {
    /// <summary>
    /// Class constructor
    /// </summary>
    public TElSAMLOrganizationDisplayNameElement()
      : base()
    {
      // Same localized-name base as OrganizationName. Only the element name differs.
      FElementName = "OrganizationDisplayName";
    }

    /// <summary>
    /// Class destructor
    /// </summary>
    public override void Destroy()
    {
      base.Destroy();
    }
  } // TElSAMLOrganizationDisplayNameElement

  /// <summary>
  /// The TElSAMLOrganizationURLElement class definition
  /// </summary>
  public class TElSAMLOrganizationURLElement : TElSAMLLocalizedURIType
  {
    /// <summary>
    /// Class constructor
    /// </summary>
    public TElSAMLOrganizationURLElement()
      : base()
    {
      // Derives from the localized URI type rather than the name type, so its value is treated as
      // a URI with a language.
      FElementName = "OrganizationURL";
    }

    /// <summary>
    /// Class destructor
    /// </summary>
    public override void Destroy()
    {
      base.Destroy();
    }
  } // TElSAMLOrganizationURLElement
} // namespace SBXMLSAMLMetadata
