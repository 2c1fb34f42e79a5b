/*
 * Holds a server URL, ID and password together with a machine ID and a list of TTask entries. The
 * constructor creates the empty list, and code outside the class cannot replace it.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;


namespace LanteLix.TServiceDB
{
    [DebuggerDisplay("{サーバのURL}\t{サーバID}\t{サーバPASS}\t{MachineID}")]
    public class TSettings 
    {
        public string サーバのURL { get; set; }
        public string サーバID { get; set; }
        public string サーバPASS { get; set; }
		public string MachineID { get; set; }

        public List<TTask> Tasks { get; private set; }

        public TSettings()
        {
            this.Tasks = new List<TTask>();
        }
    }
}
