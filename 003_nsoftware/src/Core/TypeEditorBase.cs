namespace Core {
    /// <summary>
    /// Written from its callers (absent from the first commit): the base of the components' About*TypeEditor classes, which
    /// override nothing and call no member of it, so it declares none.
    /// </summary>
    public class TypeEditorBase {
    }
}
