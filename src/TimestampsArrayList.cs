using System;
using System.Collections;

namespace Com.PeltaTia {
   /* Typed Collections
    * - marked serializable
    * - Class must implement ICloneable to be able to actually clone */

   // TimestampsList
   [Serializable]                                        // Needs to be serializable for data persistancy
   public class TimestampsArrayList : ArrayList {
      // Constructors
      public TimestampsArrayList(int capacity) : base (capacity) {}
   } // class Com.PeltaTia.TimestampsArrayList
} // namespace Com.PeltaTia
