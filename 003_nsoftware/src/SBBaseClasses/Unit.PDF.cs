// SBBaseClasses' unit class (absent from the unit's files): the name the PDF document reaches
// DefaultExceptionHandler through.
namespace SBBaseClasses
{
	public class Unit : __Global
	{
	}
}
