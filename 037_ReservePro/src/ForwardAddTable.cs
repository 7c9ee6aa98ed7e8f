/*
 * Per-project results count as consistent when every catalog item has the first item's Id.
 */
using Belnevan.Client.Common;

abstract class ForwardAddTable : ProjectOperation
{
    protected override bool RESULTS_ARE_CONSISTENT(CatalogItem[] values)
    {
        for (int i = 0; i < values.Length; i++)
        {
            if (values[0].Id != values[i].Id)
            {
                return false;
            }
        }
        return true;
    }
}
