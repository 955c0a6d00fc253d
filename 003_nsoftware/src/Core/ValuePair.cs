/*
 * Holds a number paired with a text label; both fields are public.
 */
using SBUtils;
using SBBaseClasses;
using SBSimpleSSL;
using SBConstants;

namespace Core
{
  public class ValuePair
  {
    public int Number;
    public string Label;

    public ValuePair() { }
  }
}
