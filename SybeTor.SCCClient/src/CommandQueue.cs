using System;
using System.Collections;
using System.Threading;
using System.Runtime.InteropServices;

namespace SybeTor.SCCClient
{
	/// <summary>
	/// Arguments for CommandQueue events.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class CommandQueueEventArgs : EventArgs
	{
		/// <summary>
		/// Creates preliminary event arguments.
		/// </summary>
		/// <param name="current">Current command</param>
		public CommandQueueEventArgs(QCommand current)
		{
			this.current = current;
		}

		/// <summary>
		/// Creates event arguments for AfterExecute event.
		/// </summary>
		/// <param name="current">Current command</param>
		/// <param name="entries">Executed command entries.</param>
		public CommandQueueEventArgs(QCommand current, ArrayList entries)
		{
			this.current = current;
			this.entries = entries;
		}

		/// <summary>
		/// Creates event arguments for Error event.
		/// </summary>
		/// <param name="current">Current command</param>
		/// <param name="error">Exception.</param>
		public CommandQueueEventArgs(QCommand current, Exception error)
		{
			this.current = current;
			this.error = error;
		}

		/// <summary>
		/// Current command
		/// </summary>
		public QCommand CurrentCommand
		{
			get
			{
				return current;
			}
		}

		/// <summary>
		/// Executed command entries.
		/// </summary>
		public ArrayList Entries
		{
			get
			{
				// Never returns null.
				return entries == null ? new ArrayList() : entries;
			}
		}

		/// <summary>
		/// Exception.
		/// </summary>
		public Exception Error
		{
			get
			{
				return error;
			}
		}

		ArrayList entries;
		Exception error;
		QCommand current;
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public class CommandQueue : IDisposable
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public CommandQueue()
		{
			queue = new Queue();
			DoProcess = new ThreadStart(Run);
			DoCheckActive = new FetchedEntryEventHandler(CheckActive);
		}

		/// <summary>
		/// Adds new QCommand to the queue of command to execute.
		/// </summary>
		public void Add(QCommand qCommand)
		{
			// The worker thread exits once the queue is empty, so a later Add starts a new one.
			if (disposed) throw new ObjectDisposedException("CommandQueue");
			if (qCommand == null) throw new ArgumentNullException("qCommand", "Method Add requires a non null value of qCommand");

			// The worker ends under the same lock once it finds the queue empty, so a command added
			// here is either taken by it or starts a new worker.
			lock (queue)
			{
				queue.Enqueue(qCommand);

				if (!isActive)
				{
					thread = new Thread(DoProcess);
					isActive = true;
					thread.Start();
				}
			}
		}

		/// <summary>
		/// Is fired before first command in queue is executed.
		/// </summary>
		public event CommandQueueEventHandler OnStart;
		/// <summary>
		/// Is fired after queue is finished.
		/// </summary>
		public event CommandQueueEventHandler OnFinish;
		/// <summary>
		/// Is fired when processing cause an error.
		/// </summary>
		public event CommandQueueEventHandler OnError;

		/// <summary>
		/// OnEntries event handler.
		/// </summary>
		public FetchedEntryEventHandler OnFetchEntries;

		/// <summary>
		/// Destructor.
		/// </summary>
		~CommandQueue()
		{
			Dispose(false);
		}

		/// <summary>
		/// Disposes all resources.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Disposes resources allocated by the queue object.
		/// </summary>
		/// <param name="disposing">
		/// Flag to dispose managed resources.<br/>
		/// Do not reset references to other objects if this flag is false.
		/// </param>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					Stop();
				}
			}
			disposed = true;
		}

		/// <summary>
		/// Stops all queue procesing by clearing the queue and terminating a thread.
		/// </summary>
		public void Stop()
		{
			// Clearing isActive makes CheckActive return false, which ends any fetch loop. The
			// thread is then aborted and joined.
			lock (queue)
			{
				queue.Clear();
				isActive = false;
				if (thread != null && thread.IsAlive)
				{
					thread.Abort();
					thread.Join();
					thread = null;
				}
			}
		}

		/// <summary>
		/// Runs on the worker thread, so OnStart, OnFinish and OnError are raised there, not on the
		/// UI thread.
		/// </summary>
		private void Run()
		{
			try
			{
				while (isActive)
				{
					QCommand qCommand = null;

					lock(queue)
					{
						if (queue.Count > 0) qCommand = queue.Dequeue() as QCommand;
						else isActive = false;
					}

					int itemSize = qCommand != null ? qCommand.entries.Count : 0;
					
					// A dequeued command with no entries stops the worker like an empty queue;
					// later commands wait for the next Add.
					if (itemSize == 0) break;

					Command command = qCommand.command;
					// Hooked only while this command runs, so Stop can cancel its fetch loop; the
					// finally block unhooks it, so a reused command is not hooked twice.
					command.FetchedEntries += DoCheckActive;
					
					try
					{
						if (OnStart != null) OnStart(this, new CommandQueueEventArgs(qCommand));

						Entry[] entries = (Entry[]) qCommand.entries.ToArray(typeof(Entry));

						ArrayList foundEntries = command.Execute(entries, qCommand.options, qCommand.args);

						if (OnFinish != null) OnFinish(this, new CommandQueueEventArgs(qCommand, foundEntries));
					}
					catch (ThreadAbortException e)
					{
						queue.Clear();

						throw e;
					}
					catch (Exception e)
					{
						// After an error the remaining commands are dropped, and the loop then
						// ends on the empty queue. A web call hands on an abort wrapped in a
						// WebException; Stop has cleared isActive and the queue then, and it is no
						// error. Otherwise the queue is cleared under the lock that Add takes.
						if (isActive)
							lock (queue)
							{
								queue.Clear();
							}

						if (OnError != null && isActive) OnError(this, new CommandQueueEventArgs(qCommand, e));
					}
					finally
					{
						command.FetchedEntries -= DoCheckActive;
					}
				}
			}
			catch 
			{}
			finally
			{
				// Resets on every exit, including abort, so the next Add can start a thread; a
				// worker that Add has already replaced leaves the new one running.
				if (thread == Thread.CurrentThread) isActive = false;
			}
		}

		private bool CheckActive(Command command, IEntry[] entries, int totalSize)
		{
			if (!isActive) return false;
			
			// A false return from the handler ends the current command's fetch loop.
			return OnFetchEntries == null ? true : OnFetchEntries(command, entries, totalSize);
		}

		private Queue queue;
		private bool disposed = false;
		private bool isActive = false;
		internal FetchedEntryEventHandler DoCheckActive;
		private ThreadStart DoProcess;
		private Thread thread;
	}
}
