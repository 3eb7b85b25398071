/*
 * Models one box of a branching chart as a tree node whose children sit in two ordered lists,
 * childLU and childRD, with a direction code, a rectangle and an arrow running from arrowApex to
 * arrowRoot at the box. Direction codes are the characters 'N', 'L', 'R', 'U' and 'D' stored as
 * sbyte values. Layout goes in steps: CopyApexOffset gives each child its distance along the
 * parent's line, CalcApex turns that distance and the parent's direction into the child's apex,
 * and CalcPlace turns the box's own direction and arrowOffset into arrowRoot, place and
 * placeCenter. ChildNum separately recounts descendants.
 */
using System;
using System.Drawing;

class OneBox
{
    public OneBox parent;
    public OneBox[] childLU;
    public OneBox[] childRD;
    public int id;
    /// <summary>
    /// Holds the character code of 'N', 'L', 'R', 'U' or 'D'; the switches compare against those
    /// codes, so any other value matches no layout case.
    /// </summary>
    public sbyte direction;
    public Rectangle place;
    public PointF placeCenter;
    public PointF arrowRoot;
    public PointF arrowApex;
    public float arrowOffset;
    public float apexForeOffset;
    public float apexBackOffset;
    /// <summary>
    /// Distance from the parent's apex along the parent's line, filled by the parent's
    /// CopyApexOffset; apexForeOffset and apexBackOffset are read there and in CalcApex and must be
    /// set before those run.
    /// </summary>
    public float apexBeforeOffset;
    public string text;
    public string fontName;
    public float fontSize;
    public Color fontColor;
    public Color boxColor;
    public float boxBarWidth;
    public int childNumber;

    //中心となる要素を作る場合
    public OneBox(PointF Center, int newID, string fName, float fSize, Color fColor, float bWid, Color bColor)
    {
        this.text = null;
        this.id = newID;
        this.fontName = fName;
        this.fontSize = fSize;
        this.fontColor = fColor;
        this.boxColor = bColor;
        this.boxBarWidth = bWid;
        this.childNumber = 1;
        // 'N' matches no case in CalcPlace, CalcApex or CopyApexOffset, so the root keeps the
        // place set here and its first child on each side gets a before-offset of 0.
        this.direction = (sbyte)'N';
        // The 100 by 38 box has its apex at its left edge midpoint, 50 left of Center, so Center
        // ends up as the box centre: Center (400, 300) gives place (350, 281, 100, 38).
        this.arrowApex = new PointF(Center.X - 50, Center.Y);
        this.place.X = Convert.ToInt32(this.arrowApex.X);
        this.place.Y = Convert.ToInt32(this.arrowApex.Y - 19);
        this.place.Width = 100;
        this.place.Height = 38;
        this.childLU = new OneBox[0];
        this.childRD = new OneBox[0];
        this.SetCenter();
    }

    //子要素を作る場合
    public OneBox(OneBox par, PointF apex, int newID, string fName, float fSize, Color fColor, float bWid, Color bColor)
    {
        this.id = newID;
        this.arrowApex = apex;
        this.parent = par;
        // This constructor appends to the parent's childLU regardless of how long either list is.
        int d = par.childLU.Length;
        Array.Resize(ref par.childLU, d + 1);
        this.parent.childLU[d] = this;
        this.childNumber = 0;
        this.text = null;
        this.fontName = fName;
        this.fontSize = fSize;
        this.fontColor = fColor;
        this.boxColor = bColor;
        this.boxBarWidth = bWid;
        this.place.Width = 100;
        this.place.Height = 38;
        //とりあえず 左に配置を決めうち
        this.direction = (sbyte)'L';
        // arrowOffset depends on the width, so the width is set first: 100 gives 110.
        this.arrowOffset = this.place.Width * 1.1F;
        //新しいフィールドを作成(子 追加時は０長さ）
        this.childLU = new OneBox[0];
        this.childRD = new OneBox[0];
        //配置を決定
        this.CalcPlace();
    }

    //ユーザーが子要素を追加する場合
    public OneBox(OneBox par, int newID, string text, string fName, float fSize, Color fColor, float bWid, Color bColor, int width, int height)
    {
        this.id = newID;
        this.parent = par;
        // The new box goes to the shorter side (childLU when equal), so causes alternate. A child
        // of an 'L' or 'R' box points 'U' or 'D'; a child of a 'U' or 'D' box points 'L' or 'R'.
        bool lu = par.childLU.Length <= par.childRD.Length;
        if (par.direction == (sbyte)'L' || par.direction == (sbyte)'R')
        {
            this.direction = lu ? (sbyte)'U' : (sbyte)'D';
        }
        else
        {
            this.direction = lu ? (sbyte)'L' : (sbyte)'R';
        }
        // Example: a parent with one childLU and no childRD gets this box in childRD, and the next
        // new box goes to childLU again because the lengths are then equal.
        if (lu)
        {
            Array.Resize(ref par.childLU, par.childLU.Length + 1);
            par.childLU[par.childLU.Length - 1] = this;
        }
        else
        {
            Array.Resize(ref par.childRD, par.childRD.Length + 1);
            par.childRD[par.childRD.Length - 1] = this;
        }
        this.childNumber = 0;
        this.text = text;
        this.fontName = fName;
        this.fontSize = fSize;
        this.fontColor = fColor;
        this.boxColor = bColor;
        this.boxBarWidth = bWid;
        // Size comes from the caller here and arrowOffset follows it, so width 80 gives 88.
        this.place.Width = width;
        this.place.Height = height;
        this.arrowOffset = this.place.Width * 1.1F;
        this.childLU = new OneBox[0];
        this.childRD = new OneBox[0];
        // The apex and place are set by the layout (ConsoleInfomation.CalcBoxPlace).
    }

