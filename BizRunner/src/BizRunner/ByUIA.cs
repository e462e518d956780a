using System;
using System.Windows.Automation;

namespace BizRunner
{
    /// <summary>
    /// The UI Automation start of the runner.
    /// </summary>
    public class ByUIA
    {
        /// <summary>
        /// The raw-view walker the element analysis walks with.
        /// </summary>
        public static TreeWalker walker = TreeWalker.RawViewWalker;

        /// <summary>
        /// Sets the search state going: the current element and the search base are the desktop.
        /// </summary>
        public static void Startup()
        {
            // The desktop root is both the current element and the search base, so a first BizPath
            // level searches from the top.
            BizElement.currentElement = BizElement.currentSearch = AutomationElement.RootElement;
        }
    }

    /// <summary>
    /// Thrown when a BizPath level finds no element.
    /// </summary>
    public class ElementNotFound : Exception
    {
        /// <summary>
        /// Every failure throws this one shared object.
        /// </summary>
        public static readonly ElementNotFound instance = new ElementNotFound();

        private ElementNotFound() : base("Element not found.")
        {
        }
    }
}
