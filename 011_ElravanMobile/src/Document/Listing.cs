/*
 * Makes directory listings platform-aware in three ways. GetPhone shortens phone numbers, and
 * GetActionsAsync loads the listing's actions from the local Couchbase database. PreRender can
 * attach a row of status glyphs under the phone number.
 */
using System;
using System.Text;
using Elravan.API.Data;
using Elravan.API.EBook;
using Elravan.Document;
using Elravan.Document.Drawing;
using Colors = Elravan.Document.Colors;
using Elravan.Document.Interaction;
using System.Threading.Tasks;
using System.IO;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using DorvaLix.Core;

namespace Elravan.Mobile.Document
{
    public class Listing : Elravan.Document.Listing
    {
        public Listing(Elravan.Document.Document document, IDirectory item, IDirectoryGroup group, Elravan.Document.City parent)
            : base(document, item, group, parent)
        {
        }

        /// <summary>
        /// Single-column (list) builds show the number unchanged. Other formats drop the parent city's
        /// area code and the separator after it when a number longer than 8 starts with that code.
        /// A city without an area code leaves the number whole.
        /// </summary>
        protected override string GetPhone(Elravan.Document.Document doc, string phone)
        {
            // Example: with city area code "555", a non-list book turns "555 123 4567" (12
            // characters) into "123 4567". The +1 skips the single character that follows the
            // code.
            if (doc.Setup.Format == BookFormats.List)
                return phone;

            if (!String.IsNullOrWhiteSpace(phone) && phone.Length > 8)
            {
                // No parent, or a parent whose data item is not an ICity, leaves the number
                // unchanged.
                ICity city = this.Parent?.DataItem as ICity;
                if (city != null)
                {
                    if (!String.IsNullOrEmpty(city.AreaCode) && phone.StartsWith(city.AreaCode))
                        return phone.Substring(city.AreaCode.Length + 1);
                }
            }
            return phone;
        }

        public async override Task<ActionItemList> GetActionsAsync(Elravan.Document.Document document)
        {
            // Reloads the full directory record by id. The city is fetched only when CityGuid has
            // a value, and otherwise null is passed on. ConfigureAwait(false) lets the
            // continuations run off the calling context.
            var directory = (Couchbase.Data.Directory)await Couchbase.Database.Current.EBook.GetListingAsync(this.DataItemId).ConfigureAwait(false);
            ICity city = null;
            if (directory.CityGuid != null)
                city = await Couchbase.Database.Current.EBook.GetCityAsync(directory.CityGuid.Value).ConfigureAwait(false);
            return await directory.GetActionsAsync(city, Couchbase.Database.Current.User, Couchbase.Database.Current.Core).ConfigureAwait(false);
        }

        protected override void PreRender(DocumentRenderer renderer)
        {
            base.PreRender(renderer);

            if (renderer.Document.Setup.ShowListingIcons)
            {
                // PreRender does not wait for this task, so the glyph text box is added whenever
                // the database lookup completes.
                Task.Run(async () =>
                {
                    var directoryInfo = await ((IDatabaseEBook)renderer.Document.Database).GetDirectoryInfoAsync(DataItem);
                    // Requires both info for the listing and an existing phone text box, because
                    // the glyphs are positioned from _phone.
                    if (directoryInfo.IsEmpty == false && _phone != null)
                    {
                        StringBuilder icons = new StringBuilder();
                        // Each flag that is set contributes one glyph from the icon font, with a
                        // space as the token separator.
                        if (directoryInfo.IsFavorite)
                            icons.AppendToken("\uf005", ' ');
                        if (directoryInfo.HasNotes)
                            icons.AppendToken("\uf304", ' ');
                        if (directoryInfo.HasContacts)
                            icons.AppendToken("\uf2b9", ' ');
                        TextBox text = this.AddText(renderer.Document, icons.ToString(), renderer.Document.Setup.FontIcon);
                        // The glyph box sits directly under the phone box with the same left and
                        // width, right-aligned, so it lines up with the number's right edge.
                        text.Left = _phone.Left;
                        text.Width = _phone.Width;
                        text.Top = _phone.Top + _phone.Height;
                        text.HorizontalAlignment = HorizontalAlignments.Right;
                        text.TextColor = Colors.Important;
                    }
                });
            }
        }

    }
}
