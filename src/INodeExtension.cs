using VDS.RDF;
using VDS.RDF.Writing.Formatting;

namespace GaltaZo
{
	public static class INodeExtension
	{
		private static readonly SparqlFormatter _formatter = new SparqlFormatter ();

		/// <summary>
		/// The node's text: a URI as its string, a literal's lexical value without language or
		/// datatype, a blank node's id.
		/// </summary>
		public static string Value (this INode node)
		{
			switch (node) {
			case IUriNode uri:
				return uri.Uri.ToString ();
			case ILiteralNode literal:
				return literal.Value;
			case IBlankNode blank:
				return blank.InternalID;
			default:
				return node.ToString ();
			}
		}

		/// <summary>
		/// The node as a term in SPARQL text, for example a URI as &lt;...&gt; and a literal quoted
		/// and escaped; a literal keeps its language tag or datatype only when asked to.
		/// </summary>
		public static string AsSparqlQueryItem (this INode node, bool withLanguageOrDatatype)
		{
			ILiteralNode literal = node as ILiteralNode;
			if (literal != null && !withLanguageOrDatatype)
				node = new LiteralNode (literal.Value);
			return _formatter.Format (node);
		}
	}
}
