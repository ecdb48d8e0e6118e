namespace ZalviRo.Configuration.SvcProfileWizard
{
    /// <summary>
    /// One IIS application pool, by its name in IIS, with the text shown for it.
    /// </summary>
    class AppPoolElement : NamedElement
    {
    }
}
