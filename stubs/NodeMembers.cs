// Stand-in for members of dotNetRDF 2 that dotNetRdf.Core 3 dropped: in 3 a node belongs to no
// graph, so the graph that made a node (OntologyGraph) or that a node was copied into is recorded
// here.
using System.Runtime.CompilerServices;

namespace VDS.RDF
{
	public static class NodeMembers
	{
		private static readonly ConditionalWeakTable<INode, IGraph> _graphs = new ConditionalWeakTable<INode, IGraph> ();

		internal static T Record<T> (T node, IGraph graph) where T : INode
		{
			_graphs.AddOrUpdate (node, graph);
			return node;
		}

		extension (INode node)
		{
			/// <summary>
			/// The graph that made the node or that it was copied into, else an empty graph.
			/// </summary>
			public IGraph Graph {
				get { return _graphs.TryGetValue (node, out IGraph graph) ? graph : new VDS.RDF.Graph (); }
			}
		}

		public static INode CopyNode (this INode node, IGraph target, bool keepOriginalGraphUri)
		{
			return Record (node, target);
		}
	}
}
