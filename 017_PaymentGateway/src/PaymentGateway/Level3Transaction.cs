/*
 * Holds Level 3 line-item data for a payment request and converts it to and from a Level3Aggregate
 * XML fragment. Line items exist in two forms: the lineItems list of Shipment objects, and one
 * parallel StringList per field indexed by line item. WriteXml first copies the Shipment objects
 * into the parallel lists and the specialFields entries into flat name and value lists, then emits
 * the XML. LoadFromXml goes the other way: it fills the parallel lists from the XML and rebuilds
 * lineItems and specialFields from them. Special field names may carry an 'index:' prefix tying
 * them to one line item, which SetSpecialField checks and SplitSpecialFields resolves.
 */
using System;
using nsoftware.InPay;

namespace PaymentGateway {
	internal sealed class Level3Transaction : ITimeoutSettings {
		private ComponentHost _parent;
		/// <summary>
		/// Decides whether fieldSetter escapes element text during WriteXml. It is exposed as the
		/// EscapeXML setting and is true after Reset.
		/// </summary>
		private bool escapeXml;
		/// <summary>
		/// Upper bound checked by ResizeFields, 256 after Reset. Changing it does not shrink lists
		/// that are already sized.
		/// </summary>
		private int maxLineItems;
		/// <summary>
		/// One list per line-item field. ResizeFields resizes them all together, so a given index
		/// refers to the same line item in each. quantities holds ints and taxables holds the text
		/// 'true' or 'false'.
		/// </summary>
		private StringList commodityCodes = new StringList();
		private StringList descriptions = new StringList();
		private StringList discountAmounts = new StringList();
		private StringList discountRates = new StringList();
		private StringList names = new StringList();
		private StringList taxables = new StringList();
		private StringList productCodes = new StringList();
		private StringList taxAmounts = new StringList();
		private StringList taxRates = new StringList();
		private StringList taxTypes = new StringList();
		private StringList totals = new StringList();
		private StringList unitCosts = new StringList();
		private StringList units = new StringList();
		/// <summary>
		/// Flat name and value lists for special fields, where entry i of one pairs with entry i of
		/// the other. SortRemote rebuilds them from specialFields before writing, and LoadFromXml
		/// fills them from the XML.
		/// </summary>
		private StringList specialFieldNames = new StringList();
		private StringList specialFieldValues = new StringList();
		private StringList quantities = new StringList();
		/// <summary>
		/// Shipment objects that GetTransactions reads and SetTransactions rebuilds.
		/// </summary>
		private LineItemList lineItems = new LineItemList();
		/// <summary>
		/// CodedValue entries whose code is the special field name and whose description is its
		/// value.
		/// </summary>
		protected internal LineItemList specialFields = new LineItemList();
		internal ValueEncoder fieldSetter = new ValueEncoder();

		public Level3Transaction(object parent, object controlObject) :
		base(controlObject) {
			if (parent is ComponentHost) {
				// Parent = Object containing this component.
				_parent = (ComponentHost)parent;
			}
			// Reset sets the defaults and empties every list. A GatewayException from it is
			// swallowed, so construction does not fail on it.
			try {
				this.Reset();
			}
			catch (GatewayException) {
			}
		}

		public override void FireError(int ErrorCode, string ErrorDescription) {
			// Errors are forwarded only when the constructor received a ComponentHost parent;
			// otherwise they are dropped.
			if (_parent != null) _parent.FireError(ErrorCode, ErrorDescription);
		}

		public int GetLineItemCount() {
			// totals stands in for the count because ResizeFields resizes every per-field list to
			// the same length.
			return totals.Size();
		}

		public string GetCommodityCode(int TxnIndex) {
			return commodityCodes.GetAt(TxnIndex);
		}

		public string GetDescription(int TxnIndex) {
			return descriptions.GetAt(TxnIndex);
		}

		public string GetDiscountAmount(int TxnIndex) {
			return discountAmounts.GetAt(TxnIndex);
		}

		public string GetDiscountRate(int TxnIndex) {
			return discountRates.GetAt(TxnIndex);
		}

		public string GetName(int TxnIndex) {
			return names.GetAt(TxnIndex);
		}

		public string GetProductCode(int TxnIndex) {
			return productCodes.GetAt(TxnIndex);
		}

		public int GetQuantity(int TxnIndex) {
			return quantities.GetIntAt(TxnIndex);
		}

