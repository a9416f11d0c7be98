/*
 * Bit flags for view features; each member has its own bit, so members can be combined and tested
 * independently.
 */
using System;

namespace SELVEVIK.Controls.UserControls
{
    [Flags]
    public enum ViewFunctionality
    {
        None = 0b00000000,
        AddPanel = 0b00000001,
        DeletePanel = 0b00000010,
        SizePanel = 0b00000100,
        Network = 0b00001000,
        Preview = 0b00010000,
        Render = 0b00100000,
        Upload = 0b01000000
    }
}
