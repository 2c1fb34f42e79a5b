-- Template of transaction.db (the scanned local and remote items), built into the Transfer assembly.
create table Record (id INTEGER primary key, TaskId INTEGER, serverpath TEXT not null, localpath TEXT, parentid INTEGER,
    Computername TEXT not null, RootEnum INTEGER not null, Name TEXT not null, status INTEGER not null, size INTEGER,
    updatedate DATETIME, ProcFlag BOOLEAN not null default 0, DeleteFlag BOOLEAN not null default 0,
    serverdeleteflag BOOLEAN not null default 0);
create table KeyValueStore (Key TEXT primary key, Value TEXT);
insert into KeyValueStore (Key, Value) values ('Schema', '1');
