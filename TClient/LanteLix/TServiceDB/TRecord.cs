/*
 * Maps rows of the SQLite Record table, reached through the connection string
 * CoreProxyWrapper.ConStrRecord, to TRecord objects and back. Each static query method opens its
 * own connection, runs one parameterised select and turns every row into a TRecord through
 * GetValue. Write and DummyWrite insert the object and store the new row id in ID, and the other
 * instance methods later update that row by ID. No method here deletes rows: 削除 sets deleteflag,
 * and every query skips rows with deleteflag set. The procflag, serverdeleteflag and taskid
 * columns decide which of the three work lists a row appears in, and the instance methods move
 * rows between those lists by changing the flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using TClient;

namespace LanteLix.TServiceDB
{
    /// <summary>
    /// Each instance mirrors one Record row. ID is 0 until Write or DummyWrite inserts the row or
    /// GetValue reads it, and the update methods address the row through that ID.
    /// </summary>
    public class TRecord
    {
        #region DB操作
        /// <summary>
        /// Lists rows waiting for upload. A row must be marked for processing, not deleted locally
        /// or on the server, have the given status and have no TaskId. Rows come in ascending id
        /// order, and the list is empty when nothing matches.
        /// </summary>
        static public List<TRecord> GetUpload対象データ(ItemEnum status)
        {
            // Each call opens its own connection and disposes of it before returning, so the
            // records it returns hold copies of the values and have no link to the connection.
            using (SQLiteConnection db = new SQLiteConnection(TServiceCommon.CoreProxyWrapper.ConStrRecord))
            {
                try
                {
                    db.Open();
                    using (SQLiteCommand cmd = db.CreateCommand())
                    {
                        cmd.CommandText = "select * from  Record "
                                            + " where procflag=1 and deleteflag=0 "
                                            + " and serverdeleteflag=0 and  status=@status "
                                            + " and taskid is null "
                                            + " order by id ";

                        var parameterStatus = new SQLiteParameter("@status", DbType.Int64);
                        cmd.Parameters.Add(parameterStatus);
                        parameterStatus.Value = status;
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            List<TRecord> list = new List<TRecord>();
                            while (reader.Read())
                            {
                                list.Add(GetValue(reader));
                            }
                            return list;
                        }
                    }
                }
                finally
                {
                    db.Close();
                }
            }
        }

        /// <summary>
        /// Uses the same filter as GetUpload対象データ, except that serverdeleteflag must be 1. It
        /// therefore lists rows flagged by サーバ削除 that still await processing and have no TaskId.
        /// </summary>
        static public List<TRecord> GetUpload削除対象データ(ItemEnum status)
        {
            using (SQLiteConnection db = new SQLiteConnection(TServiceCommon.CoreProxyWrapper.ConStrRecord))
            {
                try
                {
                    db.Open();
                    using (SQLiteCommand cmd = db.CreateCommand())
                    {
                        cmd.CommandText = "select * from  Record "
                                            + " where procflag=1 and "
                                            + " deleteflag=0 and "
                                            + " serverdeleteflag=1 and "
                                            + " status=@status "
                                            + " and taskid is null order by id ";

                        var parameterStatus = new SQLiteParameter("@status", DbType.Int64);
                        cmd.Parameters.Add(parameterStatus);
                        parameterStatus.Value = status;
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            List<TRecord> list = new List<TRecord>();
                            while (reader.Read())
                            {
                                list.Add(GetValue(reader));
                            }
                            return list;
                        }
                    }
                }
                finally
                {
                    db.Close();
                }
            }
        }

        /// <summary>
        /// Builds the download list. The filter matches the upload list's, but the row must already
        /// carry a TaskId. This TaskId test alone separates these rows from those that
        /// GetUpload対象データ returns for the same status.
        /// </summary>
        static public List<TRecord> GetDownload対象データ(ItemEnum status)
        {
            using (SQLiteConnection db = new SQLiteConnection(TServiceCommon.CoreProxyWrapper.ConStrRecord))
            {
                try
                {
                    db.Open();
                    using (SQLiteCommand cmd = db.CreateCommand())
                    {
                        cmd.CommandText = "select * from  Record "
                                           + " where procflag=1 "
                                           + " and deleteflag=0  "
                                           + " and serverdeleteflag=0 "
							               + " and  status=@status "
                                           + " and taskid is not  null "
                                           + " order by id ";

                        var parameterStatus = new SQLiteParameter("@status", DbType.Int64);
                        cmd.Parameters.Add(parameterStatus);
                        parameterStatus.Value = status;
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            List<TRecord> list = new List<TRecord>();
                            while (reader.Read())
                            {
                                list.Add(GetValue(reader));
                            }
                            return list;
                        }
                    }
                }
                finally
                {
                    db.Close();
                }
            }
        }

		/// <summary>
		/// Looks up the row for one task and server path with the given status. procflag is not
		/// checked, so rows that are already processed are found too. Returns null when no row
		/// matches. If several rows match, only the first one the reader yields is returned,
		/// because the query has no order by.
		/// </summary>
		static public TRecord Sync_GetOne_TaskSPath(long taskid, string ServerPath, ItemEnum status)
		{
			using (SQLiteConnection db = new SQLiteConnection(TServiceCommon.CoreProxyWrapper.ConStrRecord))
			{
				try
				{
					db.Open();
					using (SQLiteCommand cmd = db.CreateCommand())
					{
						cmd.CommandText = "select  * from Record"
													+ " where status=@status"
													+ " and taskid = @id"
													+ " and ServerPath=@spath"
													+ " and deleteflag=0";

						var parameterIdStatus = new SQLiteParameter("@status", DbType.Int64);
						cmd.Parameters.Add(parameterIdStatus);
						parameterIdStatus.Value = status;
						var parameterIdTaskId = new SQLiteParameter("@id", DbType.Int64);
						cmd.Parameters.Add(parameterIdTaskId);
						parameterIdTaskId.Value = taskid;
						var parameterIdSPath = new SQLiteParameter("@spath", DbType.String);
						cmd.Parameters.Add(parameterIdSPath);
						parameterIdSPath.Value = ServerPath;
						using (SQLiteDataReader reader = cmd.ExecuteReader())
						{
							if (reader.HasRows)
							{
								reader.Read();
								return GetValue(reader);
							}
							else
							{
								return null;
							}
						}
					}
				}
				finally
				{
					db.Close();
				}
			}
		}

		/// <summary>
		/// Fetches a row by primary key. Returns null when the row is missing or has deleteflag
		/// set.
		/// </summary>
		static public TRecord GetOne(long id)
		{
			using (SQLiteConnection db = new SQLiteConnection(TServiceCommon.CoreProxyWrapper.ConStrRecord))
			{
				try
				{
					db.Open();
					using (SQLiteCommand cmd = db.CreateCommand())
					{
						cmd.CommandText = "select  * from Record"
													+ " where id = @id"
													+ " and deleteflag=0";

						var parameterId = new SQLiteParameter("@id", DbType.Int64);
						cmd.Parameters.Add(parameterId);
						parameterId.Value = id;

						using (SQLiteDataReader reader = cmd.ExecuteReader())
						{
							if (reader.HasRows)
							{
								reader.Read();
								return GetValue(reader);
							}
							else
							{
								return null;
							}
						}
					}
				}
				finally
				{
					db.Close();
				}
			}
		}

        /// <summary>
        /// Returns the Machine-status row whose name equals RepositoryId. When none exists it
        /// creates and inserts one, so callers always get a record that has a database ID.
        /// </summary>
        static public TRecord GetTop(string RepositoryId, TClient.TServiceDB.TLog log)
        {
			using (SQLiteConnection db = new SQLiteConnection(TServiceCommon.CoreProxyWrapper.ConStrRecord))
			{
				try
				{
					db.Open();
					using (SQLiteCommand cmd = db.CreateCommand())
					{
						// The Machine status is joined into the SQL text as a number, and only the
						// name is passed as a parameter.
						cmd.CommandText = "select  * from Record"
													+ " where status = " + (int)ItemEnum.Machine
													+ " and name = @name"
													+ " and deleteflag=0";

						var parameterName = new SQLiteParameter("@name", DbType.String);
						cmd.Parameters.Add(parameterName);
						parameterName.Value = RepositoryId;

						using (SQLiteDataReader reader = cmd.ExecuteReader())
						{
							if (reader.HasRows)
							{
								reader.Read();
								return GetValue(reader);
							}
							else
							{
								// The new root uses RepositoryId as its computer name, item name
								// and server path, and has no parent, size, local path or
								// timestamp. Write then inserts it with procflag 1 and deleteflag
								// 0 and sets rec.ID.
								TRecord rec = new TRecord();
								rec.ルート種類 = RootEnum.Machine;
								rec.コンピュータ名 = RepositoryId;
								rec.アイテム名 = RepositoryId;
								rec.アイテムステータス = ItemEnum.Machine;
								rec.処理対象フラグ = true;
								rec.サーバパス = rec.コンピュータ名;
								rec.サーバ削除フラグ = false;
								rec.サイズ = null;
								rec.ペアレントID = null;
								rec.ローカル絶対パス = null;
								rec.更新日時 = null;
								rec.削除フラグ = false;
								rec.Write();
								return rec;
							}
						}
					}
				}
				finally
				{
					db.Close();
				}
			}
        }

        /// <summary>
        /// Lists the non-deleted rows whose parentid equals parent.ペアレントID. Throws
        /// ArgumentNullException when parent is null.
        /// </summary>
        static public List<TRecord> GetChildren(TRecord parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }
            using (SQLiteConnection db = new SQLiteConnection(TServiceCommon.CoreProxyWrapper.ConStrRecord))
            {
                try
                {
                    db.Open();
                    using (SQLiteCommand cmd = db.CreateCommand())
                    {
                        cmd.CommandText = "select * from  Record "
                                            + " where parentid = @parentid and deleteflag=0";
                        var parameterId = new SQLiteParameter("@parentid", DbType.Int64);
                        cmd.Parameters.Add(parameterId);
                        parameterId.Value = parent.ペアレントID;
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            List<TRecord> list = new List<TRecord>();
                            while (reader.Read())
                            {
                                list.Add(GetValue(reader));
                            }
                            return list;
                        }
                    }
                }
                finally
                {
                    db.Close();
                }
            }
        }

		/// <summary>
		/// Lists the non-deleted rows whose serverpath exactly equals parent.サーバパス, so the parent's
		/// own row is also returned when it is stored and not deleted. Throws ArgumentNullException
		/// when parent is null.
		/// </summary>
		static public List<TRecord> GetServerPathChildren(TRecord parent)
		{
			if (parent == null)
			{
				throw new ArgumentNullException("parent");
			}
			using (SQLiteConnection db = new SQLiteConnection(TServiceCommon.CoreProxyWrapper.ConStrRecord))
			{
				try
				{
					db.Open();
					using (SQLiteCommand cmd = db.CreateCommand())
					{
						cmd.CommandText = "select * from  Record "
											+ " where serverpath = @serverpath"
											+ " and deleteflag=0";
						var parameterServerPath = new SQLiteParameter("@serverpath", DbType.String);
						cmd.Parameters.Add(parameterServerPath);
						parameterServerPath.Value = parent.サーバパス;
						using (SQLiteDataReader reader = cmd.ExecuteReader())
						{
							List<TRecord> list = new List<TRecord>();
							while (reader.Read())
							{
								list.Add(GetValue(reader));
							}
							return list;
						}
					}
				}
				finally
				{
					db.Close();
				}
			}
		}

        /// <summary>
        /// Builds a TRecord from the reader's current row. Nullable columns turn DBNull into null.
        /// serverpath, computername and name are cast directly, so a NULL in any of them throws
        /// InvalidCastException.
        /// </summary>
        private static TRecord GetValue(SQLiteDataReader reader)
        {
            TRecord rec;

            rec = new TRecord();
            rec.ID = (long)reader["id"];
			rec.サーバパス = (string)reader["serverpath"];
			rec.ローカル絶対パス = reader["localpath"] == DBNull.Value ? null : (string)reader["localpath"];
            rec.ペアレントID =reader["parentid"] == DBNull.Value ? (long?)null : (long)reader["parentid"];
            rec.コンピュータ名 = (string)reader["computername"] ;
            rec.ルート種類 = (RootEnum)reader["Rootenum"];
            rec.アイテム名 = (string)reader["name"];
            rec.アイテムステータス = (ItemEnum)reader["status"];
            rec.サイズ = reader["size"] == DBNull.Value ? (long?)null : (long)reader["size"];
            rec.TaskID = reader["TaskId"] == DBNull.Value ? (long?)null : (long)reader["TaskId"];
            // 削除フラグ is not read here, so fetched records keep false for it.
            rec.更新日時 = reader["Updatedate"] == DBNull.Value ? (DateTime?)null : (DateTime)reader["Updatedate"];

			// procflag and serverdeleteflag are cast directly to bool, so a NULL in either column
			// throws instead of giving false.
			rec.処理対象フラグ = (bool)reader["procflag"];
			rec.サーバ削除フラグ = (bool)reader["serverdeleteflag"];

            return rec;
        }
        #endregion
        #region プロパティ
        #region 制御カラム
        /// <summary>
		/// データベースのID
        /// </summary>
        public long ID { get; set; }

				/// <summary>
				/// データベースのTaskID
				/// </summary>
				public long? TaskID { get; set; }
        #endregion
        #region データカラム
        /// <summary>
        /// サーバーパス
        /// </summary>
        public string サーバパス { get; set; }

        /// <summary>
        /// ローカルパス
        /// </summary>
        public string ローカル絶対パス { get; set; }
             /// <summary>
        /// 親ID
        /// </summary>
        public long? ペアレントID { get; set; }
        /// <summary>
        /// 所属しているPC名
        /// </summary>
        public string コンピュータ名 { get; set; }
        /// <summary>
        /// ルート種類
        /// </summary>
        public RootEnum ルート種類 { get; set; }

        /// <summary>
        /// アイテム名称
        /// </summary>
        public string アイテム名 { get; set; }

        /// <summary>
        /// Stored in the status column. The list queries and Sync_GetOne_TaskSPath filter on it,
        /// and GetTop uses ItemEnum.Machine to mark the root row.
        /// </summary>
        public ItemEnum アイテムステータス { get; set; }

        /// <summary>
        /// サイズ
        /// </summary>
        public long? サイズ { get; set; }

        /// <summary>
        /// 最終更新時間
        /// </summary>
        public DateTime? 更新日時 { get; set; }

        /// <summary>
        /// true = 処理対象　false = 未処理
        /// </summary>
        public bool 処理対象フラグ { get; set; }

        /// <summary>
        /// サーバー側の削除フラグ
        /// </summary>
        public bool サーバ削除フラグ { get; set; }
        #endregion
        /// <summary>
        /// 削除フラグ true:削除　false:未削除
        /// </summary>
        public bool 削除フラグ { get; set; }

        #endregion

        /// <summary>
        /// Inserts this record as a new row and forces procflag to 1 and deleteflag to 0, whatever
        /// the properties hold. The object's own flag properties stay unchanged. Every call adds
        /// another row and overwrites ID with the new row's id.
        /// </summary>
        public void Write()
        {
            Write2(WriteType.Normal);
        }

        /// <summary>
        /// Inserts this record and writes 処理対象フラグ and 削除フラグ as they are. For example, a record with
        /// 処理対象フラグ false is stored with procflag 0, so none of the work lists picks it up.
        /// </summary>
        public void DummyWrite()
        {
            Write2(WriteType.Dummy);
        }

        public enum WriteType
        {
            /// <summary>
            /// 処理対象フラグを立て、削除フラグを下ろして書き込む
            /// </summary>
            Normal = 0,
            /// <summary>
            /// プロパティのフラグをそのまま書き込む
            /// </summary>
            Dummy = 1
        }

        /// <summary>
        /// データベースに対しての処理を行う メソッドから呼び出される
        /// </summary>
        /// <param name="type">フラグを既定値で書き込むかどうか</param>
        private void Write2(WriteType type)
        {
            using (SQLiteConnection db = new SQLiteConnection(TServiceCommon.CoreProxyWrapper.ConStrRecord))
            {
                try
                {
                    db.Open();
                    using (SQLiteCommand cmd = db.CreateCommand())
                    {
                        // serverdeleteflag is not in the column list, so サーバ削除フラグ is never written
                        // here and the new row gets the column's default. The select at the end
                        // returns the rowid of the insert made on this same connection.
                        cmd.CommandText = "insert into record("
                                                    + "TaskId, serverpath, localpath, parentid, "
                                                    + "Computername, RootEnum, Name, status, "
                                                    + "size, updatedate, ProcFlag, DeleteFlag)"
                                                    + " values ("
                                                    + "@TaskId, @serverpath, @localpath, @parentid, "
                                                    + "@Computername, @RootEnum, @Name, @status, "
                                                    + "@size, @updatedate, @procflag, @deleteflag"
                                                    + ") ; select last_insert_rowid()";

                        var parameterTaskId = new SQLiteParameter("@TaskId", DbType.Int64);
                        cmd.Parameters.Add(parameterTaskId);
                        parameterTaskId.Value = this.TaskID == null ? DBNull.Value : (object)this.TaskID;

                        var parameterSerPath = new SQLiteParameter("@serverpath", DbType.String);
                        cmd.Parameters.Add(parameterSerPath);
                        parameterSerPath.Value = this.サーバパス;

                        var parameterLocalPath = new SQLiteParameter("@localpath", DbType.String);
                        cmd.Parameters.Add(parameterLocalPath);
                        parameterLocalPath.Value = this.ローカル絶対パス;

                        var parameterParId = new SQLiteParameter("@parentid", DbType.Int64);
                        cmd.Parameters.Add(parameterParId);
                        parameterParId.Value = this.ペアレントID == null ? DBNull.Value : (object)this.ペアレントID;

                        var parameterComputerName = new SQLiteParameter("@Computername", DbType.String);
                        cmd.Parameters.Add(parameterComputerName);
                        parameterComputerName.Value = this.コンピュータ名;

                        var parameterRoot = new SQLiteParameter("@RootEnum", DbType.Int64);
                        cmd.Parameters.Add(parameterRoot);
                        parameterRoot.Value = this.ルート種類;

                        var parameterName = new SQLiteParameter("@Name", DbType.String);
                        cmd.Parameters.Add(parameterName);
                        parameterName.Value = this.アイテム名;

                        var parameterStatus = new SQLiteParameter("@status", DbType.Int64);
                        cmd.Parameters.Add(parameterStatus);
                        parameterStatus.Value = this.アイテムステータス;

                        var parasize = new SQLiteParameter("@size", DbType.Int64);
                        cmd.Parameters.Add(parasize);
                        parasize.Value = this.サイズ == null ? DBNull.Value : (object)this.サイズ.Value;

                        var parametimeStamp = new SQLiteParameter("@updatedate", DbType.DateTime);
                        cmd.Parameters.Add(parametimeStamp);
                        parametimeStamp.Value = this.更新日時 == null ? DBNull.Value : (object)this.更新日時.Value;

                        var parameProcFlag = new SQLiteParameter("@procflag", DbType.Int64);
                        cmd.Parameters.Add(parameProcFlag);
                        parameProcFlag.Value = type == WriteType.Normal ? 1L : Convert.ToInt64(this.処理対象フラグ);

                        var parameterDeleteFlag = new SQLiteParameter("@deleteflag", DbType.Int64);
                        cmd.Parameters.Add(parameterDeleteFlag);
                        parameterDeleteFlag.Value = type == WriteType.Normal ? 0L : Convert.ToInt64(this.削除フラグ);

                        // ExecuteScalar returns the value of last_insert_rowid(). It becomes ID,
                        // which the update methods use to address this row.
                        this.ID = (long)cmd.ExecuteScalar();
                    }
                }
                finally
                {
                    db.Close();
                }
            }
        }
        #region メソッド

        /// <summary>
        /// 処理済みであることを示す
        /// </summary>
        public void 処理済み()
        {
            // Clearing procflag removes the row from all three work lists. The update matches on
            // ID, so on a record that was never written or read it targets id 0.
            using (SQLiteConnection db = new SQLiteConnection(TServiceCommon.CoreProxyWrapper.ConStrRecord))
            {
                try
                {
                    db.Open();
                    using (SQLiteCommand cmd = db.CreateCommand())
                    {
                        cmd.CommandText = "update record set procflag= 0 where id = @id";
                        var parameterId = new SQLiteParameter("@id", DbType.Int64);
                        cmd.Parameters.Add(parameterId);
                        parameterId.Value = this.ID;
                        cmd.ExecuteNonQuery();
                        this.処理対象フラグ = false;
                    }
                }
                finally
                {
                    db.Close();
                }
            }
        }

        /// <summary>
        /// クラウド、ローカルの片方がもしくは両方無くなっていたら呼び出し、データベースに削除フラグを立てます
        /// </summary>
        public void 削除()
        {
            // Sets deleteflag and clears procflag, after which every query in this class ignores
            // the row. Only 削除フラグ is updated on the object, and 処理対象フラグ keeps its old value.
            using (SQLiteConnection db = new SQLiteConnection(TServiceCommon.CoreProxyWrapper.ConStrRecord))
            {
                try
                {
                    db.Open();
                    using (SQLiteCommand cmd = db.CreateCommand())
                    {
                        cmd.CommandText = "update record set deleteflag = 1, procflag = 0  where id = @id";
                        var parameterId = new SQLiteParameter("@id", DbType.Int64);
                        cmd.Parameters.Add(parameterId);
                        parameterId.Value = this.ID;
                        cmd.ExecuteNonQuery();
                        this.削除フラグ = true;
                    }
                }
                finally
                {
                    db.Close();
                }
            }
        }

		/// <summary>
		/// データベースにサーバ削除フラグと処理対象フラグを立てます
		/// </summary>
		public void サーバ削除()
		{
			// Setting serverdeleteflag and procflag moves a row that has no TaskId from the
			// GetUpload対象データ list to the GetUpload削除対象データ list for the same status. A row that has
			// a TaskId drops out of the download list.
			using (SQLiteConnection db = new SQLiteConnection(TServiceCommon.CoreProxyWrapper.ConStrRecord))
			{
				try
				{
					db.Open();
					using (SQLiteCommand cmd = db.CreateCommand())
					{
						cmd.CommandText = "update record set serverDeleteflag = 1, procflag = 1 where id = @id";
						var parameterId = new SQLiteParameter("@id", DbType.Int64);
						cmd.Parameters.Add(parameterId);
						parameterId.Value = this.ID;
						cmd.ExecuteNonQuery();
						this.サーバ削除フラグ = true;
					}
				}
				finally
				{
					db.Close();
				}
			}
		}

        /// <summary>
        /// 次回のチェックを通過させるためのメソッド
        /// データベースに対して処理対象フラグを立てる
        /// </summary>
        public void アップロード対象()
        {
            // Setting procflag back to 1 returns the row to whichever work list its
            // serverdeleteflag and TaskId select.
            using (SQLiteConnection db = new SQLiteConnection(TServiceCommon.CoreProxyWrapper.ConStrRecord))
            {
                try
                {
                    db.Open();
                    using (SQLiteCommand cmd = db.CreateCommand())
                    {
                        cmd.CommandText = "update record set procflag = 1 where id = @id";
                        var parameterId = new SQLiteParameter("@id", DbType.Int64);
                        cmd.Parameters.Add(parameterId);
                        parameterId.Value = this.ID;
                        cmd.ExecuteNonQuery();
                        this.処理対象フラグ = true;
                    }
                }
                finally
                {
                    db.Close();
                }
            }
        }

        /// <summary>
        /// データベースのサイズと更新日時を上書きする
        /// </summary>
        public void Update(long aサイズ, DateTime a更新日時)
        {
            // Overwrites only size and updatedate for the row with this ID, then copies the values
            // onto the object. The flags are untouched, so the row stays in the same work lists.
            using (SQLiteConnection db = new SQLiteConnection(TServiceCommon.CoreProxyWrapper.ConStrRecord))
            {
                try
                {
                    db.Open();
                    using (SQLiteCommand cmd = db.CreateCommand())
                    {
                        cmd.CommandText = "update record set size=@size, updatedate=@updatedate where id = @id";

                        var parameterSize = new SQLiteParameter("@size", DbType.Int64);
                        cmd.Parameters.Add(parameterSize);
                        parameterSize.Value = aサイズ;

                        var parameterUpdateDate = new SQLiteParameter("@updatedate", DbType.DateTime);
                        cmd.Parameters.Add(parameterUpdateDate);
                        parameterUpdateDate.Value = a更新日時;

                        var parameterId = new SQLiteParameter("@id", DbType.Int64);
                        cmd.Parameters.Add(parameterId);
                        parameterId.Value = this.ID;
                        cmd.ExecuteNonQuery();
                        this.サイズ = aサイズ;
                        this.更新日時 = a更新日時;
                    }
                }
                finally
                {
                    db.Close();
                }
            }
        }
        #endregion
    }
}
