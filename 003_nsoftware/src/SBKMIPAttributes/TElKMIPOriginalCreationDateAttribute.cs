/*
 * Defines a read-only date-time KMIP attribute named "Original Creation Date"; the value
 * constructor runs the default one before SetValue.
 */
using System;
using SBUtils;

namespace SBKMIPAttributes
{
	public class TElKMIPOriginalCreationDateAttribute : TElKMIPDateTimeAttribute
	{
		
		public TElKMIPOriginalCreationDateAttribute() : base()
		{
			this.FName = "Original Creation Date";
			this.FReadOnly = true;
		}

		public TElKMIPOriginalCreationDateAttribute(DateTime Value) : this()
		{
			this.SetValue(Value);
		}
	}
}