		public bool GetTaxable(int TxnIndex) {
			// The comparison ignores case, so 'TRUE' and 'True' both read as true; any other text
			// reads as false.
			if (CompareIgnoreCase(taxables.GetAt(TxnIndex), "true") == 0) {
				return true;
			}
			else {
				return false;
			}
		}

		public string GetTaxAmount(int TxnIndex) {
			return taxAmounts.GetAt(TxnIndex);
		}

		public string GetTaxRate(int TxnIndex) {
			return taxRates.GetAt(TxnIndex);
		}

		public string GetTaxType(int TxnIndex) {
			return taxTypes.GetAt(TxnIndex);
		}

		public string GetTotal(int TxnIndex) {
			return totals.GetAt(TxnIndex);
		}

		public string GetUnits(int TxnIndex) {
			return units.GetAt(TxnIndex);
		}

		public string GetUnitCost(int TxnIndex) {
			return unitCosts.GetAt(TxnIndex);
		}

		public int GetSpecialFieldCount() {
			return specialFieldNames.Size();
		}

		public string GetSpecialFieldName(int Index) {
			return specialFieldNames.GetAt(Index);
		}

		public string GetSpecialFieldValue(int Index) {
			return specialFieldValues.GetAt(Index);
		}

		public LineItemList GetLineItems() {
			return lineItems;
		}

		public LineItemList GetSpecialFields() {
			return specialFields;
		}

		public bool IsEnabled() {
			return escapeXml;
		}

		public int GetMaxLineItems() {
			return maxLineItems;
		}

		/// <summary>
		/// Sizes all fourteen per-field lists to TxnCount. It throws 503 before touching any list
		/// if TxnCount exceeds maxLineItems, so with the default 256 a call with 257 changes
		/// nothing. The special field lists are not resized here.
		/// </summary>
		public int ResizeFields(int TxnCount) {
			// Test txn count against MaxLineItems
			if (TxnCount > maxLineItems) throw new GatewayException(503, "Value exceeds maximum number of allowed line items.");
			
			quantities.Resize(TxnCount);
			taxables.Resize(TxnCount);
			commodityCodes.Resize(TxnCount);
			descriptions.Resize(TxnCount);
			discountAmounts.Resize(TxnCount);
			discountRates.Resize(TxnCount);
			names.Resize(TxnCount);
			productCodes.Resize(TxnCount);
			taxAmounts.Resize(TxnCount);
			taxRates.Resize(TxnCount);
			taxTypes.Resize(TxnCount);
			totals.Resize(TxnCount);
			units.Resize(TxnCount);
			unitCosts.Resize(TxnCount);
			return 0;
		}

		public int SetCommodityCode(int TxnIndex, string PropValue) {
			// Each string field setter goes through fieldSetter.SetValue with the same 1000
			// argument and returns its result to the caller.
			return fieldSetter.SetValue(commodityCodes, TxnIndex, PropValue, 1000);
		}

		public int SetDescription(int TxnIndex, string PropValue) {
			return fieldSetter.SetValue(descriptions, TxnIndex, PropValue, 1000);
		}

		public int SetDiscountAmount(int TxnIndex, string PropValue) {
			return fieldSetter.SetValue(discountAmounts, TxnIndex, PropValue, 1000);
		}

		public int SetDiscountRate(int TxnIndex, string PropValue) {
			return fieldSetter.SetValue(discountRates, TxnIndex, PropValue, 1000);
		}

		public int SetName(int TxnIndex, string PropValue) {
			return fieldSetter.SetValue(names, TxnIndex, PropValue, 1000);
		}

		public int SetProductCode(int TxnIndex, string PropValue) {
			return fieldSetter.SetValue(productCodes, TxnIndex, PropValue, 1000);
		}

		public int SetQuantity(int TxnIndex, int PropValue) {
			// Quantity is stored as an int through SetIntAt instead of going through fieldSetter.
			return quantities.SetIntAt(TxnIndex, PropValue);
		}

		public int SetTaxable(int TxnIndex, bool PropValue) {
			// Stored as lowercase text, which GetTaxable compares without regard to case.
			if (PropValue) {
				return taxables.SetAt(TxnIndex, "true");
			}
			else {
				return taxables.SetAt(TxnIndex, "false");
			}
		}

		public int SetTaxAmount(int TxnIndex, string PropValue) {
			return fieldSetter.SetValue(taxAmounts, TxnIndex, PropValue, 1000);
		}

		public int SetTaxRate(int TxnIndex, string PropValue) {
			return fieldSetter.SetValue(taxRates, TxnIndex, PropValue, 1000);
		}

