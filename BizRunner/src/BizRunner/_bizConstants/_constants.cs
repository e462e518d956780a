/*
 * Shared enums, a delegate and interop structures used across the runner: script keyword,
 * variable, value and operator kinds, the user and mouse actions it can perform, custom window
 * message numbers, MSAA state flags, and Win32-style input records. The input records nest as
 * INPUT, which holds a type code and an overlapping union, so a caller sets an InputType value in
 * Type and fills only the matching union member. Most enums take implicit sequential values, so
 * adding or reordering members shifts the number of every member after them.
 */
using System;
using System.Windows.Forms;
using System.Windows.Automation;
using System.Runtime.InteropServices;

namespace BizRunner
{

    [Serializable]
    public enum KEYWORDTYPE
    {
        /// <summary>
        /// Numbering starts at 1, so ControlType is 1, AttributeProperty is 2 and Operator is 3,
        /// and the default value 0 matches no member.
        /// </summary>
        ControlType = 1,
        AttributeProperty,
        Operator,
    }

    /// <summary>
    /// None is 0, so an unset VARTYPE field reads as None.
    /// </summary>
    public enum VARTYPE 
    {
        None,
        Int,
        Float,
        Bool,
        Str,
        Element,
        EList,
        Obj,
        DList,
        Null,
        Web,
        WebList
    }

    public enum VALUETYPE
    {
        // 0 for none
        INT = 1,
        FLOAT,
        STRINGB,
        STRING,
        BOOL,
    }



    public delegate void BizEventHandler(AutomationElement element);
    public enum EXPECTING
    {
        None,
        Left,
        Right,
        Middle,
        OK
    }
    /// <summary>
    /// None is 0, so an unset OPERATOR field reads as None.
    /// </summary>
    public enum OPERATOR
    {
        None,
        Equal,
        NotEqual,
        Like,
        NotLike,
        Not,
        And,
        Or,
    }

    /// <summary>
    /// Values run straight through the pattern comments, which only group names: RunIt is 0, Close
    /// is 18, AddToSelection is 26 and CutScreen is 34.
    /// </summary>
    public enum USERACTION
    {
        RunIt,
        Invoke,
        Click,
        Select,
        Expand,
        Collapse,
        GetItem,
        GetSelection,
        GetVisibleRanges,
        Toggle,
        FetchData,
        SetValueRange,
        SetValue,
        SetDock,
        GetViewName,
        SetCurrentView,
        SetScrollPercent, 
        ScrollIntoView,
        // Window Pattern
        Close,
        Maximum,
        Minimum,
        WaitForInputIdle,
        SetState, // WindowState
        Move,
        Resize,
        Rotate,
        // SelectionItem Pattern
        AddToSelection,
        RemoveFromSelection,
        DoubleClick,
        RightClick,
        SetFocus,
        TopMost,
        CutElement,
        CutWindow,
        CutScreen,
    }

    /// <summary>
    /// A char literal converts to its character code, so WinR holds 82.
    /// </summary>
    internal enum WINPLUS
    {
        // Key + Key
        WinR = 'R',
    }

    internal enum BIZWINMSG
    {
        /// <summary>
        /// Later members count on from the explicit values: False is 1026 and Update is 1027, and
        /// after Show=1040 comes Hide at 1041.
        /// </summary>
        True = 1025,
        False,
        Update,
        Show = 1040,
        Hide,
    }

    internal enum IDTYPE
    {
        Number,
        Word,
        Float,
    }


    internal enum InputType : uint
    {
        Mouse = 0,
        Keyboard = 1,
        Hardware = 2
    }

