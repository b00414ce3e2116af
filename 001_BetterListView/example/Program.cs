/*
 * Builds one window that shows the control's main features. It fills a BetterListView with three
 * columns and six rows, and puts each row in the Music or Pictures group by its Kind text. A combo
 * box switches the list between the Details and Tile views. A second, narrower list on the right
 * accepts items dragged from the first one.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ComponentOwl.BetterListView;

namespace BetterListViewExample
{
	/// <summary>The short example: a form with a BetterListView of three columns, two groups and items with check boxes, and a list to drop its items on.</summary>
	internal static class Program
	{
		[STAThread]
		private static void Main()
		{
			Application.EnableVisualStyles();
			Form form = new Form { Text = "BetterListView example", ClientSize = new Size(480, 300) };
			BetterListView listView = new BetterListView { Dock = DockStyle.Fill, CheckBoxes = BetterListViewCheckBoxes.TwoState, ShowGroups = true, LabelEdit = true, AllowDrag = true, AllowDrop = true, ColumnReorderMode = BetterListViewColumnReorderMode.Enabled };
			// Columns, groups and items are all added between BeginUpdate and EndUpdate, the same
			// bracket that Clear puts around its collection changes.
			listView.BeginUpdate();
			listView.Columns.Add("Name", 160);
			listView.Columns.Add("Kind", 120);
			listView.Columns.Add("Size", 80);
			BetterListViewGroup music = listView.Groups.Add("Music");
			BetterListViewGroup pictures = listView.Groups.Add("Pictures");
			string[][] rows =
			{
				new[] { "beach.jpg", "Picture", "2 MB" }, new[] { "bolero.mp3", "Song", "6 MB" }, new[] { "autumn.png", "Picture", "1 MB" },
				new[] { "carmen.mp3", "Song", "5 MB" }, new[] { "berlin.jpg", "Picture", "3 MB" }, new[] { "aria.mp3", "Song", "4 MB" }
			};
			foreach (string[] row in rows)
				listView.Items.Add(new BetterListViewItem(row)).Group = row[1] == "Song" ? music : pictures;
			listView.EndUpdate();

			ComboBox view = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
			view.Items.AddRange(new object[] { BetterListViewView.Details, BetterListViewView.Tile });
			// The combo starts on the list's current view, which is Details by default. Its
			// entries are the enum values themselves, so the handler's cast back to
			// BetterListViewView holds.
			view.SelectedItem = listView.View;
			view.SelectedIndexChanged += (sender, e) => listView.View = (BetterListViewView)view.SelectedItem;
			BetterListView dropList = new BetterListView { Dock = DockStyle.Right, Width = 140, AllowDrop = true };
			// The drop list offers only a move, and only when the dragged data holds a
			// BetterListViewItem array. Any other data shows no effect.
			dropList.DragDropEffectSetting += (sender, e) => e.Effect = e.Data.GetDataPresent(typeof(BetterListViewItem[])) ? e.AllowedEffect & DragDropEffects.Move : DragDropEffects.None;
			// For each dropped item, the handler adds a new item to the drop list built from that
			// item's Text.
			dropList.ItemDrop += (sender, e) => { foreach (BetterListViewItem item in (BetterListViewItem[])e.Data.GetData(typeof(BetterListViewItem[]))) dropList.Items.Add(item.Text); };
			// Fill is added first, so the Right list and the Top combo dock before it and the
			// source list takes the space that is left.
			form.Controls.Add(listView);
			form.Controls.Add(dropList);
			form.Controls.Add(view);
			Application.Run(form);
		}
	}
}
