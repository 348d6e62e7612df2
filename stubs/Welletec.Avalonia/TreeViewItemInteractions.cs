// Stand-in for the maker's tree view item interactions (Welletec.Avalonia.TreeViewItemInteractions): marks a tree
// item whose children are being loaded (the theme shows a busy indicator beside its header).
using Avalonia;
using Avalonia.Controls;

namespace Welletec.Avalonia;

/// <summary>Присоединённые свойства элементов дерева.</summary>
public class TreeViewItemInteractions : AvaloniaObject
{
	/// <summary>Признак загрузки дочерних элементов.</summary>
	public static readonly AttachedProperty<bool> IsChildrenLoadingProperty =
		AvaloniaProperty.RegisterAttached<TreeViewItemInteractions, TreeViewItem, bool>("IsChildrenLoading");

	public static bool GetIsChildrenLoading(TreeViewItem item) => item.GetValue(IsChildrenLoadingProperty);

	public static void SetIsChildrenLoading(TreeViewItem item, bool value) => item.SetValue(IsChildrenLoadingProperty, value);

	static TreeViewItemInteractions()
	{
		IsChildrenLoadingProperty.Changed.AddClassHandler<TreeViewItem>((item, args) =>
			((IPseudoClasses)item.Classes).Set(":loading", args.GetNewValue<bool>()));
	}
}
