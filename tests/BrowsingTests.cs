/*
 * xUnit tests that call the browsing implementation in process against a fixed vocabulary, code
 * system CS1 with concepts such as ARM, BODY, LEG, LIMB and TAIL. They pin down observable
 * behaviour: the order of returned codes and designations, how filters combine, what sizeLimit 0
 * and 1 do, and which fault type each bad argument raises. The Collection attribute puts every
 * class in the "vocabulary" collection on one sequential run instead of parallel ones.
 */
using System.Linq;
using System.ServiceModel;
using MinoTia.EVS.CTSVAPI;
using MinoTia.EVS.CTSVAPI.DTO;
using Xunit;

namespace MinoTia.EVS.CTSService.Tests
{
	[Collection("vocabulary")]
	public class BrowsingTests
	{
		readonly VocabularyBrowsingImpl browser = new VocabularyBrowsingImpl();

		/// <summary>
		/// Every concept in these tests belongs to CS1, so only the code varies.
		/// </summary>
		static ConceptId Concept(string code)
		{
			return new ConceptId { CodeSystem_id = "CS1", Concept_code = code };
		}

		/// <summary>
		/// Keeps only the codes, so the assertions compare order as well as membership.
		/// </summary>
		static string[] Codes(ConceptId[] concepts)
		{
			return concepts.Select(c => c.Concept_code).ToArray();
		}

		[Fact]
		public void ServiceIdentityAndMatchAlgorithms()
		{
			Assert.Equal(VAPI_CONSTS.BROWSER_SERVICE_NAME, browser.getServiceName());
			Assert.Equal(VAPI_CONSTS.CURRENT_VERSION, browser.getServiceVersion());
			Assert.Equal(VAPI_CONSTS.BROWSER_DESCRIPTION, browser.getServiceDescription());
			Assert.Equal(1, browser.getCTSVersion().Minor);
			// Three is the length of VAPI_CONSTS.supportedMatchAlgorithms.
			Assert.Equal(3, browser.getSupportedMatchAlgorithms().Length);
		}

		[Fact]
		public void SupportedCodeSystemsUpToTheSizeLimit()
		{
			// sizeLimit 0 means no limit, so both code systems come back; with 1 only the first,
			// CS1, does.
			Assert.Equal(2, browser.getSupportedCodeSystems(0, 0).Length);
			Assert.Equal("CS1", browser.getSupportedCodeSystems(0, 1).Single().CodeSystem_id);
		}

		[Fact]
		public void ConceptsByDesignationUnderEachAlgorithm()
		{
			Assert.Equal(new[] { "BODY" }, Codes(browser.lookupConceptCodesByDesignation("CS1", "body", "equalsIgnoreCase", null, false, 0, 0)));
			// startsWithIgnoreCase tests designations, not codes: ARM matches "B" through one of
			// its designations. In every case here the codes come back in ascending order.
			Assert.Equal(new[] { "ARM", "BODY" }, Codes(browser.lookupConceptCodesByDesignation("CS1", "B", "startsWithIgnoreCase", null, false, 0, 0)));
			Assert.Equal(new[] { "LEG", "LIMB", "TAIL" }, Codes(browser.lookupConceptCodesByDesignation("CS1", "L", "containsIgnoreCase", "en", false, 0, 0)));
			// activeConceptsOnly drops TAIL, the only one of the three matches that it removes.
			Assert.Equal(new[] { "LEG", "LIMB" }, Codes(browser.lookupConceptCodesByDesignation("CS1", "L", "containsIgnoreCase", "en", true, 0, 0)));
			// sizeLimit 1 keeps the first of the ordered matches, LEG.
			Assert.Equal(new[] { "LEG" }, Codes(browser.lookupConceptCodesByDesignation("CS1", "L", "containsIgnoreCase", "en", false, 0, 1)));
		}

		[Fact]
		public void SearchFaults()
		{
			Assert.Throws<FaultException<UnknownCodeSystem>>(() => browser.lookupConceptCodesByDesignation("CSX", "a", "containsIgnoreCase", null, false, 0, 0));
			Assert.Throws<FaultException<UnknownLanguageCode>>(() => browser.lookupConceptCodesByDesignation("CS1", "a", "containsIgnoreCase", "de", false, 0, 0));
			Assert.Throws<FaultException<UnknownMatchAlgorithm>>(() => browser.lookupConceptCodesByDesignation("CS1", "a", "soundsLike", null, false, 0, 0));
			// An empty matchText here and a null one below both give BadlyFormedMatchText.
			Assert.Throws<FaultException<BadlyFormedMatchText>>(() => browser.lookupConceptCodesByDesignation("CS1", "", "containsIgnoreCase", null, false, 0, 0));
			Assert.Throws<FaultException<BadlyFormedMatchText>>(() => browser.lookupConceptCodesByProperty("CS1", null, "containsIgnoreCase", null, false, null, null, 0, 0));
			// With several properties asked for, the fault names the unknown one, "color", not the
			// known "definition".
			Assert.Equal("color", Assert.Throws<FaultException<UnknownPropertyCode>>(() => browser.lookupConceptCodesByProperty(
				"CS1", "limb", "containsIgnoreCase", null, false, new[] { "definition", "color" }, null, 0, 0)).Detail.Property_code);
			// An unknown mime type is also reported as UnknownPropertyCode, with the mime type in
			// Property_code.
			Assert.Equal("text/html", Assert.Throws<FaultException<UnknownPropertyCode>>(() => browser.lookupConceptCodesByProperty(
				"CS1", "limb", "containsIgnoreCase", null, false, null, new[] { "text/html" }, 0, 0)).Detail.Property_code);
		}

