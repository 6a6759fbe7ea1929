/*
 * The tree-to-rows rules of TreeNode over a TreeModel. TreeGrid is WPF and doesn't load under Mono,
 * so a recording ITreeControl stands in for it: it builds nodes as TreeGrid.CreateNode does (by
 * reflection: Mono aborts on InternalsVisibleTo in an assembly whose WPF attributes it can't load)
 * and logs the row calls; the rows a TreeGrid shows are the root's AllVisibleNodes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Linq;
using Common.Controls.TreeGridControl;
using Xunit;

namespace Common.Controls.Tests
{
    /// <summary>
    /// Each test builds the items R → (A → A1, A2), B and a recording tree whose nodes mirror them,
    /// then checks node lists and the logged row calls.
    /// </summary>
    public class TreeNodeTests
    {
        /// <summary>
        /// Children are kept in an ObservableCollection so the nodes can follow changes; ToString
        /// gives the name used in node lists and in the call log.
        /// </summary>
        private class Item
        {
            public string Name;
            public ObservableCollection<Item> Items = new ObservableCollection<Item>();
            public Item(string name, params Item[] items)
            {
                Name = name;
                foreach (var item in items) Items.Add(item);
            }
            public override string ToString() => Name;
        }

        private class ItemModel : TreeModel<Item>
        {
            public ItemModel(Item root) : base(root) { }
            /// <summary>
            /// Returns the live collection, so a node's ChildrenSource sees later edits to the
            /// item.
            /// </summary>
            public override IEnumerable GetChildren(object parent) => ((Item)parent).Items;
        }

        /// <summary>
        /// Rows is null and the events keep no handlers; only row creation, dropping and visibility
        /// calls are logged.
        /// </summary>
        private class RecordingTree : ITreeControl
        {
            private const BindingFlags Internal = BindingFlags.NonPublic | BindingFlags.Instance;
            public List<string> Calls { get; } = new List<string>();
            public ITreeModel TreeModel { get; set; }
            public TreeNode Root { get; set; }
            public bool ShowRoot { get; set; }
            public IList<TreeNode> Rows => null;
            public event TreeModelChangedEventHandler TreeModelChanged { add { } remove { } }
            public event TagPropertyChangedEventHandler TreeNodePropertyChanged { add { } remove { } }
            public void CreateRows(TreeNode node) => Calls.Add("create " + node);
            public void DropRows(TreeNode node) => Calls.Add("drop " + node);
            public void SetNodeVisible(TreeNode node) => Calls.Add("visible " + node);
            public void InvokeTagPropertyChanged(TreeNode node, string propertyName) { }

            /// <summary>
            /// Builds a node through the non-public constructor with the control and the data. It
            /// sets ChildrenSource to the model's children and then fills the private children
            /// collection recursively, so the whole tree exists up front.
            /// </summary>
            public TreeNode CreateNode(object data)
            {
                var node = (TreeNode)Activator.CreateInstance(typeof(TreeNode), Internal, null, new[] { this, data }, null);
                var children = TreeModel.GetChildren(data);
                typeof(TreeNode).GetProperty(nameof(TreeNode.ChildrenSource)).SetValue(node, children);
                var nodes = (ObservableCollection<TreeNode>)typeof(TreeNode).GetField("children", Internal).GetValue(node);
                foreach (var child in children)
                    nodes.Add(CreateNode(child));
                return node;
            }
        }

        private readonly Item a1 = new Item("A1"), a2 = new Item("A2"), a, b = new Item("B"), root;
        private readonly RecordingTree tree = new RecordingTree();
        private readonly TreeNode rootNode;

        public TreeNodeTests()
        {
            a = new Item("A", a1, a2);
            root = new Item("R", a, b);
            tree.TreeModel = new ItemModel(root);
            rootNode = tree.Root = tree.CreateNode(tree.TreeModel.Root);
        }

        /// <summary>
        /// Joins the nodes' names with commas, for example "A,A1,A2,B".
        /// </summary>
        private static string Names(IEnumerable<TreeNode> nodes) => string.Join(",", nodes);

        /// <summary>
        /// Finds a node by name anywhere below the root; First throws if none matches.
        /// </summary>
        private TreeNode Node(string name) => rootNode.AllNodes.First(n => n.ToString() == name);

        [Fact]
        public void ChildrenFollowAddRemoveMoveReplaceAndReset()
        {
            root.Items.Insert(1, new Item("C"));
            Assert.Equal("A,C,B", Names(rootNode.Children));

            // Moving A1 behind A2 drops and recreates A1's rows, as the call log below records.
            a.Items.Move(0, 1);
            Assert.Equal("A2,A1", Names(Node("A").Children));

            var nodeB = Node("B");
            // Replacing B with D detaches the old node, whose Tag becomes null, and logs a drop of
            // B then a create of D.
            root.Items[2] = new Item("D", new Item("D1"));
            Assert.Equal("A,C,D", Names(rootNode.Children));
            Assert.Null(nodeB.Tag);

            root.Items.RemoveAt(1);
            // AllVisibleNodes lists nodes depth-first without the root, so D's child D1 follows D.
            Assert.Equal("A,A2,A1,D,D1", Names(rootNode.AllVisibleNodes));
            Assert.Equal(new[] { "create C", "drop A1", "create A1", "drop B", "create D", "drop C" }, tree.Calls);

            tree.Calls.Clear();
            // Clearing drops the children in their current order, A2 then A1, and A stops being
            // expandable.
            a.Items.Clear();
            Assert.Empty(Node("A").Children);
            Assert.False(Node("A").IsExpandable);
            Assert.Equal(new[] { "drop A2", "drop A1" }, tree.Calls);
        }

        [Fact]
        public void ExpandCollapseAndVisibilityGiveTheVisibleRows()
        {
            var nodeA = Node("A");
            Assert.Equal("A,A1,A2,B", Names(rootNode.AllVisibleNodes));
            // The root sits at level -1, so top-level items are at level 0.
            Assert.Equal(new[] { -1, 0, 1 }, new[] { rootNode.Level, nodeA.Level, Node("A1").Level });

            // Collapsing hides A's children from the visible rows but keeps them in AllNodes, and
            // A remains expandable. Expanding again logs both drops and then both creates.
            nodeA.IsExpanded = false;
            Assert.Equal("A,B", Names(rootNode.AllVisibleNodes));
            Assert.Equal("A,A1,A2,B", Names(rootNode.AllNodes));
            Assert.True(nodeA.IsExpandable);
            nodeA.IsExpanded = true;
            Assert.Equal(new[] { "drop A1", "drop A2", "create A1", "create A2" }, tree.Calls);

            tree.Calls.Clear();
            Node("A2").IsVisible = false;
            // Setting the same visibility twice logs a single call.
            Node("A2").IsVisible = false;
            Assert.Equal("A,A1,B", Names(rootNode.AllVisibleNodes));
            // With A2 hidden, A1 counts as the last node.
            Assert.True(Node("A1").IsLastNode);
            // Hiding A hides its whole subtree: A1 reports itself not visible without a call of
            // its own.
            nodeA.IsVisible = false;
            Assert.Equal("B", Names(rootNode.AllVisibleNodes));
            Assert.False(Node("A1").IsVisible);
            Assert.Equal(new[] { "visible A2", "visible A" }, tree.Calls);
        }
    }
}
