/*
 * Exposes an object's values as an object array and takes them back.
 */
namespace ZalviRo.Linq.Dynamic
{
    public interface IGetSetData
    {
        object[] GetData();
        void SetData(object[] data);
    }
}
