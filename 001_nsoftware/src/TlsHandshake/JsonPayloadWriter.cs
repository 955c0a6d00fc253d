/*
 * Turns flat path/value entries into JSON text and holds schema metadata read through a
 * DocumentLoader. JsonPayloadWriter appends tokens to a text buffer and uses one flag to decide
 * whether the next token needs a leading comma. SerializeProperties sorts PropertyEntry items by
 * path, then walks each slash-separated path against a stack of open PathSegment items, closing
 * and opening containers before it writes the value. The schema classes are filled in their
 * constructors: SchemaItem reads Name and documentation, and each subclass reads its own
 * attributes, such as delete actions and referential constraint pairs.
 */
using System;
using Common;
using System.Globalization;

namespace TlsHandshake {
	#region internal class JsonPayloadWriter : CancellableBase
	/// <summary>
	/// Every token writer keeps one rule: _needsComma is true after a value or a closing bracket,
	/// and false after an opening bracket or a property name. Only the next token that opens
	/// something or writes a value consults it.
	/// </summary>
	internal class JsonPayloadWriter : CancellableBase {
		private TextBuffer _buffer = new TextBuffer();
		private bool _needsComma = false;
		public JsonPayloadWriter() : base() {
		}

		public void ResetWriter() {
			// Clearing the flag matters because SerializeProperties starts with StartObject, which
			// would otherwise emit a leading comma if the last call ended on a value.
			_buffer._KXf();
			this._needsComma = false;
		}

		public byte[] GetBytes() {
			return StringUtil._SE(_buffer._3aF());
		}

		public void StartObject() {
			if (this._needsComma) {
				_buffer._g5F(',');
			}
			_buffer._g5F('{');
			this._needsComma = false;
		}

		public void EndObject() {
			_buffer._g5F('}');
			this._needsComma = true;
		}

		public void StartArray() {
			if (this._needsComma) {
				_buffer._g5F(',');
			}
			_buffer._g5F('[');
			this._needsComma = false;
		}

		public void EndArray() {
			_buffer._g5F(']');
			this._needsComma = true;
		}

		/// <summary>
		/// The flag is cleared after any separator is written, so the value that follows sits right
		/// after the colon. Example: after {"a":1 the flag is true, so WritePropertyName("b")
		/// appends ,"b": and the next WriteValue adds no comma.
		/// </summary>
		public void WritePropertyName(String name) {
			if (this._needsComma) {
				_buffer._g5F(',');
			}
			this._needsComma = false;
			_buffer._g5F('"');
			_buffer._YzG(name);
			_buffer._YzG("\":");
		}

		public void WriteString(String value) {
			this.WriteValue(value, true);
		}

		/// <summary>
		/// With quoted false the text goes in as given, so numbers, booleans and null appear as
		/// bare JSON literals.
		/// </summary>
		public void WriteValue(String value, Boolean quoted) {
			if (this._needsComma) {
				_buffer._g5F(',');
			}
			if (quoted) {
				_buffer._g5F('"');
			}
			_buffer._YzG(value);
			if (quoted) {
				_buffer._g5F('"');
			}
			this._needsComma = true;
		}

		/// <summary>
		/// An empty list yields just {}. Otherwise the list is sorted in place, so the caller's
		/// list order changes. Entries that share a path prefix end up adjacent, which lets
		/// WritePath reuse open containers instead of repeating keys.
		/// </summary>
		public byte[] SerializeProperties(ObjectList properties) {
			int index;
			PropertyEntry entry;
			int kind;
			PathSegment segment;
			this.StartObject();
			if (properties.Count > 0) {
				this.SortByPath(properties);
				ObjectList openSegments = new ObjectList();
				for (index = 0; index < properties.Count; index++) {
					entry = (PropertyEntry) properties[index];
					this.WritePath(entry.Path, openSegments);
					kind = entry.Kind;
					// Kinds 0, 1, 3, 4 and 5 are written bare, and any other kind, such as 2, is
					// quoted.
					if (kind == 0 || kind == 1 || kind == 3 || kind == 4 || kind == 5) {
						this.WriteValue(entry.Value, false);
					}
					else {
						this.WriteString(entry.Value);
					}
				}
				// Each open segment closes the container that was opened when it was written. The
				// segment at index 0 lives directly in the root object, which the final EndObject
				// closes. Trace for a single entry a/b=1: {"a":{"b":1 is written, popping b adds
				// }, and the root close gives {"a":{"b":1}}.
				while (openSegments.Count > 1) {
					segment = (PathSegment) openSegments[openSegments.Count - 1];
					if (segment.IsArray()) {
						this.EndArray();
					} else if (segment.IsObject()) {
						this.EndObject();
					}
					openSegments.RemoveAt(openSegments.Count - 1);
				}
			}
			this.EndObject();
			return this.GetBytes();
		}

