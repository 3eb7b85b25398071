/*
 * Checks the undo and redo history through the Window helper, whose Add selects a parent, types
 * text and calls NewBox. A new window holds two boxes, the head and the spine at Boxes[1], so box
 * counts include them.
 */
using Xunit;

public class HistoryTests
{
    [Fact]
    public void UndoTakesBackTheLastEditAndRedoBringsItBack()
    {
        using (Window w = new Window())
        {
            w.Add(w.Boxes[1], "A");
            w.Add(w.Boxes[1], "B");

            w.Chart.Undo();
            Assert.NotNull(w.Find("A"));
            Assert.Null(w.Find("B"));

            w.Chart.Redo();
            Assert.NotNull(w.Find("A"));
            Assert.NotNull(w.Find("B"));
        }
    }

    [Fact]
    public void RedoStopsAtTheEditMadeAfterAnUndo()
    {
        using (Window w = new Window())
        {
            w.Add(w.Boxes[1], "A");
            w.Add(w.Boxes[1], "B");
            w.Add(w.Boxes[1], "C");
            w.Chart.Undo();
            w.Chart.Undo();
            w.Add(w.Boxes[1], "D");
            w.Chart.Undo();

            // After A, B and C, two undos leave only A, and adding D drops the redo of B and C.
            // The first Redo restores D and the second has nothing left, so four boxes remain:
            // head, spine, A and D.
            w.Chart.Redo();
            w.Chart.Redo();
            Assert.NotNull(w.Find("D"));
            Assert.Null(w.Find("B"));
            Assert.Equal(4, w.Boxes.Length);
        }
    }

    [Fact]
    public void DeletingABoxWithChildrenIsUndoneInOneStep()
    {
        using (Window w = new Window())
        {
            OneBox a = w.Add(w.Boxes[1], "A");
            w.Add(a, "A1");
            w.Add(a, "A2");
            w.Click(a.placeCenter);
            w.Chart.DeleteBox();
            Assert.Equal(2, w.Boxes.Length);

            w.Chart.Undo();
            Assert.NotNull(w.Find("A"));
            Assert.NotNull(w.Find("A1"));
            Assert.NotNull(w.Find("A2"));
            w.Chart.Redo();
            Assert.Equal(2, w.Boxes.Length);
        }
    }
}
