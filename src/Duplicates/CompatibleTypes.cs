/*
 * Builds, from an OWL ontology graph, the set of classes that an entity of given types may be
 * matched against. It also indexes which predicates are functional or inverse functional for each
 * domain class. The graph is either supplied or assembled by loading each listed resource. Init
 * then fills both predicate indexes once, so they reflect the graph as it was at construction. The
 * public Get resolves each type node into an ontology class, delegates to the private overload and
 * caches the result per node. IsSpecialPredicate looks up one of the two indexes and depends on
 * GetSpecialPredicates keeping their lists sorted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxraRiaFunctions.Logging;
using VDS.RDF;
using VDS.RDF.Ontology;
using VDS.RDF.Parsing;

namespace GaltaZo.Duplicates
{
    public class CompatibleTypes
    {
        /// <summary>
        /// The OntologyGraph used to check for subclasses, disjoint clasess, etc
        /// </summary>
        public OntologyGraph OntologyGraph
        {
            get
            {
                return _ontologyGraph;
            }
            private set
            {
                _ontologyGraph = value;
            }
        }

        /// <summary>
        /// Results per type node from the public Get. Entries are never removed, so later changes
        /// to the graph do not show for types already looked up.
        /// </summary>
        private Dictionary<IUriNode, List<OntologyClass>> _cache;

        private OntologyGraph _ontologyGraph;

        /// <summary>
        /// Keyed by rdfs:domain class; each value is a sorted list of the predicates declared
        /// owl:FunctionalProperty with that domain.
        /// </summary>
        private Dictionary<IUriNode, List<IUriNode>> _typesWithFunctionalProperties;

        public Dictionary<IUriNode, List<IUriNode>> TypesWithFunctionalProperties
        {
            get
            {
                return _typesWithFunctionalProperties;
            }
        }

        /// <summary>
        /// Same shape as the functional index, built for owl:InverseFunctionalProperty.
        /// </summary>
        private Dictionary<IUriNode, List<IUriNode>> _typesWithInverseFunctionalProperties;

        public Dictionary<IUriNode, List<IUriNode>> TypesWithInverseFunctionalProperties
        {
            get
            {
                return _typesWithInverseFunctionalProperties;
            }
        }

        public CompatibleTypes(OntologyGraph ontologyGraph)
        {
            Init(ontologyGraph);
        }

        public CompatibleTypes(List<string> resources, Log log)
        {
            OntologyGraph ontologyGraph = GetUsedOntologies(resources, log);
            Init(ontologyGraph);
        }

        /// <summary>
        /// Both constructors end here. The graph must be set before the indexes are built, because
        /// GetSpecialPredicates reads it through the OntologyGraph property.
        /// </summary>
        private void Init(OntologyGraph ontologyGraph)
        {
            _cache = new Dictionary<IUriNode, List<OntologyClass>>();
            _ontologyGraph = ontologyGraph;
            _typesWithFunctionalProperties = GetAllFunctionalProperties();
            _typesWithInverseFunctionalProperties = GetAllInverseFunctionalProperties();
        }

        /// <summary>
        /// Returns a list of classes that are compatible with the type node provided
        /// </summary>
        /// <param name="typeNode"></param>
        /// <returns></returns>
        public List<OntologyClass> Get(IEnumerable<IUriNode> typeNode)
        {
            List<OntologyClass> allCompatibleClasses = new List<OntologyClass>();

            foreach (var node in typeNode)
            {
                // A cache hit appends the stored classes. Results for several types are
                // concatenated, so a class that is compatible with two of the types appears twice.
                if (_cache.ContainsKey(node))
                    allCompatibleClasses.AddRange(_cache[node]);
                else
                {
                    // CreateOntologyClass wraps the node as a class view over the graph, which the
                    // traversal in the private Get walks.
                    OntologyClass aClass = _ontologyGraph.CreateOntologyClass(node);

                    List<OntologyClass> compatibleClasses = Get(aClass, true);
                    allCompatibleClasses.AddRange(compatibleClasses);
                    // Stored under the node before moving on, so the same node appearing again
                    // later in the sequence hits the cache.
                    _cache.Add(node, compatibleClasses);
                }

            }
            return allCompatibleClasses;
        }

        private Dictionary<IUriNode, List<IUriNode>> GetAllFunctionalProperties()
        {
            return GetSpecialPredicates(OntologyGraph.CreateUriNode("owl:FunctionalProperty"));
        }

        private Dictionary<IUriNode, List<IUriNode>> GetAllInverseFunctionalProperties()
        {
            return GetSpecialPredicates(OntologyGraph.CreateUriNode("owl:InverseFunctionalProperty"));
        }

        /// <summary>
        /// Finds every subject typed with the given OWL property kind, then files it under each of
        /// its IUriNode domains. A property with two domains lands in both lists.
        /// </summary>
        private Dictionary<IUriNode, List<IUriNode>> GetSpecialPredicates(IUriNode specialPredicate)
        {
            Dictionary<IUriNode, List<IUriNode>> result = new Dictionary<IUriNode, List<IUriNode>>();

            foreach (var triple in OntologyGraph.GetTriplesWithPredicateObject(OntologyGraph.CreateUriNode("rdf:type"), specialPredicate))
            {
                foreach (var tripleDomain in OntologyGraph.GetTriplesWithSubjectPredicate(triple.Subject, OntologyGraph.CreateUriNode("rdfs:domain")))
                {
                    IUriNode type = tripleDomain.Object as IUriNode;
                    // A blank domain, such as an anonymous union class, names no type to key on.
                    if (type == null) continue;
                    // BinarySearch returns the complement of the insertion point when the item is
                    // absent, so inserting at ~position keeps each list sorted and free of
                    // duplicates, which the BinarySearch in IsSpecialPredicate relies on. Example:
                    // for the list [a, c], searching for b gives -2, ~(-2) = 1, and the list
                    // becomes [a, b, c].
                    if (result.ContainsKey(type))
                    {
                        int position = result[type].BinarySearch(triple.Subject as IUriNode);
                        if (position < 0)
                            result[type].Insert(~position, triple.Subject as IUriNode);
                    }
                    else
                        result.Add(type, new List<IUriNode> { triple.Subject as IUriNode });
                }

            }
            return result;
        }

        /// <summary>
        /// Returns true as soon as any of the types has the predicate in its sorted list in source.
        /// Types absent from source are skipped, and an empty types sequence gives false. Pass one
        /// of the two index properties as source.
        /// </summary>
        public bool IsSpecialPredicate(IUriNode predicate, Dictionary<IUriNode, List<IUriNode>> source, IEnumerable<IUriNode> types)
        {
            foreach (var node in types)
            {
                if (source.ContainsKey(node))
                {
                    if (source[node].BinarySearch(predicate) >= 0)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a list of classes that are compatible with the class provided  
        /// </summary>
        /// <param name="theClass"></param>
        /// <returns></returns>
        private List<OntologyClass> Get(OntologyClass theClass, bool includeSelf)
        {
            // temporary gathers the classes ruled out: those disjoint with theClass or with any of
            // its superclasses, plus their subclasses. results gathers the compatible ones.
            List<OntologyClass> results = new List<OntologyClass>();
            List<OntologyClass> temporary = new List<OntologyClass>();

            // take all classes that have disjoint classes and add the disjoint classes and their subclasses
            foreach (OntologyClass disjointClass in theClass.DisjointClasses)
            {
                if (!temporary.Contains(disjointClass))
                {
                    temporary.Add(disjointClass);

                    foreach (OntologyClass subClass in disjointClass.SubClasses)
                    {
                        if (!temporary.Contains(subClass) && !results.Contains(subClass))
                            temporary.Add(subClass);
                    }
                }
            }

            // Disjointness declared on a superclass applies to theClass as well, so those disjoint
            // classes and their subclasses are excluded too.
            foreach (OntologyClass superClass in theClass.SuperClasses)
            {
                foreach (OntologyClass disjointClass in superClass.DisjointClasses)
                {
                    if (!temporary.Contains(disjointClass))
                    {
                        temporary.Add(disjointClass);

                        foreach (OntologyClass subClass in disjointClass.SubClasses)
                        {
                            if (!temporary.Contains(subClass) && !results.Contains(subClass))
                                temporary.Add(subClass);
                        }
                    }
                }
            }

            // The snapshot is iterated because the loop below adds to temporary, and changing a list
            // while enumerating it would throw.
            List<OntologyClass> localCopy = temporary.ToList();

            // Look for subclasses of the subclasses identified above
            foreach (OntologyClass temporaryClass in localCopy)
            {
                // Only the subclass lists of the snapshot entries are read, so classes added by
                // this loop are not expanded further.
                foreach (OntologyClass temporarySubClass in temporaryClass.SubClasses)
                {
                    if (!temporary.Contains(temporarySubClass))
                        temporary.Add(temporarySubClass);
                }
            }

            // The public overload passes true, so the looked-up class heads its own result.
            if (includeSelf)
                results.Add(theClass);

            // Look for subclasses of the main class
            if (!theClass.IsTopClass)
            {
                // For a class below the top, compatibility spreads to each top-level superclass
                // and to that superclass's subclasses, minus anything in temporary. Example: B's
                // superclass A is top and lists subclasses B, C and D, and B is disjoint with C.
                // Then temporary holds C, and results start as [B]. A is added, B is skipped as
                // already present, C is skipped and D is added, giving [B, A, D].
                foreach (OntologyClass superClass in theClass.SuperClasses)
                {
                    if (superClass.IsTopClass)
                    {
                        if (!results.Contains(superClass))
                            results.Add(superClass);

                        foreach (OntologyClass topClassSubClasses in superClass.SubClasses)
                        {
                            //eksluderer klasser som allerede er med, f.eks. Test object eksluderes siden den inngår i en disjoint class
                            if (!temporary.Contains(topClassSubClasses) && !results.Contains(topClassSubClasses))
                                results.Add(topClassSubClasses);
                        }
                    }
                }
            }
            else
            {
                // A top class is compatible with its own subclasses.
                foreach (OntologyClass subClass in theClass.SubClasses)
                {
                    if (!results.Contains(subClass))
                        results.Add(subClass);
                }
            }

            return results;
        }

        private OntologyGraph GetUsedOntologies(List<string> resources, Log log)
        {
            OntologyGraph result = new OntologyGraph();

            foreach (string resource in resources)
            {
                try
                {
                    if (resource.StartsWith("http://") || resource.StartsWith("https://"))
                    {
                        result.LoadFromUri(new Uri(resource), new RdfXmlParser());
                    }
                    else
                    {
                        FileLoader.Load(result, resource, new TurtleParser());
                    }
                }
                catch (Exception ex)
                {
                    // A failing resource is logged with its innermost exception message and
                    // skipped. The graph may then be partial or empty, and construction still goes
                    // ahead.
                    log.Add("Error loading ontology from [" + resource + "]: " + ex.GetBaseException().Message);
                }
            }

            return result;
        }
    }
}
