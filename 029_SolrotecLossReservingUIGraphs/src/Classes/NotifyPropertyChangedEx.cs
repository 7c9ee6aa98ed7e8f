/*
 * Extension methods attach PropertyChanged handlers to INotifyPropertyChanged objects and return
 * IDisposable tokens that detach those same handlers when disposed. A property name filters
 * events, and a null name lets every change through. WhenSubpropertyChanged chains two levels: a
 * near handler on the source watches the property that holds a child object, and each time it
 * changes, SubpropertySubscription moves the far handler from the old child to the current one and
 * runs the action once.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using CommonServiceLocator;
using Prism.Mvvm;

namespace Solrotec.LossReserving.UI.Graphs.Classes
{
  /// <summary>
  /// Provides a set of static methods for subscribing to <see cref="INotifyPropertyChanged"/> objects.
  /// </summary>
  [System.Diagnostics.DebuggerStepThrough]
  public static class NotifyPropertyChangedEx
  {
    /// <summary>
    /// Keeps the source and the exact delegate that was added, because removing an event handler
    /// needs that same delegate instance.
    /// </summary>
    private class Subscription : IDisposable
    {
      private System.ComponentModel.INotifyPropertyChanged _obj;
      private System.ComponentModel.PropertyChangedEventHandler _handler;

      public Subscription(System.ComponentModel.INotifyPropertyChanged obj, System.ComponentModel.PropertyChangedEventHandler handler)
      {
        _obj = obj;
        _handler = handler;
      }

      public void Dispose()
      {
        _obj.PropertyChanged -= _handler;
        _obj = null;
        _handler = null;
      }
    }


    /// <summary>
    /// Call subscriber when bindable's property has changed.
    /// </summary>
    public static IDisposable WhenPropertyChanged<TRes>(this System.ComponentModel.INotifyPropertyChanged self,
      Expression<Func<TRes>> propertyExpression,
      Action<object> subscriber)
    {
      // The subscriber receives the event's sender rather than self, unlike the overloads below.
      var name = PropertySupport.ExtractPropertyName(propertyExpression);

      System.ComponentModel.PropertyChangedEventHandler handler = (sender, args) =>
      {
        if (args.PropertyName == name) subscriber(sender);
      };
      self.PropertyChanged += handler;
      return new Subscription(self, handler);
    }

    /// <summary>
    /// Call subscriber when bindable's property has changed.
    /// </summary>
    public static IDisposable WhenPropertyChanged<TSrc, TRes>(this TSrc self,
      Expression<Func<TSrc, TRes>> propertyExpression,
      Action<TSrc> subscriber, object mark = null)
      where TSrc : System.ComponentModel.INotifyPropertyChanged
    {
      // If the body is not a plain member access, such as a boxing conversion or a method call,
      // the name is null, and the overload below then reacts to every property change.
      var name = (propertyExpression.Body as MemberExpression)?.Member.Name;
      return self.WhenPropertyChanged(name, subscriber, mark);
    }

    /// <summary>
    /// Call subscriber when bindable's property has changed.
    /// </summary>
    public static IDisposable WhenPropertyChanged<TSrc>(this TSrc self,
      Action<TSrc> subscriber, object mark = null)
      where TSrc : System.ComponentModel.INotifyPropertyChanged
    {
      // A null name subscribes to changes of any property.
      return self.WhenPropertyChanged(null, subscriber, mark);
    }

    /// <summary>
    /// Call subscriber when bindable's property has changed.
    /// </summary>
    public static IDisposable WhenPropertyChanged<TSrc>(this TSrc self,
      String name,
      Action<TSrc> subscriber, object mark = null)
      where TSrc : System.ComponentModel.INotifyPropertyChanged
    {
      System.ComponentModel.PropertyChangedEventHandler handler = (sender, args) =>
      {
        // For name "Total", an event for "Count" is ignored; with a null name every event,
        // including one whose PropertyName is null, calls the subscriber with self.
        if (args.PropertyName == name || name == null) subscriber(self);
      };
      self.PropertyChanged += handler;

      var subscription = new Subscription(self, handler);

      return Disposable.Create(() =>
      {
        subscription.Dispose();
      }, mark);
    }

    /// <summary>
    /// Call subscriber when bindable's far subproperty is changed, but really has changed only near property.
    /// </summary>
    public static IDisposable WhenSubpropertyChanged<TSrc, TProp, TRes>(this TSrc self,
      Expression<Func<TSrc, TProp>> firstExpression, Expression<Func<TProp, TRes>> secondExpression, Action<TSrc> action)
      where TSrc : System.ComponentModel.INotifyPropertyChanged
      where TProp : System.ComponentModel.INotifyPropertyChanged
    {
      var firstName = (firstExpression.Body as MemberExpression)?.Member.Name;
      var secondName = (secondExpression.Body as MemberExpression)?.Member.Name;

      // getting compliled property getter lambda
      var firstGetter = firstExpression.Compile();

      // The constructor already subscribes to the current child and runs the action once, before
      // the near handler is attached.
      var farSubscription = new SubpropertySubscription<TSrc, TProp>(self, firstGetter, secondName, (_, __) =>
      {
        action(self);
      });

      // subscription for near properties
      System.ComponentModel.PropertyChangedEventHandler nearHandler = (sender, args) =>
      {
        // A raised change of the near property rebinds the far subscription and runs the action,
        // even when the property still holds the same child.
        if (args.PropertyName == firstName || firstName == null) farSubscription.Resubscribe();
      };

      self.PropertyChanged += nearHandler;

      var nearSubscription = new Subscription(self, nearHandler);

      // The far subscription is released first, and the near handler is removed after it.
      return Disposable.Create(() =>
      {
        farSubscription.Dispose();
        nearSubscription.Dispose();
      });
    }

    /// <summary>
    /// Follows whichever child object the getter currently returns and forwards the chosen
    /// subproperty's changes on that child to the far handler.
    /// </summary>
    private class SubpropertySubscription<TSrc, TProp> : IDisposable
      where TSrc: System.ComponentModel.INotifyPropertyChanged
      where TProp : System.ComponentModel.INotifyPropertyChanged
    {
      private TSrc _self;
      private System.ComponentModel.PropertyChangedEventHandler _farHandler;
      private Func<TSrc, TProp> _getter;
      private string _subproperty;
      private IDisposable _cached;

      public SubpropertySubscription(TSrc self, Func<TSrc, TProp> getter, string subproperty, System.ComponentModel.PropertyChangedEventHandler farHandler)
      {
        _self = self;
        _farHandler = farHandler;
        _getter = getter;
        _subproperty = subproperty;

        Resubscribe();
      }

      public void Resubscribe()
      {
        // Detaching from the previous child first keeps a replaced child from still triggering the
        // action.
        Unsubscribe();

        var newValue = _getter(_self);
        // A null child gets no subscription, but the far handler below still runs with a null
        // sender.
        _cached = newValue == null ? null : newValue.WhenPropertyChanged(_subproperty, _ =>
        {
          _farHandler(newValue, new System.ComponentModel.PropertyChangedEventArgs(_subproperty));
        });

        // Runs the handler on every resubscribe, so the action also sees a swapped child, not only
        // later changes inside it.
        _farHandler(newValue, new System.ComponentModel.PropertyChangedEventArgs(_subproperty));
      }

      void Unsubscribe()
      {
        _cached?.Dispose();
      }

      public void Dispose()
      {
        Unsubscribe();
        // Drops every reference so the source, child and callbacks are no longer held by this
        // object.
        _self = default(TSrc);
        _farHandler = null;
        _getter = null;
        _subproperty = null;
        _cached = null;
      }
    }
  }
}
