/*
 * Holds signature object settings as four flat lists of string-valued entries, edited one field at
 * a time through named properties, and turns them into signature object structures.
 * GetPropertyValue and SetPropertyValue split a name into a base name and an optional bracket
 * index, then route it to one list. Setters grow a list by exactly one entry when the index equals
 * its count. Signature-properties and manifest entries each take the next value of the shared
 * GroupCount counter when created, and AddObjectsTo uses that number to place them inside their
 * object in creation order. Reset clears all four lists and zeroes GroupCount; disposal also frees
 * the lists themselves.
 */
using System;
using System.Linq;
using System.Text;
namespace Core {
	/// <summary>
	/// Links between entries are plain integer positions (ObjectIndex, PropertiesIndex) rather than
	/// references, so removing an entry does not update the entries that point at it.
	/// </summary>
	public class SignatureConfig2 : DisposableBase {
		/// <summary>
		/// Error code attached to every index-range failure and to any non-library exception
		/// wrapped by the property accessors.
		/// </summary>
		private const int InvalidPropertyValueError = 1048580;

		/// <summary>
		/// ObjectEntry items; an entry's position in this list is the object index that other
		/// entries refer to.
		/// </summary>
		internal SBLists.ArrayList FObjectList;
		/// <summary>
		/// SignaturePropertiesEntry items; a SignaturePropertyEntry refers to one of them by its
		/// position here through PropertiesIndex.
		/// </summary>
		internal SBLists.ArrayList FSignaturePropertiesList;
		/// <summary>
		/// SignaturePropertyEntry items, each attached to a properties entry by PropertiesIndex.
		/// </summary>
		internal SBLists.ArrayList FSignaturePropertyList;
		/// <summary>
		/// ManifestEntry items, each placed into an object by ObjectIndex and ordered by
		/// GroupIndex.
		/// </summary>
		internal SBLists.ArrayList FManifestList;
		/// <summary>
		/// Next group number to hand out. It grows by one whenever a signature-properties or
		/// manifest entry is created and returns to zero only on construction or Reset. Shrinking a
		/// list never lowers it, so the group numbers of live entries stay distinct, and
		/// AddObjectsTo walks them from 0 to GroupCount - 1.
		/// </summary>
		internal int GroupCount;
		
		/// <summary>
		/// Disposes every object entry and then empties the list. Each slot is set to null before
		/// its entry is disposed, so the list never holds a disposed entry.
		/// </summary>
		internal void ClearObjectList() {
			ObjectEntry entry;
			int i;
			int last = FObjectList.Count - 1;
			i = 0;
			if (i <= last) {
				// With an empty list last is -1, so the test above fails and the loop is skipped.
				// Otherwise last moves one past the final index so the do-while stops after index
				// Count - 1; for example, with 3 entries last becomes 3 and i takes 0, 1 and 2.
				last++;
				do {
					entry = FObjectList[i] as ObjectEntry;
					FObjectList[i] = null;
					object obj = entry;
					ValueUtilities.DisposeAndNull(ref obj);
					entry = (ObjectEntry) obj;
					i++;
				} while (i != last);
			}
			FObjectList.Clear();
		}

		
		/// <summary>
		/// Same disposal pattern as ClearObjectList, for signature-properties entries. GroupCount
		/// is left unchanged, so entries created afterwards get new, higher group numbers.
		/// </summary>
		internal void ClearSignaturePropertiesList() {
			SignaturePropertiesEntry entry;
			int i;
			int last = FSignaturePropertiesList.Count - 1;
			i = 0;
			if (i <= last) {
				last++;
				do {
					entry = FSignaturePropertiesList[i] as SignaturePropertiesEntry;
					FSignaturePropertiesList[i] = null;
					object obj = entry;
					ValueUtilities.DisposeAndNull(ref obj);
					entry = (SignaturePropertiesEntry) obj;
					i++;
				} while (i != last);
			}
			FSignaturePropertiesList.Clear();
		}

		
		/// <summary>
		/// Same pattern for signature-property entries; these carry no group number, so nothing
		/// else needs adjusting.
		/// </summary>
		internal void ClearSignaturePropertyList() {
			SignaturePropertyEntry entry;
			int i;
			int last = FSignaturePropertyList.Count - 1;
			i = 0;
			if (i <= last) {
				last++;
				do {
					entry = FSignaturePropertyList[i] as SignaturePropertyEntry;
					FSignaturePropertyList[i] = null;
					object obj = entry;
					ValueUtilities.DisposeAndNull(ref obj);
					entry = (SignaturePropertyEntry) obj;
					i++;
				} while (i != last);
			}
			FSignaturePropertyList.Clear();
		}

		
		/// <summary>
		/// Same pattern for manifest entries; GroupCount is left as it is.
		/// </summary>
		internal void ClearManifestList() {
			ManifestEntry entry;
			int i;
			int last = FManifestList.Count - 1;
			i = 0;
			if (i <= last) {
				last++;
				do {
					entry = FManifestList[i] as ManifestEntry;
					FManifestList[i] = null;
					object obj = entry;
					ValueUtilities.DisposeAndNull(ref obj);
					entry = (ManifestEntry) obj;
					i++;
				} while (i != last);
			}
			FManifestList.Clear();
		}

