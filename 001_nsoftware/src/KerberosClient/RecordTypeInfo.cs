/*
 * Holds one DNS record type's name and its ordered field names, with FieldCount kept equal to
 * their number.
 */
namespace KerberosClient {
internal class RecordTypeInfo {
public int FieldCount;
public string TypeName = "";
public string[] FieldNames = new string[0];
internal RecordTypeInfo(string typeName, string[] fieldNames) {
TypeName = typeName;
FieldCount = fieldNames.Length;
FieldNames = fieldNames;
}
}
}
