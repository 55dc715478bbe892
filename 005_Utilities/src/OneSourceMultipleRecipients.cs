using Fendavel.CommonUtils;
using System;
using System.Collections.Generic;
using Utilities.Internal;

namespace Utilities
{
	/// <summary>
	/// Passes one Data stream to recipients keyed by Key. A recipient gets data only between
	/// StartUpdateFor and StopUpdateFor. Its context is created on start and dropped on stop.
	/// </summary>
	public sealed class OneSourceMultipleRecipients<Key, Context, Data>
	{
		private Dictionary<Key, Context> contexts;

		private Dictionary<Key, Func<Key, Context>> contextFactories;

		private Dictionary<Key, Action<Context, Data>> dataHandlers;

		private List<Key> activeKeys;

		private Dictionary<Key, int> setupCounts;

		private ITraceFactory traceFactory;

		private ITrace tracer;

		public OneSourceMultipleRecipients(ITraceFactory tFactory)
		{
			contexts = new Dictionary<Key, Context>();
			contextFactories = new Dictionary<Key, Func<Key, Context>>();
			dataHandlers = new Dictionary<Key, Action<Context, Data>>();
			activeKeys = new List<Key>();
			setupCounts = new Dictionary<Key, int>();
			traceFactory = tFactory;
			tracer = tFactory.GetDebugTracer();
		}
		/// <summary>
		/// Keeps a count per key. act runs only on the first call; later calls only increase the
		/// count.
		/// </summary>
		public void SetupIfNecessary(Key key, Action act)
		{
			if (setupCounts.ContainsKey(key))
			{
				setupCounts[key] = setupCounts[key] + 1;
			}
			else
			{
				act();
				setupCounts.Add(key, 1);
			}
		}
		/// <summary>
		/// An unknown key is ignored. act runs when the count reaches zero, and the key is then
		/// forgotten, so the next SetupIfNecessary runs its act again.
		/// </summary>
		public void TearDownIfPossible(Key key, Action act)
		{
			if (!setupCounts.ContainsKey(key))
			{
				return;
			}
			setupCounts[key] = setupCounts[key] - 1;
			if (setupCounts[key] == 0)
			{
				act();
				setupCounts.Remove(key);
			}
		}
		public void AddRecipient(Key key, Func<Key, Context> CreateContext, Action<Context, Data> onNewData)
		{
			// The duplicate check looks at contexts, which only started keys have. Adding a key
			// that is registered but not started throws from Dictionary.Add instead.
			if (contexts.ContainsKey(key))
			{
				throw new ArgumentException(StringTable.Get(446));
			}
			ParameterTester.TestObjectArgumentsOnNull(key);
			dataHandlers.Add(key, onNewData);
			contextFactories.Add(key, CreateContext);
		}
		public void RemoveRecipient(Key key)
		{
			activeKeys.Remove(key);
			dataHandlers.Remove(key);
			contexts.Remove(key);
			contextFactories.Remove(key);
		}
		/// <summary>
		/// An exception from the factory, or an unregistered key, is traced and swallowed, and the
		/// key stays inactive.
		/// </summary>
		public void StartUpdateFor(Key key)
		{
			try
			{
				if (!activeKeys.Contains(key))
				{
					contexts.Add(key, contextFactories[key](key));
					activeKeys.Add(key);
				}
			}
			catch (Exception ex)
			{
				tracer.TraceException(ex);
			}
		}
		public void StopUpdateFor(Key key)
		{
			contexts.Remove(key);
			activeKeys.Remove(key);
		}
		public void NewData(Data data)
		{
			// Handlers must not start, stop or remove recipients during this loop, because
			// changing activeKeys breaks the enumeration.
			foreach (Key current in activeKeys)
			{
				dataHandlers[current](contexts[current], data);
			}
		}
		public void DoOnAllContexts(Action<Context> act)
		{
			foreach (KeyValuePair<Key, Context> current in contexts)
			{
				DoOnContext(current.Key, act);
			}
		}
		public void DoOnContext(Key key, Action<Context> act)
		{
			if (!contexts.ContainsKey(key))
			{
				tracer.Writeline(StringTable.Get(493), new object[]
				{
					key.ToString()
				});
				return;
			}
			act(contexts[key]);
		}
	}
}
