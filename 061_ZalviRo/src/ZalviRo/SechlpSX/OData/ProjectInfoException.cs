/*
 * Exception whose category comes from ProjectInfoExceptionEnum; constructors without a category
 * use Generic. The two static helpers always throw, and their return type lets a caller write
 * throw ProjectInfoException.ThrowNotASharedFolder(...) so the compiler sees the path end.
 * D7ODataSchemaTools catches the NotASharedFolder and OnlyRegularSharedFoldersAreSupported
 * categories and reports the item as not OData enabled.
 */
using System;
using ZalviRo.Core.Strings;

namespace ZalviRo.SechlpSX.OData
{
	/// <summary>
	/// Exception class for ProjectInfo
	/// </summary>
	public class ProjectInfoException : ZalviRo.Core.Exception<ProjectInfoExceptionEnum>
	{
		public ProjectInfoException(string msg,ProjectInfoExceptionEnum type) : base(msg, null, type)
		{
		}
		public			ProjectInfoException(string msg)                                    : base(msg,null,ProjectInfoExceptionEnum.Generic)	{}
		public			ProjectInfoException(string msg,Exception innerException, ProjectInfoExceptionEnum type)	: base(msg,innerException,type)                 { }
		public			ProjectInfoException(string msg,Exception innerException)			: base(msg,innerException,ProjectInfoExceptionEnum.Generic)	{}

		/// <summary>
		/// Never returns; the message names the menu item id and menu alias.
		/// </summary>
		public				static	ProjectInfoException ThrowNotASharedFolder(string menuAlias,int menuItemId)
		{ 
			throw new ProjectInfoException("Menu Item [" + menuItemId + "] in menu [" + menuAlias + "] is not a shared folder, and a shared folder was expected.",ProjectInfoExceptionEnum.NotASharedFolder);
		}

		public				static	ProjectInfoException ThrowUserOrGroupSharedFolder(string menuAlias,int menuItemId)
		{ 
			throw new ProjectInfoException("Menu Item [" + menuItemId + "] in menu [" + menuAlias + "] is a group or a user shared folder. This is not supported."  ,ProjectInfoExceptionEnum.OnlyRegularSharedFoldersAreSupported        );
		}

	}
}
