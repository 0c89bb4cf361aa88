/*
 * Helpers shared by the tests. Every snippet gets the same five prefix lines, so test data can use
 * rdfs, owl, mbo, res and new names without declaring them. Parse gives an in-memory graph, File
 * writes a temporary Turtle file for APIs that take a path, and Node makes an ontology IRI from a
 * local name.
 */
using System;
using System.IO;
using VDS.RDF;
using VDS.RDF.Parsing;

namespace GaltaZo.Tests
{
	/// <summary>
	/// The example's sample files, and small Turtle data with the prefixes they use.
	/// </summary>
	static class Rdf
	{
		public const string GraphIri = "http://example.org/store";
		public const string Ontology = "http://example.org/ontology/";

		private const string Prefixes = "@prefix rdfs: <http://www.w3.org/2000/01/rdf-schema#> .\n"
			+ "@prefix owl: <http://www.w3.org/2002/07/owl#> .\n"
			+ "@prefix mbo: <http://example.org/ontology/> .\n"
			+ "@prefix res: <http://example.org/store/> .\n"
			+ "@prefix new: <http://example.org/new/> .\n";

		public static string Sample (string name)
		{
			return Path.Combine (AppContext.BaseDirectory, name);
		}

		public static Graph Parse (string turtle)
		{
			Graph graph = new Graph ();
			graph.LoadFromString (Prefixes + turtle, new TurtleParser ());
			return graph;
		}

		/// <summary>
		/// Each call creates a new temporary file, which is not deleted afterwards.
		/// </summary>
		public static string File (string turtle)
		{
			string path = Path.GetTempFileName ();
			System.IO.File.WriteAllText (path, Prefixes + turtle);
			return path;
		}

		/// <summary>
		/// The node belongs to no graph; URI nodes compare by their IRI, so it still equals nodes
		/// read from files.
		/// </summary>
		public static IUriNode Node (string name)
		{
			return new UriNode (new Uri (Ontology + name));
		}
	}
}
