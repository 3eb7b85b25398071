/*
 * Shows a print preview of a bitmap and prints it split into a grid of pages, hExpand columns by
 * vExpand rows. The toolbar fields are parsed by SetExpanding into the tile counts and the
 * margins. The preview is set to show that same grid. Each PrintPage event draws one tile and
 * moves xPosPrint/yPosPrint to the next tile, so these two fields carry state between pages and
 * passes. Enter in a field, or changing the border choice, re-parses the fields and redraws the
 * preview.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

using System.ComponentModel;

namespace FishBoneChart
{
    public class PrintForm : Form
    {
        private PrintPreviewControl ppControl;
        private PageSetupDialog psDialog;
        private PrintDialog pDialog;
        private ToolStripContainer toolStripContainer1;
        private ToolStrip ts1;
        private ToolStripButton tsZoomP;
        private PrintDocument pDoc;
        private ToolStripButton tsZoomN;
        private ToolStripButton tsSetting;
        private ToolStripButton tsPrinter;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripLabel toolStripLabel1;
        private ToolStripTextBox tsVexpand;
        private ToolStripTextBox tsHexpand;
        private ToolTip toolTip1;
        private ToolStripComboBox tscBound;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripLabel toolStripLabel2;
        private ToolStripTextBox tsMargin;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The form's own copy of the caller's bitmap, released in Dispose, so the caller may
        /// dispose the original.
        /// </summary>
        private Bitmap printBMP;
        private Margins defaultMargin;
        /// <summary>
        /// vExpand and hExpand are tile counts of at least 1. xPosPrint and yPosPrint are the
        /// column and row of the next tile to draw. margins is the applied margin, which is the
        /// entered value times ten.
        /// </summary>
        private ushort vExpand, hExpand, xPosPrint, yPosPrint, margins;

        public PrintForm(Bitmap bmp, string path)
        {
            try
            {
                InitializeComponent();

                // pDoc_PrintPage reads tscBound.SelectedItem, so an item must be selected before
                // any page is rendered.
                tscBound.SelectedIndex = 0;
                printBMP = new Bitmap(bmp);
                ppControl.Document = pDoc;
                // This replaces the field's initial "5", so SetExpanding applies a margin of 10 *
                // 10 = 100 on all four sides.
                tsMargin.Text = "10";
                tsMargin.ToolTipText = "Hit Enter.\r\nSorry, unit is unknown.";
                SetExpanding();
                pDoc.DefaultPageSettings.Landscape = true;

                if (path != "")
                {
                    pDoc.DocumentName = System.IO.Path.GetFileName(path);
                }
                else
                {
                    pDoc.DocumentName = "Fishbone Chart";
                }
            }
            catch
            {
                // The partly built form releases its components before the exception is passed on
                // to the caller.
                base.Dispose(true);
                throw;
            }
        }

        private void DisposeComponents() {
            if (components != null) components.Dispose();
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintForm));
            this.ppControl = new System.Windows.Forms.PrintPreviewControl();
            this.psDialog = new System.Windows.Forms.PageSetupDialog();
            this.pDialog = new System.Windows.Forms.PrintDialog();
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.ts1 = new System.Windows.Forms.ToolStrip();
            this.tsPrinter = new System.Windows.Forms.ToolStripButton();
            this.tsSetting = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsZoomP = new System.Windows.Forms.ToolStripButton();
            this.tsZoomN = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsHexpand = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.tsVexpand = new System.Windows.Forms.ToolStripTextBox();
            this.tscBound = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.tsMargin = new System.Windows.Forms.ToolStripTextBox();
            this.pDoc = new System.Drawing.Printing.PrintDocument();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.ts1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ppControl
            // 
            this.ppControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ppControl.Location = new System.Drawing.Point(0, 0);
            this.ppControl.Name = "ppControl";
            this.ppControl.Size = new System.Drawing.Size(571, 336);
            this.ppControl.TabIndex = 0;
            this.ppControl.UseAntiAlias = true;
            this.ppControl.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ppControl_MouseClick);
            // 
            // psDialog
            // 
            this.psDialog.AllowMargins = false;
            this.psDialog.AllowPrinter = false;
            // 
            // pDialog
            // 
            this.pDialog.AllowPrintToFile = false;
            this.pDialog.UseEXDialog = true;
            // 
            // toolStripContainer1
            // 
            // 
            // toolStripContainer1.ContentPanel
            // 
            this.toolStripContainer1.ContentPanel.Controls.Add(this.ppControl);
            this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(571, 336);
            this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer1.LeftToolStripPanelVisible = false;
            this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.RightToolStripPanelVisible = false;
            this.toolStripContainer1.Size = new System.Drawing.Size(571, 362);
            this.toolStripContainer1.TabIndex = 1;
            this.toolStripContainer1.Text = "toolStripContainer1";
            this.toolStripContainer1.BottomToolStripPanelVisible = false;
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.ts1);
            // 
            // ts1
            // 
            this.ts1.Dock = System.Windows.Forms.DockStyle.None;
            this.ts1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.ts1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsPrinter,
            this.tsSetting,
            this.toolStripSeparator2,
            this.tsZoomP,
            this.tsZoomN,
            this.toolStripSeparator1,
            this.tsHexpand,
            this.toolStripLabel1,
            this.tsVexpand,
            this.tscBound,
            this.toolStripLabel2,
            this.tsMargin});
            this.ts1.Location = new System.Drawing.Point(3, 0);
            this.ts1.Name = "ts1";
            this.ts1.Size = new System.Drawing.Size(548, 26);
            this.ts1.TabIndex = 0;
            // 
            // tsPrinter
            // 
            this.tsPrinter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsPrinter.Image = ((System.Drawing.Image)(resources.GetObject("tsPrinter.Image")));
            this.tsPrinter.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsPrinter.Name = "tsPrinter";
            this.tsPrinter.Size = new System.Drawing.Size(51, 23);
            this.tsPrinter.Text = "Print...";
            this.tsPrinter.Click += new System.EventHandler(this.tsPrinter_Click);
            // 
            // tsSetting
            // 
            this.tsSetting.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsSetting.Image = ((System.Drawing.Image)(resources.GetObject("tsSetting.Image")));
            this.tsSetting.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsSetting.Name = "tsSetting";
            this.tsSetting.Size = new System.Drawing.Size(104, 23);
            this.tsSetting.Text = "Page Settings...";
            this.tsSetting.Click += new System.EventHandler(this.tsSetting_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 26);
            // 
            // tsZoomP
            // 
            this.tsZoomP.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsZoomP.Image = ((System.Drawing.Image)(resources.GetObject("tsZoomP.Image")));
            this.tsZoomP.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsZoomP.Name = "tsZoomP";
            this.tsZoomP.Size = new System.Drawing.Size(54, 23);
            this.tsZoomP.Text = "zoom+";
            this.tsZoomP.Click += new System.EventHandler(this.tsZoomP_Click);
            // 
            // tsZoomN
            // 
            this.tsZoomN.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsZoomN.Image = ((System.Drawing.Image)(resources.GetObject("tsZoomN.Image")));
            this.tsZoomN.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsZoomN.Name = "tsZoomN";
            this.tsZoomN.Size = new System.Drawing.Size(49, 23);
            this.tsZoomN.Text = "zoom-";
            this.tsZoomN.Click += new System.EventHandler(this.tsZoomN_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 26);
            // 
            // tsHexpand
            // 
            this.tsHexpand.Name = "tsHexpand";
            this.tsHexpand.Size = new System.Drawing.Size(30, 26);
            this.tsHexpand.Text = "1";
            this.tsHexpand.TextBoxTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.tsHexpand.ToolTipText = "Hit Enter.";
            this.tsHexpand.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tsHexpand_KeyDown);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(15, 23);
            this.toolStripLabel1.Text = "x";
            // 
            // tsVexpand
            // 
            this.tsVexpand.Name = "tsVexpand";
            this.tsVexpand.Size = new System.Drawing.Size(30, 26);
            this.tsVexpand.Text = "1";
            this.tsVexpand.TextBoxTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.tsVexpand.ToolTipText = "Hit Enter.";
            this.tsVexpand.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tsVexpand_KeyDown);
            // 
            // tscBound
            // 
            this.tscBound.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.tscBound.Items.AddRange(new object[] {
            "White",
            "Black Line",
            "Black Dash"});
            this.tscBound.Name = "tscBound";
            this.tscBound.Size = new System.Drawing.Size(90, 26);
            this.tscBound.SelectedIndexChanged += new System.EventHandler(this.tscBound_SelectedIndexChanged);
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Name = "toolStripLabel2";
            this.toolStripLabel2.Size = new System.Drawing.Size(52, 23);
            this.toolStripLabel2.Text = "Margin:";
            // 
            // tsMargin
            // 
            this.tsMargin.Name = "tsMargin";
            this.tsMargin.Size = new System.Drawing.Size(50, 26);
            this.tsMargin.Text = "5";
            this.tsMargin.TextBoxTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.tsMargin.ToolTipText = "Hit Enter. Sorry, unit is unknown.";
            this.tsMargin.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tsMargin_KeyDown);
            // 
            // pDoc
            // 
            this.pDoc.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.pDoc_PrintPage);
            // 
            // PrintForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(571, 362);
            this.Controls.Add(this.toolStripContainer1);
            this.MinimumSize = new System.Drawing.Size(587, 400);
            this.Name = "PrintForm";
            this.Text = "PrintForm";
            this.Shown += new System.EventHandler(this.PrintForm_Shown);
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.ts1.ResumeLayout(false);
            this.ts1.PerformLayout();
            this.ResumeLayout(false);

        }

        private void MarginInitialize()
        {

        }

        private void PrintForm_Shown(object sender, EventArgs e)
        {
        }

        private void pDoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            Rectangle lMargin = e.MarginBounds;
            float left = lMargin.X, top = lMargin.Y, xProvisionWidth = lMargin.Width, yProvisionHeight = lMargin.Height;
            // Tile counts times the margin-area size, per bitmap pixel. Whichever axis gives the
            // smaller ratio decides how far the image is zoomed.
            double areaHExpand = (double)hExpand * xProvisionWidth;
            float areaHExpandPerBMP = (float)(areaHExpand / printBMP.Width);

            double areaVExpand = (double)vExpand * yProvisionHeight;
            float areaVExpandPerBMP = (float)(areaVExpand / printBMP.Height);

            float zoomExpand;

            // Example: a 1000x500 bitmap, an 800x600 margin area and 2x2 tiles. H gives 1600/1000
            // = 1.6 and V gives 1200/500 = 2.4, so zoomExpand = hExpand = 2.
            if (areaHExpandPerBMP < areaVExpandPerBMP)
            {
                zoomExpand = hExpand;
            }
            else
            {
                zoomExpand = vExpand;
            }

            float zoomWidth = Convert.ToSingle(1.0 / zoomExpand);
            // A tile has the bitmap's aspect ratio, so it fills the margin area's width or height
            // from its top left corner and is not stretched in the other direction.
            RectangleF destRect = new RectangleF();
            destRect.X = left;
            destRect.Y = top;
            // Same example: Width = min(800, 600*1000/500 = 1200) = 800, and Height = min(600,
            // 800*500/1000 = 400) = 400.
            destRect.Width = Math.Min(xProvisionWidth, yProvisionHeight * printBMP.Width / printBMP.Height);
            destRect.Height = Math.Min(yProvisionHeight, xProvisionWidth * printBMP.Height / printBMP.Width);

            RectangleF sourceRect = new RectangleF();
            // With zoomExpand 2 the source is 500x250 pixels. Tile (1,0) starts at x = 500 and y =
            // 0.
            sourceRect.Width = printBMP.Width * zoomWidth;
            sourceRect.Height = printBMP.Height * zoomWidth;
            sourceRect.X = sourceRect.Width * xPosPrint;
            sourceRect.Y = sourceRect.Height * yPosPrint;

            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            e.Graphics.DrawImage(printBMP, destRect, sourceRect, GraphicsUnit.Pixel);

            string boundMode = tscBound.SelectedItem.ToString();
            if (boundMode.Contains("Black"))
            {
                Rectangle rect = new Rectangle();
                rect.X = Convert.ToInt32(destRect.X);
                rect.Y = Convert.ToInt32(destRect.Y);
                rect.Width = Convert.ToInt32(destRect.Width);
                rect.Height = Convert.ToInt32(destRect.Height);

                Pen pen = new Pen(Color.Black, 1.0f);
                if (boundMode.Contains("Dash"))
                {
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                }
                e.Graphics.DrawRectangle(pen, rect);
                pen.Dispose();
            }
            if (hExpand > 1 || vExpand > 1)
            {
                // The label shows the tile's column and row. It is drawn just above the tile,
                // inside the top margin, and only when there is more than one page.
                string str = string.Format("({0}, {1})", xPosPrint, yPosPrint);
                Font font = new Font("Arial", 9);
                SolidBrush brush = new SolidBrush(Color.Black);
                e.Graphics.DrawString(str, font, brush, destRect.X, destRect.Y - font.Height - 1);
                font.Dispose();
                brush.Dispose();
            }
            // Tiles go across a row and then down: for 2x2 the order is (0,0), (1,0), (0,1),
            // (1,1). After the last tile both positions reset to 0, so the next preview or print
            // pass starts at the first tile again.
            e.HasMorePages = true;
            if (xPosPrint < hExpand - 1)
            {
                xPosPrint++;
            }
            else if (yPosPrint < vExpand - 1)
            {
                yPosPrint++;
                xPosPrint = 0;
            }
            else
            {
                e.HasMorePages = false;
                xPosPrint = 0;
                yPosPrint = 0;
            }
        }

        /// <summary>
        /// A field that fails to parse falls back to 1, or to a margin of 100, and the exception is
        /// shown. A tile count of 0 counts as 1. The rest are still applied.
        /// </summary>
        private void SetExpanding()
        {
            try
            {
                vExpand = Math.Max((ushort)1, ushort.Parse(tsVexpand.Text));
            }
            catch (Exception ex)
            {
                vExpand = 1;
                MessageBox.Show(ex.ToString());
            }
            try
            {
                hExpand = Math.Max((ushort)1, ushort.Parse(tsHexpand.Text));
            }
            catch (Exception ex)
            {
                hExpand = 1;
                MessageBox.Show(ex.ToString());
            }
            try
            {
                // For example, "10" gives margins of 100 on every side.
                ushort m = (ushort)(ushort.Parse(tsMargin.Text) * 10);

                margins = m;
                pDoc.DefaultPageSettings.Margins = new Margins(m, m, m, m);
            }
            catch (Exception ex)
            {
                margins = 100;
                pDoc.DefaultPageSettings.Margins = new Margins(100, 100, 100, 100);
                MessageBox.Show(ex.ToString());
            }
            // The preview grid matches the tile grid, so every page of one pass is visible at
            // once.
            ppControl.Columns = hExpand;
            ppControl.Rows = vExpand;
            // Restarting at the first tile keeps a new pass from beginning in the middle of the
            // grid.
            xPosPrint = 0;
            yPosPrint = 0;
        }

        private void LoadExpanding()
        {
            // Puts the applied tile counts back into the fields, which discards digits typed
            // without pressing Enter. The margin field is not restored.
            tsVexpand.Text = string.Format("{0}", vExpand);
            tsHexpand.Text = string.Format("{0}", hExpand);
        }

        private void tsZoomP_Click(object sender, EventArgs e)
        {
            Zoom(true);
        }

        private void tsZoomN_Click(object sender, EventArgs e)
        {
            Zoom(false);
        }

        /// <summary>
        /// Steps by 1.25 up, capped at 50, or by 0.8 down, floored at 0.02. Because 1.25 * 0.8 = 1,
        /// equal steps up and down return to about 1. The last check snaps values within 0.001 of 1
        /// to exactly 1.0, so rounding error doesn't keep the zoom slightly off 100%.
        /// </summary>
        private void Zoom(bool zoomPlus)
        {
            if (zoomPlus)
            {
                if (ppControl.Zoom * 1.25 <= 50)
                {
                    ppControl.Zoom = Math.Max(ppControl.Zoom * 1.25, 0.02);
                }
                else
                {
                    ppControl.Zoom = 50;
                }
            }
            else if (ppControl.Zoom * 0.8 >= 0.02)
            {
                ppControl.Zoom *= 0.8;
            }
            else
            {
                ppControl.Zoom = 0.02;
            }

            if(Math.Abs(1 - ppControl.Zoom) < 0.001)
            {
                ppControl.Zoom = 1.0;
            }
        }

        private void tsSetting_Click(object sender, EventArgs e)
        {
            // Fresh settings objects are handed to the dialog before it is bound to pDoc.
            psDialog.PageSettings = new PageSettings();
            psDialog.PrinterSettings = new PrinterSettings();
            psDialog.Document = pDoc;
            DialogResult result = psDialog.ShowDialog();
            ushort m = margins;
            // The dialog does not allow editing margins. The toolbar margin is written back onto
            // the dialog's page settings whatever the result, so accepting the dialog keeps that
            // margin.
            psDialog.PageSettings.Margins = new Margins(m, m, m, m);
            if (result == DialogResult.OK)
            {
                pDoc.PrinterSettings = psDialog.PrinterSettings;
                pDoc.DefaultPageSettings = psDialog.PageSettings;
                // The accepted settings replace the document's defaults, and the preview is
                // rebuilt with them.
                ppControl.InvalidatePreview();
            }
        }
        
        private void tsPrinter_Click(object sender, EventArgs e)
        {
            pDialog.Document = pDoc;
            if (pDialog.ShowDialog() == DialogResult.OK)
            {
                pDoc.PrinterSettings = pDialog.PrinterSettings;
                // Mono's preview leaves its own controller on the document, which would send
                // the pages to the preview again instead of the printer. A plain controller lets
                // the preview take the document back on its next refresh.
                pDoc.PrintController = new StandardPrintController();
                // Printing raises PrintPage from the current tile position. A finished preview
                // pass leaves it at (0,0).
                pDoc.Print();
            }
        }
        private void NumericJudge(KeyEventArgs e)
        {
            // The allowed keys are top-row and keypad digits, Delete, Backspace, Left, Right and
            // NumLock. Every other key is swallowed so it never reaches the text box.
            if( !(e.KeyCode == Keys.D0
                || e.KeyCode == Keys.D1
                || e.KeyCode == Keys.D2
                || e.KeyCode == Keys.D3
                || e.KeyCode == Keys.D4
                || e.KeyCode == Keys.D5
                || e.KeyCode == Keys.D6
                || e.KeyCode == Keys.D7
                || e.KeyCode == Keys.D8
                || e.KeyCode == Keys.D9
                || e.KeyCode == Keys.Delete
                || e.KeyCode == Keys.Back
                || e.KeyCode == Keys.Left
                || e.KeyCode == Keys.Right
                || e.KeyCode == Keys.NumLock
                || e.KeyCode == Keys.NumPad0
                || e.KeyCode == Keys.NumPad1
                || e.KeyCode == Keys.NumPad2
                || e.KeyCode == Keys.NumPad3
                || e.KeyCode == Keys.NumPad4
                || e.KeyCode == Keys.NumPad5
                || e.KeyCode == Keys.NumPad6
                || e.KeyCode == Keys.NumPad7
                || e.KeyCode == Keys.NumPad8
                || e.KeyCode == Keys.NumPad9 ))
            {
                if(e.KeyCode == Keys.Return)
                {
                    // Enter applies all three fields, not only the focused one, and then rebuilds
                    // the preview.
                    SetExpanding();
                    ppControl.InvalidatePreview();
                }
                e.SuppressKeyPress = true;
                return;
            }
            return;
        }

        private void tsVexpand_KeyDown(object sender, KeyEventArgs e)
        {
            NumericJudge(e);
        }

        private void tsHexpand_KeyDown(object sender, KeyEventArgs e)
        {
            NumericJudge(e);
        }

        private void ppControl_MouseClick(object sender, MouseEventArgs e)
        {
            LoadExpanding();
        }

        private void tscBound_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Re-parses every field, including text not yet confirmed with Enter, and redraws so
            // the new border style shows on each tile.
            SetExpanding();
            ppControl.InvalidatePreview();
        }

        private void tsMargin_KeyDown(object sender, KeyEventArgs e)
        {
            NumericJudge(e);
        }

        protected override void Dispose(bool disposing)
        {
            // When called from the finalizer, only the base class cleanup runs.
            if (!disposing)
            {
                base.Dispose(false);
                return;
            }
            try
            {
                this.DisposeComponents();
                printBMP.Dispose();
            }
            finally
            {
                // The finally block makes the base class dispose even if releasing the components
                // or the bitmap throws.
                base.Dispose(true);
            }
        }
    }
}
