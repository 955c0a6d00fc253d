/*
 * Defines a five-column row array for per-item pricing: item reference, custom price, custom price
 * percent, adjust percentage and adjust relative-to. Its tag builders wrap ac() in angle brackets,
 * and c6 and c7 reuse the open and close tags from c4 and c5. Before the base class builds a row's
 * XML, c8 checks that the row sets at least one of the two price columns.
 */
using nsoftware.core.j2cs;

namespace nsoftware.core {
internal class ibq42aq : ibq42bo
{

  internal ibq42aq(object owner, j2cs.ibq42d name, j2cs.ibq42d xmlName, int addMode, int modMode, int queryMode) : base(owner,name,xmlName,addMode,modMode,queryMode)
  {
	AddColumn(ibq42br.y,j2cs.ibq42d.a("Item"),j2cs.ibq42d.a("ItemRef"),0,0,2,0);
	AddColumn(ibq42br.z,j2cs.ibq42d.a("CustomPrice"),j2cs.ibq42d.a("CustomPrice"),1,1,2,0);
	AddColumn(ibq42br.aa,j2cs.ibq42d.a("CustomPricePercent"),j2cs.ibq42d.a("CustomPricePercent"),1,1,2,0);
	AddColumn(ibq42br.aa,j2cs.ibq42d.a("AdjustPercentage"),j2cs.ibq42d.a("AdjustPercentage"),2,1,1,0);
	AddColumn(ibq42br.aa,j2cs.ibq42d.a("AdjustRelativeTo"),j2cs.ibq42d.a("AdjustRelativeTo"),2,1,1,0);
  }

override internal j2cs.ibq42d c3()
  {
    // The response tag is ac() followed by "Ret".
    j2cs.ibq42d tag = j2cs.ibq42d.a( ac(),j2cs.ibq42d.a("Ret") );
    return tag;
  }

protected internal override j2cs.ibq42d c4()
  {
    j2cs.ibq42d tag = j2cs.ibq42d.a( j2cs.ibq42d.a( j2cs.ibq42d.a("<") ,ac()) ,j2cs.ibq42d.a(">") );
    return tag;
  }

protected internal override j2cs.ibq42d c5()
  {
    j2cs.ibq42d tag = j2cs.ibq42d.a( j2cs.ibq42d.a( j2cs.ibq42d.a("</") ,ac()) ,j2cs.ibq42d.a(">") );
    return tag;
  }

protected internal override j2cs.ibq42d c6()
  {
    j2cs.ibq42d tag = c4();
    return tag;
  }

protected internal override j2cs.ibq42d c7()
  {
    j2cs.ibq42d tag = c5();
    return tag;
  }

override internal j2cs.ibq42d c8(int index,int mode)
  {
  // A row passes when either CustomPrice or CustomPricePercent is non-empty. The adjust columns
  // alone do not satisfy this check.
  if ( GetText(index,j2cs.ibq42d.a("CustomPrice")).c("") && GetText(index,j2cs.ibq42d.a("CustomPricePercent")).c("") )
    throw new ibq42cx(201,  j2cs.ibq42d.a("You must set either ItemCustomPrice or ItemCustomPricePercent for the item at index " + index + "."));

    j2cs.ibq42d xml = base.c8(index,mode);
    return xml;
  }
}

}
