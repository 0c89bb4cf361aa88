/*
 * Serializable container holding one URI and its predicates, each with its objects.
 * AddPredicateAndObject groups objects under a matching predicate, and GetObjectsOfPredicate reads
 * them back. A second constructor rebuilds the data from a BasicUriInfo's types, labels and
 * comments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VDS.RDF;
using System.Runtime.Serialization;

namespace GaltaZo.DataTypes
{
	[DataContract]
	public class UriWithData
	{
		private IUriNode _uri;
		private List<PredicatesWithData> _predicates;

		[DataMember]
		public IUriNode Uri {
			get { return _uri; }
			private set { _uri = value; }
		}

		[DataMember]
		public List<PredicatesWithData> Predicates {
			get { return _predicates; }
			private set { _predicates = value; }
		}

		public UriWithData (IUriNode uri)
		{
			_uri = uri;
			_predicates = new List<PredicatesWithData> ();
		}

		public UriWithData (BasicUriInfo basicUriInfo) : this (basicUriInfo.Uri)
		{
			// The new graph serves only to create the three predicate nodes. Null types from
			// BasicUriInfo are dropped, because AddPredicateAndObject rejects a null object.
			Graph g = new Graph ();
			foreach (IUriNode t in basicUriInfo.UriTypes)
				AddPredicateAndObject (g.CreateUriNode ("rdf:type"), t);
			foreach (ILiteralNode lit in basicUriInfo.Labels)
				AddPredicateAndObject (g.CreateUriNode ("rdfs:label"), lit);
			foreach (ILiteralNode lit in basicUriInfo.Comments)
				AddPredicateAndObject (g.CreateUriNode ("rdfs:comment"), lit);
		}

		public bool ContainsValidData {
			get {
				if (string.IsNullOrWhiteSpace (_uri.Value ()))
					return false;
				foreach (PredicatesWithData p in _predicates) {
					if (p.ContainsValidData)
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Returns false without adding anything when either argument is null or has a blank value.
		/// Matching is by predicate string value, and duplicate objects are kept.
		/// </summary>
		public bool AddPredicateAndObject (IUriNode predicate, INode obj)
		{
			if (predicate == null || string.IsNullOrWhiteSpace (predicate.Value ()) || obj == null || string.IsNullOrWhiteSpace (obj.Value ()))
				return false;

			PredicatesWithData pd = _predicates.Where (p => p.Predicate.Value ().Equals (predicate.Value ())).FirstOrDefault ();
			if (pd == null) {
				pd = new PredicatesWithData (predicate);
				_predicates.Add (pd);
			}
			pd.Objects.Add (obj);
			return true;
		}

		/// <summary>
		/// Matches by node equality rather than string value. It returns the stored list itself;
		/// when nothing matches, it returns a new empty list, and changes to that list are not
		/// kept.
		/// </summary>
		public List<INode> GetObjectsOfPredicate (IUriNode predicate)
		{
			if (predicate != null) {
				foreach (PredicatesWithData p in this.Predicates) {
					if (p.Predicate.Equals (predicate))
						return p.Objects;
				}
			}
			return new List<INode> ();
		}
	}
}
