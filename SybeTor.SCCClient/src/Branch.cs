/*
 * Branches a single file entry on the server, using the comment from args[0] or an empty one;
 * folder entries return false, so the base listing loop leaves them out of its result.
 */
using System;
using System.Runtime.InteropServices;

using SybeTor.SCCClient.localhost;

namespace SybeTor.SCCClient
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class Branch : Command
	{
		public Branch(ServiceProvider Service) : base(Service)
		{
		}
		
		public override String Name
		{
			get 
			{
				return "branch";
			}
		}

		public override bool ProcessEntry(Entry entry, CommandOptions options, params object[] args)
		{
			if (!entry.IsFile) return false;

			String comment =
				(args != null && args.Length > 0) ? (String) args[0] : "";

			service.Branch(entry.Path, comment);

			return true;
		}
	}
}
