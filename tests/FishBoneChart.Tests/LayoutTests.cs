/*
 * Checks where boxes land as the chart grows. Add links a new box to its parent, puts it in the
 * parent's side list with a direction, and draws it into baseBMP. A three-level chart of seventeen
 * boxes is checked for overlap, for each apex lying on its parent's arrow, and for fitting inside
 * the enlarged bitmap. Rerunning the private CalcBoxPlace must leave every place as it was, and so
 * must a save and load round trip through a temp file.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FishBoneChart;
using Xunit;

public class LayoutTests
{
    [Fact]
    public void AddHangsANewBoxWithItsTextOnTheSelectedOne()
    {
        using (Window w = new Window())
        {
            OneBox spine = w.Boxes[1];
            OneBox added = w.Add(spine, "Cause");

            Assert.Equal(3, w.Boxes.Length);
            Assert.Same(spine, added.parent);
            Assert.Contains(added, spine.childLU);
            Assert.Equal("Cause", added.text);
            // The box outline is drawn into the chart bitmap, so the pixel on the box's left edge
            // at its vertical middle is black.
            Color edge = w.Chart.baseBMP.GetPixel(added.place.Left, (int)added.placeCenter.Y);
            Assert.Equal(Color.Black.ToArgb(), edge.ToArgb());

            // With nothing selected, Add does nothing.
            w.Click(new PointF(added.place.Left - 20, added.place.Top - 20));
            w.Chart.NewBox();
            Assert.Equal(3, w.Boxes.Length);
        }
    }

    [Fact]
    public void CausesAlternateSidesAndTheHeadAddsToTheSpine()
    {
        using (Window w = new Window())
        {
            OneBox head = w.Boxes[0], spine = w.Boxes[1];
            // Causes added to the head hang on the spine just like those added to the spine, and
            // they take the up and down sides in turn: up, down, up.
            OneBox up = w.Add(head, "up"), down = w.Add(head, "down"), up2 = w.Add(spine, "up2");
            Assert.Equal(new[] { up, up2 }, spine.childLU);
            Assert.Equal(new[] { down }, spine.childRD);
            Assert.Equal(new[] { (sbyte)'U', (sbyte)'D', (sbyte)'U' }, new[] { up.direction, down.direction, up2.direction });
            Assert.True(up.place.Bottom < spine.arrowApex.Y && down.place.Top > spine.arrowApex.Y);

            // Boxes on an up bone alternate as well, left first and then right.
            OneBox left = w.Add(up, "left"), right = w.Add(up, "right");
            Assert.Equal((sbyte)'L', left.direction);
            Assert.Equal((sbyte)'R', right.direction);
            Assert.True(left.place.Right < right.place.Left);
        }
    }

    [Fact]
    public void AThreeLevelChartHasNoOverlapAndKeepsItsPlaces()
    {
        using (Window w = new Window())
        {
            OneBox spine = w.Boxes[1];
            OneBox a = w.Add(spine, "A"), b = w.Add(spine, "B"), c = w.Add(spine, "C"), d = w.Add(spine, "D");
            OneBox a1 = w.Add(a, "A1"), a2 = w.Add(a, "A2"), a3 = w.Add(a, "A3");
            w.Add(a1, "A1x");
            w.Add(a1, "A1y");
            w.Add(a2, "A2x");
            OneBox b1 = w.Add(b, "B1");
            w.Add(b, "B2");
            w.Add(b1, "B1x");
            w.Add(c, "C1");
            w.Add(d, "D1");
            OneBox[] boxes = w.Boxes;
            // Seventeen boxes make the chart taller than the picture box that shows it.
            Assert.True(w.Chart.baseBMP.Height > w.Get<PictureBox>("pictMain").Height);

            for (int i = 0; i < boxes.Length; i++)
            {
                for (int j = i + 1; j < boxes.Length; j++)
                {
                    Assert.False(boxes[i].place.IntersectsWith(boxes[j].place), boxes[i].text + " overlaps " + boxes[j].text);
                }
                // The chart outgrew the window's bitmap and was moved into a larger one whole.
                Assert.True(new Rectangle(Point.Empty, w.Chart.baseBMP.Size).Contains(boxes[i].place));
            }
            foreach (OneBox box in boxes.Skip(2))
            {
                // Each box's arrow apex must lie on its parent's arrow segment, within 0.01.
                Assert.True(DistanceToArrow(box.arrowApex, box.parent) < 0.01, box.text + " is off its parent's arrow");
            }
            Assert.Equal(boxes[0].arrowApex, spine.arrowApex);
            Assert.True(boxes.Skip(2).All(box => spine.place.Right < box.place.Left), "the spine box lies beyond every bone");
            // childNumber counts every box below the spine: 17 boxes less the head and spine gives
            // 15.
            Assert.Equal(boxes.Length - 2, spine.childNumber);

            Rectangle[] places = boxes.Select(box => box.place).ToArray();
            // Running the private layout step again must leave every place unchanged.
            typeof(ConsoleInfomation).GetMethod("CalcBoxPlace", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(w.Chart, null);
            Assert.Equal(places, w.Boxes.Select(box => box.place));

            // A uniquely named temp file is used, and saving then loading it must restore the same
            // places.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".fbc");
            try
            {
                Assert.True(w.Chart.Save(path));
                w.Chart.Load(path);
                Assert.Equal(places, w.Boxes.Select(box => box.place));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }

    /// <summary>
    /// Returns the distance from p to the parent's arrow segment. t projects p onto the line from
    /// root to apex and is clamped to 0..1, so points past either end are measured to that end.
    /// With root (0,0) and apex (10,0), p (5,3) gives t 0.5 and distance 3, while p (15,0) clamps
    /// to t 1 and distance 5.
    /// </summary>
    static double DistanceToArrow(PointF p, OneBox parent)
    {
        PointF a = parent.arrowRoot, b = parent.arrowApex;
        double dx = b.X - a.X, dy = b.Y - a.Y;
        double t = Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / (dx * dx + dy * dy)));
        return Math.Sqrt(Math.Pow(a.X + t * dx - p.X, 2) + Math.Pow(a.Y + t * dy - p.Y, 2));
    }
}
