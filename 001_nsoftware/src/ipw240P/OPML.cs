/*
 * Builds JSON text from a flat list of path/value items, holds OData metadata elements, and walks
 * an OPML document to raise header and outline events. JsonPathWriter.Build sorts items by path so
 * that shared prefixes sit together. MoveToPath then compares each path with a stack of open
 * elements, closes the containers that no longer apply and opens new ones before the value is
 * written. The needsComma flag carries comma state between all of the writer's calls. The OData
 * classes take their values from a reader in their constructors, and ODataElement reads the shared
 * name and documentation. OpmlParser resets and loads its document, checks for an opml root, then
 * reports each head child and, parent before children, each body outline to its handler.
 */
#pragma warning disable 1591

namespace ipw240P
{
	using System;
	using System.IO;
	using System.Threading.Tasks;
	using System.Security;
	using System.Globalization;
	using System.Net.Sockets;
	using System.Xml.Schema;
	using System.Xml.Serialization;

	/// <summary>
	/// Writer state is one buffer plus needsComma; nothing clears either between Build calls, so an
	/// instance builds one document.
	/// </summary>
	internal sealed class JsonPathWriter : dxN {
		public byte[] ToBytes() {
			return dxa.sx(buffer.g());
		}
		// Indicates the beginning of a new object.
		public void StartObject() {
			// needsComma is true only after a finished value or a closed container at the same
			// level, so the first member after an opening brace is not preceded by a comma.
			if (needsComma) buffer.i(',');
			buffer.i('{');
			needsComma = false;
		}
		// Indicates the end of an object.
		public void EndObject() {
			buffer.i('}');
			// Setting needsComma here makes a following sibling of this object be preceded by a
			// comma.
			needsComma = true;
		}
		// Indicates the beginning of a new array.
		public void StartArray() {
			if (needsComma) buffer.i(',');
			buffer.i('[');
			needsComma = false;
		}
		// Indicates the end of an array.
		public void EndArray() {
			buffer.i(']');
			needsComma = true;
		}
		// Prints a name in the output JSON.
		public void WriteName(string name) {
			// A comma comes first only when a sibling preceded this name; needsComma is then
			// cleared so the value after the colon gets no comma.
			if (needsComma) buffer.i(',');
			needsComma = false;
			buffer.i('"');
			WriteEscaped(name);
			buffer.V("\":");
		}
		// Appends text with the characters that JSON strings require to be escaped.
		private void WriteEscaped(string text) {
			// A null text is handed to buffer.V unchanged and the character loop is skipped.
			if (text == null) { buffer.V(text); return; }
			foreach (char c in text) {
				switch (c) {
					case '"': buffer.V("\\\""); break;
					case '\\': buffer.V("\\\\"); break;
					case '\n': buffer.V("\\n"); break;
					case '\r': buffer.V("\\r"); break;
					case '\t': buffer.V("\\t"); break;
					case '\b': buffer.V("\\b"); break;
					case '\f': buffer.V("\\f"); break;
					default:
						if (c < ' ') buffer.V("\\u" + ((int)c).ToString("x4", CultureInfo.InvariantCulture));
						else buffer.i(c);
						break;
				}
			}
		}
		// Prints a String in the output JSON
		public void WriteString(string value) {
			WriteValue(value, true);
		}

