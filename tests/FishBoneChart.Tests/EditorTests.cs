/*
 * Checks the editor end to end. Each test builds a Window around the main form and its chart,
 * works the controls by their InitializeComponent names and calls the chart's public methods, then
 * asserts on the boxes, the control values and the drawn pixels. Boxes[0] is the head and Boxes[1]
 * the spine, the two boxes a new chart starts with, and new causes are hung off the spine or
 * another box with Add. The tests cover selection, overwrite, delete, grip resizing, pan and zoom,
 * New, save and load, the colour picker and window resizing.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Xunit;

public class EditorTests
{
    [Fact]
    public void SelectShowsTheBoxAndLoadsItIntoTheControls()
    {
        using (Window w = new Window())
        {
            ComboBox fonts = w.Get<ComboBox>("cbFont");
            PictureBox boxRes = w.Get<PictureBox>("pictBoxRes"), fontRes = w.Get<PictureBox>("pictFontRes");
            // Every control gets a non-default value, so the box made next carries settings that
            // the later reset can be told apart from.
            fonts.SelectedIndex = fonts.Items.Count - 1;
            w.Get<NumericUpDown>("nuFontSize").Value = 14;
            w.Get<NumericUpDown>("nuBarWidth").Value = 3;
            Window.Raise(w.Get<PictureBox>("pictBoxPick"), "OnMouseClick", 40, 30);
            Window.Raise(w.Get<PictureBox>("pictFontPick"), "OnMouseClick", 300, 50);
            Color boxColor = Window.Shown(boxRes, 0, 0), fontColor = Window.Shown(fontRes, 0, 0);
            string font = (string)fonts.SelectedItem;
            OneBox box = w.Add(w.Boxes[1], "Sel");

            // The controls go back to defaults, and both swatches are double-clicked back to
            // black. The asserts below can then pass only if selecting the box loads its own
            // settings into the controls.
            fonts.SelectedIndex = 0;
            w.Get<NumericUpDown>("nuFontSize").Value = 11;
            w.Get<NumericUpDown>("nuBarWidth").Value = 2;
            Window.Raise(boxRes, "OnMouseDoubleClick", 0, 0);
            Window.Raise(fontRes, "OnMouseDoubleClick", 0, 0);
            TextBox info = w.Get<TextBox>("txInfo");
            // This point lies on the box's left edge at mid-height. A click one pixel outside it
            // misses and one pixel inside it hits, so the hit test has no margin.
            PointF middleLeft = new PointF(box.place.Left, box.placeCenter.Y);

            // A click on empty space, then one just outside the box, select nothing.
            w.Click(new PointF(box.place.Left - 30, box.place.Top - 30));
            Assert.Equal("", info.Text);
            w.Click(new PointF(middleLeft.X - 1, middleLeft.Y));
            Assert.Equal("", info.Text);

            w.Click(new PointF(middleLeft.X + 1, middleLeft.Y));
            // txInfo reads Width:W, Height:H, Child:N; the box kept the default 100 by 38 and has
            // no sub-causes.
            Assert.Equal("Width:100, Height:38, Child:0", info.Text);
            Assert.Equal("Sel", w.Get<TextBox>("txInput").Text);
            Assert.Equal(font, fonts.SelectedItem);
            Assert.Equal(14, w.Get<NumericUpDown>("nuFontSize").Value);
            Assert.Equal(3, w.Get<NumericUpDown>("nuBarWidth").Value);
            Assert.Equal(boxColor.ToArgb(), Window.Shown(boxRes, 0, 0).ToArgb());
            Assert.Equal(fontColor.ToArgb(), Window.Shown(fontRes, 0, 0).ToArgb());

            // Selecting the box and then clicking empty space must clear the selection again.
            w.Click(box.placeCenter);
            w.Click(new PointF(box.place.Left - 30, box.place.Top - 30));
            Assert.Equal("", info.Text);
        }
    }

    [Fact]
    public void OverwriteGivesTheBoxTheControlsAndLaysItOutAgain()
    {
        using (Window w = new Window())
        {
            OneBox box = w.Add(w.Boxes[1], "Old");
            // The sub-cause lets the test check that overwrite lays out the box's children again,
            // not just the box itself.
            OneBox sub = w.Add(box, "Sub");
            w.Click(box.placeCenter);
            w.Get<TextBox>("txInput").Text = "New";
            ComboBox fonts = w.Get<ComboBox>("cbFont");
            fonts.SelectedIndex = fonts.Items.Count - 1;
            w.Get<NumericUpDown>("nuFontSize").Value = 16;
            w.Get<NumericUpDown>("nuBarWidth").Value = 4;
            w.Get<NumericUpDown>("nuWidth").Value = 180;
            w.Get<NumericUpDown>("nuHeight").Value = 60;
            Window.Raise(w.Get<PictureBox>("pictBoxPick"), "OnMouseClick", 200, 40);
            Color boxColor = Window.Shown(w.Get<PictureBox>("pictBoxRes"), 0, 0);
            w.Chart.OverWrite();

            Assert.Equal("New", box.text);
            Assert.Equal(fonts.SelectedItem, box.fontName);
            Assert.Equal(16f, box.fontSize);
            Assert.Equal(4f, box.boxBarWidth);
            Assert.Equal(boxColor.ToArgb(), box.boxColor.ToArgb());
            // The font picker was never touched, so the font colour is still black.
            Assert.Equal(Color.Black.ToArgb(), box.fontColor.ToArgb());
            Assert.Equal(new Size(180, 60), box.place.Size);
            // The wider box hangs centred from its longer arrow, above its sub-cause.
            Assert.True(box.arrowApex.Y - box.arrowRoot.Y >= 180 * 1.1f);
            Assert.True(Math.Abs(box.placeCenter.X - box.arrowRoot.X) <= 0.5);
            Assert.True(box.place.Bottom <= sub.place.Top);
        }
    }

    [Fact]
    public void DeleteRemovesTheBoxAndAllBelowButNotTheHeadOrSpine()
    {
        using (Window w = new Window())
        {
            OneBox spine = w.Boxes[1];
            // In this tree the spine holds A and B, A holds A1, A1 holds A1x, and B holds B1.
            // Deleting A must take A, A1 and A1x, three of the seven boxes.
            OneBox a = w.Add(spine, "A"), b = w.Add(spine, "B");
            OneBox a1 = w.Add(a, "A1");
            w.Add(a1, "A1x");
            w.Add(b, "B1");

            w.Click(a.placeCenter);
            w.Chart.DeleteBox();
            Window.Pump();
            Assert.Equal(new[] { null, null, "B", "B1" }, w.Boxes.Select(box => box.text));
            // The ids are renumbered to 0 through 3 with no gap, and the head and spine carry no
            // text.
            Assert.Equal(new[] { 0, 1, 2, 3 }, w.Boxes.Select(box => box.id));
            Assert.Empty(spine.childLU);
            Assert.Equal(new[] { b }, spine.childRD);

            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".fbc");
            try
            {
                // A save and reload after the delete must keep B as B1's parent.
                Assert.True(w.Chart.Save(path));
                using (Window loaded = new Window())
                {
                    loaded.Chart.Load(path);
                    Assert.Equal(new[] { null, null, "B", "B1" }, loaded.Boxes.Select(box => box.text));
                    Assert.Same(loaded.Find("B"), loaded.Find("B1").parent);
                }
            }
            finally
            {
                File.Delete(path);
            }

            foreach (OneBox fixedBox in new[] { w.Boxes[0], spine })
            {
                w.Click(fixedBox.placeCenter);
                w.Chart.DeleteBox();
                Assert.Equal(4, w.Boxes.Length);
            }
        }
    }

    [Fact]
    public void DraggingAHandleResizesTheBoxWithinTheControlsRange()
    {
        using (Window w = new Window())
        {
            OneBox box = w.Add(w.Boxes[1], "R");
            w.Click(box.placeCenter);
            Window.Pump();

            // Grip 3 grows with the drag: 100 by 38 plus 30 and 20 gives 130 by 58. Dragged far
            // out, it stops at the nuWidth and nuHeight maxima of 1000 by 500. Grip 7 dragged the
            // same way shrinks the box to their minima of 20 by 10.
            Drag(w, 3, 30, 20);
            Assert.Equal(new Size(130, 58), box.place.Size);

            Drag(w, 3, 5000, 5000);
            Assert.Equal(new Size(1000, 500), box.place.Size);

            Drag(w, 7, 5000, 5000);
            Assert.Equal(new Size(20, 10), box.place.Size);
        }
    }

    /// <summary>Grabs a handle of the selected box and drags it by (dx, dy).</summary>
    static void Drag(Window w, int handle, int dx, int dy)
    {
        // The grip's centre, turned into a pictMain point by ScreenOf, must hit-test as grip
        // number handle + 1. That is the 1-based number MainConsole keeps in its handle field and
        // passes on to MoveHandle.
        RectangleF grip = w.Chart.sizeHandles[handle];
        Point from = w.ScreenOf(new PointF(grip.X + grip.Width / 2, grip.Y + grip.Height / 2));
        Assert.Equal(handle + 1, w.Chart.SelectHandle(from));
        w.Chart.MoveHandle(from, new Point(from.X + dx, from.Y + dy), handle + 1);
        w.Chart.SetNewSize();
        Window.Pump();
    }

    [Fact]
    public void PanMovesTheViewByTheDragOverTheZoomAndZoomComesBackToOne()
    {
        using (Window w = new Window())
        {
            OneBox head = w.Boxes[0];
            PointF start = w.Chart.drawCenter;
            // The anchor is set as the mouse-down handler sets it, so Move measures from this
            // centre.
            w.Chart.moveAnchor = start;
            w.Chart.Move(new Point(100, 100), new Point(150, 80));
            // A drag of +50, -20 moves the centre by -50, +20, so the chart follows the mouse.
            Assert.Equal(new PointF(start.X - 50, start.Y + 20), w.Chart.drawCenter);
            Window.Pump();
            Point edge = w.ScreenOf(new PointF(head.place.Left, head.placeCenter.Y));
            // After the pan, the head's left edge must be drawn black at its new screen position.
            Assert.Equal(Color.Black.ToArgb(), Window.Shown(w.Get<PictureBox>("pictMain"), edge.X, edge.Y).ToArgb());

            w.Chart.Zoom(true);
            Assert.Equal(1.25f, w.Chart.zoom);
            PointF zoomed = w.Chart.moveAnchor = w.Chart.drawCenter;
            w.Chart.Move(new Point(100, 100), new Point(150, 80));
            // At zoom 1.25 the same drag moves the centre by 50 / 1.25 = 40 and 20 / 1.25 = 16, so
            // a pan is measured in chart units.
            Assert.Equal(new PointF(zoomed.X - 40, zoomed.Y + 16), w.Chart.drawCenter);
            w.Chart.Zoom(false);
            Assert.Equal(1f, w.Chart.zoom);

            // With a box selected, zooming centres the view on it.
            w.Click(head.placeCenter);
            w.Chart.Zoom(false);
            Assert.Equal(head.placeCenter, w.Chart.drawCenter);
        }
    }

    [Fact]
    public void NewGivesTheTwoBoxChartAndClearsTheControls()
    {
        using (Window w = new Window())
        {
            OneBox a = w.Add(w.Boxes[1], "A");
            w.Click(a.placeCenter);
            w.Get<NumericUpDown>("nuFontSize").Value = 20;
            w.Get<NumericUpDown>("nuBarWidth").Value = 5;
            w.Get<NumericUpDown>("nuWidth").Value = 150;
            w.Get<NumericUpDown>("nuHeight").Value = 50;
            Window.Raise(w.Get<PictureBox>("pictBoxPick"), "OnMouseClick", 100, 40);
            w.Chart.Zoom(true);

            // New must undo everything changed above: the extra box, the selection, the control
            // values, the box colour, the zoom and the save path.
            w.Chart.New();
            Assert.Equal(2, w.Boxes.Length);
            Assert.Equal("", w.Get<TextBox>("txInput").Text);
            Assert.Equal("", w.Get<TextBox>("txInfo").Text);
            Assert.Equal(new decimal[] { 11, 2, 100, 38 },
                new[] { "nuFontSize", "nuBarWidth", "nuWidth", "nuHeight" }.Select(name => w.Get<NumericUpDown>(name).Value));
            Assert.Equal(Color.Black.ToArgb(), Window.Shown(w.Get<PictureBox>("pictBoxRes"), 0, 0).ToArgb());
            Assert.Equal(1f, w.Chart.zoom);
            Assert.Equal("", w.Chart.savePath);
        }
    }

    [Fact]
    public void SaveAndOpenGiveTheSameChartAndSaveWritesToTheOpenedFile()
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".fbc");
        try
        {
            using (Window w = new Window())
            {
                OneBox a = w.Add(w.Boxes[1], "A");
                w.Get<NumericUpDown>("nuFontSize").Value = 15;
                Window.Raise(w.Get<PictureBox>("pictFontPick"), "OnMouseClick", 120, 30);
                // B and A1 are made after the font size 15 and the picked font colour are set, so
                // the round trip also covers non-default box settings.
                w.Add(w.Boxes[1], "B");
                w.Add(a, "A1");
                Assert.True(w.Chart.Save(path));

                using (Window opened = new Window())
                {
                    opened.Chart.Load(path);
                    // Load remembers the path, and Describe compares every box field, links
                    // included.
                    Assert.Equal(path, opened.Chart.savePath);
                    Assert.Equal(Describe(w.Boxes), Describe(opened.Boxes));

                    opened.Add(opened.Boxes[1], "C");
                    // Save with no path writes back to the loaded file; the third window finding C
                    // proves it.
                    Assert.True(opened.Chart.Save());
                }
                using (Window again = new Window())
                {
                    again.Chart.Load(path);
                    Assert.NotNull(again.Find("C"));

                    // A file that holds something other than a chart is refused, and the chart stays.
                    using (FileStream fs = new FileStream(path, FileMode.Create))
                    {
                        new BinaryFormatter().Serialize(fs, new Point(3, 4));
                    }
                    OneBox[] shown = again.Boxes;
                    Assert.Throws<SerializationException>(() => Window.ClosingMessages(() => again.Chart.Load(path)));
                    // Assert.Same requires the very same array, so a refused load must not swap in
                    // a new box list, not even an equal one.
                    Assert.Same(shown, again.Boxes);
                }
            }
        }
        finally
        {
            File.Delete(path);
        }
    }

    static string[] Describe(OneBox[] boxes)
    {
        // Each box becomes one string of all its stored fields, with parent and children given as
        // ids and -1 for a box with no parent. Equal arrays therefore mean equal trees, in equal
        // order.
        return boxes.Select(b => string.Join("|", b.id, b.text, b.fontName, b.fontSize, b.fontColor.ToArgb(),
            b.boxColor.ToArgb(), b.boxBarWidth, (char)b.direction, b.parent == null ? -1 : b.parent.id,
            string.Join(",", b.childLU.Select(c => c.id)), string.Join(",", b.childRD.Select(c => c.id)), b.place)).ToArray();
    }

    [Fact]
    public void ColorPickerPicksHueAndSaturationOrBrightnessAndResets()
    {
        using (PictureBox pick = new PictureBox { Size = new Size(360, 100) })
        using (PictureBox res = new PictureBox { Size = new Size(20, 20) })
        {
            ColorPicker picker = new ColorPicker(pick, res);
            picker.Reset();

            // Light: the row sets the saturation at full brightness.
            Window.Raise(pick, "OnMouseClick", 20, 50);
            // (255, 170, 128) is hue 20° at half saturation and full brightness. Red is 255, blue
            // is 128 (half of 255, rounded), and green lies a third of the way from 128 to 255.
            Assert.Equal(Color.FromArgb(255, 170, 128), picker.result);
            Assert.Equal(picker.result.ToArgb(), Window.Shown(res, 5, 5).ToArgb());

            // Dark: the row sets the brightness at full saturation.
            Window.Raise(pick, "OnMouseDoubleClick", 0, 0);
            // The pixel drawn at (90, 50) must equal the colour a click there picks. (64, 128, 0)
            // is hue 90° at full saturation and half brightness.
            Assert.Equal(Color.FromArgb(64, 128, 0).ToArgb(), Window.Shown(pick, 90, 50).ToArgb());
            Window.Raise(pick, "OnMouseClick", 90, 50);
            Assert.Equal(Color.FromArgb(64, 128, 0), picker.result);

            // A double-click on the result swatch sets black and repaints the swatch to match.
            Window.Raise(res, "OnMouseDoubleClick", 5, 5);
            Assert.Equal(Color.Black, picker.result);
            Assert.Equal(Color.Black.ToArgb(), Window.Shown(res, 5, 5).ToArgb());
        }
    }

    [Fact]
    public void ResizingTheWindowRedrawsTheChartAndPickersAtTheNewSize()
    {
        using (Window w = new Window())
        {
            PictureBox main = w.Get<PictureBox>("pictMain"), boxPick = w.Get<PictureBox>("pictBoxPick");
            Size before = boxPick.Size;
            // Growing the client area stretches the pickers, which anchor left and right. Each
            // picture's image must then be rebuilt at its control's new size.
            w.Form.ClientSize = new Size(1100, 760);
            Window.Pump();

            Assert.True(boxPick.Width > before.Width);
            Assert.Equal(main.Size, main.Image.Size);
            Assert.Equal(boxPick.Size, boxPick.Image.Size);
            Assert.Equal(w.Get<PictureBox>("pictFontPick").Size, w.Get<PictureBox>("pictFontPick").Image.Size);
        }
    }
}
