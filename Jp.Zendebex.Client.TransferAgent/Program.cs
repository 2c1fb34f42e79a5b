using System;
using LanteLix.TServiceBL;

namespace Jp.Zendebex.Client.TransferAgent
{
    /// <summary>
    /// The transfer agent's start: runs the agent's main loop until asked to stop.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Ctrl+C (SIGINT) asks the loop to stop; it returns at its next check.
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                MainLoop.EXE終了();
            };
            MainLoop.Execute();
        }
    }
}
