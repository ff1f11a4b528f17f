/*
 * Answers the gadget's dialogs from inside their own modal loops and checks what they show and
 * return. AnswerWhenOpen is armed before a blocking ShowDialog. It polls on a WinForms timer for
 * the dialog, can fill its controls, then clicks a button or sends a key, and
 * ClipboardManagerAXTests uses it as well. The assembly attribute runs every test one at a time,
 * as they share the clipboard, Application.OpenForms and a static preview length.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Com.PeltaTia.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Com.PeltaTia.Tests
{
    public class DialogTests
    {
        /// <summary>
        /// Waits for a form of type T to open, lets prepare fill it, then clicks the named button
        /// or hands the form a key press as its message loop does (Xvfb has no window manager to
        /// focus it).
        /// </summary>
        internal static void AnswerWhenOpen<T>(string buttonOrKey, Action<T> prepare = null) where T : Form
        {
            // The timer ticks on the calling thread, including inside the modal loop that
            // ShowDialog runs.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null)
                {
                    return;
                }
                // Disposed at the first visible match, so one call answers one dialog.
                timer.Dispose();
                prepare?.Invoke(form);
                Keys key;
                // Key names such as "Return" and "Escape" parse as Keys; button names such as
                // "btnOK" do not, so those are looked up as controls.
                if (Enum.TryParse(buttonOrKey, out key))
                {
                    Message keyDown = Message.Create(form.Handle, 0x100, (IntPtr)key, IntPtr.Zero);
                    // Preprocessing runs the form's dialog-key handling, so Return reaches the
                    // accept button and Escape the cancel button; the theories expect Yes or OK
                    // and Cancel.
                    form.PreProcessMessage(ref keyDown);
                }
                else
                {
                    ((Button)Control(form, buttonOrKey)).PerformClick();
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Arms an answer for the first visible form of any type, then blocks in ShowDialog until
        /// the answer closes it.
        /// </summary>
        private static DialogResult Answer(Form form, string buttonOrKey)
        {
            AnswerWhenOpen<Form>(buttonOrKey);
            return form.ShowDialog();
        }

        internal static Control Control(Form form, string name)
        {
            // Searches nested controls too, and throws when no control has that name.
            return form.Controls.Find(name, true)[0];
        }

        [Fact]
        public void UpdateBoxShowsVersionAndNotes()
        {
            using (var box = new MessageBoxUpdateAvailable("2.1.0.0", "Faster search"))
            {
                Assert.Equal("Version 2.1.0.0 of Clipboard Manager gadget available", box.Text);
                Assert.Equal("Faster search", Control(box, "textBox2").Text);
                Assert.NotNull(((PictureBox)Control(box, "pictureBox1")).Image);
            }
        }

        [Fact]
        public void FeedbackBoxShowsVersion()
        {
            using (var box = new MessageBoxGiveFeedback("1.2.3.4"))
            {
                Assert.Contains("1.2.3.4", Control(box, "textBox1").Text);
                Assert.DoesNotContain("X.X.X.X", Control(box, "textBox1").Text);
            }
        }

        [Fact]
        public void PatternFormPreviewsAndGuardsOK()
        {
            using (var form = new AddTimestampPatternForm())
            {
                // The preview shows the current time in the default pattern, and the description
                // starts out equal to the pattern.
                Assert.Equal(DateTime.Now.ToString(form.Pattern), Control(form, "txtTimestampPreview").Text);
                Assert.True(Control(form, "btnOK").Enabled);
                Assert.Equal(form.Pattern, form.Description);

                // An empty pattern, or one that cannot format, disables OK.
                Control(form, "comboEditTimestampPattern").Text = "";
                Assert.False(Control(form, "btnOK").Enabled);
                Control(form, "comboEditTimestampPattern").Text = "%";
                Assert.Equal("Invalid pattern!", Control(form, "txtTimestampPreview").Text);
                Assert.False(Control(form, "btnOK").Enabled);

                Control(form, "comboEditTimestampPattern").Text = "yyyy";
                Control(form, "txtDescription").Text = "Year";
                Assert.Equal("Year", form.Description);
            }
        }

        [Theory]
        [InlineData("btnUpgrade", DialogResult.Yes)]
        [InlineData("btnIgnore", DialogResult.Cancel)]
        [InlineData("Return", DialogResult.Yes)]
        [InlineData("Escape", DialogResult.Cancel)]
        public void UpdateBoxAnswers(string input, DialogResult expected)
        {
            Assert.Equal(expected, Answer(new MessageBoxUpdateAvailable("2.0", "notes"), input));
        }

        [Theory]
        [InlineData("btnProvideFeedback", DialogResult.Yes)]
        [InlineData("btnPostpone", DialogResult.Retry)]
        [InlineData("btnIgnore", DialogResult.Cancel)]
        [InlineData("Return", DialogResult.Yes)]
        [InlineData("Escape", DialogResult.Cancel)]
        public void FeedbackBoxAnswers(string input, DialogResult expected)
        {
            Assert.Equal(expected, Answer(new MessageBoxGiveFeedback("1.0"), input));
        }

        [Theory]
        [InlineData("btnOK", DialogResult.OK)]
        [InlineData("btnCancel", DialogResult.Cancel)]
        [InlineData("Return", DialogResult.OK)]
        [InlineData("Escape", DialogResult.Cancel)]
        public void PatternFormAnswers(string input, DialogResult expected)
        {
            Assert.Equal(expected, Answer(new AddTimestampPatternForm(), input));
        }
    }
}
