/*
 * Integer codes for the kinds of KMIP request, from 0 to 4.
 */
namespace App.Items
{
	public class KmipRequestKinds
	{
		public const int Default = 0;
		public const int Alternate = 1;
		public const int Secondary = 2;
		public const int Tertiary = 3;
		public const int Extended = 4;
	}
}
