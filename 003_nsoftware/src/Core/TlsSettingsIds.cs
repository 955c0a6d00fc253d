/*
 * Holds a single integer identifier constant for TLS settings.
 */
namespace Core {

#pragma warning disable 1591

public class TlsSettingsIds
{
	public const int SB_SA_ID_TLS_SETTINGS = 2336; 
} // TlsSettingsIds


#pragma warning restore 1591

} // namespace Core
