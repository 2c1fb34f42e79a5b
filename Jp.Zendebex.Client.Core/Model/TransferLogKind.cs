/*
 * Six log kinds exist only as these instances, since the constructor is private. JSON carries each
 * by its snake_case name, prefixed repository_ or local_ for the side the entry concerns.
 */
using Newtonsoft.Json;

namespace Jp.Zendebex.Client.Core.Model
{
    [JsonConverter(typeof(KindJsonConverter<TransferLogKind>))]
    public class TransferLogKind : Kind<TransferLogKind>
    {
        private TransferLogKind(string name)
            : base(name)
        {
        }

        public static readonly TransferLogKind RepositoryDebug = new TransferLogKind("repository_debug");
        public static readonly TransferLogKind RepositoryError = new TransferLogKind("repository_error");
        public static readonly TransferLogKind LocalDebug = new TransferLogKind("local_debug");
        public static readonly TransferLogKind LocalError = new TransferLogKind("local_error");
        public static readonly TransferLogKind LocalFileCannotOpen = new TransferLogKind("local_file_cannot_open");
        public static readonly TransferLogKind LocalFileSkipped = new TransferLogKind("local_file_skipped");
    }
}
