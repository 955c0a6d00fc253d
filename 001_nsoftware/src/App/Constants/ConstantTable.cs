/*
 * Sets ConstantsBase's static L, K and H to 0, 1 and 2 when ConstantTable is first initialized.
 */
namespace App.Constants
{
    internal sealed class ConstantTable : ConstantsBase
    {
		static ConstantTable()
		{
			L = 0;
			K = 1;
			H = 2;
		}
    }
}
