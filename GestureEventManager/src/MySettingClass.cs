/*
 * Holds a flat set of numeric layout settings for a WPF interface: six font sizes, twenty numbered
 * values, twenty-three numbered margins, thirteen named layout numbers and one more margin. Every
 * double starts at 1.0 and every Thickness starts at 1.0 on all four sides, so a reader that uses
 * a property before anything is assigned gets those defaults rather than zero. Each public
 * property reads its own private field, and its setter stores the incoming value only when it
 * compares unequal to the stored one. No member reads or writes another member's field, so the
 * settings can be assigned in any order and none depends on another.
 */
using System.Windows;

namespace GestureEventManager
{
    /// <summary>
    /// The class declares no base type or interface and raises no event when a setter stores a
    /// value, so code holding these numbers sees a change only when it reads the property again.
    /// </summary>
    public class MySettingClass
    {
        /// <summary>
        /// Six independent font sizes, declared together in one statement. No setter checks the
        /// range, so zero, negative or infinite sizes are stored as given.
        /// </summary>
        private double fontsize1 = 1.0, fontsize2 = 1.0, fontsize3 = 1.0, fontsize4 = 1.0, fontsize5 = 1.0, fontsize6 = 1.0;
        /// <summary>
        /// Each FontSize property pairs with the field of the same number. Renaming or adding one
        /// means editing both the field list above and the property body, because nothing else
        /// connects them.
        /// </summary>
        public double FontSize1
        {
            get { return fontsize1; }
            set
            {
                // The test uses plain double comparison, which treats -0.0 and 0.0 as equal. If
                // the field holds 0.0 and -0.0 is assigned, the test is false and the field keeps
                // +0.0, so the sign of a zero is not stored.
                if (value != fontsize1)
                {
                    // This assignment is the only write to the field. After construction, the
                    // setter is the only way to change the value.
                    fontsize1 = value;
                }
            }
        }
        /// <summary>
        /// Works like FontSize1, but on its own field, so changing FontSize1 leaves this value at
        /// whatever it held.
        /// </summary>
        public double FontSize2
        {
            get { return fontsize2; }
            set
            {
                if (value != fontsize2)
                {
                    fontsize2 = value;
                }
            }
        }
        public double FontSize3
        {
            get { return fontsize3; }
            set
            {
                if (value != fontsize3)
                {
                    fontsize3 = value;
                }
            }
        }
        public double FontSize4
        {
            get { return fontsize4; }
            set
            {
                if (value != fontsize4)
                {
                    fontsize4 = value;
                }
            }
        }
        public double FontSize5
        {
            get { return fontsize5; }
            set
            {
                if (value != fontsize5)
                {
                    fontsize5 = value;
                }
            }
        }
        /// <summary>
        /// The last of the font sizes. Text_FontSize and the other text sizes further down are
        /// separate fields and do not follow these values.
        /// </summary>
        public double FontSize6
        {
            get { return fontsize6; }
            set
            {
                if (value != fontsize6)
                {
                    fontsize6 = value;
                }
            }
        }

