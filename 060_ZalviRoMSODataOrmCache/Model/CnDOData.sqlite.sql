-- Tables of the OData cache database (060) for SQLite, as CnDOData.ssdl maps them.
CREATE TABLE IF NOT EXISTS Associations (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  Name NVARCHAR NOT NULL,
  SourceEntity_ID INTEGER NOT NULL REFERENCES Entities(ID),
  TargetEntity_ID INTEGER NOT NULL REFERENCES Entities(ID),
  Multiplicity SMALLINT NOT NULL
);
CREATE TABLE IF NOT EXISTS CachingRules (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  Description NVARCHAR,
  Assembly NVARCHAR,
  TypeName NVARCHAR,
  Parameters NVARCHAR
);
CREATE TABLE IF NOT EXISTS Columns (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  Entity_ID INTEGER NOT NULL REFERENCES Entities(ID),
  Name NVARCHAR NOT NULL,
  Type INTEGER NOT NULL,
  Length INTEGER NOT NULL,
  Scale INTEGER NOT NULL,
  Nullable BIT NOT NULL,
  ColNo INTEGER NOT NULL,
  KeyIndex INTEGER NOT NULL,
  Description NVARCHAR
);
CREATE TABLE IF NOT EXISTS Entities (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  NameSpace_ID INTEGER NOT NULL REFERENCES NameSpaces(ID),
  CachingRule_ID INTEGER REFERENCES CachingRules(ID),
  Name NVARCHAR NOT NULL,
  Flags INT NOT NULL,
  CreationTimeUTC DATETIME,
  Description NVARCHAR,
  PreviousModificationTime DATETIME,
  ModificationTime DATETIME
);
CREATE TABLE IF NOT EXISTS EntitiesDataPaths (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  EntityParametersValues_ID INTEGER NOT NULL REFERENCES EntitiesParametersValues(ID),
  RelativePath NVARCHAR,
  FileName NVARCHAR,
  TTLInSeconds INTEGER,
  PathType INTEGER,
  CreationTimeUTC DATETIME
);
CREATE TABLE IF NOT EXISTS EntitiesParametersValues (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  UserAndEntity_ID INTEGER NOT NULL REFERENCES UserAndEntities(ID),
  ParametersValuesSHA1 BLOB,
  ParametersValues NVARCHAR
);
CREATE TABLE IF NOT EXISTS Machines (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  Name NVARCHAR NOT NULL
);
CREATE TABLE IF NOT EXISTS NameSpaces (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  Machine_ID INTEGER NOT NULL REFERENCES Machines(ID),
  Name NVARCHAR NOT NULL,
  Description NVARCHAR
);
CREATE TABLE IF NOT EXISTS Relations (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  Association_ID INTEGER NOT NULL REFERENCES Associations(ID),
  SourceColumn_ID INTEGER NOT NULL REFERENCES Columns(ID),
  TargetColumn_ID INTEGER NOT NULL REFERENCES Columns(ID)
);
CREATE TABLE IF NOT EXISTS UserAndEntities (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  User_ID INTEGER NOT NULL REFERENCES Users(ID),
  Entity_ID INTEGER NOT NULL REFERENCES Entities(ID)
);
CREATE TABLE IF NOT EXISTS Users (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  Machine_ID INTEGER NOT NULL REFERENCES Machines(ID),
  Name NVARCHAR NOT NULL
);
-- Views read by the publishing tool (003) as dbo.EntitiesView, dbo.ColumnsView and dbo.RelationsView
-- (the context names this database "dbo" as well: CnDODataDbConfiguration.NameDatabaseDbo). Entities.Flags is declared
-- INT so that it reads back as Int32, like SQL Server's int (003 unboxes EntityFlags from the view).
CREATE VIEW IF NOT EXISTS EntitiesView AS
SELECT m.Name AS MachineName, n.Name AS NameSpace, e.ID AS ID, e.Name AS EntityName, e.Flags AS EntityFlags,
       c.Description AS Caching, c.Assembly AS CachingAssembly, c.TypeName AS CachingType, c.Parameters AS CachingParameters,
       e.CachingRule_ID AS Caching_ID, e.CreationTimeUTC AS CreationTimeUTC, e.ModificationTime AS ModificationTime
FROM Entities e JOIN NameSpaces n ON n.ID = e.NameSpace_ID JOIN Machines m ON m.ID = n.Machine_ID
LEFT JOIN CachingRules c ON c.ID = e.CachingRule_ID;
CREATE VIEW IF NOT EXISTS ColumnsView AS
SELECT m.Name AS MachineName, n.Name AS NameSpace, e.Name AS EntityName, c.ColNo AS ColNo, c.Name AS Name, c.Type AS Type,
       c.Length AS Length, c.Scale AS Scale, c.Nullable AS Nullable, c.KeyIndex AS KeyIndex, c.Description AS Description
FROM Columns c JOIN Entities e ON e.ID = c.Entity_ID JOIN NameSpaces n ON n.ID = e.NameSpace_ID JOIN Machines m ON m.ID = n.Machine_ID;
CREATE VIEW IF NOT EXISTS RelationsView AS
SELECT m.Name AS MachineName, n.Name AS NameSpace, a.Name AS Name, r.ID AS ID, se.Name AS SourceEntityName, sc.Name AS SourceColumnName,
       te.Name AS TargetEntityName, tc.Name AS TargetColumnName, a.Multiplicity AS Multiplicity
FROM Relations r JOIN Associations a ON a.ID = r.Association_ID
JOIN Entities se ON se.ID = a.SourceEntity_ID JOIN Entities te ON te.ID = a.TargetEntity_ID
JOIN Columns sc ON sc.ID = r.SourceColumn_ID JOIN Columns tc ON tc.ID = r.TargetColumn_ID
JOIN NameSpaces n ON n.ID = se.NameSpace_ID JOIN Machines m ON m.ID = n.Machine_ID;
