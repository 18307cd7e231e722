/*
 * Adds a local file or folder to the repository and then handles the local copy according to the
 * option flags. Execute works on the given entry directly instead of listing it on the server: a
 * file is uploaded, and a folder becomes a project. With Recursive set, a folder's local children
 * go through the base FileSystemInfo overload, which calls this Execute for each one.
 */
using System;
using System.IO;
using System.Collections;
using System.Runtime.InteropServices;

using SybeTor.SCCClient.localhost;

namespace SybeTor.SCCClient
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class Add : Command
	{
		public Add(ServiceProvider Service) : base(Service)
		{
		}
		
		public override String Name
		{
			get 
			{
				return "add";
			}
		}

		public override bool ProcessEntry(Entry entry, CommandOptions options, params object[] args)
		{
			ArrayList result = Execute(entry, options, args);
			return result.Count > 0;
		}

		public override ArrayList Execute(
			Entry entry, CommandOptions options, params object[] args)
		{
			ArrayList result = new ArrayList();
			
			// An invalid entry or an empty repository path gives an empty result, so ProcessEntry
			// then returns false.
			if (!entry.IsValid || entry.Path.Length == 0) return result;

			String comment;
			FileType fileType = FileType.AUTO_DETECT;
			if (args == null || args.Length == 0)
			{
				comment = "";
			}
			else
			{
				// args[0] is the comment and args[1] the file type; the recursive call passes only
				// the comment, so children use AUTO_DETECT.
				comment = (String) args[0];
				if (args.Length > 1) fileType = (FileType) args[1];
			}

			bool doCheckOut = ((CommandOptions.KeepCheckedOut & options) != 0);
			bool updateTimestamps = ((CommandOptions.NotUpdateTimestamps & options) == 0);

			if (entry.IsFile)
			{
				// A file entry with no local file is skipped and not added to the result.
				if (entry.Exists) // is physical file
				{
					long fileTimestamp;

					Stream localStream = 
						new FileStream(
						entry.LocalPath, 
						FileMode.Open, FileAccess.Read, 
						FileShare.Read);
					try
					{
						fileTimestamp = service.Add(entry.Path, localStream, comment, fileType);
					}
					finally
					{
						if (localStream != null) localStream.Close();
					}

					// When the file is kept checked out, DelLocalCopies and MarkReadOnly are
					// ignored, and the checkout timestamp is replaced by the add timestamp unless
					// NotUpdateTimestamps is set.
					if (doCheckOut)
					{
						entry.Timestamp = service.SilentCheckOut(entry.Path, "");
						if (updateTimestamps) entry.Timestamp = fileTimestamp;
					}
					else
					{
						if ((options & CommandOptions.DelLocalCopies) != 0)
						{
							File.Delete(entry.LocalPath); 
						}
						else
						{
							if ((options & CommandOptions.MarkReadOnly) != 0)
							{
								File.SetAttributes(entry.LocalPath, FileAttributes.ReadOnly);
							}

							if (updateTimestamps) entry.Timestamp = fileTimestamp;
						}
					}
					result.Add(entry);
				}
			}
			else
			{
				service.CreateProject(entry.Path, comment);
				
				result.Add(entry);
				
				if (entry.Exists)
				{
					Descriptor desc = Descriptor.GetInstance(entry);
					desc.RepositoryPath = entry.Path;

					if ((options & CommandOptions.Recursive) != 0)
					{
						DirectoryInfo dir = (DirectoryInfo) entry;

						result.AddRange(Execute(dir.GetFileSystemInfos(), options, comment));
					}
				}
			}

			return result;
		}
	}
}
