/*
 * Extension helpers that write RDF into a dotNetRDF graph. They mint labelled resources, assert
 * literal or node objects while skipping empty values, declare a string datatype property on an
 * ontology, and save a graph as Turtle. Prefixed names such as res:, rdf: and rdfs: are resolved
 * through the graph's namespace map, so those prefixes need to be registered there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VDS.RDF;
using VDS.RDF.Ontology;
using VDS.RDF.Parsing;
using VDS.RDF.Writing;

namespace GaltaZo.Extensions
{
    public static class IGraphExtensions
    {
        /// <summary>
        /// Mints a fresh res: node from a new GUID, so each call yields a distinct resource even
        /// for a repeated label, then types and labels it with two triples.
        /// </summary>
        public static IUriNode CreateUri(this IGraph graph, string type, string label)
        {

            if (String.IsNullOrWhiteSpace(type)) throw new ArgumentNullException("type", "Need to provide a type when creating an Uri");
            if (String.IsNullOrWhiteSpace(label)) throw new ArgumentNullException("label", "Need to provide a label when creating an Uri");

            IUriNode nodeToReturn = graph.CreateUriNode("res:" + Guid.NewGuid().ToString());

            graph.Assert(nodeToReturn, graph.CreateUriNode("rdf:type"), graph.CreateUriNode(type));
            graph.Assert(nodeToReturn, graph.CreateUriNode("rdfs:label"), graph.CreateLiteralNode(label));

            return nodeToReturn;
        }

        /// <summary>
        /// Empty or whitespace objects are dropped silently, so callers can pass optional fields
        /// without checking them first.
        /// </summary>
        public static void Assert(this IGraph graph, IUriNode subject, string predicate, string obj)
        {
            if (!string.IsNullOrWhiteSpace(obj))
            {
                graph.Assert(new Triple(
                    subject,
                    graph.CreateUriNode(predicate),
                    graph.CreateLiteralNode(obj)));
            }
        }

        /// <summary>
        /// A null object is skipped, matching the handling of empty literals.
        /// </summary>
        public static void Assert(this IGraph graph, IUriNode subject, string predicate, IUriNode obj)
        {
            if (obj != null)
            {
                graph.Assert(new Triple(
                    subject,
                    graph.CreateUriNode(predicate),
                    obj));
            }
        }

        /// <summary>
        /// Asserts one literal triple per non-blank string; an empty sequence adds nothing.
        /// </summary>
        public static void AssertList(this IGraph graph, IUriNode subject, string predicate, IEnumerable<string> objectList)
        {
            foreach (string obj in objectList)
            {
                if (!string.IsNullOrWhiteSpace(obj))
                {
                    graph.Assert(new Triple(
                        subject,
                        graph.CreateUriNode(predicate),
                        graph.CreateLiteralNode(obj)));
                }

            }
        }

        /// <summary>
        /// Declares an owl:DatatypeProperty named from the label in camel case under the ontology's
        /// own prefix, with the class as domain and xsd:string as range. Throws
        /// ArgumentNullException if the node, label, data type or class is missing. The dataType
        /// value is only checked for presence; the range is string regardless.
        /// </summary>
        public static IUriNode CreateProperty(this IUriNode ontologyNode, Uri classUri, string label, string comment, string dataType)
        {
            if (ontologyNode != null && !String.IsNullOrWhiteSpace(label) && !String.IsNullOrWhiteSpace(dataType) && classUri != null)
            {
                // Example: the label "  Date of birth " splits into [Date, of, birth]. The first
                // word gets a lower-case first letter and the rest get upper-case first letters,
                // giving dateOfBirth. Runs of spaces leave no empty entries, and the whitespace
                // check above guarantees at least one word.
                var componentsOfNewLabel = label.Trim().Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                var newLabel = componentsOfNewLabel[0].First().ToString().ToLower() + (componentsOfNewLabel[0].Length > 1 ? componentsOfNewLabel[0].Substring(1) : "");
                for (int i = 1; i < componentsOfNewLabel.Length; i++)
                    newLabel = newLabel + componentsOfNewLabel[i].First().ToString().ToUpper() + (componentsOfNewLabel[i].Length > 1 ? componentsOfNewLabel[i].Substring(1) : "");

                // The prefix is looked up by the ontology node's URI in the graph's namespace map.
                // Without a registered prefix the property name cannot be formed, so this throws.
                var prefix = ontologyNode.Graph.NamespaceMap.GetPrefix(ontologyNode.Uri);
                if (String.IsNullOrWhiteSpace(prefix)) throw new Exception("Unable to extract prefix for ontology.");

                var propertyTypeNode = ontologyNode.Graph.CreateUriNode(new Uri("http://www.w3.org/2002/07/owl#DatatypeProperty"));
                var typePredicateNode = ontologyNode.Graph.CreateUriNode(new Uri("http://www.w3.org/1999/02/22-rdf-syntax-ns#type"));
                var domainPredicateNode = ontologyNode.Graph.CreateUriNode(new Uri("http://www.w3.org/2000/01/rdf-schema#domain"));
                var rangePredicateNode = ontologyNode.Graph.CreateUriNode(new Uri("http://www.w3.org/2000/01/rdf-schema#range"));
                var rangeTypeNode = ontologyNode.Graph.CreateUriNode(new Uri("http://www.w3.org/2001/XMLSchema#string"));
                var labelPredicateNode = ontologyNode.Graph.CreateUriNode(new Uri("http://www.w3.org/2000/01/rdf-schema#label"));
                var commentPredicateNode = ontologyNode.Graph.CreateUriNode(new Uri("http://www.w3.org/2000/01/rdf-schema#comment"));
                var newNode = ontologyNode.Graph.CreateUriNode(prefix + ":" + newLabel);
                var classUriNode = ontologyNode.Graph.CreateUriNode(classUri);


                ontologyNode.Graph.Assert(newNode, typePredicateNode, propertyTypeNode);
                ontologyNode.Graph.Assert(newNode, domainPredicateNode, classUriNode);
                ontologyNode.Graph.Assert(newNode, rangePredicateNode, rangeTypeNode);
                // The label triple keeps the text as given rather than the camel-cased name.
                ontologyNode.Graph.Assert(newNode, labelPredicateNode, ontologyNode.Graph.CreateLiteralNode(label));
                if (!String.IsNullOrWhiteSpace(comment))
                    ontologyNode.Graph.Assert(newNode, commentPredicateNode, ontologyNode.Graph.CreateLiteralNode(comment));

                return newNode;
            }
            else
                throw new ArgumentNullException();
        }

        /// <summary>
        /// Writes the graph to fileName as W3C Turtle with pretty printing turned on.
        /// </summary>
        public static void SaveAsTurtle(this IGraph graph, string fileName)
        {
            CompressingTurtleWriter writer = new CompressingTurtleWriter(TurtleSyntax.W3C);
            writer.PrettyPrintMode = true;
            // The high compression level lets the writer use its most compact Turtle forms such as
            // prefixed names and collapsed lists.
            writer.CompressionLevel = WriterCompressionLevel.High;
            writer.Save(graph, fileName);
        }
    }
}
