/*
 * Finds resources already held in a SPARQL store that may duplicate the subjects of a graph about
 * to be inserted, and can resolve each subject to one of them. ExecuteNoResolve walks every
 * subject of the new graph and collects store instances of compatible types. It keeps those whose
 * inverse functional property values or labels match, then drops candidates whose referring
 * parents do not match. ExecuteWithResolve turns that candidate map into a replacement map, either
 * taking a candidate whose compared values are all filled or asking the user in a modal dialog on
 * the UI thread. All lookups share a per-instance cache of representations keyed by URI node, so a
 * resource read once is reused for the finder's lifetime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VDS.RDF;
using VDS.RDF.Ontology;
using VDS.RDF.Query;
using VDS.RDF.Query.Builder.Expressions;
using IxraRiaFunctions.Logging;
using GaltaZo.DataTypes;
using VDS.RDF.Query.Builder;
using System.Windows;

namespace GaltaZo.Duplicates
{
    /// <summary>
    /// Holds two caches with different lifetimes: _cache lives as long as the instance, while the
    /// type-to-instances cache in ExecuteNoResolve is rebuilt on each call.
    /// </summary>
    public class DuplicateFinder
    {

        #region private properties

        /// <summary>
        /// Supplies the ontology graph, the type compatibility lookup and the functional and
        /// inverse functional property maps that every UriRepresentation here is built with.
        /// </summary>
        private CompatibleTypes _compatibleTypes;
        /// <summary>
        /// Time of day down to millionths of a second, used only for the console line that marks
        /// the end of a run.
        /// </summary>
        private string dateFormat = "HH:mm:ss:ffffff";

        #endregion private properties

        public DuplicateFinder(OntologyGraph ontologyGraph)
        {
            this._compatibleTypes = new CompatibleTypes(ontologyGraph);
            _cache = new Dictionary<IUriNode, UriRepresentation>();
        }

        /// <summary>
        /// Builds the type compatibility data from a list of resources instead of an already loaded
        /// ontology graph; both constructors start with an empty representation cache.
        /// </summary>
        public DuplicateFinder(List<string> resources, Log log)
        {
            this._compatibleTypes = new CompatibleTypes(resources, log);
            _cache = new Dictionary<IUriNode, UriRepresentation>();
        }

        /// <summary>
        /// Returns a map from subjects of graph2Insert to the store resources that should replace
        /// them, or null when the search or the user cancelled. A subject without an entry keeps
        /// its own URI, which happens when no candidate survived or the user chose to create a new
        /// one.
        /// </summary>
        public Dictionary<IUriNode, IUriNode> ExecuteWithResolve(
            IGraph graph2Insert,
            ISparqlQueryHandler target,
            string graphIri,
            bool askUserWhenOneDuplicateFound,
            Log log)
        {
            Dictionary<UriRepresentation, List<UriRepresentation>> candidatesBySubject =
                ExecuteNoResolve(graph2Insert, target, graphIri, askUserWhenOneDuplicateFound, log);
            if (candidatesBySubject == null) return null;

            Dictionary<IUriNode, IUriNode> replacementList = new Dictionary<IUriNode, IUriNode>();
            foreach (UriRepresentation key in candidatesBySubject.Keys)
            {

                // Because & binds tighter than ||, this reads as (exactly one candidate and the
                // caller wants to be asked) or (several candidates); two candidates always enter
                // here, one candidate only when askUserWhenOneDuplicateFound is true.
                if (candidatesBySubject[key].Count == 1 & askUserWhenOneDuplicateFound
                    || candidatesBySubject[key].Count > 1)
                {

                    // The first candidate in list order whose compared properties all have values
                    // on both sides is taken without asking.
                    UriRepresentation match = Check4CompleteCopy(key, candidatesBySubject[key], log);
                    if (match != null)
                    {
                        replacementList.Add(key.Uri, match.Uri);
                        continue;
                    }


                    // Invoke blocks until the modal dialog closes, so the replacement and
                    // log.IsCancel are set before the next lines read them; the window is created
                    // on the UI thread.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        SelectFromMultipleHits selector = new SelectFromMultipleHits(target, graphIri, _compatibleTypes.OntologyGraph);
                        selector.Init(candidatesBySubject[key], key, log);
                        selector.ShowDialog();
                        if (selector.Result == SelectFromMultipleHitsResult.useSelected)
                        {
                            // The chosen store node is copied into graph2Insert so the replacement
                            // belongs to the graph that will be rewritten.
                            IUriNode item = selector.SelectedUriNode.CopyNode(graph2Insert, false) as IUriNode;
                            if (item == null)
                            {
                                log.Add("Error transforming the selected node. Can't add information to you data");
                                // Leaves only the lambda; this subject gets no replacement and the
                                // loop goes on.
                                return;
                            }
                            replacementList.Add(key.Uri, item);
                        }
                        if (selector.Result == SelectFromMultipleHitsResult.cancel)
                        {
                            log.Add("Operation canceled by user interaction");
                            log.IsCancel = true;
                        }
                    }));

                    // Cancelling discards the replacements already collected for earlier subjects.
                    if (log.IsCancel) return null;

                    continue;
                }

                // A single candidate with no question asked is accepted as it is, without the
                // complete-copy check.
                if (candidatesBySubject[key].Count == 1 && !askUserWhenOneDuplicateFound)
                {
                    IUriNode newNode = candidatesBySubject[key][0].Uri.CopyNode(graph2Insert, false) as IUriNode;
                    if (newNode == null)
                    {
                        log.Add("Error transforming the duplicated node. Can't add information to you data");
                        continue;
                    }
                    replacementList.Add(key.Uri, newNode);
                    continue;
                }
            }

            Console.WriteLine("Check4Duplicates ends " + DateTime.Now.ToString(dateFormat));

            return replacementList;
        }

        /// <summary>
        /// Returns, for each subject of graph2Insert that keeps at least one candidate, its
        /// possible duplicates in the store. Returns null when cancelled or when a subject is not a
        /// URI node. Subjects without candidates are left out of the map.
        /// </summary>
        public Dictionary<UriRepresentation, List<UriRepresentation>> ExecuteNoResolve(
            IGraph graph2Insert,
            ISparqlQueryHandler target,
            string graphIri,
            bool askUserWhenOneDuplicateFound,
            Log log)
        {
            Dictionary<UriRepresentation, List<UriRepresentation>> result = new Dictionary<UriRepresentation, List<UriRepresentation>>();

            // Maps each ontology type to the sorted store URIs having it, so a type is queried
            // once per call however many subjects share it.
            Dictionary<IUriNode, List<IUriNode>> uri4TypeCache = new Dictionary<IUriNode, List<IUriNode>>();
            foreach (INode node in graph2Insert.Nodes)
            {
                // Stops between nodes once a cancel has been recorded in the log.
                if (log.IsCancel) return null;

                // Vor.: node ist UriNode

                List<Triple> triples = graph2Insert.GetTriplesWithSubject(node).ToList<Triple>();
                // Nodes that appear only as objects, such as literals, have no triples of their
                // own and are skipped.
                if (triples.Count == 0) continue;

                IUriNode sourceNode = node as IUriNode;
                if (sourceNode == null)
                {
                    log.Add("We have found a node of type [" + node.GetType().ToString()
                        + "] as a subject in your graph. Only subjects of type [IUriNode] ar allowed.");
                    log.IsCancel = true;
                    return null;
                }

                UriRepresentation currentElement = CreateDuplicateFinderUriRepresentation(triples);

                // Suche nach allen Elementen, welche den gleichen Typ haben wie node
                List<UriRepresentation> candidates = Check4Candidates(target, graphIri, currentElement, uri4TypeCache, log);
                // Parents already handled in this loop are judged by their entries in result, so
                // the outcome can depend on the order of graph2Insert.Nodes.
                if (candidates.Count >= 1)
                    CheckParentsOfCandidates(currentElement, graph2Insert, candidates, graphIri, target, result, log);

                if (candidates.Count > 0)
                    result.Add(currentElement, candidates);
            }
            Console.WriteLine("Check4Duplicates ends " + DateTime.Now.ToString(dateFormat));
            return result;
        }


        /// <summary>
        /// Returns the first candidate whose comparison with currentNode has no row with a blank
        /// source or target value, or null if every candidate has such a row; a candidate with an
        /// empty comparison list counts as a match.
        /// </summary>
        private UriRepresentation Check4CompleteCopy(UriRepresentation currentNode, List<UriRepresentation> candidates, Log log)
        {
            foreach (UriRepresentation candidate in candidates)
            {
                List<UrlCompareElement> compareList = UrlCompareElement.Create(currentNode, candidate, _compatibleTypes.OntologyGraph, log);
                bool inconsistencies = false;
                foreach (UrlCompareElement element in compareList)
                {
                    if(string.IsNullOrWhiteSpace(element.ObjectSource) || string.IsNullOrWhiteSpace(element.ObjectTarget))
                    {
                        inconsistencies = true;
                        break;
                    }
                }
                if (!inconsistencies) return candidate;
            }
            return null;
        }

        /// <summary>
        /// Collects store resources of any type compatible with currentElement's types that
        /// PossibleDuplicate accepts, listing each URI once even when it has several matching
        /// types.
        /// </summary>
        private List<UriRepresentation> Check4Candidates(
            ISparqlQueryHandler target,
            string graphIri,
            UriRepresentation currentElement,
            Dictionary<IUriNode, List<IUriNode>> uri4TypeCache,
            Log log)
        {
            List<UriRepresentation> candidates = new List<UriRepresentation>();
            List<OntologyClass> types = _compatibleTypes.Get(currentElement.Types);
            foreach (OntologyClass type in types)
            {
                // A blank class, such as an owl:Restriction, names no type to search under.
                if (!(type.Resource is IUriNode)) continue;
                List<IUriNode> nodesOfType = null;
                if (uri4TypeCache.ContainsKey(type.Resource as IUriNode))
                {
                    nodesOfType = uri4TypeCache[type.Resource as IUriNode];
                }
                else
                {
                    SparqlParameterizedString command = new SparqlParameterizedString(
                        "select ?uri where { ?uri <http://www.w3.org/1999/02/22-rdf-syntax-ns#type> @type }");
                    command.SetParameter("type", type.Resource);
                    string query4Candidates = command.ToString();
                    SparqlResultSet resultSet = target.QueryWithResultSet(query4Candidates, log);

                    nodesOfType = new List<IUriNode>();

                    foreach (SparqlResult sr in resultSet)
                    {

                        IUriNode nodeOfType = sr["uri"] as IUriNode;
                        // A blank node cannot be read back from the store and is no candidate.
                        if (nodeOfType == null) continue;
                        // Keeps the list sorted and free of repeats: when a node is absent,
                        // BinarySearch returns the complement of its insertion point, so inserting
                        // b into [a, c] gives -2, and ~(-2) = 1 places b between them.
                        int pos = nodesOfType.BinarySearch(nodeOfType);
                        if (pos < 0) nodesOfType.Insert(~pos, nodeOfType);
                    }

                    uri4TypeCache.Add(type.Resource as IUriNode, nodesOfType);
                }

                foreach (IUriNode nodeOfType in nodesOfType)
                {
                    // Served from _cache after the first read, so each store resource is queried
                    // once per finder.
                    UriRepresentation candidate = CreateDuplicateFinderUriRepresentation(nodeOfType, target, graphIri, log);
                    if (PossibleDuplicate(currentElement, candidate, log))
                    {
                        bool duplicate = false;
                        // Compares by URI string because the same resource can come back under
                        // several compatible types.
                        foreach (UriRepresentation current in candidates)
                            if (current.Uri.Uri.ToString().Equals(candidate.Uri.Uri.ToString()))
                            {
                                duplicate = true;
                                break;
                            }
                        if (!duplicate) candidates.Add(candidate);
                    }
                }
            }
            return candidates;
        }

        /// <summary>
        /// Removes each candidate for which some parent of currentNode has no matching parent in
        /// the store. A parent is a URI subject that points at the node, in graph2Insert for
        /// currentNode and in the store for the candidate. With no parents in graph2Insert every
        /// candidate stays; a candidate without store parents is removed whenever currentNode has
        /// any.
        /// </summary>
        private void CheckParentsOfCandidates(
            UriRepresentation currentNode, IGraph graph2Insert,
            List<UriRepresentation> candidates,
            string graphIri,
            ISparqlQueryHandler target,
            Dictionary<UriRepresentation, List<UriRepresentation>> replacementList,
            Log log)
        {
            List<UriRepresentation> parents = new List<UriRepresentation>(); // has currentNode as object-Uri

            foreach (Triple t in graph2Insert.GetTriplesWithObject(currentNode.Uri))
            {
                // A blank parent cancels the run when ExecuteNoResolve reaches it as a subject.
                if (!(t.Subject is IUriNode)) continue;
                List<Triple> tripleList = graph2Insert.GetTriplesWithSubject(t.Subject).ToList<Triple>();
                // Parent representations are built directly from graph2Insert, bypassing _cache.
                UriRepresentation ur = new UriRepresentation(tripleList, _compatibleTypes.TypesWithFunctionalProperties, _compatibleTypes.TypesWithInverseFunctionalProperties);
                parents.Add(ur);
            }

            List<UriRepresentation> cans2Delete = new List<UriRepresentation>();
            foreach (UriRepresentation candidate in candidates)
            {
                // Stays true while every parent has matched; set to false to mark the candidate
                // for removal.
                bool failure = true;
                List<UriRepresentation> candidateParents = new List<UriRepresentation>(); // has candidate as object-Uri
                // Suche nach Knoten mit Objekt candidate im Data-Graph
                String q = "select * from <" + graphIri + "> where { ?subject ?predicate " + candidate.Uri.AsSparqlQueryItem(false) + " }";
                foreach (SparqlResult sr in target.QueryWithResultSet(q, log))
                {
                    // Blank parents in the store cannot be read back, so they match nothing.
                    if (!(sr["subject"] is IUriNode)) continue;
                    UriRepresentation ur = CreateDuplicateFinderUriRepresentation(sr["subject"] as IUriNode, target, graphIri, log);
                    candidateParents.Add(ur);
                }

                foreach (UriRepresentation par in parents) // for each parent of current node
                {
                    bool hit = false;
                    foreach (UriRepresentation cpar in candidateParents)
                    {
                        // A parent that already has an entry matches only one of its own recorded
                        // candidates; ReferenceEquals works because _cache hands out one
                        // representation per store URI.
                        if (replacementList.ContainsKey(par))
                        {
                            foreach (UriRepresentation rPar in replacementList[par])
                                if (ReferenceEquals(rPar, cpar))
                                {
                                    hit = true;
                                    break;
                                }
                        }
                        else
                        {
                            // A parent without an entry is matched with the same similarity test
                            // used for candidates.
                            if (PossibleDuplicate(par, cpar, log))
                            {
                                hit = true;
                                break;
                            }
                        }


                    }
                    if (!hit)
                    {
                        failure = false;
                        break;
                    }
                }
                if (!failure) cans2Delete.Add(candidate);
            }

            // Removal runs after the loop so the list is not changed while it is enumerated.
            foreach (UriRepresentation r2d in cans2Delete) candidates.Remove(r2d);

        }

        // Prüft ob source von target über die InversFunctionalProperties oder die Labels abgedeckt wird.
        private bool PossibleDuplicate(UriRepresentation source, UriRepresentation target, Log log)
        {
            // Inverse functional properties decide first: for each such property with values on
            // both sides, a shared value sets iFOK and no shared value sets iFFail; a property the
            // target lacks sets neither.
            bool iFOK = false;
            bool iFFail = false;

            if (ReferenceEquals(source.Uri, target.Uri)) return false; // a dataset is no duplicate of its self

            // Prognoseverfahren 1 -> über die inversen functional properties
            foreach (IUriNode invers in source.InversFunctionalProperties.Keys)
            {
                if (source.InversFunctionalProperties[invers].Count > 0)
                {
                    if (target.InversFunctionalProperties.ContainsKey(invers)
                        && target.InversFunctionalProperties[invers].Count > 0)
                        if (ContainsEqualities(source.InversFunctionalProperties[invers], target.InversFunctionalProperties[invers]))
                            iFOK = true;
                        else iFFail = true;
                }

            }

            // When one property shares a value and another does not, the conflict is logged and
            // labels decide instead.
            if (iFOK && iFFail)
            {
                log.Add("For the Inverse Properties of ["
                    + source.DisplayLabels + "] we have found conflicting data in the database for the type(s) ["
                    + target.DisplayTypes + ": " + target.Labels);
            }
            else
            {
                // A one-sided result ends the test without looking at labels: only matches give
                // true, only mismatches give false.
                if (iFOK) return true;
                if (iFFail) return false;
            }

            // Prognoseverfahren 2

            if (ContainsEqualities(source.Labels, target.Labels)) return true;

            // Without a decisive inverse functional property and without a shared label, the
            // target is not a duplicate.
            return false;
        }

        /// <summary>
        /// True as soon as any non-null value of one is found in other, and false for a null list.
        /// BinarySearch expects other to be a List sorted by the nodes' default comparison,
        /// otherwise a value that is present can be missed.
        /// </summary>
        private bool ContainsEqualities(IReadOnlyList<ILiteralNode> one, IReadOnlyList<ILiteralNode> other)
        {
            if (one == null || other == null) return false;

            foreach (ILiteralNode ln1 in one)
            {
                if (ln1 != null)
                    if ((other as List<ILiteralNode>).BinarySearch(ln1) >= 0) return true;
            }

            return false;
        }
        /// <summary>
        /// Applies the same test to general nodes.
        /// </summary>
        private bool ContainsEqualities(IReadOnlyList<INode> one, IReadOnlyList<INode> other)
        {
            if (one == null || other == null) return false;

            foreach (INode node in one)
            {
                if (node != null)
                    if ((other as List<INode>).BinarySearch(node) >= 0) return true;
            }
            return false;
        }

        #region private support methods
        /// <summary>
        /// Shared by all three factory overloads and keyed by URI node, so a store resource and a
        /// subject of graph2Insert with the same URI share whichever representation was built
        /// first.
        /// </summary>
        private Dictionary<IUriNode, UriRepresentation> _cache = new Dictionary<IUriNode, UriRepresentation>();

        /// <summary>
        /// Builds the representation of one subject of graph2Insert from its triples; throws on an
        /// empty list or when the triples have different subjects.
        /// </summary>
        private UriRepresentation CreateDuplicateFinderUriRepresentation(List<Triple> triplesOfSubject)
        {
            if (triplesOfSubject == null || triplesOfSubject.Count == 0)
                throw new Exception("List of triples to create an instance of GaltaZo.Duplicates.DuplicateFinderUriRepresentation can't be empty");

            IUriNode uri = triplesOfSubject[0].Subject as IUriNode;

            foreach (Triple t in triplesOfSubject)
                if (!t.Subject.Equals(uri))
                    throw new Exception("All triples to create an instance of GaltaZo.Duplicates.DuplicateFinderUriRepresentation have to have the same subject.");

            if (_cache.ContainsKey(uri)) return _cache[uri];

            UriRepresentation dfu = new UriRepresentation(
                triplesOfSubject, _compatibleTypes.TypesWithFunctionalProperties, _compatibleTypes.TypesWithInverseFunctionalProperties);

            _cache.Add(uri, dfu);
            return dfu;
        }

        /// <summary>
        /// Reads the subject's triples from an in-memory graph, and throws on a null node or graph
        /// with a message about an empty triple list.
        /// </summary>
        private UriRepresentation CreateDuplicateFinderUriRepresentation(
            IUriNode uriNode,
            IGraph containingGraph)
        {
            if (uriNode == null || containingGraph == null)
                throw new Exception("List of triples to create an instance of GaltaZo.Duplicates.CreateDuplicateFinderUriRepresentation can't be empty");

            if (_cache.ContainsKey(uriNode)) return _cache[uriNode];

            List<Triple> triplesOfSubject = containingGraph.GetTriplesWithSubject(uriNode).ToList<Triple>();

            UriRepresentation dfu = new UriRepresentation(
                triplesOfSubject, _compatibleTypes.TypesWithFunctionalProperties, _compatibleTypes.TypesWithInverseFunctionalProperties);

            _cache.Add(uriNode, dfu);
            return dfu;
        }
        /// <summary>
        /// Reads the subject's triples from the named graph in the store; unlike the other
        /// overloads, it logs and returns null on null input instead of throwing.
        /// </summary>
        private UriRepresentation CreateDuplicateFinderUriRepresentation(
            IUriNode uriNode,
            ISparqlQueryHandler sqh,
            string graphIri,
            Log log)
        {
            if (uriNode == null || sqh == null)
            {
                log.Add("List of triples to create an instance of GaltaZo.Duplicates.CreateDuplicateFinderUriRepresentation can't be empty");
                return null;
            }

            if (_cache.ContainsKey(uriNode)) return _cache[uriNode];
            List<Triple> triplesOfSubject = Queries.Read.AllTriplesOfUriAsTripleList(graphIri, uriNode, sqh, log);

            UriRepresentation dfu = new UriRepresentation(
                triplesOfSubject, _compatibleTypes.TypesWithFunctionalProperties, _compatibleTypes.TypesWithInverseFunctionalProperties);

            _cache.Add(uriNode, dfu);
            return dfu;
        }

        #endregion
    }
}
