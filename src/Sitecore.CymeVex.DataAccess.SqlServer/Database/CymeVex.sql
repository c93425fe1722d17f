-- CymeVex database for Sitecore.CymeVex.DataAccess.SqlServer (run on an empty database).
-- An entry holds per contact the Current values (what Komfo has) and the New values (what the contact list has now).
-- BatchType: 1 DeltaPlus (add), 2 DeltaMinus (remove). BatchSchema: 1 Emails, 2 PhoneNumbers, 3 FacebookUids.

CREATE TABLE [dbo].[CustomAudiencePartition]
(
    [Partition] int NOT NULL PRIMARY KEY
);
GO
INSERT INTO [dbo].[CustomAudiencePartition] ([Partition]) VALUES (1), (2), (3), (4);
GO
CREATE TABLE [dbo].[CustomAudienceEntry]
(
    [Id] uniqueidentifier NOT NULL DEFAULT NEWID() PRIMARY KEY,
    [Partition] int NOT NULL,
    [CustomAudienceId] uniqueidentifier NOT NULL,
    [ContactId] uniqueidentifier NOT NULL,
    [CurrentEmailHash] nvarchar(256) COLLATE Latin1_General_BIN2 NULL,
    [CurrentPhoneNumberHash] nvarchar(256) COLLATE Latin1_General_BIN2 NULL,
    [CurrentFacebookUid] nvarchar(256) COLLATE Latin1_General_BIN2 NULL,
    [CurrentFacebookAppId] nvarchar(256) NULL,
    [NewEmailHash] nvarchar(256) COLLATE Latin1_General_BIN2 NULL,
    [NewPhoneNumberHash] nvarchar(256) COLLATE Latin1_General_BIN2 NULL,
    [NewFacebookUid] nvarchar(256) COLLATE Latin1_General_BIN2 NULL,
    [NewFacebookAppId] nvarchar(256) NULL,
    CONSTRAINT [UQ_CustomAudienceEntry_Contact] UNIQUE ([CustomAudienceId], [ContactId])
);
GO
CREATE TABLE [dbo].[CustomAudienceBatch]
(
    [Id] uniqueidentifier NOT NULL PRIMARY KEY,
    [Partition] int NOT NULL,
    [CustomAudienceId] uniqueidentifier NOT NULL,
    [BatchType] tinyint NOT NULL,
    [BatchSchema] tinyint NOT NULL,
    [IsSent] bit NOT NULL DEFAULT 0,
    [EntriesSent] int NOT NULL DEFAULT 0
);
GO
CREATE TABLE [dbo].[CustomAudienceBatchEntry]
(
    [BatchId] uniqueidentifier NOT NULL REFERENCES [dbo].[CustomAudienceBatch] ([Id]) ON DELETE CASCADE,
    [EntryId] uniqueidentifier NOT NULL REFERENCES [dbo].[CustomAudienceEntry] ([Id]) ON DELETE CASCADE,
    PRIMARY KEY ([BatchId], [EntryId])
);
GO
CREATE TYPE [dbo].[CustomAudienceList] AS TABLE
(
    [ContactId] uniqueidentifier NOT NULL PRIMARY KEY,
    [EmailHash] nvarchar(256) NULL,
    [PhoneNumberHash] nvarchar(256) NULL,
    [FacebookUid] nvarchar(256) NULL,
    [FacebookAppId] nvarchar(256) NULL
);
GO
CREATE PROCEDURE [dbo].[GetCustomAudienceEntriesCount] @CustomAudienceId uniqueidentifier
AS
    SELECT COUNT(*) FROM [dbo].[CustomAudienceEntry] WHERE [CustomAudienceId] = @CustomAudienceId;
GO
CREATE PROCEDURE [dbo].[MergeCustomAudienceEntries] @CustomAudienceId uniqueidentifier, @Partition int, @CustomAudienceList [dbo].[CustomAudienceList] READONLY
AS
    UPDATE e SET [NewEmailHash] = l.[EmailHash], [NewPhoneNumberHash] = l.[PhoneNumberHash], [NewFacebookUid] = l.[FacebookUid], [NewFacebookAppId] = l.[FacebookAppId]
    FROM [dbo].[CustomAudienceEntry] e JOIN @CustomAudienceList l ON l.[ContactId] = e.[ContactId]
    WHERE e.[CustomAudienceId] = @CustomAudienceId;
    INSERT INTO [dbo].[CustomAudienceEntry] ([Partition], [CustomAudienceId], [ContactId], [NewEmailHash], [NewPhoneNumberHash], [NewFacebookUid], [NewFacebookAppId])
    SELECT @Partition, @CustomAudienceId, l.[ContactId], l.[EmailHash], l.[PhoneNumberHash], l.[FacebookUid], l.[FacebookAppId]
    FROM @CustomAudienceList l
    WHERE NOT EXISTS (SELECT 1 FROM [dbo].[CustomAudienceEntry] e WHERE e.[CustomAudienceId] = @CustomAudienceId AND e.[ContactId] = l.[ContactId]);
