/*
 * Declares a single hook that runs an operation chosen by int.
 */
namespace nsoftware.core {
	internal interface IOperationRunner {

		void RunOperation(int op);
	}
}
