/*
 * Holds a URI node together with its rdf:type nodes, rdfs:label and rdfs:comment literals, and a
 * use count. It can be filled from a UriWithData by reading those three predicates. AllLabels and
 * AllComments join the literal values for display.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using VDS.RDF;

namespace GaltaZo.DataTypes
{
	/// <summary>
	/// Objects of this type will store only basic information of Uri nodes.
	/// </summary>
	public class BasicUriInfo
	{
		private IUriNode _uri;
		private List<IUriNode> _uriTypes;
		private List<ILiteralNode> _labels;
		private List<ILiteralNode> _comments;
		/// <summary>
		/// Starts at -1 in the constructors that take a URI; only the setter changes it afterwards.
		/// </summary>
		private int _useCount;

		public IUriNode Uri {
			get { return _uri; }
			set { _uri = value; }
		}

		public List<IUriNode> UriTypes {
			get { return _uriTypes; }
		}

		public List<ILiteralNode> Labels {
			get { return _labels; }
		}

		public List<ILiteralNode> Comments {
			get { return _comments; }
		}

		public int UseCount {
			get { return _useCount; }
			set { _useCount = value; }
		}

		public string AllLabels {
			get {
				if (_labels.Count == 0)
					return string.Empty;
				else {
					StringBuilder sb = new StringBuilder ();
					foreach (ILiteralNode ln in _labels)
						sb.Append (ln.Value + ", ");
					// Cuts the trailing ", ", so labels "a" and "b" give "a, b, " and then "a, b".
					return sb.ToString ().Substring (0, sb.ToString ().Length - 2);
				}
			}
		}

		public string AllComments {
			get {
				if (_comments.Count == 0)
					return string.Empty;
				else {
					StringBuilder sb = new StringBuilder ();
					foreach (ILiteralNode ln in _comments)
						sb.Append (ln.Value + " | ");
					// Cuts three characters, the length of the " | " separator.
					return sb.ToString ().Substring (0, sb.ToString ().Length - 3);
				}
			}
		}


		public BasicUriInfo (IUriNode uriNode)
		{
			_uri = uriNode;
			_uriTypes = new List<IUriNode> ();
			_labels = new List<ILiteralNode> ();
			_comments = new List<ILiteralNode> ();
			_useCount = -1;
		}

		/// <summary>
		/// Leaves all fields at their defaults: the URI and all three lists are null, and UseCount
		/// is 0 rather than -1.
		/// </summary>
		public BasicUriInfo ()
		{
		}

		public BasicUriInfo (IUriNode uriNode, IUriNode type) : this (uriNode)
		{
			// The type is added even when it is null.
			_uriTypes.Add (type);
		}

		/// <summary>
		/// Only the first entry per predicate is read; a type of the wrong node kind is added as
		/// null through the as cast, and labels and comments that are not literals are left out.
		/// </summary>
		public BasicUriInfo (UriWithData uriWithData) : this (uriWithData.Uri)
		{
			// Matches by comparing the predicate's string value with the full rdf:type URI.
			PredicatesWithData typePredicate = uriWithData.Predicates.FirstOrDefault (p => p.Predicate.Value () == "http://www.w3.org/1999/02/22-rdf-syntax-ns#type");
			if (typePredicate != null) {
				foreach (INode foundType in typePredicate.Objects) {
					_uriTypes.Add (foundType as IUriNode);
				}
			}
			PredicatesWithData labelPredicate = uriWithData.Predicates.FirstOrDefault (p => p.Predicate.Value () == "http://www.w3.org/2000/01/rdf-schema#label");
			if (labelPredicate != null) {
				foreach (INode foundLabel in labelPredicate.Objects) {
					if (foundLabel is ILiteralNode)
						_labels.Add (foundLabel as ILiteralNode);
				}
			}
			PredicatesWithData commentPredicate = uriWithData.Predicates.FirstOrDefault (p => p.Predicate.Value () == "http://www.w3.org/2000/01/rdf-schema#comment");
			if (commentPredicate != null) {
				foreach (INode foundComment in commentPredicate.Objects) {
					if (foundComment is ILiteralNode)
						_comments.Add (foundComment as ILiteralNode);
				}
			}
		}
	}
}
