/*
 * Runs one synchronisation pass between local files and a WebDAV server. Execute works through the
 * pending records in a fixed order: server deletions, server directory creation, uploads, local
 * directory creation, then downloads. Every server call goes through DavfsWrapper. Each record is
 * throttled by SpeedWait and preceded by a stop check. A Success marks the record processed or
 * deleted, a Skip leaves it pending for a later pass, and a Break or a stop makes Execute return
 * false. The static log is set at the start of Execute and used by the upload and download
 * helpers.
 */
using System;
using System.IO;
using TClient.TServiceDB;
using LanteLix.TServiceDB;
using TServiceCommon;
using Jp.Zendebex.Client.Core.Proxy;

namespace LanteLix.TServiceBL {
    /// <summary>
    /// ファイルアップダウンロード
    /// </summary>
    public static class FileTransfer {
        /// <summary>
        /// Assigned by Execute; DownloadInternal and UploadInternal write to it, so they run only
        /// after Execute has set it.
        /// </summary>
        static TLog _log;
        private static long RetryInterVal { get; set; }
        private static long RetryMax { get; set; }

        /// <summary>
        /// Read once from the key-value store before the class is first used.
        /// </summary>
        static FileTransfer() {
            RetryMax = TKeyValueStore.GetValueLong(TKeyValueStore.KeyNameEnum.RetryMax);
            RetryInterVal = TKeyValueStore.GetValueLong(TKeyValueStore.KeyNameEnum.RetryInterVal);
        }
        /// <summary>
        /// 実行
        /// </summary>
        public static bool Execute(TSettings Settings) {
            _log = TLog.Create(null, "FileTransfer");
            // One connection, built from the stored URL, ID and password, serves every phase of
            // this pass.
            WebDavControl davfs = WebDavControl.GetDavFs(Settings.サーバのURL, Settings.サーバID, Settings.サーバPASS);
            WebDavResource Parentinfo = null;
            // The server root is fetched first and becomes the parent of the machine folders. Only
            // Break ends the pass here; after a Skip, Parentinfo stays null and is still handed to
            // the machine-folder phase.
            var davfsResult = DavfsWrapper.GetInfo(davfs, new Uri(Settings.サーバのURL), out Parentinfo);
            if (davfsResult == DavfsWrapper.ResultEnum.Break) {
                return false;
            }
            //進捗記録
            TCurrentStatus.StartTransfer();
            //サーバから削除:ファイル
            var recordsDeleteServerFile = TRecord.GetUpload削除対象データ(ItemEnum.File);
            // Pattern shared by the four deletion phases. Success with result true deletes the
            // record and updates progress. Skip leaves the record pending with no progress update.
            // Break ends the pass.
            foreach (var record in recordsDeleteServerFile) {
                SpeedWait.Wait処理();
                if (中断確認()) return false;
                bool result = false;
                var ret = DavfsWrapper.DeleteFileDirectory(davfs, record.サーバパス, record, out result);
                if (ret == DavfsWrapper.ResultEnum.Success) {
                    if (result) record.削除();
                    //進捗記録
                    TCurrentStatus.Update();
                } else if (ret == DavfsWrapper.ResultEnum.Break) {
                    return false;
                }
            }

            //サーバから削除:空ディレクトリ
            var recordsDeleteServerDirEmpty = TRecord.GetUpload削除対象データ(ItemEnum.Dir);
            // Empty-directory records are deleted next, after files.
            foreach (var record in recordsDeleteServerDirEmpty) {
                SpeedWait.Wait処理();
                if (中断確認()) return false;
                bool result = false;
                var ret = DavfsWrapper.DeleteFileDirectory(davfs, record.サーバパス, record, out result);
                if (ret == DavfsWrapper.ResultEnum.Success) {
                    if (result) record.削除();
                    //進捗記録
                    TCurrentStatus.Update();
                }
                else if (ret == DavfsWrapper.ResultEnum.Break) {
                    return false;
                }
            }
            //サーバから削除:ディレクトリ
            var recordsDeleteServerDir = TRecord.GetUpload削除対象データ(ItemEnum.Root);
            // Directory records are deleted after files and empty directories.
            foreach (var record in recordsDeleteServerDir) {
                SpeedWait.Wait処理();
                if (中断確認()) return false;
                bool result = false;
                var ret = DavfsWrapper.DeleteFileDirectory(davfs, record.サーバパス, record, out result);
                if (ret == DavfsWrapper.ResultEnum.Success) {
                    if (result) record.削除();
                    //進捗記録
                    TCurrentStatus.Update();
                } else if (ret == DavfsWrapper.ResultEnum.Break) {
                    return false;
                }
            }
            //サーバから削除:サーバ接続ルート
            var recordsDeleteServerRoot = TRecord.GetUpload削除対象データ(ItemEnum.Machine);
            // Machine root folders are deleted last among the deletions.
            foreach (var record in recordsDeleteServerRoot) {
                SpeedWait.Wait処理();
                if (中断確認()) return false;
                bool result = false;
                var ret = DavfsWrapper.DeleteFileDirectory(davfs, record.サーバパス, record, out result);
                if (ret == DavfsWrapper.ResultEnum.Success) {
                    if (result) record.削除();
                    //進捗記録
                    TCurrentStatus.Update();
                }
                else if (ret == DavfsWrapper.ResultEnum.Break) {
                    return false;
                }
            }

            //ディレクトリ作成:コンピュータ名・宅内フォルダ
            var recordsCreateServerDirRoot = TRecord.GetUpload対象データ(ItemEnum.Machine);
            // Machine folders are created straight under the server root: ParentUrl is null and
            // the parent is the root info from GetInfo.
            foreach (var record in recordsCreateServerDirRoot) {
                SpeedWait.Wait処理();
                if (中断確認()) return false;
                WebDavResource result = null;
                // The record is passed so any server error is logged against it.
                var ret = DavfsWrapper.CreateAndGetDirectory(record, davfs, Parentinfo, null, record.アイテム名, out result);
                if (ret == DavfsWrapper.ResultEnum.Success) {
                    record.処理済み();
                    //進捗記録
                    TCurrentStatus.Update();
                }
                else if (ret == DavfsWrapper.ResultEnum.Break) {
                    return false;
                }
            }
            //ディレクトリ作成:ディレクトリ
            var recordsCreateServerDir = TRecord.GetUpload対象データ(ItemEnum.Root);
            // A child directory needs its parent's server directory, so the parent record is
            // loaded and its path looked up first. A Skip on that lookup leaves the record
            // pending.
            foreach (var record in recordsCreateServerDir) {
                SpeedWait.Wait処理();
                if (中断確認()) return false;
                // ペアレントID must have a value; .Value throws on null, and that exception leaves
                // Execute.
                var pr = TRecord.GetOne(record.ペアレントID.Value);
                WebDavResource parent = null;
                var ret = DavfsWrapper.RinfoGetDirectory(davfs, pr.サーバパス, out parent);
                if (ret == DavfsWrapper.ResultEnum.Success) {
                    WebDavResource result = null;
                    // The parent's server path becomes the ParentUrl for the lookup after
                    // creation.
                    var ret2 = DavfsWrapper.CreateAndGetDirectory(record, davfs, parent, pr.サーバパス, record.アイテム名, out result);
                    if (ret2 == DavfsWrapper.ResultEnum.Success) {
                        record.処理済み();
                        //進捗記録
                        TCurrentStatus.Update();
                    } else if (ret2 == DavfsWrapper.ResultEnum.Break) {
                        return false;
                    }
                } else if (ret == DavfsWrapper.ResultEnum.Break) return false;
            }

            //ディレクトリ作成:空ディレクトリ
            var recordsCreateServerDirEmpty = TRecord.GetUpload対象データ(ItemEnum.Dir);
            // Same steps as the directory phase, for empty-directory records.
            foreach (var record in recordsCreateServerDirEmpty) {
                SpeedWait.Wait処理();
                if (中断確認()) return false;
                var pr = TRecord.GetOne(record.ペアレントID.Value);
                WebDavResource parent = null;
                var ret = DavfsWrapper.RinfoGetDirectory(davfs, pr.サーバパス, out parent);
                if (ret == DavfsWrapper.ResultEnum.Success) {
                    WebDavResource result = null;
                    var ret2 = DavfsWrapper.CreateAndGetDirectory(record, davfs, parent, pr.サーバパス, record.アイテム名, out result);
                    if (ret2 == DavfsWrapper.ResultEnum.Success) {
                        record.処理済み();
                        //進捗記録
                        TCurrentStatus.Update();
                    } else if (ret2 == DavfsWrapper.ResultEnum.Break) {
                        return false;
                    }
                } else if (ret == DavfsWrapper.ResultEnum.Break) return false;
            }

            //ファイルアップロード
            var recordsUpload = TRecord.GetUpload対象データ(ItemEnum.File);
            // Uploads run after all server directories exist. Unlike the earlier phases, progress
            // is updated after a Skip as well.
            foreach (var record in recordsUpload) {
                SpeedWait.Wait処理();
                if (中断確認()) return false;
                var pr = TRecord.GetOne(record.ペアレントID.Value);
                WebDavResource parent = null;
                var ret = DavfsWrapper.RinfoGetDirectory(davfs, pr.サーバパス, out parent);
                if (ret == DavfsWrapper.ResultEnum.Success) {
                    // Success marks the record processed; Skip leaves it for a later pass.
                    var ret2 = UploadInternal(record, davfs, parent);
                    if (ret2 == DavfsWrapper.ResultEnum.Success) {
                        record.処理済み();
                    } else if (ret2 == DavfsWrapper.ResultEnum.Break) {
                        return false;
                    }
                    //進捗記録
                    TCurrentStatus.Update();
                } else if (ret == DavfsWrapper.ResultEnum.Break) {
                    return false;
                }
            }
            //ディレクトリ作成:コンピュータ名・宅内フォルダ
            var recordsDownRoot = TRecord.GetDownload対象データ(ItemEnum.Machine);
            // Local folders need no server call. Directory.CreateDirectory also creates missing
            // parents and accepts an existing folder, and its exceptions are not caught here.
            foreach (var record in recordsDownRoot) {
                SpeedWait.Wait処理();
                if (中断確認()) return false;
                Directory.CreateDirectory(record.ローカル絶対パス);
                record.処理済み();
                //進捗記録
                TCurrentStatus.Update();
            }
            //ディレクトリ作成:ディレクトリ
            var recordsDownDir = TRecord.GetDownload対象データ(ItemEnum.Root);
            // Directory records get the same local treatment as machine folders.
            foreach (var record in recordsDownDir) {
                SpeedWait.Wait処理();
                if (中断確認()) return false;
                Directory.CreateDirectory(record.ローカル絶対パス);
                record.処理済み();
                //進捗記録
                TCurrentStatus.Update();
            }

            //ディレクトリ作成:空ディレクトリ
            var recordsDownDirEmpty = TRecord.GetDownload対象データ(ItemEnum.Dir);
            // Empty directories are created locally so they exist even with no files in them.
            foreach (var record in recordsDownDirEmpty) {
                SpeedWait.Wait処理();
                if (中断確認()) return false;
                Directory.CreateDirectory(record.ローカル絶対パス);
                record.処理済み();
                //進捗記録
                TCurrentStatus.Update();
            }
            //ファイルダウンロード
            var recordsDown = TRecord.GetDownload対象データ(ItemEnum.File);
            // Downloads come last, after their local folders exist. Progress is updated after a
            // Skip as well.
            foreach (var record in recordsDown) {
                SpeedWait.Wait処理();
                if (中断確認()) return false;
                var ret = DownloadInternal(record, davfs);
                if (ret == DavfsWrapper.ResultEnum.Success) {
                    record.処理済み();
                } else if (ret == DavfsWrapper.ResultEnum.Break) {
                    return false;
                }
                //進捗記録
                TCurrentStatus.Update();
            }

            // Reached only when no phase stopped or broke.
            return true;
        }
        /// <summary>
        /// True when the main loop is ending or a break has been requested. It is checked before
        /// each record and before each buffer in a transfer.
        /// </summary>
        private static bool 中断確認() {
            return (MainLoop.is終了フラグ() || TBreak.IsBreak());
        }

