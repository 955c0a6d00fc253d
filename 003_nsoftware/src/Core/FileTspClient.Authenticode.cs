namespace Core
{
    // Written from its caller: the Authenticode signer sets the request format (1) before a trusted timestamp.
    // The value is held; the built TSP client sends its RFC 3161 request in the one form it has.
    public partial class FileTspClient
    {
        public int RequestFormat { get; set; }
    }
}
