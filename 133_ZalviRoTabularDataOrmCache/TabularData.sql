-- Schema of the ORM cache database (SQLite), created by ZalviRoWebServicesEntities when the database
-- holds no table: the catalog of cached results, their messages and reference counts, and NR_Locks,
-- the named locks that LockUnlock takes (NR_Lock/NR_Unlock on SQL Server).
CREATE TABLE CacheCatalog (ID INTEGER PRIMARY KEY, "Key" blob NOT NULL, CreationTimeUTC datetime NOT NULL, TTLInMinutes int NOT NULL, State smallint NOT NULL, Data nvarchar(4000), DataType int);
CREATE TABLE Info (ID INTEGER PRIMARY KEY, CacheCatalog_ID int NOT NULL, Msg ntext, Debug ntext);
CREATE TABLE Reference (ID INTEGER PRIMARY KEY, CacheCatalog_ID int NOT NULL, ReferenceCount int NOT NULL, LastUpdateTimeUTC datetime);
CREATE TABLE NR_Locks (operation_id nvarchar(255) PRIMARY KEY);
