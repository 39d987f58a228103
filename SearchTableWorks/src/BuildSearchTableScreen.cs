/*
 * Runs a search table build for one database file in a modal progress window. The constructor
 * first checks that the file exists, then creates the manager and subscribes to its progress and
 * finished events. When the form is first shown, it fills incomplete language-dependent article
 * data, stamps the start time and starts the build. Progress events move the bar and update an
 * estimate of the remaining time. The finished event sets the dialog result and closes the form,
 * and any close without OK first asks the user to confirm.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Dial.Infrastructure.Logging;
using SearchTableWorksEnums;
using Structure;

using SR = SearchTableWorks.AppRes;

namespace SearchTableWorks
{
    public class BuildSearchTableScreen : Form
    {
        private readonly SearchTableProfile m_SearchTableProfile;
        private readonly SearchTableManager m_SearchTableManager;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label labelRemainingTime;

        /// <summary>
        /// Set to the current ticks when the form is shown. Until then it is -1.
        /// </summary>
        private long m_StartTicks = -1;
        /// <summary>
        /// Holds the smallest remaining-time estimate shown so far, with -1 meaning none yet. The
        /// label only changes when a new estimate is lower, so the displayed time never jumps
        /// upward.
        /// </summary>
        private long m_LastRemainingTicks = -1;
        private string m_LabelTimePrefix = String.Empty;

        private string _dbPath = String.Empty; 
        public BuildSearchTableScreen(SearchTableProfile profile, string databaseFileName, string databasePassword, SearchTableType searchTableType =  SearchTableType.Default)
        {
            AlwaysRefill = true;
            OverrideExisting = true;
            // Starts as Abort, so a close before the build reports success counts as an abort and
            // goes through the confirmation prompt in FormClosing.
            DialogResult = DialogResult.Abort;

            // Throws before any control or manager exists, so a missing file leaves nothing to
            // dispose.
            if (!System.IO.File.Exists(databaseFileName))
                throw new FileNotFoundException();

            _dbPath = databaseFileName; 

            InitializeComponent();

            m_SearchTableProfile = profile;
            m_SearchTableManager = new SearchTableManager(databaseFileName, databasePassword, searchTableType);

            // Both handlers are attached here, before the Shown handler can start the build.
            m_SearchTableManager.OnProgressChanged += m_SearchTableManager_OnProgressChanged;
            m_SearchTableManager.OnFinished += m_SearchTableManager_OnFinished;

            this.Shown += new EventHandler(BuildSearchTableScreen_Shown);
        }

        public bool OverrideExisting { get; set; }

        public bool AlwaysRefill { get; set; }

        protected void m_SearchTableManager_OnFinished(object sender, RunWorkerCompletedEventArgs e)
        {
            // A cancelled or failed build ends with Abort. FormClosing then asks the user to
            // confirm the close.
            this.DialogResult = e.Cancelled || e.Error != null ? DialogResult.Abort : DialogResult.OK;
            this.Close();
        }

        protected void BuildSearchTableScreen_Shown(object sender, EventArgs e)
        {
            // Runs to completion on the UI thread before the build is started below.
            FillMissingLanguageInfos();
            // The remaining time is measured from the start of the build.
            m_StartTicks = DateTime.Now.Ticks;
            m_SearchTableManager.BuildSearchTableInDb(m_SearchTableProfile.Languages, m_SearchTableProfile.Criteria, m_SearchTableProfile.Settings, OverrideExisting, AlwaysRefill);
        }

        protected void SetProgress(int percent)
        {
            // The bar keeps its default range of 0 to 100. A value outside that range makes the
            // assignment throw.
            progressBar1.Value = percent;
            if (percent > 0)
            {
                long elapsedTicks = DateTime.Now.Ticks - m_StartTicks;
                // Extrapolates linearly from the progress so far. For example, 25 percent done
                // after 60 seconds gives a factor of 75/25 = 3, so 180 seconds remain and the
                // label reads 00:03:00.
                double factor = (100.0 - percent) / percent;
                long remainingTicks = (long)(elapsedTicks * factor);
                if (remainingTicks < m_LastRemainingTicks || m_LastRemainingTicks == -1)
                {
                    m_LastRemainingTicks = remainingTicks;

                    if (labelRemainingTime != null)
                    {
                        // The tick count is formatted as a time of day, so estimates of 24 hours
                        // or more wrap around.
                        DateTime time = new DateTime(m_LastRemainingTicks);
                        labelRemainingTime.Text = String.Format("{0} {1}", m_LabelTimePrefix, time.ToString("HH:mm:ss"));

                    }
                }
            }
        }

        protected void m_SearchTableManager_OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            SetProgress(e.ProgressPercentage);
        }

        private new void Show()
        {
            // Not meant to be called
            throw new InvalidOperationException();
        }

        private new void Show(IWin32Window owner)
        {
            // Not meant to be called
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Only a build that succeeded closes without a prompt. No is the default button, and it keeps
        /// the dialog open.
        /// </summary>
        private void BuildSearchTableScreen_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult != DialogResult.OK)
            {
                // Button2 makes No the default answer.
                DialogResult dr = MessageBox.Show(SR.msgAbortText, SR.msgAbortTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                if (dr != DialogResult.Yes)
                {
                    e.Cancel = true;
                }
            }
        }

        private void BuildSearchTableScreen_Load(object sender, EventArgs e)
        {
            this.Text = SR.formTitle;
            // The prefix is kept so that SetProgress can rebuild the label text on every update.
            m_LabelTimePrefix = SR.labelRemainingTime;
            labelRemainingTime.Text = String.Format("{0} {1}", m_LabelTimePrefix, SR.textPleaseWait);
        }

        /// <summary>
        /// Looks up which profile languages have incomplete ArticleInformation rows. It then takes
        /// the first language in a fixed priority list that the profile contains as the source. If
        /// that source is itself incomplete, it is filled on its own first and dropped from the
        /// list. The remaining languages are then filled from it. If the profile contains none of
        /// the listed languages, they are filled with source 0.
        /// </summary>
        private void FillMissingLanguageInfos()
        {
            DBA dbAccess = new DBA(_dbPath);
            dbAccess.OpenDBConnection();
            try
            {
                List<int> missingLanguage;
                int missingCount;
                if ((missingCount = LdiTableHelper.GetIncompleteLanguages(LdiTableHelper.LanguageDependentTable.ArticleInformation,
                        m_SearchTableProfile.Languages, dbAccess, out missingLanguage)) > 0)
                {
                    int[] ldiMasterOrder = new[] { 2057, 1033, 1034, 1031, 1036 };
                    bool found = false;
                    missingCount = 0;

                    foreach (int mLdiId in ldiMasterOrder)
                    {
                        if (m_SearchTableProfile.Languages.Contains(mLdiId))
                        {
                            if (missingLanguage.Contains(mLdiId))
                            {
                                // fill from default
                                List<int> first = new List<int>();
                                first.Add(mLdiId);
                                missingCount += LdiTableHelper.FillLanguageDependentInfos(first, dbAccess);
                                missingLanguage.Remove(mLdiId);
                            }

                            // Runs only for the first matching language, because the break below
                            // stops the loop.
                            missingCount += LdiTableHelper.FillLanguageDependentInfos(missingLanguage, mLdiId, dbAccess);
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        missingCount = LdiTableHelper.FillLanguageDependentInfos(missingLanguage, 0, dbAccess);
                    }
                }
            }
            finally
            {
                // The connection is closed even when a lookup or fill throws.
                dbAccess.CloseDBConnection();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // The manager is disposed whatever the disposing flag is. Its exceptions are swallowed
            // so that base.Dispose still runs.
            if (m_SearchTableManager != null)
            {
                try
                {
                    m_SearchTableManager.Dispose();
                }
                catch
                { }
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.labelRemainingTime = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar1.Location = new System.Drawing.Point(9, 78);
            this.progressBar1.Margin = new System.Windows.Forms.Padding(0);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(237, 23);
            this.progressBar1.TabIndex = 0;
            // 
            // labelRemainingTime
            // 
            this.labelRemainingTime.AutoSize = true;
            this.labelRemainingTime.Location = new System.Drawing.Point(6, 36);
            this.labelRemainingTime.Name = "labelRemainingTime";
            this.labelRemainingTime.Size = new System.Drawing.Size(82, 13);
            this.labelRemainingTime.TabIndex = 2;
            this.labelRemainingTime.Text = "Remaining time:";
            // 
            // BuildSearchTableScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(255, 110);
            this.Controls.Add(this.labelRemainingTime);
            this.Controls.Add(this.progressBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "BuildSearchTableScreen";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Creating search table...";
            this.Load += new System.EventHandler(this.BuildSearchTableScreen_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BuildSearchTableScreen_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
