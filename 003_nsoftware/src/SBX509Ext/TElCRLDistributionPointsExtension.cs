/*
 * Keeps an owned list of distribution point objects and encodes them as one ASN.1 sequence for
 * this extension's value. Setting Count adds empty points or frees points from the end, while
 * Remove, Clear and Destroy free each point before dropping it from the list. GetValue writes each
 * point in index order through one writer and then wraps the DER pieces in a sequence. Destroy
 * frees the points and then the list itself, so the object must not be used after it.
 */
using System;
using System.Runtime.CompilerServices;
using SBUtils;
using SBConstants;
using SBTypes;
using SBASN1;
using SBBufferUtils;
using SBLists;
using SBX509Ext;

namespace SBX509Ext
{
	#region TElCRLDistributionPointsExtension class

	public class TElCRLDistributionPointsExtension : TElCustomExtension
	{

		/// <summary>
		/// The extension owns every point in this list, and each removal path frees the object it
		/// removes.
		/// </summary>
		protected internal SBLists.ArrayList FPoints;

		protected internal void ClearList()
		{
			while (FPoints.Count > 0)
			{
				object tempObject = FPoints[FPoints.Count - 1] as TElDistributionPoint;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FPoints.RemoveAt(FPoints.Count - 1);
			}
		}

		protected internal override void Clear()
		{
			this.ClearList();
		}

		protected internal int GetCount()
		{
			int result = FPoints.Count;
			return result;
		}

		protected internal void SetCount(int Value)
		{
			if (Value < FPoints.Count)
			{
				// Removes from the end, so setting Count from 5 to 2 frees indices 4, 3 and 2 and
				// keeps 0 and 1.
				while (FPoints.Count > Value)
				{
					object tempObject = FPoints[FPoints.Count - 1] as TElDistributionPoint;
					FPoints.RemoveAt(FPoints.Count - 1);
					SBUtils.__Global.FreeAndNil(ref tempObject);
				}
			}
			else
			{
				while (FPoints.Count < Value)
				{
					// The new points are empty, and callers fill them in through the indexer.
					FPoints.Add(new TElDistributionPoint());
				}
			}
		}

		protected internal override byte[] GetOID()
		{
			byte[] result = SBBufferUtils.__Global.CloneArray(__Global.SB_CERT_OID_CRL_DISTRIBUTION_POINTS);
			return result;
		}

		protected internal override byte[] GetValue()
		{
			TElCRLDistributionPointsExtension _this;
			_this = this;
			int i;
			byte[][] ders = null;
			// There is one slot per point, so index i in the encoded sequence matches index i in
			// the list.
			SBUtils.__Global.SetLength(ref ders, _this.Count);
			byte[] der;
			var writer = new TElExtensionWriter(null, true);
			try
			{
				for (i = 0; i <= (_this.Count - 1); i++)
				{
					der = writer.WriteDistributionPoint(_this[i]);
					ders[i] = der;
				}

				return SBASN1.__Global.WriteArraySequence(ders);
			}
			finally
			{
				// This runs even when writing a point throws, so the writer is always freed.
				object tempWriter = writer;
				SBUtils.__Global.FreeAndNil(ref tempWriter);
				writer = (TElExtensionWriter)tempWriter;
			}
		}

		/// <summary>
		/// The OID is fixed by GetOID, so the value passed in here is ignored.
		/// </summary>
		protected internal override void SetOID(byte[] Value)
		{
		}

		public TElDistributionPoint GetDistributionPoints(int Index)
		{
			return (FPoints[Index] as TElDistributionPoint);
		}

		[System.Runtime.CompilerServices.IndexerName("DistributionPoints")]
		public TElDistributionPoint this[int Index]
		{
			get
			{
				return GetDistributionPoints(Index);
			}
		}

		public TElCRLDistributionPointsExtension() : base()
		{
			FPoints = new SBLists.ArrayList();
		}

		public override void Destroy()
		{
			this.ClearList();
			object tempObject = FPoints;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FPoints = (SBLists.ArrayList)tempObject;
			base.Destroy();
		}

		public int Count
		{
			get
			{
				return GetCount();
			}
			set
			{
				SetCount(value);
			}
		}

		public void Remove(int Index)
		{
			// After the removal, later points shift down by one index.
			object tempObject = FPoints[Index] as TElDistributionPoint;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FPoints.RemoveAt(Index);
		}

	} // TElCRLDistributionPointsExtension

	#endregion

} // namespace SBX509Ext
