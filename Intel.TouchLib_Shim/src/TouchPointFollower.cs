using System.Windows.Forms;

namespace Intel.TouchLib_Shim
{
    /// <summary>
    /// Smooths a single touch position by blending each new sample with the previous smoothed
    /// sample.
    /// </summary>
    public class TouchPointFollower
    {
        public TouchPoint current;
        public TouchPoint last;

        float alphaMax = 0.9f;
        float alpha = 0.8f;
        float beta = 1.0f;
        float celllaglimiter = 2.0f; 

        public TouchPointFollower(TouchPoint pt)
        {
            last = pt.Clone();
            current = pt.Clone();
        }
        public TouchPointFollower(TouchPoint pt, float a, float b, float cutoff)
        {
            alphaMax = a;
            alpha = a;
            beta = b;
            celllaglimiter = cutoff;

            last = pt.Clone();
            current = pt.Clone();
        }

        public TouchPoint Update(TouchPoint pt)
        {
            // Each axis is an exponential blend that keeps the fraction alpha of the previous
            // output; alpha is 0.8 unless the four-argument constructor sets it. With 0.8 a jump
            // from 0 to 10 moves the output to 2.
            current.x = pt.x * (1 - alpha) + last.x * alpha;
            current.y = pt.y * (1 - alpha) + last.y * alpha;
            // With beta at 1.0 the new intensity gets no weight, so the output keeps the intensity
            // it was built with.
            current.intensity = (int)(pt.intensity * (1 - beta) + last.intensity * beta);
            // A copy is stored so that later edits to the returned point cannot change the filter
            // state.
            last = current.Clone();
            return current.Clone();
        }

    }
}
