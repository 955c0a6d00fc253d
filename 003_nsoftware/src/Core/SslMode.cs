namespace Core {

/// <summary>
/// The available TLS modes.
/// </summary>
[ClassName("SSLMode")]
public class SslMode
{
#pragma warning restore 1591

	/// <summary>
	/// Five consecutive integer codes, from 0 to 4.
	/// </summary>
	public const int First = 0; 
	public const int Second = 1; 
	public const int Third = 2; 
	public const int Fourth = 3; 
	public const int Fifth = 4; 
#pragma warning disable 1591
} // SslMode


#pragma warning restore 1591

} // namespace Core
