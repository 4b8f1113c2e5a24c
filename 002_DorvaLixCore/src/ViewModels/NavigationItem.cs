using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace DorvaLix.Core.ViewModels
{
    /// <summary>
    /// An entry of the tabs, tiles or menu that opens a page of type Target.
    /// </summary>
    public class NavigationItem : BindableCore
    {
        public NavigationItem()
        { }

        public NavigationItem(string name, string icon, Type target, NavigationItemOptions options)
        {
            ItemName = name;
            Icon = icon;
            Target = target;
            Options = options;
        }

        private string _itemName;
        /// <summary>
        /// Gets or sets the text shown.
        /// </summary>
        public string ItemName
        {
            get => _itemName;
            set => SetProperty(ref _itemName, value);
        }

        private string _icon;
        /// <summary>
        /// Gets or sets the icon (a glyph of the icon font).
        /// </summary>
        public string Icon
        {
            get => _icon;
            set => SetProperty(ref _icon, value);
        }

        /// <summary>
        /// Gets or sets the type of the page opened.
        /// </summary>
        public Type Target { get; set; }

        /// <summary>
        /// Gets or sets the constructor arguments of the page opened.
        /// </summary>
        public object[] TargetArgs { get; set; }

        /// <summary>
        /// Gets or sets the command run, with the item as parameter, when the item is chosen.
        /// </summary>
        public ICommand Command { get; set; }

        /// <summary>
        /// Gets or sets where the item is shown.
        /// </summary>
        public NavigationItemOptions Options { get; set; }

        /// <summary>
        /// Gets whether the item is shown among the tiles.
        /// </summary>
        public bool IsTile => Options.HasFlag(NavigationItemOptions.Tiles);
    }

    /// <summary>
    /// A named group of navigation items.
    /// </summary>
    public class NavigationItemGroup : ObservableCollection<NavigationItem>
    {
        public NavigationItemGroup(string name)
        {
            GroupName = name;
        }

        /// <summary>
        /// Gets the group's heading.
        /// </summary>
        public string GroupName { get; }
    }
}
