/// <summary>
/// Basically like the ref keyword, but more deliberate
/// </summary>
public class RefInt
{
    public int i;
    public RefInt(int value)
    {
        i = value;
    }
}