		/// <summary>
		/// This is a bubble sort by ordinal, case-insensitive path. Each pass runs from the end
		/// toward pass, carrying the smallest remaining path forward. It stops early after a pass
		/// with no swap. Because it uses a strict less-than, entries with equal paths keep their
		/// relative order.
		/// </summary>
		private void SortByPath(ObjectList properties) {
			bool swapped;
			int pass, pos;
			String current, previous;
			if (properties == null || properties.Count <= 1) {
				return; ;
			}
			int last = properties.Count - 1;
			swapped = false;
			for (pass = 0; pass < last; pass++) {
				swapped = false;
				for (pos = last; pos > pass; pos--) {
					current = ((PropertyEntry) properties[pos]).Path;
					previous = ((PropertyEntry) properties[pos - 1]).Path;
					// When an entry's path sorts before its predecessor's, it is taken out and
					// handed back to the list through _S0 at pos - 1.
					if (String.Compare(current, previous, StringComparison.OrdinalIgnoreCase) < 0) {
						Object item;
						item = properties[pos];
						properties.RemoveAt(pos);
						properties._S0(item, pos - 1);
						swapped = true;
					}
				}
				if (!swapped) {
					return;
				}
			}
		}

		private void WritePath(String path, ObjectList openSegments) {
			String[] parts;
			int depth;
			int written;
			PathSegment last, segment;
			// An empty path throws error 906 before anything is written for the entry.
			if (ODataConnection.IsEmptyString(path)) {
				throw new MailException(906, "Name cannot be empty.");
			}
			// A leading /json segment is handed to _05G with 5, the length of "/json". The check
			// for length 5 or a slash at index 5 keeps a name such as /jsonx from matching.
			if (path.ToLower(CultureInfo.InvariantCulture).StartsWith("/json", StringComparison.OrdinalIgnoreCase) && (path.Length == 5 || path[5] == '/')) {
				path = StringUtil._05G(path, 5);
			}
			parts = StringUtil._Ptj(path, "/");
			// depth counts how many leading path parts match the open segments by case-insensitive
			// name. Those shared containers stay open.
			for (depth = 0; depth < parts.Length && depth < openSegments.Count && ODataConnection.EqualsIgnoreCase(parts[depth], ((PathSegment) openSegments[depth]).GetName13()); depth++) {
				;
			}
			bool continueArray = false;
			// Segments deeper than the shared prefix are popped. All but the shallowest popped one
			// have their containers closed. The shallowest one's container is the one the new
			// sibling is written into, so it stays open. Trace: after a/x=1, the entry a/y gives
			// depth 1, x is popped unclosed, and y is then written into the same object as ,"y":.
			while (openSegments.Count > depth) {
				last = (PathSegment) openSegments[openSegments.Count - 1];
				if (openSegments.Count - depth > 1) {
					if (last.IsArray()) {
						this.EndArray();
					} else if (last.IsObject()) {
						this.EndObject();
					}
				} else {
					// This records whether the sibling being replaced was an array element, so a
					// following array part continues that array instead of opening a new one.
					continueArray = last.IsArray();
				}
				openSegments.RemoveAt(openSegments.Count - 1);
			}
			written = 0;
			// The first new part goes into the container that is already open. Each later part
			// first opens its own object or array. Array parts never write a property name.
			for (; depth < parts.Length; depth++) {
				segment = new PathSegment(parts[depth], parts.Length > 1);
				if (segment.IsArray()) {
					if (written > 0 || !continueArray) {
						this.StartArray();
					}
				} else {
					if (written > 0) {
						this.StartObject();
					}
					this.WritePropertyName(segment.GetName13());
				}
				written++;
				openSegments.Add(segment);
			}
		}
	}
	#endregion

