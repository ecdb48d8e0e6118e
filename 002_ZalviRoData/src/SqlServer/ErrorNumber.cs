using System.Linq;

namespace ZalviRo.Data.SqlServer
{
	/// <summary>
	/// Each value equals the SQL Server error number, so SqlException.Number can be cast straight
	/// to this enum.
	/// </summary>
	public enum ErrorNumber
	{
		///	Number	Description
		///	4060	Invalid database name, or login failed because the account does not have access to the database.
		///	Explanation: Database specified either does not exist or is not accessible.You cannot log in because you do not have permission to access the database.Also, you cannot log in because the database does not exist.
		///	Remedy: If you "manufacture" your connection string dynamically, make sure the database name is correctly typed.If you try accessing a database name with spaces, make sure to put it in brackets ([Dept 5 Employees]).If the database name is constructed based on a run-time condition(for separating users, security, region, data ranges, etc), verify that the condition is properly evaluated(role membership, user identity, etc).If your application is working on an older version of an database(for example, after a rollback), verify that the database name still exists.
		NonExistingOrUnaccessibleDatabase	= 4060
		,
		///	Number	Description
		///	911	Database _X_ does not exist. Make sure that the name is entered correctly.
		///	Explanation: Database was not found because it is marked as database marked as SUSPECT, OFFLINE, or INACCESSIBLE.Database does not exist on server.
		///	Remedy: To resolve this issue, either change the State property to do the following :
		///	Restore a database marked as SUSPECT,
		///	Set a database to an ONLINE.
		///	Or, ensure that the database name is correctly typed.If you try to access a database with spaces, ensure that it is in brackets :
		///	USE [Dept 5 Employees]
		///GO
		///Also, this error can occur when the database context is changed and then changed back to a database that became SUSPECT, Emergency-Mode, Offline, or Restoring during the session. To fix this issue, terminate all active connections to that database, and then set the database context back to the database.
		///Reference :
		///https://support.microsoft.com/kb/2790937
		NonExistingDatabase = 911
		,
		///	Number	Description
		///	1801	Database _X_ already exists. Choose a different database name
		AlreadyExistingObject	= 1801
		,
		///	Number	Description
		///	208	Invalid object name _X_
		InvalidObjectName	= 208
		,
		///	Number	Description
		///	4701	Cannot find the object _X_, because it does not exist or you do not have permissions.
		///	Explanation: Table or view was not found.
		///	Remedy: To resolve this problem, do one of the following :
		///	Use fully qualified object names or make sure that the owner names for the objects are correct.This error can also occur if you do not have SELECT permissions on the object that is named in the failed query(in SQL Server 6.5 and earlier, the permissions are set to prevent users from seeing the objects that they do not own).
		///	For tables marked as SUSPECT, set the table state to EMERGENCY - MODE. Then start the database in EMERGENCY - MODE and restore the table from backup.
		///	If multiple users might be using the system, schedule a time to do this step in which case only you will be using the system.
		///	Restore the deleted or renamed table from a backup if one is available.
		///	If no table exists or you deleted the table, you must re-create the table to call it by that name.
		///	If this error occurred when you tried to install Microsoft Systems Management Server (Microsoft SMS), run CLEANSMS.SQL and then re-install Microsoft SMS.For information about this issue, contact Microsoft SMS Support Services.
		///	Reference :
		///	https://support.microsoft.com/kb/2790937
		/// Very much like invalid object , but in cases the ownership is not considered (ex. Table_X and dbo.Table_X point to the same table)
		NonExistingObjectOrNoPermissionsOnObject = 4701
		,
		///	Number	Description
		///	15407	Cannot modify user 'SQLServer2005MSSQLUser$xxxx$xxxx$xxxx' because it is not a Microsoft Windows NT user or group
		InvalidWindowsNTName = 15407
		,
		///	Number	Description
		///	15247	You do not have permission to add users. You must have the ALTER ANY USER permission
		UserDoesNotHavePermissionForThisAction = 15247
		,
		///	Number	Description
		///	2601	Cannot insert duplicate key row in object 'dbo.X_X' with unique index '_X_'
		UniqueIndexConstraintViolation	= 2601
		,
		///	Number	Description
		///	2627	Violation of %ls constraint '%.*ls'. Cannot insert duplicate key in object '%.*ls'
		ConstraintViolation	= 2627
	}
}
