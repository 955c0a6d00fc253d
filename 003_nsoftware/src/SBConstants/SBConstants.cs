/*
 * Maps OID byte arrays to integer algorithm codes through two parallel lists, where entry i of the
 * OID list pairs with entry i of the value list. AddKnownOID appends to both lists together to
 * keep them in step. GetAlgorithmByOID compares content linearly and returns the value of the
 * first match. Destroy frees both lists before the base cleanup runs.
 */
using System.Diagnostics.CodeAnalysis;

using SBUtils;

// unit SBConstants

namespace SBConstants
{
	internal class TElOIDAlgorithmList : SBBaseClasses.TSBDisposableBase
	{
		protected SBLists.TElByteArrayList FOIDs;
		protected SBLists.ArrayList FValues;
		public TElOIDAlgorithmList()
		{
			FOIDs = new SBLists.TElByteArrayList();
            FValues = new SBLists.ArrayList();
        }
        public override void Destroy()
        {
            object setter_value = FOIDs;
            SBUtils.__Global.FreeAndNil(ref setter_value);
            FOIDs = (SBLists.TElByteArrayList)setter_value;
            setter_value = FValues;
            SBUtils.__Global.FreeAndNil(ref setter_value);
            FValues = (SBLists.ArrayList)setter_value;
            base.Destroy();
        }
        public void AddKnownOID(byte[] OID, int Alg)
        {
            FOIDs.Add(OID);
            FValues.Add(Alg);
        }
        public int GetAlgorithmByOID(byte[] OID)
        {
            // This value is returned when no stored OID matches. If the same OID was added twice,
            // the earliest entry wins because the loop breaks on the first match.
            int result = 32767;
            int n = FOIDs.Count - 1;
            for (int i = 0; i <= n; i++)
            {
                if (SBBufferUtils.__Global.CompareContent(OID, FOIDs[i]))
                {
                    result = (int)FValues[i];
                    break;
                }
            }
            return result;
        }
	}
	public class Unit : __Global
	{
	}
}
