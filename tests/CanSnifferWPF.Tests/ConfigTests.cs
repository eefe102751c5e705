/*
 * Checks that sorting a parameter tree reorders each level in place. Groups come before single
 * parameters, each kind is ordered by name, and nested groups are sorted too. The same observable
 * list instance is kept and only Move notifications are raised, so anything bound to it sees items
 * moved rather than replaced.
 */
using System.Collections.Specialized;
using Xunit;

namespace CanSnifferWPF.Tests
{
    // The parameter tree's order.
    public class ConfigTests
    {
        private class TestLeaf : Leaf
        {
            public override Component Clone() => new TestLeaf { Name = Name };
        }

        [Fact]
        public void SortOrdersTheTreeInPlaceGroupsFirstThenByName()
        {
            var root = new Composite();
            var rx = new SpecializedComposite(ParameterTypes.Receive) { Name = "RX" };
            root.Add(new TestLeaf { Name = "b" });
            root.Add(new SpecializedComposite(ParameterTypes.Transmit) { Name = "TX" });
            root.Add(new TestLeaf { Name = "a" });
            root.Add(rx);
            rx.Add(new TestLeaf { Name = "z" });
            rx.Add(new TestLeaf { Name = "y" });
            var list = root.ComponetsList;
            var actions = new List<NotifyCollectionChangedAction>();
            list.CollectionChanged += (s, e) => actions.Add(e.Action);

            root.Sort();

            // The list taken before sorting must still be the tree's list, because the
            // CollectionChanged handler above is attached to that instance.
            Assert.Same(list, root.ComponetsList);
            Assert.Equal(new[] { "RX", "TX", "a", "b" }, list.Select(x => x.Name));
            Assert.Equal(new[] { "y", "z" }, rx.ComponetsList.Select(x => x.Name));
            Assert.NotEmpty(actions);
            Assert.All(actions, a => Assert.Equal(NotifyCollectionChangedAction.Move, a));
        }
    }
}
