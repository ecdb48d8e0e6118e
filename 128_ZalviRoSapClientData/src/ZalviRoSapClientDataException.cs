/*
 * Library exception carrying a ZalviRoSapClientDataExceptionEnum category. Constructors without a
 * category use Generic. The static helpers throw with the offending path in brackets, or with the
 * argument type in brackets under the UnsupportedValueType category.
 */
using System;
namespace ZalviRo.Sap.Client.Data;

public class ZalviRoSapClientDataException : dordelix.ZalviRoException<ZalviRoSapClientDataExceptionEnum>
{
    public ZalviRoSapClientDataException(string msg, ZalviRoSapClientDataExceptionEnum type) :
        base(msg, null, type)
    {
    }

    public ZalviRoSapClientDataException(string msg) :
        base(msg, null, ZalviRoSapClientDataExceptionEnum.Generic)
    {
    }

    public ZalviRoSapClientDataException(string msg, Exception? innerException,
        ZalviRoSapClientDataExceptionEnum type) :
        base(msg, innerException, type)
    {
    }

    public ZalviRoSapClientDataException(string msg, Exception? innerException) :
        base(msg, innerException, ZalviRoSapClientDataExceptionEnum.Generic)
    {
    }

    public static void ThrowUnexpectedPath(string path)
    {
        throw new ZalviRoSapClientDataException("Unexpected path [" + path + "]");
    }

    public static void ThrowUnsupportedArgumentType(ZalviRo.D7Sql.Arguments.Values.ArgumentTypeEnum type)
    {
        throw new ZalviRoSapClientDataException("Unsupported argument type [" + type + "]",
            ZalviRoSapClientDataExceptionEnum.UnsupportedValueType);
    }
}
