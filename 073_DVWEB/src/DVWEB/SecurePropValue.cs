/*
 * A serializable pair that holds an item ID and the string value attached to it.
 */
namespace DVWEB
{
    [System.Serializable]
    public class SecurePropValue
    {
        public string ItemID;
        public string Value;

        public SecurePropValue()
        {
        }

        public SecurePropValue(string item, string val)
        {
            this.ItemID = item;
            this.Value = val;
        }
    }
}
