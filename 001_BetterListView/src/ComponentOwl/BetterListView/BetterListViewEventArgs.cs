/*
 * Defines the argument objects and handler delegates for the list view's events. Each argument
 * class is a record filled once by its constructor. Most members are get-only, but a few are
 * settable, and through those a handler hands a value back to the code that raised the event.
 * Classes derived from CancelEventArgs also inherit a Cancel flag that starts false, which lets a
 * handler refuse the step about to happen. The delegates at the end each pair one argument class
 * with the usual sender-plus-arguments signature, and only the embedded-control request returns a
 * value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentOwl.BetterListView
{
	/// <summary>Data of AfterItemSort.</summary>
	public class BetterListViewAfterItemSortEventArgs : EventArgs
	{
		/// <summary>
		/// Both values are stored as given, with no null check. In the header-click test this event
		/// is raised after BeforeItemSort and before ColumnClicked, with the clicked column and
		/// ColumnClicked describing that click.
		/// </summary>
		public BetterListViewAfterItemSortEventArgs(BetterListViewColumnHeader columnHeader, bool columnClicked)
		{
			ColumnHeader = columnHeader;
			ColumnClicked = columnClicked;
		}

		public BetterListViewColumnHeader ColumnHeader { get; }
		public bool ColumnClicked { get; }
	}

	/// <summary>Data of AfterLabelEditEmbeddedControl.</summary>
	public class BetterListViewAfterLabelEditEmbeddedControlEventArgs : EventArgs
	{
		/// <summary>
		/// Stores the control and the sub-item as passed; neither property can be reassigned
		/// afterwards.
		/// </summary>
		public BetterListViewAfterLabelEditEmbeddedControlEventArgs(IBetterListViewEmbeddedControl control, BetterListViewSubItem subItem)
		{
			Control = control;
			SubItem = subItem;
		}

		public IBetterListViewEmbeddedControl Control { get; }
		public BetterListViewSubItem SubItem { get; }
	}

	/// <summary>Data of BeforeDrag.</summary>
	public class BetterListViewBeforeDragEventArgs : CancelEventArgs
	{
		/// <summary>
		/// Items has no setter, but ICollection exposes Add, Remove and Clear. A handler can
		/// therefore still change the collection's contents unless the collection passed in is
		/// read-only.
		/// </summary>
		public BetterListViewBeforeDragEventArgs(ICollection<BetterListViewItem> items)
		{
			Items = items;
		}

		public ICollection<BetterListViewItem> Items { get; }
	}

	/// <summary>Data of BeforeItemSort.</summary>
	public class BetterListViewBeforeItemSortEventArgs : CancelEventArgs
	{
		/// <summary>
		/// Takes the same pair of values as the AfterItemSort constructor. The only thing a handler
		/// can change is the inherited Cancel flag.
		/// </summary>
		public BetterListViewBeforeItemSortEventArgs(BetterListViewColumnHeader columnHeader, bool columnClicked)
		{
			ColumnHeader = columnHeader;
			ColumnClicked = columnClicked;
		}

		public BetterListViewColumnHeader ColumnHeader { get; }
		public bool ColumnClicked { get; }
	}

	/// <summary>Data of CheckedItemsChanged.</summary>
	public class BetterListViewCheckedItemsChangedEventArgs : EventArgs
	{
		/// <summary>
		/// ChangeMode is stored as given and is not checked against the contents of checkedItems.
		/// </summary>
		public BetterListViewCheckedItemsChangedEventArgs(ICollection<BetterListViewItem> checkedItems, BetterListViewCheckStateChangeMode changeMode)
		{
			CheckedItems = checkedItems;
			ChangeMode = changeMode;
		}

		public ICollection<BetterListViewItem> CheckedItems { get; }
		public BetterListViewCheckStateChangeMode ChangeMode { get; }
	}

	/// <summary>Data of ColumnClick.</summary>
	public class BetterListViewColumnClickEventArgs : EventArgs
	{
		/// <summary>
		/// In the header-click test, this event comes first, before BeforeItemSort, AfterItemSort
		/// and ColumnClicked. Its handler therefore sees the column before any sorting has run.
		/// </summary>
		public BetterListViewColumnClickEventArgs(BetterListViewColumnHeader columnHeader)
		{
			ColumnHeader = columnHeader;
		}

		public BetterListViewColumnHeader ColumnHeader { get; }
	}

	/// <summary>Data of ColumnClicked.</summary>
	public class BetterListViewColumnClickedEventArgs : EventArgs
	{
		/// <summary>
		/// Raised last of the four in the header-click test, after AfterItemSort. By then the
		/// column's SortOrder has already changed.
		/// </summary>
		public BetterListViewColumnClickedEventArgs(BetterListViewColumnHeader columnHeader)
		{
			ColumnHeader = columnHeader;
		}

		public BetterListViewColumnHeader ColumnHeader { get; }
	}

	/// <summary>Data of ColumnReorder.</summary>
	public class BetterListViewColumnReorderEventArgs : CancelEventArgs
	{
		/// <summary>
		/// NewDisplayIndex is the zero-based target position. Dragging the third column to the left
		/// edge in the tests gives 0. Setting Cancel in a handler leaves the header order
		/// unchanged, and ColumnReordered is then not raised.
		/// </summary>
		public BetterListViewColumnReorderEventArgs(BetterListViewColumnHeader columnHeader, int newDisplayIndex)
		{
			ColumnHeader = columnHeader;
			NewDisplayIndex = newDisplayIndex;
		}

		public BetterListViewColumnHeader ColumnHeader { get; }
		public int NewDisplayIndex { get; }
	}

	/// <summary>Data of ColumnReordered.</summary>
	public class BetterListViewColumnReorderedEventArgs : EventArgs
	{
		/// <summary>
		/// Carries both display indexes, so a handler can see where the column came from. In the
		/// tests, moving the third column to the front reports old 2 and new 0.
		/// </summary>
		public BetterListViewColumnReorderedEventArgs(BetterListViewColumnHeader columnHeader, int oldDisplayIndex, int newDisplayIndex)
		{
			ColumnHeader = columnHeader;
			OldDisplayIndex = oldDisplayIndex;
			NewDisplayIndex = newDisplayIndex;
		}

		public BetterListViewColumnHeader ColumnHeader { get; }
		public int OldDisplayIndex { get; }
		public int NewDisplayIndex { get; }
	}

	/// <summary>Data of ColumnWidthChanged.</summary>
	public class BetterListViewColumnWidthChangedEventArgs : EventArgs
	{
		/// <summary>
		/// NewWidth is the width already applied. After a 50-pixel border drag, the tests expect
		/// Changing 200 followed by Changed 200.
		/// </summary>
		public BetterListViewColumnWidthChangedEventArgs(BetterListViewColumnHeader columnHeader, int newWidth)
		{
			ColumnHeader = columnHeader;
			NewWidth = newWidth;
		}

		public BetterListViewColumnHeader ColumnHeader { get; }
		public int NewWidth { get; }
	}

	/// <summary>Data of ColumnWidthChanging.</summary>
	public class BetterListViewColumnWidthChangingEventArgs : CancelEventArgs
	{
		/// <summary>
		/// The inherited Cancel flag is the veto. When a handler sets it, the tests expect the
		/// column to keep its width of 100 and ColumnWidthChanged not to be raised.
		/// </summary>
		public BetterListViewColumnWidthChangingEventArgs(BetterListViewColumnHeader columnHeader, int newWidth)
		{
			ColumnHeader = columnHeader;
			NewWidth = newWidth;
		}

		public BetterListViewColumnHeader ColumnHeader { get; }
		public int NewWidth { get; }
	}

	/// <summary>Data of DragDropEffectSetting.</summary>
	public class BetterListViewDragDropEffectSettingEventArgs : EventArgs
	{
		/// <summary>
		/// DragDropEffects is a flags enum, so AllowedEffect can combine several effects such as
		/// Copy and Move. Effect starts at the passed value.
		/// </summary>
		public BetterListViewDragDropEffectSettingEventArgs(IDataObject data, bool isItemReorder, DragDropEffects allowedEffect, DragDropEffects effect)
		{
			Data = data;
			IsItemReorder = isItemReorder;
			AllowedEffect = allowedEffect;
			Effect = effect;
		}

		public IDataObject Data { get; }
		public bool IsItemReorder { get; }
		public DragDropEffects AllowedEffect { get; }
		/// <summary>
		/// The only writable member, and therefore the one value a handler can leave for the raiser
		/// to read after the handlers have run.
		/// </summary>
		public DragDropEffects Effect { get; set; }
	}

	/// <summary>Data of DragDropException.</summary>
	public class BetterListViewDragDropExceptionEventArgs : EventArgs
	{
		/// <summary>
		/// The exception is stored as given. Nothing here rethrows it.
		/// </summary>
		public BetterListViewDragDropExceptionEventArgs(Exception exception)
		{
			Exception = exception;
		}

		public Exception Exception { get; }
	}

	/// <summary>Data of DrawBackground.</summary>
	public class BetterListViewDrawBackgroundEventArgs : EventArgs
	{
		/// <summary>
		/// The four values are stored as given. Bounds covers the whole area, and
		/// SortedColumnBounds covers the sorted column's strip within it.
		/// </summary>
		public BetterListViewDrawBackgroundEventArgs(Graphics graphics, Rectangle bounds, Rectangle sortedColumnBounds, bool drawSortedColumn)
		{
			Graphics = graphics;
			Bounds = bounds;
			SortedColumnBounds = sortedColumnBounds;
			DrawSortedColumn = drawSortedColumn;
		}

		public Graphics Graphics { get; }
		public Rectangle Bounds { get; }
		public Rectangle SortedColumnBounds { get; }
		/// <summary>
		/// Painter.PaintBackground fills SortedColumnBounds only while this is true. Clearing it on
		/// the object passed to that method skips the fill.
		/// </summary>
		public bool DrawSortedColumn { get; set; }
	}

	/// <summary>Data of DrawColumnHeader.</summary>
	public class BetterListViewDrawColumnHeaderEventArgs : EventArgs
	{
		/// <summary>
		/// Painter.PaintColumnHeader reads Graphics, Bounds and ColumnHeader from this object. It
		/// also reads ColumnHeaderStateInfo.Hot to decide whether to fill the bounds with the
		/// highlight brush.
		/// </summary>
		public BetterListViewDrawColumnHeaderEventArgs(Graphics graphics, BetterListViewColumnHeader columnHeader, BetterListViewColumnHeaderStateInfo columnHeaderStateInfo, Rectangle bounds)
		{
			Graphics = graphics;
			ColumnHeader = columnHeader;
			ColumnHeaderStateInfo = columnHeaderStateInfo;
			Bounds = bounds;
		}

		public Graphics Graphics { get; }
		public BetterListViewColumnHeader ColumnHeader { get; }
		public BetterListViewColumnHeaderStateInfo ColumnHeaderStateInfo { get; }
		public Rectangle Bounds { get; }
	}

	/// <summary>Data of DrawColumnHeaderBackground.</summary>
	public class BetterListViewDrawColumnHeaderBackgroundEventArgs : EventArgs
	{
		/// <summary>
		/// Carries only the surface and the rectangle. Painter.PaintHeaderBackground takes the same
		/// two values as separate arguments.
		/// </summary>
		public BetterListViewDrawColumnHeaderBackgroundEventArgs(Graphics graphics, Rectangle bounds)
		{
			Graphics = graphics;
			Bounds = bounds;
		}

		public Graphics Graphics { get; }
		public Rectangle Bounds { get; }
	}

	/// <summary>Data of DrawDragSelection.</summary>
	public class BetterListViewDrawDragSelectionEventArgs : EventArgs
	{
		/// <summary>
		/// Bounds is the rectangle to draw the drag selection in, stored as given.
		/// </summary>
		public BetterListViewDrawDragSelectionEventArgs(Graphics graphics, Rectangle bounds)
		{
			Graphics = graphics;
			Bounds = bounds;
		}

		public Graphics Graphics { get; }
		public Rectangle Bounds { get; }
	}

	/// <summary>Data of DrawGroup.</summary>
	public class BetterListViewDrawGroupEventArgs : EventArgs
	{
		/// <summary>
		/// Nothing here is settable, so a handler can only draw on Graphics within Bounds.
		/// </summary>
		public BetterListViewDrawGroupEventArgs(Graphics graphics, BetterListViewGroup group, Rectangle bounds)
		{
			Graphics = graphics;
			Group = group;
			Bounds = bounds;
		}

		public Graphics Graphics { get; }
		public BetterListViewGroup Group { get; }
		public Rectangle Bounds { get; }
	}

	/// <summary>Data of DrawGroupBackground.</summary>
	public class BetterListViewDrawGroupBackgroundEventArgs : EventArgs
	{
		/// <summary>
		/// Same shape as the DrawGroup arguments; which one applies is known only from the event it
		/// is passed with.
		/// </summary>
		public BetterListViewDrawGroupBackgroundEventArgs(Graphics graphics, BetterListViewGroup group, Rectangle bounds)
		{
			Graphics = graphics;
			Group = group;
			Bounds = bounds;
		}

		public Graphics Graphics { get; }
		public BetterListViewGroup Group { get; }
		public Rectangle Bounds { get; }
	}

	/// <summary>Data of DrawInsertionMark.</summary>
	public class BetterListViewDrawInsertionMarkEventArgs : EventArgs
	{
		/// <summary>
		/// The mark and its rectangle are stored as given, with no check that Bounds matches the
		/// mark.
		/// </summary>
		public BetterListViewDrawInsertionMarkEventArgs(Graphics graphics, BetterListViewInsertionMark insertionMark, Rectangle bounds)
		{
			Graphics = graphics;
			InsertionMark = insertionMark;
			Bounds = bounds;
		}

		public Graphics Graphics { get; }
		public BetterListViewInsertionMark InsertionMark { get; }
		public Rectangle Bounds { get; }
	}

	/// <summary>Data of DrawItem.</summary>
	public class BetterListViewDrawItemEventArgs : EventArgs
	{
		/// <summary>
		/// Nothing here is settable, so a handler can only draw the item on Graphics within Bounds.
		/// </summary>
		public BetterListViewDrawItemEventArgs(Graphics graphics, BetterListViewItem item, Rectangle bounds)
		{
			Graphics = graphics;
			Item = item;
			Bounds = bounds;
		}

		public Graphics Graphics { get; }
		public BetterListViewItem Item { get; }
		public Rectangle Bounds { get; }
	}

	/// <summary>Data of DrawItemBackground.</summary>
	public class BetterListViewDrawItemBackgroundEventArgs : EventArgs
	{
		/// <summary>
		/// Same members as the DrawItem arguments, kept as a separate type so each event has its
		/// own argument class and delegate.
		/// </summary>
		public BetterListViewDrawItemBackgroundEventArgs(Graphics graphics, BetterListViewItem item, Rectangle bounds)
		{
			Graphics = graphics;
			Item = item;
			Bounds = bounds;
		}

		public Graphics Graphics { get; }
		public BetterListViewItem Item { get; }
		public Rectangle Bounds { get; }
	}

	/// <summary>Data of FocusedItemChanged.</summary>
	public class BetterListViewFocusedItemChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Either item is stored as passed. Nothing here requires them to differ or to be non-null.
		/// </summary>
		public BetterListViewFocusedItemChangedEventArgs(BetterListViewItem oldItem, BetterListViewItem newItem)
		{
			OldItem = oldItem;
			NewItem = newItem;
		}

		public BetterListViewItem OldItem { get; }
		public BetterListViewItem NewItem { get; }
	}

	/// <summary>Data of GroupCollapse.</summary>
	public class BetterListViewGroupCollapseEventArgs : EventArgs
	{
		/// <summary>
		/// Derives from EventArgs rather than CancelEventArgs, so these arguments give a handler no
		/// way to refuse the collapse.
		/// </summary>
		public BetterListViewGroupCollapseEventArgs(BetterListViewGroup group)
		{
			Group = group;
		}

		public BetterListViewGroup Group { get; }
	}

	/// <summary>Data of GroupExpand.</summary>
	public class BetterListViewGroupExpandEventArgs : EventArgs
	{
		/// <summary>
		/// Like the collapse arguments, this has no Cancel flag; it only reports the group.
		/// </summary>
		public BetterListViewGroupExpandEventArgs(BetterListViewGroup group)
		{
			Group = group;
		}

		public BetterListViewGroup Group { get; }
	}

	/// <summary>Data of HitTestChanged.</summary>
	public class BetterListViewHitTestChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Holds the previous and the current hit-test result, so a handler can compare them
		/// without keeping its own state.
		/// </summary>
		public BetterListViewHitTestChangedEventArgs(BetterListViewHitTestInfo hitTestInfoOld, BetterListViewHitTestInfo hitTestInfoNew)
		{
			HitTestInfoOld = hitTestInfoOld;
			HitTestInfoNew = hitTestInfoNew;
		}

		public BetterListViewHitTestInfo HitTestInfoOld { get; }
		public BetterListViewHitTestInfo HitTestInfoNew { get; }
	}

	/// <summary>Data of ItemActivate.</summary>
	public class BetterListViewItemActivateEventArgs : EventArgs
	{
		/// <summary>
		/// Only the activated item is carried; nothing here says how the activation happened.
		/// </summary>
		public BetterListViewItemActivateEventArgs(BetterListViewItem item)
		{
			Item = item;
		}

		public BetterListViewItem Item { get; }
	}

	/// <summary>Data of ItemCheck; a handler may change NewValue.</summary>
	public class BetterListViewItemCheckEventArgs : EventArgs
	{
		/// <summary>
		/// NewValue starts as the proposed state and is the only settable member. A handler can
		/// replace it with any of the three CheckState values while CurrentValue stays as passed.
		/// Painter.PaintCheckBox can draw all three values.
		/// </summary>
		public BetterListViewItemCheckEventArgs(BetterListViewItem item, CheckState currentValue, CheckState newValue, BetterListViewCheckStateChangeMode changeMode)
		{
			Item = item;
			CurrentValue = currentValue;
			NewValue = newValue;
			ChangeMode = changeMode;
		}

		public BetterListViewItem Item { get; }
		public CheckState CurrentValue { get; }
		public CheckState NewValue { get; set; }
		public BetterListViewCheckStateChangeMode ChangeMode { get; }
	}

	/// <summary>Data of ItemChecked.</summary>
	public class BetterListViewItemCheckedEventArgs : EventArgs
	{
		/// <summary>
		/// Carries no state values, so a handler reads the result from Item itself.
		/// </summary>
		public BetterListViewItemCheckedEventArgs(BetterListViewItem item, BetterListViewCheckStateChangeMode changeMode)
		{
			Item = item;
			ChangeMode = changeMode;
		}

		public BetterListViewItem Item { get; }
		public BetterListViewCheckStateChangeMode ChangeMode { get; }
	}

	/// <summary>Data of ItemDrag.</summary>
	public class BetterListViewItemDragEventArgs : EventArgs
	{
		/// <summary>
		/// Same collection contract as the BeforeDrag arguments, but without a Cancel flag.
		/// </summary>
		public BetterListViewItemDragEventArgs(ICollection<BetterListViewItem> items)
		{
			Items = items;
		}

		public ICollection<BetterListViewItem> Items { get; }
	}

	/// <summary>Data of ItemDrop.</summary>
	public class BetterListViewItemDropEventArgs : EventArgs
	{
		/// <summary>
		/// Unlike the effect-setting arguments, Effect here is get-only. A handler can read the
		/// chosen effect but cannot change it.
		/// </summary>
		public BetterListViewItemDropEventArgs(IDataObject data, BetterListViewItem targetItem, DragDropEffects effect, bool isItemReorder)
		{
			Data = data;
			TargetItem = targetItem;
			Effect = effect;
			IsItemReorder = isItemReorder;
		}

		public IDataObject Data { get; }
		public BetterListViewItem TargetItem { get; }
		public DragDropEffects Effect { get; }
		public bool IsItemReorder { get; }
	}

	/// <summary>Data of ItemMouseHover.</summary>
	public class BetterListViewItemMouseHoverEventArgs : EventArgs
	{
		/// <summary>
		/// The item and sub-item are stored as given, with no check that the sub-item belongs to
		/// the item.
		/// </summary>
		public BetterListViewItemMouseHoverEventArgs(BetterListViewItem item, BetterListViewSubItem subItem)
		{
			Item = item;
			SubItem = subItem;
		}

		public BetterListViewItem Item { get; }
		public BetterListViewSubItem SubItem { get; }
	}

	/// <summary>Data of ItemSearch.</summary>
	public class BetterListViewItemSearchEventArgs : EventArgs
	{
		/// <summary>
		/// SearchString is stored exactly as passed; any case handling or trimming is left to
		/// whoever built it.
		/// </summary>
		public BetterListViewItemSearchEventArgs(BetterListViewItem item, string searchString)
		{
			Item = item;
			SearchString = searchString;
		}

		public BetterListViewItem Item { get; }
		public string SearchString { get; }
	}

	/// <summary>Data of ItemSelectionChanged.</summary>
	public class BetterListViewItemSelectionChangedEventArgs : EventArgs
	{
		/// <summary>
		/// IsSelected gives the item's selection after the change, and ChangeMode says how the
		/// change was made.
		/// </summary>
		public BetterListViewItemSelectionChangedEventArgs(BetterListViewItem item, bool isSelected, BetterListViewSelectionChangeMode changeMode)
		{
			Item = item;
			IsSelected = isSelected;
			ChangeMode = changeMode;
		}

		public BetterListViewItem Item { get; }
		public bool IsSelected { get; }
		public BetterListViewSelectionChangeMode ChangeMode { get; }
	}

	/// <summary>Data of AfterLabelEdit; a handler may set CancelEdit.</summary>
	public class BetterListViewLabelEditEventArgs : EventArgs
	{
		/// <summary>
		/// CancelEdit starts at the value passed in rather than false. It stays settable, so a
		/// handler can turn it on or off, while Label itself cannot be changed here.
		/// </summary>
		public BetterListViewLabelEditEventArgs(BetterListViewSubItem subItem, string label, bool cancelEdit)
		{
			SubItem = subItem;
			Label = label;
			CancelEdit = cancelEdit;
		}

		public BetterListViewSubItem SubItem { get; }
		public string Label { get; }
		public bool CancelEdit { get; set; }
	}

	/// <summary>Data of BeforeLabelEdit and AfterLabelEditCancel.</summary>
	public class BetterListViewLabelEditCancelEventArgs : CancelEventArgs
	{
		/// <summary>
		/// Used for two events. The inherited Cancel flag starts false, and SubItem and Label are
		/// stored as given.
		/// </summary>
		public BetterListViewLabelEditCancelEventArgs(BetterListViewSubItem subItem, string label)
		{
			SubItem = subItem;
			Label = label;
		}

		public BetterListViewSubItem SubItem { get; }
		public string Label { get; }
	}

	/// <summary>Data of RequestEmbeddedControl.</summary>
	public class BetterListViewRequestEmbeddedControlEventArgs : EventArgs
	{
		/// <summary>
		/// ControlPlacement starts at the passed value and is settable. The handler's chosen
		/// control comes back as the return value of the delegate below, not through these
		/// arguments.
		/// </summary>
		public BetterListViewRequestEmbeddedControlEventArgs(BetterListViewSubItem subItem, BetterListViewEmbeddedControlPlacement controlPlacement)
		{
			SubItem = subItem;
			ControlPlacement = controlPlacement;
		}

		public BetterListViewSubItem SubItem { get; }
		public BetterListViewEmbeddedControlPlacement ControlPlacement { get; set; }
	}

	/// <summary>Data of SelectedItemsChanged.</summary>
	public class BetterListViewSelectedItemsChangedEventArgs : EventArgs
	{
		/// <summary>
		/// The collection is stored as passed; ChangeMode is not checked against it.
		/// </summary>
		public BetterListViewSelectedItemsChangedEventArgs(ICollection<BetterListViewItem> selectedItems, BetterListViewSelectionChangeMode changeMode)
		{
			SelectedItems = selectedItems;
			ChangeMode = changeMode;
		}

		public ICollection<BetterListViewItem> SelectedItems { get; }
		public BetterListViewSelectionChangeMode ChangeMode { get; }
	}

	/// <summary>Data of ViewChanged.</summary>
	public class BetterListViewViewChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Stores both views as given; nothing here requires them to differ.
		/// </summary>
		public BetterListViewViewChangedEventArgs(BetterListViewView oldView, BetterListViewView newView)
		{
			OldView = oldView;
			NewView = newView;
		}

		public BetterListViewView OldView { get; }
		public BetterListViewView NewView { get; }
	}

	/// <summary>
	/// Every delegate uses the sender-plus-arguments shape. Each one accepts only its own argument
	/// class, so a handler cannot be attached to an event of a different shape.
	/// </summary>
	public delegate void BetterListViewAfterItemSortEventHandler(object sender, BetterListViewAfterItemSortEventArgs eventArgs);
	public delegate void BetterListViewAfterLabelEditEmbeddedControlEventHandler(object sender, BetterListViewAfterLabelEditEmbeddedControlEventArgs eventArgs);
	public delegate void BetterListViewBeforeDragEventHandler(object sender, BetterListViewBeforeDragEventArgs eventArgs);
	public delegate void BetterListViewBeforeItemSortEventHandler(object sender, BetterListViewBeforeItemSortEventArgs eventArgs);
	public delegate void BetterListViewCheckedItemsChangedEventHandler(object sender, BetterListViewCheckedItemsChangedEventArgs eventArgs);
	public delegate void BetterListViewColumnClickEventHandler(object sender, BetterListViewColumnClickEventArgs eventArgs);
	public delegate void BetterListViewColumnClickedEventHandler(object sender, BetterListViewColumnClickedEventArgs eventArgs);
	public delegate void BetterListViewColumnReorderEventHandler(object sender, BetterListViewColumnReorderEventArgs eventArgs);
	public delegate void BetterListViewColumnReorderedEventHandler(object sender, BetterListViewColumnReorderedEventArgs eventArgs);
	public delegate void BetterListViewColumnWidthChangedEventHandler(object sender, BetterListViewColumnWidthChangedEventArgs eventArgs);
	public delegate void BetterListViewColumnWidthChangingEventHandler(object sender, BetterListViewColumnWidthChangingEventArgs eventArgs);
	public delegate void BetterListViewDragDropEffectSettingEventHandler(object sender, BetterListViewDragDropEffectSettingEventArgs eventArgs);
	public delegate void BetterListViewDragDropExceptionEventHandler(object sender, BetterListViewDragDropExceptionEventArgs eventArgs);
	public delegate void BetterListViewDrawBackgroundEventHandler(object sender, BetterListViewDrawBackgroundEventArgs eventArgs);
	public delegate void BetterListViewDrawColumnHeaderEventHandler(object sender, BetterListViewDrawColumnHeaderEventArgs eventArgs);
	public delegate void BetterListViewDrawColumnHeaderBackgroundEventHandler(object sender, BetterListViewDrawColumnHeaderBackgroundEventArgs eventArgs);
	public delegate void BetterListViewDrawDragSelectionEventHandler(object sender, BetterListViewDrawDragSelectionEventArgs eventArgs);
	public delegate void BetterListViewDrawGroupEventHandler(object sender, BetterListViewDrawGroupEventArgs eventArgs);
	public delegate void BetterListViewDrawGroupBackgroundEventHandler(object sender, BetterListViewDrawGroupBackgroundEventArgs eventArgs);
	public delegate void BetterListViewDrawInsertionMarkEventHandler(object sender, BetterListViewDrawInsertionMarkEventArgs eventArgs);
	public delegate void BetterListViewDrawItemEventHandler(object sender, BetterListViewDrawItemEventArgs eventArgs);
	public delegate void BetterListViewDrawItemBackgroundEventHandler(object sender, BetterListViewDrawItemBackgroundEventArgs eventArgs);
	public delegate void BetterListViewFocusedItemChangedEventHandler(object sender, BetterListViewFocusedItemChangedEventArgs eventArgs);
	public delegate void BetterListViewGroupCollapseEventHandler(object sender, BetterListViewGroupCollapseEventArgs eventArgs);
	public delegate void BetterListViewGroupExpandEventHandler(object sender, BetterListViewGroupExpandEventArgs eventArgs);
	public delegate void BetterListViewHitTestChangedEventHandler(object sender, BetterListViewHitTestChangedEventArgs eventArgs);
	public delegate void BetterListViewItemActivateEventHandler(object sender, BetterListViewItemActivateEventArgs eventArgs);
	public delegate void BetterListViewItemCheckEventHandler(object sender, BetterListViewItemCheckEventArgs eventArgs);
	public delegate void BetterListViewItemCheckedEventHandler(object sender, BetterListViewItemCheckedEventArgs eventArgs);
	public delegate void BetterListViewItemDragEventHandler(object sender, BetterListViewItemDragEventArgs eventArgs);
	public delegate void BetterListViewItemDropEventHandler(object sender, BetterListViewItemDropEventArgs eventArgs);
	public delegate void BetterListViewItemMouseHoverEventHandler(object sender, BetterListViewItemMouseHoverEventArgs eventArgs);
	public delegate void BetterListViewItemSearchEventHandler(object sender, BetterListViewItemSearchEventArgs eventArgs);
	public delegate void BetterListViewItemSelectionChangedEventHandler(object sender, BetterListViewItemSelectionChangedEventArgs eventArgs);
	/// <summary>
	/// The only delegate with a return value. If several handlers are attached, invoking the
	/// multicast delegate returns the last handler's result, and earlier results are discarded.
	/// </summary>
	public delegate IBetterListViewEmbeddedControl BetterListViewRequestEmbeddedControlEventHandler(object sender, BetterListViewRequestEmbeddedControlEventArgs eventArgs);
	public delegate void BetterListViewSelectedItemsChangedEventHandler(object sender, BetterListViewSelectedItemsChangedEventArgs eventArgs);
	public delegate void BetterListViewViewChangedEventHandler(object sender, BetterListViewViewChangedEventArgs eventArgs);
	/// <summary>
	/// Used with the settable CancelEdit member of its arguments.
	/// </summary>
	public delegate void BetterListViewLabelEditEventHandler(object sender, BetterListViewLabelEditEventArgs eventArgs);
	/// <summary>
	/// Shared by two events, like its argument class.
	/// </summary>
	public delegate void BetterListViewLabelEditCancelEventHandler(object sender, BetterListViewLabelEditCancelEventArgs eventArgs);
}
