namespace ZalviRo.TabularData.Metadata
{
    /// <summary>
    /// The entity that holds the parameters of another entity (its Parameters): the caching
    /// control fields are added to its fields.
    /// </summary>
    public interface IParametersEntity : IEntity
    {
    }
}
