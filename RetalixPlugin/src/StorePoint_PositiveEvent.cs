/*
 * Object model that XmlSerializer fills from one StorePoint-PositiveEvent element. The element
 * holds any number of EventHeader children with six string attributes, and any number of Params
 * children, each holding Param elements with Name and Value attributes. The serializer reads and
 * writes only the public double-underscore fields that carry the XML mapping. The matching
 * properties are excluded from XML and either pass values through or create an empty collection on
 * first read, so callers get an empty list rather than null. The collection classes are ArrayList
 * subclasses whose typed members cast stored items back to one element type.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml.Schema;

namespace RetalixPlugin {

	/// <summary>
	/// Add returns the object it was given, and the indexer casts, so an item of another type
	/// stored through the base ArrayList throws InvalidCastException when read back here.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[Serializable()]
	public class ParamsCollection : System.Collections.ArrayList {

		public Params Add(Params obj) {
			base.Add (obj);
			return obj;
		}

		/// <summary>
		/// Appends a new empty Params and returns it so the caller can fill it in.
		/// </summary>
		public Params Add() {
			return Add(new Params());
		}

		public void Insert( int index, Params obj ) {
			base.Insert( index, obj );
		}

		public void Remove( Params obj ) {
			base.Remove( obj );
		}

		public new Params this[int index] {
			get { return (Params) base[index]; }
			set { base[index] = value; }
		}
	}

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[Serializable()]
	public class ParamCollection : System.Collections.ArrayList {

		public Param Add(Param obj) {
			base.Add (obj);
			return obj;
		}

		public Param Add() {
			return Add(new Param());
		}

		public void Insert( int index, Param obj ) {
			base.Insert( index, obj );
		}

		public void Remove( Param obj ) {
			base.Remove( obj );
		}

		public new Param this[int index] {
			get { return (Param) base[index]; }
			set { base[index] = value; }
		}
	}

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[Serializable()]
	public class EventHeaderCollection : System.Collections.ArrayList {

		public EventHeader Add(EventHeader obj) {
			base.Add (obj);
			return obj;
		}

		public EventHeader Add() {
			return Add(new EventHeader());
		}

		public void Insert( int index, EventHeader obj ) {
			base.Insert( index, obj );
		}

		public void Remove( EventHeader obj ) {
			base.Remove( obj );
		}

		public new EventHeader this[int index] {
			get { return (EventHeader) base[index]; }
			set { base[index] = value; }
		}
	}

	[XmlRoot(ElementName="StorePoint-PositiveEvent", IsNullable=false)]
	[Serializable()]
	public class StorePoint_PositiveEvent {

        /// <summary>
        /// Type tells the serializer which class to create for each repeated EventHeader element
        /// placed directly under the root.
        /// </summary>
        [XmlElement(Type=typeof(EventHeader), ElementName="EventHeader", IsNullable=false)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public EventHeaderCollection __EventHeaderCollection;

        [XmlElement(Type=typeof(Params), ElementName="Params", IsNullable=false)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public ParamsCollection __ParamsCollection;

		[XmlIgnore()]
		public EventHeaderCollection EventHeaderCollection {
			get {
				// Created on first read so Count and indexing work even when the XML had no
				// EventHeader element.
				if (__EventHeaderCollection == null)
					__EventHeaderCollection = new EventHeaderCollection();
				return __EventHeaderCollection;
			}
			set { __EventHeaderCollection = value; }
		}

		[XmlIgnore()]
		public ParamsCollection ParamsCollection {
			get {
				if (__ParamsCollection == null)
					__ParamsCollection = new ParamsCollection();
				return __ParamsCollection;
			}
			set { __ParamsCollection = value; }
		}
	}

    [XmlType(TypeName = "EventHeader")]
	[Serializable()]
	public class EventHeader {

		/// <summary>
		/// An absent attribute leaves the field null, and ToPosXml passes that value through
		/// unchanged.
		/// </summary>
		[XmlAttribute(AttributeName="Terminal", DataType = "string")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __Terminal;

		[XmlAttribute(AttributeName="Operator", DataType = "string")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __Operator;

		[XmlAttribute(AttributeName="Authorizer", DataType = "string")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __Authorizer;

		[XmlAttribute(AttributeName="TimeStamp", DataType = "string")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __TimeStamp;

		[XmlAttribute(AttributeName="TransactionType", DataType = "string")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __TransactionType;

		[XmlAttribute(AttributeName="Status", DataType = "string")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __Status;

		/// <summary>
		/// The properties are XmlIgnore so each attribute is serialized only once, through its
		/// field.
		/// </summary>
		[XmlIgnore()]
		public string Terminal
		{
			get { return __Terminal; }
			set { __Terminal = value; }
		}

		[XmlIgnore()]
		public string Operator
		{
			get { return __Operator; }
			set { __Operator = value; }
		}

		[XmlIgnore()]
		public string Authorizer
		{
			get { return __Authorizer; }
			set { __Authorizer = value; }
		}

		[XmlIgnore()]
		public string TimeStamp
		{
			get { return __TimeStamp; }
			set { __TimeStamp = value; }
		}

		[XmlIgnore()]
		public string TransactionType
		{
			get { return __TransactionType; }
			set { __TransactionType = value; }
		}

		[XmlIgnore()]
		public string Status
		{
			get { return __Status; }
			set { __Status = value; }
		}
	}

    [XmlType(TypeName = "Params")]
	[Serializable()]
	public class Params {

		[XmlElement(Type=typeof(Param), ElementName="Param", IsNullable=false)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public ParamCollection __ParamCollection;

		/// <summary>
		/// DispId -4 marks this as the COM enumeration member; it enumerates the inner
		/// ParamCollection, which also lets foreach run directly over a Params.
		/// </summary>
		[DispId(-4)]
		public System.Collections.IEnumerator GetEnumerator() {
			return this.ParamCollection.GetEnumerator();
		}


		public Param Add(
					Param obj
							) {
			return this.ParamCollection.Add(
								obj
												);
		}


		[XmlIgnore()]
		public Param this[
					int index
							] {
			get {
				return this.ParamCollection[
								index
												];
			}
		}

		[XmlIgnore()]
		public int Count {
			get {
				return this.ParamCollection.Count;
			}
		}

		public void Clear() {
			this.ParamCollection.Clear();
		}


		/// <summary>
		/// Looks up the item by index and then removes it by value; an index out of range throws
		/// ArgumentOutOfRangeException from the ArrayList indexer.
		/// </summary>
		public Param Remove(
					int index
							) {
			Param objForRemove = this.ParamCollection[
								index
												];
			this.ParamCollection.Remove(
								objForRemove
													);
			return objForRemove;
		}

		/// <summary>
		/// Removing an object that is not in the list does nothing, as with ArrayList.Remove.
		/// </summary>
		public void Remove(
					object obj
							) {
			this.ParamCollection.Remove(
								obj
									);
		}

		[XmlIgnore()]
		public ParamCollection ParamCollection {
			get {
				if (__ParamCollection == null)
					__ParamCollection = new ParamCollection();
				return __ParamCollection;
			}
			set { __ParamCollection = value; }
		}
	}

    [XmlType(TypeName = "Param")]
	[Serializable()]
	public class Param {

		[XmlAttribute(AttributeName="Name", DataType = "string")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __Name;

		[XmlAttribute(AttributeName="Value", DataType = "string")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string __Value;

		/// <summary>
		/// Names may contain spaces; ToPosXml turns them into underscores when it builds element
		/// names.
		/// </summary>
		[XmlIgnore()]
		public string Name
		{
			get { return __Name; }
			set { __Name = value; }
		}

		[XmlIgnore()]
		public string Value
		{
			get { return __Value; }
			set { __Value = value; }
		}
	}

	public struct Declarations {

		public const string SchemaVersion = "";

	}

}
