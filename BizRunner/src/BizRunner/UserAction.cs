using SysaZo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Text;
using System.Windows.Media;
using System.Windows.Forms;

namespace BizRunner
{
    public class UserAction
    {
        public static bool TakeUserActionW(USERACTION theAction)
        {
            var currElement = BizElement.currentElement;
            if (currElement == null) return false;

            var patterns = currElement.GetSupportedPatterns();

            try
            {
                switch (theAction)
                {
                    case USERACTION.Invoke:
                        var invkPattern = currElement.GetCurrentPattern(InvokePattern.Pattern) as InvokePattern;
                        invkPattern.Invoke(); break;
                    //Click the currElement
                    case USERACTION.Click:
                        Rect rect1 = currElement.Current.BoundingRectangle;
                        System.Windows.Point pt = new System.Windows.Point(rect1.X + rect1.Width / 2.0, rect1.Y + rect1.Height / 2.0);
                        WinInput.MouseClick(pt.X, pt.Y); break;

                    //Select the currElement
                    case USERACTION.Select:
                        var selePattern = currElement.GetCurrentPattern(SelectionItemPattern.Pattern) as SelectionItemPattern;
                        selePattern.Select(); break;

                    //Expand the currElement
                    case USERACTION.Expand:
                        var expdPattern = currElement.GetCurrentPattern(ExpandCollapsePattern.Pattern) as ExpandCollapsePattern;
                        expdPattern.Expand(); break;

                    //Collapse the currElement
                    case USERACTION.Collapse:
                        var clpsPattern = currElement.GetCurrentPattern(ExpandCollapsePattern.Pattern) as ExpandCollapsePattern;
                        clpsPattern.Collapse(); break;

                    //GetItem the currElement
                    case USERACTION.GetItem:
                        if (patterns.Contains(GridPattern.Pattern))
                        {

                            var getIPattern = currElement.GetCurrentPattern(GridPattern.Pattern) as GridPattern;
                            BizVar.SS.value = getIPattern.GetItem((int)BizVar.dVars[1].value, (int)BizVar.dVars[2].value);

                            BizVar.SS.type = VARTYPE.Element;
                        }
                        else
                        {
                            var getIPattern = currElement.GetCurrentPattern(TablePattern.Pattern) as TablePattern;
                            BizVar.SS.value = getIPattern.GetItem((int)BizVar.dVars[1].value, (int)BizVar.dVars[2].value);

                            BizVar.SS.type = VARTYPE.Element;
                        }
                        break;

                    //GetSelection the currElement
                    case USERACTION.GetSelection:
                        var textPattern = currElement.GetCurrentPattern(TextPattern.Pattern) as TextPattern;
                        TextPatternRange[] results = textPattern.GetSelection();
                        BuildSS(results);
                        break;

                    //GetVisibleRanges
                    case USERACTION.GetVisibleRanges:
                        var textPattern1 = currElement.GetCurrentPattern(TextPattern.Pattern) as TextPattern;
                        TextPatternRange[] results1 = textPattern1.GetVisibleRanges();
                        BuildSS(results1);

                        break;

                    //Toggle the currElement
                    case USERACTION.Toggle:
                        var togglePattern = currElement.GetCurrentPattern(TogglePattern.Pattern) as TogglePattern;
                        togglePattern.Toggle();
                        break;

                    //FetchData the currElement
                    case USERACTION.FetchData:
                        FetchData(BizElement.currentElement);
                        break;

                    //SetValue the currElement
                    case USERACTION.SetValueRange:
                        var rangePattern = currElement.GetCurrentPattern(RangeValuePattern.Pattern) as RangeValuePattern;
                        if (!rangePattern.Current.IsReadOnly)
                        {
                            if (theValue == null) theValue = BizVar.dVars[1].value;
                            float val = Convert.ToSingle(theValue);
                            w.W("Set the value: " + val + "  the current: " + rangePattern.Current.Value);

                            rangePattern.SetValue(val);
                        }
                        break;

                    case USERACTION.SetValue:
                        var valuePattern = currElement.GetCurrentPattern(ValuePattern.Pattern) as ValuePattern;
                        if (!valuePattern.Current.IsReadOnly)
                        {
                            if (theValue == null) theValue = BizVar.dVars[1].value;
                            valuePattern.SetValue((string)theValue);
                        }
                        break;

                    case USERACTION.SetDock:
                        var dockPattern = currElement.GetCurrentPattern(DockPattern.Pattern) as DockPattern;
                        if (theValue == null) theValue = BizVar.dVars[1].value;
                        dockPattern.SetDockPosition((DockPosition)theValue);
                        break;

                    case USERACTION.GetViewName:
                        var viewPattern = currElement.GetCurrentPattern(MultipleViewPattern.Pattern) as MultipleViewPattern;
                        if (theValue == null) theValue = BizVar.dVars[1].value;
                        BizVar.SS.value = viewPattern.GetViewName((int)theValue);
                        BizVar.SS.type = VARTYPE.Str;
                        break;

                    case USERACTION.SetCurrentView:
                        var viewPattern1 = currElement.GetCurrentPattern(MultipleViewPattern.Pattern) as MultipleViewPattern;
                        if (theValue == null) theValue = BizVar.dVars[1].value;
                        viewPattern1.SetCurrentView((int)theValue);
                        break;

                    case USERACTION.SetScrollPercent:
                        var scrollPattern = currElement.GetCurrentPattern(ScrollPattern.Pattern) as ScrollPattern;
                        scrollPattern.SetScrollPercent((double)BizVar.dVars[1].value, (double)BizVar.dVars[2].value);
                        break;

                    case USERACTION.ScrollIntoView:
                        var siPattern = currElement.GetCurrentPattern(ScrollItemPattern.Pattern) as ScrollItemPattern;
                        siPattern.ScrollIntoView();
                        break;

                    case USERACTION.Close:
                        var closePattern = BizElement.currentTopWindow.GetCurrentPattern(WindowPattern.Pattern) as WindowPattern;
                        closePattern.Close();
                        break;

                    case USERACTION.Maximum:
                        var mxPattern = BizElement.currentElement.GetCurrentPattern(WindowPattern.Pattern) as WindowPattern;
                        PostMessage((IntPtr)currElement.Current.NativeWindowHandle, 274, 0xf030, 0);
                        break;

                    case USERACTION.Minimum:
                        var mnPattern = currElement.GetCurrentPattern(WindowPattern.Pattern) as WindowPattern;
                        PostMessage((IntPtr)currElement.Current.NativeWindowHandle, 274, 0xf020, 0);
                        break;

                    case USERACTION.WaitForInputIdle:
                        var widlePattern = currElement.GetCurrentPattern(WindowPattern.Pattern) as WindowPattern;
                        if (theValue == null) theValue = BizVar.dVars[1].value;
                        widlePattern.WaitForInputIdle((int)theValue);
                        break;

                    case USERACTION.SetState:
                        var stPattern = currElement.GetCurrentPattern(WindowPattern.Pattern) as WindowPattern;
                        if (theValue == null) theValue = BizVar.dVars[1].value;
                        stPattern.SetWindowVisualState((WindowVisualState)theValue);
                        break;

                    case USERACTION.Move:
                        var movePattern = currElement.GetCurrentPattern(TransformPattern.Pattern) as TransformPattern;
                        if (theValue == null)
                            movePattern.Move((double)BizVar.dVars[1].value, (double)BizVar.dVars[2].value);
                        else
                        {
                            var pts = BizLib.ParserInts((string)theValue); movePattern.Move(pts[0], pts[1]);
                        }
                        break;

                    case USERACTION.Resize:
                        var sizePattern = currElement.GetCurrentPattern(TransformPattern.Pattern) as TransformPattern;

                        if (theValue == null)
                            sizePattern.Resize((double)BizVar.dVars[1].value, (double)BizVar.dVars[2].value);
                        else
                        {
                            var pts = BizLib.ParserInts((string)theValue); sizePattern.Resize(pts[0], pts[1]);
                        }
                        break;

                    case USERACTION.Rotate:
                        var rotPattern = currElement.GetCurrentPattern(TransformPattern.Pattern) as TransformPattern;
                        if (theValue == null) theValue = BizVar.dVars[1].value;
                        rotPattern.Rotate((double)theValue);
                        break;

                    case USERACTION.AddToSelection:
                        var addSPattern = currElement.GetCurrentPattern(SelectionItemPattern.Pattern) as SelectionItemPattern;
                        addSPattern.AddToSelection();
                        break;

                    case USERACTION.RemoveFromSelection:
                        var rmPattern = currElement.GetCurrentPattern(SelectionItemPattern.Pattern) as SelectionItemPattern;
                        rmPattern.RemoveFromSelection();
                        break;

                    case USERACTION.DoubleClick:
                        Rect rect2 = currElement.Current.BoundingRectangle;
                        System.Windows.Point pt2 = new System.Windows.Point(rect2.X + rect2.Width / 2.0, rect2.Y + rect2.Height / 2.0);
                        WinInput.MouseDClick(pt2.X, pt2.Y);
                        break;
                    case USERACTION.RightClick:
                        Rect rect3 = currElement.Current.BoundingRectangle;
                        System.Windows.Point pt3 = new System.Windows.Point(rect3.X + rect3.Width / 2.0, rect3.Y + rect3.Height / 2.0);
                        WinInput.MouseRightClick(pt3.X, pt3.Y);
                        break;
                    case USERACTION.SetFocus:
                        if (currElement.Current.IsKeyboardFocusable)
                            currElement.SetFocus();
                        else w.W("The element could not be focused.");
                        break;
                    case USERACTION.TopMost:
                        SetWindowPos((IntPtr)currElement.Current.NativeWindowHandle, HWND_TOPMOST, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE);
                        break;

                    case USERACTION.CutElement:

                        Rect rect4 = currElement.Current.BoundingRectangle;
                        ScreenCut.CutRect((string)theValue, rect4.X, rect4.Y, rect4.Width, rect4.Height);

                        break;

                    case USERACTION.CutWindow:

                        Rect rect5 = BizElement.currentTopWindow.Current.BoundingRectangle;
                        ScreenCut.CutRect((string)theValue, rect5.X, rect5.Y, rect5.Width, rect5.Height);

                        break;

                    case USERACTION.CutScreen:

                        Rect rect6 = currElement.Current.BoundingRectangle;
                        Screen theScreen = Screen.FromPoint(new System.Drawing.Point((int)rect6.X, (int)rect6.Y));
                        ScreenCut.CutScreen((string)theValue, theScreen);

                        break;

                    case USERACTION.RunIt:
                        if (patterns.Contains(SelectionItemPattern.Pattern))
                        {
                            var selectPattern = currElement.GetCurrentPattern(SelectionItemPattern.Pattern) as SelectionItemPattern;
                            selectPattern.Select();
                            SendKeys.SendWait("~");
                        }
                        break;
                }
            }
            catch (Exception exp)
            {
                w.W("Error in user action :" + theAction.ToString() + "\n\r Detail:" + exp);
                return false;
            }
            return true;
        }

