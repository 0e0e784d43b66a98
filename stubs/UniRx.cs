// Replacement for the UniRx plug-in: the members the game calls, handed on to System.Reactive.
// Timers run on Scheduler.MainThread, which the engine stand-in's frame loop advances.
using System.Collections.Generic;
using System.Reactive.Concurrency;
using Rx = System.Reactive.Linq.Observable;
using UnityEngine;

namespace UniRx {
  public static class Scheduler { public static HistoricalScheduler MainThread = new HistoricalScheduler (); }

  // Notifies only on a change; a new subscriber gets the current value at once.
  public class ReactiveProperty<T> : IObservable<T> {
    readonly System.Reactive.Subjects.BehaviorSubject<T> subject;
    public ReactiveProperty () : this (default (T)) { }
    public ReactiveProperty (T initialValue) { subject = new System.Reactive.Subjects.BehaviorSubject<T> (initialValue); }
    public T Value {
      get { return subject.Value; }
      set { if (!EqualityComparer<T>.Default.Equals (subject.Value, value)) subject.OnNext (value); }
    }
    public IDisposable Subscribe (IObserver<T> observer) { return subject.Subscribe (observer); }
    public override string ToString () { return Value + ""; }
  }
  [Serializable] public class IntReactiveProperty : ReactiveProperty<int> { }
  [Serializable] public class BoolReactiveProperty : ReactiveProperty<bool> { }

  public class Subject<T> : IObservable<T> {
    readonly System.Reactive.Subjects.Subject<T> subject = new System.Reactive.Subjects.Subject<T> ();
    public void OnNext (T value) { subject.OnNext (value); }
    public IDisposable Subscribe (IObserver<T> observer) { return subject.Subscribe (observer); }
  }

  public class CompositeDisposable {
    readonly List<IDisposable> list = new List<IDisposable> ();
    public void Add (IDisposable item) { list.Add (item); }
    public void Clear () {
      var items = list.ToArray ();
      list.Clear ();
      foreach (var d in items) d.Dispose ();
    }
  }

  public static class DisposableExtensions {
    public static T AddTo<T> (this T disposable, CompositeDisposable container) where T : IDisposable {
      container.Add (disposable);
      return disposable;
    }
    public static T AddTo<T> (this T disposable, Component component) where T : IDisposable {
      component.onDestroy += disposable.Dispose;
      return disposable;
    }
  }

  public static class Observable {
    public static IObservable<long> Interval (TimeSpan period) { return Rx.Interval (period, Scheduler.MainThread); }
    public static IObservable<long> Timer (TimeSpan dueTime) { return Rx.Timer (dueTime, Scheduler.MainThread); }
    /// <summary>
    /// This counts 60 fps steps of scheduler time, unlike UniRx, which counts rendered frames.
    /// </summary>
    public static IObservable<long> TimerFrame (int dueTimeFrameCount) { return Timer (Engine.frameSpan * dueTimeFrameCount); }
    public static IObservable<T> StartWith<T> (this IObservable<T> source, params T[] values) { return Rx.StartWith (source, values); }
    public static IObservable<T> TakeWhile<T> (this IObservable<T> source, Func<T, bool> predicate) { return Rx.TakeWhile (source, predicate); }
    public static IObservable<T> Where<T> (this IObservable<T> source, Func<T, bool> predicate) { return Rx.Where (source, predicate); }
    public static IObservable<T> Take<T> (this IObservable<T> source, int count) { return Rx.Take (source, count); }
    public static IObservable<R> Select<T, R> (this IObservable<T> source, Func<T, R> selector) { return Rx.Select (source, selector); }
  }
}
