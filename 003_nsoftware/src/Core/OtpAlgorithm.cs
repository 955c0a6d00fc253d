/*
 * Three integer codes, 0 to 2, for choosing an OTP algorithm, kept as plain constants.
 */
namespace Core {

[ClassName("OTPAlgorithm")]
public class OtpAlgorithm
{
#pragma warning restore 1591

	public const int First = 0; 
	public const int Second = 1; 
	public const int Third = 2; 
#pragma warning disable 1591
} // OtpAlgorithm


#pragma warning restore 1591

} // namespace Core
