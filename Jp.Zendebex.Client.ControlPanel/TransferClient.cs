using Jp.Zendebex.Client.ControlPanel.Properties;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Jp.Zendebex.Client.Core;
using System.Runtime.InteropServices;
using Jp.Zendebex.Client.Core.Model;

namespace Jp.Zendebex.Client.ControlPanel
{
    /// <summary>
    /// Exposed to COM for page scripts. The managers are captured once, when it is built. Lists and
    /// dates come in as JSON strings.
    /// </summary>
    [ComVisible(true)]
    public class TransferClient : AbstractClient
    {
        private TransferManager _transfer;
        private OperationManager _operation;

        public TransferClient(Client client) : base(client)
        {
            _transfer = Program.Instance.Core.Transfer;
            _operation = Program.Instance.Core.Operation;
        }

        public TransferManager Transfer
        {
            get { return _transfer; }
        }

        public OperationManager Operation
        {
            get { return _operation; }
        }

        public void RegisterTasks(string json)
        {
            // Example: [{"task_id":null,"direction":"upload","continuity":"multiple","interval":60,
            // "locations":[{"kind":"desktop","label":"Desktop"}]}].
            Operation.RegisterTasks(Deserialize<IList<Task>>(json));
        }

        public string InvokeRegisterTasks(string json)
        {
            return InvokeClientMethod(() => RegisterTasks(json));
        }

        public TransferStatus GetStatus()
        {
            return Transfer.GetStatus();
        }

        public string InvokeGetStatus()
        {
            return InvokeClientMethod(() => GetStatus());
        }

        public IList<TransferLog> GetLogs(string kinds, string updatedAtFrom, string updatedAtTo, bool newerFirst, long offset, long limit)
        {
            // kinds is a list of names, e.g. ["local_error"]; each date is a JSON date or null.
            return Transfer.GetLogs(Deserialize<IList<TransferLogKind>>(kinds), Deserialize<DateTime?>(updatedAtFrom),
                Deserialize<DateTime?>(updatedAtTo), newerFirst, offset, limit);
        }

        public string InvokeGetLogs(string kinds, string updatedAtFrom, string updatedAtTo, bool newerFirst, long offset, long limit)
        {
            return InvokeClientMethod(() => GetLogs(kinds, updatedAtFrom, updatedAtTo, newerFirst, offset, limit));
        }
    }
}
