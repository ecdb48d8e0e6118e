/*
 * Declares the COM-visible dual interface for normalizing an xlsx file, either into a target file
 * or, when the target is null, over the source.
 */
using System.Runtime.InteropServices;

namespace ZalviRo.Microsoft.DocumentFormat.OpenXml
{
    [ComVisible(true)]
    [Guid("10F91D3E-ADB5-4CFA-8A7D-B51BF942AB06")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IExcelXLSXNormalizer
    {
        void NormalizeXLSX(string xlsxFilePath, string targetXlsxFilePath = null);
    }
}
