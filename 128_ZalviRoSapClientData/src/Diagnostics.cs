/*
 * Exposes a global, settable callback that receives MDX text.
 */
namespace ZalviRo.Sap.Client.Data;

public static class Diagnostics
{
    public delegate void MDXEventDelegate(string mdx);

    public static MDXEventDelegate? MDXEvent { get; set; }
}
