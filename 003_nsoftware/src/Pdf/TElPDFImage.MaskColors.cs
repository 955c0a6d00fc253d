// The absent half of TElPDFImage: the colour-key mask ranges, kept as (min, max) pairs by AddMaskColorComponents.
namespace Pdf
{
	public partial class TElPDFImage
	{
		protected internal int GetMaskColorComponentsMin(int Index)
		{
			return (int)FMaskColorComponents[Index * 2];
		}

		protected internal int GetMaskColorComponentsMax(int Index)
		{
			return (int)FMaskColorComponents[Index * 2 + 1];
		}
	}
}