        /// <summary>
        /// Copies a server file over the local path. The result is Break on a stop, or whatever the
        /// open or close returns. Local file errors and any other exception are logged and become
        /// Skip.
        /// </summary>
        private static DavfsWrapper.ResultEnum DownloadInternal(TRecord record, WebDavControl davfs) {
            //上書きログ記録
            if (File.Exists(record.ローカル絶対パス))
                _log.WriteLog(record.ID, TLog.StatusEnum.ローカルにファイルを作成, "");
            try {
                // File.OpenWrite keeps an existing file's length, so old bytes past the new
                // content survive until the truncation below.
                using (FileStream fs = File.OpenWrite(record.ローカル絶対パス)) {
                    Stream stream = null;
                    try {
                        var ret = DavfsWrapper.OpenRead(davfs, record.サーバパス, out stream);
                        if (ret == DavfsWrapper.ResultEnum.Success) {
                            // The buffer size is read from the store for each file, so a changed
                            // UpDownUnitSize applies to the next transfer.
                            int bufsize = (int)TKeyValueStore.GetValueLong(TKeyValueStore.KeyNameEnum.UpDownUnitSize);
                            byte[] buf = new byte[bufsize];
                            int n;
                            while (true) {
                                SpeedWait.Wait処理();
                                if (中断確認()) return DavfsWrapper.ResultEnum.Break;
                                n = stream.Read(buf, 0, buf.Length);
                                // A read of 0 bytes marks the end of the server stream.
                                if (n == 0) break;
                                fs.Write(buf, 0, n);
                            }
                            // Cuts off the leftover tail. With a 100-byte old file and 60 bytes
                            // downloaded, Position is 60 and bytes 60–99 are removed.
                            fs.SetLength(fs.Position);
                            // Close errors go through ErrorHandler and return Skip or Break, never
                            // a retry.
                            return DavfsWrapper.CloseStream(stream);
                        }
                        else {
                            return ret;
                        }
                    } finally {
                        fs.Close();
                        // A stop or a failed read leaves the server stream open; it is closed here.
                        if (stream != null) stream.Close();
                    }
                }
            } catch (UnauthorizedAccessException) {
                // The local file could not be opened for writing; the record stays pending.
                _log.WriteLog(record.ID, TLog.StatusEnum.ローカルファイルを開く権限が無く開けなかった, "");
                return DavfsWrapper.ResultEnum.Skip;
            } catch (FileNotFoundException) {
                _log.WriteLog(record.ID, TLog.StatusEnum.ローカルファイルが存在しなかった, "");
                return DavfsWrapper.ResultEnum.Skip;
            } catch (Exception e) {
                // Also receives exceptions that ErrorHandler throws again, so an unknown server
                // error skips the record instead of ending the pass.
                _log.WriteLog(record.ID, TLog.StatusEnum.エラー発生, e.Message + e.StackTrace);
                return DavfsWrapper.ResultEnum.Skip;
            }
        }

