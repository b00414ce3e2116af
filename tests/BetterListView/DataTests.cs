/*
 * Binds lists of a small Song type through DataSource and DisplayMember. It checks the items'
 * text, the order of the change events, and that a BindingList's changes reach the items only
 * until the control is unbound.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ComponentOwl.BetterListView;
using Xunit;

namespace Tests.BetterListViewTests
{
	public class DataTests
	{
		private sealed class Song
		{
			public string Title { get; set; }

			/// <summary>
			/// The "song " prefix sets ToString's text apart from Title, so a test can see when the
			/// control falls back on ToString.
			/// </summary>
			public override string ToString()
			{
				return "song " + Title;
			}
		}

		/// <summary>
		/// Shared by the tests and never changed; the BindingList test works on a copy made with
		/// ToList.
		/// </summary>
		private static readonly List<Song> Songs = new List<Song> { new Song { Title = "Aria" }, new Song { Title = "Bolero" }, new Song { Title = "Carmen" } };

		[Fact]
		public void DataSourceAndDisplayMemberFillTheItemsAndRaiseTheirEvents()
		{
			using (BetterListView listView = new BetterListView())
			{
				List<string> raised = new List<string>();
				listView.DataSourceChanged += (sender, e) => raised.Add("DataSource");
				listView.DisplayMemberChanged += (sender, e) => raised.Add("DisplayMember");
				listView.DisplayMember = "Title";
				listView.DataSource = Songs;
				Assert.Equal(new[] { "Aria", "Bolero", "Carmen" }, listView.Items.Select(item => item.Text));
				// The events fire in the order the properties were set, each once.
				Assert.Equal(new[] { "DisplayMember", "DataSource" }, raised);
			}
		}

		[Fact]
		public void EmptyDisplayMemberShowsToStringAndNullDataSourceLeavesNoItems()
		{
			using (BetterListView listView = new BetterListView())
			{
				listView.DataSource = Songs;
				// With no DisplayMember, an item's text is the object's ToString.
				Assert.Equal("song Aria", listView.Items[0].Text);
				listView.DataSource = null;
				Assert.Empty(listView.Items);
			}
		}

		[Fact]
		public void ChangesOfTheBoundBindingListRefillTheItemsUntilItIsUnbound()
		{
			using (BetterListView listView = new BetterListView { DisplayMember = "Title" })
			{
				BindingList<Song> songs = new BindingList<Song>(Songs.ToList());
				listView.DataSource = songs;
				// Removing and adding on the BindingList update the items with no rebinding: Aria
				// leaves and Dido is appended.
				songs.RemoveAt(0);
				songs.Add(new Song { Title = "Dido" });
				Assert.Equal(new[] { "Bolero", "Carmen", "Dido" }, listView.Items.Select(item => item.Text));
				listView.DataSource = null;
				// After DataSource is set to null, changes to the old list no longer reach the
				// control.
				songs.Add(new Song { Title = "Elektra" });
				Assert.Empty(listView.Items);
			}
		}
	}
}
