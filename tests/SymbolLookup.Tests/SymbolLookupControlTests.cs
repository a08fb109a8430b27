/*
 * Runs the control in its own temporary folder for each test. SetUp makes the folder and the cache
 * path. Host builds a fresh control and form and shows it, which raises the control's Load.
 * WaitForLoad pumps the message loop until the control's private BackgroundWorker is no longer
 * busy. Helpers use reflection to read the bound rows and the error text and to send keys through
 * the edit's window procedure. Assertions compare the shown list, the written file and the
 * collected NewSymbol strings with the provider's five symbols.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using NUnit.Framework;
using TradeStation.MarketData.Interop;

namespace SymbolLookup.Tests
{
    // Each test hosts the control on a shown form, as a host program does, with the stand-ins from stubs/
    // and a SymbolsFile of its own; the provider's US stock and index options are those of stubs/TradeStation/symbols.txt.
    public class SymbolLookupControlTests
    {
        /// <summary>
        /// The entries are in sorted order because both the bound view and the read-back file are
        /// compared with this array element by element.
        /// </summary>
        static readonly string[] ProviderSymbols =
            { "AAPL 270115C200", "IBM 270219C250", "MSFT 270115P400", "NDX 270115P20000", "SPX 270115C6000" };

        string dir, file;
        Form form;
        TextBox next;
        SymbolLookupControl control;
        List<string> fired;

        [SetUp]
        public void SetUp()
        {
            // A random folder per test keeps tests from seeing one another's cache. TearDown
            // removes the folder with everything in it.
            dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            file = Path.Combine(dir, "Symbols.xml");
            fired = new List<string>();
        }

        [TearDown]
        public void TearDown()
        {
            form?.Dispose();
            Directory.Delete(dir, true);
        }

        void Host(Action<SymbolLookupControl> setUp = null)
        {
            // Some tests call Host twice, so the earlier form and its control are disposed first.
            form?.Dispose();
            control = new SymbolLookupControl { SymbolsFile = file };
            control.NewSymbol += (sender, e) => fired.Add(e.Symbol + "|" + e.Description);
            // setUp runs before form.Show, so a provider or a Load handler it attaches is already
            // in place when the control's Load is raised.
            setUp?.Invoke(control);
            // The second control gives focus somewhere to go, so leaving the edit can be tested.
            next = new TextBox { Top = 40 };
            form = new Form();
            form.Controls.AddRange(new Control[] { control, next });
            form.Show();
        }

        void WaitForLoad()
        {
            var worker = (BackgroundWorker)typeof(SymbolLookupControl)
                .GetField("backgroundWorker1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
            // IsBusy turns false only when the completion callback posted to this thread runs, so
            // DoEvents is what lets the loop see the end. The wait stops after 1000 rounds of 10
            // ms, and no test fails here on timeout.
            for (int i = 0; worker.IsBusy && i < 1000; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// This assumes the LookUpEdit is the control's first child.
        /// </summary>
        LookUpEdit Edit => (LookUpEdit)control.Controls[0];

        /// <summary>
        /// ErrorProvider.GetError returns an empty string when no error is set, which
        /// LoadThatCannotBeStored relies on.
        /// </summary>
        string Error => ((ErrorProvider)typeof(SymbolLookupControl)
            .GetField("errorProvider", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control)).GetError(Edit);

        /// <summary>
        /// The rows come back in DefaultView order, so any sort the control puts on the view shows
        /// in the result.
        /// </summary>
        string[] Listed() =>
            ((DataTable)Edit.Properties.DataSource).DefaultView.Cast<DataRowView>().Select(row => (string)row["Symbol"]).ToArray();

        /// <summary>
        /// Writes a one-row cache and then sets its modification time. Tests pass yesterday to make
        /// it stale and now to make it fresh.
        /// </summary>
        void WriteCache(DateTime written, string symbol)
        {
            var cache = new DataSet1();
            cache.Symbols.Rows.Add(symbol, "from the cache");
            cache.Symbols.WriteXml(file);
            File.SetLastWriteTime(file, written);
        }

        void PressEnter()
        {
            // WM_KEYDOWN is passed through WindowTarget so it reaches the edit's window procedure
            // and raises KeyDown as a real keystroke would.
            var keyDown = Message.Create(Edit.Handle, 0x100, (IntPtr)Keys.Enter, IntPtr.Zero);
            Edit.WindowTarget.OnMessage(ref keyDown);
        }

        [Test]
        public void FirstLoadAsksProviderForUsOptionsSortsThemAndWritesFile()
        {
            Host();
            WaitForLoad();

            Assert.That(Listed(), Is.EqualTo(ProviderSymbols));
            var written = new DataSet1();
            written.Symbols.ReadXml(file);
            // Select(null, "Symbol") sorts the read-back rows, so the row order inside the file
            // does not matter.
            Assert.That(written.Symbols.Select(null, "Symbol").Select(row => row["Symbol"]), Is.EqualTo(ProviderSymbols));
        }

        [Test]
        public void StaleCacheIsReadThenRefreshedFromProviderAndRewritten()
        {
            WriteCache(DateTime.Now.AddDays(-1), "ZZZ 1");
            Host();
            // The stale cache is already listed right after Host, before the background load
            // finishes.
            Assert.That(Listed(), Is.EqualTo(new[] { "ZZZ 1" }));
            WaitForLoad();

            Assert.That(Listed(), Is.EqualTo(ProviderSymbols));
            // Only the date is compared, because the rewrite happens at some time today.
            Assert.That(File.GetLastWriteTime(file).Date, Is.EqualTo(DateTime.Today));
        }

        [Test]
        public void UnreadableCacheIsReplacedFromProvider()
        {
            File.WriteAllText(file, "not the XML that the control writes");
            Host();
            WaitForLoad();

            Assert.That(Listed(), Is.EqualTo(ProviderSymbols));
            Assert.That(File.ReadAllText(file), Does.Contain("SPX 270115C6000"));
        }

        [Test]
        public void CheckFileLoadLoadsOnlyWhenFileIsMissingOrStale()
        {
            WriteCache(DateTime.Now, "ZZZ 1");
            Host();
            // The file was just written, so this call must leave the cached ZZZ 1 listed.
            control.CheckFileLoad();
            WaitForLoad();
            Assert.That(Listed(), Is.EqualTo(new[] { "ZZZ 1" }));

            // Backdating by one day makes the same file stale, so the next call replaces the list
            // with the provider's symbols.
            File.SetLastWriteTime(file, DateTime.Now.AddDays(-1));
            control.CheckFileLoad();
            WaitForLoad();
            Assert.That(Listed(), Is.EqualTo(ProviderSymbols));

            File.Delete(file);
            control.CheckFileLoad();
            WaitForLoad();
            Assert.That(File.Exists(file));
        }

        [Test]
        public void CancelLoadDropsTheRunningLoadsResult()
        {
            WriteCache(DateTime.Now.AddDays(-1), "ZZZ 1");
            // CancelLoad is called from a Load handler, while the load started for the stale cache
            // is running.
            Host(c => c.Load += (sender, e) => c.CancelLoad());
            WaitForLoad();

            Assert.That(Listed(), Is.EqualTo(new[] { "ZZZ 1" }));
        }

        [Test]
        public void PickEnterAndLeavingTheFieldFireNewSymbolWithDescription()
        {
            Host();
            WaitForLoad();
            Edit.Focus();

            Edit.DroppedDown = true;
            Edit.SelectedIndex = 2;
            // Setting SelectedIndex in code does not raise SelectionChangeCommitted, so the
            // protected method is invoked to mark the pick. Index 2 is MSFT in the sorted list,
            // and closing the popup afterwards reports a normal close.
            typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Edit, new object[] { EventArgs.Empty });
            Edit.DroppedDown = false;
            // The remaining two events come from typing and pressing Enter, and from typing and
            // then moving focus to the text box.
            Edit.Text = "IBM 270219C250";
            PressEnter();
            Edit.Text = "SPX 270115C6000";
            next.Focus();

            Assert.That(fired, Is.EqualTo(new[]
            {
                "MSFT 270115P400|Microsoft Corp Jan 15 2027 400 Put",
                "IBM 270219C250|IBM Corp Feb 19 2027 250 Call",
                "SPX 270115C6000|S&P 500 Index Jan 15 2027 6000 Call"
            }));
        }

        [Test]
        public void UnknownSymbolFiresEmptyDescriptionAndBlankOrCancelledPopupFiresNothing()
        {
            Host();
            WaitForLoad();

            // An unknown symbol fires with an empty description, while a blank text fires nothing.
            Edit.Text = "ZZZ 1";
            PressEnter();
            Edit.Text = " ";
            PressEnter();
            Edit.Text = "AAPL 270115C200";
            // Opening and closing the popup without a committed pick reports Cancel, so the known
            // symbol typed before it fires nothing.
            Edit.DroppedDown = true;
            Edit.DroppedDown = false;

            Assert.That(fired, Is.EqualTo(new[] { "ZZZ 1|" }));
        }

        [Test]
        public void LoadThatCannotBeStoredShowsErrorUntilFieldIsEdited()
        {
            // The folder "missing" is never created, so storing the loaded symbols fails and the
            // error names the path.
            file = Path.Combine(dir, "missing", "Symbols.xml");
            Host();
            WaitForLoad();

            Assert.That(Error, Does.Contain(file));
            Edit.Text = "A";
            Assert.That(Error, Is.Empty);

            // A provider that cannot be opened: the stand-in's symbols.txt is out of reach.
            string symbols = Path.Combine(TestContext.CurrentContext.TestDirectory, "symbols.txt");
            File.Move(symbols, symbols + ".away");
            try
            {
                Host();
                WaitForLoad();
            }
            finally
            {
                File.Move(symbols + ".away", symbols);
            }
            Assert.That(Error, Does.StartWith("Can't load new symbols: "));
        }

        [Test]
        public void HostsProviderIsUsedAndLeftOpen()
        {
            var closed = new CALMarketDataProvider("", "", false);
            closed.Dispose();
            Host(c => c.MarketDataProvider = closed);
            WaitForLoad();
            Assert.That(Listed(), Is.Empty);

            // Removing the file makes the second host start with no cache.
            File.Delete(file);
            using (var open = new CALMarketDataProvider("", "", false))
            {
                Host(c => c.MarketDataProvider = open);
                WaitForLoad();
                Assert.That(Listed(), Is.EqualTo(ProviderSymbols));
                Assert.That(open.SearchSymbols("190=\"8\""), Has.Count.EqualTo(2));
            }
        }
    }
}
