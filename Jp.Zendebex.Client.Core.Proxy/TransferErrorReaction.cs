/*
 * Plain pair of reaction kind and silent flag that Core fills.
 */
namespace Jp.Zendebex.Client.Core.Proxy {
    public class TransferErrorReaction {
        public ErrorReactionKind Kind;
        public bool Silent;
    }
}