        /// <summary>
        /// Twenty numbered values, Value1 through Value20, with no gaps in the numbering. All of
        /// them are declared in the one statement that spans these three lines.
        /// </summary>
        private double value1 = 1.0, value2 = 1.0, value3 = 1.0, value4 = 1.0, value5 = 1.0, value6 = 1.0, value7 = 1.0
            , value8 = 1.0, value9 = 1.0, value10 = 1.0, value11 = 1.0, value12 = 1.0, value13 = 1.0, value14 = 1.0
            , value15 = 1.0, value16 = 1.0, value17 = 1.0, value18 = 1.0, value19 = 1.0, value20 = 1.0;
        /// <summary>
        /// Returns the stored value, or 1.0 before the first assignment.
        /// </summary>
        public double Value1
        {
            get { return value1; }
            set
            {
                // NaN compares unequal to everything, itself included, so assigning NaN always
                // passes this test and is stored. Once the field holds NaN, every later assignment
                // passes the test as well, including another NaN.
                if (value != value1)
                {
                    value1 = value;
                }
            }
        }
        public double Value2
        {
            get { return value2; }
            set
            {
                if (value != value2)
                {
                    value2 = value;
                }
            }
        }
        public double Value3
        {
            get { return value3; }
            set
            {
                if (value != value3)
                {
                    value3 = value;
                }
            }
        }
        public double Value4
        {
            get { return value4; }
            set
            {
                if (value != value4)
                {
                    value4 = value;
                }
            }
        }
        public double Value5
        {
            get { return value5; }
            set
            {
                if (value != value5)
                {
                    value5 = value;
                }
            }
        }
        public double Value6
        {
            get { return value6; }
            set
            {
                if (value != value6)
                {
                    value6 = value;
                }
            }
        }
        /// <summary>
        /// Same compare-then-store pattern as Value1. The numbering of the property, the field and
        /// the field's position in the declaration all line up.
        /// </summary>
        public double Value7
        {
            get { return value7; }
            set
            {
                if (value != value7)
                {
                    value7 = value;
                }
            }
        }
        public double Value8
        {
            get { return value8; }
            set
            {
                if (value != value8)
                {
                    value8 = value;
                }
            }
        }
        public double Value9
        {
            get { return value9; }
            set
            {
                if (value != value9)
                {
                    value9 = value;
                }
            }
        }
        public double Value10
        {
            get { return value10; }
            set
            {
                if (value != value10)
                {
                    value10 = value;
                }
            }
        }
        public double Value11
        {
            get { return value11; }
            set
            {
                if (value != value11)
                {
                    value11 = value;
                }
            }
        }
        /// <summary>
        /// Values are kept exactly as assigned. No rounding, clamping or scaling happens here, so
        /// any adjustment must be done by the caller before assigning.
        /// </summary>
        public double Value12
        {
            get { return value12; }
            set
            {
                if (value != value12)
                {
                    value12 = value;
                }
            }
        }
        public double Value13
        {
            get { return value13; }
            set
            {
                if (value != value13)
                {
                    value13 = value;
                }
            }
        }
        public double Value14
        {
            get { return value14; }
            set
            {
                if (value != value14)
                {
                    value14 = value;
                }
            }
        }
        public double Value15
        {
            get { return value15; }
            set
            {
                if (value != value15)
                {
                    value15 = value;
                }
            }
        }
        public double Value16
        {
            get { return value16; }
            set
            {
                if (value != value16)
                {
                    value16 = value;
                }
            }
        }
        public double Value17
        {
            get { return value17; }
            set
            {
                if (value != value17)
                {
                    value17 = value;
                }
            }
        }
        public double Value18
        {
            get { return value18; }
            set
            {
                if (value != value18)
                {
                    value18 = value;
                }
            }
        }
        public double Value19
        {
            get { return value19; }
            set
            {
                if (value != value19)
                {
                    value19 = value;
                }
            }
        }
        /// <summary>
        /// Highest numbered value. A twenty-first value needs a new field in the declaration above
        /// and a new property shaped like this one.
        /// </summary>
        public double Value20
        {
            get { return value20; }
            set
            {
                if (value != value20)
                {
                    value20 = value;
                }
            }
        }

        /// <summary>
        /// Twenty-three margins. new Thickness(1.0) sets Left, Top, Right and Bottom each to 1.0.
        /// The numbering runs 1 to 6 and then jumps to 11 through 27, so no Margin7 to Margin10
        /// members exist, and code that names them will not compile.
        /// </summary>
        private Thickness margin1 = new Thickness(1.0),
            margin2 = new Thickness(1.0),
            margin3 = new Thickness(1.0),
            margin4 = new Thickness(1.0),
            margin5 = new Thickness(1.0),
            margin6 = new Thickness(1.0),
            margin11 = new Thickness(1.0),
            margin12 = new Thickness(1.0),
            margin13 = new Thickness(1.0),
            margin14 = new Thickness(1.0),
            margin15 = new Thickness(1.0),
            margin16 = new Thickness(1.0),
            margin17 = new Thickness(1.0),
            margin18 = new Thickness(1.0),
            margin19 = new Thickness(1.0),
            margin20 = new Thickness(1.0),
            margin21 = new Thickness(1.0),
            margin22 = new Thickness(1.0),
            margin23 = new Thickness(1.0),
            margin24 = new Thickness(1.0),
            margin25 = new Thickness(1.0),
            margin26 = new Thickness(1.0),
            margin27 = new Thickness(1.0);

