/*
 * Works out which monitor is the top display, which is the bottom display and which one takes
 * touch input, then stores each one's screen index, bounds and working area in public fields.
 * Compute is the entry point. It first tries the graphics wrapper through ComputeFromGFX, which
 * uses SetDisplay to fill each role and ComputeTouchIndex to pick the touch screen. If that does
 * not produce both a top and a bottom, Compute falls back on an XML layout file or a split of the
 * lone screen when only one monitor exists, and otherwise orders the attached displays by the top
 * edge of their working areas. The constructor creates the wrapper and reads the registry once,
 * and ShutDownGfx shuts the wrapper down.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Linq;
using Intel.TouchLib_Shim;

namespace GestureEventManager
{
    public class ScreenHelper
    {

        public const string KeyboardTitle = "Virtual Keyboard";
        public const string GestureEditorTitle = "Gesture Editor";
        public const string OOBESWTitle = "OOBESWUtil ";

        //XML Tags
        protected const string XML_TAG_TOUCHENGINE = "TOUCHENGINE";
        /// <summary>
        /// LoadFromXML and XMLParseScreen compare these names against node names upper-cased with
        /// ToUpper, so tag matching in the file ignores case.
        /// </summary>
        protected const string XML_TAG_VALIDLAYOUT = "VALIDLAYOUT";
        protected const string XML_TAG_SCREENCOUNT = "NUMSCREENS";
        protected const string XML_TAG_SCREEN = "SCREEN";
        protected const string XML_TAG_SCREENINDEX = "SYSTEMINDEX";
        protected const string XML_TAG_UPPERLEFTX = "UPPERLEFTX";
        protected const string XML_TAG_UPPERLEFTY = "UPPERLEFTY";
        protected const string XML_TAG_WIDTH = "WIDTH";
        protected const string XML_TAG_HEIGHT = "HEIGHT";

        /// <summary>
        /// These are the results Compute leaves behind: indexes into Screen.AllScreens and found
        /// flags. Not every path overwrites all of them, so a field a path skips keeps its earlier
        /// value.
        /// </summary>
        public int numberofdisplays = 0;
        public int topindex = 0;
        public int bottomindex = 0;
        public int touchindex = 0;
        public bool foundtop = false;
        public bool foundbottom = false;
        public GfxWrapper m_gfxHelper;

        /// <summary>
        /// Set only by the constructor from the registry, so later registry changes do not affect
        /// ComputeFromGFX; IsScreenLayoutSupported reads the registry again on its own.
        /// </summary>
        private bool _bUseIntelGFXAPI = true;

        /// <summary>
        /// The area fields hold full monitor bounds, while the working-area fields hold the part of
        /// the screen that Windows Forms reports outside the taskbar and docked bars.
        /// </summary>
        public System.Drawing.Rectangle top_area;
        public System.Drawing.Rectangle bottom_area;
        public System.Drawing.Rectangle touch_area;

        public System.Drawing.Rectangle top_workingarea;
        public System.Drawing.Rectangle bottom_workingarea;
        /// <summary>
        /// Filled from SCREEN entries in the XML file: values read while the current SYSTEMINDEX is
        /// 0 go to EngineArea1, and values read under any other index go to EngineArea2.
        /// </summary>
        public System.Drawing.Rectangle EngineArea1;
        public System.Drawing.Rectangle EngineArea2;

        public enum ScreenResCheck
        {
            UNDEFINED,
            NEW_RESOLUTION,
            NO_CHANGE
        };

        public ScreenHelper() 
        {
            m_gfxHelper = new GfxWrapper();
            RegistryReadwrite registry = new RegistryReadwrite();
            _bUseIntelGFXAPI = !registry.NonIntelGraphicsOK();
        }

        public void ShutDownGfx()
        {
            if (m_gfxHelper != null)
            {
                m_gfxHelper.Shutdown();
            }
        }

        /// <summary>
        /// Runs Compute first and ignores its result, using it only for its effect on the fields
        /// and the wrapper. It then returns true when the registry allows other graphics hardware,
        /// and otherwise returns the wrapper's IsSupported answer. Any exception also gives true,
        /// so an error is reported as a supported layout.
        /// </summary>
        public bool IsScreenLayoutSupported()
        {
            try
            {
                bool bIsSupported = false;
                RegistryReadwrite registry = new RegistryReadwrite();
                Compute();
                // If non-Intel GFX Environment
                if (registry.NonIntelGraphicsOK())
                {
                    return true;
                }
                if (m_gfxHelper.IsSupported())
                {
                    bIsSupported = true;
                }

                return bIsSupported;
            }
            catch (System.Exception)
            {
                return true;
            }
        }

        public GfxWrapper.ScreenLayoutError GetScreenLayoutError()
        {
            return m_gfxHelper.Reason4SupportFailure;
        }

        public GfxWrapper.DisplayLayout GetSuggestedScreenLayout()
        {
            return m_gfxHelper.BestValidLayout;
        }

        /// <summary>
        /// Fills either the top fields or the bottom fields from one wrapper display. An index of
        /// -1 cannot index Screen.AllScreens, so for such a display the rectangle comes from the
        /// wrapper instead, serves as both bounds and working area, and leaves the stored index
        /// unchanged.
        /// </summary>
        protected void SetDisplay(GfxWrapper.GfxDisplayState gfDisplay, bool bBottom)
        {
            int iIndex = gfDisplay.iScreenIndex;

            // A physical index must lie within Screen.AllScreens. An index out of range makes
            // ElementAt throw, and when the call comes through Compute that exception turns into a
            // false result.
            if (iIndex != -1)
            {
                // it is a physical display
                if (bBottom == true)
                {
                    // This is bottom display
                    foundbottom = true;
                    bottomindex = iIndex;
                    bottom_area = Screen.AllScreens.ElementAt(iIndex).Bounds;
                    bottom_workingarea = Screen.AllScreens.ElementAt(iIndex).WorkingArea;
                }
                else
                {
                    // This is top display
                    foundtop = true;
                    topindex = iIndex;
                    top_area = Screen.AllScreens.ElementAt(iIndex).Bounds;
                    top_workingarea = Screen.AllScreens.ElementAt(iIndex).WorkingArea;
                }

            }
            else
            {
                // it is a virtual display
                if (bBottom == true)
                {
                    // This is bottom display
                    foundbottom = true;
                    bottom_area = m_gfxHelper.GetDisplayRect(gfDisplay );
                    bottom_workingarea = m_gfxHelper.GetDisplayRect(gfDisplay); // use rect
                }
                else
                {
                    // This is top display
                    foundtop = true;
                    top_area = m_gfxHelper.GetDisplayRect(gfDisplay);
                    top_workingarea = m_gfxHelper.GetDisplayRect(gfDisplay); // use rect
                }
            }
        }


        /// <summary>
        /// Picks the touch screen. If the wrapper is still invalid after one Refresh, the top index
        /// is used. Otherwise the order of choice is Primary on BSURFACE, then Secondary on
        /// BSURFACE, then Secondary on CSURFACE, then Primary on CSURFACE, and the index stays 0 if
        /// none of these match. For example, Primary on CSURFACE at index 0 with Secondary on
        /// BSURFACE at index 1 gives 1.
        /// </summary>
        protected void ComputeTouchIndex()
        {
            touchindex = 0;
            if (!m_gfxHelper.IsValid())
                m_gfxHelper.Refresh();

            if (!m_gfxHelper.IsValid())
            {
                // This early return leaves touch_area as it was.
                touchindex = this.topindex; // if GFX not supported use topindex
                return;
            }

            if (m_gfxHelper.Primary.Surface == GfxWrapper.DisplaySurface.BSURFACE)
            {
                touchindex = m_gfxHelper.Primary.iScreenIndex ;
            }
            else if (m_gfxHelper.Secondary.Surface == GfxWrapper.DisplaySurface.BSURFACE)
            {
                touchindex = m_gfxHelper.Secondary.iScreenIndex;
            }
            else if (m_gfxHelper.Secondary.Surface == GfxWrapper.DisplaySurface.CSURFACE)
            {
                touchindex = m_gfxHelper.Secondary.iScreenIndex ;
            }
            else if (m_gfxHelper.Primary.Surface == GfxWrapper.DisplaySurface.CSURFACE)
            {
                touchindex = m_gfxHelper.Primary.iScreenIndex;
            }

            // An index of -1 cannot index Screen.AllScreens, so it becomes 0 before the bounds are
            // read.
            if (touchindex == -1)
            {
                touchindex = 0;
            }

            touch_area = System.Windows.Forms.Screen.AllScreens.ElementAt(touchindex).Bounds;
        }

        /// <summary>
        /// Clears both found flags and refreshes the wrapper, then uses the wrapper only when it is
        /// valid and the registry check in the constructor allowed it. A display on CSURFACE
        /// becomes the bottom and the other display becomes the top, with Primary checked first.
        /// Failing that, a display on BSURFACE becomes the top and the bottom is guessed from
        /// Screen.AllScreens. If no surface matches, both flags stay false and the method returns
        /// false.
        /// </summary>
        protected bool ComputeFromGFX()
        {
            bool bComputeOK = false;
            foundtop = foundbottom = false;

            m_gfxHelper.Refresh();
            if (m_gfxHelper.IsValid() && _bUseIntelGFXAPI)
            {
                // The Secondary and Primary indexes are captured here, and the BSURFACE branches
                // use them to tell a physical top from a virtual one.
                int iBottomIndex = m_gfxHelper.Secondary.iScreenIndex;
                int iTopIndex = m_gfxHelper.Primary.iScreenIndex;

                if (m_gfxHelper.Primary.Surface == GfxWrapper.DisplaySurface.CSURFACE)
                {
                    SetDisplay(m_gfxHelper.Primary, true);
                    SetDisplay(m_gfxHelper.Secondary, false);
                }
                else if (m_gfxHelper.Secondary.Surface == GfxWrapper.DisplaySurface.CSURFACE)
                {
                    SetDisplay(m_gfxHelper.Primary, false);
                    SetDisplay(m_gfxHelper.Secondary, true);
                }
                else if (m_gfxHelper.Primary.Surface == GfxWrapper.DisplaySurface.BSURFACE)
                {
                    SetDisplay(m_gfxHelper.Primary, false);

                    // The bottom is guessed as index 0. Outside SINGLE mode the bottom counts as
                    // found, and it becomes 1 when more than one screen exists, unless the top is
                    // itself 1. For example, a top at 0 with two screens gives a bottom of 1, and
                    // a top at 1 gives 0. In SINGLE mode the bottom area is still filled, but
                    // foundbottom stays false, so the method fails.
                    if (iTopIndex != -1) // if Primary screen is Physical
                    {
                        bottomindex = 0;
                        if (m_gfxHelper.State.Mode != GfxWrapper.DisplayMode.SINGLE)
                        {
                            foundbottom = true;
                            if (Screen.AllScreens.Count() > 1)
                            {
                                bottomindex = 1;
                            }

                            if (iTopIndex == 1)
                            {
                                bottomindex = 0;
                            }
                        }

                        bottom_area = Screen.AllScreens.ElementAt(bottomindex).Bounds;
                        bottom_workingarea = Screen.AllScreens.ElementAt(bottomindex).WorkingArea;
                    }

                }
                else if (m_gfxHelper.Secondary.Surface == GfxWrapper.DisplaySurface.BSURFACE)
                {
                    SetDisplay(m_gfxHelper.Secondary, false);

                    // Same guess as the Primary branch, keyed on the Secondary's index because
                    // here the Secondary is the top.
                    if (iBottomIndex != -1) // if Secondary screen is Physical
                    {
                        bottomindex = 0;
                        if (m_gfxHelper.State.Mode != GfxWrapper.DisplayMode.SINGLE)
                        {
                            foundbottom = true;
                            if (Screen.AllScreens.Count() > 1)
                            {
                                bottomindex = 1;
                            }

                            if (iBottomIndex == 1)
                            {
                                bottomindex = 0;
                            }
                        }

                        bottom_area = Screen.AllScreens.ElementAt(bottomindex).Bounds;
                        bottom_workingarea = Screen.AllScreens.ElementAt(bottomindex).WorkingArea;
                    }

                    foundtop = true;
                }
                // Runs whether or not both roles were found, so touchindex and touch_area are
                // updated even when this method returns false.
                ComputeTouchIndex();
                if((foundtop == true) && (foundbottom == true))
                    bComputeOK = true;
            }
            

            return bComputeOK;
        }

        /// <summary>
        /// Returns true when some layout was stored, and false when no display matches or when any
        /// exception occurs, such as an out-of-range screen index.
        /// </summary>
        public bool Compute()
        {
            try
            {
                // Set before the wrapper path, so it holds the screen count even when
                // ComputeFromGFX succeeds.
                numberofdisplays = Screen.AllScreens.Count();

                if (ComputeFromGFX())
                {
                    return true;
                }

                // If intel GFX fails (for instance in Intel TouchTester)
                if (numberofdisplays == 1)
                {
                    // On a single monitor, the registry may name an XML file that describes two
                    // engine areas. Each area then serves as both bounds and working area, one for
                    // the top role and one for the bottom role.
                    RegistryReadwrite reg = new RegistryReadwrite();

                    string strXMLFilename = reg.GetScreenFilename();

                    if (strXMLFilename != "" && LoadFromXML(strXMLFilename))
                    {
                        top_workingarea = EngineArea1;
                        bottom_workingarea = EngineArea2;
                        top_area = EngineArea1;
                        bottom_area = EngineArea2;
                        foundbottom = true;
                        foundtop = true;
                        return true;
                    }
                    else
                    {
                        // With no usable file, the one screen is split in two. Top keeps the
                        // screen's own working area, and bottom starts 50 pixels below the top's
                        // height and is 50 pixels shorter. For example, a 1920x1040 working area
                        // gives a bottom at X 0, Y 1090, width 1920, height 990. Both bounds
                        // fields stay the whole screen.
                        top_workingarea = Screen.AllScreens.ElementAt(0).WorkingArea;
                        bottom_workingarea = Screen.AllScreens.ElementAt(0).WorkingArea;

                        top_area = Screen.AllScreens.ElementAt(0).Bounds;
                        bottom_area = Screen.AllScreens.ElementAt(0).Bounds;

                        bottom_workingarea.Y = top_workingarea.Height + 50;
                        bottom_workingarea.Height = top_workingarea.Height - 50;
                        bottom_workingarea.X = 0;
                        bottom_workingarea.Width = top_workingarea.Width;
                        foundbottom = true;
                        foundtop = true;
                        return true;
                    }
                } 


                // This path is for more than one monitor. The indexes and flags are reset, and
                // only screens whose DeviceName starts with the display device prefix are kept.
                System.Collections.Generic.List<int> iScreens = new System.Collections.Generic.List<int>();

                topindex = 0;
                bottomindex = 0;

                foundbottom = foundtop = false;



                for (int iIndex = 0; iIndex < numberofdisplays; iIndex++)
                {
                    System.Windows.Forms.Screen ScreenCheck = System.Windows.Forms.Screen.AllScreens.ElementAt(iIndex);

                    if (ScreenCheck.DeviceName.Substring(0, 11) == "\\\\.\\DISPLAY")
                        iScreens.Add(iIndex);
                }

                // No matching screen fails. A single match counts as top if it is the primary
                // screen and as bottom otherwise, with the stored index set to 0, and Compute
                // still returns true with only that one flag set.
                if (iScreens.Count() == 0)
                {
                    return false;
                }
                else if (iScreens.Count() == 1)
                {
                    if (Screen.AllScreens.ElementAt(iScreens[0]) == Screen.PrimaryScreen)
                    {
                        foundtop = true;
                        topindex = 0;
                    }
                    else
                    {
                        foundbottom = true;
                        bottomindex = 0;
                    }
                }

                // With two matches, the screen whose working area has the smaller Top value is the
                // top display; for example, tops of 0 and 1080 make the first screen the top. When
                // the tops are equal, both inner branches assign iScreens[0] to top and
                // iScreens[1] to bottom, so which screen is primary does not change the result.
                if (iScreens.Count == 2)// two displays are both avaialble
                {
                    foundtop = true;
                    foundbottom = true;


                    System.Windows.Forms.Screen Screen1 = Screen.AllScreens.ElementAt(iScreens[0]);
                    System.Windows.Forms.Screen Screen2 = Screen.AllScreens.ElementAt(iScreens[1]);

                    if (Screen1.WorkingArea.Top == Screen2.WorkingArea.Top)
                    {
                        if (Screen2 == System.Windows.Forms.Screen.PrimaryScreen)
                        {
                            bottomindex = iScreens[1];
                            topindex = iScreens[0];
                        }
                        else
                        {
                            topindex = iScreens[0];
                            bottomindex = iScreens[1];
                        }
                    }
                    else
                    {
                        if (Screen1.WorkingArea.Top < Screen2.WorkingArea.Top)
                        {
                            topindex = iScreens[0];
                            bottomindex = iScreens[1];
                        }
                        else
                        {
                            bottomindex = iScreens[0];
                            topindex = iScreens[1];
                        }
                    }
                }

                // Areas are filled only for roles that were found; a role not found keeps its
                // earlier rectangles.
                if (foundtop == true)
                {
                    top_area = Screen.AllScreens.ElementAt(topindex).Bounds;
                    top_workingarea = Screen.AllScreens.ElementAt(topindex).WorkingArea;
                }

                if (foundbottom == true)
                {
                    bottom_area = Screen.AllScreens.ElementAt(bottomindex).Bounds;
                    bottom_workingarea = Screen.AllScreens.ElementAt(bottomindex).WorkingArea;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Parse errors are swallowed, so a partial file still fills part of the areas; the return
        /// value reflects only the last SCREEN element, and is false when the file can't be read.
        /// </summary>
        protected bool LoadFromXML(string strXMLFilename)
        {
            bool rc = true;

            try
            {
                XmlTextReader xmlReader = new XmlTextReader(strXMLFilename);
                // A null resolver stops the reader from fetching external resources such as a DTD.
                xmlReader.XmlResolver = null;

                try
                {
                    // Skips ahead to the first TOUCHENGINE node. If the file has none, no areas
                    // are touched and rc stays true.
                    while (xmlReader.Read() && (xmlReader.Name.ToUpper() != XML_TAG_TOUCHENGINE))
                    {
                    }

                    if (xmlReader.Name.ToUpper() == XML_TAG_TOUCHENGINE)
                    {
                        // Both engine areas are zeroed before parsing, so fields the file leaves
                        // out read as 0 rather than as values from an earlier load.
                        EngineArea2 = new System.Drawing.Rectangle(0,0,0,0);
                        EngineArea1 = new System.Drawing.Rectangle(0,0,0,0);

                        while (xmlReader.Read())
                        {
                            if (xmlReader.Name.ToUpper() == XML_TAG_SCREENCOUNT)
                            {
                                if (xmlReader.NodeType != XmlNodeType.EndElement)
                                {
                                    String strNumScreens = xmlReader.Value;

                                    // An element node's own Value is empty and its text sits in
                                    // the next node, so the reader steps forward one node to read
                                    // the content.
                                    if (strNumScreens.Length == 0)
                                    {
                                        xmlReader.Read();
                                        strNumScreens = xmlReader.Value;
                                    }

                                    try
                                    {
                                        if (strNumScreens.Length != 0)
                                        {
                                            int iNumScreens = int.Parse(strNumScreens, System.Globalization.CultureInfo.InvariantCulture);
                                        }
                                    }
                                    catch (System.Exception)
                                    {
                                    }
                                }
                            }
                            else if (xmlReader.Name.ToUpper() == XML_TAG_SCREEN)
                            {
                                rc = XMLParseScreen(xmlReader);
                            }
                        }
                    }
                }
                catch (XmlException)
                {
                }
                catch (System.Exception )
                {
                    rc = false;
                }

                xmlReader.Close();
            }
            catch (System.Exception )
            {
                rc = false;
            }

            return rc;
        }

        /// <summary>
        /// Reads the nodes that follow a SCREEN start tag and applies SYSTEMINDEX, UPPERLEFTX,
        /// UPPERLEFTY, WIDTH and HEIGHT to EngineArea1 or EngineArea2. The loop does not stop at
        /// the SCREEN end tag and runs to the end of the document, so one call also handles every
        /// later SCREEN, with the index carried over. Returns true if any width or height was
        /// parsed.
        /// </summary>
        protected bool XMLParseScreen(XmlTextReader xmlReader)
        {
            String strValue;
            // The index starts at 0, so values that appear before any SYSTEMINDEX go to
            // EngineArea1.
            int iScreen = 0;
            bool bSizeFound = false;

            if ((xmlReader.Name.ToUpper() != XML_TAG_SCREEN) || (!xmlReader.IsStartElement()))
            {
                return false;
            }

            while (xmlReader.Read())
            {
                if (xmlReader.Name.ToUpper() == XML_TAG_SCREENINDEX)
                {
                    // End tags carry the same name, and this check skips them so they are not read
                    // as values.
                    if (xmlReader.NodeType != XmlNodeType.EndElement)
                    {
                        strValue = xmlReader.Value;

                        if (strValue.Length == 0)
                        {
                            xmlReader.Read();
                            strValue = xmlReader.Value;
                        }

                        try
                        {
                            if (strValue.Length != 0)
                            {
                                // A SYSTEMINDEX that fails to parse keeps the previous index.
                                iScreen = int.Parse(strValue, System.Globalization.CultureInfo.InvariantCulture);
                            }
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }

                else if (xmlReader.Name.ToUpper() == XML_TAG_UPPERLEFTX)
                {
                    if (xmlReader.NodeType != XmlNodeType.EndElement)
                    {
                        strValue = xmlReader.Value;

                        if (strValue.Length == 0)
                        {
                            xmlReader.Read();
                            strValue = xmlReader.Value;
                        }

                        try
                        {
                            if (strValue.Length != 0)
                            {
                                // Any index other than 0, including a negative one, selects
                                // EngineArea2.
                                if (iScreen == 0)
                                {
                                    EngineArea1.X = int.Parse(strValue, System.Globalization.CultureInfo.InvariantCulture);
                                }
                                else
                                {
                                    EngineArea2.X = int.Parse(strValue, System.Globalization.CultureInfo.InvariantCulture);
                                }
                            }
                        }
                        catch (System.Exception )
                        {
                        }
                    }
                }
                else if (xmlReader.Name.ToUpper() == XML_TAG_UPPERLEFTY)
                {
                    if (xmlReader.NodeType != XmlNodeType.EndElement)
                    {
                        strValue = xmlReader.Value;

                        if (strValue.Length == 0)
                        {
                            xmlReader.Read();
                            strValue = xmlReader.Value;
                        }

                        try
                        {
                            if (strValue.Length != 0)
                            {
                                if (iScreen == 0)
                                {
                                    EngineArea1.Y = int.Parse(strValue, System.Globalization.CultureInfo.InvariantCulture);
                                }
                                else
                                {
                                    EngineArea2.Y = int.Parse(strValue, System.Globalization.CultureInfo.InvariantCulture);
                                }
                            }
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
                else if (xmlReader.Name.ToUpper() == XML_TAG_WIDTH)
                {
                    if (xmlReader.NodeType != XmlNodeType.EndElement)
                    {
                        strValue = xmlReader.Value;

                        if (strValue.Length == 0)
                        {
                            xmlReader.Read();
                            strValue = xmlReader.Value;
                        }

                        try
                        {
                            if (strValue.Length != 0)
                            {
                                if (iScreen == 0)
                                {
                                    EngineArea1.Width = int.Parse(strValue, System.Globalization.CultureInfo.InvariantCulture);
                                }
                                else
                                {
                                    EngineArea2.Width = int.Parse(strValue, System.Globalization.CultureInfo.InvariantCulture);
                                }

                                // Setting the flag needs only WIDTH or HEIGHT to parse. int.Parse
                                // throws before the assignment, so on a failure both the field and
                                // the flag stay unchanged.
                                bSizeFound = true;
                            }
                        }
                        catch (System.Exception )
                        {
                        }
                    }
                }
                else if (xmlReader.Name.ToUpper() == XML_TAG_HEIGHT)
                {
                    if (xmlReader.NodeType != XmlNodeType.EndElement)
                    {
                        strValue = xmlReader.Value;

                        if (strValue.Length == 0)
                        {
                            xmlReader.Read();
                            strValue = xmlReader.Value;
                        }

                        try
                        {
                            if (strValue.Length != 0)
                            {
                                if (iScreen == 0)
                                {
                                    EngineArea1.Height = int.Parse(strValue, System.Globalization.CultureInfo.InvariantCulture);
                                }
                                else
                                {
                                    EngineArea2.Height = int.Parse(strValue, System.Globalization.CultureInfo.InvariantCulture);
                                }

                                bSizeFound = true;
                            }
                        }
                        catch (System.Exception )
                        {
                        }
                    }
                }
            }
            // Position values alone never make this true; only a parsed width or height does.
            return bSizeFound;
        }
    }
}
