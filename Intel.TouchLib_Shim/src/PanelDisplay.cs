/*
 * Keeps display settings for a panel view: trace, background, box and state modes plus a debug
 * switch. Each is replaced by its own setter without any validation, so the most recent call wins.
 * Update methods accept frame, contour, centroid or cluster data as parameters.
 */
using System.Windows.Forms;

namespace Intel.TouchLib_Shim 
{
	public class PanelDisplay 
	{


        /// <summary>
        /// Stays false until SetDebug is called.
        /// </summary>
        bool DebugOn;

        /// <summary>
        /// Has no initializer, so it holds the enum's zero value until SetDisplayTraceMode runs,
        /// unlike the other three modes, which start at off.
        /// </summary>
        DisplayTraceModeTypes traceMode;
        DisplayBackGroundTypes backgroundMode = DisplayBackGroundTypes.off;
        DisplayBoxModeTypes boxMode = DisplayBoxModeTypes.off;
        DisplayStateModeTypes stateMode = DisplayStateModeTypes.off;

		public PanelDisplay()
		{
		}

		public void ResetDiplay()
		{
        }

		~PanelDisplay() 
		{
		}


        public void SetDisplayBackgroundMode(DisplayBackGroundTypes backgroundMode)
        {
            this.backgroundMode = backgroundMode;
        }

        public void SetDisplayStateMode(DisplayStateModeTypes stateMode)
        {
            this.stateMode = stateMode;
        }


        public void SetDisplayBoxMode(DisplayBoxModeTypes boxMode)
        {
            this.boxMode = boxMode;
        }

        public void SetDisplayTraceMode(DisplayTraceModeTypes traceMode)
        {
            this.traceMode = traceMode;
        }
 
        public void ClearPanelDisplayWindow()
        {
        }

        public void SetPanelDisplayMode(bool OnOff)
        {
        }

        public void SetFrameSize(int Width, int Height)
        {
        }

        public void SetDebug(bool OnOff)
        {
            DebugOn = OnOff;
        }

        /// <summary>
        /// Takes the frame, its contour and the centroid list together in a single call.
        /// </summary>
        public void SurfaceUpdate(FrameData data, FrameData contour, CentroidList centroids)
        {
        }

        public void SurfaceUpdate()
        {
        }

        public void ClusterUpdate(Cluster.CentroidBox cb)
        {
        }

		public void Show()
		{
        }

		public void DisplayScratch()
		{
        }

        public void DisplayBinarized()
        {
        }

        public void DisplayGrey()
        {
        }
    }

}
