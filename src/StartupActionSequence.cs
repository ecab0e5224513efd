/*
 * Runs a list of actions one after another, passing each a callback that starts the next; an
 * action that never calls it stops the rest.
 */
using System;
using System.Collections.Generic;

public class StartupActionSequence
{
  private readonly List<Action<Action>> _actions = new List<Action<Action>>();

  public void Add(Action<Action> action)
  {
    _actions.Add(action);
  }

  public void Play()
  {
    this.PlayAction(0);
  }

  private void PlayAction(int index)
  {
    if(index >= _actions.Count)
    {
      return;
    }

    var action = _actions[index];
    action(() => this.PlayAction(index + 1));
  }
}
