/*
 * Shows a hue chart in one PictureBox, picks the colour under a click and paints that colour over
 * a second PictureBox. The constructor only wires mouse handlers. Resize, or Reset, which calls
 * it, must run before any pick or draw, because it builds the two bitmaps that CalcColor,
 * DrawPicker and DrawResult use. CalcColor maps a pixel to a colour, with hue along x and,
 * depending on the dark flag, saturation or brightness along y. Clicks, Pick and SetColor store
 * the colour in result and repaint the result box.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

/*
 *  入力内容
 *      pictPicker:      カラーピッカーのPictureBox
 *      pictResult:      取得した色を表示するPictureBox
 *      
 *  出力内容
 *      result:     PictureBoxでクリックした際、クリックした座標のピクセルの色を返します。
 *  
 *  カラーピッカークラス
 *  ・生成時に渡されたPictureBoxに色を表示し、希望の色を取得できる
 *  ・色の取得はPictureBoxをクリックすることで行う
 *  ・PictureBoxをダブルクリックすると明暗が切り替わる
 *  ・0,0を左上とし、値が増えると横/縦方向に進んでいく
 *  
 */
class ColorPicker
{
    //出力される色が入っている変数
    public Color result;

    //カラーピッカー表示用PictureBox
    private PictureBox pictPicker;

    //色結果表示用PictureBox
    private PictureBox pictResult;

    //カラーピッカーのビットマップ
    private Bitmap pickBMP;

    //色結果表示用ビットマップ
    private Bitmap resBMP;

    //カラーピッカーの明暗
    private bool dark;

    /*
     *      コンストラクタ
     *      
     *      入力内容
     *          picker :カラーピッカー用PictureBox
     *          res :結果表示用PictureBox
     *   
     *      生成時に二つのPictureBoxのイベントハンドラを生成する作業を担う
     *  
     */
    public ColorPicker(PictureBox picker, PictureBox res)
    {
        pictPicker = picker;
        pictResult = res;

        // In Windows Forms the first click of a double click also raises MouseClick, so a double
        // click picks a colour before the chart mode flips.
        pictPicker.MouseDoubleClick += new MouseEventHandler(pictPicker_MouseDoubleClick);
        pictPicker.MouseClick += new MouseEventHandler(pictPicker_MouseClick);
        pictResult.MouseDoubleClick += new MouseEventHandler(pictResult_MouseDoubleClick);
    }

    /*
     *      Pick()メソッド
     *      
     *      入力内容
     *          target :色を取得したい箇所
     *          
     *      用途:
     *          色を取得できる座標を渡されたら、そこの色を計算し、変数resultに格納して、
     *          DrawResult()にてresultの色を描画する
     *  
     */
    public void Pick(Point target)
    {
        // Same path as a click on the picker, for callers that supply the point themselves, in
        // pickBMP pixels.
        result = CalcColor(target);
        DrawResult();
    }

    /*
     *      SetColor()メソッド
     *      
     *      入力内容
     *          setting :色を設定したい物
     *          
     *      用途:
     *          設定したい色を受け取ったら、それを変数resultに格納して、
     *          DrawResult()にてresultの色を描画する
     *  
     */
    public void SetColor(Color setting)
    {
        result = setting;
        DrawResult();
    }

    /*
     *      Resize()メソッド
     *      
     *      PictureBoxが変わり次第pictPicker、pictResultを書き換え、それぞれを再度描画する
     *  
     */
    public void Resize()
    {
        // The bitmaps must be rebuilt at the new control sizes before drawing. CalcColor divides
        // by the pickBMP size, so this must run before any pick or draw. The old ones are disposed.
        if (pickBMP != null)
        {
            // resBMP is always created together with pickBMP, so a non-null pickBMP means both
            // exist.
            pickBMP.Dispose();
            resBMP.Dispose();
        }
        pickBMP = new Bitmap(pictPicker.Width, pictPicker.Height);
        resBMP = new Bitmap(pictResult.Width, pictResult.Height);

        // The chart is redrawn because the hue and shade ranges are spread over the new width and
        // height.
        DrawPicker();
        DrawResult();
    }

    /*
     *      Reset()メソッド
     *      
     *      明暗を明るくし、色を黒に戻す
     *  
     */
    public void Reset()
    { 
        // Back in light mode y sets saturation, and Resize then repaints both boxes, the result
        // box in black.
        dark = false;
        result = Color.Black;
        this.Resize();

    }


    /*
     *      DrawPicker()メソッド
     *      
     *      用途:
     *           カラーピッカーを書きます
     *           
     *      処理内容
     *          このメソッドではPictureBoxに表示するビットマップ画像を生成し、pictPickerで描画する。
     *          pictPickerの縦横の長さでループを回し、横は継続的に、縦は実効Pictureboxの高さ分だけ、
     *          CalcColorで得られた色を塗っていく。
     *          
     *  
     */
    private void DrawPicker()
    {
        //pickBMPに色を一つづつ塗っていきます
        //pictPickerの横幅、縦幅でループ
        try
        {
            // Each pixel costs one CalcColor call and one SetPixel, so drawing time grows with the
            // bitmap area.
            for (int x = 0; x < pickBMP.Width; x++)
            {
                for (int y = 0; y < pickBMP.Height; y++)
                {
                    Color c;
                    //塗りたい座標
                    Point target = new Point(x, y);

                    //ビットマップのx,yの座標の色を出力させる
                    c = CalcColor(target);
                    //pickBMPピクセルに色を一つづつ塗ってく
                    pickBMP.SetPixel(x, y, c);
                }
            }
            //pickBMPピクセルに塗られた色を描画する
            pictPicker.Image = pickBMP;
        }
        catch (Exception e)
        {

            // A failure is reported in a message box instead of being thrown to the caller.
            MessageBox.Show(e.ToString());
        }
    }

