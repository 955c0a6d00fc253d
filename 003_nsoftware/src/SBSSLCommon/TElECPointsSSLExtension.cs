/*
 * Keeps a list of one-byte point-type codes for a TLS extension with the fixed type number 11, and
 * converts that list to and from its wire form: one length byte followed by the codes.
 * SetExtensionData parses incoming bytes into FPoints and GetExtensionData writes FPoints back
 * out. SetPointType and GetPointType edit and query the same array. The extension reports itself
 * as usable from TLS 1.0 but not in TLS 1.3.
 */
using System;
using SBSSLConstants;
using SBSSLCommon;
using SBConstants;
using SBTypes;
using SBUtils;
using SBBaseClasses;
using SBBufferUtils;

namespace SBSSLCommon
{
    public class TElECPointsSSLExtension : TElCustomSSLExtension
    {
		/// <summary>
		/// Codes are kept in insertion order. SetPointType never adds a code that is already
		/// present, but SetExtensionData copies the received bytes as they are, duplicates
		/// included.
		/// </summary>
		internal byte[] FPoints;
		
		/// <summary>
		/// Ignores its argument, so the type always stays the 11 returned by GetExtensionType.
		/// </summary>
		protected internal override void SetExtensionType(int Value)
		{
		}
		
		protected internal override int GetExtensionType()
		{
			int result = 11;
			return result;
		}
		
		protected internal override void SetExtensionData(byte[] Value)
		{
			base.SetExtensionData(Value);
			int len = (Value != null) ? ((System.Array)Value).Length : 0;
			// Input shorter than two bytes, or whose first byte disagrees with the remaining
			// length, returns early and keeps the previous FPoints. Example: {2, 0, 1} passes (2
			// == 3 - 1) and yields FPoints {0, 1}, while {3, 0, 1} is ignored.
			if (len < 2)
			{
				return;
			}
			int i;
			int checklen = Value[0];
			if (checklen != len - 1)
			{
				return;
			}
			
			SBUtils.__Global.SetLength(ref FPoints, 0);
			int lastIndex = checklen;
			for (i = 1; i <= lastIndex; i++)
			{
				SBUtils.__Global.SetLength(ref FPoints, ((FPoints != null) ? ((System.Array)FPoints).Length : 0) + 1);
				FPoints[((System.Array)FPoints).Length - 1] = Value[i];
			}
		}
		
		protected internal override byte[] GetExtensionData()
		{
			int len = (FPoints != null) ? ((System.Array)FPoints).Length : 0;
			int i;
			byte[] result = default(byte[]);
			SBUtils.__Global.SetLength(ref result, len + 1);
			// For fewer than 255 codes the first byte equals the count, so {0, 1} serializes to
			// {2, 0, 1} and an empty list to the single byte {0}.
			result[0] = (byte) ((FPoints != null ? ((System.Array)FPoints).Length : 0) % 255);
			int lastIndex = ((FPoints != null ? ((System.Array)FPoints).Length : 0));
			for (i = 1; i <= lastIndex; i++)
				result[i] = FPoints[i - 1];
				
			return result;
		}
		
		protected internal override bool GetSupportedByTLS10()
		{
			bool result = true;
			return result;
		}
		
		protected internal override bool GetSupportedByTLS13()
		{
			bool result = false;
			return result;
		}
		
		protected internal override bool GetTLS13AllowedInHelloRetryRequest()
		{
			bool result = false;
			return result;
		}
		
		protected internal override TSBSSLExtensionDisposition GetTLS13Disposition()
		{
            var result = TSBSSLExtensionDisposition.tedUnknown;
            return result;
        }
		
		protected internal override int GetTLS13SupportedDispositions()
		{
            int result;
            int dispositions = 0;
            result = dispositions;
			return result;
		}
		
		public TElECPointsSSLExtension() : base()
		{
			SBUtils.__Global.SetLength(ref FPoints, 0);
		}
		
		public override void Destroy()
		{
			Clear();
			SBUtils.__Global.ReleaseArray(ref FPoints);
			base.Destroy();
		}
		
		public override void Assign(TElCustomSSLExtension Source)
		{
			// A null or differently typed source throws EConvertError. The points array is cloned,
			// so later edits to either object do not reach the other.
			if (!(Source is TElECPointsSSLExtension))
			{
				throw new EConvertError("Invalid object type");
			}
			base.Assign(Source);
			FPoints = SBBufferUtils.__Global.CloneArray(((TElECPointsSSLExtension)Source).FPoints);
		}

		public void SetPointType(byte Point, bool Enabled)
		{
			int i = 0;
			while (i < (FPoints != null ? ((System.Array)FPoints).Length : 0) && FPoints[i] != Point) i++;
			// Removal shifts later codes one place left before shrinking, which keeps their order:
			// {0, 1, 2} without 1 becomes {0, 2}. Enabling a code already present, or disabling an
			// absent one, does nothing.
			if ((i < (FPoints != null ? ((System.Array)FPoints).Length : 0)) && !Enabled)
			{
				while (i < (FPoints != null ? ((System.Array)FPoints).Length : 0) - 1)
				{
					FPoints[i] = FPoints[i + 1];
					i++;
				}
				SBUtils.__Global.SetLength(ref FPoints, (FPoints != null ? ((System.Array)FPoints).Length : 0) - 1);
			}
			else if ((i == (FPoints != null ? ((System.Array)FPoints).Length : 0)) && Enabled)
			{
				SBUtils.__Global.SetLength(ref FPoints, (FPoints != null ? ((System.Array)FPoints).Length : 0) + 1);
				FPoints[((System.Array)FPoints).Length - 1] = Point;
			}
		}

		public bool GetPointType(byte Point)
		{
			int i = 0;
			while (i < (FPoints != null ? ((System.Array)FPoints).Length : 0) && FPoints[i] != Point) i++;
			bool result = i < (FPoints != null ? ((System.Array)FPoints).Length : 0);
			return result;
		}
    }
}
