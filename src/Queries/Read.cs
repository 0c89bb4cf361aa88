using System.Collections.Generic;
using System;
using VDS.RDF;
using VDS.RDF.Query;
using IxraRiaFunctions.Logging;

namespace GaltaZo.Queries
{
	/// <summary>
	/// Reads resources from one graph of the store; values are set as query parameters.
	/// </summary>
	public static class Read
	{
		/// <summary>
		/// Every predicate and object of uri in the graph; each triple's subject is uri itself.
		/// </summary>
		public static List<Triple> AllTriplesOfUriAsTripleList (string graphIri, IUriNode uri, ISparqlQueryHandler sparqlQueryHandler, Log log)
		{
			SparqlParameterizedString command = new SparqlParameterizedString ("SELECT ?predicate ?object FROM @graph WHERE { @subject ?predicate ?object }");
			command.SetUri ("graph", new Uri (graphIri));
			command.SetParameter ("subject", uri);

			List<Triple> triples = new List<Triple> ();
			foreach (ISparqlResult sr in sparqlQueryHandler.QueryWithResultSet (command.ToString (), log))
				triples.Add (new Triple (uri, sr ["predicate"], sr ["object"]));
			return triples;
		}

		public static List<INode> AllObjectsOfPredicate (string graphIri, IUriNode subject, IUriNode predicate, ISparqlQueryHandler sparqlQueryHandler, Log log)
		{
			SparqlParameterizedString command = new SparqlParameterizedString ("SELECT ?object FROM @graph WHERE { @subject @predicate ?object }");
			command.SetUri ("graph", new Uri (graphIri));
			command.SetParameter ("subject", subject);
			command.SetParameter ("predicate", predicate);

			List<INode> objects = new List<INode> ();
			foreach (ISparqlResult sr in sparqlQueryHandler.QueryWithResultSet (command.ToString (), log))
				objects.Add (sr ["object"]);
			return objects;
		}
	}
}
