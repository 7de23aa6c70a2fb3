/*
 * Adds view operations to the binding interface, each finding its target by a property expression:
 * open, close, get a transform, read a value and set a one-time click action.
 */
using System;
using System.Linq.Expressions;
using Assets.TK2DEasyBinding.Bindings;
using UnityEngine;

namespace Assets.TK2DEasyBinding.Core
{
    public partial interface IBinding
    {
	    void Open<T>(Expression<Func<T>> propertyExpression);
	    void Close<T>(Expression<Func<T>> propertyExpression);
        Transform Transform<T>(Expression<Func<T>> propertyExpression);
        ReturnType Value<ReturnType>(Expression<Func<object>> propertyExpression);
        void SetOnClickOnce<T>(Expression<Func<T>> propertyExpression, Action action);
    }
}
