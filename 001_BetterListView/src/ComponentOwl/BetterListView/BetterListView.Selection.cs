using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentOwl.BetterListView
{
	/// <summary>Mouse and keyboard input of the items: selection, focus, check boxes, groups, activation, hover, tool tips, context menu and wheel.</summary>
	public partial class BetterListView
	{
		/// <summary>The element Shift extends a range selection from.</summary>
		private BetterListViewElementBase selectionAnchor;
		/// <summary>The item pressed with the mouse, until the button is released.</summary>
		private BetterListViewItem pressedItem;
		/// <summary>Whether the pressed item was already selected (no modifiers); the selection collapses to it on release.</summary>
		private bool pressedSelected;
		/// <summary>The selection a drag selection adds to, while the button pressed on empty space is held; null otherwise.</summary>
		private List<BetterListViewItem> dragSelectionBase;
		/// <summary>Where the drag selection started, in content coordinates.</summary>
		private Point dragSelectionOrigin;
		/// <summary>The pointer during a drag selection, in client coordinates.</summary>
		private Point dragSelectionPoint;
		/// <summary>Whether the drag selection rectangle shows.</summary>
		private bool dragSelecting;
		/// <summary>Whether items in the rectangle invert their selection (Ctrl with DragSelectionInversion).</summary>
		private bool dragSelectionInvert;
		/// <summary>Scrolls while a drag selection holds the pointer outside the items.</summary>
		private Timer autoScrollTimer;
		/// <summary>Shows the tool tip of the element under the pointer.</summary>
		internal ToolTip toolTip;
		/// <summary>Runs while the pointer rests on one element.</summary>
		private Timer hoverTimer;
		/// <summary>What the pointer was over at its last move.</summary>
		private BetterListViewHitTestInfo hitTestInfo = BetterListViewHitTestInfo.Empty;

		partial void SelectionMouseDown(MouseEventArgs e, ref bool handled)
		{
			Keys modifiers = ModifierKeysState & (Keys.Control | Keys.Shift);
			BetterListViewHitTestInfo info = HitTest(e.Location);
			pressedItem = null;
			switch (info.Part)
			{
				case BetterListViewHitPart.Item:
				case BetterListViewHitPart.SubItem:
					BetterListViewItem item = info.Item;
					int column = info.Part == BetterListViewHitPart.SubItem && SubItemFocusAllowed(item) ? info.SubItem.Index : 0;
					pressedItem = item;
					pressedSelected = e.Button == MouseButtons.Left && modifiers == Keys.None && item.Selected;
					if (modifiers == Keys.None && item.Selected)
						SetFocusedItem(new ItemNavigator(item, column), BetterListViewSelectionChangeMode.Mouse);
					else
						MoveFocus(item, column, modifiers, BetterListViewSelectionChangeMode.Mouse);
					return;
				case BetterListViewHitPart.ItemCheckBox:
					if (e.Button == MouseButtons.Left)
						ToggleCheck(info.Item, BetterListViewCheckStateChangeMode.Mouse);
					break;
				case BetterListViewHitPart.GroupExpandButton:
					if (e.Button == MouseButtons.Left)
						SetGroupExpanded(info.Group, !info.Group.isExpanded, BetterListViewSelectionChangeMode.Mouse);
					break;
				case BetterListViewHitPart.GroupHeader:
					if ((groupHeaderBehavior & BetterListViewGroupHeaderBehavior.MouseFocus) != 0)
						MoveFocus(info.Group, 0, Keys.None, BetterListViewSelectionChangeMode.Mouse);
					break;
				default:
					if (e.Button != MouseButtons.Left || !ContentArea.Contains(e.Location))
						return;
					if ((modifiers & Keys.Control) == 0)
						SetSelectedItems(new BetterListViewItem[0], BetterListViewSelectionChangeMode.Mouse);
					if (multiSelect)
					{
						dragSelectionBase = SortedSelection();
						dragSelectionOrigin = ToContent(e.Location);
						dragSelectionPoint = e.Location;
						dragSelectionInvert = dragSelectionInversion && (modifiers & Keys.Control) != 0;
					}
					break;
			}
			handled = true;
		}

		partial void SelectionMouseMove(MouseEventArgs e, ref bool handled)
		{
			UpdateHitTest(HitTest(e.Location), e.Button == MouseButtons.None);
			if (dragSelectionBase == null || e.Button != MouseButtons.Left)
				return;
			if (!dragSelecting)
			{
				Point start = ToClient(new Rectangle(dragSelectionOrigin, Size.Empty)).Location;
				if (Math.Abs(e.X - start.X) < SystemInformation.DragSize.Width && Math.Abs(e.Y - start.Y) < SystemInformation.DragSize.Height)
					return;
				CancelEventArgs eventArgs = new CancelEventArgs();
				OnBeforeDragSelection(eventArgs);
				if (eventArgs.Cancel)
				{
					dragSelectionBase = null;
					return;
				}
				dragSelecting = true;
			}
			dragSelectionPoint = e.Location;
			UpdateDragSelection();
			autoScrollTimer.Enabled = m_AllowAutoScroll && !ContentArea.Contains(e.Location);
			handled = true;
		}

		partial void SelectionMouseUp(MouseEventArgs e, ref bool handled)
		{
			if (autoScrollTimer != null)
				autoScrollTimer.Stop();
			if (dragSelecting)
				base.Invalidate();
			dragSelecting = false;
			dragSelectionBase = null;
			BetterListViewItem item = pressedItem;
			pressedItem = null;
			if (item != null && e.Button == MouseButtons.Left && ReferenceEquals(HitTest(e.Location).Item, item))
			{
				if (pressedSelected)
					SetSelectedItems(new[] { item }, BetterListViewSelectionChangeMode.Mouse);
				if (m_Activation == ItemActivation.OneClick || (m_Activation == ItemActivation.TwoClick && pressedSelected))
					OnItemActivate(new BetterListViewItemActivateEventArgs(item));
			}
			if (e.Button == MouseButtons.Right && contextMenuStrip != null)
			{
				contextMenuStrip.Show(this, e.Location);
				handled = true;
			}
		}

		partial void SelectionMouseDoubleClick(MouseEventArgs e, ref bool handled)
		{
			BetterListViewHitTestInfo info = HitTest(e.Location);
			if (e.Button == MouseButtons.Left && m_Activation == ItemActivation.Standard && (info.Part == BetterListViewHitPart.Item || info.Part == BetterListViewHitPart.SubItem))
			{
				OnItemActivate(new BetterListViewItemActivateEventArgs(info.Item));
				handled = true;
			}
		}

		partial void SelectionKeyDown(KeyEventArgs e, ref bool handled)
		{
			// The keys handled here: Enter, and Space through Down (Space, PageUp, PageDown, End, Home, Left, Up, Right, Down).
			if ((e.KeyCode < Keys.Space || e.KeyCode > Keys.Down) && e.KeyCode != Keys.Enter)
				return;
			Keys modifiers = ModifierKeysState & (Keys.Control | Keys.Shift);
			List<BetterListViewElementBase> elements = NavigationElements();
			int index = elements.IndexOf(focusedItemInfo.Item);
			BetterListViewItem item = focusedItemInfo.Item as BetterListViewItem;
			BetterListViewGroup group = focusedItemInfo.Item as BetterListViewGroup;
			int direction = e.KeyCode == Keys.Up || e.KeyCode == Keys.Left || e.KeyCode == Keys.PageUp ? -1 : 1;
			int target;
			switch (e.KeyCode)
			{
				case Keys.Left:
				case Keys.Right:
					if (ViewInternal == BetterListViewViewInternal.Tile)
						goto case Keys.Down;
					if (group != null && !GetExpandButtonBounds(group).IsEmpty)
						SetGroupExpanded(group, direction > 0, BetterListViewSelectionChangeMode.Keyboard);
					else if (item != null && SubItemFocusAllowed(item))
						SetFocusedItem(new ItemNavigator(item, Math.Max(0, Math.Min(columns.Count - 1, focusedItemInfo.ColumnIndex + direction))), BetterListViewSelectionChangeMode.Keyboard);
					handled = true;
					return;
				case Keys.Up:
				case Keys.Down:
					target = index < 0 ? 0 : Step(elements, index, direction, e.KeyCode == Keys.Up || e.KeyCode == Keys.Down);
					if (target < 0 && circularSelection)
						target = direction > 0 ? 0 : elements.Count - 1;
					break;
				case Keys.PageUp:
				case Keys.PageDown:
					target = index < 0 ? 0 : Page(elements, index, direction);
					break;
				case Keys.Home:
					target = 0;
					break;
				case Keys.End:
					target = elements.Count - 1;
					break;
				case Keys.Space:
					if (item != null && m_CheckBoxes != BetterListViewCheckBoxes.Hide && modifiers == Keys.None)
						ToggleCheck(item, BetterListViewCheckStateChangeMode.Keyboard);
					else if (item != null)
						MoveFocus(item, focusedItemInfo.ColumnIndex, modifiers & Keys.Control, BetterListViewSelectionChangeMode.Keyboard);
					handled = true;
					return;
				case Keys.Enter:
					if (item != null)
						OnItemActivate(new BetterListViewItemActivateEventArgs(item));
					handled = true;
					return;
				default:
					return;
			}
			handled = true;
			if (target < 0 || target >= elements.Count)
				return;
			BetterListViewElementBase element = elements[target];
			BetterListViewItem targetItem = element as BetterListViewItem;
			int column = targetItem != null && SubItemFocusAllowed(targetItem) ? focusedItemInfo.ColumnIndex : 0;
			if (modifiers == Keys.Control)
				SetFocusedItem(new ItemNavigator(element, column), BetterListViewSelectionChangeMode.Keyboard);
			else
				MoveFocus(element, column, modifiers, BetterListViewSelectionChangeMode.Keyboard);
			EnsureVisible(element);
		}

		/// <summary>Focuses the element and selects as the modifiers say: Shift a range from the anchor (Ctrl keeps the selection besides), Ctrl toggles the item, none selects the item alone.</summary>
		private void MoveFocus(BetterListViewElementBase element, int column, Keys modifiers, BetterListViewSelectionChangeMode mode)
		{
			bool control = (modifiers & Keys.Control) != 0;
			BetterListViewItem item = element as BetterListViewItem;
			SetFocusedItem(new ItemNavigator(element, column), mode);
			if ((modifiers & Keys.Shift) != 0 && multiSelect)
			{
				List<BetterListViewElementBase> elements = NavigationElements();
				int from = elements.IndexOf(selectionAnchor);
				int to = elements.IndexOf(element);
				if (from < 0)
					from = to;
				List<BetterListViewItem> range = new List<BetterListViewItem>();
				foreach (BetterListViewElementBase inRange in elements.GetRange(Math.Min(from, to), Math.Abs(to - from) + 1))
				{
					if (inRange is BetterListViewItem)
						range.Add((BetterListViewItem)inRange);
				}
				if (control)
					range.AddRange(selectedItems);
				SetSelectedItems(range, mode);
				return;
			}
			selectionAnchor = element;
			if (item == null)
				return;
			if (control)
				SetItemSelected(item, !item.Selected, mode);
			else
				SetSelectedItems(new[] { item }, mode);
		}

		/// <summary>The group headers (when they take keyboard focus) and the items that show, top to bottom, left to right.</summary>
		private List<BetterListViewElementBase> NavigationElements()
		{
			RefreshView();
			List<BetterListViewElementBase> elements = new List<BetterListViewElementBase>();
			if ((groupHeaderBehavior & BetterListViewGroupHeaderBehavior.KeyboardFocus) != 0)
				elements.AddRange(visibleGroups);
			elements.AddRange(visibleItems);
			elements.Sort((x, y) => x.Bounds.Y != y.Bounds.Y ? x.Bounds.Y.CompareTo(y.Bounds.Y) : x.Bounds.X.CompareTo(y.Bounds.X));
			return elements;
		}

		/// <summary>The next element in the direction; vertically the next one on another row that overlaps horizontally; -1 at the end.</summary>
		private static int Step(List<BetterListViewElementBase> elements, int index, int direction, bool vertical)
		{
			Rectangle current = elements[index].Bounds;
			for (int next = index + direction; next >= 0 && next < elements.Count; next += direction)
			{
				Rectangle bounds = elements[next].Bounds;
				if (!vertical || (bounds.Y != current.Y && bounds.Left < current.Right && current.Left < bounds.Right))
					return next;
			}
			return -1;
		}

		/// <summary>The farthest element in the direction, above or below in the same column, that is at most a view's height away.</summary>
		private int Page(List<BetterListViewElementBase> elements, int index, int direction)
		{
			Rectangle current = elements[index].Bounds;
			int reach = Math.Max(current.Height, ContentArea.Height - current.Height);
			int target = index;
			for (int next = Step(elements, index, direction, true); next >= 0 && Math.Abs(elements[next].Bounds.Y - current.Y) <= reach; next = Step(elements, next, direction, true))
				target = next;
			return target;
		}

		/// <summary>Whether the item's sub-items may hold focus, per SubItemFocusBehavior.</summary>
		private bool SubItemFocusAllowed(BetterListViewItem item)
		{
			return ViewInternal == BetterListViewViewInternal.DetailsColumns && (subItemFocusBehavior == BetterListViewSubItemFocusBehavior.All
				|| (subItemFocusBehavior == BetterListViewSubItemFocusBehavior.Auto && item.AllowSubItemFocus));
		}

		/// <summary>Moves the item to its next check state (Unchecked, Checked, then Indeterminate with ThreeState); with GroupItemCheck the selected items get the same state.</summary>
		private void ToggleCheck(BetterListViewItem item, BetterListViewCheckStateChangeMode mode)
		{
			CheckState state = item.checkState == CheckState.Unchecked ? CheckState.Checked
				: (item.checkState == CheckState.Checked && m_CheckBoxes == BetterListViewCheckBoxes.ThreeState ? CheckState.Indeterminate : CheckState.Unchecked);
			foreach (BetterListViewItem target in groupItemCheck && item.Selected ? SortedSelection() : new List<BetterListViewItem> { item })
				ChangeCheckState(target, state, mode, true);
		}

		/// <summary>Collapses or expands a group, raising GroupCollapse or GroupExpand; focus in a collapsed group moves to its header.</summary>
		internal void SetGroupExpanded(BetterListViewGroup group, bool expanded, BetterListViewSelectionChangeMode mode)
		{
			if (group.isExpanded == expanded)
				return;
			group.isExpanded = expanded;
			if (expanded)
				OnGroupExpand(new BetterListViewGroupExpandEventArgs(group));
			else
				OnGroupCollapse(new BetterListViewGroupCollapseEventArgs(group));
			Invalidate(BetterListViewInvalidationLevel.MeasureContent, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
			RefreshView();
			if (!expanded && focusedItemInfo.Item is BetterListViewItem && group.Items.Contains((BetterListViewItem)focusedItemInfo.Item))
				SetFocusedItem(new ItemNavigator(group, 0), mode);
		}

		/// <summary>Converts a client point to content coordinates.</summary>
		private Point ToContent(Point point)
		{
			Point offset = ScrollOffset;
			return new Point(point.X + offset.X, point.Y + offset.Y - headerHeight);
		}

		/// <summary>The drag selection rectangle in content coordinates.</summary>
		private Rectangle DragSelectionBounds
		{
			get
			{
				Point point = ToContent(dragSelectionPoint);
				return Rectangle.FromLTRB(Math.Min(point.X, dragSelectionOrigin.X), Math.Min(point.Y, dragSelectionOrigin.Y), Math.Max(point.X, dragSelectionOrigin.X), Math.Max(point.Y, dragSelectionOrigin.Y));
			}
		}

		/// <summary>Selects the items in the drag selection rectangle (inverting their selection with dragSelectionInvert) besides the base selection.</summary>
		private void UpdateDragSelection()
		{
			List<BetterListViewItem> selection = new List<BetterListViewItem>(dragSelectionBase);
			Rectangle bounds = DragSelectionBounds;
			foreach (BetterListViewItem item in visibleItems)
			{
				if (!item.Bounds.IntersectsWith(bounds))
					continue;
				if (dragSelectionInvert && selection.Contains(item))
					selection.Remove(item);
				else
					selection.Add(item);
			}
			SetSelectedItems(selection, BetterListViewSelectionChangeMode.Mouse);
			base.Invalidate();
		}

		/// <summary>Scrolls toward the pointer while it is outside the items during a drag selection.</summary>
		private void OnAutoScrollTick(object sender, EventArgs e)
		{
			Rectangle area = ContentArea;
			Point offset = ScrollOffset;
			int x = dragSelectionPoint.X < area.Left ? -16 : (dragSelectionPoint.X >= area.Right ? 16 : 0);
			int y = dragSelectionPoint.Y < area.Top ? -itemHeight : (dragSelectionPoint.Y >= area.Bottom ? itemHeight : 0);
			ScrollTo(offset.X + x, offset.Y + y);
			UpdateDragSelection();
		}

		partial void PaintDragSelection(Graphics graphics)
		{
			if (!dragSelecting)
				return;
			Rectangle bounds = Rectangle.Intersect(ToClient(DragSelectionBounds), ContentArea);
			if (bounds.Width > 1 && bounds.Height > 1)
				OnDrawDragSelection(new BetterListViewDrawDragSelectionEventArgs(graphics, bounds));
		}

		/// <summary>Raises HitTestChanged when the pointer is over another element; with hover, waits for the pointer to rest there. Creates the tool tip and the timers on first use; they go with the control.</summary>
		private void UpdateHitTest(BetterListViewHitTestInfo info, bool hover)
		{
			if (toolTip == null)
			{
				toolTip = new ToolTip();
				hoverTimer = new Timer { Interval = SystemInformation.MouseHoverTime };
				hoverTimer.Tick += OnHoverTick;
				autoScrollTimer = new Timer { Interval = 50 };
				autoScrollTimer.Tick += OnAutoScrollTick;
				Disposed += (sender, e) =>
				{
					toolTip.Dispose();
					hoverTimer.Dispose();
					autoScrollTimer.Dispose();
				};
			}
			if (info.Equals(hitTestInfo))
				return;
			BetterListViewHitTestInfo old = hitTestInfo;
			hitTestInfo = info;
			OnHitTestChanged(new BetterListViewHitTestChangedEventArgs(old, info));
			toolTip.Hide(this);
			hoverTimer.Stop();
			hoverTimer.Enabled = hover && info.Part != BetterListViewHitPart.None;
		}

		/// <summary>The pointer rests on an element: raises ItemMouseHover over an item and shows the element's tool tip.</summary>
		private void OnHoverTick(object sender, EventArgs e)
		{
			hoverTimer.Stop();
			BetterListViewHitTestInfo info = hitTestInfo;
			if (info.Item != null)
				OnItemMouseHover(new BetterListViewItemMouseHoverEventArgs(info.Item, info.SubItem));
			string text = null;
			Font font = FontItems;
			Rectangle bounds = Rectangle.Empty;
			if (info.Item != null && (info.Part == BetterListViewHitPart.SubItem ? showToolTipsSubItems : showToolTips))
			{
				text = info.SubItem.Text;
				bounds = GetTextBounds(info.Item, info.SubItem.Index);
			}
			else if (info.Group != null && showToolTipsGroups)
			{
				text = info.Group.Header;
				font = FontGroups;
				bounds = info.Group.Bounds;
			}
			else if (info.ColumnHeader != null && showToolTipsColumns)
			{
				text = info.ColumnHeader.Text;
				font = FontColumns;
				bounds = info.ColumnHeader.Bounds;
			}
			if (text != null && (toolTipOptions == BetterListViewToolTipOptions.Always || ((info.Item == null || m_AllowAutoToolTips) && TextRenderer.MeasureText(text, font).Width > bounds.Width)))
				toolTip.Show(text, this, PointToClient(Cursor.Position) + new Size(0, 20));
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			UpdateHitTest(BetterListViewHitTestInfo.Empty, false);
			base.OnMouseLeave(e);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if (!readOnly)
			{
				Point offset = ScrollOffset;
				int step = ViewInternal == BetterListViewViewInternal.Tile ? TileSize.Height : itemHeight;
				ScrollTo(offset.X, offset.Y - (int)Math.Round(e.Delta / 120f * mouseWheelScrollExtent * step));
				UpdateHitTest(HitTest(e.Location), true);
			}
			base.OnMouseWheel(e);
		}
	}
}
