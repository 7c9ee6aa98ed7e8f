/*
 * Tests for the UI.Common helpers: the command bus that offers targets to handlers, the static
 * Global update queue, FactoryBuilder's generated delegates, NotifyEventManager's listeners,
 * reading and writing through an expression chain, and FireEvent raised off a dispatcher thread.
 * The tests share no state except Global, which is static.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Solrotec.LossReserving.UI.Common;
using Xunit;

public class CommonTests
{
    [Fact]
    public void Command_bus_offers_each_target_to_the_handlers_until_one_handles_it()
    {
        var command = new NovusCommand();
        var calls = new List<string>();
        // Targets are offered in the order they are added, and each is offered to the handlers in
        // their order.
        command.QueryTargets += (s, e) => { e.Results.Add("not handled"); e.Results.Add(typeof(Uri)); e.Results.Add(typeof(string)); };
        command.QueryHandlers += (s, e) =>
        {
            // Neither this object nor the string target appears in calls: only Type targets reach
            // the two DelegateHandlerForTarget<Type> handlers.
            e.Results.Add(new object()); // not a handler: skipped
            e.Results.Add(new DelegateHandlerForTarget<Type>((type, info) =>
            {
                calls.Add("first " + type.Name);
                // The target counts as handled only when the parameter given to Execute is that
                // same type.
                info.IsHandled = info.TryGetParameter(out Type wanted) && wanted == type;
            }));
            e.Results.Add(new DelegateHandlerForTarget<Type>(type => calls.Add("second " + type.Name)));
        };

        command.Execute(typeof(Uri));

        // With typeof(Uri) the first handler handles the Uri target, so neither the second handler
        // nor the String target is reached.
        Assert.Equal(new[] { "first Uri" }, calls);
        command.Execute(typeof(int));
        // With typeof(int) no target is handled, so each Type target goes to both handlers in
        // turn.
        Assert.Equal(new[] { "first Uri", "first Uri", "second Uri", "first String", "second String" }, calls);
    }

    [Fact]
    public void Queued_updates_run_once_when_AllowUpdates_changes()
    {
        int runs = 0;
        Global.UpdateMap["test"] = () => runs++;
        // Assigning the current value is not a change, so the queued entry doesn't run.
        Global.AllowUpdates = Global.AllowUpdates;
        Assert.Equal(0, runs);

        Global.AllowUpdates = !Global.AllowUpdates;
        Global.AllowUpdates = !Global.AllowUpdates;
        // Across two changes the entry runs once and is then removed from UpdateMap.
        Assert.Equal(1, runs);
        Assert.False(Global.UpdateMap.ContainsKey("test"));
    }

    public class Made
    {
        /// <summary>
        /// Text joins the name and the list's count, e.g. "list" with two items gives "list2".
        /// </summary>
        public Made(string name, IList<int> values) { Text = name + values.Count; }
        public static Made Create(object name) => new Made("static " + name, new int[0]);
        public string Text { get; }
    }

    [Fact]
    public void FactoryBuilder_makes_delegates_for_a_constructor_or_a_static_method_of_a_runtime_type()
    {
        // The delegate's List<int> argument fits the constructor's IList<int> parameter, and the
        // result is returned as object.
        var construct = FactoryBuilder.Generate<Func<string, List<int>, object>>(typeof(Made));
        Assert.Equal("list2", ((Made)construct("list", new List<int> { 1, 2 })).Text);
        // A second request for the same delegate type and target type gives back the same delegate
        // instance.
        Assert.Same(construct, FactoryBuilder.Generate<Func<string, List<int>, object>>(typeof(Made)));
        // Create takes an object, so the string "x" is accepted: "static " + "x" + a count of 0
        // gives "static x0".
        Assert.Equal("static x0", FactoryBuilder.Generate<Func<string, Made>>(typeof(Made), "Create")("x").Text);
        // Made has no parameterless constructor, so a Func<Made> can't be built.
        Assert.Throws<MissingMethodException>(() => FactoryBuilder.Generate<Func<Made>>(typeof(Made)));
    }

    class Source : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void Raise() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
    }

    [Fact]
    public void NotifyEventManager_calls_attached_listeners_until_they_are_detached()
    {
        var source = new Source();
        var calls = new List<string>();
        string first = "first", second = "second";
        NotifyEventManager.Attach(source, first, l => calls.Add(l), false);
        NotifyEventManager.Attach(source, second, l => calls.Add(l), true);
        // The listener attached with a null source is never called.
        NotifyEventManager.Attach(null, first, l => calls.Add("null source"), false);

        source.Raise();
        NotifyEventManager.Detach(source, first);
        source.Raise();
        NotifyEventManager.DetachAll(source);
        source.Raise();

        // "first" is called once, before its Detach; "second" is called twice, until DetachAll.
        Assert.Equal(new[] { "first", "second", "second" }, calls);
    }

    class Holder { public Holder Inner; public int Number; }

    [Fact]
    public void ExpressionHelper_gets_and_sets_a_member_at_the_end_of_a_chain()
    {
        var holder = new Holder { Inner = new Holder { Number = 3 } };
        Expression<Func<int>> expr = () => holder.Inner.Number;

        Assert.Equal(3, expr.GetValue());
        // SetValue writes Number on the object reached through holder.Inner, not on holder itself.
        expr.SetValue(5);
        Assert.Equal(5, holder.Inner.Number);
    }

    [Fact]
    public void FireEvent_from_a_thread_without_a_dispatcher_reaches_the_handler()
    {
        string raised = null;
        PropertyChangedEventHandler handler = (s, e) => raised = e.PropertyName;
        // The handler runs on a thread-pool thread, which has no dispatcher, and still receives
        // the property name.
        Task.Run(() => handler.FireEvent(this, "Value")).Wait();

        Assert.Equal("Value", raised);
    }
}
