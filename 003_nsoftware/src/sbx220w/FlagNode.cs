/*
 * Exposes the inherited p value as a boolean flag through GetFlag.
 */
namespace sbx220w
{
internal sealed class FlagNode : Ga {
[System.Runtime.CompilerServices.SpecialName]
public bool  GetFlag() 
{
{ return p; }
}
}
} // sbx220w
