using System.Windows;
using System.Windows.Controls;

namespace Launcher.Controls
{
    /// <summary>
    /// Exchanges row under the CScalp tile: one ExchangeItem per ExchangeViewModel of ItemsSource,
    /// showing its Name and linking to its Url.
    /// </summary>
    public class CScalpControl : ItemsControl
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ExchangeItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ExchangeItem;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // The base would put the item in as the UserControl's content; only the two properties are set.
            if (element is ExchangeItem cell && item is ExchangeViewModel exchange)
            {
                cell.Text = exchange.Name;
                cell.NavigateUri = exchange.Url;
            }
        }
    }
}
