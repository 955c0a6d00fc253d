/*
 * Builds an in-memory model of an EDMX-style schema from a DocumentLoader that moves through XML
 * by XPath. Each constructor reads the node the loader currently points at and selects child nodes
 * by 1-based indexed XPath until a selection fails, building a child item from each. It then
 * reselects its own path with ValidateXPath so the caller continues from the same node. Entity
 * types add key names and navigation properties to complex types, and associations hold two ends
 * whose multiplicity and delete action are stored as integers.
 */
using Common;
namespace TlsHandshake
{
internal class ComplexType : SchemaItem {
	public ObjectList GetProperties() {
		return properties;
	}

	private ObjectList properties = new ObjectList();
	public ComplexType(string name, DocumentLoader loader, int level)
		: base(name, loader, level) {
		string basePath = loader.GetCurrentXPath();
		// The loop relies on TrySelectXPath leaving the loader on the matched Property, so
		// TypedElement reads that node; index starts at 1 because XPath positions are 1-based.
		for (int index = 1; loader.TrySelectXPath(basePath + "/Property[" + index.ToString() + "]"); index++) {
			properties.Add(new TypedElement(GetSchemaName(), loader, level));
		}

		loader.ValidateXPath(basePath);
	}
}

internal class EntityType : ComplexType {
	private string[] keyNames;
	public string[] GetKeyNames() {
		return keyNames;
	}

	public ObjectList GetNavigationProperties() {
		return navigationProperties;
	}

	private ObjectList navigationProperties = new ObjectList();
	public EntityType(string name, DocumentLoader loader, int level) : base(name, loader, level) {
		string basePath = loader.GetCurrentXPath();
		int index = 1;
		ObjectList keys = new ObjectList();
		for (; loader.TrySelectXPath(basePath + "/Key/PropertyRef[" + index.ToString() + "]"); index++) {
			keys.Add(loader.GetAttributeValueByName("Name"));
		}

		// With no PropertyRef, keyNames stays null rather than becoming an empty array.
		if (keys.Count > 0) {
			keyNames = new string[keys.Count];
			for (int i = 0; i < keys.Count; i++) {
				keyNames[i] = (string)keys[i];
			}
		}

		index = 1;
		for (; loader.TrySelectXPath(basePath + "/NavigationProperty[" + index.ToString() + "]"); index++) {
			navigationProperties.Add(new AssociationType(GetSchemaName(), loader, level));
		}

		loader.ValidateXPath(basePath);
	}
}

internal class Association : SchemaItem {
	private AssociationEnd end1;
	private AssociationEnd end2;
	public Association(string name, DocumentLoader loader) : base(name, loader, 1) {
		string basePath = loader.GetCurrentXPath();
		// Each End is selected before its AssociationEnd is built, so only the first two End
		// children are read.
		loader.ValidateXPath(basePath + "/End[1]");
		end1 = new AssociationEnd(GetSchemaName(), loader);
		loader.ValidateXPath(basePath + "/End[2]");
		end2 = new AssociationEnd(GetSchemaName(), loader);
		loader.ValidateXPath(basePath);
	}

	public AssociationEnd FindEnd(string role) {
		if (ODataConnection.EqualsIgnoreCase(role, end1.GetRole())) {
			return end1;
		}

		if (ODataConnection.EqualsIgnoreCase(role, end2.GetRole())) {
			return end2;
		}

		return null;
	}
}

internal class AssociationEnd : SchemaItem {
	private int multiplicity;
	private int deleteAction;
	public string GetRole() {
		return role;
	}

	public string GetTypeName() {
		return StripSchemaPrefix(typeName);
	}

	public int GetMultiplicity() {
		return multiplicity;
	}

	public int GetDeleteAction() {
		return deleteAction;
	}

	private string role = "";
	private string typeName = "";
	public AssociationEnd(string name, DocumentLoader loader) : base(name, loader, 1) {
		string basePath = loader.GetCurrentXPath();
		role = loader.GetAttributeValueByName("Role");
		typeName = loader.GetAttributeValueByName("Type");
		string multiplicityText = loader.GetAttributeValueByName("Multiplicity");
		// A text of "1" gives 1, "*" gives 2, and anything else, such as "0..1", gives 0.
		if (ODataConnection.EqualsIgnoreCase(multiplicityText, "1")) {
			multiplicity = 1;
		}
		else if (ODataConnection.EqualsIgnoreCase(multiplicityText, "*")) {
			multiplicity = 2;
		}
		else {
			multiplicity = 0;
		}

		// Without an OnDelete child, deleteAction keeps its default of 0.
		if (loader.TrySelectXPath(loader.GetCurrentXPath() + "/OnDelete")) {
			if (ODataConnection.EqualsIgnoreCase(loader.GetAttributeValueByName("Action"), "Cascade")) {
				deleteAction = 1;
			}
			else {
				deleteAction = 0;
			}
		}

		loader.ValidateXPath(basePath);
	}
}
}
