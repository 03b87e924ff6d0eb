using System;
using Intel.TouchLib_Shim;

namespace GestureEventManager
{
    /// <summary>
    /// Compares gestures by name, or by creation date when both names are empty.
    /// </summary>
    class GestureComparer : System.Collections.Generic.IComparer<IGesture>
    {
        #region IComparer<IGesture> Members

        public int Compare(IGesture x, IGesture y)
        {
            // Names win if either side has one; two unnamed gestures fall back to date order.
            if (!string.IsNullOrEmpty(x.Name) || !string.IsNullOrEmpty(y.Name))
                return string.Compare(x.Name, y.Name, StringComparison.CurrentCulture);

            // Arguments are swapped so newer gestures sort first.
            return DateTime.Compare(y.CreationDate, x.CreationDate);
        }

        #endregion
    }
}
