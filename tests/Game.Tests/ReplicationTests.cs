using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Replicator.Implementation.Controller;
using Replicator.Implementation.Interation;
using Replicator.Implementation.Model;
using Replicator.Implementation.View;
using Replicator.Interface.Controller;
using Replicator.Interface.Interaction;
using Replicator.Interface.Model;
using Replicator.Interface.View;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameTests
{
    /// <summary>
    /// One constructor builds a fresh object and the other reads a serialized one back.
    /// </summary>
    public class Nested : ComplexModelProperty
    {
        public readonly ModelProperty<string> Title = new ModelProperty<string>("");
        public Nested() { }
        public Nested(BinaryReader reader) : base(reader) { }
    }

    public class TestModel : Replicator.Implementation.Model.Model
    {
        public readonly ModelProperty<int> Count = new ModelProperty<int>();
        public readonly ModelProperty<bool> Flag = new ModelProperty<bool>();
        public readonly ListModelProperty<int> Numbers = new ListModelProperty<int>();
        public readonly DictionaryModelProperty<string, Nested> Items = new DictionaryModelProperty<string, Nested>();
        public readonly Nested Inner = new Nested();
        public TestModel() { }
        public TestModel(BinaryReader reader) : base(reader) { }
    }

    public struct AddAction : IAction { public int Amount; }

    public class TestController : Controller<TestModel, LocalConnector>
    {
        /// <summary>
        /// The model's only client is the local connector passed in.
        /// </summary>
        public TestController(TestModel model, LocalConnector client) : base(model, new IClient[] { client }, true) { }
    }

    class AddHandler : IActionHandler<TestController, TestModel, AddAction, LocalConnector>
    {
        public IEnumerator HandleAction(TestModel model, AddAction action, LocalConnector client, TestController controller)
        {
            model.Count.V += action.Amount;
            // The change is made before returning, so Count already holds it right after
            // SendAction.
            return null;
        }
    }

    class TickUpdater : IModelUpdater<TestController, TestModel, LocalConnector>
    {
        /// <summary>
        /// Appends the current count, so n updates give 0..n-1. One ForceUpdate gives { 0 }.
        /// </summary>
        public void UpdateModel(TestModel model, TestController controller, float dt) { model.Numbers.Add(model.Numbers.Count); }
    }

    class Listener : IModelChangeListener
    {
        public readonly List<string> Changed = new List<string>();
        public void ModelChanged(IModel model, IEnumerable<IModelEvent> modelEvents)
        {
            // Records the names of changed properties, such as "Count".
            Changed.AddRange(model.ChangedProperties.Select(p => p.Name));
        }
    }

    class Replica : IReplicaView
    {
        /// <summary>
        /// Static, so it can hold replicas from other tests. The test clears it before use.
        /// </summary>
        public static readonly List<Replica> Live = new List<Replica>();
        public string Seen;
        public void ReplicaAdded(IModelProperty property, IModel model) { Live.Add(this); }
        public void ReplicaRemoved(IModel model) { }
        /// <summary>
        /// Cast to Nested, the only type registered with the observer in these tests.
        /// </summary>
        public void PropertyChanged(IModelProperty property, IModel model) { Seen = ((Nested)property).Title.V; }
    }

    public class ReplicationTests
    {
        static TestModel Rooted()
        {
            var model = new TestModel();
            // With the model as its own root and an empty name, property names read as paths from
            // the model, such as "Inner.Title".
            model.SetContainer(model, "", model);
            return model;
        }

        [Fact]
        public void ChangesAreCollectedInAnUpdateAndRefusedOutsideIt()
        {
            var model = Rooted();
            model.BeginUpdate();
            model.Inner.Title.V = "x";
            model.EndUpdate();
            Assert.Contains(model.Inner.Title, model.ChangedProperties);
            Assert.Equal("Inner.Title", model.Inner.Title.Name);
            // A set outside BeginUpdate/EndUpdate throws.
            Assert.Throws<InvalidOperationException>(() => model.Count.V = 3);
        }

        [Fact]
        public void ModelSerializesAndReadsBack()
        {
            var model = Rooted();
            model.BeginUpdate();
            model.Count.V = 7;
            model.Numbers.AddRange(new[] { 4, 5 });
            model.Items.Add("a", new Nested());
            model.Items["a"].Title.V = "first";
            model.EndUpdate();

            var stream = new MemoryStream();
            model.Serialize(new BinaryWriter(stream));
            // Rewind before reading the copy back.
            stream.Position = 0;
            var copy = new TestModel(new BinaryReader(stream));

            Assert.Equal(7, copy.Count.V);
            Assert.Equal(new[] { 4, 5 }, copy.Numbers.ToArray());
            Assert.Equal("first", copy.Items["a"].Title.V);
        }

        [Fact]
        public void ControllerRunsHandlersAndUpdatersAndSendsChanges()
        {
            var listener = new Listener();
            var connector = new LocalConnector(listener);
            var controller = new TestController(new TestModel(), connector);
            controller.RegisterActionHandler(new AddHandler());
            controller.RegisterUpdater(new TickUpdater());

            connector.SendAction(new AddAction { Amount = 5 });
            Assert.Equal(5, controller.Model.Count.V);
            // The listener hears of the change without an explicit SendModelChange.
            Assert.Contains("Count", listener.Changed);

            controller.ForceUpdate();
            Assert.Equal(new[] { 0 }, controller.Model.Numbers.ToArray());
        }

        [Fact]
        public void ObserverCreatesTellsAndDestroysReplicas()
        {
            var model = new TestModel();
            var destroyed = new List<IReplicaView>();
            var observer = new ModelObserver<TestModel>(model, info => new Replica(), destroyed.Add);
            observer.RegisterReplica<Nested>("nested");
            var controller = new TestController(model, new LocalConnector(observer));
            // Cleared after the controller is built, so only replicas made by this test's changes
            // remain.
            Replica.Live.Clear();

            model.BeginUpdate();
            model.Items.Add("k", new Nested());
            model.Items["k"].Title.V = "hello";
            model.EndUpdate();
            // Replicas are created and told of changes only when the change is sent.
            controller.SendModelChange();
            var replica = Assert.Single(Replica.Live);
            Assert.Equal("hello", replica.Seen);

            model.BeginUpdate();
            model.Items.Remove("k");
            model.EndUpdate();
            controller.SendModelChange();
            // Removing the dictionary entry hands that same replica to the destroy callback.
            Assert.Same(replica, Assert.Single(destroyed));
        }

        [Fact]
        public void BindedToggleEditsTheModelThroughTheController()
        {
            var model = new TestModel();
            var observer = new ModelObserver<TestModel>(model, info => null, view => { });
            var connector = new LocalConnector(observer);
            var controller = new TestController(model, connector);
            // These static hooks are shared by every bound component. They are set before the
            // toggle component is added.
            BindedComponent.ModelObserver = observer;
            BindedComponent.ActionSender = connector;

            var go = new GameObject("toggle");
            var toggle = go.AddComponent<Toggle>();
            var binded = go.AddComponent<BindedToggle>();
            // The binding finds its property by the property's Name.
            binded.PropertyName = model.Flag.Name;

            // Switching the toggle reaches the model through the action sender and controller,
            // with no BeginUpdate by the test.
            toggle.isOn = true;
            Assert.True(model.Flag.V);
        }
    }
}
