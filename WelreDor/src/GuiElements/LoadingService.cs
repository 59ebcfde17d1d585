/*
 * Displays a progress window listing service names while they are loaded. Callers set the expected
 * count with setCountServices and then add or remove names; each change sets the progress bar to
 * Maximum minus the number of listed items. GetCurrentServices returns the names without their
 * display prefix, and a private lock object serializes adding, removing and reading the list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace WelreDor.GuiElements
{
    /// <summary>
    /// ControlBox is off, so the title bar offers no close button.
    /// </summary>
    public class LoadingService : Form
    {
        private IContainer components;
        private Label label2;
        private ListView lvServices;
        private ColumnHeader columnHeader1;
        private ProgressBar pbProgress;

        /// <summary>
        /// Ein Form dient dazu eine Anzeige aller Services der HP zu liefern
        /// </summary>
        public LoadingService()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setzen des maximalen Anzeigewertes entsprechend der in der HP angeschlossenen Services
        /// </summary>
        /// <param name="max">Maximale Anzahl der HP Services</param>
        public void setCountServices(int max)
        {
            // Call before adding services, since the bar's value is derived from this maximum and
            // the item count.
            pbProgress.Maximum = max;
            pbProgress.Invalidate();
            // Invalidate followed by Update repaints the bar at once instead of waiting for the
            // next paint message.
            pbProgress.Update();
        }

        /// <summary>
        /// Fuegt einen String (Servicebezeichnung der HP) an die Liste der vorhandenen Services.
        /// </summary>
        /// <param name="text">Bezeichnung des Services</param>
        public void AddServiceToLabel(string text)
        {
            lock (mylock)
            {
                // The "- " prefix is stored as part of the item text; GetCurrentServices and
                // RemoveServiceFromLabel rely on it.
                lvServices.Items.Add("- " + text);
                lvServices.Invalidate();
                lvServices.Update();
                // The value falls as items are added, e.g. Maximum 5 with 2 items gives 3; more
                // items than Maximum would give a negative value, which ProgressBar rejects with
                // ArgumentOutOfRangeException.
                pbProgress.Value = pbProgress.Maximum - lvServices.Items.Count;
                pbProgress.Invalidate();
                pbProgress.Update();
            }
        }

        /// <summary>
        /// Löscht alle Services aus der Liste und setzt den Fortschrittbalken zurück.
        /// </summary>
        public void ClearServices()
        {
            lvServices.Items.Clear();
            // With the list empty the bar is set back to Maximum.
            pbProgress.Value = pbProgress.Maximum - lvServices.Items.Count;
        }

        private object mylock = new object();

        /// <summary>
        /// Liefert eine Liste aller aktuellen Services.
        /// </summary>
        /// <returns>Liste aller Services, die dieses Form anzeigt</returns>
        public List<string> GetCurrentServices()
        {
            lock (mylock)
            {
                List<string> result = new List<string>();
                foreach (ListViewItem item in lvServices.Items)
                {
                    // Substring(2) strips the "- " prefix added by AddServiceToLabel.
                    result.Add(item.Text.Substring(2));
                }
                return result;
            }
        }

        /// <summary>
        /// entfernt einen (nach der Initialiasierung) ueberfluessigen Service von der Anzeige
        /// </summary>
        /// <param name="text">zu entfernender String(Service)</param>
        public void RemoveServiceFromLabel(string text)
        {
            lock (mylock)
            {
                int count = lvServices.Items.Count;
                for (int i = 0; i < count; ++i)
                {
                    // Compares against the prefixed text, so callers pass the bare name.
                    if (lvServices.Items[i].Text.Equals("- " + text))
                    {
                        lvServices.Items.RemoveAt(i);
                        pbProgress.Value = pbProgress.Maximum - lvServices.Items.Count;
                        pbProgress.Invalidate();
                        pbProgress.Update();
                        // Only the first matching item is removed.
                        return;
                    }
                }
                // Without a match the bar is still recalculated from the unchanged count.
                pbProgress.Value = pbProgress.Maximum - lvServices.Items.Count;
                pbProgress.Invalidate();
                pbProgress.Update();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LoadingService));
            this.label2 = new Label();
            this.lvServices = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.pbProgress = new ProgressBar();
            this.SuspendLayout();
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // lvServices
            // 
            this.lvServices.Columns.AddRange(new ColumnHeader[] { this.columnHeader1 });
            resources.ApplyResources(this.lvServices, "lvServices");
            this.lvServices.HeaderStyle = ColumnHeaderStyle.None;
            this.lvServices.Name = "lvServices";
            this.lvServices.ShowGroups = false;
            this.lvServices.UseCompatibleStateImageBehavior = false;
            this.lvServices.View = View.Details;
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // pbProgress
            // 
            resources.ApplyResources(this.pbProgress, "pbProgress");
            this.pbProgress.Name = "pbProgress";
            // 
            // LoadingService
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.pbProgress);
            this.Controls.Add(this.lvServices);
            this.Controls.Add(this.label2);
            this.FormBorderStyle = FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoadingService";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
