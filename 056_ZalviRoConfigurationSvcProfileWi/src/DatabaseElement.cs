namespace ZalviRo.Configuration.SvcProfileWizard
{
    /// <summary>
    /// One SQL Server database of the product, by its name, with the text shown for it.
    /// </summary>
    class DatabaseElement : NamedElement
    {
    }
}
