/*
 * Type-keyed event bus held in one scene object. Raising an event calls the delegates stored under
 * the event's runtime type. Each typed listener is wrapped in an untyped delegate that casts back
 * to T. A lookup table maps the original delegate to its wrapper so removal can find it. The
 * static entry points go through Instance, which finds or creates the object on first use; it
 * returns null during quitting when none exists, and the calls then do nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Prinelix.Events
{
	public class EventManager : MonoBehaviour
	{
		public delegate void EventDelegate<T>(T e) where T : IEvent;
		private delegate void EventDelegate(IEvent e);

		private static EventManager _Instance;

		private Dictionary<Type, EventDelegate> delegates = new Dictionary<Type, EventDelegate>();
		/// <summary>
		/// Maps each registered typed delegate to the wrapper built for it, so RemoveListener_
		/// subtracts the very same wrapper instance.
		/// </summary>
		private Dictionary<Delegate, EventDelegate> delegateLookup = new Dictionary<Delegate, EventDelegate>();

		public static EventManager Instance
		{
			get
			{
				if (!_Instance)
				{
					_Instance = FindObjectOfType(typeof(EventManager)) as EventManager;
					if (!_Instance && !Game.IsQuitting)
					{
						_Instance = new GameObject("~EventManager").AddComponent<EventManager>();
						_Instance.transform.SetAsFirstSibling();
						_Instance.transform.position = Vector3.zero;
						_Instance.transform.rotation = Quaternion.identity;
					}
				}

				return _Instance;
			}
		}

		public static void AddListener<T>(EventDelegate<T> del) where T : IEvent
		{
			Instance?.AddListener_<T>(del);
		}

		public static void RemoveListener<T>(EventDelegate<T> del) where T : IEvent
		{
			Instance?.RemoveListener_<T>(del);
		}

		public static void RaiseEvent<T>(T e) where T : IEvent
		{
			if(Instance)
				Instance.RaiseEvent_<T>(e);
		}
		
		private void Awake()
		{
			// Destroys itself when Instance already points at another manager; Awake never sets
			// _Instance, which only the Instance getter assigns.
			if (_Instance != null && _Instance != this)
			{
				Destroy(gameObject);
			}
		}

		private void AddListener_<T>(EventDelegate<T> del) where T : IEvent
		{
			// Adding an already registered delegate does nothing, so it is never invoked twice for
			// one event.
			if (delegateLookup.ContainsKey(del))
			{
				return;
			}

			// The cast is valid because wrappers are stored under typeof(T) and RaiseEvent_ looks
			// them up by the event's exact runtime type.
			EventDelegate internalDelegate = (e) => del((T)e);
			delegateLookup[del] = internalDelegate;

			EventDelegate tempDel;
			if (delegates.TryGetValue(typeof(T), out tempDel))
			{
				delegates[typeof(T)] = tempDel += internalDelegate;
			}
			else
			{
				delegates[typeof(T)] = internalDelegate;
			}
		}
		public void RemoveListener_<T>(EventDelegate<T> del) where T : IEvent
		{
			EventDelegate internalDelegate;
			if (delegateLookup.TryGetValue(del, out internalDelegate))
			{
				EventDelegate tempDel;
				if (delegates.TryGetValue(typeof(T), out tempDel))
				{
					tempDel -= internalDelegate;
					// When the last wrapper for a type is removed the combined delegate becomes
					// null, and the key is dropped instead of holding null.
					if (tempDel == null)
					{
						delegates.Remove(typeof(T));
					}
					else
					{
						delegates[typeof(T)] = tempDel;
					}
				}

				delegateLookup.Remove(del);
			}
		}

		private void RaiseEvent_<T>(T e) where T : IEvent
		{
			EventDelegate del;
			// Lookup uses the runtime type, not T, so listeners registered for a base class or
			// interface are not called for derived events.
			if (delegates.TryGetValue(e.GetType(), out del))
			{
				del.Invoke(e);
			}
		}
	}

	public class MainMenuOpenedEvent : IEvent
	{
		public readonly bool Opened;

		public MainMenuOpenedEvent(bool opened)
		{
			this.Opened = opened;
		}
	}

	public class OptionsAppliedEvent : IEvent
	{
		public OptionsAppliedEvent()
		{
		}
	}

	public class LoadingProgressChangedEvent : IEvent
	{
		public readonly string LoadingMessage;

		public LoadingProgressChangedEvent(string message)
		{
			LoadingMessage = message;
		}
	}

	public class FreezePlayerEffectsEvent : IEvent
	{
		public readonly bool Freeze;

		public FreezePlayerEffectsEvent(bool freeze)
		{
			this.Freeze = freeze;
		}
	}

	public class CraftingStateChanged : IEvent
	{
		public readonly Crafting.CrafterState State;

		public CraftingStateChanged(Crafting.CrafterState state)
		{
			this.State = state;
		}
	}

	public class PlayAudioEvent : IEvent
	{
		public readonly AudioClip Clip;

		public PlayAudioEvent(AudioClip clip)
		{
			this.Clip = clip;
		}
	}

	public class GameOverEvent : IEvent
	{
		public readonly IList<string> Cause;
		
		public GameOverEvent(IList<string> cause)
		{
			this.Cause = cause;
		}
	}
}