	#region  internal class PathSegment : CancellableBase
	/// <summary>
	/// Classifies one path part as array, nested object or plain value. The constructor always
	/// replaces the initial _kind of 5.
	/// </summary>
	internal class PathSegment : CancellableBase {
		public const int KindObject = 0;
		public const int  KindArray = 1;
		public const int KindValue = 2;
		private String _name = "";
		private int _kind = 5;

		public PathSegment(String name, Boolean nested) {
			_name = name;
			_kind = DetectKind(name, nested);
		}

		public String GetName13() {
			return _name;
		}

		public int GetKind() {
			return _kind;
		}

		public Boolean IsArray() {
			return GetKind() == KindArray;
		}

		public Boolean IsObject() {
			return GetKind() == KindObject;
		}

		/// <summary>
		/// A part counts as an array element when it starts with '[' and contains ']'. Otherwise it
		/// is a value only when the whole path has one part, and an object when the path is nested.
		/// Example: "[0]" gives KindArray, "id" alone gives KindValue, and "id" in "a/id" gives
		/// KindObject.
		/// </summary>
		private static int DetectKind(String name, Boolean nested) {
			if (!StringUtil._Hch(name) && name[0] == '[' && name.IndexOf(']') > 0) {
				return KindArray;
			}
			else if (!nested) {
				return KindValue;
			}
			return KindObject;
		}
	}
	#endregion

	#region internal class PropertyEntry : CancellableBase
	/// <summary>
	/// Kind decides in SerializeProperties whether Value is written bare or quoted.
	/// </summary>
	internal class PropertyEntry : CancellableBase {
		public String Path;
		public String Value;
		public int Kind;

		public PropertyEntry(String path, String value, int kind) {
			this.Path = path;
			this.Value = value;
			this.Kind = kind;
		}
	}
	#endregion

	#region internal class QualifiedName2 : CancellableBase
	internal class QualifiedName2 : CancellableBase {
		private String _namespaceName;
		private String _typeName;
		private String _alias;

		public QualifiedName2() {
		}

		public QualifiedName2(String namespaceName, String typeName, String alias) {
			this._namespaceName = namespaceName;
			this._typeName = typeName;
			this._alias = alias;
		}

		public String GetTypeName() {
			return this._typeName;
		}

		public String GetNamespaceName() {
			return this._namespaceName;
		}

		public String GetAlias() {
			return this._alias;
		}

		/// <summary>
		/// MemberwiseClone gives a shallow copy, so the copy shares the same string references.
		/// </summary>
		public override Object Clone() {
			return base.MemberwiseClone();
		}
	}
	#endregion

	#region internal class ScalarProperty : CancellableBase
	/// <summary>
	/// Holds one named scalar with an optional Edm type name. The null flag follows the value
	/// unless SetNull sets it directly.
	/// </summary>
	internal class ScalarProperty : CancellableBase {
		public const int TypeString = 2;
		public const int TypeNumber = 3;
		public const int TypeBoolean = 4;
		private String _name;
		private String _prefix;
		private String _value;
		private String _annotation;
		private Boolean _isNull;
		private String _edmType;

		public ScalarProperty() {

		}

		public ScalarProperty(String prefix, String value) {
			this.SetPrefix(prefix);
			this.SetValue(value);
		}

		public ScalarProperty(String prefix, String value, String edmType) {
			this.SetPrefix(prefix);
			this.SetValue(value);
			this.SetEdmType(edmType);
		}

