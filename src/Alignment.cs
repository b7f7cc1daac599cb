/*
 * Flag values for horizontal and vertical placement, kept in separate bits so any pair can be
 * added.
 */
using System;

namespace ObsaRa
{
    [Flags]
    public enum Alignment
    {
        Left = 0x000,
        Right = 0x001,
        HorizontalCenter = 0x002,

        /// <summary>
        /// Top and Left are both zero, so TopLeft is 0 and neither can be found by testing a bit.
        /// </summary>
        Top = 0x0000,
        Bottom = 0x0004,
        VerticalCenter = 0x0008,

        //Combonations
        TopLeft = Top + Left,
        TopRight = Top + Right,
        TopCenter = Top + HorizontalCenter,

        BottomLeft = Bottom + Left,
        BottomRight = Bottom + Right,
        BottomCenter = Bottom + HorizontalCenter,

        CenterLeft = VerticalCenter + Left,
        CenterRight = VerticalCenter + Right,
        Center = VerticalCenter + HorizontalCenter
    }
}
