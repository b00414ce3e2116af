/*
 * Checks the control's drawing and layout: paint events, Details rows and Tile placement, image
 * lists, scroll bars and which groups are shown. It also covers the flags editor's drop-down, the
 * designer's reset and serialize rules, and how RequestEditor picks an embedded editor. Most tests
 * build a TestListView, change one setting and read the result straight back from Bounds,
 * visibleGroups or the child controls.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ComponentOwl.BetterListView;
using Xunit;

namespace Tests.BetterListViewTests
{
	public class ControlTests
	{
		[Fact]
		public void PaintingRaisesTheDrawEventsOfEachPart()
		{
			using (TestListView listView = new TestListView(groups: true))
			{
				List<string> raised = new List<string>();
				listView.DrawBackground += (sender, e) => raised.Add("Background");
				listView.DrawColumnHeaderBackground += (sender, e) => raised.Add("HeaderBackground");
				listView.DrawColumnHeader += (sender, e) => raised.Add("Header " + e.ColumnHeader.Text);
				listView.DrawGroupBackground += (sender, e) => raised.Add("GroupBackground");
				listView.DrawGroup += (sender, e) => raised.Add("Group " + e.Group.Header);
				listView.DrawItemBackground += (sender, e) => raised.Add("ItemBackground");
				listView.DrawItem += (sender, e) => raised.Add("Item " + e.Item.Text);
				// DrawToBitmap paints the whole control into a bitmap, so every Draw event fires
				// without showing a window.
				using (Bitmap bitmap = new Bitmap(listView.Width, listView.Height))
					listView.DrawToBitmap(bitmap, listView.ClientRectangle);
				Assert.Equal("Background", raised[0]);
				Assert.Contains("Header Size", raised);
				Assert.Contains("Group Pictures", raised);
				Assert.Equal(6, raised.Count(text => text.StartsWith("Item ")));
				Assert.Equal(6, raised.Count(text => text == "ItemBackground"));
				// Every fixture item has a group here, so only Music and Pictures paint a group
				// background; no default group is painted.
				Assert.Equal(2, raised.Count(text => text == "GroupBackground"));
			}
		}

		[Fact]
		public void DetailsPlacesRowsUnderTheirGroupsAndTilePlacesTilesAcross()
		{
			using (TestListView listView = new TestListView(groups: true))
			{
				BetterListViewItem bolero = listView.Items[1];
				BetterListViewItem carmen = listView.Items[3];
				Assert.Equal(new[] { "Music", "Pictures" }, listView.visibleGroups.Select(group => group.Header));
				// The Music header ends above its first row, and the next row starts exactly where
				// the one before ends, with no gap.
				Assert.True(listView.Groups[0].Bounds.Bottom <= bolero.Bounds.Top);
				Assert.Equal(bolero.Bounds.Bottom, carmen.Bounds.Top);
				Assert.Equal(330, bolero.Bounds.Width);
				listView.View = BetterListViewView.Tile;
				listView.TileSize = new Size(150, 40);
				// RefreshView lays the items out again, so the Bounds read next reflect the Tile
				// view and the 150×40 tile size.
				listView.RefreshView();
				// In Tile view carmen sits right of bolero on the same line, with exactly the tile
				// size.
				Assert.Equal(new Rectangle(bolero.Bounds.Right, bolero.Bounds.Top, 150, 40), carmen.Bounds);
			}
		}

		[Fact]
		public void ViewChangeRaisesViewChangedAndTheImageListServesEveryView()
		{
			using (TestListView listView = new TestListView())
			using (ImageList images = new ImageList { ImageSize = new Size(32, 32) })
			{
				BetterListViewViewChangedEventArgs changed = null;
				listView.ViewChanged += (sender, e) => changed = e;
				listView.ImageList = images;
				// The height is read after ImageList is set, so the Details row already makes room
				// for the 32-pixel images.
				int detailsHeight = listView.Items[0].Bounds.Height;
				listView.View = BetterListViewView.Tile;
				Assert.Equal(BetterListViewView.Details, changed.OldView);
				Assert.Equal(BetterListViewView.Tile, changed.NewView);
				// Switching to Tile keeps the same list: the one ImageList serves every view.
				Assert.Same(images, listView.ImageList);
				Assert.True(detailsHeight >= 32);
				// Clearing the Tile view's list alone makes ImageList read null.
				listView.SetImageListItems(BetterListViewView.Tile, null);
				Assert.Null(listView.ImageList);
			}
		}

		[Fact]
		public void DragEffectsEditorEditsTheFlagsInItsDropDown()
		{
			DragEffectsEditor editor = new DragEffectsEditor();
			object edited = editor.EditValue(null, new DropDownService(), DragDropEffects.Move | DragDropEffects.Scroll);
			Assert.Equal(DragDropEffects.Copy | DragDropEffects.Scroll, edited);
		}

		/// <summary>Stands for the designer: in the drop-down it checks Copy and unchecks Move.</summary>
		private sealed class DropDownService : System.Windows.Forms.Design.IWindowsFormsEditorService, System.IServiceProvider
		{
			/// <summary>
			/// Answers every service request with itself, so the editor receives this object as its
			/// IWindowsFormsEditorService.
			/// </summary>
			public object GetService(System.Type serviceType) { return this; }

			public void DropDownControl(Control control)
			{
				// The editor's drop-down is a CheckedListBox whose items are the DragDropEffects
				// values, so IndexOf finds each flag directly.
				CheckedListBox list = (CheckedListBox)control;
				list.SetItemChecked(list.Items.IndexOf(DragDropEffects.Copy), true);
				list.SetItemChecked(list.Items.IndexOf(DragDropEffects.Move), false);
			}

			public void CloseDropDown() { }

			public DialogResult ShowDialog(Form dialog) { return DialogResult.None; }
		}

		[Fact]
		public void ScrollBarsShowWhenTheContentIsLargerThanTheControl()
		{
			using (TestListView listView = new TestListView())
			{
				// At the fixture size the rows fit, so no scroll bar is visible.
				Assert.DoesNotContain(listView.Controls.OfType<ScrollBar>(), bar => bar.Visible);
				// A 200×80 client area is smaller than the content both ways, so after RefreshView
				// both bars show.
				listView.Form.ClientSize = new Size(200, 80);
				listView.RefreshView();
				Assert.Equal(2, listView.Controls.OfType<ScrollBar>().Count(bar => bar.Visible));
				// Hide keeps the vertical bar hidden even though the content still overflows.
				listView.VScrollBarDisplayMode = BetterListViewScrollBarDisplayMode.Hide;
				Assert.False(listView.Controls.OfType<VScrollBar>().Single().Visible);
			}
		}

		[Fact]
		public void DefaultGroupHoldsUngroupedItemsAndItsHeaderFollowsShowDefaultGroupHeader()
		{
			using (TestListView listView = new TestListView(groups: true))
			{
				listView.Items.Add("zebra.txt");
				// zebra.txt has no group, so the default group appears and comes first.
				Assert.Equal(new[] { "[48351]", "Music", "Pictures" }, listView.visibleGroups.Select(group => group.Header));
				listView.ShowDefaultGroupHeader = false;
				Assert.Equal(new[] { "Music", "Pictures" }, listView.visibleGroups.Select(group => group.Header));
				// A group with no items is not shown while ShowEmptyGroups is off.
				listView.Groups.Add("Empty");
				Assert.Equal(2, listView.visibleGroups.Count);
				listView.ShowEmptyGroups = true;
				Assert.Equal("Empty", listView.visibleGroups.Last().Header);
				// With GroupHeaderBehavior None, turning ShowGroups off and on again ends with no
				// visible groups.
				listView.GroupHeaderBehavior = BetterListViewGroupHeaderBehavior.None;
				listView.ShowGroups = false;
				listView.ShowGroups = true;
				Assert.Empty(listView.visibleGroups);
			}
		}

		[Fact]
		public void DesignerResetsAndSerializesOnlyChangedValues()
		{
			using (BetterListView listView = new BetterListView())
			{
				PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(listView);
				// Names and values pair by index, and each value differs from that property's
				// default.
				string[] names = { "BackgroundImageAlignment", "CheckBoxes", "ColorGridLines", "FontItems", "GridLines", "TileSize", "View", "AllowedDragEffects", "SearchSettings", "HideSelectionMode" };
				object[] values = { ContentAlignment.TopLeft, BetterListViewCheckBoxes.ThreeState, Color.Red, new Font(FontFamily.GenericSerif, 12), BetterListViewGridLines.None, new Size(100, 30), BetterListViewView.Tile, DragDropEffects.Copy, new BetterListViewSearchSettings(BetterListViewSearchMode.Substring, true), BetterListViewHideSelectionMode.FadedUsingDrawModes };
				for (int index = 0; index < names.Length; index++)
				{
					PropertyDescriptor property = properties[names[index]];
					// The designer rule: a property at its default is not serialized, a set value
					// is, and ResetValue brings back the default.
					Assert.False(property.ShouldSerializeValue(listView), names[index]);
					property.SetValue(listView, values[index]);
					Assert.True(property.ShouldSerializeValue(listView), names[index]);
					property.ResetValue(listView);
					Assert.False(property.ShouldSerializeValue(listView), names[index]);
				}
			}
		}

		[Fact]
		public void RequestEmbeddedControlGivesTheTextBoxPerEditModeAndAlignment()
		{
			using (TestListView listView = new TestListView())
			{
				IBetterListViewEmbeddedControl custom = new BetterListViewTextBoxEmbeddedControl();
				listView.RequestEmbeddedControl += (sender, e) => custom;
				// Arguments for the third cell of item 0, starting with empty bounds,
				// UseCellBounds true and TopLeft alignment; RequestEditor may change this
				// placement.
				BetterListViewRequestEmbeddedControlEventArgs subItem = new BetterListViewRequestEmbeddedControlEventArgs(listView.Items[0].SubItems[2], new BetterListViewEmbeddedControlPlacement(Rectangle.Empty, Rectangle.Empty, true, ContentAlignment.TopLeft));
				// With the default LabelEditModeSubItems no editor is given, even though a handler
				// is attached.
				Assert.Null(listView.RequestEditor(subItem));
				listView.LabelEditModeSubItems = BetterListViewLabelEditMode.Text;
				listView.Items[0].SubItems[2].AlignHorizontal = TextAlignmentHorizontal.Right;
				// In Text mode the built-in text box is returned. The cell's Right alignment
				// becomes MiddleRight and turns UseCellBounds off in the same argument object.
				Assert.IsType<BetterListViewTextBoxEmbeddedControl>(listView.RequestEditor(subItem));
				Assert.Equal(ContentAlignment.MiddleRight, subItem.ControlPlacement.Alignment);
				Assert.False(subItem.ControlPlacement.UseCellBounds);
				listView.LabelEditModeSubItems = BetterListViewLabelEditMode.CustomControl;
				// In CustomControl mode the control returned by the RequestEmbeddedControl handler
				// is used.
				Assert.Same(custom, listView.RequestEditor(subItem));
			}
		}
	}
}
