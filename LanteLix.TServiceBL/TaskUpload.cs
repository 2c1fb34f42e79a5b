/*
 * Mirrors local folder trees into TRecord database rows for upload. Scanning reads a task's
 * target, excluded and special folders. It resolves each target to a record under a per-drive
 * "root" branch and each special folder to a record under a "home" branch, then DBUpdateDirs walks
 * the disk below that record. In every folder, files are compared with their child records before
 * subfolders are: records for vanished or excluded paths are marked for server deletion along with
 * their descendants, new items are registered, and changed files are flagged for upload. Loops
 * wait on SpeedWait and stop early when 中断確認 reports an end or break request.
 */
using System;
using System.Collections.Generic;
using System.IO;

using LanteLix.TServiceDB;
using SpecialType = TClient.TServiceDB.SpecialType;
using TCurrentStatus = TClient.TServiceDB.TCurrentStatus;
using TKnownFolders = TClient.TServiceDB.TKnownFolders;
using TBreak = TClient.TServiceDB.TBreak;


namespace LanteLix.TServiceBL
{
	/// <summary>
	/// Per-scan state lives in the three collections, and Scanning adds to ExceptionFolders and
	/// SpecialTypes without clearing them, so values carry over between calls on one instance.
	/// </summary>
	public class TaskUpload
	{
		/// <summary>
		/// Six slots indexed by SpecialType value; a slot's Key turns true when the task lists that
		/// number among its special folders.
		/// </summary>
		KeyValuePair<bool, SpecialType>[] SpecialTypes;
		/// <summary>
		/// Excluded paths as (kind, path); they are compared case-insensitively both when resolving
		/// a target and when walking subfolders.
		/// </summary>
		List<KeyValuePair<int, string>> ExceptionFolders { get; set; }
		/// <summary>
		/// (name, path) pairs from TKnownFolders, looked up by capitalized names such as "Desktop"
		/// in StatusToFolderPaths.
		/// </summary>
		List<KeyValuePair<string, string>> KnownFolders { get; set; }

		public TaskUpload()
		{
			ExceptionFolders = new List<KeyValuePair<int, string>>();
			KnownFolders = new List<KeyValuePair<string, string>>();
			SpecialTypes = new KeyValuePair<bool, SpecialType>[6];
			for (int i = 0; i < SpecialTypes.Length; i++)
			{
				SpecialTypes[i] = new KeyValuePair<bool, SpecialType>(false, (SpecialType)i);
			}
		}

		public void Scanning(TSettings setting, TClient.TServiceDB.TLog log, TTask task)
		{
			KnownFolders = GetKnownFolders();

			// Exclusions are loaded before any walking because Get目的地 and DBUpdateDirs both
			// consult ExceptionFolders.
			foreach (TTask.TTaskChild exc in  task.対象外ディレクトリ)
			{
				ExceptionFolders.Add(new KeyValuePair<int,string>((int)ExceptionFolderEnum.OTHER, exc.path));
			}

			string[] folderPaths = new string[2];
			List<string> targets = new List<string>();
			foreach (TTask.TTaskChild child in task.処理対象ディレクトリ)
			{
				targets.Add(child.path.ToLower());
			}

			int intspecial;
			foreach (TTask.TTaskChild child in task.特殊ディレクトリ)
			{
				TClient.TServiceDB.SpeedWait.Wait処理();
				if (中断確認()) return;
				
				StatusToFolderPaths(child.path, KnownFolders, ref folderPaths);

				// Special folders arrive as numeric strings, and only 0 to 5 set a flag; for
				// example, "2" sets SpecialTypes[2], while "7" or "abc" is ignored.
				if (Int32.TryParse(child.path, out intspecial) && intspecial >= 0 && intspecial <= 5)
				{
					SpecialTypes[intspecial] = new KeyValuePair<bool, SpecialType>(true, (SpecialType)intspecial);
				}
			}

			foreach (string target in targets)
			{
				TClient.TServiceDB.SpeedWait.Wait処理();
				if (中断確認()) return;
				if (Directory.Exists(target))
				{
					// The chain is top, then "root", then the drive record, then one record per
					// path segment, with any missing record created along the way. A null home
					// means the target lies in an excluded folder or access failed on the way
					// down.
					TRecord top = TRecord.GetTop(task.RepositoryId, log);
					TRecord root = GetRoot(top, target, log);
					TRecord home = Get目的地(root, target, log);
					if (home != null) DBUpdateDirs(home, log);

					TClient.TServiceDB.SpeedWait.Wait処理();
					if (中断確認()) return;
				}
			}
			foreach (var special in SpecialTypes)
			{
				TClient.TServiceDB.SpeedWait.Wait処理();
				if (中断確認()) return;
				if (special.Key)
				{
					int st = (int)special.Value;
					// Fills folderPaths with every known-folder path stored under this special folder's
					// name. When the name has no entry, folderPaths is an empty array and nothing is
					// scanned.
					StatusToFolderPaths(st.ToString(), KnownFolders, ref folderPaths);

					TRecord top = TRecord.GetTop(task.RepositoryId, log);
					foreach (string s in folderPaths)
					{
						var value = new KeyValuePair<string,string>(SpecialTypeToName((int)special.Value), s);
						// Home records are matched by name only, so every path found for one
						// special type resolves to the same record.
						TRecord home = GetHome(top, value, log);
						if (home != null) DBUpdateDirs(home, log);
					}
				}
			}
			// Reached only when no abort check fired; an abort returns before the task is marked
			// complete.
			task.処理完了();
		}

