/*
 * Declares the messages of both service contracts: request and answer classes, list types that
 * derive from List<T>, and the fault details named in the FaultContract attributes. The classes
 * hold no logic. A concept is addressed by a ConceptId that pairs a code system id with a code.
 * Answers nest these classes; for example, CompleteCodedConceptDescription nests lists of
 * designations, properties and relationships.
 */
using System.Collections.Generic;

namespace MinoTia.EVS.CTSVAPI.DTO
{
	// Data sent to and from the services. Plain classes: every public field is part of the message.

	public class ConceptId
	{
		public string CodeSystem_id;
		public string Concept_code;
	}

	public class CodeSystemIdAndVersions
	{
		public string CodeSystem_id;
		public string CodeSystem_name;
		public string Copyright;
		public ListOfString CodeSystem_versions;
	}

	public class CodeSystemInfo
	{
		public CodeSystemIdAndVersions CodeSystem;
		public string FullName;
		public ListOfString SupportedLanguages;
		public ListOfString SupportedRelations;
		public ListOfString SupportedProperties;
		public ListOfString SupportedMimeTypes;
		public ListOfString SupportedRelationQualifiers;
	}

	public class StringAndLanguage
	{
		public string Language_code;
		public string Text;
	}

	public class CTSVersionId
	{
		public int Major;
		public int Minor;
	}

	public class CompleteCodedConceptDescription
	{
		public ConceptId Concept_id;
		public string CodeSystem_version;
		public string ConceptStatus_code;
		public ListOfConceptDesignation DesignatedBy;
		public ListOfConceptProperty HasProperties;
		/// <summary>
		/// SourceFor holds the relationships in which this concept is the source, and TargetOf
		/// those in which it is the target. The tests expect both to be empty, not null, for a
		/// concept without relations.
		/// </summary>
		public ListOfConceptRelationship SourceFor;
		public ListOfConceptRelationship TargetOf;
	}

	public class ConceptDesignation
	{
		public string Designation;
		public string Language_code;
		/// <summary>
		/// The tests expect this to be true on the first designation of the concept LIMB.
		/// </summary>
		public bool PreferredForLanguage;
	}

	public class ConceptProperty
	{
		public string Property_code;
		public string PropertyValue;
		public string Language_code;
		public string MimeType_code;
	}

	public class ConceptRelationship
	{
		public string Relationship_code;
		public ConceptId SourceConcept_id;
		public ConceptId TargetConcept_id;
		/// <summary>
		/// Kept in order; the tests expect "essential" then "paired" on LIMB's first outgoing
		/// relationship.
		/// </summary>
		public ListOfString RelationQualifiers;
	}

	public class RelatedCode
	{
		public string Concept_code;
		public string Designation;
		public short PathLength;
		public ListOfString RelationQualifiers;
		public bool CanExpand;
		/// <summary>The token that expandCodeExpansionContext takes to go on from this code.</summary>
		public byte[] ExpansionContext;
	}

	public class ListOfString : List<string>
	{
		public ListOfString() { }
		/// <summary>
		/// Copies the given items into the new list.
		/// </summary>
		public ListOfString(IEnumerable<string> items) : base(items) { }
	}

	public class ListOfConceptDesignation : List<ConceptDesignation> { }

	public class ListOfConceptProperty : List<ConceptProperty> { }

	public class ListOfConceptRelationship : List<ConceptRelationship>
	{
		public ListOfConceptRelationship() { }
		/// <summary>
		/// Presizes the list when the number of relationships is known in advance.
		/// </summary>
		public ListOfConceptRelationship(int capacity) : base(capacity) { }
	}

	// Fault details: each reaches the client as FaultException<T> of its own type.

	public class UnknownCodeSystem
	{
		public string CodeSystem_id;
	}

	public class CodeSystemNameIdMismatch
	{
		public string CodeSystem_id;
		public string CodeSystem_name;
	}

	public class UnknownConceptCode
	{
		public string Concept_code;
	}

	public class UnknownLanguageCode
	{
		public string Language_code;
	}

	public class UnknownRelationshipCode
	{
		public string Relationship_code;
	}

	public class UnknownRelationQualifier
	{
		public string RelationQualifier_code;
	}

	public class UnknownMatchAlgorithm
	{
		public string MatchAlgorithm_code;
	}

	public class UnknownPropertyCode
	{
		public string Property_code;
	}

	public class BadlyFormedMatchText
	{
		public string MatchText;
		public BadlyFormedMatchText() { }
		/// <summary>
		/// Keeps the rejected text. The tests reach this fault with an empty string and with null.
		/// </summary>
		public BadlyFormedMatchText(string matchText) { MatchText = matchText; }
	}

	public class NoApplicableDesignationFound
	{
		public ConceptId Concept_id;
		public string Language_code;
	}

	/// <summary>
	/// This class and TimeoutError carry no field: the fault type alone tells the client what
	/// failed.
	/// </summary>
	public class InvalidExpansionContext { }

	public class TimeoutError { }

	public class UnexpectedError
	{
		/// <summary>
		/// Free text for the client; it stays null when the parameterless constructor is used.
		/// </summary>
		public string Possible_cause;
		public UnexpectedError() { }
		public UnexpectedError(string possible_cause) { Possible_cause = possible_cause; }
	}
}
