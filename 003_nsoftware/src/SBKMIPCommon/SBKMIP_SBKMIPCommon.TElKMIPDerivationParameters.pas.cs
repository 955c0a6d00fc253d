/*
 * Holds the parameters of a KMIP key derivation and converts them to and from a TElKMIPNode tree.
 * The parameters are an optional cryptographic parameters object, an initialization vector,
 * derivation data, a salt, and an iteration count with a flag that records whether it was set.
 * Byte values pass through CloneArray on every set and load, and the cryptographic parameters are
 * kept as a separate instance filled by Assign. SaveToNode writes only the parts that are present.
 * LoadFromNode first calls Clear and then fills the fields from the child tags it recognizes, so
 * an earlier state never mixes with the loaded one.
 */
using System;
using SBBufferUtils;
using SBUtils;
using SBKMIPEncodingCommon;
using SBKMIPConstants;
using SBKMIPAttributes;

namespace SBKMIPCommon
{
	public class TElKMIPDerivationParameters : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Null when no cryptographic parameters are held; this object creates the instance and
		/// frees it in Clear or before replacing it.
		/// </summary>
		protected internal TElKMIPCryptographicParameters FCryptographicParameters;
		
		protected internal byte[] FInitializationVector;
		
		protected internal byte[] FDerivationData;
		
		protected internal byte[] FSalt;
		
		/// <summary>
		/// Meaningful only while FIsSetIterationCount is true; the flag, not the number, decides
		/// whether the count is written, so zero is a valid count.
		/// </summary>
		protected internal int FIterationCount;
		
		protected internal bool FIsSetIterationCount;
		
		/// <summary>
		/// Frees any held instance first, then builds a new one from Value by Assign, so the
		/// caller's object is never stored here; passing null leaves the field null.
		/// </summary>
		protected internal void SetCryptographicParameters(TElKMIPCryptographicParameters Value)
		{
			TElKMIPDerivationParameters _this = this;
			if (_this.CryptographicParameters != null)
			{
				object tempVar = FCryptographicParameters;
				// FreeAndNil takes an object by ref, so the typed field goes through a temporary
				// and is written back as null.
				SBUtils.__Global.FreeAndNil(ref tempVar);
				FCryptographicParameters = (TElKMIPCryptographicParameters) tempVar;
			}
			if (Value != null)
			{
				FCryptographicParameters = new TElKMIPCryptographicParameters();
				FCryptographicParameters.Assign(Value);
			}
		}
		
		protected internal void SetInitializationVector(byte[] Value)
		{
			FInitializationVector = SBBufferUtils.__Global.CloneArray(Value);
		}
		
		protected internal void SetDerivationData(byte[] Value)
		{
			FDerivationData = SBBufferUtils.__Global.CloneArray(Value);
		}
		
		protected internal void SetSalt(byte[] Value)
		{
			FSalt = SBBufferUtils.__Global.CloneArray(Value);
		}
		
		/// <summary>
		/// Any int is accepted, including zero or a negative value; the count stays marked as
		/// present until Clear runs.
		/// </summary>
		protected internal void SetIterationCount(int Value)
		{
			FIsSetIterationCount = true;
			FIterationCount = Value;
		}
		
		public TElKMIPDerivationParameters()
		{
			TElKMIPDerivationParameters _this = this;
			// Nulled before Clear, because Clear reads the CryptographicParameters property to
			// decide whether there is anything to free.
			FCryptographicParameters = null;
			_this.Clear();
		}
		
		/// <summary>
		/// Clear drops the iteration-count flag but keeps the old number in FIterationCount; with
		/// the flag off, that number is no longer written or reported as set.
		/// </summary>
		public void Clear()
		{
			TElKMIPDerivationParameters _this = this;
			if (_this.CryptographicParameters != null)
			{
				object tempVar = FCryptographicParameters;
				SBUtils.__Global.FreeAndNil(ref tempVar);
				FCryptographicParameters = (TElKMIPCryptographicParameters) tempVar;
			}
			FIsSetIterationCount = false;
			FInitializationVector = SBUtils.__Global.EmptyArray();
			FDerivationData = SBUtils.__Global.EmptyArray();
			FSalt = SBUtils.__Global.EmptyArray();
		}
		
		public bool IsSet()
		{
			bool Result = true;
			return Result;
		}
		
