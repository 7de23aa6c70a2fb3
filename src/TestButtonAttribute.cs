using System;

/// <summary>
/// Marks a tk2dUIItem field as a test button: Label is its caption, Method the name of the method
/// it runs and Order its place among the test buttons. isActiveInEditor keeps it on in the editor.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class TestButtonAttribute : Attribute
{
	public readonly string Label;
	public readonly string Method;
	public readonly int Order;
	public bool isActiveInEditor;

	public TestButtonAttribute(string label, string method, int order)
	{
		Label = label;
		Method = method;
		Order = order;
	}
}