		public SignatureConfig2() {
			FObjectList = new SBLists.ArrayList();
			FSignaturePropertiesList = new SBLists.ArrayList();
			FSignaturePropertyList = new SBLists.ArrayList();
			FManifestList = new SBLists.ArrayList();
			GroupCount = 0;

		}

		/// <summary>
		/// Entries are disposed before the lists that hold them. Each list goes through an object
		/// local because DisposeAndNull takes a ref object, and the result is cast back into the
		/// typed field; base disposal runs last.
		/// </summary>
		public override void DisposeManaged() {
			ClearObjectList();
			ClearSignaturePropertiesList();
			ClearSignaturePropertyList();
			ClearManifestList();
			object obj = FObjectList;
			ValueUtilities.DisposeAndNull(ref obj);
			FObjectList = (SBLists.ArrayList) obj;
			obj = FSignaturePropertiesList;
			ValueUtilities.DisposeAndNull(ref obj);
			FSignaturePropertiesList = (SBLists.ArrayList) obj;
			obj = FSignaturePropertyList;
			ValueUtilities.DisposeAndNull(ref obj);
			FSignaturePropertyList = (SBLists.ArrayList) obj;
			obj = FManifestList;
			ValueUtilities.DisposeAndNull(ref obj);
			FManifestList = (SBLists.ArrayList) obj;
			base.DisposeManaged();
		}

		/// <summary>
		/// Returns the settings to their constructed state while keeping the same list instances.
		/// GroupCount is zeroed only after both grouped lists are emptied, so no live entry can
		/// share a group number with one created later.
		/// </summary>
		public void Reset() {
			ClearObjectList();
			ClearSignaturePropertiesList();
			ClearSignaturePropertyList();
			ClearManifestList();
			GroupCount = 0;

		}

