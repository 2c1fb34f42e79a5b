/*
 * Declares the contract that a transfer backend must meet: schema setup, pausing and resuming
 * work, speed and status queries, task updates, and filtered, paged log reads.
 */
using System;
using System.Collections.Generic;
using Jp.Zendebex.Client.Core.Model;

namespace Jp.Zendebex.Client.Core
{
    /// <summary>
    /// Implementations run the transfer work; OperationManager hands task lists to UpdateTasks
    /// before saving them to config.
    /// </summary>
    public abstract class TransferManager : AbstractManager
    {
        public abstract void PrepareSchema();
        public abstract Boolean IsWorking();
        public abstract void SuspendWork();
        public abstract void ResumeWork();
        public abstract SpeedKind GetSpeed();
        public abstract void UpdateSpeed(SpeedKind kind);
        public abstract TransferStatus GetStatus();
        public abstract void UpdateTasks(IList<Task> tasks);

        /// <summary>
        /// Filtering by kinds and an optional updated-at range, ordering, and paging by offset and
        /// limit are all left to each implementation; the base class adds no checks.
        /// </summary>
        public abstract IList<TransferLog> GetLogs(IList<TransferLogKind> kinds, DateTime? updatedAtFrom,
            DateTime? updatedAtTo, Boolean newerFirst, Int64 offset, Int64 limit);

        protected TransferManager()
        {
        }
    }
}
