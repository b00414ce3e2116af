using System;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentOwl.BetterListView
{
	/// <summary>Label editing with an embedded editor, and keyboard search.</summary>
	public partial class BetterListView
	{
		/// <summary>The open editor, or null when no label edit runs.</summary>
		private IBetterListViewEmbeddedControl editControl;
		/// <summary>The sub-item whose label is edited.</summary>
		private BetterListViewSubItem editSubItem;
		/// <summary>The item that was focused and selected when the mouse button went down on it.</summary>
		private BetterListViewItem editClickItem;
		/// <summary>The text typed since the last search timeout.</summary>
		private string searchString = string.Empty;
		/// <summary>The item the search found last; its matched part is highlighted.</summary>
		private BetterListViewItem searchItem;
		/// <summary>Clears the search string SearchTimeoutDelay after the last typed character.</summary>
		private Timer searchTimer;

		/// <summary>Whether a label edit is open; with endEdit it is ended first, as LabelEditDefaultAccept says.</summary>
		internal bool IsEditRunning(bool endEdit)
		{
			if (endEdit)
				EndEdit(labelEditDefaultAction);
			return editControl != null;
		}

		/// <summary>Starts editing an item's label when LabelEditModeItems allows it.</summary>
		public void BeginEdit(BetterListViewItem item)
		{
			BeginEdit(item.SubItems[0]);
		}

		/// <summary>Starts editing a sub-item's label when LabelEditModeItems (first sub-item) or LabelEditModeSubItems allows it.</summary>
		public void BeginEdit(BetterListViewSubItem subItem)
		{
			IsEditRunning(true);
			BetterListViewItem item = subItem.Item;
			int column = subItem.Index;
			if (item == null || !ReferenceEquals(item.ListView, this) || (column == 0 ? labelEditModeItems : labelEditModeSubItems) == BetterListViewLabelEditMode.None
				|| column >= (ViewInternal == BetterListViewViewInternal.Details ? 1 : (ViewInternal == BetterListViewViewInternal.Tile ? item.SubItems.Count : columns.Count)))
				return;
			BetterListViewLabelEditCancelEventArgs before = new BetterListViewLabelEditCancelEventArgs(subItem, subItem.Text);
			OnBeforeLabelEdit(before);
			if (before.Cancel)
				return;
			EnsureVisible(item);
			BetterListViewRequestEmbeddedControlEventArgs request = new BetterListViewRequestEmbeddedControlEventArgs(subItem,
				new BetterListViewEmbeddedControlPlacement(ToClient(GetTextBounds(item, column)), ToClient(GetCellBounds(item, column)), false, ContentAlignment.MiddleLeft));
			IBetterListViewEmbeddedControl editor = OnRequestEmbeddedControl(request);
			Control control = editor as Control;
			if (control == null)
				return;
			BetterListViewEmbeddedControlPlacement placement = request.ControlPlacement;
			Rectangle bounds = placement.UseCellBounds ? placement.BoundsCell : placement.BoundsText;
			TextBox textBox = control as TextBox;
			if (textBox != null)
				textBox.TextAlign = (placement.Alignment & (ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight)) != 0 ? HorizontalAlignment.Right : HorizontalAlignment.Left;
			editControl = editor;
			editSubItem = subItem;
			Controls.Add(control);
			control.Width = bounds.Width;
			control.Location = new Point(bounds.X, bounds.Y + (bounds.Height - control.Height) / 2);
			control.BringToFront();
			editor.GetData(subItem);
			editor.RequestAccept += OnEditorAccept;
			editor.RequestCancel += OnEditorCancel;
			control.LostFocus += OnEditorLostFocus;
			control.Focus();
			OnAfterLabelEditEmbeddedControl(new BetterListViewAfterLabelEditEmbeddedControlEventArgs(editor, subItem));
		}

		/// <summary>Closes the editor; when accepted, raises AfterLabelEdit and applies the text unless its handler cancels, otherwise raises AfterLabelEditCancel.</summary>
		private void EndEdit(bool accept)
		{
			IBetterListViewEmbeddedControl editor = editControl;
			if (editor == null)
				return;
			editControl = null;
			Control control = (Control)editor;
			editor.RequestAccept -= OnEditorAccept;
			editor.RequestCancel -= OnEditorCancel;
			control.LostFocus -= OnEditorLostFocus;
			string label = editor.LabelText;
			if (control.Focused)
				Focus();
			Controls.Remove(control);
			if (editor is BetterListViewTextBoxEmbeddedControl)
				control.Dispose();
			if (accept)
			{
				BetterListViewLabelEditEventArgs eventArgs = new BetterListViewLabelEditEventArgs(editSubItem, label, false);
				OnAfterLabelEdit(eventArgs);
				if (!eventArgs.CancelEdit)
					editSubItem.Text = label;
			}
			else
			{
				OnAfterLabelEditCancel(new BetterListViewLabelEditCancelEventArgs(editSubItem, label));
			}
		}

		/// <summary>Enter in the editor accepts the edit.</summary>
		private void OnEditorAccept(object sender, EventArgs e)
		{
			EndEdit(true);
		}

		/// <summary>Escape in the editor cancels the edit.</summary>
		private void OnEditorCancel(object sender, EventArgs e)
		{
			EndEdit(false);
		}

		/// <summary>Focus leaving the editor ends the edit as LabelEditDefaultAccept says.</summary>
		private void OnEditorLostFocus(object sender, EventArgs e)
		{
			EndEdit(labelEditDefaultAction);
		}

		/// <summary>Ends an open edit and remembers whether the item pressed once (not the second press of a double click) was focused and selected already.</summary>
		partial void EditMouseDown(MouseEventArgs e, ref bool handled)
		{
			IsEditRunning(true);
			BetterListViewItem item = HitTest(e.Location).Item;
			editClickItem = e.Clicks == 1 && item != null && ReferenceEquals(focusedItemInfo.Item, item) && selectedItems.Contains(item) ? item : null;
		}

		/// <summary>With SingleClick activation, a click on the label of the item remembered at mouse down starts editing it.</summary>
		partial void EditMouseUp(MouseEventArgs e, ref bool handled)
		{
			BetterListViewItem item = editClickItem;
			editClickItem = null;
			if (item == null || e.Button != MouseButtons.Left || (labelEditActivation & BetterListViewLabelEditActivation.SingleClick) == 0 || ModifierKeysState != Keys.None)
				return;
			BetterListViewHitTestInfo hit = HitTest(e.Location);
			if (ReferenceEquals(hit.Item, item) && (hit.Part == BetterListViewHitPart.Item || hit.Part == BetterListViewHitPart.SubItem) && ToClient(GetTextBounds(item, hit.SubItem.Index)).Contains(e.Location))
			{
				BeginEdit(hit.SubItem);
				handled = IsEditRunning(false);
			}
		}

		/// <summary>With Keyboard activation, F2 starts editing the focused item or sub-item.</summary>
		partial void EditKeyDown(KeyEventArgs e, ref bool handled)
		{
			BetterListViewItem item = FocusedItem;
			if (e.KeyData != Keys.F2 || item == null || (labelEditActivation & BetterListViewLabelEditActivation.Keyboard) == 0)
				return;
			BeginEdit(item.SubItems[Math.Min(focusedItemInfo.ColumnIndex, item.SubItems.Count - 1)]);
			handled = IsEditRunning(false);
		}

		/// <summary>Adds a typed character to the search string, focuses and selects the first matching item from the focused one on, raises ItemSearch.</summary>
		partial void SearchKeyPress(KeyPressEventArgs e, ref bool handled)
		{
			if (searchSettings.Mode == BetterListViewSearchMode.Disabled || char.IsControl(e.KeyChar) || (e.KeyChar == ' ' && searchString.Length == 0))
				return;
			handled = true;
			if (searchTimer == null)
			{
				searchTimer = new Timer();
				searchTimer.Tick += OnSearchTimeout;
			}
			searchTimer.Stop();
			searchTimer.Interval = Math.Max(1, searchTimeoutDelay);
			searchTimer.Start();
			searchString += e.KeyChar;
			RefreshView();
			int start = Math.Max(0, visibleItems.IndexOf(FocusedItem));
			BetterListViewItem found = null;
			for (int offset = 0; offset < visibleItems.Count && found == null; offset++)
			{
				BetterListViewItem item = visibleItems[(start + offset) % visibleItems.Count];
				if (SearchMatch(item.Text) >= 0)
					found = item;
			}
			searchItem = found;
			if (found != null)
			{
				MoveFocus(found, 0, Keys.None, BetterListViewSelectionChangeMode.Keyboard);
				EnsureVisible(found);
			}
			OnItemSearch(new BetterListViewItemSearchEventArgs(found, searchString));
		}

		/// <summary>Where the search string matches the text per SearchSettings, or -1.</summary>
		private int SearchMatch(string text)
		{
			int index = text.IndexOf(searchString, searchSettings.CaseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase);
			return searchSettings.Mode == BetterListViewSearchMode.Prefix && index != 0 ? -1 : index;
		}

		/// <summary>Clears the search string and its highlight after SearchTimeoutDelay.</summary>
		private void OnSearchTimeout(object sender, EventArgs e)
		{
			searchTimer.Stop();
			searchString = string.Empty;
			searchItem = null;
			Invalidate(BetterListViewInvalidationLevel.None, BetterListViewInvalidationFlags.Draw);
			RefreshView();
		}

		/// <summary>Paints the matched part of the found item's text in the search highlight colors.</summary>
		partial void PaintSearchHighlight(Graphics graphics, BetterListViewItem item, int columnIndex, Rectangle textBounds)
		{
			int start;
			if (columnIndex != 0 || !ReferenceEquals(item, searchItem) || (start = SearchMatch(item.Text)) < 0)
				return;
			const TextFormatFlags flags = TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;
			Font font = FontItems;
			Size size = new Size(int.MaxValue, int.MaxValue);
			int full = TextRenderer.MeasureText(graphics, item.Text, font, size, flags).Width;
			int padding = (TextRenderer.MeasureText(graphics, item.Text, font, size, flags & ~TextFormatFlags.NoPadding).Width - full) / 2;
			TextAlignmentHorizontal alignment = item.SubItems[0].AlignHorizontal;
			int left = alignment == TextAlignmentHorizontal.Right ? textBounds.Right - full - padding : (alignment == TextAlignmentHorizontal.Center ? textBounds.X + (textBounds.Width - full) / 2 : textBounds.X + padding);
			string match = item.Text.Substring(start, Math.Min(searchString.Length, item.Text.Length - start));
			Rectangle bounds = new Rectangle(left + (start > 0 ? TextRenderer.MeasureText(graphics, item.Text.Substring(0, start), font, size, flags).Width : 0),
				textBounds.Y + (textBounds.Height - font.Height) / 2, TextRenderer.MeasureText(graphics, match, font, size, flags).Width, font.Height);
			Rectangle box = Rectangle.Intersect(Rectangle.Inflate(bounds, 1, 0), textBounds);
			using (SolidBrush brush = new SolidBrush(m_ColorSearchHighlight))
				graphics.FillRectangle(brush, box);
			using (Pen pen = new Pen(m_ColorSearchHighlightBorder))
				graphics.DrawRectangle(pen, box.X, box.Y, box.Width - 1, box.Height - 1);
			TextRenderer.DrawText(graphics, match, font, Rectangle.Intersect(bounds, textBounds), m_ColorSearchHighlightText, flags | TextFormatFlags.VerticalCenter);
		}
	}
}