		/// <summary>
		/// Reads one setting by name. A bracketed name is split into a base name and an integer
		/// index; a plain name uses index 0, the first entry. Field names check the index against
		/// the current count and throw when no entry exists there. Count names ignore the index and
		/// return the list size as text, and integer fields are turned back into text with
		/// IntToString.
		/// </summary>
		public string GetPropertyValue(string name) {
			string baseName;
			int index;
			string result = default;
			try {
				if (ValueUtilities.HasBracketIndex(name)) {
					baseName = ValueUtilities.ExtractBaseName(name);
					index = ValueUtilities.ExtractBracketInt(name);
				}
				else {
					baseName = name;
					index = 0;
				}

				if (SBStrUtils.__Global.StringEquals(baseName, "ObjectXML", true)) {
					CheckObjectIndex(index);
					result = (FObjectList[index] as ObjectEntry).Xml;
				}
				else if (SBStrUtils.__Global.StringEquals(baseName, "ObjectID", true)) {
					CheckObjectIndex(index);
					result = (FObjectList[index] as ObjectEntry).Id;
				}
				else if (SBStrUtils.__Global.StringEquals(baseName, "ObjectEncoding", true)) {
					CheckObjectIndex(index);
					result = (FObjectList[index] as ObjectEntry).Encoding;
				}
				else if (SBStrUtils.__Global.StringEquals(baseName, "ObjectMimeType", true)) {
					CheckObjectIndex(index);
					result = (FObjectList[index] as ObjectEntry).MimeType;
				}
				else if (SBStrUtils.__Global.StringEquals(baseName, "ObjectCount", true)) {
					// The parsed index is unused here, so a bracketed and a plain ObjectCount
					// return the same value.
					result = ValueUtilities.IntToString(FObjectList.Count);
				}
				else if (SBStrUtils.__Global.StringEquals(baseName, "ObjectSignaturePropertiesXML", true)) {
					CheckSignaturePropertiesIndex(index);
					result = (FSignaturePropertiesList[index] as SignaturePropertiesEntry).Xml;
				}
				else if (SBStrUtils.__Global.StringEquals(baseName, "ObjectSignaturePropertiesID", true)) {
					CheckSignaturePropertiesIndex(index);
					result = (FSignaturePropertiesList[index] as SignaturePropertiesEntry).Id;
				}
				else if (SBStrUtils.__Global.StringEquals(baseName, "ObjectSignaturePropertiesObjectIndex", true)) {
					CheckSignaturePropertiesIndex(index);
					result = ValueUtilities.IntToString((FSignaturePropertiesList[index] as SignaturePropertiesEntry).ObjectIndex);
				}
				else if (SBStrUtils.__Global.StringEquals(baseName, "ObjectSignaturePropertiesCount", true)) {
					result = ValueUtilities.IntToString(FSignaturePropertiesList.Count);
				}
				else if (SBStrUtils.__Global.StringEquals(baseName, "ObjectSignaturePropertyXML", true)) {
					CheckSignaturePropertyIndex(index);
					result = (FSignaturePropertyList[index] as SignaturePropertyEntry).Xml;
				}
				else if (SBStrUtils.__Global.StringEquals(baseName, "ObjectSignaturePropertyID", true)) {
					CheckSignaturePropertyIndex(index);
					result = (FSignaturePropertyList[index] as SignaturePropertyEntry).Id;
				}
				else if (SBStrUtils.__Global.StringEquals(baseName, "ObjectSignaturePropertyTarget", true)) {
					CheckSignaturePropertyIndex(index);
					result = (FSignaturePropertyList[index] as SignaturePropertyEntry).Target;
				}
				else if (SBStrUtils.__Global.StringEquals(baseName, "ObjectSignaturePropertyPropertiesIndex", true)) {
					CheckSignaturePropertyIndex(index);
					result = ValueUtilities.IntToString((FSignaturePropertyList[index] as SignaturePropertyEntry).PropertiesIndex);
				}
				else if (SBStrUtils.__Global.StringEquals(baseName, "ObjectSignaturePropertyCount", true)) {
					result = ValueUtilities.IntToString(FSignaturePropertyList.Count);
				}
				else if (SBStrUtils.__Global.StringEquals(baseName, "ManifestXML", true)) {
					CheckManifestIndex(index);
					result = (FManifestList[index] as ManifestEntry).Xml;
				}
				else if (SBStrUtils.__Global.StringEquals(baseName, "ManifestID", true)) {
					CheckManifestIndex(index);
					result = (FManifestList[index] as ManifestEntry).Id;
				}
				else if (SBStrUtils.__Global.StringEquals(baseName, "ManifestObjectIndex", true)) {
					CheckManifestIndex(index);
					result = ValueUtilities.IntToString((FManifestList[index] as ManifestEntry).ObjectIndex);
				}
				else if (SBStrUtils.__Global.StringEquals(baseName, "ManifestCount", true)) {
					result = ValueUtilities.IntToString(FManifestList.Count);
				}
				else {
					// Unknown names end up here; the message carries the full name, including any
					// bracket part.
					ValueUtilities.ThrowError("Unknown config property name: " + name);
				}
			}
			catch (SecureBlackboxErrorBase) {
				// Exceptions of the library's own base error type are rethrown as they are,
				// keeping their code and message.
				throw;
			}
			catch (Exception e) {
				// Any other exception is wrapped under InvalidPropertyValueError, with the caught
				// exception passed in.
				StreamUtils.ThrowWithCode(e, InvalidPropertyValueError, "Invalid value");
			}
			return result;
		}

