using System;
using System.IO;
using System.Windows.Forms;
using PhotometryExport.Resources;

namespace PhotometryExport
{
    /// <summary>
    /// Main window to select a folder, output type and apply options
    /// </summary>
    public partial class PhotometricFolderBrowser : Form
    {
        #region Konstruktoren

        /// <summary>
        /// Standardkonstruktor
        /// </summary>
        public PhotometricFolderBrowser()
        {
            // Rotation controls keep their designer visibility here; only the overload below makes
            // them visible.
            InitPhotometricFolderBrowser();
        }

        /// <summary>
        /// Erweiterter Standardkonstruktor
        /// </summary>
        /// <param name="enableLdcRotationAroundG0"></param>
        public PhotometricFolderBrowser(bool enableLdcRotationAroundG0)
        {
            InitPhotometricFolderBrowser();

            if (enableLdcRotationAroundG0)
            {
                // This only ever makes the controls visible; nothing in this form hides them
                // again.
                ShowLdcRotationControls();
            }

        }

        private void ShowLdcRotationControls()
        {
            LDCRotationLabel.Visible = true;
            LDCRotationNumeric.Visible = true;
            LDCRotationDegreeLabel.Visible = true;
        }

        #endregion

        #region members

        /// <summary>
        /// Stays null until the user changes the rotation value, even though the numeric box shows
        /// a value from the start.
        /// </summary>
        public double? RotationAroundG0 { get; set; }

        public bool EquipmentwiseExport
        {
            get
            {
                return cbEquipmentwise.Checked;
            }
            set
            {
                cbEquipmentwise.Checked = value;           
            }
        }
            
        /// <summary>
        /// InitializeComponent must run first because SetTranslations and the path setup write to
        /// the designer controls.
        /// </summary>
        private void InitPhotometricFolderBrowser()
        {
            InitializeComponent();
            RotationAroundG0 = null;

            SetTranslations();

            // If the root folder cannot be resolved or created, the exception is swallowed and the
            // path box keeps its designer text.
            try
            {
                if (!Directory.Exists(Environment.GetFolderPath(folderBrowserDialog1.RootFolder)))
                {
                    Directory.CreateDirectory(Environment.GetFolderPath(folderBrowserDialog1.RootFolder));
                }

                tbPath.Text = Environment.GetFolderPath(folderBrowserDialog1.RootFolder);
                FolderPath = tbPath.Text;

            }
            catch (Exception)
            {
            }
        }

        private void SetTranslations()
        {
            this.gbOutputType.Text = Resource.exportFormat;
            this.Text = Resource.chooseTargetFolderAndFormat;

            this.btnOK.Text = Resource.ok;
            this.btnCancel.Text = Resource.cancel;
            LDCRotationLabel.Text = Resource.LdcRotationAroundG0;

        }

        /// <summary>
        /// Sets or gets the initial folder used by (repeated) calls of this windows.
        /// </summary>
        public string InitialFolder { get; set; }

        /// <summary>
        /// Darf der Benutzer einen neuen Ordner dieser Form erstellen?
        /// </summary>
        public bool AllowFolderCreation { get { return folderBrowserDialog1.ShowNewFolderButton; } set { folderBrowserDialog1.ShowNewFolderButton = value; } }
        /// <summary>
        /// Der Pfad zum Ordner, der vom Benutzer ausgewählt wurde.
        /// </summary>
        public string FolderPath
        {
            get { return tbPath.Text; }
            private set { tbPath.Text = value; }
        }

        /// <summary>
        /// Die zurückgegebene Photometrie-Art.
        /// </summary>
        public PhotometryType PhotometryType { get; private set; }

        /// <summary>
        /// Wurde die Ausrichtung der LDC um 90° im Uhrzeigersinn gewählt?
        /// </summary>
        public bool RotateBy90 { get; private set; }

        /// <summary>
        /// Gets or sets the text of the title of this form.
        /// </summary>
        public string TitleText
        {
            // Returns an empty string until the window handle exists, even if Text was already
            // set.
            get
            {
                if (!this.Created)
                {
                    return string.Empty;
                }
                return this.Text;
            }
            set
            {
                this.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets the text of the groupbox that contains the export formats for this folderbrowser.
        /// </summary>
        public string ExportFormatText { get { if (gbOutputType == null) return string.Empty; return gbOutputType.Text; } set { if (gbOutputType != null) gbOutputType.Text = value; } }

        [Obsolete(
            "Wer das sieht, kann es löschen. Es wird nicht mehr verwendet und bald gelöscht.")]
        public string NoConvTex { get; set; }

        /// <summary>
        /// Gets or sets the text of the button that cancels this folderbrowser.
        /// </summary>
        public string CancelText { get { if (btnCancel == null) return string.Empty; return btnCancel.Text; } set { if (btnCancel != null) btnCancel.Text = value; } }

        /// <summary>
        /// Gets or sets the text of the button that OK's this folderbrowser.
        /// </summary>
        public string OKText { get { if (btnOK == null) return string.Empty; return btnOK.Text; } set { if (btnOK != null) btnOK.Text = value; } }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void PhotometricFolderBrowser_FormClosing(object sender, FormClosingEventArgs e)
        {
            // This runs on every close, including Cancel. IES wins if both are checked, and
            // AutoSelect results only when neither radio button is checked.
            PhotometryType = rdbIes.Checked ? PhotometryType.Ies : rdbLdt.Checked ? PhotometryType.Ldt : PhotometryType.AutoSelect;
        }

        private void btnBrowseFolders_Click(object sender, EventArgs e)
        {
            // Starts the dialog at the typed path so repeated browsing continues from the current
            // choice.
            if (FolderPath != string.Empty)
            {
                folderBrowserDialog1.SelectedPath = FolderPath;
            }

            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                FolderPath = folderBrowserDialog1.SelectedPath;
                tbPath.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        private void tbPath_Leave(object sender, EventArgs e)
        {
            try
            {
                var path = tbPath.Text;
                // A relative entry is resolved against the process working directory, not against
                // the dialog's root folder.
                if (!Path.IsPathRooted(path))
                {
                    tbPath.Text = Path.Combine(Directory.GetCurrentDirectory(), path);
                }
            }
            catch (ArgumentException)
            {
                // Path.IsPathRooted and Path.Combine throw ArgumentException on illegal path
                // characters, so such input clears the box.
                tbPath.Text = "";
            }
        }

        private void button_SizeChanged(object sender, EventArgs e)
        {
            AlignButtons();
        }

        private void AlignButtons()
        {
            // Places OK 4 px to the left of Cancel and gives both the lower of their two tops, so
            // a resized button keeps the pair on one row.
            btnOK.Left = btnCancel.Left - btnOK.Width - 4;
            int top = Math.Max(btnOK.Top, btnCancel.Top);
            btnOK.Top = top;
            btnCancel.Top = top;
        }

        private void PhotometricFolderBrowser_Load(object sender, EventArgs e)
        {
        }

        private void LDCRotationNumeric_ValueChanged(object sender, EventArgs e)
        {
            var numericUpDown = (NumericUpDown) sender;
            // The designer limits the value to -180..180 in 0.1 steps, with one decimal place.
            RotationAroundG0 = Convert.ToDouble(numericUpDown.Value);
        }

        private void rdbLdt_CheckedChanged(object sender, EventArgs e)
        {
            
        }

        #endregion
    }
}
