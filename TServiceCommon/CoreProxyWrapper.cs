/*
 * Exposes values held by the static Core proxy: two connection strings, the current account's
 * node, and the user name and password decoded from that account's HTTP Basic credential. It also
 * forwards an HTTP status code to Core's transfer-error handling. Every getter reads Core.Account
 * again on each call, so results follow whichever account Core holds at that moment, and yield
 * null when there is none.
 */
namespace TServiceCommon
{
    using System;
    using System.Text;
    using Jp.Zendebex.Client.Core.Proxy;
    using System.Security.Principal;
    
    public class CoreProxyWrapper
    {


        public static string ConStrSetting
        {
            get { return Core.ConStrSetting; }
        }

        public static string ConStrRecord
        {
            get { return Core.ConStrRecord; }
        }

        public static string サーバのURL
        {
            get 
            {
                var account = Core.Account;
                if (account == null)
                    return null;
                return account.Node;
            }
        }

        public static string サーバID
        {
            get
            {
                var account = Core.Account;
                if (account == null)
                    return null;
                if (account.Credential == null)
                    return null;
                string auth = account.Credential;
                // A credential must be longer than the six-character "Basic " prefix, which is
                // matched case-insensitively through ToUpper.
                if (auth.Length <= 6)
                    return null;
                if (auth.Substring(0, 6).ToUpper() != "BASIC ")
                    return null;

                // Decodes the Base64 text after the prefix as UTF-8, so an invalid Base64 payload
                // raises a FormatException.
                var cred = Encoding.UTF8.GetString(
                    Convert.FromBase64String(auth.Substring(6)));
                // Takes the text before the first colon, so a decoded "user:pa:ss" yields "user".
                return cred.Split(':')[0];
            }
        }
        public static string サーバPASS
        {
            get
            {
                var account = Core.Account;
                if (account == null)
                    return null;
                if (account.Credential == null)
                    return null;
                string auth = account.Credential;
                if (auth.Length <= 6)
                    return null;
                if (auth.Substring(0, 6).ToUpper() != "BASIC ")
                    return null;

                var cred = Encoding.UTF8.GetString(
                    Convert.FromBase64String(auth.Substring(6)));
                // The split stops after two parts, so a password containing colons stays whole,
                // and a decoded "user:pa:ss" yields "pa:ss".
                return cred.Split(new[] { ':' }, 2)[1];
            }
        }

        public static TransferErrorReaction HandleTransferError(int statuscode)
        {
            return Core.HandleTransferErrorStatus(statuscode);
        }

    }
}