		public void SaveToNode(TElKMIPNode ANode)
		{
			TElKMIPDerivationParameters _this = this;
			if (! _this.IsSet())
				throw new EElKMIPError("Invalid Derivation Parameters");
			ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DERIVATION_PARAMETERS;
			ANode.TagType = 1;
			// The cryptographic parameters become the first child only when they exist and report
			// IsSet; the index returned by AddChildNode(null) selects the new child that
			// SaveToNode fills.
			if ((FCryptographicParameters != null) && FCryptographicParameters.IsSet())
				FCryptographicParameters.SaveToNode(ANode[ANode.AddChildNode(null)], false);
			// A null array counts as length zero, so null and empty byte fields are both left out;
			// for example, a 16-byte vector yields one child and an empty salt yields none.
			byte[] InitializationVectorBytes = FInitializationVector;
			int InitializationVectorLength;
			if (InitializationVectorBytes != null)
				InitializationVectorLength = ((Array) InitializationVectorBytes).Length;
			else
				InitializationVectorLength = 0;
			byte[] DerivationDataBytes = FDerivationData;
			int DerivationDataLength;
			if (DerivationDataBytes != null)
				DerivationDataLength = ((Array) DerivationDataBytes).Length;
			else
				DerivationDataLength = 0;
			byte[] SaltBytes = FSalt;
			int SaltLength;
			if (SaltBytes != null)
				SaltLength = ((Array) SaltBytes).Length;
			else
				SaltLength = 0;
			if (InitializationVectorLength > 0)
				ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INITIALIZATION_VECTOR, 8, FInitializationVector));
			if (DerivationDataLength > 0)
				ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DERIVATION_DATA, 8, FDerivationData));
			if (SaltLength > 0)
				ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SALT, 8, FSalt));
			// The count is written whenever it is flagged, even when its value is 0.
			if (FIsSetIterationCount)
				ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ITERATION_COUNT, 2, FIterationCount));
		}
		
		/// <summary>
		/// Throws EElKMIPError when the node is not a derivation-parameters node; children with
		/// other tags are skipped without error.
		/// </summary>
		public void LoadFromNode(TElKMIPNode ANode)
		{
			TElKMIPDerivationParameters _this = this;
			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DERIVATION_PARAMETERS))
			{
				int i = 0;
				_this.Clear();
				for (i = 0; i <= ANode.ChildNodesCount - 1; i++)
				{
					if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRYPTOGRAPHIC_PARAMETERS))
					{
						// When a tag repeats, each later child overwrites the value of the earlier
						// one, so the last occurrence wins.
						FCryptographicParameters = new TElKMIPCryptographicParameters();
						FCryptographicParameters.LoadFromNode(ANode[i], false);
					}
					if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INITIALIZATION_VECTOR))
					{
						FInitializationVector = SBBufferUtils.__Global.CloneArray(ANode[i].ValueAsByteArray);
					}
					if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DERIVATION_DATA))
					{
						FDerivationData = SBBufferUtils.__Global.CloneArray(ANode[i].ValueAsByteArray);
					}
					if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SALT))
					{
						FSalt = SBBufferUtils.__Global.CloneArray(ANode[i].ValueAsByteArray);
					}
					if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ITERATION_COUNT))
						_this.SetIterationCount(ANode[i].ValueAsInteger);
				}
				if (! _this.IsSet())
					throw new EElKMIPError("Invalid Derivation Parameters");
			}
			else
			{
				throw new EElKMIPError("Wrong Tag Name");
			}
		}
		
		/// <summary>
		/// Copies the count and its flag directly instead of calling SetIterationCount, so a count
		/// that is unset in Source stays unset here rather than becoming a flagged 0.
		/// </summary>
		public void Assign(TElKMIPDerivationParameters Source)
		{
			TElKMIPDerivationParameters _this = this;
			_this.Clear();
			_this.SetInitializationVector(Source.InitializationVector);
			_this.SetDerivationData(Source.DerivationData);
			_this.SetSalt(Source.Salt);
			FIterationCount = Source.IterationCount;
			FIsSetIterationCount = Source.IsSetIterationCount;
			_this.SetCryptographicParameters(Source.CryptographicParameters);
		}
		
		public TElKMIPCryptographicParameters CryptographicParameters { get { return FCryptographicParameters; } set { TElKMIPDerivationParameters _this = this; _this.SetCryptographicParameters(value); } }
		
		public byte[] InitializationVector { get { return FInitializationVector; } set { TElKMIPDerivationParameters _this = this; _this.SetInitializationVector(value); } }
		
		public byte[] DerivationData { get { return FDerivationData; } set { TElKMIPDerivationParameters _this = this; _this.SetDerivationData(value); } }
		
		public byte[] Salt { get { return FSalt; } set { TElKMIPDerivationParameters _this = this; _this.SetSalt(value); } }
		
		public int  IterationCount { get { return FIterationCount; } set { TElKMIPDerivationParameters _this = this; _this.SetIterationCount(value); } }
		
		/// <summary>
		/// Read-only; only SetIterationCount, Assign and LoadFromNode turn the flag on, and Clear
		/// turns it off.
		/// </summary>
		public bool  IsSetIterationCount { get { return FIsSetIterationCount; } }
	}
	
}
