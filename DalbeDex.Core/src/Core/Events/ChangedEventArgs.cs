/*
 * Defines two event argument types: one carries the old and new value of a change, the other a
 * single value.
 */
using System;

namespace DalbeDex.Core.Events
{
	public class ChangedEventArgs<T> : EventArgs
	{
		public ChangedEventArgs(T oldValue, T newValue)
		{
			OldValue = oldValue;
			NewValue = newValue;
		}


		public T OldValue { get; }
		public T NewValue { get; }
	}


	public class EventArgs<T> : EventArgs
	{
		/// <summary>
		/// The setter is public, so a handler can replace the value it was given.
		/// </summary>
		public T Value { get; set; }

		public EventArgs(T value)
		{
			Value = value;
		}
	}
}
