using System;
using System.Collections.Generic;
using System.Linq;

namespace Intel.TouchLib_Shim
{
    /// <summary>
    /// Shape statistics for one touch blob, all computed in the constructor from a single
    /// CentroidData snapshot; later changes to the centroid are not reflected.
    /// </summary>
    public class PrincipleComponentAnalysis2D
    {
        /** The bias to ensure good matrix math null space, avoid diveide by zero */
        public const int POINT_BIAS = 0;

        /* Eigen Values */
        public double Lambda1;
        public double Lambda2;

        /* Eigen Vectors */
        public double V1Lambda1;
        public double V2Lambda1;
        public double V1Lambda2;
        public double V2Lambda2;
        public double BigLambdaVectorAngle;
        public double LittleLambdaVectorAngle;

        /// <summary>
        /// second moment estimated radii
        /// of a set of blob pixel of points
        /// </summary>
        public double BigLambda;

        /// <summary>
        /// first moment estimated radii
        /// of a set of blob pixel of points
        /// </summary>
        public double LittleLambda;

        /// <summary>
        /// Bounding Box Statistics.
        /// </summary>
        public double Area;
        public double Height;
        public double Width;
        public double Squaredness;
        public double Diagonal;

        /**
         * Xi-Mean
         */
        public List<BlobPoint> blobPoints = new List<BlobPoint>();

        /**
         * original points not mean-adjusted
         */
        public List<Point> origPoints = new List<Point>();

        public double meanX;
        public double meanY;

        /// <summary>
        /// Bounding Box Statistics.
        /// </summary>
        public double RightMost = Double.MinValue;
        public double LeftMost = Double.MaxValue;
        public double TopMost = Double.MaxValue;
        public double BottomMost = Double.MinValue;

        /// <summary>
        /// The next several variables define bounding box corners.
        /// </summary>
        public BlobPoint TopRight = new BlobPoint(0, 0, 0);
        public BlobPoint TopLeft = new BlobPoint(0, 0, 0);
        public BlobPoint BottomLeft = new BlobPoint(0, 0, 0);
        public BlobPoint BottomRight = new BlobPoint(0, 0, 0);
        public TouchPoint CenterArea = new TouchPoint(0, 0, 0);
        public TouchPoint CenterIntensity = new TouchPoint(0, 0, 0);
        public TouchPoint CenterMean = new TouchPoint(0, 0, 0);

        public PrincipleComponentAnalysis2D(CentroidData centroid)
        {
            // Computes PCA from Centroid Data and Centeroid Data from Frame Data
            CalcPrinciples(centroid);
            // Must run after CalcPrinciples: it reads origPoints and meanX/meanY, which only
            // CalcPrinciples fills.
            CalcBoundingBox(centroid);
        }

        private void CalcPrinciples(CentroidData centroid)
        {
            // Compute Mean And Mean Adjusted Points
            meanX = meanY = 0;
            foreach (Point p in centroid.points)
            {
                meanX += p.x;
                meanY += p.y;
                BlobPoint bp = new BlobPoint(p.x, p.y, p.value);
                blobPoints.Add(bp);
                // Save original points
                origPoints.Add(new Point(p.x, p.y, p.value));
            }
            // An empty point list divides by zero here, giving NaN means and NaN for every
            // statistic derived from them.
            meanX /= (double)centroid.points.Count;
            meanY /= (double)centroid.points.Count;

            // Points are shifted in place so the covariance sums below use mean-adjusted offsets;
            // origPoints keeps the raw coordinates.
            foreach (BlobPoint bp in blobPoints)
            {
                bp.x -= meanX;
                bp.y -= meanY;
            }

            // Compute PCA
            double Ixx = 0;
            double Ixy = 0;
            double Iyx = 0;
            double Iyy = 0;
            foreach (BlobPoint bp in blobPoints)
            {
                Ixx += (bp.x * bp.x);
                Ixy += (bp.x * bp.y);
                Iyx += (bp.y * bp.x);
                Iyy += (bp.y * bp.y);
            }

            // Divides by N rather than N-1, so this is the population covariance of the blob
            // cells.
            Ixx /= (double)blobPoints.Count;
            Ixy /= (double)blobPoints.Count;
            Iyx /= (double)blobPoints.Count;
            Iyy /= (double)blobPoints.Count;

            // Compute eigen values. For 2x2 matrix, 'tis easy.
            double a = 1;
            // Characteristic polynomial of the covariance matrix: lambda^2 - trace*lambda + det =
            // 0. Example: Ixx=4, Iyy=1, Ixy=0 gives b=-5, c=4, roots 4 and 1.
            double b = -(Ixx + Iyy);
            double c = (Ixx * Iyy) - (Ixy * Iyx);
            double D = (b * b) - (4 * a * c);
            double denom = (2 * a);

            Lambda1 = 0; Lambda2 = 0;
            // A symmetric covariance matrix keeps D at or above zero, so the last branch is only
            // reached through rounding error.
            if (D > 0) // 2 eigen values possible
            {
                Lambda1 = (-b + Math.Sqrt(D)) / denom;
                Lambda2 = (-b - Math.Sqrt(D)) / denom;
            }
            else if (D == 0)
            {
                Lambda1 = -1 * b / denom;
                Lambda2 = -1 * b / denom;
            }
            else // imaginary roots, don't claim anything
            {
                Lambda1 = 0;
                Lambda2 = 0;
            }

            // Compute eigen vectors
            if (Ixy == 0 || Iyx == 0) // untie logjam when finger is verticle or horizontal
            {
                // A zero off-diagonal term would make each Atan2 below degenerate, so a tiny
                // nonzero value is used instead for axis-aligned blobs.
                Ixy = double.Epsilon;
                Iyx = double.Epsilon;
            }
            // Each eigenvector direction is expressed as an angle in degrees; V1 and V2 are two
            // equivalent row forms of (A - lambda*I)v = 0.
            V1Lambda1 = 180 / Math.PI * Math.Atan2(-1d * Ixy, Ixx - Lambda1);
            V2Lambda1 = 180 / Math.PI * Math.Atan2(-1d * (Iyy - Lambda1), Iyx);
            V1Lambda2 = 180 / Math.PI * Math.Atan2(-1d * Ixy, Ixx - Lambda2);
            V2Lambda2 = 180 / Math.PI * Math.Atan2(-1d * (Iyy - Lambda2), Iyx);

            // Each angle is negated and folded into -90..90, since a principal axis and its
            // opposite describe the same line.
            V1Lambda1 = UnWrapAngle(V1Lambda1);
            V2Lambda1 = UnWrapAngle(V2Lambda1);
            V1Lambda2 = UnWrapAngle(V1Lambda2);
            V2Lambda2 = UnWrapAngle(V2Lambda2);

            // Eigenvalues are sorted by magnitude so BigLambda always names the major axis,
            // whichever root the quadratic returned first.
            if (Math.Abs(Lambda1) > Math.Abs(Lambda2))
            {

                BigLambda = Lambda1;
                LittleLambda = Lambda2;
                BigLambdaVectorAngle = V2Lambda1;
                LittleLambdaVectorAngle = V2Lambda2;
            }
            else
            {

                BigLambda = Lambda2;
                LittleLambda = Lambda1;
                BigLambdaVectorAngle = V2Lambda2;
                LittleLambdaVectorAngle = V2Lambda1;
            }

            // Converts variance to an axis length: 2*sqrt(lambda). Example: lambda=4 gives 4
            // cells.
            BigLambda = Math.Sqrt(Math.Abs(BigLambda)) * 2;
            LittleLambda = Math.Sqrt(Math.Abs(LittleLambda)) * 2;
        }