		// Prints a String with or without surrounding quotes.
		public void WriteValue(string value, bool quoted) {
			if (needsComma) buffer.i(',');
			// With quoted false the value is neither quoted nor escaped, so the caller must supply
			// a valid JSON literal such as 12.5 or true.
			if (quoted) buffer.i('"');
			if (quoted) WriteEscaped(value); else buffer.V(value);
			if (quoted) buffer.i('"');
			needsComma = true;
		}
		/// <summary>
		/// Items are written inside one outer object opened here, and with an empty list only that
		/// object is opened and closed; SortByPath reorders the caller's list in place.
		/// </summary>
		public byte[] Build(dSJ items) {
            this.StartObject();
            if (items.Count > 0) {
                SortByPath(items);
                dSJ openPath = new dSJ();
                for (int index = 0; index < items.Count; index++) {
                    // MoveToPath leaves the stack matching this item's parts, with any name
                    // already written, so the value lands directly after it.
                    JsonPathValue item = (JsonPathValue)items[index];
                    MoveToPath(item.Path, openPath);
                    // value types 0, 1, 3, 4 and 5 are written as they are, all others as quoted strings
                    switch (item.ValueType) {
						// ODataProperty.GetJsonType yields 3 for numbers and 4 for booleans, which
						// fall in this raw group, and 2 for strings, which falls to the quoted
						// default.
						case 0:
						case 1:
						case 3:
						case 4:
						case 5:
							WriteValue(item.Value, false);
							break;
						default:
							WriteString(item.Value);
							break;
                    }
				}

				// close the items still open
				while (openPath.Count > 1) {
					// The loop stops at one element because the first element's name sits in the
					// outer object, which is closed below; each deeper element closes the
					// container opened for it, and kind 2 closes nothing. With parts a,b then a,c
					// the stack ends as [a,c], giving one EndObject here and then the outer one.
					JsonPathElement element = (JsonPathElement)openPath[openPath.Count - 1];
					if (element.IsArray()) { this.EndArray(); }
					else if (element.IsObject())
						EndObject();
					openPath.RemoveAt(openPath.Count - 1);
				}
			}
			// close the initial object
			EndObject();

			return ToBytes();
		}
		// Sorts the items by path in ordinal order.
		private void SortByPath(dSJ items) {
			// Null lists and lists of fewer than two items are returned untouched.
			if (items == null || !(items.Count > 1)) return;
			int last = items.Count - 1;
			bool swapped = false;
			string current, previous;
			int pass = 0;
			// Each pass walks from the end down to pass, moving a path that orders before its
			// neighbour one step forward, so after pass p the smallest remaining path sits at p.
			for (; pass < last; pass++) {
				swapped = false;
				for (int index = last; index > pass; index--) {
					current = ((JsonPathValue)items[index]).Path;
					previous = ((JsonPathValue)items[index - 1]).Path;
					// Ordinal comparison orders by character code, so "B/x" sorts before "a/x" (66
					// < 97); this makes items with a common prefix adjacent, so each container is
					// opened once.
					if (string.Compare(current, previous, System.StringComparison.Ordinal) < 0) {
						object moved = items[index];
						items.RemoveAt(index);
						items.Z(moved, index - 1);
						swapped = true;
					}
				}
				// A pass with no reordering means the list is in order, so the remaining passes
				// are skipped.
				if (!swapped) return;
			}
		}

