/*
 * Models a price level record as nine registered fields, the last being a per-item row array. d0
 * builds the fields, fills base.k in a fixed order and applies a default QBXML version through cu,
 * which refuses versions below 4.0. The public setters keep two rules: a fixed percentage and
 * per-item rows exclude each other, and within a row only one pricing mode stays filled. Per-item
 * getters catch ibq42ez and return a default instead of propagating it.
 */
using nsoftware.core.j2cs;

namespace nsoftware.core {
internal class ibq42ee : ibq42fa
{
  const int ItemRefIndex = 0;
  const int CustomPriceIndex = 1;
  const int CustomPricePercentIndex = 2;
  const int AdjustPercentageIndex = 3;
  const int AdjustRelativeToIndex = 4;
  const int RelativeToNone = 0;
  const int RelativeToStandardPrice = 1;
  const int RelativeToCost = 2;
  const int RelativeToCurrentCustomPrice = 3;

  private ibq42q idField;
  private ibq42q timeCreatedField;
  private ibq42q timeModifiedField;
  private ibq42q editSequenceField;
  private ibq42q nameField;
  private ibq42e5 isActiveField;
  private ibq42dw priceLevelTypeField;
  private ibq42q fixedPercentageField;

  /// <summary>
  /// lastFieldIndex holds the base.k index of the last registered field.
  /// </summary>
  private ibq42aq perItemArray;
  private int lastFieldIndex;

  internal override j2cs.ibq42d dz()
  {
    j2cs.ibq42d objectName = j2cs.ibq42d.a("PriceLevel");
    return objectName;
  }

  public ibq42ee(object owner, object parent) : base(parent)
  {
    // bo is assigned only when owner is an ibq42ff. Any other owner leaves it unset.
    if (owner is ibq42ff)
      ((ibq42ci)this).bo=(ibq42ff)owner;

    d0();
  }

  protected internal override void d0()
  {
    // The array has room for exactly the nine fields registered below. Adding a field means
    // enlarging it.
    base.k = new ibq42do[9];
    idField = new ibq42q(this,j2cs.ibq42d.a(""),j2cs.ibq42d.a("Id"),j2cs.ibq42d.a("ListID"),2,0,2);
    timeCreatedField = new ibq42q(this,j2cs.ibq42d.a(""),j2cs.ibq42d.a("TimeCreated"),j2cs.ibq42d.a("TimeCreated"),2,2,0);
    timeModifiedField = new ibq42q(this,j2cs.ibq42d.a(""),j2cs.ibq42d.a("TimeModified"),j2cs.ibq42d.a("TimeModified"),2,2,0);
    editSequenceField = new ibq42q(this,j2cs.ibq42d.a(""),j2cs.ibq42d.a("EditSequence"),j2cs.ibq42d.a("EditSequence"),2,0,2);
    nameField = new ibq42q(this,j2cs.ibq42d.a(""),j2cs.ibq42d.a("Name"),j2cs.ibq42d.a("Name"),0,1,2);
    isActiveField = new ibq42e5(this,true,j2cs.ibq42d.a("IsActive"),j2cs.ibq42d.a("IsActive"),1,1,2);
    priceLevelTypeField = new ibq42dw(this,0,j2cs.ibq42d.a("PriceLevelType"),j2cs.ibq42d.a("PriceLevelType"),2,2,0,2);
    fixedPercentageField = new ibq42q(this,j2cs.ibq42d.a(""),j2cs.ibq42d.a("FixedPercentage"),j2cs.ibq42d.a("PriceLevelFixedPercentage"),1,1,2);
    perItemArray = new ibq42aq(this,j2cs.ibq42d.a("PriceLevelPerItem"),j2cs.ibq42d.a("PriceLevelPerItem"),1,1,2);
    // Maps the PriceLevelType texts to numbers: "" is 0, "FixedPercentage" is 1, "PerItem" is 2.
    priceLevelTypeField.a(j2cs.ibq42d.a(""),0);
    priceLevelTypeField.a(j2cs.ibq42d.a("FixedPercentage"),1);
    priceLevelTypeField.a(j2cs.ibq42d.a("PerItem"),2);
    base.l = 0;
    base.k[base.l++] = idField;
    base.k[base.l++] = timeCreatedField;
    base.k[base.l++] = timeModifiedField;
    base.k[base.l++] = editSequenceField;
    base.k[base.l++] = nameField;
    base.k[base.l++] = isActiveField;
    base.k[base.l++] = priceLevelTypeField;
    base.k[base.l++] = fixedPercentageField;
    base.k[base.l++] = perItemArray;
    // With nine fields added, base.l ends at 9, so this stores 8.
    lastFieldIndex = base.l - 1;
    try
    {
      // "4.0" passes this class's own check. Any ibq42ez raised further down in the base class is
      // swallowed so that construction still completes.
      cu(j2cs.ibq42d.a("4.0"));
    }
    catch ( ibq42ez )
    {
    }
  }

