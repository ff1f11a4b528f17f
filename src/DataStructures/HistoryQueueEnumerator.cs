using System.Collections;

namespace Com.PeltaTia.DataStructures {

   /* Iterator for HistoryQueue */
   internal class HistoryQueueEnumerator : IEnumerator {
      /// <summary>
      /// The array is a snapshot taken at construction, so later changes to the queue are not seen
      /// by this enumerator.
      /// </summary>
      private     object[] historyArray;     // HistoryQueue
      private     int      count;            // Count
      private     int      pos = -1;         // Iterator position

      /* Construct */
      public HistoryQueueEnumerator (HistoryQueue historyQueue) {
         count = historyQueue.Count;                           // Set count
         historyArray = historyQueue.ToArray();                // Set historyArray
      } // HistoryQueueEnumerator (HistoryQueue historyQueue)

      /* Public methods */
      public bool MoveNext() {   // Move
         // Running past the end resets the position to -1, so a further MoveNext starts over from
         // the first item instead of staying at the end.
         if ((pos = pos + 1) >= count) {  // If incremented pos is bigger than count
            pos = -1;                     // Reset
            return false;                 // Go to start and indicate reset
         } else {                         // Count has room
            return true;                  // Move and tell everything is OK
         } // if
      } // MoveNext

      public void Reset() {               // Reset
         pos = -1;                        // Reset Position
      } // Reset

      public object Current {             // Current
         get {
            if (pos == -1) {               // Iterator is before the first item
               throw new System.InvalidOperationException();
            } else {
               // Items are read from the end of the array backwards, so position 0 yields the last
               // array element, which gives newest-first order.
               return historyArray[count - 1 - pos];
            } // if
         } // get
      } // Current (object)

      /// <summary>
      /// The index uses the same reversed mapping as Current, but it is not bounds checked, so it
      /// must lie from 0 to count minus 1.
      /// </summary>
      public object GetIndexOf(int index) {  // Get the item precisely on index - needed for the HistoryQueue indexer
         return historyArray[count - 1 - index];
      } // GetIndexOf

   } // class HistoryQueueEnumerator

}
