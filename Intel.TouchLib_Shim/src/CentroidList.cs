using System;
using System.Collections.Generic;

namespace Intel.TouchLib_Shim
{
    /// <summary>
    /// The centroids of one frame.
    /// </summary>
    public class CentroidList : List<CentroidData>
    {
    }
}
