/*
 * Checks CompatibleTypes against the sample ontology and against small Turtle ontologies written
 * to temporary files. The tests cover which classes count as compatible with a given type, which
 * functional and inverse-functional properties are indexed under their domain class, and how a
 * failed load is logged. Names strips the ontology namespace so that class lists compare as short
 * names.
 */
using System.Collections.Generic;
using System.Linq;
using GaltaZo.Duplicates;
using IxraRiaFunctions.Logging;
using Xunit;

namespace GaltaZo.Tests
{
	public class CompatibleTypesTests
	{
		/// <summary>
		/// Every class IRI must start with the ontology namespace, since that many characters are
		/// cut off without a check.
		/// </summary>
		private static IEnumerable<string> Names (IEnumerable<VDS.RDF.Ontology.OntologyClass> classes)
		{
			return classes.Select (c => c.Resource.Value ().Substring (Rdf.Ontology.Length));
		}

		[Fact]
		public void ReadsTheOntologyForCompatibleClassesAndSpecialPredicates ()
		{
			Log log = new Log ();
			CompatibleTypes types = new CompatibleTypes (new List<string> { Rdf.Sample ("ontology.ttl") }, log);

			// Assert.Equal compares sequences in order, so the given class is expected first,
			// followed by the others in the order Get returns them.
			Assert.Equal (new [] { "Person", "Agent", "Band" }, Names (types.Get (new [] { Rdf.Node ("Person") })));
			Assert.Equal (Rdf.Node ("email"), Assert.Single (types.TypesWithInverseFunctionalProperties [Rdf.Node ("Person")]));
			Assert.Empty (types.TypesWithFunctionalProperties);
			// With Band and Person, email counts as special through the Person entry; with Band
			// alone it does not, and name appears in no list at all.
			Assert.True (types.IsSpecialPredicate (Rdf.Node ("email"), types.TypesWithInverseFunctionalProperties, new [] { Rdf.Node ("Band"), Rdf.Node ("Person") }));
			Assert.False (types.IsSpecialPredicate (Rdf.Node ("email"), types.TypesWithInverseFunctionalProperties, new [] { Rdf.Node ("Band") }));
			Assert.False (types.IsSpecialPredicate (Rdf.Node ("name"), types.TypesWithInverseFunctionalProperties, new [] { Rdf.Node ("Person") }));
			Assert.Equal (0, log.Count);
		}

		[Fact]
		public void LeavesOutDisjointClassesAndTheirSubclassesButKeepsSiblings ()
		{
			// Person and Place are disjoint. Musician sits below Person and Venue below Place,
			// while Band is a sibling of both under Thing.
			string ontology = Rdf.File (
				"mbo:Person rdfs:subClassOf mbo:Thing .\n"
				+ "mbo:Musician rdfs:subClassOf mbo:Person .\n"
				+ "mbo:Band rdfs:subClassOf mbo:Thing .\n"
				+ "mbo:Place rdfs:subClassOf mbo:Thing ; owl:disjointWith mbo:Person .\n"
				+ "mbo:Venue rdfs:subClassOf mbo:Place .\n");
			CompatibleTypes types = new CompatibleTypes (new List<string> { ontology }, new Log ());

			// Person keeps its superclass, its subclass and the sibling Band but loses Place and
			// Venue; Venue keeps Place, Thing and Band but loses Person and Musician. Disjointness
			// therefore applies from either side and reaches subclasses. OrderBy makes the check
			// independent of order.
			Assert.Equal (new [] { "Band", "Musician", "Person", "Thing" }, Names (types.Get (new [] { Rdf.Node ("Person") })).OrderBy (n => n));
			Assert.Equal (new [] { "Band", "Place", "Thing", "Venue" }, Names (types.Get (new [] { Rdf.Node ("Venue") })).OrderBy (n => n));
		}

		[Fact]
		public void SkipsADomainThatIsABlankNode ()
		{
			// The domain holds a blank union node and the named class, and only the named class is
			// expected as a key.
			string ontology = Rdf.File ("mbo:code a owl:FunctionalProperty ; rdfs:domain [ owl:unionOf (mbo:Person mbo:Band) ] , mbo:Person .\n");
			CompatibleTypes types = new CompatibleTypes (new List<string> { ontology }, new Log ());

			Assert.Equal (Rdf.Node ("Person"), Assert.Single (types.TypesWithFunctionalProperties.Keys));
			Assert.Equal (Rdf.Node ("code"), Assert.Single (types.TypesWithFunctionalProperties [Rdf.Node ("Person")]));
		}

		[Fact]
		public void LogsAndSkipsAnOntologyThatFailsToLoad ()
		{
			Log log = new Log ();
			// The missing file comes first, so the test also shows that a failed load still lets
			// the later ontology be read; exactly one entry names the failing path in brackets.
			CompatibleTypes types = new CompatibleTypes (new List<string> { "missing.ttl", Rdf.Sample ("ontology.ttl") }, log);

			Assert.Contains ("[missing.ttl]", log.ToString ());
			Assert.Equal (1, log.Count);
			Assert.True (types.TypesWithInverseFunctionalProperties.ContainsKey (Rdf.Node ("Person")));
		}
	}
}
