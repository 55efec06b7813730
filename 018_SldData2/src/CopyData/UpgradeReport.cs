/*
 * Pairs a copied table's label with whether its save step succeeded.
 */
namespace SldData2.CopyData
{
    public class UpgradeReport
    {
        public string Item;
        public bool Result;

        public UpgradeReport(string item, bool result)
        {
            Item = item;
            Result = result;
        }
    }
}