		public String GetName10() {
			return _name;
		}

		public void SetName(String name) {
			_name = name;
		}

		public String GetPrefix() {
			return _prefix;
		}

		public void SetPrefix(String prefix) {
			_prefix = prefix;
		}

		public String GetValue() {
			return _value;
		}

		/// <summary>
		/// An empty value marks the property null. A non-empty value clears that mark.
		/// </summary>
		public void SetValue(String value) {
			_value = value;
			_isNull = ODataConnection.IsEmptyString(value);
		}

		public String GetAnnotation() {
			return _annotation;
		}

		internal void SetAnnotation(String annotation) {
			_annotation = annotation;
		}

		public Boolean IsNull() {
			return _isNull;
		}

		/// <summary>
		/// SetNull(true) blanks the value as well. SetNull(false) leaves the current value
		/// untouched.
		/// </summary>
		public void SetNull(Boolean isNull) {
			_isNull = isNull;
			if (isNull) {
				_value = "";
			}
		}

		public String GetEdmType() {
			return _edmType;
		}

		public void SetEdmType(String edmType) {
			_edmType = edmType;
		}

		/// <summary>
		/// Matching is case-insensitive and by substring, and numeric names are checked before
		/// Boolean. "Edm.Int" covers names such as Edm.Int32. Example: "Edm.Int32" gives 3,
		/// "Edm.Boolean" gives 4, and anything else, such as "Edm.Guid" or "Edm.Decimal", falls
		/// back to 2.
		/// </summary>
		public int GetTypeCode() {
			if (!StringUtil._Hch(_edmType)) {
				if (_edmType.IndexOf("Edm.Double", StringComparison.OrdinalIgnoreCase) >= 0 || _edmType.IndexOf("Edm.Float", StringComparison.OrdinalIgnoreCase) >= 0 || _edmType.IndexOf("Edm.Int", StringComparison.OrdinalIgnoreCase) >= 0) {
					return TypeNumber;
				}
				else if (_edmType.IndexOf("Edm.Boolean", StringComparison.OrdinalIgnoreCase) >= 0) {
					return TypeBoolean;
				}
			}
			return TypeString;
		}

		public override Object Clone() {
			return base.MemberwiseClone();
		}
	}
	#endregion

	#region internal class AssociationType : SchemaItem
	/// <summary>
	/// Holds either navigation-property data or association-end data, depending on the level passed
	/// to the constructor. _currentIndex acts as a cursor over the referential constraint pairs.
	/// </summary>
	internal class AssociationType : SchemaItem {
		public const String ActionCascade = "Cascade";
		public const String ActionSetNull = "SetNull";
		public const String ActionSetDefault = "SetDefault";
		public const String ActionNone = "None";
		public const String ParentPath = "..";
		public const int DeleteNone = 0;
		public const int DeleteCascade = 1;
		public const int DeleteSetNull = 2;
		public const int DeleteSetDefault = 3;
		public const String TypeAttribute = "Type";
		public const String NullableAttribute = "Nullable";
		public const String PartnerAttribute = "Partner";
		public const String RelationshipAttribute = "Relationship";
		public const String FromRoleAttribute = "FromRole";
		public const String ToRoleAttribute = "ToRole";
		public const String ActionAttribute = "Action";
		public const String PropertyAttribute = "Property";
		public const String ReferentialConstraintElement = "ReferentialConstraint";
		public const String ReferencedPropertyAttribute = "ReferencedProperty";
		public const String ContainsTargetAttribute = "ContainsTarget";
		private int _depth = 0;
		private int _deleteAction = 0;
		private int _sequence = 0;
		private int _currentIndex = 0;

		private String _relationship = "";
		private Boolean _containsTarget = false;
		private String _fromRole = "";
		private String _multiplicity = "";
		private String _alias = "";
		private String _target = "";
		private String _toRole = "";
		private String _owner = "";
		private String _description = "";
		private String _scope = "";
		private String _typeName = "";
		private String _partner = "";
		private ObjectList _constraints = new ObjectList();
		private Boolean _nullable = true;

