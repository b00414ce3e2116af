using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentOwl.BetterListView
{
	/// <summary>An element whose layout can be invalidated.</summary>
	public interface IBetterListViewStateElement
	{
		/// <summary>Layout state of the element.</summary>
		ElementState State { get; }

		/// <summary>Sets the layout state of the element.</summary>
		void ChangeState(ElementState state);
	}

	/// <summary>Base of items, sub-items, groups and column headers.</summary>
	public abstract class BetterListViewElementBase : IBetterListViewStateElement
	{
		internal BetterListViewElementCollectionBase OwnerCollection;
		/// <summary>Bounds of the element in content coordinates, set by the layout.</summary>
		internal Rectangle Bounds;
		private ElementState state;

		/// <summary>Index of the element in its collection, -1 when it is in none.</summary>
		[Browsable(false)]
		public int Index
		{
			get { return OwnerCollection != null ? OwnerCollection.IndexOfElement(this) : -1; }
		}

		/// <summary>The control that holds the element, or null.</summary>
		[Browsable(false)]
		public virtual BetterListView ListView
		{
			get { return OwnerCollection != null ? OwnerCollection.ListView : null; }
		}

		ElementState IBetterListViewStateElement.State
		{
			get { return state; }
		}

		void IBetterListViewStateElement.ChangeState(ElementState newState)
		{
			state = newState;
		}

		/// <summary>Tells the owning collection that a property of this element changed.</summary>
		internal void OnElementChanged(ElementPropertyKind kind, object oldValue)
		{
			state = ElementState.Invalidated;
			if (OwnerCollection != null)
			{
				OwnerCollection.NotifyChanged(kind, this, oldValue);
			}
		}
	}

	/// <summary>A row of the list: its text is the first sub-item.</summary>
	[DesignTimeVisible(false)]
	[ToolboxItem(false)]
	public class BetterListViewItem : BetterListViewElementBase
	{
		internal CheckState checkState;
		private BetterListViewGroup group;
		private int imageIndex = -1;
		private bool allowSubItemFocus = true;

		public BetterListViewItem() : this(string.Empty)
		{
		}

		public BetterListViewItem(string text)
		{
			SubItems = new BetterListViewSubItemCollection(this);
			SubItems.Add(text);
		}

		public BetterListViewItem(string[] texts) : this(texts.Length > 0 ? texts[0] : string.Empty)
		{
			for (int index = 1; index < texts.Length; index++)
			{
				SubItems.Add(texts[index]);
			}
		}

		/// <summary>Text of the item (its first sub-item).</summary>
		public string Text
		{
			get { return SubItems[0].Text; }
			set { SubItems[0].Text = value; }
		}

		/// <summary>Sub-items; the first one is the item itself.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public BetterListViewSubItemCollection SubItems { get; private set; }

		/// <summary>Group of the item; null puts it in the default group.</summary>
		public BetterListViewGroup Group
		{
			get { return group; }
			set
			{
				if (ReferenceEquals(group, value))
					return;
				BetterListViewGroup oldValue = group;
				group = value;
				OnElementChanged(ElementPropertyKind.Layout, oldValue);
			}
		}

		/// <summary>Index of the item image in the control's image list, -1 for none.</summary>
		[DefaultValue(-1)]
		public int ImageIndex
		{
			get { return imageIndex; }
			set
			{
				imageIndex = value;
				OnElementChanged(ElementPropertyKind.Appearance, null);
			}
		}

		/// <summary>Check state of the item.</summary>
		[DefaultValue(CheckState.Unchecked)]
		public CheckState CheckState
		{
			get { return checkState; }
			set { SetCheckStateInternal(value, BetterListViewCheckStateChangeMode.UserCode, true); }
		}

		/// <summary>Whether the item is checked.</summary>
		[DefaultValue(false)]
		public bool Checked
		{
			get { return checkState == CheckState.Checked; }
			set { CheckState = value ? CheckState.Checked : CheckState.Unchecked; }
		}

		/// <summary>Whether the item is selected.</summary>
		[Browsable(false)]
		public bool Selected
		{
			get { return ListView != null && ListView.selectedItems.Contains(this); }
			set
			{
				if (ListView != null && value != Selected)
				{
					ListView.SetItemSelected(this, value, BetterListViewSelectionChangeMode.UserCode);
				}
			}
		}

		/// <summary>Whether the sub-items of this item may hold focus when SubItemFocusBehavior is Auto.</summary>
		[DefaultValue(true)]
		public bool AllowSubItemFocus
		{
			get { return allowSubItemFocus; }
			set { allowSubItemFocus = value; }
		}

		/// <summary>Sets the check state; with raiseEvents the control raises ItemCheck, ItemChecked and CheckedItemsChanged.</summary>
		internal void SetCheckStateInternal(CheckState newState, BetterListViewCheckStateChangeMode mode, bool raiseEvents)
		{
			if (checkState == newState)
				return;
			if (ListView != null)
			{
				ListView.ChangeCheckState(this, newState, mode, raiseEvents);
			}
			else
			{
				checkState = newState;
			}
		}

		/// <summary>Prepares the item for the control's current view.</summary>
		internal void ApplyView()
		{
			((IBetterListViewStateElement)this).ChangeState(ElementState.Invalidated);
			foreach (BetterListViewSubItem subItem in SubItems)
			{
				subItem.Update();
			}
		}

		public override string ToString()
		{
			return "BetterListViewItem: " + Text;
		}
	}

	/// <summary>A cell of an item; the first one holds the item's own text.</summary>
	[DesignTimeVisible(false)]
	[ToolboxItem(false)]
	public class BetterListViewSubItem : BetterListViewElementBase
	{
		private string text;
		private TextAlignmentHorizontal alignHorizontal;

		public BetterListViewSubItem() : this(string.Empty)
		{
		}

		public BetterListViewSubItem(string text)
		{
			this.text = text ?? string.Empty;
		}

		/// <summary>Text of the sub-item.</summary>
		public string Text
		{
			get { return text; }
			set
			{
				value = value ?? string.Empty;
				if (text == value)
					return;
				string oldValue = text;
				text = value;
				OnElementChanged(ElementPropertyKind.Layout, oldValue);
			}
		}

		/// <summary>Horizontal alignment of the text.</summary>
		[DefaultValue(TextAlignmentHorizontal.Default)]
		public TextAlignmentHorizontal AlignHorizontal
		{
			get { return alignHorizontal; }
			set
			{
				alignHorizontal = value;
				OnElementChanged(ElementPropertyKind.Appearance, null);
			}
		}

		/// <summary>The item that holds this sub-item.</summary>
		[Browsable(false)]
		public BetterListViewItem Item
		{
			get { return OwnerCollection != null ? (BetterListViewItem)OwnerCollection.Owner : null; }
		}

		public override BetterListView ListView
		{
			get { return Item != null ? Item.ListView : null; }
		}

		/// <summary>Marks the measured text as out of date.</summary>
		internal void Update()
		{
			((IBetterListViewStateElement)this).ChangeState(ElementState.Invalidated);
		}
	}

	/// <summary>A group of items with a header.</summary>
	[DesignTimeVisible(false)]
	[ToolboxItem(false)]
	public class BetterListViewGroup : BetterListViewElementBase
	{
		/// <summary>Font of group headers when FontGroups is not set.</summary>
		public static readonly Font DefaultFont = new Font(SystemFonts.DefaultFont, FontStyle.Bold);

		/// <summary>Color of group header texts when ForeColorGroups is not set.</summary>
		public static readonly Color DefaultForeColor = SystemColors.HotTrack;

		private readonly BetterListView ownerListView;
		private string header;
		private bool allowShowExpandButton = true;
		private int imageIndex = -1;
		internal bool isExpanded = true;

		public BetterListViewGroup() : this(null, string.Empty, TextAlignmentHorizontal.Left, null)
		{
		}

		public BetterListViewGroup(string header) : this(null, header, TextAlignmentHorizontal.Left, null)
		{
		}

		/// <summary>Creates a group; a group given its owner here (the default group) belongs to that control without being in its Groups.</summary>
		public BetterListViewGroup(string name, string header, TextAlignmentHorizontal headerAlignmentHorizontal, BetterListView ownerListView)
		{
			Name = name;
			this.header = header ?? string.Empty;
			HeaderAlignmentHorizontal = headerAlignmentHorizontal;
			this.ownerListView = ownerListView;
		}

		/// <summary>Name of the group.</summary>
		public string Name { get; set; }

		/// <summary>Header text of the group.</summary>
		public string Header
		{
			get { return header; }
			set
			{
				string oldValue = header;
				header = value ?? string.Empty;
				OnElementChanged(ElementPropertyKind.Layout, oldValue);
			}
		}

		/// <summary>Horizontal alignment of the header text.</summary>
		public TextAlignmentHorizontal HeaderAlignmentHorizontal { get; set; }

		/// <summary>Whether the header shows an expand button (when ShowGroupExpandButtons).</summary>
		[DefaultValue(true)]
		public bool AllowShowExpandButton
		{
			get { return allowShowExpandButton; }
			set
			{
				allowShowExpandButton = value;
				OnElementChanged(ElementPropertyKind.Layout, null);
			}
		}

		/// <summary>Whether the items of the group show.</summary>
		[Browsable(false)]
		public bool IsExpanded
		{
			get { return isExpanded; }
		}

		/// <summary>Index of the header image in ImageListGroups, -1 for none.</summary>
		[DefaultValue(-1)]
		public int ImageIndex
		{
			get { return imageIndex; }
			set
			{
				imageIndex = value;
				OnElementChanged(ElementPropertyKind.Appearance, null);
			}
		}

		public override BetterListView ListView
		{
			get { return ownerListView ?? base.ListView; }
		}

		/// <summary>The items of the control that fall in this group, in display order.</summary>
		[Browsable(false)]
		public IList<BetterListViewItem> Items
		{
			get
			{
				List<BetterListViewItem> result = new List<BetterListViewItem>();
				if (ListView != null)
				{
					foreach (BetterListViewItem item in ListView)
					{
						if (ReferenceEquals(item.Group ?? ListView.defaultGroup, this))
							result.Add(item);
					}
				}
				return result;
			}
		}
	}

	/// <summary>A column of the Details view.</summary>
	[DesignTimeVisible(false)]
	[ToolboxItem(false)]
	public class BetterListViewColumnHeader : BetterListViewElementBase
	{
		private string text;
		private int width;
		private int imageIndex = -1;

		public BetterListViewColumnHeader() : this(string.Empty, ColumnHeaderDefaults.Width)
		{
		}

		public BetterListViewColumnHeader(string text) : this(text, ColumnHeaderDefaults.Width)
		{
		}

		public BetterListViewColumnHeader(string text, int width)
		{
			this.text = text ?? string.Empty;
			this.width = width;
		}

		/// <summary>Text of the header.</summary>
		public string Text
		{
			get { return text; }
			set
			{
				string oldValue = text;
				text = value ?? string.Empty;
				OnElementChanged(ElementPropertyKind.Layout, oldValue);
			}
		}

		/// <summary>Width of the column in pixels.</summary>
		public int Width
		{
			get { return width; }
			set
			{
				Assertions.Require(value >= 0, "Width must not be negative");
				if (width == value)
					return;
				int oldValue = width;
				width = value;
				OnElementChanged(ElementPropertyKind.Layout, oldValue);
			}
		}

		/// <summary>Index of the header image in ImageListColumns, -1 for none.</summary>
		[DefaultValue(-1)]
		public int ImageIndex
		{
			get { return imageIndex; }
			set
			{
				imageIndex = value;
				OnElementChanged(ElementPropertyKind.Appearance, null);
			}
		}

		/// <summary>Sort order shown by the header.</summary>
		[Browsable(false)]
		public BetterListViewSortOrder SortOrder { get; internal set; }

		/// <summary>Resolves the style of this header from the control's HeaderStyle.</summary>
		internal BetterListViewColumnHeaderStyle ResolveStyle(BetterListView listView)
		{
			switch (listView.HeaderStyle)
			{
				case BetterListViewHeaderStyle.None:
					return BetterListViewColumnHeaderStyle.None;
				case BetterListViewHeaderStyle.Nonclickable:
					return BetterListViewColumnHeaderStyle.Nonclickable;
				default:
					return BetterListViewColumnHeaderStyle.Clickable;
			}
		}
	}

	/// <summary>Base of the element collections: tells its owner of every change through ElementChanged.</summary>
	public abstract class BetterListViewElementCollectionBase : IEnumerable
	{
		internal readonly List<BetterListViewElementBase> elements = new List<BetterListViewElementBase>();
		internal ElementChangedHandler ElementChanged;

		internal BetterListViewElementCollectionBase(object owner)
		{
			Owner = owner;
		}

		/// <summary>The control, or the item of a sub-item collection.</summary>
		internal object Owner { get; private set; }

		internal BetterListView ListView
		{
			get { return Owner as BetterListView ?? (Owner is BetterListViewItem ? ((BetterListViewItem)Owner).ListView : null); }
		}

		/// <summary>Number of elements.</summary>
		public int Count
		{
			get { return elements.Count; }
		}

		internal int IndexOfElement(BetterListViewElementBase element)
		{
			return elements.IndexOf(element);
		}

		internal void NotifyChanged(ElementPropertyKind kind, BetterListViewElementBase element, object oldValue)
		{
			if (ElementChanged != null)
			{
				ElementChanged(this, kind, element, oldValue, EventArgs.Empty);
			}
			else if (Owner is BetterListViewItem)
			{
				((BetterListViewItem)Owner).OnElementChanged(kind == ElementPropertyKind.Appearance ? kind : ElementPropertyKind.Layout, null);
			}
		}

		internal void InsertElement(int index, BetterListViewElementBase element)
		{
			if (element.OwnerCollection != null)
				throw new ArgumentException("The element already belongs to a collection.");
			elements.Insert(index, element);
			element.OwnerCollection = this;
			element.OnElementChanged(ElementPropertyKind.Added, null);
		}

		/// <summary>Removes the element at the index.</summary>
		public void RemoveAt(int index)
		{
			BetterListViewElementBase element = elements[index];
			elements.RemoveAt(index);
			element.OwnerCollection = null;
			NotifyChanged(ElementPropertyKind.Removed, element, index);
		}

		/// <summary>Removes all elements.</summary>
		public virtual void Clear()
		{
			while (elements.Count > 0)
			{
				RemoveAt(elements.Count - 1);
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return elements.GetEnumerator();
		}
	}

	/// <summary>A typed collection of elements.</summary>
	public class BetterListViewElementCollection<TElement> : BetterListViewElementCollectionBase, IList<TElement>
		where TElement : BetterListViewElementBase
	{
		internal BetterListViewElementCollection(object owner) : base(owner)
		{
		}

		public TElement this[int index]
		{
			get { return (TElement)elements[index]; }
			set
			{
				RemoveAt(index);
				Insert(index, value);
			}
		}

		bool ICollection<TElement>.IsReadOnly
		{
			get { return false; }
		}

		/// <summary>Adds an element and returns it.</summary>
		public TElement Add(TElement element)
		{
			InsertElement(Count, element);
			return element;
		}

		void ICollection<TElement>.Add(TElement element)
		{
			Add(element);
		}

		/// <summary>Adds elements in order.</summary>
		public void AddRange(IEnumerable<TElement> newElements)
		{
			foreach (TElement element in newElements)
			{
				Add(element);
			}
		}

		public void Insert(int index, TElement element)
		{
			InsertElement(index, element);
		}

		public bool Remove(TElement element)
		{
			int index = IndexOf(element);
			if (index < 0)
				return false;
			RemoveAt(index);
			return true;
		}

		public int IndexOf(TElement element)
		{
			return elements.IndexOf(element);
		}

		public bool Contains(TElement element)
		{
			return elements.Contains(element);
		}

		public void CopyTo(TElement[] array, int arrayIndex)
		{
			foreach (TElement element in this)
			{
				array[arrayIndex++] = element;
			}
		}

		public IEnumerator<TElement> GetEnumerator()
		{
			for (int index = 0; index < elements.Count; index++)
			{
				yield return (TElement)elements[index];
			}
		}
	}

	/// <summary>Items of the control.</summary>
	public class BetterListViewItemCollection : BetterListViewElementCollection<BetterListViewItem>
	{
		internal BetterListViewItemCollection(BetterListView owner) : base(owner)
		{
		}

		/// <summary>Adds an item with the text.</summary>
		public BetterListViewItem Add(string text)
		{
			return Add(new BetterListViewItem(text));
		}
	}

	/// <summary>Sub-items of an item.</summary>
	public class BetterListViewSubItemCollection : BetterListViewElementCollection<BetterListViewSubItem>
	{
		internal BetterListViewSubItemCollection(BetterListViewItem owner) : base(owner)
		{
		}

		/// <summary>Adds a sub-item with the text.</summary>
		public BetterListViewSubItem Add(string text)
		{
			return Add(new BetterListViewSubItem(text));
		}

		/// <summary>Removes the sub-items after the first and empties its text: the item keeps its label.</summary>
		public override void Clear()
		{
			while (Count > 1)
			{
				RemoveAt(Count - 1);
			}
			this[0].Text = string.Empty;
		}
	}

	/// <summary>Groups of the control.</summary>
	public class BetterListViewGroupCollection : BetterListViewElementCollection<BetterListViewGroup>
	{
		internal BetterListViewGroupCollection(BetterListView owner) : base(owner)
		{
		}

		/// <summary>Adds a group with the header text.</summary>
		public BetterListViewGroup Add(string header)
		{
			return Add(new BetterListViewGroup(header));
		}
	}

	/// <summary>Column headers of the control.</summary>
	public class BetterListViewColumnHeaderCollection : BetterListViewElementCollection<BetterListViewColumnHeader>
	{
		internal BetterListViewColumnHeaderCollection(BetterListView owner) : base(owner)
		{
		}

		/// <summary>Adds a column with the text and width.</summary>
		public BetterListViewColumnHeader Add(string text, int width)
		{
			return Add(new BetterListViewColumnHeader(text, width));
		}
	}
}