		List<KeyValuePair<string, string>> GetKnownFolders()
		{
			var result = new List<KeyValuePair<string, string>>();
			foreach (var kvp in TKnownFolders.GetKnownFolders())
			{
				result.Add(kvp);
			}
			return result;
		}

		/// <summary>
		/// Recursively syncs one folder record with disk, files first and then subfolders. cp holds
		/// the most recently registered subfolder, so an exception such as an unlistable folder is
		/// logged against it, or against parent when none was created, and ends this level's loop.
		/// </summary>
		void DBUpdateDirs(TRecord parent, TClient.TServiceDB.TLog log)
		{
			var cp = parent;
			TClient.TServiceDB.SpeedWait.Wait処理();
			DBUpdateFiles(parent, log);
			TClient.TServiceDB.SpeedWait.Wait処理();
			if (中断確認()) return;
			try
			{
				string[] paths = GetDirectories(parent.ローカル絶対パス);

				var find = new TRecord();
				find.ペアレントID = parent.ID;
				var datas = TRecord.GetChildren(find);
				// Drops Dir children whose path is no longer listed; the comparison there is
				// exact, unlike the case-insensitive matches below.
				DBCleanup(datas, paths, ItemEnum.Dir);

				foreach (string path in paths)
				{
					TClient.TServiceDB.SpeedWait.Wait処理();
					if (中断確認()) return;
					bool exFlag = false;
					// For each exclusion, any existing child record at that path is deleted with
					// its subtree, and a listed folder at that path is skipped rather than walked.
					foreach (var exception in ExceptionFolders)
					{
						foreach (TRecord data in datas) 
						{
							if (exception.Value.Equals(data.ローカル絶対パス, StringComparison.OrdinalIgnoreCase))
							{
									DBDelete(data);
							}
						}
						if (exception.Value.Equals(path, StringComparison.OrdinalIgnoreCase))
						{
							exFlag = true;
							break;
						}
					}
					if (!exFlag)
					{
						find = datas.Find(d => path.Equals(d.ローカル絶対パス, StringComparison.OrdinalIgnoreCase));
						if (find != null)
						{
							DBUpdateDirs(find, log);
						}
						else
						{
							string name = Path.GetFileName(path);
							var f = RecordRegistration(parent, name, ItemEnum.Dir, path, null, null, log);
							cp = f;
							DBUpdateDirs(f, log);
						}
					}
				}
			}
			catch (Exception ex)
			{
				log.WriteLog(cp.ID, TClient.TServiceDB.TLog.StatusEnum.エラー発生, ex.Message);
			}
		}

		/// <summary>
		/// Reparse points such as junctions and symbolic links are dropped, so the recursive walk
		/// does not follow links into other trees or back into its own ancestors.
		/// </summary>
		static string[] GetDirectories(string ローカル絶対パス)
		{
			var all = Directory.GetDirectories(ローカル絶対パス);
			var paths = new List<string>();
			foreach (var path in all) 
			{
				var attr = File.GetAttributes(path);
				if ((attr & FileAttributes.ReparsePoint) == 0)
				{
					paths.Add(path);
				}
			}
			return paths.ToArray();
		}
		static string[] GetFiles(string ローカル絶対パス)
		{
			return Directory.GetFiles(ローカル絶対パス);
		}

