/*
 * ObservableCollection that can be reordered in place by a caller-supplied comparer. IsSorting
 * stays true for the whole Sort, so listeners receiving the swap notifications can tell them apart
 * from ordinary edits.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GestureEventManager
{
    
    [System.Serializable]
    class SortableObservableCollection<T> : ObservableCollection<T>
    {
        public bool IsSorting { get; set; }

        /// <summary>
        /// Bubble sort by swapping in place; each swap raises change events. Any positive Compare
        /// result swaps the pair.
        /// </summary>
        public void Sort(IComparer<T> comparer)
        {
            // Set before the first swap and reset in finally, so it returns to false even if the
            // comparer throws.
            this.IsSorting = true;

            try
            {
                // Each outer pass moves the largest remaining item to index i. For [3,1,2], pass
                // i=2 gives [1,2,3]. Equal items never swap, so the order is stable. Empty or
                // single-item collections make no comparisons.
                for (int i = this.Count - 1; i >= 0; --i)
                {
                    for (int j = 1; j <= i; ++j)
                    {
                        var o1 = this[j - 1];
                        var o2 = this[j];

                        if (comparer.Compare(o1, o2) > 0)
                        {
                            T tmp = this[j - 1];
                            this[j - 1] = this[j];
                            this[j] = tmp;
                        }
                    }
                }
            }
            finally
            {
                this.IsSorting = false;
            }
        }
    }
}
