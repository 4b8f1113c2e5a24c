/*
 * Adds action buttons for a contact, in this order: Edit, Call Phone, Call Mobile, Email. Each
 * button carries a ContactActionItem that pairs the action with the contact. HasButtons tells
 * callers whether the phone, mobile or email button would appear; it does not consider Edit.
 */
using Xamarin.Forms;
using DorvaLix.Xamarin.Forms.Behaviors;
using Elravan.API.Data;
using Elravan.Couchbase;

namespace Elravan.Mobile.View.Private.Controls
{
    public class ContactActionButtons : ActionsControlBase<IContact>
    {
        protected override void CreateButtons(IContact contact)
        {
            // CanEdit is checked first, so the user's permission is still evaluated when
            // IncludeEdit is false.
            if (contact.CanEdit(Database.Current.User) && IncludeEdit)
            {
                CreateButton("\uf044", "Edit", null, new ContactActionItem()
                {
                    Action = ContactActions.Edit,
                    Contact = contact
                }, ActionButtonColors.Yellow);
            }

            // Whitespace-only values count as missing, so a phone of " " gives no button.
            if (string.IsNullOrWhiteSpace(contact.Phone) == false)
            {
                CreateButton("\uf095", "Call Phone", null, new ContactActionItem()
                {
                    Action = ContactActions.CallPhone,
                    Contact = contact
                }, ActionButtonColors.Green);
            }

            if (string.IsNullOrWhiteSpace(contact.MobilePhone) == false)
            {
                CreateButton("\uf3CD", "Call Mobile", null, new ContactActionItem()
                {
                    Action = ContactActions.CallMobile,
                    Contact = contact
                }, ActionButtonColors.Green);
            }

            if (string.IsNullOrWhiteSpace(contact.Email) == false)
            {
                CreateButton("\uf0e0", "Email", null, new ContactActionItem()
                {
                    Action = ContactActions.Email,
                    Contact = contact
                }, ActionButtonColors.Blue);
            }
        }
        /// <summary>
        /// A contact that only passes the edit check still returns false here. A contact with only
        /// an Email returns true at the third check.
        /// </summary>
        public static bool HasButtons(IContact contact)
        {
            if (contact == null)
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(contact.Phone) == false)
            {
                return true;
            }

            if (string.IsNullOrWhiteSpace(contact.MobilePhone) == false)
            {
                return true;
            }

            if (string.IsNullOrWhiteSpace(contact.Email) == false)
            {
                return true;
            }

            return false;
        }
    }
}
