/*
 * Edit form for a user card group's name and color, used to change an existing group and to create
 * a new one when none is given. The constructor loads the fields at once, and edits to either
 * field set IsModified. SaveItem validates and, only when something changed, creates or updates
 * the group and saves it through the Couchbase store. A new group is also added to the caller's
 * list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using DorvaLix.Core.DataAnnotations;
using Elravan.API.Data;
using Elravan.API.Exceptions;
using Elravan.Couchbase;
using Elravan.Couchbase.Data;

namespace Elravan.Mobile.ViewModel.Private.Editors
{
    public class UserGroupEditorModel : ItemViewModelBase<IUserCardGroup>
    {
        #region Fields

        /// <summary>
        /// Optional list owned by the caller; a newly created group is appended to it on save, an
        /// updated one is not.
        /// </summary>
        private readonly IList<IUserCardGroup> _listToSync;

        private string _groupName;
        private Colors _color;

        #endregion Fields


        #region Constructors

        public UserGroupEditorModel(IUserCardGroup group, IList<IUserCardGroup> listToSync = null) : base(group)
        {
            Title = Properties.Resources.UserGroupEditor_Title;

            Item = group;
            IsModal = true;

            _listToSync = listToSync;

            // The base does not load the item's values, so they (or, for a new group, the defaults:
            // empty name, gray) are set here.
            OnItemChanged();
        }

        #endregion Constructors


        #region Properties

        [Required(ErrorMessage = "Please enter a group name", AllowEmptyStrings = false)]
        [Display(Name = "Group Name", Prompt = "(enter the group's name)")]
        [StringLength(100, ErrorMessage = "Group name may be no longer than 100 characters.")]
        public string GroupName
        {
            get { return _groupName; }
            set
            {
                SetProperty(ref _groupName, value);
            }
        }

        [Display(Name = "Color", Prompt = "(select a color)")]
        [EnumList(typeof(Colors), ErrorMessage = "Please select a color.")]
        public Colors Color
        {
            get { return _color; }
            set
            {
                SetProperty(ref _color, value);
            }
        }

        #endregion Properties


        #region Methods

        protected override void OnItemChanged()
        {
            GroupName = Item?.GroupName;
            Color = Item?.Color ?? Colors.Gray;

            base.OnItemChanged();

            // Set even for a new group (after the base, which sets it from Item) so the form is
            // shown and can be saved before any group exists.
            HasItem = true;
        }

        /// <summary>
        /// When the group name or color is changed, this method marks the object as modified
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(GroupName) ||
                propertyName == nameof(Color))
            {
                IsModified = true;
            }
        }

        protected override async Task SaveItem()
        {
            if (!IsValid(out var results))
            {
                await new DorvaLix.Xamarin.Forms.Model.MessageDisplay().DisplayValidationResults(results, "Please Correct the Following");
                return;
            }
            // Without changes nothing is written, but the base save still runs.
            if (IsModified)
            {
                var isNew = false;
                var group = Item;

                if (group == null)
                {
                    var firmId = Database.Current.User?.FirmGuid;
                    // A new group needs the user's firm; without one, UserFirmNotSetException is
                    // thrown out of SaveItem, which does not catch it.
                    if (!firmId.HasValue)
                    {
                        throw new UserFirmNotSetException();
                    }

                    // New groups start active, owned by the firm and stamped with creation time
                    // and user; modification fields are set only for existing groups.
                    group = new UserCardGroup() { RowId = Guid.NewGuid(), IsActive = true, OwnerFirmGuid = firmId.Value, CreateDate = DateTimeOffset.Now, CreateUserId = Database.Current.UserId };
                    isNew = true;
                }
                else
                {
                    group.ModifyDate = DateTimeOffset.Now;
                    group.ModifyUserId = Database.Current.UserId;
                }

                group.GroupName = GroupName;
                group.Color = Color;

                // The cast requires the concrete UserCardGroup type.
                Database.Current.CoreCB.Save((UserCardGroup)group);

                if (isNew)
                {
                    // An existing group is changed in place through Item and is not added to the
                    // list again.
                    _listToSync?.Add(group);
                }
            }

            await base.SaveItem();
        }
        
        #endregion Methods
    }
}
