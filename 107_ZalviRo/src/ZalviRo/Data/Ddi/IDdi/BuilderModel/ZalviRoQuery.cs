/*
 * Plain data holder with only a name and a description.
 */
namespace ZalviRo.Data.Ddi.IDdi.BuilderModel
{
    internal class ZalviRoQuery
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
