using SBUtils;
using SBBufferUtils;
using SBStrUtils;
using SBBaseClasses;
using SBASN1Tree;
using SBConstants;
using static SBBufferUtils.__Global;

namespace SBX509Ext
{
	/// <summary>
	/// The object that provides management of the Basic Constraints extension.
	/// </summary>
	public class TElBasicConstraintsExtension : TElCustomExtension
	{
		protected internal bool FCA;

		protected internal int FPathLenConstraint;

		/// <summary>
		/// Resets to a non-CA certificate with a path length of 0.
		/// </summary>
		protected internal override void Clear()
		{
			FCA = false;
			FPathLenConstraint = 0;
		}

		protected internal override byte[] GetOID()
		{
			byte[] result;
			result = CloneArray(__Global.SB_CERT_OID_BASIC_CONSTRAINTS);
			return result;
		}

		/// <summary>
		/// The OID is fixed to Basic Constraints, so a value passed here is ignored.
		/// </summary>
		protected internal override void SetOID(byte[] Value)
		{
		}

		/// <summary>
		/// Denotes whether the designated certificate can be used for issuing other certificates.
		/// </summary>
		public bool CA
		{
			get
			{
				{
					return FCA;
				}
				
			}

			set
			{
				FCA = value;
			}

		}

		/// <summary>
		/// Specifies the length of the chain that may begin with a child certificate of this one.
		/// </summary>
		public int PathLenConstraint
		{
			get
			{
				{
					return FPathLenConstraint;
				}
				
			}

			set
			{
				FPathLenConstraint = value;
			}

		}
	}
}
