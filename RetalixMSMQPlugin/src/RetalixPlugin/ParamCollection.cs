/*
 * Typed ArrayList of Param that Params uses as its XML-mapped list; the typed overloads cast to
 * object to reach the base methods.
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
   public class ParamCollection : System.Collections.ArrayList
   {
      
      public Param Add(Param obj)
      {
         // Without the object cast, overload resolution would pick this same method and recurse.
         this.Add((System.Object) obj);
         return obj;
      }
      
      public Param Add()
      {
         return(this.Add(new Param()));
      }
      
      public void Insert(int index, Param obj)
      {
         this.Insert(index, (System.Object) obj);
      }
      
      public void Remove(Param obj)
      {
         // ArrayList.Remove drops only the first equal item and does nothing if none matches.
         this.Remove((System.Object) obj);
      }
      
      public new Param this[int index]
      {
         get
         {
            // Throws ArgumentOutOfRangeException for a bad index and InvalidCastException for an
            // item that is not a Param.
            return ((Param) (base[index]));
         }
         set
         {
            base[index] = value;
         }
      }
   }
}
