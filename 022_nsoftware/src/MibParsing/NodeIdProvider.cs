namespace MibParsing
{
    /// <summary>The node id the components answer for Config("NodeID"): this machine's name.</summary>
    internal static class NodeIdProvider
    {
        internal static string N() { return System.Environment.MachineName; }
        internal static string GetNodeId() { return N(); }
    }
}
