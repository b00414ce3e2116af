using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ComponentOwl.BetterListView
{
	/// <summary>An editor the control places over a label while it is edited.</summary>
	public interface IBetterListViewEmbeddedControl
	{
		/// <summary>The edited text.</summary>
		string LabelText { get; }

		/// <summary>Loads the current text of the sub-item.</summary>
		void GetData(BetterListViewSubItem subItem);

		/// <summary>Raised when the user accepts the edit.</summary>
		event EventHandler RequestAccept;

		/// <summary>Raised when the user cancels the edit.</summary>
		event EventHandler RequestCancel;
	}

	/// <summary>The built-in label editor: Enter accepts, Escape cancels.</summary>
	[ToolboxItem(false)]
	public class BetterListViewTextBoxEmbeddedControl : TextBox, IBetterListViewEmbeddedControl
	{
		public event EventHandler RequestAccept;

		public event EventHandler RequestCancel;

		public string LabelText
		{
			get { return Text; }
		}

		public void GetData(BetterListViewSubItem subItem)
		{
			Text = subItem.Text;
			SelectAll();
		}

		protected override bool IsInputKey(Keys keyData)
		{
			return keyData == Keys.Enter || keyData == Keys.Escape || base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			EventHandler handler = e.KeyCode == Keys.Enter ? RequestAccept : (e.KeyCode == Keys.Escape ? RequestCancel : null);
			if (handler != null)
			{
				e.Handled = true;
				e.SuppressKeyPress = true;
				handler(this, EventArgs.Empty);
				return;
			}
			base.OnKeyDown(e);
		}
	}

	/// <summary>Where an embedded editor is placed: over the text, or over the whole cell.</summary>
	public struct BetterListViewEmbeddedControlPlacement
	{
		public BetterListViewEmbeddedControlPlacement(Rectangle boundsText, Rectangle boundsCell, bool useCellBounds, ContentAlignment alignment)
		{
			BoundsText = boundsText;
			BoundsCell = boundsCell;
			UseCellBounds = useCellBounds;
			Alignment = alignment;
		}

		public Rectangle BoundsText { get; private set; }

		public Rectangle BoundsCell { get; private set; }

		/// <summary>Whether the editor covers the cell rather than the text.</summary>
		public bool UseCellBounds { get; private set; }

		/// <summary>Alignment of the editor's text.</summary>
		public ContentAlignment Alignment { get; private set; }
	}

	/// <summary>Where dragged items would be inserted.</summary>
	public struct BetterListViewInsertionMark
	{
		/// <summary>No insertion mark; its color is the default ColorInsertionMark.</summary>
		public static readonly BetterListViewInsertionMark Empty = new BetterListViewInsertionMark(-1, Color.FromArgb(0, 120, 215));

		public BetterListViewInsertionMark(int index, Color color)
		{
			Index = index;
			Color = color;
		}

		/// <summary>Display index before which items are inserted, -1 for none.</summary>
		public int Index { get; private set; }

		public Color Color { get; private set; }

		public bool IsEmpty
		{
			get { return Index < 0; }
		}
	}

	/// <summary>Tool tip shown over an element.</summary>
	public struct BetterListViewToolTipInfo
	{
		public static readonly BetterListViewToolTipInfo Empty = new BetterListViewToolTipInfo();

		public BetterListViewToolTipInfo(string text)
		{
			Text = text;
		}

		public string Text { get; private set; }
	}

	/// <summary>Keyboard search options.</summary>
	public struct BetterListViewSearchSettings
	{
		public BetterListViewSearchSettings(BetterListViewSearchMode mode, bool caseSensitive)
		{
			Mode = mode;
			CaseSensitive = caseSensitive;
		}

		/// <summary>How typed text matches item texts.</summary>
		public BetterListViewSearchMode Mode { get; private set; }

		/// <summary>Whether letter case must match.</summary>
		public bool CaseSensitive { get; private set; }

		public static bool operator ==(BetterListViewSearchSettings left, BetterListViewSearchSettings right)
		{
			return left.Mode == right.Mode && left.CaseSensitive == right.CaseSensitive;
		}

		public static bool operator !=(BetterListViewSearchSettings left, BetterListViewSearchSettings right)
		{
			return !(left == right);
		}

		public override bool Equals(object obj)
		{
			return obj is BetterListViewSearchSettings && this == (BetterListViewSearchSettings)obj;
		}

		public override int GetHashCode()
		{
			return ((int)Mode << 1) | (CaseSensitive ? 1 : 0);
		}
	}

	/// <summary>What the pointer is over.</summary>
	public sealed class BetterListViewHitTestInfo
	{
		public static readonly BetterListViewHitTestInfo Empty = new BetterListViewHitTestInfo(BetterListViewHitPart.None, null, null, null, null);

		public BetterListViewHitTestInfo(BetterListViewHitPart part, BetterListViewItem item, BetterListViewSubItem subItem, BetterListViewGroup group, BetterListViewColumnHeader columnHeader)
		{
			Part = part;
			Item = item;
			SubItem = subItem;
			Group = group;
			ColumnHeader = columnHeader;
		}

		public BetterListViewHitPart Part { get; private set; }

		public BetterListViewItem Item { get; private set; }

		public BetterListViewSubItem SubItem { get; private set; }

		public BetterListViewGroup Group { get; private set; }

		public BetterListViewColumnHeader ColumnHeader { get; private set; }

		public override bool Equals(object obj)
		{
			BetterListViewHitTestInfo other = obj as BetterListViewHitTestInfo;
			return other != null && other.Part == Part && other.Item == Item && other.SubItem == SubItem && other.Group == Group && other.ColumnHeader == ColumnHeader;
		}

		public override int GetHashCode()
		{
			return (int)Part ^ (Item != null ? Item.GetHashCode() : 0) ^ (Group != null ? Group.GetHashCode() : 0) ^ (ColumnHeader != null ? ColumnHeader.GetHashCode() : 0);
		}
	}

	/// <summary>State of a column header while it is painted.</summary>
	public sealed class BetterListViewColumnHeaderStateInfo
	{
		public BetterListViewColumnHeaderStateInfo(BetterListViewSortOrder sortOrder, bool hot)
		{
			SortOrder = sortOrder;
			Hot = hot;
		}

		public BetterListViewSortOrder SortOrder { get; private set; }

		/// <summary>Whether the pointer is over the header.</summary>
		public bool Hot { get; private set; }
	}

	/// <summary>An element with focus and, for an item, the focused column (0 is the item itself).</summary>
	internal struct ItemNavigator
	{
		internal static readonly ItemNavigator Empty = new ItemNavigator(null, 0);

		internal ItemNavigator(BetterListViewElementBase element, int columnIndex)
		{
			Item = element;
			ColumnIndex = columnIndex;
		}

		internal BetterListViewElementBase Item { get; private set; }

		internal int ColumnIndex { get; private set; }

		internal bool IsEmpty
		{
			get { return Item == null; }
		}
	}

	/// <summary>The selected items and the focused element at one moment.</summary>
	internal sealed class SelectionSnapshot
	{
		internal SelectionSnapshot(IEnumerable<BetterListViewItem> selectedItems, ItemNavigator focused)
		{
			SelectedItems = new List<BetterListViewItem>(selectedItems);
			Focused = focused;
		}

		internal List<BetterListViewItem> SelectedItems { get; private set; }

		internal ItemNavigator Focused { get; private set; }
	}

	/// <summary>Text defaults of elements.</summary>
	internal static class TextDefaults
	{
		internal const TextAlignmentHorizontal DefaultTextAlignmentHorizontal = TextAlignmentHorizontal.Left;
	}

	/// <summary>Column header defaults.</summary>
	internal static class ColumnHeaderDefaults
	{
		internal const int MaximumTextLines = 1;
		internal const int Width = 100;
	}

	/// <summary>Comparers the control sorts its elements by.</summary>
	internal static class ComparerProvider<T> where T : BetterListViewElementBase
	{
		/// <summary>Orders elements by their index in their collection (elements in none first).</summary>
		internal static readonly IComparer<T> ByIndex = Comparer<T>.Create((x, y) => x.Index.CompareTo(y.Index));
	}

	/// <summary>Argument checks.</summary>
	internal static class Assertions
	{
		internal static void Require(bool condition, string message)
		{
			if (!condition)
				throw new ArgumentException(message);
		}

		internal static void RequireFiniteNumber(float value, string message)
		{
			Require(!float.IsNaN(value) && !float.IsInfinity(value), message);
		}
	}

	/// <summary>The user32 calls of the control.</summary>
	internal static class NativeMethods
	{
		[DllImport("user32.dll")]
		internal static extern IntPtr SetCursor(IntPtr cursor);

		[DllImport("user32.dll")]
		internal static extern IntPtr LoadCursor(int instance, int cursorName);
	}

	/// <summary>Edits a flags enum property with a list of check boxes.</summary>
	public class DragEffectsEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService editorService = provider != null ? (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService)) : null;
			if (editorService == null || value == null)
				return value;
			Type enumType = value.GetType();
			long current = Bits(value);
			long listed = 0;
			CheckedListBox list = new CheckedListBox { CheckOnClick = true, BorderStyle = BorderStyle.None };
			foreach (object flag in Enum.GetValues(enumType))
			{
				long bits = Bits(flag);
				if (bits != 0 && (bits & (bits - 1)) == 0)
				{
					list.Items.Add(flag, (current & bits) == bits);
					listed |= bits;
				}
			}
			editorService.DropDownControl(list);
			long result = current & ~listed;
			foreach (object flag in list.CheckedItems)
				result |= Bits(flag);
			return Enum.ToObject(enumType, result);
		}

		/// <summary>The bits of a flag value, the top bit of a 32-bit enum taken as a bit like the others.</summary>
		private static long Bits(object flag)
		{
			return Convert.ToInt64(flag) & 0xFFFFFFFFL;
		}
	}
}
