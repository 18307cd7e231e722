/*
 * Deletes a repository entry through the service, removes a project's local descriptor and, with
 * DelLocalCopies, removes the local file or folder tree. Execute lists only the entry itself,
 * without recursion, and fetches at most one item.
 */
using System;
using System.IO;
using System.Collections;
using System.Runtime.InteropServices;

using SybeTor.SCCClient.localhost;

namespace SybeTor.SCCClient
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class Delete : Command
	{
		public Delete(ServiceProvider Service) : base(Service)
		{
		}
		
		public override String Name
		{
			get 
			{
				return "delete";
			}
		}

		public override bool ProcessEntry(Entry entry, CommandOptions options, params object[] args)
		{
			service.Delete(entry.Path, permanently);
			
			if (!entry.IsFile) // is a project
			{
				Descriptor desc = Descriptor.GetInstance(entry);
				desc.Delete();
			}

			if ((options & CommandOptions.DelLocalCopies) != 0) 
			{
				FileSystemInfo fsi;
				if (entry.IsFile) fsi = (FileInfo) entry;
				else fsi = (DirectoryInfo) entry;
				
				DelTree(new FileSystemInfo[] {fsi});
			}

			return true;
		}
		
		/// <summary>
		/// Files are set to Normal and folders to plain Directory to clear read-only; a folder's
		/// contents are deleted before the folder itself, because a folder must be empty to be
		/// deleted this way.
		/// </summary>
		private void DelTree(FileSystemInfo[] items)
		{
			DirectoryInfo dir;

			foreach (FileSystemInfo item in items)
			{
				if (item is FileInfo) item.Attributes = FileAttributes.Normal;
				else
				{
					item.Attributes = FileAttributes.Directory;
					dir = (DirectoryInfo) item;
					DelTree(dir.GetFileSystemInfos());
				}
				item.Delete();
			}
		}
		
		public override ArrayList Execute(
			Entry entry, CommandOptions options, params object[] args)
		{
			ArrayList result = new ArrayList();
			
			if (entry.IsValid)
			{
				int count = service.OpenList(entry.Path, null, false, ListFilter);
				Iterate(null, Math.Min(1, count), result, options);
			}
			
			return result;
		}

		/// <summary>
		/// False here; Destroy sets it to request permanent deletion.
		/// </summary>
		protected bool permanently;
	}
}
