/*
 * Core of the control. It holds the option and event-handler fields, keeps the display order,
 * selection and focus in step with collection changes, lays out headers, groups and items, and
 * sizes the scroll bars. It also hit-tests client points, passes input to the partial parts in a
 * fixed order, and paints. A collection change reaches OnElementChanged, which updates
 * itemsInDisplayOrder, headerElements, selection and focus, then invalidates and calls
 * RefreshView. Layout goes through UpdateLayout into LayoutContent and LayoutScrollBars, which
 * fill visibleItems and visibleGroups; HitTest and OnPaint read only those lists. Element bounds
 * are in content coordinates, and ToClient shifts them by the scroll offset and the header height.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentOwl.BetterListView
{
	/// <summary>Item size of one internal view; 0 measures the size from the content.</summary>
	internal sealed class BetterListViewLayoutItems
	{
		/// <summary>
		/// The control whose content is remeasured whenever one of the sizes changes.
		/// </summary>
		private readonly BetterListViewBase owner;
		private int itemWidth;
		private int itemHeight;

		/// <summary>
		/// The constructor stores the sizes without the positive check that the setters apply. The
		/// control creates its Details entries with 1 by 1 and its Tile entry with 216 by 48.
		/// </summary>
		internal BetterListViewLayoutItems(BetterListViewBase owner, int itemWidth, int itemHeight)
		{
			this.owner = owner;
			this.itemWidth = itemWidth;
			this.itemHeight = itemHeight;
		}

		internal int ItemWidth
		{
			get { return itemWidth; }
			set
			{
				// A zero or negative width is rejected through Assertions.Require before the
				// control is asked to remeasure its content and redo positions and drawing.
				Assertions.Require(value > 0, "Item width must be greater than 0");
				itemWidth = value;
				owner.Invalidate(BetterListViewInvalidationLevel.MeasureContent, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
			}
		}

		internal int ItemHeight
		{
			get { return itemHeight; }
			set
			{
				Assertions.Require(value > 0, "Item height must be greater than 0");
				itemHeight = value;
				owner.Invalidate(BetterListViewInvalidationLevel.MeasureContent, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
			}
		}
	}

	/// <summary>Position of a column among the headers laid out.</summary>
	internal struct ColumnLayoutInfo
	{
		/// <summary>
		/// Records which header position in HeaderElements a layout ended on. LayoutContent stores
		/// it for the last column it places.
		/// </summary>
		internal ColumnLayoutInfo(int index)
		{
			Index = index;
		}

		/// <summary>Index into HeaderElements.</summary>
		internal int Index { get; private set; }
	}

	/// <summary>Fields, element model wiring, layout, scrolling and painting of the control.</summary>
	public partial class BetterListView
	{
		/// <summary>
		/// Side length in pixels of the square check box. It also sets the minimum item height and
		/// the text offset when check boxes show.
		/// </summary>
		internal const int CheckBoxSize = 13;
		/// <summary>
		/// Side length in pixels of the square group expand button.
		/// </summary>
		internal const int ExpandButtonSize = 11;
		/// <summary>Space around the parts of an element (check box, image, text) and its edges.</summary>
		internal const int ElementPadding = 3;

		#region Fields

		/// <summary>
		/// One delegate field per event. The matching On methods, such as the drawing ones below,
		/// call the field only when it is not null.
		/// </summary>
		private BetterListViewItemCheckedEventHandler itemCheckedHandler;
		private BetterListViewItemSearchEventHandler itemSearchHandler;
		private BetterListViewRequestEmbeddedControlEventHandler requestEmbeddedControlHandler;
		private BetterListViewColumnClickEventHandler columnClickHandler;
		private BetterListViewColumnClickedEventHandler columnClickedHandler;
		private BetterListViewColumnReorderEventHandler columnReorderHandler;
		private BetterListViewColumnReorderedEventHandler columnReorderedHandler;
		private BetterListViewGroupCollapseEventHandler groupCollapseHandler;
		private BetterListViewGroupExpandEventHandler groupExpandHandler;
		private BetterListViewHitTestChangedEventHandler hitTestChangedHandler;
		private BetterListViewItemActivateEventHandler itemActivateHandler;
		private BetterListViewItemCheckEventHandler itemCheckHandler;
		private BetterListViewDrawBackgroundEventHandler drawBackgroundHandler;
		private BetterListViewDrawColumnHeaderEventHandler drawColumnHeaderHandler;
		private BetterListViewDrawColumnHeaderBackgroundEventHandler drawColumnHeaderBackgroundHandler;
		private BetterListViewDrawDragSelectionEventHandler drawDragSelectionHandler;
		private BetterListViewDrawGroupEventHandler drawGroupHandler;
		private BetterListViewDrawGroupBackgroundEventHandler drawGroupBackgroundHandler;
		private BetterListViewDrawInsertionMarkEventHandler drawInsertionMarkHandler;
		private BetterListViewDrawItemEventHandler drawItemHandler;
		private BetterListViewDrawItemBackgroundEventHandler drawItemBackgroundHandler;
		private BetterListViewSelectedItemsChangedEventHandler selectedItemsChangedHandler;
		private BetterListViewAfterItemSortEventHandler afterItemSortHandler;
		private BetterListViewLabelEditEventHandler afterLabelEditHandler;
		private BetterListViewLabelEditCancelEventHandler afterLabelEditCancelHandler;
		private BetterListViewAfterLabelEditEmbeddedControlEventHandler afterLabelEditEmbeddedControlHandler;
		private CancelEventHandler beforeDragSelectionHandler;
		private BetterListViewBeforeItemSortEventHandler beforeItemSortHandler;
		private BetterListViewLabelEditCancelEventHandler beforeLabelEditHandler;
		private BetterListViewCheckedItemsChangedEventHandler checkedItemsChangedHandler;
		private BetterListViewFocusedItemChangedEventHandler focusedItemChangedHandler;
		private BetterListViewItemSelectionChangedEventHandler itemSelectionChangedHandler;
		private EventHandler selectedIndexChangedHandler;
		private EventHandler dataSourceChangedHandler;
		private EventHandler displayMemberChangedHandler;
		private BetterListViewBeforeDragEventHandler beforeDragHandler;
		private BetterListViewDragDropEffectSettingEventHandler dragDropEffectSettingHandler;
		private BetterListViewDragDropExceptionEventHandler dragDropExceptionHandler;
		private BetterListViewItemDragEventHandler itemDragHandler;
		private BetterListViewItemDropEventHandler itemDropHandler;
		private BetterListViewItemMouseHoverEventHandler itemMouseHoverHandler;
		private BetterListViewColumnWidthChangedEventHandler columnWidthChangedHandler;
		private BetterListViewColumnWidthChangingEventHandler columnWidthChangingHandler;
		private BetterListViewViewChangedEventHandler viewChangedHandler;

		/// <summary>
		/// The m_ fields back the public options and start at their defaults: check boxes hidden,
		/// full-row selection on, vertical grid lines and the Details view.
		/// </summary>
		private ContentAlignment m_BackgroundImageAlignment = ContentAlignment.BottomRight;
		private byte m_BackgroundImageOpacity = 255;
		private BetterListViewCheckBoxes m_CheckBoxes = BetterListViewCheckBoxes.Hide;
		private bool m_CheckBoxesAlign = true;
		private Color m_ColorResizeLine = DefaultColorResizeLine;
		private Color m_ColorGridLines = DefaultColorGridLines;
		private Color m_ColorInsertionMark = BetterListViewInsertionMark.Empty.Color;
		private Color m_ColorSearchHighlight = DefaultColorSearchHighlight;
		private Color m_ColorSearchHighlightBorder = DefaultColorSearchHighlightBorder;
		private Color m_ColorSearchHighlightText = DefaultColorSearchHighlightText;
		private Color m_ColorSortedColumn = DefaultColorSortedColumn;
		private BetterListViewColumnHeaderDisplayMode m_ColumnHeaderDisplayMode = BetterListViewColumnHeaderDisplayMode.Default;
		private Cursor m_CustomCursor = Cursors.Default;
		private Font m_FontColumns;
		private Font m_FontGroups;
		private Color m_ForeColorColumns = Color.Empty;
		private Color m_ForeColorGroups = Color.Empty;
		private bool m_FullRowSelect = true;
		private BetterListViewGridLines m_GridLines = BetterListViewGridLines.Vertical;
		private BetterListViewScrollBarDisplayMode m_HScrollBarDisplayMode = BetterListViewScrollBarDisplayMode.ShowIfNeeded;
		private BetterListViewScrollBarDisplayMode m_VScrollBarDisplayMode = BetterListViewScrollBarDisplayMode.ShowIfNeeded;
		/// <summary>
		/// Scroll bar sizes start from the system metrics. LayoutScrollBars places the bars with
		/// these values rather than the bars' own sizes.
		/// </summary>
		private int m_HScrollBarHeight = SystemInformation.HorizontalScrollBarHeight;
		private int m_VScrollBarWidth = SystemInformation.VerticalScrollBarWidth;
		private int m_ItemSpacing = -1;
		private BetterListViewSortedColumnsRowsHighlight m_SortedColumnsRowsHighlight = BetterListViewSortedColumnsRowsHighlight.ShowMultiColumnOnly;
		private BetterListViewView m_View = BetterListViewView.Details;
		/// <summary>
		/// Holds one item size entry per internal view, all filled in the constructor.
		/// </summary>
		private readonly Dictionary<BetterListViewViewInternal, BetterListViewLayoutItems> m_ItemManager = new Dictionary<BetterListViewViewInternal, BetterListViewLayoutItems>();
		private ItemActivation m_Activation = ItemActivation.Standard;
		private bool m_AllowAutoScroll = true;
		private bool m_AllowAutoToolTips = true;
		private bool m_AllowDrag;
		private bool allowDrop;
		private DragDropEffects m_AllowedDragEffects = DragDropEffects.Move | DragDropEffects.Scroll;
		/// <summary>Horizontal scrolling of the Details view: the content is as wide as its columns or texts.</summary>
		private bool useHScroll = true;
		/// <summary>When set, CheckSelectedIndexChanged keeps selected items that left the list.</summary>
		private bool skipSelectionMaintenance;

		private int autoExpandDelay = 1000;
		private bool circularSelection;
		private BetterListViewUnselectionBehavior unselectionBehavior = BetterListViewUnselectionBehavior.Default;
		private BetterListViewColumnReorderMode columnReorderMode = BetterListViewColumnReorderMode.Disabled;
		private ContextMenuStrip contextMenuStrip;
		private BetterListViewContextMenuPlacement contextMenuPlacement = BetterListViewContextMenuPlacement.AtPointer;
		private bool dragSelectionInversion;
		private BetterListViewGroupHeaderBehavior groupHeaderBehavior = BetterListViewGroupHeaderBehavior.All;
		private bool groupItemCheck = true;
		private BetterListViewHeaderStyle headerStyle = BetterListViewHeaderStyle.Clickable;
		private BetterListViewHideSelectionMode hideSelectionMode = BetterListViewHideSelectionMode.Hide;
		/// <summary>
		/// Image lists are keyed by the public view. CurrentImageList looks up the entry for the
		/// current View.
		/// </summary>
		private readonly Dictionary<BetterListViewView, ImageList> imageLists = new Dictionary<BetterListViewView, ImageList>();
		private ImageList headerImageList;
		private ImageList groupImageList;
		private BetterListViewDragDropDisplay itemDropDisplayExternal = BetterListViewDragDropDisplay.Highlight;
		private BetterListViewDragDropDisplay itemDropDisplayInternal = BetterListViewDragDropDisplay.InsertionMark;
		private BetterListViewInsertionMark insertionMark = BetterListViewInsertionMark.Empty;
		private BetterListViewItemReorderMode itemReorderMode = BetterListViewItemReorderMode.Disabled;
		private BetterListViewItemReorderOptions itemReorderOptions = BetterListViewItemReorderOptions.None;
		private BetterListViewLabelEditActivation labelEditActivation = BetterListViewLabelEditActivation.Default;
		private bool labelEditDefaultAction = true;
		private BetterListViewLabelEditMode labelEditModeItems = BetterListViewLabelEditMode.None;
		private BetterListViewLabelEditMode labelEditModeSubItems = BetterListViewLabelEditMode.None;
		/// <summary>
		/// Upper limit for the width a double click on a header border sets.
		/// </summary>
		private int maximumAutoSizeWidth = 1024;
		private float mouseWheelScrollExtent = 2f;
		private bool multiSelect = true;
		private bool readOnly;
		/// <summary>
		/// One shared default instance: prefix search with the flag off.
		/// </summary>
		private static readonly BetterListViewSearchSettings defaultSearchSettings = new BetterListViewSearchSettings(BetterListViewSearchMode.Prefix, false);
		private BetterListViewSearchSettings searchSettings = defaultSearchSettings;
		private int searchTimeoutDelay = 1000;
		private bool showDefaultGroupHeader = true;
		private bool showEmptyGroups;
		private bool showGroupExpandButtons = true;
		private bool showGroups;
		private bool betterListViewSupportsFileDrop;
		private bool showToolTips;
		private bool showToolTipsColumns;
		private bool showToolTipsGroups;
		private bool showToolTipsSubItems;
		private bool sortVirtual;
		private BetterListViewSubItemFocusBehavior subItemFocusBehavior = BetterListViewSubItemFocusBehavior.Auto;
		private BetterListViewToolTipOptions toolTipOptions = BetterListViewToolTipOptions.Default;

		/// <summary>
		/// The three collections are assigned in the constructor body and are null before it runs,
		/// which the items == null and columns != null checks below allow for.
		/// </summary>
		private readonly BetterListViewItemCollection items;
		private readonly BetterListViewGroupCollection groups;
		private readonly BetterListViewColumnHeaderCollection columns;
		/// <summary>
		/// Listed first by DisplayGroups and the only group laid out when groups are off. Layout
		/// skips it when it has no items.
		/// </summary>
		internal BetterListViewGroup defaultGroup;
		/// <summary>
		/// Columns in display order. After a reorder this differs from Columns, whose Index stays
		/// the collection position.
		/// </summary>
		private readonly List<BetterListViewColumnHeader> headerElements = new List<BetterListViewColumnHeader>();
		/// <summary>The items in the order they show (sorted, unless a sort is virtual and off).</summary>
		private readonly List<BetterListViewItem> itemsInDisplayOrder = new List<BetterListViewItem>();
		/// <summary>
		/// Between calls to SortedSelection the list may be in any order. SortedSelection rewrites
		/// it in display order.
		/// </summary>
		internal readonly List<BetterListViewItem> selectedItems = new List<BetterListViewItem>();
		/// <summary>
		/// The focused element with a column index. The element can be a group header, which
		/// FocusedItem reports as null.
		/// </summary>
		internal ItemNavigator focusedItemInfo = ItemNavigator.Empty;
		/// <summary>The column the items are sorted by, or null.</summary>
		internal BetterListViewColumnHeader sortedColumn;

		/// <summary>Bounds (content coordinates) and place of the last column laid out.</summary>
		private Rectangle bottomColumnRange = Rectangle.Empty;
		/// <summary>
		/// Stored together with bottomColumnRange when LayoutContent places the last header.
		/// </summary>
		private ColumnLayoutInfo bottomColumnInfo;

		/// <summary>Items that show, in display order, and the group headers that show.</summary>
		internal readonly List<BetterListViewItem> visibleItems = new List<BetterListViewItem>();
		internal readonly List<BetterListViewGroup> visibleGroups = new List<BetterListViewGroup>();
		private readonly HScrollBar hScrollBar = new HScrollBar();
		private readonly VScrollBar vScrollBar = new VScrollBar();
		/// <summary>
		/// Size of the whole laid-out content. LayoutScrollBars compares it with the visible area.
		/// </summary>
		private Size contentSize;
		/// <summary>
		/// Header, item and group header heights are recomputed at the start of every
		/// LayoutContent. The header height is 0 while the header row is hidden.
		/// </summary>
		private int headerHeight;
		private int itemHeight;
		private int groupHeaderHeight;
		/// <summary>
		/// Set while UpdateLayout runs, so that a nested call returns at once.
		/// </summary>
		private bool inLayout;

		#endregion

		/// <summary>Creates the control with no columns, groups or items.</summary>
		public BetterListView()
		{
			// Each collection reports adds, removals and changes to OnElementChanged through its
			// ElementChanged delegate.
			items = new BetterListViewItemCollection(this);
			groups = new BetterListViewGroupCollection(this);
			columns = new BetterListViewColumnHeaderCollection(this);
			items.ElementChanged = OnElementChanged;
			groups.ElementChanged = OnElementChanged;
			columns.ElementChanged = OnElementChanged;
			// Details entries start at 1 by 1 because the setters require positive values. Tile
			// starts at 216 by 48.
			m_ItemManager[BetterListViewViewInternal.Details] = new BetterListViewLayoutItems(this, 1, 1);
			m_ItemManager[BetterListViewViewInternal.DetailsColumns] = new BetterListViewLayoutItems(this, 1, 1);
			m_ItemManager[BetterListViewViewInternal.Tile] = new BetterListViewLayoutItems(this, 216, 48);
			CreateDefaultGroup();
			AccessibleDescription = "List Control";
			AccessibleName = "BetterListView";
			AccessibleRole = AccessibleRole.List;
			BackColor = SystemColors.Window;
			// The scroll bars are child controls and stay hidden until LayoutScrollBars decides
			// they are needed. A scroll only repaints.
			hScrollBar.Visible = false;
			vScrollBar.Visible = false;
			hScrollBar.ValueChanged += OnScrollBarValueChanged;
			vScrollBar.ValueChanged += OnScrollBarValueChanged;
			Controls.Add(hScrollBar);
			Controls.Add(vScrollBar);
			Size = new Size(240, 150);
		}

		#region Content

		/// <summary>The selected items in display order.</summary>
		[Browsable(false)]
		public ReadOnlyCollection<BetterListViewItem> SelectedItems
		{
			// The getter reorders the internal selection as a side effect and wraps a new list, so
			// later changes to the selection do not show in a collection already returned.
			get { return SortedSelection().AsReadOnly(); }
		}

		/// <summary>The checked items in display order.</summary>
		[Browsable(false)]
		public ReadOnlyCollection<BetterListViewItem> CheckedItems
		{
			// Only fully Checked items are listed; Indeterminate items are left out.
			get { return itemsInDisplayOrder.FindAll(item => item.checkState == CheckState.Checked).AsReadOnly(); }
		}

		/// <summary>The focused item, or null when none (or a group header) has focus.</summary>
		[Browsable(false)]
		public BetterListViewItem FocusedItem
		{
			get { return focusedItemInfo.Item as BetterListViewItem; }
			// Setting an item focuses its first column, and null clears focus. Both go through
			// SetFocusedItem, so focus events are raised.
			set { SetFocusedItem(value != null ? new ItemNavigator(value, 0) : ItemNavigator.Empty, BetterListViewSelectionChangeMode.UserCode); }
		}

		/// <summary>The selected items in display order; setting it replaces the selection and raises the selection events.</summary>
		internal IList<BetterListViewItem> SelectedItemsInternal
		{
			get { return SortedSelection(); }
			set { SetSelectedItems(value, BetterListViewSelectionChangeMode.UserCode); }
		}

		/// <summary>Puts selectedItems in display order and returns a copy.</summary>
		private List<BetterListViewItem> SortedSelection()
		{
			// Example: display order C, A, B with selectedItems holding B, C gives C, B. A
			// selected item that is no longer in display order drops out of the selection here.
			List<BetterListViewItem> result = itemsInDisplayOrder.FindAll(item => selectedItems.Contains(item));
			selectedItems.Clear();
			selectedItems.AddRange(result);
			return result;
		}

		internal SelectionSnapshot CurrentSelectionSnapshot
		{
			// Taken before a change; CheckSelectedIndexChanged compares the new state with it.
			get { return new SelectionSnapshot(selectedItems, focusedItemInfo); }
		}

		/// <summary>Enumerates the items in display order.</summary>
		public IEnumerator<BetterListViewItem> GetEnumerator()
		{
			// The enumerator runs over a copy of the display order.
			return new List<BetterListViewItem>(itemsInDisplayOrder).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>Removes the items and groups, and the columns unless keepColumns.</summary>
		public void Clear(bool keepColumns)
		{
			// All clears run under one update bracket, and EndUpdate runs even when a clear
			// throws.
			BeginUpdate();
			try
			{
				items.Clear();
				groups.Clear();
				if (!keepColumns)
					columns.Clear();
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>Sets the image list of a view.</summary>
		internal void SetImageListItems(BetterListViewView view, ImageList imageList)
		{
			// Image size changes item height and text offsets, so every element is measured again.
			imageLists[view] = imageList;
			InvalidateAll(BetterListViewInvalidationLevel.MeasureElements, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
			RefreshView();
		}

		/// <summary>The image list of the current view, or null.</summary>
		internal ImageList CurrentImageList
		{
			get
			{
				ImageList imageList;
				// A view without an entry gives null, the same as an entry set to null.
				return imageLists.TryGetValue(View, out imageList) ? imageList : null;
			}
		}

		/// <summary>Sorts the items in display order by the sorted column; physically too unless SortVirtual. False when BeforeItemSort cancels it.</summary>
		internal bool PerformSort(bool columnClicked, bool raiseEvents)
		{
			// BeforeItemSort can cancel before anything changes. The caller then gets false and
			// the order stays as it was.
			if (raiseEvents)
			{
				BetterListViewBeforeItemSortEventArgs before = new BetterListViewBeforeItemSortEventArgs(sortedColumn, columnClicked);
				OnBeforeItemSort(before);
				if (before.Cancel)
					return false;
			}
			// Display order is rebuilt from collection order each time. With no sorted column, or
			// with SortOrder None, it becomes collection order.
			itemsInDisplayOrder.Clear();
			itemsInDisplayOrder.AddRange(items);
			if (sortedColumn != null && sortedColumn.SortOrder != BetterListViewSortOrder.None)
			{
				int columnIndex = sortedColumn.Index;
				// Cells are compared by the text of the sorted column in the current culture,
				// negated when descending. Ties keep their collection order, which makes the
				// result stable. Example: rows with equal Kind "Song" stay in the order they were
				// added.
				int sign = sortedColumn.SortOrder == BetterListViewSortOrder.Descending ? -1 : 1;
				List<BetterListViewItem> order = new List<BetterListViewItem>(itemsInDisplayOrder);
				itemsInDisplayOrder.Sort((x, y) =>
				{
					int result = string.Compare(CellText(x, columnIndex), CellText(y, columnIndex), StringComparison.CurrentCulture) * sign;
					return result != 0 ? result : order.IndexOf(x).CompareTo(order.IndexOf(y));
				});
				// Unless the sort is virtual, the collection's own elements are rewritten in
				// sorted order, so item Index values change. With sortVirtual only the display
				// order changes.
				if (!sortVirtual)
				{
					items.elements.Clear();
					items.elements.AddRange(itemsInDisplayOrder.ConvertAll(item => (BetterListViewElementBase)item));
				}
			}
			Invalidate(BetterListViewInvalidationLevel.MeasureContent, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
			RefreshView();
			if (raiseEvents)
				OnAfterItemSort(new BetterListViewAfterItemSortEventArgs(sortedColumn, columnClicked));
			return true;
		}

		private static string CellText(BetterListViewItem item, int columnIndex)
		{
			// An item with fewer cells than the column index reads as an empty string, which sorts
			// before any text.
			return columnIndex < item.SubItems.Count ? item.SubItems[columnIndex].Text : string.Empty;
		}

		/// <summary>Tells the control of a change in one of its collections.</summary>
		private void OnElementChanged(BetterListViewElementCollectionBase collection, ElementPropertyKind kind, BetterListViewElementBase element, object oldValue, EventArgs eventArgs)
		{
			// Item and group changes remeasure elements, and column changes go to Setup. An
			// Appearance change only repaints, whichever collection it came from.
			BetterListViewInvalidationLevel level = BetterListViewInvalidationLevel.MeasureElements;
			if (ReferenceEquals(collection, items))
			{
				BetterListViewItem item = (BetterListViewItem)element;
				if (kind == ElementPropertyKind.Added)
				{
					// A new item goes right after its collection predecessor in display order. It
					// is not sorted into place.
					itemsInDisplayOrder.Insert(DisplayInsertIndex(item), item);
					// Two-state check boxes cannot show Indeterminate, so such an item is added as
					// Unchecked.
					if (m_CheckBoxes == BetterListViewCheckBoxes.TwoState && item.checkState == CheckState.Indeterminate)
						item.checkState = CheckState.Unchecked;
				}
				else if (kind == ElementPropertyKind.Removed)
				{
					itemsInDisplayOrder.Remove(item);
					// The snapshot is taken before selectedItems and focus change.
					// CheckSelectedIndexChanged compares against it and raises the unselect and
					// focus events for the removed item.
					SelectionSnapshot before = CurrentSelectionSnapshot;
					selectedItems.Remove(item);
					if (ReferenceEquals(focusedItemInfo.Item, item))
						focusedItemInfo = ItemNavigator.Empty;
					CheckSelectedIndexChanged(before, BetterListViewSelectionChangeMode.UserCode);
				}
			}
			else if (ReferenceEquals(collection, columns))
			{
				BetterListViewColumnHeader column = (BetterListViewColumnHeader)element;
				if (kind == ElementPropertyKind.Added)
					headerElements.Insert(column.Index, column);
				else if (kind == ElementPropertyKind.Removed)
				{
					headerElements.Remove(column);
					// Removing the sorted column clears the sort column, but the items keep their
					// current order.
					if (ReferenceEquals(sortedColumn, column))
						sortedColumn = null;
				}
				level = BetterListViewInvalidationLevel.Setup;
			}
			else if (kind == ElementPropertyKind.Removed && ReferenceEquals(focusedItemInfo.Item, element))
			{
				focusedItemInfo = ItemNavigator.Empty;
			}
			if (kind == ElementPropertyKind.Appearance)
				level = BetterListViewInvalidationLevel.None;
			Invalidate(level, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
			RefreshView();
		}

		/// <summary>Where a new item goes in display order: after the item before it in the collection.</summary>
		private int DisplayInsertIndex(BetterListViewItem item)
		{
			// Example: collection A, B shown as B, A after a virtual sort. Adding C at index 2
			// finds B at display position 0, so C goes to 1, giving B, C, A. Index 0 always goes
			// first.
			int index = item.Index;
			return index == 0 ? 0 : itemsInDisplayOrder.IndexOf(items[index - 1]) + 1;
		}

		/// <summary>
		/// Marks every item, group and column Invalidated. This returns early while the collections
		/// are not yet created.
		/// </summary>
		internal override void InvalidateElements()
		{
			if (items == null)
				return;
			foreach (BetterListViewItem item in items)
				((IBetterListViewStateElement)item).ChangeState(ElementState.Invalidated);
			foreach (BetterListViewGroup group in groups)
				((IBetterListViewStateElement)group).ChangeState(ElementState.Invalidated);
			foreach (BetterListViewColumnHeader column in columns)
				((IBetterListViewStateElement)column).ChangeState(ElementState.Invalidated);
		}

		#endregion

		#region Selection, focus and check state

		/// <summary>Replaces the selection and raises the selection events for the change.</summary>
		internal void SetSelectedItems(IEnumerable<BetterListViewItem> newSelection, BetterListViewSelectionChangeMode mode)
		{
			// Duplicates and items that belong to another list are skipped. In single selection
			// only the first item that remains is kept.
			SelectionSnapshot before = CurrentSelectionSnapshot;
			selectedItems.Clear();
			foreach (BetterListViewItem item in newSelection)
			{
				if (!selectedItems.Contains(item) && ReferenceEquals(item.ListView, this))
					selectedItems.Add(item);
			}
			if (!multiSelect && selectedItems.Count > 1)
				selectedItems.RemoveRange(1, selectedItems.Count - 1);
			CheckSelectedIndexChanged(before, mode);
		}

		/// <summary>Selects or unselects one item.</summary>
		internal void SetItemSelected(BetterListViewItem item, bool selected, BetterListViewSelectionChangeMode mode)
		{
			// Works on a copy of the selection. Selecting in single-select mode replaces the whole
			// selection, and an item selected twice is removed as a duplicate by SetSelectedItems.
			List<BetterListViewItem> newSelection = new List<BetterListViewItem>(selectedItems);
			if (selected)
			{
				if (!multiSelect)
					newSelection.Clear();
				newSelection.Add(item);
			}
			else
			{
				newSelection.Remove(item);
			}
			SetSelectedItems(newSelection, mode);
		}

		/// <summary>Compares the selection and focus with the snapshot and raises ItemSelectionChanged, SelectedItemsChanged, SelectedIndexChanged and FocusedItemChanged for what changed.</summary>
		internal void CheckSelectedIndexChanged(SelectionSnapshot before, BetterListViewSelectionChangeMode mode)
		{
			// Items that left this list are dropped from the selection unless
			// skipSelectionMaintenance is set.
			if (!skipSelectionMaintenance)
				selectedItems.RemoveAll(item => !ReferenceEquals(item.ListView, this));
			List<BetterListViewItem> after = SortedSelection();
			bool changed = false;
			// ItemSelectionChanged comes first for each unselected item and then for each newly
			// selected one, both in display order of their lists.
			foreach (BetterListViewItem item in before.SelectedItems)
			{
				if (!after.Contains(item))
				{
					changed = true;
					OnItemSelectionChanged(new BetterListViewItemSelectionChangedEventArgs(item, false, mode));
				}
			}
			foreach (BetterListViewItem item in after)
			{
				if (!before.SelectedItems.Contains(item))
				{
					changed = true;
					OnItemSelectionChanged(new BetterListViewItemSelectionChangedEventArgs(item, true, mode));
				}
			}
			if (changed)
			{
				OnSelectedItemsChanged(new BetterListViewSelectedItemsChangedEventArgs(after.AsReadOnly(), mode));
				// SelectedIndexChanged fires only when the first selected item or the count
				// differs. Example: A, B becoming A, C raises two ItemSelectionChanged events and
				// SelectedItemsChanged, but not SelectedIndexChanged.
				BetterListViewItem firstBefore = before.SelectedItems.Count > 0 ? before.SelectedItems[0] : null;
				if (!ReferenceEquals(firstBefore, after.Count > 0 ? after[0] : null) || before.SelectedItems.Count != after.Count)
					OnSelectedIndexChanged(this, EventArgs.Empty);
				Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
			}
			// Only items count for focus, so moving focus between group headers raises no
			// FocusedItemChanged.
			BetterListViewItem focusedBefore = before.Focused.Item as BetterListViewItem;
			if (!ReferenceEquals(focusedBefore, FocusedItem))
				OnFocusedItemChanged(new BetterListViewFocusedItemChangedEventArgs(focusedBefore, FocusedItem));
			RefreshView();
		}

		/// <summary>Moves focus to the element and column; raises FocusedItemChanged when the focused item changes.</summary>
		internal void SetFocusedItem(ItemNavigator navigator, BetterListViewSelectionChangeMode mode)
		{
			// The snapshot is taken before focus moves, so CheckSelectedIndexChanged can report
			// the focus change. It also applies the selection cleanup.
			SelectionSnapshot before = CurrentSelectionSnapshot;
			focusedItemInfo = navigator;
			Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
			CheckSelectedIndexChanged(before, mode);
		}

		/// <summary>Changes an item's check state; with raiseEvents ItemCheck (whose handler may change the new value) comes first, then ItemChecked and CheckedItemsChanged.</summary>
		internal void ChangeCheckState(BetterListViewItem item, CheckState newState, BetterListViewCheckStateChangeMode mode, bool raiseEvents)
		{
			CheckState oldState = item.checkState;
			if (raiseEvents)
			{
				// The ItemCheck handler may change NewValue. If it ends equal to the old state,
				// nothing changes and no further events are raised.
				BetterListViewItemCheckEventArgs eventArgs = new BetterListViewItemCheckEventArgs(item, oldState, newState, mode);
				OnItemCheck(eventArgs);
				newState = eventArgs.NewValue;
			}
			if (newState == oldState)
				return;
			item.checkState = newState;
			// A check state change only repaints; sizes stay the same.
			Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
			RefreshView();
			if (raiseEvents)
			{
				OnItemChecked(new BetterListViewItemCheckedEventArgs(item, mode));
				// CheckedItems is read after the change, so it includes the new state.
				OnCheckedItemsChanged(new BetterListViewCheckedItemsChangedEventArgs(CheckedItems, mode));
			}
		}

		#endregion

		#region Views and layout

		/// <summary>
		/// Tile maps to Tile. Details maps to DetailsColumns when it has columns and to Details
		/// otherwise.
		/// </summary>
		internal override BetterListViewViewInternal ViewInternal
		{
			get
			{
				if (m_View == BetterListViewView.Tile)
					return BetterListViewViewInternal.Tile;
				return ColumnsVisible ? BetterListViewViewInternal.DetailsColumns : BetterListViewViewInternal.Details;
			}
		}

		internal override List<BetterListViewColumnHeader> HeaderElements
		{
			get { return headerElements; }
		}

		internal override bool ColumnsVisible
		{
			// columns is null until the constructor body runs.
			get { return m_View == BetterListViewView.Details && columns != null && columns.Count > 0; }
		}

		internal override bool ColumnHeadersVisible
		{
			// The header row is also hidden when headerStyle is None, even though columns still
			// lay out.
			get { return ColumnsVisible && headerStyle != BetterListViewHeaderStyle.None; }
		}

		internal override bool GroupsVisible
		{
			get { return showGroups; }
		}

		/// <summary>The part of the client area where items show (below the header row, beside the scroll bars).</summary>
		internal Rectangle ContentArea
		{
			get
			{
				// Width and height are clamped at 0, so a tiny control gives an empty area rather
				// than a negative one.
				return new Rectangle(0, headerHeight, Math.Max(0, ClientSize.Width - (vScrollBar.Visible ? vScrollBar.Width : 0)),
					Math.Max(0, ClientSize.Height - headerHeight - (hScrollBar.Visible ? hScrollBar.Height : 0)));
			}
		}

		/// <summary>The scroll position of the content.</summary>
		internal Point ScrollOffset
		{
			// A hidden scroll bar counts as offset 0, even if it still holds a Value.
			get { return new Point(hScrollBar.Visible ? hScrollBar.Value : 0, vScrollBar.Visible ? vScrollBar.Value : 0); }
		}

		/// <summary>Converts content coordinates to client coordinates.</summary>
		internal Rectangle ToClient(Rectangle bounds)
		{
			Point offset = ScrollOffset;
			// Example: an item at content y 40 with a scroll of 30 and a header 20 high lands at
			// client y 30.
			return new Rectangle(bounds.X - offset.X, bounds.Y - offset.Y + headerHeight, bounds.Width, bounds.Height);
		}

		/// <summary>Client bounds of a column header.</summary>
		internal Rectangle GetHeaderBounds(BetterListViewColumnHeader column)
		{
			// Headers scroll horizontally with the content but always sit at y 0.
			return new Rectangle(column.Bounds.X - ScrollOffset.X, 0, column.Bounds.Width, headerHeight);
		}

		internal override void UpdateLayout(BetterListViewInvalidationLevel level)
		{
			// A call made while a layout is running returns at once, so calls arriving during
			// LayoutContent or LayoutScrollBars do not start it again.
			if (items == null || inLayout)
				return;
			inLayout = true;
			try
			{
				LayoutContent();
				LayoutScrollBars();
			}
			finally
			{
				inLayout = false;
			}
		}

		/// <summary>Places the headers, group headers and items in content coordinates.</summary>
		private void LayoutContent()
		{
			ImageList imageList = CurrentImageList;
			int imageHeight = imageList != null ? imageList.ImageSize.Height : 0;
			// Example: with a 15-pixel item font and no image list, the item height is max(15, 0,
			// 13) + 6 = 21. The header adds 2 more pixels than padding.
			headerHeight = ColumnHeadersVisible ? FontColumns.Height + 2 * ElementPadding + 2 : 0;
			itemHeight = Math.Max(Math.Max(FontItems.Height, imageHeight), CheckBoxSize) + 2 * ElementPadding;
			groupHeaderHeight = FontGroups.Height + 2 * ElementPadding + 2;
			BetterListViewViewInternal view = ViewInternal;

			int x = 0;
			bottomColumnRange = Rectangle.Empty;
			// All column bounds are cleared first, so outside Details every column is left with
			// empty bounds.
			foreach (BetterListViewColumnHeader column in columns)
				column.Bounds = Rectangle.Empty;
			if (ColumnsVisible)
			{
				for (int index = 0; index < headerElements.Count; index++)
				{
					headerElements[index].Bounds = new Rectangle(x, 0, headerElements[index].Width, headerHeight);
					x += headerElements[index].Width;
					bottomColumnRange = headerElements[index].Bounds;
					bottomColumnInfo = new ColumnLayoutInfo(index);
				}
			}

			int viewWidth = Math.Max(1, ClientSize.Width - (vScrollBar.Visible ? vScrollBar.Width : 0));
			// DetailsColumns rows are as wide as the columns together, and the other views use the
			// visible width. Plain Details with useHScroll widens rows to the longest first-cell
			// text.
			int rowWidth = view == BetterListViewViewInternal.DetailsColumns ? x : viewWidth;
			if (view == BetterListViewViewInternal.Details && useHScroll)
			{
				foreach (BetterListViewItem item in itemsInDisplayOrder)
					rowWidth = Math.Max(rowWidth, GetTextOffset(item) + TextRenderer.MeasureText(item.Text, FontItems).Width + 2 * ElementPadding);
			}
			Size tile = TileSize;
			// Example: a 480-pixel view with 216-pixel tiles gives 2 tiles per row. There is
			// always at least 1.
			int tilesPerRow = Math.Max(1, viewWidth / Math.Max(1, tile.Width));

			visibleItems.Clear();
			visibleGroups.Clear();
			int y = 0;
			defaultGroup.Bounds = Rectangle.Empty;
			foreach (BetterListViewGroup group in groups)
				group.Bounds = Rectangle.Empty;
			// Groups off lays out only the default group. showEmptyGroups lays out the default
			// group and then every group. Otherwise only the groups that hold items are laid out,
			// in display order.
			IEnumerable<BetterListViewGroup> shownGroups = !showGroups ? new[] { defaultGroup } : (showEmptyGroups ? DisplayGroups() : GetDistinctGroups(itemsInDisplayOrder));
			foreach (BetterListViewGroup group in shownGroups)
			{
				// Each group takes its items in display order, so sorting applies inside groups
				// too.
				List<BetterListViewItem> groupItems = itemsInDisplayOrder.FindAll(item => ReferenceEquals(FindGroupForItem(item, false), group));
				// An empty default group takes no space. Other empty groups listed here still get
				// a header.
				if (groupItems.Count == 0 && ReferenceEquals(group, defaultGroup))
					continue;
				bool headerShown = IsGroupHeaderVisible(group);
				group.Bounds = headerShown ? new Rectangle(0, y, Math.Max(rowWidth, viewWidth), groupHeaderHeight) : Rectangle.Empty;
				if (headerShown)
				{
					visibleGroups.Add(group);
					y += groupHeaderHeight;
				}
				// A group without a visible header always lays out its items, because nothing
				// shows to expand it.
				bool expanded = group.isExpanded || !headerShown;
				for (int index = 0; index < groupItems.Count; index++)
				{
					BetterListViewItem item = groupItems[index];
					if (!expanded)
					{
						// Items of a collapsed group get empty bounds and are left out of
						// visibleItems, so they are neither painted nor hit.
						item.Bounds = Rectangle.Empty;
						continue;
					}
					if (view == BetterListViewViewInternal.Tile)
						item.Bounds = new Rectangle((index % tilesPerRow) * tile.Width, y + (index / tilesPerRow) * tile.Height, tile.Width, tile.Height);
					else
						item.Bounds = new Rectangle(0, y + index * itemHeight, rowWidth, itemHeight);
					visibleItems.Add(item);
				}
				if (expanded && groupItems.Count > 0)
					y += view == BetterListViewViewInternal.Tile ? ((groupItems.Count + tilesPerRow - 1) / tilesPerRow) * tile.Height : groupItems.Count * itemHeight;
			}
			contentSize = new Size(view == BetterListViewViewInternal.Tile ? tilesPerRow * tile.Width : rowWidth, y);
		}

		/// <summary>The default group, then the groups of Groups.</summary>
		private IEnumerable<BetterListViewGroup> DisplayGroups()
		{
			yield return defaultGroup;
			foreach (BetterListViewGroup group in groups)
				yield return group;
		}

		/// <summary>Shows the scroll bars the content needs, per their display modes.</summary>
		private void LayoutScrollBars()
		{
			Size client = ClientSize;
			bool needV = false;
			bool needH = false;
			// Two passes are needed because showing one bar shrinks the space for the other axis.
			// Example: content exactly as wide as the client but too tall sets needV in the first
			// pass, and the second pass then finds it wider than the narrowed view and sets needH.
			for (int pass = 0; pass < 2; pass++)
			{
				int width = client.Width - (needV ? m_VScrollBarWidth : 0);
				int height = client.Height - headerHeight - (needH ? m_HScrollBarHeight : 0);
				needV = ShowScrollBar(m_VScrollBarDisplayMode, contentSize.Height > height);
				// Tiles wrap to the view width, so the Tile view never asks for a horizontal bar.
				needH = ShowScrollBar(m_HScrollBarDisplayMode, contentSize.Width > width && (ViewInternal != BetterListViewViewInternal.Tile));
			}
			int viewWidth = Math.Max(0, client.Width - (needV ? m_VScrollBarWidth : 0));
			int viewHeight = Math.Max(0, client.Height - headerHeight - (needH ? m_HScrollBarHeight : 0));
			// LayoutContent measured the width with the old vertical bar visibility. When that
			// visibility changes here, the content is laid out again with the new width.
			bool relayout = needV != vScrollBar.Visible;
			SetScrollBar(vScrollBar, needV, new Rectangle(client.Width - m_VScrollBarWidth, 0, m_VScrollBarWidth, client.Height - (needH ? m_HScrollBarHeight : 0)), contentSize.Height, viewHeight, itemHeight);
			SetScrollBar(hScrollBar, needH, new Rectangle(0, client.Height - m_HScrollBarHeight, client.Width - (needV ? m_VScrollBarWidth : 0), m_HScrollBarHeight), contentSize.Width, viewWidth, 16);
			if (relayout)
				LayoutContent();
		}

		private static bool ShowScrollBar(BetterListViewScrollBarDisplayMode mode, bool needed)
		{
			return mode == BetterListViewScrollBarDisplayMode.ShowAlways || (mode == BetterListViewScrollBarDisplayMode.ShowIfNeeded && needed);
		}

		private static void SetScrollBar(ScrollBar scrollBar, bool visible, Rectangle bounds, int content, int view, int step)
		{
			// Maximum is content - 1 and LargeChange is the view size, so the largest reachable
			// Value is content - view. Example: content 500 and view 200 give Maximum 499 and a
			// top Value of 300. The Value is clamped to that range, and the bar is enabled only
			// when content exceeds view.
			scrollBar.Bounds = bounds;
			scrollBar.Minimum = 0;
			scrollBar.SmallChange = Math.Max(1, step);
			scrollBar.LargeChange = Math.Max(1, view);
			scrollBar.Maximum = Math.Max(0, content - 1);
			scrollBar.Value = Math.Max(0, Math.Min(scrollBar.Value, Math.Max(0, content - view)));
			scrollBar.Visible = visible;
			scrollBar.Enabled = content > view;
		}

		private void OnScrollBarValueChanged(object sender, EventArgs e)
		{
			// Bounds stay in content coordinates and ToClient applies the new offset, so a scroll
			// needs only a repaint, not a layout.
			IsEditRunning(true);
			base.Invalidate();
		}

		/// <summary>Scrolls the content so that the top-left content point is at most the maximum scroll position.</summary>
		internal void ScrollTo(int x, int y)
		{
			if (hScrollBar.Visible)
				hScrollBar.Value = Math.Max(0, Math.Min(x, hScrollBar.Maximum - hScrollBar.LargeChange + 1));
			if (vScrollBar.Visible)
				vScrollBar.Value = Math.Max(0, Math.Min(y, vScrollBar.Maximum - vScrollBar.LargeChange + 1));
		}

		/// <summary>Scrolls the element's bounds into view.</summary>
		internal void EnsureVisible(BetterListViewElementBase element)
		{
			// RefreshView runs first so the element's bounds are current.
			RefreshView();
			Rectangle bounds = element.Bounds;
			Rectangle area = ContentArea;
			Point offset = ScrollOffset;
			int y = offset.Y;
			// Only the vertical offset changes. Example: an area 200 high at offset 0 with an item
			// from 210 to 231 scrolls to 31, so the item's bottom meets the area's bottom.
			if (bounds.Top < y)
				y = bounds.Top;
			else if (bounds.Bottom > y + area.Height)
				y = bounds.Bottom - area.Height;
			ScrollTo(offset.X, y);
		}

		/// <summary>Left edge of an item's text in its first cell, after the check box and the image.</summary>
		internal int GetTextOffset(BetterListViewItem item)
		{
			// Example: check boxes on and no image list give 3 + 13 + 3 = 19. Image width is added
			// when the item has an image or when m_CheckBoxesAlign is on, so texts line up even
			// for items without one.
			int offset = ElementPadding;
			if (m_CheckBoxes != BetterListViewCheckBoxes.Hide)
				offset += CheckBoxSize + ElementPadding;
			ImageList imageList = CurrentImageList;
			if (imageList != null && (item.ImageIndex >= 0 || m_CheckBoxesAlign))
				offset += imageList.ImageSize.Width + ElementPadding;
			return offset;
		}

		/// <summary>Content bounds of an item's cell in a column (Index in Columns); the whole item outside DetailsColumns.</summary>
		internal Rectangle GetCellBounds(BetterListViewItem item, int columnIndex)
		{
			// Outside DetailsColumns every column index gives the whole item.
			if (ViewInternal != BetterListViewViewInternal.DetailsColumns)
				return item.Bounds;
			// columnIndex is the collection index. Column bounds were set in display order, so
			// cells follow a reorder.
			Rectangle column = columns[columnIndex].Bounds;
			return new Rectangle(column.X, item.Bounds.Y, column.Width, item.Bounds.Height);
		}

		/// <summary>Content bounds of the text of an item's cell.</summary>
		internal Rectangle GetTextBounds(BetterListViewItem item, int columnIndex)
		{
			Rectangle cell = GetCellBounds(item, columnIndex);
			if (ViewInternal == BetterListViewViewInternal.Tile)
			{
				int left = GetTextOffset(item);
				int lineHeight = FontItems.Height;
				// In Tile each cell gets its own text line, clamped to the last line that fits.
				// Example: a tile 48 high with padding 3 and a 15-pixel font gives 42 / 15 - 1 =
				// 1, so columns 1 and up all share the second line.
				int top = cell.Y + ElementPadding + Math.Min(columnIndex, Math.Max(0, (cell.Height - 2 * ElementPadding) / lineHeight - 1)) * lineHeight;
				return new Rectangle(cell.X + left, top, Math.Max(0, cell.Width - left - ElementPadding), lineHeight);
			}
			int offset = columnIndex == 0 ? GetTextOffset(item) : ElementPadding;
			return new Rectangle(cell.X + offset, cell.Y, Math.Max(0, cell.Width - offset - ElementPadding), cell.Height);
		}

		/// <summary>Content bounds of an item's check box.</summary>
		internal Rectangle GetCheckBoxBounds(BetterListViewItem item)
		{
			Rectangle cell = GetCellBounds(item, 0);
			// In Tile the check box sits at the top of the item. In the other views it is centred
			// vertically.
			int top = ViewInternal == BetterListViewViewInternal.Tile ? cell.Y + ElementPadding : cell.Y + (cell.Height - CheckBoxSize) / 2;
			return new Rectangle(cell.X + ElementPadding, top, CheckBoxSize, CheckBoxSize);
		}

		/// <summary>Content bounds of a group's expand button, or empty when it has none.</summary>
		internal Rectangle GetExpandButtonBounds(BetterListViewGroup group)
		{
			// The bounds are empty when buttons are off, when the group does not allow one, or
			// when the group was not laid out.
			if (!showGroupExpandButtons || !group.AllowShowExpandButton || group.Bounds.IsEmpty)
				return Rectangle.Empty;
			return new Rectangle(group.Bounds.X + ElementPadding + 2, group.Bounds.Y + (group.Bounds.Height - ExpandButtonSize) / 2, ExpandButtonSize, ExpandButtonSize);
		}

		/// <summary>Tells what is at a client point.</summary>
		public BetterListViewHitTestInfo HitTest(Point point)
		{
			RefreshView();
			if (point.Y < headerHeight && ColumnHeadersVisible)
			{
				foreach (BetterListViewColumnHeader column in headerElements)
				{
					Rectangle bounds = GetHeaderBounds(column);
					// The border test runs before the containment test and covers 3 pixels on each
					// side of the right edge. Example: a header ending at 160 reports its border
					// for x 157 to 163, including the first pixels of the next header.
					if (Math.Abs(point.X - bounds.Right) <= 3)
						return new BetterListViewHitTestInfo(BetterListViewHitPart.ColumnHeaderBorder, null, null, null, column);
					if (bounds.Contains(point))
						return new BetterListViewHitTestInfo(BetterListViewHitPart.ColumnHeader, null, null, null, column);
				}
				return BetterListViewHitTestInfo.Empty;
			}
			// Points over the scroll bars, or in the header row while it is hidden, fall outside
			// the content area and hit nothing.
			if (!ContentArea.Contains(point))
				return BetterListViewHitTestInfo.Empty;
			Point content = ToContent(point);
			// Group headers are tested before items.
			foreach (BetterListViewGroup group in visibleGroups)
			{
				if (group.Bounds.Contains(content))
				{
					BetterListViewHitPart part = GetExpandButtonBounds(group).Contains(content) ? BetterListViewHitPart.GroupExpandButton : BetterListViewHitPart.GroupHeader;
					return new BetterListViewHitTestInfo(part, null, null, group, null);
				}
			}
			foreach (BetterListViewItem item in visibleItems)
			{
				if (!item.Bounds.Contains(content))
					continue;
				// The check box hit area is widened by 2 pixels on each side.
				if (m_CheckBoxes != BetterListViewCheckBoxes.Hide && Rectangle.Inflate(GetCheckBoxBounds(item), 2, 2).Contains(content))
					return new BetterListViewHitTestInfo(BetterListViewHitPart.ItemCheckBox, item, item.SubItems[0], null, null);
				if (ViewInternal == BetterListViewViewInternal.DetailsColumns)
				{
					// Subitem cells are tested from column 1 onward. Column 0 falls through to an
					// Item hit.
					for (int index = 1; index < columns.Count && index < item.SubItems.Count; index++)
					{
						if (GetCellBounds(item, index).Contains(content))
							return new BetterListViewHitTestInfo(BetterListViewHitPart.SubItem, item, item.SubItems[index], null, null);
					}
				}
				// Without full-row selection, a point right of the first cell hits nothing in the
				// Details views.
				if (!m_FullRowSelect && ViewInternal != BetterListViewViewInternal.Tile && content.X > GetCellBounds(item, 0).Right)
					return BetterListViewHitTestInfo.Empty;
				return new BetterListViewHitTestInfo(BetterListViewHitPart.Item, item, item.SubItems[0], null, null);
			}
			return BetterListViewHitTestInfo.Empty;
		}

		#endregion

		#region Input dispatch

		// Each area of the control (columns, selection, drag and drop, label editing and search)
		// handles input in its own part; a part sets handled to stop the parts after it.

		/// <summary>The modifier keys held now; every input part reads them here.</summary>
		internal virtual Keys ModifierKeysState
		{
			// Reads Control.ModifierKeys. Because it is virtual, a derived class can supply a
			// different state.
			get { return ModifierKeys; }
		}

		/// <summary>
		/// A partial method that has no implementation is removed from the build together with its
		/// calls, so missing parts cost nothing.
		/// </summary>
		partial void EditMouseDown(MouseEventArgs e, ref bool handled);
		partial void ColumnsMouseDown(MouseEventArgs e, ref bool handled);
		partial void SelectionMouseDown(MouseEventArgs e, ref bool handled);
		partial void DragMouseDown(MouseEventArgs e, ref bool handled);
		partial void ColumnsMouseMove(MouseEventArgs e, ref bool handled);
		partial void DragMouseMove(MouseEventArgs e, ref bool handled);
		partial void SelectionMouseMove(MouseEventArgs e, ref bool handled);
		partial void ColumnsMouseUp(MouseEventArgs e, ref bool handled);
		partial void DragMouseUp(MouseEventArgs e, ref bool handled);
		partial void SelectionMouseUp(MouseEventArgs e, ref bool handled);
		partial void EditMouseUp(MouseEventArgs e, ref bool handled);
		partial void ColumnsMouseDoubleClick(MouseEventArgs e, ref bool handled);
		partial void SelectionMouseDoubleClick(MouseEventArgs e, ref bool handled);
		partial void EditKeyDown(KeyEventArgs e, ref bool handled);
		partial void SelectionKeyDown(KeyEventArgs e, ref bool handled);
		partial void SearchKeyPress(KeyPressEventArgs e, ref bool handled);

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// A read-only control skips every input part, but the base events are still raised.
			// Focus is taken before the parts run. The parts run in this order: edit, columns,
			// selection, drag.
			if (!readOnly)
			{
				bool handled = false;
				if (!Focused)
					Focus();
				EditMouseDown(e, ref handled);
				if (!handled)
					ColumnsMouseDown(e, ref handled);
				if (!handled)
					SelectionMouseDown(e, ref handled);
				if (!handled)
					DragMouseDown(e, ref handled);
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (!readOnly)
			{
				bool handled = false;
				// Moves go to columns, then drag, then selection.
				ColumnsMouseMove(e, ref handled);
				if (!handled)
					DragMouseMove(e, ref handled);
				if (!handled)
					SelectionMouseMove(e, ref handled);
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (!readOnly)
			{
				bool handled = false;
				// Releases go to columns, then drag, then selection, then edit.
				ColumnsMouseUp(e, ref handled);
				if (!handled)
					DragMouseUp(e, ref handled);
				if (!handled)
					SelectionMouseUp(e, ref handled);
				if (!handled)
					EditMouseUp(e, ref handled);
			}
			base.OnMouseUp(e);
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			if (!readOnly)
			{
				bool handled = false;
				ColumnsMouseDoubleClick(e, ref handled);
				if (!handled)
					SelectionMouseDoubleClick(e, ref handled);
			}
			base.OnMouseDoubleClick(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (!readOnly)
			{
				bool handled = false;
				EditKeyDown(e, ref handled);
				if (!handled)
					SelectionKeyDown(e, ref handled);
				// Uses OR, so a Handled value already set by the caller is kept.
				e.Handled |= handled;
			}
			base.OnKeyDown(e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (!readOnly)
			{
				bool handled = false;
				SearchKeyPress(e, ref handled);
				e.Handled |= handled;
			}
			base.OnKeyPress(e);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			// Arrow keys, Home, End, PageUp and PageDown count as input keys whatever modifiers
			// are held, so they reach OnKeyDown instead of moving focus to another control.
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
				case Keys.Home:
				case Keys.End:
				case Keys.PageUp:
				case Keys.PageDown:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			// Selection colours and the focus rectangle depend on Focused, so gaining or losing
			// focus repaints.
			base.Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			base.Invalidate();
		}

		#endregion

		#region Painting

		protected override void OnPaint(PaintEventArgs e)
		{
			RefreshView();
			Graphics graphics = e.Graphics;
			Rectangle area = ContentArea;
			Rectangle sortedBounds = Rectangle.Empty;
			// The sorted column band is used only while columns show. It is drawn when the mode is
			// ShowAlways, or when it is ShowMultiColumnOnly and there is more than one column.
			if (sortedColumn != null && sortedColumn.SortOrder != BetterListViewSortOrder.None && ColumnsVisible)
				sortedBounds = new Rectangle(GetHeaderBounds(sortedColumn).X, area.Y, sortedColumn.Width, area.Height);
			bool drawSorted = !sortedBounds.IsEmpty && (m_SortedColumnsRowsHighlight == BetterListViewSortedColumnsRowsHighlight.ShowAlways
				|| (m_SortedColumnsRowsHighlight == BetterListViewSortedColumnsRowsHighlight.ShowMultiColumnOnly && columns.Count > 1));
			// The background covers the header row and the content area down to its bottom, but
			// not the scroll bars.
			OnDrawBackground(new BetterListViewDrawBackgroundEventArgs(graphics, new Rectangle(0, 0, area.Width, area.Bottom), sortedBounds, drawSorted));

			// Groups and items are clipped to the content area, so rows scrolled under the header
			// row are not drawn over it. Only elements that intersect the area are painted.
			graphics.SetClip(area);
			foreach (BetterListViewGroup group in visibleGroups)
			{
				Rectangle bounds = ToClient(group.Bounds);
				if (bounds.IntersectsWith(area))
				{
					OnDrawGroupBackground(new BetterListViewDrawGroupBackgroundEventArgs(graphics, group, bounds));
					OnDrawGroup(new BetterListViewDrawGroupEventArgs(graphics, group, bounds));
				}
			}
			foreach (BetterListViewItem item in visibleItems)
			{
				Rectangle bounds = ToClient(item.Bounds);
				if (bounds.IntersectsWith(area))
				{
					OnDrawItemBackground(new BetterListViewDrawItemBackgroundEventArgs(graphics, item, bounds));
					OnDrawItem(new BetterListViewDrawItemEventArgs(graphics, item, bounds));
				}
			}
			// The insertion mark and drag selection are painted after the items and inside the
			// same clip.
			PaintOverlays(graphics);
			graphics.ResetClip();

			// The header row is painted after the items, clipped to its own strip, and only when
			// it shows.
			if (headerHeight > 0)
			{
				Rectangle headerRow = new Rectangle(0, 0, area.Width, headerHeight);
				graphics.SetClip(headerRow);
				OnDrawColumnHeaderBackground(new BetterListViewDrawColumnHeaderBackgroundEventArgs(graphics, headerRow));
				foreach (BetterListViewColumnHeader column in headerElements)
				{
					Rectangle bounds = GetHeaderBounds(column);
					if (bounds.IntersectsWith(headerRow))
						OnDrawColumnHeader(new BetterListViewDrawColumnHeaderEventArgs(graphics, column, new BetterListViewColumnHeaderStateInfo(column.SortOrder, false), bounds));
				}
				graphics.ResetClip();
			}
			// The column overlay is painted after the clip is reset, so the resize line can run
			// across both the header row and the items.
			PaintColumnOverlay(graphics);
			if (hScrollBar.Visible && vScrollBar.Visible)
				graphics.FillRectangle(SystemBrushes.Control, vScrollBar.Left, hScrollBar.Top, vScrollBar.Width, hScrollBar.Height);
			base.OnPaint(e);
		}

		/// <summary>Paints what lies over the items: the insertion mark.</summary>
		private void PaintOverlays(Graphics graphics)
		{
			if (!insertionMark.IsEmpty)
			{
				Rectangle bounds;
				// The mark's Index is a display-order position. Below Count, the mark is drawn
				// over the top edge of that item. Otherwise it is drawn under
				// insertionMarkEndItem, or at the top of the content area when that is null.
				if (insertionMark.Index < itemsInDisplayOrder.Count)
				{
					Rectangle item = ToClient(itemsInDisplayOrder[insertionMark.Index].Bounds);
					bounds = new Rectangle(item.X, item.Y - 1, item.Width, 3);
				}
				else
				{
					Rectangle item = insertionMarkEndItem != null ? ToClient(insertionMarkEndItem.Bounds) : new Rectangle(ContentArea.Location, new Size(ContentArea.Width, 1));
					bounds = new Rectangle(item.X, item.Bottom - 1, item.Width, 3);
				}
				// A new mark is passed with m_ColorInsertionMark, so the painted colour follows
				// the control's setting.
				OnDrawInsertionMark(new BetterListViewDrawInsertionMarkEventArgs(graphics, new BetterListViewInsertionMark(insertionMark.Index, m_ColorInsertionMark), bounds));
			}
			PaintDragSelection(graphics);
		}

		/// <summary>Paints the drag selection rectangle while the user drags one.</summary>
		partial void PaintDragSelection(Graphics graphics);

		/// <summary>Paints what column resizing and reordering show over the headers and items.</summary>
		partial void PaintColumnOverlay(Graphics graphics);

		/// <summary>Paints the background of the header row, then raises DrawColumnHeaderBackground.</summary>
		protected virtual void OnDrawColumnHeaderBackground(BetterListViewDrawColumnHeaderBackgroundEventArgs eventArgs)
		{
			// Painter draws the default background first, so handlers draw over it.
			Painter.PaintHeaderBackground(eventArgs.Graphics, eventArgs.Bounds);
			if (drawColumnHeaderBackgroundHandler != null)
			{
				drawColumnHeaderBackgroundHandler(this, eventArgs);
			}
		}

		/// <summary>Paints the background of a group header, then raises DrawGroupBackground.</summary>
		protected virtual void OnDrawGroupBackground(BetterListViewDrawGroupBackgroundEventArgs eventArgs)
		{
			// The focused group header gets a light fill only while the control itself has focus.
			if (ReferenceEquals(focusedItemInfo.Item, eventArgs.Group) && Focused)
				eventArgs.Graphics.FillRectangle(SystemBrushes.ControlLight, eventArgs.Bounds);
			if (drawGroupBackgroundHandler != null)
			{
				drawGroupBackgroundHandler(this, eventArgs);
			}
		}

		/// <summary>Paints a group header (expand button, image, text, line), then raises DrawGroup.</summary>
		protected virtual void OnDrawGroup(BetterListViewDrawGroupEventArgs eventArgs)
		{
			BetterListViewGroup group = eventArgs.Group;
			Rectangle bounds = eventArgs.Bounds;
			Rectangle button = GetExpandButtonBounds(group);
			int left = bounds.X + ElementPadding;
			// The text starts after the expand button and the group image, when they show, and
			// takes the rest of the header.
			if (!button.IsEmpty)
			{
				Painter.PaintExpandButton(eventArgs.Graphics, ToClient(button), group.IsExpanded, ForeColorGroups);
				left = ToClient(button).Right + ElementPadding;
			}
			if (groupImageList != null && group.ImageIndex >= 0 && group.ImageIndex < groupImageList.Images.Count)
			{
				groupImageList.Draw(eventArgs.Graphics, left, bounds.Y + (bounds.Height - groupImageList.ImageSize.Height) / 2, group.ImageIndex);
				left += groupImageList.ImageSize.Width + ElementPadding;
			}
			Rectangle textBounds = new Rectangle(left, bounds.Y, Math.Max(0, bounds.Right - left - ElementPadding), bounds.Height);
			Painter.PaintText(eventArgs.Graphics, group.Header, FontGroups, textBounds, ForeColorGroups, group.HeaderAlignmentHorizontal);
			using (Pen pen = new Pen(ForeColorGroups))
				eventArgs.Graphics.DrawLine(pen, bounds.X + ElementPadding, bounds.Bottom - 2, bounds.Right - ElementPadding, bounds.Bottom - 2);
			if (drawGroupHandler != null)
			{
				drawGroupHandler(this, eventArgs);
			}
		}

		/// <summary>Whether selection shows as selected now (HideSelectionMode when unfocused).</summary>
		private bool SelectionShown
		{
			// Selection shows while the control or a child has focus. When unfocused, it shows
			// only if hideSelectionMode is not Hide.
			get { return Focused || ContainsFocus || hideSelectionMode != BetterListViewHideSelectionMode.Hide; }
		}

		/// <summary>Paints an item's background (sorted column, selection, grid lines), then raises DrawItemBackground.</summary>
		protected virtual void OnDrawItemBackground(BetterListViewDrawItemBackgroundEventArgs eventArgs)
		{
			Graphics graphics = eventArgs.Graphics;
			BetterListViewItem item = eventArgs.Item;
			bool details = ViewInternal == BetterListViewViewInternal.DetailsColumns;
			// The sorted column's cell in each row is tinted under the selection.
			if (details && sortedColumn != null && sortedColumn.SortOrder != BetterListViewSortOrder.None && m_SortedColumnsRowsHighlight != BetterListViewSortedColumnsRowsHighlight.Hide
				&& (columns.Count > 1 || m_SortedColumnsRowsHighlight == BetterListViewSortedColumnsRowsHighlight.ShowAlways))
			{
				using (SolidBrush brush = new SolidBrush(m_ColorSortedColumn))
					graphics.FillRectangle(brush, ToClient(GetCellBounds(item, sortedColumn.Index)));
			}
			if (selectedItems.Contains(item) && SelectionShown)
			{
				// With full-row selection, or outside DetailsColumns, the whole item is filled.
				// Otherwise only the first cell is filled.
				Rectangle selection = m_FullRowSelect || !details ? eventArgs.Bounds : ToClient(GetCellBounds(item, 0));
				bool active = Focused || ContainsFocus;
				// A selection shown without focus uses the lighter inactive colour.
				graphics.FillRectangle(active ? SystemBrushes.Highlight : SystemBrushes.ControlLight, selection);
			}
			if (ReferenceEquals(item, dropHighlightItem))
			{
				// The item under a drop gets a translucent tint of the insertion mark colour.
				using (SolidBrush brush = new SolidBrush(Color.FromArgb(96, m_ColorInsertionMark)))
					graphics.FillRectangle(brush, eventArgs.Bounds);
			}
			if (details && m_GridLines != BetterListViewGridLines.None)
			{
				using (Pen pen = new Pen(m_ColorGridLines))
				{
					Rectangle bounds = eventArgs.Bounds;
					if (m_GridLines != BetterListViewGridLines.Horizontal)
					{
						// Vertical grid lines fall on the last pixel of each header in display
						// order.
						foreach (BetterListViewColumnHeader column in headerElements)
							graphics.DrawLine(pen, ToClient(column.Bounds).Right - 1, bounds.Top, ToClient(column.Bounds).Right - 1, bounds.Bottom);
					}
					if (m_GridLines != BetterListViewGridLines.Vertical)
						graphics.DrawLine(pen, bounds.Left, bounds.Bottom - 1, bounds.Right, bounds.Bottom - 1);
				}
			}
			if (drawItemBackgroundHandler != null)
			{
				drawItemBackgroundHandler(this, eventArgs);
			}
		}

		/// <summary>Paints an item (check box, image, texts, focus), then raises DrawItem.</summary>
		protected virtual void OnDrawItem(BetterListViewDrawItemEventArgs eventArgs)
		{
			Graphics graphics = eventArgs.Graphics;
			BetterListViewItem item = eventArgs.Item;
			// Highlight text colour is used only while focused. An unfocused selection keeps the
			// normal text colour on its lighter fill.
			bool selected = selectedItems.Contains(item) && SelectionShown && (Focused || ContainsFocus);
			if (m_CheckBoxes != BetterListViewCheckBoxes.Hide)
				Painter.PaintCheckBox(graphics, ToClient(GetCheckBoxBounds(item)), item.checkState, Enabled && !readOnly);
			ImageList imageList = CurrentImageList;
			if (imageList != null && item.ImageIndex >= 0 && item.ImageIndex < imageList.Images.Count)
			{
				Rectangle cell = ToClient(GetCellBounds(item, 0));
				// The image sits after the check box when check boxes show.
				int left = cell.X + ElementPadding + (m_CheckBoxes != BetterListViewCheckBoxes.Hide ? CheckBoxSize + ElementPadding : 0);
				int top = ViewInternal == BetterListViewViewInternal.Tile ? cell.Y + ElementPadding : cell.Y + (cell.Height - imageList.ImageSize.Height) / 2;
				imageList.Draw(graphics, left, top, item.ImageIndex);
			}
			// Details draws only the first cell. Tile draws as many cells as lines fit, at least
			// one; for example, 48 - 6 = 42 gives 42 / 15 = 2 lines with a 15-pixel font.
			// DetailsColumns draws as many cells as there are both columns and cells.
			int cellCount = ViewInternal == BetterListViewViewInternal.Details ? 1 : (ViewInternal == BetterListViewViewInternal.Tile ? Math.Min(item.SubItems.Count, Math.Max(1, (item.Bounds.Height - 2 * ElementPadding) / FontItems.Height)) : Math.Min(columns.Count, item.SubItems.Count));
			for (int index = 0; index < cellCount; index++)
			{
				BetterListViewSubItem subItem = item.SubItems[index];
				Rectangle textBounds = ToClient(GetTextBounds(item, index));
				// Selected cells use highlight text with full-row selection, in column 0, or
				// outside DetailsColumns. Second and later Tile lines are grey, and a disabled
				// control greys every cell.
				Color color = selected && (m_FullRowSelect || index == 0 || ViewInternal != BetterListViewViewInternal.DetailsColumns) ? SystemColors.HighlightText : (index > 0 && ViewInternal == BetterListViewViewInternal.Tile ? SystemColors.GrayText : ForeColor);
				if (!Enabled)
					color = SystemColors.GrayText;
				Painter.PaintText(graphics, subItem.Text, FontItems, textBounds, color, subItem.AlignHorizontal);
				PaintSearchHighlight(graphics, item, index, textBounds);
			}
			if (ReferenceEquals(focusedItemInfo.Item, item) && Focused)
			{
				// In DetailsColumns, a focused column after the first draws the focus rectangle
				// around that cell only.
				Rectangle focus = focusedItemInfo.ColumnIndex > 0 && ViewInternal == BetterListViewViewInternal.DetailsColumns ? ToClient(GetCellBounds(item, focusedItemInfo.ColumnIndex)) : eventArgs.Bounds;
				ControlPaint.DrawFocusRectangle(graphics, focus);
			}
			if (drawItemHandler != null)
			{
				drawItemHandler(this, eventArgs);
			}
		}

		/// <summary>Paints the part of a cell's text that the keyboard search matched.</summary>
		partial void PaintSearchHighlight(Graphics graphics, BetterListViewItem item, int columnIndex, Rectangle textBounds);

		/// <summary>Paints a line in ColorInsertionMark, then raises DrawInsertionMark.</summary>
		protected virtual void OnDrawInsertionMark(BetterListViewDrawInsertionMarkEventArgs eventArgs)
		{
			// The fill uses the colour carried by the mark, which PaintOverlays sets from the
			// control.
			using (SolidBrush brush = new SolidBrush(eventArgs.InsertionMark.Color))
				eventArgs.Graphics.FillRectangle(brush, eventArgs.Bounds);
			if (drawInsertionMarkHandler != null)
			{
				drawInsertionMarkHandler(this, eventArgs);
			}
		}

		/// <summary>Paints the drag selection rectangle, then raises DrawDragSelection.</summary>
		protected virtual void OnDrawDragSelection(BetterListViewDrawDragSelectionEventArgs eventArgs)
		{
			// The fill is a translucent highlight, and the outline is inset by one pixel so it
			// stays inside the bounds.
			using (SolidBrush brush = new SolidBrush(Color.FromArgb(64, SystemColors.Highlight)))
				eventArgs.Graphics.FillRectangle(brush, eventArgs.Bounds);
			eventArgs.Graphics.DrawRectangle(SystemPens.Highlight, eventArgs.Bounds.X, eventArgs.Bounds.Y, eventArgs.Bounds.Width - 1, eventArgs.Bounds.Height - 1);
			if (drawDragSelectionHandler != null)
			{
				drawDragSelectionHandler(this, eventArgs);
			}
		}

		#endregion
	}
}
