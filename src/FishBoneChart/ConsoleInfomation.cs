/*
 * Runs a fishbone chart editor on a Windows Forms picture box. A tree of boxes lives in the flat
 * array boxes: index 0 is the root, and each box links to a parent and to two child arrays,
 * childLU and childRD. CalcBoxPlace lays out the whole tree starting from the root. DrawBoxes
 * paints it into baseBMP, DrawSelector copies that bitmap and adds selection marks, and DrawPict
 * scales and pans the result into outBMP for display. Mouse handlers only stage values such as
 * exPlace and drawCenter and then arm short timers, so bursts of events collapse into one redraw.
 * Every committed edit, load or new chart calls AddRecord, which keeps up to 50 snapshots for Undo
 * and Redo.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;

namespace FishBoneChart
{
  /// <summary>
  /// メイン・コンソールのデータ部のクラス
  /// </summary>
  partial class ConsoleInfomation
  {
    #region 表示用の各種グローバル変数
    /// <summary>描画の中心座標</summary>
    public PointF drawCenter;
    /// <summary>描画中心の移動位置アンカー</summary>
    public PointF moveAnchor;
    /// <summary>ズーム倍率</summary>
    public float zoom;
    /// <summary>選択ボックスのハンドル配列</summary>
    public RectangleF[] sizeHandles;
    /// <summary>ベースとなるビットマップ（baseBMP）</summary>
    public Bitmap baseBMP;

    /// <summary>保存ファイルの拡張子</summary>
    public string extention;
    /// <summary>保存先のパス</summary>
    public string savePath;

    /// <summary>表示用のピクチャーボックス</summary>
    PictureBox pictMain;
    /// <summary>エラー表示用テキストボックス</summary>
    TextBox txError;
    /// <summary>入力用テキストボックス</summary>
    TextBox txInput;
    /// <summary>リサイズ完了用タイマー</summary>
    Timer resizeTimer;
    /// <summary>ピクチャーボックス移動時追従用タイマー</summary>
    Timer movingTimer;
    /// <summary>ボックス描画完了用タイマー</summary>
    Timer boxDrawTimer;
    /// <summary>選択ボックスのサイズ・変更用タイマー</summary>
    Timer handleTimer;

    /// <summary>ボックスの色選択</summary>
    ColorPicker boxColor;
    /// <summary>ボックスフォントの色選択</summary>
    ColorPicker fontColor;
    /// <summary>ボックスフォントの決定用コンボボックス</summary>
    ComboBox fontList;
    /// <summary>ボックスの太さ設定用追加更新ボタン</summary>
    NumericUpDown nuBoxBarWid;
    /// <summary>フォントの設定用追加更新ボタン</summary>
    NumericUpDown nuFontSize;
    /// <summary>新規ボックスの幅指定用追加更新ボタン</summary>
    NumericUpDown nuWidth;
    /// <summary>新規ボックスの高さ指定用追加更新ボタン</summary>
    NumericUpDown nuHeight;
    /// <summary>ボックス情報表示用テキストボックス</summary>
    TextBox txBoxInfo;

    /// <summary>選択ボックスの色</summary>
    Color boxSelectColor;
    /// <summary>ボックス配列</summary>
    OneBox[] boxes;
    #endregion

    #region 計算用ビットマップ
    /// <summary>画面描画用の結果ビットマップ</summary>
    Bitmap outBMP;
    /// <summary>おおもとの描画用ビットマップ</summary>
    Bitmap drawBMP;
    /// <summary>選択部分描画バッファビットマップ</summary>
    Bitmap selectBMP;
    #endregion
    #region ワーク
    /// <summary>選択ボックスのポインタ</summary>
    int selectedPos;
    /// <summary>選択ハンドルのポインタ</summary>
    int selectedHandle;
    /// <summary>ほんの少し前の箱位置保存</summary>
    Rectangle exPlace;
    /// <summary>ボックスのアンカー座標</summary>
    PointF exAnchor;

    /// <summary>保存用データ配列</summary>
    SaveData[] record;
    /// <summary>「やり直し回数 pos」用の数値</summary>
    int recordPos;
    /// <summary>Redo を可能かどうかを判別するためのフラグ</summary>
    bool redoFlg;
    #endregion
    #region Constructor
    /// <summary>
    /// C`tor
    /// </summary>
    /// <param name="main">表示用のピクチャーボックス</param>
    /// <param name="error">エラー表示用テキストボックス</param>
    /// <param name="input">入力用テキストボックス</param>
    /// <param name="boxPick">ボックス描画色選択用ピクチャーボックス</param>
    /// <param name="boxRes">ボックス描画色表示用ピクチャーボックス</param>
    /// <param name="fontPick">フォント描画色選択用ピクチャーボックス</param>
    /// <param name="fontRes">フォント描画色表示用ピクチャーボックス</param>
    /// <param name="font">フォントの決定用コンボボックス</param>
    /// <param name="wid">ボックス描画幅選択用NumericUpDown</param>
    /// <param name="size">フォントサイズ選択用NumericUpDown</param>
    /// <param name="infomation">選択した個所の情報表示用テキストボックス</param>
    /// <param name="b_width">ボックスの幅指定用追加更新ボタン</param>
    /// <param name="b_height">ボックスの背が追加指定用追加更新ボタン</param>
    public ConsoleInfomation
      (
      PictureBox main,
      TextBox error,
      TextBox input,
      PictureBox boxPick,
      PictureBox boxRes,
      PictureBox fontPick,
      PictureBox fontRes,
      ComboBox font,
      NumericUpDown wid,
      NumericUpDown size,
      TextBox infomation,
      NumericUpDown b_width,
      NumericUpDown b_height
      )
    {
      //==================
      //--表示用画像初期化
      pictMain = main;
      txError = error;
      txInput = input;
      fontList = font;
      // fontList must already be assigned when this runs. It must also run before New at the end
      // of the constructor, because MakeRootBox reads fontList.SelectedItem.
      LoadFontList();
      nuBoxBarWid = wid;
      nuFontSize = size;
      txBoxInfo = infomation;
      nuWidth = b_width;
      nuHeight = b_height;

      extention = ".fbc";
      // outBMP always matches the picture box size; resizeTimer_Tick rebuilds it when that size
      // changes.
      outBMP = new Bitmap(pictMain.Width, pictMain.Height);
      // baseBMP and drawBMP start as the same object. drawBMP later points either at baseBMP, for
      // the plain chart, or at selectBMP, for the chart with selection marks.
      baseBMP = drawBMP = new Bitmap(pictMain.Width, pictMain.Height);
      boxSelectColor = Color.White;

      // Eight resize handles. Index i is handle number i + 1, which SelectHandle returns and
      // MoveHandle takes as its state.
      sizeHandles = new RectangleF[8];

      boxColor = new ColorPicker(boxPick, boxRes);
      fontColor = new ColorPicker(fontPick, fontRes);

      // Each timer is a debounce. Events only set Enabled, and each Tick turns its timer off
      // before redrawing once, so every event within the interval (300, 100 or 200 ms) shares a
      // single redraw.
      resizeTimer = new Timer();
      resizeTimer.Enabled = false;
      resizeTimer.Interval = 300;
      resizeTimer.Tick += new EventHandler(resizeTimer_Tick);
      movingTimer = new Timer();
      movingTimer.Enabled = false;
      movingTimer.Interval = 100;
      movingTimer.Tick += new EventHandler(movingTimer_Tick);
      boxDrawTimer = new Timer();
      boxDrawTimer.Enabled = false;
      boxDrawTimer.Interval = 200;
      boxDrawTimer.Tick += new EventHandler(boxDrawTimer_Tick);
      handleTimer = new Timer();
      handleTimer.Enabled = false;
      handleTimer.Interval = 200;
      handleTimer.Tick += new EventHandler(handleTimer_Tick);
      //==================
      //--保存用データレコード初期化
      record = new SaveData[50];
      //==================
      //--魚骨図起動
      New();
    }
    #endregion
    #region Method
    #region Draw Something
    /// <summary>
    /// ボックスを描き込んだビットマップを作成
    /// </summary>
    public void DrawBoxes(bool onlySelector, bool moveSelector)
    {
      // When onlySelector is true the chart bitmap is left alone and only the selection overlay is
      // redrawn. moveSelector tells DrawSelector whether to draw the exPlace preview. Any
      // exception is written to txError instead of being thrown.
      try
      {
        if (!onlySelector)
        {
          Graphics g;
          Pen boxPen, arrowPen;
          SolidBrush strBrush;
          int top, bottom, left, right;
          int maxWidth, maxHeight;
          int i;			// for loop

          //======================
          //--大きさ調査
          top = boxes[0].place.Top;
          bottom = boxes[0].place.Bottom;
          left = boxes[0].place.Left;
          right = boxes[0].place.Right;
          // Grows a bounding rectangle over every box, starting from box 0.
          for (i = 1; i < boxes.Length; i++)
          {
            top = Math.Min(top, boxes[i].place.Top);
            bottom = Math.Max(bottom, boxes[i].place.Bottom);

            left = Math.Min(left, boxes[i].place.Left);
            right = Math.Max(right, boxes[i].place.Right);
          }
          // The +1 counts both edge pixels. With left 10 and right 109 the width is 100.
          maxWidth = right - left + 1;
          maxHeight = bottom - top + 1;
          //======================
          //--baseBMP 作成
          if (top < 0 || left < 0 || right >= baseBMP.Width || bottom >= baseBMP.Height)
          {
            // When any box falls outside the current bitmap, a new one is made 200 larger than the
            // occupied span in each direction, which leaves a 100 px margin all round.
            int shift;
            baseBMP = new Bitmap(maxWidth + 200, maxHeight + 200);
            //======================
            //--依存関係を満たすためにボックスの位置を設定する
            shift = -100 - boxes[0].place.Width;
            // The root is placed with its right edge 100 px in from the new bitmap's right edge.
            // For example, with a bitmap width of 500 and a root width of 100, X is 300 and the
            // right edge is 400. The Y shift moves the topmost box down to y = 100, and
            // CalcBoxPlace then places every other box from the root.
            boxes[0].place.X = baseBMP.Width + shift;
            boxes[0].place.Y += 100 - top;
            CalcBoxPlace();
          }
          // The whole chart is repainted from scratch on a white background each time.
          g = Graphics.FromImage(baseBMP);
          g.Clear(Color.White);
          boxPen = new Pen(Color.Black, 2);
          arrowPen = new Pen(Color.Black, 4.0f);
          // The arrowhead is drawn at the line's end point, which is the arrowApex of each box.
          arrowPen.EndCap = LineCap.ArrowAnchor;
          strBrush = new SolidBrush(Color.Black);
          int length = boxes.Length;
          for (int h = 0; h < length; h++)
          {
            //======================
            //--枠とテキストを描く
            boxPen.Color = boxes[h].boxColor;
            // One pen is reused for every box, with its colour and width taken from each box in
            // turn.
            boxPen.Width = boxes[h].boxBarWidth;
            g.DrawRectangle(boxPen, boxes[h].place);
            // Text is laid out inside the box's rectangle. Each box builds its own Font from its
            // stored name and size and disposes it after use.
            if (boxes[h].text != null && boxes[h].text != "")
            {
              Font font = new Font(boxes[h].fontName, boxes[h].fontSize);
              strBrush.Color = boxes[h].fontColor;
              g.DrawString(boxes[h].text, font, strBrush, boxes[h].place);
              font.Dispose();
            }
            //======================
            //--矢印を書く
            if (h == 0)
            {
              continue;
            }
            g.DrawLine(arrowPen, boxes[h].arrowRoot, boxes[h].arrowApex);
          }
          g.Dispose();
          boxPen.Dispose();
          arrowPen.Dispose();
          strBrush.Dispose();
          //======================
          //--表示用にビットマップを変換
          drawBMP = baseBMP;
          DrawPict();
        }
        // Runs in both modes. It draws nothing when no box is selected.
        DrawSelector(moveSelector);
      }
      catch (Exception Ex)
      {
        txError.Text = Ex.ToString();
      }
    }
    /// <summary>
    /// 表示サイズに合わせてアウトプットを構築し直す
    /// </summary>
    public void DrawPict()
    {
      // Draws drawBMP scaled by zoom so that the point drawCenter lands at the centre of outBMP.
      // For example, with outBMP 800 wide, drawCenter.X 400 and zoom 2, R.X is 400 - 800 = -400,
      // and drawing x 400 appears at -400 + 400 * 2 = 400, the screen centre.
      Graphics g = Graphics.FromImage(outBMP);
      g.Clear(Color.White);
      g.InterpolationMode = InterpolationMode.HighQualityBicubic;
      RectangleF R = new RectangleF();		//表示域
      R.X = (float)(outBMP.Width * 0.5 - (double)drawCenter.X * zoom);
      R.Y = (float)(outBMP.Height * 0.5 - (double)drawCenter.Y * zoom);
      R.Width = (float)(drawBMP.Width * zoom);
      R.Height = (float)(drawBMP.Height * zoom);
      g.DrawImage(drawBMP, R);
      g.Dispose();

      // The same outBMP object is reassigned each time so the picture box shows the updated
      // pixels.
      pictMain.Image = outBMP;
    }
    #endregion
    #region Box handle

    /// <summary>
    /// 与えられた座標にあるボックスを選択します
    /// </summary>
    /// <param name="target">表示上の対象座標</param>
    public void SelectBox(Point target)
    {
      try
      {
        // ConvertCoordinate undoes the pan and zoom of DrawPict, turning the click into chart
        // bitmap coordinates.
        PointF pictPoint = new PointF(target.X, target.Y);
        PointF centerPoint = ConvertCoordinate(pictPoint);
        int boxNum = boxes.Length;

        // The search runs in array order and the first hit wins, so an overlapping box with a
        // lower index takes priority.
        selectedPos = -1;
        RectangleF checkBox = new RectangleF();
        for (int i = 0; i < boxNum; i++)
        {
          checkBox.X = boxes[i].place.X;
          checkBox.Y = boxes[i].place.Y;
          checkBox.Width = boxes[i].place.Width;
          checkBox.Height = boxes[i].place.Height;
          // InSquare tests the open interior only, so a click exactly on a box edge does not
          // select it.
          if (InSquare(checkBox, centerPoint))
          {
            selectedPos = i;
            break;
          }
        }

        // On a miss the overlay is dropped by showing the plain chart again, and the info box is
        // cleared.
        if (selectedPos < 0)
        {
          drawBMP = baseBMP;
          DrawPict();
          SetBoxInfo();
          return;
        }

        // On a hit only the selection overlay is redrawn; the chart itself is not rebuilt.
        DrawBoxes(true, false);
      }
      catch (Exception Ex)
      {
        txError.Text = Ex.ToString();
      }
    }
    /// <summary>
    /// 与えられた座標にあるハンドルを選択します
    /// </summary>
    /// <param name="target">表示上の対象座標</param>
    /// <returns>ハンドルの識別番号 ０はハンドルがない</returns>
    public int SelectHandle(Point target)
    {
      // With no selection there are no handles. A return of 0 means no handle was hit, so real
      // handles are numbered from 1.
      if (selectedPos < 0)
      {
        return 0;
      }

      try
      {
        PointF pictPoint = new PointF(target.X, target.Y);
        PointF centerPoint = ConvertCoordinate(pictPoint);

        for (int i = 0; i < sizeHandles.Length; i++)
        {
          // sizeHandles holds the positions from the latest SetHandle call, in chart coordinates,
          // which matches centerPoint.
          if (InSquare(sizeHandles[i], centerPoint))
          {
            // selectedHandle keeps the zero-based index, while callers receive the one-based
            // number.
            selectedHandle = i;
            return i + 1;
          }
        }
        return 0;
      }
      catch (Exception Ex)
      {
        txError.Text = Ex.ToString();
        return 0;
      }
    }
    /// <summary>
    /// 選択したハンドルを移動させる
    /// </summary>
    /// <param name="anchor">つかみはじめた座標</param>
    /// <param name="place">つかんだ座標</param>
    public void MoveHandle(Point anchor, Point place, int state)
    {
      // state is the one-based handle number from SelectHandle, and 0 does nothing. The drag
      // distance is converted from screen pixels to chart units; at zoom 2, a 20 px drag moves an
      // edge by 10.
      if (selectedPos >= 0 && state != 0)
      {
        PointF moveVal = new PointF();
        moveVal.X = (place.X - anchor.X) / zoom;
        moveVal.Y = (place.Y - anchor.Y) / zoom;
        // Handle numbers follow SetHandle: 1 top middle, 2 top right, 3 right middle, 4 bottom
        // right, 5 bottom middle, 6 bottom left, 7 left middle, 8 top left. A moving top edge adds
        // to Y and subtracts the same amount from Height, so the bottom edge stays put. A moving
        // left edge does the same with X and Width.
        switch (state - 1)
        {
          case 0:
            // Every case starts from the box's stored place, not from exPlace. Each call therefore
            // applies the whole offset measured from anchor, rather than adding to the previous
            // preview.
            exPlace.X = boxes[selectedPos].place.X;
            exPlace.Y = boxes[selectedPos].place.Y + Convert.ToInt32(moveVal.Y);
            exPlace.Width = boxes[selectedPos].place.Width;
            exPlace.Height = boxes[selectedPos].place.Height - Convert.ToInt32(moveVal.Y);
            break;
          case 1:
            exPlace.X = boxes[selectedPos].place.X;
            exPlace.Y = boxes[selectedPos].place.Y + Convert.ToInt32(moveVal.Y);
            exPlace.Width = boxes[selectedPos].place.Width + Convert.ToInt32(moveVal.X);
            exPlace.Height = boxes[selectedPos].place.Height - Convert.ToInt32(moveVal.Y);
            break;
          case 2:
            exPlace.X = boxes[selectedPos].place.X;
            exPlace.Y = boxes[selectedPos].place.Y;
            exPlace.Width = boxes[selectedPos].place.Width + Convert.ToInt32(moveVal.X);
            exPlace.Height = boxes[selectedPos].place.Height;
            break;
          case 3:
            exPlace.X = boxes[selectedPos].place.X;
            exPlace.Y = boxes[selectedPos].place.Y;
            exPlace.Width = boxes[selectedPos].place.Width + Convert.ToInt32(moveVal.X);
            exPlace.Height = boxes[selectedPos].place.Height + Convert.ToInt32(moveVal.Y);
            break;
          case 4:
            exPlace.X = boxes[selectedPos].place.X;
            exPlace.Y = boxes[selectedPos].place.Y;
            exPlace.Width = boxes[selectedPos].place.Width;
            exPlace.Height = boxes[selectedPos].place.Height + Convert.ToInt32(moveVal.Y);
            break;
          case 5:
            exPlace.X = boxes[selectedPos].place.X + Convert.ToInt32(moveVal.X);
            exPlace.Y = boxes[selectedPos].place.Y;
            exPlace.Width = boxes[selectedPos].place.Width - Convert.ToInt32(moveVal.X);
            exPlace.Height = boxes[selectedPos].place.Height + Convert.ToInt32(moveVal.Y);
            break;
          case 6:
            exPlace.X = boxes[selectedPos].place.X + Convert.ToInt32(moveVal.X);
            exPlace.Y = boxes[selectedPos].place.Y;
            exPlace.Width = boxes[selectedPos].place.Width - Convert.ToInt32(moveVal.X);
            exPlace.Height = boxes[selectedPos].place.Height;
            break;
          case 7:
            exPlace.X = boxes[selectedPos].place.X + Convert.ToInt32(moveVal.X);
            exPlace.Y = boxes[selectedPos].place.Y + Convert.ToInt32(moveVal.Y);
            exPlace.Width = boxes[selectedPos].place.Width - Convert.ToInt32(moveVal.X);
            exPlace.Height = boxes[selectedPos].place.Height - Convert.ToInt32(moveVal.Y);
            break;
          default:
            return;
        }

        // Width is clamped to the range of nuWidth. For the left-side handles (6, 7, 8), X is
        // recomputed so the right edge stays fixed. For example, with the right edge at 200 and a
        // minimum of 30, X becomes 170.
        if (exPlace.Width < Convert.ToInt32(nuWidth.Minimum))
        {
          exPlace.Width = Convert.ToInt32(nuWidth.Minimum);
          switch (state)
          {
            case 6:
            case 7:
            case 8:
              exPlace.X = boxes[selectedPos].place.Right - exPlace.Width;
              break;
          }
        }
        else if (exPlace.Width > Convert.ToInt32(nuWidth.Maximum))
        {
          exPlace.Width = Convert.ToInt32(nuWidth.Maximum);
          switch (state)
          {
            case 6:
            case 7:
            case 8:
              exPlace.X = boxes[selectedPos].place.Right - exPlace.Width;
              break;
          }
        }

        // Height is clamped to the range of nuHeight. The top-side handles (1, 2, 8) recompute Y
        // so the bottom edge stays fixed.
        if (exPlace.Height < Convert.ToInt32(nuHeight.Minimum))
        {
          exPlace.Height = Convert.ToInt32(nuHeight.Minimum);
          switch (state)
          {
            case 1:
            case 2:
            case 8:
              exPlace.Y = boxes[selectedPos].place.Bottom - exPlace.Height;
              break;
          }
        }
        else if (exPlace.Height > Convert.ToInt32(nuHeight.Maximum))
        {
          exPlace.Height = Convert.ToInt32(nuHeight.Maximum);
          switch (state)
          {
            case 1:
            case 2:
            case 8:
              exPlace.Y = boxes[selectedPos].place.Bottom - exPlace.Height;
              break;
          }
        }
        // Only the preview in exPlace has changed so far. The timer's tick calls DrawBoxes(true,
        // true) to draw it, and the box itself changes only in SetNewSize.
        handleTimer.Enabled = true;
      }
    }
    /// <summary>
    /// ハンドル選択中の大きさを更新する
    /// </summary>
    public void SetNewSize()
    {
      // Cancels any pending preview redraw before the size is committed.
      handleTimer.Enabled = false;
      if (selectedPos >= 0)
      {
        // Commits the staged rectangle and then lays out the tree again, because a size change
        // moves arrows and the boxes that depend on them. The full redraw is left to boxDrawTimer.
        boxes[selectedPos].place = exPlace;
        CalcBoxPlace();
        boxDrawTimer.Enabled = true;
      }
    }
    #endregion
    #region Box Manager
    /// <summary>
    /// 表示用TextBoxの内容で、選択ボックスを上書きする
    /// </summary>
    public void OverWrite()
    {
      if (selectedPos >= 0)
      {
        // Every style value comes from the edit controls, so fontList must have a selected item.
        boxes[selectedPos].text = txInput.Text;
        boxes[selectedPos].fontName = fontList.SelectedItem.ToString();
        boxes[selectedPos].fontSize = Convert.ToSingle(nuFontSize.Value);
        boxes[selectedPos].fontColor = fontColor.result;
        boxes[selectedPos].boxColor = boxColor.result;
        boxes[selectedPos].boxBarWidth = Convert.ToSingle(nuBoxBarWid.Value);
        // Keeps the rule that a box's id equals its index in boxes.
        boxes[selectedPos].id = selectedPos;
        boxes[selectedPos].place.Width = Convert.ToInt32(nuWidth.Value);
        boxes[selectedPos].place.Height = Convert.ToInt32(nuHeight.Value);
        // The selection is cleared before the full redraw so the result has no overlay; the
        // snapshot is taken afterwards, so it holds the finished layout.
        txInput.Text = "";
        selectedPos = -1;
        CalcBoxPlace();
        DrawBoxes(false, false);
        AddRecord();
      }
    }
    /// <summary>
    /// 表示用TextBoxの内容に基づき、ボックスの追加を行う
    /// </summary>
    public void NewBox()
    {
      if (selectedPos >= 0)
      {
        // The root cannot take a new child here. When the root is selected, the new box goes under
        // box 1 instead.
        if (selectedPos == 0)
        {
          selectedPos = 1;
        }
        // The new box is appended at the end, so its id pos equals its array index.
        int pos = boxes.Length;
        Array.Resize(ref boxes, pos + 1);
        boxes[pos] =
          new OneBox(
          boxes[selectedPos],
          pos, 										// 配列の退避場所
          txInput.Text,
          fontList.SelectedItem.ToString(),
          Convert.ToSingle(nuFontSize.Value),
          fontColor.result,
          Convert.ToSingle(nuBoxBarWid.Value),
          boxColor.result,
          Convert.ToInt32(nuWidth.Value), //新規ボックスの幅
          Convert.ToInt32(nuHeight.Value)   //新規ボックスの高さ
          );
        // Layout is recomputed and a snapshot is recorded straight away, while drawing is left to
        // the timer. selectedPos is not changed here.
        CalcBoxPlace();
        AddRecord();
        txInput.Text = "";
        boxDrawTimer.Enabled = true;
      }
    }
    /// <summary>
    /// 選択しているボックス＋以下のデータを削除する
    /// </summary>
    /// <param name="id">削除対象とするIDを付帯したボックス</param>
    private void DeleteBox(int id)
    {
      // lu and rd will hold the position of this box in its parent's child array.
      int lu = 0;
      int rd = 0;
      //=====================
      //--削除対象ボックスの子供も削除
      for (int i = boxes[id].childLU.Length - 1; i >= 0; i--)
      {
        // Children are removed first, last child first. Each recursive call removes that child
        // from this box's child array, so working down from the end keeps index i valid.
        DeleteBox(boxes[id].childLU[i].id);
      }
      for (int i = boxes[id].childRD.Length - 1; i >= 0; i--)
      {
        DeleteBox(boxes[id].childRD[i].id);
      }
      //=====================
      //--自分の登録場所を算出
      switch (boxes[id].direction)
      {
        case (sbyte)'L':
        case (sbyte)'U':
          {
            int cnt = 0;
            OneBox[] result, source;
            source = boxes[id].parent.childLU;
            int length = source.Length;
            for (cnt = 0; cnt < length; cnt++)
            {
              if (source[cnt].id == id)
              {
                break;
              }
            }
            if (cnt != length)
            {
              lu = cnt;
            }
            // A copy is taken because Array.Resize replaces the parent's array. The two copies
            // then skip slot lu. For example, with length 4 and lu 1, result[0] goes to slot 0 and
            // result[2..3] to slots 1..2.
            result = new OneBox[length];
            source.CopyTo(result, 0);
            OneBox Box = boxes[id].parent;
            Array.Resize(ref Box.childLU, Box.childLU.Length - 1);
            Array.Copy(result, 0, boxes[id].parent.childLU, 0, lu);
            Array.Copy(result, lu + 1, boxes[id].parent.childLU, lu, boxes[id].parent.childLU.Length - lu);
          }
          break;
        default:
          {
            int cnt = 0;
            OneBox[] result, source;
            source = boxes[id].parent.childRD;
            int length = source.Length;
            for (cnt = 0; cnt < length; cnt++)
            {
              if (source[cnt].id == id)
              {
                break;
              }
            }
            if (cnt != length)
            {
              rd = cnt;
            }
            // Same removal as the LU branch, applied to childRD at position rd.
            result = new OneBox[length];
            source.CopyTo(result, 0);
            OneBox Box = boxes[id].parent;
            Array.Resize(ref Box.childRD, Box.childRD.Length - 1);
            Array.Copy(result, 0, boxes[id].parent.childRD, 0, rd);
            Array.Copy(result, rd + 1, boxes[id].parent.childRD, rd, boxes[id].parent.childRD.Length - rd);
          }
          break;
      }
      //=====================
      //--削除処理
      OneBox[] Result = new OneBox[boxes.Length];
      boxes.CopyTo(Result, 0);
      Array.Resize(ref boxes, boxes.Length - 1);
      Array.Copy(Result, 0, boxes, 0, id);
      Array.Copy(Result, id + 1, boxes, id, boxes.Length - id);
      for (int i = 0; i < boxes.Length; i++)
      {
        boxes[i].id = i;
      }
    }
    /// <summary>
    /// 選択しているボックス＋以下のデータを削除する
    /// </summary>
    public void DeleteBox()
    {
      int i = selectedPos;
      // Only index 2 and above can be deleted, so the root and box 1, which MakeRootBox always
      // creates, stay in place.
      if (i >= 2)
      {
        DeleteBox(i);
        CalcBoxPlace();
        AddRecord();
        selectedPos = -1;
        txInput.Text = "";
        boxDrawTimer.Enabled = true;
      }
    }
    #endregion
    #region Mouse Move
    /// <summary>
    /// 表示域が変化したら PictBox との調整を行う
    /// </summary>
    public void SizeChanged()
    {
      // Only arms the debounce. The tick rebuilds outBMP at the new picture box size and redraws
      // everything.
      resizeTimer.Enabled = true;
    }
    /// <summary>
    /// 視点の移動
    /// </summary>
    /// <param name="anchor"></param>
    /// <param name="place"></param>
    public void Move(Point anchor, Point place)
    {
      // Screen drag distance is divided by zoom so the chart follows the cursor. At zoom 2,
      // dragging 40 px right moves drawCenter 20 units left of moveAnchor. The caller sets the
      // public moveAnchor to drawCenter when the drag starts.
      PointF moveVal = new PointF();
      moveVal.X = (place.X - anchor.X) / zoom;
      moveVal.Y = (place.Y - anchor.Y) / zoom;
      drawCenter.X = moveAnchor.X - moveVal.X;
      drawCenter.Y = moveAnchor.Y - moveVal.Y;
      movingTimer.Enabled = true;
    }
    /// <summary>
    /// ズーム倍率の調整
    /// </summary>
    /// <param name="zoomPlus">拡大が True 縮小が False</param>
    public void Zoom(bool zoomPlus)
    {
      if (zoomPlus)
      {
        // Zooming in is refused when the scaled bitmap's larger side would reach 10000 px. For
        // example, a 2000 px wide drawBMP at zoom 4 gives 2000 * 4 * 1.25 = 10000, so zoom stays
        // at 4.
        float calcZoom = Math.Max
          (
            drawBMP.Width * zoom * 1.25f,
            drawBMP.Height * zoom * 1.25f
          );
        if (calcZoom < 10000)
        {
          zoom *= 1.25f;
        }
      }
      else
      {
        // Zooming out has no lower limit in this method.
        zoom *= .8f;
      }
      // Repeated multiplication by 1.25 and 0.8 in float may not return exactly 1, so values very
      // close to 1 are snapped to 1.
      if (Math.Abs(zoom - 1) < 0.001f)
      {
        zoom = 1;
      }
      // With a box selected, the view recentres on it after the zoom.
      if (selectedPos >= 0)
      {
        drawCenter = boxes[selectedPos].placeCenter;
      }
      movingTimer.Enabled = true;
    }
    #endregion
    #region FILE MANAGER
    #region Save Load New
    /// <summary>
    /// 上書き保存
    /// </summary>
    public bool Save()
    {
      // With no remembered path, or when that file no longer exists, the user is asked for a new
      // one.
      if (savePath == "" || !File.Exists(savePath))
      {
        return SaveAs();
      }
      else
      {
        return Save(savePath);
      }
    }
    /// <summary>
    /// 指定したディレクトリに保存する
    /// </summary>
    /// <param name="path">パス名</param>
    public bool Save(string path)
    {
      FileStream fs = null;
      try
      {
        // The chart is wrapped in SaveData together with its path. FileMode.Create overwrites any
        // existing file.
        SaveData data = new SaveData(path, boxes);

        //--指定フォルダがなければ作成
        if (!Directory.Exists(Path.GetDirectoryName(path)))
        {
          Directory.CreateDirectory(Path.GetDirectoryName(path));
        }

        //--保存
        fs = new FileStream(path, FileMode.Create);
        BinaryFormatter formatter = new BinaryFormatter();
        formatter.Serialize(fs, data);
        fs.Close();
        return true;
      }
      catch (Exception se)
      {
        // On failure the stream is closed, the reason is shown, and false is returned instead of
        // throwing.
        if (fs != null)
        {
          fs.Close();
        }
        MessageBox.Show(
          "Failed to serialize.\r\n" +
          "\r\n" +
          "Reason:\r\n" +
          se.Message
        );
        return false;
      }
    }

    /// <summary>
    /// 現在保存されているデータを別名保存する
    /// </summary>
    public bool SaveAs()
    {
      try
      {
        string fileName;
        SaveFileDialog sfd = new SaveFileDialog();
        //[ダイアログのタイトルを設定]
        sfd.Title = "Save Data";
        //[前回の保存先を初期値に設定]
        if (savePath != "")
        {
          // The dialog opens on the previously used file.
          sfd.FileName = savePath;
        }
        //[ファイルフィルタ]
        sfd.Filter = @"Fish Bone Chart(*.fbc)|*.fbc";
        //[ダイアログを表示]
        if (sfd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
        {
          return false;
        }
        fileName = sfd.FileName;
        //[ファイル指定がなければ終了]
        if (fileName == "")
        {
          return false;
        }
        //[拡張子が fbc でなければ終了]
        if (Path.GetExtension(fileName).ToLower() != ".fbc")
        {
          return false;
        }
        // savePath is set before Save runs, so it keeps the new name even if writing fails.
        savePath = fileName;
        return Save(fileName);
      }
      catch (SerializationException se)
      {
        MessageBox.Show(
          "Failed to Saving.\r\n" +
          "\r\n" +
          "Reason:\r\n" +
          se.Message
        );
        return false;
      }
    }

    /// <summary>
    /// 指定したファイルのデータを読み込む
    /// </summary>
    public bool Load()
    {
      // On success the undo history is restarted, so the loaded chart becomes the only snapshot.
      OpenFileDialog ofd = new OpenFileDialog();
      ofd.Multiselect = false;
      ofd.Title = "Load Data";
      if (savePath != "")
      {
        ofd.FileName = savePath;
      }
      ofd.Filter = @"Fish Bone Chart(*.fbc)|*.fbc";
      if (ofd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
      {
        return false;
      }
      if (Path.GetExtension(ofd.FileName).ToLower() != ".fbc")
      {
        return false;
      }
      string fileName = ofd.FileName;
      // Exceptions from Load(path) are not caught here, so they reach the caller and the history
      // is left unchanged.
      Load(fileName);
      // With recordPos at -1, AddRecord stores the loaded chart in slot 0 and clears every later
      // slot.
      recordPos = -1;
      AddRecord();
      return true;
    }
    /// <summary>
    /// バックアップからデータを読み込む用
    /// </summary>
    /// <param name="path">バックアップ先のパス</param>
    public void Load(string path)
    {
      // The stream is opened outside the try, so an error while opening propagates without a
      // message.
      FileStream fs = new FileStream(path, FileMode.Open);
      SaveData result = new SaveData();
      // Keeps the current array so it can be restored if reading fails.
      OneBox[] shown = boxes;
      try
      {
        BinaryFormatter formatter = new BinaryFormatter();
        formatter.Binder = new SaveDataBinder();
        // Load(SaveBox[]) turns any failure into a SerializationException, so a bad file also
        // lands in the catch below.
        result = formatter.Deserialize(fs) as SaveData;
        Load(result.saveBoxes);
        savePath = path;
        CalcBoxPlace();
        DrawBoxes(false, false);
      }
      catch (SerializationException se)
      {
        //--読み込み前のボックスに戻す
        boxes = shown;
        MessageBox.Show(
          "Failed to deserialize.\r\n" +
          "Reason:\r\n\r\n" +
          se.Message + "\r\n"
          );
        // The old boxes are restored first, then the exception is rethrown so the caller does not
        // treat the load as done.
        throw;
      }
      finally
      {
        if (fs != null)
        {
          fs.Close();
        }
      }
    }

    /// <summary>
    /// ロード
    /// </summary>
    /// <param name="saveSource">ロード対象素材</param>
    public void Load(SaveBox[] saveSource)
    {
      try
      {
        // Every slot, including the two that MakeRootBox creates, is replaced by a fresh OneBox
        // before any field is copied.
        boxes = null;
        MakeRootBox();
        int length = saveSource.Length;
        //======================
        //--新しい空箱に変更
        Array.Resize(ref boxes, length);
        for (int i = 0; i < length; i++)
        {
          boxes[i] = new OneBox();
        }
        //======================
        //--値の読み込み
        for (int i = 0; i < length; i++)
        {
          // This first pass copies only plain values. Links to other boxes need every box to
          // exist, so they are made in a second pass.
          boxes[i].id = saveSource[i].id;
          boxes[i].direction = saveSource[i].direction;
          boxes[i].text = saveSource[i].text;
          boxes[i].fontSize = saveSource[i].fontSize;
          boxes[i].fontColor = saveSource[i].fontColor;
          boxes[i].boxColor = saveSource[i].boxColor;
          boxes[i].boxBarWidth = saveSource[i].boxBarWidth;
          boxes[i].fontName = saveSource[i].fontName;
          boxes[i].childNumber = saveSource[i].childNumber;
          boxes[i].fontName = saveSource[i].fontName;
          boxes[i].place = saveSource[i].place;
        }
        //======================
        //--参照先の接続
        for (int i = 0; i < length; i++)
        {
          // Only id 0, the root, has no parent. parentID and the child ID arrays are read as
          // indices into boxes, which relies on each saved id matching its array position.
          if (boxes[i].id != 0)
          {
            boxes[i].parent = boxes[saveSource[i].parentID];
          }

          int n = saveSource[i].childLU_ID.Length;
          boxes[i].childLU = new OneBox[n];
          for (int j = 0; j < n; j++)
          {
            boxes[i].childLU[j] = boxes[saveSource[i].childLU_ID[j]];
          }
          n = saveSource[i].childRD_ID.Length;
          boxes[i].childRD = new OneBox[n];
          for (int j = 0; j < n; j++)
          {
            boxes[i].childRD[j] = boxes[saveSource[i].childRD_ID[j]];
          }
        }
      }
      catch (Exception Ex)
      {
        // Any error is wrapped as a SerializationException so that Load(path), Undo and Redo can
        // catch it.
        txError.Text = Ex.ToString();
        throw new SerializationException(Ex.Message, Ex);
      }
    }

    /// <summary>
    /// 新規作成（魚骨図）
    /// </summary>
    public void New()
    {
      // Resets the controls to default values first, because MakeRootBox reads nuBoxBarWid and
      // nuFontSize: font size 11, bar width 2, and new boxes 100 by 38.
      const int BW = 100;
      const decimal FS = 11;
      const decimal BHL = 2;
      txError.Text = "";
      txInput.Text = "";
      txBoxInfo.Text = "";
      nuFontSize.Value = FS;
      nuBoxBarWid.Value = BHL;
      nuWidth.Value = BW;
      nuHeight.Value = 38;
      savePath = "";
      zoom = 1.0f;
      selectedPos = -1;
      boxColor.Reset();
      fontColor.Reset();
      MakeRootBox();
      // The view starts centred on the root box.
      drawCenter = boxes[0].placeCenter;
      DrawBoxes(false, false);
      // Restarts the undo history with the new chart as its only snapshot.
      recordPos = -1;
      AddRecord();
    }
    /// <summary>
    /// 表示画像を保存する
    /// </summary>
    public void SavePict()
    {
      try
      {
        SaveFileDialog sfd = new SaveFileDialog();
        //[ダイアログのタイトルを設定]
        sfd.Title = "Save a Picture";
        //[ファイルフィルタ]
        sfd.Filter = @"BMP(*.bmp)|*.bmp|JPEG(*.jpg)|*.jpg|GIF(*.gif)|*.gif";
        // JPEG is the default extension, and the default case below also writes any unknown
        // extension as JPEG.
        sfd.DefaultExt = ".jpg";
        //[ダイアログを表示]
        if (sfd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
        {
          return;
        }
        string fileName = sfd.FileName;
        //[ファイル指定がなければ終了]
        if (fileName == "")
        {
          return;
        }
        //[拡張子がなければ終了]
        string extention = Path.GetExtension(fileName).ToLower();
        if (extention == "")
        {
          return;
        }

        //--指定フォルダがなければ作成
        if (!Directory.Exists(Path.GetDirectoryName(fileName)))
        {
          Directory.CreateDirectory(Path.GetDirectoryName(fileName));
        }

        //--保存
        switch (extention)
        {
          case ".bmp":
            // Writes baseBMP: the whole chart, unzoomed and without selection marks.
            baseBMP.Save(fileName, System.Drawing.Imaging.ImageFormat.Bmp);
            break;
          case ".jpg":
            baseBMP.Save(fileName, System.Drawing.Imaging.ImageFormat.Jpeg);
            break;
          case ".gif":
            baseBMP.Save(fileName, System.Drawing.Imaging.ImageFormat.Gif);
            break;
          default:
            baseBMP.Save(fileName, System.Drawing.Imaging.ImageFormat.Jpeg);
            break;
        }
      }
      catch (Exception se)
      {
        MessageBox.Show(
          "Failed to Saving.\r\n" +
          "\r\n" +
          "Reason:\r\n" +
          se.Message
        );
      }
    }
    #endregion
    #region Undo Redo
    /// <summary>
    /// Undo
    /// </summary>
    public void Undo()
    {
      try
      {
        // recordPos points at the snapshot that is currently shown, so Undo needs a snapshot
        // before it.
        int index = recordPos;
        if (index >= 1)
        {
          Load(record[index - 1].saveBoxes);
          selectedPos = -1;
          CalcBoxPlace();
          DrawBoxes(false, false);
          recordPos--;
          // Enables Redo. Any later AddRecord clears this flag and the snapshots after the new
          // one.
          redoFlg = true;
        }
      }
      catch (SerializationException se)
      {
        MessageBox.Show(
          "Failed to Load Data.\r\n" +
          "\r\n" +
          "Reason:\r\n" +
          se.Message
        );
      }
    }
    /// <summary>
    /// Redo
    /// </summary>
    public void Redo()
    {
      try
      {
        // Redo needs the flag set by Undo, a slot within the 50, and a stored snapshot in that
        // slot.
        if (redoFlg && recordPos < record.Length - 1)
        {
          int index = recordPos + 1;
          if (record[index] != null)
          {
            Load(record[index].saveBoxes);
            selectedPos = -1;
            CalcBoxPlace();
            DrawBoxes(false, false);
            recordPos++;
          }
        }
      }
      catch (SerializationException se)
      {
        MessageBox.Show(
          "Failed to Load Data.\r\n" +
          "\r\n" +
          "Reason:\r\n" +
          se.Message
        );
      }
    }
    #endregion
    #endregion
    #region Sub Methods
    /// <summary>
    /// ルートとなるボックスと最初の接続用ボックスを作る
    /// </summary>
    private void MakeRootBox()
    {
      // Always starts over with exactly two boxes: the root and box 1, which is created from the
      // root and the root's arrowApex.
      boxes = new OneBox[2];
      float barWidth = Convert.ToSingle(nuBoxBarWid.Value);
      float fontSize = Convert.ToSingle(nuFontSize.Value);

      // The root is centred 100 px in from the right edge of baseBMP and halfway down it.
      PointF center = new PointF((float)baseBMP.Width - 100, baseBMP.Height * 0.5f);
      boxes[0] =
        new OneBox(
          center, 					// ソースボックスの図形中心
          0, 							// 配列の退避場所
          fontList.SelectedItem.ToString(),         // フォント
          fontSize, // フォントの大きさ
          fontColor.result, 		// フォント色
          barWidth, //ボックスの太さ 
          boxColor.result 			// アウトライン色
        );
      boxes[1] =
        new OneBox(
          boxes[0],
          boxes[0].arrowApex,
          1, 										// 配列の退避場所
          fontList.SelectedItem.ToString(),
          fontSize,
          fontColor.result,
          barWidth,
          boxColor.result
        );
      CalcBoxPlace();
    }
    /// <summary>
    /// ルートボックスの位置から、全ボックスの矢印と位置を求め直す
    /// </summary>
    private void CalcBoxPlace()
    {
      // The root's arrow apex sits at the middle of its left edge.
      OneBox root = boxes[0];
      root.arrowApex = new PointF(root.place.X, root.place.Y + root.place.Height * 0.5f);
      foreach (OneBox spine in Children(root))
      {
        // CalcBoxArea measures each subtree relative to its own apex. Only after that is the spine
        // moved onto the root's apex and placed by PlaceBox.
        CalcBoxArea(spine);
        //--背骨はルートの矢印頂点から始まる
        spine.arrowApex = root.arrowApex;
        PlaceBox(spine);
      }
      root.ChildNum();
    }
    /// <summary>
    /// box 以下の矢印の長さと子の間隔を決め、box とその子孫（箱と矢印）が占める範囲を
    /// box の矢印頂点からの相対座標で返す
    /// </summary>
    /// <param name="box">対象のボックス</param>
    /// <returns>矢印頂点から見た占有範囲</returns>
    private RectangleF CalcBoxArea(OneBox box)
    {
      //--丸めが前回の位置によらないよう、頂点を原点に置いて測る
      box.arrowApex = PointF.Empty;
      // Children are measured first (post-order), because a box's arrow length depends on how much
      // room its children need.
      OneBox[] children = Children(box);
      RectangleF[] areas = new RectangleF[children.Length];
      for (int i = 0; i < children.Length; i++)
      {
        //--子の範囲を box の向きに沿って、頂点側（Back）と先側（Fore）に分ける
        RectangleF a = areas[i] = CalcBoxArea(children[i]);
        switch (box.direction)
        {
          case (sbyte)'L':
            children[i].apexBackOffset = a.Right;
            children[i].apexForeOffset = -a.Left;
            break;
          case (sbyte)'R':
            children[i].apexBackOffset = -a.Left;
            children[i].apexForeOffset = a.Right;
            break;
          case (sbyte)'U':
            children[i].apexBackOffset = a.Bottom;
            children[i].apexForeOffset = -a.Top;
            break;
          case (sbyte)'D':
            children[i].apexBackOffset = -a.Top;
            children[i].apexForeOffset = a.Bottom;
            break;
        }
      }
      box.CopyApexOffset();
      //--矢印は幅の1.1倍以上、かつ箱が全ての子の先に来る長さ
      box.arrowOffset = box.place.Width * 1.1f;
      foreach (OneBox[] side in new OneBox[][] { box.childLU, box.childRD })
      {
        if (side.Length > 0)
        {
          OneBox last = side[side.Length - 1];
          box.arrowOffset = Math.Max(box.arrowOffset,
            last.apexBeforeOffset + last.apexBackOffset + last.apexForeOffset);
        }
      }
      // The box is placed relative to its apex at the origin. Its children's apexes can only be
      // found once its place is known.
      box.CalcPlace();
      //--箱の位置は整数に丸められるため1ずつ広く取り、矢印の頂点（原点）を含める
      RectangleF area = box.place;
      area.Inflate(1, 1);
      area = RectangleF.Union(area, RectangleF.Empty);
      for (int i = 0; i < children.Length; i++)
      {
        // Each child's apex follows from the parent's new place. The child's area, measured around
        // its own apex, is shifted there and merged, so the result stays relative to this box's
        // apex.
        children[i].CalcApex();
        areas[i].Offset(children[i].arrowApex);
        area = RectangleF.Union(area, areas[i]);
      }
      return area;
    }
    /// <summary>
    /// box の矢印頂点から、box と子孫の位置を決める
    /// </summary>
    /// <param name="box">矢印頂点が決まったボックス</param>
    private void PlaceBox(OneBox box)
    {
      // Works top-down after CalcBoxArea has fixed every offset. A box is placed from its apex
      // before its children's apexes are computed from that placement.
      box.CalcPlace();
      foreach (OneBox child in Children(box))
      {
        child.CalcApex();
        PlaceBox(child);
      }
    }
    /// <summary>
    /// childLU と childRD を続けた配列
    /// </summary>
    private static OneBox[] Children(OneBox box)
    {
      // LU children come first, then RD. CalcBoxArea relies on this order to match its areas array
      // with its children.
      OneBox[] children = new OneBox[box.childLU.Length + box.childRD.Length];
      box.childLU.CopyTo(children, 0);
      box.childRD.CopyTo(children, box.childLU.Length);
      return children;
    }
    /// <summary>
    /// インストールされているフォント一覧に従って
    /// fontList の値を入れ替える
    /// </summary>
    private void LoadFontList()
    {
      // Fills the combo box with every installed font family name.
      InstalledFontCollection font = new InstalledFontCollection();
      FontFamily[] fontArray = font.Families;
      fontList.Items.Clear();
      if (0 < fontArray.Length)
      {
        for (int i = 0; i < fontArray.Length; i++)
        {
          fontList.Items.Add(fontArray[i].Name);
        }
      }
      // A preferred family is selected when installed, otherwise the first entry. With no fonts
      // the index stays -1, and later calls to SelectedItem.ToString need a selection.
      int index = fontList.Items.IndexOf("ＭＳ ゴシック");
      if (index < 0 && fontList.Items.Count > 0)
      {
        index = 0;
      }
      fontList.SelectedIndex = index;
    }
    /// <summary>
    /// ボックスの選択状態を重ね描きする
    /// </summary>
    /// <param name="moving">ボックスの移動中かどうか</param>
    private void DrawSelector(bool moving)
    {
      if (selectedPos >= 0)
      {
        try
        {
          // A new overlay bitmap is copied from baseBMP on each call. The previous one is disposed
          // only after drawBMP points at the new one.
          Bitmap shown = selectBMP;
          selectBMP = new Bitmap(baseBMP);
          Graphics g = Graphics.FromImage(selectBMP);

          //===========================
          //-- 薄く選択枠を描きます
          Pen selectPen = new Pen(boxSelectColor, boxes[selectedPos].boxBarWidth * 2);
          selectPen.DashStyle = DashStyle.Dot;
          g.DrawRectangle(selectPen, boxes[selectedPos].place);

          if (moving)
          {
            // During a handle drag, the staged rectangle exPlace is drawn dotted in the box's
            // colour and the handles follow it. SetHandle also moves sizeHandles, which
            // SelectHandle uses for hit tests.
            SetHandle(exPlace);
            Pen boxPen = new Pen(boxes[selectedPos].boxColor, boxes[selectedPos].boxBarWidth);
            boxPen.DashStyle = DashStyle.Dot;
            g.DrawRectangle(boxPen, exPlace);

            SolidBrush b = new SolidBrush(Color.White);
            g.FillRectangles(b, sizeHandles);
            Pen h0 = new Pen(boxes[selectedPos].boxColor, 1);
            g.DrawRectangles(h0, sizeHandles);
          }
          else
          {
            SetHandle(boxes[selectedPos].place);
            SolidBrush b = new SolidBrush(Color.White);
            g.FillRectangles(b, sizeHandles);
            Pen h0 = new Pen(boxes[selectedPos].boxColor, 1);
            g.DrawRectangles(h0, sizeHandles);
          }

          //===========================
          //--描画
          g.Dispose();
          drawBMP = selectBMP;
          if (shown != null)
          {
            shown.Dispose();
          }
          DrawPict();
          // Loads the selected box's values into the edit controls.
          SetBoxInfo();
        }
        catch (Exception Ex)
        {
          txError.Text = Ex.ToString();
        }
      }
    }
    /// <summary>
    /// 三角形内部なら true
    /// 辺上なら false
    /// p3が p1-p2-p3による三角形の内部にあることを判定
    /// </summary>
    /// <param name="p1">Pointが反時計回りの点Aの座標</param>
    /// <param name="p2">Pointが反時計回りの点Bの座標</param>
    /// <param name="p3">対象の点Pの座標</param>
    /// <returns>true / false</returns>
    private bool InVector(PointF p1, PointF p2, PointF p3)
    {
      // Solves p3 = u*p2 + v*p1 by Cramer's rule. True only when both coefficients are strictly
      // positive, meaning p3 lies strictly inside the open wedge spanned by p1 and p2; a point on
      // either ray gives false.
      double u = (p3.X * p1.Y - p1.X * p3.Y) / (p1.Y * p2.X - p1.X * p2.Y);
      double v;
      // v is found from the X component unless p1.X is zero, in which case the Y component is used
      // to avoid dividing by zero.
      if (p1.X != 0)
      {
        v = (p3.X - p2.X * u) / p1.X;
      }
      else
      {
        v = (p3.Y - p2.Y * u) / p1.Y;
      }
      if (u > 0 && v > 0)
      {
        return true;
      }
      return false;
    }
    /// <summary>
    /// box内部に基準点pTargetがあるなら、trueを返す。
    /// </summary>
    /// <param name="box">枠</param>
    /// <param name="pTarget">クリック座標</param>
    /// <returns>true/false</returns>
    private bool InSquare(RectangleF box, PointF pTarget)
    {
      //---------左上----左上---右上---left----top---right
      PointF[] P = new PointF[5];
      P[0] = new PointF(box.Left, box.Top);		//左上
      P[1] = new PointF(box.Right, box.Top);		//右上
      P[2] = new PointF(box.Right, box.Bottom);	//右下
      P[3] = new PointF(box.Left, box.Bottom);	//左下
      P[4] = new PointF(pTarget.X, pTarget.Y);	//クリック中

      PointF[] V = new PointF[3];	//作業変数
      V[0] = new PointF(((P[1].X) - (P[0].X)), ((P[1].Y) - (P[0].Y)));	//左上P[0]から右上P[1]へのベクトル
      V[1] = new PointF(((P[3].X) - (P[0].X)), ((P[3].Y) - (P[0].Y)));	//左上P[0]から左下P[3]へのベクトル
      V[2] = new PointF(((P[4].X) - (P[0].X)), ((P[4].Y) - (P[0].Y)));	//左上P[0]からクリック中P[4]へのベクトル
      // The first test is the wedge at the top-left corner, between the rightward and downward
      // edges. The second is the wedge at the bottom-right corner, between the upward and leftward
      // edges. Their overlap is the open interior. For box (0, 0, 10, 10) and point (5, 5), the
      // first test gives u = -50 / -100 = 0.5 and v = 0.5, so it passes.
      if (!InVector(V[0], V[1], V[2]))
      {
        return false;
      }
      //左下----左上---右上---right----bottom---left
      V[0] = new PointF(((P[1].X) - (P[2].X)), ((P[1].Y) - (P[2].Y)));	//右下P[2]から右上P[1]へのベクトル
      V[1] = new PointF(((P[3].X) - (P[2].X)), ((P[3].Y) - (P[2].Y)));	//右下P[2]から左下P[3]へのベクトル
      V[2] = new PointF(((P[4].X) - (P[2].X)), ((P[4].Y) - (P[2].Y)));	//右下P[2]からクリック中P[4]へのベクトル
      return InVector(V[0], V[1], V[2]);
    }
    #endregion
    #region Timer
    private void resizeTimer_Tick(object sender, EventArgs e)
    {
      resizeTimer.Enabled = false;
      // outBMP is rebuilt at the new picture box size before the full redraw.
      outBMP = new Bitmap(pictMain.Width, pictMain.Height);
      boxColor.Resize();
      fontColor.Resize();
      DrawBoxes(false, false);
    }
    private void movingTimer_Tick(object sender, EventArgs e)
    {
      movingTimer.Enabled = false;
      // Panning and zooming only change how drawBMP is scaled, so DrawPict is enough.
      DrawPict();
    }
    private void boxDrawTimer_Tick(object sender, EventArgs e)
    {
      boxDrawTimer.Enabled = false;
      DrawBoxes(false, false);
    }
    private void handleTimer_Tick(object sender, EventArgs e)
    {
      handleTimer.Enabled = false;
      // Redraws only the overlay in preview mode, showing exPlace and its handles.
      DrawBoxes(true, true);
    }
    #endregion
    #region CONVERT
    /// <summary>
    /// 表示上の座標を描画上の座標に変換する
    /// </summary>
    /// <param name="pointPict">表示上の座標</param>
    /// <returns>描画上の座標</returns>
    private PointF ConvertCoordinate(PointF pointPict)
    {
      // Inverse of the mapping in DrawPict. For example, with outBMP 800 wide, drawCenter.X 400
      // and zoom 2, a click at x 600 maps to 400 + 200 / 2 = 500.
      float x = drawCenter.X + (float)((pointPict.X - outBMP.Width * 0.5) / zoom);
      float y = drawCenter.Y + (float)((pointPict.Y - outBMP.Height * 0.5) / zoom);
      return new PointF(x, y);
    }
    private void SetHandle(Rectangle source)
    {
      RectangleF sel = new RectangleF();
      sel.Location = new PointF(source.X, source.Y);
      sel.Width = source.Width;
      sel.Height = source.Height;
      for (int i = 0; i < sizeHandles.Length; i++)
      {
        // Handles are 5 by 5 in chart units, so they grow and shrink with the zoom.
        sizeHandles[i].Width = 5;
        sizeHandles[i].Height = 5;
      }
      PointF Center = new PointF(
        (float)(sel.X + sel.Width * 0.5),
        (float)(sel.Y + sel.Height * 0.5)
      );
      // Handles are centred on eight points in clockwise order, starting at the top middle. This
      // order is the state - 1 order used by MoveHandle.
      sizeHandles[0].Location = new PointF(
        (float)(Center.X - sizeHandles[0].Width * 0.5),
        (float)(sel.Top - sizeHandles[0].Height * 0.5)
      );
      sizeHandles[1].Location = new PointF(
        (float)(sel.Right - sizeHandles[0].Width * 0.5),
        (float)(sel.Top - sizeHandles[0].Height * 0.5)
      );
      sizeHandles[2].Location = new PointF(
        (float)(sel.Right - sizeHandles[0].Width * 0.5),
        (float)(Center.Y - sizeHandles[0].Height * 0.5)
      );
      sizeHandles[3].Location = new PointF(
        (float)(sel.Right - sizeHandles[0].Width * 0.5),
        (float)(sel.Bottom - sizeHandles[0].Height * 0.5)
      );
      sizeHandles[4].Location = new PointF(
        (float)(Center.X - sizeHandles[0].Width * 0.5),
        (float)(sel.Bottom - sizeHandles[0].Height * 0.5)
      );
      sizeHandles[5].Location = new PointF(
        (float)(sel.Left - sizeHandles[0].Width * 0.5),
        (float)(sel.Bottom - sizeHandles[0].Height * 0.5)
      );
      sizeHandles[6].Location = new PointF(
        (float)(sel.Left - sizeHandles[0].Width * 0.5),
        (float)(Center.Y - sizeHandles[0].Height * 0.5)
      );
      sizeHandles[7].Location = new PointF(
        (float)(sel.Left - sizeHandles[0].Width * 0.5),
        (float)(sel.Top - sizeHandles[0].Height * 0.5)
      );
    }
    #endregion

    private void SetBoxInfo()
    {
      if (selectedPos >= 0)
      {
        // Shows the selected box's size and its childNumber.
        txBoxInfo.Text = string.Format(
          "Width:{0}, Height:{1}, Child:{2}",
          boxes[selectedPos].place.Width,
          boxes[selectedPos].place.Height,
          boxes[selectedPos].childNumber
        );
        // Style values are copied into the controls only when the box has text. Setting a
        // NumericUpDown value outside its range throws, and the callers' try blocks catch that.
        if (boxes[selectedPos].text != null)
        {
          txInput.Text = boxes[selectedPos].text;
          fontList.SelectedItem = boxes[selectedPos].fontName;
          nuFontSize.Value = Convert.ToDecimal(boxes[selectedPos].fontSize);
          fontColor.SetColor(boxes[selectedPos].fontColor);
          boxColor.SetColor(boxes[selectedPos].boxColor);
          nuBoxBarWid.Value = Convert.ToDecimal(boxes[selectedPos].boxBarWidth);
        }
      }
      else
      {
        txBoxInfo.Text = "";
      }
    }
    /// <summary>
    /// 編集内容を record に記録する
    /// </summary>
    private void AddRecord()
    {
      try
      {
        // While there is room, the next slot gets the new snapshot and every later slot is
        // cleared, so any redo branch is dropped.
        if (recordPos < record.Length - 1)
        {
          recordPos++;
          record[recordPos] = new SaveData(boxes);
          for (int i = recordPos + 1; i < record.Length; i++)
          {
            if (record[i] != null)
            {
              record[i] = null;
            }
          }
        }
        else
        {
          // When the history is full, the oldest snapshot is dropped by shifting every slot left
          // by one. For example, with 50 slots and recordPos at 49, slot 0 is lost and the new
          // snapshot goes into slot 49.
          for (int i = 1; i < record.Length; i++)
          {
            record[i - 1] = record[i];
          }
          record[record.Length - 1] = new SaveData(boxes);
          recordPos = record.Length - 1;
        }
        redoFlg = false;
      }
      catch (SerializationException se)
      {
        MessageBox.Show(
          "Failed to BackUp.\r\n" +
          "\r\n" +
          "Reason:\r\n" +
          se.Message
        );
      }
    }
    #endregion
  }
}