		private void MoveToPath(string path, dSJ openPath) {
			// A path failing the zz.JL check raises error 906 before anything is written for it.
			if (zz.JL(path)) {
				throw new dxQ(906, "Name cannot be empty.");
			}
			// The test needs '/' or the end right after "/json", in any letter case, so "/JSON/a"
			// matches and "/jsonData" does not; a match goes through dxa.sa with offset 5, the
			// length of "/json".
			if (path.ToLower(CultureInfo.InvariantCulture).StartsWith("/json", StringComparison.Ordinal) && (path.Length == 5 || path[5] == '/')) path = dxa.sa(path, 5);
			string[] parts = dxa.sQ(path, "/");
			int common = 0;
			// common becomes the number of leading parts that pass zz.b against the names already
			// on the stack, in order, stopping at the first mismatch.
			for (; common < openPath.Count && common < parts.Length; common++) {
				if (!zz.b(parts[common], ((JsonPathElement)openPath[common]).GetName())) {
					break;
				}
			}
			int opened;

			// close old tags 
			bool continueArray = false;
			// Elements deeper than the divergence level are closed from the top down; the one at
			// index common is only popped, because its container is shared with the new sibling
			// and stays open.
			while (openPath.Count > common) {
				JsonPathElement element = (JsonPathElement)openPath[openPath.Count - 1];
				if (openPath.Count - common > 1) {
					if (element.IsArray()) { this.EndArray(); }
					else if (element.IsObject())
						EndObject();
				} else { continueArray = element.IsArray(); }
				openPath.RemoveAt(openPath.Count - 1);
			}
			opened = 0;
			// open new tags 
			for (; common < parts.Length; common++) {
				// Every element is marked nested when the path has more than one part, so a
				// one-part path gets kind 2 unless its name is an array index.
				JsonPathElement element = new JsonPathElement(parts[common], (parts.Length > 1));
				// Only the first newly opened level may reuse an existing container; deeper levels
				// open their own array or object, and object levels also write their name.
				// Example: the first item a,b writes a's name, then opens an object and writes b's
				// name.
				if (element.IsArray()) { if (opened > 0 || !continueArray) this.StartArray(); }
				else { if (opened > 0) this.StartObject(); this.WriteName(element.GetName()); }
				opened++;
				openPath.Add((object)element);
			}
		}
		private bool needsComma = false;
		private dxr buffer = new dxr();
	}
	/// <summary>
	/// kind is 1 for an array index such as "[2]", 0 for a name within a multi-part path and 2
	/// otherwise; the field default of 5 is always replaced by the constructor.
	/// </summary>
	internal sealed class JsonPathElement : dxN {
		private string name = "";
		private int kind = 5;
		public JsonPathElement(string name, bool nested) {
			this.name = name;
			kind = GetKind(name, nested);
		}
		public string GetName() {
			return name;
		}
		public bool IsArray() {
			return kind == 1;
		}
		public bool IsObject() {
			return kind == 0;
		}
		private static int GetKind(string name, bool nested) {
			// A name is an array index when it passes the dxa.RR check, starts with '[' and has a
			// ']' after the first character; "[0]" qualifies and "[" alone does not.
			if (!dxa.RR(name) && name[0] == '[') {
				int closeIndex = name.IndexOf(']');
				if (closeIndex > 0) return 1;
			}
			return nested ? 0 : 2;
		}
	}
	/// <summary>
	/// Path decides where and in what order Build places the item; ValueType chooses raw or quoted
	/// output.
	/// </summary>
	internal sealed class JsonPathValue : dxN {
		public string Path = "";
		public string Value = "";
		public int ValueType = 0;
		public JsonPathValue(string path, string value, int valueType) {
			Path = path;
			Value = value;
			ValueType = valueType;
		}
	}
	/// <summary>
	/// Holds three strings set only by the constructor; Clone makes a shallow copy that shares the
	/// same immutable strings.
	/// </summary>
	internal sealed class StringTriple : dxN {
		private string first;
		private string second;
		private string third;
		public StringTriple() { }
		public StringTriple(string first, string second, string third) {
			this.first = first;
			this.second = second;
			this.third = third;
		}
		public string GetSecond() { return second; }
		public string GetFirst() { return first; }
		public string GetThird() { return third; }
		public override object Clone() {
			return MemberwiseClone();
		}
	}
	/// <summary>
	/// value and isNull are linked: SetValue recomputes isNull from the new value and SetNull(true)
	/// clears the value, so whichever is called last decides the state; SetNull(false) leaves the
	/// value as it was.
	/// </summary>
	internal sealed class ODataProperty : dxN {
		private string source;
		private string name;
		private string value;
		private string key;
		private bool isNull;
		private string typeName;
		public ODataProperty() { }
		public ODataProperty(string name, string value) {
			SetName(name);
			SetValue(value);
		}
		public ODataProperty(string name, string value, string typeName) {
			SetName(name);
			SetValue(value);
			SetTypeName(typeName);
		}
		//------------------------------------------------------------
		//  PROPERTIES
		//------------------------------------------------------------

		public string GetSource() {
			return source;
		}
		public void SetSource(string source) {
			this.source = source;
		}
		/// <summary>
		/// The name of the property.
		/// </summary>
		public string GetName() {
			return name;
		}
		public void SetName(string name) {
			this.name = name;
		}
		/// <summary>
		/// The value of the property. An empty value marks the property as null.
		/// </summary>
		public string GetValue() {
			return value;
		}
		public void SetValue(string value) {
			this.value = value;
			isNull = zz.JL(value);
		}
		public string GetKey() {
			return key;
		}
		internal void SetKey(string key) {
			this.key = key;
		}
		/// <summary>
		/// Whether the property is null. Setting it clears the value.
		/// </summary>
		public bool IsNull() {
			return isNull;
		}
		public void SetNull(bool isNull) {
			this.isNull = isNull;
			if (isNull) value = "";
		}
		/// <summary>
		/// The data type name of this property
		/// </summary>
		public string GetTypeName() {
			return typeName;
		}
		public void SetTypeName(string typeName) {
			this.typeName = typeName;
		}

