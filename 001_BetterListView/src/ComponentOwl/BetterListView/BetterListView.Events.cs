using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace ComponentOwl.BetterListView {
    public partial class BetterListView : BetterListViewBase, IEnumerable<BetterListViewItem> {
        #region Events

        /// <summary>
        ///     Occurs when Indices collection changes
        /// </summary>
        [Category("Behavior")]
        [Description("Occurs when Indices collection changes")]
        public event BetterListViewSelectedItemsChangedEventHandler SelectedItemsChanged {
            add { selectedItemsChangedHandler += value; }
            remove { selectedItemsChangedHandler -= value; }
        }

        /// <summary>
        ///     Called after the list view have been sorted.
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void OnAfterItemSort(BetterListViewAfterItemSortEventArgs eventArgs) {
            // Each On... method below is virtual so a derived control can act before or after the
            // handlers, or suppress them by not calling the base method; with no subscribers
            // nothing is raised.
            if (afterItemSortHandler != null) {
                afterItemSortHandler(this, eventArgs);
            }
        }

        /// <summary>
        ///     Called after label editing has been applied.
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void OnAfterLabelEdit(BetterListViewLabelEditEventArgs eventArgs) {
            if (afterLabelEditHandler != null) {
                afterLabelEditHandler(this, eventArgs);
            }
        }

        /// <summary>
        ///     Called after label editing has been canceled.
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void OnAfterLabelEditCancel(BetterListViewLabelEditCancelEventArgs eventArgs) {
            if (afterLabelEditCancelHandler != null) {
                afterLabelEditCancelHandler(this, eventArgs);
            }
        }

        /// <summary>
        ///     Called after embedded label edit control was displayed.
        /// </summary>
        /// <param name="eventArgs">The <see cref="BetterListViewAfterLabelEditEmbeddedControlEventArgs"/> instance containing the event data.</param>
        protected virtual void OnAfterLabelEditEmbeddedControl(BetterListViewAfterLabelEditEmbeddedControlEventArgs eventArgs) {
            if (afterLabelEditEmbeddedControlHandler != null) {
                afterLabelEditEmbeddedControlHandler(this, eventArgs);
            }
        }

        /// <summary>
        ///     Called before drag selection is about to happen.
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void OnBeforeDragSelection(CancelEventArgs eventArgs) {
            if (beforeDragSelectionHandler != null) {
                beforeDragSelectionHandler(this, eventArgs);
            }
        }

        /// <summary>
        ///     Called before the item collection is sorted.
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void OnBeforeItemSort(BetterListViewBeforeItemSortEventArgs eventArgs) {
            if (beforeItemSortHandler != null) {
                beforeItemSortHandler(this, eventArgs);
            }
        }

        /// <summary>
        ///     Called before label editing has be activated.
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void OnBeforeLabelEdit(BetterListViewLabelEditCancelEventArgs eventArgs) {
            if (beforeLabelEditHandler != null) {
                beforeLabelEditHandler(this, eventArgs);
            }
        }

        /// <summary>
        ///     Called when checked items collection changed.
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void OnCheckedItemsChanged(BetterListViewCheckedItemsChangedEventArgs eventArgs) {
            if (checkedItemsChangedHandler != null) {
                checkedItemsChangedHandler(this, eventArgs);
            }
        }

        /// <summary>
        ///     Called when focused item changes.
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void OnFocusedItemChanged(BetterListViewFocusedItemChangedEventArgs eventArgs) {
            if (focusedItemChangedHandler != null) {
                focusedItemChangedHandler(this, eventArgs);
            }
        }

        /// <summary>
        ///     Called when an item selection changes.
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void OnItemSelectionChanged(BetterListViewItemSelectionChangedEventArgs eventArgs) {
            if (itemSelectionChangedHandler != null) {
                itemSelectionChangedHandler(this, eventArgs);
            }
        }


        /// <summary>
        ///     Called when selected index property value changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void OnSelectedIndexChanged(object sender, EventArgs eventArgs) {
            // Unlike the other raisers this one passes the given sender on instead of this
            // control.
            if (selectedIndexChangedHandler != null) {
                selectedIndexChangedHandler(sender, eventArgs);
            }
        }

        /// <summary>
        ///     Called when selected items collection changes.
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void OnSelectedItemsChanged(BetterListViewSelectedItemsChangedEventArgs eventArgs) {
            if (selectedItemsChangedHandler != null) {
                selectedItemsChangedHandler(this, eventArgs);
            }
        }

        /// <summary>
        ///     Occurs when DataSource property changes
        /// </summary>
        [Category("Data")]
        [Description("Occurs when DataSource property changes")]
        public event EventHandler DataSourceChanged {
            add { dataSourceChangedHandler += value; }
            remove { dataSourceChangedHandler -= value; }
        }

        /// <summary>
        ///     Occurs when DisplayMember property changed
        /// </summary>
        [Category("Data")]
        [Description("Occurs when DisplayMember property changed")]
        public event EventHandler DisplayMemberChanged {
            add { displayMemberChangedHandler += value; }
            remove { displayMemberChangedHandler -= value; }
        }

        /// <summary>
        ///     Called when the value of DataSource property changes
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void OnDataSourceChanged(EventArgs eventArgs) {
            if (dataSourceChangedHandler != null) {
                dataSourceChangedHandler(this, eventArgs);
            }
        }

        /// <summary>
        ///     Called when the value of DisplayMember property changes
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void OnDisplayMemberChanged(EventArgs eventArgs) {
            if (displayMemberChangedHandler != null) {
                displayMemberChangedHandler(this, eventArgs);
            }
        }

        /// <summary>
        ///     Occurs before Drag and Drop operation is initiated
        /// </summary>
        [Category("Drag Drop")]
        [Description("Occurs before Drag and Drop operation is initiated")]
        public event BetterListViewBeforeDragEventHandler BeforeDrag {
            add { beforeDragHandler += value; }
            remove { beforeDragHandler -= value; }
        }

        /// <summary>
        ///     Occurs when Drag and Drop effect is being set
        /// </summary>
        [Category("Drag Drop")]
        [Description("Occurs when Drag and Drop effect is being set")]
        public event BetterListViewDragDropEffectSettingEventHandler DragDropEffectSetting {
            add { dragDropEffectSettingHandler += value; }
            remove { dragDropEffectSettingHandler -= value; }
        }

        /// <summary>
        ///     Occurs when an exception is thrown during Drag and Drop operation
        /// </summary>
        [Category("Drag Drop")]
        [Description("Occurs when an exception is thrown during Drag and Drop operation")]
        public event BetterListViewDragDropExceptionEventHandler DragDropException {
            add { dragDropExceptionHandler += value; }
            remove { dragDropExceptionHandler -= value; }
        }

        /// <summary>
        ///     Occurs when an item is being dragged
        /// </summary>
        [Category("Drag Drop")]
        [Description("Occurs when an item is being dragged")]
        public event BetterListViewItemDragEventHandler ItemDrag {
            add { itemDragHandler += value; }
            remove { itemDragHandler -= value; }
        }

        /// <summary>
        ///     Occurs when an item is dropped on the control
        /// </summary>
        [Category("Drag Drop")]
        [Description("Occurs when an item is dropped on the control")]
        public event BetterListViewItemDropEventHandler ItemDrop {
            add { itemDropHandler += value; }
            remove { itemDropHandler -= value; }
        }

        /// <summary>
        ///     Called when BeforeDrag event is raised
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void OnBeforeDrag(BetterListViewBeforeDragEventArgs eventArgs) {
            if (beforeDragHandler != null) {
                beforeDragHandler(this, eventArgs);
            }
        }

        /// <summary>
        ///     Called when DragDropEffectSetting event is raised
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void OnDragDropEffectSetting(BetterListViewDragDropEffectSettingEventArgs eventArgs) {
            // The default effect is chosen before handlers run, so a handler sees it and may
            // override it; reordering is offered only when the source allows Move, since a reorder
            // relocates the item rather than copying it.
            if (eventArgs.IsItemReorder) {
                // Item reorder is allowed only if Move flag is set

                eventArgs.Effect = ((eventArgs.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move)
                                       ? DragDropEffects.Move
                                       : DragDropEffects.None;
            } else {
                // Anything other than an item reorder starts with no drop effect; a handler must
                // set one explicitly to accept an external drag.
                eventArgs.Effect = DragDropEffects.None;
            }

            // Handlers run last so their choice of Effect is final.
            if (dragDropEffectSettingHandler != null) {
                dragDropEffectSettingHandler(this, eventArgs);
            }
        }

        /// <summary>
        ///     Called when DragDropException event is raised
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void OnDragDropException(BetterListViewDragDropExceptionEventArgs eventArgs) {
            if (dragDropExceptionHandler != null) {
                dragDropExceptionHandler(this, eventArgs);
            }
        }

        /// <summary>
        ///     Called when ItemDrag event is raised
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void OnItemDrag(BetterListViewItemDragEventArgs eventArgs) {
            if (itemDragHandler != null) {
                itemDragHandler(this, eventArgs);
            }
        }

        /// <summary>
        ///     Called when ItemDrop event is raised
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void OnItemDrop(BetterListViewItemDropEventArgs eventArgs) {
            if (itemDropHandler != null) {
                itemDropHandler(this, eventArgs);
            }
        }

        /// <summary>
        ///     Occurs when mouse hovers over an item
        /// </summary>
        [Category("Mouse")]
        [Description("Occurs when mouse hovers over an item")]
        public event BetterListViewItemMouseHoverEventHandler ItemMouseHover {
            add { itemMouseHoverHandler += value; }
            remove { itemMouseHoverHandler -= value; }
        }

        /// <summary>
        ///     Called when ItemMouseHover event is raised
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void OnItemMouseHover(BetterListViewItemMouseHoverEventArgs eventArgs) {
            if (itemMouseHoverHandler != null) {
                itemMouseHoverHandler(this, eventArgs);
            }
        }

        /// <summary>
        ///     Occurs when column header width has been changed
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when column header width has been changed")]
        public event BetterListViewColumnWidthChangedEventHandler ColumnWidthChanged {
            add { columnWidthChangedHandler += value; }
            remove { columnWidthChangedHandler -= value; }
        }

        /// <summary>
        ///     Occurs when column header width is being changed
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when column header width is being changed")]
        public event BetterListViewColumnWidthChangingEventHandler ColumnWidthChanging {
            add { columnWidthChangingHandler += value; }
            remove { columnWidthChangingHandler -= value; }
        }

        /// <summary>
        ///     Occurs when View property value has been changed
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when View property value has been changed")]
        public event BetterListViewViewChangedEventHandler ViewChanged {
            add { viewChangedHandler += value; }
            remove { viewChangedHandler -= value; }
        }

        /// <summary>
        ///     Called when ColumnWidthChanged event is being raised
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void OnColumnWidthChanged(BetterListViewColumnWidthChangedEventArgs eventArgs) {
            if (columnWidthChangedHandler != null) {
                columnWidthChangedHandler(this, eventArgs);
            }
        }

        /// <summary>
        ///     Called when ColumnWidthChanging event is being raised
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void OnColumnWidthChanging(BetterListViewColumnWidthChangingEventArgs eventArgs) {
            if (columnWidthChangingHandler != null) {
                columnWidthChangingHandler(this, eventArgs);
            }
        }

        /// <summary>
        ///     Called when ViewChanged event is being raised
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        protected virtual void OnViewChanged(BetterListViewViewChangedEventArgs eventArgs) {
            if (viewChangedHandler != null) {
                viewChangedHandler(this, eventArgs);
            }
        }

        /// <summary>
        ///     Occurs after the items have been sorted
        /// </summary>
        [Category("Behavior")]
        [Description("Occurs after the items have been sorted")]
        public event BetterListViewAfterItemSortEventHandler AfterItemSort {
            add { afterItemSortHandler += value; }
            remove { afterItemSortHandler -= value; }
        }

        /// <summary>
        ///     Occurs after label editing has been applied
        /// </summary>
        [Category("Behavior")]
        [Description("Occurs after label editing has been applied")]
        public event BetterListViewLabelEditEventHandler AfterLabelEdit {
            add { afterLabelEditHandler += value; }
            remove { afterLabelEditHandler -= value; }
        }

        /// <summary>
        ///     Occurs after label editing has been canceled
        /// </summary>
        [Category("Behavior")]
        [Description("Occurs after label editing has been canceled")]
        public event BetterListViewLabelEditCancelEventHandler AfterLabelEditCancel {
            add { afterLabelEditCancelHandler += value; }
            remove { afterLabelEditCancelHandler -= value; }
        }

        /// <summary>
        ///     Occurs after the embedded label editing control has been displayed
        /// </summary>
        [Category("Behavior")]
        [Description("Occurs after the embedded label editing control has been displayed")]
        public event BetterListViewAfterLabelEditEmbeddedControlEventHandler AfterLabelEditEmbeddedControl {
            add { afterLabelEditEmbeddedControlHandler += value; }
            remove { afterLabelEditEmbeddedControlHandler -= value; }
        }

        /// <summary>
        ///     Occurs before drag selection starts
        /// </summary>
        [Category("Behavior")]
        [Description("Occurs before drag selection starts")]
        public event CancelEventHandler BeforeDragSelection {
            add { beforeDragSelectionHandler += value; }
            remove { beforeDragSelectionHandler -= value; }
        }

        /// <summary>
        ///     Occurs before the items are sorted
        /// </summary>
        [Category("Behavior")]
        [Description("Occurs before the items are sorted")]
        public event BetterListViewBeforeItemSortEventHandler BeforeItemSort {
            add { beforeItemSortHandler += value; }
            remove { beforeItemSortHandler -= value; }
        }

        /// <summary>
        ///     Occurs before label editing starts
        /// </summary>
        [Category("Behavior")]
        [Description("Occurs before label editing starts")]
        public event BetterListViewLabelEditCancelEventHandler BeforeLabelEdit {
            add { beforeLabelEditHandler += value; }
            remove { beforeLabelEditHandler -= value; }
        }

        /// <summary>
        ///     Occurs when checked items collection changes
        /// </summary>
        [Category("Behavior")]
        [Description("Occurs when checked items collection changes")]
        public event BetterListViewCheckedItemsChangedEventHandler CheckedItemsChanged {
            add { checkedItemsChangedHandler += value; }
            remove { checkedItemsChangedHandler -= value; }
        }

        /// <summary>
        ///     Occurs when focused item changes
        /// </summary>
        [Category("Behavior")]
        [Description("Occurs when focused item changes")]
        public event BetterListViewFocusedItemChangedEventHandler FocusedItemChanged {
            add { focusedItemChangedHandler += value; }
            remove { focusedItemChangedHandler -= value; }
        }

        /// <summary>
        ///     Occurs when selection state of an item changes
        /// </summary>
        [Category("Behavior")]
        [Description("Occurs when selection state of an item changes")]
        public event BetterListViewItemSelectionChangedEventHandler ItemSelectionChanged {
            add { itemSelectionChangedHandler += value; }
            remove { itemSelectionChangedHandler -= value; }
        }

        /// <summary>
        ///     Occurs when selected index changes
        /// </summary>
        [Category("Behavior")]
        [Description("Occurs when selected index changes")]
        public event EventHandler SelectedIndexChanged {
            add { selectedIndexChangedHandler += value; }
            remove { selectedIndexChangedHandler -= value; }
        }

        #endregion

        /// <summary>
        /// Builds the group that holds items with no group of their own; the group is owned by this
        /// control.
        /// </summary>
        private void CreateDefaultGroup() {
            defaultGroup = new BetterListViewGroup(null, EncodedStrings.Decode(48351),
                                                   TextAlignmentHorizontal.Left, this);
            // The property change is wrapped in an update block so it does not trigger a redraw
            // per change; EndUpdate runs in finally so the update count is restored even if the
            // setter throws.
            try {
                BeginUpdate();
                // The default group never offers an expand button, so it cannot be collapsed by
                // the user.
                defaultGroup.AllowShowExpandButton = false;
            } finally {
                EndUpdate(true);
            }
        }

        /// <summary>
        ///     Gets the group of the specified item
        /// </summary>
        /// <param name="item">The item</param>
        /// <param name="displayedOnly">Indicates if null should be returned when groups are not shown or when the item falls into the default group whose header is hidden</param>
        /// <returns><see cref="BetterListViewGroup"/> of the item, the default group, or null.</returns>
        private BetterListViewGroup FindGroupForItem(BetterListViewItem item, bool displayedOnly) {
            // With displayedOnly false the result is never null, because an item without a group
            // resolves to the default group.
            BetterListViewGroup group;

            // When groups are hidden every item counts as belonging to the default group, whatever
            // its Group is set to.
            if (!ShowGroups) {
                // No group is displayed at all in this mode, so the display query answers null
                // right away.
                if (displayedOnly) {
                    return null;
                }

                group = defaultGroup;
            } else {
                // Group resolving logic: a group that is not in Groups (removed, or never added)
                // puts the item in the default group.

                group = item.Group != null && ReferenceEquals(item.Group.ListView, this) ? item.Group : defaultGroup;
            }

            // Return back a resolved group

            return (!displayedOnly || !ReferenceEquals(group, defaultGroup) || ShowDefaultGroupHeader)
                       ? group
                       : null;
        }

        /// <summary>
        /// Returns each group touched by the items exactly once, in the order of the comparer
        /// rather than the order of the items; an empty input gives an empty set.
        /// </summary>
        private IEnumerable<BetterListViewGroup> GetDistinctGroups(IEnumerable<BetterListViewItem> items) {
            SortedSet<BetterListViewGroup> result =
                new SortedSet<BetterListViewGroup>(ComparerProvider<BetterListViewGroup>.ByIndex);
            foreach (BetterListViewItem item in items) {
                // Ungrouped items are counted under the default group, matching FindGroupForItem.
                BetterListViewGroup group = FindGroupForItem(item, false);
                // The Contains check keeps a group from being added twice when many items share
                // it.
                if (result.Contains(group)) {
                    continue;
                }

                result.Add(group);
            }

            return result;
        }

        /// <summary>
        /// Three conditions must all hold, checked from the broadest to the narrowest: groups
        /// shown, the Visible flag present in the header behavior, and for the default group its
        /// header enabled.
        /// </summary>
        private bool IsGroupHeaderVisible(BetterListViewGroup group) {
            // Should not draw group header if groups are not shown

            if (!ShowGroups) {
                return false;
            }

            // Group headers are not enabled by the behavior => No group header

            if ((GroupHeaderBehavior & BetterListViewGroupHeaderBehavior.Visible) !=
                BetterListViewGroupHeaderBehavior.Visible) {
                return false;
            }

            // If requested group is a DefaultGroup, and group headers for it
            // should not be shown => No group header

            if (ReferenceEquals(group, defaultGroup) && !ShowDefaultGroupHeader) {
                return false;
            }

            // Group header should be drawn

            return true;
        }

        /// <summary>
        /// Shortcut for the overload with false as its argument.
        /// </summary>
        public void Clear() {
            Clear(false);
        }
    }
}
