/*
 * Reads and writes the client's settings as whole-file JSON round trips, each under a lock that
 * holds off other threads and processes. Getters load the whole file every time. Setters go
 * through Update, so the load, change and save happen as one locked step. ConfigLock shares one
 * static monitor, depth counter and file stream, so locks nested on one thread reuse a single file
 * lock. CreateRepository builds a Repository from a loaded config plus machine, user and OS
 * details.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using Jp.Zendebex.Client.Core.Model;
using Newtonsoft.Json;

namespace Jp.Zendebex.Client.Core
{
    /// <summary>
    /// The settings live in config.json under the base path and are read fresh on every access,
    /// so every process sharing the base path sees the others' changes.
    /// </summary>
    public class ConfigManager : AbstractManager
    {
        private string ConfigPath
        {
            get { return Path.Combine(Core.BasePath, "config.json"); }
        }

        public string Backend
        {
            get { return LoadClientConfig().Backend; }
        }

        public string Mode
        {
            get { return LoadClientConfig().Mode; }
        }

        /// <summary>
        /// Made on first use and kept from then on.
        /// </summary>
        public string OwnerId
        {
            get
            {
                using (AcquireLock())
                {
                    var config = LoadClientConfig();
                    // The check and the save share one lock, so two processes that start with no
                    // id end up with the same one.
                    if (config.OwnerId == null)
                    {
                        config.OwnerId = Guid.NewGuid().ToString("D");
                        SaveClientConfig(config);
                    }
                    return config.OwnerId;
                }
            }
        }

        public Account Account
        {
            get { return LoadClientConfig().Account; }
            set { Update(config => config.Account = value); }
        }

        public string RepositoryId
        {
            get { return LoadClientConfig().RepositoryId; }
            set { Update(config => config.RepositoryId = value); }
        }

        public string RepositoryName
        {
            get { return LoadClientConfig().RepositoryName; }
            set { Update(config => config.RepositoryName = value); }
        }

        public bool RepositoryDegraded
        {
            get { return LoadClientConfig().RepositoryDegraded; }
            set { Update(config => config.RepositoryDegraded = value); }
        }

        /// <summary>
        /// Without the outer lock, another process could save between this load and this save, and
        /// its change would be lost.
        /// </summary>
        private void Update(Action<ClientConfig> change)
        {
            using (AcquireLock())
            {
                var config = LoadClientConfig();
                change(config);
                SaveClientConfig(config);
            }
        }

        public ClientConfig LoadClientConfig()
        {
            using (AcquireLock())
            {
                // A missing file, or a file holding JSON null, gives the defaults from the
                // ClientConfig constructor.
                if (!File.Exists(ConfigPath)) return new ClientConfig();
                return JsonConvert.DeserializeObject<ClientConfig>(File.ReadAllText(ConfigPath, Encoding.UTF8)) ?? new ClientConfig();
            }
        }

        public void SaveClientConfig(ClientConfig config)
        {
            using (AcquireLock())
            {
                File.WriteAllText(ConfigPath, JsonConvert.SerializeObject(config, Formatting.Indented), Encoding.UTF8);
            }
        }

        /// <summary>
        /// Holds until disposed, against other threads and other processes; nested calls on one
        /// thread are allowed.
        /// </summary>
        public IDisposable AcquireLock()
        {
            return new ConfigLock(Path.Combine(Core.BasePath, "config.lock"));
        }

        public Repository CreateRepository(ClientConfig config)
        {
            var repository = new Repository();
            repository.RepositoryId = config.RepositoryId;
            repository.Name = config.RepositoryName;
            repository.Owner = new Owner();
            repository.Owner.OwnerId = config.OwnerId;
            repository.Owner.Product = Core.Product;
            repository.Owner.VersionCode = Core.VersionCode;
            repository.Owner.Machine.Name = System.Environment.MachineName;
            repository.Owner.User.Name = System.Environment.UserName;
            repository.Owner.Environments.Add(new OwnerEnvironment() { Name = "os", Value = System.Environment.OSVersion.ToString() });
            return repository;
        }

        private class ConfigLock : IDisposable
        {
            // A file lock belongs to the whole process, so the threads of one process take turns on
            // the monitor and only the outermost holder locks the file.
            private static readonly object _sync = new object();
            private static int _depth;
            private static FileStream _file;
            private bool _disposed;

            public ConfigLock(string path)
            {
                Monitor.Enter(_sync);
                // Monitor.Enter is reentrant, so nested calls on one thread get here and only
                // raise the depth. Only the outermost call (depth 0 to 1) opens and locks the
                // file.
                if (_depth++ > 0) return;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // FileShare.ReadWrite lets another process open the file too, so processes meet at
                // the byte lock below instead of failing on open.
                _file = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                while (true)
                {
                    try
                    {
                        // Lock throws IOException while another process holds the first byte, so
                        // this polls every 10 ms with no timeout.
                        _file.Lock(0, 1);
                        return;
                    }
                    catch (IOException)
                    {
                        Thread.Sleep(10);
                    }
                }
            }

            public void Dispose()
            {
                // A second Dispose of the same lock does nothing, so it cannot lower the depth or
                // exit the monitor twice.
                if (_disposed) return;
                _disposed = true;
                // For example, Update takes depth 1 and LoadClientConfig takes depth 2. The inner
                // Dispose brings the depth back to 1, and the file stays locked until Update's
                // Dispose.
                if (--_depth == 0)
                {
                    _file.Unlock(0, 1);
                    _file.Close();
                    _file = null;
                }
                Monitor.Exit(_sync);
            }
        }
    }
}
