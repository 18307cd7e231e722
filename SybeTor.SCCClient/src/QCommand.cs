/*
 * Bundles a command with the entries, arguments and options it will later run on, so a queue can
 * execute it through Command.Execute with the entries as an array.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SybeTor.SCCClient
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class QCommand
	{
		public QCommand(Command command, params object[] args)
		{
			this.command = command;
			this.entries = new ArrayList();
			this.args = args;
		}

		public QCommand(Command command, Entry entry, params object[] args)
		{
			this.command = command;
			this.entries = new ArrayList();
			this.args = args;
			entries.Add(entry);
		}

		/// <summary>
		/// Keeps the caller's list itself, so later changes to that list show up here.
		/// </summary>
		public QCommand(Command command, ArrayList entries, params object[] args)
		{
			this.command = command;
			this.entries = entries;
			this.args = args;
		}

		/// <summary>
		/// Adds entry to queue of entries.
		/// </summary>
		public void Add(Entry entry)
		{
			entries.Add(entry);
		}

		/// <summary>
		/// Command
		/// </summary>
		public Command Command
		{
			get
			{
				return command;
			}
		}

		/// <summary>
		/// Queue of entries to process.
		/// </summary>
		public string[] Entries
		{
			get
			{
				// Returns the repository path of each entry, in list order.
				String[] result = new String[entries.Count];

				for (int i = 0, n = result.Length; i < n; i++)
				{
					Entry entry = entries[i] as Entry;
					result[i] = entry.Path;
				}

				return result;
			}
		}

		internal Command command;
		internal ArrayList entries;

		/// <summary>
		/// Zero means no option flags are set.
		/// </summary>
		public CommandOptions options = 0;

		internal object[] args;

		/// <summary>
		/// A value for the caller; this class does not read it.
		/// </summary>
		public object Tag = null;
	}
}