        /// <summary>
        /// Thickness is a value type, so the getter hands out a copy. An expression such as
        /// settings.Margin1.Left = 2 does not compile, so to change one side, build a new Thickness
        /// and assign the whole property.
        /// </summary>
        public Thickness Margin1
        {
            get { return margin1; }
            set
            {
                // The inequality compares all four sides. With (1,1,1,1) stored, assigning new
                // Thickness(1,1,1,2) differs in Bottom and is stored, while assigning new
                // Thickness(1.0) again leaves the field as it is.
                if (value != margin1)
                {
                    // The whole Thickness is replaced at once, so a reader never sees some sides
                    // from the old value and others from the new one through this setter.
                    margin1 = value;
                }
            }
        }
        public Thickness Margin2
        {
            get { return margin2; }
            set
            {
                if (value != margin2)
                {
                    margin2 = value;
                }
            }
        }
        public Thickness Margin3
        {
            get { return margin3; }
            set
            {
                if (value != margin3)
                {
                    margin3 = value;
                }
            }
        }
        public Thickness Margin4
        {
            get { return margin4; }
            set
            {
                if (value != margin4)
                {
                    margin4 = value;
                }
            }
        }
        public Thickness Margin5
        {
            get { return margin5; }
            set
            {
                if (value != margin5)
                {
                    margin5 = value;
                }
            }
        }
        /// <summary>
        /// Margin6 is the last margin before the numbering gap; the next property declared is
        /// Margin11.
        /// </summary>
        public Thickness Margin6
        {
            get { return margin6; }
            set
            {
                if (value != margin6)
                {
                    margin6 = value;
                }
            }
        }
        /// <summary>
        /// Comes directly after Margin6 in both the field list and the property list, although the
        /// numbers suggest four members in between.
        /// </summary>
        public Thickness Margin11
        {
            get { return margin11; }
            set
            {
                // Same four-side comparison as Margin1. No side is checked for negative or NaN
                // values before the value is stored.
                if (value != margin11)
                {
                    margin11 = value;
                }
            }
        }
        public Thickness Margin12
        {
            get { return margin12; }
            set
            {
                if (value != margin12)
                {
                    margin12 = value;
                }
            }
        }
        public Thickness Margin13
        {
            get { return margin13; }
            set
            {
                if (value != margin13)
                {
                    margin13 = value;
                }
            }
        }
        public Thickness Margin14
        {
            get { return margin14; }
            set
            {
                if (value != margin14)
                {
                    margin14 = value;
                }
            }
        }
        public Thickness Margin15
        {
            get { return margin15; }
            set
            {
                if (value != margin15)
                {
                    margin15 = value;
                }
            }
        }
        public Thickness Margin16
        {
            get { return margin16; }
            set
            {
                if (value != margin16)
                {
                    margin16 = value;
                }
            }
        }
        public Thickness Margin17
        {
            get { return margin17; }
            set
            {
                if (value != margin17)
                {
                    margin17 = value;
                }
            }
        }
        public Thickness Margin18
        {
            get { return margin18; }
            set
            {
                if (value != margin18)
                {
                    margin18 = value;
                }
            }
        }
        public Thickness Margin19
        {
            get { return margin19; }
            set
            {
                if (value != margin19)
                {
                    margin19 = value;
                }
            }
        }
        public Thickness Margin20
        {
            get { return margin20; }
            set
            {
                if (value != margin20)
                {
                    margin20 = value;
                }
            }
        }
        public Thickness Margin21
        {
            get { return margin21; }
            set
            {
                if (value != margin21)
                {
                    margin21 = value;
                }
            }
        }
        public Thickness Margin22
        {
            get { return margin22; }
            set
            {
                if (value != margin22)
                {
                    margin22 = value;
                }
            }
        }
        public Thickness Margin23
        {
            get { return margin23; }
            set
            {
                if (value != margin23)
                {
                    margin23 = value;
                }
            }
        }
        public Thickness Margin24
        {
            get { return margin24; }
            set
            {
                if (value != margin24)
                {
                    margin24 = value;
                }
            }
        }
        public Thickness Margin25
        {
            get { return margin25; }
            set
            {
                if (value != margin25)
                {
                    margin25 = value;
                }
            }
        }
        public Thickness Margin26
        {
            get { return margin26; }
            set
            {
                if (value != margin26)
                {
                    margin26 = value;
                }
            }
        }
        /// <summary>
        /// Highest numbered margin. Margin_SlideCanvas, at the end of the class, is declared
        /// separately and is not part of this numbered series.
        /// </summary>
        public Thickness Margin27
        {
            get { return margin27; }
            set
            {
                if (value != margin27)
                {
                    margin27 = value;
                }
            }
        }

