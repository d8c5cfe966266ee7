/*
 * Typed ArrayList of Params groups held by StorePoint_PositiveEvent; EventConverter reads only the
 * group at index 0.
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
   public class ParamsCollection : System.Collections.ArrayList
   {
      
      public Params Add(Params obj)
      {
         // Casting to object calls ArrayList.Add; otherwise overload resolution would pick this
         // method again.
         this.Add((System.Object) obj);
         return obj;
      }
      
      public Params Add()
      {
         // Appends a new empty group and returns it so parameters can be added to it.
         return(this.Add(new Params()));
      }
      
      public void Insert(int index, Params obj)
      {
         this.Insert(index, (System.Object) obj);
      }
      
      public void Remove(Params obj)
      {
         this.Remove((System.Object) obj);
      }
      
      public new Params this[int index]
      {
         get
         {
            // Fails with InvalidCastException if an untyped call stored something that is not a
            // Params.
            return ((Params) (base[index]));
         }
         set
         {
            base[index] = value;
         }
      }
   }
}
