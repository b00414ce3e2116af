/*
 * Adds the control's public events and the protected methods that raise them. Each event stores
 * its subscribers in a backing delegate field. Its add and remove accessors update that field with
 * a lock-free compare-and-swap loop, so subscriptions from several threads are not lost. The
 * virtual On… methods call the stored delegate with the control as sender. The drawing raisers
 * paint the default visuals through Painter first, so subscribers draw on top.
 * OnRequestEmbeddedControl picks the inline editor from the label-edit modes: a subscriber's
 * custom control, the built-in text box, or nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace ComponentOwl.BetterListView
{
	public partial class BetterListView : BetterListViewBase, IEnumerable<BetterListViewItem>, IEnumerable
	{
		/// <summary>
		/// The Category and Description attributes only affect how a designer property grid groups
		/// and describes the event. Subscribers to this event are invoked by OnItemChecked.
		/// </summary>
		[System.ComponentModel.Category("Action")]
		[System.ComponentModel.Description("Occurs when an item check state has changed")]
		public event BetterListViewItemCheckedEventHandler ItemChecked
		{
			// Subscribing swaps in a new combined delegate instead of changing the field in place,
			// because delegates are immutable and Delegate.Combine always builds a new instance.
			add
			{
				// Take a snapshot of the current subscriber list. If the field is still null,
				// Delegate.Combine(null, value) just yields value.
				BetterListViewItemCheckedEventHandler current = this.itemCheckedHandler;
				BetterListViewItemCheckedEventHandler previous;
				do
				{
					// On each retry, start again from the value CompareExchange last saw in the
					// field.
					previous = current;
					// CompareExchange writes the combined delegate only if the field still equals
					// previous, and returns what the field held. If another thread subscribed in
					// between, the returned value differs from previous and the loop retries.
					// Without the retry, that thread's handler could be overwritten and lost.
					current = Interlocked.CompareExchange(ref this.itemCheckedHandler, (BetterListViewItemCheckedEventHandler)Delegate.Combine(previous, value), previous);
				}
				while (current != previous);
			}
			// Unsubscribing uses the same retry loop, but with Delegate.Remove.
			remove
			{
				BetterListViewItemCheckedEventHandler current = this.itemCheckedHandler;
				BetterListViewItemCheckedEventHandler previous;
				do
				{
					previous = current;
					// Delegate.Remove drops the last occurrence of value from the list. If value
					// was never added, the list is unchanged. Removing the only subscriber yields
					// null, which the raiser then treats as "no subscribers".
					current = Interlocked.CompareExchange(ref this.itemCheckedHandler, (BetterListViewItemCheckedEventHandler)Delegate.Remove(previous, value), previous);
				}
				while (current != previous);
			}
		}

		/// <summary>
		/// Subscribers are invoked by OnItemSearch. The add/remove accessors follow the same
		/// compare-exchange pattern as ItemChecked.
		/// </summary>
		[System.ComponentModel.Category("Action")]
		[System.ComponentModel.Description("Occurs when item searching has been performed")]
		public event BetterListViewItemSearchEventHandler ItemSearch
		{
			add
			{
				BetterListViewItemSearchEventHandler current = this.itemSearchHandler;
				BetterListViewItemSearchEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.itemSearchHandler, (BetterListViewItemSearchEventHandler)Delegate.Combine(previous, value), previous);
				}
				while (current != previous);
			}
			remove
			{
				BetterListViewItemSearchEventHandler current = this.itemSearchHandler;
				BetterListViewItemSearchEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.itemSearchHandler, (BetterListViewItemSearchEventHandler)Delegate.Remove(previous, value), previous);
				}
				while (current != previous);
			}
		}

		/// <summary>
		/// This handler is consulted only by OnRequestEmbeddedControl, and only when the relevant
		/// label-edit mode is CustomControl. Its return value becomes the editor. With several
		/// subscribers, the multicast call yields the value returned by the last handler invoked.
		/// </summary>
		[System.ComponentModel.Description("Occurs when a custom editing control is requested")]
		[System.ComponentModel.Category("Action")]
		public event BetterListViewRequestEmbeddedControlEventHandler RequestEmbeddedControl
		{
			add
			{
				BetterListViewRequestEmbeddedControlEventHandler current = this.requestEmbeddedControlHandler;
				BetterListViewRequestEmbeddedControlEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.requestEmbeddedControlHandler, (BetterListViewRequestEmbeddedControlEventHandler)Delegate.Combine(previous, value), previous);
				}
				while (current != previous);
			}
			remove
			{
				BetterListViewRequestEmbeddedControlEventHandler current = this.requestEmbeddedControlHandler;
				BetterListViewRequestEmbeddedControlEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.requestEmbeddedControlHandler, (BetterListViewRequestEmbeddedControlEventHandler)Delegate.Remove(previous, value), previous);
				}
				while (current != previous);
			}
		}

		/// <summary>
		/// Raises ColumnClick with the control as sender. If nobody subscribed, the field is null
		/// and nothing happens. A derived override that skips the base call stops the event from
		/// being raised.
		/// </summary>
		protected virtual void OnColumnClick(BetterListViewColumnClickEventArgs eventArgs)
		{
			if (this.columnClickHandler != null)
			{
				this.columnClickHandler(this, eventArgs);
			}
		}

		/// <summary>
		/// Raises ColumnClicked. It is separate from OnColumnClick so subscribers can be told apart
		/// by which stage of the click they handle.
		/// </summary>
		protected virtual void OnColumnClicked(BetterListViewColumnClickedEventArgs eventArgs)
		{
			if (this.columnClickedHandler != null)
			{
				this.columnClickedHandler(this, eventArgs);
			}
		}

		/// <summary>
		/// Raises ColumnReorder, passing the same event-args object that the caller created to
		/// every subscriber.
		/// </summary>
		protected virtual void OnColumnReorder(BetterListViewColumnReorderEventArgs eventArgs)
		{
			if (this.columnReorderHandler != null)
			{
				this.columnReorderHandler(this, eventArgs);
			}
		}

		/// <summary>
		/// Raises ColumnReordered.
		/// </summary>
		protected virtual void OnColumnReordered(BetterListViewColumnReorderedEventArgs eventArgs)
		{
			if (this.columnReorderedHandler != null)
			{
				this.columnReorderedHandler(this, eventArgs);
			}
		}

		/// <summary>
		/// Raises GroupCollapse, then always notifies accessibility clients, even when nobody
		/// subscribed.
		/// </summary>
		protected virtual void OnGroupCollapse(BetterListViewGroupCollapseEventArgs eventArgs)
		{
			if (this.groupCollapseHandler != null)
			{
				this.groupCollapseHandler(this, eventArgs);
			}
			// A StateChange accessibility notification with child ID 0 lets screen readers pick up
			// the changed group layout. It runs after the handlers, so any changes they make are
			// already in place.
			AccessibilityNotifyClients(AccessibleEvents.StateChange, 0);
		}

		/// <summary>
		/// Raises GroupExpand. Like OnGroupCollapse, it ends with an unconditional accessibility
		/// notification.
		/// </summary>
		protected virtual void OnGroupExpand(BetterListViewGroupExpandEventArgs eventArgs)
		{
			if (this.groupExpandHandler != null)
			{
				this.groupExpandHandler(this, eventArgs);
			}
			AccessibilityNotifyClients(AccessibleEvents.StateChange, 0);
		}

		/// <summary>
		/// Raises HitTestChanged with the args supplied by the caller.
		/// </summary>
		protected virtual void OnHitTestChanged(BetterListViewHitTestChangedEventArgs eventArgs)
		{
			if (this.hitTestChangedHandler != null)
			{
				this.hitTestChangedHandler(this, eventArgs);
			}
		}

		/// <summary>
		/// Raises ItemActivate.
		/// </summary>
		protected virtual void OnItemActivate(BetterListViewItemActivateEventArgs eventArgs)
		{
			if (this.itemActivateHandler != null)
			{
				this.itemActivateHandler(this, eventArgs);
			}
		}

		/// <summary>
		/// Raises ItemCheck. Unlike OnItemChecked, this is the event raised before the check state
		/// changes.
		/// </summary>
		protected virtual void OnItemCheck(BetterListViewItemCheckEventArgs eventArgs)
		{
			if (this.itemCheckHandler != null)
			{
				this.itemCheckHandler(this, eventArgs);
			}
		}

		/// <summary>
		/// Raises ItemChecked to the subscribers stored by the ItemChecked accessors.
		/// </summary>
		protected virtual void OnItemChecked(BetterListViewItemCheckedEventArgs eventArgs)
		{
			if (this.itemCheckedHandler != null)
			{
				this.itemCheckedHandler(this, eventArgs);
			}
		}

		/// <summary>
		/// Raises ItemSearch.
		/// </summary>
		protected virtual void OnItemSearch(BetterListViewItemSearchEventArgs eventArgs)
		{
			if (this.itemSearchHandler != null)
			{
				this.itemSearchHandler(this, eventArgs);
			}
		}

		/// <summary>
		/// Chooses the inline editor for an item or sub-item. In CustomControl mode, it returns
		/// whatever the RequestEmbeddedControl subscriber supplies. In Text mode, it returns a new
		/// text-box editor aligned to the cell. In any other mode, it returns null.
		/// </summary>
		protected virtual IBetterListViewEmbeddedControl OnRequestEmbeddedControl(BetterListViewRequestEmbeddedControlEventArgs eventArgs)
		{
			int subItemIndex;
			// A null args object or a null SubItem both count as index 0. Index 0 is governed by
			// LabelEditModeItems, and every other index by LabelEditModeSubItems.
			if (eventArgs != null && eventArgs.SubItem != null)
			{
				subItemIndex = eventArgs.SubItem.Index;
			}
			else
			{
				subItemIndex = 0;
			}

			// Example: with SubItem.Index 3 and LabelEditModeSubItems set to CustomControl, this
			// branch is taken no matter what LabelEditModeItems is.
			if ((subItemIndex == 0 && this.LabelEditModeItems == BetterListViewLabelEditMode.CustomControl) ||
				(subItemIndex != 0 && this.LabelEditModeSubItems == BetterListViewLabelEditMode.CustomControl))
			{
				// In CustomControl mode with no subscriber, no editor is created and the method
				// returns null. It does not fall back to the text box.
				if (this.requestEmbeddedControlHandler != null)
				{
					return this.requestEmbeddedControlHandler(this, eventArgs);
				}
				return null;
			}

			// The return below fires unless the mode that applies is Text. Example: index 0 with
			// LabelEditModeItems set to anything other than Text or CustomControl returns null
			// here. So does index 2 with LabelEditModeSubItems set to such a value.
			if ((subItemIndex != 0 || this.LabelEditModeItems != BetterListViewLabelEditMode.Text) &&
				(subItemIndex == 0 || this.LabelEditModeSubItems != BetterListViewLabelEditMode.Text))
			{
				return null;
			}

			// From here on, the applicable mode is Text, so the built-in text box is used and the
			// RequestEmbeddedControl event is not raised.
			ContentAlignment alignment;
			// With no sub-item, there is no alignment to read, so the editor defaults to left
			// alignment.
			if (eventArgs.SubItem == null)
			{
				alignment = ContentAlignment.MiddleLeft;
			}
			else
			{
				// A sub-item aligned as Default takes the library-wide default from TextDefaults.
				// Any explicit alignment is used as it stands.
				TextAlignmentHorizontal val = (eventArgs.SubItem.AlignHorizontal == TextAlignmentHorizontal.Default) ? TextDefaults.DefaultTextAlignmentHorizontal : eventArgs.SubItem.AlignHorizontal;
				// Only Right alignment maps to MiddleRight. Every other horizontal alignment
				// produces MiddleLeft. For example, a sub-item set to Default, with a Right
				// library default, gets MiddleRight.
				if (val == TextAlignmentHorizontal.Right)
				{
					alignment = ContentAlignment.MiddleRight;
				}
				else
				{
					alignment = ContentAlignment.MiddleLeft;
				}
			}

			// Replaces the placement while keeping its text and cell bounds. Only the alignment is
			// recomputed, and false is passed for the third argument. The caller reads the
			// placement back from eventArgs after this method returns.
			eventArgs.ControlPlacement = new BetterListViewEmbeddedControlPlacement(eventArgs.ControlPlacement.BoundsText, eventArgs.ControlPlacement.BoundsCell, false, alignment);
			// A new text-box editor is created on every request, so nothing is reused between
			// edits.
			return new BetterListViewTextBoxEmbeddedControl();
		}

		/// <summary>
		/// Subscribers are invoked by OnDrawBackground, after the default background has been
		/// painted.
		/// </summary>
		[System.ComponentModel.Description("Occurs when background is drawn")]
		[System.ComponentModel.Category("Appearance")]
		public event BetterListViewDrawBackgroundEventHandler DrawBackground
		{
			add
			{
				BetterListViewDrawBackgroundEventHandler current = this.drawBackgroundHandler;
				BetterListViewDrawBackgroundEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.drawBackgroundHandler, (BetterListViewDrawBackgroundEventHandler)Delegate.Combine(previous, value), previous);
				}
				while (current != previous);
			}
			remove
			{
				BetterListViewDrawBackgroundEventHandler current = this.drawBackgroundHandler;
				BetterListViewDrawBackgroundEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.drawBackgroundHandler, (BetterListViewDrawBackgroundEventHandler)Delegate.Remove(previous, value), previous);
				}
				while (current != previous);
			}
		}

		/// <summary>
		/// Subscribers are invoked by OnDrawColumnHeader, after any default header painting.
		/// </summary>
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.Description("Occurs when column header is drawn")]
		public event BetterListViewDrawColumnHeaderEventHandler DrawColumnHeader
		{
			add
			{
				BetterListViewDrawColumnHeaderEventHandler current = this.drawColumnHeaderHandler;
				BetterListViewDrawColumnHeaderEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.drawColumnHeaderHandler, (BetterListViewDrawColumnHeaderEventHandler)Delegate.Combine(previous, value), previous);
				}
				while (current != previous);
			}
			remove
			{
				BetterListViewDrawColumnHeaderEventHandler current = this.drawColumnHeaderHandler;
				BetterListViewDrawColumnHeaderEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.drawColumnHeaderHandler, (BetterListViewDrawColumnHeaderEventHandler)Delegate.Remove(previous, value), previous);
				}
				while (current != previous);
			}
		}

		/// <summary>
		/// The accessors follow the same compare-exchange pattern as the other events, using
		/// drawColumnHeaderBackgroundHandler.
		/// </summary>
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.Description("Occurs when column header background is drawn")]
		public event BetterListViewDrawColumnHeaderBackgroundEventHandler DrawColumnHeaderBackground
		{
			add
			{
				BetterListViewDrawColumnHeaderBackgroundEventHandler current = this.drawColumnHeaderBackgroundHandler;
				BetterListViewDrawColumnHeaderBackgroundEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.drawColumnHeaderBackgroundHandler, (BetterListViewDrawColumnHeaderBackgroundEventHandler)Delegate.Combine(previous, value), previous);
				}
				while (current != previous);
			}
			remove
			{
				BetterListViewDrawColumnHeaderBackgroundEventHandler current = this.drawColumnHeaderBackgroundHandler;
				BetterListViewDrawColumnHeaderBackgroundEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.drawColumnHeaderBackgroundHandler, (BetterListViewDrawColumnHeaderBackgroundEventHandler)Delegate.Remove(previous, value), previous);
				}
				while (current != previous);
			}
		}

		/// <summary>
		/// The accessors update drawDragSelectionHandler with the same retry loop.
		/// </summary>
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.Description("Occurs when drag selection is drawn")]
		public event BetterListViewDrawDragSelectionEventHandler DrawDragSelection
		{
			add
			{
				BetterListViewDrawDragSelectionEventHandler current = this.drawDragSelectionHandler;
				BetterListViewDrawDragSelectionEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.drawDragSelectionHandler, (BetterListViewDrawDragSelectionEventHandler)Delegate.Combine(previous, value), previous);
				}
				while (current != previous);
			}
			remove
			{
				BetterListViewDrawDragSelectionEventHandler current = this.drawDragSelectionHandler;
				BetterListViewDrawDragSelectionEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.drawDragSelectionHandler, (BetterListViewDrawDragSelectionEventHandler)Delegate.Remove(previous, value), previous);
				}
				while (current != previous);
			}
		}

		/// <summary>
		/// The accessors update drawGroupHandler with the same retry loop.
		/// </summary>
		[System.ComponentModel.Description("Occurs when group is drawn")]
		[System.ComponentModel.Category("Appearance")]
		public event BetterListViewDrawGroupEventHandler DrawGroup
		{
			add
			{
				BetterListViewDrawGroupEventHandler current = this.drawGroupHandler;
				BetterListViewDrawGroupEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.drawGroupHandler, (BetterListViewDrawGroupEventHandler)Delegate.Combine(previous, value), previous);
				}
				while (current != previous);
			}
			remove
			{
				BetterListViewDrawGroupEventHandler current = this.drawGroupHandler;
				BetterListViewDrawGroupEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.drawGroupHandler, (BetterListViewDrawGroupEventHandler)Delegate.Remove(previous, value), previous);
				}
				while (current != previous);
			}
		}

		/// <summary>
		/// The accessors update drawGroupBackgroundHandler with the same retry loop.
		/// </summary>
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.Description("Occurs when group background is drawn")]
		public event BetterListViewDrawGroupBackgroundEventHandler DrawGroupBackground
		{
			add
			{
				BetterListViewDrawGroupBackgroundEventHandler current = this.drawGroupBackgroundHandler;
				BetterListViewDrawGroupBackgroundEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.drawGroupBackgroundHandler, (BetterListViewDrawGroupBackgroundEventHandler)Delegate.Combine(previous, value), previous);
				}
				while (current != previous);
			}
			remove
			{
				BetterListViewDrawGroupBackgroundEventHandler current = this.drawGroupBackgroundHandler;
				BetterListViewDrawGroupBackgroundEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.drawGroupBackgroundHandler, (BetterListViewDrawGroupBackgroundEventHandler)Delegate.Remove(previous, value), previous);
				}
				while (current != previous);
			}
		}

		/// <summary>
		/// The accessors update drawInsertionMarkHandler with the same retry loop.
		/// </summary>
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.Description("Occurs when insertion mark is drawn")]
		public event BetterListViewDrawInsertionMarkEventHandler DrawInsertionMark
		{
			add
			{
				BetterListViewDrawInsertionMarkEventHandler current = this.drawInsertionMarkHandler;
				BetterListViewDrawInsertionMarkEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.drawInsertionMarkHandler, (BetterListViewDrawInsertionMarkEventHandler)Delegate.Combine(previous, value), previous);
				}
				while (current != previous);
			}
			remove
			{
				BetterListViewDrawInsertionMarkEventHandler current = this.drawInsertionMarkHandler;
				BetterListViewDrawInsertionMarkEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.drawInsertionMarkHandler, (BetterListViewDrawInsertionMarkEventHandler)Delegate.Remove(previous, value), previous);
				}
				while (current != previous);
			}
		}

		/// <summary>
		/// The accessors update drawItemHandler with the same retry loop.
		/// </summary>
		[System.ComponentModel.Description("Occurs when item is drawn")]
		[System.ComponentModel.Category("Appearance")]
		public event BetterListViewDrawItemEventHandler DrawItem
		{
			add
			{
				BetterListViewDrawItemEventHandler current = this.drawItemHandler;
				BetterListViewDrawItemEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.drawItemHandler, (BetterListViewDrawItemEventHandler)Delegate.Combine(previous, value), previous);
				}
				while (current != previous);
			}
			remove
			{
				BetterListViewDrawItemEventHandler current = this.drawItemHandler;
				BetterListViewDrawItemEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.drawItemHandler, (BetterListViewDrawItemEventHandler)Delegate.Remove(previous, value), previous);
				}
				while (current != previous);
			}
		}

		/// <summary>
		/// The accessors update drawItemBackgroundHandler with the same retry loop.
		/// </summary>
		[System.ComponentModel.Description("Occurs when item background is drawn")]
		[System.ComponentModel.Category("Appearance")]
		public event BetterListViewDrawItemBackgroundEventHandler DrawItemBackground
		{
			add
			{
				BetterListViewDrawItemBackgroundEventHandler current = this.drawItemBackgroundHandler;
				BetterListViewDrawItemBackgroundEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.drawItemBackgroundHandler, (BetterListViewDrawItemBackgroundEventHandler)Delegate.Combine(previous, value), previous);
				}
				while (current != previous);
			}
			remove
			{
				BetterListViewDrawItemBackgroundEventHandler current = this.drawItemBackgroundHandler;
				BetterListViewDrawItemBackgroundEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.drawItemBackgroundHandler, (BetterListViewDrawItemBackgroundEventHandler)Delegate.Remove(previous, value), previous);
				}
				while (current != previous);
			}
		}

		/// <summary>
		/// Paints the default background first, then raises DrawBackground. A subscriber can
		/// therefore draw over the default, but cannot prevent it through this event.
		/// </summary>
		protected virtual void OnDrawBackground(BetterListViewDrawBackgroundEventArgs eventArgs)
		{
			// The sorted-column highlight is kept only when it was requested and the view is
			// DetailsColumns. Example: a true flag in any other view becomes false, and
			// subscribers also see the corrected value.
			eventArgs.DrawSortedColumn = eventArgs.DrawSortedColumn && (ViewInternal == BetterListViewViewInternal.DetailsColumns);
			// The background image, its alignment, layout and opacity, the back color, the
			// sorted-column color and the enabled state all come from the control's current
			// properties.
			Painter.PaintBackground(eventArgs, BackgroundImage, BackgroundImageAlignment, BackgroundImageLayout, BackgroundImageOpacity, BackColor, ColorSortedColumn, Enabled);
			// The handler runs after Painter, so anything it draws sits on top of the default
			// background.
			if (this.drawBackgroundHandler != null)
			{
				this.drawBackgroundHandler(this, eventArgs);
			}
		}

		/// <summary>
		/// Paints the default column header unless its resolved style is None, then raises
		/// DrawColumnHeader in either case.
		/// </summary>
		protected virtual void OnDrawColumnHeader(BetterListViewDrawColumnHeaderEventArgs eventArgs)
		{
			// The header's style is resolved against this control, so a header without its own
			// style can take one from the list.
			BetterListViewColumnHeaderStyle style = eventArgs.ColumnHeader.ResolveStyle(this);
			// With style None, no default header is painted, but subscribers are still called and
			// can draw the whole header themselves.
			if (style != BetterListViewColumnHeaderStyle.None)
			{
				// A disabled control passes sort order None, so Painter is not given the column's
				// sort order. When enabled, the order comes from the header's state info.
				BetterListViewSortOrder sortOrder = Enabled ? eventArgs.ColumnHeaderStateInfo.SortOrder : BetterListViewSortOrder.None;
				// Header text is limited to ColumnHeaderDefaults.MaximumTextLines lines, and
				// header images come from ImageListColumns.
				Painter.PaintColumnHeader(eventArgs, this.ImageListColumns, sortOrder, Enabled, ColumnHeaderDefaults.MaximumTextLines);
			}
			// The handler runs after any default painting, so it draws on top of it.
			if (this.drawColumnHeaderHandler != null)
			{
				this.drawColumnHeaderHandler(this, eventArgs);
			}
		}

		/// <summary>
		/// Subscribers are invoked by OnColumnClick. The accessors update columnClickHandler with
		/// the shared retry loop.
		/// </summary>
		[System.ComponentModel.Category("Action")]
		[System.ComponentModel.Description("Occurs when a column header is clicked")]
		public event BetterListViewColumnClickEventHandler ColumnClick
		{
			add
			{
				BetterListViewColumnClickEventHandler current = this.columnClickHandler;
				BetterListViewColumnClickEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.columnClickHandler, (BetterListViewColumnClickEventHandler)Delegate.Combine(previous, value), previous);
				}
				while (current != previous);
			}
			remove
			{
				BetterListViewColumnClickEventHandler current = this.columnClickHandler;
				BetterListViewColumnClickEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.columnClickHandler, (BetterListViewColumnClickEventHandler)Delegate.Remove(previous, value), previous);
				}
				while (current != previous);
			}
		}

		/// <summary>
		/// Subscribers are invoked by OnColumnClicked. Keep this event distinct from ColumnClick
		/// when wiring handlers.
		/// </summary>
		[System.ComponentModel.Category("Action")]
		[System.ComponentModel.Description("Occurs after a column header click has been handled")]
		public event BetterListViewColumnClickedEventHandler ColumnClicked
		{
			add
			{
				BetterListViewColumnClickedEventHandler current = this.columnClickedHandler;
				BetterListViewColumnClickedEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.columnClickedHandler, (BetterListViewColumnClickedEventHandler)Delegate.Combine(previous, value), previous);
				}
				while (current != previous);
			}
			remove
			{
				BetterListViewColumnClickedEventHandler current = this.columnClickedHandler;
				BetterListViewColumnClickedEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.columnClickedHandler, (BetterListViewColumnClickedEventHandler)Delegate.Remove(previous, value), previous);
				}
				while (current != previous);
			}
		}

		/// <summary>
		/// Subscribers are invoked by OnColumnReorder.
		/// </summary>
		[System.ComponentModel.Category("Action")]
		[System.ComponentModel.Description("Occurs when a column header is about to be reordered")]
		public event BetterListViewColumnReorderEventHandler ColumnReorder
		{
			add
			{
				BetterListViewColumnReorderEventHandler current = this.columnReorderHandler;
				BetterListViewColumnReorderEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.columnReorderHandler, (BetterListViewColumnReorderEventHandler)Delegate.Combine(previous, value), previous);
				}
				while (current != previous);
			}
			remove
			{
				BetterListViewColumnReorderEventHandler current = this.columnReorderHandler;
				BetterListViewColumnReorderEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.columnReorderHandler, (BetterListViewColumnReorderEventHandler)Delegate.Remove(previous, value), previous);
				}
				while (current != previous);
			}
		}

		/// <summary>
		/// Subscribers are invoked by OnColumnReordered.
		/// </summary>
		[System.ComponentModel.Category("Action")]
		[System.ComponentModel.Description("Occurs when a column header has been reordered")]
		public event BetterListViewColumnReorderedEventHandler ColumnReordered
		{
			add
			{
				BetterListViewColumnReorderedEventHandler current = this.columnReorderedHandler;
				BetterListViewColumnReorderedEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.columnReorderedHandler, (BetterListViewColumnReorderedEventHandler)Delegate.Combine(previous, value), previous);
				}
				while (current != previous);
			}
			remove
			{
				BetterListViewColumnReorderedEventHandler current = this.columnReorderedHandler;
				BetterListViewColumnReorderedEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.columnReorderedHandler, (BetterListViewColumnReorderedEventHandler)Delegate.Remove(previous, value), previous);
				}
				while (current != previous);
			}
		}

		/// <summary>
		/// Subscribers are invoked by OnGroupCollapse, before its accessibility notification.
		/// </summary>
		[System.ComponentModel.Category("Action")]
		[System.ComponentModel.Description("Occurs when a group is collapsed")]
		public event BetterListViewGroupCollapseEventHandler GroupCollapse
		{
			add
			{
				BetterListViewGroupCollapseEventHandler current = this.groupCollapseHandler;
				BetterListViewGroupCollapseEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.groupCollapseHandler, (BetterListViewGroupCollapseEventHandler)Delegate.Combine(previous, value), previous);
				}
				while (current != previous);
			}
			remove
			{
				BetterListViewGroupCollapseEventHandler current = this.groupCollapseHandler;
				BetterListViewGroupCollapseEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.groupCollapseHandler, (BetterListViewGroupCollapseEventHandler)Delegate.Remove(previous, value), previous);
				}
				while (current != previous);
			}
		}

		/// <summary>
		/// Subscribers are invoked by OnGroupExpand, before its accessibility notification.
		/// </summary>
		[System.ComponentModel.Category("Action")]
		[System.ComponentModel.Description("Occurs when a group is expanded")]
		public event BetterListViewGroupExpandEventHandler GroupExpand
		{
			add
			{
				BetterListViewGroupExpandEventHandler current = this.groupExpandHandler;
				BetterListViewGroupExpandEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.groupExpandHandler, (BetterListViewGroupExpandEventHandler)Delegate.Combine(previous, value), previous);
				}
				while (current != previous);
			}
			remove
			{
				BetterListViewGroupExpandEventHandler current = this.groupExpandHandler;
				BetterListViewGroupExpandEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.groupExpandHandler, (BetterListViewGroupExpandEventHandler)Delegate.Remove(previous, value), previous);
				}
				while (current != previous);
			}
		}

		/// <summary>
		/// Subscribers are invoked by OnHitTestChanged. The attribute files the event under the
		/// designer's Mouse category rather than Action.
		/// </summary>
		[System.ComponentModel.Category("Mouse")]
		[System.ComponentModel.Description("Occurs when the element under the mouse cursor changes")]
		public event BetterListViewHitTestChangedEventHandler HitTestChanged
		{
			add
			{
				BetterListViewHitTestChangedEventHandler current = this.hitTestChangedHandler;
				BetterListViewHitTestChangedEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.hitTestChangedHandler, (BetterListViewHitTestChangedEventHandler)Delegate.Combine(previous, value), previous);
				}
				while (current != previous);
			}
			remove
			{
				BetterListViewHitTestChangedEventHandler current = this.hitTestChangedHandler;
				BetterListViewHitTestChangedEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.hitTestChangedHandler, (BetterListViewHitTestChangedEventHandler)Delegate.Remove(previous, value), previous);
				}
				while (current != previous);
			}
		}

		/// <summary>
		/// Subscribers are invoked by OnItemActivate.
		/// </summary>
		[System.ComponentModel.Category("Action")]
		[System.ComponentModel.Description("Occurs when an item is activated")]
		public event BetterListViewItemActivateEventHandler ItemActivate
		{
			add
			{
				BetterListViewItemActivateEventHandler current = this.itemActivateHandler;
				BetterListViewItemActivateEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.itemActivateHandler, (BetterListViewItemActivateEventHandler)Delegate.Combine(previous, value), previous);
				}
				while (current != previous);
			}
			remove
			{
				BetterListViewItemActivateEventHandler current = this.itemActivateHandler;
				BetterListViewItemActivateEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.itemActivateHandler, (BetterListViewItemActivateEventHandler)Delegate.Remove(previous, value), previous);
				}
				while (current != previous);
			}
		}

		/// <summary>
		/// Subscribers are invoked by OnItemCheck. It pairs with ItemChecked, whose handlers are
		/// stored in a separate field.
		/// </summary>
		[System.ComponentModel.Category("Action")]
		[System.ComponentModel.Description("Occurs when an item check state is about to change")]
		public event BetterListViewItemCheckEventHandler ItemCheck
		{
			add
			{
				BetterListViewItemCheckEventHandler current = this.itemCheckHandler;
				BetterListViewItemCheckEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.itemCheckHandler, (BetterListViewItemCheckEventHandler)Delegate.Combine(previous, value), previous);
				}
				while (current != previous);
			}
			remove
			{
				BetterListViewItemCheckEventHandler current = this.itemCheckHandler;
				BetterListViewItemCheckEventHandler previous;
				do
				{
					previous = current;
					current = Interlocked.CompareExchange(ref this.itemCheckHandler, (BetterListViewItemCheckEventHandler)Delegate.Remove(previous, value), previous);
				}
				while (current != previous);
			}
		}
	}
}
