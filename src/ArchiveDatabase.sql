-- The archive database: one number a migration run, and the scripts saved under it.
CREATE TABLE dbo.SQLMigrationID (CurrentMigrationID int NOT NULL, MigrationDate datetime NOT NULL)
GO
INSERT INTO dbo.SQLMigrationID VALUES (0, GETDATE())
GO
-- The number of the run about to be added.
CREATE FUNCTION dbo.GetMigrationID() RETURNS int AS
BEGIN
    RETURN (SELECT MAX(CurrentMigrationID) + 1 FROM dbo.SQLMigrationID)
END
GO
-- The columns in the order of ArchiveProcessor's insert.
CREATE TABLE dbo.SQLObjectArchive (
    OBJECT_NAME nvarchar(256) NOT NULL,
    OBJECT_TYPE nvarchar(2) NOT NULL,
    CREATE_DATE datetime NULL,
    MODIFIED_DATE datetime NULL,
    SERVER_NAME nvarchar(256) NOT NULL,
    DATABASE_NAME nvarchar(256) NOT NULL,
    DEFINITION nvarchar(max) NULL,
    MIGRATION_DATE datetime NOT NULL,
    MIGRATED_BY nvarchar(256) NULL,
    ACTION nvarchar(50) NULL,
    ACTION_REASON nvarchar(256) NULL,
    PATH_NAME nvarchar(256) NULL,
    MIGRATION_ID int NOT NULL,
    NOTES nvarchar(max) NULL
)
