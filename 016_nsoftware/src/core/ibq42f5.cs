// Absent runtime interface, written from its callers: the Invoice control's event sink.
namespace nsoftware.core {
	internal interface ibq42f5 : ibq42da {
	}
}

namespace nsoftware.core {
	// The Pricelevel control's event sink.
	internal interface ibq42ff : ibq42da {
	}
}

namespace nsoftware.core {
	// The Salesorder control's event sink.
	internal interface ibq42a : ibq42da {
	}
}

namespace nsoftware.core {
	// The Salesreceipt engine's event sink (ibq42cz keeps an owner of this type).
	internal interface ibq42ef : ibq42da {
	}
}

namespace nsoftware.core {
	// The credit memo engine's event sink (CreditMemoQuery keeps an owner of this type).
	internal interface ibq42ce : ibq42da {
	}
}

namespace nsoftware.core {
	// The Bill engine's event sink (ibq42m keeps an owner of this type).
	internal interface ibq42et : ibq42da {
	}
}

namespace nsoftware.core {
	// The Estimate engine's event sink (ibq42ed keeps an owner of this type).
	internal interface ibq42cn : ibq42da {
	}
}

namespace nsoftware.core {
	// The vendor credit engine's event sink (ibq42o keeps an owner of this type).
	internal interface ibq42cw : ibq42da {
	}
}
