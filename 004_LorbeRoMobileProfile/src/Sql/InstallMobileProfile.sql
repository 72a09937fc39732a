CREATE DATABASE [{mobileprofile}]
--GO
USE [{mobileprofile}]
--GO
CREATE TABLE [MobileProfile] (
    [UserName] NVARCHAR(256) NOT NULL PRIMARY KEY,
    [PropertyNames] NTEXT NOT NULL,
    [PropertyValues] NTEXT NOT NULL,
    [LastUpdatedDate] DATETIME NOT NULL
)
--GO
