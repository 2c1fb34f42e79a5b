/*
 * JSON model telling how to react to an error: the reaction kind, whether to stay silent, and an
 * optional account. It is also usable as a TransferErrorReaction.
 */
using Newtonsoft.Json;

namespace Jp.Zendebex.Client.Core.Model
{
    /// <summary>
    /// Account, when set, replaces the stored account.
    /// </summary>
    public class ErrorReaction : Model, TransferErrorReaction
    {
        private ErrorReactionKind _kind;
        /// <summary>
        /// Reads as false when the key is absent from the JSON.
        /// </summary>
        private bool _silent;
        private Account _account;

        [JsonProperty("kind")]
        public ErrorReactionKind Kind
        {
            get { return _kind; }
            set { _kind = value; }
        }

        [JsonProperty("silent")]
        public bool Silent
        {
            get { return _silent; }
            set { _silent = value; }
        }

        [JsonProperty("account")]
        public Account Account
        {
            get { return _account; }
            set { _account = value; }
        }
    }
}
