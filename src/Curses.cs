/// <summary>
/// Bit flags for MoverController's curses.
/// </summary>
[System.Flags]
public enum Curses
{
	None = 0,
	InvertedControl = 1,
	SlowControl = 2
}