		/// <summary>
		/// Converts the data type name to the JSON value type:
		///  2: String (default type)
		///  3: Number
		///  4: Boolean
		/// </summary>
		public int GetJsonType() {
			// Matching is by case-sensitive substring, so "Edm.Int16", "Edm.Int64" and
			// "Collection(Edm.Double)" give 3, while "Edm.Decimal" and "edm.int32" give 2.
			if (!dxa.RR(typeName)) {
				if (typeName.IndexOf("Edm.Double", StringComparison.Ordinal) >= 0 || typeName.IndexOf("Edm.Float", StringComparison.Ordinal) >= 0 || typeName.IndexOf("Edm.Int", StringComparison.Ordinal) >= 0) return 3;
				if (typeName.IndexOf("Edm.Boolean", StringComparison.Ordinal) >= 0) return 4;
			}
			return 2;
		}
		public override object Clone() {
			return MemberwiseClone();
		}
	}
	/// <summary>
	/// The reader constructor fills one of two attribute sets: at level 2 Type, Partner, Nullable,
	/// ContainsTarget, OnDelete and the referential constraints; at other levels Relationship,
	/// FromRole and ToRole. Getters for the other set return their field defaults.
	/// </summary>
	internal sealed class ODataNavigationProperty : ODataElement {
		private string relationship = "";
		private string fromRole = "";
		private string multiplicity = "";
		private string entityType = "";
		private int primaryKeyIndex = 0;
		private string targetType = "";
		private int onDelete = 0;
		private string toRole = "";
		private string navigationName = "";
		private string dependent = "";
		private int dependentKeyIndex = 0;
		private string referencedType = "";
		private string typeName = "";
		private string partner = "";
		private dSJ constraints = new dSJ();
		/// <summary>
		/// Selects which constraint the constraint getters read; SetConstraintIndex stores any
		/// value without checking it against the count.
		/// </summary>
		private int constraintIndex = 0;
		private bool nullable = true;
		private bool containsTarget = false;
		public ODataNavigationProperty() { }
		/// <summary>
		/// The FromRole of the relationship.
		/// </summary>
		public string GetFromRole() { return fromRole; }
		public string GetMultiplicity() { return multiplicity; }
		public void SetMultiplicity(string value) {
			multiplicity = value;
		}
		public string GetEntityType() { return this.entityType; }
		public void SetEntityType(string value) { this.entityType = value; }
		public int GetPrimaryKeyIndex() { return primaryKeyIndex; }
		public void SetPrimaryKeyIndex(int value) {
			primaryKeyIndex = value;
		}
		public string GetTargetType() { return this.targetType; }
		public void SetTargetType(string value) { this.targetType = value; }

