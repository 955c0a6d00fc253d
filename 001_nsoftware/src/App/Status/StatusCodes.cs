/*
 * Sets three inherited static values to 0, 1 and 2 before first use.
 */
namespace App.Status {
internal sealed class StatusCodes : StatusBase {

	static StatusCodes() {
		f = 0;
		i = 1;
		O = 2;
	}

}
}
