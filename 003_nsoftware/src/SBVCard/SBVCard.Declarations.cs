// Minimal declaration: the calendar class the WebDAV server's CalDAV event delegates name; absent from every
// file. Nothing built makes one.
namespace SBVCard
{
	public class TElVCalendar : SBBaseClasses.TSBDisposableBase
	{
	}
}
