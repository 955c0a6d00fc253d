using SBUtils;
namespace SBX509Ext
{
	/// <summary>
    /// A name constraint.
    /// </summary>
    public class TElNameConstraint : SBBaseClasses.TSBDisposableBase
	{
		#pragma warning disable 1591

		/// <summary>
		/// The base name is created with the constraint and freed in Destroy, so it is never null
		/// before then.
		/// </summary>
		protected internal TElGeneralName FBase;
		
		protected internal int FMinimum;
		

		protected internal int FMaximum;
		#pragma warning restore 1591
		
		/// <summary>
        /// Creates an instance of the class.
        /// </summary>
        public TElNameConstraint() : base()
		{
			FBase = new TElGeneralName();

		}

		/// <summary>
        /// Releases the base name and destroys the object.
        /// </summary>
        public override void Destroy()
		{
			object a = FBase;SBUtils.__Global.FreeAndNil(ref a);FBase = (TElGeneralName)a;
			base.Destroy();
		}

		/// <summary>
        /// The base of the name constraint.
        /// </summary>
        public TElGeneralName Base
		{
			get
			{
				return FBase;
			}
		}

		/// <summary>
        /// The minimum value of the name constraint.
        /// </summary>
        public int Minimum
		{
			get
			{
				return FMinimum;
			}
			set
			{
				// No check ties this value to Maximum; either can be set to any integer, including
				// one below the other.
				FMinimum = value;
			}
		}

		/// <summary>
        /// The maximum value of the name constraint.
        /// </summary>
        public int Maximum
		{
			get
			{
				return FMaximum;
			}
			set
			{
				// Stored exactly as given, with no range check.
				FMaximum = value;
			}
		}

	}
}