		/// <summary>
		/// The OnDelete action of the navigation property:
		///   0. No action specified. This is the default value.
		///   1. Cascade
		///   2. SetNull
		///   3. SetDefault
		/// </summary>
		public int GetOnDelete() { return onDelete; }
		public void SetOnDelete(int value) {
			onDelete = value;
		}
		/// <summary>
		/// The relationship name without the namespace.
		/// </summary>
		public string GetRelationshipName() { return StripNamespace(relationship); }
		/// <summary>
		/// The ToRole of the relationship.
		/// </summary>
		public string GetToRole() { return toRole; }
		public string GetNavigationName() { return navigationName; }
		public void SetNavigationName(string value) {
			navigationName = value;
		}
		public string GetDependent() { return dependent; }
		public void SetDependent(string value) {
			dependent = value;
		}
		public int GetDependentKeyIndex() { return dependentKeyIndex; }
		public void SetDependentKeyIndex(int value) {
			dependentKeyIndex = value;
		}
		public string GetReferencedType() { return referencedType; }
		/// <summary>
		/// The ContainsTarget attribute of the navigation property.
		/// </summary>
		public bool GetContainsTarget() { return containsTarget; }
		public void SetReferencedType(string value) {
			referencedType = value;
		}
		/// <summary>
		/// The indicator that the navigation property can be null.
		/// </summary>
		public bool IsNullable() { return nullable; }
		/// <summary>
		/// The Partner attribute of the navigation property.
		/// </summary>
		public string GetPartner() { return partner; }
		/// <summary>
		/// Count of referential constraints.
		/// </summary>
		public int GetConstraintCount() { return constraints.Count; }
		/// <summary>
		/// The index of the current referential constraint.
		/// </summary>
		public int GetConstraintIndex() { return constraintIndex; }
		public void SetConstraintIndex(int value) {
			constraintIndex = value;
		}
		/// <summary>
		/// The Property of the current referential constraint.
		/// </summary>
		public string GetConstraintProperty() {
			// An index at or past the constraint count yields an empty string.
			if (!(constraintIndex < constraints.Count)) return "";
			else {
				ODataReferentialConstraint constraint = (ODataReferentialConstraint)constraints[constraintIndex];
				return constraint.GetProperty();
			}
		}
		/// <summary>
		/// The ReferencedProperty of the current referential constraint.
		/// </summary>
		public string GetConstraintReferencedProperty() {
			if (!(constraintIndex < constraints.Count)) return "";
			else {
				ODataReferentialConstraint constraint = (ODataReferentialConstraint)constraints[constraintIndex];
				return constraint.GetReferencedProperty();
			}
		}
		/// <summary>
		/// The Type attribute of the navigation property.
		/// </summary>
		public string GetTypeName() { return this.typeName; }
		//------------------------------------------------------------
		//  CONSTRUCTOR/DESTRUCTOR
		//------------------------------------------------------------
		public ODataNavigationProperty(string ns, dFV reader, int level) : base(ns, reader, level) {
			if (level == 2) {
				this.typeName = reader.fO("Type");
				partner = reader.fO("Partner");
				// nullable stays true unless the value is exactly "false" under case-sensitive
				// Equals; containsTarget needs exactly "true".
				nullable = !reader.fO("Nullable").Equals("false");
				containsTarget = reader.fO("ContainsTarget").Equals("true");
				if (reader.fy("OnDelete")) {
					string action = reader.fO("Action");
					// An Action other than the three names, an empty one included, leaves onDelete
					// at 0.
					if (zz.b(action, "Cascade")) { onDelete = 1; }
					else if (zz.b(action, "SetNull")) { onDelete = 2; }
					else if (zz.b(action, "SetDefault")) { onDelete = 3; }
					else { onDelete = 0; }
					reader.XW("..");
				}
				constraints.Clear();
				// The loop stops at the first index whose lookup fails, so constraints[0] holds
				// ReferentialConstraint[1] and entries after a gap are never read.
				int index = 1;
				// referential constraints are numbered consecutively
				while (reader.fy("ReferentialConstraint[" + index.ToString() + "]")) {
					ODataReferentialConstraint constraint = new ODataReferentialConstraint(reader.fO("Property"), reader.fO("ReferencedProperty"));
					constraints.Add((object)constraint);
					reader.XW("..");
					index++;
				}
			} else {
				relationship = reader.fO("Relationship");
				fromRole = reader.fO("FromRole");
				toRole = reader.fO("ToRole");
			}
		}
		public string GetRelationship() { return relationship; }
		public override object Clone() {
			return MemberwiseClone();
		}
	}
	internal sealed class ODataReferentialConstraint : dxN {
		//OData Referential Constraint
		private string property = "";
		private string referencedProperty = "";
		public ODataReferentialConstraint(string property, string referencedProperty) {
			this.property = property;
			this.referencedProperty = referencedProperty;
		}
		public string GetProperty() { return this.property; }
		public string GetReferencedProperty() { return this.referencedProperty; }
		public override object Clone() {
			return MemberwiseClone();
		}
	}
	/// <summary>
	/// Adds the EntityType attribute to the name and documentation read by ODataElement.
	/// </summary>
	internal sealed class ODataEntitySet : ODataElement {
		private string entityType = "";
		//------------------------------------------------------------
		//  CONSTRUCTOR/DESTRUCTOR
		//------------------------------------------------------------
		public ODataEntitySet() { }
		public ODataEntitySet(string ns, dFV reader, int level) : base(ns, reader, level) {
			entityType = reader.fO("EntityType");
		}
		public string GetEntityType() {
			return entityType;
		}
		public override object Clone() {
			return MemberwiseClone();
		}
	}
	/// <summary>
	/// typeName stays empty without a Type attribute, and IsComplexType then returns true;
	/// "Collection(Edm.String)" also counts as complex, since only the "Edm." prefix is checked.
	/// </summary>
	internal sealed class ODataPropertyDefinition : ODataElement {
		private string attributes = "";
		private bool nullable = true;
		private string typeName = "";
		public ODataPropertyDefinition() { }
		public string GetAttributes() { return attributes; }
		public bool IsNullable() { return nullable; }
		public string GetTypeName() { return this.typeName; }
		// True when the type is not one of the Edm primitive types.
		public bool IsComplexType() { return !this.typeName.StartsWith("Edm.", StringComparison.Ordinal); }
		public ODataPropertyDefinition(string ns, dFV reader, int level) : base(ns, reader, level) {
			// Each attribute is appended as name="value" with one space between pairs and none
			// after the last, e.g. Name="Id" Type="Edm.Int32"; values are not escaped.
			for (int count = reader.Ls(), index = 0; index < count; index++) {
				string attrName = reader.fD(index);
				string attrValue = reader.fU(index);
				attributes = attributes + attrName + "=\"" + attrValue + "\"";
				if (index < count - 1) attributes += " ";
				// When a Nullable attribute is present, nullable takes the result of zz.b against
				// "true", so the default true survives only when that check passes or the
				// attribute is absent.
				if (zz.b(attrName, "Type")) { this.typeName = attrValue; }
				else if (zz.b(attrName, "Nullable")) { nullable = zz.b(attrValue, "true"); }
			}
		}
		public override object Clone() {
			return MemberwiseClone();
		}
	}
	/// <summary>
	/// Stores the namespace it is given and reads Name; below level 2 it also reads Summary and
	/// LongDescription from Documentation, and it keeps the level for subclasses.
	/// </summary>
	internal abstract class ODataElement : dxN {
		private string ns = "";
		private string name = "";
		private string longDescription = "";
		private string summary = "";
		protected internal int level = 1;
		public ODataElement() { }
		public ODataElement(string ns, dFV reader, int level) {
			this.ns = ns;
			name = reader.fO("Name");
			if (level < 2) {
				// The current path is captured before the two documentation lookups and handed
				// back to reader.XW after them.
				string path = reader.Ws();
				if (reader.XR(path + "/Documentation/Summary")) {
					summary = reader.Wx();
				}
				if (reader.XR(path + "/Documentation/LongDescription")) {
					longDescription = reader.Wx();
				}
				reader.XW(path);
			}
			this.level = level;
		}
		public string GetNamespace() { return ns; }
		public string GetName() { return name; }
		public string GetLongDescription() { return longDescription; }
		public void SetLongDescription(string value) {
			longDescription = value;
		}
		public string GetSummary() { return summary; }
		public void SetSummary(string value) {
			summary = value;
		}
		/// <summary>
		/// Only a value longer than ns, starting with ns and with '.' right after it qualifies,
		/// e.g. ns "Sales" matches "Sales.Order" but not "SalesX.Order"; dxa.sa then gets ns.Length
		/// + 1, the position just past that dot.
		/// </summary>
		protected internal string StripNamespace(string value) {
			if (!zz.JL(value) && !zz.JL(ns)
				&& value.Length > ns.Length && value[ns.Length] == '.'
				&& value.StartsWith(ns, StringComparison.Ordinal)) {
				value = dxa.sa(value, ns.Length + 1);
			}
			return value;
		}
	}
	/// <summary>
	/// Events go to handler only when the owner is a dHu; otherwise parsing still runs but headers
	/// and outlines are not reported.
	/// </summary>
	internal sealed class OpmlParser : Nr {
		//------------------------------------------------------------
		//  DATA/OBJECT MANAGEMENT
		//------------------------------------------------------------

