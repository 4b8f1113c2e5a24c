/*
 * Defines a user's volume entry with its volume name, book year, quantity, title, recency,
 * grace-period end and in-use flag, plus audit fields. The descriptive values are stored in
 * private fields and assigned through the inherited SetProperty helper. UserId, RowId and the
 * create and modify audit properties are plain auto-properties that bypass it.
 */
using DorvaLix.Core;
using Elravan.API.Data.User;
using System;

namespace Elravan.API.Security
{
    /// <summary>
    /// Represents a row inside of the User-Volume table
    /// </summary>
    public class UserVolume : BindableBase, IUserVolume
    {
        private string _volume;
        /// <summary>
        /// BookYear is the key User.HighestVolume sorts on to pick the newest volume.
        /// </summary>
        private int _bookYear, _quantity;
        private string _title;
        private bool _isMostRecent;
        /// <summary>
        /// Null means no grace-period end has been set.
        /// </summary>
        private Nullable<DateTimeOffset> _gracePeriodEnd;
        private bool _isInUse;
        /// <summary>
        /// This is a plain auto-property, so assigning it does not go through SetProperty like the
        /// fields above.
        /// </summary>
        public Guid UserId { get; set; }
        public string Volume
        {
            get { return _volume; }
            set { SetProperty(ref _volume, value); }
        }

        public int Quantity
        {
            get { return _quantity; }
            set { SetProperty(ref _quantity, value); }
        }

        public int BookYear
        {
            get { return _bookYear; }
            set { SetProperty(ref _bookYear, value); }
        }

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public bool IsMostRecent
        {
            get { return _isMostRecent; }
            set { SetProperty(ref _isMostRecent, value); }
        }

        public Nullable<DateTimeOffset> GracePeriodEnd
        {
            get { return _gracePeriodEnd; }
            set { SetProperty(ref _gracePeriodEnd, value); }
        }

        public bool IsInUse
        {
            get { return _isInUse; }
            set { SetProperty(ref _isInUse, value); }
        }

        /// <summary>
        /// These audit properties likewise skip SetProperty; only the fields declared at the top of
        /// the class use it.
        /// </summary>
        public Guid RowId { get; set; }

        public DateTimeOffset CreateDate { get; set; }

        public Guid CreateUserId { get; set; }

        public Nullable<DateTimeOffset> ModifyDate { get; set; }

        public Nullable<Guid> ModifyUserId { get; set; }
    }
}
