/*
 * Plain holder that Core fills with an account's credential and node strings.
 */
namespace Jp.Zendebex.Client.Core.Proxy {
    public class Account {
        public string Credential;
        public string Node;
    }
}
