/*
 * Orders SldPrint items by DateTakenString in descending ordinal order, for use with List.Sort or
 * similar sorts.
 */
using System.Collections.Generic;
using System.Globalization;
using BeltaLix;
using BeltaLix.Order;
using Path = System.IO.Path;

namespace ImageManage
{
    public class ImageSorter : IComparer<SldPrint>
    {
        readonly bool _reverse;
        private readonly CompareInfo myComp = CompareInfo.GetCompareInfo("en-US");
        private readonly CompareOptions _myOptions = CompareOptions.Ordinal;

        public ImageSorter()
        {
            // _reverse is always true, so the descending branch in Compare is the one that runs.
            _reverse = true;
        }

        public int Compare(SldPrint x, SldPrint y)
        {
            // A null on either side counts as equal and has no fixed place.
            if (x == null || y == null) return 0;

            // Under Ordinal the en-US culture has no effect; strings compare by character code.
            return _reverse ? myComp.Compare(y.DateTakenString, x.DateTakenString, _myOptions) : 
                myComp.Compare(x.DateTakenString, y.DateTakenString, _myOptions);
        }
    }
}
