/*
 * Checks the runtime service against the seeded vocabulary: its identity strings, the code systems
 * CS1 and CS2, concept validity, designations, and relatedness along the "hasPart" chain. Each of
 * the four lookups gets a second test for its typed faults. In those tests Detail must name the
 * exact argument that failed.
 */
using System.Linq;
using System.ServiceModel;
using MinoTia.EVS.CTSVAPI.DTO;
using Xunit;

namespace MinoTia.EVS.CTSService.Tests
{
	[Collection("vocabulary")]
	public class RuntimeTests
	{
		readonly VocabularyRuntimeImpl runtime = new VocabularyRuntimeImpl();

		static ConceptId Concept(string codeSystem, string code)
		{
			return new ConceptId { CodeSystem_id = codeSystem, Concept_code = code };
		}

		[Fact]
		public void ServiceIdentity()
		{
			Assert.Equal("CTS Service - minotia", runtime.getServiceName());
			Assert.Equal("v 0.01", runtime.getServiceVersion());
			Assert.Equal("service Description", runtime.getServiceDescription());
			Assert.Equal(1, runtime.getCTSVersion().Minor);
		}

		[Fact]
		public void SupportedCodeSystemsUpToTheSizeLimit()
		{
			CodeSystemIdAndVersions[] all = runtime.getSupportedCodeSystems(0, 0);
			Assert.Equal(new[] { "CS1", "CS2" }, all.Select(c => c.CodeSystem_id));
			Assert.Equal(new[] { "2026" }, all[0].CodeSystem_versions);
			Assert.Equal("", all[1].Copyright);
			Assert.Empty(all[1].CodeSystem_versions);
			// Passing 5 and 1 instead of zeros cuts the result to a single system.
			Assert.Single(runtime.getSupportedCodeSystems(5, 1));
		}

		[Fact]
		public void CodeSystemInfoByIdOrName()
		{
			CodeSystemInfo info = runtime.lookupCodeSystemInfo("CS1", null);
			Assert.Equal("Anatomy of the body", info.FullName);
			Assert.Equal(new[] { "en", "fr" }, info.SupportedLanguages);
			Assert.Equal(new[] { "hasPart" }, info.SupportedRelations);
			Assert.Equal(new[] { "definition", "designation", "image" }, info.SupportedProperties);
			Assert.Equal(new[] { "image/png", "text/plain" }, info.SupportedMimeTypes);
			Assert.Equal(new[] { "essential", "paired" }, info.SupportedRelationQualifiers);
			// A blank id leaves the name to choose the system, so "Colors" resolves to CS2.
			Assert.Equal("CS2", runtime.lookupCodeSystemInfo(" ", "Colors").CodeSystem.CodeSystem_id);
		}

		[Fact]
		public void CodeSystemInfoFaults()
		{
			// A blank id with no name matches no system, and an empty name does not rescue an
			// unknown id.
			Assert.Throws<FaultException<UnknownCodeSystem>>(() => runtime.lookupCodeSystemInfo(" ", null));
			Assert.Equal("CSX", Assert.Throws<FaultException<UnknownCodeSystem>>(() => runtime.lookupCodeSystemInfo("CSX", "")).Detail.CodeSystem_id);
			// Id and name both resolve here, but to different systems, so the fault reports the
			// name.
			Assert.Equal("Colors", Assert.Throws<FaultException<CodeSystemNameIdMismatch>>(() => runtime.lookupCodeSystemInfo("CS1", "Colors")).Detail.CodeSystem_name);
		}

		[Fact]
		public void ConceptValidity()
		{
			Assert.True(runtime.isConceptIdValid(Concept("CS1", "ARM"), true));
			Assert.False(runtime.isConceptIdValid(Concept("CS1", "TAIL"), true));
			// TAIL is in CS1 but passes only with the flag false, whereas ARM passes with it true.
			// CS2 has no ARM whichever way the flag is set.
			Assert.True(runtime.isConceptIdValid(Concept("CS1", "TAIL"), false));
			Assert.False(runtime.isConceptIdValid(Concept("CS2", "ARM"), false));
		}

