/*
 * Wraps calls on a WebDavControl in retry loops so that server errors become one of three outcomes
 * for the caller: Success, Skip or Break. Each public method tries its call up to RetryMax times.
 * After a failure it asks ErrorHandler what to do; a retry answer sleeps RetryInterVal
 * milliseconds and loops again, and any other answer is returned at once. ErrorHandler turns
 * recognised exceptions into an HTTP-style status code, gets the reaction from CoreProxyWrapper,
 * and logs the error against a record unless the reaction is silent. When no record is at hand, it
 * logs against a dummy record built from the paths. A method that runs out of attempts returns
 * Skip with its out value null.
 */
using System;
using System.IO;
using System.Collections.Generic;
using TClient.TServiceDB;
using LanteLix.TServiceDB;
using TServiceCommon;
using System.Threading;
using Jp.Zendebex.Client.Core.Proxy;

namespace LanteLix.TServiceBL {

    /// <summary>
    /// Davfsのラッパークラス
    /// </summary>
    internal class DavfsWrapper {

        /// <summary>
        /// Both settings are read once, before the class is first used, and are assigned nowhere
        /// else, so a changed stored value takes effect only in a new process.
        /// </summary>
        static DavfsWrapper() {
            RetryMax = TKeyValueStore.GetValueLong(TKeyValueStore.KeyNameEnum.RetryMax);
            RetryInterVal = TKeyValueStore.GetValueLong(TKeyValueStore.KeyNameEnum.RetryInterVal);
        }

        #region リトライ
        /// <summary>
        /// Lets the single-name lookup share one retry loop, RinfoGetDirectoryActionErrorProcess.
        /// </summary>
        private delegate WebDavResource RinfoGetDirectoryAction(WebDavControl davfs, string dirname);

        /// <summary>
        /// Wait in milliseconds between attempts, cast to int for Thread.Sleep.
        /// </summary>
        private static long RetryInterVal { get; set; }
        /// <summary>
        /// Attempts per call; at zero or less no loop body runs, so every wrapper returns Skip
        /// without contacting the server.
        /// </summary>
        private static long RetryMax { get; set; }
        #endregion リトライ

        /// <summary>
        /// Passes Record so ErrorHandler logs against it. With RetryMax 3 and every failure
        /// answered as retry, there are three attempts and three sleeps, and then Skip with result
        /// null.
        /// </summary>
        public static ResultEnum CreateAndGetDirectory(TRecord Record, WebDavControl davfs, WebDavResource parentinfo, string ParentUrl, string name, out WebDavResource result) {
            result = null;
            for (int t = 0; t < RetryMax; t++) {
                try {
                    result = CreateAndGetDirectory2(Record, davfs, parentinfo, ParentUrl, name);
                    return ResultEnum.Success;
                } catch (Exception e) {
                    // Success from ErrorHandler means retry here, not that the call worked.
                    ResultEnum ret = ErrorHandler(e, Record);
                    if (ret == ResultEnum.Success) {
                        Thread.Sleep((int)RetryInterVal);
                        continue;
                    }
                    else {
                        return ret;
                    }
                }
            }
            result = null;
            return ResultEnum.Skip;
        }
        /// <summary>
        /// リトライ用ラッパーの下請け
        /// </summary>
        /// <param name="Record"></param>
        /// <param name="davfs"></param>
        /// <param name="parentinfo"></param>
        /// <param name="ParentUrl"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private static WebDavResource CreateAndGetDirectory2(TRecord Record, WebDavControl davfs, WebDavResource parentinfo, string ParentUrl, string name) {
            // An existing directory is reused. Only a not-found answer leads to CreateCollection
            // under parentinfo. If the second lookup also fails, its exception goes to the retry
            // loop in CreateAndGetDirectory.
            try {
                return davfs.RINFO_GetDirectory(ParentUrl, name);
            } catch (TRemoteResourceNotFoundException) {
                davfs.CreateCollection(parentinfo, name);
                return davfs.RINFO_GetDirectory(ParentUrl, name);
            }
        }
        /// <summary>
        /// Same retry scheme as CreateAndGetDirectory; on Success, result holds what
        /// DeleteFileDirectory2 returned.
        /// </summary>
        public static ResultEnum DeleteFileDirectory(WebDavControl davfs, string path, TRecord record, out bool result) {
            result = false;
            for (int t = 0; t < RetryMax; t++) {
                try {
                    result = DeleteFileDirectory2(davfs, path, record);
                    return ResultEnum.Success;
                } catch (Exception e) {
                    ResultEnum ret = ErrorHandler(e, record);
                    if (ret == ResultEnum.Success) {
                        Thread.Sleep((int)RetryInterVal);
                        continue;
                    }
                    else {
                        return ret;
                    }
                }
            }
            result = false;
            return ResultEnum.Skip;
        }
        /// <summary>
        /// Returns true both after a delete and when the server reports the item missing, so an
        /// item that is already gone counts as deleted rather than as an error.
        /// </summary>
        private static bool DeleteFileDirectory2(WebDavControl davfs, string path, TRecord record) {
            try {
                // path is appended to the server URL held by the control, so record server paths
                // are relative to it.
                UrlBuilder url = new UrlBuilder(davfs.サーバのURL);
                url.Add(path);
                davfs.Delete(url.ToUri());
                return true;
            } catch (TRemoteResourceNotFoundException) {
                return true;
            }
        }

