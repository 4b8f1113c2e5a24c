/*
 * Wraps the Thumbs list of page thumbnails. SetDataSource fills the list, and tapping an item
 * raises PageSelected with the tapped page through ItemTappedCommand, which the constructor builds
 * and gives to Thumbs.
 */
using System;
using System.Collections.Generic;
using Elravan.Mobile.Document;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elravan.Mobile.View.Private.BookHelpers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookThumbnailView : ContentView
    {
        Command ItemTappedCommand { get; }

        public event PageSelectedEventHandler PageSelected;

        public BookThumbnailView()
        {
            InitializeComponent();

            ItemTappedCommand = new Command((item) =>
            {
                // An item that is not a Elravan.Mobile.Document.Page gives a null Page in the
                // event args.
                PageSelected?.Invoke(this, new PageSelectedEventArgs { Page = item as Elravan.Mobile.Document.Page });
            });
            Thumbs.ItemTappedCommand = ItemTappedCommand;
        }

        /// <summary>
        /// The list is passed to Thumbs as its items source.
        /// </summary>
        public void SetDataSource(List<Elravan.Document.Page> pages)
        {
            Thumbs.ItemsSource = pages;
        }
    }

    public class PageSelectedEventArgs : EventArgs
    {
        public Elravan.Mobile.Document.Page Page { get; set; }
    }
}
