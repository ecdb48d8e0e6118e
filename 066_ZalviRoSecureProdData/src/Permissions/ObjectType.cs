/*
 * Kinds of object that ISecuredObject reports, numbered 0 to 8: Zero, three shared-folder scopes,
 * the task kinds, scheduled jobs and menu aliases.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Secure.ProdData.Permissions {

    [Guid("AA6EE5DD-34EB-4F72-B8DC-7588C6D6458A")]
    [ComVisible(true)]
    public enum ObjectType {

        Zero = 0,
        SharedFolder = 1,
        GroupSharedFolder = 2,
        UserSharedFolder = 3,
        Task = 4,
        ScheduledJob = 5,
        SQLTask = 6,
        GenericTask = 7,
        MenuAlias = 8,
    }

}
