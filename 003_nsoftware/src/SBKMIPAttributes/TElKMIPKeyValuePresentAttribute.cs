/*
 * Defines a read-only boolean KMIP attribute named "Key Value Present" whose IsSupportedObject
 * accepts four object types.
 */
using SBUtils;

namespace SBKMIPAttributes
{
	public class TElKMIPKeyValuePresentAttribute : TElKMIPBooleanAttribute
	{
		
		public TElKMIPKeyValuePresentAttribute() : base()
		{
			this.Clear();
			this.FName = "Key Value Present";
			this.FReadOnly = true;
		}

		public TElKMIPKeyValuePresentAttribute(bool Value) : this()
		{
			this.SetValue(Value);
		}
		
		/// <summary>
		/// Object types 2, 4, 5 and 7 return true; every other value returns false.
		/// </summary>
		public override bool IsSupportedObject(int ObjectType)
		{
			bool result;
			switch (ObjectType)
			{
				case 2:
				case 4:
				case 5:
				case 7:
					{
						result = true;
						break;
					}
				default:
					{
						result = false;
						break;
					}
			}
			return result;
		}
	}
}
