using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentOwl.BetterListView
{
	/// <summary>Drag and drop: dragging the selected items out, showing the drop target and dropping data on the control.</summary>
	public partial class BetterListView
	{
		/// <summary>Where the left button went down over a selected item, and that item (null when none).</summary>
		private Point dragPressPoint;
		private BetterListViewItem dragPressItem;
		/// <summary>The item highlighted as the drop target, or null.</summary>
		private BetterListViewItem dropHighlightItem;
		/// <summary>At the end of a group or of the list, the item the insertion mark is drawn under; null for the top of an empty list.</summary>
		private BetterListViewItem insertionMarkEndItem;
		/// <summary>The collapsed group the pointer rests on while dragging, and the timer that expands it after AutoExpandDelay.</summary>
		private BetterListViewGroup dragExpandGroup;
		private Timer dragExpandTimer;

		partial void DragMouseDown(MouseEventArgs e, ref bool handled)
		{
			BetterListViewItem item = HitTest(e.Location).Item;
			dragPressItem = e.Button == MouseButtons.Left && item != null && selectedItems.Contains(item) ? item : null;
			dragPressPoint = e.Location;
		}

		partial void DragMouseMove(MouseEventArgs e, ref bool handled)
		{
			Size dragSize = SystemInformation.DragSize;
			if (dragPressItem == null || !m_AllowDrag || e.Button != MouseButtons.Left
				|| new Rectangle(dragPressPoint.X - dragSize.Width / 2, dragPressPoint.Y - dragSize.Height / 2, dragSize.Width, dragSize.Height).Contains(e.Location))
				return;
			handled = true;
			dragPressItem = null;
			RunDragDropStep(() =>
			{
				List<BetterListViewItem> items = SortedSelection();
				BetterListViewBeforeDragEventArgs before = new BetterListViewBeforeDragEventArgs(items);
				OnBeforeDrag(before);
				if (before.Cancel)
					return;
				OnItemDrag(new BetterListViewItemDragEventArgs(items));
				DoDragDrop(CreateDragData(items), m_AllowedDragEffects);
			});
		}

		partial void DragMouseUp(MouseEventArgs e, ref bool handled)
		{
			dragPressItem = null;
		}

		/// <summary>The data of a drag of items: the items themselves, and their texts for other programs.</summary>
		internal static DataObject CreateDragData(List<BetterListViewItem> items)
		{
			DataObject data = new DataObject(typeof(BetterListViewItem[]).FullName, items.ToArray());
			data.SetData(DataFormats.UnicodeText, string.Join(Environment.NewLine, items.ConvertAll(item => item.Text)));
			return data;
		}

		/// <summary>Whether the data are items dragged from this control.</summary>
		private bool IsItemReorder(IDataObject data)
		{
			BetterListViewItem[] items = data != null ? data.GetData(typeof(BetterListViewItem[])) as BetterListViewItem[] : null;
			return items != null && items.Length > 0 && ReferenceEquals(items[0].ListView, this);
		}

		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			RunDragDropStep(() => UpdateDropTarget(drgevent));
			base.OnDragEnter(drgevent);
		}

		protected override void OnDragOver(DragEventArgs drgevent)
		{
			RunDragDropStep(() => UpdateDropTarget(drgevent));
			base.OnDragOver(drgevent);
		}

		protected override void OnDragLeave(EventArgs e)
		{
			ClearDropTarget();
			base.OnDragLeave(e);
		}

		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			RunDragDropStep(() =>
			{
				BetterListViewItem target = UpdateDropTarget(drgevent);
				ClearDropTarget();
				if (drgevent.Effect != DragDropEffects.None)
					OnItemDrop(new BetterListViewItemDropEventArgs(drgevent.Data, target, drgevent.Effect, IsItemReorder(drgevent.Data)));
			});
			base.OnDragDrop(drgevent);
		}

		/// <summary>
		/// Sets the drag's effect through DragDropEffectSetting, shows the target under the pointer (the highlighted
		/// item, or the insertion mark before the returned item of the same group; null for the end of a group or of
		/// the list), and times the expansion of a collapsed group under the pointer.
		/// </summary>
		private BetterListViewItem UpdateDropTarget(DragEventArgs e)
		{
			bool reorder = IsItemReorder(e.Data);
			BetterListViewDragDropEffectSettingEventArgs setting = new BetterListViewDragDropEffectSettingEventArgs(e.Data, reorder, e.AllowedEffect, e.Effect);
			OnDragDropEffectSetting(setting);
			e.Effect = setting.Effect;
			Point point = PointToClient(new Point(e.X, e.Y));
			BetterListViewHitTestInfo hit = HitTest(point);
			BetterListViewGroup group = hit.Group != null && !hit.Group.isExpanded ? hit.Group : null;
			if (!ReferenceEquals(group, dragExpandGroup))
			{
				if (dragExpandTimer == null)
				{
					dragExpandTimer = new Timer();
					dragExpandTimer.Tick += OnDragExpandTick;
				}
				dragExpandTimer.Stop();
				dragExpandTimer.Interval = Math.Max(1, autoExpandDelay);
				dragExpandGroup = group;
				if (group != null)
					dragExpandTimer.Start();
			}
			BetterListViewItem target = e.Effect != DragDropEffects.None ? hit.Item : null;
			if (e.Effect == DragDropEffects.None || (reorder ? itemDropDisplayInternal : itemDropDisplayExternal) != BetterListViewDragDropDisplay.InsertionMark)
			{
				ShowDropTarget(target, -1, null);
				return target;
			}
			BetterListViewItem endItem = visibleItems.Count > 0 ? visibleItems[visibleItems.Count - 1] : null;
			if (target != null && point.Y >= ToClient(target.Bounds).Y + target.Bounds.Height / 2)
			{
				endItem = target;
				int next = visibleItems.IndexOf(target) + 1;
				target = next < visibleItems.Count && ReferenceEquals(FindGroupForItem(visibleItems[next], false), FindGroupForItem(endItem, false)) ? visibleItems[next] : null;
			}
			ShowDropTarget(null, target != null ? itemsInDisplayOrder.IndexOf(target) : (hit.Part == BetterListViewHitPart.None || hit.Item != null ? itemsInDisplayOrder.Count : -1), endItem);
			return target;
		}

		/// <summary>Highlights the item and sets the insertion mark (-1 for none; the end, under endItem), repainting when they change.</summary>
		private void ShowDropTarget(BetterListViewItem item, int markIndex, BetterListViewItem endItem)
		{
			if (ReferenceEquals(item, dropHighlightItem) && markIndex == insertionMark.Index && ReferenceEquals(endItem, insertionMarkEndItem))
				return;
			dropHighlightItem = item;
			insertionMarkEndItem = endItem;
			insertionMark = new BetterListViewInsertionMark(markIndex, m_ColorInsertionMark);
			Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
			RefreshView();
		}

		/// <summary>Removes the drop target display and stops the group expansion.</summary>
		private void ClearDropTarget()
		{
			if (dragExpandTimer != null)
				dragExpandTimer.Stop();
			dragExpandGroup = null;
			ShowDropTarget(null, -1, null);
		}

		/// <summary>Expands the collapsed group the pointer rested on for AutoExpandDelay.</summary>
		private void OnDragExpandTick(object sender, EventArgs e)
		{
			dragExpandTimer.Stop();
			BetterListViewGroup group = dragExpandGroup;
			dragExpandGroup = null;
			if (group != null)
				RunDragDropStep(() => SetGroupExpanded(group, true, BetterListViewSelectionChangeMode.Mouse));
		}

		/// <summary>Runs a step of drag and drop; an exception thrown in it goes to DragDropException instead of escaping.</summary>
		private void RunDragDropStep(Action step)
		{
			try
			{
				step();
			}
			catch (Exception exception)
			{
				OnDragDropException(new BetterListViewDragDropExceptionEventArgs(exception));
			}
		}
	}
}
