using System;
using ZalviRo.dordelix;

namespace ZalviRo.Sap.Client {
    /// <summary>
    /// main exception
    /// </summary>
    public class ZalviRoSapClientException : ZalviRoException<ZalviRoSapClientExceptionEnum>
    {
        /// <summary>
        /// generique with type
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="type"></param>
        public ZalviRoSapClientException(string msg, ZalviRoSapClientExceptionEnum type) : base(msg, null, type)
        {

        }

        /// <summary>
        /// generique old style without integer type
        /// </summary>
        /// <param name="msg"></param>
        public ZalviRoSapClientException(string msg) : base(msg, null, ZalviRoSapClientExceptionEnum.Generic)
        {

        }

        /// <summary>
        /// generique with type
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="innerException"></param>
        /// <param name="type"></param>
        public ZalviRoSapClientException(string msg, Exception innerException, ZalviRoSapClientExceptionEnum type) : base(msg, innerException, type)
        {

        }

        /// <summary>
        /// generique old style without integer type
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="innerException"></param>
        public ZalviRoSapClientException(string msg, Exception innerException) : base(msg, innerException, ZalviRoSapClientExceptionEnum.Generic)
        {

        }
    }
}
