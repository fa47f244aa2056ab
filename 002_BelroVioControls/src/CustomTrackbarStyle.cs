/*
 * Names sixteen trackbar styles with explicit integer values from zero through fifteen, keeping
 * each numeric mapping fixed.
 */
namespace BelroVio.Controls
{
    public enum CustomTrackbarStyle
    {
        /// <summary>
        /// Zero makes None the default of any unset field of this type.
        /// </summary>
        None = 0,
        Dashed = 1,
        Dotted = 2,
        Inset = 3,
        Outset = 4,
        Solid = 5,
        Adjust = 6,
        Bump = 7,
        Etched = 8,
        Flat = 9,
        Raised = 10,
        RaisedInner = 11,
        RaisedOuter = 12,
        Sunken = 13,
        SunkenInner = 14,
        SunkenOuter = 15,
    }
}
