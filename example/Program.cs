/*
 * Parses the three file paths, builds the ontology-derived type information, the duplicate finder
 * and an in-memory store handler, then loads the new data into its own graph. It prints each new
 * subject with its candidate duplicates, and for each pair a row per predicate comparing both
 * sides. The finder and the comparison rows share the ontology graph held by CompatibleTypes, and
 * all three steps write to one Log that is printed after the results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using VDS.RDF;
using VDS.RDF.Parsing;
using IxraRiaFunctions.Logging;
using GaltaZo.DataTypes;
using GaltaZo.Duplicates;

namespace GaltaZo.Example
{
	/// <summary>
	/// Looks for resources in a store that may duplicate the new data:
	/// Example [ontology.ttl store.ttl newdata.ttl]; with no arguments the sample files are used.
	/// </summary>
	public static class Program
	{
		private const string GraphIri = "http://example.org/store";

		public static int Main (string[] args)
		{
			// Only zero or exactly three arguments are accepted; one, two or four print the usage
			// line and return exit code 2.
			if (args.Length != 0 && args.Length != 3) {
				Console.WriteLine ("Usage: Example [ontology.ttl store.ttl newdata.ttl]");
				return 2;
			}
			// Without arguments each path falls back to the sample file of the same name next to
			// the executable.
			string ontologyFile = args.Length == 3 ? args [0] : Path.Combine (AppContext.BaseDirectory, "ontology.ttl");
			string storeFile = args.Length == 3 ? args [1] : Path.Combine (AppContext.BaseDirectory, "store.ttl");
			string newDataFile = args.Length == 3 ? args [2] : Path.Combine (AppContext.BaseDirectory, "newdata.ttl");

			Log log = new Log ();
			CompatibleTypes types = new CompatibleTypes (new List<string> { ontologyFile }, log);
			DuplicateFinder finder = new DuplicateFinder (types.OntologyGraph);
			// The same graph IRI names the loaded graph here and is passed to the search below, so
			// the FROM clauses of the generated queries reach the loaded data.
			ISparqlQueryHandler store = new InMemoryQueryHandler (storeFile, GraphIri);
			Graph newData = new Graph ();
			FileLoader.Load (newData, newDataFile, new TurtleParser ());

			// A null result means the search was cancelled, as the tests expect for a blank
			// subject, and then nothing is printed.
			Dictionary<UriRepresentation, List<UriRepresentation>> hits = finder.ExecuteNoResolve (newData, store, GraphIri, false, log);
			if (hits != null) {
				foreach (KeyValuePair<UriRepresentation, List<UriRepresentation>> hit in hits) {
					Console.WriteLine ("New: " + hit.Key.DisplayLabels + " [" + hit.Key.DisplayTypes + "]");
					foreach (UriRepresentation candidate in hit.Value) {
						Console.WriteLine ("  Candidate: " + candidate.Uri + " " + candidate.DisplayLabels + " [" + candidate.DisplayTypes + "]");
						foreach (UrlCompareElement row in UrlCompareElement.Create (hit.Key, candidate, types.OntologyGraph, log))
							Console.WriteLine ("    " + row.Predicate + ": " + row.ObjectSource + " | " + row.ObjectTarget);
					}
				}
			}
			// The Log section appears only when some step recorded an entry.
			if (log.Count > 0)
				Console.WriteLine ("Log:" + Environment.NewLine + log);
			return 0;
		}
	}
}
