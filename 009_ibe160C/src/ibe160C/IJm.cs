/*
 * Creates IJh cursors from a parent cursor, a node and a starting position.
 */
namespace ibe160C {

internal sealed class IJm : uK
{
public IJh H(IJh parent, IlP node, int position) {
    return new IJh(parent, node, position);
}
}
}
