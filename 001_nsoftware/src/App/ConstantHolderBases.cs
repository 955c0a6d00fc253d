// Absent bases of the constant-holder classes (App.Constants.ConstantTable/StateValues, App.Defaults.StateDefaults,
// App.StateDefaults.DefaultStates, App.States.StateConstants/StateDefaults, App.Status/Status/Platform.Core.StatusCodes,
// StatusCodes.StatusCodeTable, Common.Results.ResultCodes), written from those callers: each holds only the shared
// codes its subclasses' static constructors set, with no logic of its own.
namespace App {
	internal abstract class ConstantsBase {
		internal static int L, K, H;
	}

	internal abstract class StateBase {
		internal static int B, Y, I, q, G, H, c, v, Q, T, C, s;
	}

	internal abstract class BaseRecord {
		internal static int T, k, l;
	}
}

namespace App.Status {
	internal abstract class StatusBase {
		internal static int f, i, O;
	}
}

namespace Status {
	internal abstract class StatusBase {
		internal static int W, S, N;
	}
}

namespace Platform.Core {
	internal abstract class StatusBase {
		internal static int g, u, n;
	}
}

namespace StatusCodes {
	internal abstract class StatusCodeBase {
	}
}

namespace Common.Results {
	internal abstract class ResultBase {
		internal static int T, F, L;
	}
}
