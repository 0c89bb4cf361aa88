/*
 * Builds side-by-side rows that compare two UriRepresentations. Create gathers the predicates of
 * both items and turns each side's objects for a predicate into display strings. It then emits one
 * row per string: text in both columns when both sides have it, otherwise text on one side and an
 * empty string on the other. Literals display through ToString. URI objects display their
 * rdfs:label values, looked up first in the ontology graph and then in the node's own graph.
 * Predicates show their ontology labels, or the full URI when there are none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VDS.RDF;
using VDS.RDF.Ontology;
using IxraRiaFunctions.Logging;
using GaltaZo.DataTypes;

namespace GaltaZo.Duplicates
{
	public class UrlCompareElement
	{
		public string Predicate { get; set; }
		public string ObjectSource { get; set; }
		public string ObjectTarget { get; set; }

		public UrlCompareElement ()
		{
			Predicate = string.Empty;
			ObjectSource = string.Empty;
			ObjectTarget = string.Empty;
		}

		public static List<UrlCompareElement> Create (UriRepresentation firstItem, UriRepresentation secondItem, OntologyGraph ontologyGraph, Log log)
		{
			if (firstItem == null || secondItem == null) {
				log.Add ("UrlCompareElement.Create: Both compare items have to be not null.");
				// Returns null rather than an empty list.
				return null;
			}

			// Contains uses node equality; the first item's predicates come first, followed by any
			// new ones from the second item.
			List<IUriNode> predicates = new List<IUriNode> ();
			foreach (PredicatesWithData dataItem in firstItem.Predicates) {
				if (!predicates.Contains (dataItem.Predicate))
					predicates.Add (dataItem.Predicate);
			}
			foreach (PredicatesWithData dataItem in secondItem.Predicates) {
				if (!predicates.Contains (dataItem.Predicate))
					predicates.Add (dataItem.Predicate);
			}

			List<UrlCompareElement> retVal = new List<UrlCompareElement> ();
			foreach (IUriNode p in predicates) {
				List<string> sources = GetObjectsStringList (p, firstItem.Predicates, ontologyGraph, log);
				List<string> targets = GetObjectsStringList (p, secondItem.Predicates, ontologyGraph, log);

				// For each predicate, rows in source order come first, then target-only rows.
				// Sources [A, B] and targets [B, C] give the rows (A, ""), (B, B) and ("", C).
				foreach (string s in sources) {
					if (targets.Contains (s))
						retVal.Add (CreateDisplayElement (p, s, s, ontologyGraph, log));
					else
						retVal.Add (CreateDisplayElement (p, s, string.Empty, ontologyGraph, log));
				}

				foreach (string t in targets) {
					if (!sources.Contains (t))
						retVal.Add (CreateDisplayElement (p, string.Empty, t, ontologyGraph, log));
				}
			}

			return retVal;
		}

		private static List<string> GetObjectsStringList (IUriNode predicate, List<PredicatesWithData> predicateDataList, OntologyGraph ontologyGraph, Log log)
		{
			List<string> objDatas = new List<string> ();
			foreach (PredicatesWithData p in predicateDataList) {
				// Matches by URI string and stops after the first matching group.
				if (p.Predicate.Uri.ToString ().Equals (predicate.Uri.ToString ())) {
					foreach (INode node in p.Objects) {
						string t = CreateDisplayString4Object (node, ontologyGraph, log);
						// Identical display texts are collapsed, so two different nodes with the
						// same label count once.
						if (!objDatas.Contains (t))
							objDatas.Add (t);
					}
					break;
				}
			}
			return objDatas;
		}

		private static string CreateDisplayString4Object (INode obj, OntologyGraph ontologyGraph, Log log)
		{
			string retVal = string.Empty;

			if (obj == null) {
				return string.Empty;
			}
			ILiteralNode literal = obj as ILiteralNode;
			if (literal != null) {
				return literal.ToString ();
			}
			IUriNode uri = obj as IUriNode;
			if (uri != null) {
				Triple[] tempTripleList = ontologyGraph.GetTriplesWithSubjectPredicate (uri, ontologyGraph.CreateUriNode ("rdfs:label")).ToArray ();
				foreach (Triple t in tempTripleList) {
					retVal += t.Object.Value () + ", ";
				}
				// A length above 1 means at least one ", " was appended; the last one is cut off.
				if (retVal.Length > 1)
					retVal = retVal.Substring (0, retVal.Length - 2);
				else {
					// Falls back to the labels in the node's own graph, and shows "no labels
					// found." when that graph has none either.
					tempTripleList = uri.Graph.GetTriplesWithSubjectPredicate (uri, uri.Graph.CreateUriNode ("rdfs:label")).ToArray ();
					foreach (Triple t in tempTripleList) {
						retVal += t.Object.Value () + ", ";
					}
					if (retVal.Length > 1)
						retVal = retVal.Substring (0, retVal.Length - 2);
					else
						retVal = "no labels found.";
				}
			} else {
				// Any other node kind is logged, and an empty string is returned for it.
				log.Add ("Error in SelectFromMultipleHits.CreateDisplayElement - can't deal with object-nodes of type [" + obj.GetType ().ToString () + "].");
			}
			return retVal;
		}


		private static UrlCompareElement CreateDisplayElement (IUriNode predicate, string objSource, string objTarget, OntologyGraph ontologyGraph, Log log)
		{
			UrlCompareElement element = new UrlCompareElement ();
			if (predicate == null) {
				element.Predicate = "Error getting data: NULL";
			} else {	
				// Get label for Predicate
				Triple[] tempTripleList = ontologyGraph.GetTriplesWithSubjectPredicate (predicate, ontologyGraph.CreateUriNode ("rdfs:label")).ToArray ();
				foreach (Triple t in tempTripleList) {
					element.Predicate += t.Object.Value () + ", ";
				}
				// Predicate starts as string.Empty from the constructor, so a length above 1 means
				// a label was appended; without one, the full URI is shown.
				if (element.Predicate.Length > 1)
					element.Predicate = element.Predicate.Substring (0, element.Predicate.Length - 2);
				else
					element.Predicate = predicate.Uri.ToString ();
			}

			// Set object values.
			element.ObjectSource = objSource;
			element.ObjectTarget = objTarget;

			return element;
		}
	}
}