		/// <summary>
		/// Writes one setting by name, parsing the name as GetPropertyValue does. Field setters
		/// create entries on demand through the Ensure methods, which accept an index up to the
		/// current count and append one entry at that index. Entries must therefore be filled in
		/// order: with two objects, ObjectID[2] adds a third and ObjectID[3] fails. Integer fields
		/// are parsed with ParseInt, and errors are rethrown or wrapped as in GetPropertyValue.
		/// </summary>
		public void SetPropertyValue(string name, string value) {
			try {
				string baseName;
				int index;
				if (ValueUtilities.HasBracketIndex(name)) {
					baseName = ValueUtilities.ExtractBaseName(name);
					index = ValueUtilities.ExtractBracketInt(name);
				}
				else {
					baseName = name;
					index = 0;
				}

				if (SBStrUtils.__Global.StringEquals(baseName, "ObjectXML", true)) {
					EnsureObject(index);
					(FObjectList[index] as ObjectEntry).Xml = value;
				}
				else if (SBStrUtils.__Global.StringEquals(baseName, "ObjectID", true)) {
					EnsureObject(index);
					(FObjectList[index] as ObjectEntry).Id = value;
				}
				else if (SBStrUtils.__Global.StringEquals(baseName, "ObjectEncoding", true)) {
					EnsureObject(index);
					(FObjectList[index] as ObjectEntry).Encoding = value;
				}
				else if (SBStrUtils.__Global.StringEquals(baseName, "ObjectMimeType", true)) {
					EnsureObject(index);
					(FObjectList[index] as ObjectEntry).MimeType = value;
				}
				else {
					int count;
					// Count setters only shrink or clear. Any value from 0 to Count + 1 passes the
					// check, but a value at or above the current count leaves the list unchanged,
					// because the loop below only removes entries.
					if (SBStrUtils.__Global.StringEquals(baseName, "ObjectCount", true)) {
						count = ValueUtilities.ParseInt(value);
						if ((count < 0) || (count > (FObjectList.Count + 1))) {
							ValueUtilities.ThrowWithCode(InvalidPropertyValueError, "Property index out of bound");
						}

						// Clearing all objects also clears every dependent list, since those
						// entries refer to objects by index. GroupCount keeps its value.
						if (count == 0) {
							ClearObjectList();
							ClearSignaturePropertiesList();
							ClearSignaturePropertyList();
							ClearManifestList();
						}

						// Shrinking to a nonzero size removes entries from the end one at a time;
						// for example, with 3 objects, a count of 1 removes entry 2 and then entry
						// 1. Properties and manifest entries that point at a removed object stay
						// in their lists, and AddObjectsTo matches them to no object.
						while (count < FObjectList.Count) {
							RemoveLastObject();
						}
					}
					else if (SBStrUtils.__Global.StringEquals(baseName, "ObjectSignaturePropertiesXML", true)) {
						// Creating a signature-properties entry also creates object 0 if no object
						// exists, and gives the entry the next group number.
						EnsureSignaturePropertiesEntry(index);
						(FSignaturePropertiesList[index] as SignaturePropertiesEntry).Xml = value;
					}
					else if (SBStrUtils.__Global.StringEquals(baseName, "ObjectSignaturePropertiesID", true)) {
						EnsureSignaturePropertiesEntry(index);
						(FSignaturePropertiesList[index] as SignaturePropertiesEntry).Id = value;
					}
					else if (SBStrUtils.__Global.StringEquals(baseName, "ObjectSignaturePropertiesObjectIndex", true)) {
						// The object index is stored as given, without a range check. AddObjectsTo
						// emits the entry only under the object whose position equals it.
						EnsureSignaturePropertiesEntry(index);
						(FSignaturePropertiesList[index] as SignaturePropertiesEntry).ObjectIndex = ValueUtilities.ParseInt(value);
					}
					else if (SBStrUtils.__Global.StringEquals(baseName, "ObjectSignaturePropertiesCount", true)) {
						count = ValueUtilities.ParseInt(value);
						if ((count < 0) || (count > (FSignaturePropertiesList.Count + 1))) {
							ValueUtilities.ThrowWithCode(InvalidPropertyValueError, "Property index out of bound");
						}

						// Emptying the properties list also empties the property list, whose
						// entries point into it through PropertiesIndex.
						if (count == 0) {
							ClearSignaturePropertiesList();
							ClearSignaturePropertyList();
						}

						// Partial shrinking leaves property entries in place. Those whose
						// PropertiesIndex now points past the end match no properties entry in
						// AddObjectsTo.
						while (count < FSignaturePropertiesList.Count) {
							RemoveLastSignaturePropertiesEntry();
						}
					}
					else if (SBStrUtils.__Global.StringEquals(baseName, "ObjectSignaturePropertyXML", true)) {
						// Adding a property entry first ensures that object 0 and properties entry
						// 0 exist. Because PropertiesIndex starts at 0, a lone property entry
						// lands in the first properties block.
						EnsureSignaturePropertyEntry(index);
						(FSignaturePropertyList[index] as SignaturePropertyEntry).Xml = value;
					}
					else if (SBStrUtils.__Global.StringEquals(baseName, "ObjectSignaturePropertyID", true)) {
						EnsureSignaturePropertyEntry(index);
						(FSignaturePropertyList[index] as SignaturePropertyEntry).Id = value;
					}
					else if (SBStrUtils.__Global.StringEquals(baseName, "ObjectSignaturePropertyTarget", true)) {
						EnsureSignaturePropertyEntry(index);
						(FSignaturePropertyList[index] as SignaturePropertyEntry).Target = value;
					}
					else if (SBStrUtils.__Global.StringEquals(baseName, "ObjectSignaturePropertyPropertiesIndex", true)) {
						// Stored without a range check; the value names a position in the
						// signature-properties list.
						EnsureSignaturePropertyEntry(index);
						(FSignaturePropertyList[index] as SignaturePropertyEntry).PropertiesIndex = ValueUtilities.ParseInt(value);
					}
					else if (SBStrUtils.__Global.StringEquals(baseName, "ObjectSignaturePropertyCount", true)) {
						// Property entries have no dependents, so a count of zero clears only this
						// list.
						count = ValueUtilities.ParseInt(value);
						if ((count < 0) || (count > (FSignaturePropertyList.Count + 1))) {
							ValueUtilities.ThrowWithCode(InvalidPropertyValueError, "Property index out of bound");
						}

						if (count == 0) {
							ClearSignaturePropertyList();
						}

						while (count < FSignaturePropertyList.Count) {
							RemoveLastSignaturePropertyEntry();
						}
					}
					else if (SBStrUtils.__Global.StringEquals(baseName, "ManifestXML", true)) {
						// Like a properties entry, a new manifest ensures object 0 exists and
						// takes the next group number.
						EnsureManifestEntry(index);
						(FManifestList[index] as ManifestEntry).Xml = value;
					}
					else if (SBStrUtils.__Global.StringEquals(baseName, "ManifestID", true)) {
						EnsureManifestEntry(index);
						(FManifestList[index] as ManifestEntry).Id = value;
					}
					else if (SBStrUtils.__Global.StringEquals(baseName, "ManifestObjectIndex", true)) {
						// Stored as given, without a range check, like the properties ObjectIndex.
						EnsureManifestEntry(index);
						(FManifestList[index] as ManifestEntry).ObjectIndex = ValueUtilities.ParseInt(value);
					}
					else if (SBStrUtils.__Global.StringEquals(baseName, "ManifestCount", true)) {
						// Follows the same shrink-only rule as the other Count setters.
						count = ValueUtilities.ParseInt(value);
						if ((count < 0) || (count > (FManifestList.Count + 1))) {
							ValueUtilities.ThrowWithCode(InvalidPropertyValueError, "Property index out of bound");
						}

						if (count == 0) {
							ClearManifestList();
						}

						while (count < FManifestList.Count) {
							RemoveLastManifestEntry();
						}
					}
					else {
						ValueUtilities.ThrowError("Unknown config property name: " + name);
					}
				}
			}
			catch (SecureBlackboxErrorBase) {
				throw;
			}
			catch (Exception e) {
				StreamUtils.ThrowWithCode(e, InvalidPropertyValueError, "Invalid value");
			}
		}

