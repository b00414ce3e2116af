/*
 * Checks that the test control's six items, their sub-items, groups and columns fill the list, and
 * that Clear empties all three collections. Also checks that items whose group was removed, was
 * never added, or was never set all end up together in the default group, in their Items order.
 */
using System.Linq;
using ComponentOwl.BetterListView;
using Xunit;

namespace Tests.BetterListViewTests
{
	public class ContentTests
	{
		[Fact]
		public void ItemsGroupsAndColumnsFillTheControlAndClearEmptiesIt()
		{
			using (TestListView listView = new TestListView(groups: true))
			{
				Assert.Equal(6, listView.Items.Count);
				Assert.Equal(new[] { "beach.jpg", "bolero.mp3", "autumn.png", "carmen.mp3", "berlin.jpg", "aria.mp3" }, listView.Select(item => item.Text));
				Assert.Equal("Song", listView.Items[1].SubItems[1].Text);
				Assert.Equal(3, listView.Groups[0].Items.Count);
				listView.Clear();
				Assert.Empty(listView.Items);
				Assert.Empty(listView.Groups);
				Assert.Empty(listView.Columns);
			}
		}

		[Fact]
		public void ItemsOfARemovedOrOutsideGroupShowOnceInTheDefaultGroup()
		{
			using (TestListView listView = new TestListView(groups: true))
			{
				listView.Items.Add("zebra.txt");
				listView.Items[0].Group = new BetterListViewGroup("Outside");
				// Removing Music sends its three items to the default group. beach.jpg points at a
				// group that was never added to Groups, so it joins them there.
				listView.Groups.Remove(listView.Groups[0]);
				Assert.Equal(new[] { "[48351]", "Pictures" }, listView.visibleGroups.Select(group => group.Header));
				// The default group lists its items in Items order: beach, bolero, carmen, aria,
				// then the new zebra.txt. Only the two items left in Pictures follow it.
				Assert.Equal(new[] { "beach.jpg", "bolero.mp3", "carmen.mp3", "aria.mp3", "zebra.txt", "autumn.png", "berlin.jpg" }, listView.visibleItems.Select(item => item.Text));
				listView.Groups.Clear();
				// With no groups at all, visibleItems is the plain Items order.
				Assert.Equal(listView.Items, listView.visibleItems);
			}
		}
	}
}
