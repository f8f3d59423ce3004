/*
 * Main window of the restore tool. Choosing a source builds the matching restorer once, caches it,
 * points _restorer at it, and binds its GridEvents, sorted by start date, to the grid. The user
 * ticks rows, and RestoreEvents_Click passes each ticked row's file path to
 * _restorer.RestoreEvent, counting successes and failures. The status label is updated through
 * Invoke while long work runs, and the empty IThreadHelper members let the form be handed to
 * GoogleRestorer.
 */
using EventsRestorer.Events.Google;
using EventsRestorer.Events.Common;
using AweSyncLib;
using EventsRestorer.Events.Lotus;
using System;
using System.Windows.Forms;
using log4net;
using System.Reflection;

namespace EventsRestorer
{
    public partial class MainEventsRestForm : Form, AweSyncLib.Utils.IThreadHelper
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(MainEventsRestForm));
        /// <summary>
        /// Points at whichever cached restorer matches the current selection; RestoreEvents_Click
        /// works only through it.
        /// </summary>
        private CommonRestorer _restorer;
        private LotusRestorer _lotusRestorer;
        private GoogleRestorer _googleRestorer;
        private Settings _settings;
        /// <summary>
        /// Index 2 is the CbCol checkbox column, the third column after the hidden Id and FilePath
        /// columns.
        /// </summary>
        const int CellNumCheckbox = 2;

        public MainEventsRestForm()
        {
            InitializeComponent();
        }

        private void MainEventsRestForm_Load(object sender, EventArgs e)
        {
            // Setting index 0 raises SelectedIndexChanged, which clears the grid; that branch does
            // not use _settings, so creating the settings afterwards is harmless.
            EventsType.SelectedIndex = 0;
            _settings = new Settings(false);
            var ver = Assembly.GetExecutingAssembly().GetName().Version;
            _log.InfoFormat("Restoring events tool started. Version: {0}", ver);
            this.Text += " " + ver;
        }

        /// <summary>
        /// Index 0 is "-Select-", 1 is Lotus Notes and 2 is Google. Each restorer is built on its
        /// first selection that succeeds and reused after that, so switching back does not read
        /// the backups again.
        /// </summary>
        private void EventsType_SelectedIndexChanged(object sender, EventArgs e)
        {
            var oldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            var debug = new AwesyncDebugger(SyncType.Types.PocketBrain, "EventsRestorer.EventsType_SelectedIndexChanged");
            try
            {
                debug += "#1";
                if (EventsType.SelectedIndex == 1)
                {
                    debug += "#2";
                    // Invoke runs synchronously on the UI thread, and Refresh inside SetLableText
                    // paints the label before the blocking read starts.
                    this.Invoke(new SetLableTextDelegate(SetLableText), new object[] { "Please wait..." });
                    if (_lotusRestorer == null)
                    {
                        // If this constructor throws, the field stays null, so the next selection
                        // tries to read the backups again.
                        _lotusRestorer = new LotusRestorer(_settings);
                    }
                    _restorer = _lotusRestorer;
                }
                else if (EventsType.SelectedIndex == 2)
                {
                    debug += "#2";
                    this.Invoke(new SetLableTextDelegate(SetLableText), new object[] { "Please wait..." });
                    if (_googleRestorer == null)
                    {
                        var googleRestorer = new GoogleRestorer(_settings, this);
                        // The restorer is kept only once InitService has succeeded, so a failed
                        // setup is tried again on the next selection; later ones reuse it as it is.
                        googleRestorer.InitService();
                        _googleRestorer = googleRestorer;
                    }
                    _restorer = _googleRestorer;
                }
                else
                {
                    debug += "#3";
                    // Binding an empty list clears the grid whenever "-Select-" is chosen.
                    eventsGridView.DataSource = new System.Collections.Generic.List<GridEvent>();
                    this.Invoke(new SetLableTextDelegate(SetLableText), "");
                    return;
                }
                debug += "#4";

                // Sorts the restorer's own list in place, earliest DateStart first, so the order
                // persists between selections.
                _restorer.GridEvents.Sort((g1, g2) => { return g1.DateStart.CompareTo(g2.DateStart); });
                eventsGridView.DataSource = _restorer.GridEvents;
                this.Invoke(new SetLableTextDelegate(SetLableText), "");
                debug += "#5";
            }
            catch (Exception ex)
            {
                // Failures from either source end up here, and the finally block restores the
                // cursor in every case.
                _log.ErrorFormat("Error while reading deleted Google events: {0} \n Debug: {1}", ex, debug);
                System.Windows.Forms.MessageBox.Show("Error while reading deleted Google events: " + ex.Message);
            }
            finally
            {
                Cursor.Current = oldCursor;
            }
        }

        private delegate void SetLableTextDelegate(string txt);
        public void SetLableText(string txt)
        {
            // Public so that other code holding the form can also update the status text.
            lblStatus.Text = txt;
            this.Refresh();
        }

        private void SelectAll_Click(object sender, EventArgs e)
        {
            // Writes the checkbox cell of every bound row; DeselectAll_Click does the same with
            // false.
            foreach (DataGridViewRow row in eventsGridView.Rows)
                row.Cells[CellNumCheckbox].Value = true;
        }

        private void DeselectAll_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in eventsGridView.Rows)
                row.Cells[CellNumCheckbox].Value = false;
        }

        private void RestoreEvents_Click(object sender, EventArgs e)
        {
            var oldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            int restored_count = 0;
            int error_count = 0;
            try
            {
                this.Invoke(new SetLableTextDelegate(SetLableText), new object[] { "Please wait..." });
                foreach (DataGridViewRow row in eventsGridView.Rows)
                {
                    // Only ticked rows are restored, and each one is unticked after the attempt
                    // whether it succeeded or not, so a second click does not repeat it.
                    if ((bool)row.Cells[CellNumCheckbox].Value == true)
                    {
                        // Cells[1] is the hidden FilePath column. Its text is the key passed to
                        // RestoreEvent.
                        if (_restorer.RestoreEvent(row.Cells[1].EditedFormattedValue.ToString()))
                            restored_count++;
                        else
                            error_count++;
                        row.Cells[CellNumCheckbox].Value = false;
                    }
                }
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Error while restoring events: {0} \n {1}", ex.Message, ex);
                System.Windows.Forms.MessageBox.Show("Error while restoring events: " + ex.Message);
            }
            finally
            {
                Cursor.Current = oldCursor;
            }

            this.Invoke(new SetLableTextDelegate(SetLableText), new object[] {""});
            // For example, 3 successes and 1 failure show "Restored events count: 3" with a second
            // line reporting 1 event not restored.
            MessageBox.Show(
                this, 
                "Restored events count: " + restored_count.ToString() + 
                (error_count > 0 ? "\nEvents were not restore: " + error_count.ToString() + ". Please send AweSync log to support." : ""), 
                "AweSync Events Restorer", 
                MessageBoxButtons.OK, 
                MessageBoxIcon.Information);
        }

        /// <summary>
        /// A click on any cell of a data row flips that row's checkbox, so clicking the Subject
        /// text ticks or unticks the event; header clicks have RowIndex -1 and are ignored.
        /// </summary>
        private void eventsGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridView senderGrid = sender as DataGridView;
            if (senderGrid != null && e.RowIndex >= 0 && e.RowIndex < senderGrid.Rows.Count)
            {
                var c = senderGrid.Rows[e.RowIndex].Cells[CellNumCheckbox];
                c.Value = !((bool)c.Value);
            }
        }

        /// <summary>
        /// The IThreadHelper members are empty; the form does not track or abort any threads.
        /// </summary>
        public void AppendCurrentThread(System.Threading.Thread thread)
        {
        }

        public void RemoveCurrentThread(System.Threading.Thread thread)
        {
        }

        public void AbortCurrentThreads()
        {
        }
    }
}
