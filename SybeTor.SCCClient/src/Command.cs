/*
 * Base class for the repository commands. It lists an entry on the server, fetches the listed
 * items in batches and runs ProcessEntry on each, collecting those for which it returns true.
 * Execute(Entry) calls OpenList before Iterate calls Fetch for that list. The FetchedEntries
 * callback receives the total before the first batch and each batch's accepted entries after it,
 * and returning false stops the loop. Subclasses override ProcessEntry and Name, and some also
 * override Execute(Entry).
 */
using System;
using System.IO;
using System.Collections;
using System.Runtime.InteropServices;

using SybeTor.SCCClient.localhost;

namespace SybeTor.SCCClient
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class Command : IDisposable
	{
		#region Public

		public Command(ServiceProvider Service)
		{
			service = Service;
		}

		~Command()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					service = null;
				}
			}
			disposed = true;
		}

		/// <summary>
		/// Any exception from the service's Abort is swallowed, so calling Abort does not throw.
		/// </summary>
		public void Abort()
		{
			try
			{
				service.Abort();
			}
			catch {}
		}

		/// <summary>
		/// The default accepts every entry without doing anything.
		/// </summary>
		public virtual bool ProcessEntry(Entry entry, CommandOptions options, params object[] args)
		{
			return true;
		}

		public ArrayList Execute(
			Entry[] entries, CommandOptions options, params object[] args)
		{
			// Only this overload checks for disposal.
			if (disposed) throw new ObjectDisposedException(ToString(), "Object disposed");

			ArrayList result = new ArrayList();

			foreach (Entry entry in entries)
			{
				result.AddRange(Execute(entry, options, args));
			}

			return result;
		}


		public virtual ArrayList Execute(
			Entry entry, CommandOptions options, params object[] args)
		{
			ArrayList result = new ArrayList();

			if (entry.IsValid && entry.Path.Length > 0)
			{
				bool isRecursive = ((CommandOptions.Recursive & options) != 0);
				
				int count = service.OpenList(entry.Path, null, isRecursive, ListFilter);
				Iterate(entry, count, result, options, args);
			}

			return result;
		}
		
		public ArrayList Execute(
			FileSystemInfo[] files, CommandOptions options, params object[] args)
		{
			if (files == null) return new ArrayList();

			ArrayList result = new ArrayList();

			foreach (FileSystemInfo file in files)
			{
				result.AddRange(Execute(file, options, args));
			}

			return result;
		}

		protected virtual void Iterate(
			Entry root, int count, ArrayList entries, CommandOptions options, params object[] args)
		{
			int total = count;
			
			if (FetchedEntries != null && !FetchedEntries(this, null, total)) return;

			// Each batch holds at most PackageSize items: with 12 listed and PackageSize 5, Fetch
			// asks for 5, 5, then 2. An empty batch ends the loop early.
			while (count > 0)
			{
				IEntry[] items = service.Fetch(Math.Min(PackageSize, count));
				int fetchedCount= items.Length;
				if (fetchedCount == 0) break;

				count -= fetchedCount;

				ArrayList foundItems = new ArrayList();
				foreach (IEntry entry in items)
				{
					Entry concreteEntry = (Entry) entry;
					concreteEntry.SetLocalPathRelativeTo(root);
					
					if (ProcessEntry(concreteEntry, options, args))
					{
						foundItems.Add(concreteEntry);
						entries.Add(concreteEntry);
					}
				}
				
				items = (IEntry[]) foundItems.ToArray(typeof(IEntry));
				foundItems = null;

				if (FetchedEntries != null && !FetchedEntries(this, items, total)) break;
			}
		}
		
		internal ServiceProvider service;
		public FetchedEntryEventHandler FetchedEntries;

		public virtual String Name
		{
			get 
			{
				return "";
			}
		}

		/// <summary>
		/// Static, so a change here affects every command.
		/// </summary>
		public static int PackageSize = 5;
		#endregion

		#region Protected

		protected FilterOptions ListFilter = FilterOptions.FOLDER | FilterOptions.FILE | 
			FilterOptions.BINARY | FilterOptions.SHARED | FilterOptions.CHECKED;

		#endregion

		#region Private

		private bool disposed = false;

		#endregion
	}
}
