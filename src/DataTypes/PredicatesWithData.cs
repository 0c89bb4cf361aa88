/*
 * Holds one predicate with its list of object nodes and two optional functional flags, marked for
 * DataContract serialization.
 */
using System;
using System.Collections.Generic;
using VDS.RDF;
using System.Runtime.Serialization;

namespace GaltaZo.DataTypes
{
	[DataContract]
	public class PredicatesWithData
	{
		private IUriNode _predicate;
		private bool? _isFunctionalProperty;
		private bool? _isInverseFunctionalProperty;
		private List<INode> _objects;

		[DataMember]
		public IUriNode Predicate {
			get { return _predicate; }
			private set { _predicate = value; }
		}

		[DataMember]
		public bool? IsFunctionalProperty {
			get { return _isFunctionalProperty; }
			set { _isFunctionalProperty = value; }
		}

		[DataMember]
		public bool? IsInverseFunctionalProperty {
			get { return _isInverseFunctionalProperty; }
			set { _isInverseFunctionalProperty = value; }
		}

		[DataMember]
		public List<INode> Objects {
			get { return _objects; }
			private set { _objects = value; }
		}


		public PredicatesWithData (IUriNode property)
		{
			_predicate = property;
			// Both flags stay null; duplicate objects are not filtered here.
			_objects = new List<INode> ();
		}

		/// <summary>
		/// True only when the predicate URI is non-blank and at least one object has a non-blank
		/// value; an empty object list gives false.
		/// </summary>
		public bool ContainsValidData {
			get {
				if (string.IsNullOrWhiteSpace (_predicate.Uri.ToString ()))
					return false;
				foreach (INode node in _objects) {
					if (!string.IsNullOrWhiteSpace (node.Value ()))
						return true;
				}
				return false;
			}
		}

	}
}
