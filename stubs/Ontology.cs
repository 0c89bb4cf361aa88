// Stand-in for dotNetRDF 2's ontology API (VDS.RDF.Ontology), which dotNetRdf.Core 3 does not have:
// a graph with the owl prefix, and classes read from rdfs:subClassOf and owl:disjointWith.
using System;
using System.Collections.Generic;
using System.Linq;

namespace VDS.RDF.Ontology
{
	public class OntologyGraph : Graph
	{
		public OntologyGraph ()
		{
			NamespaceMap.AddNamespace ("owl", new Uri ("http://www.w3.org/2002/07/owl#"));
		}

		public override IUriNode CreateUriNode (Uri uri)
		{
			return NodeMembers.Record (base.CreateUriNode (uri), this);
		}

		public override IUriNode CreateUriNode (string qName)
		{
			return NodeMembers.Record (base.CreateUriNode (qName), this);
		}

		public OntologyClass CreateOntologyClass (INode resource)
		{
			return new OntologyClass (resource, this);
		}
	}

	/// <summary>
	/// Two classes are equal when their resources are.
	/// </summary>
	public class OntologyClass
	{
		private readonly IGraph _graph;
		private readonly IUriNode _subClassOf;
		private readonly IUriNode _disjointWith;

		public INode Resource { get; }

		public OntologyClass (INode resource, IGraph graph)
		{
			Resource = resource;
			_graph = graph;
			_subClassOf = graph.CreateUriNode ("rdfs:subClassOf");
			_disjointWith = graph.CreateUriNode ("owl:disjointWith");
		}

		/// <summary>
		/// Every class above this one, at every level.
		/// </summary>
		public IEnumerable<OntologyClass> SuperClasses {
			get { return Follow (n => _graph.GetTriplesWithSubjectPredicate (n, _subClassOf).Select (t => t.Object)); }
		}

		/// <summary>
		/// Every class below this one, at every level.
		/// </summary>
		public IEnumerable<OntologyClass> SubClasses {
			get { return Follow (n => _graph.GetTriplesWithPredicateObject (_subClassOf, n).Select (t => t.Subject)); }
		}

		/// <summary>
		/// Classes named by owl:disjointWith in either direction.
		/// </summary>
		public IEnumerable<OntologyClass> DisjointClasses {
			get {
				return _graph.GetTriplesWithSubjectPredicate (Resource, _disjointWith).Select (t => t.Object)
					.Concat (_graph.GetTriplesWithPredicateObject (_disjointWith, Resource).Select (t => t.Subject))
					.Distinct ().Select (n => new OntologyClass (n, _graph)).ToList ();
			}
		}

		public bool IsTopClass {
			get { return !SuperClasses.Any (); }
		}

		private List<OntologyClass> Follow (Func<INode, IEnumerable<INode>> next)
		{
			HashSet<INode> seen = new HashSet<INode> { Resource };
			List<INode> found = new List<INode> ();
			for (int i = -1; i < found.Count; i++) {
				foreach (INode n in next (i < 0 ? Resource : found [i])) {
					if (seen.Add (n))
						found.Add (n);
				}
			}
			return found.Select (n => new OntologyClass (n, _graph)).ToList ();
		}

		public override bool Equals (object obj)
		{
			OntologyClass other = obj as OntologyClass;
			return other != null && Resource.Equals (other.Resource);
		}

		public override int GetHashCode ()
		{
			return Resource.GetHashCode ();
		}
	}
}
