/*
 * Holds three public static integers, which the static constructor sets to 0, 1 and 2.
 */
using System.Windows.Forms;

namespace ipw160V
{
    sealed class ByteList : LB
    {
    	public static int First;
    	public static int Second;
    	public static int Third;

    	static ByteList()
    	{
    		First = 0;
    		Second = 1;
    		Third = 2;
    	}
    }
}