		/// <summary>
		/// A known file is flagged for upload when its size or last-write time differs, or when no
		/// time is stored. An unknown file is registered with its size and time, after deleting any
		/// record already at the same server path so that the new record replaces it.
		/// </summary>
		void DBUpdateFiles(TRecord parent, TClient.TServiceDB.TLog log)
		{
			var cp = parent;
			try
			{
				string[] paths = GetFiles(parent.ローカル絶対パス);

				var find = new TRecord();
				find.ペアレントID = parent.ID;
				var datas = TRecord.GetChildren(find);
				DBCleanup(datas, paths, ItemEnum.File);

				foreach (string file in paths)
				{
					TClient.TServiceDB.SpeedWait.Wait処理();
					if (中断確認()) return;
					FileInfo fi = new FileInfo(file);
					find = datas.Find(data => file.Equals(data.ローカル絶対パス, StringComparison.OrdinalIgnoreCase));
					if (find != null)
					{
						if (find.サイズ != fi.Length || find.更新日時 == null || find.更新日時 != fi.LastWriteTime)
						{
							find.アップロード対象();
							TCurrentStatus.FileScanCount();
						}
					}
					if (find == null)
					{
						string name = Path.GetFileName(file);
						var datas_ = TRecord.GetServerPathChildren(new TRecord { サーバパス = parent.サーバパス + "/" + name });
						if (datas_.Count > 0)
						{
							DBDelete(datas_[0]);
						}
						cp = RecordRegistration(parent, name, ItemEnum.File, file, fi.Length, fi.LastWriteTime, log);
					}
				}
			}
			catch (Exception ex)
			{
				log.WriteLog(cp.ID, TClient.TServiceDB.TLog.StatusEnum.エラー発生, ex.Message);
			}
		}

		/// <summary>
		/// Deletes each record of the given kind whose local path is absent from paths (exact,
		/// case-sensitive match); an empty paths array deletes all of them.
		/// </summary>
		static void DBCleanup(List<TRecord> datas, string[] paths, ItemEnum status)
		{
			foreach (TRecord data in datas)
			{
				if (data.アイテムステータス == status)
				{
					bool isMissing = true;
					foreach (string path in paths)
					{
						if (data.ローカル絶対パス.Equals(path))
						{
							isMissing = false;
							break;
						}
					}
					if (isMissing)
					{
						// 存在しない項目について
						DBDelete(data);
					}
				}
			}
		}

		/// <summary>
		/// Marks the record for server deletion and counts it, then recurses into its children, so
		/// a whole subtree is marked parent first.
		/// </summary>
		static void DBDelete(TRecord parent)
		{
			parent.サーバ削除();
			TCurrentStatus.FileScanCount();
			var find = new TRecord();
			find.ペアレントID = parent.ID;
			var datas = TRecord.GetChildren(find);
			foreach (TRecord data in datas)
			{
				DBDelete(data);
			}

		}

		/// <summary>
		/// The new child inherits the parent's ルート種類.
		/// </summary>
		TRecord RecordRegistration(TRecord parent, string name, ItemEnum status, string LocalPath, Nullable<long> size, Nullable<DateTime> update, TClient.TServiceDB.TLog log)
		{
			return RecordRegistration(parent, parent.ルート種類, name, status, LocalPath, size, update, log);
		}

