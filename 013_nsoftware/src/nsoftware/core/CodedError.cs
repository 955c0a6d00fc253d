namespace nsoftware.core {
internal class CodedError : ips81de {
    /// <summary>
    /// Passes the numeric code and message unchanged to the base constructor.
    /// </summary>
    public CodedError (int code, string message) : base (code, message) {
    }
}
}
