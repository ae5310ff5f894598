/*
 * Exercises concept expansion over the "hasPart" relation of CS1, whose data gives BODY → LIMB →
 * {ARM, LEG} and ARM → HAND. Expand fixes the code system and relation for every call. Codes
 * flattens each result to "code@pathLength", so a whole expansion, with its order and depths,
 * compares as one array.
 */
using System.Linq;
using System.ServiceModel;
using MinoTia.EVS.CTSVAPI.DTO;
using Xunit;

namespace MinoTia.EVS.CTSService.Tests
{
	[Collection("vocabulary")]
	public class ExpansionTests
	{
		readonly VocabularyBrowsingImpl browser = new VocabularyBrowsingImpl();

		RelatedCode[] Expand(string code, bool sourceToTarget, bool directOnly, string language = null, int sizeLimit = 0)
		{
			return browser.lookupCodeExpansion(new ConceptId { CodeSystem_id = "CS1", Concept_code = code }, "hasPart", sourceToTarget, directOnly, language, 0, sizeLimit);
		}

		static string[] Codes(RelatedCode[] codes)
		{
			return codes.Select(c => c.Concept_code + "@" + c.PathLength).ToArray();
		}

		[Fact]
		public void DirectExpansionAndItsContinuation()
		{
			RelatedCode[] children = Expand("LIMB", true, true, "fr");
			Assert.Equal(new[] { "ARM@1", "LEG@1" }, Codes(children));
			Assert.Equal(new[] { "Bras", "Jambe" }, children.Select(c => c.Designation));
			Assert.Equal(new[] { "essential", "paired" }, children[0].RelationQualifiers);
			Assert.True(children[0].CanExpand);
			Assert.False(children[1].CanExpand);
			Assert.Null(children[1].ExpansionContext);

			// The context returned on ARM continues from where the first call stopped, so HAND's
			// path length counts from LIMB and is 2, not 1.
			RelatedCode hand = browser.expandCodeExpansionContext(children[0].ExpansionContext).Single();
			Assert.Equal("HAND@2", hand.Concept_code + "@" + hand.PathLength);
			// HAND has no French designation; here expansion yields an empty string, while
			// lookupDesignation raises a fault for the same case.
			Assert.Equal("", hand.Designation);
		}

		[Fact]
		public void ExpansionOfAllLevelsUpToTheSizeLimit()
		{
			Assert.Equal(new[] { "LIMB@1", "ARM@2", "LEG@2", "HAND@3" }, Codes(Expand("BODY", true, false)));
			// A size limit of 2 keeps the first two codes in order, where the zero limit above
			// returned all four. Both kept codes still report CanExpand, since LIMB and ARM each
			// have children.
			RelatedCode[] limited = Expand("BODY", true, false, null, 2);
			Assert.Equal(new[] { "LIMB@1", "ARM@2" }, Codes(limited));
			Assert.Equal(new[] { true, true }, limited.Select(c => c.CanExpand));
		}

		[Fact]
		public void ExpansionTowardsTheSourcesAndOfTheRoots()
		{
			Assert.Equal(new[] { "LIMB@1" }, Codes(Expand("ARM", false, true)));
			// An empty code expands from the roots, which gives BODY.
			Assert.Equal(new[] { "BODY@1" }, Codes(Expand("", true, true)));
		}

		[Fact]
		public void ExpansionFaults()
		{
			ConceptId limb = new ConceptId { CodeSystem_id = "CS1", Concept_code = "LIMB" };
			Assert.Throws<FaultException<UnknownRelationshipCode>>(() => browser.lookupCodeExpansion(limb, "", true, true, null, 0, 0));
			Assert.Throws<FaultException<UnknownRelationshipCode>>(() => browser.lookupCodeExpansion(limb, "lighterOf", true, true, null, 0, 0));
			Assert.Equal("NOPE", Assert.Throws<FaultException<UnknownConceptCode>>(() => Expand("NOPE", true, true)).Detail.Concept_code);
			Assert.Equal("de", Assert.Throws<FaultException<UnknownLanguageCode>>(() => Expand("LIMB", true, true, "de")).Detail.Language_code);
			// Neither an empty array nor this two-byte array is accepted as an expansion context.
			Assert.Throws<FaultException<InvalidExpansionContext>>(() => browser.expandCodeExpansionContext(new byte[0]));
			Assert.Throws<FaultException<InvalidExpansionContext>>(() => browser.expandCodeExpansionContext(new byte[] { 1, 200 }));
		}
	}
}
