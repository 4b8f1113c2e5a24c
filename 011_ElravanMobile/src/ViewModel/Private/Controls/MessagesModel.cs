/*
 * Holds the messages for one message area and lets the user dismiss them one at a time.
 * GetMessages replaces the list with a fresh query for the current user, time and app version, and
 * HasMessages tracks whether anything is left to show. DismissMessageCommand logs and removes the
 * first message each time it runs.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLix.Core;
using DorvaLix.Core.ViewModels;
using DorvaLix.Xamarin.Forms.Model;
using Elravan.API.Data.Communication;
using Elravan.API.Search;
using Elravan.Couchbase;
using Xamarin.Essentials;

namespace Elravan.Mobile.ViewModel.Private.Controls
{
    public class MessagesModel : CollectionViewModel<IMessage>
    {
        #region Fields

        private bool _hasMessages;

        #endregion Fields


        #region Constructors

        public MessagesModel() : base(new CommandCreator())
        {
            Items = new ObservableCollectionExtended<IMessage>();
            DismissMessageCommand = new CommandCreator().CreateCommand(DismissMessage);
        }

        #endregion Constructors


        #region Properties

        public ICommand DismissMessageCommand { get; private set; }

        public bool HasMessages 
        {
            get { return _hasMessages; }
            set
            {
                SetProperty(ref _hasMessages, value);
            }
        }

        #endregion Properties


        #region Methods

        public async Task<Boolean> GetMessages(Elravan.API.Data.Communication.MessageAreas area)
        {
            // Both StartDate and EndDate are the current moment, and the app's version string is
            // part of the search.
            var search = new MessageSearchOptions()
            {
                UserId = Database.Current.UserId,
                Area = area,
                StartDate = DateTimeOffset.Now,
                EndDate = DateTimeOffset.Now,
                Version = AppInfo.VersionString
            };

            // The list is emptied before the query, so a failed or empty search leaves no earlier
            // messages and HasMessages false.
            HasMessages = false;
            Items.Clear();
            var results = await Database.Current.Core.FindMessagesAsync(search);

            // Returns true only when at least one message was found and added.
            if (results.Count > 0)
            {
                HasMessages = true;

                foreach (var msg in results)
                {
                    Items.Add(msg);
                }

                return true;
            }

            return false;
        }

        private void DismissMessage()
        {
            // Always acts on the first message in Items, not on a command parameter.
            var message = Items[0];

            Database.Current.Core.LogMessage(message, true);

            Items.Remove(message);

            // Example: dismissing one of two messages leaves one and HasMessages stays true;
            // dismissing the last sets it false.
            HasMessages = Items.Count > 0;
        }

        #endregion Methods
    }
}
