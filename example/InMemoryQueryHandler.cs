using System;
using VDS.RDF;
using VDS.RDF.Parsing;
using VDS.RDF.Query;
using VDS.RDF.Query.Datasets;
using IxraRiaFunctions.Logging;
using GaltaZo;

namespace GaltaZo.Example
{
	/// <summary>
	/// The caller's part: runs queries with dotNetRDF's in-memory engine over a store file, loaded
	/// as the named graph graphIri; queries without FROM see the union of all graphs.
	/// </summary>
	public class InMemoryQueryHandler : ISparqlQueryHandler
	{
		private readonly LeviathanQueryProcessor _processor;
		private readonly SparqlQueryParser _parser = new SparqlQueryParser ();

		public InMemoryQueryHandler (string storeFile, string graphIri)
		{
			Graph graph = new Graph (new UriNode (new Uri (graphIri)));
			FileLoader.Load (graph, storeFile, new TurtleParser ());
			TripleStore store = new TripleStore ();
			store.Add (graph);
			_processor = new LeviathanQueryProcessor (new InMemoryDataset (store, true));
		}

		public SparqlResultSet QueryWithResultSet (string query, Log log)
		{
			try {
				return (SparqlResultSet)_processor.ProcessQuery (_parser.ParseFromString (query));
			} catch (Exception e) {
				log.Add ("Error running the query [" + query + "]: " + e.Message);
				return new SparqlResultSet ();
			}
		}

		public bool QueryRaw (string query, Log log)
		{
			try {
				return _processor.ProcessQuery (_parser.ParseFromString (query)) != null;
			} catch (Exception e) {
				log.Add ("Error running the query [" + query + "]: " + e.Message);
				return false;
			}
		}
	}
}
