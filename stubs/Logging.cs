// Stand-in for the maker's logging library IxraRiaFunctions.Logging, which cannot be had here:
// only the members GaltaZo calls, keeping the entries in memory.
using System.Collections.Generic;

namespace IxraRiaFunctions.Logging
{
	public enum EnumLogLevel
	{
		ThreadSave
	}

	public class Log
	{
		private readonly List<string> _entries = new List<string> ();
		private readonly object _lock = new object ();

		public bool IsCancel { get; set; }

		public int Count {
			get { return _entries.Count; }
		}

		public void Add (string message)
		{
			_entries.Add (message);
		}

		/// <summary>
		/// A ThreadSave entry is added under a lock.
		/// </summary>
		public void Add (string message, EnumLogLevel level)
		{
			lock (_lock)
				Add (message);
		}

		public override string ToString ()
		{
			return string.Join (System.Environment.NewLine, _entries);
		}
	}
}
