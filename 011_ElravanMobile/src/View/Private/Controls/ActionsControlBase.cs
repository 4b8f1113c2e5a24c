/*
 * Builds a row of tappable action buttons inside a grid and rebuilds it from scratch whenever the
 * binding context changes. A subclass supplies CreateButtons, which runs only when the context is
 * of type T and adds one star-width column per call to CreateButton or CreateEmptyButton. In the
 * default layout, row 0 holds a separator one unit high that spans all columns, and row 1 holds
 * the buttons. In swipe layout, the buttons sit in row 0 with colored backgrounds and the icon
 * stacked above the text. The number of columns added decides whether the footer is shown.
 */
using Xamarin.Forms;
using DorvaLix.Xamarin.Forms.UI;
using DorvaLix.Xamarin.Forms.Behaviors;
using DorvaLix.Core;
using Application = Xamarin.Forms.Application;

namespace Elravan.Mobile.View.Private.Controls
{
    public abstract class ActionsControlBase<T> : Grid
    {
        /// <summary>
        /// IsSwipeTemplate is read only while buttons are being built, so changing it has no effect
        /// until the binding context changes again.
        /// </summary>
        public static BindableProperty IsSwipeTemplateProperty = BindableProperty.Create(nameof(IsSwipeTemplate), typeof(bool), typeof(ActionsControlBase<T>), false);
        public static BindableProperty IncludeEditProperty = BindableProperty.Create(nameof(IncludeEdit), typeof(bool), typeof(ActionsControlBase<T>), true);

        public static BindableProperty ItemCommandProperty = BindableProperty.Create(nameof(ItemCommand), typeof(Command), typeof(ActionsControlBase<T>), null);

        public bool IsSwipeTemplate
        {
            get { return (bool)GetValue(IsSwipeTemplateProperty); }
            set { SetValue(IsSwipeTemplateProperty, value); }
        }

        public bool IncludeEdit
        {
            get { return (bool)GetValue(IncludeEditProperty); }
            set { SetValue(IncludeEditProperty, value); }
        }

        public Command ItemCommand
        {
            get { return (Command)GetValue(ItemCommandProperty); }
            set { SetValue(ItemCommandProperty, value); }
        }

        public ActionsControlBase()
        {
            this.RowSpacing = 0;
            this.ColumnSpacing = 0;
            this.StyleClass = new[] { "ActionButtonContainer" };
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Clearing children and columns first keeps repeated context changes from stacking old
            // buttons. Rows are cleared only in the default layout.
            this.Children.Clear();

            this.ColumnDefinitions.Clear();

            if (!this.IsSwipeTemplate)
            {
                this.RowDefinitions.Clear();

                this.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1) });
                this.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            }

            // A null or non-T context adds no columns, so the check below hides the control.
            if (this.BindingContext is T bc)
                this.CreateButtons(bc);

            if (!this.IsSwipeTemplate)
            {
                var top = new BoxView() { HeightRequest = 1, BackgroundColor = (Color)Application.Current.Resources["LightGray"] };

                // No buttons means no columns for the separator to span, so the whole footer is
                // hidden. IsVisible is set back to true when a later context brings buttons.
                if (this.ColumnDefinitions.Count > 0)
                {
                    this.IsVisible = true;
                    this.Children.Add(top, 0, 0);
                    Grid.SetColumnSpan(top, this.ColumnDefinitions.Count);
                }
                else
                    this.IsVisible = false;
            }
        }

        protected abstract void CreateButtons(T bc);

        protected virtual void CreateButton(string icon, string text, Command command, object commandParameter = null, ActionButtonColors color = ActionButtonColors.NotSet)
        {
            // Each call appends a column and places its button in the last one, so the column
            // index follows call order: the third call lands in column 2.
            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            var grd = new Grid()
            {
                StyleClass = new[] { "ActionButtonOuter" }
            };

            // In swipe mode, the enum member's name is used as a resource key for the background
            // color.
            if (this.IsSwipeTemplate)
                grd.BackgroundColor = (Color)Application.Current.Resources[color.ToString()];

            var stk = new StackLayout()
            {
                StyleClass = new[] { "ActionButton" },
                Orientation = this.IsSwipeTemplate ? StackOrientation.Vertical : StackOrientation.Horizontal,
                Behaviors = { new TapBehavior() { Command = command ?? this.ItemCommand, CommandParameter = commandParameter } },
                Children = {
                               new FontAwesomeLabel() { Text = icon, StyleClass = color == ActionButtonColors.NotSet ? new[] { "ActionButtonIcon" } : new[] { "ActionButtonIcon", color.GetCustomAttribute<CodeNameAttribute>().CodeName + (this.IsSwipeTemplate ? "Inverse" : "") }},
                               new Label(){ Text = text, StyleClass = color == ActionButtonColors.NotSet ? new[] { "ActionButtonText" } : new[] { "ActionButtonText", color.GetCustomAttribute<CodeNameAttribute>().CodeName + (this.IsSwipeTemplate ? "Inverse" : "") }}
                           }
            };

            grd.Children.Add(stk);
            // In the default layout, buttons go in row 1, below the separator.
            this.Children.Add(grd, this.ColumnDefinitions.Count - 1, this.IsSwipeTemplate ? 0 : 1);
        }

        protected void CreateEmptyButton()
        {
            // Adds a blank column so later buttons keep their positions. It also counts toward the
            // separator span and the visibility check.
            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
        }
    }
}
