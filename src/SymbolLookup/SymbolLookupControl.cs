/*
 * Offers a dropdown of symbols from a local XML cache and raises NewSymbol when the user picks or
 * validates an entry. On load the cache is read; if it is missing, unreadable or last written
 * before today, a background worker queries the market data provider for stock-option and
 * index-option symbols. The worker passes either a result list or an error string to the
 * completion handler, which replaces the table and rewrites the cache. Errors appear as a blinking
 * icon beside the editor and are cleared as soon as the user edits.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using TradeStation.MarketData.Common;
using TradeStation.MarketData.Interop;
using System.IO;
using System.Data;

namespace SymbolLookup
{
    public partial class SymbolLookupControl : DevExpress.XtraEditors.XtraUserControl
    {
        public delegate void NewSymbolDelegate(object sender, NewSymbolEventArgs e);

        /// <summary>
        /// Carries the entered symbol text and its description to NewSymbol handlers; the
        /// description is empty when the text matches no loaded row.
        /// </summary>
        public class NewSymbolEventArgs : EventArgs
        {
            private string symbol;
            private string desc;

            public string Symbol { get { return symbol; } }
            public string Description { get { return desc; } }
            //constructor
            public NewSymbolEventArgs(string symb, string desc)
            {
                symbol = symb;
                this.desc = desc;
            }
        }

        public event NewSymbolDelegate NewSymbol;
        /// <summary>
        /// Shared by SetError, which shows a message, and the edit-changing handler, which clears
        /// it on any edit.
        /// </summary>
        ErrorProvider errorProvider = new ErrorProvider();
        /// <summary>
        /// Cache path; when empty, Load always queries the provider and WriteFile never writes.
        /// </summary>
        private string file = "Symbols.xml";
        private string uid = "";
        private string pwd = "";

        [Browsable(false)]
        public string SymbolsFile { get { return file; } set { file = value; } }

        [Browsable(false)]
        public string UserId { get { return uid; } set { uid = value; } }

        [Browsable(false)]
        public string Password { get { return pwd; } set { pwd = value; } }

        /// <summary>
        /// When set, DoWork uses this provider and leaves it undisposed; when null, DoWork builds
        /// its own from UserId and Password and disposes it afterwards.
        /// </summary>
        [Browsable(false)]
        public CALMarketDataProvider MarketDataProvider { get { return _mdp; } set { _mdp = value; } }

        public DevExpress.Utils.Menu.IDXMenuManager MenuManager
        {
            get { return lookUpEdit1.MenuManager;  }
            set { lookUpEdit1.MenuManager = value; }
        }

        /// <summary>
        /// Only requests cancellation; DoWork checks it once after both queries, so running queries
        /// finish and their results are then dropped by the completion handler.
        /// </summary>
        public void CancelLoad()
        {
            backgroundWorker1.CancelAsync();
        }

        /// <summary>
        /// Refreshes under the same rule as Load without reading the file: refresh when the file is
        /// missing or its last write date is before today's date. A file written yesterday at 23:59
        /// and checked today at 00:01 is refreshed; one written earlier today is not.
        /// </summary>
        public void CheckFileLoad()
        {
            if (string.IsNullOrEmpty(SymbolsFile) || !File.Exists(SymbolsFile))
            {
                backgroundWorker1.RunWorkerAsync();
            }
            else
            {
                DateTime lastUpdated = File.GetLastWriteTime(SymbolsFile);
                if (DateTime.Now.Date > lastUpdated.Date)
                {
                    backgroundWorker1.RunWorkerAsync();
                }
            }
        }

        public SymbolLookupControl()
        {
            InitializeComponent();
            // Symbol is both display and value member, so the edit value is the symbol string
            // itself.
            dataSet1.Symbols.DefaultView.Sort = dataSet1.Symbols.SymbolColumn.ColumnName;
            lookUpEdit1.Properties.DataSource = dataSet1.Symbols;
            lookUpEdit1.Properties.DisplayMember = dataSet1.Symbols.SymbolColumn.ColumnName;
            lookUpEdit1.Properties.ValueMember = dataSet1.Symbols.SymbolColumn.ColumnName;
            lookUpEdit1.Validated += new EventHandler(lookUpEdit1_Validated);
            lookUpEdit1.Closed += new DevExpress.XtraEditors.Controls.ClosedEventHandler(lookUpEdit1_Closed);
            lookUpEdit1.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(lookUpEdit1_EditValueChanging);
            lookUpEdit1.LostFocus += new EventHandler(lookUpEdit1_LostFocus);
        }

        void lookUpEdit1_LostFocus(object sender, EventArgs e)
        {
        }

        void lookUpEdit1_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
        {
            errorProvider.Clear();
        }

        /// <summary>
        /// Only a normal popup close fires; a cancelled close leaves the previous symbol in effect.
        /// </summary>
        void lookUpEdit1_Closed(object sender, DevExpress.XtraEditors.Controls.ClosedEventArgs e)
        {
            if (e.CloseMode == DevExpress.XtraEditors.PopupCloseMode.Normal)
                FireNewSymbol(true);
                 
        }

        void lookUpEdit1_Validated(object sender, EventArgs e)
        {
            FireNewSymbol(false);
        }

        private void SymbolLookupControl_Load(object sender, EventArgs e)
        {
            // Skips file and provider access while the control is hosted in the designer.
            if (DesignMode)
                return;

            if (string.IsNullOrEmpty(SymbolsFile) || !File.Exists(SymbolsFile))
            {
                backgroundWorker1.RunWorkerAsync();
            }
            else
            {
                // A file that fails to parse is emptied from the table, unhidden (WriteFile marks
                // it Hidden), deleted and reloaded from the provider; the return skips the date
                // check on the deleted file.
                try
                {
                    dataSet1.Symbols.ReadXml(SymbolsFile);
                }
                catch (Exception)
                {
                    dataSet1.Symbols.Clear();
                    File.SetAttributes(SymbolsFile, FileAttributes.Normal);
                    File.Delete(SymbolsFile);
                    backgroundWorker1.RunWorkerAsync();
                    return;
                }

                // A cache that loads fine is shown at once but is still replaced in the background
                // when dated before today.
                DateTime lastUpdated = File.GetLastWriteTime(SymbolsFile);
                if (DateTime.Now.Date > lastUpdated.Date)
                {
                    backgroundWorker1.RunWorkerAsync();
                }
            }
        }

        string lastFiredSymbol;
        /// <summary>
        /// Blank or whitespace-only text fires nothing. Otherwise the text is looked up as a
        /// display value in the symbol column; a match supplies its description, no match sends an
        /// empty one.
        /// </summary>
        private void FireNewSymbol(bool bCheckIfSameAsLast)
        {
            if (string.IsNullOrWhiteSpace(lookUpEdit1.Text))
            {
            }
            else
            {
                if (NewSymbol != null)
                {
                    var row = lookUpEdit1.Properties.GetDataSourceRowByDisplayValue(lookUpEdit1.Text) as DataRowView;
                    if (row != null && row.Row != null)
                    {
                        DataSet1.SymbolsRow symbol = row.Row as DataSet1.SymbolsRow;
                        NewSymbol(this,
                                  new NewSymbolEventArgs(lookUpEdit1.Text, symbol.Description));
                    }
                    else
                    {
                        NewSymbol(this, new NewSymbolEventArgs(lookUpEdit1.Text, ""));
                    }
                }
                lastFiredSymbol = lookUpEdit1.Text;
            }
        }

        /// <summary>
        /// Called from the completion handler; clears existing rows first, and any exception,
        /// including one from WriteFile, becomes the error icon instead of propagating.
        /// </summary>
        private void LoadNewSet(IEnumerable<Result> symbols)
        {
            try
            {
                dataSet1.Symbols.Clear();
                dataSet1.Symbols.BeginLoadData();

                foreach (Result r in symbols)
                    loadSymbol(dataSet1.Symbols, r);

                dataSet1.Symbols.EndLoadData();
                WriteFile();
            }
            catch (Exception ex)
            {
                SetError(ex.Message);
            }
        }

        private void SetError(string err)
        {
            // Set the ErrorProvider control's properties.
            errorProvider.SetIconAlignment(lookUpEdit1, ErrorIconAlignment.MiddleRight);
            errorProvider.SetIconPadding(lookUpEdit1, 2);
            // Display a red blink icon. 
            errorProvider.BlinkRate = 1000; // 1 sec
            errorProvider.BlinkStyle = ErrorBlinkStyle.AlwaysBlink;
            errorProvider.SetError(lookUpEdit1, err);
        }

        /// <summary>
        /// Writes only when the file is missing or dated before today, then marks it Hidden. Before
        /// overwriting, Hidden is cleared because opening an existing hidden file for overwrite
        /// fails.
        /// </summary>
        private void WriteFile()
        {
            if (string.IsNullOrEmpty(SymbolsFile)) return;
            if (!File.Exists(SymbolsFile))
            {
                dataSet1.Symbols.WriteXml(SymbolsFile);
                File.SetAttributes(SymbolsFile, FileAttributes.Hidden);
            }
            else
            {
                DateTime lastUpdated = File.GetLastWriteTime(SymbolsFile);
                if (DateTime.Now.Date > lastUpdated.Date)
                {
                    File.SetAttributes(SymbolsFile, FileAttributes.Normal);
                    dataSet1.Symbols.WriteXml(SymbolsFile);
                    File.SetAttributes(SymbolsFile, FileAttributes.Hidden);
                }
            }
        }

        /// <summary>
        /// Fills only the symbol and description ordinals, leaving other columns null; passing
        /// false keeps the rows in the Added state.
        /// </summary>
        private void loadSymbol(DataSet1.SymbolsDataTable dt, Result s)
        {
            object[] valueArray = new object[dt.Columns.Count];

            valueArray[dt.SymbolColumn.Ordinal] = s.symbol;
            valueArray[dt.DescriptionColumn.Ordinal] = s.desc;

            dt.LoadDataRow(valueArray, false);
        }

        /// <summary>
        /// Requests worker cancellation before disposing; it does not wait for the worker to stop.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            backgroundWorker1.CancelAsync();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// doQuery puts these integer values into the filter; counting from FUTURE = 0, STOCKOPTION
        /// is 3 and INDEXOPTION is 8.
        /// </summary>
        private enum CALInstrumentCategory
        {
            FUTURE = 0,
            FUTUREOPTION,
            STOCK,
            STOCKOPTION,
            INDEX,
            CURROPTION,
            MUTUALFUND,
            MONEYMKTFUND,
            INDEXOPTION,
            CASH,
            BOND,
            SPREAD,
            FOREX,
            CPCSYMBOL,
            COMPOSITE,
            FUTUREROOT,
            FUTUREOPTIONROOT,
            STOCKOPTIONROOT,
            UNKNOWN = 254,
            ALL = 255
        }

        private struct Result
        {
            public string symbol, desc;
            public int cat;
        }
        private CALMarketDataProvider _mdp;
        /// <summary>
        /// Appends one category's matches to the shared list; any exception is swallowed, so rows
        /// added before a failure stay and a failed category otherwise adds nothing.
        /// </summary>
        private void doQuery(List<Result> lst, CALMarketDataProvider mdp, CALInstrumentCategory category)
        {
            try
            {
                // The category's integer is inserted into the filter, so STOCKOPTION yields "3" at
                // that position.
                string filter = String.Format("31=\"*\" AND 366=\"0\" AND 190=\"{0}\" AND 486=\"0\" AND 511=\"US\"",
                    (int)category);

                var list = mdp.SearchSymbols(filter);
                foreach (Symbol symb in list)
                {
                    lst.Add(new Result() { symbol = symb.Name, desc = symb.Description, cat = (int)category });
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs on a worker thread. The list is assigned to e.Result before querying, so whatever
        /// doQuery gathered reaches the completion handler.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            CALMarketDataProvider mdp = null;
            try
            {
                if (MarketDataProvider != null)
                    mdp = MarketDataProvider;
                else
                    mdp = new CALMarketDataProvider(UserId, Password, false);

                List<Result> lst = new List<Result>();
                e.Result = lst;
                doQuery(lst, mdp, CALInstrumentCategory.STOCKOPTION);
                doQuery(lst, mdp, CALInstrumentCategory.INDEXOPTION);
                // The only cancellation check, made after both queries.
                e.Cancel = backgroundWorker1.CancellationPending;
            }
            catch (Exception ex)
            {
                // The error string replaces the list; the completion handler shows it as the error
                // icon.
                e.Result = "Can't load new symbols: " + ex.Message;
            }
            finally
            {
                // Disposes only a provider this method created itself.
                if (MarketDataProvider == null && mdp != null)
                    mdp.Dispose();
            }
        }

        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cancelled is tested first because reading Result of a cancelled run throws. An empty
            // list leaves the current rows and cache file unchanged.
            if (e.Cancelled || e.Result == null)
            {
                return;
            }
            else if (e.Result is string)
                SetError(e.Result as string);
            else if (e.Result is List<Result>)
            {
                var symbolList = e.Result as List<Result>;
                if (symbolList.Count > 0)
                    LoadNewSet(symbolList);
            }
        }
    }
}
