using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Design;

namespace ComponentOwl.BetterListView
{
	public partial class BetterListView: BetterListViewBase, IEnumerable<BetterListViewItem>
	{
		#region Public properties
		[
		Category("Behavior"),
		Description("Time period (in milliseconds) before group or item is expanded when dragging data over it"),
		DefaultValue(1000),
		]
		public int AutoExpandDelay
		{
			get
			{
				return autoExpandDelay;
			}
			set
			{
				// Zero is accepted. Negative values are rejected.
				Assertions.Require(value >= 0, EncodedStrings.Decode(38690));
				autoExpandDelay = value;
			}
		}
		
		[
		Category("Behavior"),
		Description("Allow jumping to item on another side of the list by moving selection"),
		DefaultValue(false),
		]
		public bool CircularSelection
		{
			get
			{
				return circularSelection;
			}
			set
			{
				circularSelection = value;
			}
		}

		internal BetterListViewUnselectionBehavior UnselectionBehavior
		{
			get
			{
				return unselectionBehavior;
			}
		}
		
		[
		Category("Behavior"),
		Description("Column reordering mode"),
		]
		public BetterListViewColumnReorderMode ColumnReorderMode
		{
			get
			{
				return columnReorderMode;
			}
			set
			{
				columnReorderMode = value;
			}
		}

		[
		Category("Behavior"),		
		Description("Collection of column headers"),	
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Localizable(true),	
		MergableProperty(false),
		]
		public BetterListViewColumnHeaderCollection Columns
		{
			get
			{
				return columns;
			}
		}
		
		[
		Category("Behavior"),
		Description("Common ContextMenuStrip"),
		DefaultValue(null),
		]
		public override ContextMenuStrip ContextMenuStrip
		{
			get
			{
				return contextMenuStrip;
			}
			set
			{
				contextMenuStrip = value;
			}
		}

		internal BetterListViewContextMenuPlacement ContextMenuPlacement
		{
			get
			{
				return contextMenuPlacement;
			}
		}

		internal ContextMenuStrip EmptyContextMenuStrip
		{
			get
			{
				return null;
			}
		}

		internal ContextMenuStrip EmptyContextMenuStripSecond
		{
			get
			{
				return null;
			}
		}
		

		internal ContextMenuStrip EmptyContextMenuStripThird
		{
			get
			{
				return null;
			}
		}

		[
		Category("Behavior"),
		Description("Allow item selection inversion by holding Control key while drag selecting items"),
		DefaultValue(false),
		]
		public bool DragSelectionInversion
		{
			get
			{
				return dragSelectionInversion;
			}
			set
			{
				dragSelectionInversion = value;
			}
		}

