/*
 * Checks the chart a new main window opens with, and the print form that tiles a chart bitmap over
 * pages. The print tests set the tile counts and frame style through the form's tool strip. They
 * then print through a PreviewPrintController so the pages can be counted and their pixels read.
 * One test draws its own red bitmap to measure the printed picture's shape.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using FishBoneChart;
using Xunit;

public class StartAndPrintTests
{
    [Fact]
    public void StartOpensANewChartWithPickersAndFonts()
    {
        using (Window w = new Window())
        {
            OneBox[] boxes = w.Boxes;
            // A new chart holds just two boxes: the head, with direction 'N', and the spine box
            // hanging on it.
            Assert.Equal(2, boxes.Length);
            Assert.Equal((sbyte)'N', boxes[0].direction);
            Assert.Same(boxes[0], boxes[1].parent);
            // The spine box lies left of the head, its arrow ending at the head's left edge.
            Assert.Equal(boxes[0].arrowApex, boxes[1].arrowApex);
            Assert.True(boxes[1].place.Right < boxes[0].place.Left);

            Bitmap shown = (Bitmap)w.Get<PictureBox>("pictMain").Image;
            foreach (OneBox box in boxes)
            {
                // ScreenOf maps a chart point through drawCenter and zoom into the shown picture.
                // This checks each box's left edge as it is displayed, not only in baseBMP.
                Point edge = w.ScreenOf(new PointF(box.place.Left, box.placeCenter.Y));
                Assert.Equal(Color.Black.ToArgb(), shown.GetPixel(edge.X, edge.Y).ToArgb());
            }
            Assert.NotNull(w.Get<PictureBox>("pictBoxPick").Image);
            Assert.NotNull(w.Get<PictureBox>("pictFontPick").Image);
            ComboBox fonts = w.Get<ComboBox>("cbFont");
            Assert.NotEmpty(fonts.Items);
            Assert.NotNull(fonts.SelectedItem);
        }
    }

    [Fact]
    public void PrintTilesTwoByTwoGiveFourPagesEachTime()
    {
        using (Window w = new Window())
        using (PrintForm form = new PrintForm(w.Chart.baseBMP, w.Chart.savePath))
        {
            ToolStrip bar = form.Controls.Find("ts1", true).OfType<ToolStrip>().Single();
            // Two tiles across and two down make four pages.
            bar.Items["tsHexpand"].Text = "2";
            bar.Items["tsVexpand"].Text = "2";
            // A new frame style applies the typed tile grid.
            ((ToolStripComboBox)bar.Items["tscBound"]).SelectedIndex = 1;

            PrintDocument doc = form.Controls.Find("ppControl", true).OfType<PrintPreviewControl>().Single().Document;
            // Printing twice checks that the page count does not build up between runs.
            for (int run = 0; run < 2; run++)
            {
                // PreviewPrintController renders pages to images instead of a printer, so the
                // pages can be counted and read.
                PreviewPrintController preview = new PreviewPrintController();
                doc.PrintController = preview;
                doc.Print();
                Assert.Equal(4, preview.GetPreviewPageInfo().Length);
            }
        }
    }

    [Fact]
    public void PrintKeepsThePicturesShapeAndTakesZeroTilesAsOne()
    {
        // A tall picture on the landscape page: its height fills the margin area.
        Bitmap chart = new Bitmap(100, 300);
        using (Graphics g = Graphics.FromImage(chart))
        {
            g.Clear(Color.Red);
        }
        using (PrintForm form = new PrintForm(chart, ""))
        {
            ToolStrip bar = form.Controls.Find("ts1", true).OfType<ToolStrip>().Single();
            // Zero tile counts are taken as one, which gives a single page.
            bar.Items["tsHexpand"].Text = "0";
            bar.Items["tsVexpand"].Text = "0";
            // White draws no frame, so only the picture is red.
            ((ToolStripComboBox)bar.Items["tscBound"]).SelectedIndex = 2;

            PreviewPrintController preview = new PreviewPrintController();
            PrintDocument doc = form.Controls.Find("ppControl", true).OfType<PrintPreviewControl>().Single().Document;
            doc.PrintController = preview;
            doc.Print();
            PreviewPageInfo[] pages = preview.GetPreviewPageInfo();
            Assert.Single(pages);

            // The preview image is copied into a Bitmap so its pixels can be read.
            Bitmap page = new Bitmap(pages[0].Image);
            bool Red(int x, int y)
            {
                Color c = page.GetPixel(x, y);
                return c.R > 200 && c.G < 100;
            }
            // Width counts the columns that hold any red pixel and height counts such rows, which
            // gives the printed picture's bounding box.
            int width = Enumerable.Range(0, page.Width).Count(x => Enumerable.Range(0, page.Height).Any(y => Red(x, y)));
            int height = Enumerable.Range(0, page.Height).Count(y => Enumerable.Range(0, page.Width).Any(x => Red(x, y)));
            // The 100 by 300 bitmap has a ratio of 3, and the range allows for scaling and
            // rounding on the page.
            Assert.InRange((double)height / width, 2.8, 3.2);
        }
    }

    [Fact]
    public void ZoomPlusFirstKeepsAZoomAboveZero()
    {
        using (Window w = new Window())
        using (PrintForm form = new PrintForm(w.Chart.baseBMP, w.Chart.savePath))
        {
            ToolStrip bar = form.Controls.Find("ts1", true).OfType<ToolStrip>().Single();
            ((ToolStripButton)bar.Items["tsZoomP"]).PerformClick();
            Assert.True(form.Controls.Find("ppControl", true).OfType<PrintPreviewControl>().Single().Zoom > 0);
        }
    }
}
