namespace NodeInfo {
    /// <summary>
    /// Written from its callers (absent from the first commit): the "NodeID" configuration query of the CamelCase components,
    /// the machine identity a node-locked licence is bound to. No licence store is available here, so no node identity is
    /// known: the query answers an empty string.
    /// </summary>
    public static class NodeIdentityProvider {
        public static string GetNodeId() {
            return "";
        }

        public static string GetNodeID() {
            return GetNodeId();
        }

        /// <summary>The hidden-name form Authenticator calls: no node identity is known.</summary>
        public static string _Y2B() {
            return GetNodeId();
        }
    }

    /// <summary>The same query under the name PublicKeyCrypto uses.</summary>
    public static class NodeIdentity {
        /// <summary>The hidden-name form UserManager calls: no node identity is known.</summary>
        public static string _Y2B() {
            return NodeIdentityProvider.GetNodeId();
        }

        public static string GetNodeId() {
            return NodeIdentityProvider.GetNodeId();
        }
    }
}
