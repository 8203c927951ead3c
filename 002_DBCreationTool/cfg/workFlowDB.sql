CREATE TABLE [DB_PREFIX]Captions (dbID int IDENTITY(1,1) PRIMARY KEY, Caption nvarchar(max));
CREATE TABLE [DB_PREFIX]TaskMetaData (dbID int IDENTITY(1,1) PRIMARY KEY, Value nvarchar(max));
CREATE TABLE [DB_PREFIX]AttributeMetaData (dbID int IDENTITY(1,1) PRIMARY KEY, Value nvarchar(max));
CREATE TABLE [DB_PREFIX]Strings (dbID int IDENTITY(1,1) PRIMARY KEY, StringValue nvarchar(max));
CREATE TABLE [DB_PREFIX]Lists (dbID int IDENTITY(1,1) PRIMARY KEY, ListContent nvarchar(max));
CREATE TABLE [DB_PREFIX]Tasks (dbID int IDENTITY(1,1) PRIMARY KEY, TaskID nvarchar(50), WorkFlowID nvarchar(50),
  UploadUserFiles bit, DeleteUserFiles bit, LastAction datetime, CreationDate datetime, TotalTimeoutDate datetime, EscalationDate datetime,
  JobColor int, LastUserEdit int, PositionsDisplayed int, SelectedAction int, ItemTamplateName int, JobType int, Description int,
  UniqueIdentifier int, Caption int, Comment int, WorkFlowType int, Mandator int, Users int, Groups int, FilePositionRelations int, Deleted bit);
CREATE TABLE [DB_PREFIX]ActionDefinitions (dbID int, Caption int, MandatoryAttributes int, MandatoryItemColumns int,
  SelectableUsers int, SelectableGroups int, ExecutableByUsers int, ExecutableByGroups int, ExecutableByCondition nvarchar(max),
  Description nvarchar(max), GroupNames int, IsMainAction bit, NeedsConfirmation bit, NeedsSignature bit, NeedsGroup bit, NeedsUser bit,
  CheckMandatoryDocuments bit, CheckComment bit, WaitForFollowingTask bit);
CREATE TABLE [DB_PREFIX]Attributes (dbID int, Caption int, AutoCompleteDataSource int, BorderColor int, Description int, RegEx int,
  RegExExample int, QueryName int, valListString int, valString int, AttributeType int, valDateTime datetime, valDouble float,
  valInt int, valBool bit, IsSqlFilter bit, IsMandatory bit, [precision] int, IsVisible nvarchar(50), ReadOnly nvarchar(50));
CREATE TABLE [DB_PREFIX]Items (dbID int, ItemID nvarchar(50), ItemValues int);
CREATE TABLE [DB_PREFIX]Files (dbID int, FileID nvarchar(50), FileOwner nvarchar(50), FileTime datetime, FileSize int,
  FileName nvarchar(max), DocumentURL nvarchar(max), DocumentType int, ForceOpen bit);
CREATE TABLE [DB_PREFIX]MandatoryDocumentsDescription (dbID int, DocumentType int, [Max] int, [Min] int);
CREATE TABLE [DB_PREFIX]WfUsers (userGuid varchar(50) NOT NULL PRIMARY KEY, sAMAccountName varchar(500) NOT NULL,
  UserFullName varchar(500) NOT NULL, UserLvl varchar(100), deputySid varchar(50) NOT NULL);
