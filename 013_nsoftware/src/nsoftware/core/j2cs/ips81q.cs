namespace nsoftware.core.j2cs {
	/// <summary>The list the public list wrappers copy into when cloned.</summary>
	internal class ips81q : System.Collections.ArrayList {
	}
}
