/// <summary>
/// Carries no fields or behaviour; its constructor takes no arguments and does nothing.
/// </summary>
internal class Favorites
{
	public Favorites()
	{
	}
}
