namespace A
{
	internal static class KQ { public static string A(int n) { return n.ToString(); } }
}
