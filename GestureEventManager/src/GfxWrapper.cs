using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace GestureEventManager
{
    /// <summary>
    /// Wraps the native display configuration library: reads the current layout, maps it into
    /// managed state, and judges whether it suits touch use. Every native call is wrapped so that a
    /// missing or unloadable library becomes NO_CFG_DLL rather than an exception.
    /// </summary>
    public class GfxWrapper
    {
        #region DLL Interface

        /// <summary>
        /// Return codes of the native helpers; anything other than these is reported as
        /// UNKNOWN_GFX_ERROR by Refresh.
        /// </summary>
        protected const uint GFX_RC_SUCCESS = 0;
        protected const uint GFX_RC_NOREG = 0x800D0002;
        /// <summary>
        /// Never returned by the library itself; used as the starting value so a call that throws
        /// leaves a non-success code.
        /// </summary>
        protected const uint GFX_RC_NODLL = 0xffffffff;

        [DllImport("DisplayCfg.dll", EntryPoint = "GfxHelper_Shutdown",
            CharSet = CharSet.Unicode, SetLastError = true)]
        protected extern static uint GfxHelper_Shutdown();

        [DllImport("DisplayCfg.dll", EntryPoint = "GfxHelper_GetConfigs",
            CharSet = CharSet.Unicode, SetLastError = true)]
        protected extern static uint GfxHelper_GetConfigs(ref GFXH_CONFIG gfxConfig);

        /// <summary>
        /// This import uses CharSet.Auto while the others use Unicode; the struct holds only ints,
        /// so the setting does not change its marshalling.
        /// </summary>
        [DllImport("DisplayCfg.dll", EntryPoint = "GfxHelper_SetConfigs",
            CharSet = CharSet.Auto, SetLastError = true)]
        protected extern static uint GfxHelper_SetConfigs(ref GFXH_CONFIG gfxConfig);

        /// <summary>
        /// Takes 0 for the normal layout, 1 for VGA on top and 2 for HDMI on top, as chosen in
        /// SetDisplayLayout.
        /// </summary>
        [DllImport("DisplayCfg.dll", EntryPoint = "GfxHelper_SetLayout",
            CharSet = CharSet.Unicode, SetLastError = true)]
        protected extern static uint GfxHelper_SetLayout(int iLayout);

        #endregion // DLL Interfaces

        #region Graphics Classes

        /// <summary>
        /// Layout choices offered to the caller; UNSUPPORTED is never produced by this class.
        /// </summary>
        public enum DisplayLayout {
            NORMAL,
            HDMI_TOP,
            VGA_TOP,
            UNSUPPORTED
        };

        /// <summary>
        /// Reason the last Refresh or IsSupported gave for the layout not suiting touch;
        /// LAYOUT_GOOD means no failure.
        /// </summary>
        public enum ScreenLayoutError {
            LAYOUT_GOOD,
            NO_CSURFACE,
            CSURFACE_PRIMARY,
            CSURFACE_ROTATED,
            BAD_RELATIVE_POSITIONS,
            NO_DUPLICATES,
            NO_SINGLE,
            NO_GFX_ENGINE,
            UNKNOWN_GFX_ERROR,
            NO_CFG_DLL
        };

        // Maps directly to IGCC GFXH_DISPLAY_TYPE
        public enum DisplaySurface {
            UNKNOWN,
            BSURFACE,
            CSURFACE,
            VGA,
            HDMI
        };

        // Maps directly to IGCC GFXH_MODE
        public enum DisplayMode {
            UNKNOWN,
            SINGLE,
            DDTWIN,
            DDCLONE,
            DDZOOM,
            DDEDT
        };

        // Maps directly to IGCC GFXH_ORIENTATION
        public enum Orientation {
            NOT_ROTATED,
            ROTATED_90,
            ROTATED_180,
            ROTATED_270
        };

        /// <summary>
        /// GfxDisplayState is designed to match the available fields of the IGCC gfxDisplay class.
        /// </summary>
        public class GfxDisplayState {
            public DisplaySurface Surface;
            public Orientation Rotation;
            public int iTopX;
            public int iTopY;
            public int iWidth;
            public int iHeight;
            public int iBPP;
            public int iRefreshRate;
            /// <summary>
            /// Stays -1 when no entry in Screen.AllScreens has the same top-left corner.
            /// </summary>
            public int iScreenIndex = -1;   // identifies graphics surface: Screen.AllScreens[iScreenIndex]
        };

        /// <summary>
        /// GfxGraphicsState is based on information available in the IGCC gfxConfig class.
        /// It is being used to encapsulate data related to display for the current platform.
        /// </summary>
        public class GfxGraphicsState {
            public DisplayMode Mode;
            public GfxDisplayState Primary = new GfxDisplayState();
            public GfxDisplayState Secondary = new GfxDisplayState();
        };

        #endregion // Graphics Classes

        public ScreenLayoutError Reason4SupportFailure {
            get {
                return m_leReason4SupportFailure;
            }
        }

        /// <summary>
        /// Returns the current internal state of the object.
        /// True indicates successful processing by GfxDll.
        /// False indicates a failure and in this case either usable
        /// data is not available or may be out of date.
        /// </summary>
        /// <returns></returns>
        public bool IsValid() {
            return m_bValid;
        }

        /// <summary>
        /// Field order and width must match the native struct exactly, since it is copied by
        /// position; reordering or resizing any field corrupts every later field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        protected struct GFXH_DISPLAY
        {
            public int dtType;             // Display type (C surface, B surface, VGA, etc.)
            public int dwDisplayID;        // Display ID   
            public int dwWidth;            // Width of display
            public int dwHeight;           // Height of display
            public int iTopLeftX;          // Top-Left X of display
            public int iTopLeftY;          // Top-Left Y of display
            public int iOrientation;       // Rotation of screen (0, 90; 180; 270°)
            public int dwRefreshRate;      // Refresh Rate of the display  
            public int dwBPP;              // Bits Per Pixel (BPP) 
        };

        // This structure is based on tGFX_CONFIG in graphicshelper.cpp.
        // Also see structure gfxConfig in GFXHelpDLL.h
        //
        [StructLayout(LayoutKind.Sequential)]
        protected struct GFXH_CONFIG
        {
            /// <summary>
            /// Values 1 to 5 map to SINGLE through DDEDT in Refresh; any other value leaves Mode
            /// unchanged from the previous Refresh.
            /// </summary>
            public int dwDisplayMode;       // Display State (Single, DDTWIN; DDCLONE; DDZOOM, DDEDT) 
            public GFXH_DISPLAY PriDispCfg;
            public GFXH_DISPLAY SecDispCfg;
        };

        /// <summary>
        /// Returns the primary device in the current state.
        /// </summary>
        public GfxDisplayState Primary {
            get {
                return m_gfxState.Primary;
            }
        }

        /// <summary>
        /// Returns the secondary device in the current state.
        /// </summary>
        public GfxDisplayState Secondary {
            get {
                return m_gfxState.Secondary;
            }
        }

        public GfxGraphicsState State {
            get {
                return m_gfxState;
            }
        }

        public DisplayLayout BestValidLayout {
            get {
                return m_dlClosestValid;
            }
        }

        /// <summary>
        /// Builds the rectangle from the cached state, so it reflects the last successful Refresh.
        /// </summary>
        public Rectangle GetDisplayRect(GfxDisplayState thisDisplay)
        {
            return new Rectangle(thisDisplay.iTopX, thisDisplay.iTopY,
                thisDisplay.iWidth, thisDisplay.iHeight);
        }

        /// <summary>
        /// Surfaces without a name here, including UNKNOWN, return "Unknown".
        /// </summary>
        public string GetDisplayName( GfxDisplayState thisDisplay )
        {
            string szReturn = "Unknown";

            switch (thisDisplay.Surface)
            {
                case DisplaySurface.BSURFACE:
                    szReturn = "B-Surface";
                    break;
                case DisplaySurface.CSURFACE:
                    szReturn = "C-Surface";
                    break;
                case DisplaySurface.VGA:
                    szReturn = "External Monitor";
                    break;
                case DisplaySurface.HDMI:
                    szReturn = "HDMI";
                    break;
            }

            return szReturn;
        }

        /// <summary>
        /// NORMAL and any unlisted value send layout 0. Returns false both when the library reports
        /// failure and when it cannot be called; only the latter updates Reason4SupportFailure.
        /// </summary>
        public bool SetDisplayLayout( DisplayLayout dlType )
        {
            int iLayout = 0;
            bool bResult = false;

            switch (dlType)
            {
                case DisplayLayout.VGA_TOP:
                    iLayout = 1;
                    break;
                case DisplayLayout.HDMI_TOP:
                    iLayout = 2;
                    break;
                case DisplayLayout.NORMAL:
                default:
                    break;
            }
            var gfxRC = GFX_RC_NODLL;
            try
            {
                gfxRC = GfxHelper_SetLayout(iLayout);
                if (gfxRC == GFX_RC_SUCCESS)
                {
                    bResult = true;
                }
            }
            catch (Exception)
            {
                m_leReason4SupportFailure = ScreenLayoutError.NO_CFG_DLL;
                return false;
            }

            return bResult;
        }

        /// <summary>
        /// Errors from the native shutdown are ignored; only a failed call is recorded.
        /// </summary>
        public void Shutdown()
        {
            try
            {
                GfxHelper_Shutdown();
            }
            catch (Exception)
            {
                m_leReason4SupportFailure = ScreenLayoutError.NO_CFG_DLL;
            }
        }

        /// <summary>
        /// Fills the cached state from the library. Validity is cleared first so a throwing or
        /// failing call leaves IsValid false, while the previously cached display values are kept.
        /// </summary>
        public bool Refresh()
        {
            GFXH_CONFIG gfxConfig = new GFXH_CONFIG();

            m_bValid = false;
            bool bResult = false;
            var gfxRC = GFX_RC_NODLL;
            try
            {
                gfxRC = GfxHelper_GetConfigs(ref gfxConfig);
            }
            catch (Exception)
            {
                m_leReason4SupportFailure = ScreenLayoutError.NO_CFG_DLL;
                return false;
            }

            if (gfxRC == GFX_RC_SUCCESS)
            {
                Gfx2Managed(gfxConfig.PriDispCfg, ref m_gfxState.Primary);
                // Secondary is reset each time so values from an earlier mode do not linger when
                // the new mode fills no secondary display.
                m_gfxState.Secondary = new GfxDisplayState();

                // Manage the information retrieved from gfxConfig
                switch (gfxConfig.dwDisplayMode)
                {
                    case 1:
                        m_gfxState.Mode = DisplayMode.SINGLE;
                        break;      // GFXH_SINGLE
                    case 2:         // GFXH_DDTWIN
                        m_gfxState.Mode = DisplayMode.DDTWIN;
                        break;
                    case 3:         // GFXH_DDCLONE
                        // Clone mode reports both screens showing the primary configuration, so
                        // the secondary is filled from PriDispCfg on purpose.
                        Gfx2Managed(gfxConfig.PriDispCfg, ref m_gfxState.Secondary);
                        m_gfxState.Mode = DisplayMode.DDCLONE;
                        break;
                    case 4:         // GFXH_DDZOOM
                        m_gfxState.Mode = DisplayMode.DDZOOM;
                        break;
                    case 5:         // GFXH_DDEDT
                        Gfx2Managed(gfxConfig.SecDispCfg, ref m_gfxState.Secondary);
                        m_gfxState.Mode = DisplayMode.DDEDT;
                        break;
                }
                // Modes other than clone and extended leave Secondary as an empty state with
                // Surface UNKNOWN and index -1.
                m_bValid = true;          // Assume we're good
                bResult = true;           // Inform caller that we were successful
                m_leReason4SupportFailure = ScreenLayoutError.LAYOUT_GOOD;
            }
            else {
                // Something went wrong or maybe unexpected results
                switch (gfxRC)
                {
                    case GFX_RC_NOREG:
                        m_leReason4SupportFailure = ScreenLayoutError.NO_GFX_ENGINE;
                        break;
                    default:
                        m_leReason4SupportFailure = ScreenLayoutError.UNKNOWN_GFX_ERROR;
                        break;
                }
            }
            return bResult;
        }

        /// <summary>
        /// Convert local structures from external DLL structures;
        /// this converter allow us to properly support the structures passed from OS-specific DLLs
        /// uint (UINT), int (INT) and bool (BOOL) data types in 'C' were added to the user's
        /// structure gfxConfig as the preferred method to pass data type information.
        /// All unknown values are converted to UNKNOWN instead.
        /// </summary>
        /// <param name="gfxDisplay"></param>
        /// <param name="mnDisplay"></param>
        /// <returns></returns>
        protected bool Gfx2Managed( GFXH_DISPLAY gfxDisplay, ref GfxDisplayState mnDisplay )
        {
            // Display type (C surface, B surface, VGA, etc.)
            mnDisplay.Surface = DisplaySurface.UNKNOWN;
            switch( gfxDisplay.dtType )
            {
                case 1: // GFXH_BSURFACE
                    mnDisplay.Surface = DisplaySurface.BSURFACE;
                    break;
                case 2: // GFXH_CSURFACE
                    mnDisplay.Surface = DisplaySurface.CSURFACE;
                    break;
                case 3: // GFXH_VGA;
                    mnDisplay.Surface = DisplaySurface.VGA;
                    break;
                case 4: // GFXH_HDMI
                    mnDisplay.Surface = DisplaySurface.HDMI;
                    break;
                default:
                    break;
            }

            mnDisplay.iTopX = gfxDisplay.iTopLeftX;
            mnDisplay.iTopY = gfxDisplay.iTopLeftY;
            mnDisplay.iWidth = gfxDisplay.dwWidth;
            mnDisplay.iHeight = gfxDisplay.dwHeight;
            mnDisplay.iBPP = gfxDisplay.dwBPP;
            mnDisplay.iRefreshRate = gfxDisplay.dwRefreshRate;

            switch (gfxDisplay.iOrientation)
            {
                case 1: mnDisplay.Rotation = Orientation.ROTATED_90; // GFXH_ORIENTATION_90
                        break;
                case 2: mnDisplay.Rotation = Orientation.ROTATED_180; // GFXH_ORIENTATION_180
                        break;
                case 3: mnDisplay.Rotation = Orientation.ROTATED_270; // GFXH_ORIENTATION_270
                        break;
                // Orientation 0 and any out-of-range value both count as not rotated.
                default: mnDisplay.Rotation = Orientation.NOT_ROTATED; // GFXH_ORIENTATION_UNKNOWN
                        break;
            }

            // AllScreens is read again on every loop pass, which can change the list while it is
            // being looped over.
            var iScreenCount = Screen.AllScreens.Count();
            mnDisplay.iScreenIndex = -1;
            for (int iScn = 0; iScn < iScreenCount; iScn++)
            {
                var thisScreen = Screen.AllScreens[iScn];
                if (thisScreen.Bounds.X == mnDisplay.iTopX)
                {
                    if (thisScreen.Bounds.Y == mnDisplay.iTopY)
                    {
                        mnDisplay.iScreenIndex = iScn;
                        break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Orientation and display ID are not written back, and an UNKNOWN surface leaves dtType as
        /// it was.
        /// </summary>
        protected bool Managed2Gfx(GfxDisplayState mnDisplay, ref GFXH_DISPLAY gfxDisplay)
        {
            // Display type (C surface, B surface, VGA, etc.)
            switch (mnDisplay.Surface)
            {
                case DisplaySurface.BSURFACE:
                    gfxDisplay.dtType = 1; // GFXH_BSURFACE
                    break;
                case DisplaySurface.CSURFACE:
                    gfxDisplay.dtType = 2; // GFXH_CSURFACE
                    break;
                case DisplaySurface.VGA:
                    gfxDisplay.dtType = 3; // GFXH_VGA;
                    break;
                case DisplaySurface.HDMI:
                    gfxDisplay.dtType = 4; // GFXH_HDMI
                    break;
                default:
                    break;
            }

            gfxDisplay.iTopLeftX = mnDisplay.iTopX;
            gfxDisplay.iTopLeftY = mnDisplay.iTopY;
            gfxDisplay.dwWidth = mnDisplay.iWidth;
            gfxDisplay.dwHeight = mnDisplay.iHeight;
            gfxDisplay.dwBPP = mnDisplay.iBPP;
            gfxDisplay.dwRefreshRate = mnDisplay.iRefreshRate;
            return true;
        }

        public bool IsSupported( GfxGraphicsState gfxsState )
        {
            return false;
        }

        /// <summary>
        /// Refreshes state, then decides whether the layout suits touch and sets BestValidLayout to
        /// the layout to suggest. Returns true only in extended mode with a C-surface secondary
        /// rotated 180° that sits directly below an unrotated primary.
        /// </summary>
        public bool IsSupported()
        {
            Refresh();
            // Reset before the validity check so a failed refresh still reports NORMAL as the
            // suggestion.
            m_dlClosestValid = DisplayLayout.NORMAL;
            if (!IsValid())
            {
                return false;
            }

            // We always want the board to default to splitter screens in DDEDT, because our touch
            // code will unintentionally route touches to the wrong display with clone mode and zoom.
            // Additionally, single display mode will not work because we need primary/secondary definitions.
            if (m_gfxState.Mode != DisplayMode.DDEDT)
            {
                m_dlClosestValid = DisplayLayout.NORMAL;
                if (m_gfxState.Mode == DisplayMode.DDCLONE)
                {
                    m_leReason4SupportFailure = ScreenLayoutError.NO_DUPLICATES;   // We need duplicates
                }
                else
                {
                    // We only have one screen AND the user may want to have the best screen layout
                    // to use when they go to DDEDT mode.
                    m_leReason4SupportFailure = ScreenLayoutError.NO_SINGLE;
                    // An external primary display suggests putting that display on top; any other
                    // surface keeps NORMAL.
                    if (Primary.Surface == DisplaySurface.HDMI)
                    {
                        m_dlClosestValid = DisplayLayout.HDMI_TOP;
                    }
                    else if (Primary.Surface == DisplaySurface.VGA)
                    {
                        m_dlClosestValid = DisplayLayout.VGA_TOP;
                    }
                }
                return false;
            }

            // DDEDT mode has more cases to check for success
            if (Secondary.Surface == DisplaySurface.CSURFACE) 
            {
                if (Primary.Rotation != Orientation.NOT_ROTATED) 
                {
                    m_leReason4SupportFailure = ScreenLayoutError.CSURFACE_ROTATED;
                    if (Primary.Surface == DisplaySurface.HDMI)
                    {
                        m_dlClosestValid = DisplayLayout.HDMI_TOP;
                    }
                    else if (Primary.Surface == DisplaySurface.VGA)
                    {
                        m_dlClosestValid = DisplayLayout.VGA_TOP;
                    }
                    else
                    {
                        m_dlClosestValid = DisplayLayout.NORMAL;
                    }
                }
                else if (Secondary.Rotation == Orientation.ROTATED_180)
                {
                    // Secondary display MUST rotated exactly 180 degrees from primary display
                    if (Secondary.iTopX != 0 || Secondary.iTopY != Primary.iHeight)
                    {
                        m_leReason4SupportFailure = ScreenLayoutError.BAD_RELATIVE_POSITIONS;
                        if (Primary.Surface == DisplaySurface.HDMI)
                        {
                            m_dlClosestValid = DisplayLayout.HDMI_TOP;
                        }
                        else if (Primary.Surface == DisplaySurface.VGA)
                        {
                            m_dlClosestValid = DisplayLayout.VGA_TOP;
                        }
                        else
                        {
                            m_dlClosestValid = DisplayLayout.NORMAL;
                        }
                    }
                    else
                    {
                        // This is the only good case: rotated secondary CSURFACE with rotated 180 degrees to primary
                        m_leReason4SupportFailure = ScreenLayoutError.LAYOUT_GOOD;
                        return true;
                    }
                }
                else
                {
                    // Secondary C Surface rotates NORMAL or 90 or 270
                    m_leReason4SupportFailure = ScreenLayoutError.CSURFACE_ROTATED;
                    m_dlClosestValid = DisplayLayout.NORMAL;
                }
            }
            else if (Primary.Surface == DisplaySurface.CSURFACE)
            {
                if (Secondary.Surface == DisplaySurface.HDMI)
                {
                    m_dlClosestValid = DisplayLayout.HDMI_TOP;
                }
                else if (Secondary.Surface == DisplaySurface.VGA)
                {
                    m_dlClosestValid = DisplayLayout.VGA_TOP;
                }
                else {
                    m_dlClosestValid = DisplayLayout.NORMAL;
                }
                m_leReason4SupportFailure = ScreenLayoutError.CSURFACE_PRIMARY;
            }
            else
            {
                m_leReason4SupportFailure = ScreenLayoutError.NO_CSURFACE;
                if (Secondary.Surface == DisplaySurface.HDMI)
                {
                    m_dlClosestValid = DisplayLayout.HDMI_TOP;
                }
                else if (Secondary.Surface == DisplaySurface.VGA)
                {
                    m_dlClosestValid = DisplayLayout.VGA_TOP;
                }
                else
                {
                    m_dlClosestValid = DisplayLayout.NORMAL;
                }
            }
            return false;
        }

        protected bool m_bValid;
        protected ScreenLayoutError m_leReason4SupportFailure;
        protected DisplayLayout m_dlClosestValid;
        protected GfxGraphicsState m_gfxState = new GfxGraphicsState();

    };
}
