/*
 * Identifies the product as a named Kind, with a single value serialized to JSON and XML by its
 * name.
 */
using Newtonsoft.Json;

namespace Jp.Zendebex.Client.Core.Model
{
    [JsonConverter(typeof(KindJsonConverter<ProductKind>))]
    public class ProductKind : Kind<ProductKind>
    {
        private ProductKind(string name)
            : base(name)
        {
        }

        public static readonly ProductKind ZendebexClientForWindows = new ProductKind("tcc.win");
    }
}