		[Fact]
		public void ConceptsByProperty()
		{
			Assert.Equal(new[] { "ARM", "LEG" }, Codes(browser.lookupConceptCodesByProperty("CS1", "limb", "containsIgnoreCase", null, false, new[] { "definition" }, null, 0, 0)));
			// A null property list together with a mime type filters by mime type alone.
			Assert.Equal(new[] { "BODY" }, Codes(browser.lookupConceptCodesByProperty("CS1", "body", "startsWithIgnoreCase", null, false, null, new[] { "image/png" }, 0, 0)));
		}

		[Fact]
		public void CompleteConceptWithItsRelations()
		{
			CompleteCodedConceptDescription limb = browser.lookupCompleteCodedConcept(Concept("LIMB"));
			Assert.Equal("2026", limb.CodeSystem_version);
			Assert.Equal("active", limb.ConceptStatus_code);
			// Designations come in a fixed order, with the preferred one first.
			Assert.Equal(new[] { "Limb", "Membre" }, limb.DesignatedBy.Select(d => d.Designation));
			Assert.True(limb.DesignatedBy[0].PreferredForLanguage);
			Assert.Equal(2, limb.HasProperties.Count);
			Assert.Equal(new[] { "ARM", "LEG" }, limb.SourceFor.Select(r => r.TargetConcept_id.Concept_code));
			// The qualifiers of the first SourceFor relation, in order.
			Assert.Equal(new[] { "essential", "paired" }, limb.SourceFor[0].RelationQualifiers);
			Assert.Equal("BODY", limb.TargetOf.Single().SourceConcept_id.Concept_code);
			Assert.Equal(new[] { "essential" }, limb.TargetOf[0].RelationQualifiers);

			CompleteCodedConceptDescription tail = browser.lookupCompleteCodedConcept(Concept("TAIL"));
			// A concept with no relations gets empty lists; Assert.Empty would throw on null.
			Assert.Empty(tail.SourceFor);
			Assert.Empty(tail.TargetOf);
		}

		[Fact]
		public void CompleteConceptFaults()
		{
			Assert.Throws<FaultException<UnknownCodeSystem>>(() => browser.lookupCompleteCodedConcept(new ConceptId { CodeSystem_id = "CSX", Concept_code = "LIMB" }));
			Assert.Throws<FaultException<UnknownConceptCode>>(() => browser.lookupCompleteCodedConcept(Concept("NOPE")));
		}

		[Fact]
		public void DesignationsFilteredByLanguageAndText()
		{
			// With matchText and algorithm null, no text filter applies; language "en" keeps two
			// designations in the order the service gives them.
			Assert.Equal(new[] { "Human body", "Body" }, browser.lookupDesignations(Concept("BODY"), null, null, "en").Select(d => d.Designation));
			// With no language given, the text filter alone picks the one designation equal to
			// "corps".
			Assert.Equal("Corps", browser.lookupDesignations(Concept("BODY"), "corps", "equalsIgnoreCase", null).Single().Designation);
		}

		[Fact]
		public void PropertiesFilteredByCodeTextAndMimeType()
		{
			// With every filter null, all three properties of ARM come back.
			Assert.Equal(3, browser.lookupProperties(Concept("ARM"), null, null, null, null, null).Length);
			ConceptProperty definition = browser.lookupProperties(Concept("ARM"), new[] { "definition" }, "upper", "startsWithIgnoreCase", "en", new[] { "text/plain" }).Single();
			Assert.Equal("Upper limb", definition.PropertyValue);
			// A filter that matches nothing returns an empty array, not a fault.
			Assert.Empty(browser.lookupProperties(Concept("ARM"), new[] { "definition" }, "lower", "startsWithIgnoreCase", null, null));
		}

		[Fact]
		public void PropertiesFaults()
		{
			Assert.Throws<FaultException<UnknownCodeSystem>>(() => browser.lookupProperties(new ConceptId { CodeSystem_id = "CSX", Concept_code = "ARM" }, null, null, null, null, null));
			Assert.Throws<FaultException<UnknownConceptCode>>(() => browser.lookupProperties(Concept("NOPE"), null, null, null, null, null));
			// lookupDesignations raises the same language and algorithm faults as the searches.
			Assert.Throws<FaultException<UnknownLanguageCode>>(() => browser.lookupDesignations(Concept("ARM"), null, null, "de"));
			Assert.Throws<FaultException<UnknownMatchAlgorithm>>(() => browser.lookupDesignations(Concept("ARM"), "a", "soundsLike", null));
			Assert.Equal("color", Assert.Throws<FaultException<UnknownPropertyCode>>(
				() => browser.lookupProperties(Concept("ARM"), new[] { "definition", "color" }, null, null, null, null)).Detail.Property_code);
			Assert.Equal("text/html", Assert.Throws<FaultException<UnknownPropertyCode>>(
				() => browser.lookupProperties(Concept("ARM"), null, null, null, null, new[] { "text/html" })).Detail.Property_code);
		}
	}
}
