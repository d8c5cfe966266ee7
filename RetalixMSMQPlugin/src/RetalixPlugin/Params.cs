/*
 * One group of parameters for a store point event. XmlSerializer reads and writes the Param
 * elements through __ParamCollection. Every other member goes through the ParamCollection
 * property, which creates the list on first use, so callers never get a null list. Enumeration,
 * indexing, Count and removal all delegate to that list.
 */
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Collections;
using System;
using System.ComponentModel;

namespace RetalixPlugin
{
   /// <remarks/>
   [System.SerializableAttribute()]
   [System.Xml.Serialization.XmlTypeAttribute("Params")]
   public class Params
   {
      
      /// <remarks/>
      [System.Xml.Serialization.XmlElementAttribute("Param", typeof(Param))]
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      public ParamCollection __ParamCollection;
      /// <summary>
      /// DispId -4 marks this as the COM new-enum member, so COM clients can iterate it.
      /// </summary>
      [DispId(-4)]
      public System.Collections.IEnumerator GetEnumerator()
      {
         return this.ParamCollection.GetEnumerator();
      }
      
      public Param Add(Param obj)
      {
         return this.ParamCollection.Add(obj);
      }
      
      [XmlIgnore()]
      public Param this[int index]
      {
         get
         {
            // The indexer is read-only; replacing an item needs ParamCollection directly.
            return this.ParamCollection[index];
         }
      }
      
      [XmlIgnore()]
      public int Count
      {
         get
         {
            return this.ParamCollection.Count;
         }
      }
      
      public void Clear()
      {
         this.ParamCollection.Clear();
      }
      
      public Param Remove(int index)
      {
         // The item is fetched first so it can be returned; removal then goes by equality, so if
         // the same object appears twice, the earlier copy is the one removed.
         var paramRemoved = this.ParamCollection[index];
         this.ParamCollection.Remove(paramRemoved);
         return paramRemoved;
      }
      
      public void Remove(object obj)
      {
         this.ParamCollection.Remove(obj);
      }
      
      [XmlIgnore()]
      public ParamCollection ParamCollection
      {
         get
         {
            // Lazy creation means reading Count or enumerating a fresh instance allocates an empty
            // list instead of throwing.
            if (__ParamCollection == null)
               __ParamCollection = new ParamCollection();
            return __ParamCollection;
         }
         set
         {
            __ParamCollection = value;
         }
      }
   }
}
