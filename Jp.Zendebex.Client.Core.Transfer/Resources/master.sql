-- Template of master.db (settings, tasks and logs), built into the Transfer assembly.
-- Column types follow the readers: BOOLEAN is read as bool, DATETIME as DateTime, INTEGER as long.
create table KeyValueStore (Key TEXT primary key, Value TEXT);
create table CurrentStatus (id INTEGER primary key, Count INTEGER not null, Max INTEGER not null, Status INTEGER not null);
create table Tasks (id INTEGER primary key autoincrement, name TEXT not null, procflag BOOLEAN not null default 0,
    previous DATETIME, freq INTEGER, UpDownStatus INTEGER not null, force BOOLEAN not null default 0,
    MaxLogDetailsID INTEGER, RepositoryId TEXT);
create table TasksChild (id INTEGER primary key, taskid INTEGER not null, status INTEGER not null, path TEXT not null, ServerPath TEXT);
create table SpecialFolders (Key TEXT primary key, Value TEXT);
create table Log (id INTEGER primary key, TaskId INTEGER, StartDate DATETIME, ProcessName TEXT);
create table LogDetail (id INTEGER primary key, LogId INTEGER, ProcDate DATETIME, RecordID INTEGER, Status INTEGER, Message TEXT);

-- One row per TKeyValueStore.KeyNameEnum member: the code only updates them. Waits are milliseconds,
-- the buffer size is bytes.
insert into KeyValueStore (Key, Value) values
    ('Break', '0'), ('RetryMax', '3'), ('RetryInterVal', '100'),
    ('SpeedFast', '0'), ('SpeedMiddle', '10'), ('SpeedSlow', '100'), ('SpeedVerySlow', '500'),
    ('Schema', '1'), ('Speed', '0'), ('UpDownUnitSize', '65536'), ('UpdateNotification', '0'),
    ('UpdateTaskMaxLogID', '0'), ('TransferMaxLogID', '0');
insert into CurrentStatus (id, Count, Max, Status) values (1, 0, 0, 0);
