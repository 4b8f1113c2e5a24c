/*
 * A ListView that runs its LoadMore command when the last item of an IList ItemsSource appears, so
 * more items can be loaded on demand.
 */
using System.Collections;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.UI
{
    public class EnhancedListView : ListView
    {
        public EnhancedListView() : base()
        {
            this.ItemAppearing += this.OnItemAppearing;
        }

        public static readonly BindableProperty LoadMoreProperty =
            BindableProperty.Create("LoadMore", typeof(Command), typeof(EnhancedListView), null, BindingMode.OneWay);
        public Command LoadMore
        {
            get { return (Command)this.GetValue(LoadMoreProperty); }
            set { this.SetValue(LoadMoreProperty, value); }
        }

        protected virtual void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // The list view itself is passed as the parameter to both CanExecute and Execute.
            if (this.LoadMore != null && this.LoadMore.CanExecute(this))
            {
                // Sources that are not an IList, such as a plain IEnumerable, never trigger
                // LoadMore.
                if (this.ItemsSource is IList)
                {
                    var list = this.ItemsSource as IList;
                    if (list.Count == 0)
                    {
                        return;
                    }

                    // The items are compared with == on object, so the appearing item must be the
                    // same reference as the last element.
                    if (e.Item == list[list.Count -1])
                    {
                        this.LoadMore.Execute(this);
                    }
                }
            }
        }
    }
}