  public override void cu(j2cs.ibq42d version)
  {
    // Versions below 4.0, such as "3.0" or "CA3.0", are refused with code 752.
    j2cs.ibq42d number = version;
    // For the four listed regional prefixes, the number is rebuilt from version.a(2) before the
    // major-version test. Any other prefix is tested as given.
    if ( version.g("CA") || version.g("OZ") || version.g("AU") || version.g("UK") )
      number = j2cs.ibq42d.a(version.a(2));
    // Only the prefixes "1.", "2." and "3." at position 0 are refused, so "4.0" or "10.0" pass.
    if ( number.f("1.") == 0 || number.f("2.") == 0 || number.f("3.") == 0 )
      throw new ibq42cx(752, j2cs.ibq42d.a("The PriceLevel component requires that QBXMLVersion be 4.0 or higher."));

    // The base class sees the version only after it passes the check, and it receives the original
    // text with any prefix intact.
    base.cu(version);
  }

  public j2cs.ibq42d GetEditSequence()
  {
    j2cs.ibq42d result = editSequenceField.GetText();
    return result;
  }

  public j2cs.ibq42d GetRefId()
  {
    j2cs.ibq42d result = idField.GetText();
    return result;
  }

  public bool GetIsActive()
  {
    bool result = isActiveField.GetFlag();
    return result;
  }

  public int GetPriceLevelType()
  {
    int result = priceLevelTypeField.GetNumber();
    return result;
  }

  public j2cs.ibq42d GetFixedPercentage()
  {
    j2cs.ibq42d result = fixedPercentageField.GetText();
    return result;
  }

  public j2cs.ibq42d GetPriceLevelName()
  {
    j2cs.ibq42d result = nameField.GetText();
    return result;
  }

  public void SetRefId(j2cs.ibq42d value)
  {
    idField.SetTextUnmarked(value);
  }

  public void SetIsActive(bool value)
  {
    isActiveField.b(value);
  }

  public void SetPriceLevelType(int value )
  {
    priceLevelTypeField.SetNumber(value);
  }

  public void SetFixedPercentage(j2cs.ibq42d value )
  {
    // Choosing a fixed percentage empties every per-item row. SetItemCount does the reverse and
    // clears the fixed percentage, so the two modes never hold data together.
    perItemArray.SetRowCount(0);
    fixedPercentageField.SetTextUnmarked(value);
  }

  public void SetPriceLevelName(j2cs.ibq42d value )
  {
    nameField.SetTextUnmarked(value);
  }

  public int GetItemCount()
  {
    int result = perItemArray.GetRowCount();
    return result;
  }

  public j2cs.ibq42d GetItemName(int index )
  {
    // An ibq42ez from the row access is turned into an empty string. Item getters give defaults
    // rather than errors.
    try
    {
      return perItemArray.GetFullName(index,j2cs.ibq42d.a("ItemRef"));
    }
    catch ( ibq42ez )
    {
      return j2cs.ibq42d.a("");
    }
  }

  public j2cs.ibq42d GetItemId(int index )
  {
    try
    {
      return perItemArray.GetListId(index,j2cs.ibq42d.a("ItemRef"));
    }
    catch ( ibq42ez )
    {
      return j2cs.ibq42d.a("");
    }
  }

  public int GetItemCustomPrice(int index )
  {
    try
    {
      // -1 means "no custom price". An empty column and a failed access both return -1, and
      // anything else goes through GetCents.
      if ( perItemArray.GetText(index,j2cs.ibq42d.a("CustomPrice")).c(""))
        return -1;

      return perItemArray.GetCents(index,j2cs.ibq42d.a("CustomPrice"));
    }
    catch ( ibq42ez )
    {
      return -1;
    }
  }

  public j2cs.ibq42d GetItemCustomPricePercent(int index )
  {
    try
    {
      return perItemArray.GetText(index,j2cs.ibq42d.a("CustomPricePercent"));
    }
    catch ( ibq42ez )
    {
      return j2cs.ibq42d.a("");
    }
  }

  public j2cs.ibq42d GetItemAdjustPercentage(int index )
  {
    try
    {
      return perItemArray.GetText(index,j2cs.ibq42d.a("AdjustPercentage"));
    }
    catch ( ibq42ez )
    {
      return j2cs.ibq42d.a("");
    }
  }

  public int GetItemAdjustRelativeTo(int index )
  {
    j2cs.ibq42d relativeTo;
    int option;

    try
    {
      relativeTo = perItemArray.GetText(index,j2cs.ibq42d.a("AdjustRelativeTo"));
      // Maps the stored text back to 0–3 through AdjustRelativeToText. Option 0's text is "", so
      // an empty column returns 0 on the first pass. Unrecognized text leaves the loop and also
      // yields 0.
      for ( option = 0; option < 4; option++ )
	  {
	    if(relativeTo.c(j2cs.ibq42d.a(AdjustRelativeToText(option))) )
		  return option;
      }
    }
    catch ( ibq42ez )
    {
      return 0;
    }

    return 0;
  }

  public void SetEditSequence(j2cs.ibq42d value )
  {
    editSequenceField.SetTextUnmarked(value);
  }

  public void SetItemCount(int count )
  {
    fixedPercentageField.SetTextUnmarked(j2cs.ibq42d.a(""));
    perItemArray.SetRowCount(count);
  }

