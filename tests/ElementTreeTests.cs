using System.Drawing;
using System.Linq;
using System.Windows.Automation;
using System.Windows.Forms;
using BizRunner;
using Xunit;

namespace Tests
{
  public class ElementTreeTests : Runner
  {
    readonly Panel panel;
    readonly Button first, second;

    public ElementTreeTests()
    {
      panel = Add(new Panel(), "panel", "", 0, 0);
      first = new Button { Name = "firstButton", Text = "Same" };
      second = new Button { Name = "secondButton", Text = "Same", Location = new Point(0, 30) };
      panel.Controls.AddRange(new Control[] { first, second });
      // Controls without a name, so their analysis and node colours differ from the named buttons.
      Add(new TextBox(), "", "", 0, 110);
      Add(new Label(), "", "Label", 0, 140);
      Show();
      // The tree is built from the top window that this run leaves as current.
      Run("//^'Target'");
      window.treeButton.PerformClick();
    }

    static TreeNode[] Nodes(TreeNodeCollection nodes)
    {
      // Depth first, each parent before its children, so index 0 is the top window.
      return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes))).ToArray();
    }

    static AutomationElement ElementOf(TreeNode node)
    {
      return ((MyElementInfo)node.Tag).chainElement.theElement;
    }

    [Fact]
    public void PathsOfEachNodeFindItsElement()
    {
      TreeNode[] nodes = Nodes(window.elementTree.Nodes);
      // One node per element: the form, its direct controls, and the two buttons in panel.
      Assert.Equal(1 + form.Controls.Count + panel.Controls.Count, nodes.Length);
      Assert.Equal("//^'Target'.Form&targetForm", MainWindow.PathOf(nodes[0], false));
      foreach (TreeNode node in nodes)
      {
        string xPath = MainWindow.PathOf(node, true);
        window.elementTree.SelectedNode = node;
        Assert.Contains("XPath: " + xPath, window.detailBox.Text);
        // Both the line the selection puts in lineBox and the XPath must lead back to the node's
        // own element.
        foreach (string line in new[] { window.lineBox.Text, xPath })
        {
          Run(line);
          Assert.True(ElementOf(node) == BizElement.currentElement, line);
        }
      }
    }

    [Fact]
    public void AnalysesTheElements()
    {
      TreeNode[] nodes = Nodes(window.elementTree.Nodes);
      TreeNode firstNode = nodes.Single(n => ElementOf(n).Current.AutomationId == "firstButton");
      // Both buttons share type, class and name, so each count of the others alike is 1 and there
      // are 2 brothers.
      string detail = ((MyElementInfo)firstNode.Tag).DeepAnalyze();
      Assert.Contains("same control type is 1", detail);
      Assert.Contains("same class is 1", detail);
      Assert.Contains("same name is 1", detail);
      Assert.Contains("Total brothers: 2", detail);
      Assert.Equal(Color.Gold, firstNode.BackColor);
      Assert.Equal(Color.NavajoWhite, nodes.Single(n => ElementOf(n).Current.ClassName == "TextBox").BackColor);
      Assert.Equal(Color.Violet, nodes.Single(n => ElementOf(n).Current.ClassName == "Label").BackColor);
      string panelDetail = ((MyElementInfo)nodes.Single(n => ElementOf(n).Current.AutomationId == "panel").Tag).DeepAnalyze();
      Assert.Contains("No name for this element", panelDetail);
      Assert.Contains("The control type is unique.", panelDetail);
    }

    [Fact]
    public void AnalysesATopWindowWithoutChildren()
    {
      using (var empty = new Form { Text = "Empty" })
      {
        empty.Show();
        Run("//^'Empty'");
        window.treeButton.PerformClick();
        MyElementInfo top = (MyElementInfo)window.elementTree.Nodes[0].Tag;
        Assert.Null(ChainElement.currentTopWindow.firstChild);
        string detail = top.DeepAnalyze();
        // The top window's brothers are all open forms, the runner window included, and every
        // other one shares its control type.
        Assert.Contains("Total brothers: " + Application.OpenForms.Count, detail);
        Assert.Contains("same control type is " + (Application.OpenForms.Count - 1), detail);
      }
    }
  }
}
