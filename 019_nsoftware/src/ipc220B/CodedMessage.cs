/*
 * Defines a sealed subclass whose constructor passes an integer code and message unchanged to its
 * base.
 */
namespace ipc220B
{
	internal sealed class CodedMessage : jAv
	{
		public CodedMessage(int code, string message) : base(code, message)
		{
		}
	}
}
