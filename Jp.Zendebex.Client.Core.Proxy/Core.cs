/*
 * Gives the rest of the client static access to logging, the two database connection strings, the
 * account and transfer-error handling. These come from the main client assembly by reflection when
 * it loads, and from local defaults when it does not. The single instance is built on first use of
 * any static member; its constructor runs Load, which resolves the reflected getters and methods
 * once, then builds both connection strings. Logging, account and error calls then either go
 * through those cached invokers or, when _assembly is null, take the fallback branch.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Reflection;
using At.Pkgs.Logging;
using At.Pkgs.Logging.Rule;
using At.Pkgs.Logging.Sink;

namespace Jp.Zendebex.Client.Core.Proxy {
    
    public class Core {
        private Assembly _assembly;
        private MethodInvoker<Log> _logForString;
        private MethodInvoker<Log> _logForObject;
        private MethodInvoker<string> _currentDatabasePath;
        private MethodInvoker<object> _account;
        private MethodInvoker<string> _accountCredential;
        private MethodInvoker<string> _accountNode;
        private MethodInvoker<object> _handleTransferError;
        /// <summary>
        /// Translates the main client's kind objects into this assembly's enum; filled in Load.
        /// </summary>
        private IDictionary<object, ErrorReactionKind> _errorReactionKindMap;
        private MethodInvoker<object> _transferErrorReactionKind;
        private MethodInvoker<bool> _transferErrorReactionSilent;
        private LogManager _logging;
        
        /// <summary>
        /// Static field initializers run in declaration order, so these defaults and
        /// EmptyObjectArray must stay above Instance, whose constructor reads them.
        /// </summary>
        internal static readonly string DefaultConStrSetting = "Data " +
            "Source=setting.db;Pooling=True;Max Pool Size=100;";
        internal static readonly string DefaultConStrRecord = "Data Sourc" +
            "e=record.db;Pooling=True;Max Pool Size=100;";
        internal readonly string MasterDatabase = "master.db";
        internal readonly string TransactionDatabase = "transaction.db";
        internal static readonly object[] EmptyObjectArray = new object[] {
                };
        private string _conStrSetting;
        private string _conStrRecord;
        /// <summary>
        /// Every public static member forwards to this instance, so touching any of them first runs
        /// the constructor.
        /// </summary>
        private static Core Instance = new Core();
        
        private Core() {
            // Load must run first: it sets _assembly and _currentDatabasePath, both read by
            // BuildConnectionString below.
            Load();
            if (_assembly == null) {
                // Fallback logging: the one resolver gives every name ("*") Debug level, and
                // entries go through a synchronized, auto-flushing debug appender.
                _logging = new LogManager();
                _logging.Appender = new AutoFlush(new Synchronized(new DiagnosticsDebugAppender()));
                _logging.LogExtendedFrame = true;
                _logging.LogFrameDepth = 5;
                _logging.LogProcessId = true;
                _logging.LogManagedThreadId = true;
                _logging.Update(new LogLevelResolver[] {
                            LogLevelResolvers.LogMatches(LogMatchers.NameMatchesPattern("*"), LogLevel.Debug)});
            }
            _conStrSetting = BuildConnectionString(DefaultConStrSetting, MasterDatabase);
            _conStrRecord = BuildConnectionString(DefaultConStrRecord, TransactionDatabase);
        }
        
        /// <summary>
        /// Any exception from Assembly.Load leaves _assembly null and skips the rest, so the
        /// invokers stay null and callers take their fallback branches.
        /// </summary>
        private void Load() {
            try {
                _assembly = Assembly.Load("Jp.Zendebex.Client.Core");
            } catch (Exception) {
                _assembly = null;
                return;
            }
            // Creates its own InstanceManager by invoking the first non-public instance
            // constructor with no arguments.
            var instance = _assembly.GetType("Jp.Zendebex.Client.Core.InstanceManager").
                        GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance)[0].Invoke(EmptyObjectArray);
            // The parameter type picks the exact LogFor overload; looking it up by name alone
            // would be ambiguous between the two.
            _logForString = MethodInvoker<Log>.CreateMethod(instance, "LogFor", typeof(string));
            _logForObject = MethodInvoker<Log>.CreateMethod(instance, "LogFor", typeof(object));
            _currentDatabasePath = MethodInvoker<string>.CreateGetter(instance, "CurrentDatabasePath");
            {
                // Config is read once here, so the Account getter stays bound to this config
                // object, while the account itself is re-read on each call.
                var config = MethodInvoker<object>.CreateGetter(instance, "Config").Invoke();
                _account = MethodInvoker<object>.CreateGetter(config, "Account");
                var type = _assembly.GetType("Jp.Zendebex.Client.Core.Model.Account");
                // Built with no target so Apply can read these properties from whatever account
                // object the getter returns.
                _accountCredential = MethodInvoker<string>.CreateGetter(type, "Credential");
                _accountNode = MethodInvoker<string>.CreateGetter(type, "Node");
            }
            {
                var operation = MethodInvoker<object>.CreateGetter(instance, "Operation").Invoke();
                _handleTransferError = MethodInvoker<object>.CreateMethod(
                        operation, "HandleTransferError");
                // Keys are the main client's ErrorReactionKind instances, one per kind, so lookups
                // match by reference; the four entries must cover every kind it can return.
                _errorReactionKindMap = new Dictionary<object, ErrorReactionKind>();
                var type = _assembly.GetType("Jp.Zendebex.Client.Core." +
                        "Model.ErrorReactionKind");
                // Each lookup reads the public static field of that name, giving the main client's
                // object for that kind.
                _errorReactionKindMap.Add(FieldGetter<object>.Get(type, "Retry"), ErrorReactionKind.Retry);
                _errorReactionKindMap.Add(FieldGetter<object>.Get(type, "Skip"), ErrorReactionKind.Skip);
                _errorReactionKindMap.Add(FieldGetter<object>.Get(type, "Break"), ErrorReactionKind.Break);
                _errorReactionKindMap.Add(FieldGetter<object>.Get(type, "Suspend"), ErrorReactionKind.Suspend);
                type = _assembly.GetType("Jp.Zendebex.Client.Core.Model.TransferErrorReaction");
                _transferErrorReactionKind = MethodInvoker<object>.CreateGetter(
                        type, "Kind");
                _transferErrorReactionSilent = MethodInvoker<bool>.CreateGetter(type, "Silent");
            }
        }
        
        /// <summary>
        /// When loaded, places the file under the main client's current database path, e.g. a base
        /// directory D and master.db give a data source of D joined with master.db, with pooling
        /// on; otherwise the default is returned unchanged.
        /// </summary>
        private string BuildConnectionString(string @default, string filename) {
            if (_assembly == null) {
                return @default;
            }
            var basePath = _currentDatabasePath.Invoke();
            // The builder handles quoting of the path; Max Pool Size from the defaults is not
            // carried over.
            var builder = new DbConnectionStringBuilder();
            builder["data source"] = Path.Combine(basePath, filename);
            builder["pooling"] = true;
            return builder.ConnectionString;
        }
        
        /// <summary>
        /// Both overloads go to the main client's LogFor when it is loaded, otherwise to the local
        /// LogManager.
        /// </summary>
        private Log LogForInternal(string name) {
            if (_assembly == null) {
                return _logging.LogFor(name);
            }
            return _logForString.Invoke(name);
        }
        
        private Log LogForInternal(object sender) {
            if (_assembly == null) {
                return _logging.LogFor(sender);
            }
            return _logForObject.Invoke(sender);
        }
        
        public static Log LogFor(string name) {
            return Instance.LogForInternal(name);
        }
        
        public static Log LogFor(object sender) {
            return Instance.LogForInternal(sender);
        }
        
        private string ConStrSettingInternal {
            get { return _conStrSetting; }
        }
        
        public static string ConStrSetting {
            get { return Instance.ConStrSettingInternal; }
        }
        
        private string ConStrRecordInternal {
            get { return _conStrRecord; }
        }
        
        public static string ConStrRecord {
            get { return Instance.ConStrRecordInternal; }
        }
        
        /// <summary>
        /// Builds a new Account on each read: fixed values without the main client, null when its
        /// current account is null, else a copy of Credential and Node.
        /// </summary>
        private Account AccountInternal {
            get {
                var acc = new Account();
                if (_assembly == null) {
                    acc.Credential = "Basic CHANGEME==";
                    acc.Node = "http://change.me/";
                    return acc;
                }
                var rawAccount = _account.Invoke();
                if (rawAccount == null) {
                    return null;
                }
                acc.Credential = _accountCredential.Apply(rawAccount);
                acc.Node = _accountNode.Apply(rawAccount);
                return acc;
            }
        }
        
        public static Account Account {
            get { return Instance.AccountInternal; }
        }
        
        /// <summary>
        /// When loaded, asks the main client's HandleTransferError, looks its Kind object up by
        /// reference in _errorReactionKindMap and copies Silent; otherwise the reaction is Skip and
        /// not silent.
        /// </summary>
        private TransferErrorReaction HandleTransferErrorInternal(int errorCode) {
            var reaction = new TransferErrorReaction();
            if (_assembly == null) {
                reaction.Kind = ErrorReactionKind.Skip;
                reaction.Silent = false;
                return reaction;
            }
            var rawReaction = _handleTransferError.Invoke(errorCode);
            reaction.Kind = _errorReactionKindMap[_transferErrorReactionKind.Apply(rawReaction)];
            reaction.Silent = _transferErrorReactionSilent.Apply(rawReaction);
            return reaction;
        }
        
        public static TransferErrorReaction HandleTransferErrorStatus(int status) {
            // Adds 4000 to the status before handing it on, e.g. status 404 is passed as error
            // code 4404.
            return Instance.HandleTransferErrorInternal(status + 4000);
        }
    }
}
