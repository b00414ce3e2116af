using System;
using System.Collections;
using System.ComponentModel;

namespace ComponentOwl.BetterListView
{
	/// <summary>Data binding: the items made from DataSource and DisplayMember.</summary>
	public partial class BetterListView
	{
		private object dataSource;
		private string displayMember = string.Empty;

		/// <summary>
		/// Data source (an IList, or an IListSource's list) whose elements fill the items
		/// </summary>
		[Category("Data")]
		[Description("Data source whose elements fill the items")]
		[DefaultValue(null)]
		[AttributeProvider(typeof(IListSource))]
		public object DataSource
		{
			get { return dataSource; }
			set
			{
				Assertions.Require(value == null || value is IList || value is IListSource, "DataSource must be an IList or an IListSource");
				if (ReferenceEquals(dataSource, value))
					return;
				IBindingList bindingList = DataSourceList as IBindingList;
				if (bindingList != null)
					bindingList.ListChanged -= OnDataSourceListChanged;
				dataSource = value;
				bindingList = DataSourceList as IBindingList;
				if (bindingList != null)
					bindingList.ListChanged += OnDataSourceListChanged;
				FillItemsFromDataSource();
				OnDataSourceChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Property of the data source's elements shown as item text; empty shows the elements' ToString
		/// </summary>
		[Category("Data")]
		[Description("Property of the data source's elements shown as item text")]
		[DefaultValue("")]
		public string DisplayMember
		{
			get { return displayMember; }
			set
			{
				value = value ?? string.Empty;
				if (displayMember == value)
					return;
				displayMember = value;
				FillItemsFromDataSource();
				OnDisplayMemberChanged(EventArgs.Empty);
			}
		}

		/// <summary>The list of the data source: the IList itself or the IListSource's list; null for none.</summary>
		private IList DataSourceList
		{
			get { return dataSource is IListSource ? ((IListSource)dataSource).GetList() : (IList)dataSource; }
		}

		/// <summary>A change in the bound IBindingList refills the items.</summary>
		private void OnDataSourceListChanged(object sender, ListChangedEventArgs e)
		{
			FillItemsFromDataSource();
		}

		/// <summary>Replaces the items with one item per element of the data source.</summary>
		private void FillItemsFromDataSource()
		{
			BeginUpdate();
			try
			{
				items.Clear();
				IList list = DataSourceList;
				if (list == null)
					return;
				foreach (object element in list)
				{
					PropertyDescriptor property = displayMember.Length > 0 && element != null ? TypeDescriptor.GetProperties(element)[displayMember] : null;
					object text = property != null ? property.GetValue(element) : element;
					items.Add(new BetterListViewItem(Convert.ToString(text)));
				}
			}
			finally
			{
				EndUpdate();
			}
		}
	}
}