		public AssociationType()
			: base() {
		}

		public String GetFromRole() {
			return this._fromRole;
		}

		public String GetMultiplicity() {
			return this._multiplicity;
		}

		public void SetMultiplicity(String multiplicity) {
			this._multiplicity = multiplicity;
		}

		public String GetAlias() {
			return this._alias;
		}

		public void SetAlias(String alias) {
			this._alias = alias;
		}

		public int GetDepth() {
			return this._depth;
		}

		public void SetDepth(int depth) {
			this._depth = depth;
		}

		public String GetTarget() {
			return this._target;
		}

		public void SetTarget(String target) {
			this._target = target;
		}

		public int GetDeleteAction() {
			return this._deleteAction;
		}

		public void SetDeleteAction(int deleteAction) {
			this._deleteAction = deleteAction;
		}

		/// <summary>
		/// The schema prefix is removed only when it is followed by a dot, as StripSchemaPrefix
		/// checks.
		/// </summary>
		public String GetRelationshipName() {
			return StripSchemaPrefix(this._relationship);
		}

		public String GetToRole() {
			return this._toRole;
		}

		public String GetOwner() {
			return this._owner;
		}

		public void SetOwner(String owner) {
			this._owner = owner;
		}

		public String GetDescription() {
			return this._description;
		}

		public void SetDescription(String description) {
			this._description = description;
		}

		public int GetSequence() {
			return this._sequence;
		}

		public void SetSequence(int sequence) {
			this._sequence = sequence;
		}

		public String GetScope() {
			return this._scope;
		}

		public void SetScope(String scope) {
			this._scope = scope;
		}

		public Boolean GetContainsTarget() {
			return this._containsTarget;
		}

		public Boolean IsNullable() {
			return this._nullable;
		}

		public String GetPartner() {
			return this._partner;
		}

		public int GetConstraintCount() {
			return _constraints.Count;
		}

		public int GetCurrentIndex() {
			return _currentIndex;
		}

		public void SetCurrentIndex(int index) {
			this._currentIndex = index;
		}

		/// <summary>
		/// An index at or past the end of the list returns an empty string instead of failing.
		/// </summary>
		public String GetCurrentProperty() {
			if (_currentIndex >= _constraints.Count) {
				return "";
			}
			return ((ReferentialConstraintPair) _constraints[_currentIndex]).GetProperty();
		}

		public String GetCurrentReferencedProperty() {
			if (_currentIndex >= _constraints.Count) {
				return "";
			}
			return ((ReferentialConstraintPair) _constraints[_currentIndex]).GetReferencedProperty();
		}

		public String GetTypeName() {
			return _typeName;
		}

