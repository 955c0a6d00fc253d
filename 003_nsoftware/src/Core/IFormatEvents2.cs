/*
 * Declares error and notification callbacks plus callbacks for formatting text and elements. Text
 * and the two whitespace arrays are writable by the implementer, while Level and Path locate the
 * item.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace Core {
	 public interface IFormatEvents2 {
		void FireError(int ErrorCode, string Description);
		void FireFormatText(string[] Text, int TextType, int Level, string Path);
		void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements);
		void FireNotification(string EventID, string EventParam);
	}
}
