/*
 * Loads the current user's ads from the member API into the bound item collection, or sets an
 * error message when none come back. The constructor stores the request details and wires
 * GetItemsCommand to GetItems. Each run builds a fresh collection, sends one request, and then
 * either fills the collection or sets ErrorMessage according to the response code. Any exception
 * thrown along the way is passed to SetError.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLix.CMS.API;
using DorvaLix.Core;
using DorvaLix.Core.ViewModels;
using Elravan.API.Generic;
using Elravan.API.ServiceLayer;

namespace Elravan.API.Models.Account
{
    public class MyAdsModel: CollectionViewModel<Directory>
    {
        private string _notConnectedMessage;

        public MyAdsModel(
            Guid userId,
            PlatformCodes platformCode,
            Uri apiEndpoint,
            ICommandCreator creator,
            IMessageDisplay messageDisplay)
            : base(creator)
        {
            UserId = userId;
            PlatformCode = platformCode;
            ApiEndpoint = apiEndpoint;
            MessageDisplay = messageDisplay;
            NeedsConnectivity = true;
            Title = Resources.MyAds_Title;
            IsConnected = true;
            NotConnectedMessage = Resources.MyAds_NotConnectedMessage;
            // Calls GetItems with its defaults, so each run starts from an empty collection.
            GetItemsCommand = creator.CreateCommand(
                async () =>
                    {
                        await GetItems();
                   });
        }
        public Guid UserId { get; }
        public Uri ApiEndpoint { get; set; }
        public PlatformCodes PlatformCode { get; set; }
        /// <summary>
        /// This class never assigns it, so whatever the caller sets is what each load passes to
        /// MemberHttpClient.
        /// </summary>
        public HttpClient Client { get; set; }
        private IMessageDisplay MessageDisplay { get; }
        public string NotConnectedMessage
        {
            get => _notConnectedMessage;
            set => SetProperty(ref _notConnectedMessage, value);
        }
        public ICommand GetItemsCommand { get; }
        protected override async Task GetItems(bool clearAll = true, bool insertNotAppend = false)
        {
            try
            {
                // The collection is replaced before the request, so an error or empty result
                // leaves the list empty rather than still showing earlier ads.
                Items = new ObservableCollectionExtended<Directory>();
                // A null ApiEndpoint throws a NullReferenceException here, which the catch below
                // handles.
                var client = new MemberHttpClient(ApiEndpoint.AbsoluteUri, Client);
                var getLatestRequest = new RequestBase()
                {
                    UserId = UserId,
                    PlatformCode = PlatformCode,
                    Version = ApiVersions.March_2020,
                };
                var response = await client.GetMyAds(getLatestRequest);
                // Case order does not matter in a C# switch, so OK is still matched even though it
                // comes after default.
                switch (response.ResponseCode)
                {
                    case ApiResonseCode.Error:
                        SetError(response.Error);
                        break;
                    case ApiResonseCode.AuthFailure:
                        ErrorMessage = Resources.StaffApi_AuthFailure;
                        break;
                    default:
                        ErrorMessage = response.Message;
                        break;
                    case ApiResonseCode.OK:
                        if (response.Items.Count == 0)
                        {
                            ErrorMessage = Resources.MyAds_NoAds;
                        }
                        else
                        {
                            foreach (var item in response.Items)
                            {
                                Items.Add(item);
                            }
                        }
                        break;
                }
            }
            catch (Exception exception)
            {
                // Any exception from building the client or awaiting the request ends here and
                // goes to the same SetError used for an API error.
                SetError(exception);
            }
        }
    }
}