GO
CREATE PROCEDURE [dbo].[MoveCustomAudienceEntriesNewDataToCurrentData] @CustomAudienceId uniqueidentifier
AS
    UPDATE [dbo].[CustomAudienceEntry]
    SET [CurrentEmailHash] = [NewEmailHash], [CurrentPhoneNumberHash] = [NewPhoneNumberHash], [CurrentFacebookUid] = [NewFacebookUid], [CurrentFacebookAppId] = [NewFacebookAppId],
        [NewEmailHash] = NULL, [NewPhoneNumberHash] = NULL, [NewFacebookUid] = NULL, [NewFacebookAppId] = NULL
    WHERE [CustomAudienceId] = @CustomAudienceId;
GO
CREATE PROCEDURE [dbo].[DeleteEmptyCustomAudienceEntries] @CustomAudienceId uniqueidentifier
AS
    DELETE FROM [dbo].[CustomAudienceEntry]
    WHERE [CustomAudienceId] = @CustomAudienceId
        AND [CurrentEmailHash] IS NULL AND [CurrentPhoneNumberHash] IS NULL AND [CurrentFacebookUid] IS NULL
        AND [NewEmailHash] IS NULL AND [NewPhoneNumberHash] IS NULL AND [NewFacebookUid] IS NULL;
GO
CREATE PROCEDURE [dbo].[DeleteCustomAudienceEntries] @CustomAudienceId uniqueidentifier
AS
    DELETE FROM [dbo].[CustomAudienceEntry] WHERE [CustomAudienceId] = @CustomAudienceId;
GO
CREATE PROCEDURE [dbo].[GetCurrentCustomAudiencePartition] @CustomAudienceId uniqueidentifier
AS
    SELECT TOP (1) [Partition] FROM [dbo].[CustomAudienceEntry] WHERE [CustomAudienceId] = @CustomAudienceId;
GO
CREATE PROCEDURE [dbo].[GetSmallestCustomAudiencePartition]
AS
    SELECT TOP (1) p.[Partition]
    FROM [dbo].[CustomAudiencePartition] p
    ORDER BY (SELECT COUNT(*) FROM [dbo].[CustomAudienceEntry] e WHERE e.[Partition] = p.[Partition]), p.[Partition];
GO
CREATE PROCEDURE [dbo].[GetCustomAudienceBatchesCount] @CustomAudienceId uniqueidentifier, @IsSent bit
AS
    SELECT COUNT(*) FROM [dbo].[CustomAudienceBatch] WHERE [CustomAudienceId] = @CustomAudienceId AND [IsSent] = @IsSent;
GO
CREATE PROCEDURE [dbo].[GetCustomAudienceBatch] @CustomAudienceId uniqueidentifier, @BatchType tinyint, @BatchSchema tinyint, @IsSent bit
AS
    SELECT TOP (1) [Id], [Partition], [CustomAudienceId], [BatchType], [BatchSchema], [IsSent], [EntriesSent]
    FROM [dbo].[CustomAudienceBatch]
    WHERE [CustomAudienceId] = @CustomAudienceId AND [BatchType] = @BatchType AND [BatchSchema] = @BatchSchema AND [IsSent] = @IsSent;
GO
CREATE PROCEDURE [dbo].[UpdateCustomAudienceBatch] @BatchId uniqueidentifier, @IsSent bit, @EntriesSent int
AS
    UPDATE [dbo].[CustomAudienceBatch] SET [IsSent] = @IsSent, [EntriesSent] = @EntriesSent WHERE [Id] = @BatchId;
GO
CREATE PROCEDURE [dbo].[DeleteCustomAudienceBatches] @CustomAudienceId uniqueidentifier
AS
    DELETE FROM [dbo].[CustomAudienceBatch] WHERE [CustomAudienceId] = @CustomAudienceId;
