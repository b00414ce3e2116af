/*
 * Builds a BetterListView that sits docked in a real, shown 400 x 300 form and lets tests drive it
 * by calling its protected mouse, key, editor and drag-effect handlers directly. The constructor
 * fills columns, groups and items between BeginUpdate and EndUpdate, then shows the form and pumps
 * messages so layout is done before any test asks for cell bounds. Modifier keys reach the control
 * only through the Modifiers field, which ClickAt and Press set for one simulated event and which
 * ModifierKeysState returns.
 */
using System.Drawing;
using System.Windows.Forms;
using ComponentOwl.BetterListView;
using Xunit;

// Mono's WinForms crashes when test classes show forms on parallel threads.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.BetterListViewTests
{
	/// <summary>The control in a shown form, with its protected input methods opened to the tests.</summary>
	internal class TestListView : BetterListView
	{
		internal readonly Form Form;
		/// <summary>
		/// Read by ModifierKeysState in place of the real keyboard, and put back to Keys.None after
		/// each event so later input carries no stale modifiers.
		/// </summary>
		internal Keys Modifiers;

		/// <summary>Three columns, the groups "Music" and "Pictures", six items; Details view, 400 x 300, shown.</summary>
		internal TestListView(bool groups = false)
		{
			Form = new Form { ClientSize = new Size(400, 300), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) };
			Dock = DockStyle.Fill;
			BeginUpdate();
			Columns.Add("Name", 150);
			Columns.Add("Kind", 100);
			Columns.Add("Size", 80);
			BetterListViewGroup music = Groups.Add("Music");
			BetterListViewGroup pictures = Groups.Add("Pictures");
			// Column 1 picks the group: Song rows go to Music and the rest to Pictures, so the two
			// groups' items alternate in insertion order.
			foreach (string[] row in new[] { new[] { "beach.jpg", "Picture", "2" }, new[] { "bolero.mp3", "Song", "6" }, new[] { "autumn.png", "Picture", "1" }, new[] { "carmen.mp3", "Song", "5" }, new[] { "berlin.jpg", "Picture", "3" }, new[] { "aria.mp3", "Song", "4" } })
				Items.Add(new BetterListViewItem(row)).Group = row[1] == "Song" ? music : pictures;
			ShowGroups = groups;
			EndUpdate();
			Form.Controls.Add(this);
			Form.Show();
			// Pumps pending messages so the form has laid the control out before tests measure or
			// click in it.
			Application.DoEvents();
			Focus();
		}

		/// <summary>Client center of an item's cell in a column.</summary>
		internal Point CellCenter(BetterListViewItem item, int column = 0)
		{
			Rectangle bounds = ToClient(GetCellBounds(item, column));
			// Integer halving rounds down: a cell at X 0 that is 150 wide gives X 75.
			return new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
		}

		internal void ClickAt(Point point, Keys modifiers = Keys.None, MouseButtons button = MouseButtons.Left, int clicks = 1)
		{
			MouseEventArgs e = new MouseEventArgs(button, clicks, point.X, point.Y, 0);
			Modifiers = modifiers;
			OnMouseDown(e);
			OnMouseUp(e);
			if (clicks == 2)
				OnMouseDoubleClick(e);
			Modifiers = Keys.None;
		}

		internal void Press(Keys key)
		{
			// Only the modifier bits are exposed: Keys.Control | Keys.A gives Keys.Control, while
			// the full value still goes to OnKeyDown.
			Modifiers = key & Keys.Modifiers;
			OnKeyDown(new KeyEventArgs(key));
			Modifiers = Keys.None;
		}

		internal void Type(string text)
		{
			// Each character becomes one OnKeyPress, with no KeyDown or KeyUp around it.
			foreach (char character in text)
				OnKeyPress(new KeyPressEventArgs(character));
		}

		internal void MouseDownAt(Point point, MouseButtons button = MouseButtons.Left) { OnMouseDown(new MouseEventArgs(button, 1, point.X, point.Y, 0)); }

		internal void MouseMoveAt(Point point, MouseButtons button = MouseButtons.Left) { OnMouseMove(new MouseEventArgs(button, 0, point.X, point.Y, 0)); }

		internal void MouseUpAt(Point point, MouseButtons button = MouseButtons.Left) { OnMouseUp(new MouseEventArgs(button, 1, point.X, point.Y, 0)); }

		internal IBetterListViewEmbeddedControl RequestEditor(BetterListViewRequestEmbeddedControlEventArgs e) { return OnRequestEmbeddedControl(e); }

		internal void SetEffect(BetterListViewDragDropEffectSettingEventArgs e) { OnDragDropEffectSetting(e); }

		internal override Keys ModifierKeysState
		{
			get { return Modifiers; }
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
				Form.Dispose();
		}
	}
}