        /// <summary>
        /// Sends a local file to the server under Parentinfo. It first syncs the record's size and
        /// time with the file on disk, then streams it. The results are the same as for
        /// DownloadInternal.
        /// </summary>
        private static DavfsWrapper.ResultEnum UploadInternal(TRecord record, WebDavControl davfs, WebDavResource Parentinfo) {
            string item = record.アイテム名;
            //ファイル確認と更新処理
            try {
                // A missing local file is logged and skipped, with no server call.
                if (!File.Exists(record.ローカル絶対パス)) {
                    _log.WriteLog(record.ID, TLog.StatusEnum.ローカルファイルが存在しなかった, "");
                    return DavfsWrapper.ResultEnum.Skip;
                }
                var info = new FileInfo(record.ローカル絶対パス);
                // The record is refreshed when size or modification time changed, so the size sent
                // to OpenWrite matches the file as it is now.
                if (record.サイズ != info.Length || record.更新日時 != info.LastWriteTime) {
                    record.Update(info.Length, info.LastWriteTime);
                }
            }
            catch(FileNotFoundException) {
                // FileInfo.Length throws this if the file disappears after the Exists check.
                _log.WriteLog(record.ID, TLog.StatusEnum.ローカルファイルが存在しなかった, "");
                return DavfsWrapper.ResultEnum.Skip;
            }


            // A second try block: errors while opening or copying are logged and become Skip, just
            // like in downloads.
            try {
                //アップロード処理
                using (FileStream fs = File.OpenRead(record.ローカル絶対パス)) {
                    Stream stream = null;
                    try {
                        // The declared length is the record's size, refreshed above.
                        var ret = DavfsWrapper.OpenWrite(davfs, Parentinfo, item, record.サイズ.Value, out stream);
                        if (ret == DavfsWrapper.ResultEnum.Success) {
                            // The buffer size is read once per file from the store.
                            int bufsize = (int)TKeyValueStore.GetValueLong(TKeyValueStore.KeyNameEnum.UpDownUnitSize);
                            byte[] buf = new byte[bufsize];
                            while (true) {
                                SpeedWait.Wait処理();
                                // A stop in mid-upload leaves the server stream to the close below.
                                if (中断確認()) return DavfsWrapper.ResultEnum.Break;
                                int n = fs.Read(buf, 0, buf.Length);
                                // fs.Read returning 0 means the whole local file has been sent.
                                if (n == 0) break;
                                stream.Write(buf, 0, n);
                            }
                            // The upload ends by closing the server stream; its outcome decides
                            // whether the record is marked processed.
                            return DavfsWrapper.CloseStream(stream);
                        }
                        else {
                            return ret;
                        }
                    } finally {
                        fs.Close();
                        // A stop or a failed write leaves the server stream open. Closing it
                        // unfinished cancels the upload, which the server stream reports by throwing.
                        if (stream != null) {
                            // Errors from this close are discarded, so they cannot replace the
                            // result already being returned.
                            try { stream.Close(); } catch (Exception) { }
                        }
                    }
                }
            } catch (UnauthorizedAccessException) {
                _log.WriteLog(record.ID, TLog.StatusEnum.ローカルファイルを開く権限が無く開けなかった, "");
                return DavfsWrapper.ResultEnum.Skip;
            } catch (FileNotFoundException) {
                _log.WriteLog(record.ID, TLog.StatusEnum.ローカルファイルが存在しなかった, "");
                return DavfsWrapper.ResultEnum.Skip;
            } catch (Exception e) {
                // Any other failure, including exceptions that ErrorHandler throws again, is
                // logged with its stack trace and skipped.
                _log.WriteLog(record.ID, TLog.StatusEnum.エラー発生, e.Message + e.StackTrace);
                return DavfsWrapper.ResultEnum.Skip;
            }
        }
    }
}
