/*
 * Contract for running SPARQL text, returning either a result set or a success flag.
 */
using VDS.RDF.Query;
using IxraRiaFunctions.Logging;

namespace GaltaZo
{
	public interface ISparqlQueryHandler
	{
		SparqlResultSet QueryWithResultSet (string query, Log log);

		bool QueryRaw (string query, Log log);
	}
}
