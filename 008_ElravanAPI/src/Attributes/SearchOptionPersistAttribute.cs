/*
 * Marker attribute for properties; it carries no data or behavior.
 */
using System;

namespace Elravan.API.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class SearchOptionPersistAttribute : Attribute
    {
    }
}
