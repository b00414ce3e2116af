/*
 * Drives selection, checking, group collapse, hover, tool tips, the wheel and the context menu
 * through simulated mouse and keyboard input on the six fixture items. It counts how often each
 * event fires. Tests that wait for hover pump messages in a bounded loop until the hover event has
 * come.
 */
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ComponentOwl.BetterListView;
using Xunit;

namespace Tests.BetterListViewTests
{
	public class SelectionTests
	{
		/// <summary>Opens OnMouseWheel to the tests.</summary>
		private class WheelListView : TestListView
		{
			/// <summary>
			/// OnMouseWheel is protected. This wrapper sends a wheel delta at client point (50, 50)
			/// with no button pressed.
			/// </summary>
			internal void Wheel(int delta) { OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, 50, 50, delta)); }
		}

		/// <summary>
		/// Texts of the selected items, in SelectedItems order.
		/// </summary>
		private static string[] Selected(TestListView listView)
		{
			return listView.SelectedItems.Select(item => item.Text).ToArray();
		}

		[Fact]
		public void ClicksAndKeysSelectAndFocusRaisingEachEventOnce()
		{
			using (TestListView listView = new TestListView())
			{
				int items = 0, item = 0, index = 0, focus = 0;
				listView.SelectedItemsChanged += (sender, e) => items++;
				listView.ItemSelectionChanged += (sender, e) => item++;
				listView.SelectedIndexChanged += (sender, e) => index++;
				listView.FocusedItemChanged += (sender, e) => focus++;
				listView.ClickAt(listView.CellCenter(listView.Items[0]));
				// One click selects and focuses item 0 and raises each event exactly once.
				Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { items, item, index, focus });
				listView.Press(Keys.Down);
				Assert.Equal(new[] { "bolero.mp3" }, Selected(listView));
				// Down moves from beach to bolero. ItemSelectionChanged fires twice, once for the
				// item deselected and once for the item selected, while the other events fire once
				// per step.
				Assert.Equal(new[] { 2, 3, 2, 2 }, new[] { items, item, index, focus });
				// A Ctrl click adds carmen and keeps bolero.
				listView.ClickAt(listView.CellCenter(listView.Items[3]), Keys.Control);
				Assert.Equal(new[] { "bolero.mp3", "carmen.mp3" }, Selected(listView));
				listView.HideSelection = false;
				// Setting HideSelection to false changes HideSelectionMode to FadedUsingDrawModes.
				Assert.Equal(BetterListViewHideSelectionMode.FadedUsingDrawModes, listView.HideSelectionMode);
			}
		}

		[Fact]
		public void DragOnEmptySpaceSelectsTheItemsInTheRectangle()
		{
			using (TestListView listView = new TestListView())
			{
				int before = 0, drawn = 0;
				listView.BeforeDragSelection += (sender, e) => before++;
				listView.DrawDragSelection += (sender, e) => drawn++;
				// x = 380 lies right of the 330-pixel-wide rows, on empty space at row 1's height,
				// so the press starts a rectangle rather than an item drag.
				listView.MouseDownAt(new Point(380, listView.CellCenter(listView.Items[1]).Y));
				listView.MouseMoveAt(listView.CellCenter(listView.Items[3]));
				// Refresh makes the control paint, and that paint raises DrawDragSelection while
				// the rectangle is open.
				listView.Refresh();
				listView.MouseUpAt(listView.CellCenter(listView.Items[3]));
				// The rectangle runs from row 1 down to row 3, so items 1 to 3 are selected.
				Assert.Equal(new[] { "bolero.mp3", "autumn.png", "carmen.mp3" }, Selected(listView));
				Assert.Equal(1, before);
				Assert.True(drawn > 0);
			}
		}

		[Fact]
		public void ShiftSelectsARangeAndAPressOnItKeepsItUntilRelease()
		{
			using (TestListView listView = new TestListView())
			{
				listView.ClickAt(listView.CellCenter(listView.Items[1]));
				// Shift-click from item 1 to item 4 selects the four items between them, both ends
				// included.
				listView.ClickAt(listView.CellCenter(listView.Items[4]), Keys.Shift);
				Assert.Equal(4, listView.SelectedItems.Count);
				// Shift+Up moves the end of the range to item 3, while the anchor stays at item 1.
				listView.Press(Keys.Shift | Keys.Up);
				Assert.Equal(new[] { "bolero.mp3", "autumn.png", "carmen.mp3" }, Selected(listView));
				listView.MouseDownAt(listView.CellCenter(listView.Items[2]));
				// Pressing on an item that is already selected keeps the whole selection, so it
				// could still be dragged.
				Assert.Equal(3, listView.SelectedItems.Count);
				listView.MouseUpAt(listView.CellCenter(listView.Items[2]));
				// Releasing without a drag narrows the selection to the pressed item.
				Assert.Equal(new[] { "autumn.png" }, Selected(listView));
			}
		}

		[Fact]
		public void CircularSelectionWrapsAround()
		{
			using (TestListView listView = new TestListView())
			{
				listView.ClickAt(listView.CellCenter(listView.Items[5]));
				// Without circular selection, Down on the last item leaves the focus where it is.
				listView.Press(Keys.Down);
				Assert.Same(listView.Items[5], listView.FocusedItem);
				listView.CircularSelection = true;
				// With CircularSelection, Down on the last item wraps around to the first.
				listView.Press(Keys.Down);
				Assert.Equal(new[] { "beach.jpg" }, Selected(listView));
			}
		}

		[Fact]
		public void WithoutMultiSelectOneItemStaysSelected()
		{
			using (TestListView listView = new TestListView())
			{
				listView.SelectedItemsInternal = listView.Items.Take(3).ToList();
				// Turning MultiSelect off keeps only the first of the three selected items.
				listView.MultiSelect = false;
				Assert.Equal(new[] { listView.Items[0] }, listView.SelectedItems);
				listView.ClickAt(listView.CellCenter(listView.Items[1]));
				// Without MultiSelect, Shift and Ctrl clicks act like plain clicks, so the last
				// one, on item 4, decides the selection.
				listView.ClickAt(listView.CellCenter(listView.Items[3]), Keys.Shift);
				listView.ClickAt(listView.CellCenter(listView.Items[4]), Keys.Control);
				Assert.Equal(new[] { "berlin.jpg" }, Selected(listView));
			}
		}

		[Fact]
		public void ClickOnCheckBoxChecksTheItem()
		{
			using (TestListView listView = new TestListView())
			{
				listView.Items[0].CheckState = CheckState.Indeterminate;
				listView.CheckBoxes = BetterListViewCheckBoxes.TwoState;
				// Switching to TwoState turns an Indeterminate item into Unchecked.
				Assert.Equal(CheckState.Unchecked, listView.Items[0].CheckState);
				int check = 0, checkedCount = 0, changed = 0;
				listView.ItemCheck += (sender, e) => check++;
				listView.ItemChecked += (sender, e) => checkedCount++;
				listView.CheckedItemsChanged += (sender, e) => changed++;
				BetterListViewItem item = listView.Items[2];
				// Six pixels in from the check box's corner, in client coordinates, lands inside
				// the box.
				listView.ClickAt(listView.ToClient(listView.GetCheckBoxBounds(item)).Location + new Size(6, 6));
				Assert.True(item.Checked);
				Assert.Equal(new[] { 1, 1, 1 }, new[] { check, checkedCount, changed });
			}
		}

		[Fact]
		public void GroupItemCheckChecksTheSelectedItems()
		{
			using (TestListView listView = new TestListView())
			{
				listView.CheckBoxes = BetterListViewCheckBoxes.TwoState;
				listView.ClickAt(listView.CellCenter(listView.Items[0]));
				listView.Press(Keys.Shift | Keys.Down);
				// Space checks both selected items while GroupItemCheck is on.
				listView.Press(Keys.Space);
				Assert.Equal(2, listView.CheckedItems.Count);
				listView.GroupItemCheck = false;
				// With GroupItemCheck off, Space toggles only the focused bolero, which unchecks
				// it and leaves beach alone.
				listView.Press(Keys.Space);
				Assert.Equal(new[] { "beach.jpg" }, listView.CheckedItems.Select(item => item.Text));
			}
		}

		[Fact]
		public void ThreeStateCyclesCheckedIndeterminateUnchecked()
		{
			using (TestListView listView = new TestListView())
			{
				listView.CheckBoxes = BetterListViewCheckBoxes.ThreeState;
				listView.FocusedItem = listView.Items[0];
				// Starting from Unchecked, Space cycles Checked, Indeterminate and back to
				// Unchecked.
				foreach (CheckState state in new[] { CheckState.Checked, CheckState.Indeterminate, CheckState.Unchecked })
				{
					listView.Press(Keys.Space);
					Assert.Equal(state, listView.Items[0].CheckState);
				}
			}
		}

		[Fact]
		public void ExpandButtonAndKeysCollapseAndExpandAGroup()
		{
			using (TestListView listView = new TestListView(groups: true))
			{
				BetterListViewGroup music = listView.Groups[0];
				int collapse = 0, expand = 0;
				listView.GroupCollapse += (sender, e) => collapse++;
				listView.GroupExpand += (sender, e) => expand++;
				Rectangle button = listView.ToClient(listView.GetExpandButtonBounds(music));
				// A click five pixels inside the expand button collapses Music and hides its
				// items.
				listView.ClickAt(button.Location + new Size(5, 5));
				Assert.False(music.IsExpanded);
				Assert.DoesNotContain(listView.Items[1], listView.visibleItems);
				// Clicking the header beside the button and then pressing Right expands it again.
				// Each event fires once over the whole test.
				listView.ClickAt(button.Location + new Size(40, 5));
				listView.Press(Keys.Right);
				Assert.True(music.IsExpanded);
				Assert.Equal(new[] { 1, 1 }, new[] { collapse, expand });
			}
		}

		[Fact]
		public void ActivationHitTestsHoverAndToolTips()
		{
			using (TestListView listView = new TestListView())
			{
				int activate = 0, hitTest = 0, popup = 0;
				BetterListViewItem hovered = null;
				listView.ItemActivate += (sender, e) => activate++;
				listView.HitTestChanged += (sender, e) => hitTest++;
				listView.ItemMouseHover += (sender, e) => hovered = e.Item;
				listView.ClickAt(listView.CellCenter(listView.Items[2]), clicks: 2);
				listView.Press(Keys.Enter);
				// The double-click and the Enter key each activate once.
				Assert.Equal(2, activate);
				listView.ShowToolTips = true;
				listView.ToolTipOptions = BetterListViewToolTipOptions.Always;
				listView.MouseMoveAt(listView.CellCenter(listView.Items[4]), MouseButtons.None);
				listView.MouseMoveAt(listView.CellCenter(listView.Items[3]), MouseButtons.None);
				listView.MouseMoveAt(listView.CellCenter(listView.Items[3]) + new Size(5, 0), MouseButtons.None);
				// The last move stays inside item 3 and adds no further change.
				Assert.Equal(2, hitTest);
				listView.toolTip.Popup += (sender, e) => popup++;
				// Hover comes from a timer, so messages are pumped for up to about two seconds
				// until ItemMouseHover arrives.
				for (int wait = 0; wait < 100 && hovered == null; wait++)
				{
					Application.DoEvents();
					Thread.Sleep(20);
				}
				Assert.Same(listView.Items[3], hovered);
				Assert.Equal(1, popup);
			}
		}

		[Fact]
		public void AllowAutoToolTipsOffShowsNoToolTipForAnItemWhoseTextDoesNotFit()
		{
			using (TestListView listView = new TestListView { ShowToolTips = true, AllowAutoToolTips = false })
			{
				// Eighty 'w' characters cannot fit in the row, so the text is cut off.
				listView.Items[3].Text = new string('w', 80);
				int popup = 0;
				BetterListViewItem hovered = null;
				listView.ItemMouseHover += (sender, e) => hovered = e.Item;
				// Moving to item 4 first means each pass enters item 3 anew.
				listView.MouseMoveAt(listView.CellCenter(listView.Items[4]), MouseButtons.None);
				listView.toolTip.Popup += (sender, e) => popup++;
				// The first pass, with AllowAutoToolTips off, shows no tool tip. The second, with
				// it on, shows one, so the total is one popup.
				foreach (bool allow in new[] { false, true })
				{
					listView.AllowAutoToolTips = allow;
					listView.MouseMoveAt(listView.CellCenter(listView.Items[4]), MouseButtons.None);
					listView.MouseMoveAt(listView.CellCenter(listView.Items[3]), MouseButtons.None);
					hovered = null;
					for (int wait = 0; wait < 100 && hovered == null; wait++)
					{
						Application.DoEvents();
						Thread.Sleep(20);
					}
				}
				Assert.Equal(1, popup);
			}
		}

		[Fact]
		public void WheelScrollsAndRightClickOpensTheContextMenu()
		{
			using (WheelListView listView = new WheelListView())
			{
				listView.Form.ClientSize = new Size(400, 80);
				listView.Wheel(-120);
				// One wheel step down (delta -120) scrolls the offset to twice item 1's Y.
				Assert.Equal(2 * listView.Items[1].Bounds.Y, listView.ScrollOffset.Y);
				int opening = 0;
				ContextMenuStrip menu = listView.ContextMenuStrip = new ContextMenuStrip();
				menu.Items.Add("Open");
				menu.Opening += (sender, e) => opening++;
				// A right click opens the context menu; Close then dismisses it so it does not
				// stay open.
				listView.ClickAt(listView.CellCenter(listView.Items[2]), button: MouseButtons.Right);
				menu.Close();
				Assert.Equal(1, opening);
			}
		}

		[Fact]
		public void ReadOnlyIgnoresMouseAndKeyboard()
		{
			using (TestListView listView = new TestListView())
			{
				// With ReadOnly, the click, the Down key and the check box click below all leave
				// nothing selected or checked.
				listView.ReadOnly = true;
				listView.CheckBoxes = BetterListViewCheckBoxes.TwoState;
				listView.ClickAt(listView.CellCenter(listView.Items[1]));
				listView.Press(Keys.Down);
				listView.ClickAt(listView.ToClient(listView.GetCheckBoxBounds(listView.Items[1])).Location + new Size(6, 6));
				Assert.Empty(listView.SelectedItems);
				Assert.Empty(listView.CheckedItems);
			}
		}
	}
}
