namespace Protocol {
internal sealed class StatusCodes : CodeBase {
    /// <summary>
    /// Runs once per application domain, assigning the consecutive values zero, one and two.
    /// </summary>
    static StatusCodes() {
        V=0;
        H=1;
        r=2;
    }
}
}