		/// <summary>
		/// Builds one TElXMLObject per object entry, in list order, and appends it to Objects. Its
		/// data list is filled first with the nodes parsed from the object's own XML. Then, for
		/// each group number from 0 upwards, any signature-properties block and then any manifest
		/// for this object and group are added. Each group number belongs to at most one live
		/// entry, so blocks appear in creation order: creating Manifest[0] before
		/// ObjectSignatureProperties[0] gives groups 0 and 1, so the manifest comes first. All
		/// fragments are parsed against XMLDocument.
		/// </summary>
		public void AddObjectsTo(SBXMLSig.TElXMLObjectList Objects, SBXMLCore.TElXMLDOMDocument XMLDocument) {
			SBXMLSig.TElXMLObject xmlObject;
			SBXMLSig.TElXMLSignatureProperties properties;
			SBXMLSec.TElXMLProperty property;
			SBXMLSig.TElXMLManifest manifest;
			ObjectEntry objectEntry;
			SignaturePropertiesEntry propertiesEntry;
			SignaturePropertyEntry propertyEntry;
			ManifestEntry manifestEntry;
			SBXMLSec.TElXMLReference reference;
			SBXMLCore.TElXMLDOMElement element;
			SBXMLCore.TElXMLDOMNodeList nodes;
			SBXMLCore.TElXMLDOMNode node;
			int objectIndex, listIndex, nodeIndex, groupIndex;
			int lastObject = FObjectList.Count - 1;
			objectIndex = 0;
			if (objectIndex <= lastObject) {
				lastObject++;
				do {
					objectEntry = FObjectList[objectIndex] as ObjectEntry;
					xmlObject = new SBXMLSig.TElXMLObject();
					// The object is added to Objects before its fields are set; from then on
					// Objects frees it on Clear or Delete.
					Objects.Add(xmlObject);
					xmlObject.ID = objectEntry.Id;
					xmlObject.MimeType = objectEntry.MimeType;
					xmlObject.Encoding = objectEntry.Encoding;
					// Object XML is optional; a null or empty string adds no raw nodes to the data
					// list.
					if (!ValueUtilities.IsNullOrEmptyString(objectEntry.Xml)) {
						// The fragment may hold several top-level nodes, and every one is kept
						// whatever its type, unlike the filtered loops below.
						nodes = SBXMLUtils.__Global.ParseNodeListFromXMLString(objectEntry.Xml, XMLDocument);
						if (StreamUtils.IsNotNull(nodes)) {
							try {
								int lastDataNode = nodes.Length - 1;
								nodeIndex = 0;
								if (nodeIndex <= lastDataNode) {
									lastDataNode++;
									do {
										node = nodes.get_ItemDefault(nodeIndex);
										// Deep clones are stored because the parsed node list is
										// disposed in the finally block, even if cloning throws.
										xmlObject.DataList.Add(node.CloneNode(true));
										nodeIndex++;
									} while (nodeIndex != lastDataNode);
								}
							}
							finally {
								object obj = nodes;
								ValueUtilities.DisposeAndNull(ref obj);
								nodes = (SBXMLCore.TElXMLDOMNodeList) obj;
							}
						}
					}

					// Every group number is scanned for every object, so the work per object is
					// GroupCount times the sizes of both grouped lists.
					int lastGroup = GroupCount - 1;
					groupIndex = 0;
					if (groupIndex <= lastGroup) {
						lastGroup++;
						do {
							int lastProperties = FSignaturePropertiesList.Count - 1;
							listIndex = 0;
							if (listIndex <= lastProperties) {
								lastProperties++;
								do {
									propertiesEntry = FSignaturePropertiesList[listIndex] as SignaturePropertiesEntry;
									// Entries for another object or group are skipped. listIndex
									// still advances, because property entries are later matched
									// against it.
									if ((propertiesEntry.ObjectIndex != objectIndex) || (propertiesEntry.GroupIndex != groupIndex)) {
										listIndex++;
										continue;
									}

									properties = new SBXMLSig.TElXMLSignatureProperties();
									xmlObject.DataList.Add(properties);
									properties.ID = propertiesEntry.Id;
									if (!ValueUtilities.IsNullOrEmptyString(propertiesEntry.Xml)) {
										nodes = SBXMLUtils.__Global.ParseNodeListFromXMLString(propertiesEntry.Xml, XMLDocument);
										if (StreamUtils.IsNotNull(nodes)) {
											try {
												int lastPropertyNode = nodes.Length - 1;
												nodeIndex = 0;
												if (nodeIndex <= lastPropertyNode) {
													lastPropertyNode++;
													do {
														node = nodes.get_ItemDefault(nodeIndex);
														// NodeType 1 is the DOM element type. Only
														// SignatureProperty elements in the XML Signature
														// namespace become properties; text, comments and
														// other elements are ignored.
														if ((node.NodeType != 1) || (node.LocalName != "SignatureProperty") || (node.NamespaceURI != "http://www.w3.org/2000/09/xmldsig#")) {
															nodeIndex++;
															continue;
														}

														element = node as SBXMLCore.TElXMLDOMElement;
														property = new SBXMLSec.TElXMLProperty();
														properties.Add(property);
														// Id and Target come from the element's attributes.
														// The whole element is cloned into the property,
														// which is flagged as owning that node.
														property.ID = element["Id"];
														property.Target = element["Target"];
														property.PropertyNode = element.CloneNode(true) as SBXMLCore.TElXMLDOMElement;
														property.OwnPropertyNode = true;
														nodeIndex++;
													} while (nodeIndex != lastPropertyNode);
												}
											}
											finally {
												object obj = nodes;
												ValueUtilities.DisposeAndNull(ref obj);
												nodes = (SBXMLCore.TElXMLDOMNodeList) obj;
											}
										}
									}

									// After the parsed elements, property entries whose
									// PropertiesIndex equals this entry's position in the
									// properties list are appended; nodeIndex is reused as the
									// counter because the node loop has finished. For example,
									// with properties entries 0 and 1, a property entry with
									// PropertiesIndex 1 joins only the second block.
									int lastProperty = FSignaturePropertyList.Count - 1;
									nodeIndex = 0;
									if (nodeIndex <= lastProperty) {
										lastProperty++;
										do {
											propertyEntry = FSignaturePropertyList[nodeIndex] as SignaturePropertyEntry;
											if (propertyEntry.PropertiesIndex != listIndex) {
												nodeIndex++;
												continue;
											}

											property = new SBXMLSec.TElXMLProperty();
											properties.Add(property);
											property.ID = propertyEntry.Id;
											property.Target = propertyEntry.Target;
											if (!ValueUtilities.IsNullOrEmptyString(propertyEntry.Xml)) {
												// The property XML becomes the children of a new
												// element named temp created in XMLDocument. An
												// entry with empty XML gets only Id and Target, with
												// no node.
												property.PropertyNode = XMLDocument.CreateElement("temp");
												property.OwnPropertyNode = true;
												property.PropertyNode.InnerXML = propertyEntry.Xml;
											}

											nodeIndex++;
										} while (nodeIndex != lastProperty);
									}
									listIndex++;
								} while (listIndex != lastProperties);
							}

							// Manifests for the same object and group follow the properties block.
							// listIndex is reset because it now indexes the manifest list.
							int lastManifest = FManifestList.Count - 1;
							listIndex = 0;
							if (listIndex <= lastManifest) {
								lastManifest++;
								do {
									manifestEntry = FManifestList[listIndex] as ManifestEntry;
									if ((manifestEntry.ObjectIndex != objectIndex) || (manifestEntry.GroupIndex != groupIndex)) {
										listIndex++;
										continue;
									}

									manifest = new SBXMLSig.TElXMLManifest();
									xmlObject.DataList.Add(manifest);
									manifest.ID = manifestEntry.Id;
									if (!ValueUtilities.IsNullOrEmptyString(manifestEntry.Xml)) {
										nodes = SBXMLUtils.__Global.ParseNodeListFromXMLString(manifestEntry.Xml, XMLDocument);
										if (StreamUtils.IsNotNull(nodes)) {
											try {
												int lastReferenceNode = nodes.Length - 1;
												nodeIndex = 0;
												if (nodeIndex <= lastReferenceNode) {
													lastReferenceNode++;
													do {
														node = nodes.get_ItemDefault(nodeIndex);
														// Only Reference elements in the XML Signature
														// namespace are loaded, each read by LoadFromXML
														// directly from the parsed node rather than from a
														// clone.
														if ((node.NodeType != 1) || (node.LocalName != "Reference") || (node.NamespaceURI != "http://www.w3.org/2000/09/xmldsig#")) {
															nodeIndex++;
															continue;
														}

														reference = new SBXMLSec.TElXMLReference();
														manifest.Add(reference);
														reference.LoadFromXML(node as SBXMLCore.TElXMLDOMElement);
														nodeIndex++;
													} while (nodeIndex != lastReferenceNode);
												}
											}
											finally {
												object obj = nodes;
												ValueUtilities.DisposeAndNull(ref obj);
												nodes = (SBXMLCore.TElXMLDOMNodeList) obj;
											}
										}
									}
									listIndex++;
								} while (listIndex != lastManifest);
							}
							groupIndex++;
						} while (groupIndex != lastGroup);
					}
					objectIndex++;
				} while (objectIndex != lastObject);
			}
		}

		
		/// <summary>
		/// Read-side range check: valid indices run from 0 to Count - 1, so any read on an empty
		/// list throws.
		/// </summary>
		internal void CheckObjectIndex(int index) {
			if ((index < 0) || (index >= FObjectList.Count)) {
				ValueUtilities.ThrowWithCode(InvalidPropertyValueError, "Property index out of bound");
			}

		}

		
		/// <summary>
		/// Same read-side check for the signature-properties list.
		/// </summary>
		internal void CheckSignaturePropertiesIndex(int index) {
			if ((index < 0) || (index >= FSignaturePropertiesList.Count)) {
				ValueUtilities.ThrowWithCode(InvalidPropertyValueError, "Property index out of bound");
			}

		}

		
		/// <summary>
		/// Same read-side check for the signature-property list.
		/// </summary>
		internal void CheckSignaturePropertyIndex(int index) {
			if ((index < 0) || (index >= FSignaturePropertyList.Count)) {
				ValueUtilities.ThrowWithCode(InvalidPropertyValueError, "Property index out of bound");
			}

		}

		
		/// <summary>
		/// Same read-side check for the manifest list.
		/// </summary>
		internal void CheckManifestIndex(int index) {
			if ((index < 0) || (index >= FManifestList.Count)) {
				ValueUtilities.ThrowWithCode(InvalidPropertyValueError, "Property index out of bound");
			}

		}

		
		/// <summary>
		/// Write-side check: it also allows an index equal to Count and then appends one fresh
		/// entry, so the list grows by at most one per call. An index already in range changes
		/// nothing.
		/// </summary>
		internal void EnsureObject(int index) {
			if ((index < 0) || (index > FObjectList.Count)) {
				ValueUtilities.ThrowWithCode(InvalidPropertyValueError, "Property index out of bound");
			}

			if (index >= FObjectList.Count) {
				FObjectList.Add(new ObjectEntry());
			}

		}

		
		/// <summary>
		/// A new properties entry first forces object 0 to exist, then takes GroupCount as its
		/// group number and advances it. An existing index leaves GroupCount alone.
		/// </summary>
		internal void EnsureSignaturePropertiesEntry(int index) {
			if ((index < 0) || (index > FSignaturePropertiesList.Count)) {
				ValueUtilities.ThrowWithCode(InvalidPropertyValueError, "Property index out of bound");
			}

			if (index >= FSignaturePropertiesList.Count) {
				EnsureObject(0);
				FSignaturePropertiesList.Add(new SignaturePropertiesEntry());
				(FSignaturePropertiesList[FSignaturePropertiesList.Count - 1] as SignaturePropertiesEntry).GroupIndex = GroupCount;
				GroupCount++;
			}

		}

		
		/// <summary>
		/// Before appending, object 0 and then properties entry 0 are ensured. The second call may
		/// itself create an entry and use up a group number.
		/// </summary>
		internal void EnsureSignaturePropertyEntry(int index) {
			if ((index < 0) || (index > FSignaturePropertyList.Count)) {
				ValueUtilities.ThrowWithCode(InvalidPropertyValueError, "Property index out of bound");
			}

			if (index >= FSignaturePropertyList.Count) {
				EnsureObject(0);
				EnsureSignaturePropertiesEntry(0);
				FSignaturePropertyList.Add(new SignaturePropertyEntry());
			}

		}

		
		/// <summary>
		/// A new manifest forces object 0 to exist, then takes and advances GroupCount, as a
		/// properties entry does.
		/// </summary>
		internal void EnsureManifestEntry(int index) {
			if ((index < 0) || (index > FManifestList.Count)) {
				ValueUtilities.ThrowWithCode(InvalidPropertyValueError, "Property index out of bound");
			}

			if (index >= FManifestList.Count) {
				EnsureObject(0);
				FManifestList.Add(new ManifestEntry());
				(FManifestList[FManifestList.Count - 1] as ManifestEntry).GroupIndex = GroupCount;
				GroupCount++;
			}

		}

		
		/// <summary>
		/// Throws on an empty list; otherwise removes and disposes only the last object, leaving
		/// entries that point at it untouched.
		/// </summary>
		internal void RemoveLastObject() {
			if (FObjectList.Count == 0) {
				ValueUtilities.ThrowWithCode(InvalidPropertyValueError, "Property index out of bound");
			}

			ObjectEntry entry;
			int last = FObjectList.Count - 1;
			entry = FObjectList[last] as ObjectEntry;
			FObjectList.RemoveAt(last);
			object obj = entry;
			ValueUtilities.DisposeAndNull(ref obj);
			entry = (ObjectEntry) obj;
		}

		
		/// <summary>
		/// Removes and disposes the last properties entry; property entries that point at it and
		/// GroupCount are left as they are.
		/// </summary>
		internal void RemoveLastSignaturePropertiesEntry() {
			if (FSignaturePropertiesList.Count == 0) {
				ValueUtilities.ThrowWithCode(InvalidPropertyValueError, "Property index out of bound");
			}

			SignaturePropertiesEntry entry;
			int last = FSignaturePropertiesList.Count - 1;
			entry = FSignaturePropertiesList[last] as SignaturePropertiesEntry;
			FSignaturePropertiesList.RemoveAt(last);
			object obj = entry;
			ValueUtilities.DisposeAndNull(ref obj);
			entry = (SignaturePropertiesEntry) obj;
		}

		
		/// <summary>
		/// Removes and disposes the last property entry; it has no dependents.
		/// </summary>
		internal void RemoveLastSignaturePropertyEntry() {
			if (FSignaturePropertyList.Count == 0) {
				ValueUtilities.ThrowWithCode(InvalidPropertyValueError, "Property index out of bound");
			}

			SignaturePropertyEntry entry;
			int last = FSignaturePropertyList.Count - 1;
			entry = FSignaturePropertyList[last] as SignaturePropertyEntry;
			FSignaturePropertyList.RemoveAt(last);
			object obj = entry;
			ValueUtilities.DisposeAndNull(ref obj);
			entry = (SignaturePropertyEntry) obj;
		}

		
		/// <summary>
		/// Removes and disposes the last manifest; GroupCount is not lowered.
		/// </summary>
		internal void RemoveLastManifestEntry() {
			if (FManifestList.Count == 0) {
				ValueUtilities.ThrowWithCode(InvalidPropertyValueError, "Property index out of bound");
			}

			ManifestEntry entry;
			int last = FManifestList.Count - 1;
			entry = FManifestList[last] as ManifestEntry;
			FManifestList.RemoveAt(last);
			object obj = entry;
			ValueUtilities.DisposeAndNull(ref obj);
			entry = (ManifestEntry) obj;
		}
	}

