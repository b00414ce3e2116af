/*
 * Drives the control's drag and drop through its protected handlers with made-up DragEventArgs. It
 * checks the effect chosen, where the insertion mark is painted, what ItemDrop reports, and how
 * BeforeDrag, ItemDrag and DragDropException behave when a drag starts from mouse input.
 * DropListView runs enter, over and, when asked, drop in one call, as a real drag does.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ComponentOwl.BetterListView;
using Xunit;

namespace Tests.BetterListViewTests
{
	public class DragDropTests
	{
		/// <summary>The test control with its drag and drop input opened.</summary>
		private class DropListView : TestListView
		{
			internal DropListView(bool groups = false) : base(groups)
			{
			}

			/// <summary>Drags the data over a client point (the event args take screen points), dropping it when drop; returns the effect.</summary>
			internal DragDropEffects DragTo(IDataObject data, Point point, DragDropEffects allowed, bool drop)
			{
				Point screen = PointToScreen(point);
				// Key state is 0 and the effect starts as None, so only the control and its
				// handlers decide the effect that is returned.
				DragEventArgs e = new DragEventArgs(data, 0, screen.X, screen.Y, allowed, DragDropEffects.None);
				// Enter, Over and then Drop follow the order Windows Forms uses, so the drop sees
				// the state that Over set.
				OnDragEnter(e);
				OnDragOver(e);
				if (drop)
					OnDragDrop(e);
				return e.Effect;
			}
		}

		[Fact]
		public void DroppingItemsShowsTheInsertionMarkAndRaisesItemDrop()
		{
			using (DropListView listView = new DropListView())
			{
				listView.AllowDrop = true;
				Assert.True(((Control)listView).AllowDrop);
				listView.ItemDropDisplayInternal = BetterListViewDragDropDisplay.Default;
				// Default reads back as InsertionMark.
				Assert.Equal(BetterListViewDragDropDisplay.InsertionMark, listView.ItemDropDisplayInternal);
				listView.Items[1].Selected = true;
				listView.Items[3].Selected = true;
				// CreateDragData packs the selected items, bolero and carmen, into a DataObject as
				// a BetterListViewItem[].
				DataObject data = BetterListView.CreateDragData(listView.SelectedItems.ToList());
				int mark = -1;
				listView.DrawInsertionMark += (sender, e) => mark = e.InsertionMark.Index;
				BetterListViewItemDropEventArgs dropped = null;
				listView.ItemDrop += (sender, e) => dropped = e;
				// Four pixels above the middle of item 5 lies in its upper half, so the mark goes
				// before item 5, at index 5.
				Point point = listView.CellCenter(listView.Items[5]) - new Size(0, 4);

				// Both Move and Copy are allowed, and the control's own items get Move.
				Assert.Equal(DragDropEffects.Move, listView.DragTo(data, point, DragDropEffects.Move | DragDropEffects.Copy, false));
				// Refresh paints the control, and only painting raises DrawInsertionMark.
				listView.Refresh();
				Assert.Equal(5, mark);
				listView.DragTo(data, point, DragDropEffects.Move, true);

				Assert.Equal(new[] { listView.Items[1], listView.Items[3] }, (BetterListViewItem[])dropped.Data.GetData(typeof(BetterListViewItem[])));
				Assert.Same(listView.Items[5], dropped.TargetItem);
				Assert.Equal(DragDropEffects.Move, dropped.Effect);
				// Items from this same control dropped with Move count as a reorder.
				Assert.True(dropped.IsItemReorder);
				mark = -1;
				listView.Refresh();
				// After the drop the mark is gone: a fresh paint draws none.
				Assert.Equal(-1, mark);
			}
		}

		[Fact]
		public void WithGroupsShownTheMarkStaysInTheGroupAndTheEndMarkIsUnderTheLastItemShown()
		{
			using (DropListView listView = new DropListView(groups: true))
			{
				listView.AllowDrop = true;
				DataObject data = BetterListView.CreateDragData(new List<BetterListViewItem> { listView.Items[0] });
				int markY = -1;
				listView.DrawInsertionMark += (sender, e) => markY = e.Bounds.Y;
				BetterListViewItem target = listView.Items[0];
				listView.ItemDrop += (sender, e) => target = e.TargetItem;
				// Items[5] (aria) is last in Music and Items[4] (berlin) last in Pictures. Four
				// pixels below each one's middle targets the end of its own group.
				foreach (BetterListViewItem lastOfGroup in new[] { listView.Items[5], listView.Items[4] })
				{
					Point point = listView.CellCenter(lastOfGroup) + new Size(0, 4);
					listView.DragTo(data, point, DragDropEffects.Move, false);
					listView.Refresh();
					// The end mark lies on the last pixel row of that item, in client coordinates,
					// and stays inside its group.
					Assert.Equal(listView.ToClient(lastOfGroup.Bounds).Bottom - 1, markY);
					listView.DragTo(data, point, DragDropEffects.Move, true);
					// A drop at the end of a group reports no target item.
					Assert.Null(target);
				}
			}
		}

		[Fact]
		public void EffectIsMoveForOwnItemsWhenAllowedAndNoneForOtherDataUnlessAHandlerSetsIt()
		{
			using (DropListView listView = new DropListView())
			{
				listView.AllowDrop = true;
				List<BetterListViewItem> dropped = new List<BetterListViewItem>();
				listView.ItemDrop += (sender, e) => dropped.Add(e.TargetItem);
				DataObject items = BetterListView.CreateDragData(new List<BetterListViewItem> { listView.Items[0] });
				DataObject text = new DataObject(DataFormats.UnicodeText, "note");
				Point point = listView.CellCenter(listView.Items[2]);

				// Only Copy is allowed, and the control's own items get Move, so the effect is
				// None and the drop raises no ItemDrop.
				Assert.Equal(DragDropEffects.None, listView.DragTo(items, point, DragDropEffects.Copy, true));
				// Plain text is not accepted unless a handler chooses an effect.
				Assert.Equal(DragDropEffects.None, listView.DragTo(text, point, DragDropEffects.Copy, true));
				Assert.Empty(dropped);

				// The handler gives Copy only to text and passes every other effect through
				// unchanged.
				listView.DragDropEffectSetting += (sender, e) => e.Effect = e.Data.GetDataPresent(DataFormats.UnicodeText) ? DragDropEffects.Copy : e.Effect;
				Assert.Equal(DragDropEffects.Copy, listView.DragTo(text, point, DragDropEffects.Copy, true));
				// Once the effect is set, the text drop raises ItemDrop with the item under the
				// point as its target.
				Assert.Equal(new[] { listView.Items[2] }, dropped);
			}
		}

		[Fact]
		public void CancelingBeforeDragStopsTheDrag()
		{
			using (DropListView listView = new DropListView())
			{
				listView.AllowDrag = true;
				listView.Items[2].Selected = true;
				ICollection<BetterListViewItem> asked = null;
				bool dragged = false;
				// BeforeDrag receives the selected items and cancels, so ItemDrag must never fire.
				listView.BeforeDrag += (sender, e) => { asked = e.Items; e.Cancel = true; };
				listView.ItemDrag += (sender, e) => dragged = true;
				Point point = listView.CellCenter(listView.Items[2]);

				// Press, move 20 pixels and release, as a mouse drag does.
				listView.MouseDownAt(point);
				listView.MouseMoveAt(point + new Size(0, 20));
				listView.MouseUpAt(point + new Size(0, 20));

				Assert.Equal(new[] { listView.Items[2] }, asked);
				Assert.False(dragged);
			}
		}

		[Fact]
		public void ExceptionOfAHandlerGoesToDragDropException()
		{
			using (DropListView listView = new DropListView())
			{
				listView.AllowDrag = true;
				listView.Items[2].Selected = true;
				InvalidOperationException thrown = new InvalidOperationException("handler");
				Exception caught = null;
				// The exception thrown inside ItemDrag must not escape the mouse handler.
				// DragDropException receives the very same instance.
				listView.ItemDrag += (sender, e) => { throw thrown; };
				listView.DragDropException += (sender, e) => caught = e.Exception;
				Point point = listView.CellCenter(listView.Items[2]);

				listView.MouseDownAt(point);
				listView.MouseMoveAt(point + new Size(20, 0));

				Assert.Same(thrown, caught);
			}
		}
	}
}
