/*
 * Layout option constants, Default 0 through Custom 3.
 */
namespace App.Items
{
	public class PdfLayoutOptions
	{
		public const int Default = 0;
		public const int Compact = 1;
		public const int Expanded = 2;
		public const int Custom = 3;
	}
}
