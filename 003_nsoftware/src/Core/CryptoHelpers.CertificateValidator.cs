// The validity-setting converters Core.CertificateValidator2 calls, moved unchanged out of Core/CryptoHelpers.cs
// (that file stays out of the build: it names units that are not built).
namespace Core
{
	public partial class CryptoHelpers
	{
		/// <summary>
		/// Any strategy that is not listed, including no cross-certification, becomes 3.
		/// </summary>
		public static int ConvertCrossCertificationValidationStrategy(SBCertValidator.TSBX509CrossCertificationValidationStrategy Strategy)
		{
			int result;
			switch (Strategy)
			{
				case SBCertValidator.TSBX509CrossCertificationValidationStrategy.csvsSmart:
					result = 0;
					break;
				case SBCertValidator.TSBX509CrossCertificationValidationStrategy.csvsOptimistic:
					result = 1;
					break;
				case SBCertValidator.TSBX509CrossCertificationValidationStrategy.csvsPessimistic:
					result = 2;
					break;
				default:
					result = 3;
					break;
			}
			return result;
		}

		/// <summary>
		/// Any code other than 0, 1 or 2 turns cross-certification off.
		/// </summary>
		public static SBCertValidator.TSBX509CrossCertificationValidationStrategy ConvertCrossCertificationValidationStrategyBack(int Strategy)
		{
			SBCertValidator.TSBX509CrossCertificationValidationStrategy result;
			switch (Strategy)
			{
				case 1:
					result = SBCertValidator.TSBX509CrossCertificationValidationStrategy.csvsOptimistic;
					break;
				case 2:
					result = SBCertValidator.TSBX509CrossCertificationValidationStrategy.csvsPessimistic;
					break;
				case 0:
					result = SBCertValidator.TSBX509CrossCertificationValidationStrategy.csvsSmart;
					break;
				default:
					result = SBCertValidator.TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification;
					break;
			}
			return result;
		}

		public static int ConvertWeakAlgorithmHandlingMode(SBCertValidator.TSBWeakAlgorithmHandlingMode Mode)
		{
			int result;
			switch (Mode)
			{
				case SBCertValidator.TSBWeakAlgorithmHandlingMode.wahWarning:
					result = 1;
					break;
				case SBCertValidator.TSBWeakAlgorithmHandlingMode.wahError:
					result = 2;
					break;
				default:
					result = 0;
					break;
			}
			return result;
		}

		/// <summary>
		/// Unknown codes fall back to ignoring weak algorithms.
		/// </summary>
		public static SBCertValidator.TSBWeakAlgorithmHandlingMode ConvertWeakAlgorithmHandlingModeBack(int Mode)
		{
			SBCertValidator.TSBWeakAlgorithmHandlingMode result;
			switch (Mode)
			{
				case 1:
					result = SBCertValidator.TSBWeakAlgorithmHandlingMode.wahWarning;
					break;

				case 2:
					result = SBCertValidator.TSBWeakAlgorithmHandlingMode.wahError;
					break;

				default:
					result = SBCertValidator.TSBWeakAlgorithmHandlingMode.wahIgnore;
					break;
			}
			return result;
		}
	}
}
