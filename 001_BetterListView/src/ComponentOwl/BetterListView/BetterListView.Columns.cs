/*
 * Handles mouse input on the column header row and draws what header drags show. A left press on a
 * header border starts a width drag, and a press on a header records it as pressed. Mouse moves
 * then either update the live width, or start and track a reorder once the pointer passes half the
 * system drag size. With no button held, a move only updates the cursor. On release, the code
 * applies the resize, moves the column, or sorts by it as a click. The drag fields are shared by
 * the down, move, up and paint handlers, and EndColumnDrag resets all of them. A double click on a
 * border sizes that column to fit its contents.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentOwl.BetterListView
{
	/// <summary>Column headers: a click sorts, a border drag resizes, a header drag reorders.</summary>
	public partial class BetterListView
	{
		/// <summary>The column whose border is dragged, or null.</summary>
		private BetterListViewColumnHeader resizeColumn;
		/// <summary>Pointer x and column width when the border drag began.</summary>
		private int resizeStartX;
		private int resizeStartWidth;
		/// <summary>The width the dragged border shows now.</summary>
		private int resizeWidth;
		/// <summary>The header pressed with the left button, or null.</summary>
		private BetterListViewColumnHeader pressedColumn;
		/// <summary>
		/// Client point of the left press. The move handler measures from here to decide whether a
		/// header drag has started.
		/// </summary>
		private Point pressedPoint;
		/// <summary>Display index the dragged header would be inserted before; -1 while no header is dragged.</summary>
		private int reorderIndex = -1;
		/// <summary>Whether this part set the cursor.</summary>
		private bool columnCursor;

		/// <summary>
		/// Any press inside the visible header row is marked handled, whatever the button, so the
		/// selection and drag parts never see header presses. Only the left button starts anything.
		/// </summary>
		partial void ColumnsMouseDown(MouseEventArgs e, ref bool handled)
		{
			if (e.Y >= headerHeight || !ColumnHeadersVisible)
				return;
			handled = true;
			if (e.Button != MouseButtons.Left)
				return;
			BetterListViewHitTestInfo info = HitTest(e.Location);
			// HitTest reports a border for points within 3 pixels of a header's right edge, before
			// it checks whether the point is inside a header.
			if (info.Part == BetterListViewHitPart.ColumnHeaderBorder)
			{
				resizeColumn = info.ColumnHeader;
				resizeStartX = e.X;
				// The live width starts at the current width, so a release without movement skips
				// ChangeColumnWidth.
				resizeStartWidth = resizeWidth = resizeColumn.Width;
				base.Invalidate();
			}
			else if (info.Part == BetterListViewHitPart.ColumnHeader)
			{
				pressedColumn = info.ColumnHeader;
				pressedPoint = e.Location;
			}
		}

		partial void ColumnsMouseMove(MouseEventArgs e, ref bool handled)
		{
			// With no button held, any drag state left over is ended. The split cursor then shows
			// only while the pointer is over a header border.
			if (e.Button == MouseButtons.None)
			{
				if (resizeColumn != null || pressedColumn != null)
					EndColumnDrag();
				if (e.Y < headerHeight && HitTest(e.Location).Part == BetterListViewHitPart.ColumnHeaderBorder)
				{
					ApplyCursor(ViewKind.VSplit);
					columnCursor = true;
				}
				else
				{
					RestoreColumnCursor();
				}
				return;
			}
			if (resizeColumn != null)
			{
				handled = true;
				// Example: a press at x 200 on a column 100 wide, followed by a move to x 150,
				// gives 100 + 150 - 200 = 50. A width below 0 is clamped to 0.
				resizeWidth = Math.Max(0, resizeStartWidth + e.X - resizeStartX);
				base.Invalidate();
			}
			else if (pressedColumn != null)
			{
				handled = true;
				Size drag = SystemInformation.DragSize;
				// Until a reorder has started (reorderIndex below 0), the move is ignored if
				// reordering is disabled or the pointer is still within half the drag size on both
				// axes. With a 4 by 4 drag size, the pointer must move more than 2 pixels. Once a
				// reorder has started, every move is tracked.
				if (reorderIndex < 0 && (columnReorderMode == BetterListViewColumnReorderMode.Disabled
					|| (Math.Abs(e.X - pressedPoint.X) <= drag.Width / 2 && Math.Abs(e.Y - pressedPoint.Y) <= drag.Height / 2)))
					return;
				ApplyCursor(ViewKind.SizeAll);
				columnCursor = true;
				// The insert index is the first header whose horizontal middle lies at or right of
				// the pointer, or Count when there is none. Example: headers at 0 (width 160), 160
				// (width 120) and 280 (width 80) with the pointer at x 250: 250 > 80, 250 > 220,
				// 250 <= 320, so the index is 2.
				reorderIndex = 0;
				while (reorderIndex < headerElements.Count && e.X > GetHeaderBounds(headerElements[reorderIndex]).X + headerElements[reorderIndex].Width / 2)
					reorderIndex++;
				base.Invalidate();
			}
		}

		partial void ColumnsMouseUp(MouseEventArgs e, ref bool handled)
		{
			// The drag state is copied first because EndColumnDrag clears these fields before the
			// result is applied.
			BetterListViewColumnHeader resized = resizeColumn;
			BetterListViewColumnHeader pressed = pressedColumn;
			int insertIndex = reorderIndex;
			int width = resizeWidth;
			if (resized == null && pressed == null)
			{
				// With no drag in progress, a release is still swallowed when it falls inside the
				// visible header row.
				handled = e.Y < headerHeight && ColumnHeadersVisible;
				return;
			}
			handled = true;
			EndColumnDrag();
			// A resize wins over a reorder, and a reorder wins over a click. A click sorts only
			// when the column's style is Clickable and the release lands on the same header that
			// was pressed.
			if (resized != null)
			{
				if (width != resized.Width)
					ChangeColumnWidth(resized, width);
			}
			else if (insertIndex >= 0)
			{
				ReorderColumn(pressed, insertIndex);
			}
			else if (pressed.ResolveStyle(this) == BetterListViewColumnHeaderStyle.Clickable && HitTest(e.Location).ColumnHeader == pressed)
			{
				ClickColumn(pressed);
			}
		}

		partial void ColumnsMouseDoubleClick(MouseEventArgs e, ref bool handled)
		{
			if (e.Y >= headerHeight || !ColumnHeadersVisible)
				return;
			handled = true;
			BetterListViewHitTestInfo info = HitTest(e.Location);
			if (e.Button != MouseButtons.Left || info.Part != BetterListViewHitPart.ColumnHeaderBorder)
				return;
			// The first click of the double click started a border drag in ColumnsMouseDown, so
			// that drag is ended before sizing.
			EndColumnDrag();
			BetterListViewColumnHeader column = info.ColumnHeader;
			// The width starts from the header text plus padding on both sides. Each item then
			// adds its cell's left offset (check box and image space in column 0, padding
			// elsewhere), its text width and trailing padding. The result is capped at
			// maximumAutoSizeWidth, which is 1024 by default.
			int width = TextRenderer.MeasureText(column.Text, FontColumns).Width + 2 * ElementPadding;
			foreach (BetterListViewItem item in items)
			{
				int offset = column.Index == 0 ? GetTextOffset(item) : ElementPadding;
				width = Math.Max(width, offset + TextRenderer.MeasureText(CellText(item, column.Index), FontItems).Width + ElementPadding);
			}
			width = Math.Min(width, maximumAutoSizeWidth);
			if (width != column.Width)
				ChangeColumnWidth(column, width);
		}

		/// <summary>Ends a border or header drag and hides what it shows.</summary>
		private void EndColumnDrag()
		{
			resizeColumn = null;
			pressedColumn = null;
			reorderIndex = -1;
			RestoreColumnCursor();
			base.Invalidate();
		}

		/// <summary>Sets the default cursor back when this part set another.</summary>
		private void RestoreColumnCursor()
		{
			// The cursor goes back to the default only when this part changed it, so cursors set
			// elsewhere are left alone.
			if (columnCursor)
				Cursor = Cursors.Default;
			columnCursor = false;
		}

		/// <summary>Raises ColumnClick, sorts by the column (ascending, descending when it is sorted ascending), then raises ColumnClicked.</summary>
		private void ClickColumn(BetterListViewColumnHeader column)
		{
			OnColumnClick(new BetterListViewColumnClickEventArgs(column));
			BetterListViewColumnHeader oldColumn = sortedColumn;
			BetterListViewSortOrder oldOrder = oldColumn != null ? oldColumn.SortOrder : BetterListViewSortOrder.None;
			// Clicking the column that is already sorted ascending sorts it descending. Every
			// other case sorts ascending, including a descending column clicked again and a column
			// not sorted before.
			BetterListViewSortOrder order = ReferenceEquals(oldColumn, column) && oldOrder == BetterListViewSortOrder.Ascending ? BetterListViewSortOrder.Descending : BetterListViewSortOrder.Ascending;
			if (oldColumn != null)
				oldColumn.SortOrder = BetterListViewSortOrder.None;
			sortedColumn = column;
			column.SortOrder = order;
			// When BeforeItemSort cancels the sort, the previous sorted column and its order are
			// restored. ColumnClicked is raised in either case.
			if (!PerformSort(true, true))
			{
				column.SortOrder = BetterListViewSortOrder.None;
				sortedColumn = oldColumn;
				if (oldColumn != null)
					oldColumn.SortOrder = oldOrder;
			}
			OnColumnClicked(new BetterListViewColumnClickedEventArgs(column));
		}

		/// <summary>Raises ColumnWidthChanging; unless cancelled sets the width and raises ColumnWidthChanged.</summary>
		private void ChangeColumnWidth(BetterListViewColumnHeader column, int width)
		{
			// Handlers see the proposed width and may cancel it. When cancelled, the column keeps
			// its width and ColumnWidthChanged is not raised.
			BetterListViewColumnWidthChangingEventArgs changing = new BetterListViewColumnWidthChangingEventArgs(column, width);
			OnColumnWidthChanging(changing);
			if (changing.Cancel)
				return;
			column.Width = width;
			OnColumnWidthChanged(new BetterListViewColumnWidthChangedEventArgs(column, width));
		}

		/// <summary>Moves a column in display order before the header at insertIndex: ColumnReorder (cancelable), then ColumnReordered.</summary>
		private void ReorderColumn(BetterListViewColumnHeader column, int insertIndex)
		{
			int oldIndex = headerElements.IndexOf(column);
			// The insert index counts positions before the column is removed. Moving right, the
			// removal shifts the later headers left by one. Example: a column at 0 dropped before
			// index 2 ends at 1. Dropping at the column's own index or the one after it changes
			// nothing.
			int newIndex = insertIndex > oldIndex ? insertIndex - 1 : insertIndex;
			if (newIndex == oldIndex)
				return;
			BetterListViewColumnReorderEventArgs reorder = new BetterListViewColumnReorderEventArgs(column, newIndex);
			OnColumnReorder(reorder);
			if (reorder.Cancel)
				return;
			headerElements.RemoveAt(oldIndex);
			headerElements.Insert(newIndex, column);
			// The display order of the headers changed, so the content is measured and laid out
			// again before ColumnReordered is raised.
			Invalidate(BetterListViewInvalidationLevel.MeasureContent, BetterListViewInvalidationFlags.Position | BetterListViewInvalidationFlags.Draw);
			RefreshView();
			OnColumnReordered(new BetterListViewColumnReorderedEventArgs(column, oldIndex, newIndex));
		}

		partial void PaintColumnOverlay(Graphics graphics)
		{
			if (resizeColumn != null)
			{
				// The line sits on the last pixel of the width being dragged, measured from the
				// column's scrolled left edge. It runs the full client height, across both the
				// header and the items.
				int x = GetHeaderBounds(resizeColumn).X + resizeWidth - 1;
				using (Pen pen = new Pen(ColorColumnResizeLine))
					graphics.DrawLine(pen, x, 0, x, ClientSize.Height);
			}
			if (reorderIndex >= 0 && headerElements.Count > 0)
			{
				// An index equal to Count means after the last header, so the mark goes at that
				// header's right edge. The bar is 3 pixels wide, centred on x.
				int x = reorderIndex < headerElements.Count ? GetHeaderBounds(headerElements[reorderIndex]).X : GetHeaderBounds(headerElements[headerElements.Count - 1]).Right;
				using (SolidBrush brush = new SolidBrush(ColorInsertionMark))
					graphics.FillRectangle(brush, x - 1, 0, 3, headerHeight);
			}
		}
	}
}