    /// <summary>
    /// Leaves every field at its default, so childLU and childRD must be assigned before ChildNum
    /// or CopyApexOffset run.
    /// </summary>
    public OneBox()
    {

    }

    //各order毎の一箱辺りのApexのAfterOffset合計を求める   
    public void CopyApexOffset()
    {
        float offsetSum = 0;
        for (int i = 0; i < childLU.Length; ++i)
        {
            //初回はこのboxの射出位置からの射出線分のoffsetを取る
            if (i == 0)
            {
                //進行方向サイズが重要
                switch (this.direction)
                {
                    case (sbyte)'L':
                    case (sbyte)'R':
                        // The first child sits 0.6 of its size from the parent's apex; e.g. a
                        // 100-wide child of an 'L' parent gets 60, and a next child whose
                        // predecessor has back 20 and fore 30 gets 60 + 50 = 110.
                        offsetSum = this.childLU[0].place.Width * 0.6F;
                        break;
                    case (sbyte)'U':
                    case (sbyte)'D':
                        offsetSum = this.childLU[0].place.Height * 0.6F;
                        break;
                }
                childLU[0].apexBeforeOffset = offsetSum;
            }
            //二回目以降は
            else
            {
                //一つ前を参照
                offsetSum = (this.childLU[i - 1].apexBackOffset +
                    this.childLU[i - 1].apexForeOffset) + offsetSum;
                this.childLU[i].apexBeforeOffset = offsetSum;
            }
        }
        // The sum restarts at 0 because the childRD side is laid out independently of childLU.
        offsetSum = 0;
        for (int i = 0; i < childRD.Length; ++i)
        {
            if (i == 0)
            {
                //進行方向サイズが重要
                switch (this.direction)
                {
                    case (sbyte)'L':
                    case (sbyte)'R':
                        offsetSum = this.childRD[0].place.Width * 0.6F;
                        break;
                    case (sbyte)'U':
                    case (sbyte)'D':
                        offsetSum = this.childRD[0].place.Height * 0.6F;
                        break;
                }
                childRD[0].apexBeforeOffset = offsetSum;
            }
            //二回目以降は
            else
            {
                //一つ前を参照
                offsetSum = (this.childRD[i - 1].apexBackOffset +
                    this.childRD[i - 1].apexForeOffset) + offsetSum;
                this.childRD[i].apexBeforeOffset = offsetSum;
            }
        }
        return;
    }

    /*
     * この関数を呼ぶと自分より下に位置するboxの数を数え、
     * まちがっていたら正しい値を入れる
     */
    public int ChildNum()
    {
        //無条件に直下の子OneBoxの数は数える
        int count = this.childLU.Length + this.childRD.Length;

        //一層下へのチェックへ向かう
        for (int i = 0; i < this.childLU.Length; ++i)
        {
            // Each child's call returns its own descendant total and stores it; a root with two
            // children, one holding three leaves, gets 5, that child 3 and the leaves 0.
            count = this.childLU[i].ChildNum() + count;
        }

        for (int i = 0; i < this.childRD.Length; ++i)
        {
            //一層下へのチェックへ向かう
            count = this.childRD[i].ChildNum() + count;
        }

        this.childNumber = count;

        //再帰を終了し、親を一つ登る
        return count;
    }