  public void SetItemName(int index, j2cs.ibq42d value ) {
   	perItemArray.SetFullName(index, j2cs.ibq42d.a("ItemRef"), value);
  }

  public void SetItemId(int index, j2cs.ibq42d value )
  {
    perItemArray.SetListId(index,j2cs.ibq42d.a("ItemRef"),value);
  }

  public void SetItemCustomPrice(int index, int price )
  {
    // -1 only empties CustomPrice and leaves the other columns as they are.
    if ( price == -1 ) {
      perItemArray.SetText(index,j2cs.ibq42d.a("CustomPrice"),j2cs.ibq42d.a(""));
    }
    else {
      // Any other price clears the percent and adjust columns, so the row keeps CustomPrice as its
      // single pricing mode.
      perItemArray.SetText(index,j2cs.ibq42d.a("AdjustPercentage"),j2cs.ibq42d.a(""));
      perItemArray.SetText(index,j2cs.ibq42d.a("AdjustRelativeTo"),j2cs.ibq42d.a(""));
      perItemArray.SetText(index,j2cs.ibq42d.a("CustomPricePercent"),j2cs.ibq42d.a(""));

      // Zero is written as the literal "0.00" instead of going through SetCents.
      if ( price == 0 ) {
		perItemArray.SetText(index, j2cs.ibq42d.a("CustomPrice"), j2cs.ibq42d.a("0.00"));
      }
      else {
		perItemArray.SetCents(index, j2cs.ibq42d.a("CustomPrice"), price);
      }
    }
  }

  public void SetItemCustomPricePercent(int index, j2cs.ibq42d value )
  {
    // Setting a percent clears the adjust columns and CustomPrice. This mirrors
    // SetItemCustomPrice, so only one mode remains.
    perItemArray.SetText(index,j2cs.ibq42d.a("AdjustPercentage"),j2cs.ibq42d.a(""));
    perItemArray.SetText(index,j2cs.ibq42d.a("AdjustRelativeTo"),j2cs.ibq42d.a(""));
    perItemArray.SetText(index,j2cs.ibq42d.a("CustomPricePercent"),value);
    perItemArray.SetText(index,j2cs.ibq42d.a("CustomPrice"),j2cs.ibq42d.a(""));
  }

  public void SetItemAdjustPercentage(int index, j2cs.ibq42d value )
  {
    // The adjust percentage is stored while both price columns are emptied. AdjustRelativeTo is
    // left untouched.
    perItemArray.SetText(index,j2cs.ibq42d.a("AdjustPercentage"),value);
    perItemArray.SetText(index,j2cs.ibq42d.a("CustomPricePercent"),j2cs.ibq42d.a(""));
    perItemArray.SetText(index,j2cs.ibq42d.a("CustomPrice"),j2cs.ibq42d.a(""));
  }

  public void SetItemAdjustRelativeTo(int index, int relativeTo )
  {
    // Only 0–3 are accepted. Anything else throws code 104 before any column changes.
    if(relativeTo<0 || relativeTo>=4 )
      throw new ibq42cx(104,j2cs.ibq42d.a("Illegal value for ItemAdjustrelativeTo"));

    perItemArray.SetText(index,j2cs.ibq42d.a("AdjustRelativeTo"),AdjustRelativeToText(relativeTo));
    perItemArray.SetText(index,j2cs.ibq42d.a("CustomPricePercent"),j2cs.ibq42d.a(""));
    perItemArray.SetText(index,j2cs.ibq42d.a("CustomPrice"),j2cs.ibq42d.a(""));
  }

  internal j2cs.ibq42d AdjustRelativeToText(int relativeTo )
  {
    j2cs.ibq42d text;

	// 1, 2 and 3 map to named texts. 0 and every other value become "".
	switch(relativeTo){
	  case 1: text=j2cs.ibq42d.a("StandardPrice");
	          break;
	  case 2: text=j2cs.ibq42d.a("Cost");
	          break;
	  case 3: text=j2cs.ibq42d.a("CurrentCustomPrice");
	          break;
	  default: text=j2cs.ibq42d.a("");
	          break;
	}

    return text;
  }

  internal override j2cs.ibq42d dj()
  {
    // dz() gives "PriceLevel", so this yields "</ListID></PriceLevelQueryRq>".
    j2cs.ibq42d xml = j2cs.ibq42d.a( j2cs.ibq42d.a( j2cs.ibq42d.a("</ListID></") ,dz()) ,j2cs.ibq42d.a("QueryRq>") );
    return xml;
  }

  internal override j2cs.ibq42d cy()
  {
    // Same pattern as dj, giving "</FullName></PriceLevelQueryRq>".
    j2cs.ibq42d xml = j2cs.ibq42d.a( j2cs.ibq42d.a( j2cs.ibq42d.a("</FullName></") ,dz()) ,j2cs.ibq42d.a("QueryRq>") );
    return xml;
  }

  protected internal override void de(j2cs.ibq42d xml)
  {
    // The XML goes only to the per-item array. The scalar fields are not handled here.
    perItemArray.dq(xml);
  }
}

}