GO
CREATE PROCEDURE [dbo].[SplitCustomAudienceBatch] @BatchId uniqueidentifier, @BatchSize int
AS
BEGIN
    DECLARE @NewBatchId uniqueidentifier;
    IF @BatchSize < 1 RETURN;
    WHILE (SELECT COUNT(*) FROM [dbo].[CustomAudienceBatchEntry] WHERE [BatchId] = @BatchId) > @BatchSize
    BEGIN
        SET @NewBatchId = NEWID();
        INSERT INTO [dbo].[CustomAudienceBatch] ([Id], [Partition], [CustomAudienceId], [BatchType], [BatchSchema], [IsSent], [EntriesSent])
        SELECT @NewBatchId, [Partition], [CustomAudienceId], [BatchType], [BatchSchema], 0, 0 FROM [dbo].[CustomAudienceBatch] WHERE [Id] = @BatchId;
        UPDATE TOP (@BatchSize) [dbo].[CustomAudienceBatchEntry] SET [BatchId] = @NewBatchId WHERE [BatchId] = @BatchId;
    END
END
GO
-- Batches the entries of one schema whose value is to be added (1) or removed (2) and are not in a batch of that kind yet;
-- returns how many; @BatchId is NULL when there are none.
CREATE PROCEDURE [dbo].[BatchCustomAudienceEntries] @BatchId uniqueidentifier OUTPUT, @CustomAudienceId uniqueidentifier, @Partition int, @BatchType tinyint, @BatchSchema tinyint
AS
BEGIN
    DECLARE @Count int;
    SET @BatchId = NEWID();
    INSERT INTO [dbo].[CustomAudienceBatch] ([Id], [Partition], [CustomAudienceId], [BatchType], [BatchSchema], [IsSent], [EntriesSent])
    VALUES (@BatchId, @Partition, @CustomAudienceId, @BatchType, @BatchSchema, 0, 0);
    INSERT INTO [dbo].[CustomAudienceBatchEntry] ([BatchId], [EntryId])
    SELECT @BatchId, v.[Id]
    FROM (SELECT [Id],
            CASE @BatchSchema WHEN 1 THEN [CurrentEmailHash] WHEN 2 THEN [CurrentPhoneNumberHash] ELSE [CurrentFacebookUid] END AS [CurrentValue],
            CASE @BatchSchema WHEN 1 THEN [NewEmailHash] WHEN 2 THEN [NewPhoneNumberHash] ELSE [NewFacebookUid] END AS [NewValue]
        FROM [dbo].[CustomAudienceEntry] WHERE [CustomAudienceId] = @CustomAudienceId) v
    WHERE ((@BatchType = 1 AND v.[NewValue] IS NOT NULL AND (v.[CurrentValue] IS NULL OR v.[CurrentValue] <> v.[NewValue]))
            OR (@BatchType = 2 AND v.[CurrentValue] IS NOT NULL AND (v.[NewValue] IS NULL OR v.[NewValue] <> v.[CurrentValue])))
        AND NOT EXISTS (SELECT 1 FROM [dbo].[CustomAudienceBatchEntry] be JOIN [dbo].[CustomAudienceBatch] b ON b.[Id] = be.[BatchId]
            WHERE be.[EntryId] = v.[Id] AND b.[BatchType] = @BatchType AND b.[BatchSchema] = @BatchSchema);
    SET @Count = @@ROWCOUNT;
    IF @Count = 0
    BEGIN
        DELETE FROM [dbo].[CustomAudienceBatch] WHERE [Id] = @BatchId;
        SET @BatchId = NULL;
    END
    RETURN @Count;
END
GO
CREATE PROCEDURE [dbo].[BatchCustomAudienceEntriesWithDeltaPlusEmails] @BatchId uniqueidentifier OUTPUT, @CustomAudienceId uniqueidentifier, @Partition int, @BatchType tinyint, @BatchSchema tinyint
AS
BEGIN
    DECLARE @Count int;
    EXEC @Count = [dbo].[BatchCustomAudienceEntries] @BatchId OUTPUT, @CustomAudienceId, @Partition, 1, 1;
    RETURN @Count;
END
GO
CREATE PROCEDURE [dbo].[BatchCustomAudienceEntriesWithDeltaPlusPhoneNumbers] @BatchId uniqueidentifier OUTPUT, @CustomAudienceId uniqueidentifier, @Partition int, @BatchType tinyint, @BatchSchema tinyint
AS
BEGIN
    DECLARE @Count int;
    EXEC @Count = [dbo].[BatchCustomAudienceEntries] @BatchId OUTPUT, @CustomAudienceId, @Partition, 1, 2;
    RETURN @Count;
END
GO
CREATE PROCEDURE [dbo].[BatchCustomAudienceEntriesWithDeltaPlusFacebookUids] @BatchId uniqueidentifier OUTPUT, @CustomAudienceId uniqueidentifier, @Partition int, @BatchType tinyint, @BatchSchema tinyint
AS
BEGIN
    DECLARE @Count int;
    EXEC @Count = [dbo].[BatchCustomAudienceEntries] @BatchId OUTPUT, @CustomAudienceId, @Partition, 1, 3;
    RETURN @Count;