	/// <summary>
	/// Plain record for one object. String fields start as null, and AddObjectsTo treats a null Xml
	/// like an empty one.
	/// </summary>
	internal class ObjectEntry {
		
		public string Id;
		
		public string Encoding;
		
		public string MimeType;
		
		public string Xml;
		
	}

	internal class SignaturePropertiesEntry {
		
		/// <summary>
		/// Position in the object list. It starts at 0, so an entry never given a value attaches to
		/// the first object.
		/// </summary>
		public int ObjectIndex;
		
		/// <summary>
		/// Group number taken from GroupCount at creation; it orders this block against manifests
		/// in AddObjectsTo.
		/// </summary>
		public int GroupIndex;
		
		public string Id;
		
		public string Xml;
		
	}

	internal class SignaturePropertyEntry {
		
		/// <summary>
		/// Position in the signature-properties list, starting at 0.
		/// </summary>
		public int PropertiesIndex;
		
		public string Id;
		
		public string Target;
		
		public string Xml;
		
	}

	internal class ManifestEntry {
		
		/// <summary>
		/// Position in the object list, starting at 0.
		/// </summary>
		public int ObjectIndex;
		
		/// <summary>
		/// Group number taken from GroupCount at creation, shared in sequence with properties
		/// entries.
		/// </summary>
		public int GroupIndex;
		
		public string Id;
		
		public string Xml;
		
	}
}
