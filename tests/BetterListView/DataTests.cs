using System.Collections.Generic;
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

			public override string ToString()
			{
				return "song " + Title;
			}
		}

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
				Assert.Equal(new[] { "DisplayMember", "DataSource" }, raised);
			}
		}

		[Fact]
		public void EmptyDisplayMemberShowsToStringAndNullDataSourceLeavesNoItems()
		{
			using (BetterListView listView = new BetterListView())
			{
				listView.DataSource = Songs;
				Assert.Equal("song Aria", listView.Items[0].Text);
				listView.DataSource = null;
				Assert.Empty(listView.Items);
			}
		}
	}
}
