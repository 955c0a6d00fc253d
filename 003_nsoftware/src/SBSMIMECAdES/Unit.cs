namespace SBSMIMECAdES
{
#region

/// <summary>
/// The SBSMimeCadeS unit enables the S/MIME protocol functionality.
/// </summary>
public class Unit : __Global
{
}
#endregion




}
