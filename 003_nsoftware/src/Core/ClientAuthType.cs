namespace Core {

/// <summary>
/// Defines possible values for the type of the manual client authentication.
/// </summary>
[ClassName("ClientAuthType")]
public class ClientAuthType
{
#pragma warning restore 1591

	/// <summary>
	/// Plain integer codes, consecutive from 0 to 2.
	/// </summary>
	public const int None = 0; 
	public const int Requested = 1; 
	public const int Required = 2; 
#pragma warning disable 1591
} // ClientAuthType


#pragma warning restore 1591

} // namespace Core
