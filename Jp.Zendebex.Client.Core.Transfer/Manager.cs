/*
 * Stores transfer-task settings, run state and logs in two SQLite files in the core's current
 * database folder: master.db holds KeyValueStore, SpecialFolders, Tasks, TasksChild, Log,
 * LogDetail and CurrentStatus, and transaction.db holds the record rows that log entries point to.
 * PrepareSchema must run before the other calls, because it creates the folder, seeds any missing
 * file from an embedded resource and walks both schema versions. The public methods that touch a
 * database open their own connection for the call and close it in finally. Helpers that take a
 * SQLiteConnection work on the caller's open connection, so CommitTask's single transaction covers
 * the Tasks row, its TasksChild rows, the log rows and the notification flag. UpdateTasks purges
 * absent tasks, refreshes special folder paths and then commits each task, while GetStatus and
 * GetLogs read that state back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Jp.Zendebex.Client.Core.Model;
using Jp.Zendebex.Client.Core;
using System.Diagnostics.Contracts;
using System.Linq;
using Task = Jp.Zendebex.Client.Core.Model.Task;
using System.Data.SQLite;
using System.Data;
using System.Data.Common;

namespace Jp.Zendebex.Client.Core.Transfer
{
	// App用データベースの実装
	public class Manager
		:
		TransferManager
	{
		/// <summary>
		/// File names of the two databases, joined onto Core.CurrentDatabasePath; the embedded
		/// resources used for seeding carry the same file names.
		/// </summary>
		public readonly static string MasterDatabase = "master.db";
		public readonly static string TransactionDatabase = "transaction.db";

		/// <summary>
		/// Each get rebuilds the string from CurrentDatabasePath, so it follows any change of the
		/// current database folder without caching a stale path.
		/// </summary>
		public string ConStrMasterDatabase
		{
			get
			{
				return BuildConnectionString(MasterDatabase);
			}
		}

		/// <summary>
		/// Within this class only GetLogDetail reads through this string, to fetch record paths
		/// from the transaction database.
		/// </summary>
		public string ConStrTransactionDatabase
		{
			get
			{
				return BuildConnectionString(TransactionDatabase);
			}
		}

		/// <summary>
		/// DbConnectionStringBuilder quotes the path when it holds characters such as ';' or '=',
		/// so any folder name still gives a well-formed connection string.
		/// </summary>
		private string BuildConnectionString(string filename)
		{
			DbConnectionStringBuilder sb = new DbConnectionStringBuilder();
			// The file name is joined onto the current database folder, so the folder must be set
			// before any connection is built.
			sb["data source"] = Path.Combine(this.Core.CurrentDatabasePath, filename);
			// Pooling lets the many short open/close cycles in this class reuse physical
			// connections instead of reopening the file each time.
			sb["pooling"] = true;
			return sb.ConnectionString;
		}




		#region InstanceManager

		/// <summary>
		/// Only delegates to the base and logs; no folder or database is touched here, so
		/// PrepareSchema still has to run before any database call.
		/// </summary>
		public override void Initialize(InstanceManager core)
		{
			base.Initialize(core);
			base.Log.Debug("initialized");
		}


		/// <summary>
		/// Order matters: the folder must exist before either file is copied, and both files must
		/// be in place before DBSchema opens them, so the versions come from the seeded
		/// KeyValueStore tables.
		/// </summary>
		public override void PrepareSchema()
		{

			// フォルダがなかったときの初期化
			if (!Directory.Exists(this.Core.CurrentDatabasePath))
			{
				Directory.CreateDirectory(this.Core.CurrentDatabasePath);
			}


			// ファイルがなかったときの初期化
			var tsPath = Path.Combine(
				this.Core.CurrentDatabasePath, TransactionDatabase
				);

			// The embedded template is copied only when the file is absent, so an existing
			// database is never overwritten.
			if (!File.Exists(tsPath))
			{
				// GetManifestResourceStream returns null when no resource has this exact name, in
				// which case st.Length below throws, so the name must match the embedded file.
				using (Stream st =
				Assembly.GetExecutingAssembly().GetManifestResourceStream
				("Jp.Zendebex.Client.Core.Transfer.Resources.transaction.db")
				)
				{
					// FileMode.Create truncates an existing file, which is why this only runs
					// inside the File.Exists check.
					using (FileStream fs = File.Open(tsPath, FileMode.Create))
					{
						// The whole resource is read into memory and written in one call.
						byte[] buf = new byte[st.Length];
						st.Read(buf, 0, (int)st.Length);
						fs.Write(buf, 0, (int)st.Length);
					}
				}
			}




			// ファイルがなかったときの初期化
			var mPath = Path.Combine(
				this.Core.CurrentDatabasePath, MasterDatabase
				);

			// Same seeding as for the transaction database, applied to master.db, which every
			// settings and task method reads.
			if (!File.Exists(mPath))
			{
				using (Stream st =
				Assembly.GetExecutingAssembly().GetManifestResourceStream
				("Jp.Zendebex.Client.Core.Transfer.Resources.master.db")
				)
				{
					using (FileStream fs = File.Open(mPath, FileMode.Create))
					{
						byte[] buf = new byte[st.Length];
						st.Read(buf, 0, (int)st.Length);
						fs.Write(buf, 0, (int)st.Length);
					}
				}
			}

			// スキーマの更新
			// コア上のスキーマと比較して
			// 古かったらスキーマ更新処理を呼ぶ
			{
				// Both files are walked toward the same program version, each starting from the
				// version stored in its own KeyValueStore.
				long v = this.Core.CurrentDatabaseVersion;

				{
					var localDatabase = Path.Combine(Core.CurrentDatabasePath, MasterDatabase);
					SchemaSettingUpdate(localDatabase, v);
				}

				{
					var localDatabase = Path.Combine(Core.CurrentDatabasePath, TransactionDatabase);
					SchemaRecordUpdate(localDatabase, v);
				}
			}

		}

		/// <summary>
		/// Walks from the stored version up to the program version. Only versions 1–3 are acted on,
		/// and version i selects the step i-1, so version 1 selects SCHEMA1toSCHEMA2.
		/// </summary>
		static void SchemaSettingUpdate(string dbpath, long PrgSchema)
		{
			// Example: a stored 1 with program version 3 visits i=1 (SCHEMA1toSCHEMA2) and i=2
			// (SCHEMA2toSCHEMA3); a stored 0 also visits i=0 but skips it as below
			// SCHEMA_MIN_VERSION, and a stored version at or above the program version visits
			// nothing.
			var DbVer = DBSchema(dbpath);
			for (long i = DbVer; i < PrgSchema; i++)
			{
				if (i <= SCHEMA_MAX_VERSION && i >= SCHEMA_MIN_VERSION)
				{
					switch (i - 1)
					{
						case SCHEMA1toSCHEMA2:
							break;
						case SCHEMA2toSCHEMA3:
							break;
						case SCHEMA3toSCHEMA4:
							break;
					}

				}
			}
		}


		/// <summary>
		/// Same version walk as SchemaSettingUpdate, applied to the transaction database, which
		/// keeps its own stored Schema value.
		/// </summary>
		static void SchemaRecordUpdate(string dbpath, long PrgSchema)
		{
			var DbVer = DBSchema(dbpath);
			for (long i = DbVer; i < PrgSchema; i++)
			{
				if (i <= SCHEMA_MAX_VERSION && i >= SCHEMA_MIN_VERSION)
				{
					switch (i - 1)
					{
						case SCHEMA1toSCHEMA2:
							break;
						case SCHEMA2toSCHEMA3:
							break;
						case SCHEMA3toSCHEMA4:
							break;
					}
				}
			}
		}

		private static long DBSchema(string db)
		{
			// Unlike the strings from BuildConnectionString, this one is built by concatenation
			// from a full file path and sets no pooling key.
			using (SQLiteConnection conn = new SQLiteConnection("data source=" + db))
			{
				try
				{
					conn.Open();
					using (SQLiteCommand cmd = conn.CreateCommand())
					{
						cmd.CommandText = "select value from KeyValueStore where key=@key";

						SQLiteParameter p1 = new SQLiteParameter("@key", DbType.String);
						cmd.Parameters.Add(p1);
						p1.Value = "Schema";

						// ExecuteScalar gives null when there is no Schema row; the string cast
						// keeps that null, and TryParse then fails.
						var r = (string)cmd.ExecuteScalar();

						var rl = 0L;
						if (Int64.TryParse(r, out rl))
						{
							return rl;
						}
						// A missing or non-numeric Schema value counts as version 0.
						return 0L; //0: 古い
					}
				}
				finally
				{
					conn.Close();
				}
			}
		}

		/// <summary>
		/// Convert.ToInt32 throws on a Break value that is text but not a number, so only numeric
		/// values or a missing row give a result.
		/// </summary>
		public override bool IsWorking()
		{
			using (SQLiteConnection conn = new SQLiteConnection(ConStrMasterDatabase))
			{
				try
				{
					conn.Open();
					using (SQLiteCommand cmd = conn.CreateCommand())
					{
						cmd.CommandText = "select Value from KeyValueStore where Key=@key";

						SQLiteParameter p1 = new SQLiteParameter("@key", DbType.String);
						cmd.Parameters.Add(p1);
						p1.Value = "Break";

						var value = cmd.ExecuteScalar();
						// Break=0 means working. SuspendWork writes 1 and ResumeWork writes 0, and
						// a missing value converts to 0.
						return Convert.ToInt32(value) == 0;
					}
				}
				finally
				{
					conn.Close();
				}
			}
		}

		public override void SuspendWork()
		{
			// Writes 1 through SuspendResumeWork; IsWorking reports false from then until
			// ResumeWork writes 0.
			SuspendResumeWork(1);
		}

		public override void ResumeWork()
		{
			SuspendResumeWork(0);
		}

		/// <summary>
		/// Example: a stored 2 converts to SpeedEnum.Slow and is returned as SpeedKind.Slow;
		/// UpdateSpeed writes the same numbers through SpeedKind2SpeedEnum.
		/// </summary>
		public override SpeedKind GetSpeed()
		{
			using (SQLiteConnection conn = new SQLiteConnection(ConStrMasterDatabase))
			{
				try
				{
					conn.Open();
					using (SQLiteCommand cmd = conn.CreateCommand())
					{
						cmd.CommandText = "select Value from KeyValueStore where Key=@key";

						SQLiteParameter p1 = new SQLiteParameter("@key", DbType.String);
						cmd.Parameters.Add(p1);
						p1.Value = "Speed";

						var r = cmd.ExecuteScalar();
						// A missing or null Speed value converts to 0 and reads as Fast. Numbers
						// outside 0–3 throw.
						SpeedEnum value = (SpeedEnum)Convert.ToInt32(r);

						switch (value)
						{
							case SpeedEnum.Fast:
								return SpeedKind.Fast;
							case SpeedEnum.Middle:
								return SpeedKind.Middle;
							case SpeedEnum.Slow:
								return SpeedKind.Slow;
							case SpeedEnum.VerySlow:
								return SpeedKind.VerySlow;
							default:
								throw new ArgumentOutOfRangeException();
						}

					}
				}
				finally
				{
					conn.Close();
				}
			}
		}

		/// <summary>
		/// Like SuspendResumeWork, this only changes an existing Speed row; if the row is absent
		/// nothing is written and no error is raised.
		/// </summary>
		public override void UpdateSpeed(SpeedKind kind)
		{
			using (SQLiteConnection conn = new SQLiteConnection(ConStrMasterDatabase))
			{
				try
				{
					conn.Open();
					using (SQLiteCommand cmd = conn.CreateCommand())
					{
						cmd.CommandText = "update KeyValueStore set Value=@status where Key=@key";

						SQLiteParameter p1 = new SQLiteParameter("@key", DbType.String);
						cmd.Parameters.Add(p1);
						p1.Value = "Speed";

						SQLiteParameter p2 = new SQLiteParameter("@status", DbType.String);
						cmd.Parameters.Add(p2);
						// Example: SpeedKind.VerySlow is stored as 3, which GetSpeed maps back to
						// VerySlow.
						p2.Value = (int)(SpeedKind2SpeedEnum(kind));

						cmd.ExecuteNonQuery();
					}
				}
				finally
				{
					conn.Close();
				}
			}
		}

		/// <summary>
		/// The update touches only an existing Break row; with no such row, zero rows change and
		/// KeyValueStore stays as it was.
		/// </summary>
		private void SuspendResumeWork(long state)
		{
			using (SQLiteConnection conn = new SQLiteConnection(ConStrMasterDatabase))
			{
				try
				{
					conn.Open();
					using (SQLiteCommand cmd = conn.CreateCommand())
					{
						cmd.CommandText = "update KeyValueStore set Value=@status where Key=@key";

						SQLiteParameter p1 = new SQLiteParameter("@key", DbType.String);
						cmd.Parameters.Add(p1);
						p1.Value = "Break";

						SQLiteParameter p2 = new SQLiteParameter("@status", DbType.String);
						cmd.Parameters.Add(p2);
						p2.Value = state;
						cmd.ExecuteNonQuery();
					}
				}
				finally
				{
					conn.Close();
				}
			}
		}

		/// <summary>
		/// Neither opens nor closes the connection it is given, so when called from Logの追加 inside
		/// CommitTask the flag write is part of the same transaction.
		/// </summary>
		static private void UpdateNotification(SQLiteConnection Conn)
		{
			using (SQLiteCommand cmd = Conn.CreateCommand())
			{
				cmd.CommandText = "update KeyValueStore set Value=@status where Key=@key";

				//表示されているビューの更新をかける
				SQLiteParameter p1 = new SQLiteParameter("@key", DbType.String);
				cmd.Parameters.Add(p1);
				p1.Value = "UpdateNotification";
				SQLiteParameter p2 = new SQLiteParameter("@status", DbType.String);
				cmd.Parameters.Add(p2);
				// The flag is set to "1" to ask the displayed view to refresh.
				p2.Value = "1";
				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Completed comes from two KeyValueStore values, while Kind, Prepared and Transfered come
		/// from the single CurrentStatus row with id 1.
		/// </summary>
		public override TransferStatus GetStatus()
		{
			using (SQLiteConnection conn = new SQLiteConnection(ConStrMasterDatabase))
			{
				try
				{
					conn.Open();
					long TransferMaxLogID;
					long UpdateTaskMaxLogID;
					using (SQLiteCommand cmd = conn.CreateCommand())
					{
						cmd.CommandText = "select Value from KeyValueStore where Key=@Key";

						SQLiteParameter p1 = new SQLiteParameter("@Key", DbType.String);
						cmd.Parameters.Add(p1);
						p1.Value = "UpdateTaskMaxLogID";

						var r = (string)cmd.ExecuteScalar();
						// Convert.ToInt64 turns a missing key (null) into 0, so if neither key
						// exists both are 0 and Completed is reported as true.
						UpdateTaskMaxLogID = Convert.ToInt64(r);
					}

					using (SQLiteCommand cmd = conn.CreateCommand())
					{
						cmd.CommandText = "select Value from KeyValueStore where Key=@Key";

						SQLiteParameter p1 = new SQLiteParameter("@Key", DbType.String);
						cmd.Parameters.Add(p1);
						p1.Value = "TransferMaxLogID";

						var r = (string)cmd.ExecuteScalar();
						TransferMaxLogID = Convert.ToInt64(r);
					}

					using (SQLiteCommand cmd = conn.CreateCommand())
					{
						// CurrentStatus is expected to hold a row with id=1. Without it, the
						// method throws.
						cmd.CommandText = "select Count,Max,Status from CurrentStatus where id=1";

						using (SQLiteDataReader reader = cmd.ExecuteReader())
						{
							if (reader.HasRows)
							{
								if (reader.Read())
								{
									var s = new TransferStatus();

									// Both Wait and Completed are reported as Stop.
									switch ((CurrentStatusEnum)reader["Status"])
									{
										case CurrentStatusEnum.Wait:
											s.Kind = TransferStatusKind.Stop;
											break;

										case CurrentStatusEnum.Scan:
											s.Kind = TransferStatusKind.Prepare;
											break;

										case CurrentStatusEnum.Transfer:
											s.Kind = TransferStatusKind.Transfer;
											break;

										case CurrentStatusEnum.Completed:
											s.Kind = TransferStatusKind.Stop;
											break;

										default:
											throw new ArgumentOutOfRangeException();
									}

									// Completed is true when the last log written by Logの追加
									// (UpdateTaskMaxLogID) matches TransferMaxLogID, so any later
									// CommitTask makes it false until that second key catches up.
									s.Completed = UpdateTaskMaxLogID == TransferMaxLogID;
									// Max is read as the prepared total and Count as the number
									// transferred; both are unboxed as long, so a NULL in either
									// column throws.
									s.Prepared = (long)reader["max"];
									s.Transfered = (long)reader["count"];

									return s;
								}
								else
								{
									throw new Exception("DB読み取り失敗");
								}
							}
							else
							{
								throw new Exception("DB読み取り失敗");
							}
						}
					}
				}
				finally
				{
					conn.Close();
				}
			}
		}

		/// <summary>
		/// Adding a step means a new constant and raising SCHEMA_MAX_VERSION to that step plus one,
		/// otherwise the walks never reach the new case.
		/// </summary>
		const long SCHEMA_MAX_VERSION = SCHEMA3toSCHEMA4 + 1;
		const long SCHEMA_MIN_VERSION = SCHEMA1toSCHEMA2 + 1;

		/// <summary>
		/// Each step constant equals the stored version it upgrades from minus one, which is why
		/// the walks switch on i - 1.
		/// </summary>
		const long SCHEMA1toSCHEMA2 = 0;
		const long SCHEMA2toSCHEMA3 = 1;
		const long SCHEMA3toSCHEMA4 = 2;

		// タスク構造体が渡されて、保存する
		public override void UpdateTasks(IList<Task> tasks)
		{
			// 無いタスクのデータを削除する
			// この時点でタスクが無くなっていたら消す
			//【プログラム仕様】30
			無くなっているタスクを削除する(tasks);

			// The special folder pass uses one connection with no transaction: for each folder
			// kind, one existence query and then one update or insert.
			var em = new EnvironmentManager();
			using (SQLiteConnection conn = new SQLiteConnection(ConStrMasterDatabase))
			{
				try
				{
					conn.Open();

					//Specialフォルダの更新作業
					foreach (KnownFolderKind k in Kind<KnownFolderKind>.Values)
					{
						// The folder kind's Name is the SpecialFolders key, so each kind keeps
						// exactly one row across repeated calls.
						var key = k.Name;
						var path = em.GetKnownFolderPath(k);
						//insert or update が同時にできないのでupdateして、無かったらインサートを行うようにしている
						bool rowExists = false;
						// Existence is checked first, then either an update or an insert is
						// chosen.
						using (var cmd = conn.CreateCommand())
						{
							cmd.CommandText = "select * from SpecialFolders where key=@key";

							SQLiteParameter p1 = new SQLiteParameter("@key", DbType.String);
							cmd.Parameters.Add(p1);
							p1.Value = key;

							using (var reader = cmd.ExecuteReader())
							{
								if (reader.HasRows)
								{
									rowExists = true;   //個数1以上
								}
							}

						}


						using (var cmd = conn.CreateCommand())
						{
							if (rowExists)
							{
								cmd.CommandText = "update SpecialFolders set value=@value where key=@key";
							}
							else
							{
								cmd.CommandText = "insert into SpecialFolders (key, value) values (@key, @value)";
							}

							SQLiteParameter p1 = new SQLiteParameter("@key", DbType.String);
							cmd.Parameters.Add(p1);
							p1.Value = key;

							SQLiteParameter p2 = new SQLiteParameter("@value", DbType.String);
							cmd.Parameters.Add(p2);
							// A folder with no path is stored as NULL.
							p2.Value = (object)path ?? DBNull.Value;

							cmd.ExecuteNonQuery();

						}
					}
				}
				finally
				{
					conn.Close();
				}
			}

			// Each CommitTask opens its own connection and transaction, so an exception on one
			// task leaves the earlier tasks committed; new tasks get their TaskId written back
			// here, after the purge above has already run on the old ids.
			foreach (var t in tasks)
			{
				this.CommitTask(t);
			}



		}



		private void 無くなっているタスクを削除する(IEnumerable<Task> tasks)
		{
			var sb = new StringBuilder();
			var ids = new List<string>();
			foreach (var t in tasks)
			{
				if (!string.IsNullOrEmpty(t.TaskId))
				{
					if (sb.Length == 0)
					{
						sb.Append("@id" + ids.Count);
					}
					else
					{
						sb.Append(",");
						sb.Append("@id" + ids.Count);
					}
					ids.Add(t.TaskId);
				}
			}



			using (SQLiteConnection conn = new SQLiteConnection(ConStrMasterDatabase))
			{
				try
				{
					conn.Open();
					using (SQLiteCommand cmd = conn.CreateCommand())
					{
						// The parameters are added once and stay on the command, so both
						// statements below bind the same ids.
						for (int i = 0; i < ids.Count; i++)
						{
							SQLiteParameter p = new SQLiteParameter("@id" + i, DbType.Int64);
							cmd.Parameters.Add(p);
							p.Value = ids[i];
						}

						// Child rows are removed before their parents; with no ids the list is
						// empty, and SQLite treats NOT IN () as true for every row, so both tables
						// are emptied.
						cmd.CommandText = "delete from TasksChild where taskid not in (" + sb.ToString() + ")";
						cmd.ExecuteNonQuery();

						cmd.CommandText = "delete from Tasks where id not in (" + sb.ToString() + ")";
						cmd.ExecuteNonQuery();
					}
				}
				finally
				{
					conn.Close();
				}
			}
		}

		public void CommitTask(Task task)
		{

			long taskId = 0;
			// A TaskId that is null or not numeric parses as 0, which takes the new-task path.
			if (!long.TryParse(task.TaskId, out taskId))
			{
				taskId = 0;
			}

			using (SQLiteConnection conn = new SQLiteConnection(ConStrMasterDatabase))
			{
				try
				{
					conn.Open();
					// Taskテーブル、Taskchildテーブルに登録/変更を行う

					using (var trans = conn.BeginTransaction())
					{
						// Everything in this block shares one transaction, so an exception from
						// any helper rolls back the task row, its child rows and the log entries
						// together before being rethrown.
						try
						{
							// A new task gets its Tasks row and TasksChild rows from タスク新規作成,
							// which also writes the new id into task.TaskId, and then one log
							// entry.
							if (taskId == 0)
							{
								// レコードの新規登録
								long id = タスク新規作成(task, default(long?), conn);
								Logの追加(conn, id);
							}
							else
							{
								//既存のタスクが存在するときは更新作業を行う

								switch (既存タスクの処理(task, conn, taskId))
								{
									// The id is not in Tasks, so a fresh row with a new id is
									// created instead.
									case 既存タスクの処理ResultEnum.新規で作り直し:
										{
											long id = タスク新規作成(task, default(long?), conn);
											Logの追加(conn, id);
											break;
										}
									case 既存タスクの処理ResultEnum.更新:
										// On 更新 the Tasks row has already been rewritten by
										// 既存タスクの処理, so only the folder list is rebuilt here: every
										// old child row is dropped and the current locations are
										// reinserted, even if they are unchanged.
										TaskChildの削除(conn, taskId);
										taskchildの新規作成(task, conn, taskId);
										Logの追加(conn, taskId);
										break;

									case 既存タスクの処理ResultEnum.更新不要:
										// Task settings are unchanged, but a changed folder list
										// still replaces all child rows and adds a log entry.
										var samesFlag = taskchildの比較(task, conn, taskId);
										if (!samesFlag)
										{
											TaskChildの削除(conn, taskId);
											taskchildの新規作成(task, conn, taskId);
											Logの追加(conn, taskId);
										}

										break;

									default:
										throw new ArgumentOutOfRangeException();
								}

							}
							trans.Commit();
						}
						catch
						{
							trans.Rollback();
							throw;
						}
					}

				}
				finally
				{
					conn.Close();
				}
			}



		}

		/// <summary>
		/// Outcome of 既存タスクの処理 that CommitTask switches on: insert the task afresh, rewrite its
		/// row, or leave the Tasks row as it is.
		/// </summary>
		public enum 既存タスクの処理ResultEnum
		{
			新規で作り直し,
			更新,
			更新不要
		}


		private static bool taskchildの比較(Task task, SQLiteConnection conn, long taskid)
		{
			#region ■1.1.なんかのデータを見て、比較する


			// Both sides are reduced to "token,serverpath" strings; e.g. a stored path "1" with
			// ServerPath "/a" and a Document location with RepositoryPath "/a" both become
			// "**Documents,/a".
			var dbtaskinfo = TaskChildからの取り出し(conn, taskid);

			var mytaskinfo = Task変数からの取り出し(task.Locations);

			// A duplicated location counts twice on each side, so differing multiplicities show up
			// as differing counts before the pairwise check.
			if (dbtaskinfo.Count != mytaskinfo.Count)
			{
				return false;
			}

			// Both lists are sorted and built in the same "localpart,serverpath" form, so an equal
			// count and equal entries at each index means the same set of folders, in any order.
			for (int i = 0; i < dbtaskinfo.Count; i++)
			{
				if (dbtaskinfo[i] != mytaskinfo[i])
				{
					return false;
				}
			}
			return true;

			#endregion
		}



		/// <summary>
		/// Compares direction, interval and repository of the stored row with the task; if any
		/// differs, those three columns are rewritten in place and 更新 is returned, keeping the
		/// row's id, name, procflag and force.
		/// </summary>
		private static 既存タスクの処理ResultEnum 既存タスクの処理(Task task, SQLiteConnection conn, long taskid)
		{
			using (SQLiteCommand cmd = conn.CreateCommand())
			{
				cmd.CommandText = "select * from Tasks where id=@id";

				SQLiteParameter p1 = new SQLiteParameter("@id", DbType.Int64);
				cmd.Parameters.Add(p1);
				p1.Value = taskid;

				using (SQLiteDataReader reader = cmd.ExecuteReader())
				{
					// No row with this id leads CommitTask to insert the task afresh under a new
					// id rather than reuse the old one.
					if (!reader.HasRows)
					{
						return 既存タスクの処理ResultEnum.新規で作り直し;
					}

					if (!reader.Read())
					{
						return 既存タスクの処理ResultEnum.新規で作り直し;
					}

					long? freq = null;
					if (reader["freq"] != DBNull.Value)
					{
						// freq is NULL for OneShot tasks, so it is kept as a nullable long for the
						// comparison below.
						freq = (long)reader["freq"];
					}


					var UpDownStatus = (long)reader["UpDownStatus"];

					// Only 0 means upload; any other stored value reads as download.
					var UpDownkind = UpDownStatus == 0 //0アップ 違かったら、ダウンロード
						? DirectionKind.Upload : DirectionKind.Download;

					// A NULL repositoryid becomes null, which compares equal to a null
					// task.RepositoryId in the string check below.
					var repositoryId = reader["repositoryid"] == DBNull.Value ? null : (string)reader["repositoryid"];

					// Example: stored UpDownStatus 1, freq 60 and the same repository against a
					// Download task with IntervalMinutes 60 returns 更新不要; an interval of 30 falls
					// through to the update.
					if (!(UpDownkind != task.Direction))
					{
						// A OneShot task is stored with a NULL freq, as in タスク新規作成.
						var taskFreq = task.Continuity == ContinuityKind.OneShot ? null : task.IntervalMinutes;

						// Nullable comparison: two nulls count as equal, and a null never equals a
						// number. Direction, interval and repository must all match to skip the
						// update.
						if (!(taskFreq != freq) && taskFreq.HasValue == freq.HasValue && !(repositoryId != task.RepositoryId))
						{
							//更新の必要がない
							return 既存タスクの処理ResultEnum.更新不要;
						}
					}


					//何かが更新されていたら、表に対する更新をかける
					using (SQLiteCommand cmdwrite = conn.CreateCommand())
					{
						cmdwrite.CommandText =
							"update tasks set UpDownStatus =@UpDownStatus, freq=@freq, repositoryid=@repositoryid where id=@id";

						SQLiteParameter p1w = new SQLiteParameter("@id", DbType.Int64);
						cmdwrite.Parameters.Add(p1w);
						p1w.Value = taskid;

						SQLiteParameter p2w = new SQLiteParameter("@freq", DbType.Int64);
						cmdwrite.Parameters.Add(p2w);
						// Encoded the same way as in タスク新規作成, so the next comparison sees equal
						// values and reports 更新不要.
						p2w.Value = task.Continuity == ContinuityKind.OneShot ? null : task.IntervalMinutes;

						SQLiteParameter p3w = new SQLiteParameter("@UpDownStatus", DbType.Int64);
						cmdwrite.Parameters.Add(p3w);
						// Same encoding as タスク新規作成: 0 is upload, 1 is download.
						p3w.Value = task.Direction == DirectionKind.Upload ? 0 : 1;

						SQLiteParameter p4w = new SQLiteParameter("@repositoryid", DbType.String);
						cmdwrite.Parameters.Add(p4w);
						p4w.Value = task.RepositoryId;

						cmdwrite.ExecuteNonQuery();

						return 既存タスクの処理ResultEnum.更新;
					}
				}
			}
		}


		/// <summary>
		/// Removes every folder row of the task; callers reinsert them right after, on the same
		/// connection and transaction.
		/// </summary>
		private static void TaskChildの削除(SQLiteConnection conn, long taskid)
		{
			using (SQLiteCommand cmd = conn.CreateCommand())
			{
				cmd.CommandText = "delete from TasksChild where taskid=@id";

				SQLiteParameter p1 = new SQLiteParameter("@id", DbType.Int64);
				cmd.Parameters.Add(p1);
				p1.Value = taskid;

				cmd.ExecuteNonQuery();
			}
		}


		/// <summary>
		/// Uses its own connection with no transaction and writes no UpdateNotification flag.
		/// </summary>
		public void RunTaskNow()
		{
			using (SQLiteConnection conn = new SQLiteConnection(ConStrMasterDatabase))
			{
				try
				{
					conn.Open();
					using (SQLiteCommand cmd = conn.CreateCommand())
					{
						// Sets force on every task whose procflag is 1.
						cmd.CommandText =
							"update Tasks set force=1 where procflag=1";
						cmd.ExecuteNonQuery();

					}
				}
				finally
				{
					conn.Close();
				}
			}
		}

		/// <summary>
		/// Turns a stored TasksChild path back into the token Kindからの変換 gives for the same folder,
		/// e.g. "2" becomes "**Pictures"; any other path comes back unchanged.
		/// </summary>
		static string GetSpecialType(string pathname)
		{
			if (pathname == ((long)SpecialType.Desktop).ToString())
			{
				return "**Desktop";
			}
			else if (pathname == ((long)SpecialType.Documents).ToString())
			{
				return "**Documents";
			}
			else if (pathname == ((long)SpecialType.Pictures).ToString())
			{
				return "**Pictures";
			}
			else if (pathname == ((long)SpecialType.Musics).ToString())
			{
				return "**Musics";
			}
			else if (pathname == ((long)SpecialType.Videos).ToString())
			{
				return "**Videos";
			}
			else if (pathname == ((long)SpecialType.Downloads).ToString())
			{
				return "**Downloads";
			}
			else
			{
				return pathname;

			}
		}

		/// <summary>
		/// In-memory counterpart of GetSpecialType; the tokens of the two must stay identical, or
		/// taskchildの比較 reports a change for special folders every time.
		/// </summary>
		static string Kindからの変換(LocationKind kind, string LocalPath)
		{
			if (kind == LocationKind.Desktop)
			{
				return "**Desktop";
			}
			else if (kind == LocationKind.Document)
			{
				return "**Documents";
			}
			else if (kind == LocationKind.Picture)
			{
				return "**Pictures";
			}
			else if (kind == LocationKind.Music)
			{
				return "**Musics";
			}
			else if (kind == LocationKind.Video)
			{
				return "**Videos";
			}
			else if (kind == LocationKind.Download)
			{
				return "**Downloads";
			}
			else
			{
				return LocalPath;

			}
		}




		/// <summary>
		/// ServerPath is concatenated as it is, so a NULL ServerPath adds an empty string after the
		/// comma.
		/// </summary>
		private static List<string> TaskChildからの取り出し(SQLiteConnection con, long taskid)
		{
			var ret = new List<string>();
			using (SQLiteCommand cmd = con.CreateCommand())
			{
				cmd.CommandText = "select * from TasksChild where taskid=@id";

				SQLiteParameter p1 = new SQLiteParameter("@id", DbType.Int64);
				cmd.Parameters.Add(p1);
				p1.Value = taskid;

				using (SQLiteDataReader reader = cmd.ExecuteReader())
				{
					while (reader.Read())
					{
						//見つかった場合

						ret.Add(
							GetSpecialType((string)reader["path"])
							+ "," + reader["ServerPath"]);

					}
				}
			}
			ret.Sort();
			return ret;
		}

		private static List<string> Task変数からの取り出し(IEnumerable<Location> loc)
		{
			var ret = new List<string>();
			foreach (var location in loc)
			{
				// Special folder kinds become "**Desktop" and similar, so LocalPath is ignored for
				// them; other kinds use LocalPath.
				ret.Add(Kindからの変換(location.Kind, location.LocalPath) + "," + location.RepositoryPath);
			}

			ret.Sort();
			return ret;
		}


		#region 共通変数




		/// <summary>
		/// The member numbers are written as text into TasksChild.path, so renumbering or
		/// reordering them changes what existing rows mean.
		/// </summary>
		public enum SpecialType
		{
			Desktop, Documents, Pictures, Musics, Videos, Downloads
		}

		/// <summary>
		/// The numeric value is stored under KeyValueStore "Speed": Fast=0, Middle=1, Slow=2,
		/// VerySlow=3.
		/// </summary>
		public enum SpeedEnum
		{
			// 順序を変えてはいけない
			Fast, Middle, Slow, VerySlow
		}

		/// <summary>
		/// These values match the Status column of CurrentStatus.
		/// </summary>
		public enum CurrentStatusEnum : long
		{
			Wait = 0L, Scan = 1L, Transfer = 2L, Completed = 3L
		}


		#endregion



		#region 変数の処理



		// 無いのを受け取ったら例外にする
		static List<StatusTransferTableRow> _StatusKindTable = new List<StatusTransferTableRow>
		{
			new StatusTransferTableRow
			{
				// Each of the 15 StatusEnum values has one row; kinds are shared, e.g. LocalDebug
				// covers 2, 3, 4, 10, 12 and 14, RepositoryDebug covers 0, 1, 8 and 9, and
				// LocalFileSkipped covers 7 and 11.
				StatusEnum = StatusEnum.サーバーにディレクトリを作成,
				TransferLogKind = TransferLogKind.RepositoryDebug
			},

			new StatusTransferTableRow
			{
				StatusEnum = StatusEnum.サーバーにファイルを作成,
				TransferLogKind = TransferLogKind.RepositoryDebug
			},

			new StatusTransferTableRow
			{
				StatusEnum = StatusEnum.レコードにルートを追加,
				TransferLogKind = TransferLogKind.LocalDebug
			},

			new StatusTransferTableRow
			{
				StatusEnum = StatusEnum.レコードにディレクトリを追加,
				TransferLogKind = TransferLogKind.LocalDebug
			},

			new StatusTransferTableRow
			{
				StatusEnum = StatusEnum.レコードにファイルを追加,
				TransferLogKind = TransferLogKind.LocalDebug
			},

			new StatusTransferTableRow
			{
				StatusEnum = StatusEnum.エラー発生,
				TransferLogKind = TransferLogKind.LocalError
			},

			new StatusTransferTableRow
			{
				StatusEnum = StatusEnum.ローカルファイルを開く権限が無く開けなかった,
				TransferLogKind = TransferLogKind.LocalFileCannotOpen
			},

			new StatusTransferTableRow
			{
				StatusEnum = StatusEnum.ローカルファイルが存在しなかった,
				TransferLogKind = TransferLogKind.LocalFileSkipped
			},

			new StatusTransferTableRow
			{
				StatusEnum = StatusEnum.サーバーのオブジェクトを削除しようとしたがすでに削除済み,
				TransferLogKind = TransferLogKind.RepositoryDebug
			},

			new StatusTransferTableRow
			{
				StatusEnum = StatusEnum.サーバーのオブジェクトを削除,
				TransferLogKind = TransferLogKind.RepositoryDebug
			},

			new StatusTransferTableRow
			{
				StatusEnum = StatusEnum.設定を更新,
				TransferLogKind = TransferLogKind.LocalDebug
			},

			new StatusTransferTableRow
			{
				StatusEnum = StatusEnum.ローカルファイルが存在したのでダウンロードせず,
				TransferLogKind = TransferLogKind.LocalFileSkipped
			},

			new StatusTransferTableRow
			{
				StatusEnum = StatusEnum.ローカルにファイルを作成,
				TransferLogKind = TransferLogKind.LocalDebug
			},

			new StatusTransferTableRow
			{
				StatusEnum = StatusEnum.サーバーエラー,
				TransferLogKind = TransferLogKind.RepositoryError
			},

			new StatusTransferTableRow
			{
				StatusEnum = StatusEnum.転送完了,
				TransferLogKind = TransferLogKind.LocalDebug
			},
		};



		/// <summary>
		/// One entry of _StatusKindTable, pairing a stored status with the log kind reported to
		/// callers.
		/// </summary>
		public class StatusTransferTableRow
		{
			public StatusEnum StatusEnum { get; set; }
			public TransferLogKind TransferLogKind { get; set; }
		}

		/// <summary>
		/// These numbers are stored in LogDetail.Status and used as filters, so existing values
		/// must not change.
		/// </summary>
		public enum StatusEnum : long
		{
			サーバーにディレクトリを作成 = 0L,
			サーバーにファイルを作成 = 1L,
			レコードにルートを追加 = 2L,
			レコードにディレクトリを追加 = 3L,
			レコードにファイルを追加 = 4L,
			エラー発生 = 5L,
			ローカルファイルを開く権限が無く開けなかった = 6L,
			ローカルファイルが存在しなかった = 7L,
			サーバーのオブジェクトを削除しようとしたがすでに削除済み = 8L,
			サーバーのオブジェクトを削除 = 9L,
			設定を更新 = 10L,
			ローカルファイルが存在したのでダウンロードせず = 11L,
			ローカルにファイルを作成 = 12L,
			サーバーエラー = 13L,
			転送完了 = 14L,
		}


		#endregion 以上、変数


		/// <summary>
		/// taskchildの新規作成 writes only Target and Special; Except is never assigned in this class.
		/// </summary>
		public enum TaskStatusEnum
		{
			/// <summary>
			/// Stored in TasksChild.status as Target=1, Except=2, Special=3.
			/// </summary>
			Target = 1, Except, Special
		}


		#region TaskChild関係をDBから送受信を行うプロシージャ

		/// <summary>
		/// Inserts a Tasks row with procflag=1 and force=1, always named "新規登録", and writes the new
		/// rowid back into task.TaskId before adding its TasksChild rows.
		/// </summary>
		private static long タスク新規作成(Task task, long? MaxLogCount, SQLiteConnection conn)
		{
			// Every new row gets this fixed name, and 既存タスクの処理 never rewrites name.
			string name = "新規登録";

			var minute = task.IntervalMinutes;
			// A OneShot task stores a NULL freq whatever IntervalMinutes holds.
			if (task.Continuity == ContinuityKind.OneShot)
			{
				minute = null;
			}

			var UpDownStatus =
				task.Direction == DirectionKind.Upload
					? 0 : 1;

			using (SQLiteCommand cmd = conn.CreateCommand())
			{
				// procflag=1 puts the row in the set RunTaskNow touches and force starts at 1; the
				// insert and last_insert_rowid run in one command on the same connection.
				cmd.CommandText =
					"insert into Tasks(name, procflag, freq,UpDownStatus,maxlogdetailsid, force, repositoryid)" +
					" values (@name, 1, @freq, @UpDownStatus, @maxlogdetailsid, 1, @repositoryid);"
					+ " select last_insert_rowid() ";

				SQLiteParameter p1 = new SQLiteParameter("@name", DbType.String);
				cmd.Parameters.Add(p1);
				p1.Value = name;

				SQLiteParameter p2 = new SQLiteParameter("@freq", DbType.Int64);
				cmd.Parameters.Add(p2);
				p2.Value = minute;

				SQLiteParameter p3 = new SQLiteParameter("@UpDownStatus", DbType.Int64);
				cmd.Parameters.Add(p3);
				p3.Value = UpDownStatus; //0アップ 1ダウン

				SQLiteParameter p4 = new SQLiteParameter("@maxlogdetailsid", DbType.Int64);
				cmd.Parameters.Add(p4);
				// CommitTask always passes null here, so maxlogdetailsid starts as NULL for tasks
				// created through it.
				p4.Value = MaxLogCount.HasValue ? (object)MaxLogCount.Value : DBNull.Value;

				SQLiteParameter p5 = new SQLiteParameter("@repositoryid", DbType.String);
				cmd.Parameters.Add(p5);
				p5.Value = task.RepositoryId;


				// The trailing "select last_insert_rowid()" makes ExecuteScalar return the id of
				// the row just inserted on this connection.
				var id = (long)cmd.ExecuteScalar();

				// The TaskId is set on the object before the child rows go in; a later rollback of
				// the transaction does not undo this assignment.
				task.TaskId = id.ToString();

				taskchildの新規作成(task, conn, id);

				//下は追加した行番号
				return id;
			}
		}

		private static SpeedEnum SpeedKind2SpeedEnum(SpeedKind kind)
		{
			// A SpeedKind not listed below is stored as Fast.
			var mode = SpeedEnum.Fast;
			if (kind == SpeedKind.Fast)
			{
				mode = SpeedEnum.Fast;
			}
			else if (kind == SpeedKind.Middle)
			{
				mode = SpeedEnum.Middle;
			}
			else if (kind == SpeedKind.Slow)
			{
				mode = SpeedEnum.Slow;
			}
			else if (kind == SpeedKind.VerySlow)
			{
				mode = SpeedEnum.VerySlow;
			}
			return mode;
		}

		// tasksChildの新規作成
		private static void taskchildの新規作成(Task task, SQLiteConnection conn, long taskId)
		{

			// A task with no locations gets no child rows; each location gets its own insert
			// command.
			foreach (var x in task.Locations)
			{
				// Known folders are stored as Special, with the SpecialType number as the path.
				// For example, Documents is stored as "1". Any other location is a Target with its
				// LocalPath.
				TaskStatusEnum taskStatus = TaskStatusEnum.Target;

				using (SQLiteCommand cmd = conn.CreateCommand())
				{
					var configpath = "";

					if (x.Kind == LocationKind.Desktop)
					{
						taskStatus = TaskStatusEnum.Special;
						configpath = ((long)SpecialType.Desktop).ToString();
					}
					else if (x.Kind == LocationKind.Document)
					{
						taskStatus = TaskStatusEnum.Special;
						configpath = ((long)SpecialType.Documents).ToString();
					}
					else if (x.Kind == LocationKind.Download)
					{
						taskStatus = TaskStatusEnum.Special;
						configpath = ((long)SpecialType.Downloads).ToString();
					}
					else if (x.Kind == LocationKind.Music)
					{
						taskStatus = TaskStatusEnum.Special;
						configpath = ((long)SpecialType.Musics).ToString();
					}
					else if (x.Kind == LocationKind.Picture)
					{
						taskStatus = TaskStatusEnum.Special;
						configpath = ((long)SpecialType.Pictures).ToString();
					}
					else if (x.Kind == LocationKind.Video)
					{
						taskStatus = TaskStatusEnum.Special;
						configpath = ((long)SpecialType.Videos).ToString();
					}
					else
					{
						// A Target path is stored exactly as LocalPath, and taskchildの比較 later
						// compares it as plain text.
						configpath = x.LocalPath;
					}

					cmd.CommandText = @"insert into TasksChild(taskid, status, path, ServerPath)
					values (@taskid, @status, @path, @ServerPath)";

					SQLiteParameter p1 = new SQLiteParameter("@taskid", DbType.Int64);
					cmd.Parameters.Add(p1);
					p1.Value = taskId;

					SQLiteParameter p2 = new SQLiteParameter("@status", DbType.Int64);
					cmd.Parameters.Add(p2);
					p2.Value = (long)taskStatus;

					SQLiteParameter p3 = new SQLiteParameter("@path", DbType.String);
					cmd.Parameters.Add(p3);
					p3.Value = configpath;

					SQLiteParameter p4 = new SQLiteParameter("@ServerPath", DbType.String);
					cmd.Parameters.Add(p4);
					p4.Value = x.RepositoryPath;

					cmd.ExecuteNonQuery();
				}

			}
		}

		/// <summary>
		/// Paths of one transaction-database record; each is null when the record is missing or its
		/// column is NULL.
		/// </summary>
		public class GetLogDetailRow
		{
			public String ServerPath { get; set; }
			public String LocalPath { get; set; }
		}

		/// <summary>
		/// Opens a separate connection to the transaction database on every call; GetLogs calls it
		/// once for each returned row that has a RecordId.
		/// </summary>
		public GetLogDetailRow GetLogDetail(long id)
		{
			using (SQLiteConnection conn = new SQLiteConnection(ConStrTransactionDatabase))
			{
				try
				{
					conn.Open();
					using (SQLiteCommand cmd = conn.CreateCommand())
					{
						cmd.CommandText = "select ServerPath, LocalPath from record where id=@id";

						SQLiteParameter p1w = new SQLiteParameter("@id", DbType.Int64);
						cmd.Parameters.Add(p1w);
						p1w.Value = id;

						// Only the first matching record is used. With no match, both paths stay
						// null.
						using (SQLiteDataReader rd = cmd.ExecuteReader())
						{
							if (rd.HasRows)
							{
								//見つかった場合
								rd.Read();
								var r = new GetLogDetailRow();
								r.LocalPath = rd["LocalPath"] == DBNull.Value ? null : rd["LocalPath"].ToString();
								r.ServerPath = rd["ServerPath"] == DBNull.Value ? null : rd["ServerPath"].ToString();
								return r;
							}
							return new GetLogDetailRow();
						}
					}
				}
				finally
				{
					conn.Close();
				}
			}
		}



		/// <summary>
		/// Returns the newest LogDetail row per RecordID that passes the date and status filters,
		/// joined back to LogDetail for all its columns, with paths filled from the transaction
		/// database.
		/// </summary>
		public override IList<TransferLog> GetLogs(IList<TransferLogKind> kinds,
			DateTime? updatedAtFrom, DateTime? updatedAtTo, bool newerFirst, long offset, long limit)
		{
			using (SQLiteConnection conn = new SQLiteConnection(ConStrMasterDatabase))
			{
				try
				{
					conn.Open();

					using (SQLiteCommand cmd = conn.CreateCommand())
					{
						// Example: kinds LocalError and LocalFileSkipped give the statuses 5, 7
						// and 11; an empty kinds list gives an empty string.
						var statuses = KindsToString(kinds);
						var sb = new StringBuilder(2000);

						//Logの最初のプライマリーキーを出力する
						sb.Append(@"select * from (select max(id) as id, RecordID from LogDetail where 1=1 ");
						var dateFilter = "";
						if (!updatedAtFrom.HasValue && !updatedAtTo.HasValue)
						{
							dateFilter = "";
						}
						else if (!updatedAtFrom.HasValue)
						{
							dateFilter = " and ProcDate < @UpdateTo";
						}
						else if (!updatedAtTo.HasValue)
						{
							dateFilter = " and ProcDate >= @UpdateFrom";
						}
						else
						{
							// The date range is half-open: from is inclusive and to is exclusive.
							dateFilter = " and ProcDate >= @UpdateFrom and ProcDate < @UpdateTo";
						}
						sb.Append(dateFilter);

						// If no requested kind maps to a status, no status filter is added and
						// every status is returned.
						if (!string.IsNullOrEmpty(statuses.Trim()))
						{
							// statuses holds only numbers taken from StatusEnum, so it is written
							// into the SQL text while dates and paging are bound as parameters.
							sb.Append(" and status in (" + statuses + ")");
						}
						sb.Append(" group by RecordID ) as a inner join LogDetail on a.id=LogDetail.id ");

						var orderFilter = newerFirst ? "desc" : "asc";
						// Paging is applied after the ordering, so an offset counts rows in the
						// chosen direction.
						sb.Append(" order by id " + orderFilter + " limit @Limit offset @Offset ");


						cmd.CommandText = sb.ToString();

						// Both date parameters are always added, null when not given; the SQL
						// refers only to the ones its date filter uses.
						SQLiteParameter p1 = new SQLiteParameter("@UpdateFrom", DbType.DateTime);
						cmd.Parameters.Add(p1);
						p1.Value = updatedAtFrom;

						SQLiteParameter p2 = new SQLiteParameter("@UpdateTo", DbType.DateTime);
						cmd.Parameters.Add(p2);
						p2.Value = updatedAtTo;

						// Example: offset 20 with limit 10 returns the 21st to 30th rows in the
						// chosen order.
						SQLiteParameter p3 = new SQLiteParameter("@Limit", DbType.Int64);
						cmd.Parameters.Add(p3);
						p3.Value = limit;

						SQLiteParameter p4 = new SQLiteParameter("@Offset", DbType.Int64);
						cmd.Parameters.Add(p4);
						p4.Value = offset;


						SQLiteDataReader rd = cmd.ExecuteReader();

						var rets = new List<TransferLog>();
						while (rd.Read())
						{
							var ret = new TransferLog();
							// ステータスから変換
							ret.Kind = StatusEnumToTransferLogKind((StatusEnum)rd["status"]);

							// A detail row carries one date, so CreatedAt and UpdatedAt are both
							// ProcDate.
							ret.CreatedAt = (DateTime)rd["ProcDate"];
							ret.UpdatedAt = ret.CreatedAt;

							ret.Detail = rd["Message"] == DBNull.Value
								? null : (string)rd["Message"];


							if (rd["RecordId"] == DBNull.Value)
							{
								ret.LocalPath = null;
								ret.RepositoryUrl = null;
							}
							else
							{
								// Each row with a RecordId opens its own connection to the
								// transaction database to fetch its paths.
								var detail = GetLogDetail((long)rd["RecordId"]);

								ret.LocalPath = detail.LocalPath;
								ret.RepositoryUrl = detail.ServerPath;
							}

							// その他
							if ((long)rd["Status"] == (long)StatusEnum.サーバーエラー)
							{
								if (rd["Message"] == DBNull.Value)
								{
									ret.RepositoryErrorCode = 0;
								}
								else
								{
									var num = 0;
									int.TryParse((string)rd["Message"], out num);
									ret.RepositoryErrorCode = num;
								}
							}
							else
							{
								ret.RepositoryErrorCode = 0;
							}

							rets.Add(ret);

						}

						return rets;
					}
				}
				finally
				{
					conn.Close();
				}
			}
		}

		/// <summary>
		/// Linear search returning the first matching row; the table has one row per status, so the
		/// first match is the only one.
		/// </summary>
		private static TransferLogKind StatusEnumToTransferLogKind(StatusEnum value)
		{
			foreach (var row in _StatusKindTable)
			{
				if (row.StatusEnum == value)
				{
					return row.TransferLogKind;
				}
			}

			// Any status missing from _StatusKindTable throws, so every new StatusEnum value
			// needs a row in that table.
			throw new ArgumentOutOfRangeException("value");
		}



		/// <summary>
		/// Builds a comma list of the numeric StatusEnum values whose kind is in kinds. For
		/// example, LocalFileSkipped gives 7 and 11.
		/// </summary>
		private static string KindsToString(IList<TransferLogKind> kinds)
		{
			// The outer loop runs over the table, so numbers come out in table order, e.g. 5, 7,
			// 11; a kind listed twice adds its statuses twice.
			var sb = new CommaStringBuilder();

			foreach (var row in _StatusKindTable)
			{
				foreach (var kind in kinds)
				{
					if (row.TransferLogKind == kind)
					{
						sb.Append((long)row.StatusEnum);
					}
				}
			}

			return sb.ToString();

		}

		/// <summary>
		/// Writes a Log row, then a LogDetail row under it with status 設定を更新 (10), then stores the
		/// new log id as UpdateTaskMaxLogID and raises the view update flag. All of these use the
		/// caller's connection, so they share its transaction.
		/// </summary>
		private static void Logの追加(SQLiteConnection conn, long taskid)
		{
			long logid = 0;

			using (SQLiteCommand cmd = conn.CreateCommand())
			{
				cmd.CommandText =
					"insert into Log(TaskId, StartDate, ProcessName) values(@taskid, @StartDate, @ProcessName) ; " +
					"select last_insert_rowid()";

				SQLiteParameter p1 = new SQLiteParameter("@taskid", DbType.Int64);
				cmd.Parameters.Add(p1);
				p1.Value = taskid;

				SQLiteParameter p2 = new SQLiteParameter("@StartDate", DbType.DateTime);
				cmd.Parameters.Add(p2);
				p2.Value = DateTime.Now;

				SQLiteParameter p3 = new SQLiteParameter("@ProcessName", DbType.String);
				cmd.Parameters.Add(p3);
				p3.Value = "CommitTask";

				// last_insert_rowid() gives the Log row just inserted on this connection, which
				// the detail row and UpdateTaskMaxLogID below refer to.
				logid = (long)cmd.ExecuteScalar();
			}


			using (SQLiteCommand cmd = conn.CreateCommand())
			{
				cmd.CommandText =
					"insert into LogDetail(LogId, ProcDate, RecordID, Status, Message) " +
					"values(@LogId, @ProcDate, @RecordID, @Status, @Message)";

				SQLiteParameter p1 = new SQLiteParameter("@LogId", DbType.Int64);
				cmd.Parameters.Add(p1);
				p1.Value = logid;

				SQLiteParameter p2 = new SQLiteParameter("@ProcDate", DbType.DateTime);
				cmd.Parameters.Add(p2);
				p2.Value = DateTime.Now;

				SQLiteParameter p3 = new SQLiteParameter("@RecordID", DbType.Int64);
				cmd.Parameters.Add(p3);
				// RecordID is left NULL, so GetLogs shows no paths for these entries and groups
				// them with any other NULL-record rows.
				p3.Value = null; //これ、今のところリンクつけてないで

				SQLiteParameter p4 = new SQLiteParameter("@Status", DbType.Int64);
				cmd.Parameters.Add(p4);
				p4.Value = (long)StatusEnum.設定を更新;

				SQLiteParameter p5 = new SQLiteParameter("@Message", DbType.String);
				cmd.Parameters.Add(p5);
				p5.Value = "CommitTask";

				cmd.ExecuteNonQuery();
			}



			using (SQLiteCommand cmd = conn.CreateCommand())
			{
				cmd.CommandText = "update KeyValueStore set Value=@LogID where Key=@Key";

				SQLiteParameter p1 = new SQLiteParameter("@LogID", DbType.String);
				cmd.Parameters.Add(p1);
				// The log id goes in through a String-typed parameter, matching the string cast
				// GetStatus uses when reading UpdateTaskMaxLogID back.
				p1.Value = logid;

				SQLiteParameter p2 = new SQLiteParameter("@Key", DbType.String);
				cmd.Parameters.Add(p2);
				p2.Value = "UpdateTaskMaxLogID";

				cmd.ExecuteNonQuery();
			}


			UpdateNotification(conn);


		}


		#endregion

		#endregion
	}
}
