using System;

/// <summary>What changed on an element, as a collection tells its owner.</summary>
internal enum ElementPropertyKind
{
	/// <summary>The element was added to the collection.</summary>
	Added,
	/// <summary>The element was removed from the collection.</summary>
	Removed,
	/// <summary>A property that changes the element's size or content.</summary>
	Layout,
	/// <summary>A property that changes only how the element looks.</summary>
	Appearance,
	/// <summary>The check state of an item.</summary>
	CheckState
}

namespace ComponentOwl.BetterListView
{
	/// <summary>Check box display.</summary>
	public enum BetterListViewCheckBoxes { Hide, TwoState, ThreeState }

	/// <summary>What caused a check state change.</summary>
	public enum BetterListViewCheckStateChangeMode { UserCode, Mouse, Keyboard }

	/// <summary>Resolved style of one column header.</summary>
	public enum BetterListViewColumnHeaderStyle { None, Nonclickable, Clickable }

	/// <summary>How column headers are displayed.</summary>
	public enum BetterListViewColumnHeaderDisplayMode { Default }

	/// <summary>Column reordering by the user.</summary>
	public enum BetterListViewColumnReorderMode { Disabled, Enabled }

	/// <summary>Where the context menu shows.</summary>
	public enum BetterListViewContextMenuPlacement { AtPointer }

	/// <summary>How the drop target shows while dragging.</summary>
	public enum BetterListViewDragDropDisplay { Default, Highlight, InsertionMark }

	/// <summary>Grid lines in Details view.</summary>
	public enum BetterListViewGridLines { None, Vertical, Horizontal, Grid }

	/// <summary>Behavior of group headers.</summary>
	[Flags]
	public enum BetterListViewGroupHeaderBehavior
	{
		None = 0,
		/// <summary>Group headers show.</summary>
		Visible = 1,
		/// <summary>Group headers take focus from the keyboard, and Left/Right collapse and expand them.</summary>
		KeyboardFocus = 2,
		/// <summary>A click on a group header focuses it.</summary>
		MouseFocus = 4,
		All = Visible | KeyboardFocus | MouseFocus
	}

	/// <summary>Appearance and behavior of column headers.</summary>
	public enum BetterListViewHeaderStyle { None, Nonclickable, Clickable }

	/// <summary>Selection display when the control has no focus.</summary>
	public enum BetterListViewHideSelectionMode { Hide, FadedUsingDrawModes }

	/// <summary>Kinds of pending redraw work.</summary>
	[Flags]
	public enum BetterListViewInvalidationFlags { None = 0, Position = 1, Draw = 2 }

	/// <summary>How much of the layout must be redone, from least to most.</summary>
	public enum BetterListViewInvalidationLevel { None, MeasureContent, MeasureElements, Setup }

	/// <summary>Item reordering by drag and drop.</summary>
	public enum BetterListViewItemReorderMode { Disabled }

	/// <summary>Item reordering options.</summary>
	[Flags]
	public enum BetterListViewItemReorderOptions { None = 0 }

	/// <summary>How label editing starts.</summary>
	[Flags]
	public enum BetterListViewLabelEditActivation
	{
		/// <summary>Only a call starts editing.</summary>
		None = 0,
		/// <summary>F2 starts editing.</summary>
		Keyboard = 1,
		/// <summary>A click on the focused item's label starts editing.</summary>
		SingleClick = 2,
		Default = Keyboard | SingleClick
	}

	/// <summary>Label editing mode.</summary>
	public enum BetterListViewLabelEditMode
	{
		None,
		/// <summary>The built-in text box edits the label.</summary>
		Text,
		/// <summary>The RequestEmbeddedControl handler gives the editor.</summary>
		CustomControl,
		/// <summary>Editing allowed for the user, with the built-in text box.</summary>
		AllowViaUser = Text
	}

	/// <summary>Scroll bar display.</summary>
	public enum BetterListViewScrollBarDisplayMode { ShowIfNeeded, Hide, ShowAlways }

	/// <summary>What caused a selection change.</summary>
	public enum BetterListViewSelectionChangeMode { UserCode, PropertyChanged, Mouse, Keyboard }

	/// <summary>Sort order of a column.</summary>
	public enum BetterListViewSortOrder { None, Ascending, Descending }

	/// <summary>When the sorted column's cells are highlighted.</summary>
	public enum BetterListViewSortedColumnsRowsHighlight { ShowMultiColumnOnly, ShowAlways, Hide }

	/// <summary>Whether sub-items can hold focus.</summary>
	public enum BetterListViewSubItemFocusBehavior { None, All, Auto }

	/// <summary>Tool tip behavior.</summary>
	public enum BetterListViewToolTipOptions
	{
		/// <summary>Shows a tool tip when the text does not fit.</summary>
		Default,
		/// <summary>Shows a tool tip on every element.</summary>
		Always
	}

	/// <summary>Unselection behavior.</summary>
	public enum BetterListViewUnselectionBehavior { Default }

	/// <summary>Way of displaying the items.</summary>
	public enum BetterListViewView { Details, Tile }

	/// <summary>The layout in use.</summary>
	public enum BetterListViewViewInternal { Details, DetailsColumns, Tile }

	/// <summary>Keyboard search mode.</summary>
	public enum BetterListViewSearchMode { Disabled, Prefix, Substring }

	/// <summary>Horizontal text alignment.</summary>
	public enum TextAlignmentHorizontal { Default, Left, Center, Right }

	/// <summary>Layout state of an element.</summary>
	public enum ElementState { Invalidated, Measured }

	/// <summary>Parts of the control a point can fall on.</summary>
	public enum BetterListViewHitPart { None, ColumnHeader, ColumnHeaderBorder, GroupHeader, GroupExpandButton, Item, ItemCheckBox, SubItem }
}
