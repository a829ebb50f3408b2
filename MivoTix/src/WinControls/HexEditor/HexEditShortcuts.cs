/*
 * Flag set of keyboard shortcuts in which each member is a distinct power of two, so several
 * combine with bitwise OR and can be tested one at a time.
 */
using System;


namespace MivoTix.WinControls.HexEditor
{
    [FlagsAttribute]
    public enum HexEditShortcuts
    {
        CtrlB       = 1,
        CtrlC       = 16,
        CtrlH       = 8,
        CtrlN       = 2,
        CtrlP       = 4,
        CtrlShiftC  = 32,
        CtrlV       = 64,
        /// <summary>
        /// CtrlY and CtrlZ use bits 20 and 21, well above the rest, which end at bit 11.
        /// </summary>
        CtrlY       = 1048576,
        CtrlZ       = 2097152,
        End         = 512,
        Home        = 256,
        PageDown    = 2048,
        PageUp      = 1024
    }
}
