using MeldeFen.TK2DEasyBinding.MonoView;

namespace Assets.Scripts.View
{
	public static class Views
	{
		/// <summary>
		/// The same view as AbstractMonoView&lt;T&gt;.Instance, inactive views included.
		/// </summary>
		public static T Get<T>() where T : AbstractMonoView<T>
		{
			return AbstractMonoView<T>.Instance;
		}
	}
}
