/// <summary>
/// One bar of a horizontal bar graph: its value, label, and the object it stands for (Tag),
/// which mouseover handlers read back.
/// </summary>
public class BarGraphDataPoint
{
    public object Tag;
    public int Value;
    public string Label = "";
    public BitmapFontType LabelFont;
    public float LabelFontSize;
    public GameImage LineImage;
}
