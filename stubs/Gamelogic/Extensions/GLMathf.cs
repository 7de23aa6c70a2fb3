// Stand-in for Gamelogic Extensions' GLMathf: maths helpers missing from Mathf.
namespace Gamelogic.Extensions
{
	public static class GLMathf
	{
		/// <summary>The remainder of a / n in 0 .. n - 1 (for n &gt; 0), also for negative a: Mod(-1, 2) is 1.</summary>
		public static int Mod(int a, int n)
		{
			return (a % n + n) % n;
		}
	}
}
