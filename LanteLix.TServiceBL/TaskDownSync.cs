/*
 * Walks each target directory of a task on a WebDAV server and stores every directory and file
 * found as a TRecord, so the records follow the server's layout for a download. Execute opens a
 * connection per target, resolves the server directory, and hands it to RecursiveDir. RecursiveDir
 * records the directory, recurses into its subdirectories, and then passes each of its files to
 * CreateFile. An item is written only when the lookup by task ID, server path and item kind finds
 * no record. Once every target has been processed, the task is marked as finished.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TClient.TServiceDB;
using LanteLix.TServiceDB;

namespace LanteLix.TServiceBL
{
    public class TaskDownSync
    {

        public void Execute(TSettings setting, TLog log, TTask task)
        {

            foreach (TTask.TTaskChild item in task.処理対象ディレクトリ)
            {
                // A new connection is opened for each target directory.
                WebDavControl davfs = WebDavControl.GetDavFs(setting.サーバのURL, setting.サーバID, setting.サーバPASS);
                WebDavResource wdr;
                // Break returns from Execute at once, which also skips the completion call below.
                // Skip moves on to the next target.
                DavfsWrapper.ResultEnum kekka = DavfsWrapper.RinfoGetDirectory(davfs, item.serverpath, out wdr);
                switch (kekka)
                {
                    case DavfsWrapper.ResultEnum.Break:
                        return;
                    case DavfsWrapper.ResultEnum.Skip:
                        continue;
                    case DavfsWrapper.ResultEnum.Success:
                        break;
                }
                // RecursiveDir reads this parent only when TopFlag is false, so a null result is
                // not used for the top directory.
                TRecord ParentRecord = TRecord.Sync_GetOne_TaskSPath(task.ID, wdr.AbsolutePath, ItemEnum.Dir);
                // item.path is the local folder that receives the server directory's name. For
                // example, "C:\Data" with a directory named "docs" gives "C:\Data\docs".
                RecursiveDir(log, task, davfs, wdr, true, ParentRecord, item.path);

            }
            // A download is one-shot: once scanned, the task leaves the list Load returns.
            task.処理完了();

        }


        private static void RecursiveDir(TLog log, TTask task, WebDavControl davfs, WebDavResource resource, bool TopFlag, TRecord Parent, string Dirname)
        {

            // When a record already exists, it is kept unchanged and its ID becomes the parent ID
            // for the children found below.
            TRecord ScanMember = TRecord.Sync_GetOne_TaskSPath(task.ID, resource.AbsolutePath, ItemEnum.Dir);
            if (ScanMember == null)
            {
                ScanMember = new TRecord();
                ScanMember.TaskID = task.ID;
                ScanMember.ルート種類 = RootEnum.NONE;
                ScanMember.コンピュータ名 = "";
                // "+" is turned into "%20" before unescaping so that it decodes as a space. For
                // example, "a+b%28c%29" becomes "a b(c)".
                ScanMember.アイテム名 = Uri.UnescapeDataString(resource.Name.Replace("+", "%20"));

                // Only the top directory of a target has no parent ID.
                if (TopFlag)
                {
                    ScanMember.アイテムステータス = ItemEnum.Dir;
                    ScanMember.ペアレントID = null;
                }
                else
                {
                    ScanMember.アイテムステータス = ItemEnum.Dir;
                    ScanMember.ペアレントID = Parent.ID;
                }
                ScanMember.処理対象フラグ = true;
                //　ダウンロードだからサーバの情報に合わせる
                ScanMember.サーバパス = resource.AbsolutePath;
                ScanMember.サーバ削除フラグ = false;

                // Directory records carry no size or modification date.
                ScanMember.サイズ = null;
                ScanMember.ローカル絶対パス =　Path.Combine(Dirname, ScanMember.アイテム名);
                ScanMember.更新日時 = null;
                ScanMember.削除フラグ = false;
                ScanMember.Write();

                //スキャンカウント
                TCurrentStatus.FileScanCount();

            }

            List<WebDavResource> resources_dir;
            // Subdirectories are handled before files. A Break or Skip here ends only this
            // directory, so its files are not recorded, and the caller goes on with its siblings.
            DavfsWrapper.ResultEnum kekka = DavfsWrapper.GetDirectories(davfs, resource, out resources_dir);
            switch (kekka)
            {
                case DavfsWrapper.ResultEnum.Break:
                case DavfsWrapper.ResultEnum.Skip:
                    return;
                case DavfsWrapper.ResultEnum.Success:
                    break;
            }

            foreach (WebDavResource item in resources_dir)
            {
                // Pauses between items to limit the scan speed.
                SpeedWait.Wait処理();
                // The child's local folder is this directory's local path.
                RecursiveDir(log, task, davfs, item, false, ScanMember, Path.Combine(Dirname, ScanMember.アイテム名));
            }

            List<WebDavResource> resources_file;
            kekka = DavfsWrapper.GetFiles(davfs, resource, out resources_file);
            switch (kekka)
            {
                case DavfsWrapper.ResultEnum.Break:
                case DavfsWrapper.ResultEnum.Skip:
                    return;
                case DavfsWrapper.ResultEnum.Success:
                    break;
            }

            foreach (WebDavResource item in resources_file)
            {
                SpeedWait.Wait処理();
                CreateFile(log, task, item, ScanMember, Path.Combine(Dirname, ScanMember.アイテム名));
            }


        }

        /// <summary>
        /// Records one server file under its parent directory's record, unless a file record with
        /// the same server path already exists for the task.
        /// </summary>
        private static void CreateFile(TLog log, TTask task, WebDavResource resource, TRecord Parent, string Dirname)
        {

            TRecord ScanMember = TRecord.Sync_GetOne_TaskSPath(task.ID, resource.AbsolutePath, ItemEnum.File);
            if (ScanMember == null)
            {
                ScanMember = new TRecord();
                ScanMember.TaskID = task.ID;
                ScanMember.ルート種類 = RootEnum.NONE;
                ScanMember.コンピュータ名 = "";
                
                ScanMember.アイテム名 = Uri.UnescapeDataString(resource.Name.Replace("+", "%20"));
                ScanMember.アイテムステータス = ItemEnum.File;
                ScanMember.ペアレントID = Parent.ID;
  
                ScanMember.処理対象フラグ = true;
                //　ダウンロード　から　サーバの方に合わせる
                ScanMember.サーバパス = resource.AbsolutePath;

                ScanMember.サーバ削除フラグ = false;
                // The size and the modification date are taken from the server's listing.
                ScanMember.サイズ = resource.Size;
                ScanMember.ローカル絶対パス = Path.Combine(Dirname, ScanMember.アイテム名);
                ScanMember.更新日時 = resource.LastModDate;
                ScanMember.削除フラグ = false;
                ScanMember.Write();

                //スキャンカウント
                TCurrentStatus.FileScanCount();
            }
       
        }




    }
}
