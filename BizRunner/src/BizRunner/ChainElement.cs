using System.Windows.Automation;

namespace BizRunner
{
    /// <summary>
    /// The cached tree of a top window's elements: each element with its first child and its brothers.
    /// </summary>
    public class ChainElement
    {
        /// <summary>
        /// The top window shown in the element tree.
        /// </summary>
        public static ChainElement currentTopWindow = null;

        public AutomationElement theElement;
        public CachedInfo cached;
        public ChainElement firstChild = null;
        public ChainElement previous = null;
        public ChainElement next = null;

        /// <summary>
        /// Caches the element and, walking with ByUIA.walker, all the elements below it.
        /// </summary>
        public ChainElement(AutomationElement element)
        {
            theElement = element;
            cached = new CachedInfo(element);
            ChainElement last = null;
            // Each child caches its whole subtree before the next sibling is read, so construction
            // walks everything below the element; recursion depth equals tree depth.
            for (AutomationElement child = ByUIA.walker.GetFirstChild(element); child != null; child = ByUIA.walker.GetNextSibling(child))
            {
                ChainElement chained = new ChainElement(child);
                // Siblings keep walker order: the first has no previous, the last no next.
                chained.previous = last;
                // Only the first child is held here; the rest are reached through next.
                if (last == null) firstChild = chained;
                else last.next = chained;
                last = chained;
            }
        }

        /// <summary>
        /// What the element was when it was cached.
        /// </summary>
        public class CachedInfo
        {
            public string Name;
            public string ClassName;
            public string AutomationId;
            public int TypeId;
            public string TypeName;

            public CachedInfo(AutomationElement element)
            {
                AutomationElement.AutomationElementInformation current = element.Current;
                Name = current.Name;
                ClassName = current.ClassName;
                AutomationId = current.AutomationId;
                TypeId = current.ControlType.Id;
                // Keeps only the short name, e.g. "ControlType.Button" becomes "Button".
                TypeName = current.ControlType.ProgrammaticName.Replace("ControlType.", "");
            }
        }
    }
}