    /*
     *      DrawResult()メソッド
     *      
     *      用途:
     *          PictureBoxに現在取得した色を表示します。
     *      処理:
     *          resultの色を元に、resBMPを塗りつぶす
     *  
     */
    private void DrawResult()
    {
        try
        {
            // resBMP is reused on every call.
            Graphics g = Graphics.FromImage(resBMP);

            //g.ClearではresBMPが色resultで塗りつぶされる
            g.Clear(result);
            g.Dispose();

            pictResult.Image = resBMP;
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.ToString());
        }
    }

    /*
     *      CalcColor()メソッド
     *      
     *      入力内容
     *          target :ターゲットとなるポイント（Pictureboxに相対的な座標）
     *          
     *      出力
     *          対象の座標の色を計算し、出力する。
     *  
     */
    private Color CalcColor(Point target)
    {
        double[] r = new double[3];
        double pSat, pVal, p, q, t, H, position;

        //Pictureboxに表示する色相環全体をPictureboxの要素数で除算し、
        //色を塗る座標が入力された時、その座標が360度の円の何度あたりの位置にいるかを描く

        double x = target.X;
        // position runs from 0 at the left edge to just under 360 at the right, since x stays
        // below the width.
        position = x / pickBMP.Width * 360;

        // Dark mode keeps full saturation and darkens toward the top (value = y / height, so y = 0
        // is black); light mode keeps full brightness and fades toward white at the top
        // (saturation = y / height).
        if (dark)
        {
            pSat = 1;
            double y = target.Y;
            pVal = y / pickBMP.Height;
        }
        else
        {
            double y = target.Y;
            pSat = y / pickBMP.Height;
            pVal = 1;
        }



        //色相環 
        //入力に対し、pictHeightで除算された数は1未満になる。
        H = Math.Floor(position / 60);

        // t is the fraction within the 60-degree sector, flipped to 1 - t in even sectors so that
        // the single value q is the channel that rises across even sectors and falls across odd
        // ones.
        t = position / 60.0 - H;
        if ((int)H % 2 == 0)
            t = 1 - t;

        // Example in light mode at a quarter of the width and half the height: position 90, H 1, t
        // 0.5 left unflipped, pSat 0.5, pVal 1, so q is 0.75, p is 0.5 and case 1 yields RGB 191,
        // 255, 128.
        q = (1 - t * pSat) * pVal;

        p = (1 - pSat) * pVal;

        // H is 0 to 5 for points inside the bitmap; any other value matches no case and leaves all
        // three channels at 0, giving black.
        switch ((int)H)
        {
            case 0:
                r[0] = pVal;
                r[1] = q;
                r[2] = p;

                break;

            case 1:
                r[0] = q;
                r[1] = pVal;
                r[2] = p;

                break;

            case 2:
                r[0] = p;
                r[1] = pVal;
                r[2] = q;

                break;

            case 3:
                r[0] = p;
                r[1] = q;
                r[2] = pVal;

                break;

            case 4:
                r[0] = q;
                r[1] = p;
                r[2] = pVal;

                break;

            case 5:
                r[0] = pVal;
                r[1] = p;
                r[2] = q;

                break;
        }




        // Each 0 to 1 channel is scaled to 0 to 255; Convert.ToInt32 rounds halves to the even
        // integer, so 127.5 becomes 128.
        return Color.FromArgb(

            Convert.ToInt32(r[0] * 255),
            Convert.ToInt32(r[1] * 255),
            Convert.ToInt32(r[2] * 255)
        );
    }

    /* 
     *      EventHandler
     *      pictPicker, pictResultにおけるMouseClick, MouseDoubleClickが起こったときに動く内蔵メソッド。
     *      
     */
    /*
     *      pictPicker_MouseClick
     *      
     *      pictPickerをクリックされると発動
     *      クリックされた座標をPoint targetに渡し、CalcColorでターゲットの色を計算し、DrawResultで色表示
     *      
     */
    private void pictPicker_MouseClick(object sender, MouseEventArgs e)
    {
        //クリックされた座標
        Point target = new Point(
            e.X, e.Y
            );

        // e.X and e.Y line up with pickBMP pixels only while the bitmap still has the control's
        // size, that is, once Resize has run since the last size change.
        result = CalcColor(target);

        DrawResult();
    }

    /*
     *      pictPicker_MouseDoubleClick
     *      
     *      pictPickerがダブルクリックされると、カラーピッカーの明暗を切り替えて再描画する
     *      
     */
    private void pictPicker_MouseDoubleClick(object sender, MouseEventArgs e)
    {
        // Only the chart is redrawn; result and the result box keep the colour already picked.
        if (dark)
        {
            dark = false;
        }
        else
        {
            dark = true;
        }


        DrawPicker();
    }

    /*
     *      pictResult_MouseDoubleClick
     *      
     *      pictResultが二回クリックされると、実行する
     *      色を黒に戻し、PictureBoxに色を再描画
     *  
     */
    private void pictResult_MouseDoubleClick(object sender, MouseEventArgs e)
    {
        // Clears the choice to black without touching the chart mode.
        result = Color.Black;
        DrawResult();
    }

}