    //
    //親の向きと自分のオフセットから矢印の頂点を求める
    public void CalcApex()
    {
        float tmp;
        OneBox p = parent;
        // Requires a non-null parent; the switch reads the parent's direction because the apex
        // lies on the parent's line.
        switch (p.direction)
        {
            case (int)'D':
                // For 'D' and 'U' the apex moves tmp vertically and tmp / tan 60° left, so tmp 60
                // moves it 60 down and about 34.6 left along a 60-degree slant.
                tmp = this.apexBeforeOffset + this.apexBackOffset;
                this.arrowApex.X = p.arrowApex.X -
                    Convert.ToSingle(tmp / Math.Tan(60.0 * (Math.PI / 180)));
                this.arrowApex.Y = this.parent.arrowApex.Y + tmp;
                break;
            // Screen y grows downward, so 'L' and 'R' change only x along the parent's horizontal
            // line.
            case (int)'L':
                this.arrowApex.X = p.arrowApex.X - this.apexBackOffset - this.apexBeforeOffset;
                //Y軸の計算は不要のはず
                this.arrowApex.Y = this.parent.arrowApex.Y;
                break;
            case (int)'R':
                this.arrowApex.X = p.arrowApex.X + this.apexBackOffset + this.apexBeforeOffset;
                //Y軸の計算は不要のはず
                this.arrowApex.Y = this.parent.arrowApex.Y;
                break;
            case (int)'U':
                tmp = this.apexBeforeOffset + this.apexBackOffset;
                this.arrowApex.X = p.arrowApex.X -
                    Convert.ToSingle(tmp / Math.Tan(60.0 * (Math.PI / 180)));
                // 'U' subtracts tmp, moving the apex up the screen; x still shifts left as for
                // 'D'.
                this.arrowApex.Y = this.parent.arrowApex.Y - tmp;
                break;
        }
    }

    //
    //座標初期化時に呼ばれ
    //directionに応じて矢印の根元と図形の位置を求める
    public void CalcPlace()
    {
        // Uses this box's own direction; a box with 'N' matches no case and keeps its place,
        // though its centre is still recomputed.
        switch (this.direction)
        {
            // 'D' and 'U' put the root arrowOffset away vertically and arrowOffset / tan 60° to
            // the left, then centre the box horizontally on it, below the root for 'D' and above
            // it for 'U'.
            case (int)'D':
                //突き出し方向
                this.arrowRoot.Y = this.arrowApex.Y + this.arrowOffset;
                //角度（本クラスでは６０度で決めうち）
                //ちなみに角度はmatlib等を使う場合ラジアン指定
                //Cなどでライブラリが無い場合は自分で係数変換
                this.arrowRoot.X = this.arrowApex.X -
                    Convert.ToSingle((this.arrowOffset) / Math.Tan(60.0 * (Math.PI / 180)));
                //点出し方向が分かるとX軸Y軸の計算はしやすい
                this.place.Y = Convert.ToInt32(this.arrowRoot.Y);
                //Markerの図形の始まりなので同時にXも決まる
                this.place.X = Convert.ToInt32(this.arrowRoot.X - this.place.Width * 0.5);
                break;
            // Example: apex (500, 300), width 100, height 38 and arrowOffset 110 give root (390,
            // 300) and place (290, 281), so the box's right edge meets the arrow root.
            case (int)'L':
                this.arrowRoot.Y = this.arrowApex.Y;
                this.arrowRoot.X = this.arrowApex.X - this.arrowOffset;
                this.place.Y = Convert.ToInt32(this.arrowRoot.Y - this.place.Height * 0.5);
                this.place.X = Convert.ToInt32(this.arrowRoot.X - this.place.Width);
                break;
            case (int)'R':
                //まずは矢印の頂点と根元の座標を計算
                this.arrowRoot.Y = this.arrowApex.Y;
                this.arrowRoot.X = this.arrowApex.X + this.arrowOffset;
                //四角の図形の始まりから
                //四角の始まり＝矢印の根元からその四角の高さの半分移動した位置
                //を引くとy座標が存在する点が表される
                this.place.Y = Convert.ToInt32(this.arrowRoot.Y - this.place.Height * 0.5);
                //X軸は矢印の根本と同じ位置
                this.place.X = Convert.ToInt32(this.arrowRoot.X);
                break;
            case (int)'U':
                //突き出し方向
                this.arrowRoot.Y = this.arrowApex.Y - this.arrowOffset;
                //角度（本クラスでは６０度で決めうち）
                //ちなみに角度はmatlib等を使う場合ラジアン指定
                //Cなどでライブラリが無い場合は自分で係数変換
                this.arrowRoot.X = this.arrowApex.X -
                    Convert.ToSingle((this.arrowOffset) / Math.Tan(60.0 * (Math.PI / 180)));
                //点出し方向が分かるとX軸Y軸の計算はしやすい
                this.place.Y = Convert.ToInt32(this.arrowRoot.Y - this.place.Height);
                //Markerの図形の始まりなので同時にXも決まる
                this.place.X = Convert.ToInt32(this.arrowRoot.X - this.place.Width * 0.5);
                break;
        }
        this.SetCenter();
    }

    //図形の中心部分を出す関数。
    //ルート座標の定義間違いに注意
    private void SetCenter()
    {
        // Float halves keep odd sizes exact: width 101 at X 10 gives a centre x of 60.5.
        float halfWidth = (float)(this.place.Width * 0.5);
        this.placeCenter.X = this.place.X + halfWidth;
        float halfHeight = (float)(this.place.Height * 0.5);
        this.placeCenter.Y = this.place.Y + halfHeight;
    }
}
