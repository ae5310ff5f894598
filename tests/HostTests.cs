/*
 * Opens the real service hosts and calls each one through a channel, checking that both results
 * and typed fault details survive the wire. hosts[0] serves the browser operations and hosts[1]
 * the runtime ones.
 */
using System.ServiceModel;
using MinoTia.EVS.CTSVAPI;
using MinoTia.EVS.CTSVAPI.DTO;
using Xunit;

namespace MinoTia.EVS.CTSService.Tests
{
	[Collection("vocabulary")]
	public class HostTests
	{
		static T Client<T>(ServiceHost host)
		{
			// Each call builds a new channel to the host's first endpoint over a default
			// BasicHttpBinding.
			return new ChannelFactory<T>(new BasicHttpBinding(), host.Description.Endpoints[0].Address).CreateChannel();
		}

		[Fact]
		public void BothServicesAnswerThroughTheirEndpoints()
		{
			ServiceHost[] hosts = Program.OpenHosts();
			try
			{
				Assert.Equal(2, Client<BrowserOperations>(hosts[0]).getSupportedCodeSystems(0, 0).Length);
				FaultException<UnknownCodeSystem> fault = Assert.Throws<FaultException<UnknownCodeSystem>>(
					() => Client<RuntimeOperations>(hosts[1]).lookupCodeSystemInfo("CSX", null));
				Assert.Equal("CSX", fault.Detail.CodeSystem_id);
				// A timeout beyond Thread.Join's range fails in Worker with an untyped exception.
				Assert.IsType<FaultException>(Assert.ThrowsAny<FaultException>(() => Client<BrowserOperations>(hosts[0])
					.lookupConceptCodesByDesignation("CS1", "arm", "containsIgnoreCase", null, false, 3000000, 0)));
			}
			finally
			{
				// Runs even when an assertion fails, so no host is left open.
				foreach (ServiceHost host in hosts)
					host.Close();
			}
		}
	}
}
