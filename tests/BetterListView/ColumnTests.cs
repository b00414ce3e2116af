/*
 * Drives a TestListView through clicks and drags on the column header and checks sorting, virtual
 * sorting, border resizing, auto-sizing, column reordering and column insertion. Each test builds
 * a fresh list view in a using block. Header turns a column index into a click point at that
 * column's centre or on its right border. Event handlers record names into a list, so the
 * assertions check both the order of events and their values, and the cancel tests check that a
 * vetoed step leaves width or order unchanged.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ComponentOwl.BetterListView;
using Xunit;

namespace Tests.BetterListViewTests
{
	public class ColumnTests
	{
		/// <summary>
		/// border picks the last pixel column inside the header, where a resize starts. Otherwise
		/// the point is the horizontal centre. Y is half the header height.
		/// </summary>
		private static Point Header(TestListView listView, int column, bool border = false)
		{
			Rectangle bounds = listView.GetHeaderBounds(listView.Columns[column]);
			return new Point(border ? bounds.Right - 1 : bounds.X + bounds.Width / 2, bounds.Height / 2);
		}

		[Fact]
		public void HeaderClickSortsAscendingThenDescending()
		{
			using (TestListView listView = new TestListView())
			{
				List<string> events = new List<string>();
				listView.ColumnClick += (sender, e) => events.Add("Click " + e.ColumnHeader.Text);
				listView.BeforeItemSort += (sender, e) => events.Add("Before");
				listView.AfterItemSort += (sender, e) => events.Add("After");
				listView.ColumnClicked += (sender, e) => events.Add("Clicked");
				listView.ClickAt(Header(listView, 0));
				// The expected order puts ColumnClick before both sort events and ColumnClicked
				// after them.
				Assert.Equal(new[] { "Click Name", "Before", "After", "Clicked" }, events);
				Assert.Equal(BetterListViewSortOrder.Ascending, listView.Columns[0].SortOrder);
				// The names are in ascending ordinal order, so a single click on the first header
				// sorts ascending.
				Assert.Equal(new[] { "aria.mp3", "autumn.png", "beach.jpg", "berlin.jpg", "bolero.mp3", "carmen.mp3" }, listView.Items.Select(item => item.Text));
				listView.ClickAt(Header(listView, 0));
				Assert.Equal(BetterListViewSortOrder.Descending, listView.Columns[0].SortOrder);
				Assert.Equal("carmen.mp3", listView.Items[0].Text);
			}
		}

		[Fact]
		public void SortVirtualShowsTheSortAndTurningItOffSortsTheItems()
		{
			using (TestListView listView = new TestListView())
			{
				listView.SortVirtual = true;
				listView.ClickAt(Header(listView, 2));
				// With SortVirtual on, enumerating the list view is expected to give the sorted
				// order, while Items keeps the original order.
				Assert.Equal("autumn.png", listView.First().Text);
				Assert.Equal("beach.jpg", listView.Items[0].Text);
				listView.SortVirtual = false;
				// Turning SortVirtual off is expected to apply the sort to Items, so the Size
				// column then reads 1 to 6.
				Assert.Equal(new[] { "1", "2", "3", "4", "5", "6" }, listView.Items.Select(item => item.SubItems[2].Text));
			}
		}

		[Fact]
		public void BorderDragResizesTheColumn()
		{
			using (TestListView listView = new TestListView())
			{
				List<string> events = new List<string>();
				listView.ColumnWidthChanging += (sender, e) => events.Add("Changing " + e.NewWidth);
				listView.ColumnWidthChanged += (sender, e) => events.Add("Changed " + e.NewWidth);
				Point border = Header(listView, 0, true);
				// Hovering over the border with no button pressed is expected to show the VSplit
				// cursor before any drag starts.
				listView.MouseMoveAt(border, MouseButtons.None);
				Assert.Equal(Cursors.VSplit, listView.Cursor);
				listView.MouseDownAt(border);
				listView.MouseMoveAt(new Point(border.X + 50, border.Y));
				listView.MouseUpAt(new Point(border.X + 50, border.Y));
				// Moving the border 50 pixels to the right is expected to give 200, both in
				// Columns and in the two events.
				Assert.Equal(200, listView.Columns[0].Width);
				Assert.Equal(new[] { "Changing 200", "Changed 200" }, events);
			}
		}

		[Fact]
		public void CancelInColumnWidthChangingKeepsTheWidth()
		{
			using (TestListView listView = new TestListView())
			{
				bool changed = false;
				listView.ColumnWidthChanging += (sender, e) => e.Cancel = true;
				listView.ColumnWidthChanged += (sender, e) => changed = true;
				Point border = Header(listView, 1, true);
				listView.MouseDownAt(border);
				listView.MouseMoveAt(new Point(border.X - 40, border.Y));
				listView.MouseUpAt(new Point(border.X - 40, border.Y));
				// The Changing handler cancels the 40-pixel shrink, so the second column keeps 100
				// and no Changed event fires.
				Assert.Equal(100, listView.Columns[1].Width);
				Assert.False(changed);
			}
		}

		[Fact]
		public void BorderDoubleClickSizesToTheTextAtMostMaximumAutoSizeWidth()
		{
			using (TestListView listView = new TestListView())
			{
				listView.ClickAt(Header(listView, 0, true), clicks: 2);
				int widest = listView.Columns[0].Width;
				// A double-click on the border sizes the column to its text, which is expected to
				// fall between 50 and 149. Lowering MaximumAutoSizeWidth to 40 then caps the next
				// double-click at exactly 40.
				Assert.InRange(widest, 50, 149);
				listView.MaximumAutoSizeWidth = 40;
				listView.ClickAt(Header(listView, 0, true), clicks: 2);
				Assert.Equal(40, listView.Columns[0].Width);
			}
		}

		[Fact]
		public void HeaderDragReordersTheColumn()
		{
			using (TestListView listView = new TestListView())
			{
				listView.ColumnReorderMode = BetterListViewColumnReorderMode.Enabled;
				List<string> events = new List<string>();
				listView.ColumnReorder += (sender, e) => events.Add("Reorder " + e.NewDisplayIndex);
				listView.ColumnReordered += (sender, e) => events.Add("Reordered " + e.OldDisplayIndex + " " + e.NewDisplayIndex);
				listView.MouseDownAt(Header(listView, 2));
				// Dropping near the left edge moves the third column to display index 0. The
				// SizeAll cursor shows while dragging and the default cursor returns after
				// release.
				listView.MouseMoveAt(new Point(10, 5));
				Assert.Equal(Cursors.SizeAll, listView.Cursor);
				listView.MouseUpAt(new Point(10, 5));
				// HeaderElements follows display order, while Columns keeps Size at index 2.
				Assert.Equal(new[] { "Size", "Name", "Kind" }, listView.HeaderElements.Select(column => column.Text));
				Assert.Equal("Size", listView.Columns[2].Text);
				Assert.Equal(new[] { "Reorder 0", "Reordered 2 0" }, events);
				Assert.Equal(Cursors.Default, listView.Cursor);
			}
		}

		[Fact]
		public void CancelInColumnReorderKeepsTheOrder()
		{
			using (TestListView listView = new TestListView())
			{
				listView.ColumnReorderMode = BetterListViewColumnReorderMode.Enabled;
				bool reordered = false;
				listView.ColumnReorder += (sender, e) => e.Cancel = true;
				listView.ColumnReordered += (sender, e) => reordered = true;
				listView.MouseDownAt(Header(listView, 0));
				// The drop point lies toward the right side of the header, but the Reorder
				// handler's Cancel keeps the original order.
				listView.MouseMoveAt(new Point(390, 5));
				listView.MouseUpAt(new Point(390, 5));
				Assert.Equal(new[] { "Name", "Kind", "Size" }, listView.HeaderElements.Select(column => column.Text));
				Assert.False(reordered);
			}
		}

		[Fact]
		public void InsertedAndReplacedColumnsShowAtTheirIndex()
		{
			using (TestListView listView = new TestListView())
			{
				listView.Columns.Insert(1, new BetterListViewColumnHeader("Date", 60));
				listView.Columns[0] = new BetterListViewColumnHeader("Title", 120);
				// The bounds follow the widths in index order: Title 120 starts at 0, Date 60
				// starts at 120, the next column starts at 180, and adding its width of 100 puts
				// the last one at 280.
				Assert.Equal(new[] { 0, 120, 180, 280 }, listView.Columns.Select(column => column.Bounds.X));
			}
		}
	}
}
