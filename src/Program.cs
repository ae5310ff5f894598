using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;

namespace MinoTia.EVS.CTSService
{
	/// <summary>The start: serves both services at the endpoints that App.config gives them until the process is ended.</summary>
	public static class Program
	{
		public static ServiceHost[] OpenHosts()
		{
			ServiceHost[] hosts = { new ServiceHost(typeof(VocabularyBrowsingImpl)), new ServiceHost(typeof(VocabularyRuntimeImpl)) };
			foreach (ServiceHost host in hosts)
			{
				host.Open();
				foreach (ServiceEndpoint endpoint in host.Description.Endpoints)
					Console.WriteLine(endpoint.Contract.Name + " at " + endpoint.Address);
			}
			return hosts;
		}

		public static void Main()
		{
			OpenHosts();
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
