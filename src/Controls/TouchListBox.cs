using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using RALNOLIO.Multitouch.Utility;

namespace RALNOLIO.Multitouch.Controls
{
	public class TouchListBox : ListBox
	{
		#region .ctor

		static TouchListBox()
		{}

		#endregion

		#region protected members

		internal void NotifyTouchListItemSelected(TouchListBoxItem item)
		{
			item.IsSelected = true;
			 

			// Calls ListBox's non-public UpdateAnchorAndActionItem by name with the item's ItemInfo,
			// so later range selection anchors on the touched item. It breaks if that member is
			// renamed.
			CrackedUpdateAnchorAndActionItem(item);

		}

		private void CrackedUpdateAnchorAndActionItem(ListBoxItem listItem)
		{
			object itemInfo = typeof(ItemsControl).GetMethod("ItemInfoFromContainer", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, new object[] {listItem});
			Dynamic<ListBox>.DynamicBase<ProcParams<ListBox>>.Params.Instance
				.Procedure.CreateDelegate("UpdateAnchorAndActionItem").Invoke(this, new object[] {itemInfo});
		}
	
		protected override DependencyObject GetContainerForItemOverride()
		{
			// Generated containers are TouchListBoxItem, and items already of that type serve as
			// their own container.
			return new TouchListBoxItem();
		}

		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			return item is TouchListBoxItem;
		}

		#endregion
	}
}
