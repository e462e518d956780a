/*
 * Holds the analysis of one UI Automation element shown as a node in a tree view, and turns the
 * element's cached properties into path text. FirstAnalyze scores which identifying properties are
 * present and colours the node. GetXPath then uses that score and isNameToChange to choose the
 * predicates of a path segment. DeepAnalyze reads live properties and counts siblings that share
 * the element's control type, class name or name, and returns a readable report. GetSimplePath
 * writes a compact marker form of the same properties; chainElement must be set before any of
 * these are called.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Automation;
using System.Windows.Forms;
using System.Drawing;
namespace BizRunner
{
    class MyElementInfo
    {
        public int indexInParent = 0;
        public TreeNode theTreeNode = null;//only used in UIElement window;

        public ChainElement chainElement = null;

        /// <summary>
        /// Range is 0 to 4 and it indexes colorArray. For example, a name plus a class name with no
        /// automation id gives 2 + 1 = 3. Any automation id overwrites the sum with 4.
        /// </summary>
        public int confirm = 0; //2 name, 1 classname, 4 automationid Those is getted directly from "cached" property. Not UIA serch.
        public bool isUniqueInSibling = false; // get from the algorithm
        public bool isUniqueInDescendant = false; // get from the algorithm
        /// <summary>
        /// In GetXPath, null lets the name act as a predicate only when there is no automation id.
        /// False adds the name even next to an automation id. True leaves the name out.
        /// </summary>
        public bool? isNameToChange = null; // You can change it, only when the name is not able to use to confirm.
        /// <summary>
        /// Set to true by FirstAnalyze when an automation id exists; nothing in this class sets it
        /// otherwise.
        /// </summary>
        public bool? usingThisLayer = null;
        public String searchStr = null;
        public bool isMiddleLayer = false;
        /// <summary>
        ///used in UIA.locate method
        /// </summary>
        public static int total = 0; // assign from the Ui automation / findall

        /// <summary>
        /// Indexed by confirm, so the five entries cover scores 0 to 4; for example, confirm 3
        /// paints the node Violet.
        /// </summary>
        public static Color[] colorArray = { Color.White, Color.NavajoWhite, Color.Pink, Color.Violet, Color.Gold };

        public static AutomationElementCollection topWindows = null;

        /// <summary>
        /// The array reference is taken once, when the class is first initialized, and both path
        /// builders index it by TypeId - 50000.
        /// </summary>
        private static String[] controlTypeStr = LineInterpret.stateTable.controlTypeStr;

        /// <summary>
        /// Returns "null" when no chain element is attached, and "Nothing" if reading the cached
        /// properties throws.
        /// </summary>
        public override string ToString()
        {
            if (chainElement == null)
                return "null";
            try
            {
                return chainElement.cached.TypeName + ":" + chainElement.cached.AutomationId + " :" + chainElement.cached.Name + " :" + chainElement.cached.ClassName ;
            }
            catch (System.Exception)
            {
                return "Nothing";
            }
        }

        /// <summary>
        /// Only compares with the empty string, then colours theTreeNode, so theTreeNode must be
        /// non-null when this is called.
        /// </summary>
        public void FirstAnalyze()
        {
            confirm = 0;
            if (chainElement.cached.Name != "")                confirm += 2;
            if (chainElement.cached.ClassName != "")           confirm += 1;
            // Assignment rather than addition: an automation id alone decides the score, whatever
            // name or class is present.
            if (chainElement.cached.AutomationId != "")        confirm = 4;
            if (confirm == 4) usingThisLayer = true;
            theTreeNode.BackColor = colorArray[confirm];
        }
        /// <summary>
        /// Works on the element's Current (live) properties, not the cached ones used elsewhere.
        /// Each property that is missing is reported and then left out of the sibling comparison.
        /// </summary>
        public string DeepAnalyze()
        {
            StringBuilder textBoxContent = new StringBuilder();
            textBoxContent.Append("The detail information about this element: \n");
            ChainElement ele = chainElement;
            // Starts at 1 so the reported total counts the element itself along with its siblings.
            int totalCount = 1;
            bool isTypeConfirm;
            int typeConfirm = 0;

            int id = 0;
            if (ele.theElement.Current.ControlType == null)
            {
                textBoxContent.Append("\nNo control type for this element");
                isTypeConfirm = false;
            }
            else
            {
                isTypeConfirm = true;
                id = ele.theElement.Current.ControlType.Id;
            }

            bool isClassNameConfirm;
            int classNameConfirm = 0;
            string className = null;
            if (ele.theElement.Current.ClassName != null && ele.theElement.Current.ClassName != "")
            {
                isClassNameConfirm = true;
                className = ele.theElement.Current.ClassName;
            }
            else
            {
                textBoxContent.Append("\nNo class name for this element");
                isClassNameConfirm = false;
            }

            bool isNameConfirm;
            int nameConfirm = 0;
            string name = null;
            if (ele.theElement.Current.Name != null && ele.theElement.Current.Name != "")
            {
                isNameConfirm = true;
                name = ele.theElement.Current.Name;
            }
            else
            {
                textBoxContent.Append("\nNo name for this element");
                isNameConfirm = false;
            }

            // When the current top window has a built chain, siblings come from the chain's
            // previous/next links. Otherwise they come from the UIA tree walker.
            if (ChainElement.currentTopWindow.firstChild != null)
            {
                for (ChainElement bro = ele.previous; bro != null; bro = bro.previous)
                {
                    totalCount++;
                    if (isTypeConfirm)
                    {
                        if (bro.theElement.Current.ControlType != null && bro.theElement.Current.ControlType.Id == id)
                            typeConfirm++;
                    }
                    if (isClassNameConfirm)
                    {
                        // Comparison ignores case; a sibling whose class name is null never
                        // matches.
                        if (className.Equals(bro.theElement.Current.ClassName, StringComparison.OrdinalIgnoreCase))
                            classNameConfirm++;
                    }
                    if (isNameConfirm)
                    {
                        if (name.Equals(bro.theElement.Current.Name, StringComparison.OrdinalIgnoreCase))
                            nameConfirm++;
                    }
                }
                for (ChainElement bro = ele.next; bro != null; bro = bro.next)
                {
                    totalCount++;
                    if (isTypeConfirm)
                    {
                        if (bro.theElement.Current.ControlType != null && bro.theElement.Current.ControlType.Id == id)
                            typeConfirm++;
                    }
                    if (isClassNameConfirm)
                    {
                        if (className.Equals(bro.theElement.Current.ClassName, StringComparison.OrdinalIgnoreCase))
                            classNameConfirm++;
                    }
                    if (isNameConfirm)
                    {
                        if (name.Equals(bro.theElement.Current.Name, StringComparison.OrdinalIgnoreCase))
                            nameConfirm++;
                    }
                }

            }
            else
            {
                // This branch queries the live automation tree on every step, once for each
                // sibling property read.
                TreeWalker walker = ByUIA.walker;
                for (AutomationElement ae = walker.GetPreviousSibling(ele.theElement); ae != null; ae = walker.GetPreviousSibling(ae))
                {
                    totalCount++;
                    if (isTypeConfirm)
                    {
                        if (ae.Current.ControlType != null && ae.Current.ControlType.Id == id)
                            typeConfirm++;
                    }
                    if (isClassNameConfirm)
                    {
                        if (className.Equals(ae.Current.ClassName, StringComparison.OrdinalIgnoreCase))
                            classNameConfirm++;
                    }
                    if (isNameConfirm)
                    {
                        if (name.Equals(ae.Current.Name, StringComparison.OrdinalIgnoreCase))
                            nameConfirm++;
                    }
                }
                for (AutomationElement ae = walker.GetNextSibling(ele.theElement); ae != null; ae = walker.GetNextSibling(ae))
                {
                    totalCount++;
                    if (isTypeConfirm)
                    {
                        if (ae.Current.ControlType != null && ae.Current.ControlType.Id == id)
                            typeConfirm++;
                    }
                    if (isClassNameConfirm)
                    {
                        if (className.Equals(ae.Current.ClassName, StringComparison.OrdinalIgnoreCase))
                            classNameConfirm++;
                    }
                    if (isNameConfirm)
                    {
                        if (name.Equals(ae.Current.Name, StringComparison.OrdinalIgnoreCase))
                            nameConfirm++;
                    }
                }
            }


            // A count of 0 means no other sibling shares the value, so the value is reported as
            // unique.
            if (isTypeConfirm)
            {
                if (typeConfirm == 0)
                    textBoxContent.Append("\nThe control type is unique. ");
                else
                    textBoxContent.Append("\nThe amount of the brothers with same control type is " + typeConfirm);
            }
            if (isClassNameConfirm)
            {
                if (classNameConfirm == 0)
                    textBoxContent.Append("\nThe class is unique. ");
                else
                    textBoxContent.Append("\nThe amount of the brothers with same class is " + classNameConfirm);
            }
            if (isNameConfirm)
            {
                if (nameConfirm == 0)
                    textBoxContent.Append("\nThe name is unique. ");
                else
                    textBoxContent.Append("\nThe amount of the brothers with same name is " + nameConfirm);
            }
            // For example, two previous siblings and one next sibling give 1 + 2 + 1 = 4.
            textBoxContent.Append("\n\nTotal brothers: " + (totalCount));
            return textBoxContent.ToString();
        }

        /// <summary>
        /// Builds one path segment of the form /type[predicates]. With confirm 0 there is nothing
        /// to match on, so only "/" is returned.
        /// </summary>
        public StringBuilder GetXPath()
        {
            StringBuilder str = new StringBuilder();
            if (confirm == 0)
            {
                str.Append("/");
                return str;
            }
            
            List<string> usefulList = new List<string>();
            // An automation id takes priority. The name is used in its place only when
            // isNameToChange is still null.
            if (chainElement.cached.AutomationId != "")
                usefulList.Add("@automationid = '" + chainElement.cached.AutomationId + "' ");
            else if (chainElement.cached.Name != "" && isNameToChange == null)
                usefulList.Add("@name = '" + chainElement.cached.Name + "' ");
            // Runs independently of the branch above, so when isNameToChange is false the name
            // predicate joins the automation id.
            if (chainElement.cached.Name != "" && (isNameToChange != null && isNameToChange == false))
                usefulList.Add("@name = '" + chainElement.cached.Name + "' ");
            if (chainElement.cached.ClassName != "")
                usefulList.Add("@classname = '" + chainElement.cached.ClassName + "' ");
            
            str.Append("/");
            // UIA control type ids start at 50000, so subtracting it gives the table index.
            str.Append(controlTypeStr[chainElement.cached.TypeId - 50000]);
            // This can happen even with a nonzero confirm: a name-only element (confirm 2) with
            // isNameToChange true gets no predicates.
            if (usefulList.Count == 0)
                return str;
            // Predicates are joined with "and", and each keeps its trailing space. For example, id
            // ok and class Btn produce "[@automationid = 'ok'  and @classname = 'Btn' ]".
            str.Append("[");
            str.Append(usefulList[0]);
            for (int i = 1; i < usefulList.Count; i++)
            {
                str.Append(" and " + usefulList[i]);
            }
            str.Append("]");

            return str;
        }

        /// <summary>
        /// for bizHook extension
        /// </summary>
        public StringBuilder GetSimplePath(bool isTop)
        {
            // Markers are appended in a fixed order, each only when its property is non-empty:
            // ^'name', then .classname, then &automationid. A top element skips the type name. For
            // example, name Save and class Btn give "/^'Save'.Btn" when isTop is true.
            StringBuilder str = new StringBuilder();
            str.Append("/");
            if (!isTop)
            {
                str.Append(controlTypeStr[chainElement.cached.TypeId - 50000]);

            }

            if (chainElement.cached.Name != "")
            {
                str.Append("^'");
                str.Append(chainElement.cached.Name);
                str.Append("'");
            }
            if (chainElement.cached.ClassName != "")
            {
                str.Append('.');
                str.Append(chainElement.cached.ClassName);
            }
            if (chainElement.cached.AutomationId != "")
            {
                str.Append('&');
                str.Append(chainElement.cached.AutomationId);
            }
            return str;
        }
    }
}
