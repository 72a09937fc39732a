DROP TABLE [MobileProfile]
GO
