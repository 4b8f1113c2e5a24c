/*
 * Icon constants and a view model contract that lists actions with a flag for whether they are
 * displayed.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using DorvaLix.Core;
using DorvaLix.Core.ViewModels;

namespace Elravan.API.Models
{
    /// <summary>
    /// Elravan.API.Data.User and Elravan.API.ServiceLayer also declare a class named Consts, so
    /// code importing two of these namespaces must qualify the name.
    /// </summary>
    public static class Consts
    {
        public const string EditIcon = "\uF044";

        public const string DeleteIcon = "\uF057";
    }

    public interface IActionsViewModel : INotifyPropertyChanged
    {
        ObservableCollection<ActionItem> Actions { get; }
        Boolean AreActionsDisplayed { get; set; }
    }
}
