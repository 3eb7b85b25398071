/*
 * Turns a tree of OneBox objects into flat serializable records that refer to parents and children
 * by id instead of by reference, and limits reading such data back to the types a save contains.
 * SaveData holds one SaveBox per source box in the same order, plus an optional path. Arrow
 * points, offsets and placeCenter are not copied, only identity, links, direction, rectangle, text
 * and styling.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;

[Serializable]
class SaveBox
{
    public int parentID;
    public int[] childLU_ID;
    public int[] childRD_ID;
    public int id;
    public sbyte direction;
    public Rectangle place;
    public string text;
    public string fontName;
    public float fontSize;
    public Color fontColor;
    public Color boxColor;
    public float boxBarWidth;
    public int childNumber;

    public SaveBox(OneBox source)
    {
        this.id = source.id;
        // A box with id 0 is taken as the root and keeps parentID 0; every other box must have a
        // non-null parent.
        if (this.id != 0)
        {
            this.parentID = source.parent.id;
        }
        {
            OneBox[] tmp = source.childLU;
            int n = tmp.Length;
            this.childLU_ID = new int[n];
            // Child ids keep the order of each list, so the layout order on each side survives the
            // save.
            for (int i = 0; i < n; ++i)
            {
                this.childLU_ID[i] = tmp[i].id;
            }
        }
        {
            OneBox[] tmp = source.childRD;
            int n = tmp.Length;
            this.childRD_ID = new int[n];
            for (int i = 0; i < n; ++i)
            {
                this.childRD_ID[i] = tmp[i].id;
            }
        }

        this.direction = source.direction;
        this.place = source.place;
        this.text = source.text;
        this.fontName = source.fontName;
        this.fontSize = source.fontSize;
        this.fontColor = source.fontColor;
        this.boxColor = source.boxColor;
        this.boxBarWidth = source.boxBarWidth;
        this.childNumber = source.childNumber;
    }
}

[Serializable]
class SaveData
{
    public string savePath;
    public SaveBox[] saveBoxes;

    public SaveData() { }

    public SaveData(OneBox[] source)
    {
        int n = source.Length;
        this.saveBoxes = new SaveBox[n];
        for (int i = 0; i < source.Length; ++i)
        {
            this.saveBoxes[i] = new SaveBox(source[i]);
        }
    }

    public SaveData(string path, OneBox[] source)
    {
        this.savePath = path;
        int n = source.Length;
        this.saveBoxes = new SaveBox[n];
        for (int i = 0; i < source.Length; ++i)
        {
            this.saveBoxes[i] = new SaveBox(source[i]);
        }
    }
}

/// <summary>
/// Lets a chart file name only the types that a save holds, so that reading a file builds no
/// other type. Any other name stops the read with a SerializationException.
/// </summary>
sealed class SaveDataBinder : SerializationBinder
{
    public override Type BindToType(string assemblyName, string typeName)
    {
        // Rectangle and Color are allowed because SaveBox fields hold them; only the full type
        // name is compared, and the assembly name is ignored.
        foreach (Type type in new Type[] { typeof(SaveData), typeof(SaveBox), typeof(Rectangle), typeof(Color) })
        {
            if (type.FullName == typeName)
            {
                return type;
            }
        }
        throw new SerializationException("A chart file does not hold the type " + typeName + ".");
    }
}