		public int SetTaxType(int TxnIndex, string PropValue) {
			return fieldSetter.SetValue(taxTypes, TxnIndex, PropValue, 1000);
		}

		public int SetTotal(int TxnIndex, string PropValue) {
			return fieldSetter.SetValue(totals, TxnIndex, PropValue, 1000);
		}

		public int SetUnits(int TxnIndex, string PropValue) {
			return fieldSetter.SetValue(units, TxnIndex, PropValue, 1000);
		}

		public int SetUnitCost(int TxnIndex, string PropValue) {
			return fieldSetter.SetValue(unitCosts, TxnIndex, PropValue, 1000);
		}

		public int SetMaxLineItems(int PropValue) {
			// Only recorded here; the limit takes effect on the next ResizeFields call.
			maxLineItems = PropValue;
			return 0;
		}

		public int SetEnabled(bool PropValue) {
			escapeXml = PropValue;
			return 0;
		}

		public int Reset() {
			int ret_val = 0;
			
			// maxLineItems is set before ResizeFields(0), so the size check passes even if the
			// limit had been set negative.
			escapeXml = true;
			maxLineItems = 256;
			ResizeFields(0);
			specialFieldNames.RemoveAll();
			specialFieldValues.RemoveAll();
			// The object lists are cleared too, so nothing from an earlier request reaches the
			// next WriteXml.
			lineItems.Clear();
			specialFields.Clear();
			return ret_val;
		}
	
		/// <summary>
		/// Handles the EscapeXML and MaxLineItems settings. A query returns the current value as
		/// text ('True'/'False' or a decimal number), and a set stores the value and returns an
		/// empty string. Unrecognised names also return an empty string.
		/// </summary>
		protected internal override string ProcessSetting(FieldRequest pid) {
			if (pid.Matches("EscapeXML")) {
				if (pid.IsQuery()) return IsEnabled() ? "True" : "False"; else {
					SetEnabled(pid.GetBoolValue());
					return "";
				}
			}
			else if (pid.Matches("MaxLineItems")) {
				if (pid.IsQuery()) return System.Convert.ToString(GetMaxLineItems()); else {
					SetMaxLineItems(pid.GetIntValue());
					return "";
				}
			}
			else return "";
		}

		/// <summary>
		/// Remote names a special field and may carry an 'index:' prefix that ties it to a line
		/// item. The prefix must be a valid index into lineItems: with three line items '2:Color'
		/// passes and '3:Color' throws 593. If IndexOf finds an entry for a CodedValue built from
		/// Remote, it is replaced at that position, so its place in the output is kept; otherwise
		/// the field is appended.
		/// </summary>
		public int SetSpecialField(string Remote, string Tag) {
			int ret_val = 0;
			if (specialFields == null) specialFields = new LineItemList();
			
			TextBuffer aq = new TextBuffer();
			aq.Set(Remote);
			int i = aq.IndexOf(":");
			if (i >= 0)
			{
				// Keeps only the text before the colon, which is then parsed as the line-item
				// index.
				aq.Keep(0, i);
				int nIndex = aq.ToInt();
				if ((nIndex < 0) || (nIndex >= lineItems.Size()))
				{
					throw new GatewayException(593, "Invalid LineItem Index specified.");
				}
			}
			
			int ndx = specialFields.IndexOf(new CodedValue(Remote, ""));
			if (ndx >= 0) specialFields.ReplaceAt(new CodedValue(Remote, Tag), ndx); else specialFields.Append(new CodedValue(Remote, Tag));
			return ret_val;
		}
		
		/// <summary>
		/// Serializes into a fresh buffer through WriteXml, so it has the same side effects on the
		/// per-field and special field lists.
		/// </summary>
		public string ToXml() {
			TextBuffer aq = new TextBuffer();
			WriteXml(aq);
			return aq.GetText();
		}

