/*
 * Runs the user-level operations that span several managers: registering an account, validating
 * and completing transfer tasks, storing them, and reporting errors. Each manager is reached
 * through Core, so this class holds no state of its own. RegisterTasks drives the main path. It
 * builds every task first, then hands them to the transfer manager, then persists them under the
 * config lock, and finally pushes the repository description to the backend.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Jp.Zendebex.Client.Core.Model;

namespace Jp.Zendebex.Client.Core
{
    public class OperationManager : AbstractManager
    {
        public EnvironmentManager Environment
        {
            get { return Core.Environment; }
        }

        public ConfigManager Config
        {
            get { return Core.Config; }
        }

        public BackendManager Backend
        {
            get { return Core.Backend; }
        }

        public TransferManager Transfer
        {
            get { return Core.Transfer; }
        }

        /// <summary>
        /// Fetches the account for the credential and creates a repository only when none is
        /// recorded yet, so repeated registration reuses the existing id. If either backend call
        /// throws, Config.Account keeps its old value.
        /// </summary>
        public void RegisterAccount(string credential)
        {
            var account = Backend.AccountGet(credential);
            if (Config.RepositoryId == null) Config.RepositoryId = Backend.RepositoryCreate(account);
            Core.Config.Account = account;
        }

        /// <summary>
        /// The degraded flag is raised before the backend call and cleared only after it succeeds.
        /// A swallowed Error therefore leaves it true, marking the repository description as out of
        /// date. Other exception types propagate, and the flag also stays true.
        /// </summary>
        public void UpdateRepository()
        {
            try
            {
                Config.RepositoryDegraded = true;
                Backend.RepositoryUpdate(Config.CreateRepository(Config.LoadClientConfig()));
                Config.RepositoryDegraded = false;
            }
            catch (Error)
            {
            }
        }

        /// <summary>
        /// Validates a task and fills in derived fields in place. A Download must be OneShot with
        /// an explicit repository id and only fully specified Custom locations, and its interval is
        /// cleared. An Upload must be Multiple with an interval and always targets the configured
        /// repository. Failures are ArgumentException or its subclass ArgumentNullException.
        /// </summary>
        public void BuildTask(Task task)
        {
            if (task.Direction == null) throw new ArgumentNullException();
            if (task.Continuity == null) throw new ArgumentNullException();
            if (task.Direction == DirectionKind.Download)
            {
                if (task.Continuity != ContinuityKind.OneShot) throw new ArgumentException();
                task.Interval = null;
                if (task.RepositoryId == null) throw new ArgumentNullException();
                foreach (var location in task.Locations)
                {
                    if (location.Kind == null) throw new ArgumentNullException();
                    if (location.Kind != LocationKind.Custom) throw new ArgumentException();
                    if (location.Label == null) throw new ArgumentNullException();
                    if (location.RepositoryPath == null) throw new ArgumentNullException();
                    if (location.LocalPath == null) throw new ArgumentNullException();
                }
            }
            else if (task.Direction == DirectionKind.Upload)
            {
                if (task.Continuity != ContinuityKind.Multiple) throw new ArgumentException();
                if (task.Interval == null) throw new ArgumentNullException();
                task.RepositoryId = Config.RepositoryId;
                if (task.RepositoryId == null) throw new ArgumentNullException();
                foreach (var location in task.Locations)
                {
                    if (location.Kind == null) throw new ArgumentNullException();
                    if (location.Label == null) throw new ArgumentNullException();
                    if (location.Kind == LocationKind.Custom)
                    {
                        if (location.LocalPath == null) throw new ArgumentNullException();
                        // Maps the absolute local path to a repository path, with the drive letter
                        // lowercased and separators turned into slashes. For example,
                        // C:\Users\a\Docs has its colon at index 1 and becomes
                        // root/c/Users/a/Docs.
                        var repositoryPath = new StringBuilder("root/");
                        var fullPath = Path.GetFullPath(location.LocalPath);
                        var separatorIndex = fullPath.IndexOf(Path.VolumeSeparatorChar);
                        // A full path without a volume separator, such as a UNC path, throws
                        // InvalidProgramException. This is not an ArgumentException, so
                        // RegisterTasks does not convert it to INVALID_PARAMETER.
                        if (separatorIndex < 0) throw new InvalidProgramException();
                        repositoryPath.Append(fullPath.Substring(0, separatorIndex).ToLower());
                        repositoryPath.Append(fullPath.Substring(separatorIndex + 1));
                        repositoryPath.Replace(Path.DirectorySeparatorChar, '/');
                        location.RepositoryPath = repositoryPath.ToString();
                    }
                    else
                    {
                        // For a predefined location kind, the repository path comes from the kind
                        // and the local paths are resolved from known folders. The common path is
                        // set only when the kind defines a common folder.
                        location.RepositoryPath = location.Kind.RepositoryPath;
                        location.LocalPath = Environment.GetKnownFolderPath(location.Kind.Folder);
                        if (location.Kind.CommonFolder != null)
                            location.LocalCommonPath = Environment.GetKnownFolderPath(location.Kind.CommonFolder);
                    }
                }
            }
            else
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// Every task is built before anything is stored. Any ArgumentException, including
        /// ArgumentNullException, becomes Error 400 INVALID_PARAMETER before the transfer manager
        /// or config sees the list, although tasks built earlier keep their filled-in fields. The
        /// config lock is held across load, change and save. The repository update runs after the
        /// lock is released.
        /// </summary>
        public void RegisterTasks(IList<Task> tasks)
        {
            try
            {
                foreach (var task in tasks) BuildTask(task);
            }
            catch (ArgumentException)
            {
                throw new Error(400, "INVALID_PARAMETER");
            }

            Transfer.UpdateTasks(tasks);
            using (Config.AcquireLock())
            {
                var config = Config.LoadClientConfig();
                config.Tasks = tasks;
                Config.SaveClientConfig(config);
            }
            UpdateRepository();
        }

        /// <summary>
        /// Reports the error code to the backend and adopts the account the reaction carries, if
        /// any, before returning the reaction to the caller.
        /// </summary>
        public TransferErrorReaction HandleTransferError(int errorCode)
        {
            var reaction = Backend.ErrorReport(errorCode);
            if (reaction.Account != null) Config.Account = reaction.Account;
            return reaction;
        }
    }
}
