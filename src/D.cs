/*
 * Dialog and Assert accept their arguments and return without acting on them.
 */
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class D
{
	public static void Dialog(string title, string message, string ok = "Ok")
	{
	}

	public static void Assert(bool condition, string message)
	{
	}
}