        /// <summary>
        /// Layout numbers the gesture ring scales by the DPI ratio; they start at 1.0 like the values
        /// above.
        /// </summary>
        private double strokethickness = 1.0, buttonminwidth = 1.0, gestureringrotatetransformcenterxy = 1.0, gestureringellipseheightwidth = 1.0, gestureringheightwidth = 1.0
            , gestureringexpandscaletransformcenterxy = 1.0, gestureringexpandgridheightwidth = 1.0, wholewidth = 1.0, wholeheight = 1.0, textfontsizegesturefeedback = 1.0
            , textfontsize = 1.0, textfontsizesubtitle = 1.0, textfontsizetitle = 1.0;
        /// <summary>
        /// Each of the thirteen named layout numbers follows the same compare-then-store setter as
        /// the numbered values, and each keeps its own field.
        /// </summary>
        public double StrokeThickness
        {
            get { return strokethickness; }
            set
            {
                if (value != strokethickness)
                {
                    strokethickness = value;
                }
            }
        }
        /// <summary>
        /// Stored like the other doubles, with no comparison against any actual width, so values
        /// below zero are kept as given.
        /// </summary>
        public double Button_MinWidth
        {
            get { return buttonminwidth; }
            set
            {
                if (value != buttonminwidth)
                {
                    buttonminwidth = value;
                }
            }
        }
        public double GestureRingRotateTransformCenterXY
        {
            get { return gestureringrotatetransformcenterxy; }
            set
            {
                if (value != gestureringrotatetransformcenterxy)
                {
                    gestureringrotatetransformcenterxy = value;
                }
            }
        }
        /// <summary>
        /// Independent of GestureRingHeightWidth. Setting one leaves the other at its own value,
        /// and no ratio between them is enforced.
        /// </summary>
        public double GestureRingEllipseHeightWidth
        {
            get { return gestureringellipseheightwidth; }
            set
            {
                if (value != gestureringellipseheightwidth)
                {
                    gestureringellipseheightwidth = value;
                }
            }
        }
        public double GestureRingHeightWidth
        {
            get { return gestureringheightwidth; }
            set
            {
                if (value != gestureringheightwidth)
                {
                    gestureringheightwidth = value;
                }
            }
        }
        /// <summary>
        /// Stored as a single double; the class keeps no separate X and Y values for this setting.
        /// </summary>
        public double GestureRingExpandScaleTransformCenterXY
        {
            get { return gestureringexpandscaletransformcenterxy; }
            set
            {
                if (value != gestureringexpandscaletransformcenterxy)
                {
                    gestureringexpandscaletransformcenterxy = value;
                }
            }
        }
        public double GestureRingExpandGridHeightWidth
        {
            get { return gestureringexpandgridheightwidth; }
            set
            {
                if (value != gestureringexpandgridheightwidth)
                {
                    gestureringexpandgridheightwidth = value;
                }
            }
        }
        /// <summary>
        /// WholeWidth and WholeHeight are stored independently, so setting one leaves the other
        /// unchanged and no aspect ratio is kept between them.
        /// </summary>
        public double WholeWidth
        {
            get { return wholewidth; }
            set
            {
                if (value != wholewidth)
                {
                    wholewidth = value;
                }
            }
        }
        public double WholeHeight
        {
            get { return wholeheight; }
            set
            {
                if (value != wholeheight)
                {
                    wholeheight = value;
                }
            }
        }
        /// <summary>
        /// The four Text_FontSize properties start at 1.0 like the rest and share no field with
        /// FontSize1 through FontSize6. Assigning one set does not update the other.
        /// </summary>
        public double Text_FontSize_GestureFeedback
        {
            get { return textfontsizegesturefeedback; }
            set
            {
                if (value != textfontsizegesturefeedback)
                {
                    textfontsizegesturefeedback = value;
                }
            }
        }
        public double Text_FontSize
        {
            get { return textfontsize; }
            set
            {
                if (value != textfontsize)
                {
                    textfontsize = value;
                }
            }
        }
        public double Text_FontSize_SubTitle
        {
            get { return textfontsizesubtitle; }
            set
            {
                if (value != textfontsizesubtitle)
                {
                    textfontsizesubtitle = value;
                }
            }
        }
        /// <summary>
        /// Last of the named doubles. Its setter behaves like the rest, including the NaN and
        /// signed-zero cases of the double comparison.
        /// </summary>
        public double Text_FontSize_Title
        {
            get { return textfontsizetitle; }
            set
            {
                if (value != textfontsizetitle)
                {
                    textfontsizetitle = value;
                }
            }
        }

        /// <summary>
        /// A single margin outside the numbered series, declared on its own but given the same
        /// 1.0-on-every-side default.
        /// </summary>
        private Thickness marginslidecanvas = new Thickness(1.0);
        /// <summary>
        /// Reading gives a copy of the stored Thickness. Callers assign a complete new Thickness to
        /// change it, as with the numbered margins.
        /// </summary>
        public Thickness Margin_SlideCanvas
        {
            get { return marginslidecanvas; }
            set
            {
                // Compares all four sides as the numbered margins do. An unchanged value leaves
                // the field untouched.
                if (value != marginslidecanvas)
                {
                    marginslidecanvas = value;
                }
            }
        }
    }
}