		public int WriteXml(TextBuffer ToBuffer) {
			int ret_val = 0;
			
			// Escaping follows the EscapeXML setting as it stands at write time.
			fieldSetter.SetEscapeXml(IsEnabled());
			fieldSetter.SetFormatted(false);
			// Refreshes the parallel lists from lineItems. Values set directly through the indexed
			// Set* methods are therefore replaced by the Shipment data before anything is written.
			this.GetTransactions();
			// Likewise rebuilds specialFieldNames and specialFieldValues from specialFields.
			SortRemote(specialFields);
			ToBuffer.Append("<Level3Aggregate>");
			for (int i = 0; i < GetLineItemCount(); i++) {
				ToBuffer.Append("<LineItem>");
				fieldSetter.WriteElement(ToBuffer, "CommodityCode", GetCommodityCode(i));
				fieldSetter.WriteElement(ToBuffer, "Description", GetDescription(i));
				fieldSetter.WriteElement(ToBuffer, "DiscountAmount", GetDiscountAmount(i));
				fieldSetter.WriteElement(ToBuffer, "DiscountRate", GetDiscountRate(i));
				fieldSetter.WriteElement(ToBuffer, "Name", GetName(i));
				fieldSetter.WriteElement(ToBuffer, "ProductCode", GetProductCode(i));
				// Quantity uses the int overload, so it is written as decimal text.
				fieldSetter.WriteElement(ToBuffer, "Quantity", GetQuantity(i));
				// Written as 'True' or 'False', the form that LoadFromXml compares against 'True'.
				fieldSetter.WriteElement(ToBuffer, "Taxable", GetTaxable(i) ? "True" : "False");
				fieldSetter.WriteElement(ToBuffer, "TaxAmount", GetTaxAmount(i));
				fieldSetter.WriteElement(ToBuffer, "TaxRate", GetTaxRate(i));
				fieldSetter.WriteElement(ToBuffer, "TaxType", GetTaxType(i));
				fieldSetter.WriteElement(ToBuffer, "Total", GetTotal(i));
				fieldSetter.WriteElement(ToBuffer, "UnitCost", GetUnitCost(i));
				fieldSetter.WriteElement(ToBuffer, "Units", GetUnits(i));
				
				ToBuffer.Append("</LineItem>");
			}
			if (specialFieldNames.Size() > 0) {
				TextBuffer Buf = new TextBuffer();
				ToBuffer.Append("<SpecialFields>");
				for (int i = 0; i < specialFieldNames.Size(); i++) {
					// Each special field element name gets a leading underscore, so 'Color'
					// becomes <_Color>. LoadFromXml strips one leading underscore to restore the
					// name.
					Buf.Set("_");
					Buf.Append(specialFieldNames.GetAt(i));
					fieldSetter.WriteElement(ToBuffer, Buf.GetText(), specialFieldValues.GetAt(i));
				}
				ToBuffer.Append("</SpecialFields>");
			}
			ToBuffer.Append("</Level3Aggregate>");
			
	
			return ret_val;
		}

