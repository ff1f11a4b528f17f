using System.Runtime.InteropServices;
using System.Diagnostics;                           // So that we can serve debugging requests from someone

namespace Com.PeltaTia
{
   /// <summary>
   /// Each delegate matches the signature of an event method in IClipboardManagerAXEvents, so a
   /// host can receive the event with the same arguments.
   /// </summary>
   public delegate void ClipboardChangedHandler(string communicationString);               // Clipboard changed handler delegate
   public delegate void FavoritesChangedHandler(string communicationString);               // Favorites changed handler delegate
   public delegate void TimestampPatternsChangedHandler(string communicationString);       // Timestamp Pattern changed handler delegate
   /// <summary>
   /// The filter-cleared events carry no payload and only tell the host that filtering was removed.
   /// </summary>
   public delegate void HistoryFilterClearedHandler();                                     // History filtering was removed
   public delegate void FavoritesFilterClearedHandler();                                   // Favorites filtering was removed

   /* IClipboardManager */
   // GUID of the interface
   [GuidAttribute("E52CADE3-BF11-45a7-9F91-4A66258D2A59"),
   InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
   public interface IClipboardManagerAX {
      // Installation, Initialization, Closing
      string CheckExistence();                           // 000 Check if DLL exists
      /// <summary>
      /// Initialize takes a working directory and a separate persistence directory, and it comes
      /// before the other operations in the interface order.
      /// </summary>
      void Initialize(string workingDirectory, string persistancyDirectory);   // 001 Initialize
      void Close();                                      // 002 Shut down (e.g. shutdown event on Windows)
      // Global setting functions (without retrieval)
      void SetCharsPerItem(int charsPerItem);            // 010 Set chars per item
      void SetClearOnShutdown(bool clearOnShutdown);     // 011 Set what to do on shutdown
      /// <summary>
      /// The capacity set here is the length of the history queue.
      /// </summary>
      void SetHistoryQueueCapacity(int length);          // 012 Set Length of the queue
      // Operations
      void HistoryItemClicked(int itemId);               // 020 A History Item has been selected
      void WriteStringToClipboard(string text);          // 021 Write a string to the Clipboard
      void ClearHistory();                               // 022 Clear History
      void ClearFavorites();                             // 023 Clear Favorites
      void ClearTimestamps();                            // 024 Clear Timestamps
      void CopyGuidToClipboard();                        // 025 Create GUID, write it into clipboard
      /// <summary>
      /// History and favourite items are chosen by an integer id passed from the host.
      /// </summary>
      void HistoryItemToFavorites(int itemId);           // 030 Move History Item into Favorites
      void DeleteHistoryItem(int itemId);                // 031 Delete History Item
      void FavoriteItemToClipboard(int itemId);          // 032 Put the favorite item into clipboard
      void DeleteFavoriteItem(int itemId);               // 033 Delete Favorite Item
      void AddTimestampPattern();                        // 034 Add Timestamp Pattern
      void DeleteTimestampPattern(int itemId);           // 035 Delete a Timestamp Pattern
      /// <summary>
      /// The timestamp pattern is chosen by its index in the pattern list.
      /// </summary>
      void CreateTimestamp(int patternIndex);            // 036 Create a timestamp
      // Filtering
      void SetHistoryFilter(string filter);              // Filter history by string
      /// <summary>
      /// Clearing a filter matches the OnHistoryFilterCleared and OnFavoritesFilterCleared events.
      /// </summary>
      void ClearHistoryFilter();                         // Remove any history filtering
      void SetFavoritesFilter(string filter);            // Filter favorites by string
      void ClearFavoritesFilter();                       // Remove any favorites filtering
      // Query string values
      string SelectBackground();                         // 040 Select new background
      // Query boolean values
      bool NewVersionAvailable(string currentVersion, string upgradedVersion, string upgradeNotes);   // New version available
      // Debugging
      void DebugMe();                                    // 500 Debug
   } // interface IClipboardManagerAX

   // Events interface
   [GuidAttribute("A4A98696-F72D-49f0-B769-14861D999E2D"),
   InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
   public interface IClipboardManagerAXEvents {
      /// <summary>
      /// These DispIds fix how the host binds the events by number, so changing or reusing one
      /// breaks hosts that are already connected.
      /// </summary>
      [DispId(1)]
      void OnClipboardChanged(string communicationString);   // 001 Clipboard was changed
      [DispId(2)]
      void OnFavoritesChanged(string communicationString);   // 002 Favorites changed
      [DispId(3)]
      void OnTimestampPatternsChanged(string communicationString);   // 003 Timestamp patterns changed
      [DispId(4)]
      void OnHistoryFilterCleared();                         // 004 History filtering was removed
      [DispId(5)]
      void OnFavoritesFilterCleared();                       // 005 Favorites filtering was removed
   } // interface IClipboardManagerAXEvents
} // namespace Com.PeltaTia
