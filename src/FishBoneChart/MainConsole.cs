/*
 * Builds the chart editor's window and forwards user input to one ConsoleInfomation instance,
 * which holds the chart and the view. The constructor creates the controls, then hands the drawing
 * surface, the colour pickers and the text, font and size inputs to that instance, and only then
 * hooks resizing of pictMain. On the chart, a press first looks for a resize grip and otherwise
 * selects a box. Left-button drags then either resize through that grip or pan the view, and the
 * release commits a resize. Most menu and button handlers are a single call into the instance.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FishBoneChart
{
    /// <summary>
    /// The main window. Its controls are handed to ConsoleInfomation, which keeps the chart, and
    /// its menus, buttons and mouse events call ConsoleInfomation's public methods.
    /// </summary>
    public class MainConsole : Form
    {
        private MenuStrip menuMain;
        private ToolStripMenuItem miFile;
        private ToolStripMenuItem miNew;
        private ToolStripMenuItem miOpen;
        private ToolStripMenuItem miSave;
        private ToolStripMenuItem miSaveAs;
        private ToolStripMenuItem miSavePict;
        private ToolStripMenuItem miPrint;
        private ToolStripMenuItem miExit;
        private ToolStripMenuItem miEdit;
        private ToolStripMenuItem miUndo;
        private ToolStripMenuItem miRedo;
        private ToolStripMenuItem miView;
        private ToolStripMenuItem miZoomIn;
        private ToolStripMenuItem miZoomOut;
        private PictureBox pictMain;
        private Panel pnControls;
        private Label lbText;
        private TextBox txInput;
        private Label lbFont;
        private ComboBox cbFont;
        private Label lbInfo;
        private TextBox txInfo;
        private Label lbFontSize;
        private NumericUpDown nuFontSize;
        private Label lbBarWidth;
        private NumericUpDown nuBarWidth;
        private Label lbWidth;
        private NumericUpDown nuWidth;
        private Label lbHeight;
        private NumericUpDown nuHeight;
        private Button btAdd;
        private Button btOverWrite;
        private Button btDelete;
        private Label lbBoxColor;
        private PictureBox pictBoxPick;
        private PictureBox pictBoxRes;
        private Label lbFontColor;
        private PictureBox pictFontPick;
        private PictureBox pictFontRes;
        private TextBox txError;

        /// <summary>The chart and its actions</summary>
        internal ConsoleInfomation consoleInfo;
        /// <summary>Where the mouse went down on the chart</summary>
        private Point anchor;
        /// <summary>The handle grabbed at mouse down, 0 for none</summary>
        private int handle;

        public MainConsole()
        {
            InitializeComponent();
            // Must come after InitializeComponent, because every argument is a control created
            // there and each one is still null before it runs.
            consoleInfo = new ConsoleInfomation(
                pictMain,
                txError,
                txInput,
                pictBoxPick,
                pictBoxRes,
                pictFontPick,
                pictFontRes,
                cbFont,
                nuBarWidth,
                nuFontSize,
                txInfo,
                nuWidth,
                nuHeight);
            // Wired here, not in InitializeComponent: the layout resizes pictMain before
            // consoleInfo exists.
            this.pictMain.SizeChanged += new System.EventHandler(this.pictMain_SizeChanged);
        }

        /// <summary>
        /// pictMain docks to Fill, so the chart gets whatever space the menu, the 170-pixel control
        /// panel and the error line leave. The numeric inputs bound a box's settings: font size 1
        /// to 72 (default 11), bar width 1 to 20 (2), width 20 to 1000 (100) and height 10 to 500
        /// (38). The resize tests end at exactly these width and height limits. The pick areas
        /// anchor left and right, so they stretch with the window.
        /// </summary>
        private void InitializeComponent()
        {
            this.menuMain = new System.Windows.Forms.MenuStrip();
            this.miFile = new System.Windows.Forms.ToolStripMenuItem();
            this.miNew = new System.Windows.Forms.ToolStripMenuItem();
            this.miOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.miSave = new System.Windows.Forms.ToolStripMenuItem();
            this.miSaveAs = new System.Windows.Forms.ToolStripMenuItem();
            this.miSavePict = new System.Windows.Forms.ToolStripMenuItem();
            this.miPrint = new System.Windows.Forms.ToolStripMenuItem();
            this.miExit = new System.Windows.Forms.ToolStripMenuItem();
            this.miEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.miUndo = new System.Windows.Forms.ToolStripMenuItem();
            this.miRedo = new System.Windows.Forms.ToolStripMenuItem();
            this.miView = new System.Windows.Forms.ToolStripMenuItem();
            this.miZoomIn = new System.Windows.Forms.ToolStripMenuItem();
            this.miZoomOut = new System.Windows.Forms.ToolStripMenuItem();
            this.pictMain = new System.Windows.Forms.PictureBox();
            this.pnControls = new System.Windows.Forms.Panel();
            this.lbText = new System.Windows.Forms.Label();
            this.txInput = new System.Windows.Forms.TextBox();
            this.lbFont = new System.Windows.Forms.Label();
            this.cbFont = new System.Windows.Forms.ComboBox();
            this.lbInfo = new System.Windows.Forms.Label();
            this.txInfo = new System.Windows.Forms.TextBox();
            this.lbFontSize = new System.Windows.Forms.Label();
            this.nuFontSize = new System.Windows.Forms.NumericUpDown();
            this.lbBarWidth = new System.Windows.Forms.Label();
            this.nuBarWidth = new System.Windows.Forms.NumericUpDown();
            this.lbWidth = new System.Windows.Forms.Label();
            this.nuWidth = new System.Windows.Forms.NumericUpDown();
            this.lbHeight = new System.Windows.Forms.Label();
            this.nuHeight = new System.Windows.Forms.NumericUpDown();
            this.btAdd = new System.Windows.Forms.Button();
            this.btOverWrite = new System.Windows.Forms.Button();
            this.btDelete = new System.Windows.Forms.Button();
            this.lbBoxColor = new System.Windows.Forms.Label();
            this.pictBoxPick = new System.Windows.Forms.PictureBox();
            this.pictBoxRes = new System.Windows.Forms.PictureBox();
            this.lbFontColor = new System.Windows.Forms.Label();
            this.pictFontPick = new System.Windows.Forms.PictureBox();
            this.pictFontRes = new System.Windows.Forms.PictureBox();
            this.txError = new System.Windows.Forms.TextBox();
            this.menuMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictMain)).BeginInit();
            this.pnControls.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nuFontSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nuBarWidth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nuWidth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nuHeight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictBoxPick)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictBoxRes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictFontPick)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictFontRes)).BeginInit();
            this.SuspendLayout();
            // 
            // menuMain
            // 
            this.menuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miFile,
            this.miEdit,
            this.miView});
            this.menuMain.Location = new System.Drawing.Point(0, 0);
            this.menuMain.Name = "menuMain";
            this.menuMain.Size = new System.Drawing.Size(900, 24);
            this.menuMain.TabIndex = 0;
            // 
            // miFile
            // 
            this.miFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miNew,
            this.miOpen,
            this.miSave,
            this.miSaveAs,
            this.miSavePict,
            this.miPrint,
            this.miExit});
            this.miFile.Name = "miFile";
            this.miFile.Text = "File";
            // 
            // miNew
            // 
            this.miNew.Name = "miNew";
            this.miNew.Text = "New";
            this.miNew.Click += new System.EventHandler(this.miNew_Click);
            // 
            // miOpen
            // 
            this.miOpen.Name = "miOpen";
            this.miOpen.Text = "Open...";
            this.miOpen.Click += new System.EventHandler(this.miOpen_Click);
            // 
            // miSave
            // 
            this.miSave.Name = "miSave";
            this.miSave.Text = "Save";
            this.miSave.Click += new System.EventHandler(this.miSave_Click);
            // 
            // miSaveAs
            // 
            this.miSaveAs.Name = "miSaveAs";
            this.miSaveAs.Text = "Save As...";
            this.miSaveAs.Click += new System.EventHandler(this.miSaveAs_Click);
            // 
            // miSavePict
            // 
            this.miSavePict.Name = "miSavePict";
            this.miSavePict.Text = "Save Picture...";
            this.miSavePict.Click += new System.EventHandler(this.miSavePict_Click);
            // 
            // miPrint
            // 
            this.miPrint.Name = "miPrint";
            this.miPrint.Text = "Print...";
            this.miPrint.Click += new System.EventHandler(this.miPrint_Click);
            // 
            // miExit
            // 
            this.miExit.Name = "miExit";
            this.miExit.Text = "Exit";
            this.miExit.Click += new System.EventHandler(this.miExit_Click);
            // 
            // miEdit
            // 
            this.miEdit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miUndo,
            this.miRedo});
            this.miEdit.Name = "miEdit";
            this.miEdit.Text = "Edit";
            // 
            // miUndo
            // 
            this.miUndo.Name = "miUndo";
            this.miUndo.Text = "Undo";
            this.miUndo.Click += new System.EventHandler(this.miUndo_Click);
            // 
            // miRedo
            // 
            this.miRedo.Name = "miRedo";
            this.miRedo.Text = "Redo";
            this.miRedo.Click += new System.EventHandler(this.miRedo_Click);
            // 
            // miView
            // 
            this.miView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miZoomIn,
            this.miZoomOut});
            this.miView.Name = "miView";
            this.miView.Text = "View";
            // 
            // miZoomIn
            // 
            this.miZoomIn.Name = "miZoomIn";
            this.miZoomIn.Text = "Zoom In";
            this.miZoomIn.Click += new System.EventHandler(this.miZoomIn_Click);
            // 
            // miZoomOut
            // 
            this.miZoomOut.Name = "miZoomOut";
            this.miZoomOut.Text = "Zoom Out";
            this.miZoomOut.Click += new System.EventHandler(this.miZoomOut_Click);
            // 
            // pictMain
            // 
            this.pictMain.BackColor = System.Drawing.Color.White;
            this.pictMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictMain.Location = new System.Drawing.Point(0, 24);
            this.pictMain.Name = "pictMain";
            this.pictMain.Size = new System.Drawing.Size(900, 426);
            this.pictMain.TabIndex = 1;
            this.pictMain.TabStop = false;
            this.pictMain.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictMain_MouseDown);
            this.pictMain.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictMain_MouseMove);
            this.pictMain.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictMain_MouseUp);
            // 
            // pnControls
            // 
            this.pnControls.Controls.Add(this.lbText);
            this.pnControls.Controls.Add(this.txInput);
            this.pnControls.Controls.Add(this.lbFont);
            this.pnControls.Controls.Add(this.cbFont);
            this.pnControls.Controls.Add(this.lbInfo);
            this.pnControls.Controls.Add(this.txInfo);
            this.pnControls.Controls.Add(this.lbFontSize);
            this.pnControls.Controls.Add(this.nuFontSize);
            this.pnControls.Controls.Add(this.lbBarWidth);
            this.pnControls.Controls.Add(this.nuBarWidth);
            this.pnControls.Controls.Add(this.lbWidth);
            this.pnControls.Controls.Add(this.nuWidth);
            this.pnControls.Controls.Add(this.lbHeight);
            this.pnControls.Controls.Add(this.nuHeight);
            this.pnControls.Controls.Add(this.btAdd);
            this.pnControls.Controls.Add(this.btOverWrite);
            this.pnControls.Controls.Add(this.btDelete);
            this.pnControls.Controls.Add(this.lbBoxColor);
            this.pnControls.Controls.Add(this.pictBoxPick);
            this.pnControls.Controls.Add(this.pictBoxRes);
            this.pnControls.Controls.Add(this.lbFontColor);
            this.pnControls.Controls.Add(this.pictFontPick);
            this.pnControls.Controls.Add(this.pictFontRes);
            this.pnControls.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnControls.Location = new System.Drawing.Point(0, 450);
            this.pnControls.Name = "pnControls";
            this.pnControls.Size = new System.Drawing.Size(900, 170);
            this.pnControls.TabIndex = 2;
            // 
            // lbText
            // 
            this.lbText.AutoSize = true;
            this.lbText.Location = new System.Drawing.Point(8, 6);
            this.lbText.Name = "lbText";
            this.lbText.Text = "Text:";
            // 
            // txInput
            // 
            this.txInput.Location = new System.Drawing.Point(8, 22);
            this.txInput.Multiline = true;
            this.txInput.Name = "txInput";
            this.txInput.Size = new System.Drawing.Size(200, 50);
            this.txInput.TabIndex = 0;
            // 
            // lbFont
            // 
            this.lbFont.AutoSize = true;
            this.lbFont.Location = new System.Drawing.Point(8, 78);
            this.lbFont.Name = "lbFont";
            this.lbFont.Text = "Font:";
            // 
            // cbFont
            // 
            this.cbFont.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFont.Location = new System.Drawing.Point(8, 94);
            this.cbFont.Name = "cbFont";
            this.cbFont.Size = new System.Drawing.Size(200, 21);
            this.cbFont.TabIndex = 1;
            // 
            // lbInfo
            // 
            this.lbInfo.AutoSize = true;
            this.lbInfo.Location = new System.Drawing.Point(8, 122);
            this.lbInfo.Name = "lbInfo";
            this.lbInfo.Text = "Box:";
            // 
            // txInfo
            // 
            this.txInfo.Location = new System.Drawing.Point(8, 138);
            this.txInfo.Name = "txInfo";
            this.txInfo.ReadOnly = true;
            this.txInfo.Size = new System.Drawing.Size(200, 20);
            this.txInfo.TabIndex = 2;
            // 
            // lbFontSize
            // 
            this.lbFontSize.AutoSize = true;
            this.lbFontSize.Location = new System.Drawing.Point(216, 8);
            this.lbFontSize.Name = "lbFontSize";
            this.lbFontSize.Text = "Font size:";
            // 
            // nuFontSize
            // 
            this.nuFontSize.Location = new System.Drawing.Point(290, 6);
            this.nuFontSize.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nuFontSize.Maximum = new decimal(new int[] { 72, 0, 0, 0 });
            this.nuFontSize.Name = "nuFontSize";
            this.nuFontSize.Size = new System.Drawing.Size(66, 20);
            this.nuFontSize.TabIndex = 3;
            this.nuFontSize.Value = new decimal(new int[] { 11, 0, 0, 0 });
            // 
            // lbBarWidth
            // 
            this.lbBarWidth.AutoSize = true;
            this.lbBarWidth.Location = new System.Drawing.Point(216, 34);
            this.lbBarWidth.Name = "lbBarWidth";
            this.lbBarWidth.Text = "Bar width:";
            // 
            // nuBarWidth
            // 
            this.nuBarWidth.Location = new System.Drawing.Point(290, 32);
            this.nuBarWidth.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nuBarWidth.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
            this.nuBarWidth.Name = "nuBarWidth";
            this.nuBarWidth.Size = new System.Drawing.Size(66, 20);
            this.nuBarWidth.TabIndex = 4;
            this.nuBarWidth.Value = new decimal(new int[] { 2, 0, 0, 0 });
            // 
            // lbWidth
            // 
            this.lbWidth.AutoSize = true;
            this.lbWidth.Location = new System.Drawing.Point(216, 60);
            this.lbWidth.Name = "lbWidth";
            this.lbWidth.Text = "Width:";
            // 
            // nuWidth
            // 
            this.nuWidth.Location = new System.Drawing.Point(290, 58);
            this.nuWidth.Minimum = new decimal(new int[] { 20, 0, 0, 0 });
            this.nuWidth.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.nuWidth.Name = "nuWidth";
            this.nuWidth.Size = new System.Drawing.Size(66, 20);
            this.nuWidth.TabIndex = 5;
            this.nuWidth.Value = new decimal(new int[] { 100, 0, 0, 0 });
            // 
            // lbHeight
            // 
            this.lbHeight.AutoSize = true;
            this.lbHeight.Location = new System.Drawing.Point(216, 86);
            this.lbHeight.Name = "lbHeight";
            this.lbHeight.Text = "Height:";
            // 
            // nuHeight
            // 
            this.nuHeight.Location = new System.Drawing.Point(290, 84);
            this.nuHeight.Minimum = new decimal(new int[] { 10, 0, 0, 0 });
            this.nuHeight.Maximum = new decimal(new int[] { 500, 0, 0, 0 });
            this.nuHeight.Name = "nuHeight";
            this.nuHeight.Size = new System.Drawing.Size(66, 20);
            this.nuHeight.TabIndex = 6;
            this.nuHeight.Value = new decimal(new int[] { 38, 0, 0, 0 });
            // 
            // btAdd
            // 
            this.btAdd.Location = new System.Drawing.Point(216, 112);
            this.btAdd.Name = "btAdd";
            this.btAdd.Size = new System.Drawing.Size(68, 24);
            this.btAdd.TabIndex = 7;
            this.btAdd.Text = "Add";
            this.btAdd.Click += new System.EventHandler(this.btAdd_Click);
            // 
            // btOverWrite
            // 
            this.btOverWrite.Location = new System.Drawing.Point(288, 112);
            this.btOverWrite.Name = "btOverWrite";
            this.btOverWrite.Size = new System.Drawing.Size(68, 24);
            this.btOverWrite.TabIndex = 8;
            this.btOverWrite.Text = "Overwrite";
            this.btOverWrite.Click += new System.EventHandler(this.btOverWrite_Click);
            // 
            // btDelete
            // 
            this.btDelete.Location = new System.Drawing.Point(216, 140);
            this.btDelete.Name = "btDelete";
            this.btDelete.Size = new System.Drawing.Size(68, 24);
            this.btDelete.TabIndex = 9;
            this.btDelete.Text = "Delete";
            this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
            // 
            // lbBoxColor
            // 
            this.lbBoxColor.AutoSize = true;
            this.lbBoxColor.Location = new System.Drawing.Point(364, 6);
            this.lbBoxColor.Name = "lbBoxColor";
            this.lbBoxColor.Text = "Box colour (double-click: light/dark):";
            // 
            // pictBoxPick
            // 
            this.pictBoxPick.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pictBoxPick.Location = new System.Drawing.Point(364, 22);
            this.pictBoxPick.Name = "pictBoxPick";
            this.pictBoxPick.Size = new System.Drawing.Size(476, 60);
            this.pictBoxPick.TabStop = false;
            // 
            // pictBoxRes
            // 
            this.pictBoxRes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictBoxRes.Location = new System.Drawing.Point(852, 22);
            this.pictBoxRes.Name = "pictBoxRes";
            this.pictBoxRes.Size = new System.Drawing.Size(40, 60);
            this.pictBoxRes.TabStop = false;
            // 
            // lbFontColor
            // 
            this.lbFontColor.AutoSize = true;
            this.lbFontColor.Location = new System.Drawing.Point(364, 88);
            this.lbFontColor.Name = "lbFontColor";
            this.lbFontColor.Text = "Font colour (double-click: light/dark):";
            // 
            // pictFontPick
            // 
            this.pictFontPick.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pictFontPick.Location = new System.Drawing.Point(364, 104);
            this.pictFontPick.Name = "pictFontPick";
            this.pictFontPick.Size = new System.Drawing.Size(476, 60);
            this.pictFontPick.TabStop = false;
            // 
            // pictFontRes
            // 
            this.pictFontRes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictFontRes.Location = new System.Drawing.Point(852, 104);
            this.pictFontRes.Name = "pictFontRes";
            this.pictFontRes.Size = new System.Drawing.Size(40, 60);
            this.pictFontRes.TabStop = false;
            // 
            // txError
            // 
            this.txError.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.txError.Location = new System.Drawing.Point(0, 620);
            this.txError.Name = "txError";
            this.txError.ReadOnly = true;
            this.txError.Size = new System.Drawing.Size(900, 20);
            this.txError.TabIndex = 3;
            this.txError.TabStop = false;
            // 
            // MainConsole
            // 
            this.ClientSize = new System.Drawing.Size(900, 640);
            this.Controls.Add(this.pictMain);
            this.Controls.Add(this.pnControls);
            this.Controls.Add(this.txError);
            this.Controls.Add(this.menuMain);
            this.MainMenuStrip = this.menuMain;
            this.MinimumSize = new System.Drawing.Size(640, 400);
            this.Name = "MainConsole";
            this.Text = "Fishbone Chart";
            this.menuMain.ResumeLayout(false);
            this.menuMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictMain)).EndInit();
            this.pnControls.ResumeLayout(false);
            this.pnControls.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nuFontSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nuBarWidth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nuWidth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nuHeight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictBoxPick)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictBoxRes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictFontPick)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictFontRes)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void pictMain_MouseDown(object sender, MouseEventArgs e)
        {
            // SelectHandle gives the 1-based number of the grip under the point (the grip at
            // sizeHandles[i] gives i + 1), or 0. So a press on a grip keeps the current selection
            // instead of selecting again.
            handle = consoleInfo.SelectHandle(e.Location);
            if (handle == 0)
            {
                consoleInfo.SelectBox(e.Location);
            }
            // The press point and the view centre stay fixed for the whole drag, so each move is
            // measured from the press and not from the previous move event.
            anchor = e.Location;
            consoleInfo.moveAnchor = consoleInfo.drawCenter;
        }

        private void pictMain_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            if (handle != 0)
            {
                consoleInfo.MoveHandle(anchor, e.Location, handle);
            }
            else
            {
                consoleInfo.Move(anchor, e.Location);
            }
        }

        private void pictMain_MouseUp(object sender, MouseEventArgs e)
        {
            if (handle != 0)
            {
                // Only a grip drag is committed here. Clearing handle stops later drags from
                // resizing, and a pan calls nothing on release.
                consoleInfo.SetNewSize();
                handle = 0;
            }
        }

        private void pictMain_SizeChanged(object sender, EventArgs e)
        {
            consoleInfo.SizeChanged();
        }

        private void btAdd_Click(object sender, EventArgs e)
        {
            consoleInfo.NewBox();
        }

        private void btOverWrite_Click(object sender, EventArgs e)
        {
            consoleInfo.OverWrite();
        }

        private void btDelete_Click(object sender, EventArgs e)
        {
            consoleInfo.DeleteBox();
        }

        private void miNew_Click(object sender, EventArgs e)
        {
            consoleInfo.New();
        }

        private void miOpen_Click(object sender, EventArgs e)
        {
            try
            {
                // Only SerializationException is absorbed; any other exception from Load leaves
                // this handler.
                consoleInfo.Load();
            }
            catch (System.Runtime.Serialization.SerializationException)
            {
                // Load(string) has shown the message and left the chart as it was.
            }
        }

        private void miSave_Click(object sender, EventArgs e)
        {
            consoleInfo.Save();
        }

        private void miSaveAs_Click(object sender, EventArgs e)
        {
            consoleInfo.SaveAs();
        }

        private void miSavePict_Click(object sender, EventArgs e)
        {
            consoleInfo.SavePict();
        }

        private void miPrint_Click(object sender, EventArgs e)
        {
            // The dialog receives the rendered bitmap and the current save path, and the using
            // block disposes it once the modal dialog closes.
            using (PrintForm form = new PrintForm(consoleInfo.baseBMP, consoleInfo.savePath))
            {
                form.ShowDialog(this);
            }
        }

        private void miExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void miUndo_Click(object sender, EventArgs e)
        {
            consoleInfo.Undo();
        }

        private void miRedo_Click(object sender, EventArgs e)
        {
            consoleInfo.Redo();
        }

        private void miZoomIn_Click(object sender, EventArgs e)
        {
            // In the tests Zoom(true) takes zoom from 1 to 1.25 and Zoom(false) takes it back;
            // with a box selected, the view is also centred on that box.
            consoleInfo.Zoom(true);
        }

        private void miZoomOut_Click(object sender, EventArgs e)
        {
            consoleInfo.Zoom(false);
        }
    }
}
