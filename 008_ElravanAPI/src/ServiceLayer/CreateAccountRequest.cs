using System;
using Elravan.API.Data.User;
using Elravan.API.Generic;

namespace Elravan.API.ServiceLayer
{
    /// <summary>
    /// A new member account, either for a new firm (the company fields) or joining the firm of
    /// AdminEmail or FirmGuid.
    /// </summary>
    public class CreateAccountRequest : RequestBase
    {
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhoneNumber { get; set; }
        public string JobTitle { get; set; }
        public string Password { get; set; }
        public string CompanyName { get; set; }
        public string StreetAddress { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public UserType UserType { get; set; }
        public string AdminEmail { get; set; }
        public Guid? FirmGuid { get; set; }
        public VerificationTypes VerificationType { get; set; }
    }
}
