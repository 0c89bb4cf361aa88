/*
 * Modal window that lists the store resources which may duplicate one new subject and records how
 * the user wants it resolved. One Init overload binds an existing candidate list, while the other
 * reads one resource's triples from the store and appends it. Selecting a row builds a
 * property-by-property comparison with the new subject, and each comparison row is colored by
 * whether both sides have a value. Result starts as cancel, so closing the window without pressing
 * one of its buttons reports a cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using VDS.RDF;
using VDS.RDF.Ontology;
using VDS.RDF.Parsing;
using VDS.RDF.Parsing.Tokens;
using VDS.RDF.Query;
using IxraRiaFunctions.Logging;
using GaltaZo.DataTypes;
using GaltaZo.Queries;
using FirstFloor.ModernUI.Windows.Controls;

namespace GaltaZo.Duplicates
{
    /// <summary>
    /// Interaction logic for SelectFromMultipleHits.xaml
    /// </summary>
    public partial class SelectFromMultipleHits : ModernWindow
    {
        /// <summary>
        /// The candidates shown in the list, searched again when the selection changes.
        /// </summary>
        private List<UriRepresentation> _hitlist = null;
        private SelectFromMultipleHitsResult _result;
        /// <summary>
        /// Set on each selection and read through SelectedUriNode after the dialog closes.
        /// </summary>
        private IUriNode _selectedUri;
        private ISparqlQueryHandler _sparqlQueryHandler;
        private string _graphIri;
        private OntologyGraph _ontologyGraph;
        /// <summary>
        /// The new subject that every candidate is compared against.
        /// </summary>
        private UriRepresentation _source;

        public SelectFromMultipleHits(ISparqlQueryHandler sparqlQueryHandler, string graphIri,
            OntologyGraph ontologyGraph)
        {
            this.InitializeComponent();

            _result = SelectFromMultipleHitsResult.cancel;
            _sparqlQueryHandler = sparqlQueryHandler;
            _graphIri = graphIri;
            _ontologyGraph = ontologyGraph;
        }


        #region properties

        public SelectFromMultipleHitsResult Result { get { return _result; } }
        public IUriNode SelectedUriNode { get { return _selectedUri; } }

        #endregion properties

        #region interaction

        /// <summary>
        /// Binds the given list as it is passed; it must run before ShowDialog, since InitDisplay
        /// reads _source.
        /// </summary>
        public void Init(
            List<UriRepresentation> hitList,
            UriRepresentation source,
            Log log)
        {
            _hitlist = hitList;
            _source = source;
            ListView_PossibleHits.DataContext = hitList;
            InitDisplay(log);
            // The count span's first inline is expected to be a Run, whose text is replaced with
            // the number of hits.
            Run r = Span_Count.Inlines.FirstInline as Run;
            r.Text = hitList.Count.ToString();
        }

        /// <summary>
        /// Each call reads one resource from the store, using the graph's base URI as the graph
        /// IRI, appends it to the list and updates the count.
        /// </summary>
        public void Init(
            IUriNode uri,
            IGraph graph,
            UriRepresentation source,
            Dictionary<IUriNode, List<IUriNode>> functionalProperties,
            Dictionary<IUriNode, List<IUriNode>> inverseFunctionalProperties,
            Log log)
        {
            if (_hitlist == null)
            {
                _hitlist = new List<UriRepresentation>();
                // The ListView is bound to this plain list, which raises no change events, so
                // its items are refreshed after each addition below.
                ListView_PossibleHits.DataContext = _hitlist;
            }


            List<Triple> triples = Read.AllTriplesOfUriAsTripleList(graph.BaseUri.ToString(), uri, _sparqlQueryHandler, log);

            UriRepresentation ur = new UriRepresentation(triples, functionalProperties, inverseFunctionalProperties);
            _hitlist.Add(ur);
            ListView_PossibleHits.Items.Refresh();

            _source = source;
            InitDisplay(log);
            Run r = Span_Count.Inlines.FirstInline as Run;
            r.Text = _hitlist.Count.ToString();
        }

        private void InitDisplay(Log log)
        {
            TextBlock_ElementValue.Text = _source.DisplayLabels;
            TextBlock_ElementType.Text = _source.DisplayTypes;
        }

        private void Button_CreateNew_Click(object sender, RoutedEventArgs e)
        {
            _result = SelectFromMultipleHitsResult.createNew;
            Close();
        }

        private void Button_ChoseSelected_Click(object sender, RoutedEventArgs e)
        {
            _result = SelectFromMultipleHitsResult.useSelected;
            Close();
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            _result = SelectFromMultipleHitsResult.cancel;
            Close();
        }
        #endregion interaction

        /// <summary>
        /// A fresh log per selection collects errors from building the comparison. Any entry is
        /// shown in a message; otherwise the choose button is enabled, and it stays enabled for
        /// later selections.
        /// </summary>
        private void ListView_PossibleHits_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Log log = new Log();

            UriRepresentation selected = ListView_PossibleHits.SelectedItem as UriRepresentation;
            if (selected != null)
            {
                _selectedUri = selected.Uri;

                // Finds the hit by the reference of its Uri, which comes from the same list the
                // selected item does.
                UriRepresentation hit = _hitlist.FirstOrDefault(p => ReferenceEquals(p.Uri, selected.Uri));
                if (hit != null)
                {
                    List<UrlCompareElement> ce = UrlCompareElement.Create(_source, hit, _ontologyGraph, log);
                    DataGrid_Match.DataContext = ce;
                }
            }

            if (log.Count > 0)
                ModernDialog.ShowMessage(log.ToString(), "Error processing data from your database", MessageBoxButton.OK);
            else
                Button_ChoseSelected.IsEnabled = true;
        }

        /// <summary>
        /// Builds display text for an object value: a literal gives its value, a URI gives its
        /// rdfs:label values joined by ", ". Labels are looked up in the ontology, then in the
        /// store, then in the node's own graph, with "no labels found." when all three are empty.
        /// Null gives an empty string, and other node kinds are logged and also give an empty
        /// string.
        /// </summary>
        private string CreateDisplayString4Object(INode obj, Log log)
        {
            string result = string.Empty;
            if (obj == null)
            {
                return string.Empty;
            }

            ILiteralNode ln = obj as ILiteralNode;
            if (ln != null)
            {
                return INodeExtension.Value(ln);
            }

            IUriNode un = obj as IUriNode;
            if (un != null)
            {
                foreach (Triple t in _ontologyGraph.GetTriplesWithSubjectPredicate(un, _ontologyGraph.CreateUriNode("rdfs:label")))
                    result += t.Object.Value() + ", ";
                // Strips the trailing separator: labels A and B build "A, B, " (six characters),
                // and cutting two leaves "A, B".
                if (result.Length > 1)
                    result = result.Substring(0, result.Length - 2);
                else
                {
                    List<INode> labels = Read.AllObjectsOfPredicate(_graphIri, un, _ontologyGraph.CreateUriNode("rdfs:label"), _sparqlQueryHandler, log);
                    foreach (INode ln2 in labels)
                        result += ln2.Value() + ", ";
                    if (result.Length > 1) result = result.Substring(0, result.Length - 2);
                    else
                    {
                        foreach (Triple t in un.Graph.GetTriplesWithSubjectPredicate(un, un.Graph.CreateUriNode("rdfs:label")))
                            result += t.Object.Value() + ", ";
                        if (result.Length > 1) result = result.Substring(0, result.Length - 2);
                        else result = "no labels found.";
                    }
                }
            }
            else
            {
                log.Add("Error in SelectFromMultipleHits.CreateDisplayElement - can't deal with object-nodes of type ["
                    + obj.GetType().ToString() + "].");
            }

            return result;
        }

        /// <summary>
        /// Colors each row with the same blank-value test that DuplicateFinder.Check4CompleteCopy
        /// uses: salmon when either side is blank, green otherwise.
        /// </summary>
        private void DataGrid_Match_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            DataGridRow row = e.Row;
            UrlCompareElement UCE = row.Item as UrlCompareElement;

            if (UCE != null && (string.IsNullOrWhiteSpace(UCE.ObjectSource) || string.IsNullOrWhiteSpace(UCE.ObjectTarget)))
            {
                e.Row.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightSalmon);
            }
            else
            {
                e.Row.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGreen);
            }
        }
    }
}
