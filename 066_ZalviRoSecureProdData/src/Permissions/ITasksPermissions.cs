/*
 * Resolves the Rights over tasks and scheduled jobs from the owner's name: export tasks also take
 * a menu alias, while SQL tasks, generic tasks and scheduled jobs take only the owner; desired and
 * default access default to Rights.Zero.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Secure.ProdData.Permissions {
    [GuidAttribute("4119C778-8ADC-4AE2-8C0B-E2DA39BF17D9")]
    [ComVisibleAttribute(true)]
    public interface ITasksPermissions {

        Rights GetExportTaskPermissions(String taskOwner, String menuAlias, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero);

        Rights GetSQLTaskPermissions(String taskOwner, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero);

        Rights GetGenericTaskPermissions(String taskOwner, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero);

        Rights GetScheduledJobPermissions(String scheduledJobOwner, Rights desiredAccess = Rights.Zero, Rights defaultAccess = Rights.Zero);
    }

}
