/*
 * Checks entries out to the local tree, first creating the local folder when the entry's
 * descriptor does not exist yet. For a file, content is downloaded only when the entry is not
 * synchronized; otherwise a silent checkout only marks it on the server. Folders just record their
 * repository path and return false, so they are left out of the result.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using SybeTor.SCCClient.localhost;
using SybeTor.Utils;

namespace SybeTor.SCCClient
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class CheckOut : Command
	{
		public CheckOut(ServiceProvider Service) : base(Service)
		{
			// Unlike the base filter, this one leaves out FilterOptions.CHECKED.
			ListFilter = FilterOptions.FOLDER | FilterOptions.FILE |
				FilterOptions.BINARY | FilterOptions.SHARED;
		}

		public override String Name
		{
			get 
			{
				return "check out";
			}
		}

		public override bool ProcessEntry(Entry entry, CommandOptions options, params object[] args)
		{
			if (entry.IsCloaked) return false;
			
			Descriptor desc = Descriptor.GetInstance(entry);
			if (!desc.Exists) Directory.CreateDirectory(entry.IsFile ? entry.Parent : entry.LocalPath);

			if (entry.IsFile)
			{
				FileAttributes attr;

				long fileTimestamp;
				
				String comment =
					(args != null && args.Length > 0) ? args[0] as String : "";

				if (entry.Exists)
				{
					attr = File.GetAttributes(entry.LocalPath);
					// ReadOnly is removed from the saved attributes so the checked-out copy ends
					// up writable; Normal is set first so FileMode.Create can overwrite the file.
					attr &= (~FileAttributes.ReadOnly);
					File.SetAttributes(entry.LocalPath, FileAttributes.Normal);
				}
				else attr = FileAttributes.Normal;

				if (!entry.IsSynchronized)
				{
					Stream fromVSS = service.CheckOut(entry.Path, comment, out fileTimestamp);
					try
					{
						Stream localStream = new FileStream(entry.LocalPath, FileMode.Create);
						try
						{
							StreamHelper.DoCopy(fromVSS, localStream);
						}
						finally
						{
							if (localStream != null) localStream.Close();
						}
					}
					finally
					{
						if (fromVSS != null) fromVSS.Close();
					}
				}
				else fileTimestamp = service.SilentCheckOut(entry.Path, comment);

				File.SetAttributes(entry.LocalPath, attr);

				entry.Timestamp = ((options & CommandOptions.SetCurrentTime) == 0) ? fileTimestamp :
					DateTime.Now.ToFileTime();
				
				entry.UpdateCheckoutState(true);
				
				return true;
			}
			else
			{
				desc.RepositoryPath = entry.Path;
				return false;
			}
		}
	}
}
