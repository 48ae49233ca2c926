-- Tables for L2SqlRepository, as mapped by Data/UserAgentItem.cs and Data/ActivityItem.cs.

CREATE TABLE dbo.ActivityTrackingUserAgent (
    Sequence int NOT NULL IDENTITY(1, 1),
    UserAgentId uniqueidentifier NOT NULL,
    ApplicationKey nvarchar(64) NULL,
    Hash varchar(900) NULL,
    AgentString nvarchar(max) NULL,
    CONSTRAINT PK_ActivityTrackingUserAgent PRIMARY KEY (UserAgentId)
);
GO

CREATE TABLE dbo.ActivityTrackingLog (
    Sequence int NOT NULL IDENTITY(1, 1),
    ActivityLogId uniqueidentifier NOT NULL,
    ApplicationKey nvarchar(64) NULL,
    ActivityType nvarchar(64) NOT NULL,
    Category nvarchar(64) NULL,
    ActivityCode nvarchar(15) NULL,
    Activity nvarchar(64) NOT NULL,
    IsPostAction tinyint NOT NULL,
    UserKey nvarchar(38) NULL,
    ClientHost nvarchar(50) NULL,
    PageUrl varchar(256) NULL,
    QueryString varchar(1024) NULL,
    UserAgentId uniqueidentifier NULL,
    TimeUtc datetime NOT NULL,
    CONSTRAINT PK_ActivityTrackingLog PRIMARY KEY (ActivityLogId),
    CONSTRAINT FK_ActivityTrackingLog_UserAgent FOREIGN KEY (UserAgentId)
        REFERENCES dbo.ActivityTrackingUserAgent (UserAgentId) ON DELETE SET NULL
);
GO
