/*
 * Holds a point's three coordinates as doubles. The integer constructor widens its arguments, and
 * the parameterless one starts at the origin.
 */
using System.Drawing.Imaging;
using CentroidBox = Intel.TouchLib_Shim.Cluster.CentroidBox;


namespace Intel.TouchLib_Shim
{
    public class BlobPoint
    {
        public double x;
        public double y;
        public double z;

        public BlobPoint(int intX, int intY, int intZ) { x = intX; y = intY; z = intZ; }
        public BlobPoint() { x = 0; y = 0; z = 0; }
        public BlobPoint(double dblX, double dblY, double dblZ) { x = dblX; y = dblY; z = dblZ; }

        /// <summary>
        /// Returns a separate object, so changing the copy's public fields leaves the source point
        /// untouched.
        /// </summary>
        public BlobPoint Clone()
        {
            return new BlobPoint(x,y,z);
        }
    }
}
