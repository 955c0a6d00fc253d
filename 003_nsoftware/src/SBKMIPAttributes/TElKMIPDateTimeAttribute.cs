/*
 * Holds a KMIP attribute whose value is a date and time, with a flag recording whether a value has
 * been given. Setting Value or loading from a node marks it set; Clear resets the flag, and the
 * constructor calls Clear so a new instance starts unset. SaveToNode refuses to write until a
 * value is set, then appends the value as a child after the base class writes its part.
 * LoadFromNode checks the tag, lets the base class parse its part, then reads the value child at
 * the index the base returns.
 */
namespace SBKMIPAttributes
{
	public class TElKMIPDateTimeAttribute : TElKMIPAttribute
	{
		protected internal System.DateTime FValue;
		/// <summary>
		/// True only after SetValue, or after Assign from a set source; FValue has no meaning while
		/// this is false.
		/// </summary>
		protected internal bool FIsSetValue;

		protected internal override void Clear()
		{
			base.Clear();
			FIsSetValue = false;
		}

		protected internal void SetValue(System.DateTime Value)
		{
			FIsSetValue = true;
			FValue = Value;
		}

		public TElKMIPDateTimeAttribute()
		{
			Clear();
		}

		public override bool IsSet()
		{
			bool isSet = FIsSetValue;
			return isSet;
		}

		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode? ANode, bool SaveIndex = true)
		{
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
			}

			// Base content is written first, so the value child comes after it.
			base.SaveToNode(ANode, SaveIndex);
			ANode!.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_VALUE, FValue));
		}

		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode? ANode)
		{
			if (SBBufferUtils.__Global.CompareContent(ANode!.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE))
			{
				Clear();
				// A negative index means the base found no value child.
				int index = LoadFromBaseNode(ANode);
				if (index >= 0)
				{
					try
					{
						System.DateTime value = ANode[index].ValueAsDateTime;
						SetValue(value);
					}
					catch (System.Exception E)
					{
						// Errors are logged only when a dumper exists and its level is not
						// ddlNone.
						if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
						{
							SBDumper.__Global.Dumper()!.WriteString(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPCommon", nameof(SBKMIPAttributes), nameof(TElKMIPDateTimeAttribute), nameof(LoadFromNode), E.Message);
							SBDumper.__Global.Dumper()!.WriteString(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPCommon", nameof(SBKMIPAttributes), nameof(TElKMIPDateTimeAttribute), nameof(LoadFromNode), "Node with an error:");
							SBKMIPEncodingCommon.__Global.DumperKMIPNode(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPCommon", nameof(SBKMIPAttributes), nameof(TElKMIPDateTimeAttribute), nameof(LoadFromNode), ANode);
						}

						new SBKMIPConstants.EElKMIPError("Invalid Attribute");
					}
				}
				else
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}

				// If reading the value threw, SetValue never ran and the flag is still false from
				// Clear, so this throws.
				if (!IsSet())
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Wrong Tag Name");
			}
		}

		public override void Assign(TElKMIPAttribute Source)
		{
			if (!(Source is TElKMIPDateTimeAttribute))
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			}

			base.Assign(Source);
			FValue = (Source as TElKMIPDateTimeAttribute)!.Value;
			// The source's flag is copied too, so assigning from an unset source leaves this one
			// unset.
			FIsSetValue = (Source as TElKMIPDateTimeAttribute)!.IsSetValue;
		}

		/// <summary>
		/// The setter goes through SetValue, so any assignment also marks the value as set.
		/// </summary>
		public System.DateTime Value { get { return FValue; } set { TElKMIPDateTimeAttribute sa = this; sa.SetValue(value); } }

		public bool IsSetValue => FIsSetValue;
	}
}
