/*
 * Works like Delete but with permanently set to true and DELETED added to the list filter, so
 * entries that are already deleted are listed too.
 */
using System;
using System.Runtime.InteropServices;

using SybeTor.SCCClient.localhost;

namespace SybeTor.SCCClient
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class Destroy : Delete
	{
		public Destroy(ServiceProvider Service) : base(Service)
		{
			permanently = true;
			ListFilter |= FilterOptions.DELETED;
		}
		
		public override String Name
		{
			get 
			{
				return "destroy";
			}
		}
	}
}
