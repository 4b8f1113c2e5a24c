/*
 * Wraps a user with volumes for binding. It exposes the user's name, email and activity dates
 * through null-safe getters, plus a flag for showing actions, and provides a reflection-based copy
 * of the base user fields. The getters read User each time and raise nothing themselves. After
 * changing User, or copying saved values onto it with Copy, SendUpdate must be called for views to
 * refresh.
 */
using System;
using System.Collections.ObjectModel;
using DorvaLix.Core;
using DorvaLix.Core.ViewModels;
using Elravan.API.Data;
using Elravan.API.Data.User;

namespace Elravan.API.Models.Account
{
    public class UserWrapper<V>:BindableCore, ISelectable, IActionsViewModel
        where V:IUserVolume
    {
        public ObservableCollection<ActionItem> Actions { get; } 
            = new ObservableCollection<ActionItem>();
        bool _areActionsDisplayed;
        public UserWrapper(IUserWithVolumes<V> user)
        {
            User = user;
        }

        /// <summary>
        /// Setting this raises no change notification, so call SendUpdate afterwards.
        /// </summary>
        public IUserWithVolumes<V> User { get; set; }
        /// <summary>
        /// Each of these reads through User with ?., so a null User yields null instead of
        /// throwing.
        /// </summary>
        public string LastName => User?.LastName;
        public string FirstName => User?.FirstName;
        public string Email => User?.Email;
        public DateTimeOffset? LastLoginDate => User?.LastLoginDate;
        public DateTimeOffset? LastActivityDate => User?.LastActivityDate;
        public bool AreActionsDisplayed
        {
            get => _areActionsDisplayed;
            set => SetProperty(ref _areActionsDisplayed, value);
        }
        public void SendUpdate()
        {
            OnPropertyChanged("LastName");
            OnPropertyChanged("FirstName");
            OnPropertyChanged("Email");
            OnPropertyChanged("LastLoginDate");
            OnPropertyChanged("LastActivityDate");
            // Views bound through User (User.WorkPhone and the like) read it again.
            OnPropertyChanged("User");
        }
    }

    public static class UserWrapper
    {
        /// <summary>
        /// Copies a saved user's own fields (those IUserBase declares) onto the user a wrapper
        /// shows, so the wrapper reads the saved values.
        /// </summary>
        public static void Copy(IUserBase source, IUserBase target)
        {
            // Copying an object onto itself would change nothing, so it returns early.
            if (ReferenceEquals(source, target))
                return;
            foreach (var property in typeof(IUserBase).GetProperties())
            {
                // Read-only properties are skipped, since SetValue on them would throw.
                if (property.CanWrite)
                    property.SetValue(target, property.GetValue(source));
            }
        }
    }
}
