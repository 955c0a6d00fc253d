/*
 * A static constructor sets three static members, which this class does not declare, to 0, 1 and
 * 2.
 */
using nsoftware.GardeLia;
namespace App.StatusCodes {
   internal sealed class StatusCodes2 : CodeBase {
      static StatusCodes2() {
			C = 0;
			A = 1;
			I = 2;
      }
   }
}
