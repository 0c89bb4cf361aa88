/*
 * Tests UrlCompareElement.Create, which lines up two UriRepresentations predicate by predicate
 * using the ontology graph. Represent builds a representation from one Turtle snippet with empty
 * property maps, so only the subject, types, labels and predicates matter.
 */
using System.Collections.Generic;
using System.Linq;
using GaltaZo.DataTypes;
using GaltaZo.Duplicates;
using IxraRiaFunctions.Logging;
using VDS.RDF;
using Xunit;

namespace GaltaZo.Tests
{
	public class UrlCompareElementTests
	{
		private static UriRepresentation Represent (string turtle)
		{
			List<Triple> triples = Rdf.Parse (turtle).Triples.ToList ();
			return new UriRepresentation (triples, new Dictionary<IUriNode, List<IUriNode>> (), new Dictionary<IUriNode, List<IUriNode>> ());
		}

		[Fact]
		public void ComparesTwoResourcesRowByRow ()
		{
			Log log = new Log ();
			CompatibleTypes types = new CompatibleTypes (new List<string> { Rdf.Sample ("ontology.ttl") }, log);
			UriRepresentation mine = Represent ("new:ada a mbo:Person ; rdfs:label \"Ada\" .");
			UriRepresentation stored = Represent ("res:ada a mbo:Person ; rdfs:label \"Ada\" ; mbo:email \"ada@example.org\" .");

			// The expected rows run type, label, then the predicate only the stored side has, with
			// an empty string on the missing side. email is shown by a name that differs from its
			// IRI, while type and label keep their full IRIs.
			List<UrlCompareElement> rows = UrlCompareElement.Create (mine, stored, types.OntologyGraph, log);

			Assert.Equal (new [] {
				"http://www.w3.org/1999/02/22-rdf-syntax-ns#type: Person | Person",
				"http://www.w3.org/2000/01/rdf-schema#label: Ada^^http://www.w3.org/2001/XMLSchema#string | Ada^^http://www.w3.org/2001/XMLSchema#string",
				"e-mail:  | ada@example.org^^http://www.w3.org/2001/XMLSchema#string",
			}, rows.Select (r => r.Predicate + ": " + r.ObjectSource + " | " + r.ObjectTarget));
			Assert.Equal (0, log.Count);
		}

		[Fact]
		public void ANullItemGivesNullAndALogEntry ()
		{
			Log log = new Log ();
			// A null first item gives null rather than an exception, and adds exactly one log
			// entry.
			Assert.Null (UrlCompareElement.Create (null, Represent ("res:ada a mbo:Person ."), new VDS.RDF.Ontology.OntologyGraph (), log));
			Assert.Equal (1, log.Count);
		}
	}
}