		/// <summary>
		/// At KindMultiple the constructor reads Type, Partner, Nullable and ContainsTarget, plus
		/// optional OnDelete and ReferentialConstraint children. Any other level reads only
		/// Relationship, FromRole and ToRole.
		/// </summary>
		public AssociationType(String schemaName, DocumentLoader loader, int itemLevel)
			: base(schemaName, loader, itemLevel) {
			if (itemLevel == SchemaItem.KindMultiple) {
				String action;
				int position;
				this._typeName = loader.GetAttributeValueByName(TypeAttribute);
				this._partner = loader.GetAttributeValueByName(PartnerAttribute);
				// Nullable is false only for the exact lowercase "false", while ContainsTarget is
				// true only for the exact lowercase "true". Other spellings fall to the defaults.
				this._nullable = !loader.GetAttributeValueByName(NullableAttribute).Equals("false");
				this._containsTarget = loader.GetAttributeValueByName(ContainsTargetAttribute).Equals("true");
				if (loader.CanAcceptChild("OnDelete")) {
					action = loader.GetAttributeValueByName(ActionAttribute);
					// Action is compared without regard to case. An unrecognised or missing action
					// maps to DeleteNone.
					if (ODataConnection.EqualsIgnoreCase(action, "Cascade")) {
						this._deleteAction = DeleteCascade;
					}
					else if (ODataConnection.EqualsIgnoreCase(action, "SetNull")) {
						this._deleteAction = DeleteSetNull;
					}
					else if (ODataConnection.EqualsIgnoreCase(action, "SetDefault")) {
						this._deleteAction = DeleteSetDefault;
					}
					else {
						this._deleteAction = DeleteNone;
					}
					// This steps back with ".." after the OnDelete child is read, so the
					// constraint lookups start from the same element.
					loader.ValidateXPath("..");
				}
				// Clearing first keeps constraint pairs from any earlier state out of this
				// element's list.
				this._constraints.Clear();
				// XPath positions start at 1. The post-increment builds ReferentialConstraint[1],
				// [2] and so on until CanAcceptChild fails. Each pair is read and then the loader
				// steps back with "..".
				for (position = 1; loader.CanAcceptChild(ReferentialConstraintElement + "[" + position++.ToString() + "]"); ) {
					ReferentialConstraintPair pair;
					pair = new ReferentialConstraintPair(loader.GetAttributeValueByName(PropertyAttribute), loader.GetAttributeValueByName(ReferencedPropertyAttribute));
					this._constraints.Add(pair);
					loader.ValidateXPath("..");
				}
			}
			else {
				this._relationship = loader.GetAttributeValueByName(RelationshipAttribute);
				this._fromRole = loader.GetAttributeValueByName(FromRoleAttribute);
				this._toRole = loader.GetAttributeValueByName(ToRoleAttribute);
			}
		}

		public String GetRelationship() {
			return this._relationship;
		}

		public override Object Clone() {
			return base.MemberwiseClone();
		}
	}
	#endregion

	#region internal class ReferentialConstraintPair : CancellableBase
	internal class ReferentialConstraintPair : CancellableBase {
		private String _property = "";
		private String _referencedProperty = "";

		public ReferentialConstraintPair(String property, String referencedProperty) {
			_property = property;
			_referencedProperty = referencedProperty;
		}

		public String GetProperty() {
			return _property;
		}

		public String GetReferencedProperty() {
			return _referencedProperty;
		}

		public override Object Clone() {
			return base.MemberwiseClone();
		}
	}
	#endregion

	#region internal class EntitySetEnd : SchemaItem
	/// <summary>
	/// Adds only the EntityType attribute to the name and documentation that SchemaItem reads.
	/// </summary>
	internal class EntitySetEnd : SchemaItem {
		public const String EntityTypeAttribute = "EntityType";

		private String _entityType = "";

		public EntitySetEnd()
			: base() {
		}

		public EntitySetEnd(String schemaName, DocumentLoader loader, int itemLevel)
			: base(schemaName, loader, itemLevel) {
			_entityType = loader.GetAttributeValueByName(EntityTypeAttribute);
		}

		public String GetEntityType() {
			return _entityType;
		}

		public override Object Clone() {
			return base.MemberwiseClone();
		}
	}
	#endregion

	#region internal class TypedElement : SchemaItem
	internal class TypedElement : SchemaItem {
		public const String TypeAttribute = "Type";
		public const String NullableAttribute = "Nullable";
		private String _attributeText = "";
		private Boolean _nullable = true;
		private String _edmType = "";

		public TypedElement()
			: base() {
		}

		public String GetAttributeText() {
			return this._attributeText;
		}

		public Boolean IsNullable() {
			return this._nullable;
		}

		public String GetEdmType() {
			return this._edmType;
		}

		/// <summary>
		/// An element with no Type attribute keeps an empty type, which counts as custom.
		/// </summary>
		public Boolean IsCustomType() {
			return !_edmType.StartsWith("Edm.", StringComparison.OrdinalIgnoreCase);
		}
		
