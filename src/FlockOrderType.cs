/// <summary>
/// Kinds of flock order; Length counts them and sizes lookup arrays.
/// </summary>
public enum FlockOrderType
{
	None,
	Move,
	Attack,
	Length
}
