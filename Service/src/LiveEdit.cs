using System;
using System.Collections.Generic;
using Interfaces;

namespace Service
{
    /// <summary>
    /// Keeps the data last passed under each name and the actions registered for the names. No
    /// part of the program edits the data, so they pass through unchanged.
    /// </summary>
    public sealed class LiveEdit : ILiveEdit
    {
        private readonly object m_lock = new object();
        private Dictionary<string, object> m_last = new Dictionary<string, object>();
        private Dictionary<string, List<Action>> m_registered = new Dictionary<string, List<Action>>();

        public TData Edit<TData>(string name, TData list)
        {
            lock (m_lock)
            {
                m_last[name] = list;
            }
            return list;
        }

        public void Register(Action whenUpdated, params string[] registerFor)
        {
            lock (m_lock)
            {
                foreach (string name in registerFor)
                {
                    List<Action> actions;
                    if (!m_registered.TryGetValue(name, out actions))
                    {
                        actions = new List<Action>();
                        m_registered.Add(name, actions);
                    }
                    actions.Add(whenUpdated);
                }
            }
        }
    }
}