END
GO
CREATE PROCEDURE [dbo].[BatchCustomAudienceEntriesWithDeltaMinusEmails] @BatchId uniqueidentifier OUTPUT, @CustomAudienceId uniqueidentifier, @Partition int, @BatchType tinyint, @BatchSchema tinyint
AS
BEGIN
    DECLARE @Count int;
    EXEC @Count = [dbo].[BatchCustomAudienceEntries] @BatchId OUTPUT, @CustomAudienceId, @Partition, 2, 1;
    RETURN @Count;
END
GO
CREATE PROCEDURE [dbo].[BatchCustomAudienceEntriesWithDeltaMinusPhoneNumbers] @BatchId uniqueidentifier OUTPUT, @CustomAudienceId uniqueidentifier, @Partition int, @BatchType tinyint, @BatchSchema tinyint
AS
BEGIN
    DECLARE @Count int;
    EXEC @Count = [dbo].[BatchCustomAudienceEntries] @BatchId OUTPUT, @CustomAudienceId, @Partition, 2, 2;
    RETURN @Count;
END
GO
CREATE PROCEDURE [dbo].[BatchCustomAudienceEntriesWithDeltaMinusFacebookUids] @BatchId uniqueidentifier OUTPUT, @CustomAudienceId uniqueidentifier, @Partition int, @BatchType tinyint, @BatchSchema tinyint
AS
BEGIN
    DECLARE @Count int;
    EXEC @Count = [dbo].[BatchCustomAudienceEntries] @BatchId OUTPUT, @CustomAudienceId, @Partition, 2, 3;
    RETURN @Count;
END
GO
CREATE PROCEDURE [dbo].[GetCustomAudienceBatchDeltaPlusEmails] @BatchId uniqueidentifier
AS
    SELECT e.[NewEmailHash] AS [EmailHash]
    FROM [dbo].[CustomAudienceBatchEntry] be JOIN [dbo].[CustomAudienceEntry] e ON e.[Id] = be.[EntryId]
    WHERE be.[BatchId] = @BatchId;
GO
CREATE PROCEDURE [dbo].[GetCustomAudienceBatchDeltaPlusPhoneNumbers] @BatchId uniqueidentifier
AS
    SELECT e.[NewPhoneNumberHash] AS [PhoneNumberHash]
    FROM [dbo].[CustomAudienceBatchEntry] be JOIN [dbo].[CustomAudienceEntry] e ON e.[Id] = be.[EntryId]
    WHERE be.[BatchId] = @BatchId;
GO
CREATE PROCEDURE [dbo].[GetCustomAudienceBatchDeltaPlusFacebookUids] @BatchId uniqueidentifier
AS
    SELECT e.[NewFacebookUid] AS [FacebookUid], e.[NewFacebookAppId] AS [FacebookAppId]
    FROM [dbo].[CustomAudienceBatchEntry] be JOIN [dbo].[CustomAudienceEntry] e ON e.[Id] = be.[EntryId]
    WHERE be.[BatchId] = @BatchId;
GO
CREATE PROCEDURE [dbo].[GetCustomAudienceBatchDeltaMinusEmails] @BatchId uniqueidentifier
AS
    SELECT e.[CurrentEmailHash] AS [EmailHash]
    FROM [dbo].[CustomAudienceBatchEntry] be JOIN [dbo].[CustomAudienceEntry] e ON e.[Id] = be.[EntryId]
    WHERE be.[BatchId] = @BatchId;
GO
CREATE PROCEDURE [dbo].[GetCustomAudienceBatchDeltaMinusPhoneNumbers] @BatchId uniqueidentifier
AS
    SELECT e.[CurrentPhoneNumberHash] AS [PhoneNumberHash]
    FROM [dbo].[CustomAudienceBatchEntry] be JOIN [dbo].[CustomAudienceEntry] e ON e.[Id] = be.[EntryId]
    WHERE be.[BatchId] = @BatchId;
GO
CREATE PROCEDURE [dbo].[GetCustomAudienceBatchDeltaMinusFacebookUids] @BatchId uniqueidentifier
AS
    SELECT e.[CurrentFacebookUid] AS [FacebookUid], e.[CurrentFacebookAppId] AS [FacebookAppId]
    FROM [dbo].[CustomAudienceBatchEntry] be JOIN [dbo].[CustomAudienceEntry] e ON e.[Id] = be.[EntryId]
    WHERE be.[BatchId] = @BatchId;
GO
