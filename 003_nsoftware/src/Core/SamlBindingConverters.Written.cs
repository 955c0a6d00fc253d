// Written from its caller (issue 21; absent from the first commit): the sign FormatBindingNames puts before each binding.
namespace Core {
	public partial class SamlBindingConverters {
		// '+' when the binding's flag is set in flags, '-' otherwise.
		static char FlagChar(short flag, short flags) {
			return (flags & flag) == flag ? '+' : '-';
		}
	}
}
