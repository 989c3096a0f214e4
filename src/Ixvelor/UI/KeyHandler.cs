/*
 * Sends key presses to handlers stacked per key. KeyHandler keeps one KeyChecker per KeyCode. Each
 * frame it polls the checkers, but only when some key went down. A KeyChecker runs its handlers in
 * ascending order until one of them returns true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ixvelor;

namespace Ixvelor.UI
{
	public class KeyHandler : Singleton<KeyHandler>, Initable
	{
		private Dictionary<KeyCode, KeyChecker> checkers;

		/// <summary>
		/// init must run before Register or UnRegister, because both read `checkers` through
		/// Instance.
		/// </summary>
		public void init()
		{
			checkers = new Dictionary<KeyCode, KeyChecker>();
		}	

		public static void Register(KeyCode key, Func<bool> handler, int order = 0)
		{
			KeyChecker checker;
			var cs = Instance.checkers;
			if (!cs.TryGetValue(key, out checker))
			{
				checker = new KeyChecker(key);
				cs.Add(key, checker);
			}
			checker.Register(handler, order);
		}	
		
		public static void UnRegister(KeyCode key, Func<bool> handler)
		{
			KeyChecker checker;
			var cs = Instance.checkers;
			if (!cs.TryGetValue(key, out checker))
				return;
			checker.UnRegister(handler);
		}

		void Update()
		{
			if (!Input.anyKeyDown)
				return;
			
			// Dictionary order decides which key wins: the loop stops at the first pressed key, so
			// other keys pressed in the same frame are not handled.
			foreach (var checker in this.checkers.Values)
			{
				if(checker.CheckKeyEvent())
					break;
			}
		}
	}
		
	public class KeyChecker
	{
		private SortedList<double, Func<bool>> keyHandlers;
		private KeyCode key;

		public KeyChecker(KeyCode key)
		{
			this.key = key;
			keyHandlers = new SortedList<double, Func<bool>>();
		}

		public void Register(Func<bool> handler, int order)
		{
			double neworder = order;
			// Equal orders are spread out: three registrations at order 0 get keys 0, 0.001 and
			// 0.002, and so run in the order they were registered.
			while(keyHandlers.ContainsKey(neworder))
				neworder += 0.001;
			
			keyHandlers.Add(neworder, handler);
		}

		public void UnRegister(Func<bool> handler)
		{
			// Only the first matching entry is removed, so a handler registered twice needs two
			// UnRegister calls.
			var index = keyHandlers.IndexOfValue(handler);
			if (index >= 0)
				keyHandlers.RemoveAt(index);
		}

		private void InvokeEvent(){

			foreach (var handler in this.keyHandlers.Values)
			{
				if(handler())
					break;
			}
		}

		public bool CheckKeyEvent()
		{
			if(Input.GetKeyDown(key)){
				if(keyHandlers.Count > 0)
					InvokeEvent();
				// A pressed key reports true even when it has no handlers, which still stops
				// KeyHandler's loop.
				return true;
			}
			return false;
		}
	}
}
