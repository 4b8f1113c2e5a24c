/*
 * Shared string constants: a token name, lowercase controller names each followed by its action
 * names, and uppercase e-mail template tags. Because they are public const fields, their values
 * are compiled into each assembly that uses them, so changing one needs those assemblies rebuilt.
 */
using System;
using DorvaLix.Core;

namespace Elravan.API.ServiceLayer
{
    public static class Consts
    {
        /// <summary>
        /// TokenName is a GUID-formatted literal held as text, not as a Guid value.
        /// </summary>
        public const String TokenName = "4E81F7B8-5653-41F7-8C24-3FABEEC5F7DB";

        public const String MemberController = "member";

        public const String MemberController_Authorize = "authorizerb";

        public const String MemberController_GetUser = "getuser";

        public const String MemberController_MyAds = "myads";

        public const String MemberController_EmailExists = "exists";

        public const String MemberController_CreateAccount = "create";

        public const String OfficeStaffController = "staff";

        public const String OfficeStaff_SupplyEBook_Initialize = "supply_init";

        public const String OfficeStaff_SupplyEBook_Save = "supply_save";

        public const String OfficeStaff_SupplyEBook_Verify = "supply_verify";

        public const String OfficeStaff_AccountDetails = "account_details";

        public const String OfficeStaff_AccountProvision = "supply_provision";

        public const String BookDataController = "book";

        public const String BookData_GetListing = "get_listing";

        public const String NotesContactsController = "notes";

        public const String InvoicesController = "invoices";

        /// <summary>
        /// The e-mail template tags are uppercase, like the user type tags in
        /// Elravan.API.Data.User.Consts.
        /// </summary>
        public const String UserVerificationEmailTemplateTag = "USRVERIFY";

        public const String BookSignupEmailTemplateTag = "EBOOK_SIGNUP";

        public const String PasswordResetEmailTemplateTag = "PWDRESET";
    }
}