		/// <summary>
		/// Returns the first child of parent whose アイテム名 matches name ignoring case, or null.
		/// </summary>
		TRecord FindRoot(TRecord parent, string name)
		{
			var record = new TRecord();
			record.ペアレントID = parent.ID;
			List<TRecord> children = TRecord.GetChildren(record);
			return children.Find(rec => rec.アイテム名.Equals(name, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Creates the shared "root" record and the drive record as needed. Example: target
		/// "c:\data" gives root "C:\"; CSIDLfromDriveLetter yields 3; 3 - 1 + 'a' gives 'c', so a
		/// new record named "c" with local path "C:\" is registered.
		/// </summary>
		TRecord GetRoot(TRecord top, string target, TClient.TServiceDB.TLog log)
		{
			var h = "root";
			
			TRecord find = FindRoot(top, h);
			
			if (find == null)
			{
				find = RecordRegistration(top, RootEnum.NONE, h, ItemEnum.Root, null, null, null, log);
			}

			var root = Path.GetPathRoot(target).ToUpper();
			RootEnum csidl = CSIDLfromDriveLetter(root);

			TRecord rec = new TRecord();
			rec.ペアレントID = find.ID;
			List<TRecord> datas = TRecord.GetChildren(rec);
			TRecord find2 = datas.Find(d => root.Equals(d.ローカル絶対パス, StringComparison.OrdinalIgnoreCase));
			if (find2 != null)
			{
				return find2;
			}
			else
			{
				string alphabet = ((char)(((int)csidl - 1) + 'a')).ToString();
				return RecordRegistration(find, csidl, alphabet, ItemEnum.Root, root, null, null, log);
			}
		}

		/// <summary>
		/// Works like GetRoot but under "home"; folder is (lowercase name, local path). A missing
		/// child becomes a Dir named by the key, with its root kind derived from that name: "music"
		/// gives SpecialType.Music, which gives RootEnum.FOLDERID_Musics.
		/// </summary>
		TRecord GetHome(TRecord top, KeyValuePair<string, string> folder, TClient.TServiceDB.TLog log)
		{
			var h = "home";

			TRecord find = FindRoot(top, h);

			if (find == null)
			{
				find = RecordRegistration(top, RootEnum.NONE, h, ItemEnum.Root, null, null, null, log);
			}

			TRecord rec = new TRecord();
			rec.ペアレントID = find.ID;
			List<TRecord> datas = TRecord.GetChildren(rec);
			TRecord find2 = datas.Find(d => folder.Key.Equals(d.アイテム名, StringComparison.OrdinalIgnoreCase));
			if (find2 != null)
			{
				return find2;
			}
			else
			{
				RootEnum csidl = SpecialTypeToRootEnum(StringToSpecialType(folder.Key));
				return RecordRegistration(find, csidl, folder.Key, ItemEnum.Dir, folder.Value, null, null, log);
			}
		}

		/// <summary>
		/// Accepts only these exact spellings; any other string, including all-caps, falls back to
		/// Desktop.
		/// </summary>
		SpecialType StringToSpecialType(string s)
		{
			switch (s)
			{
				case "desktop": case "Desktop": return SpecialType.Desktop;
				case "document": case "Document": return SpecialType.Documents;
				case "picture": case "Picture": return SpecialType.Pictures;
				case "music": case "Music": return SpecialType.Music;
				case "video": case "Video": return SpecialType.Videos;
				case "download": case "Download": return SpecialType.Downloads;
				default: return SpecialType.Desktop;
			}
		}

		RootEnum SpecialTypeToRootEnum(SpecialType st)
		{
			switch (st)
			{
				case SpecialType.Desktop: return RootEnum.FOLDERID_Desktop;
				case SpecialType.Documents: return RootEnum.FOLDERID_Documents;
				case SpecialType.Pictures: return RootEnum.FOLDERID_Pictures;
				case SpecialType.Music: return RootEnum.FOLDERID_Musics;
				case SpecialType.Videos: return RootEnum.FOLDERID_Videos;
				case SpecialType.Downloads: return RootEnum.FOLDERID_Downloads;
				default: return RootEnum.NONE;
			}
		}

		/// <summary>
		/// Non-numeric input gives null; numeric input is named by the int overload.
		/// </summary>
		string SpecialTypeToName(string x)
		{
			int i;
			if (Int32.TryParse(x, out i))
			{
				return SpecialTypeToName(i);
			}
			return null;
		}

		/// <summary>
		/// Gives the lowercase names used for home children; values outside the six types give
		/// null.
		/// </summary>
		string SpecialTypeToName(int n)
		{
			switch ((SpecialType)n)
			{
				case SpecialType.Desktop: return "desktop";
				case SpecialType.Documents: return "document";
				case SpecialType.Pictures: return "picture";
				case SpecialType.Music: return "music";
				case SpecialType.Videos: return "video";
				case SpecialType.Downloads: return "download";
				default: return null;
			}
		}

		/// <summary>
		/// Only the first character is read, uppercased, and counted from 1 for A: 'C' is 67, and
		/// 67 - 65 + 1 = 3.
		/// </summary>
		RootEnum CSIDLfromDriveLetter(string root)
		{
			var strs = root[0].ToString().ToUpper().ToCharArray();
			var c = strs[0];
			int i = c;
			RootEnum csidl = (RootEnum)(i - 65 + 1);
			return csidl;
		}

		TRecord Get目的地(TRecord root, string 目的地, TClient.TServiceDB.TLog log)
		{
			return Get目的地(root, 目的地, root.ローカル絶対パス, log);
		}

		TRecord Get目的地(TRecord parent, string 目的地, string 処理中path, TClient.TServiceDB.TLog log)
		{
			// The target must begin with the path already processed. The remainder is split on
			// directory separators, and a leading empty segment from the separator is skipped, so
			// each call goes down exactly one level.
			var rest = 目的地.Substring(処理中path.Length);

				string[] names = rest.Split(new string[] { Path.DirectorySeparatorChar.ToString() }, StringSplitOptions.None);

				string nextpath = 処理中path;
				string childDisp = "";

				// そんな状況あるのか分からないが、、書いておこう。
				if (names.Length == 1 && names[0] != "")
				{
					childDisp = names[0];
					nextpath = Path.Combine(処理中path, names[0]);
				}
				else if (names.Length > 1)
				{
					childDisp = names[0] != ""? names[0] : names[1];
					nextpath = Path.Combine(処理中path, names[0] != "" ? names[0] : names[1]);
				}
				else
				{
					// names.Length == 1 && names[0] == ""
					return parent;
				}

				RootEnum csidl = parent.ルート種類;

				foreach (var kvp in ExceptionFolders)
				{
					if (nextpath.Equals(kvp.Value, StringComparison.OrdinalIgnoreCase))
					{
						// 対象外は処理しない
						return null;
					}
				}

				var find = new TRecord();
				find.ペアレントID = parent.ID;
				var datas = TRecord.GetChildren(find);
				foreach (TRecord data in datas)
				{
					// A child whose path equals the next segment's path is reused, the target
					// itself or an intermediate folder that is gone down through.
					if (nextpath.Equals(data.ローカル絶対パス, StringComparison.OrdinalIgnoreCase))
					{
						return nextpath == 目的地 ? data : Get目的地(data, 目的地, nextpath, log);
					}
				}

					// No existing child matched, so the segment is registered as a new Dir with
					// the parent's root kind.
					var child = RecordRegistration(parent, csidl, childDisp, ItemEnum.Dir, nextpath, null, null, log);

				if (nextpath == 目的地)
				{
					return child;
				}
				else
				{
					try
					{
						return Get目的地(child, 目的地, nextpath, log);
					}
					catch (UnauthorizedAccessException error)
					{
						log.WriteLog(child.ID, TClient.TServiceDB.TLog.StatusEnum.エラー発生, error.Message);
					}
					return null;
				}
		}

		/// <summary>
		/// Callers return at once when this is true, leaving the current scan partly done.
		/// </summary>
		static bool 中断確認()
		{
			if (MainLoop.is終了フラグ() || TBreak.IsBreak())
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Maps a known-folder GUID, user or public variant, to the lowercase home name; unknown
		/// GUIDs give an empty string.
		/// </summary>
		static string CSIDLToName(Guid csidl)
		{
			if (csidl == KnownFolder.FOLDERID_Desktop || csidl == KnownFolder.FOLDERID_PublicDesktop) 
			{ return "desktop"; }
			if (csidl == KnownFolder.FOLDERID_Documents || csidl == KnownFolder.FOLDERID_PublicDocuments) 
			{ return "document"; }
			if (csidl == KnownFolder.FOLDERID_Pictures || csidl == KnownFolder.FOLDERID_PublicPictures) 
			{ return "picture"; }
			if (csidl == KnownFolder.FOLDERID_Music || csidl == KnownFolder.FOLDERID_PublicMusic) 
			{ return "music"; }
			if (csidl == KnownFolder.FOLDERID_Videos || csidl == KnownFolder.FOLDERID_PublicVideos) 
			{ return "video"; }
			if (csidl == KnownFolder.FOLDERID_Downloads || csidl == KnownFolder.FOLDERID_PublicDownloads)
			{ return "download"; }
			return "";
		}

		/// <summary>
		/// Returns false and leaves paths untouched when s is not a number or not one of the six
		/// types. Otherwise it replaces paths with every non-null value whose key equals the
		/// capitalized name, compared case-sensitively.
		/// </summary>
		static bool StatusToFolderPaths(string s, List<KeyValuePair<string, string>> KnownFolders, ref string[] paths)
		{
			int intspecial;
			var paths1 = new List<string>();
			
			string special;
			if (Int32.TryParse(s, out intspecial))
			{
						string x;
						switch ((SpecialType)intspecial)
						{
							case SpecialType.Desktop: x = "Desktop"; break;
							case SpecialType.Documents: x = "Documents"; break;
							case SpecialType.Pictures: x = "Pictures"; break;
							case SpecialType.Music: x = "Music"; break;
							case SpecialType.Videos: x = "Videos"; break;
							case SpecialType.Downloads: x = "Downloads"; break;
							default: return false;
						}
						special = x;
			}
			else
			{
				return false;
			}

				List<KeyValuePair<string, string>> matches = KnownFolders.FindAll(x => x.Key == special);
				foreach (KeyValuePair<string, string> match in matches)
				{
					if (match.Value != null)
					{
						paths1.Add(match.Value);
					}
				}
				paths = paths1.ToArray();
				return true;
		}

		/// <summary>
		/// Maps a SpecialFolderEnum value to the RootEnum member of the same name; anything else
		/// gives NONE.
		/// </summary>
		static RootEnum CSIDLTranslator(int csidl)
		{
			switch ((SpecialFolderEnum)csidl)
			{
				case SpecialFolderEnum.CSIDL_DESKTOP: return RootEnum.CSIDL_DESKTOP;
				case SpecialFolderEnum.CSIDL_PERSONAL: return RootEnum.CSIDL_PERSONAL;
				case SpecialFolderEnum.CSIDL_FAVORITES: return RootEnum.CSIDL_FAVORITES;
				case SpecialFolderEnum.CSIDL_MYMUSIC: return RootEnum.CSIDL_MYMUSIC;
				case SpecialFolderEnum.CSIDL_MYVIDEO: return RootEnum.CSIDL_MYVIDEO;
				case SpecialFolderEnum.CSIDL_DESKTOPDIRECTORY: return RootEnum.CSIDL_DESKTOPDIRECTORY;
				case SpecialFolderEnum.CSIDL_COMMON_DESKTOPDIRECTORY: return RootEnum.CSIDL_COMMON_DESKTOPDIRECTORY;
				case SpecialFolderEnum.CSIDL_APPDATA: return RootEnum.CSIDL_APPDATA;
				case SpecialFolderEnum.CSIDL_LOCAL_APPDATA: return RootEnum.CSIDL_LOCAL_APPDATA;
				case SpecialFolderEnum.CSIDL_COMMON_FAVORITES: return RootEnum.CSIDL_COMMON_FAVORITES;
				case SpecialFolderEnum.CSIDL_COMMON_APPDATA: return RootEnum.CSIDL_COMMON_APPDATA;
				case SpecialFolderEnum.CSIDL_MYPICTURES: return RootEnum.CSIDL_MYPICTURES;
				case SpecialFolderEnum.CSIDL_COMMON_DOCUMENTS: return RootEnum.CSIDL_COMMON_DOCUMENTS;
				case SpecialFolderEnum.CSIDL_COMMON_MUSIC: return RootEnum.CSIDL_COMMON_MUSIC;
				case SpecialFolderEnum.CSIDL_COMMON_PICTURES: return RootEnum.CSIDL_COMMON_PICTURES;
				case SpecialFolderEnum.CSIDL_COMMON_VIDEO: return RootEnum.CSIDL_COMMON_VIDEO;
				default: return RootEnum.NONE;

			}
		}

		/// <summary>
		/// An unrecognised GUID throws ArgumentException here instead of returning a default.
		/// </summary>
		static SpecialType KnownFolderToSpecialType(Guid known)
		{
			if (known == KnownFolder.FOLDERID_Desktop || known == KnownFolder.FOLDERID_PublicDesktop)
			{ return SpecialType.Desktop; }
			else if (known == KnownFolder.FOLDERID_Documents || known == KnownFolder.FOLDERID_PublicDocuments) 
			{ return SpecialType.Documents; }
			else if (known == KnownFolder.FOLDERID_Pictures || known == KnownFolder.FOLDERID_PublicPictures) 
			{ return SpecialType.Pictures; }
			else if (known == KnownFolder.FOLDERID_Music || known == KnownFolder.FOLDERID_PublicMusic) 
			{ return SpecialType.Music; }
			else if (known == KnownFolder.FOLDERID_Videos || known == KnownFolder.FOLDERID_PublicVideos) 
			{ return SpecialType.Videos; }
			else if (known == KnownFolder.FOLDERID_Downloads || known == KnownFolder.FOLDERID_PublicDownloads) 
			{ return SpecialType.Downloads; }
			throw new ArgumentException();
		}

		/// <summary>
		/// Maps user and public variants alike onto RootEnum; an unknown GUID gives NONE.
		/// </summary>
		static RootEnum CSIDLTranslator(Guid csidl)
		{
			if (csidl == KnownFolder.FOLDERID_Desktop || csidl == KnownFolder.FOLDERID_PublicDesktop)
			{ return RootEnum.FOLDERID_Desktop; }
			else if (csidl == KnownFolder.FOLDERID_Documents || csidl == KnownFolder.FOLDERID_PublicDocuments)
			{ return RootEnum.FOLDERID_Documents; }
			else if (csidl == KnownFolder.FOLDERID_Pictures || csidl == KnownFolder.FOLDERID_PublicPictures) 
			{ return RootEnum.FOLDERID_Pictures; }
			else if (csidl == KnownFolder.FOLDERID_Music || csidl == KnownFolder.FOLDERID_PublicMusic) 
			{ return RootEnum.FOLDERID_Musics; }
			else if (csidl == KnownFolder.FOLDERID_Videos || csidl == KnownFolder.FOLDERID_PublicVideos) 
			{ return RootEnum.FOLDERID_Videos; }
			else if (csidl == KnownFolder.FOLDERID_Downloads || csidl == KnownFolder.FOLDERID_PublicDownloads) 
			{ return RootEnum.FOLDERID_Downloads; }

			return RootEnum.NONE;
		}

		/// <summary>
		/// The server path extends the parent's by "/" + name (for example, "/x" and "c" give
		/// "/x/c"), and the computer name is copied. The row starts marked for processing and not
		/// deleted, and it is written before logging so that its ID exists. Only statuses other
		/// than Root, File and Dir get a log entry.
		/// </summary>
		static TRecord RecordRegistration(TRecord parent, RootEnum RootKind, string name, ItemEnum status, string LocalPath,
			Nullable<long> size, Nullable<DateTime> update, TClient.TServiceDB.TLog log)
		{
			var data = new TRecord();
			data.ペアレントID = parent.ID;
			data.ルート種類 = RootKind;
			data.コンピュータ名 = parent.コンピュータ名;
			data.アイテム名 = name;
			data.アイテムステータス = status;
			data.ローカル絶対パス = LocalPath;
			data.サーバパス = parent.サーバパス + "/" + name;
			data.サイズ = size;
			data.更新日時 = update;
			data.処理対象フラグ = true;
			data.サーバ削除フラグ = false;
			data.削除フラグ = false;
			data.Write();

			switch (status)
			{
				case ItemEnum.Root:
				case ItemEnum.File:
				case ItemEnum.Dir:
					break;
				default:
					log.WriteLog(data.ID, TClient.TServiceDB.TLog.StatusEnum.レコードにルートを追加, "");
					break;
			}

			TCurrentStatus.FileScanCount();
			return data;
		}

		/// <summary>
		/// Writes through DummyWrite with no parent id, marked deleted and not for processing. A
		/// null Item names the row after ComputerName, while the server path still appends "/" +
		/// Item.
		/// </summary>
		static TRecord DummyRecord(string LocalPath, string ServerPath, string ComputerName,
		 string Item, ItemEnum ItemStat)
		{
			var data = new TRecord();
			data.サーバパス = ServerPath + "/" + Item;
			data.コンピュータ名 = ComputerName;
			data.ルート種類 = RootEnum.NONE;
			data.ローカル絶対パス = LocalPath;
			data.アイテム名 = (Item == null) ? ComputerName : Item;
			data.アイテムステータス = ItemStat;
			data.処理対象フラグ = false;
			data.サーバ削除フラグ = false;
			data.削除フラグ = true;
			data.DummyWrite();

			return data;
		}
	}

}
