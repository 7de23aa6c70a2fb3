/*
 * Minimal view handler whose visibility binding is named by the lambda () =>
 * ExampleView.IsVisible; OnBackButton always returns true.
 */
using System;
using System.Linq.Expressions;
using Assets.Scripts.View.Handler;

public class ExampleViewHandler : AbstractViewHandler<ExampleViewHandler>
{
    protected override Expression<Func<object>> propertyExpression
    {
        get { return () => ExampleView.IsVisible; }
    }

    public override bool OnBackButton()
    {
        return true;
    }

    private class ExampleView
    {
        public static object IsVisible;
    }
}
