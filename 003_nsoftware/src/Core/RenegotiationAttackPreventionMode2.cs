/*
 * Integer codes for renegotiation protection: 0 disabled, 1 supported and 2 enforced, kept as
 * plain int constants.
 */
namespace Core {

[ClassName("RenegotiationAttackPreventionModeEnum")]
public class RenegotiationAttackPreventionMode2
{
#pragma warning restore 1591

	public const int Disabled = 0; 
	public const int Supported = 1; 
	public const int Enforced = 2; 
#pragma warning disable 1591
} // RenegotiationAttackPreventionMode2


#pragma warning restore 1591

} // namespace Core
