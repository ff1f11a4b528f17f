/*
 * Drives ClipboardManagerAX through the real clipboard and checks the strings its events carry.
 * Host initializes a manager over fresh temp directories and keeps the latest string of each
 * event. It waits by pumping the message loop so the watch timer can tick, and its Dispose closes
 * the manager, saving the lists, then deletes the working directory. Each test starts from an
 * empty history and asserts on the recorded strings after each call.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Com.PeltaTia.UI;
using Xunit;

namespace Com.PeltaTia.Tests
{
    /// <summary>
    /// Plays the gadget host: one ClipboardManagerAX whose events it records, pumping the
    /// message loop while it waits, as the host's thread does.
    /// </summary>
    internal sealed class Host : IDisposable
    {
        internal readonly ClipboardManagerAX Manager = new ClipboardManagerAX();
        internal readonly string Data;
        internal string History, Favorites, Patterns;
        internal int HistoryFilterCleared, FavoritesFilterCleared;
        /// <summary>
        /// A fresh working directory per host for image files, deleted by Dispose.
        /// </summary>
        private readonly string work = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        internal Host(string data = null)
        {
            // A caller can pass Data so a new host loads what an earlier host saved on Close.
            Data = data ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Manager.OnClipboardChanged += text => History = text;
            Manager.OnFavoritesChanged += text => Favorites = text;
            Manager.OnTimestampPatternsChanged += text => Patterns = text;
            Manager.OnHistoryFilterCleared += () => HistoryFilterCleared++;
            Manager.OnFavoritesFilterCleared += () => FavoritesFilterCleared++;
            // Handlers are attached before Initialize so its first three events are recorded.
            Manager.Initialize(work, Data);
        }

        /// <summary>
        /// A host whose history holds nothing, not even what an earlier test left on the clipboard.
        /// </summary>
        internal static Host Empty()
        {
            Host host = new Host();
            // The watcher's first tick would add whatever an earlier test left on the clipboard.
            // Copying a unique text and waiting for it makes that text the last read, so once the
            // history is cleared the unchanged clipboard adds nothing.
            host.Copy(Guid.NewGuid().ToString());
            host.Manager.ClearHistory();
            return host;
        }

        internal void Copy(string text)
        {
            Manager.WriteStringToClipboard(text);
            // The expected preview is built by ClipboardManagerItem itself, so the check holds at
            // any preview length; it waits until the text heads the history.
            WaitFor(() => History.StartsWith("0-PaP_" + new ClipboardManagerItem(DataFormats.Text, text).Preview));
        }

        internal void WaitFor(Func<bool> condition)
        {
            // Polls for up to 10 seconds in 20 ms slices; the last Assert fails the test if the
            // condition never held.
            DateTime deadline = DateTime.Now.AddSeconds(10);
            while (!condition() && DateTime.Now < deadline)
            {
                Pump(20);
            }
            Assert.True(condition());
        }

        /// <summary>
        /// DoEvents lets the manager's timer tick on this thread; the loop always runs at least
        /// once.
        /// </summary>
        internal static void Pump(int milliseconds)
        {
            DateTime until = DateTime.Now.AddMilliseconds(milliseconds);
            do
            {
                Application.DoEvents();
                Thread.Sleep(10);
            } while (DateTime.Now < until);
        }

        public void Dispose()
        {
            // Close first, so the lists are saved before the working directory goes.
            Manager.Close();
            Directory.Delete(work, true);
        }
    }

    public class ClipboardManagerAXTests
    {
        [Fact]
        public void HistoryListsNewestFirstMovesRepeatsAndKeepsCapacity()
        {
            using (Host host = Host.Empty())
            {
                host.Copy("a");
                host.Copy("b");
                host.Copy("c");
                // Newest first: ids run from the last copy back.
                Assert.Equal("0-PaP_c-OuSeK_1-PaP_b-OuSeK_2-PaP_a", host.History);
                // Copying a listed text again moves it to the front instead of adding a second
                // entry.
                host.Copy("a");
                Assert.Equal("0-PaP_a-OuSeK_1-PaP_c-OuSeK_2-PaP_b", host.History);
                host.Manager.SetHistoryQueueCapacity(2);
                Assert.Equal("0-PaP_a-OuSeK_1-PaP_c", host.History);
                host.Copy("d");
                // At capacity 2 the new item pushes out the oldest.
                Assert.Equal("0-PaP_d-OuSeK_1-PaP_a", host.History);
            }
        }

        [Fact]
        public void HistoryItemAndGuidGoOnTheClipboard()
        {
            using (Host host = Host.Empty())
            {
                host.Copy("first");
                host.Copy("second");
                // Item 1 is "first". Putting it back on the clipboard makes the watcher move it to
                // the front.
                host.Manager.HistoryItemClicked(1);
                host.WaitFor(() => host.History == "0-PaP_first-OuSeK_1-PaP_second");
                Assert.Equal("first", Clipboard.GetText());

                host.Manager.CopyGuidToClipboard();
                // The guid is new text, so the history grows to three entries.
                host.WaitFor(() => host.History.Split(new[] { "-OuSeK_" }, StringSplitOptions.None).Length == 3);
                Guid guid;
                Assert.True(Guid.TryParse(Clipboard.GetText(), out guid));
            }
        }

        [Fact]
        public void DeletedAndClearedHistoryStaysGone()
        {
            using (Host host = Host.Empty())
            {
                host.Copy("old");
                host.Copy("new");
                host.Manager.DeleteHistoryItem(0);
                Assert.Equal("0-PaP_old", host.History);
                // 1200 ms spans more than two watch ticks, long enough to show the clipboard's
                // unchanged "new" is not added back.
                Host.Pump(1200);
                Assert.Equal("0-PaP_old", host.History);

                host.Manager.ClearHistory();
                Host.Pump(1200);
                Assert.Equal("", host.History);
            }
        }

        [Fact]
        public void FavoritesAreKeyedByContent()
        {
            using (Host host = Host.Empty())
            {
                host.Copy("pear");
                host.Copy("apple");
                // History is apple at 0 and pear at 1; adding pear twice stores it once, and the
                // list comes back sorted, apple before pear.
                host.Manager.HistoryItemToFavorites(1);
                host.Manager.HistoryItemToFavorites(0);
                host.Manager.HistoryItemToFavorites(1);
                Assert.Equal("0-PaP_apple-OuSeK_1-PaP_pear", host.Favorites);

                // Index 1 in sorted order is pear.
                host.Manager.FavoriteItemToClipboard(1);
                host.WaitFor(() => host.History.StartsWith("0-PaP_pear"));
                Assert.Equal("pear", Clipboard.GetText());

                host.Manager.DeleteFavoriteItem(0);
                Assert.Equal("0-PaP_pear", host.Favorites);
                host.Manager.ClearFavorites();
                Assert.Equal("", host.Favorites);
            }
        }

        [Fact]
        public void TimestampPatternsComeFromTheForm()
        {
            using (Host host = Host.Empty())
            {
                // Armed before the call because AddTimestampPattern blocks in ShowDialog until the
                // timer answers the form.
                DialogTests.AnswerWhenOpen<AddTimestampPatternForm>("btnOK", form =>
                {
                    DialogTests.Control(form, "comboEditTimestampPattern").Text = "'Year 'yyyy";
                    DialogTests.Control(form, "txtDescription").Text = "Year";
                });
                host.Manager.AddTimestampPattern();
                // Escape cancels the second dialog, so only one pattern is added.
                DialogTests.AnswerWhenOpen<AddTimestampPatternForm>("Escape");
                host.Manager.AddTimestampPattern();
                // The patterns string shows the description, not the pattern.
                Assert.Equal("0-PaP_Year", host.Patterns);

                host.Manager.CreateTimestamp(0);
                Assert.Equal("Year " + DateTime.Now.Year, Clipboard.GetText());
                host.WaitFor(() => host.History.StartsWith("0-PaP_Year " + DateTime.Now.Year));

                host.Manager.DeleteTimestampPattern(0);
                Assert.Equal("", host.Patterns);
            }
        }

        [Fact]
        public void FiltersListMatchesIgnoringCaseUntilCleared()
        {
            using (Host host = Host.Empty())
            {
                host.Copy("Apple pie");
                host.Copy("banana");
                host.Manager.HistoryItemToFavorites(0);
                host.Manager.HistoryItemToFavorites(1);

                host.Manager.SetHistoryFilter("APPLE");
                // The match is at whole-list index 1, so the id keeps that number.
                Assert.Equal("1-PaP_Apple pie", host.History);
                host.Manager.SetFavoritesFilter("nan");
                Assert.Equal("1-PaP_banana", host.Favorites);

                host.Manager.ClearHistoryFilter();
                // Clearing raises the cleared event once and sends the full list.
                Assert.Equal(1, host.HistoryFilterCleared);
                Assert.Equal("0-PaP_banana-OuSeK_1-PaP_Apple pie", host.History);
                host.Manager.ClearFavoritesFilter();
                Assert.Equal(1, host.FavoritesFilterCleared);
                Assert.Equal("0-PaP_Apple pie-OuSeK_1-PaP_banana", host.Favorites);
            }
        }

        [Fact]
        public void CharsPerItemShortensEveryPreview()
        {
            using (Host host = Host.Empty())
            {
                try
                {
                    host.Copy("abcdefghijkl");
                    host.Manager.HistoryItemToFavorites(0);
                    host.Manager.SetCharsPerItem(8);
                    Assert.Equal("0-PaP_abcde...", host.History);
                    Assert.Equal("0-PaP_abcde...", host.Favorites);
                }
                finally
                {
                    // The preview length is static and shared by all tests, so it is put back even
                    // when an assert fails.
                    host.Manager.SetCharsPerItem(23);
                }
            }
        }

        [Fact]
        public void CloseSavesWhatInitializeLoads()
        {
            string data;
            using (Host host = Host.Empty())
            {
                data = host.Data;
                host.Copy("kept");
                host.Manager.HistoryItemToFavorites(0);
                // Accepts the form's default pattern, whose description equals the pattern.
                DialogTests.AnswerWhenOpen<AddTimestampPatternForm>("btnOK");
                host.Manager.AddTimestampPattern();
            }
            using (Host host = new Host(data))
            {
                Assert.StartsWith("0-PaP_kept", host.History);
                Assert.Equal("0-PaP_kept", host.Favorites);
                Assert.StartsWith("0-PaP_'Current date: '", host.Patterns);
                // Takes effect at this host's Close, which empties the history before saving it.
                host.Manager.SetClearOnShutdown(true);
            }
            using (Host host = new Host(data))
            {
                // Only the history was cleared; favourites were saved unchanged.
                Assert.Equal("", host.History);
                Assert.Equal("0-PaP_kept", host.Favorites);
            }
            Directory.Delete(data, true);
        }

        [Fact]
        public void NewVersionAsksOnlyForANewerOne()
        {
            // No Initialize is needed for the version checks.
            ClipboardManagerAX manager = new ClipboardManagerAX();
            Assert.Equal("1.0.0.0", manager.CheckExistence());
            Assert.False(manager.NewVersionAvailable("1.2.0.0", "1.1.9.9", "notes"));
            Assert.False(manager.NewVersionAvailable("1.2.0.0", "1.2.0.0", "notes"));
            DialogTests.AnswerWhenOpen<MessageBoxUpdateAvailable>("btnUpgrade");
            // 10 beats 2 in the second component, so the dialog opens and btnUpgrade answers Yes.
            Assert.True(manager.NewVersionAvailable("1.2.0.0", "1.10.0.0", "notes"));
            DialogTests.AnswerWhenOpen<MessageBoxUpdateAvailable>("btnIgnore");
            Assert.False(manager.NewVersionAvailable("1.2.0.0", "2.0", "notes"));
        }
    }
}
