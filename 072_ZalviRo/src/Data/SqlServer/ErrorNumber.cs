/*
 * Names SQL Server error numbers so that an exception's error number can be compared against a
 * named value instead of a bare integer.
 */
namespace ZalviRo.Data.SqlServer
{
    public enum ErrorNumber
    {
        NonExistingOrUnaccessibleDatabase = 4060,
        NonExistingDatabase = 911,
        AlreadyExistingObject = 1801,
        InvalidObjectName = 208,
        NonExistingObjectOrNoPermissionsOnObject = 4701,
        InvalidWindowsNTName = 15407,
        UserDoesNotHavePermissionForThisAction = 15247,
        UniqueIndexConstraintViolation = 2601,
        ConstraintViolation = 2627
    }
}