        /// <summary>
        /// Shared loop for RinfoGetDirectoryAction calls. Errors are logged with dirname as the
        /// server path, marked as a directory, with no record.
        /// </summary>
        private static ResultEnum RinfoGetDirectoryActionErrorProcess(WebDavControl davfs, string dirname, RinfoGetDirectoryAction action, out WebDavResource result) {
            result = null;
            for (int t = 0; t < RetryMax; t++) {
                try {
                    result = action(davfs, dirname);
                    return ResultEnum.Success;
                } catch (Exception e) {
                    // Six arguments select the path overload: LocalPath null, ServerPath dirname,
                    // ComputerName and Item null.
                    ResultEnum ret = ErrorHandler(e, null, dirname, null, null, ItemEnum.Dir);
                    if (ret == ResultEnum.Success) {
                        Thread.Sleep((int)RetryInterVal);
                    }
                    else {
                        return ret;
                    }
                }
            }
            return ResultEnum.Skip;
        }

        /// <summary>
        /// リトライ用ラッパー
        /// </summary>
        /// <param name="davfs"></param>
        /// <param name="dirname"></param>
        /// <returns></returns>
        public static ResultEnum RinfoGetDirectory(WebDavControl davfs, string dirname, out WebDavResource result) {
            // Looks up a directory by its full server path; FileTransfer uses it to fetch a parent
            // before creating or uploading beneath it.
            return RinfoGetDirectoryActionErrorProcess(davfs, dirname, RinfoGetDirectory2, out result);
        }
        private static WebDavResource RinfoGetDirectory2(WebDavControl davfs, string dirname) {
            // The one-argument overload takes the whole path, unlike the parent-plus-name form
            // used in CreateAndGetDirectory2.
            return davfs.RINFO_GetDirectory(dirname);
        }

        /// <summary>
        /// Lets listing files and listing directories share GetFilesActionErrorProcess.
        /// </summary>
        private delegate List<WebDavResource> GetFilesAction(WebDavControl davfs, WebDavResource resource);

