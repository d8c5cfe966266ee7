/*
 * Typed wrapper over ArrayList for event headers, adding add, insert, remove and indexer overloads
 * typed to EventHeader; the untyped base methods stay reachable, so other objects can still be
 * stored.
 */
using System.Xml.Serialization;
using System.Collections;
using System;
using System.ComponentModel;

namespace RetalixPlugin
{
   /// <remarks/>
   [System.SerializableAttribute()]
   [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
   public class EventHeaderCollection : System.Collections.ArrayList
   {
      
      public EventHeader Add(EventHeader obj)
      {
         // The object cast selects ArrayList.Add instead of recursing into this overload.
         this.Add((System.Object) obj);
         return obj;
      }
      
      public EventHeader Add()
      {
         // Adds and returns a new empty header for the caller to fill in.
         return(this.Add(new EventHeader()));
      }
      
      public void Insert(int index, EventHeader obj)
      {
         this.Insert(index, (System.Object) obj);
      }
      
      public void Remove(EventHeader obj)
      {
         this.Remove((System.Object) obj);
      }
      
      public new EventHeader this[int index]
      {
         get
         {
            // The cast throws InvalidCastException if an untyped call stored something else at
            // this index.
            return ((EventHeader) (base[index]));
         }
         set
         {
            base[index] = value;
         }
      }
   }
}
