namespace Assets.Scripts.View.Attribute
{
	/// <summary>
	/// Names the binding key class a view handler drives, e.g. [BindingValue("PauseView")].
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.Class)]
	public class BindingValueAttribute : System.Attribute
	{
		public readonly string Value;

		public BindingValueAttribute(string value)
		{
			Value = value;
		}
	}
}
