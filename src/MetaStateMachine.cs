/*
 * A generic state machine over enum states and events, where each (current state, event) pair maps
 * to one destination state and one handler. Reading the three-argument indexer registers a
 * transition on first use and returns its handler for subscribing to OnChange. IssueEvent looks up
 * the pair for the current state, moves to the stored destination and then invokes that handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MetaStateMachine<TStateEnum, TEventEnum>
where TStateEnum : struct, System.IConvertible
where TEventEnum : struct, System.IConvertible
{
  // Fields
  private Dictionary<InternalDictionaryKey, InternalDictionaryValue> stateDictionary =
      new Dictionary<InternalDictionaryKey, InternalDictionaryValue>();

  // Subclasses
  public delegate void OnStateChange(TStateEnum from, TEventEnum through, TStateEnum to);

  public class MetaStateHandler
  {
    public OnStateChange OnChange = delegate (TStateEnum from, TEventEnum through, TStateEnum to) { };
  }
  private struct InternalDictionaryKey
  {
    public TStateEnum from;
    public TEventEnum throught;

    public override bool Equals(object obj)
    {
      if (obj is InternalDictionaryKey)
      {
        var convertedKey = (InternalDictionaryKey)obj;
        // Keys are equal when both the state and the event compare equal under the default
        // comparers of their types.
        return Comparer<TStateEnum>.Default.Compare(convertedKey.from, this.from) == 0
        && 0 == Comparer<TEventEnum>.Default.Compare(convertedKey.throught, this.throught);
      }
      return false;
    }

    public override int GetHashCode()
    {
      return from.GetHashCode() + throught.GetHashCode();
    }
  }
  private struct InternalDictionaryValue
  {
    public TStateEnum to;
    public MetaStateHandler handler;
  }

  // Constructor
  public MetaStateMachine(TStateEnum defaultState)
  {
    this.CurrentState = defaultState;
  }

  // Properties
  public TStateEnum CurrentState { get; private set; }

  // Subscribers
  public MetaStateHandler this
  [TStateEnum from, TEventEnum throught, TStateEnum to]
  {
    get
    {
      var key = new InternalDictionaryKey() { from = from, throught = throught };
      // The first access for a pair registers it; later accesses with the same destination return
      // that same handler, so subscribers accumulate on it.
      if (!this.stateDictionary.ContainsKey(key))
      {
        var newValue = new InternalDictionaryValue();
        newValue.to = to;
        newValue.handler = new MetaStateHandler();
        this.stateDictionary.Add(key, newValue);
      }
      else if (Comparer<TStateEnum>.Default.Compare(this.stateDictionary[key].to, to) != 0)
      {
        // Each pair is bound to one destination, so asking for a different one logs the error and
        // gives the caller null instead of a handler.
        Debug.LogError(String.Format("[MSM-6592] : Reassigning of destination state is not allowed! Method call parameters are ({0}, {1}, {2}). New state is ignored.",
        from, throught, to));
        return null;
      }

      return this.stateDictionary[key].handler;
    }
  }

  public void IssueEvent(TEventEnum e, Boolean isSilent = true)
  {
    var key = new InternalDictionaryKey() { from = this.CurrentState, throught = e };
    if (this.stateDictionary.ContainsKey(key))
    {
      var value = this.stateDictionary[key];
      var previousState = this.CurrentState;
      // The state changes before the handler runs, so a handler that reads CurrentState already
      // sees the destination.
      this.CurrentState = value.to;
      value.handler.OnChange(previousState, e, value.to);
    }
    else if (!isSilent)
    {
      // An unregistered pair leaves the state unchanged and is only logged when isSilent is false.
      Debug.LogError(String.Format("[MSM-7733] : Attempted for unhandled state transition. Internal state : {0}. Called event : {1}.",
      this.CurrentState, e));
    }
  }
}
