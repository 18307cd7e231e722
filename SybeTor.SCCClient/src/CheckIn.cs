/*
 * Checks in files that the current client has checked out, uploading local content only when the
 * entry is not synchronized and otherwise just undoing the checkout. Each listed entry reaches
 * ProcessEntry from the base class's listing loop. Afterwards the local file is deleted, marked
 * read-only or restored to its saved attributes, and its timestamp is taken from the server or the
 * clock.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using SybeTor.SCCClient.localhost;

namespace SybeTor.SCCClient
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class CheckIn : Command
	{
		public CheckIn(ServiceProvider Service) : base(Service)
		{
			ListFilter = FilterOptions.FOLDER | FilterOptions.FILE |
				FilterOptions.BINARY | FilterOptions.SHARED | FilterOptions.CHECKED;
		}
		
		public override String Name
		{
			get 
			{
				return "check in";
			}
		}

		public override bool ProcessEntry(Entry entry, CommandOptions options, params object[] args)
		{
			if (entry.IsCloaked || !entry.IsFile || !entry.Exists || !entry.IsCheckedBy(service.Client.Name)) return false;
			
			long fileTimestamp;

			FileAttributes attr = File.GetAttributes(entry.LocalPath);
			// Attributes are cleared so a read-only copy can be read and later deleted; the saved
			// value is put back unless DelLocalCopies or MarkReadOnly takes effect instead.
			File.SetAttributes(entry.LocalPath, FileAttributes.Normal);
			
			bool doCheckOut = ((CommandOptions.KeepCheckedOut & options) != 0);

			if (!entry.IsSynchronized)
			{
				String comment =
					(args != null && args.Length > 0) ? (String) args[0] : "";

				Stream localStream = 
					new FileStream(
					entry.LocalPath, 
					FileMode.Open, FileAccess.Read, 
					FileShare.Read);
				try
				{
					fileTimestamp = service.CheckIn(entry.Path, localStream, comment);
				}
				finally
				{
					if (localStream != null) localStream.Close();
				}

				if (doCheckOut) service.SilentCheckOut(entry.Path, "");
			}
			else
			{
				// Unchanged content is not uploaded: without KeepCheckedOut the checkout is undone
				// and its timestamp used, and with it the entry keeps its own timestamp.
				if (!doCheckOut) fileTimestamp = service.SilentUndoCheckOut(entry.Path);
				else fileTimestamp = entry.Timestamp;
			}

			if (!doCheckOut && ((options & CommandOptions.DelLocalCopies) != 0))
			{
				File.Delete(entry.LocalPath); 
			}
			else
			{
				if (!doCheckOut && ((options & CommandOptions.MarkReadOnly) != 0))
				{
					File.SetAttributes(entry.LocalPath, FileAttributes.ReadOnly);
				}
				else File.SetAttributes(entry.LocalPath, attr);

				if ((options & CommandOptions.SetCurrentTime) == 0) 
					entry.Timestamp = fileTimestamp;
				else
					entry.Timestamp = DateTime.Now.ToFileTime();
			}

			// A file kept checked out stays checked out by this user.
			entry.UpdateCheckoutState(doCheckOut);

			return true;
		}
	}
}
