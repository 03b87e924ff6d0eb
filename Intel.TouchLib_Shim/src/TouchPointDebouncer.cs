/*
 * Turns a noisy per-frame touch count into a steadier one. Each call to Debounce moves seven
 * saturating counters, one per count bucket, raising the bucket seen this frame and lowering every
 * other. It then reports a count only once that bucket has reached its cap; otherwise the previous
 * report stands. DebouncedGreaterThan reads the same counters to ask whether recent frames leaned
 * towards more touches than a given number, so its answer depends on the Debounce calls made
 * before it.
 */
using System;

namespace Intel.TouchLib_Shim
{
    internal class TouchPointDebouncer
    {
        /// <summary>
        /// Counters for 0, 1, 2, 3, 4, 5 and six or more touch points. After clamping,
        /// DebounceToZero stays in 0..1 and the others in 0..2.
        /// </summary>
        private int DebounceToZero = 0;
        private int DebounceSingleton = 0;
        private int DebouncePairWise = 0;
        private int DebounceTri = 0;
        private int DebounceQuad = 0;
        private int DebouncePenta = 0;
        private int DebounceRail = 0;

       
        /// <summary>
        /// Last reported count. It starts at 0 and is left unchanged by any call in which no
        /// counter reaches its threshold.
        /// </summary>
        private int debouncedCount = 0;
        public int DebouncedCount { get { return debouncedCount; } }

        public TouchPointDebouncer()
        {
        }

        public int Debounce(TouchPointList TouchPointList)
        {

            // Exactly one counter goes up per call, and counts above five all land in
            // DebounceRail.
            switch (TouchPointList.Count)
            {
                case 0:
                    DebounceToZero++;
                    DebounceSingleton--;
                    DebouncePairWise--;
                    DebounceTri--;
                    DebounceQuad--;
                    DebouncePenta--;
                    DebounceRail--;
                    break;
                case 1:
                    DebounceToZero--;
                    DebounceSingleton++;
                    DebouncePairWise--;
                    DebounceTri--;
                    DebounceQuad--;
                    DebouncePenta--;
                    DebounceRail--;
                    break;
                case 2:
                    DebounceToZero--;
                    DebounceSingleton--;
                    DebouncePairWise++;
                    DebounceTri--;
                    DebounceQuad--;
                    DebouncePenta--;
                    DebounceRail--;
                    break;
                case 3:
                    DebounceToZero--;
                    DebounceSingleton--;
                    DebouncePairWise--;
                    DebounceTri++;
                    DebounceQuad--;
                    DebouncePenta--;
                    DebounceRail--;
                    break;
                case 4:
                    DebounceToZero--;
                    DebounceSingleton--;
                    DebouncePairWise--;
                    DebounceTri--;
                    DebounceQuad++;
                    DebouncePenta--;
                    DebounceRail--;
                    break;

                case 5:
                    DebounceToZero--;
                    DebounceSingleton--;
                    DebouncePairWise--;
                    DebounceTri--;
                    DebounceQuad--;
                    DebouncePenta++;
                    DebounceRail--;
                    break;
                default:
                    DebounceToZero--;
                    DebounceSingleton--;
                    DebouncePairWise--;
                    DebounceTri--;
                    DebounceQuad--;
                    DebouncePenta--;
                    DebounceRail++;
                    break;
            }
            if (DebounceToZero < 0)
                DebounceToZero = 0;
            if (DebounceSingleton < 0)
                DebounceSingleton = 0;
            if (DebouncePairWise < 0)
                DebouncePairWise = 0;
            if (DebounceTri < 0)
                DebounceTri = 0;
            if (DebounceQuad < 0)
                DebounceQuad = 0;
            if (DebouncePenta < 0)
                DebouncePenta = 0;
            if (DebounceRail < 0)
                DebounceRail = 0;
            // The caps bound how long a bucket is remembered. One empty frame is enough for
            // DebounceToZero, while any other bucket needs two frames on net, and a capped bucket
            // drops back to 0 after two frames elsewhere.
            if (DebounceToZero > 1)
                DebounceToZero = 1;
            if (DebounceSingleton > 2)
                DebounceSingleton = 2;
            if (DebouncePairWise > 2)
                DebouncePairWise = 2;
            if (DebounceTri > 2)
                DebounceTri = 2;
            if (DebounceQuad > 2)
                DebounceQuad = 2;
            if (DebouncePenta > 2)
                DebouncePenta = 2;
            if (DebounceRail > 2)
                DebounceRail = 2;


            // Example from a fresh debouncer: frames with 1 and 1 touches report 0, then 1. A
            // following 2 leaves Singleton at 1 and PairWise at 1, so 1 is still reported. Another
            // 2 reports 2, and a 0 after that reports 0.
            if (DebounceSingleton >= 2)
                debouncedCount = 1;
            else if (DebouncePairWise >= 2)
                debouncedCount = 2;
            else if (DebounceTri >= 2)
                debouncedCount = 3;
            else if (DebounceQuad >= 2)
                debouncedCount = 4;
            else if (DebouncePenta >= 2)
                debouncedCount = 5;
            else if (DebounceRail >= 2)
                debouncedCount = 100;
            else if (DebounceToZero >= 1) // since rail is lowest priority, place any non-touch detections down here
                debouncedCount = 0;

            return debouncedCount;
        }

        /// <summary>
        /// Checks whether the debounced touch counts above the given lower count
        /// add up to at least two.
        /// </summary>
        /// <param name="LowerCount"></param>
        public bool DebouncedGreaterThan(UInt32 LowerCount)
        {
            // Example: LowerCount 2 sums DebounceTri, DebounceQuad, DebouncePenta and
            // DebounceRail. Tri at 2 alone returns true, and so do Tri 1 with Quad 1.
            int count = 0;

            if (LowerCount < 1) 
                count += DebounceSingleton;
            if (LowerCount < 2) 
                count += DebouncePairWise;
            if (LowerCount < 3) 
                count += DebounceTri;
            if (LowerCount < 4) 
                count += DebounceQuad;
            if (LowerCount < 5)
                count += DebouncePenta;
            // DebounceRail is added for every LowerCount, including five and above.
            count += DebounceRail;

            if (count >= 2)
                return true;

            return false;
        }

    }
}
