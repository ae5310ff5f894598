namespace MinoTia.EVS.CTSVAPI
{
	public static class VAPI_CONSTS
	{
		/// <summary>
		/// The match algorithms that the database's TEXT_MATCHES function implements, under the same
		/// names; each compares without regard to case.
		/// </summary>
		public static readonly string[] supportedMatchAlgorithms = { "equalsIgnoreCase", "startsWithIgnoreCase", "containsIgnoreCase" };

		/// <summary>The property code under which the database keeps a concept's designations.</summary>
		public const string designationCode = "designation";

		/// <summary>How many levels an expansion that is not direct goes down.</summary>
		public const int MAX_LEVEL = 10;

		public const string BROWSER_SERVICE_NAME = "CTS Browser Service - minotia";
		public const string CURRENT_VERSION = "v 0.01";
		public const string BROWSER_DESCRIPTION = "browser service Description";
	}
}