		[Fact]
		public void ConceptValidityFaults()
		{
			// A null ConceptId faults here as an unknown code system, whereas lookupDesignation
			// reports it as an unknown concept code.
			Assert.Throws<FaultException<UnknownCodeSystem>>(() => runtime.isConceptIdValid(null, false));
			Assert.Equal("CSX", Assert.Throws<FaultException<UnknownCodeSystem>>(() => runtime.isConceptIdValid(Concept("CSX", "ARM"), false)).Detail.CodeSystem_id);
		}

		[Fact]
		public void PreferredDesignationInTheLanguage()
		{
			// With a null language the result is the English "Body", and it names its language.
			StringAndLanguage any = runtime.lookupDesignation(Concept("CS1", "BODY"), null);
			Assert.Equal("Body", any.Text);
			Assert.Equal("en", any.Language_code);
			Assert.Equal("Corps", runtime.lookupDesignation(Concept("CS1", "BODY"), "fr").Text);
		}

		[Fact]
		public void DesignationFaults()
		{
			Assert.Throws<FaultException<UnknownConceptCode>>(() => runtime.lookupDesignation(null, "en"));
			Assert.Throws<FaultException<UnknownCodeSystem>>(() => runtime.lookupDesignation(Concept("CSX", "BODY"), "en"));
			Assert.Equal("de", Assert.Throws<FaultException<UnknownLanguageCode>>(() => runtime.lookupDesignation(Concept("CS1", "BODY"), "de")).Detail.Language_code);
			Assert.Equal("NOPE", Assert.Throws<FaultException<UnknownConceptCode>>(() => runtime.lookupDesignation(Concept("CS1", "NOPE"), "en")).Detail.Concept_code);
			// HAND exists but has no French designation, which is a different fault from an
			// unknown language.
			Assert.Throws<FaultException<NoApplicableDesignationFound>>(() => runtime.lookupDesignation(Concept("CS1", "HAND"), "fr"));
		}

		[Fact]
		public void CodesRelatedDirectlyOrThroughAChainWithTheQualifiers()
		{
			Assert.True(runtime.areCodesRelated("CS1", "LIMB", "ARM", "hasPart", null, true));
			// BODY reaches HAND only through LIMB and ARM, so the direct-only check fails and the
			// chained one below succeeds.
			Assert.False(runtime.areCodesRelated("CS1", "BODY", "HAND", "hasPart", null, true));
			Assert.True(runtime.areCodesRelated("CS1", "BODY", "HAND", "hasPart", new[] { "essential" }, false));
			// The LIMB to ARM link carries both qualifiers, yet asking for both along BODY to HAND
			// fails. So one link holding a qualifier does not satisfy the whole chain.
			Assert.False(runtime.areCodesRelated("CS1", "BODY", "HAND", "hasPart", new[] { "essential", "paired" }, false));
			// The relation is directed, so HAND does not reach BODY.
			Assert.False(runtime.areCodesRelated("CS1", "HAND", "BODY", "hasPart", null, false));
		}

		[Fact]
		public void CodesRelatedFaults()
		{
			Assert.Throws<FaultException<UnknownCodeSystem>>(() => runtime.areCodesRelated("CSX", "LIMB", "ARM", "hasPart", null, true));
			Assert.Equal("lighterOf", Assert.Throws<FaultException<UnknownRelationshipCode>>(() => runtime.areCodesRelated("CS1", "LIMB", "ARM", "lighterOf", null, true)).Detail.Relationship_code);
			Assert.Equal("NOPE", Assert.Throws<FaultException<UnknownConceptCode>>(() => runtime.areCodesRelated("CS1", "NOPE", "ARM", "hasPart", null, true)).Detail.Concept_code);
			// An unknown target code faults the same way as an unknown source, with the target in
			// the detail.
			Assert.Equal("GONE", Assert.Throws<FaultException<UnknownConceptCode>>(() => runtime.areCodesRelated("CS1", "LIMB", "GONE", "hasPart", null, true)).Detail.Concept_code);
			// Only the unrecognized qualifier is reported; "paired" is valid for CS1.
			Assert.Equal("bogus", Assert.Throws<FaultException<UnknownRelationQualifier>>(
				() => runtime.areCodesRelated("CS1", "LIMB", "ARM", "hasPart", new[] { "paired", "bogus" }, true)).Detail.RelationQualifier_code);
		}
	}
}
