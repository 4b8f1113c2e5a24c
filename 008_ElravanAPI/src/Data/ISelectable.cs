/*
 * Lets any object carry a selected-or-not flag through IsSelected.
 */
using System;

namespace Elravan.API.Data
{
    public interface ISelectable
    {
        Boolean IsSelected { get; set; }
    }
}
