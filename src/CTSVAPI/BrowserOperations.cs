/*
 * Declares the browsing contract that WCF exposes. It covers searches for concepts by designation
 * or property text, reads of a whole concept or of its designations and properties, expansion of a
 * concept along a relationship, and the service's identity. Each FaultContract names a fault
 * detail type from the DTO namespace that the operation may send, and the client receives it as
 * FaultException<T>. Searches and expansions also take a timeout and a sizeLimit; the tests show
 * that sizeLimit 0 returns every match.
 */
using System.ServiceModel;
using MinoTia.EVS.CTSVAPI.DTO;

namespace MinoTia.EVS.CTSVAPI
{
	[ServiceContract]
	public interface BrowserOperations
	{
		/// <summary>
		/// The tests expect the three names of VAPI_CONSTS.supportedMatchAlgorithms, and expect a
		/// matchAlgorithm_code such as "soundsLike" to give UnknownMatchAlgorithm.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(UnexpectedError))]
		string[] getSupportedMatchAlgorithms();

		[OperationContract]
		[FaultContract(typeof(TimeoutError))]
		[FaultContract(typeof(UnexpectedError))]
		CodeSystemIdAndVersions[] getSupportedCodeSystems(int timeout, int sizeLimit);

		/// <summary>
		/// matchText is compared with each concept's designation text, not with its code. The tests
		/// show three things: an empty matchText gives BadlyFormedMatchText, activeConceptsOnly
		/// drops inactive concepts, and a null language_code is accepted.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(UnknownCodeSystem))]
		[FaultContract(typeof(UnknownLanguageCode))]
		[FaultContract(typeof(UnknownMatchAlgorithm))]
		[FaultContract(typeof(BadlyFormedMatchText))]
		[FaultContract(typeof(TimeoutError))]
		[FaultContract(typeof(UnexpectedError))]
		ConceptId[] lookupConceptCodesByDesignation(string codeSystem_id, string matchText, string matchAlgorithm_code, string language_code,
			bool activeConceptsOnly, int timeout, int sizeLimit);

		/// <summary>
		/// properties and mimeTypes narrow the search. The tests show that null for either leaves
		/// that filter off, and that an unknown mime type comes back as UnknownPropertyCode
		/// carrying the mime type.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(UnknownCodeSystem))]
		[FaultContract(typeof(UnknownLanguageCode))]
		[FaultContract(typeof(UnknownMatchAlgorithm))]
		[FaultContract(typeof(UnknownPropertyCode))]
		[FaultContract(typeof(BadlyFormedMatchText))]
		[FaultContract(typeof(TimeoutError))]
		[FaultContract(typeof(UnexpectedError))]
		ConceptId[] lookupConceptCodesByProperty(string codeSystem_id, string matchText, string matchAlgorithm_code, string language_code,
			bool activeConceptsOnly, string[] properties, string[] mimeTypes, int timeout, int sizeLimit);

		[OperationContract]
		[FaultContract(typeof(UnknownCodeSystem))]
		[FaultContract(typeof(UnknownConceptCode))]
		[FaultContract(typeof(UnexpectedError))]
		CompleteCodedConceptDescription lookupCompleteCodedConcept(ConceptId concept_id);

		[OperationContract]
		[FaultContract(typeof(UnknownCodeSystem))]
		[FaultContract(typeof(UnknownConceptCode))]
		[FaultContract(typeof(UnknownLanguageCode))]
		[FaultContract(typeof(UnknownMatchAlgorithm))]
		[FaultContract(typeof(UnknownPropertyCode))]
		[FaultContract(typeof(UnexpectedError))]
		ConceptDesignation[] lookupDesignations(ConceptId concept_id, string matchText, string matchAlgorithm_code, string language_code);

		[OperationContract]
		[FaultContract(typeof(UnknownCodeSystem))]
		[FaultContract(typeof(UnknownConceptCode))]
		[FaultContract(typeof(UnknownLanguageCode))]
		[FaultContract(typeof(UnknownMatchAlgorithm))]
		[FaultContract(typeof(UnknownPropertyCode))]
		[FaultContract(typeof(UnexpectedError))]
		ConceptProperty[] lookupProperties(ConceptId concept_id, string[] properties, string matchText, string matchAlgorithm_code,
			string language_code, string[] mimeTypes);

		/// <summary>
		/// source_to_target picks the direction in which relationship_code is followed from
		/// concept_id. directRelationsOnly limits the result to codes one step away.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(UnknownCodeSystem))]
		[FaultContract(typeof(UnknownConceptCode))]
		[FaultContract(typeof(UnknownLanguageCode))]
		[FaultContract(typeof(UnknownRelationshipCode))]
		[FaultContract(typeof(TimeoutError))]
		[FaultContract(typeof(UnexpectedError))]
		RelatedCode[] lookupCodeExpansion(ConceptId concept_id, string relationship_code, bool source_to_target, bool directRelationsOnly,
			string designationLanguage_Code, int timeout, int sizeLimit);

		/// <summary>
		/// in0 is the ExpansionContext bytes of a RelatedCode from an earlier expansion, passed
		/// back to continue from that code.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(InvalidExpansionContext))]
		[FaultContract(typeof(UnknownCodeSystem))]
		[FaultContract(typeof(UnknownConceptCode))]
		[FaultContract(typeof(UnknownLanguageCode))]
		[FaultContract(typeof(UnknownRelationshipCode))]
		[FaultContract(typeof(TimeoutError))]
		[FaultContract(typeof(UnexpectedError))]
		RelatedCode[] expandCodeExpansionContext(byte[] in0);

		/// <summary>
		/// The tests expect VAPI_CONSTS.BROWSER_SERVICE_NAME, CURRENT_VERSION and
		/// BROWSER_DESCRIPTION from these three operations.
		/// </summary>
		[OperationContract]
		string getServiceName();

		[OperationContract]
		string getServiceVersion();

		[OperationContract]
		string getServiceDescription();

		/// <summary>
		/// The tests expect Minor to be 1.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(UnexpectedError))]
		CTSVersionId getCTSVersion();
	}
}
