/*
 * Runs the SearchBar's own SearchCommand on every text change, with the new text as its parameter,
 * so searching follows typing instead of waiting for submit.
 */
using Xamarin.Forms;

namespace LIMS.Behavior
{
    public class TextChangedBehavior : Behavior<SearchBar>
    {
        protected override void OnAttachedTo(SearchBar bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += Bindable_TextChanged;
        }

        protected override void OnDetachingFrom(SearchBar bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.TextChanged -= Bindable_TextChanged;
        }

        void Bindable_TextChanged(object sender, TextChangedEventArgs e)
        {
            SearchBar searchBar = (SearchBar)sender;

            // A null command is skipped; CanExecute is not consulted.
            searchBar.SearchCommand?.Execute(e.NewTextValue);
        }
    }
}