        /// <summary>
        /// Like RinfoGetDirectoryActionErrorProcess, but the log identifies the listed resource by
        /// its parent path and name.
        /// </summary>
        private static ResultEnum GetFilesActionErrorProcess(WebDavControl davfs, WebDavResource resource, GetFilesAction action, out List<WebDavResource> result) {
            result = null;
            for (int t = 0; t < RetryMax; t++) {
                try {
                    result = action(davfs, resource);
                    return ResultEnum.Success;
                } catch (Exception e) {
                    // A Size of zero or more is logged as a file and a negative one as a
                    // directory.
                    ResultEnum ret = ErrorHandler(e, null, resource.ParentPath, null, resource.Name, (resource.Size >= 0) ? ItemEnum.File : ItemEnum.Dir);
                    if (ret == ResultEnum.Success) {
                        Thread.Sleep((int)RetryInterVal);
                    }
                    else {
                        return ret;
                    }
                }
            }
            result = null;
            return ResultEnum.Skip;
        }
        /// <summary>
        /// エラー処理
        /// </summary>
        /// <param name="e"></param>
        /// <param name="record"></param>
        /// <returns>Success:再試行　Skip:スキップ　Break:中止</returns>
        private static ResultEnum ErrorHandler(Exception e, TRecord record) {
            // Record-only form: all path fields are null, so the log goes to record.ID, or to no
            // ID if record is null.
            return ErrorHandler(e, record, null, null, null, null, ItemEnum.Dir);
        }
        /// <summary>
        /// Path-only form with no record; ErrorHandler builds a dummy record from these values
        /// unless all four strings are null.
        /// </summary>
        private static ResultEnum ErrorHandler(Exception e, string LocalPath, string ServerPath, string ComputerName, string Item, ItemEnum ItemStat) {
            return ErrorHandler(e, null, LocalPath, ServerPath, ComputerName, Item, ItemStat);
        }
        /// <summary>
        /// Returns Success to request a retry, Skip to give up on this item, or Break to stop the
        /// run.
        /// </summary>
        private static ResultEnum ErrorHandler(Exception e, TRecord record, string LocalPath, string ServerPath, string ComputerName, string Item, ItemEnum ItemStat) {
            // Both not-found exception types map to 404, and a TWebException supplies its own
            // status. Any other exception is thrown again, so it leaves the wrapper instead of
            // being retried.
            int statusCode = 0;
            if (e is TRemoteResourceNotFoundException) {
                statusCode = 404;
            } else if (e is Rei.Fs.RemoteResourceNotFoundException) {
                statusCode = 404;
            } else if (e is TWebException) {
                statusCode = ((TWebException)e).StatusCode;
            } else {
                throw e;
            }
            // The retry, skip, break or suspend decision, and whether to log, come from the shared
            // proxy based on the status code alone.
            var ret = CoreProxyWrapper.HandleTransferError(statusCode);
            if (!ret.Silent) {
                var log = TLog.Create(null, "Jp.Zendebex.Client.Core.OperationManager.HandleTransferError");
                if (record != null) {
                    log.WriteLog(record.ID, TLog.StatusEnum.サーバーエラー, statusCode.ToString());
                } else if (LocalPath == null && ServerPath == null && ComputerName == null && Item == null) {
                    log.WriteLog(null, TLog.StatusEnum.サーバーエラー, statusCode.ToString());
                } else {
                    // The dummy record gives the log entry an ID tied to the failing path.
                    TRecord dummy = DummyRecord(LocalPath, ServerPath, ComputerName, Item, ItemStat);
                    log.WriteLog(dummy.ID, TLog.StatusEnum.サーバーエラー, statusCode.ToString());
                }
            }
            if (ret.Kind == ErrorReactionKind.Break) return ResultEnum.Break;
            if (ret.Kind == ErrorReactionKind.Retry) return ResultEnum.Success;
            if (ret.Kind == ErrorReactionKind.Skip) return ResultEnum.Skip;
            // Suspend also stores "1" under the Break key before stopping this run like Break.
            if (ret.Kind == ErrorReactionKind.Suspend) {
                TKeyValueStore.SetValue(TKeyValueStore.KeyNameEnum.Break, "1");
                return ResultEnum.Break;
            }
            // A reaction kind not handled above rethrows the original exception.
            throw e;
        }

        /// <summary>
        /// GetFilesのラッパー
        /// </summary>
        /// <param name="davfs"></param>
        /// <param name="resource"></param>
        /// <returns></returns>
        public static ResultEnum GetFiles(WebDavControl davfs, WebDavResource resource, out List<WebDavResource> result) {
            // Lists the files under resource, retrying through GetFilesActionErrorProcess.
            return GetFilesActionErrorProcess(davfs, resource, GetFiles2, out result);
        }
        /// <summary>
        /// GetDirectoeisのラッパー
        /// </summary>
        /// <param name="davfs"></param>
        /// <param name="resource"></param>
        /// <returns></returns>
        public static ResultEnum GetDirectories(WebDavControl davfs, WebDavResource resource, out List<WebDavResource> result) {
            // Same loop as GetFiles, but it lists subdirectories.
            return GetFilesActionErrorProcess(davfs, resource, GetDirectories2, out result);
        }
        private static List<WebDavResource> GetFiles2(WebDavControl davfs, WebDavResource resource) {
            return davfs.GetFiles(resource);
        }
        private static List<WebDavResource> GetDirectories2(WebDavControl davfs, WebDavResource resource) {
            return davfs.GetDirectories(resource);
        }

