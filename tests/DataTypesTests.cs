/*
 * Tests the data holders: UriWithData and BasicUriInfo converted into each other, and
 * UriRepresentation built from one subject's triples together with maps from a type to its
 * functional and inverse-functional properties. The shared graph only mints predicate and literal
 * nodes; the subject node stands outside it. The expected display strings show literals with a
 * datatype suffix and types by their short name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GaltaZo.DataTypes;
using VDS.RDF;
using Xunit;

namespace GaltaZo.Tests
{
	public class DataTypesTests
	{
		/// <summary>
		/// Static and shared by every test here; it only mints nodes, and no test asserts triples
		/// into it.
		/// </summary>
		private static readonly Graph _graph = new Graph ();
		private static readonly IUriNode _ada = new UriNode (new Uri ("http://example.org/new/ada"));
		private static readonly IUriNode _type = _graph.CreateUriNode ("rdf:type");
		private static readonly IUriNode _label = _graph.CreateUriNode ("rdfs:label");
		private static readonly IUriNode _comment = _graph.CreateUriNode ("rdfs:comment");

		[Fact]
		public void HoldersAreBuiltFromEachOther ()
		{
			UriWithData data = new UriWithData (_ada);
			Assert.False (data.ContainsValidData);
			// A whitespace-only label is refused with false, and the holder still reports no valid
			// data.
			Assert.False (data.AddPredicateAndObject (_label, _graph.CreateLiteralNode (" ")));
			data.AddPredicateAndObject (_type, Rdf.Node ("Person"));
			data.AddPredicateAndObject (_label, _graph.CreateLiteralNode ("Ada"));
			data.AddPredicateAndObject (_label, _graph.CreateLiteralNode ("Countess"));
			data.AddPredicateAndObject (_comment, _graph.CreateLiteralNode ("first"));
			data.AddPredicateAndObject (_comment, _graph.CreateLiteralNode ("second"));
			Assert.True (data.ContainsValidData);

			BasicUriInfo info = new BasicUriInfo (data);
			// Labels are expected joined by a comma and a space, comments by a pipe, each in the
			// order they were added.
			Assert.Equal ("Ada, Countess", info.AllLabels);
			Assert.Equal ("first | second", info.AllComments);
			Assert.Equal (Rdf.Node ("Person"), Assert.Single (info.UriTypes));

			// Converting back splits the joined labels into separate objects again and restores
			// the type under rdf:type.
			UriWithData back = new UriWithData (info);
			Assert.Equal (new [] { "Ada", "Countess" }, back.GetObjectsOfPredicate (_label).Select (n => n.Value ()));
			Assert.Equal (Rdf.Node ("Person"), Assert.Single (back.GetObjectsOfPredicate (_type)));
		}

		private static Triple Of (IUriNode subject, INode predicate, INode obj)
		{
			return new Triple (subject, predicate, obj);
		}

		[Fact]
		public void UriRepresentationIsASnapshotOfOneSubject ()
		{
			// Three label triples, one of them repeated and given out of order, are expected to
			// come out as two distinct labels in ascending order.
			List<Triple> triples = new List<Triple> {
				Of (_ada, _type, Rdf.Node ("Person")),
				Of (_ada, _label, _graph.CreateLiteralNode ("Countess")),
				Of (_ada, _label, _graph.CreateLiteralNode ("Ada")),
				Of (_ada, _label, _graph.CreateLiteralNode ("Countess")),
				Of (_ada, _comment, _graph.CreateLiteralNode ("Mathematician")),
				Of (_ada, Rdf.Node ("birthDate"), _graph.CreateLiteralNode ("1815-12-10")),
				Of (_ada, Rdf.Node ("email"), _graph.CreateLiteralNode ("ada@example.org")),
			};
			Dictionary<IUriNode, List<IUriNode>> functional = new Dictionary<IUriNode, List<IUriNode>> { { Rdf.Node ("Person"), new List<IUriNode> { Rdf.Node ("birthDate") } } };
			Dictionary<IUriNode, List<IUriNode>> inverseFunctional = new Dictionary<IUriNode, List<IUriNode>> { { Rdf.Node ("Person"), new List<IUriNode> { Rdf.Node ("email") } } };

			UriRepresentation ada = new UriRepresentation (triples, functional, inverseFunctional);

			Assert.Same (_ada, ada.Uri);
			Assert.Equal (new [] { "Ada", "Countess" }, ada.Labels.Select (l => l.Value));
			// Each literal is expected followed by ^^ and the xsd:string datatype IRI, with
			// several labels separated by a comma and a space.
			Assert.Equal ("Ada^^http://www.w3.org/2001/XMLSchema#string, Countess^^http://www.w3.org/2001/XMLSchema#string", ada.DisplayLabels);
			Assert.Equal ("Mathematician^^http://www.w3.org/2001/XMLSchema#string", ada.DisplayComments);
			// Types are displayed by their local name only.
			Assert.Equal ("Person", ada.DisplayTypes);
			// Each property listed for the subject's type becomes a key, and the subject's values
			// for it become the list: one value for birthDate, one for email.
			Assert.Equal ("1815-12-10", Assert.Single (ada.FunctionalProperties [Rdf.Node ("birthDate")]).Value ());
			Assert.Equal ("ada@example.org", Assert.Single (ada.InversFunctionalProperties [Rdf.Node ("email")]).Value ());
			// Five distinct predicates remain, since the repeated label adds none: type, label,
			// comment, birthDate and email.
			Assert.Equal (5, ada.Predicates.Count);
		}

		[Fact]
		public void UriRepresentationFillsOnlyPropertiesOfTheSubjectsTypesWhereverTheTypeStands ()
		{
			// The type triple comes last, so the type-based properties must be selected after all
			// triples are read.
			List<Triple> triples = new List<Triple> {
				Of (_ada, Rdf.Node ("email"), _graph.CreateLiteralNode ("ada@example.org")),
				Of (_ada, Rdf.Node ("homepage"), _graph.CreateLiteralNode ("http://example.org/ada")),
				Of (_ada, _type, Rdf.Node ("Person")),
			};
			Dictionary<IUriNode, List<IUriNode>> inverseFunctional = new Dictionary<IUriNode, List<IUriNode>> {
				{ Rdf.Node ("Person"), new List<IUriNode> { Rdf.Node ("email") } },
				{ Rdf.Node ("Band"), new List<IUriNode> { Rdf.Node ("homepage") } },
			};

			// homepage is inverse-functional only for Band, which this subject is not, so only
			// email is kept. With no label triple, the display text falls back to {no label}.
			UriRepresentation ada = new UriRepresentation (triples, new Dictionary<IUriNode, List<IUriNode>> (), inverseFunctional);

			Assert.Equal (Rdf.Node ("email"), Assert.Single (ada.InversFunctionalProperties.Keys));
			Assert.Single (ada.InversFunctionalProperties [Rdf.Node ("email")]);
			Assert.Empty (ada.FunctionalProperties);
			Assert.Equal ("{no label}", ada.DisplayLabels);
		}

		[Fact]
		public void UriRepresentationRefusesTriplesOfTwoSubjects ()
		{
			List<Triple> triples = new List<Triple> {
				Of (_ada, _type, Rdf.Node ("Person")),
				Of (new UriNode (new Uri ("http://example.org/new/charles")), _type, Rdf.Node ("Person")),
			};
			Dictionary<IUriNode, List<IUriNode>> none = new Dictionary<IUriNode, List<IUriNode>> ();
			// Assert.Throws requires exactly System.Exception rather than a subclass when the
			// triples name two subjects.
			Assert.Throws<Exception> (() => new UriRepresentation (triples, none, none));
		}
	}
}