		private dFV document = null;
		private dHu handler = null;

		//------------------------------------------------------------
		//  CONSTRUCTOR/DESTRUCTOR
		//------------------------------------------------------------
		public OpmlParser(object owner, object context) : base(context) {
			if (owner is dHu) {
				handler = (dHu)owner;
			}
			this.document = new dFV(null, context);
		}
		/// <summary>
		/// The document is disposed before the base class's S runs.
		/// </summary>
		public override void S(bool disposing) {
			if (this.document != null) this.document.Dispose();
			base.S(disposing);
		}
		/// <summary>
		/// Each parse begins with a reset, so one parser can take several inputs; events fire from
		/// ReadDocument only after the input has been loaded.
		/// </summary>
		public async System.Threading.Tasks.Task ParseAsync(string input) {
			await ResetParserAsync();
			document.XX(true);
			await document.fa(input);
			ReadDocument();
		}
		public string Query(string path) {
			return this.document.fm(path);
		}
		public async Task ResetAsync() {
			await ResetParserAsync();
		}
		public void Reset() {
			ResetParser();
		}
		private void ResetParser() {
			document.pL();
			this.document.XX(true);
			this.document.fs(true);
		}
		private async System.Threading.Tasks.Task ResetParserAsync() {
			await document.pZ();
			document.XX(true);
			document.fs(true);
		}
		private void ReadDocument() {
			document.XW("/");
			// A root other than "opml", compared with case-sensitive Equals, raises error 800
			// before any event fires.
			if (!IsElement("opml")) {
				throw new dxQ(800, "Missing OPML root element.");
			}
			if (document.Xm("head")) {
				document.XW("head");
				dSJ children = document.LE();
				// Every child of head produces one FireHeader call, in document order, whatever
				// its name.
				for (int index = 0; index < children.Count; index++) {
					dFJ child = (dFJ)children[index];
					this.FireHeader(child.Ey(), child.EH());
				}
				document.XW("..");
			}
			if (document.Xm("body")) {
				document.XW("body");
				// Children are addressed by 1-based index and the count is taken again on each
				// pass; children that are not outline elements are skipped.
				for (int index = 1; index <= document.LE().Count; index++) {
					document.XW("[" + index.ToString() + "]");
					if (IsElement("outline")) {
						ReadOutline(0);
					}
					document.XW("..");
				}
				document.XW("..");
			}
		}
		private void ReadOutline(int level) {
			dSr otherAttributes = new dSr();
			string text = "";
			string type = "";
			string title = "";
			string url = "";
			string xmlUrl = "";
			string htmlUrl = "";
			string created = "";
			string description = "";
			// Attribute names are matched with case-sensitive Equals, so "XMLURL" ends up in
			// otherAttributes.
			for (int attrIndex = 0; attrIndex < document.lvq.Count; attrIndex++) {
				daI attr = (daI)document.lvq[attrIndex];
				if (attr.k().Equals("text")) {
					text = attr.q();
				} else if (attr.k().Equals("type")) {
					type = attr.q();
				} else if (attr.k().Equals("title")) {
					title = attr.q();
				} else if (attr.k().Equals("url")) {
					url = attr.q();
				} else if (attr.k().Equals("xmlUrl")) {
					xmlUrl = attr.q();
				} else if (attr.k().Equals("htmlUrl")) {
					htmlUrl = attr.q();
				} else if (attr.k().Equals("created")) {
					created = attr.q();
				} else if (attr.k().Equals("description")) {
					description = attr.q();
				} else {
					// Each unmatched attribute adds attr.k() to a comma-separated list, so two
					// extras give "a,b"; their values are not kept.
					if (otherAttributes.g() > 0) otherAttributes.CL(",");
					otherAttributes.CL(attr.k());
				}
			}
			// An outline's event fires before its children are visited, so handlers see parents
			// first; top-level outlines have level 0 and each nesting adds 1.
			FireOutline(level, text, type, title, url, xmlUrl, htmlUrl, created, description, otherAttributes.Y());
			for (int index = 1; index <= document.LE().Count; index++) {
				document.XW("[" + index.ToString() + "]");
				if (IsElement("outline")) ReadOutline(level + 1);
				document.XW("..");
			}
		}
		private bool IsElement(string name) {
			return document.WW().Equals(name);
		}
		protected internal void FireHeader(string name, string value) {
			// The field is read once into a local, so the null check and the call use the same
			// reference.
			dHu target = handler;
			if (target != null) {
				target.MM(name, value);
			}
		}
		protected internal void FireOutline(int level, string text, string type, string title, string url, string xmlUrl, string htmlUrl, string created, string description, string otherAttributes) {
			dHu target = handler;
			if (target != null) {
				target.U(level, text, type, title, url, xmlUrl, htmlUrl, created, description, otherAttributes);
			}
		}
	}
}