        /// <summary>
        /// GetInfoのラッパー
        /// </summary>
        /// <param name="davfs"></param>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static ResultEnum GetInfo(WebDavControl davfs, Uri uri, out WebDavResource result) {
            // Errors are logged with the URI text as the server path, marked as a directory.
            result = null;
            for (int t = 0; t < RetryMax; t++) {
                try {
                    result = davfs.GetInfo(uri);
                    return ResultEnum.Success;
                } catch (Exception e) {
                    var ret = ErrorHandler(e, null, uri.ToString(), null, null, ItemEnum.Dir);
                    if (ret == ResultEnum.Success) {
                        Thread.Sleep((int)RetryInterVal);
                    }
                    else {
                        return ret;
                    }
                }
            }
            return ResultEnum.Skip;
        }

        /// <summary>
        /// ストリーム出力
        /// </summary>
        public static ResultEnum OpenRead(WebDavControl davfs, string path, out Stream stream) {
            // On Success the caller owns the returned stream and must close it. Errors are logged
            // with path as a file.
            stream = null;
            for (int t = 0; t < RetryMax; t++) {
                try {
                    stream = davfs.OpenRead(path);
                    return ResultEnum.Success;
                } catch (Exception e) {
                    var ret = ErrorHandler(e, null, path, null, null, ItemEnum.File);
                    if (ret == ResultEnum.Success) {
                        Thread.Sleep((int)RetryInterVal);
                    }
                    else {
                        return ret;
                    }
                }
            }
            return ResultEnum.Skip;
        }
        /// <summary>
        /// ストリーム出力
        /// </summary>
        public static ResultEnum OpenWrite(WebDavControl davfs, WebDavResource parentinfo, string item, long size, out Stream stream) {
            // size is passed through to the server write. Errors are logged under the parent's
            // absolute path plus item, marked as a file.
            stream = null;
            for (int t = 0; t < RetryMax; t++) {
                try {
                    stream = davfs.OpenWrite(parentinfo, item, size);
                    return ResultEnum.Success;
                } catch (Exception e) {
                    var ret = ErrorHandler(e, null, parentinfo.AbsolutePath, null, item, ItemEnum.File);
                    if (ret == ResultEnum.Success) {
                        Thread.Sleep((int)RetryInterVal);
                    }
                    else {
                        return ret;
                    }
                }
            }
            return ResultEnum.Skip;
        }

        /// <summary>
        /// ストリームを閉じる
        /// </summary>
        /// <param name="ServerStream"></param>
        /// <returns></returns>
        public static ResultEnum CloseStream(Stream ServerStream) {
            // A single attempt: a closed stream cannot be sent again, so a retry answer from the
            // handler becomes Skip and the item stays queued for the next pass.
            try {
                ServerStream.Close();
                return ResultEnum.Success;
            } catch (Exception e) {
                // All identifying arguments are null, so a close error is logged without a record
                // ID.
                var ret = ErrorHandler(e, null, null, null, null, ItemEnum.Dir);
                return ret == ResultEnum.Success ? ResultEnum.Skip : ret;
            }
        }
        /// <summary>
        /// Trailing slashes are trimmed before and after joining. ServerPath "/a/b/" with Item
        /// "x.txt" gives "/a/b/x.txt", and with Item null it gives "/a/b". When both are null the
        /// path is "".
        /// </summary>
        private static TRecord DummyRecord(string LocalPath, string ServerPath, string ComputerName, string Item, ItemEnum ItemStat) {
            TRecord record = new TRecord();
            if (ServerPath != null) ServerPath = ServerPath.TrimEnd('/');
            record.サーバパス = ((ServerPath == null) ? "" : ServerPath + "/") + ((Item == null) ? "" : Item);
            record.サーバパス = record.サーバパス.TrimEnd('/');
            record.コンピュータ名 = ((ComputerName == null) ? "" : ComputerName);
            record.ルート種類 = RootEnum.NONE;
            record.ローカル絶対パス = LocalPath;
            // Without an Item, the computer name (or "") is used as the item name.
            record.アイテム名 = ((Item == null) ? record.コンピュータ名 : Item);
            record.アイテムステータス = ItemStat;
            // Marked as not to be processed and as deleted, so the record only serves as a log
            // target.
            record.処理対象フラグ = false;
            record.サーバ削除フラグ = false;
            record.削除フラグ = true;
            // Written before returning, and the caller then reads its ID for the log entry.
            record.DummyWrite();
            return record;
        }

        /// <summary>
        /// Outcomes seen by callers. The public wrappers return Success only after the server call
        /// completed.
        /// </summary>
        public enum ResultEnum {
            Success,
            Skip,
            Break,
        }
    }
}