        private static void BuildSS(TextPatternRange[] results)
        {
            List<AutomationElement> theList = new List<AutomationElement>();
            foreach (TextPatternRange theP in results)
            {
                theList.Add(theP.GetEnclosingElement());
            }
            BizVar.SS.value = theList;
            BizVar.SS.type = VARTYPE.EList;
        }

        public static void FetchData(AutomationElement myElement)
        {
            //固定写法，遍历元素
            TreeWalker TW = TreeWalker.RawViewWalker;
            StringBuilder sb = new StringBuilder();
            List<object[]> tbList = new List<object[]>();

            tbList.Add(new object[] { "name" });
            try
            {
                AutomationElement element = TW.GetFirstChild(myElement);

                while (element != null)
                {
                    sb.Append(element.Current.Name + "\n");
                    tbList.Add(new object[] { element.Current.Name });
                    element = TW.GetNextSibling(element);
                }

                w.W(sb.ToString());
                BizVar.SS.value = tbList;
                BizVar.SS.type = VARTYPE.DList;
            }
            catch (Exception eg) { w.W("Error in fetching the data. " + eg); BizVar.SetSS(false); }
        }

        #region The Windows APIs
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        private static extern int PostMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        //User32.dll
        [DllImport("user32.dll")]
        public static extern IntPtr SetWindowPos(IntPtr hWnd, int hwndPostion, int x, int y, int cx, int cy, uint wFlags);
        private const int HWND_TOP = 0;
        private const int HWND_BOTTOM = 1;
        private const int HWND_TOPMOST = -1;
        private const int HWND_NOTOPMOST = -2;
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;

