/*
 * Menu errors carry a MenuExceptionEnum kind through the generic Exception base. Constructors
 * given no kind use Generic, and those given no inner exception pass null. Menus.FindMenuItem
 * raises MenuNotFoundForUser when no menu has the requested description.
 */
using ZalviRo.Core;
using System;

namespace ZalviRo.Secure.ProdData.Menus
{
    public enum MenuExceptionEnum
    {
        Zero,
        Generic,
        MenuNotFoundForUser,
    }

    public class MenuException : Exception<MenuExceptionEnum>
    {    
        public MenuException(string msg, MenuExceptionEnum type) : base(msg, null, type)
        {
        }

        public MenuException(string msg) : base(msg, null, MenuExceptionEnum.Generic)
        {
        }

        public MenuException(string msg, System.Exception innerException, MenuExceptionEnum type) : base(msg, innerException, type)
        {
        }

        public MenuException(string msg, System.Exception innerException) : base(msg, innerException, MenuExceptionEnum.Generic)
        {
        }
    }
}