        private void CalcBoundingBox(CentroidData centroid)
        {
            foreach (Point p in centroid.points)
            {

                if (p.x < LeftMost)
                    LeftMost = p.x;
                if (p.x > RightMost)
                    RightMost = p.x;
                // Screen convention: y grows downward, so the largest y is BottomMost and the
                // smallest is TopMost.
                if (p.y > BottomMost)
                    BottomMost = p.y;
                if (p.y < TopMost)
                    TopMost = p.y;
            }

            TopLeft = new BlobPoint(LeftMost, TopMost, 0);
            TopRight = new BlobPoint(RightMost, TopMost, 0);
            BottomLeft = new BlobPoint(LeftMost, BottomMost, 0);
            BottomRight = new BlobPoint(RightMost, BottomMost, 0);

            // Extents count cells inclusively: cells 3 through 5 span 3 cells, not 2.
            Height = BottomMost - TopMost + 1; // plus 1 since it's a differential
            Width = RightMost - LeftMost + 1; // plus 1 since it's a differential
            Area = Height * Width;
            // Always true after the +1 unless the point list was empty, where the sentinel
            // extremes leave the bounds unset.
            if ((Height * Width) != 0)
                Squaredness = Height > Width ? Height / Width : Width / Height;
            else
                Squaredness = 0;

            // Geometric centre of the box. Example: LeftMost=3 with Width=3 gives x=4.5.
            CenterArea = new TouchPoint((float)(LeftMost + 0.5 * Width), (float)(TopMost + 0.5 * Height), 0);
            CenterIntensity = interpolate(origPoints);
            CenterMean = new TouchPoint((float)meanX, (float)meanY, 0);

            Diagonal = Math.Sqrt(Height * Height + Width * Width);
        }

        /// <summary>
        /// Intensity weighted data point Interpolation as the current touch location.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private TouchPoint interpolate(List<Point> data)
        {
            float xComp = 0.0f;
            float yComp = 0.0f;
            int intensityVal = 0;

            foreach (Point p in data)
            {
                // Absolute values are used so negative cell readings still add weight rather than
                // pulling the centre away.
                xComp += (p.x * Math.Abs(p.value));
                yComp += (p.y * Math.Abs(p.value));
                intensityVal += Math.Abs(p.value);
            }  /* for */

            // If all values are zero, the float division yields NaN or infinity instead of
            // throwing.
            xComp /= intensityVal;
            yComp /= intensityVal;

            return new TouchPoint(xComp, yComp, (int)Math.Round((double)intensityVal));
        }

        /// <summary>
        /// Unwrap angle to 90 degrees peak to peak
        /// </summary>
        /// <param name="angle"></param>
        /// <returns></returns>
        private double UnWrapAngle(double angle)
        {
            // Example: 150 becomes -150, which folds to 30; -20 becomes 20, unchanged.
            double theta = -1 * angle;
            if (theta > 90)
                return (theta - 180);
            else if (theta < -90)
                return (theta + 180);
            else
                return theta;
        }
    }
}