		[
		Category("Behavior"),
		Description("Extra behavior of group headers when interacting with keyboard and mouse"),
		DefaultValue(BetterListViewGroupHeaderBehavior.All),
		Editor(typeof(DragEffectsEditor), typeof(UITypeEditor)),
		]
		public BetterListViewGroupHeaderBehavior GroupHeaderBehavior
		{
			get
			{
				return groupHeaderBehavior;
			}
			set
			{
				groupHeaderBehavior = value;
				
				InvalidateAll(BetterListViewInvalidationLevel.MeasureElements, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
				RefreshView();
			}
		}
		
		[
		Category("Behavior"),
		Description("Check all selected items when a single selected item is checked"),
		DefaultValue(true)
		]
		public bool GroupItemCheck
		{
			get
			{
				return groupItemCheck;
			}
			set
			{
				groupItemCheck = value;
			}
		}
		
		[
		Category("Behavior"),		
		Description("Collection of BetterListView groups"),	
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Localizable(true),
		MergableProperty(false),
		]
		public BetterListViewGroupCollection Groups
		{
			get
			{
				return groups;
			}
		}

		[Category("Behavior")]		
		[Description("Gets or sets appearance and behavor of column headers"),
		DefaultValue(BetterListViewHeaderStyle.Clickable)]
		public BetterListViewHeaderStyle HeaderStyle
		{
			get
			{
				return headerStyle;
			}
			set
			{
				BetterListViewHeaderStyle oldValue = headerStyle;
				
				// Skipping an unchanged value avoids a layout pass and a repaint.
				if (oldValue == value) return;
				
				headerStyle = value;
				
				// Showing or hiding the header row changes the layout, so a full Setup pass is
				// needed. Switching between two visible styles only re-measures elements.
				if (oldValue == BetterListViewHeaderStyle.None || value == BetterListViewHeaderStyle.None)
					InvalidateAll(BetterListViewInvalidationLevel.Setup, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
				else
					InvalidateAll(BetterListViewInvalidationLevel.MeasureElements, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
				
				RefreshView();
			}
		}
		
		[
		Category("Behavior"),
		Description("Hide selection when the control loses focus"),
		DefaultValue(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		]
		public bool HideSelection
		{
			get
			{
				// Only the Hide mode counts as true. Every other HideSelectionMode value reads as
				// false.
				return hideSelectionMode == BetterListViewHideSelectionMode.Hide;
			}
			set
			{
				// Compares through the getter so that, for example, setting false while a non-Hide
				// mode is active does nothing.
				if (HideSelection == value)
					return;
				
				// Setting false always picks FadedUsingDrawModes, whatever mode was set before.
				// Use HideSelectionMode to pick another mode.
				hideSelectionMode = value ? BetterListViewHideSelectionMode.Hide : BetterListViewHideSelectionMode.FadedUsingDrawModes;
				
				InvalidateAll(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
				RefreshView();
			}
		}

		[
		Category("Behavior"),
		Description("The item selection display mode when control loses focus")
		]
		public BetterListViewHideSelectionMode HideSelectionMode
		{
			get
			{
				return hideSelectionMode;
			}
			set
			{
				if (hideSelectionMode == value)
					return;
				
				hideSelectionMode = value;
				
				InvalidateAll(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
				RefreshView();
			}
		}
		
		[
		Category("Behavior"),
		Description("Images to be displayed on items (common for all views)"),
		DefaultValue(null)
		]
		public ImageList ImageList
		{
			// Returns the one image list shared by every view mode, or null when view modes use
			// different lists. With no entries at all it also returns null.
			get
			{
				ImageList imageList = null;
				
				foreach (ImageList item in imageLists.Values)
				{
					if (imageList == null)
						imageList = item;
					else if (!object.ReferenceEquals(imageList, item))
					{
						return null;
					}
				}
				
				return imageList;
			}
			set
			{
				// Assigns the same list to every value of BetterListViewView, so the getter
				// reports it back afterwards.
				foreach (BetterListViewView viewMode in Enum.GetValues(typeof(BetterListViewView)))
				{
					SetImageListItems(viewMode, value);
				}
			}
		}

		[
		Category("Behavior"),
		Description("Images to be displayed on column headers"),
		DefaultValue(null)
		]
		public ImageList ImageListColumns
		{
			get
			{
				return headerImageList;
			}
			set
			{
				// Reference comparison, so assigning the same ImageList instance does nothing.
				if (object.ReferenceEquals(headerImageList, value))
					return;
				
				headerImageList = value;
				
				// The repaint is skipped when no column headers are shown, because nothing would
				// change.
				if (ColumnHeadersVisible)
				{
					InvalidateAll(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
					RefreshView();
				}
			}
		}
		
		[
		Category("Behavior"),
		Description("Images to be displayed on groups"),
		DefaultValue(null)
		]
		public ImageList ImageListGroups
		{
			get
			{
				return groupImageList;
			}
			set
			{
				if (object.ReferenceEquals(groupImageList, value))
					return;
				
				groupImageList = value;
				
				// The repaint is skipped when groups are not shown.
				if (GroupsVisible)
				{
					InvalidateAll(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
					RefreshView();
				}
			}
		}
		
		[
		Category("Behavior"),
		Description("Item Drag and Drop display mode when dragging data from another control")
		]
		public BetterListViewDragDropDisplay ItemDropDisplayExternal
		{
			get
			{
				return itemDropDisplayExternal;
			}
			set
			{
				// The comparison runs before Default is mapped, so assigning Default while
				// Highlight is set still runs the reset and repaint.
				if (value == itemDropDisplayExternal)
					return;
				
				// Default is never stored. It becomes Highlight here, so the getter always returns
				// a concrete mode.
				itemDropDisplayExternal = value != BetterListViewDragDropDisplay.Default ? value : BetterListViewDragDropDisplay.Highlight;
				
				// Clears any insertion mark drawn under the old display mode before repainting.
				insertionMark = BetterListViewInsertionMark.Empty;
				InvalidateAll(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
				RefreshView();
			}
		}
		
		[
		Category("Behavior"),
		Description("Item Drag and Drop display mode when dragging data within control")
		]
		public BetterListViewDragDropDisplay ItemDropDisplayInternal
		{
			get
			{
				return itemDropDisplayInternal;
			}
			set
			{
				if (value == itemDropDisplayInternal)
					return;
				
				// Default is never stored. It becomes InsertionMark for drags within the control.
				itemDropDisplayInternal = value != BetterListViewDragDropDisplay.Default ? value : BetterListViewDragDropDisplay.InsertionMark;
				
				insertionMark = BetterListViewInsertionMark.Empty;
				InvalidateAll(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
				RefreshView();
			}
		}

		internal BetterListViewItemReorderMode ItemReorderMode
		{
			get
			{
				return this.itemReorderMode;
			}
		}
		
		internal BetterListViewItemReorderOptions ItemReorderOptions
		{
			get
			{
				return this.itemReorderOptions;
			}
		}

		[
		Category("Behavior"),
		Description("Collection of BetterListView items"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Localizable(true),
		MergableProperty(false),
		]
		public BetterListViewItemCollection Items
		{
			get
			{
				return items;
			}
		}
		
		[
		Category("Behavior"),
		Description("Enable in-place item label editing"),
		DefaultValue(false),
		RefreshProperties(RefreshProperties.All),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		]
		public bool LabelEdit
		{
			get
			{
				// True when either items or sub-items allow editing. The setter changes the item
				// mode but leaves the sub-item mode alone when turning editing on.
				return this.labelEditModeItems != BetterListViewLabelEditMode.None || this.labelEditModeSubItems != BetterListViewLabelEditMode.None;
			}
			set
			{
				IsEditRunning(true);
				
				// True maps to AllowViaUser only. Other edit modes are reachable through
				// LabelEditModeItems.
				BetterListViewLabelEditMode labelEditMode = value ? BetterListViewLabelEditMode.AllowViaUser : BetterListViewLabelEditMode.None;
				
				if (this.labelEditModeItems == labelEditMode && this.LabelEdit == value)
					return;
				
				this.labelEditModeItems = labelEditMode;
				
				// Turning editing off also clears the sub-item mode, so the getter then reports
				// false.
				if (!value)
				{
					this.labelEditModeSubItems = BetterListViewLabelEditMode.None;
				}
				
				// Tells accessibility clients that the editable state may have changed.
				AccessibilityNotifyClients(AccessibleEvents.StateChange, 0);
			}
		}
		
		[
		Category("Behavior"),
		Description("Label editing activation method"),
		Editor(typeof(DragEffectsEditor), typeof(UITypeEditor)),
		]
		public BetterListViewLabelEditActivation LabelEditActivation
		{
			get
			{
				return labelEditActivation;
			}
			set
			{
				IsEditRunning(true);
				labelEditActivation = value;
			}
		}

		[
		Category("Behavior"),
		Description("Gets or sets default label editing action when label editing is ended by the control"),
		DefaultValue(true)
		]
		public bool LabelEditDefaultAccept
		{
			get
			{
				return labelEditDefaultAction;
			}
			set
			{
				labelEditDefaultAction = value;
			}
		}
		
		[
		Category("Behavior"),
		Description("Label editing mode for items"),
		RefreshProperties(RefreshProperties.All)
		]
		public BetterListViewLabelEditMode LabelEditModeItems
		{
			get
			{
				return labelEditModeItems;
			}
			set
			{
				IsEditRunning(true);
				
				labelEditModeItems = value;
				
				AccessibilityNotifyClients(AccessibleEvents.StateChange, 0);
			}
		}
		
		[
		Category("Behavior"),
		Description("Label editing mode for sub-items")
		]
		public BetterListViewLabelEditMode LabelEditModeSubItems
		{
			get
			{
				return labelEditModeSubItems;
			}
			set
			{
				IsEditRunning(true);
				
				labelEditModeSubItems = value;
				
				AccessibilityNotifyClients(AccessibleEvents.StateChange, 0);
			}
		}

		[
		Category("Behavior"),
		Description("Maximum allowed automatic size of the column"),
		DefaultValue(1024),
		]
		public int MaximumAutoSizeWidth
		{
			get
			{
				return maximumAutoSizeWidth;
			}
			set
			{
				// Zero is accepted. Negative values are rejected.
				Assertions.Require(value >= 0, EncodedStrings.Decode(38690));
				maximumAutoSizeWidth = value;
			}
		}
		
		[
		Category("Behavior"),
		Description("Relative number of items to scroll for a single mouse wheel detent"),
		DefaultValue(2f),
		]
		public float MouseWheelScrollExtent
		{
			get
			{
				return mouseWheelScrollExtent;
			}
			set
			{
				// NaN and infinity are rejected first, then the value must be strictly positive.
				// For example, 2 scrolls two items per wheel detent.
				Assertions.RequireFiniteNumber(value, EncodedStrings.Decode(35396));
				Assertions.Require(value > 0f, EncodedStrings.Decode(48783));
				mouseWheelScrollExtent = value;
			}
		}
		
		[
		Category("Behavior"),
		Description("Allow multiple items to be selected"),
		DefaultValue(true),
		]
		public bool MultiSelect
		{
			get
			{
				return multiSelect;
			}
			set
			{
				if (multiSelect == value)
					return;
				
				multiSelect = value;
				
				// When multi-selection is turned off, selectedItems[0] is kept and every other
				// selected item is dropped.
				if (!value && SelectedItemsInternal.Count > 1)
				{
					// Only this branch replaces the selection. Turning multi-selection on keeps it
					// unchanged.
					SelectedItemsInternal = new BetterListViewItem [] { selectedItems[0] };
				}
			}
		}
		
		[
		Category("Behavior"),
		Description("The control does not accept keyboard and mouse input"),
		DefaultValue(false),
		]
		public bool ReadOnly
		{
			get
			{
				return readOnly;
			}
			set
			{
				if (readOnly == value)
					return;
				
				readOnly = value;
				
				InvalidateAll(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
				RefreshView();
			}
		}
		
		[
		Category("Behavior"),
		Description("Keyboard searching options"),
		]
		public BetterListViewSearchSettings SearchSettings
		{
			get
			{
				return searchSettings;
			}
			set
			{
				searchSettings = value;
			}
		}
		
		[
		Category("Behavior"),
		Description("Period between searches after the user stopped typing (in milliseconds)"),
		DefaultValue(1000)
		]
		public int SearchTimeoutDelay
		{
			get
			{
				return searchTimeoutDelay;
			}
			set
			{
				// Zero is accepted. Negative values are rejected.
				Assertions.Require(value >= 0, EncodedStrings.Decode(38690));
				searchTimeoutDelay = value;
			}
		}
		
		[
		Category("Behavior"),
		Description("Show header of a default group"),
		DefaultValue(true)
		]
		public bool ShowDefaultGroupHeader
		{
			get
			{
				return showDefaultGroupHeader;
			}
			set
			{
				if (this.showDefaultGroupHeader == value)
					return;
				
				showDefaultGroupHeader = value;
				
				if (!value)
				{
					// With the default group header hidden, the group can no longer hold focus, so
					// focus is cleared.
					if (object.ReferenceEquals(focusedItemInfo.Item, defaultGroup))
					{
						SetFocusedItem(ItemNavigator.Empty, BetterListViewSelectionChangeMode.UserCode);
					}
				}
				
				((IBetterListViewStateElement)defaultGroup).ChangeState(ElementState.Invalidated);
				
				// Every group is invalidated as well as the default group, because their header
				// layout may change too.
				foreach (BetterListViewGroup item in this.Groups)
				{
					((IBetterListViewStateElement)item).ChangeState(ElementState.Invalidated);
				}
				
				// Re-measuring is enough here. The items themselves do not move between groups.
				InvalidateAll(BetterListViewInvalidationLevel.MeasureElements, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
				RefreshView();
			}
		}

		[
		Category("Behavior"),
		Description("Show all groups (including the groups without items)"),
		DefaultValue(false),
		]
		public bool ShowEmptyGroups
		{
			get
			{
				return showEmptyGroups;
			}
			set
			{
				if (this.showEmptyGroups == value)
					return;
				
				showEmptyGroups = value;
				
				// Showing empty groups adds or removes whole groups, so a full Setup pass is
				// needed.
				InvalidateAll(BetterListViewInvalidationLevel.Setup, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
				RefreshView();
			}
		}
		
		[
		Category("Behavior"),
		Description("Show expand buttons on groups"),
		DefaultValue(true)
		]
		public bool ShowGroupExpandButtons
		{
			get
			{
				return showGroupExpandButtons;
			}
			set
			{
				if (showGroupExpandButtons == value)
					return;
				
				showGroupExpandButtons = value;
				
				InvalidateAll(BetterListViewInvalidationLevel.MeasureElements, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
				RefreshView();
			}
		}
		
		[
		Category("Behavior"),
		Description("Show groups containing items"),
		DefaultValue(false)
		]
		public bool ShowGroups
		{
			get
			{
				return showGroups;
			}
			set
			{
				if (showGroups == value)
					return;
				
				showGroups = value;
				
				// Every item is invalidated because turning grouping on or off moves each item
				// between group layout and flat layout.
				foreach (BetterListViewItem item in this)
				{
					((IBetterListViewStateElement)item).ChangeState(ElementState.Invalidated);
				}
				
				InvalidateAll(BetterListViewInvalidationLevel.Setup, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
				RefreshView();
			}
		}

		internal bool GroupHeaderVisibility
		{
			get
			{
				return betterListViewSupportsFileDrop;
			}
		}
		
		[
		Category("Behavior"),
		Description("Show ToolTips on items"),
		DefaultValue(false)
		]
		public bool ShowToolTips
		{
			get
			{
				return showToolTips;
			}
			set
			{
				showToolTips = value;
			}
		}
		
		[
		Category("Behavior"),
		Description("Show ToolTips on column headers"),
		DefaultValue(false)
		]
		public bool ShowToolTipsColumns
		{
			get
			{
				return showToolTipsColumns;
			}
			set
			{
				showToolTipsColumns = value;
			}
		}
		
		[
		Category("Behavior"),
		Description("Show ToolTips on groups"),
		DefaultValue(false)
		]
		public bool ShowToolTipsGroups
		{
			get
			{
				return showToolTipsGroups;
			}
			set
			{
				showToolTipsGroups = value;
			}
		}

		[
		Category("Behavior"),
		Description("Show ToolTips on sub-items"),
		DefaultValue(false)
		]
		public bool ShowToolTipsSubItems
		{
			get
			{
				return showToolTipsSubItems;
			}
			set
			{
				showToolTipsSubItems = value;
			}
		}

		[
		Category("Behavior"),
		Description("Show sorted state, but do not physically sort items"),
		DefaultValue(false)
		]
		public bool SortVirtual
		{
			get
			{
				return sortVirtual;
			}
			set
			{
				if (sortVirtual == value)
					return;

				sortVirtual = value;

				// Turning virtual sorting off sorts the items physically. This is skipped when
				// there are none in display order, and turning it on never re-sorts.
				if (itemsInDisplayOrder.Count > 0 && !value)
					PerformSort(false, false);
			}
		}

		[
		Category("Behavior"),
		Description("Sub-item focus rectangle behavior"),
		]
		public BetterListViewSubItemFocusBehavior SubItemFocusBehavior
		{
			get
			{
				return subItemFocusBehavior;
			}
			set
			{
				if (subItemFocusBehavior == value)
					return;
				
				subItemFocusBehavior = value;
				
				// Column index 0 is the item itself. The reset only matters when a sub-item holds
				// focus.
				if (focusedItemInfo.ColumnIndex > 0)
				{
					bool needReset;
					switch (SubItemFocusBehavior)
					{
						case BetterListViewSubItemFocusBehavior.None:
							needReset = true;
							break;
						case BetterListViewSubItemFocusBehavior.All:
							needReset = false;
							break;
						case BetterListViewSubItemFocusBehavior.Auto:
							// In Auto mode the focused item decides whether its sub-items may keep
							// focus.
							needReset = !((BetterListViewItem) focusedItemInfo.Item).AllowSubItemFocus;
							break;
						default:
							// Reached only for a value outside the known enum members.
							throw new ApplicationException(String.Format(EncodedStrings.Decode(48408), SubItemFocusBehavior));
					}
					
					if (needReset)
					{
						// Focus moves back to column 0 of the same item rather than being cleared.
						SetFocusedItem(new ItemNavigator((BetterListViewItem) focusedItemInfo.Item, 0), BetterListViewSelectionChangeMode.PropertyChanged);
						RefreshView();
					}
				}
			}
		}
		
		[
		Category("Behavior"),
		Description("ToolTip appearance and behavior options")
		]
		public BetterListViewToolTipOptions ToolTipOptions
		{
			get
			{
				return toolTipOptions;
			}
			set
			{
				toolTipOptions = value;
			}
		}
		#endregion

		#region Hidden properties
		internal void ResetAllowDrop()
		{
			AllowDrop = false;
		}
		
		/// <summary>
		/// Uses the stored field rather than base.AllowDrop, which item reordering can force to
		/// true.
		/// </summary>
		internal bool ShouldSerializeAllowDrop()
		{
			return allowDrop;
		}
		
		private void RefreshAllowDrop()
		{
			// Drops stay enabled when item reordering is on, even if AllowDrop is false, because
			// reordering uses drag and drop inside the control.
			base.AllowDrop = this.allowDrop || this.ItemReorderMode != BetterListViewItemReorderMode.Disabled;
		}

		private void ResetActivation()
		{
			Activation = ItemActivation.Standard;
		}
		
		private void ResetAllowedDragEffects()
		{
			AllowedDragEffects = DragDropEffects.Move | DragDropEffects.Scroll;
		}
		
		private void ResetColumnReorderMode()
		{
			ColumnReorderMode = BetterListViewColumnReorderMode.Disabled;
		}
		
		private void ResetColumns()
		{
			Columns.Clear();
		}
		
		private void ResetGroupHeaderBehavior()
		{
			GroupHeaderBehavior = BetterListViewGroupHeaderBehavior.All;
		}
		
		private void ResetGroups()
		{
			Groups.Clear();
		}
		
		private void ResetHideSelectionMode()
		{
			HideSelectionMode = BetterListViewHideSelectionMode.Hide;
		}
		
		private void ResetItemDropDisplayExternal()
		{
			ItemDropDisplayExternal = BetterListViewDragDropDisplay.Highlight;
		}
		
		private void ResetItemDropDisplayInternal()
		{
			ItemDropDisplayInternal = BetterListViewDragDropDisplay.InsertionMark;
		}
		
		private void ResetItems()
		{
			Items.Clear();
		}
		
		private void ResetLabelEditActivation()
		{
			LabelEditActivation = BetterListViewLabelEditActivation.Default;
		}
		
		private void ResetLabelEditModeItems()
		{
			LabelEditModeItems = BetterListViewLabelEditMode.None;
		}
		
		private void ResetLabelEditModeSubItems()
		{
			LabelEditModeSubItems = BetterListViewLabelEditMode.None;
		}
		
		private void ResetSearchSettings()
		{
			// Restores the shared defaultSearchSettings value.
			SearchSettings = defaultSearchSettings;
		}
		
		private void ResetSubItemFocusBehavior()
		{
			SubItemFocusBehavior = BetterListViewSubItemFocusBehavior.Auto;
		}

		private void ResetToolTipOptions()
		{
			ToolTipOptions = BetterListViewToolTipOptions.Default;
		}
		
		/// <summary>
		/// Each ShouldSerialize method below returns true only when the value differs from the
		/// value set by the matching Reset method, so the designer saves only changed values.
		/// </summary>
		private bool ShouldSerializeActivation()
		{
			return Activation != ItemActivation.Standard;
		}
		
		private bool ShouldSerializeAllowedDragEffects()
		{
			return AllowedDragEffects != (DragDropEffects.Move | DragDropEffects.Scroll);
		}

		private bool ShouldSerializeColumnReorderMode()
		{
			return ColumnReorderMode != BetterListViewColumnReorderMode.Disabled;
		}

		/// <summary>
		/// Each collection is saved only when it has entries. Its Reset method clears it.
		/// </summary>
		private bool ShouldSerializeColumns()
		{
			return Columns.Count > 0;
		}
		
		private bool ShouldSerializeGroupHeaderBehavior()
		{
			return GroupHeaderBehavior != BetterListViewGroupHeaderBehavior.All;
		}
		
		private bool ShouldSerializeGroups()
		{
			return Groups.Count > 0;
		}
		
		private bool ShouldSerializeHideSelectionMode()
		{
			return HideSelectionMode != BetterListViewHideSelectionMode.Hide;
		}
		
		private bool ShouldSerializeItemDropDisplayExternal()
		{
			return ItemDropDisplayExternal != BetterListViewDragDropDisplay.Highlight;
		}
		
		private bool ShouldSerializeItemDropDisplayInternal()
		{
			return ItemDropDisplayInternal != BetterListViewDragDropDisplay.InsertionMark;
		}
		
		private bool ShouldSerializeItems()
		{
			return Items.Count > 0;
		}
		
		private bool ShouldSerializeLabelEditActivation()
		{
			return LabelEditActivation != BetterListViewLabelEditActivation.Default;
		}
		
		private bool ShouldSerializeLabelEditModeItems()
		{
			return LabelEditModeItems != BetterListViewLabelEditMode.None;
		}
		
		private bool ShouldSerializeLabelEditModeSubItems()
		{
			return LabelEditModeSubItems != BetterListViewLabelEditMode.None;
		}
		
		private bool ShouldSerializeSearchSettings()
		{
			// Uses the != operator of BetterListViewSearchSettings against the stored default.
			return SearchSettings != defaultSearchSettings;
		}

		private bool ShouldSerializeSubItemFocusBehavior()
		{
			return SubItemFocusBehavior != BetterListViewSubItemFocusBehavior.Auto;
		}

		private bool ShouldSerializeToolTipOptions()
		{
			return ToolTipOptions != BetterListViewToolTipOptions.Default;
		}
			
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public BetterListViewColumnHeader BottomColumn
		{
			get
			{
				// An empty bottom column range yields null instead of indexing HeaderElements.
				if (bottomColumnRange.IsEmpty)
					return null;
				else
					return this.HeaderElements[bottomColumnInfo.Index];
			}
		}
		
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public int BottomColumnIndex
		{
			get
			{
				BetterListViewColumnHeader column = BottomColumn;
				// -1 means no bottom column.
				return (column != null ? column.Index : -1);
			}
		}
		#endregion
	}
}
