// Written from AuthorizedUser, which names this type (absent from the part): its default value amNormal, the engine's
// mode 0 (ConnectionOptions takes 0 or 1).
namespace nsoftware.ZenviRio {
	/// <summary>How an authorized user signs in; AuthorizedUser casts it to and from the engine's number.</summary>
	public enum AuthModes {
		amNormal = 0
	}
}