		/// <summary>
		/// Empty input returns 0 without changing any state. Otherwise the method parses the text
		/// with validation and a DOM, clears the line items and special fields, and reloads both
		/// from the Level3Aggregate children.
		/// </summary>
		public int LoadFromXml(string FromBuffer) {
			int ret_val = 0;
			
			XmlResponseReader xml;
			IntParser ReadElem;
			TextBuffer TempBuf;
			
			int n;
			int index;
			
			if (0 == TextLength(FromBuffer)) return 0;
			
			xml = new XmlResponseReader(this, new object());
			ResizeFields(0);
			lineItems.Clear();
			
			xml.SetValidate(true);
			xml.SetBuildDom(true);
			xml.Parse(FromBuffer);
			
			ReadElem = new IntParser();
			TempBuf = new TextBuffer();
			specialFields.Clear();
			specialFieldNames.RemoveAll();
			specialFieldValues.RemoveAll();
			
			xml.SetXPath("/Level3Aggregate/");
			n = xml.GetChildCount();
			// Every child other than SpecialFields is counted as a line item; for example, three
			// LineItem children plus SpecialFields give n = 3.
			if (xml.HasXPath("/Level3Aggregate/SpecialFields/")) n--;
			
			// Throws 503 if the document holds more line items than maxLineItems, after the lists
			// and lineItems have already been cleared.
			ResizeFields(n);
			
			index = 0;
			while (index < n) {
				// XPath positions are 1-based, so index 0 reads LineItem[1]. Each field is read
				// through TryReadString.
				TempBuf.Set("/Level3Aggregate/LineItem[");
				TempBuf.Append(index + 1);
				TempBuf.Append("]/CommodityCode");
				SetCommodityCode(index, ReadElem.TryReadString(xml, TempBuf.GetText()));
				TempBuf.Set("/Level3Aggregate/LineItem[");
				TempBuf.Append(index + 1);
				TempBuf.Append("]/Description");
				SetDescription(index, ReadElem.TryReadString(xml, TempBuf.GetText()));
				TempBuf.Set("/Level3Aggregate/LineItem[");
				TempBuf.Append(index + 1);
				TempBuf.Append("]/DiscountAmount");
				SetDiscountAmount(index, ReadElem.TryReadString(xml, TempBuf.GetText()));
				TempBuf.Set("/Level3Aggregate/LineItem[");
				TempBuf.Append(index + 1);
				TempBuf.Append("]/DiscountRate");
				SetDiscountRate(index, ReadElem.TryReadString(xml, TempBuf.GetText()));
				TempBuf.Set("/Level3Aggregate/LineItem[");
				TempBuf.Append(index + 1);
				TempBuf.Append("]/Name");
				SetName(index, ReadElem.TryReadString(xml, TempBuf.GetText()));
				TempBuf.Set("/Level3Aggregate/LineItem[");
				TempBuf.Append(index + 1);
				TempBuf.Append("]/ProductCode");
				SetProductCode(index, ReadElem.TryReadString(xml, TempBuf.GetText()));
				TempBuf.Set("/Level3Aggregate/LineItem[");
				TempBuf.Append(index + 1);
				TempBuf.Append("]/Quantity");
				SetQuantity(index, ParseInt(ReadElem.TryReadString(xml, TempBuf.GetText())));
				TempBuf.Set("/Level3Aggregate/LineItem[");
				TempBuf.Append(index + 1);
				TempBuf.Append("]/Taxable");
				// Taxable is set by comparing the element text with 'True', the form WriteXml
				// emits.
				SetTaxable(index, CompareText(ReadElem.TryReadString(xml, TempBuf.GetText()), "True") == 0);
				TempBuf.Set("/Level3Aggregate/LineItem[");
				TempBuf.Append(index + 1);
				TempBuf.Append("]/TaxAmount");
				SetTaxAmount(index, ReadElem.TryReadString(xml, TempBuf.GetText()));
				TempBuf.Set("/Level3Aggregate/LineItem[");
				TempBuf.Append(index + 1);
				TempBuf.Append("]/TaxRate");
				SetTaxRate(index, ReadElem.TryReadString(xml, TempBuf.GetText()));
				TempBuf.Set("/Level3Aggregate/LineItem[");
				TempBuf.Append(index + 1);
				TempBuf.Append("]/TaxType");
				SetTaxType(index, ReadElem.TryReadString(xml, TempBuf.GetText()));
				TempBuf.Set("/Level3Aggregate/LineItem[");
				TempBuf.Append(index + 1);
				TempBuf.Append("]/Total");
				SetTotal(index, ReadElem.TryReadString(xml, TempBuf.GetText()));
				TempBuf.Set("/Level3Aggregate/LineItem[");
				TempBuf.Append(index + 1);
				TempBuf.Append("]/UnitCost");
				SetUnitCost(index, ReadElem.TryReadString(xml, TempBuf.GetText()));
				TempBuf.Set("/Level3Aggregate/LineItem[");
				TempBuf.Append(index + 1);
				TempBuf.Append("]/Units");
				SetUnits(index, ReadElem.TryReadString(xml, TempBuf.GetText()));
				index++;
			}
			
			// Rebuilds lineItems from the freshly filled lists, so the Shipment objects match what
			// was read.
			SetTransactions();
			if (xml.HasXPath("/Level3Aggregate/SpecialFields")) {
				TextBuffer OrigValue = new TextBuffer();
				
				xml.SetXPath("/Level3Aggregate/SpecialFields/");
				int num = xml.GetChildCount();
				index = 1;
				while (index <= num) {
					TempBuf.Set("/Level3Aggregate/SpecialFields/[");
					TempBuf.Append(index);
					TempBuf.Append("]");
					xml.SetXPath(TempBuf.GetText());
					OrigValue.Set(xml.GetElementName());
					// Removes the underscore that WriteXml adds; a name without one is kept as is.
					if (OrigValue.StartsWith("_")) OrigValue.DeleteLeading(1);
					specialFieldNames.Append(OrigValue.GetText());
					specialFieldValues.Append(xml.GetElementText());
					// The same name and value go into both the flat lists and specialFields, which
					// keeps the two views consistent.
					specialFields.Append(new CodedValue(OrigValue.GetText(), xml.GetElementText()));
					index++;
				}
			}
			return ret_val;
		}

