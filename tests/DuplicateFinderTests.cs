/*
 * Runs DuplicateFinder end to end over an in-memory store built from the sample files or from
 * Turtle text, and reduces the hits to a map from each new subject IRI to its space-separated
 * candidate IRIs. The cases cover label matches, inverse-functional values that override or rule
 * out labels, and parent checks in the store. They also cover blank nodes in the store, in the
 * ontology and in the new data, and a cancelled search that returns null.
 */
using System.Collections.Generic;
using System.Linq;
using GaltaZo.DataTypes;
using GaltaZo.Duplicates;
using GaltaZo.Example;
using IxraRiaFunctions.Logging;
using VDS.RDF;
using VDS.RDF.Parsing;
using Xunit;

namespace GaltaZo.Tests
{
	public class DuplicateFinderTests
	{
		/// <summary>
		/// ToDictionary throws on a repeated key, so two hits with the same subject IRI would fail
		/// the test instead of merging.
		/// </summary>
		private static Dictionary<string, string> Found (Dictionary<UriRepresentation, List<UriRepresentation>> hits)
		{
			return hits.ToDictionary (h => h.Key.Uri.ToString (), h => string.Join (" ", h.Value.Select (c => c.Uri.ToString ())));
		}

		/// <summary>
		/// Each call writes the store text to a new temporary file and builds a fresh finder;
		/// without an ontology argument the sample ontology is used.
		/// </summary>
		private static Dictionary<UriRepresentation, List<UriRepresentation>> Find (string store, string newData, Log log, string ontologyFile = null)
		{
			DuplicateFinder finder = new DuplicateFinder (new List<string> { ontologyFile ?? Rdf.Sample ("ontology.ttl") }, log);
			// The store is loaded into the graph named Rdf.GraphIri, and that same IRI is passed
			// to the search.
			return finder.ExecuteNoResolve (Rdf.Parse (newData), new InMemoryQueryHandler (Rdf.File (store), Rdf.GraphIri), Rdf.GraphIri, false, log);
		}

		[Fact]
		public void FindsCandidatesInTheStoreForEachNewSubject ()
		{
			Log log = new Log ();
			DuplicateFinder finder = new DuplicateFinder (new List<string> { Rdf.Sample ("ontology.ttl") }, log);
			Graph newData = new Graph ();
			FileLoader.Load (newData, Rdf.Sample ("newdata.ttl"), new TurtleParser ());

			var hits = finder.ExecuteNoResolve (newData, new InMemoryQueryHandler (Rdf.Sample ("store.ttl"), Rdf.GraphIri), Rdf.GraphIri, false, log);

			// ada by label, babbage by e-mail although the labels differ; apollo's namesake is a
			// venue, disjoint with bands.
			Assert.Equal (new Dictionary<string, string> {
				{ "http://example.org/new/ada", "http://example.org/store/ada" },
				{ "http://example.org/new/babbage", "http://example.org/store/charles" },
			}, Found (hits));
			Assert.Equal (0, log.Count);
		}

		[Fact]
		public void DifferingInverseFunctionalValuesRuleOutALabelMatch ()
		{
			Log log = new Log ();
			// Type and label agree but the email values differ, so no hit is expected.
			var hits = Find (
				"res:ada a mbo:Person ; rdfs:label \"Ada\" ; mbo:email \"ada@example.org\" .",
				"new:ada a mbo:Person ; rdfs:label \"Ada\" ; mbo:email \"countess@example.org\" .", log);
			Assert.Empty (hits);
		}

		[Fact]
		public void KeepsACandidateOnlyWhenItsParentsInTheStoreMatch ()
		{
			// The stored person is the performer of a stored event. The two calls below differ
			// only in the new event's label: the candidate is kept when the new parent matches
			// too, and dropped when it does not.
			const string store = "res:ada a mbo:Person ; rdfs:label \"Ada\" .\n"
				+ "res:gig a mbo:Event ; rdfs:label \"Gig\" ; mbo:performer res:ada .";

			Log log = new Log ();
			var hits = Find (store, "new:ada a mbo:Person ; rdfs:label \"Ada\" .\n"
				+ "new:gig a mbo:Event ; rdfs:label \"Gig\" ; mbo:performer new:ada .", log);
			Assert.Equal ("http://example.org/store/ada", Found (hits) ["http://example.org/new/ada"]);

			hits = Find (store, "new:ada a mbo:Person ; rdfs:label \"Ada\" .\n"
				+ "new:concert a mbo:Event ; rdfs:label \"Concert\" ; mbo:performer new:ada .", log);
			Assert.Empty (hits);
			Assert.Equal (0, log.Count);
		}

		[Fact]
		public void FindsASubjectWhoseStatementsStandApart ()
		{
			Log log = new Log ();
			// The new subject's type and label are separate statements, and the match must still
			// be found.
			var hits = Find ("res:ada a mbo:Person ; rdfs:label \"Ada\" .",
				"new:ada a mbo:Person .\nnew:ada rdfs:label \"Ada\" .", log);
			Assert.Equal ("http://example.org/store/ada", Found (hits) ["http://example.org/new/ada"]);
		}

		[Fact]
		public void BlankNodesInTheStoreAreNeitherCandidatesNorParents ()
		{
			Log log = new Log ();
			// The stored event naming the person is a blank node, so it cannot serve as the
			// matching parent and the candidate is dropped.
			var hits = Find ("res:ada a mbo:Person ; rdfs:label \"Ada\" .\n"
				+ "[] a mbo:Event ; rdfs:label \"Gig\" ; mbo:performer res:ada .",
				"new:ada a mbo:Person ; rdfs:label \"Ada\" .\n"
				+ "new:gig a mbo:Event ; rdfs:label \"Gig\" ; mbo:performer new:ada .", log);
			Assert.Empty (hits);
			Assert.Equal (0, log.Count);
		}

		[Fact]
		public void SearchesNoClassThatIsABlankNode ()
		{
			Log log = new Log ();
			// Person's superclass here is a blank restriction; the search must pass over it and
			// still find the label match.
			var hits = Find ("res:ada a mbo:Person ; rdfs:label \"Ada\" .", "new:ada a mbo:Person ; rdfs:label \"Ada\" .", log,
				Rdf.File ("mbo:Person rdfs:subClassOf [ a owl:Restriction ; owl:onProperty mbo:email ; owl:maxCardinality 1 ] ."));
			Assert.Equal ("http://example.org/store/ada", Found (hits) ["http://example.org/new/ada"]);
		}

		[Fact]
		public void ABlankSubjectCancelsTheSearch ()
		{
			Log log = new Log ();
			// A blank subject in the new data stops the search: a null result, IsCancel set, and
			// exactly one log entry.
			var hits = Find ("res:ada a mbo:Person ; rdfs:label \"Ada\" .", "[] a mbo:Person ; rdfs:label \"Ada\" .", log);
			Assert.Null (hits);
			Assert.True (log.IsCancel);
			Assert.Equal (1, log.Count);

			// The blank node is met first as the parent of a subject that has a candidate.
			log = new Log ();
			// Only the null result and IsCancel are checked here; the number of entries is left
			// open.
			hits = Find ("res:ada a mbo:Person ; rdfs:label \"Ada\" .", "new:ada a mbo:Person ; rdfs:label \"Ada\" .\n[] a mbo:Event ; mbo:performer new:ada .", log);
			Assert.Null (hits);
			Assert.True (log.IsCancel);
		}
	}
}
