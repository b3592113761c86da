/*
 * Runs named actions in the order they were added. Each action gets a callback that starts the
 * next one, so the sequence moves on only when an action calls it. AddAction returns the same
 * object so that calls can be chained.
 */
using System;
using System.Collections.Generic;

namespace FaceGym
{
    /// <summary>
    /// Named actions run one after another: each gets a callback that starts the next.
    /// </summary>
    public class ActionSequenceProperty
    {
        public string name;
        private List<KeyValuePair<string, Action<Action>>> actions = new List<KeyValuePair<string, Action<Action>>>();

        public ActionSequenceProperty(string name)
        {
            this.name = name;
        }

        public ActionSequenceProperty AddAction(string actionName, Action<Action> action)
        {
            actions.Add(new KeyValuePair<string, Action<Action>>(actionName, action));
            return this;
        }

        public void StartActionSequence() => RunAction(0);

        private void RunAction(int index)
        {
            // An index past the end stops the chain quietly, so an empty sequence does nothing.
            if (index < actions.Count)
                actions[index].Value(() => RunAction(index + 1));
        }
    }
}