		/// <summary>
		/// Clears the two output lists, then collects the special fields for one line item into
		/// them. A negative TransactionIndex selects names with no colon. Otherwise names are
		/// matched on the number before the first colon and returned without that prefix, so
		/// '2:Color' with TransactionIndex 2 yields 'Color'. A name that starts with a colon
		/// matches neither case. The method reads specialFieldNames, which WriteXml and LoadFromXml
		/// rebuild.
		/// </summary>
		public int SplitSpecialFields(int TransactionIndex, StringList UnknownProp, StringList UnknownValue) {
			int ret_val = 0;
			
			UnknownProp.RemoveAll();
			UnknownValue.RemoveAll();
			int j = 0;
			while (j < specialFieldNames.Size())	{
				TextBuffer Buf = new TextBuffer();
				Buf.Set(specialFieldNames.GetAt(j));
				if (TransactionIndex < 0) {
					if (Buf.IndexOf(":") < 0) {
						UnknownProp.Append(specialFieldNames.GetAt(j));
						UnknownValue.Append(specialFieldValues.GetAt(j));
					}
				}
				else {
					if (Buf.IndexOf(":") > 0) {
						Buf.Keep(0, Buf.IndexOf(":"));
						if (ParseInt(Buf.GetText()) == TransactionIndex) {
							Buf.Set(specialFieldNames.GetAt(j));
							Buf.SubstringFrom(Buf.IndexOf(":") + 1);
							UnknownProp.Append(Buf.GetText());
							UnknownValue.Append(specialFieldValues.GetAt(j));
						}
					}
				}
				j++;
			}
			
			
			return ret_val;
		}

		/// <summary>
		/// The lists are emptied first so that no slot left over from an earlier, longer list
		/// survives into the output. Each Shipment accessor maps to the item field of the same
		/// name, and SetTransactions fills them back the same way.
		/// </summary>
		private void GetTransactions() {
			// Convert object back to Property
			ResizeFields(0);
			ResizeFields(lineItems.Size());
			for (int i = 0; i < lineItems.Size(); i++) {
				// The cast requires every lineItems entry to be a Shipment.
				Shipment l3t = (Shipment)lineItems.ItemAt(i);
				SetCommodityCode(i, l3t.GetCommodityCode());
				SetDescription(i, l3t.GetDescription());
				SetDiscountAmount(i, l3t.GetDiscountAmount());
				SetDiscountRate(i, l3t.GetDiscountRate());
				SetName(i, l3t.GetName());
				SetProductCode(i, l3t.GetProductCode());
				SetQuantity(i, l3t.GetQuantity());
				SetTaxable(i, l3t.GetTaxable());
				SetTaxAmount(i, l3t.GetTaxAmount());
				SetTaxRate(i, l3t.GetTaxRate());
				SetTaxType(i, l3t.GetTaxType());
				SetTotal(i, l3t.GetTotal());
				SetUnitCost(i, l3t.GetUnitCost());
				SetUnits(i, l3t.GetUnits());
			}
		}
		
		/// <summary>
		/// Works in the opposite direction to GetTransactions. It clears lineItems and appends one
		/// new Shipment per line-item index, copying each field from the parallel lists.
		/// </summary>
		private void SetTransactions() {
			lineItems.Clear();
			for (int i = 0; i < GetLineItemCount(); i++) {
				Shipment l3t = new Shipment();
				
				// Convert property into object
				l3t.SetCommodityCode(GetCommodityCode(i));
				l3t.SetDescription(GetDescription(i));
				l3t.SetDiscountAmount(GetDiscountAmount(i));
				l3t.SetDiscountRate(GetDiscountRate(i));
				l3t.SetName(GetName(i));
				l3t.SetProductCode(GetProductCode(i));
				l3t.SetQuantity(GetQuantity(i));
				l3t.SetTaxable(GetTaxable(i));
				l3t.SetTaxAmount(GetTaxAmount(i));
				l3t.SetTaxRate(GetTaxRate(i));
				l3t.SetTaxType(GetTaxType(i));
				l3t.SetTotal(GetTotal(i));
				l3t.SetUnitCost(GetUnitCost(i));
				l3t.SetUnits(GetUnits(i));

				lineItems.Add(l3t);
			}
		}

		/// <summary>
		/// Replaces the flat special field lists with each CodedValue's code as the name and its
		/// description as the value, in list order.
		/// </summary>
		private void SortRemote(LineItemList remote) {
			specialFieldNames.RemoveAll();
			specialFieldValues.RemoveAll();
			for (int i = 0; i < remote.Size(); i++) {
				CodedValue line = (CodedValue)remote.GetAt(i);
				specialFieldNames.Append(line.GetCode());
				specialFieldValues.Append(line.GetDescription());
			}
		}
	}
}
