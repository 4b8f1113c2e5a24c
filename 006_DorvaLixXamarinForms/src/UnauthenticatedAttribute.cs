/*
 * A marker attribute for classes that carries no data.
 */
using System;

namespace DorvaLix.Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Class)]
    public class UnauthenticatedAttribute : Attribute
    {
    }
}
