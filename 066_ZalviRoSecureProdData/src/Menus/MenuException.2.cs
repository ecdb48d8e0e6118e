/*
 * Defines the menu-specific exception, which carries a MenuExceptionEnum category. The overloads
 * without a category default it to Generic.
 */
using System;

namespace ZalviRo.Secure.ProdData.Menus
{
    public class MenuException : ZalviRo.Core.Exception<MenuExceptionEnum>
    {
        public MenuException(string msg, MenuExceptionEnum type) : base(msg, null, type) { }
        public MenuException(string msg) : base(msg, null, MenuExceptionEnum.Generic) { }
        public MenuException(string msg, Exception innerException, MenuExceptionEnum type) : base(msg, innerException, type) { }
        public MenuException(string msg, Exception innerException) : base(msg, innerException, MenuExceptionEnum.Generic) { }
    }
}