		/// <summary>
		/// Every attribute is appended as name="value", separated by single spaces and with no
		/// trailing space. Example: Name=Id and Type=Edm.Int32 give Name="Id" Type="Edm.Int32".
		/// Type and Nullable are also picked out by case-insensitive name, and Nullable becomes
		/// true only for "true" in any case.
		/// </summary>
		public TypedElement(String schemaName, DocumentLoader loader, int itemLevel)
			: base(schemaName, loader, itemLevel) {
			int count = loader.GetAttributeCount();
			for (int index = 0; index < count; index++) {
				String attributeName = loader.GetAttributeName(index);
				String attributeValue = loader.GetAttributeValue(index);
				_attributeText += attributeName + "=\"" + attributeValue + "\"";
				if (index < count - 1) {
					_attributeText = _attributeText + " ";
				}
				if (ODataConnection.EqualsIgnoreCase(attributeName, "Type")) {
					_edmType = attributeValue;
				}
				else if (ODataConnection.EqualsIgnoreCase(attributeName, "Nullable")) {
					_nullable = ODataConnection.EqualsIgnoreCase(attributeValue, "true");
				}
			}
		}

		public override Object Clone() {
			return base.MemberwiseClone();
		}
	}
	#endregion

	#region internal abstract class SchemaItem : CancellableBase
	/// <summary>
	/// Base for schema records read from a DocumentLoader. level holds the item level given to the
	/// constructor, and subclasses branch on that same value.
	/// </summary>
	internal abstract class SchemaItem : CancellableBase {
		public const int ErrorCodeBase = 903;
		public const int KindNone = 0;
		public const int KindSingle = 1;
		public const int KindMultiple = 2;
		public const int MultiplicityZero = 0;
		public const int MultiplicityOne = 1;
		public const int MultiplicityMany = 2;
		public const int MultiplicityUnknown = 3;
		private String _schemaName = "";
		private String _name = "";
		private String _longDescription = "";
		private String _summary = "";
		protected internal int level = SchemaItem.KindSingle;

		public SchemaItem()
			: base() {
		}

		/// <summary>
		/// Documentation is read only for levels below KindMultiple. It uses absolute paths built
		/// from the current XPath, and ValidateXPath(currentPath) afterwards returns the loader to
		/// the element the subclass constructor goes on to read.
		/// </summary>
		public SchemaItem(String schemaName, DocumentLoader loader, int itemLevel) {
			_schemaName = schemaName;
			_name = loader.GetAttributeValueByName("Name");
			if (itemLevel < SchemaItem.KindMultiple) {
				String currentPath = loader.GetCurrentXPath();
				if (loader.TrySelectXPath(currentPath + "/Documentation/Summary")) {
					_summary = loader.GetNodeInnerText();
				}
				if (loader.TrySelectXPath(currentPath + "/Documentation/LongDescription")) {
					_longDescription = loader.GetNodeInnerText();
				}
				loader.ValidateXPath(currentPath);
			}
			this.level = itemLevel;
		}

		public String GetSchemaName() {
			return this._schemaName;
		}

		public String GetName4() {
			return this._name;
		}

		public void SetName(String name) {
			this._name = name;
		}

		public String GetLongDescription() {
			return this._longDescription;
		}

		public void SetLongDescription(String longDescription) {
			this._longDescription = longDescription;
		}

		public String GetSummary() {
			return this._summary;
		}

		public void SetSummary(String summary) {
			this._summary = summary;
		}

		/// <summary>
		/// The prefix is removed only when the name is longer than the schema name, starts with it
		/// case-insensitively, and has a dot right after it. The remainder is passed to _05G with
		/// the offset past that dot. Example: schema "NS" turns "NS.Rel" into "Rel", while
		/// "NSX.Rel" is returned unchanged because index 2 is 'X'.
		/// </summary>
		protected internal String StripSchemaPrefix(String name) {
			if (!ODataConnection.IsEmptyString(name) && !ODataConnection.IsEmptyString(_schemaName)
				&& name.Length > _schemaName.Length && name[_schemaName.Length] == '.'
				&& name.StartsWith(_schemaName, StringComparison.OrdinalIgnoreCase)) {
				name = StringUtil._05G(name, _schemaName.Length + 1);
			}
			return name;
		}
	}
	#endregion
}
