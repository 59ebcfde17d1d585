/*
 * Orders display properties by ascending Option.Priority, so lower priorities come first and equal
 * ones compare as 0. A null x returns -1 and a null y returns 1, so nulls sort first.
 */
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
namespace WelreDor.PropertyControl
{
    class DisplayPropertyComparer : IComparer<DisplayProperty>
    {

        #region IComparer Member

        public int Compare(DisplayProperty x, DisplayProperty y)
        {
            if (x == null)
                return -1;
            if (y == null)
                return 1;
            if (x.Option.Priority == y.Option.Priority)
                return 0;
            else if (x.Option.Priority > y.Option.Priority)
                return 1;
            else
                return -1;
        }

        #endregion
    }
}