        //SHow only the opening windows and all the children of the desktop
        public static void ListAllWindows()
        {
            TreeWalker TW = TreeWalker.RawViewWalker;
            AutomationElement element = TW.GetFirstChild(AutomationElement.RootElement);

            int Count = 0;
            AutomationPattern[] patterns = element.GetSupportedPatterns();
            int ProPattern;
            if (patterns.Length > 0)
            {
                ProPattern = patterns[0].Id;
            };

            while (element != null)
            {

                Count++;
                if (element.Current.ClassName == "Progman") ListAllChild(element);
                w.W("111111" + Count + ": " + element.Current.Name + ":" + element.Current.ClassName + ":" + element.Current.AutomationId);
                element = TW.GetNextSibling(element);

            }

        }

        //Show all children in the higherarchie
        public static void ListAllChild(AutomationElement theParent)
        {
            TreeWalker TW = TreeWalker.RawViewWalker;
            AutomationElement elementParent = TW.GetFirstChild(theParent);

            int Count = 0;
            while (elementParent != null)
            {
                Count++;
                ListAllChild(elementParent);
                w.W("222222" + Count + ": " + elementParent.Current.Name + ":" + elementParent.Current.ClassName + ":" + elementParent.Current.AutomationId);
                elementParent = TW.GetNextSibling(elementParent);

            }
        }
        #endregion
        public static object theValue = null;
        public static int theActionTodo = 0;
    }
    public class ConditionTree
    {
        public ConditionTree parent = null;
        public EXPECTING expecting;
        public OPERATOR theOperator;
        public Condition theCondition;
        public Condition leftCondition;
    }
}