    /// <summary>
    /// Members combine bitwise; for example, KeyUp | Unicode gives 0x0006.
    /// </summary>
    [Flags]
    internal enum KeyboardFlag : uint
    {
        ExtendedKey = 0x0001,
        KeyUp = 0x0002,
        Unicode = 0x0004,
        ScanCode = 0x0008
    }
    /// <summary>
    /// MSAA.cs
    /// http://www.microsoft.com/msdownload/platformsdk/sdkupdate/
    /// 
    /// </summary>
    [Flags]
    internal enum MSAAStateConstants : int
    {
        STATE_SYSTEM_NORMAL = 0,
        STATE_SYSTEM_UNAVAILABLE = 0x00000001,    // Disabled
        STATE_SYSTEM_SELECTED = 0x00000002,
        STATE_SYSTEM_FOCUSED = 0x00000004,
        STATE_SYSTEM_PRESSED = 0x00000008,
        STATE_SYSTEM_CHECKED = 0x00000010,
        STATE_SYSTEM_MIXED = 0x00000020,    // 3-state checkbox or toolbar button
        STATE_SYSTEM_READONLY = 0x00000040,
        STATE_SYSTEM_HOTTRACKED = 0x00000080,
        STATE_SYSTEM_DEFAULT = 0x00000100,
        STATE_SYSTEM_EXPANDED = 0x00000200,
        STATE_SYSTEM_COLLAPSED = 0x00000400,
        STATE_SYSTEM_BUSY = 0x00000800,
        STATE_SYSTEM_FLOATING = 0x00001000,    // Children "owned" not "contained" by parent
        STATE_SYSTEM_MARQUEED = 0x00002000,
        STATE_SYSTEM_ANIMATED = 0x00004000,
        STATE_SYSTEM_INVISIBLE = 0x00008000,
        STATE_SYSTEM_OFFSCREEN = 0x00010000,
        STATE_SYSTEM_SIZEABLE = 0x00020000,
        STATE_SYSTEM_MOVEABLE = 0x00040000,
        STATE_SYSTEM_SELFVOICING = 0x00080000,
        STATE_SYSTEM_FOCUSABLE = 0x00100000,
        STATE_SYSTEM_SELECTABLE = 0x00200000,
        STATE_SYSTEM_LINKED = 0x00400000,
        STATE_SYSTEM_TRAVERSED = 0x00800000,
        STATE_SYSTEM_MULTISELECTABLE = 0x01000000,    // Supports multiple selection
        STATE_SYSTEM_EXTSELECTABLE = 0x02000000,    // Supports extended selection
        STATE_SYSTEM_ALERT_LOW = 0x04000000,    // This information is of low importance
        STATE_SYSTEM_ALERT_MEDIUM = 0x08000000,    // This information is of medium importance
        STATE_SYSTEM_ALERT_HIGH = 0x10000000,    // This information is of high importance
        STATE_SYSTEM_HASPOPUP = 0x40000000,
        /// <summary>
        /// VALID sets the low 29 bits, covering every single-bit state from UNAVAILABLE through
        /// ALERT_HIGH.
        /// </summary>
        STATE_SYSTEM_VALID = 0x1fffffff
    }

    internal struct MOUSEINPUT
    {
        public int X;
        public int Y;
        public uint MouseData;
        public uint Flags;
        public uint Time;
        public IntPtr ExtraInfo;
    }

    internal struct KEYBDINPUT
    {
        public ushort Key16;
        public ushort Scan;
        public uint Flags;
        public uint Time;
        public IntPtr ExtraInfo;
    }

    internal struct HARDWAREINPUT
    {
        public uint Msg;
        public ushort ParamL;
        public ushort ParamH;
    }
    /// <summary>
    /// Sequential layout keeps Type before Data, in the field order of the Win32 INPUT record.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct INPUT
    {
        public uint Type;
        public MOUSEKEYBDHARDWAREINPUT Data;
    }
    /// <summary>
    /// The input of one INPUT: a mouse, keyboard or hardware input at the same place.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    internal struct MOUSEKEYBDHARDWAREINPUT
    {
        /// <summary>
        /// All three members start at offset 0, so the union is as large as its largest member and
        /// writing one overwrites the others; only the member named by INPUT.Type holds meaningful
        /// data.
        /// </summary>
        [FieldOffset(0)]
        public MOUSEINPUT Mouse;
        [FieldOffset(0)]
        public KEYBDINPUT Keyboard;
        [FieldOffset(0)]
        public HARDWAREINPUT Hardware;
    }
    public enum MOUSEACTION
    {
        /// <summary>
        /// MScrollUp is pinned to 0, so the last member, MScrollDown, is 9.
        /// </summary>
        MScrollUp = 0,
        MClick,
        MDoubleClick,
        MDown,
        MUp,
        MMove,
        MRight,
        MRightDown,
        MRightUp,
        MScrollDown
    }

}
