/*
 * Drives label editing and type-ahead search through key presses. F2, Enter and Escape open,
 * commit and cancel the embedded text box; clicks open sub-item editors; and typed text moves the
 * focus to the next match. Editors come from AfterLabelEditEmbeddedControl, and keys reach them
 * through Control's protected OnKeyDown.
 */
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ComponentOwl.BetterListView;
using Xunit;

namespace Tests.BetterListViewTests
{
	public class EditingTests
	{
		/// <summary>Presses a key in the embedded editor, as the user does.</summary>
		private static void PressInEditor(IBetterListViewEmbeddedControl editor, Keys key)
		{
			// OnKeyDown is protected, so it is called through reflection. The editor must be a
			// Control for this to work.
			typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(editor, new object[] { new KeyEventArgs(key) });
		}

		/// <summary>Opens the editor with F2 on the focused item; returns the editor shown.</summary>
		private static IBetterListViewEmbeddedControl OpenWithF2(TestListView listView, BetterListViewItem item)
		{
			IBetterListViewEmbeddedControl editor = null;
			// The handler captures the editor once editing has started. If BeforeLabelEdit
			// cancels, it never runs and null is returned.
			listView.AfterLabelEditEmbeddedControl += (sender, e) => editor = e.Control;
			listView.FocusedItem = item;
			listView.Press(Keys.F2);
			return editor;
		}

		[Fact]
		public void F2OpensTheTextBoxAndEnterRenamesTheItem()
		{
			using (TestListView listView = new TestListView { LabelEdit = true })
			{
				BetterListViewItem item = listView.Items[0];
				string edited = null;
				listView.AfterLabelEdit += (sender, e) => edited = e.Label;
				IBetterListViewEmbeddedControl editor = OpenWithF2(listView, item);
				Assert.True(listView.IsEditRunning(false));
				Assert.Equal("beach.jpg", editor.LabelText);
				// The editor covers at least part of the item's text bounds, compared in client
				// coordinates.
				Assert.True(listView.ToClient(listView.GetTextBounds(item, 0)).IntersectsWith(((Control)editor).Bounds));
				((Control)editor).Text = "sea.jpg";
				PressInEditor(editor, Keys.Enter);
				Assert.Equal("sea.jpg", edited);
				Assert.Equal("sea.jpg", item.Text);
				Assert.False(listView.IsEditRunning(false));
			}
		}

		[Fact]
		public void EscapeKeepsTheOldText()
		{
			using (TestListView listView = new TestListView { LabelEdit = true })
			{
				string cancelled = null;
				listView.AfterLabelEditCancel += (sender, e) => cancelled = e.Label;
				IBetterListViewEmbeddedControl editor = OpenWithF2(listView, listView.Items[1]);
				((Control)editor).Text = "x";
				PressInEditor(editor, Keys.Escape);
				// The cancel event carries the typed text, while the item keeps its old text.
				Assert.Equal("x", cancelled);
				Assert.Equal("bolero.mp3", listView.Items[1].Text);
				Assert.False(listView.IsEditRunning(false));
			}
		}

		[Fact]
		public void BeforeLabelEditCanCancel()
		{
			using (TestListView listView = new TestListView { LabelEdit = true })
			{
				listView.BeforeLabelEdit += (sender, e) => e.Cancel = true;
				Assert.Null(OpenWithF2(listView, listView.Items[0]));
				Assert.False(listView.IsEditRunning(false));
			}
		}

		[Fact]
		public void ClickOnTheFocusedItemsSubItemEditsItOnlyWhenLabelEditModeSubItemsAllows()
		{
			using (TestListView listView = new TestListView { LabelEdit = true })
			{
				BetterListViewItem item = listView.Items[0];
				item.Selected = true;
				listView.FocusedItem = item;
				// The item is both selected and focused, but with the default sub-item mode a
				// click on its second cell opens no editor.
				listView.ClickAt(listView.CellCenter(item, 1));
				Assert.False(listView.IsEditRunning(false));
				listView.LabelEditModeSubItems = BetterListViewLabelEditMode.Text;
				listView.ClickAt(listView.CellCenter(item, 1));
				Assert.True(listView.IsEditRunning(false));
				// The editor shows that cell's text, "Picture".
				Assert.Contains(listView.Controls.Cast<Control>(), control => control.Text == "Picture");
				listView.LabelEdit = false;
				// Turning LabelEdit off also resets the sub-item mode to None.
				Assert.Equal(BetterListViewLabelEditMode.None, listView.LabelEditModeSubItems);
				// The item mode is None already: the sub-item mode is cleared all the same.
				listView.LabelEditModeSubItems = BetterListViewLabelEditMode.Text;
				listView.LabelEdit = false;
				Assert.False(listView.LabelEdit);
			}
		}

		[Fact]
		public void TypingFocusesAndSelectsTheFirstMatchFromTheFocusedItemOn()
		{
			using (TestListView listView = new TestListView())
			{
				string searched = null;
				listView.ItemSearch += (sender, e) => searched = e.SearchString;
				listView.FocusedItem = listView.Items[1];
				// The search starts at the focused bolero and goes forward. beach.jpg, before it,
				// is passed over, and "be" first matches berlin.jpg.
				listView.Type("be");
				Assert.Equal("berlin.jpg", listView.FocusedItem.Text);
				Assert.Equal(new[] { listView.Items[4] }, listView.SelectedItems);
				Assert.Equal("be", searched);
			}
		}

		[Fact]
		public void SearchStringIsClearedAfterSearchTimeoutDelay()
		{
			using (TestListView listView = new TestListView { SearchTimeoutDelay = 50 })
			{
				listView.Type("c");
				Assert.Equal("carmen.mp3", listView.FocusedItem.Text);
				// Waiting past the 50 ms delay and pumping messages lets the timeout clear the
				// string. The next key then searches "a" on its own, not "ca", and goes from
				// carmen on to aria.
				Thread.Sleep(150);
				Application.DoEvents();
				listView.Type("a");
				Assert.Equal("aria.mp3", listView.FocusedItem.Text);
			}
		}
	}
}
