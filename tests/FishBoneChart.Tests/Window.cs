using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FishBoneChart;
using Xunit;

// WinForms controls and their timers belong to one thread at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The main window as the program opens it, driven the way its mouse, buttons and menus drive
/// ConsoleInfomation.
/// </summary>
sealed class Window : IDisposable
{
    public readonly MainConsole Form = new MainConsole();

    public ConsoleInfomation Chart { get { return Form.consoleInfo; } }

    public T Get<T>(string name) where T : Control
    {
        return (T)Form.Controls.Find(name, true).Single();
    }

    public OneBox[] Boxes
    {
        get { return (OneBox[])Private("boxes"); }
    }

    public object Private(string field)
    {
        return typeof(ConsoleInfomation).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Chart);
    }

    /// <summary>Where a chart point shows in the chart picture.</summary>
    public Point ScreenOf(PointF p)
    {
        PictureBox pict = Get<PictureBox>("pictMain");
        return new Point(
            (int)Math.Round((p.X - Chart.drawCenter.X) * Chart.zoom + pict.Width * 0.5),
            (int)Math.Round((p.Y - Chart.drawCenter.Y) * Chart.zoom + pict.Height * 0.5));
    }

    /// <summary>A click on the chart, as MainConsole's mouse down handles it.</summary>
    public void Click(PointF p)
    {
        Point at = ScreenOf(p);
        if (Chart.SelectHandle(at) == 0)
        {
            Chart.SelectBox(at);
        }
        Chart.moveAnchor = Chart.drawCenter;
    }

    /// <summary>Selects the parent, types the text and presses Add.</summary>
    public OneBox Add(OneBox parent, string text)
    {
        Click(parent.placeCenter);
        Get<TextBox>("txInput").Text = text;
        Chart.NewBox();
        Pump();
        return Boxes.Last();
    }

    public OneBox Find(string text)
    {
        return Boxes.SingleOrDefault(b => b.text == text);
    }

    /// <summary>A mouse event on a control, such as "OnMouseClick", as a user's click raises it.</summary>
    public static void Raise(Control control, string handler, int x, int y)
    {
        typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
    }

    /// <summary>The colour a picture box shows at a point.</summary>
    public static Color Shown(PictureBox pict, int x, int y)
    {
        return ((Bitmap)pict.Image).GetPixel(x, y);
    }

    /// <summary>Lets the chart's timers fire.</summary>
    public static void Pump()
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (watch.ElapsedMilliseconds < 450)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    /// <summary>Runs an action and presses OK on each message box that it shows.</summary>
    public static void ClosingMessages(Action action)
    {
        using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 300 })
        {
            timer.Tick += (sender, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
                {
                    box.Close();
                }
            };
            timer.Start();
            action();
        }
    }

    public void Dispose()
    {
        Form.Dispose();
    }
}
