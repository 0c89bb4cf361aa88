/*
 * Tests the GaltaZo.Extensions helpers that build data graphs and ontology properties and save
 * Turtle. DataGraph supplies the res and mbo prefixes that the helpers' prefixed-name arguments
 * rely on. The tests expect CreateUri to mint a fresh subject with a type and a label, Assert and
 * AssertList to skip blank values, and CreateProperty to derive a camel-case property name.
 */
using System;
using System.IO;
using System.Linq;
using GaltaZo.Extensions;
using VDS.RDF;
using VDS.RDF.Ontology;
using VDS.RDF.Parsing;
using Xunit;

namespace GaltaZo.Tests
{
	public class GraphTests
	{
		/// <summary>
		/// New subject IRIs are expected to fall under the namespace bound to res here, as the
		/// StartsWith check below requires.
		/// </summary>
		private static Graph DataGraph ()
		{
			Graph graph = new Graph ();
			graph.NamespaceMap.AddNamespace ("res", new Uri ("http://example.org/store/"));
			graph.NamespaceMap.AddNamespace ("mbo", new Uri (Rdf.Ontology));
			return graph;
		}

		[Fact]
		public void BuildsADataGraph ()
		{
			Graph graph = DataGraph ();
			IUriNode ada = graph.CreateUri ("mbo:Person", "Ada");
			// The same type and label give two distinct nodes, so CreateUri mints a new subject
			// each time instead of looking up an existing one.
			IUriNode twin = graph.CreateUri ("mbo:Person", "Ada");
			graph.Assert (ada, "mbo:email", "ada@example.org");
			graph.Assert (ada, "mbo:knows", twin);
			// AssertList adds one triple per value, here two comments under the same predicate.
			graph.AssertList (ada, "rdfs:comment", new [] { "first", "second" });

			Assert.StartsWith ("http://example.org/store/", ada.Uri.ToString ());
			Assert.NotEqual (ada, twin);
			Assert.True (graph.ContainsTriple (new Triple (ada, graph.CreateUriNode ("rdf:type"), Rdf.Node ("Person"))));
			Assert.True (graph.ContainsTriple (new Triple (ada, graph.CreateUriNode ("rdfs:label"), graph.CreateLiteralNode ("Ada"))));
			Assert.True (graph.ContainsTriple (new Triple (ada, Rdf.Node ("email"), graph.CreateLiteralNode ("ada@example.org"))));
			Assert.True (graph.ContainsTriple (new Triple (ada, Rdf.Node ("knows"), twin)));
			Assert.Equal (2, graph.GetTriplesWithSubjectPredicate (ada, graph.CreateUriNode ("rdfs:comment")).Count ());
		}

		[Fact]
		public void CreateUriNeedsTypeAndLabelWhileAssertsSkipBlankValues ()
		{
			Graph graph = DataGraph ();
			// A blank type or an empty label throws ArgumentNullException even though neither
			// argument is null.
			Assert.Throws<ArgumentNullException> (() => graph.CreateUri (" ", "Ada"));
			Assert.Throws<ArgumentNullException> (() => graph.CreateUri ("mbo:Person", ""));

			IUriNode ada = graph.CreateUri ("mbo:Person", "Ada");
			// A whitespace value, a null object and empty or null list items are all dropped,
			// leaving the type, the label and the kept comment: three triples.
			graph.Assert (ada, "mbo:email", " ");
			graph.Assert (ada, "mbo:knows", (IUriNode)null);
			graph.AssertList (ada, "rdfs:comment", new [] { "", null, "kept" });
			Assert.Equal (3, graph.Triples.Count);
		}

		[Fact]
		public void CreatesADatatypePropertyInTheOntologyGraph ()
		{
			OntologyGraph ontology = new OntologyGraph ();
			ontology.NamespaceMap.AddNamespace ("mbo", new Uri (Rdf.Ontology));
			IUriNode ontologyNode = ontology.CreateUriNode (new Uri (Rdf.Ontology));

			// The label with surrounding and doubled spaces becomes the local name
			// serialNumberCode under the ontology namespace, while the label itself is stored
			// unchanged and the range string becomes an xsd name.
			IUriNode property = ontologyNode.CreateProperty (new Uri (Rdf.Ontology + "Person"), " Serial number  Code", "Printed on the back", "string");

			Assert.Equal (Rdf.Ontology + "serialNumberCode", property.Uri.ToString ());
			Assert.True (ontology.ContainsTriple (new Triple (property, ontology.CreateUriNode ("rdf:type"), ontology.CreateUriNode ("owl:DatatypeProperty"))));
			Assert.True (ontology.ContainsTriple (new Triple (property, ontology.CreateUriNode ("rdfs:domain"), Rdf.Node ("Person"))));
			Assert.True (ontology.ContainsTriple (new Triple (property, ontology.CreateUriNode ("rdfs:range"), ontology.CreateUriNode ("xsd:string"))));
			Assert.True (ontology.ContainsTriple (new Triple (property, ontology.CreateUriNode ("rdfs:label"), ontology.CreateLiteralNode (" Serial number  Code"))));
			Assert.True (ontology.ContainsTriple (new Triple (property, ontology.CreateUriNode ("rdfs:comment"), ontology.CreateLiteralNode ("Printed on the back"))));
		}

		[Fact]
		public void CreatePropertyNeedsAPrefixForTheOntology ()
		{
			OntologyGraph ontology = new OntologyGraph ();
			IUriNode ontologyNode = ontology.CreateUriNode (new Uri (Rdf.Ontology));
			// Without a prefix bound to the ontology namespace, CreateProperty is expected to
			// throw; any exception type passes.
			Assert.ThrowsAny<Exception> (() => ontologyNode.CreateProperty (new Uri (Rdf.Ontology + "Person"), "name", null, "string"));
		}

		[Fact]
		public void SavesAGraphAsTurtle ()
		{
			Graph graph = DataGraph ();
			IUriNode ada = graph.CreateUri ("mbo:Person", "Ada");
			graph.AssertList (ada, "rdfs:comment", new [] { "first", "second" });
			string file = Path.GetTempFileName ();

			graph.SaveAsTurtle (file);

			Graph back = new Graph ();
			FileLoader.Load (back, file, new TurtleParser ());
			// Graph equality compares content, so the saved Turtle must read back to the same
			// triples.
			Assert.Equal (graph, back);
		}
	}
}
