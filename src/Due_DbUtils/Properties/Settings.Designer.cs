namespace Due_DbUtils.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.1.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"DECLARE @retTbl TABLE (DB_NAME nvarchar(500), BACKUP_FILE_NAME nvarchar(max))
 
DECLARE db_cursor CURSOR FOR  
	SELECT name
	FROM master.dbo.sysdatabases
	WHERE name LIKE @fileNamePattern
	  AND name NOT IN ('master','model','msdb','tempdb')
	  AND name NOT LIKE '%_SIMULAZIONE_AGGIORNAMENTO'
	  AND name NOT LIKE 'DD_DEMO_%'

DECLARE @name VARCHAR(500) -- database name

OPEN db_cursor
FETCH NEXT FROM db_cursor INTO @name
 
WHILE @@FETCH_STATUS = 0 BEGIN
    DECLARE @fileName NVARCHAR(max) -- filename for backup
    SET @fileName = @path + @name
    
    IF (@fileDate is not null and @fileDate <>'') BEGIN
		SET @fileName = @fileName + '_' + @fileDate
    END
    
    SET @fileName = @fileName + '.BAK'
    
    PRINT @fileName
	
    DECLARE @backupStatement NVARCHAR(MAX)
    SET @backupStatement = 'BACKUP DATABASE ' + QUOTENAME(@name) + ' TO DISK = ''' + REPLACE(@fileName, '''', '''''') + ''' WITH INIT;'
    
    EXEC(@backupStatement)
	
	INSERT INTO @retTbl (DB_NAME, BACKUP_FILE_NAME) VALUES (@name, @fileName)
	
    FETCH NEXT FROM db_cursor INTO @name
END

CLOSE db_cursor
DEALLOCATE db_cursor

SELECT * FROM @retTbl")]
        public string BackupDatabasesScript {
            get {
                return ((string)(this["BackupDatabasesScript"]));
            }
            set {
                this["BackupDatabasesScript"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"DECLARE @LogicalNameData varchar(max)
DECLARE @LogicalNameLog varchar(max)
DECLARE @PhysicalNameData NVARCHAR(MAX)
DECLARE @PhysicalNameLog NVARCHAR(MAX)

declare @NewPhysicalNameData nvarchar(MAX)
declare @NewPhysicalNameLog nvarchar(MAX)

DECLARE @server_version NVARCHAR(MAX)
SELECT @server_version = CONVERT(VARCHAR, SERVERPROPERTY('productversion'))

IF LEFT(@server_version, 2) = '10' BEGIN

	DECLARE @Table2008 TABLE (LogicalName varchar(max),[PhysicalName] varchar(max), [Type] varchar, [FileGroupName] varchar(128), [Size] varchar(128), 
				[MaxSize] varchar(128), [FileId]varchar(128), [CreateLSN]varchar(128), [DropLSN]varchar(128), [UniqueId]varchar(128), [ReadOnlyLSN]varchar(128), [ReadWriteLSN]varchar(128), 
				[BackupSizeInBytes]varchar(128), [SourceBlockSize]varchar(128), [FileGroupId]varchar(128), [LogGroupGUID]varchar(128), [DifferentialBaseLSN]varchar(128), [DifferentialBaseGUID]varchar(128), [IsReadOnly]varchar(128), [IsPresent]varchar(128), [TDEThumbprint]varchar(128)
	)

	DECLARE @fileListOnlyStatement NVARCHAR(MAX)
	SET @fileListOnlyStatement = 'RESTORE FILELISTONLY FROM DISK=''' + REPLACE(@BackupPath, '''', '''''') + ''''

	INSERT INTO @Table2008
	EXEC(@fileListOnlyStatement)

	--SELECT * FROM @Table2008

	SET @LogicalNameData = (SELECT LogicalName FROM @Table2008 WHERE Type = 'D')
	SET @LogicalNameLog = (SELECT LogicalName FROM @Table2008 WHERE Type = 'L')
	SET @PhysicalNameData = (SELECT PhysicalName FROM @Table2008 WHERE Type = 'D')
	SET @PhysicalNameLog = (SELECT PhysicalName FROM @Table2008 WHERE Type = 'L')

	IF (@PhysicalNameData NOT LIKE '%.mdf') BEGIN
		SET @PhysicalNameData = @PhysicalNameData + '.mdf'
	END

	IF (@PhysicalNameLog NOT LIKE '%.ldf') BEGIN
		SET @PhysicalNameLog = @PhysicalNameLog + '.ldf'
	END
	
	set @NewPhysicalNameData = replace(@PhysicalNameData, '.mdf', '___' + @NewDBName + '.mdf')
	set @NewPhysicalNameLog = replace(@PhysicalNameLog, '.ldf', '___' + @NewDBName + '.ldf')

	RESTORE DATABASE @NewDBName 
	FROM DISK = @BackupPath
	WITH MOVE @LogicalNameData TO @NewPhysicalNameData, 
		 MOVE @LogicalNameLog TO @NewPhysicalNameLog,  
		 REPLACE,
		 STATS = 10

	SELECT  @NewPhysicalNameData, @NewPhysicalNameLog

END
ELSE BEGIN

	IF CHARINDEX('\', @BackupPath) <= 0 BEGIN
		DECLARE @lastBackupPath VARCHAR(MAX)
		SET @lastBackupPath = NULL

		SELECT TOP 1 @lastBackupPath = physical_device_name
		FROM msdb.dbo.backupset AS a
		INNER JOIN msdb.dbo.backupmediafamily AS b
				ON a.media_set_id = b.media_set_id
		ORDER BY a.backup_finish_date DESC

		IF CHARINDEX('\', @lastBackupPath) > 0 BEGIN
			SET @lastBackupPath = LEFT(@lastBackupPath, LEN(@lastBackupPath) - CHARINDEX('\', REVERSE(@lastBackupPath)))
		END

		SET @BackupPath = @lastBackupPath + '\' + @BackupPath
	END

	CREATE TABLE #Table2005 (LogicalName varchar(max),[PhysicalName] varchar(max), [Type] varchar, [FileGroupName] varchar(128), [Size] varchar(128),
	[MaxSize] varchar(128), [FileId]varchar(128), [CreateLSN]varchar(128), [DropLSN]varchar(128), [UniqueId]varchar(128), [ReadOnlyLSN]varchar(128), [ReadWriteLSN]varchar(128),
	[BackupSizeInBytes]varchar(128), [SourceBlockSize]varchar(128), [FileGroupId]varchar(128), [LogGroupGUID]varchar(128), [DifferentialBaseLSN]varchar(128), [DifferentialBaseGUID]varchar(128), [IsReadOnly]varchar(128), [IsPresent]varchar(128) )
	IF CAST(PARSENAME(@server_version, 4) AS INT) >= 10 ALTER TABLE #Table2005 ADD [TDEThumbprint] varchar(128)
	IF CAST(PARSENAME(@server_version, 4) AS INT) >= 13 ALTER TABLE #Table2005 ADD [SnapshotUrl] varchar(360)

	DECLARE @restoreFileListOnlyStatement NVARCHAR(MAX)
	SET @restoreFileListOnlyStatement = 'RESTORE FILELISTONLY FROM DISK=''{{ BACKUP_FILE_PATH }}'''

	SET @restoreFileListOnlyStatement = REPLACE(@restoreFileListOnlyStatement, '{{ BACKUP_FILE_PATH }}', REPLACE(@BackupPath, '''', ''''''))

	INSERT INTO #Table2005
	EXEC(@restoreFileListOnlyStatement)

	SET @LogicalNameData = (SELECT LogicalName FROM #Table2005 WHERE Type = 'D')
	SET @LogicalNameLog = (SELECT LogicalName FROM #Table2005 WHERE Type = 'L')
	SET @PhysicalNameData = (SELECT PhysicalName FROM #Table2005 WHERE Type = 'D')
	SET @PhysicalNameLog = (SELECT PhysicalName FROM #Table2005 WHERE Type = 'L')

	IF (@PhysicalNameData NOT LIKE '%.mdf') BEGIN
		SET @PhysicalNameData = @PhysicalNameData + '.mdf'
	END

	IF (@PhysicalNameLog NOT LIKE '%.ldf') BEGIN
		SET @PhysicalNameLog = @PhysicalNameLog + '.ldf'
	END

	set @NewPhysicalNameData = replace(@PhysicalNameData, '.mdf', '___' + @NewDBName + '.mdf')
	set @NewPhysicalNameLog = replace(@PhysicalNameLog, '.ldf', '___' + @NewDBName + '.ldf')


	DECLARE @restoreStatement NVARCHAR(MAX)
	SET @restoreStatement = ''

	SET @restoreStatement = @restoreStatement + 'RESTORE DATABASE [' + REPLACE(@NewDBName, ']', ']]') + ']' + CHAR(13)
	SET @restoreStatement = @restoreStatement + 'FROM DISK = ''' + REPLACE(@BackupPath, '''', '''''') + '''' + CHAR(13)
	SET @restoreStatement = @restoreStatement + 'WITH MOVE ''' + REPLACE(@LogicalNameData, '''', '''''') + ''' TO ''' + REPLACE(@NewPhysicalNameData, '''', '''''') + '''' + CHAR(13)
	SET @restoreStatement = @restoreStatement + '	 ,MOVE ''' + REPLACE(@LogicalNameLog, '''', '''''') + ''' TO ''' + REPLACE(@NewPhysicalNameLog, '''', '''''') + '''' + CHAR(13)
	SET @restoreStatement = @restoreStatement + '    ,REPLACE' + CHAR(13)
	SET @restoreStatement = @restoreStatement + '    ,STATS = 10' + CHAR(13) + CHAR(13)

	SET @restoreStatement = @restoreStatement + 'SELECT  ''' + REPLACE(@NewPhysicalNameData, '''', '''''') + ''', ''' + REPLACE(@NewPhysicalNameLog, '''', '''''') + ''''

	EXEC(@restoreStatement)

END")]
        public string RestoreDatabaseScript {
            get {
                return ((string)(this["RestoreDatabaseScript"]));
            }
            set {
                this["RestoreDatabaseScript"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("900")]
        public int BackupTimeout {
            get {
                return ((int)(this["BackupTimeout"]));
            }
            set {
                this["BackupTimeout"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("900")]
        public int RestoreTimeout {
            get {
                return ((int)(this["RestoreTimeout"]));
            }
            set {
                this["RestoreTimeout"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"IF NOT EXISTS (SELECT * FROM sys.databases WHERE name = @DatabaseName) BEGIN
	DECLARE @query NVARCHAR(MAX)
	SET @query = 'CREATE DATABASE ' + QUOTENAME(@DatabaseName)

	EXEC(@query)
END")]
        public string CreateDatabaseIfNotExistsScript {
            get {
                return ((string)(this["CreateDatabaseIfNotExistsScript"]));
            }
            set {
                this["CreateDatabaseIfNotExistsScript"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"DECLARE @LogicalNameData varchar(max)
DECLARE @LogicalNameLog varchar(max)
DECLARE @PhysicalNameData NVARCHAR(MAX)
DECLARE @PhysicalNameLog NVARCHAR(MAX)

declare @NewPhysicalNameData nvarchar(MAX)
declare @NewPhysicalNameLog nvarchar(MAX)

DECLARE @@server_version NVARCHAR(MAX)
SELECT @@server_version = CONVERT(VARCHAR, SERVERPROPERTY('productversion'))

IF LEFT(@@server_version, 2) = '10' BEGIN

	DECLARE @Table2008 TABLE (LogicalName varchar(max),[PhysicalName] varchar(max), [Type] varchar, [FileGroupName] varchar(128), [Size] varchar(128), 
				[MaxSize] varchar(128), [FileId]varchar(128), [CreateLSN]varchar(128), [DropLSN]varchar(128), [UniqueId]varchar(128), [ReadOnlyLSN]varchar(128), [ReadWriteLSN]varchar(128), 
				[BackupSizeInBytes]varchar(128), [SourceBlockSize]varchar(128), [FileGroupId]varchar(128), [LogGroupGUID]varchar(128), [DifferentialBaseLSN]varchar(128), [DifferentialBaseGUID]varchar(128), [IsReadOnly]varchar(128), [IsPresent]varchar(128), [TDEThumbprint]varchar(128)
	)

	DECLARE @fileListOnlyStatement NVARCHAR(MAX)
	SET @fileListOnlyStatement = 'RESTORE FILELISTONLY FROM DISK=''' + REPLACE(@BackupPath, '''', '''''') + ''''

	INSERT INTO @Table2008
	EXEC(@fileListOnlyStatement)

	--SELECT * FROM @Table  

	SET @LogicalNameData=(SELECT LogicalName FROM @Table2008 WHERE Type='D')
	SET @LogicalNameLog=(SELECT LogicalName FROM @Table2008 WHERE Type='L')
	SET @PhysicalNameData=(SELECT PhysicalName FROM @Table2008 WHERE Type='D')
	SET @PhysicalNameLog=(SELECT PhysicalName FROM @Table2008 WHERE Type='L')

	IF (@PhysicalNameData NOT LIKE '%.mdf') BEGIN
		SET @PhysicalNameData = @PhysicalNameData + '.mdf'
	END

	IF (@PhysicalNameLog NOT LIKE '%.ldf') BEGIN
		SET @PhysicalNameLog = @PhysicalNameLog + '.ldf'
	END

	IF @DestinationPath IS NULL OR LTRIM(RTRIM(@DestinationPath)) = '' BEGIN

		SELECT @DestinationPath = SUBSTRING(physical_name, 1, CHARINDEX(N'master.mdf', LOWER(physical_name)) - 1)
		FROM master.sys.master_files
		WHERE database_id = 1 AND file_id = 1

	END

	set @NewPhysicalNameData = @DestinationPath + @NewDBName + '.mdf'
	set @NewPhysicalNameLog = @DestinationPath + @NewDBName + '_1.ldf'

	RESTORE DATABASE @NewDBName 
	FROM DISK = @BackupPath
	WITH MOVE @LogicalNameData TO @NewPhysicalNameData, 
		 MOVE @LogicalNameLog TO @NewPhysicalNameLog,  
		 REPLACE,
		 STATS = 10

	SELECT  @NewPhysicalNameData, @NewPhysicalNameLog

END
ELSE BEGIN

	IF CHARINDEX('\', @BackupPath) <= 0 BEGIN
		DECLARE @lastBackupPath VARCHAR(MAX)
		SET @lastBackupPath = NULL

		SELECT TOP 1 @lastBackupPath = physical_device_name
		FROM msdb.dbo.backupset AS a
		INNER JOIN msdb.dbo.backupmediafamily AS b
				ON a.media_set_id = b.media_set_id
		ORDER BY a.backup_finish_date DESC

		IF CHARINDEX('\', @lastBackupPath) > 0 BEGIN
			SET @lastBackupPath = LEFT(@lastBackupPath, LEN(@lastBackupPath) - CHARINDEX('\', REVERSE(@lastBackupPath)))
		END

		SET @BackupPath = @lastBackupPath + '\' + @BackupPath
	END

	CREATE TABLE #Table2005 (LogicalName varchar(max),[PhysicalName] varchar(max), [Type] varchar, [FileGroupName] varchar(128), [Size] varchar(128), 
	[MaxSize] varchar(128), [FileId] varchar(128), [CreateLSN] varchar(128), [DropLSN] varchar(128), [UniqueId] varchar(128), [ReadOnlyLSN] varchar(128), [ReadWriteLSN] varchar(128), 
	[BackupSizeInBytes] varchar(128), [SourceBlockSize] varchar(128), [FileGroupId] varchar(128), [LogGroupGUID] varchar(128), [DifferentialBaseLSN] varchar(128), [DifferentialBaseGUID] varchar(128), [IsReadOnly] varchar(128), [IsPresent] varchar(128))
	IF CAST(PARSENAME(@@server_version, 4) AS INT) >= 10 ALTER TABLE #Table2005 ADD [TDEThumbprint] varchar(128)
	IF CAST(PARSENAME(@@server_version, 4) AS INT) >= 13 ALTER TABLE #Table2005 ADD [SnapshotUrl] varchar(360)

	DECLARE @restoreFileListOnlyStatement NVARCHAR(MAX)
	SET @restoreFileListOnlyStatement = 'RESTORE FILELISTONLY FROM DISK=''{{ BACKUP_FILE_PATH }}'''

	SET @restoreFileListOnlyStatement = REPLACE(@restoreFileListOnlyStatement, '{{ BACKUP_FILE_PATH }}', REPLACE(@BackupPath, '''', ''''''))

	INSERT INTO #Table2005
	EXEC(@restoreFileListOnlyStatement)

	SET @LogicalNameData = (SELECT LogicalName FROM #Table2005 WHERE Type = 'D')
	SET @LogicalNameLog = (SELECT LogicalName FROM #Table2005 WHERE Type = 'L')
	SET @PhysicalNameData = (SELECT PhysicalName FROM #Table2005 WHERE Type = 'D')
	SET @PhysicalNameLog = (SELECT PhysicalName FROM #Table2005 WHERE Type = 'L')

	IF (@PhysicalNameData NOT LIKE '%.mdf') BEGIN
		SET @PhysicalNameData = @PhysicalNameData + '.mdf'
	END

	IF (@PhysicalNameLog NOT LIKE '%.ldf') BEGIN
		SET @PhysicalNameLog = @PhysicalNameLog + '.ldf'
	END

	IF @DestinationPath IS NULL OR LTRIM(RTRIM(@DestinationPath)) = '' BEGIN

		SELECT @DestinationPath = SUBSTRING(physical_name, 1, CHARINDEX(N'master.mdf', LOWER(physical_name)) - 1)
		FROM master.sys.master_files
		WHERE database_id = 1 AND file_id = 1

	END

	set @NewPhysicalNameData = @DestinationPath + @NewDBName + '.mdf'
	set @NewPhysicalNameLog = @DestinationPath + @NewDBName + '_1.ldf'


	DECLARE @restoreStatement NVARCHAR(MAX)
	SET @restoreStatement = ''

	SET @restoreStatement = @restoreStatement + 'RESTORE DATABASE [' + REPLACE(@NewDBName, ']', ']]') + ']' + CHAR(13)
	SET @restoreStatement = @restoreStatement + 'FROM DISK = ''' + REPLACE(@BackupPath, '''', '''''') + '''' + CHAR(13)
	SET @restoreStatement = @restoreStatement + 'WITH MOVE ''' + REPLACE(@LogicalNameData, '''', '''''') + ''' TO ''' + REPLACE(@NewPhysicalNameData, '''', '''''') + '''' + CHAR(13)
	SET @restoreStatement = @restoreStatement + '	 ,MOVE ''' + REPLACE(@LogicalNameLog, '''', '''''') + ''' TO ''' + REPLACE(@NewPhysicalNameLog, '''', '''''') + '''' + CHAR(13)
	SET @restoreStatement = @restoreStatement + '    ,REPLACE' + CHAR(13)
	SET @restoreStatement = @restoreStatement + '    ,STATS = 10' + CHAR(13) + CHAR(13)

	SET @restoreStatement = @restoreStatement + 'SELECT  ''' + REPLACE(@NewPhysicalNameData, '''', '''''') + ''', ''' + REPLACE(@NewPhysicalNameLog, '''', '''''') + ''''

	EXEC(@restoreStatement)

END")]
        public string RestoreDatabaseWithMoveScript {
            get {
                return ((string)(this["RestoreDatabaseWithMoveScript"]));
            }
            set {
                this["RestoreDatabaseWithMoveScript"] = value;
            }
        }
    }
}
