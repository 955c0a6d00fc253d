using System;
using SBKMIPCommon;
using SBKMIPEncodingCommon;
using SBKMIPAttributes;
using SBKMIPConstants;

namespace SBKMIPCommon
{
	/// <summary>
	/// The abstract class to represent all plaintex kmip objects values, containing additional group of objects in the value structure.
	/// </summary>
	public abstract class TElKMIPBasePlaintextKeyValue : TElKMIPKeyValue
	{
		/// <summary>
		/// Represents group of Attribute objects.
		/// </summary>
		protected internal TElKMIPAttributesList FAttributes;



		/* protected */
		protected internal virtual void Clear()
		{
			FAttributes.Clear();

		}
		/// <exception cref="SBKMIPConstants.EElKMIPError">An exception of this type is raised automatically when some error in work withkmip objects is occured. To obtain detailed information of error nature, please, see the EMessage property. </exception>
		protected internal int LoadAttributesFromNode(TElKMIPNode ANode)
		{
			// -1 stays the marker for no key material entry found.
			int keyMaterialIndex = -1;
			TElKMIPAttributeFactory factory = new TElKMIPAttributeFactory();
			try
			{
				for (int i = 0; i <= ANode.ChildNodesCount - 1; i++)
				{
					if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_MATERIAL))
					{
						// When several key material entries appear, the last one wins; the
						// returned value is its child position in ANode, not a position in
						// FAttributes.
						keyMaterialIndex = i;
					}
					if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE))
					{
						try
						{
							int attributeIndex = FAttributes.Add(factory.CreateInstance(ANode[i]));
							// A negative index from Add means the attribute was not stored, so the
							// node is rejected.
							if (attributeIndex >= 0)
							{
								FAttributes[attributeIndex].LoadFromNode(ANode[i]);
							}
							else
							{
								throw new EElKMIPError("Invalid Key Value");
							}
						}
						catch (System.Exception E)
						{
							// save data for internal error 
							if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
							{
								SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID,
								  "KMIPCommon",
								  "SBKMIPCommon",
								  "TElKMIPBasePlaintextKeyValue",
								  "LoadAttributesFromNode",
								  E.Message);
								SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID,
								  "KMIPCommon",
								  "SBKMIPCommon",
								  "TElKMIPBasePlaintextKeyValue",
								  "LoadAttributesFromNode",
								  "Node with an error:");
								SBKMIPEncodingCommon.__Global.DumperKMIPNode(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID,
								  "KMIPCommon",
								  "SBKMIPCommon",
								  "TElKMIPBasePlaintextKeyValue",
								  "LoadAttributesFromNode",
								  ANode);
							}
							// Rethrows the original exception after logging; attributes added
							// before the failure stay in FAttributes.
							throw;
						}
					}
				}
				// Checked only after the loop, so attributes after the key material still load; a
				// node with no children also fails here.
				if (keyMaterialIndex == -1)
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Key Value");
				}
			}
			finally
			{
				// FreeAndNil takes a ref object, so the factory goes through an object local and
				// back.
				object o = factory;
				SBUtils.__Global.FreeAndNil(ref o);
				factory = (TElKMIPAttributeFactory)o;
			}
			return keyMaterialIndex;
		}
		public TElKMIPBasePlaintextKeyValue() : base()
		{
			FAttributes = new TElKMIPAttributesList();
		}
		public override void Destroy()
		{
			object o = FAttributes;
			SBUtils.__Global.FreeAndNil(ref o);
			FAttributes = (TElKMIPAttributesList)o;
			base.Destroy();
		}


		/* public */
		/// <summary>
		/// Represents group of Attribute objects.
		/// </summary>
		public TElKMIPAttributesList Attributes
		{
			get
			{
				return FAttributes;
			}
		}


	}
}
