namespace Core {
    // Written from their callers (absent from the first commit): interfaces the CamelCase components declare they implement
    // (SymmetricCrypto: ISecureBlackboxComponent, ICryptoCore). No caller names a member of them, so they declare none.
    public interface ISecureBlackboxComponent {
    }

    public interface ICryptoCore {
    }

    /// <summary>The progress listener Core.CryptoEngine reports to (its owner, when the owner implements it).</summary>
    public interface IProgressEvents {
        void FireProgress(long Total, long Current, bool[] Cancel);
    }
}
