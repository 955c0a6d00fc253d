using SBDumper;
using SBKMIPEncodingCommon;

// Written from its callers (the KMIP objects, operations and messages): the absent __Global of SBKMIPCommon.
namespace SBKMIPCommon
{
	public class __Global
	{
		/// <summary>Writes a key value to the dumper: its kind, then its encoded node tree (when it is complete).</summary>
		public static void DumperKMIPKeyValue(TSBDumperDetailLevel Level, string ObjectID, string Package, string Module, string ClassName, string Method, TElKMIPKeyValue KeyValue)
		{
			TElDumper Dumper = SBDumper.__Global.Dumper();
			if (Dumper == null || Dumper.Level == TSBDumperDetailLevel.ddlNone)
				return;
			if (KeyValue == null)
			{
				Dumper.WriteString(Level, ObjectID, Package, Module, ClassName, Method, "Key Value: NULL");
				return;
			}
			Dumper.WriteString(Level, ObjectID, Package, Module, ClassName, Method, "Key Value: " + KeyValue.GetType().Name);
			if (KeyValue.IsSet())
			{
				TElKMIPNode Node = new TElKMIPNode();
				KeyValue.SaveToNode(Node);
				SBKMIPEncodingCommon.__Global.DumperKMIPNode(Level, ObjectID, Package, Module, ClassName, Method, Node);
			}
		}
	}
}
