/*
 * What to do after a transfer error, and whether to do it silently.
 */
namespace Jp.Zendebex.Client.Core.Model
{
    public interface TransferErrorReaction
    {
        ErrorReactionKind Kind { get; }
        bool Silent { get; }
    }
}
