/*
 * SPARQL PREFIX declarations kept as static strings for building query text.
 */
namespace GaltaZo.DataTypes
{
	public class Prefix
	{
		public Prefix ()
		{
		}

		public static string MBO = "PREFIX mbo: <http://creativeartefact.org/>";
		public static string RDF = "PREFIX rdf: <http://www.w3.org/1999/02/22-rdf-syntax-ns#> ";
		public static string RDFS = "PREFIX rdfs: <http://www.w3.org/2000/01/rdf-schema#> ";
	}
}
