/*
 * Builds a view of one subject from its triples. The constructor first checks that all triples
 * share the subject. One pass collects types, labels and comments into sorted, duplicate-free
 * lists and groups every object by predicate. While doing so, each rdf:type object pulls in
 * property keys from the two supplied per-type maps. A second pass fills those keys with sorted,
 * distinct objects. The Display properties join the lists into comma-separated text and show a
 * placeholder when a list is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VDS.RDF;

namespace GaltaZo.DataTypes
{
	public class UriRepresentation
	{
		private List<ILiteralNode> _labels;
		private List<ILiteralNode> _comments;
		private List<IUriNode> _types;
		private List<PredicatesWithData> _predicates;
		/// <summary>
		/// Holds the caller's own list object, which Triples then exposes.
		/// </summary>
		private List<Triple> _triples;

		public IUriNode Uri { 
			get;
			private set;
		}

		/// <summary>
		/// Keys are property nodes taken from the per-type map; each value is a sorted, distinct
		/// list of that property's objects for this subject.
		/// </summary>
		public Dictionary<IUriNode, List<INode>> FunctionalProperties {
			get;
			private set;
		}

		public Dictionary<IUriNode, List<INode>> InversFunctionalProperties {
			get;
			private set;
		}

		public IReadOnlyList<ILiteralNode> Labels {
			get { return _labels; }
		}

		public  IReadOnlyList<ILiteralNode> Comments {
			get { return _comments; }
		}

		public IReadOnlyList<IUriNode> Types {
			get { return _types; }
		}

		/// <summary>
		/// Unlike the other lists, this one is returned as a mutable List.
		/// </summary>
		public List<PredicatesWithData> Predicates {
			get { return _predicates; }
		}

		public IReadOnlyList<Triple> Triples {
			get { return _triples; }
		}

		public string DisplayLabels {
			get {
				if (_labels.Count == 0)
					return "{no label}";

				StringBuilder sb = new StringBuilder ();
				foreach (ILiteralNode l in _labels) {
					// Uses each literal's ToString rather than its bare Value.
					sb.Append (l.ToString () + ", ");
				}
				string retVal = sb.ToString ();
				if (retVal.Length >= 2)
					retVal = retVal.Substring (0, retVal.Length - 2);
				return retVal;
			}
		}

		public string DisplayComments {
			get {
				if (_comments.Count == 0)
					return "{no comments}";

				StringBuilder sb = new StringBuilder ();
				foreach (ILiteralNode l in _comments) {
					sb.Append (l.ToString () + ", ");
				}
				string retVal = sb.ToString ();
				if (retVal.Length >= 2)
					retVal = retVal.Substring (0, retVal.Length - 2);
				return retVal;
			}
		}

		public string DisplayTypes {
			get {
				if (Types.Count == 0)
					return "{no types}";

				StringBuilder sb = new StringBuilder ();
				foreach (IUriNode u in Types) {
					// Shows the fragment without its "#" when there is one, otherwise the last
					// path segment. A type ending in "#Class" shows "Class"; one ending in
					// "/Person" with no fragment shows "Person".
					sb.Append ((u.Uri.Fragment.Length > 1 ? u.Uri.Fragment.Substring (1) : u.Uri.Segments [u.Uri.Segments.Length - 1]) + ", ");
				}
				string retVal = sb.ToString ();
				if (retVal.Length >= 2)
					retVal = retVal.Substring (0, retVal.Length - 2);
				return retVal;
			}
		}

		public UriRepresentation (List<Triple> triplesOfSubject, Dictionary<IUriNode, List<IUriNode>> functionalProperties, Dictionary<IUriNode, List<IUriNode>> inverseFunctionalProperties)
		{
			if (triplesOfSubject == null || triplesOfSubject.Count == 0)
                	throw new Exception ("List of triples to create an instance of GaltaZo.Duplicates.DuplicateFinderUriRepresentation can't be empty");
        
			// Subjects are compared by node equality, so equal nodes from separate statements
			// count as one subject.
			IUriNode subject = triplesOfSubject[0].Subject as IUriNode;
			// If the first subject is not a URI node, the cast gives null; no subject equals null,
			// so the same-subject exception is thrown.
			foreach (Triple t in triplesOfSubject) {
				if (!t.Subject.Equals (subject))
					throw new Exception ("All triples to create an instance of GaltaZo.Duplicates.DuplicateFinderUriRepresentation have to have the same subject.");
			}
			this.Uri = subject;

			_predicates = new List<PredicatesWithData> ();
			_labels = new List<ILiteralNode> ();
			_comments = new List<ILiteralNode> ();
			FunctionalProperties = new Dictionary<IUriNode, List<INode>> ();
			InversFunctionalProperties = new Dictionary<IUriNode, List<INode>> ();
			_types = new List<IUriNode> ();
			_triples = triplesOfSubject;

			foreach (Triple t in triplesOfSubject) {
				IUriNode predicate = t.Predicate as IUriNode;
				if (predicate == null)
					throw new Exception ("The predicate for the triple [" + t.ToString () + "] is not an UriNode but a [" + t.Predicate.NodeType.ToString () + "]. This is not allowed!");
				// Types, labels and comments are recognized by comparing the full predicate URI
				// string.
				if (predicate.Uri.ToString () == "http://www.w3.org/1999/02/22-rdf-syntax-ns#type") {
					IUriNode type = t.Object as IUriNode;
					if (type == null)
						throw new Exception ("The object for the triple [" + t.ToString () + "] is not an UriNode but a [" + t.Object.NodeType.ToString () + "]. Types have to be a Uri!");
					AddType (type);
					// The lookup uses node equality on the type. Each property listed for the type
					// gets one empty list, and a property shared by several types is added only
					// once.
					if (functionalProperties.ContainsKey (type)) {
						foreach (IUriNode n in functionalProperties[type]) {
							if (!FunctionalProperties.ContainsKey (n))
								FunctionalProperties.Add (n, new List<INode> ());
						}
					}
					if (inverseFunctionalProperties.ContainsKey (type)) {
						foreach (IUriNode n in inverseFunctionalProperties[type]) {
							if (!InversFunctionalProperties.ContainsKey (n))
								InversFunctionalProperties.Add (n, new List<INode> ());
						}
					}
				}
				// A label or comment that is not a literal is left out of the labels and comments.
				if (predicate.Uri.ToString () == "http://www.w3.org/2000/01/rdf-schema#label" && t.Object is ILiteralNode) {
					AddLabel (t.Object as ILiteralNode);
				}
				if (predicate.Uri.ToString () == "http://www.w3.org/2000/01/rdf-schema#comment" && t.Object is ILiteralNode) {
					AddComment (t.Object as ILiteralNode);
				}

				// Every triple is also grouped here, type, label and comment triples included;
				// objects with blank values are dropped.
				AddPredicateAndObject (predicate, t.Object);

			}

			// This must be a separate pass after the first one. The keys exist only once every
			// type has been seen, so a triple placed before its rdf:type triple would otherwise be
			// missed.
			foreach (Triple t in triplesOfSubject) {
				if (FunctionalProperties.ContainsKey (t.Predicate as IUriNode)) {
					// The list is kept sorted, so a negative result's complement is the insertion
					// point. For example, searching [a, c] for b returns ~1, and b is inserted at
					// index 1; a value already present is skipped.
					int index = FunctionalProperties [t.Predicate as IUriNode].BinarySearch (t.Object);
					if (index < 0)
						FunctionalProperties [t.Predicate as IUriNode].Insert (~index, t.Object);
				}
				if (InversFunctionalProperties.ContainsKey (t.Predicate as IUriNode)) {
					int index = InversFunctionalProperties [t.Predicate as IUriNode].BinarySearch (t.Object);
					if (index < 0)
						InversFunctionalProperties [t.Predicate as IUriNode].Insert (~index, t.Object);
				}
			}
		}

		/// <summary>
		/// Groups objects under the first entry whose predicate string value matches. A null or
		/// blank predicate or object is ignored silently.
		/// </summary>
		private void AddPredicateAndObject (IUriNode predicate, INode obj)
		{
			if (predicate == null || string.IsNullOrWhiteSpace (predicate.Value ()) || obj == null || string.IsNullOrWhiteSpace (obj.Value ()))
				return;

			PredicatesWithData pd = _predicates.Where (p => p.Predicate.Value ().Equals (predicate.Value ())).FirstOrDefault ();
			if (pd == null) {
				pd = new PredicatesWithData (predicate);
				_predicates.Add (pd);
			}
			pd.Objects.Add (obj);
		}

		public void AddLabel (ILiteralNode label)
		{
			// Keeps the list sorted and distinct, so adding an equal label again does nothing.
			// AddComment and AddType follow the same pattern.
			int index = _labels.BinarySearch (label);
			if (index < 0)
				_labels.Insert (~index, label);
		}

		public void AddComment (ILiteralNode comment)
		{
			int index = _comments.BinarySearch (comment);
			if (index < 0)
				_comments.Insert (~index, comment);
		}

		public void AddType (IUriNode type)
		{
			int index = _types.BinarySearch (type);
			if (index < 0)
				_types.Insert (~index, type);
		}
	}
}
