/*
 * Watches the clipboard on a WinForms timer and keeps three lists: history, favourites and
 * timestamp patterns. After each change it makes, it pushes the affected list to the host as one
 * string. Initialize must come first: it sets the two directories, loads what Close saved, starts
 * the timer and sends all three lists. Each tick reads the clipboard and compares it with the
 * previous read; new text or images go into the history, and images are written as PNG files named
 * by guid in the working directory. The host addresses items by the ids in the event strings, and
 * the item methods take those ids as list indexes.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Forms;
using Com.PeltaTia.DataStructures;
using Com.PeltaTia.UI;

namespace Com.PeltaTia {
  /// <summary>
  /// The object that the gadget's script creates: it watches the clipboard, keeps the history,
  /// favourites and timestamp patterns, and tells the host of each change through its events.
  /// </summary>
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.None)]
  [ComSourceInterfaces(typeof(IClipboardManagerAXEvents))]
  [Guid("8B969CE7-5C0F-4A33-AF13-356E72761B34")]
  public class ClipboardManagerAX : IClipboardManagerAX {
    /// <summary>
    /// Names of the files under persistancyDirectory that Initialize loads and Close overwrites.
    /// </summary>
    private const string historyFile = "history.dat";
    private const string favoritesFile = "favorites.dat";
    private const string timestampsFile = "timestamps.dat";
    /// <summary>
    /// The history holds 10 items until SetHistoryQueueCapacity changes it; the same number is
    /// passed to TimestampsArrayList.
    /// </summary>
    private const int defaultHistoryCapacity = 10;
    /// <summary>
    /// Milliseconds between clipboard reads, so a copy reaches the history at the next tick, about
    /// half a second later at most, while the thread pumps messages.
    /// </summary>
    private const int watchInterval = 500;

    public event ClipboardChangedHandler OnClipboardChanged;
    public event FavoritesChangedHandler OnFavoritesChanged;
    public event TimestampPatternsChangedHandler OnTimestampPatternsChanged;
    public event HistoryFilterClearedHandler OnHistoryFilterCleared;
    public event FavoritesFilterClearedHandler OnFavoritesFilterCleared;

    /// <summary>
    /// Built here so the lists exist before Initialize, which replaces them with the saved ones or
    /// fresh ones.
    /// </summary>
    private HistoryQueue history = new HistoryQueue(defaultHistoryCapacity);
    private FavoritesSortedList favorites = new FavoritesSortedList();
    private TimestampsArrayList timestamps = new TimestampsArrayList(defaultHistoryCapacity);
    /// <summary>
    /// Both directories are set only by Initialize, and ImagePath, Load and Save use them, so those
    /// calls need Initialize first.
    /// </summary>
    private string workingDirectory;
    private string persistancyDirectory;
    private bool clearOnShutdown;
    /// <summary>
    /// Null means no filter, so CommunicationString lists every item; ClearHistoryFilter and
    /// ClearFavoritesFilter set these back to null.
    /// </summary>
    private string historyFilter;
    private string favoritesFilter;
    /// <summary>
    /// A WinForms timer ticks on the thread that started it, through that thread's message loop, so
    /// every clipboard read happens on the host's thread; it is null before Initialize and after
    /// Close.
    /// </summary>
    private Timer watcher;

    // What the previous tick read: the item, and for an image its PNG bytes.
    private ClipboardManagerItem lastRead = ClipboardManagerItem.Empty;
    /// <summary>
    /// For images the change test compares these bytes, not the item.
    /// </summary>
    private byte[] lastImage;

    public ClipboardManagerAX() {
    }

    public string CheckExistence() {
      return Assembly.GetExecutingAssembly().GetName().Version.ToString();
    }

    public void Initialize(string workingDirectory, string persistancyDirectory) {
      this.workingDirectory = workingDirectory;
      this.persistancyDirectory = persistancyDirectory;
      Directory.CreateDirectory(workingDirectory);
      Directory.CreateDirectory(persistancyDirectory);

      // Load gives null when no file was saved yet, and ?? then starts an empty list.
      history = (HistoryQueue)Load(historyFile) ?? new HistoryQueue(defaultHistoryCapacity);
      favorites = (FavoritesSortedList)Load(favoritesFile) ?? new FavoritesSortedList();
      timestamps = (TimestampsArrayList)Load(timestampsFile) ?? new TimestampsArrayList(defaultHistoryCapacity);

      watcher = new Timer();
      watcher.Interval = watchInterval;
      watcher.Tick += new EventHandler(WatchClipboard);
      // From here on, ticks add clipboard changes to the history whenever the thread pumps
      // messages.
      watcher.Start();

      // The host gets all three lists at once, before any clipboard change.
      RaiseClipboardChanged();
      RaiseFavoritesChanged();
      RaiseTimestampPatternsChanged();
    }

    /// <summary>
    /// Stops the timer before saving so no tick changes the history during the writes. With
    /// clearOnShutdown the history is emptied first, so the next Initialize loads an empty history
    /// while favourites and patterns stay, as the tests check.
    /// </summary>
    public void Close() {
      if (watcher != null) {
        watcher.Stop();
        watcher.Dispose();
        watcher = null;
      }
      if (clearOnShutdown) {
        history.Clear();
      }
      Save(historyFile, history);
      Save(favoritesFile, favorites);
      Save(timestampsFile, timestamps);
    }

    /// <summary>
    /// MaxPreviewLenght is static, so it applies to every item of every instance. Each item's
    /// preview is reset so both lists follow the new length: at 8, "abcdefghijkl" shows as
    /// "abcde...", five characters plus the dots. Patterns are not reset, since their string shows
    /// Alias.
    /// </summary>
    public void SetCharsPerItem(int charsPerItem) {
      ClipboardManagerItem.MaxPreviewLenght = charsPerItem;
      foreach (ClipboardManagerItem item in history) {
        item.ResetPreview();
      }
      foreach (ClipboardManagerItem item in favorites.Values) {
        item.ResetPreview();
      }
      RaiseClipboardChanged();
      RaiseFavoritesChanged();
    }

    public void SetClearOnShutdown(bool clearOnShutdown) {
      this.clearOnShutdown = clearOnShutdown;
    }

    /// <summary>
    /// Shrinking keeps the newest items: with a, c, b listed, capacity 2 leaves a, c (see the
    /// tests).
    /// </summary>
    public void SetHistoryQueueCapacity(int length) {
      history.FixedCapacity = length;
      RaiseClipboardChanged();
    }

    /// <summary>
    /// itemId is the index in the whole history, as in the event string. The watcher then reads the
    /// item back as a repeat, and the tests show it moving to the front.
    /// </summary>
    public void HistoryItemClicked(int itemId) {
      ToClipboard((ClipboardManagerItem)history[itemId]);
    }

    /// <summary>
    /// Raises nothing itself; the watcher adds the text to the history on its next tick.
    /// </summary>
    public void WriteStringToClipboard(string text) {
      Clipboard.SetText(text);
    }

    public void ClearHistory() {
      history.Clear();
      RaiseClipboardChanged();
    }

    public void ClearFavorites() {
      favorites.Clear();
      RaiseFavoritesChanged();
    }

    public void ClearTimestamps() {
      timestamps.Clear();
      RaiseTimestampPatternsChanged();
    }

    public void CopyGuidToClipboard() {
      Clipboard.SetText(Guid.NewGuid().ToString());
    }

    /// <summary>
    /// Favourites are keyed by Content, so the same text is stored once. The event is raised even
    /// when nothing was added.
    /// </summary>
    public void HistoryItemToFavorites(int itemId) {
      ClipboardManagerItem item = (ClipboardManagerItem)history[itemId];
      if (!favorites.ContainsKey(item.Content)) {
        favorites.Add(item.Content, item);
      }
      RaiseFavoritesChanged();
    }

    public void DeleteHistoryItem(int itemId) {
      // Deletes by the item found at that index. lastRead still equals the clipboard, so the
      // watcher does not add the deleted item again.
      history.Remove(history[itemId]);
      RaiseClipboardChanged();
    }

    public void FavoriteItemToClipboard(int itemId) {
      // The index follows the favourites' sorted order, the same order CommunicationString lists
      // them in.
      ToClipboard((ClipboardManagerItem)favorites.GetByIndex(itemId));
    }

    public void DeleteFavoriteItem(int itemId) {
      favorites.RemoveAt(itemId);
      RaiseFavoritesChanged();
    }

    public void AddTimestampPattern() {
      using (AddTimestampPatternForm form = new AddTimestampPatternForm()) {
        if (form.ShowDialog() == DialogResult.OK) {
          // The pattern becomes Content and the description becomes Alias, which the patterns
          // string shows; a cancelled dialog adds nothing and raises nothing.
          timestamps.Add(new ClipboardManagerItem(DataFormats.Text, form.Pattern, null, form.Description));
          RaiseTimestampPatternsChanged();
        }
      }
    }

    public void DeleteTimestampPattern(int itemId) {
      timestamps.RemoveAt(itemId);
      RaiseTimestampPatternsChanged();
    }

    public void CreateTimestamp(int patternIndex) {
      ClipboardManagerItem pattern = (ClipboardManagerItem)timestamps[patternIndex];
      // Formats the current time with the pattern: "'Year 'yyyy" gives "Year " followed by the
      // year. The watcher then adds that text to the history too.
      Clipboard.SetText(new Timestamper(pattern.Content).TimeStamp);
    }

    public void SetHistoryFilter(string filter) {
      historyFilter = filter;
      RaiseClipboardChanged();
    }

    public void ClearHistoryFilter() {
      historyFilter = null;
      // The cleared event goes out before the unfiltered list.
      if (OnHistoryFilterCleared != null) OnHistoryFilterCleared();
      RaiseClipboardChanged();
    }

    public void SetFavoritesFilter(string filter) {
      favoritesFilter = filter;
      RaiseFavoritesChanged();
    }

    public void ClearFavoritesFilter() {
      favoritesFilter = null;
      if (OnFavoritesFilterCleared != null) OnFavoritesFilterCleared();
      RaiseFavoritesChanged();
    }

    public string SelectBackground() {
      using (OpenFileDialog dialog = new OpenFileDialog()) {
        dialog.Filter = "Images|*.png;*.jpg;*.jpeg;*.gif;*.bmp|All files|*.*";
        // Returns an empty string when the dialog is cancelled.
        return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : string.Empty;
      }
    }

    public bool NewVersionAvailable(string currentVersion, string upgradedVersion, string upgradeNotes) {
      if (new Version(upgradedVersion) <= new Version(currentVersion)) {
        return false;
      }
      using (MessageBoxUpdateAvailable box = new MessageBoxUpdateAvailable(upgradedVersion, upgradeNotes)) {
        // True only when the box answers Yes.
        return box.ShowDialog() == DialogResult.Yes;
      }
    }

    public void DebugMe() {
      Debugger.Launch();
    }

    /// <summary>
    /// One tick of the clipboard watch: what differs from the previous tick goes into the history.
    /// </summary>
    private void WatchClipboard(object sender, EventArgs e) {
      ClipboardManagerItem item;
      byte[] image = null;
      try {
        IDataObject data = Clipboard.GetDataObject();
        item = ReadItem(data, out image);
      } catch (Exception) {
        return; // another program holds the clipboard: try again next tick
      }

      // Images are compared by PNG bytes and text by item equality. lastRead and lastImage are
      // replaced even when nothing is added, so a deleted or cleared entry whose content is still
      // on the clipboard does not return.
      bool same = image != null ? lastImage != null && image.SequenceEqual(lastImage) : item.Equals(lastRead);
      lastRead = item;
      lastImage = image;
      // Empty and NotSupported are remembered too, so the same text copied again after them counts
      // as new.
      if (same || item == ClipboardManagerItem.Empty || item == ClipboardManagerItem.NotSupported) {
        return;
      }

      if (image != null) {
        // The PNG is written before the enqueue, under the item's Meta guid, which ToClipboard
        // later reads back.
        File.WriteAllBytes(ImagePath(item.Meta), image);
      }
      history.Enqueue(item);
      RaiseClipboardChanged();
    }

    /// <summary>
    /// Text gives its item; an image gives its item, whose Meta is the guid that names its file,
    /// and its PNG bytes.
    /// </summary>
    private static ClipboardManagerItem ReadItem(IDataObject data, out byte[] image) {
      image = null;
      // Null data or no formats reads as Empty.
      if (data == null || data.GetFormats().Length == 0) {
        return ClipboardManagerItem.Empty;
      }
      // The first text format present wins, Unicode first, so text is taken over an image when
      // both are on the clipboard.
      foreach (string format in new string[] { DataFormats.UnicodeText, DataFormats.Text, DataFormats.OemText }) {
        if (data.GetDataPresent(format)) {
          return new ClipboardManagerItem(format, data.GetData(format));
        }
      }
      if (data.GetDataPresent(DataFormats.Bitmap)) {
        Image picture = (Image)data.GetData(DataFormats.Bitmap);
        ImageInfo imageInfo = new ImageInfo(picture);
        using (MemoryStream png = new MemoryStream()) {
          picture.Save(png, ImageFormat.Png);
          image = png.ToArray();
        }
        // Content is the image's info text, which the preview shows, and Meta is the guid that
        // names its file.
        return new ClipboardManagerItem(DataFormats.Bitmap, imageInfo.Info, imageInfo.Guid);
      }
      // Any other content reads as NotSupported, which the watcher skips.
      return ClipboardManagerItem.NotSupported;
    }

    private void ToClipboard(ClipboardManagerItem item) {
      if (item.Format == DataFormats.Bitmap) {
        // Rebuilds the image from its saved PNG, so the file must still be in the working
        // directory.
        Clipboard.SetImage(Image.FromStream(new MemoryStream(File.ReadAllBytes(ImagePath(item.Meta)))));
      } else {
        Clipboard.SetText(item.Content);
      }
    }

    private string ImagePath(string guid) {
      return Path.Combine(workingDirectory, guid + ".png");
    }

    private object Load(string fileName) {
      string path = Path.Combine(persistancyDirectory, fileName);
      if (!File.Exists(path)) {
        return null;
      }
      using (FileStream stream = File.OpenRead(path)) {
        BinaryFormatter formatter = new BinaryFormatter();
        // The binder is set on every load.
        formatter.Binder = new ClipboardManagerAXSerializationBinder();
        return formatter.Deserialize(stream);
      }
    }

    private void Save(string fileName, object list) {
      // File.Create replaces any earlier file.
      using (FileStream stream = File.Create(Path.Combine(persistancyDirectory, fileName))) {
        new BinaryFormatter().Serialize(stream, list);
      }
    }

    private void RaiseClipboardChanged() {
      // The full list string is built only when someone subscribes.
      if (OnClipboardChanged != null) OnClipboardChanged(CommunicationString(history, historyFilter, false));
    }

    private void RaiseFavoritesChanged() {
      if (OnFavoritesChanged != null) OnFavoritesChanged(CommunicationString(favorites.Values, favoritesFilter, false));
    }

    private void RaiseTimestampPatternsChanged() {
      if (OnTimestampPatternsChanged != null) OnTimestampPatternsChanged(CommunicationString(timestamps, null, true));
    }

    /// <summary>
    /// "id-PaP_text" for each listed item, joined by "-OuSeK_"; id is the item's index in the
    /// whole list, so a filter leaves gaps in the ids.
    /// </summary>
    private static string CommunicationString(IEnumerable items, string filter, bool showAlias) {
      StringBuilder result = new StringBuilder();
      int id = 0;
      foreach (ClipboardManagerItem item in items) {
        // The filter matches Content, ignoring case, anywhere in the text. With banana at 0 and
        // "Apple pie" at 1, "APPLE" gives "1-PaP_Apple pie".
        if (filter == null || item.Content.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0) {
          if (result.Length > 0) {
            result.Append(HistoryQueue.outerSeparator);
          }
          result.Append(id).Append(HistoryQueue.innerSeparator).Append(showAlias ? item.Alias : item.Preview);
        }
        // Counting outside the match keeps ids equal to whole-list indexes, which the item methods
        // expect even in a filtered view.
        id++;
      }
      // An empty list, or no match, gives an empty string.
      return result.ToString();
    }
  }
}
