/*
 * Declares the runtime contract: checking whether a concept code is valid, reading one designation
 * of a concept, testing whether two codes are related, and describing a code system. Its identity
 * operations and getSupportedCodeSystems have the same signatures as in BrowserOperations. Each
 * FaultContract names a fault detail that a client may receive as FaultException<T>.
 */
using System.ServiceModel;
using MinoTia.EVS.CTSVAPI.DTO;

namespace MinoTia.EVS.CTSVAPI
{
	[ServiceContract]
	public interface RuntimeOperations
	{
		[OperationContract]
		[FaultContract(typeof(UnknownCodeSystem))]
		[FaultContract(typeof(CodeSystemNameIdMismatch))]
		[FaultContract(typeof(UnexpectedError))]
		CodeSystemInfo lookupCodeSystemInfo(string codeSystem_id, string codeSystem_name);

		[OperationContract]
		[FaultContract(typeof(TimeoutError))]
		[FaultContract(typeof(UnexpectedError))]
		CodeSystemIdAndVersions[] getSupportedCodeSystems(int timeout, int sizeLimit);

		/// <summary>
		/// activeConceptsOnly decides whether an inactive concept still counts as valid.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(UnknownCodeSystem))]
		[FaultContract(typeof(UnexpectedError))]
		bool isConceptIdValid(ConceptId concept_id, bool activeConceptsOnly);

		/// <summary>
		/// Answers with the text and its language together. The declared faults include
		/// NoApplicableDesignationFound, which carries the concept and the language asked for.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(UnknownCodeSystem))]
		[FaultContract(typeof(UnknownConceptCode))]
		[FaultContract(typeof(UnknownLanguageCode))]
		[FaultContract(typeof(NoApplicableDesignationFound))]
		[FaultContract(typeof(UnexpectedError))]
		StringAndLanguage lookupDesignation(ConceptId concept_id, string language_code);

		[OperationContract]
		[FaultContract(typeof(UnknownCodeSystem))]
		[FaultContract(typeof(UnknownConceptCode))]
		[FaultContract(typeof(UnknownRelationshipCode))]
		[FaultContract(typeof(UnknownRelationQualifier))]
		[FaultContract(typeof(UnexpectedError))]
		bool areCodesRelated(string codeSystem_id, string source_code, string target_code, string relationship_code,
			string[] relationQualifiers, bool directRelationsOnly);

		[OperationContract]
		string getServiceName();

		[OperationContract]
		string getServiceVersion();

		[OperationContract]
		string getServiceDescription();

		[OperationContract]
		[FaultContract(typeof(UnexpectedError))]
		CTSVersionId getCTSVersion();
	}
}
