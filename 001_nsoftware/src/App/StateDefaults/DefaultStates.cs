 namespace App.StateDefaults {
/// <summary>
/// An internal class used to hold constant definitions compatible with .NET.
/// </summary>
internal sealed class DefaultStates : StateBase {
/// <exclude/>
static DefaultStates() {
// Static constructor sets these once, before the class is first used.
q = 0;
G = 1;
H = 2;
}
}
}
