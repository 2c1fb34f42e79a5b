namespace Jp.Zendebex.Client.Core.Proxy {
    /// <summary>
    /// Mirrors the main client's kinds member by member; Core maps between them by name, not by
    /// number.
    /// </summary>
    public enum ErrorReactionKind {
        Retry,
        Skip,
        Break,
        Suspend,
    }
}
