/*
 * A window that lists backed-up contacts and restores the ones the user ticks. On load it builds a
 * Restorer from itself and binds the grid to that Restorer's GridContacts. The click handler then
 * walks the bound rows and hands the hidden Path cell of each ticked row to RestoreContact. Cells
 * are looked up through the designer columns' Index, so the columns and the bound properties must
 * keep matching names.
 */
using System;
using System.Windows.Forms;
using AweSyncContactsRestorer;

namespace ContactsRestorer
{
    public partial class MainContactsRestForm : Form
    {
        /// <summary>
        /// Set only in the load handler; if the Restorer constructor throws, it stays null and the
        /// grid keeps no rows.
        /// </summary>
        private Restorer _restorer;

        public MainContactsRestForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Signs in, reads the account and the backups, and lists the backed-up contacts, ticked
        /// where the account lacks them.
        /// </summary>
        private void MainContactsRestForm_Load(object sender, EventArgs e)
        {
            // The old cursor is put back in finally, so a failed read does not leave the wait
            // cursor showing.
            var oldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                _restorer = new Restorer(this);
                contactsGridView.DataSource = _restorer.GridContacts;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error while reading contacts: " + ex.Message);
            }
            finally
            {
                Cursor.Current = oldCursor;
            }
        }

        /// <summary>
        /// Restores the ticked rows and unticks each; the summary also follows an error.
        /// </summary>
        private void RestoreContacts_Click(object sender, EventArgs e)
        {
            var oldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            // A row counts only after RestoreContact returns, so a failing row stays ticked, and
            // the loop stops there, leaving every later ticked row ticked too.
            int restored_count = 0;
            try
            {
                foreach (DataGridViewRow row in contactsGridView.Rows)
                {
                    if ((bool)row.Cells[CbColumn.Index].Value)
                    {
                        // The hidden Path column holds the value that RestoreContact expects,
                        // taken from the row's GridContacts item.
                        _restorer.RestoreContact(row.Cells[Path.Index].Value.ToString());
                        row.Cells[CbColumn.Index].Value = false;
                        restored_count++;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error while restoring contacts: " + ex.Message);
            }
            finally
            {
                Cursor.Current = oldCursor;
            }

            // This runs after the catch as well, so after an error it reports how many rows were
            // restored before the failure.
            MessageBox.Show(this, "Restored contacts count: " + restored_count, "AweSync Contacts Restorer", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
