/*
 * Turns a script's condition syntax into UI Automation conditions and uses them to move through
 * the automation element tree, keeping all progress in static fields that every method reads and
 * writes. Bracket, NOT, operator and value calls build a linked stack of ConditionTree nodes, each
 * a small state machine stepping through EXPECTING Left, Middle, Right and OK. DoSearchElement
 * then collapses that stack and hands the resulting Condition to SearchElement. SearchElement and
 * FindOneLevel start from currentSearch and look at children, grandchildren or all descendants,
 * depending on layDifference. Each search leaves either one element (isSingle true, currentSearch
 * moved to it) or a list in currentElementGroup with currentElement set to the first entry.
 * EnterElementSpace resets this state before a new statement, and the property, row, state-query
 * and window-closing helpers work on the elements those searches produce.
 */
namespace BizRunner
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Windows.Automation;         // UI Automation core
	using System.Windows;                    // Point
    using SysaZo;

    /// <summary>
    /// This is a lot of methods about controling parent-children elements.
    /// </summary>
    public class BizElement
    {
        #region public Fields
        /// <summary>
        /// The current element just to visit.
        /// </summary>
        static public AutomationElement  currentElementSaved;
        /// <summary>
        /// The current element just to visit.
        /// </summary>
        static public AutomationElement  currentElement;
        /// <summary>
        /// The top window for pretitty printing
        /// </summary>
        static public AutomationElement  currentTopWindow;
        /// <summary>
        /// The the base element to start looking for child.
        /// </summary>
        static public AutomationElement  currentSearch;
        /// <summary>
        /// The the tree of the filter
        /// </summary>
        static public  ConditionTree     currentConditionT = null;
        /// <summary>
        /// Anticipate the most (children) element difference between cs and current.
        /// </summary>
        static public int layDifference = 0;
        /// <summary>
        /// The elements with the same class.
        /// </summary>
        static public List<AutomationElement> currentElementGroup = new List<AutomationElement>();
        /// <summary>
        /// If we are in the group space.
        /// </summary>
        static public bool GroupFlag = false;
        /// <summary>
        /// Current element is single element.
        /// </summary>
        static public bool isSingle = true;
        #endregion

        #region private Fields
        /// <summary>
        /// The current condition to find an element
        /// </summary>
        static  Condition theCondition;
        /// <summary>
        /// This controltype condition
        /// </summary>
        static  Condition controlTypeCondition;
        /// <summary>
        /// All tree walker to get element
        /// </summary>
        static private TreeWalker   walker = TreeWalker.RawViewWalker;
        /// <summary>
        /// current Attribute for property.
        /// </summary>
        static Keyword  currentAttribute;
        /// <summary>
        /// Operators of relationship of two values in condition expression.
        /// </summary>
        public  static OPERATOR theOperator;

        #endregion

        #region Element Group, Working as a parser
        /// <summary>
        /// When 'b' found, build the not condition.
        /// </summary>
        static  public  void  PutNotCondition()
        {
            // Pushes a NOT node in the Middle state above the current node. The next condition
            // racked into it is negated, and RackCondition then pops this node and passes the
            // negation up to the parent.
            ConditionTree    nsubTree = new ConditionTree();
            nsubTree.expecting = EXPECTING.Middle;
            nsubTree.parent = currentConditionT;
            currentConditionT = nsubTree;
        }
        /// <summary>
        /// When bracket close find, simplify the condition, can go back up, too. 
        /// </summary>
        static  public  void  LeaveRoundBracket()
        {
            // Collapses the current node to one Condition according to how far it got. An empty
            // bracket (Left) becomes TrueCondition, a '!' with nothing after it (Middle) becomes
            // FalseCondition, a left operand with an operator but no right operand (Right) becomes
            // just that left operand, and a complete node (OK) gives its built condition.
            Condition  bracketCondition = null;
            if (currentConditionT.expecting == EXPECTING.Left)
            { w.W("Nothing inside bracket. ");
                bracketCondition = Condition.TrueCondition;     // good for nothing!
            }
            else if (currentConditionT.expecting == EXPECTING.Middle)
            { w.W("Vacant '!' condition.");
                bracketCondition = Condition.FalseCondition;    // nonsense.
            }
            else if (currentConditionT.expecting == EXPECTING.Right)
            {
                bracketCondition = currentConditionT.leftCondition;   // a single condition.
            }
            else if (currentConditionT.expecting == EXPECTING.OK)
            {
                bracketCondition = currentConditionT.theCondition;    // almost such condition.
            }
            // The root node keeps the collapsed result in theCondition, which is where
            // DoSearchElement reads it. A nested node is popped, and its result is racked into the
            // parent as that parent's next operand.
            if (currentConditionT.parent == null)  // paranthesis complete
            { currentConditionT.theCondition = bracketCondition;
            }
            else 
            { currentConditionT = currentConditionT.parent;
                RackCondition(bracketCondition);
            }
        }
        /// <summary>
        /// Rack the condition to the right place
        /// </summary>
        /// <param name="myCondition"></param>
        static private  void   RackCondition(Condition  myCondition)
        {
            // Places a finished condition according to the node's state. In Left it becomes the
            // left operand, and the node then waits for an operator and a right operand.
            if  (currentConditionT.expecting == EXPECTING.Left)
            {   currentConditionT.leftCondition = myCondition;
                currentConditionT.expecting = EXPECTING.Right;
            } 
            else if (currentConditionT.expecting == EXPECTING.Middle)
            {
                // In a NOT node, the condition is negated, the node is marked complete and popped,
                // and the negation is racked into the parent by recursion. A chain of '!' nodes
                // therefore unwinds one level for each call.
                currentConditionT.theCondition = new NotCondition(myCondition);
                currentConditionT.expecting = EXPECTING.OK;
                myCondition = currentConditionT.theCondition;
                currentConditionT = currentConditionT.parent;
                RackCondition(myCondition);
            }
            else if (currentConditionT.expecting == EXPECTING.Right)   // Simplifing
            {   // Generate compound condition
                // A right operand completes the node, joining it with the stored left operand
                // under the node's operator, either And or Or.
                if  (currentConditionT.theOperator ==OPERATOR.And )
                    currentConditionT.theCondition = new AndCondition(currentConditionT.leftCondition ,myCondition);
                else if  (currentConditionT.theOperator ==OPERATOR.Or )
                    currentConditionT.theCondition = new OrCondition(currentConditionT.leftCondition ,myCondition);
                // Once the node is OK, a further PutOperator moves this result into the left slot,
                // so operators group from the left. For example "a & b | c" builds Or(And(a, b),
                // c).
                currentConditionT.expecting = EXPECTING.OK;
            } else
            {   LineInterpret.ErrorLog("Error in property condition. missing conditionOperator.");
            }
        }
        /// <summary>
        /// When '(' found
        /// </summary>
        static public void EnterRoundBracket()
        {
            // The first '(' of an expression creates the root node, which has no parent. Each
            // later '(' pushes a child of the current node that starts empty in the Left state.
            ConditionTree subTree = new ConditionTree();
            if (currentConditionT == null)
            {   
                currentConditionT = subTree;
                subTree.parent = null;
                subTree.expecting = EXPECTING.Left;
            }
            else 
            { 
                subTree.parent = currentConditionT;
                // A complete condition followed directly by '(' has no operator between them; this
                // is logged, but the child node is still pushed.
                if (currentConditionT.expecting  == EXPECTING.OK)
                { LineInterpret.ErrorLog("Error in property condition. missing conditionOperator.");
                }
                currentConditionT = subTree;
                currentConditionT.expecting = EXPECTING.Left;
            }
        }
        /// <summary>
        /// When seeing an Opetator 
        /// </summary>
        /// <param name="theOperator"></param>
        static  public  void  PutOperator(OPERATOR theOperator)
        {
            // The parameter hides the static field of the same name, so the static operator that
            // BuildBaseCondition reads is not changed here. On a complete node, its condition
            // becomes the left operand before the operator is stored; otherwise only the operator
            // is recorded.
            if (currentConditionT.expecting == EXPECTING.OK)
            {
                currentConditionT.leftCondition = currentConditionT.theCondition;
                currentConditionT.theOperator = theOperator;
                currentConditionT.expecting = EXPECTING.Right;
            } else
                currentConditionT.theOperator = theOperator;
        }
        /// <summary>
        /// To build a condition node in conditional tree. It should be a right condition.
        /// </summary>
        static public void  BuildAndRack(VALUETYPE theType, Object theValue)
        {
            // Builds a leaf from the registered attribute and the given value, then racks it into
            // the current node.
            Condition myCondition = BuildBaseCondition(theType, theValue);
            RackCondition(myCondition);
        }
        /// <summary>
        /// build the base condition in a node.
        /// </summary>
        static  private  Condition  BuildBaseCondition(VALUETYPE theType, Object  theValue)
        {
            Condition  baseCondition;
            // A leaf can be built only when RegisterAttribute has stored a keyword of type
            // AttributeProperty. The keyword's Id is resolved to an AutomationProperty for the
            // PropertyCondition.
            if     (currentAttribute!= null && currentAttribute.type == KEYWORDTYPE.AttributeProperty)
            { 
                baseCondition = null;
                switch  (theType)
                {
                    // STRINGB values arrive as a StringBuilder and are turned into a string. Both
                    // string kinds match without regard to case, while bool, float and int values
                    // are compared exactly.
                    case VALUETYPE.STRINGB:
                        baseCondition = new PropertyCondition(AutomationProperty.LookupById(currentAttribute.Id), ((StringBuilder)theValue).ToString(), PropertyConditionFlags.IgnoreCase);
                        break;
                    case VALUETYPE.BOOL:
                        baseCondition = new PropertyCondition(AutomationProperty.LookupById(currentAttribute.Id), (bool)theValue);
                        break;
                    case VALUETYPE.FLOAT:
                        baseCondition = new PropertyCondition(AutomationProperty.LookupById(currentAttribute.Id), (float)theValue);
                        break;
                    case VALUETYPE.INT:
                        baseCondition = new PropertyCondition(AutomationProperty.LookupById(currentAttribute.Id), (int)theValue);
                        break;
                    case VALUETYPE.STRING:
                        baseCondition = new PropertyCondition(AutomationProperty.LookupById(currentAttribute.Id), (string)theValue, PropertyConditionFlags.IgnoreCase);
                        break;
               }
                // The static operator is reset to None by each RegisterAttribute call, so a
                // NotEqual only negates the comparison that follows its own attribute.
                if (theOperator == OPERATOR.NotEqual)
                {
                    baseCondition = new NotCondition(baseCondition);
                }
                // baseCondition is still null here only when theType is not one of the five cases
                // handled above.
                if (baseCondition == null)
                {
                   w.W("Fail to build the Condition. ");
                   LineInterpret.ErrorLog(null);
                }
                return baseCondition;
            } else
            {   LineInterpret.ErrorLog("Wrong attribute. ");
                // With no usable attribute, the leaf becomes TrueCondition, which matches every
                // element.
                return Condition.TrueCondition;
            }
        }
       /// <summary>
       /// Record the current key as the attribute.
       /// </summary>
       /// <param name="theKeyWord"></param>
       /// <returns>true if it is an attribute</returns>
        static public  bool RegisterAttribute(Keyword theKeyWord)
        {
            // Clears the operator left over from the previous comparison before the new attribute
            // is recorded. A null keyword leaves the previous attribute in place.
            theOperator = OPERATOR.None;
            if (theKeyWord != null)
            {   currentAttribute = theKeyWord;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Record the current attribute as the attribute.
        /// </summary>
        /// <param name="id"></param>
        /// <returns>true if it is an attribute</returns>
        static public bool RegisterAttribute(int id)
        {
            // Looks the attribute up by numeric id. A null result reports false and also clears
            // currentAttribute.
            currentAttribute = Keyword.SetById(id);
            if (currentAttribute == null) return false;
            return true;
        }
        #endregion

        #region condition family
        /// <summary>
        /// Enter the cs or element space
        /// </summary>
        static public void  EnterElementSpace()
        {   isSingle = true;
            // Starts a fresh statement with no condition tree, no group mode, child-level search
            // and no control-type filter. The element reached so far is kept in
            // currentElementSaved before searches change currentElement.
            currentConditionT = null;
            GroupFlag = false;
            layDifference = 0;
            controlTypeCondition = Condition.TrueCondition;
            currentElementSaved = currentElement;
            currentElementGroup.Clear();
        }
        /// <summary>
        /// Assume all types are from 1-50,000, set the condition to a control type
        /// </summary>
        /// <param name="theID"></param>
        static public void  SetControlType(int theID)
        {   
            // Lets a script give a control-type id either offset from 50000 or in full. For
            // example, 4 becomes 50004, while 50004 stays as it is.
            if (theID < 50000 ) theID = theID + 50000;
            // The filter is stored, not applied. SearchElement ANDs it into its condition, and
            // FindChildren or FindOneLevel test it, and each then resets it so it affects a single
            // lookup.
            controlTypeCondition = new PropertyCondition(AutomationElement.ControlTypeProperty,
                ControlType.LookupById(theID));
        }
        // Just for one element get from browse.
        static  public  void  GetElementByOrder(int theOrder)
        {   if (theOrder >= 1 && currentElementGroup.Count >= theOrder)
                currentElement = currentSearch = currentElementGroup[theOrder - 1];
            else
            {   currentElement = null;  // because it is from search.
                // The order counts from 1. For example, order 3 with two elements in the group
                // clears currentElement and throws the shared ElementNotFound instance.
                throw ElementNotFound.instance;
            }
        }
        /// <summary>
        /// It is used both in singal element and group element to get element by enumerated order.
        /// </summary>
        /// <param name="orderFromOne"></param>
        /// <returns></returns>
        static public string SetElementByOrder(int orderFromOne)
        {
            // In group mode the element is picked from the existing list. In single mode the
            // children of currentSearch are listed first. The order counts from 1, and the result
            // is null on success or a message when the list is too short.
            if (!isSingle)
            {
                if (currentElementGroup.Count >= orderFromOne)
                {
                    currentElement = currentSearch = currentElementGroup[orderFromOne - 1];
                    isSingle = true;
                }
                else
                    return "There are not enought elements in the list: " + orderFromOne;
            }
            else
            {
                // GetChildren throws when there are no children, and with exactly one child it
                // already moves currentSearch to it; order 1 then selects that same child again.
                GetChildren();
                if (currentElementGroup.Count >= orderFromOne)
                {
                    currentElement = currentSearch = currentElementGroup[orderFromOne - 1];
                    isSingle = true;
                }
                else
                    return "There are not enought children: " + orderFromOne;
            }
            return null;
        }
        /// <summary>
        /// Jump via focus
        /// </summary>
        static public void  GetFocus()
        {   currentElement = AutomationElement.FocusedElement;
            // The focused element and its top-level window both become current, but currentSearch
            // is not changed.
            currentTopWindow = GetTopWindow(currentElement);
        }
        /// <summary>
        /// To get the element by Poionter. Not used at present. 
        /// There is only the document can get element from point.
        /// </summary>
        static  public void  GetPoint()
        {   Point theP = new Point (System.Windows.Forms.Cursor.Position.X, 
                                    System.Windows.Forms.Cursor.Position.Y);
            // Cursor screen coordinates from Windows Forms are copied into a WPF Point because
            // AutomationElement.FromPoint takes that type.
            currentElement = AutomationElement.FromPoint(theP);
            currentTopWindow = GetTopWindow(currentElement);
        }
        /// <summary>
        /// Get the top element.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        static public AutomationElement GetTopWindow(AutomationElement e)
        {   AutomationElement parent;
            AutomationElement child = e;
            // Climbs raw-view parents until the next parent is the desktop root or null. It
            // returns the last element below the root, which is the top-level window containing e;
            // a top-level window is returned as itself.
            parent = walker.GetParent(child);
            while (parent != AutomationElement.RootElement && parent != null)
            {   child = parent;
                parent = walker.GetParent(child); 
            }
            return child;
        }
        /// <summary>
        /// Set current variable as the element.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        static public void SetElementAsVar(Object  obj)
        {
            // Dispatches on the exact runtime type. A single element becomes both the search base
            // and the current element.
            if  (obj == null)  
            {   LineInterpret.ErrorLog("The Variable is null.");
            }
            else if   (obj.GetType () == typeof (AutomationElement))
            {       currentSearch = currentElement = (AutomationElement)obj;
            } else   if   (obj.GetType () == typeof ( List<AutomationElement> ))
            { currentElementGroup.Clear();
                // A list is copied into the group and switches to group mode; currentElement and
                // currentSearch keep their previous values.
                foreach (AutomationElement theElement in (List<AutomationElement>)obj)
                    currentElementGroup.Add(theElement);
                isSingle = false;
            } else
            {
                LineInterpret.ErrorLog("The Variable is not an element.");
            }
        }
        /// <summary>
        /// Go up a position for single element.
        /// </summary>
        static  public   void  SetCEUp()
        {   // Check whether the current element is the top level
                // Moves only currentElement up one raw-view level; currentSearch is left where it
                // was. The desktop root itself cannot be climbed past.
                if  (currentElement == AutomationElement.RootElement)
                  {   LineInterpret.ErrorLog("It is already the top window.");
                  }
                else
                {
                AutomationElement up = walker.GetParent(currentElement);
                if (currentElement != AutomationElement.RootElement )
                currentElement = up;
                else w.W("It is already the top window.");
                }
        }
        /// <summary>
        /// Go up to the parent as search reference element.
        /// </summary>
        /// <returns></returns>
        static public void  SetCSParent()
        {   currentSearch = walker.GetParent(currentElement);
            // Moves the search base to the parent of currentElement. If that parent is the desktop
            // root, the search base falls back to the element itself, so later searches do not
            // start from the root by this route.
            if (currentSearch == AutomationElement.RootElement)
            { w.W("It is already the top window.");
                currentSearch = currentElement;
            }
        }
        /// <summary>
        /// First make sure the element list.
        /// </summary>
        static   public void   EnterFilter()
        {   int count = currentElementGroup.Count;
            // Checks the group before filtering. With exactly one element, that element becomes
            // current even though a message is logged.
            if (count == 0)
                LineInterpret.ErrorLog("Filter: There are no element in the group list.");
            else if (count == 1)
            { 
                LineInterpret.ErrorLog("Filter: It is single already.");
                currentElement = currentElementGroup[0];
            }
        }
        /// <summary>
        /// Since the condition is built, go ahead to search the given element. 
        /// Just solve the left bracket. The right bracket is solved at first.
        /// </summary>
        static  public void   DoSearchElement()
        {
            // With no condition built there is nothing to search, so no element state is changed.
            if (currentConditionT == null)
            {w.W ("The conditional tree is null when searchine element");
                return;
            }
            // Closes any brackets the script left open by collapsing nested nodes up to the root.
            // For "(a & (b", the inner node holds b in the Right state and collapses to b, which
            // is racked into the root as And(a, b).
            while(currentConditionT.parent != null) // Find the top tree
                LeaveRoundBracket();
            // The tree is dropped after the search, so the next condition starts with a new root.
            SearchElement(currentConditionT.theCondition);
            currentConditionT = null;
        }
        /// <summary>
        /// Check condition and search element. This method is called twice: 
        /// First functioning as simplifing the condition and  
        /// SecondaryFunction searching.
        /// </summary>
        static public void  SearchElement(Condition myCondition) 
        {   theCondition = myCondition;
            AutomationElementCollection tempCol;
            int col_count=0;
            AutomationElement  theElement;
            List<AutomationElement>  groupTemp;
            AutomationElement  tempE, tempE1, theWin;
            AutomationElementCollection tempCol1; 
            #region the base element to search is RootElement 
            // When searching from the desktop root, only top-level windows are tested, each
            // against its own properties (TreeScope.Element). The first match becomes search base,
            // current element and top window. The control-type filter and layDifference are not
            // applied in this branch.
            if (currentSearch == AutomationElement.RootElement)
            {   // Only possible from the first level child window.
                // It is quite normally in the desktop.
                // But hardly to visit the desktop level. 
                // Leave it alone.
                theWin = walker.GetFirstChild(AutomationElement.RootElement);
                while ( theWin != null)
                {
                    if (theWin.FindFirst(TreeScope.Element, theCondition) != null)
                        break;
                    theWin = walker.GetNextSibling(theWin);
                }
                if (theWin == null)
                {
                //yet never find
                throw ElementNotFound.instance;
                }
                currentSearch = theWin;
                currentTopWindow = theWin;
                currentElement = theWin;
                isSingle = true;
                
            } else
            #endregion
            {
                // It is not yet the RootElement 
                // support "controlTypeCondition" here 
                if (controlTypeCondition != Condition.TrueCondition)
                {
                    // The control-type filter is joined to the script condition once and then
                    // cleared, so it narrows only this search.
                    theCondition = new AndCondition(theCondition, controlTypeCondition);
                    controlTypeCondition = Condition.TrueCondition;

                }
                #region layDifference = 0, by single or group 
                // intelligent lay between element and window
                switch (layDifference)
                {
                    #region It is on element level
                    // Level 0 looks only at direct children of the search base, or of every group
                    // member in group mode.
                    case 0:
                        // Get the search fellows.
                        if  (isSingle)
                        {
                            // FindAll uses UI Automation's default control view. When it finds no
                            // child, MyFindChild walks the raw view instead, which can reach
                            // children that the control view leaves out.
                            tempCol = currentSearch.FindAll(TreeScope.Children, theCondition);
                            col_count = tempCol.Count;
                            // for each of the search fellows, find all the descendants of the same condition
                            if (col_count == 0)
                            {       
                                theElement = MyFindChild(currentSearch, theCondition );  
                                if (theElement == null)
                                { throw ElementNotFound.instance;
                                }
                                currentElement = currentSearch = theElement;
                                isSingle = true;

                            }
                            else if (col_count == 1)
                            {
                                currentElement = currentSearch = tempCol[0];
                                isSingle = true;
                            }
                            else
                            {
                                // Several matching children switch to group mode. currentElement
                                // shows the first one, while currentSearch stays at the parent.
                                currentElementGroup.Clear();
                                foreach (AutomationElement element in tempCol)
                                {   // find the sub
                                    currentElementGroup.Add(element);
                                }
                                isSingle = false;
                                currentElement = tempCol[0];
                            }

                        }
                        else // for clement list
                        {
                            // Matching children of every group member are gathered in group order.
                            // Members with no match add nothing.
                            List<AutomationElement> foundGroup = new List<AutomationElement>();
                            foreach (AutomationElement element in currentElementGroup)
                            {
                                tempCol = element.FindAll(TreeScope.Children, theCondition);
                                col_count = tempCol.Count;
                                if (col_count == 0)
                                {
                                    continue;
                                }
                                foreach (AutomationElement theElement1 in tempCol)   // find the sub
                                {
                                    foundGroup.Add(theElement1);
                                }
                            }

                            // The old group is emptied before the count is checked, so a failed
                            // search leaves an empty group behind the exception.
                            currentElementGroup.Clear();

                            col_count = foundGroup.Count;
                            if (col_count == 0)
                            {
                                throw ElementNotFound.instance;
                            }

                            // Get the sub-group inside the group element.

                            if (col_count == 1)
                            {
                                isSingle = true;
                                currentSearch = currentElement = foundGroup[0];
                            }
                            else
                            {
                                isSingle = false;
                                currentElement = foundGroup[0];
                                currentElementGroup = foundGroup;

                            }
                        }
                        break;
                    #endregion 
                    #region It is on window level
                    // Get all children in grand children level
                    case 1:
                        // Level 1 skips one level: every child of the search base is walked in the
                        // raw view, and each of its children that satisfies the condition is
                        // collected.
                        if (isSingle)
                        {  currentElementGroup.Clear();
                            tempE = walker.GetFirstChild(currentSearch);
                            while (tempE != null)
                            {
                                tempE1 = walker.GetFirstChild(tempE);
                                while (tempE1 != null)
                                {
                                    if (tempE1.FindFirst(TreeScope.Element, theCondition) != null)
                                        currentElementGroup.Add(tempE1);
                                    tempE1 = walker.GetNextSibling(tempE1);
                                }
                                tempE = walker.GetNextSibling(tempE);
                            }
                            col_count = currentElementGroup.Count;
                            if (col_count ==0)
                            {
                                throw ElementNotFound.instance;
                            }
                            if (col_count ==1)
                            {
                                isSingle = true;
                                currentSearch = currentElement = currentElementGroup[0];
                            } else
                            {   currentElement = currentElementGroup[0];
                                isSingle = false;
                            }
                        } else
                        {
                            groupTemp = new List<AutomationElement>();
                            foreach (AutomationElement groupElement in currentElementGroup)
                            {
                                // In group mode, each member's children are listed with
                                // TrueCondition (control view), and the matching children of those
                                // are collected.
                                tempCol = groupElement.FindAll(TreeScope.Children, Condition.TrueCondition);
                                foreach (AutomationElement element in tempCol)
                                {   tempCol1 = element.FindAll(TreeScope.Children, theCondition);   
                                    foreach  (AutomationElement theElement1 in tempCol1)   // find the sub
                                    {   groupTemp.Add(theElement1);
                                    }
                                }
                            }
                            currentElementGroup.Clear();
                            col_count = groupTemp.Count;
                            if (col_count == 0)
                            {
                                throw ElementNotFound.instance;
                            }
                            if (col_count ==1)
                            {
                                isSingle = true;
                                currentSearch = currentElement = groupTemp[0];
                            } else
                            {
                                isSingle = false;
                                currentElement = groupTemp[0];
                                currentElementGroup = groupTemp;
                            }
                        }
                        break;
                    #endregion
                    #region It is name finding
                    // Any layDifference other than 0 or 1 searches all descendants at every depth
                    // below each base.
                    default:
                        if (isSingle)
                        {    
                            tempCol = currentSearch.FindAll(TreeScope.Descendants, theCondition);
                            col_count = tempCol.Count;
                            if (col_count == 0)
                            {
                                throw ElementNotFound.instance;
                            } else if (col_count == 1)
                            {   currentElement = currentSearch =tempCol[0];
                                isSingle = true;
                            } else
                            {   currentElementGroup.Clear();
                                foreach(AutomationElement last in tempCol)
                                    currentElementGroup.Add(last); 
                                currentElement = tempCol[0]; 
                                isSingle = false;
                            }
                        }
                        else // for clement list
                        {   groupTemp = new List<AutomationElement>(); 
                            foreach  (AutomationElement aElement in currentElementGroup)
                            {
                                tempCol = aElement.FindAll(TreeScope.Descendants, theCondition);
                                foreach   (AutomationElement last in tempCol)
                                    groupTemp.Add (last);
                                    }

                            currentElementGroup.Clear();
                            // Get the sub-group inside the group element.
                            col_count = groupTemp.Count;
                            if (col_count == 0)
                            {
                                throw ElementNotFound.instance;
                            }
                            if  (col_count ==1)
                            {   isSingle = true;
                                currentSearch = currentElement = groupTemp[0];
                            }
                            else
                            {   isSingle = false;
                                currentElement = groupTemp[0];
                                currentElementGroup = groupTemp;
                            }
                        }
                        break;
                        #endregion
                }
                // Restores the default of child-level searching for the next search. The
                // desktop-root branch above returns without this reset.
                layDifference = 0;
                #endregion
            }
        }
        /// <summary>
        /// Get all children.
        /// </summary>
        static public void GetChildren()
        {
            // Replaces the group with all children of currentSearch in control view. None throws,
            // one moves the search base onto it, and several switch to group mode.
            currentElementGroup.Clear();
            AutomationElementCollection tempCol = currentSearch.FindAll(TreeScope.Children, Condition.TrueCondition);
            foreach (AutomationElement element in tempCol)
            {   // find the sub
                currentElementGroup.Add(element);
            }
            int col_count = currentElementGroup.Count;
            if (col_count == 0)
            {
                throw  ElementNotFound.instance;
            }
            if (col_count == 1)
            {
                isSingle = true;
                currentElement = currentSearch = currentElementGroup[0];
            }
            else
            {     isSingle = false;
                currentElement = currentElementGroup[0];
            }
        }
        /// <summary>
        /// Get all the last children in a group, or all the children in single.
        /// </summary>
        static public void GetAllChildren()
        {   AutomationElementCollection tempCol;
            // In single mode this lists children of currentSearch; in group mode it flattens the
            // children of every member. The old list is detached first so it can be read while the
            // new one is filled.
            if (isSingle)
            {   currentElementGroup.Clear();
                tempCol = currentSearch.FindAll(TreeScope.Children, Condition.TrueCondition);
                foreach (AutomationElement element in tempCol)
                {   // get the children
                    currentElementGroup.Add(element);
                }
            } else
            {   List<AutomationElement> groupTemp = currentElementGroup;
                currentElementGroup = new List<AutomationElement>();
                foreach  (AutomationElement groupElement in groupTemp)
                {   tempCol = groupElement.FindAll(TreeScope.Children, Condition.TrueCondition);
                    foreach (AutomationElement element in tempCol)
                    {   // find the sub
                        currentElementGroup.Add(element);
                    }
                }
            }
            // The group has already been replaced when this check runs, so an empty result leaves
            // an empty group behind the exception.
            if (currentElementGroup.Count == 0)
            {
                throw ElementNotFound.instance;
            }
            if  (currentElementGroup.Count == 1)
            {
                isSingle = true;
                currentElement = currentSearch = currentElementGroup[0];
            }
            else
            {     isSingle = false;
                currentElement = currentElementGroup[0];
            }
        }
        #endregion
        #region Attribute function family 
        #region elementGuarding
        /// <summary>
        /// Weak: Get the property by given propterty name.
        /// </summary>
        static public  Object GetProperty(AutomationElement e , string attrStr)
        {   if  (e == null)
                return null;
            // Property names are lower-cased before the keyword table lookup. An unknown name, a
            // keyword that is not a property, or any exception while reading gives null, for
            // example when the element no longer exists.
            string key = attrStr.ToLower();
            if (!LineInterpret.keywordHT.Contains(key))
            {   LineInterpret.ErrorLog("No such property name: " + attrStr);
                return null;
            }
            Keyword attribute = (Keyword) LineInterpret.keywordHT[key];
            if  (attribute.type != KEYWORDTYPE.AttributeProperty)
            {   LineInterpret.ErrorLog("It is not a  property name: " + attrStr);
                return null;
            }
            try
            {   return e.GetCurrentPropertyValue(AutomationProperty.LookupById(attribute.Id));
            } catch (Exception )
            {   return null;
            }
        }
        /// <summary>
        /// Check one element with a weak expression 
        /// </summary>
        /// <param name="e"></param>
        /// <param name="condStr"></param>
        /// <returns></returns>
        static public  bool CheckProperty(AutomationElement  e, string condStr)
        {   string[]   condPars = condStr.Split('=');
            if  (condPars.Length < 2 || condPars[condPars.Length - 1] == "")
                return false;
            string     theVal = condPars[1];
            if  (condPars.Length == 3)
                theVal = condPars[2];
            int        lent = theVal.Length;
             // A value that starts with a quote loses its first and last characters, for example
             // 'OK' becomes OK. If the last character is '\0', one more character is dropped, so
             // 'OK' followed by '\0' also becomes OK.
             if  (theVal[0] == '"' || theVal[0] == '\'')
             {   if (theVal[lent - 1] == '\0')
                     theVal = theVal.Substring(1, theVal.Length - 3);
                 else
                     theVal = theVal.Substring(1, theVal.Length - 2);
             }
            Object     theProp = GetProperty(e, condPars[0]);
            if  (theProp == null)
                return false;
             // The property is read as a string and compared without regard to case, so a null or
             // unreadable property counts as no match.
             if  (string.Compare(theVal,theProp.ToString(),true) == 0)
                 return true;
            return false;
        }
        /// <summary>
        /// Add one row.
        /// </summary>
        /// <returns>NULL if all right.</returns>
        static public  string  AddOneRow(Object  elementObj, List<Object[]> DList)
        {   if  (DList.Count == 0)
                return "No infomation in DList.";
            // DList[0] must be a string array of property names, and each later row holds one
            // element's values in that order. For example, a header of Name and ClassName adds a
            // row of two values per element.
            string[] paraNames = (string[])DList[0];
            int  amountP = paraNames.Length;
            if  (amountP == 0)
                return "No attributes in DList.";
            Object[] valueNew = new Object[amountP];
            AutomationElement element = (AutomationElement)elementObj;
           for  (int i = 0; i < paraNames.Length; i ++)
            {   Object val = GetProperty(element, paraNames[i]);
                // A single unreadable property rejects the whole element, and no partial row is
                // added.
                if (val == null)
                    return "Can not get the attribute of " + paraNames[i];
                valueNew[i] = val; 
            }
            DList.Add(valueNew);
            return null;
        }
        /// <summary>
        /// This is to record all the data in the variable according to the definition.
        /// </summary>
        /// <param name="eListObj"></param>
        /// <param name="DList"></param>
        static public string AddRows(Object eListObj, List<Object[]> DList)
        {   List<AutomationElement>   eList = (List<AutomationElement>)eListObj;
            // Stops at the first element that fails and returns its message; rows already added
            // for earlier elements stay in DList.
            foreach(AutomationElement element in eList)
            {   string res = AddOneRow (element, DList);
                if   (res != null) return res;
            }
            return null;
        }
        /// <summary>
        /// Warning in the filter process.
        /// </summary>
        /// <param name="theValue"></param>
        /// <returns></returns>
        static public void SetAfterFilter(Object theValue)
        {List<AutomationElement> group =(List<AutomationElement>) theValue;
            // Takes the first filtered element as current, or null when the filter left nothing.
            int count = group.Count;
            if  (count == 0)
            { 
                currentElement = null;
                w.W("No element after filtering");
            }
            else 
            {   currentElement = group[0];
                if  (count > 1) 
                    w.W("Warning: there are more than one when filtering the element group");
            }
        }
        #endregion
        #region UIA controlling jumps
        /// <summary>
        /// Get the top window familiy member.
        /// </summary>
        static public AutomationElement GetCETop(AutomationElement e)
        {   try
            {AutomationElement parent = walker.GetParent(e);
                // Climbs like GetTopWindow but stops only at the desktop root. There is no null
                // test, so any exception during the walk returns null instead of a window.
                while (parent != AutomationElement.RootElement)
                {   e = parent;
                parent = walker.GetParent(e);
            }
            return e;
            } catch (Exception )
            {   return null;
            }
        }

        static public bool  isEnabled (Object obj)
        {   AutomationElement  theElement =(AutomationElement) obj;
            // The cast means obj must be an AutomationElement. Current reads the live value from
            // the provider.
            return theElement.Current.IsEnabled;
        }
        static public bool  isFocused (Object  obj)
        {   AutomationElement  theElement =(AutomationElement) obj;
            return (theElement.Current.HasKeyboardFocus);
        }
        static public bool  isDisplayed(  Object obj)
        {   AutomationElement  theElement =(AutomationElement) obj;
            return (!(theElement.Current.IsOffscreen));
        }
        /// <summary>
        /// An element without SelectionItemPattern counts as not selected.
        /// </summary>
        static public bool   isSelected (Object  obj)
        {
            AutomationElement  theElement = (AutomationElement)obj;
            Object thePattern;
            return theElement.TryGetCurrentPattern(SelectionItemPattern.Pattern, out thePattern) &&
                ((SelectionItemPattern)thePattern).Current.IsSelected;
        }
        /// <summary>
        /// Returns the localized display text, which depends on the UI language, not the
        /// programmatic ControlType.
        /// </summary>
        static public string GetControlType(  Object obj)
        {   AutomationElement  theElement =(AutomationElement) obj;
            return (theElement.Current.LocalizedControlType);
        }
        static public string GetName(  Object obj)
        {   AutomationElement  theElement =(AutomationElement) obj;
            return (theElement.Current.Name);
        }

        /// <summary>
        /// def holds four optional filters in order: control type text (compared with
        /// ControlType.ToString()), Name, AutomationId and ClassName. A null entry matches
        /// anything, and text is compared ordinally without case. Matching raw-view children are
        /// appended to group in sibling order.
        /// </summary>
        static public void  FindChildren(List<AutomationElement>  group,AutomationElement  search,string[] def )
        {   AutomationElement   tempE = walker.GetFirstChild(search);
            while (tempE != null)
            {   if  (def[0] == null || def[0].Equals (tempE.Current.ControlType.ToString(),StringComparison.OrdinalIgnoreCase))
                if  (def[1] == null || def[1].Equals (tempE.Current.Name,StringComparison.OrdinalIgnoreCase))
                if  (def[2] == null || def[2].Equals (tempE.Current.AutomationId,StringComparison.OrdinalIgnoreCase))
                if  (def[3] == null || def[3].Equals (tempE.Current.ClassName,StringComparison.OrdinalIgnoreCase) )
                    {   if  (controlTypeCondition != Condition.TrueCondition)
                        {   if  (tempE.FindFirst (TreeScope.Element,controlTypeCondition ) != null)
                               group.Add(tempE);
                        } else group.Add(tempE);
                    }
                tempE = walker.GetNextSibling(tempE);
            }
        }

        /// <summary>
        /// Does the same job as SearchElement, but each element is matched by the four def fields
        /// instead of a built condition tree. Failures throw ElementNotFound, and every path shown
        /// returns null.
        /// </summary>
        static public  string FindOneLevel(string[] def)
        {
            AutomationElement   tempE;
            AutomationElementCollection   tempCol;
            string errLine = null;
            int col_count;
            List<AutomationElement>  foundGroup;
            // From the desktop root, the first top-level window matching all four fields becomes
            // search base, current element and top window. This path returns before the
            // layDifference and filter reset at the end.
            if  (currentSearch == AutomationElement.RootElement)
            {   // Only possible from the first level child window.
                tempE = walker.GetFirstChild(currentSearch);
                while (tempE != null)
                {
                    if  ((def[0] == null || def[0].Equals (tempE.Current.ControlType.ToString(),StringComparison.OrdinalIgnoreCase)) &&
                        (def[1] == null || def[1].Equals (tempE.Current.Name,StringComparison.OrdinalIgnoreCase)) &&
                       (def[2] == null || def[2].Equals (tempE.Current.AutomationId,StringComparison.OrdinalIgnoreCase)) &&
                        (def[3] == null || def[3].Equals (tempE.Current.ClassName,StringComparison.OrdinalIgnoreCase)))
                            break;
                        tempE = walker.GetNextSibling(tempE);
                }
                if (tempE == null)
                    throw ElementNotFound.instance; 
                currentTopWindow = tempE;
                currentSearch = tempE;
                currentElement = tempE;
                isSingle = true; 
                return errLine;
            } 
            #region layDifference = 0, by single or group 
            // intelligent lay between element and window
            switch (layDifference)
            {
                #region It is on element level
                case 0:
                    // Get the search fellows.
                    if  (isSingle)
                    {   currentElementGroup.Clear();
                        // Level 0 matches direct children of the search base. isSingle is already
                        // true here, so only the group case needs to change it.
                        FindChildren(currentElementGroup,currentSearch,def);
                        if  (currentElementGroup.Count  == 0)
                            throw ElementNotFound.instance;
                        if  (currentElementGroup.Count == 1)
                        {
                            currentElement = currentSearch = currentElementGroup[0];
                        }
                        else
                        {   currentElement = currentElementGroup[0];
                            isSingle = false;
                        }

                    }
                    else // for clement list
                    {  foundGroup = new List<AutomationElement> ();
                        foreach (AutomationElement element in currentElementGroup)
                        {   FindChildren (foundGroup,element,def);
                        }
                        currentElementGroup.Clear();
                        col_count = foundGroup.Count;
                        if  (col_count == 0)
                        {   
                            throw ElementNotFound.instance;
                        }
                        // Get the sub-group inside the group element.

                        if (col_count == 1)
                        {  isSingle = true;
                            currentSearch = currentElement = foundGroup[0];
                        }
                        else
                        {   isSingle = false;
                            currentElement = foundGroup[0];
                            currentElementGroup = foundGroup;                               
                        }
                    } 
                    break;
                    #endregion  
                #region It is on window level
                    // Get all children in grand children level
                case 1:
                    // Level 1 matches the grandchildren of the search base: FindChildren is
                    // applied to each raw-view child in turn.
                    if (isSingle)
                    {  currentElementGroup.Clear();
                        tempE = walker.GetFirstChild(currentSearch);
                        while (tempE != null)
                        {   FindChildren(currentElementGroup,tempE,def);
                            tempE = walker.GetNextSibling(tempE);
                        }
                        col_count = currentElementGroup.Count;
                        if    (col_count ==0)
                        { 
                            throw ElementNotFound.instance;
                        }
                        if  (col_count ==1)
                        {  isSingle = true;
                            currentSearch = currentElement = currentElementGroup[0];
                        } else
                        {   currentElement = currentElementGroup[0];
                            isSingle = false;
                        }
                    } else
                    {  foundGroup = new List<AutomationElement> ();
                        foreach (AutomationElement element in currentElementGroup)
                        {
                            // In group mode, each member's children come from FindAll in control
                            // view, and FindChildren then walks their children in raw view.
                            tempCol = element.FindAll(TreeScope.Children, Condition.TrueCondition);
                            foreach (AutomationElement element1 in tempCol)
                            {   FindChildren (foundGroup,element1,def);
                            }
                        }
                        currentElementGroup.Clear();
                        col_count = foundGroup.Count;
                        if  (col_count == 0)
                        {        throw ElementNotFound.instance;
                        }
                        if  (col_count ==1)
                        {  isSingle = true;
                            currentSearch = currentElement = foundGroup[0];
                        } else
                        {   isSingle = false;
                            currentElement = foundGroup[0];
                            currentElementGroup = foundGroup;
                        }
                    }
                    break;
                    #endregion
                #region It is name finding
                default:
                    // Descendant search needs a real UI Automation condition, so it is built from
                    // def[1] to def[3] on top of the control-type filter, and the def[0] text is
                    // not used. For example, Name "OK" and ClassName "Button" give And(And(filter,
                    // Name), ClassName).
                    theCondition = controlTypeCondition;   // default is true here.
                    if (def[1] != null)  
                    {   theCondition = new AndCondition (theCondition,new PropertyCondition (AutomationElement.NameProperty,def[1],PropertyConditionFlags.IgnoreCase ));
                    }
                    if (def[2] != null)
                    {   theCondition = new AndCondition (theCondition,new PropertyCondition (AutomationElement.AutomationIdProperty,def[2],PropertyConditionFlags.IgnoreCase ));
                    }
                    if (def[3] != null)
                    {   theCondition = new AndCondition (theCondition,new PropertyCondition (AutomationElement.ClassNameProperty,def[3],PropertyConditionFlags.IgnoreCase ));

                    }
                    if  (isSingle)
                    {   tempCol = currentSearch.FindAll(TreeScope.Descendants, theCondition);
                        col_count = tempCol.Count;
                        if  (col_count == 0)
                        {
                            throw ElementNotFound.instance;
                        } else if  (col_count ==1)
                        {   currentElement = currentSearch = tempCol[0] ;
                            isSingle = true;
                        } else
                        {   currentElementGroup.Clear();
                            foreach (AutomationElement element in tempCol)
                            {   currentElementGroup.Add(element);
                            }
                            currentElement = tempCol[0];
                            isSingle = false;
                        }
                    } 
                    else 
                    {   foundGroup = new List<AutomationElement>();
                        foreach(AutomationElement element in currentElementGroup)
                        {    tempCol = element.FindAll(TreeScope.Descendants, theCondition);
                            foreach (AutomationElement element1 in tempCol)
                            {   foundGroup.Add(element1);
                        }
                        }
                        currentElementGroup.Clear();
                        col_count = foundGroup.Count;
                        if  (col_count == 0)
                        {  throw ElementNotFound.instance;
                        }
                        if (col_count == 1)
                        {   isSingle = true;
                            currentSearch =  currentElement = foundGroup[0];
                        } else
                        {   isSingle = false;
                            currentElementGroup = foundGroup;
                            currentElement = currentElementGroup[0];
                        }
                    }
                    break;
                    #endregion

            }
            // Both settings are restored to their defaults so they apply to one lookup only.
            layDifference = 0;
            controlTypeCondition = Condition.TrueCondition;
            return errLine;
            #endregion
        }
        #endregion elementGuarding
        #endregion
        #region  interactive function
        /// <summary>
        /// Close all this application windows which may be all main windows of this application.
        /// </summary>
        /// <param name="theLine"></param>
        /// <param name="cursor"></param>
        /// <param name="theLength"></param>
        /// <returns></returns>
        static public  string IfExistClose(string theLine, int cursor, int theLength)
        {   //  semantic is two value
            // The text after cursor is either ".Class,Name", ".Class" or "Name", and the last
            // character before theLength is left out. For ".Cls,Title)" with cursor 0 and
            // theLength 11, secondValue is "Cls" and firstValue is "Title".
            string firstValue =null;   // name 
            string secondValue = null;   //    class
            int theComma;
            if  (theLine[cursor] =='.')
            {   cursor = cursor + 1;
                theComma = theLine.IndexOf(',' , cursor);
                if  (theComma != -1)
                {   secondValue = theLine.Substring(cursor, theComma - cursor);
                    firstValue = theLine.Substring(theComma + 1, theLength - theComma - 2);
                }else
                    secondValue = theLine.Substring(cursor, theLength - cursor - 1);
            } else
                firstValue = theLine.Substring(cursor , theLength - cursor - 1);
            // Top-level windows whose name and class match are collected first (a null value
            // matches any). Each one that supports WindowPattern is then asked to close; the
            // others are skipped without a message.
            AutomationElement element = walker.GetFirstChild(AutomationElement.RootElement);
            List < AutomationElement>maybeGroup = new  List<AutomationElement>();
            while ( element != null)
            {   if  ((firstValue == null || firstValue.Equals (element.Current.Name, StringComparison.OrdinalIgnoreCase)) &&
                        (secondValue == null || secondValue.Equals (element.Current.ClassName, StringComparison.OrdinalIgnoreCase)))
                {     maybeGroup.Add(element);
                }
                element = walker.GetNextSibling(element);
            }
            foreach  (AutomationElement theW in maybeGroup)
            {   Object  theWPat;
                if  (theW.TryGetCurrentPattern(WindowPattern.Pattern, out theWPat))
                    ((WindowPattern)theWPat).Close();
            }
            return null;

        }
        #endregion
        #region helper function 
        /// <summary>
        /// This is a help function to find the first child in a 3 levels down container.
        /// </summary>

        /// <param name="parent"></param>
        /// <returns></returns>
        static public  AutomationElement  MyFindChild ( AutomationElement  parent,  Condition theCondition)
        {   AutomationElement  tempE = walker.GetFirstChild(parent);
            while  (tempE != null)
            {   w.W ("one child: " + tempE.Current.Name +  tempE.Current.AutomationId  + tempE.Current.ClassName);
                if  (tempE.FindFirst (TreeScope.Element,theCondition ) != null)
                    return tempE;
                tempE = walker.GetNextSibling(tempE);
            }
            return null;
        }
        #endregion
        #region report function
        /// <summary>
        /// Reading Current on an element whose UI is gone throws, so that case is reported as text
        /// instead of passing the exception on.
        /// </summary>
        static public string ShowSearchElement()
        {   try
            {if (BizElement.currentSearch == null)
                return "No Search Element";
            return "Search element: " + BizElement.currentSearch.Current.Name + ":" +
                        BizElement.currentSearch.Current.AutomationId + ":" + BizElement.currentSearch.Current.ClassName;
            } catch (Exception)
            {   return "The search element disappear.";
            }
        }
        #endregion
    } 
}
